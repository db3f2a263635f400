/*
 * Declares FileRecord, laid out like FileDescriptor without the Status byte: 4+4+2+28+28 = 66
 * packed bytes.
 */
using System;
using System.Runtime.InteropServices;

// Types
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct FileRecord {

	// Fields
	public uint Id;
	public uint Size;
	public ushort Flags;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
	public byte[] Hash;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
	public byte[] Signature;
}
