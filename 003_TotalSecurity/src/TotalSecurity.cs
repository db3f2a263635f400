using System;
using System.ServiceModel;

public sealed class NamedPipeChannelFactory<T0>
{
	private System.ServiceModel.NetNamedPipeBinding binding;
	private System.ServiceModel.EndpointAddress address;

	public NamedPipeChannelFactory(string e)
	{
		this.binding = new System.ServiceModel.NetNamedPipeBinding(System.ServiceModel.NetNamedPipeSecurityMode.None);
		// The chained assignment gives the receive, open, send and close timeouts the same
		// two-minute value.
		this.binding.CloseTimeout = (this.binding.SendTimeout = (this.binding.OpenTimeout = (this.binding.ReceiveTimeout = new System.TimeSpan(0, 2, 0))));
		this.address = new System.ServiceModel.EndpointAddress(e);
	}

	public T0 CreateChannel()
	{
		// Each call builds a new channel from the same binding and address.
		return System.ServiceModel.ChannelFactory<T0>.CreateChannel(this.binding, this.address);
	}
}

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
