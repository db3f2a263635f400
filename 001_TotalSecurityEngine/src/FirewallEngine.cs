/// <summary>
/// The firewall service's WCF side: hosts the IFirewallRequest implementation at the firewall's
/// address.
/// </summary>
public sealed class FirewallEngine
{
    private NamedPipeServiceHost<FirewallRequestService, IFirewallRequest> host;

    public void Start()
    {
        this.host = new NamedPipeServiceHost<FirewallRequestService, IFirewallRequest>(RegionCatalog.FirewallRequestAddress);
        RegionCatalog.Logger.LogInfo("Firewall service host opened at {0}", RegionCatalog.FirewallRequestAddress);
    }
}
