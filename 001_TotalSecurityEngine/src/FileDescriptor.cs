/*
 * Declares a start/end ulong pair, the byte-packed FileDescriptor, and FilterOption, an int enum
 * numbered 0 through 12.
 */
using System;
using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct UlongRange {

	// Fields
	public ulong Start;
	public ulong End;
}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct FileDescriptor {

	// Fields
	public uint Id;
	public uint Size;
	public byte Status;
	/// <summary>
	/// Pack=1 puts Flags at offset 9, right after the 1-byte Status; Hash starts at 11 and
	/// Signature at 39, for a total of 67 bytes.
	/// </summary>
	public ushort Flags;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
	public byte[] Hash;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
	public byte[] Signature;
}

	internal enum FilterOption : int {

	// Fields
	CFP_FILTER_SSL = 0,
	CFP_FILTER_RAW = 1,
	CFP_HTML_STOP_WORD = 2,
	CFP_URL_STOP_WORD = 3,
	CFP_BLOCK_PAGE = 4,
	CFP_SKIP_DOMAIN = 5,
	CFP_BLOCK_IMAGES = 6,
	CFP_BLOCK_FLV = 7,
	CFP_BLOCK_ADDRESS = 8,
	CFP_MAIL_PREFIX = 9,
	CFP_BLOCK_ICQ_UIN = 10,
	CFP_BLOCK_ICQ_STRING = 11,
	CFP_BLOCK_ICQ_FILE_TRANSFERS = 12
	}
