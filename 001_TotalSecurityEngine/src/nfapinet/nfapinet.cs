/**************************************

    NetFirewall API .NET Managed Wrapper

**************************************/


using System;
using System.Runtime.InteropServices;

namespace nfapinet
{
	/// <summary>
	/// Declares byte-packed structs for the native NetFirewall API: a filter rule and a UDP options
	/// header. Pack=1 leaves no padding, so NF_RULE marshals to 4+4+1+2+2+2+64+4 = 83 bytes, and
	/// its fields must keep the native order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,Pack=1)]
	public struct NF_RULE
	{
		public Int32 protocol;
		public UInt32 processId;
		public byte direction;
		public UInt16 localPort;
		public UInt16 remotePort;
		public UInt16 ip_family;
		/// <summary>
		/// Each address array must hold exactly 16 bytes, or marshalling fails.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public byte[] localIpAddress;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public byte[] localIpAddressMask;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public byte[] remoteIpAddress;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
		public byte[] remoteIpAddressMask;
		public UInt32 filteringFlag;
	};

	[StructLayout(LayoutKind.Sequential,Pack=1)]
	public struct NF_UDP_OPTIONS
	{
		public UInt32 flags;
		public Int32 optionsLength;
		/// <summary>
		/// Struct marshalling copies only this one byte, whatever optionsLength says.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=1)]
		public byte[] options;
	};


}
