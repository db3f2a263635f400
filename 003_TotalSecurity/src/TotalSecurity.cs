using System;
using System.ServiceModel;

public sealed class ServiceConnection
{
	private ServiceClient<ServiceContract2, IScannerResponse> client;

	public TotalSecurityEngine.Base.cEnums.eErrorCodes Connect()
	{
		try
		{
			this.client = new ServiceClient<ServiceContract2, IScannerResponse>(AppHost.cwu);
			// The handlers are attached only after construction succeeds, so a failure while
			// building the client goes to the catch instead.
			this.client.eqe.Faulted += this.OnServerFaulted;
			this.client.eqe.Closed += this.OnServerClosed;
			return (TotalSecurityEngine.Base.cEnums.eErrorCodes)((this.client == null) ? 200 : 55);
		}
		catch (Exception)
		{
			// Clearing the field means a failed connect leaves no partly built client behind.
			this.client = null;
		}
		return TotalSecurityEngine.Base.cEnums.eErrorCodes.FAILED;
	}

	private void OnServerFaulted(object e, EventArgs f)
	{
		AppHost.csq.bbh("Server in faulted State:", new object[]
		{
		});
	}

	private void OnServerClosed(object e, EventArgs f)
	{
		AppHost.csq.bbh("Server Closed:", new object[]
		{
		});
	}
}
