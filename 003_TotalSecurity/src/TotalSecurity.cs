/*
 * Opens a named-pipe callback host at the UI callback address, returns an error code saying
 * whether that worked, and logs when the host faults or closes. Disconnect only acts after a
 * successful Connect.
 */
using System;
using System.ServiceModel;

public sealed class ServiceConnection
{
	private NamedPipeServiceHost<ServiceContract2, IScanResponseService> client;

	public TotalSecurityEngine.Base.cEnums.eErrorCodes Connect()
	{
		try
		{
			this.client = new NamedPipeServiceHost<ServiceContract2, IScanResponseService>(RegionCatalog.UiCallbackAddress);
			// These handlers only log; they leave the client field set.
			this.client.Host.Faulted += this.OnServerFaulted;
			this.client.Host.Closed += this.OnServerClosed;
			return (TotalSecurityEngine.Base.cEnums.eErrorCodes)((this.client == null) ? 55 : 200);
		}
		catch (Exception)
		{
			// Clearing the field makes a later Disconnect do nothing after a failed start.
			this.client = null;
		}
		return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;
	}

	/// <summary>Closes the callback host, so no more service calls arrive.</summary>
	public void Disconnect()
	{
		if (this.client != null)
		{
			this.client.Host.Close();
		}
	}

	private void OnServerFaulted(object e, EventArgs f)
	{
		RegionCatalog.Logger.LogInfo("Server in faulted State:", new object[]
		{
		});
	}

	private void OnServerClosed(object e, EventArgs f)
	{
		RegionCatalog.Logger.LogInfo("Server Closed:", new object[]
		{
		});
	}
}
