/*
 * Wraps the native nfapi filtering library: P/Invoke declarations for driver, connection, rule,
 * flow-control and statistics calls, plus managed helpers that prepare arguments for them.
 * InitializeDriver fills a table of sixteen delegates bound to NfApiDispatcher, copies it to
 * unmanaged memory and hands its address to nf_init. RegisterIpHandlers does the same for a
 * two-delegate IP handler pair through nf_setIPEventHandler. The delegate structs and their
 * unmanaged copies sit in static fields shared by the whole process, so calling either method
 * again overwrites them. AddRule and AddRules pad address and mask fields to 16 bytes before
 * marshalling rules to the driver.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Every member is static, so all registration state is process-wide rather than per instance.
/// </summary>
public sealed class FirewallApi
{
    #region Static Members
    /// <summary>
    /// Managed copy of the callback table given to nf_init. Keeping it in a static field keeps its
    /// delegates reachable, so the garbage collector does not reclaim them while the driver can
    /// still call the function pointers marshalled from them.
    /// </summary>
    static ComponentTable eventTable;
    /// <summary>
    /// Plays the same role for the IP handler pair that RegisterIpHandlers registers.
    /// </summary>
    static CallbackPair ipEventHandlers;
    /// <summary>
    /// Unmanaged copy of eventTable whose address is passed to nf_init; it is IntPtr.Zero until
    /// InitializeDriver runs.
    /// </summary>
    static IntPtr driverConfigPtr = IntPtr.Zero;
    /// <summary>
    /// Unmanaged copy of ipEventHandlers passed to nf_setIPEventHandler; it is IntPtr.Zero until
    /// RegisterIpHandlers runs.
    /// </summary>
    static IntPtr eventHandlerConfigPtr = IntPtr.Zero;
    #endregion
    /////////////////////////////////////////////////////////////////////////////////////
    #region PInvoke for native methods

    // Initializes library and opens kernel driver
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_init(string driverName, IntPtr eventHandlerConfig);

    // Closes kernel driver and cleans library
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern void nf_free();

    // Registers driver
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_registerDriver(string driverName);

    // Unregisters driver
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_unRegisterDriver(string driverName);

    // Sets TCP connection state
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_tcpSetConnectionState(ulong id, int state);

    // Sends data over TCP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_tcpPostSend(ulong id, IntPtr buffer, int len);

    // Emulates receive of data over TCP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_tcpPostReceive(ulong id, IntPtr buffer, int len);

    // Closes TCP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_tcpClose(ulong id);


    // Sets UDP connection state
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_udpSetConnectionState(ulong id, int state);

    // Sends data over UDP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_udpPostSend(ulong id, IntPtr remoteAddress, IntPtr buffer, int len, IntPtr options);

    // Emulates receive of data over UDP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_udpPostReceive(ulong id, IntPtr remoteAddress, IntPtr buffer, int len, IntPtr options);

    // Emulates receive of data over RAW IP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_ipPostReceive(IntPtr buffer, int len, ref RecordHeader remoteAddress);

    // Emulates send of data over RAW IP connection
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_ipPostSend(IntPtr buffer, int len, ref RecordHeader remoteAddress);


    // Adds filtering rules
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    static extern NetfilterStatus nf_addRule(ref nfapinet.NF_RULE rule, int append);


    // Adds filtering rules
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    static extern NetfilterStatus nf_setRules(IntPtr rules, int count);

    // Removes filtering rules
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_deleteRules();

    // Sets TCP connection timeout value
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 nf_setTCPTimeout(UInt32 timeout);

    // Disables TCP filtering on socket
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_tcpDisableFiltering(ulong id);

    // Disables UDP filtering on socket
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_udpDisableFiltering(ulong id);

    // Checks if TCP socket is opened by proxy service
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    static extern bool nf_tcpIsProxy(UInt32 processId);

    // Sets options for kernel-user interaction 
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern void nf_setOptions(UInt32 optionMask, UInt32 optionValue);

    // Completes TCP connect request with response
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_completeTCPConnectRequest(ulong id, ref CertificateInfo info);

    // Completes UDP connect request with response
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_completeUDPConnectRequest(ulong id, ref ExtendedDescriptor info);

    //For getting tcpinfo for migrationn
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_getTCPConnInfo(ulong id, ref CertificateInfo info);

    // For getting udpinfo for  migration
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_getUDPConnInfo(ulong id, ref Descriptor info);

    // Gets name of a process by its ID
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    static extern bool nf_getProcessNameW(UInt32 processId, IntPtr processName, int maxlen);

    // Gets name of a process by its ID from kernel
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    static extern bool nf_getProcessNameFromKernel(UInt32 processId, IntPtr processName, int maxlen);

    // Adjusts process priviledges to be able to send driver commands from service 
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern void nf_adjustProcessPriviledges();

    // binds callbacks to the driver
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    static extern void nf_setIPEventHandler(IntPtr eventHandlerConfig);

    //Add FlowController
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_addFlowCtl(ref Extent fltCTL, ref UInt32 outId);
    //Delete FlowController
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_deleteFlowCtl(UInt32 id);
    //Set TCP FlowCtl 
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_setTCPFlowCtl(ulong cLId, UInt32 flowCtlId);
    //Set UDP FlowCtl
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_setUDPFlowCtl(ulong cLId, UInt32 flowCtlId);
    //Modify Flow Ctl
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_modifyFlowCtl(UInt32 flowCtlId, ref Extent fltCTL);
    //Get Flow Ctl Stat
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_getFlowCtlStat(UInt32 flowCtlId, ref Identifier128 fltCtlStat);
    //Get TCP Stat
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_getTCPStat(UInt64 id, ref Identifier128 conStat);
    //Get UDP Stat
    [DllImport("nfapi", CallingConvention = CallingConvention.Cdecl)]
    public static extern NetfilterStatus nf_getUDPStat(UInt64 id, ref Identifier128 conStat);
    #endregion
    ///////////////////////////////////////////////////////////////////////////////
    #region Easy to use wrappers for native functions
    // Gets the image path of a process by its ID, asking the kernel first
    public static string GetProcessName(UInt32 processId)
    {
        // Allocates 520 bytes, room for 260 UTF-16 characters, and the same 260 is given as maxlen
        // to both lookups.
        IntPtr buffer = Marshal.AllocHGlobal(2 * 260);
        try
        {
            // The kernel lookup runs first. Because || short-circuits, the user-mode lookup runs
            // only when the kernel lookup returns false, and both write into the same buffer.
            if (nf_getProcessNameFromKernel(processId, buffer, 260) || nf_getProcessNameW(processId, buffer, 260))
                return Marshal.PtrToStringUni(buffer);
            // Both lookups failed, so callers get an empty string rather than null.
            return string.Empty;
        }
        finally
        {
            // Frees the buffer on every path, including after PtrToStringUni has copied the name
            // out into a managed string.
            Marshal.FreeHGlobal(buffer);
        }
    }

    //Initializes library and opens kernel driver
    public static NetfilterStatus InitializeDriver(string driverName, IDriverBinding eventhandler)
    {
        // Set before any native call, so the dispatcher's target handler is already in place when
        // the driver starts invoking the table's callbacks.
        NfApiDispatcher.native = eventhandler;
        // Per its declaration comment, this call lets the service send driver commands, and it
        // runs before nf_init opens the driver.
        nf_adjustProcessPriviledges();
        // Starts from an empty table so every slot is reset before being filled.
        eventTable = default(ComponentTable);
        // Slots are positional. The native side decides which event calls which EntryNN, so what
        // reaches each dispatcher method depends on its slot, whatever the method's name suggests.
        // Keep each slot paired with its delegate type when editing.
        eventTable.Entry01 = new NotifyCallback(NfApiDispatcher.EnableFilter);
        eventTable.Entry02 = new ShutdownCallback(NfApiDispatcher.DisableFilter);
        eventTable.Entry03 = new InfoHandler(NfApiDispatcher.EnableFilterRecord);
        eventTable.Entry04 = new UpdateHandler(NfApiDispatcher.DisableFilterRecordCopy);
        eventTable.Entry05 = new QueryHandler(NfApiDispatcher.DisableFilterByRecord);
        eventTable.Entry06 = new DataCallback(NfApiDispatcher.EnableFilterBuffer);
        eventTable.Entry07 = new DataPartCallback(NfApiDispatcher.DisableFilterBuffer);
        eventTable.Entry08 = new ReleaseHandler(NfApiDispatcher.EnableFilterHandle);
        eventTable.Entry09 = new CloseHandler(NfApiDispatcher.DisableFilterHandle);
        eventTable.Entry10 = new UdpInfoCallback(NfApiDispatcher.EnableFilterPayload);
        eventTable.Entry11 = new ConnectRequestCallback(NfApiDispatcher.EnableFilterByHandle);
        eventTable.Entry12 = new ConnectionInfoCallback(NfApiDispatcher.DisableFilterPayload);
        eventTable.Entry13 = new UdpPostSendCallback(NfApiDispatcher.EnableFilterWithOptions);
        eventTable.Entry14 = new UdpPostReceiveCallback(NfApiDispatcher.DisableFilterWithOptions);
        eventTable.Entry15 = new ConnectionCallback(NfApiDispatcher.ReleaseHandle);
        eventTable.Entry16 = new CloseCallback(NfApiDispatcher.ResetFilterHandle);
        // Sizes the unmanaged block by the marshalled layout of ComponentTable, in which each
        // delegate becomes a function pointer.
        driverConfigPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ComponentTable)));
        Marshal.StructureToPtr(eventTable, driverConfigPtr, true);

        // The driver receives the name and the unmanaged table. Its status is returned unchanged,
        // and the allocation stays referenced by driverConfigPtr whatever the status.
        NetfilterStatus status = nf_init(driverName, driverConfigPtr);

        return status;
    }
    //Ensures that address is at least 16 bytes long
    private static void VerifyIp(ref byte[] address)
    {
        // A null array becomes 16 zero bytes.
        if (null == address)
        {
            address = new byte[16];
        }
        else if (address.Length < 16)
        {
            // Shorter arrays are zero-padded at the end. For example, the 4-byte address
            // {192,168,0,1} becomes 16 bytes followed by 12 zeros. Arrays of 16 or more bytes are
            // left as they are.
            Array.Resize(ref address, 16);
        }
    }
    //Simplifies structure layout for rule
    public static NetfilterStatus AddRule(nfapinet.NF_RULE rule, int append)
    {
        // Pads the local and remote addresses and masks to at least 16 bytes, the length of an
        // IPv6 address. VerifyIp takes each field by ref so it can replace the array before
        // nf_addRule marshals the rule.
        VerifyIp(ref rule.localIpAddress);
        VerifyIp(ref rule.localIpAddressMask);
        VerifyIp(ref rule.remoteIpAddress);
        VerifyIp(ref rule.remoteIpAddressMask);
        // The append value is passed through to the native call unchanged.
        return nf_addRule(ref rule, append);
    }
    //Simplifies structure layout for rule
    public static NetfilterStatus AddRules(nfapinet.NF_RULE[] rules)
    {
        // Allocates one contiguous unmanaged block sized for every rule. An empty array allocates
        // zero bytes and passes a count of 0, and a null array throws at rules.Length.
        IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(nfapinet.NF_RULE)) * rules.Length);
        // The write position is kept as a 64-bit address, so adding offsets cannot overflow in a
        // 64-bit process.
        long offset = buffer.ToInt64();
        for (int i = 0; i < rules.Length; i++)
        {
            nfapinet.NF_RULE rule = rules[i];
            VerifyIp(ref rule.localIpAddress);
            VerifyIp(ref rule.localIpAddressMask);
            VerifyIp(ref rule.remoteIpAddress);
            VerifyIp(ref rule.remoteIpAddressMask);
            // fDeleteOld is false because the block is freshly allocated and holds no earlier
            // structures to release.
            Marshal.StructureToPtr(rule, new IntPtr(offset), false);
            // Advances by one marshalled rule size, so rule i lands at offset i × S. With three
            // rules of size S, the offsets are 0, S and 2S.
            offset += Marshal.SizeOf(typeof(nfapinet.NF_RULE));
        }
        // The native side gets the whole block and the count in one call, and the block is freed
        // once that call returns.
        NetfilterStatus status = nf_setRules(buffer, rules.Length);
        Marshal.FreeHGlobal(buffer);
        return status;
    }
    /// <summary>
    /// Stores IPs in the static NativeBridge.Provider, then registers NativeBridge.FetchData and
    /// StoreData with the driver as the Primary and Secondary entries of a CallbackPair.
    /// </summary>
    public static void RegisterIpHandlers(IStructNotifier IPs)
    {
        // Set before the native registration so the bridge callbacks find a provider as soon as
        // the driver can call them.
        NativeBridge.Provider = IPs;
        ipEventHandlers = default(CallbackPair);
        ipEventHandlers.Primary = new NativeCallback(NativeBridge.FetchData);
        ipEventHandlers.Secondary = new NativeNotifier(NativeBridge.StoreData);
        // Each delegate is marshalled as a function pointer into this unmanaged block, and the
        // block's address is what nf_setIPEventHandler receives.
        eventHandlerConfigPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CallbackPair)));
        Marshal.StructureToPtr(ipEventHandlers, eventHandlerConfigPtr, true);
        nf_setIPEventHandler(eventHandlerConfigPtr);
    }
    #endregion
}
