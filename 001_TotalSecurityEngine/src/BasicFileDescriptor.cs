/*
 * Declares a delegate that takes a cCleanInfectedItems value, and a byte-packed struct holding an
 * id, flags and a data block.
 */
using System;
using System.Runtime.InteropServices;
using TotalSecurityEngine.Data;

	// Delegates
	public delegate void CleanItemsHandler (cCleanInfectedItems items);

// Types
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct BasicFileDescriptor {

	// Fields
	public uint Id;
	public ushort Flags;
	/// <summary>
	/// The native size is 34 bytes: Id 4, Flags 2 and Data 28, with no padding.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
	public byte[] Data;
}
