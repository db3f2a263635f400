/*
 * Declares a completion delegate, the byte-packed ResourceRef and KeyRecord structs, and
 * IDriverPort for synchronous handle-based I/O whose buffer, query, control and cancel calls
 * return IoResult. It also declares an infected-item delegate that carries a status code, and
 * IScanSink, whose two methods match the ScanHeader callback signatures.
 */
using System;
using System.Runtime.InteropServices;
using TotalSecurityEngine.Data;

	// Delegates
	public delegate void CompletionHandler ();

// Types
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct ResourceRef {

	// Fields
	public ulong Handle;
	/// <summary>
	/// The packed size is 12 bytes: an 8-byte Handle followed by a 4-byte Flags.
	/// </summary>
	public uint Flags;
}

	// Interfaces
	public interface IDriverPort {

		// Methods
		void Connect ();
		void Disconnect ();
		void Read(ulong handle, ref FileDescriptor descriptor);
		/// <summary>
		/// ReadValue takes the struct by value, so field changes made by an implementation stay
		/// local, although the Hash and Signature arrays are shared references.
		/// </summary>
		void ReadValue(ulong handle, FileDescriptor descriptor);
		void Write(ulong handle, FileDescriptor descriptor);
		void ReadBasic(ulong handle, BasicFileDescriptor descriptor);
		void ReadRecord(ulong handle, ref FileRecord record);
		void WriteBasic(ulong handle, BasicFileDescriptor descriptor);
		IoResult ReadBuffer (ulong handle, IntPtr buffer, int length);
		IoResult WriteBuffer (ulong handle, IntPtr buffer, int length);
		IoResult Query (ulong handle, int code);
		IoResult Control (ulong handle, IntPtr input, IntPtr output, int inputSize, IntPtr result, int outputSize);
		IoResult Send (ulong handle, IntPtr input, IntPtr output, int inputSize, IntPtr result, int outputSize);
		IoResult Cancel (ulong handle, int code);
	}


// Delegates
	public delegate void InfectedItemFoundHandler (cInfectedItemData item, int status);

// Types
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct KeyRecord {

	// Fields
	public uint Kind;
	/// <summary>
	/// KeyRecord packs to 20 bytes: Kind is 4 and the pair adds two 8-byte ulongs.
	/// </summary>
	public UlongPair Key;
}

	// Interfaces
	public interface IScanSink {

	// Methods
	void OnScanHeader (IntPtr buffer, int length, ref ScanHeader header);
	void OnScanHeaderSecondary (IntPtr buffer, int length, ref ScanHeader header);

	}
