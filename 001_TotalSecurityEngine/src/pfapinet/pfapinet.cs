/**************************************

    PFApiDLL .NET Wrapper Library

**************************************/

using System;
using System.Runtime.InteropServices;
namespace pfapinet
{
	/// <summary>
	/// Holds the callback table passed to the native PFApiDLL library, with one delegate field for
	/// each event: thread start and end, TCP and UDP connection life cycle, data availability, and
	/// post-send, post-receive and suspend-state hooks. Pack=1 and the declared field order set the
	/// native layout, so reordering fields breaks the match. Delegates stored here must stay
	/// referenced for as long as native code can call them, or the garbage collector may free them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,Pack=1)]
	public struct PFEventsInternal
	{
		public cbd_threadStart threadStart;
		public cbd_threadEnd threadEnd;

		public cbd_tcpConnectRequest tcpConnectRequest;
		public cbd_tcpConnected tcpConnected;
		public cbd_tcpClosed tcpClosed;

		public cbd_udpCreated udpCreated;
		public cbd_udpConnectRequest udpConnectRequest;
		public cbd_udpClosed udpClosed;

		public cbd_dataAvailable dataAvailable;
		public cbd_dataPartAvailable dataPartAvailable;

		public cbd_tcpPostSend tcpPostSend;
		public cbd_tcpPostReceive tcpPostReceive;
		public cbd_tcpSetConnectionState tcpSetConnectionState;

		public cbd_udpPostSend udpPostSend;
		public cbd_udpPostReceive udpPostReceive;
		public cbd_udpSetConnectionState udpSetConnectionState;
	};

	/// <summary>
	/// Every callback uses Cdecl and identifies its connection or object by a 64-bit id.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_dataAvailable(UInt64 id, IntPtr pObject);
	/// <summary>
	/// Unlike dataAvailable, this callback returns a Verdict to the native caller.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate Verdict cbd_dataPartAvailable(UInt64 id, IntPtr pObject);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_tcpClosed(UInt64 id, ref FileDescriptor pConnInfo);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_tcpConnectRequest(UInt64 id, ref FileDescriptor pConnInfo);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_tcpConnected(UInt64 id, ref FileDescriptor pConnInfo);
	/// <summary>
	/// buf points to len bytes of unmanaged memory. Read it through Marshal or unsafe code, not as
	/// a managed array.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IoResult cbd_tcpPostReceive(UInt64 id, IntPtr buf, int len);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IoResult cbd_tcpPostSend(UInt64 id, IntPtr buf, int len);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IoResult cbd_tcpSetConnectionState(UInt64 id, int suspended);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_threadEnd();
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_threadStart();
	/// <summary>
	/// UDP create and close pass a BasicFileDescriptor, TCP events pass a FileDescriptor, and a UDP
	/// connect request passes a FileRecord.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_udpClosed(UInt64 id, ref BasicFileDescriptor pConnInfo);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_udpConnectRequest(UInt64 id, ref FileRecord pConnReq);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void cbd_udpCreated(UInt64 id, ref BasicFileDescriptor pConnInfo);
	/// <summary>
	/// remoteAddress and options arrive as raw pointers beside the data buffer and are not
	/// marshalled into managed types.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IoResult cbd_udpPostReceive(UInt64 id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IoResult cbd_udpPostSend(UInt64 id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IoResult cbd_udpSetConnectionState(UInt64 id, int suspended);
}
