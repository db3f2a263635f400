/*
 * Declares a started delegate, the byte-packed ScanHeader, and IDriverPortAsync. Each IDriverPort
 * method has a void counterpart here; QueryAsync and CancelAsync drop the code argument, and the
 * interface adds Lock and Unlock.
 */
using System;
using System.Runtime.InteropServices;

	// Delegates
	public delegate void StartedHandler ();

// Types
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct ScanHeader {

	// Fields
	public ushort Type;
	/// <summary>
	/// With Pack=1, Length sits at offset 2 right after the 2-byte Type, and the struct is 22
	/// bytes: 2 plus five 4-byte fields.
	/// </summary>
	public uint Length;
	public uint Offset;
	public uint Count;
	public uint Checksum;
	public uint Reserved;
}

	public interface IDriverPortAsync {

	// Methods
	void ConnectAsync ();
	void DisconnectAsync ();
	void ReadAsync(ulong handle, ref FileDescriptor descriptor);
	void ReadValueAsync(ulong handle, FileDescriptor descriptor);
	void WriteAsync(ulong handle, FileDescriptor descriptor);
	void ReadBufferAsync(ulong handle, IntPtr buffer, int length);
	void WriteBufferAsync(ulong handle, IntPtr buffer, int length);
	void QueryAsync(ulong handle);
	void CancelAsync(ulong handle);
	void ReadBasicAsync(ulong handle, BasicFileDescriptor descriptor);
	void ReadRecordAsync(ulong handle, ref FileRecord record);
	void WriteBasicAsync(ulong handle, BasicFileDescriptor descriptor);
	void ControlAsync(ulong handle, IntPtr input, IntPtr output, int inputSize, IntPtr result, int outputSize);
	void SendAsync(ulong handle, IntPtr input, IntPtr output, int inputSize, IntPtr result, int outputSize);
	void Lock (ulong handle);
	void Unlock (ulong handle);
	}
