/*
 * Declares the Cdecl callback types for the pfapinet filter and PFEventsInternal, a packed struct
 * with one delegate per event. Native code gets the struct as a table of function pointers. TCP
 * events receive a CertificateInfo by ref, and UDP events receive a Descriptor or
 * ExtendedDescriptor. Data and post-send or receive callbacks return a status or action to native
 * code. The runtime may collect a delegate whose only reference is a marshaled function pointer,
 * so each delegate in the table must stay referenced while native code may still call it.
 */
using System;
using System.Runtime.InteropServices;

namespace pfapinet
{
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_threadStart();

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_threadEnd();

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_tcpConnectRequest(UInt64 id,ref CertificateInfo pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_tcpConnected(UInt64 id,ref CertificateInfo pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_tcpClosed(UInt64 id, ref CertificateInfo pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_udpCreated(UInt64 id,ref Descriptor pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_udpConnectRequest(UInt64 id,ref ExtendedDescriptor pConnReq);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_udpClosed(UInt64 id,ref Descriptor pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void cbd_dataAvailable(UInt64 id,IntPtr pObject);

/// <summary>
/// A FilterAction is returned for each part, so the handler decides on the data while it is still
/// arriving.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate FilterAction cbd_dataPartAvailable(UInt64 id, IntPtr pObject);

/// <summary>
/// The buffer is native memory valid only for this call, so its bytes must be copied out before
/// returning.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate NetfilterStatus cbd_tcpPostSend(UInt64 id, IntPtr buf, int len);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate NetfilterStatus cbd_tcpPostReceive(UInt64 id, IntPtr buf, int len);

/// <summary>
/// suspended is a C int, not a bool, so it marshals with no size change.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate NetfilterStatus cbd_tcpSetConnectionState(UInt64 id, int suspended);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate NetfilterStatus cbd_udpPostSend(UInt64 id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate NetfilterStatus cbd_udpPostReceive(UInt64 id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate NetfilterStatus cbd_udpSetConnectionState(UInt64 id, int suspended);

/// <summary>
/// Sequential layout with Pack=1 fixes the field order and offsets, so reordering, adding or
/// removing a field shifts every later function pointer the native side reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PFEventsInternal
{
    /// <summary>
    /// The thread start and end hooks come first, followed by the TCP, UDP, data, and post or state
    /// events.
    /// </summary>
    public pfapinet.cbd_threadStart threadStart;
    public pfapinet.cbd_threadEnd threadEnd;
    public pfapinet.cbd_tcpConnectRequest tcpConnectRequest;
    public pfapinet.cbd_tcpConnected tcpConnected;
    public pfapinet.cbd_tcpClosed tcpClosed;
    public pfapinet.cbd_udpCreated udpCreated;
    public pfapinet.cbd_udpConnectRequest udpConnectRequest;
    public pfapinet.cbd_udpClosed udpClosed;
    public pfapinet.cbd_dataAvailable dataAvailable;
    public pfapinet.cbd_dataPartAvailable dataPartAvailable;
    public pfapinet.cbd_tcpPostSend tcpPostSend;
    public pfapinet.cbd_tcpPostReceive tcpPostReceive;
    public pfapinet.cbd_tcpSetConnectionState tcpSetConnectionState;
    public pfapinet.cbd_udpPostSend udpPostSend;
    public pfapinet.cbd_udpPostReceive udpPostReceive;
    public pfapinet.cbd_udpSetConnectionState udpSetConnectionState;
}
}//pfapinet
