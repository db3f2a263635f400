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
