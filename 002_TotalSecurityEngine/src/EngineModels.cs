/*
 * Defines Pack=1 sequential structs that are copied to and from native memory, so each field sits
 * at a fixed byte offset with no padding. ComponentTable holds sixteen delegates, marshaled as
 * function pointers, in a fixed slot order. The other structs carry ids, ranges, stamps and
 * certificate data passed through the callbacks.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Slot order is the layout the native side reads, so reordering or inserting fields shifts every
/// later pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct ComponentTable
{
    public NotifyCallback Entry01;
    public ShutdownCallback Entry02;
    public InfoHandler Entry03;
    public UpdateHandler Entry04;
    public QueryHandler Entry05;
    public DataCallback Entry06;
    public DataPartCallback Entry07;
    public ReleaseHandler Entry08;
    public CloseHandler Entry09;
    public UdpInfoCallback Entry10;
    public ConnectRequestCallback Entry11;
    public ConnectionInfoCallback Entry12;
    public UdpPostSendCallback Entry13;
    public UdpPostReceiveCallback Entry14;
    public ConnectionCallback Entry15;
    public CloseCallback Entry16;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ItemBlock
{
    public uint Count;
    public Extent Range;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Extent
{
    public ulong Start;
    public ulong End;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Stamp
{
    public ulong Ticks;
    public uint Sequence;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Identifier128
{
    public ulong Low;
    public ulong High;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct CallbackPair
{
    public NativeCallback Primary;
    public NativeNotifier Secondary;
}

/// <summary>
/// With Pack=1 the header is 22 bytes: Kind at offset 0, then Size at 2, Offset at 6, Length at 10,
/// Mask at 14 and Extra at 18. Default packing would insert two bytes after Kind.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RecordHeader
{
    public ushort Kind;
    public uint Size;
    public uint Offset;
    public uint Length;
    public uint Mask;
    public uint Extra;
}

/// <summary>
/// The packed size is 67 bytes: Size at 0, Flags at 4, Level at 8, Reserved at 9, Hash at 11 and
/// Signature at 39. Each ByValArray is laid out inline as 28 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CertificateInfo
{
    public uint Size;
    public uint Flags;
    public byte Level;
    public ushort Reserved;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Hash;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Signature;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Descriptor
{
    public uint Size;
    public ushort Mode;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Data;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExtendedDescriptor
{
    public uint Size;
    public uint Attributes;
    public ushort Mode;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Hash;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
    public byte[] Signature;
}
