/*
 * Hosts a named-pipe service for NotificationService under the IFirewallResponse contract at
 * RegionCatalog.FirewallCallbackAddress. ConnectToService builds the host, attaches the fault and
 * close handlers, and reports the outcome as an error code. The handlers only log, and nothing
 * here reconnects.
 */
using TotalSecurityEngine.Base;
using System;

public sealed class ServiceConnector
{
    private NamedPipeServiceHost<NotificationService, IFirewallResponse> m_oMinoLixService;

    public ServiceConnector()
    {

    }

    public cEnums.eErrorCodes ConnectToService()
    {
        try
        {
            // An exception from building the host or attaching the handlers goes to the catch
            // block.
            m_oMinoLixService = new NamedPipeServiceHost<NotificationService, IFirewallResponse>(RegionCatalog.FirewallCallbackAddress);
            m_oMinoLixService.Host.Faulted += new EventHandler(OnMinoLixServiceFaulted);
            m_oMinoLixService.Host.Closed += new EventHandler(OnMinoLixServiceClosed);
            return m_oMinoLixService == null ? cEnums.eErrorCodes.FAILED : cEnums.eErrorCodes.SUCCESS;
        }
        catch (Exception)
        {
            // The field is cleared so that a partly set up host is not kept after a failure.
            m_oMinoLixService = null;
            return cEnums.eErrorCodes.FAILED;
        }
    }
    void OnMinoLixServiceFaulted(object sender, EventArgs e)
    {
        RegionCatalog.Logger.LogError("Server in faulted State:");
    }
    void OnMinoLixServiceClosed(object sender, EventArgs e)
    {
        RegionCatalog.Logger.LogError("Server Closed:");
    }
}
