using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nfapinet
{
#pragma warning disable 1591

/// <summary>
/// Pack = 1 removes all padding, so direction is a single byte followed directly by localPort. The
/// native rule struct must be packed the same way.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct NF_RULE
{
	public Int32 protocol;   // IPPROTO_TCP/IPPROTO_UDP
	public UInt32 processId;  // 0 - any app
    [MarshalAs(UnmanagedType.I1)]
    public Byte direction; // NF_D_IN/NF_D_OUT/NF_D_BOTH
	public UInt16 localPort; // 0 - any port   
	public UInt16 remotePort; // 0 - any port   
	public UInt16 ip_family;  // AF_INET/AF_INET6
	/// <summary>
	/// Sixteen bytes holds an IPv6 address, the larger of the two families in ip_family.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public Byte[] localIpAddress; // All zero - any address
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public Byte[] localIpAddressMask; // All zero - any address
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public Byte[] remoteIpAddress; // All zero - any address
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public Byte[] remoteIpAddressMask; // All zero - any address
	public UInt32 filteringFlag; // NF_ALLOW/NF_BLOCK	
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct NF_UDP_OPTIONS
{
	public UInt32 flags;  // Reserved
	public Int32 optionsLength; 
	/// <summary>
	/// Only one byte is marshalled here, whatever optionsLength says.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=1)]
	public Byte[] options; // User-defined options
}
#pragma warning restore 1591
}
