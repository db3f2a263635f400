/// <summary>
/// The UI's service callers and the hosts for the services' answers; nothing else creates them.
/// </summary>
public static class AppGlobals
{
    /// <summary>Requests to the scanner service.</summary>
    public static readonly ScannerRequestCaller Config = new ScannerRequestCaller();

    /// <summary>Requests to the firewall service.</summary>
    public static readonly FirewallRequestCaller Session = new FirewallRequestCaller();

    /// <summary>The UI's host for the scanner service's answers (IScanResponseService).</summary>
    public static readonly ServiceConnection ScannerCallback = new ServiceConnection();

    /// <summary>The product's usage tracker.</summary>
    public static readonly UsageTracker Tracker = new UsageTracker();

    /// <summary>The UI's host for the firewall service's answers (IFirewallResponse).</summary>
    public static readonly ServiceConnector FirewallCallback = new ServiceConnector();

    private static bool callbacksOpen;
    private static bool firewallCallbacksOpen;

    /// <summary>
    /// Asked before each request to a service: whether the UI's host for the scanner's
    /// answers is open; it is opened the first time, and again when reconnect is asked.
    /// </summary>
    public static bool IsClientConnected(bool reconnect)
    {
        if (!callbacksOpen || reconnect)
        {
            callbacksOpen = ScannerCallback.Connect() == TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
        }
        return callbacksOpen;
    }

    /// <summary>As IsClientConnected, for the host of the firewall service's answers.</summary>
    public static bool IsFirewallClientConnected(bool reconnect)
    {
        if (!firewallCallbacksOpen || reconnect)
        {
            firewallCallbacksOpen = FirewallCallback.ConnectToService() == TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS;
        }
        return firewallCallbacksOpen;
    }
}
