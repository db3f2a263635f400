using DorveNiaEngine.Base;
using System;

public sealed class ServiceConnector
{
    private ServiceClient<NotificationService, IFirewallResponse> m_oMinoLixService;

    public ServiceConnector()
    {

    }

    public cEnums.eErrorCodes ConnectToService()
    {
        try
        {
            m_oMinoLixService = new ServiceClient<NotificationService, IFirewallResponse>(AppHost.oIP);
            m_oMinoLixService.oCommunicationClient.Faulted += new EventHandler(OnMinoLixServiceFaulted);
            m_oMinoLixService.oCommunicationClient.Closed += new EventHandler(OnMinoLixServiceClosed);
            return m_oMinoLixService == null ? cEnums.eErrorCodes.CONNECTED : cEnums.eErrorCodes.SUCCESS;
        }
        catch (Exception)
        {
            m_oMinoLixService = null;
            return cEnums.eErrorCodes.FAILED;
        }
    }
    void OnMinoLixServiceFaulted(object sender, EventArgs e)
    {
        AppHost.ErrorLogger.WriteExceptionLog("Server in faulted State:");
    }
    void OnMinoLixServiceClosed(object sender, EventArgs e)
    {
        AppHost.ErrorLogger.WriteExceptionLog("Server Closed:");
    }
}
