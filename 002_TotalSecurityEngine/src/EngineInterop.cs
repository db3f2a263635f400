/*
 * Declares the managed side of a native callback boundary. Two interfaces have overloaded
 * Attach/Detach and Bind/Unbind members keyed by a 64-bit id, and a third passes raw buffers with
 * a RecordHeader. The cdecl delegate types mirror those members so native code can call them
 * through function pointers: NativeCallback and NativeNotifier have the shape of Notify and
 * Report, ReleaseHandler and CloseHandler that of Release, and the three CertificateInfo delegates
 * that of the ref Bind overload.
 */
using System;
using System.Runtime.InteropServices;

public interface IDriverAttachment
{
    void Attach();
    void Detach();
    /// <summary>
    /// The ref and by-value overloads differ only in how info is passed; with ref, changes the
    /// implementation makes to info reach the caller's copy.
    /// </summary>
    void Attach(ulong id, ref CertificateInfo info);
    void Attach(ulong id, CertificateInfo info);
    void Detach(ulong id, CertificateInfo info);
    void Attach(ulong id, Descriptor descriptor);
    void Attach(ulong id, ref ExtendedDescriptor descriptor);
    void Detach(ulong id, Descriptor descriptor);
    FilterAction Attach(ulong id, ref HttpMessage message);
    NetfilterStatus Attach(ulong id, IntPtr buffer, int length);
    NetfilterStatus Detach(ulong id, IntPtr buffer, int length);
    NetfilterStatus Attach(ulong id, int value);
    NetfilterStatus Attach(ulong id, IntPtr address, IntPtr buffer, int length, IntPtr options, int optionsLength);
    NetfilterStatus Detach(ulong id, IntPtr address, IntPtr buffer, int length, IntPtr options, int optionsLength);
    NetfilterStatus Detach(ulong id, int value);
}

public interface IDriverBinding
{
    void Bind();
    void Unbind();
    void Bind(ulong id, ref CertificateInfo info);
    void Bind(ulong id, CertificateInfo info);
    void Unbind(ulong id, CertificateInfo info);
    void Bind(ulong id, IntPtr buffer, int length);
    void Unbind(ulong id, IntPtr buffer, int length);
    void Bind(ulong id);
    void Unbind(ulong id);
    void Bind(ulong id, Descriptor descriptor);
    void Bind(ulong id, ref ExtendedDescriptor descriptor);
    void Unbind(ulong id, Descriptor descriptor);
    void Bind(ulong id, IntPtr address, IntPtr buffer, int length, IntPtr options, int optionsLength);
    void Unbind(ulong id, IntPtr address, IntPtr buffer, int length, IntPtr options, int optionsLength);
    void Release(ulong id);
    void Reset(ulong id);
}

public interface IStructNotifier
{
    void Notify(IntPtr buffer, int length, ref RecordHeader header);
    void Report(IntPtr buffer, int length, ref RecordHeader header);
}

/// <summary>
/// Cdecl makes the native caller clean up the stack. A delegate of this type handed to native code
/// has to stay referenced from managed code for as long as native code may call it, or the garbage
/// collector can reclaim it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NativeCallback(IntPtr buffer, int length, ref RecordHeader header);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ReleaseHandler(ulong id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NativeNotifier(IntPtr buffer, int length, ref RecordHeader header);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CloseHandler(ulong id);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void QueryHandler(ulong id, ref CertificateInfo info);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void InfoHandler(ulong id, ref CertificateInfo info);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void UpdateHandler(ulong id, ref CertificateInfo info);
