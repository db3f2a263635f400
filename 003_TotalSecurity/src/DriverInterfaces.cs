/*
 * Three interfaces for receiving native driver events in managed code. IDriverIoHandler and
 * IDriverSession each take the same families of arguments: a ulong id with a ProcessRecord, an
 * ImageEntry, an ExtendedEntry, a raw buffer and length, or a source, buffer, context and flags
 * set. IPacketNotifier has exactly the handle, length and NetworkEventInfo parameters of the
 * ConnectionOpened and ConnectionClosed native callbacks.
 */
using System;

public interface IDriverIoHandler
{
    void Send();
    void Receive();
    /// <summary>
    /// The ref overload lets the implementer read and change the caller's struct, while the
    /// by-value overload below gets its own copy.
    /// </summary>
    void Send(ulong id, ref ProcessRecord record);
    void Send(ulong id, ProcessRecord record);
    void Receive(ulong id, ProcessRecord record);
    void Send(ulong id, ImageEntry entry);
    void Send(ulong id, ref ExtendedEntry entry);
    void Receive(ulong id, ImageEntry entry);
    /// <summary>
    /// Only these overloads return an IoResult; the rest are void.
    /// </summary>
    IoResult Send(ulong id, IntPtr buffer, int length);
    IoResult Receive(ulong id, IntPtr buffer, int length);
    IoResult Send(ulong id, int length);
    IoResult Send(ulong id, IntPtr source, IntPtr buffer, int length, IntPtr context, int flags);
    IoResult Receive(ulong id, IntPtr source, IntPtr buffer, int length, IntPtr context, int flags);
    IoResult Receive(ulong id, int length);
}

public interface IDriverSession
{
    void Connect();
    void Disconnect();
    void Connect(ulong id, ref ProcessRecord record);
    void Connect(ulong id, ProcessRecord record);
    void Disconnect(ulong id, ProcessRecord record);
    void Connect(ulong id, IntPtr buffer, int length);
    void Disconnect(ulong id, IntPtr buffer, int length);
    void Connect(ulong id);
    void Disconnect(ulong id);
    void Connect(ulong id, ImageEntry entry);
    void Connect(ulong id, ref ExtendedEntry entry);
    void Disconnect(ulong id, ImageEntry entry);
    void Connect(ulong id, IntPtr source, IntPtr buffer, int length, IntPtr context, int flags);
    void Disconnect(ulong id, IntPtr source, IntPtr buffer, int length, IntPtr context, int flags);
    void Reset(ulong id);
    void Release(ulong id);
}

public interface IPacketNotifier
{
    void NotifyConnection(IntPtr handle, int length, ref NetworkEventInfo info);
    void NotifyConnectionClosed(IntPtr handle, int length, ref NetworkEventInfo info);
}
