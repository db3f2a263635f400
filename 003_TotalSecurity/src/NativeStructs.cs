/*
 * Byte-packed structs whose memory layout is shared with native code. Pack = 1 removes all
 * padding, so each field starts right after the previous one.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Uuid128
{
    public ulong Low;
    public ulong High;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExtendedId
{
    public uint Flags;
    public Uuid128 Id;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FileReference
{
    public ulong FileId;
    public uint VolumeSerial;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct HandlePair
{
    public ulong First;
    public ulong Second;
}

/// <summary>
/// With no padding, LocalAddress sits at offset 2 just after the two-byte Protocol, and the struct
/// is 22 bytes long.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct NetworkEventInfo
{
    public ushort Protocol;
    public uint LocalAddress;
    public uint LocalPort;
    public uint RemoteAddress;
    public uint RemotePort;
    public uint ProcessId;
}

/// <summary>
/// Offsets are ProcessId 0, ParentId 4, Flags 8, Length 9, Digest 11 and Signature 39, for 67 bytes
/// in all. Both arrays must hold exactly 28 bytes, or the marshaller throws when copying to native
/// memory.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ProcessRecord
{
    public uint ProcessId;
    public uint ParentId;
    public byte Flags;
    public ushort Length;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Digest;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Signature;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ImageEntry
{
    public uint Id;
    public ushort Flags;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Checksum;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExtendedEntry
{
    public uint Id;
    public uint Size;
    public ushort Flags;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Digest;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Signature;
}
