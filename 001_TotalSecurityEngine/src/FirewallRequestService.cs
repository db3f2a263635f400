using System.ServiceModel;
using TotalSecurityEngine.Base;

/// <summary>
/// The firewall service's side of IFirewallRequest: each request is handed to the web filter and
/// the settings the service runs with.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
public sealed class FirewallRequestService : IFirewallRequest
{
    public cEnums.eErrorCodes StartFirewallRequest()
    {
        cEnums.eErrorCodes result = RegionCatalog.Filter.StartFirewall();
        RegionCatalog.Filter.IsEnabled = result == cEnums.eErrorCodes.SUCCESS;
        return result;
    }

    public cEnums.eErrorCodes StopFirewallRequest()
    {
        RegionCatalog.Filter.DisableFirewall();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes IsServiceRunning()
    {
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes LoadProcessRequest()
    {
        RegionCatalog.Settings.GetProcessDetails();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes LoadFireWallSettingRequest()
    {
        RegionCatalog.Filter.LoadFirewallSettings();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes LoadRulesRequest()
    {
        RegionCatalog.Filter.LoadAllRules();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes LoadAllFirewallSettings()
    {
        LoadFireWallSettingRequest();
        LoadRulesRequest();
        return LoadProcessRequest();
    }

    public cEnums.eErrorCodes LoadCustomDatabase()
    {
        RegionCatalog.Filter.LoadCustomLists();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes FirewallSSL(bool nStatus)
    {
        RegionCatalog.Filter.SetSslEnabled(nStatus);
        return cEnums.eErrorCodes.SUCCESS;
    }
}
