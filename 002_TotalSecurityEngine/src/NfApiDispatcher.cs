using System;
using System.Runtime.InteropServices;

/// <summary>
/// Static pass-through from filter enable and disable calls to the IDriverBinding in native; native
/// must be set before any call or each one throws a NullReferenceException.
/// </summary>
internal sealed class NfApiDispatcher
{
    public NfApiDispatcher()
    {
    }

    public static IDriverBinding native = null;

    public static void EnableFilter()
    {
        native.Bind();
    }

    public static void DisableFilter()
    {
        native.Unbind();
    }

    public static void EnableFilterRecord(ulong id, ref CertificateInfo record)
    {
        native.Bind(id, ref record);
    }

    /// <summary>
    /// Despite its name, this calls Bind with the record passed by value, not Unbind.
    /// </summary>
    public static void DisableFilterRecordCopy(ulong id, ref CertificateInfo record)
    {
        native.Bind(id, record);
    }

    public static void DisableFilterByRecord(ulong id, ref CertificateInfo record)
    {
        native.Unbind(id, record);
    }

    public static void EnableFilterBuffer(ulong id, IntPtr buffer, int length)
    {
        native.Bind(id, buffer, length);
    }

    public static void DisableFilterBuffer(ulong id, IntPtr buffer, int length)
    {
        native.Unbind(id, buffer, length);
    }

    public static void EnableFilterHandle(ulong id)
    {
        native.Bind(id);
    }

    public static void DisableFilterHandle(ulong id)
    {
        native.Unbind(id);
    }

    public static void EnableFilterPayload(ulong id, ref Descriptor payload)
    {
        native.Bind(id, payload);
    }

    public static void EnableFilterByHandle(ulong id, ref ExtendedDescriptor descriptor)
    {
        native.Bind(id, ref descriptor);
    }

    public static void DisableFilterPayload(ulong id, ref Descriptor payload)
    {
        native.Unbind(id, payload);
    }

    /// <summary>
    /// A zero options pointer sends no options and size 0. Otherwise the size is the 8 bytes before
    /// the variable part plus optionsLength, so an optionsLength of 12 gives 20 bytes.
    /// </summary>
    public static void EnableFilterWithOptions(ulong id, IntPtr buffer, IntPtr address, int length, IntPtr options)
    {
        nfapinet.NF_UDP_OPTIONS udpOptions;
        int optionsSize;
        if (options.ToInt64() != 0L)
        {
            udpOptions = (nfapinet.NF_UDP_OPTIONS)Marshal.PtrToStructure(options, typeof(nfapinet.NF_UDP_OPTIONS));
            optionsSize = 8 + udpOptions.optionsLength;
            native.Bind(id, buffer, address, length, options, optionsSize);
        }
        else
        {
            native.Bind(id, buffer, address, length, IntPtr.Zero, 0);
        }
    }

    /// <summary>
    /// Uses the same size rule as EnableFilterWithOptions: the 8 bytes before the variable part
    /// plus optionsLength, or size 0 with no options.
    /// </summary>
    public static void DisableFilterWithOptions(ulong id, IntPtr buffer, IntPtr address, int length, IntPtr options)
    {
        nfapinet.NF_UDP_OPTIONS udpOptions;
        int optionsSize;
        if (options.ToInt64() != 0L)
        {
            udpOptions = (nfapinet.NF_UDP_OPTIONS)Marshal.PtrToStructure(options, typeof(nfapinet.NF_UDP_OPTIONS));
            optionsSize = 8 + udpOptions.optionsLength;
            native.Unbind(id, buffer, address, length, options, optionsSize);
        }
        else
        {
            native.Unbind(id, buffer, address, length, IntPtr.Zero, 0);
        }
    }

    public static void ReleaseHandle(ulong id)
    {
        native.Release(id);
    }

    public static void ResetFilterHandle(ulong id)
    {
        native.Reset(id);
    }
}
