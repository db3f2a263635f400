using System;

/// <summary>
/// Calls the UI back through IFirewallResponse: a new connection's application, a newly listed
/// program, a closed connection, and the bytes sent and received on one.
/// </summary>
public sealed class ServiceCaller
{
    private NamedPipeChannelFactory<IFirewallResponse> factory = new NamedPipeChannelFactory<IFirewallResponse>(RegionCatalog.FirewallCallbackAddress);

    public void SendPacket(ConnectionInfo rule)
    {
        Call(service => service.SendAppStatusResponse(rule));
    }

    public void SendText(string processPath)
    {
        Call(service => service.LoadProcessResponse(processPath));
    }

    public void SendId(ulong id)
    {
        Call(service => service.CloseTCPStatusResponse(id));
    }

    public void SendIdWithValue(ulong id, int sent)
    {
        Call(service => service.SendTCPStatusResponse(id, sent));
    }

    public void SendIdWithCount(ulong id, int received)
    {
        Call(service => service.ReceiveTCPStatusResponse(id, received));
    }

    /// <summary>A failed call is logged, as ScanResponseCaller does, so the caller goes on.</summary>
    private void Call(Func<IFirewallResponse, TotalSecurityEngine.Base.cEnums.eErrorCodes> send)
    {
        try
        {
            IFirewallResponse service = this.factory.CreateChannel();
            using (service as IDisposable)
            {
                send(service);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ServiceCaller|", ex);
        }
    }
}
