/*
 * Cdecl function-pointer delegate types for native driver calls back into managed code, and two
 * sequential, byte-packed structs that group them. DriverCallbackTable holds 16 callbacks for
 * process records, buffers, handles, image entries, extended entries, send and receive data, reset
 * and shutdown. CallbackPair holds the connection closed and opened callbacks. Each struct is
 * marshalled field by field as a list of function pointers, so its field order must match the
 * layout the native side reads.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Cdecl tells the marshaller the native caller clears the stack after the call; a mismatched
/// convention corrupts the stack on each callback.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void HandleCloseCallback(ulong id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void HandleOpenCallback(ulong id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ImageLoadCallback(ulong id, ref ImageEntry entry);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ImageUnloadCallback(ulong id, ref ImageEntry entry);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ExtendedEntryCallback(ulong id, ref ExtendedEntry entry);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void SendCallback(ulong id, IntPtr source, IntPtr buffer, int length, IntPtr context);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ReceiveCallback(ulong id, IntPtr source, IntPtr buffer, int length, IntPtr context);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ConnectionOpenedCallback(IntPtr handle, int length, ref NetworkEventInfo info);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ConnectionClosedCallback(IntPtr handle, int length, ref NetworkEventInfo info);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void HandleAcquireCallback(ulong id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void HandleReleaseCallback(ulong id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ProcessEventCallback(ulong id, ref ProcessRecord record);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ProcessUpdateCallback(ulong id, ref ProcessRecord record);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ProcessRemoveCallback(ulong id, ref ProcessRecord record);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void BufferCallback(ulong id, IntPtr buffer, int length);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void BufferFlushCallback(ulong id, IntPtr buffer, int length);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ResetCallback();

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ShutdownCallback();

/// <summary>
/// Table of callbacks handed to the native driver
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct DriverCallbackTable
{
    /// <summary>
    /// With sequential layout and Pack = 1, each delegate becomes a pointer at its field's
    /// position. Reordering or inserting a field moves every later callback. The delegates must
    /// stay referenced from managed code while native code may call them, or the garbage collector
    /// can free them.
    /// </summary>
    public ShutdownCallback Shutdown;
    public ResetCallback Reset;
    public ProcessUpdateCallback ProcessUpdate;
    public ProcessRemoveCallback ProcessRemove;
    public ProcessEventCallback ProcessEvent;
    public BufferFlushCallback BufferFlush;
    public BufferCallback Buffer;
    public HandleAcquireCallback HandleAcquire;
    public HandleReleaseCallback HandleRelease;
    public ImageUnloadCallback ImageUnload;
    public ExtendedEntryCallback ExtendedEntry;
    public ImageLoadCallback ImageLoad;
    public SendCallback Send;
    public ReceiveCallback Receive;
    public HandleCloseCallback HandleClose;
    public HandleOpenCallback HandleOpen;
}

/// <summary>
/// Connection callbacks handed to the native driver
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct CallbackPair
{
    /// <summary>
    /// Closed is stored before Opened; the native side sees them in that order.
    /// </summary>
    public ConnectionClosedCallback Closed;
    public ConnectionOpenedCallback Opened;
}
