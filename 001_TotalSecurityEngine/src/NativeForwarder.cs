/// <summary>
/// Static forwarder to the network filter driver. Every member calls through nativeBindings, which
/// must be assigned before the first call; otherwise each call throws NullReferenceException.
/// </summary>
internal sealed class NativeForwarder
{
    /// <summary>
    /// Shared by all callers. Replacing this instance redirects every forwarder at once.
    /// </summary>
    public static IDriverPortAsync nativeBindings;
    public NativeForwarder()
    {
    }
    /// <summary>
    /// The returned tasks are not awaited. Each forwarder returns as soon as the call is issued,
    /// and failures are not seen here.
    /// </summary>
    public static void ForwardPrimary()
    {
        NativeForwarder.nativeBindings.ConnectAsync();
    }
    public static void ForwardSecondary()
    {
        NativeForwarder.nativeBindings.DisconnectAsync();
    }
    public static void ForwardPrimaryByRef(ulong id, ref FileDescriptor descriptor)
    {
        NativeForwarder.nativeBindings.ReadAsync(id, ref descriptor);
    }
    public static void ForwardSecondaryByRef(ulong id, ref FileDescriptor descriptor)
    {
        NativeForwarder.nativeBindings.ReadValueAsync(id, descriptor);
    }
    public static void ForwardTertiaryByRef(ulong id, ref FileDescriptor descriptor)
    {
        NativeForwarder.nativeBindings.WriteAsync(id, descriptor);
    }
    public static void ForwardPrimaryBuffer(ulong id, nint buffer, int length)
    {
        NativeForwarder.nativeBindings.ReadBufferAsync(id, buffer, length);
    }
    public static void ForwardSecondaryBuffer(ulong id, nint buffer, int length)
    {
        NativeForwarder.nativeBindings.WriteBufferAsync(id, buffer, length);
    }
    public static void ForwardPrimaryHandle(ulong id)
    {
        NativeForwarder.nativeBindings.QueryAsync(id);
    }
    public static void ForwardSecondaryHandle(ulong id)
    {
        NativeForwarder.nativeBindings.CancelAsync(id);
    }
    public static void ForwardPrimaryRef(ulong id, ref BasicFileDescriptor descriptor)
    {
        NativeForwarder.nativeBindings.ReadBasicAsync(id, descriptor);
    }
    public static void ForwardPrimaryHandleRef(ulong id, ref FileRecord record)
    {
        NativeForwarder.nativeBindings.ReadRecordAsync(id, ref record);
    }
    public static void ForwardSecondaryRef(ulong id, ref BasicFileDescriptor descriptor)
    {
        NativeForwarder.nativeBindings.WriteBasicAsync(id, descriptor);
    }
    /// <summary>
    /// A null options pointer is passed through as IntPtr.Zero with size 0. Otherwise the size sent
    /// is an 8-byte fixed part plus the structure's own optionsLength.
    /// </summary>
    public static unsafe void ForwardPrimaryOptions(ulong id, nint remoteAddress, nint buffer, int length, System.IntPtr options)
    {
		if (options.ToInt64() == 0)
		{
			NativeForwarder.nativeBindings.ControlAsync(id, remoteAddress, buffer, length, System.IntPtr.Zero, 0);
		}
		else
		{
			nfapinet.NF_UDP_OPTIONS udpOptions = (nfapinet.NF_UDP_OPTIONS)System.Runtime.InteropServices.Marshal.PtrToStructure(options, typeof(nfapinet.NF_UDP_OPTIONS));
			// For example, an optionsLength of 12 gives optionsSize 20. The native block must
			// really hold that many bytes.
			int optionsSize = 8 + udpOptions.optionsLength;
			NativeForwarder.nativeBindings.ControlAsync(id, remoteAddress, buffer, length, options, optionsSize);
		}
    }
    /// <summary>
    /// Uses the same options sizing rule as ForwardPrimaryOptions.
    /// </summary>
    public static unsafe void ForwardSecondaryOptions(ulong id, nint remoteAddress, nint buffer, int length, System.IntPtr options)
    {
		if (options.ToInt64() == 0)
		{
			NativeForwarder.nativeBindings.SendAsync(id, remoteAddress, buffer, length, System.IntPtr.Zero, 0);
		}
		else
		{
			nfapinet.NF_UDP_OPTIONS udpOptions = (nfapinet.NF_UDP_OPTIONS)System.Runtime.InteropServices.Marshal.PtrToStructure(options, typeof(nfapinet.NF_UDP_OPTIONS));
			int optionsSize = 8 + udpOptions.optionsLength;
			NativeForwarder.nativeBindings.SendAsync(id, remoteAddress, buffer, length, options, optionsSize);
		}
    }
    /// <summary>
    /// Lock and Unlock take the same id, so callers should pair them.
    /// </summary>
    public static void ForwardTertiaryHandle(ulong id)
    {
        NativeForwarder.nativeBindings.Lock(id);
    }
    public static void ForwardQuaternaryHandle(ulong id)
    {
        NativeForwarder.nativeBindings.Unlock(id);
    }

}
