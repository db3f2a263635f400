/*
 * Declares cdecl delegate types for native callbacks and CallbackTable, a byte-packed struct that
 * holds sixteen of them as consecutive function-pointer slots. The two ScanHeader delegates are
 * not in the table; they sit in CallbackPair. When the struct is marshalled, each delegate becomes
 * a native function pointer in field order, so moving a field moves its slot. Delegate instances
 * stored here must stay referenced for as long as native code may call them, because the
 * marshalled pointer does not keep the delegate alive.
 */
using System;
using System.Runtime.InteropServices;

// Delegates
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void EnumerateCallback (ulong handle, ref BasicFileDescriptor descriptor);
	/// <summary>
	/// FileRecordCallback is the type of the QueryDetail slot; no slot carries its own name.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void FileRecordCallback (ulong handle, ref FileRecord record);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void QueryInfoCallback (ulong handle, ref BasicFileDescriptor descriptor);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NotifyExCallback (ulong handle, IntPtr input, IntPtr output, int length, IntPtr userData);
	/// <summary>
	/// Notify and NotifyEx have identical signatures, and separate delegate types keep their slots
	/// distinct.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NotifyCallback (ulong handle, IntPtr input, IntPtr output, int length, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ScanHeaderCallback (IntPtr buffer, int length, ref ScanHeader header);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ScanHeaderSecondaryCallback (IntPtr buffer, int length, ref ScanHeader header);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void FlushCallback (ulong handle);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void DeleteCallback (ulong handle);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void OpenCallback (ulong handle, ref FileDescriptor descriptor);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ReadCallback (ulong handle, ref FileDescriptor descriptor);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void WriteCallback (ulong handle, ref FileDescriptor descriptor);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void SeekCallback (ulong handle, IntPtr buffer, int length);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ReleaseCallback (ulong handle, IntPtr buffer, int length);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void InitCallback ();
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ShutdownCallback ();
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void LockCallback (ulong handle);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void UnlockCallback (ulong handle);

 // Types
	[StructLayout(LayoutKind.Sequential, Pack=1)]
internal struct CallbackTable {

	// Fields
	public InitCallback Init;
	public ShutdownCallback Shutdown;
	public ReadCallback Read;
	public WriteCallback Write;
	public OpenCallback Open;
	public SeekCallback Seek;
	public ReleaseCallback Release;
	public DeleteCallback Delete;
	public FlushCallback Flush;
	/// <summary>
	/// QueryInfo and Enumerate receive a BasicFileDescriptor by ref, while Read, Write and Open
	/// take the larger FileDescriptor.
	/// </summary>
	public QueryInfoCallback QueryInfo;
	public FileRecordCallback QueryDetail;
	public EnumerateCallback Enumerate;
	public NotifyCallback Notify;
	public NotifyExCallback NotifyEx;
	public LockCallback Lock;
	public UnlockCallback Unlock;
}
