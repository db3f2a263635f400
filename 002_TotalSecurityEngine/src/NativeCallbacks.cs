/*
 * Declares Cdecl delegate types that native code calls back through. Each carries a 64-bit
 * connection id, and data events also pass a buffer pointer with its byte length.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// These also use Cdecl, but they all return void, so none can stand in for a pfapinet delegate
/// that returns a NetfilterStatus or FilterAction.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void DataCallback(UInt64 id, IntPtr buf, int len);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ShutdownCallback();

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void DataPartCallback(UInt64 id, IntPtr buf, int len);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NotifyCallback();

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ConnectionCallback(UInt64 id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CloseCallback(UInt64 id);

/// <summary>
/// The connection info is passed by ref, so it is marshaled as a Descriptor from the native pointer
/// and not handed over as a raw IntPtr.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ConnectionInfoCallback(UInt64 id, ref Descriptor pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ConnectRequestCallback(UInt64 id, ref ExtendedDescriptor pConnReq);

/// <summary>
/// remoteAddress and options arrive as raw pointers, so reading them needs Marshal calls.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void UdpPostSendCallback(UInt64 id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void UdpInfoCallback(UInt64 id, ref Descriptor pConnInfo);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void UdpPostReceiveCallback(UInt64 id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options);
