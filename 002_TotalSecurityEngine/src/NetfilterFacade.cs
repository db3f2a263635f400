/*
 * Routes network filter calls from static methods to a single shared IDriverAttachment held in
 * Backend. Each Send overload forwards its arguments to a Backend.Attach overload, and most
 * Receive overloads forward to Detach. Status and action results pass back unchanged. Backend must
 * be assigned before any call, since a null Backend makes every method throw
 * NullReferenceException.
 */
using System;
using System.Runtime.InteropServices;

public sealed class NetfilterFacade
{
    public NetfilterFacade()
    {
    }

    /// <summary>
    /// The one backend shared by all callers; the static methods read it on each call.
    /// </summary>
    public static IDriverAttachment Backend = null;

    public static void Send()
    {
        Backend.Attach();
    }

    public static void Receive()
    {
        Backend.Detach();
    }

    public static void Send(ulong id, ref CertificateInfo certificate)
    {
        Backend.Attach(id, ref certificate);
    }

    public static void Receive(ulong id, ref CertificateInfo certificate)
    {
        Backend.Attach(id, certificate);
    }

    public static void Receive2(ulong id, ref CertificateInfo certificate)
    {
        Backend.Detach(id, certificate);
    }

    public static void Send(ulong id, ref Descriptor descriptor)
    {
        Backend.Attach(id, descriptor);
    }

    public static void Send(ulong id, ref ExtendedDescriptor descriptor)
    {
        Backend.Attach(id, ref descriptor);
    }

    public static void Receive(ulong id, ref Descriptor descriptor)
    {
        Backend.Detach(id, descriptor);
    }

    public static void Send(ulong id, IntPtr data)
    {
        // The raw pointer is wrapped in an HttpMessage before being passed on. The message's
        // content is not inspected here.
        HttpMessage message = new HttpMessage(data, false);
        Backend.Attach(id, ref message);
    }

    /// <summary>
    /// Same forwarding as the Send overload above it, except the FilterAction from Attach goes back
    /// to the caller.
    /// </summary>
    public static FilterAction Query(ulong id, IntPtr data)
    {
        HttpMessage message = new HttpMessage(data, false);
        FilterAction action = Backend.Attach(id, ref message);
        return action;
    }

    public static NetfilterStatus Send(ulong id, IntPtr buffer, int length)
    {
        NetfilterStatus status = Backend.Attach(id, buffer, length);
        return status;
    }

    public static NetfilterStatus Receive(ulong id, IntPtr buffer, int length)
    {
        NetfilterStatus status = Backend.Detach(id, buffer, length);
        return status;
    }

    public static NetfilterStatus Send(ulong id, int value)
    {
        NetfilterStatus status = Backend.Attach(id, value);
        return status;
    }

    public static NetfilterStatus Send(ulong id, IntPtr remoteAddress, IntPtr buffer, int length, IntPtr options)
    {
        NetfilterStatus status;
        // A zero options pointer means no options: zero and a size of 0 are passed on.
        if (options.ToInt64() != 0L)
        {
            nfapinet.NF_UDP_OPTIONS udpOptions = (nfapinet.NF_UDP_OPTIONS)Marshal.PtrToStructure(options, typeof(nfapinet.NF_UDP_OPTIONS));
            // The size passed on is 8 plus optionsLength read from the structure, so an
            // optionsLength of 20 gives 28 bytes.
            int optionsSize = 8 + udpOptions.optionsLength;
            status = Backend.Attach(id, remoteAddress, buffer, length, options, optionsSize);
        }
        else
        {
            status = Backend.Attach(id, remoteAddress, buffer, length, IntPtr.Zero, 0);
        }
        return status;
    }

    public static NetfilterStatus Receive(ulong id, IntPtr remoteAddress, IntPtr buffer, int length, IntPtr options)
    {
        NetfilterStatus status;
        // Mirrors the Send version: the options size is 8 plus optionsLength, or zero and 0 when
        // no options pointer is given.
        if (options.ToInt64() != 0L)
        {
            nfapinet.NF_UDP_OPTIONS udpOptions = (nfapinet.NF_UDP_OPTIONS)Marshal.PtrToStructure(options, typeof(nfapinet.NF_UDP_OPTIONS));
            int optionsSize = 8 + udpOptions.optionsLength;
            status = Backend.Detach(id, remoteAddress, buffer, length, options, optionsSize);
        }
        else
        {
            status = Backend.Detach(id, remoteAddress, buffer, length, IntPtr.Zero, 0);
        }
        return status;
    }

    public static NetfilterStatus Receive(ulong id, int value)
    {
        NetfilterStatus status = Backend.Detach(id, value);
        return status;
    }
}
