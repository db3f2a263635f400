using System;
using System.ServiceModel;
using System.Windows;
using TotalSecurity.Views;
using TotalSecurityEngine.Base;

/// <summary>
/// The UI's side of the firewall service's callbacks (IFirewallResponse), hosted by
/// ServiceConnector. Like ServiceContract2, it keeps no state: each callback goes to the main
/// window's view model on the UI dispatcher.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
public sealed class NotificationService : IFirewallResponse
{
    public NotificationService() { }

    public cEnums.eErrorCodes FirewallStartResponse()
    {
        return cEnums.eErrorCodes.SUCCESS;
    }

    /// <summary>A new connection of an application.</summary>
    public cEnums.eErrorCodes SendAppStatusResponse(ConnectionInfo oFileDetils)
    {
        if (oFileDetils == null)
            return cEnums.eErrorCodes.FAILED;
        return Dispatch(vm => vm.AddNetworkConnection(oFileDetils));
    }

    /// <summary>The connection ended.</summary>
    public cEnums.eErrorCodes CloseTCPStatusResponse(ulong id)
    {
        return Dispatch(vm => vm.RemoveNetworkConnection(id));
    }

    public cEnums.eErrorCodes ReceiveTCPStatusResponse(ulong ID, int length)
    {
        return Dispatch(vm => vm.ReceiveTcpStatusResponse(ID, length));
    }

    public cEnums.eErrorCodes SendTCPStatusResponse(ulong ID, int length)
    {
        return Dispatch(vm => vm.SendTcpStatusResponses(ID, length));
    }

    /// <summary>An application the firewall has just stored in its database.</summary>
    public cEnums.eErrorCodes LoadProcessResponse(string sProcessName)
    {
        return Dispatch(vm => vm.LoadFirewallProcess(sProcessName));
    }

    /// <summary>FAILED while the main window is not set; a failure in the view model is logged.</summary>
    private static cEnums.eErrorCodes Dispatch(Action<MainWindowViewModel> action)
    {
        if (App.mainWindow == null)
            return cEnums.eErrorCodes.FAILED;
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, () => action((MainWindowViewModel)App.mainWindow.DataContext));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("NotificationService|", ex);
        }
        return cEnums.eErrorCodes.SUCCESS;
    }
}
