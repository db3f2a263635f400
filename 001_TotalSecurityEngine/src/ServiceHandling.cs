/*
 * Hosts a WCF service over a named pipe and registers the process as a Windows service that starts
 * automatically. The host's constructor builds and opens its endpoint straight away, so a
 * constructed instance is already listening. The installer runs the service under LocalSystem and
 * takes its names from the string table.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceProcess;

public sealed class NamedPipeServiceHost<T0, T1> where T1 : class
{
	public NamedPipeServiceHost(string endpoint)
	{
		this.Host = new ServiceHost(typeof(T0), new Uri[0]);
		NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
		// This one chained assignment sets all four timeouts to two minutes.
		binding.CloseTimeout = (binding.SendTimeout = (binding.OpenTimeout = (binding.ReceiveTimeout = new TimeSpan(0, 2, 0))));
		// Accepts messages of up to 50 MB: 52,428,800 bytes is 50 × 1024 × 1024.
		binding.MaxReceivedMessageSize = 52428800L;
		this.Host.AddServiceEndpoint(typeof(T1), binding, endpoint);
		this.Host.Open();
	}

	private void Faulted(object sender, EventArgs e)
	{
	}

	private void Opened(object sender, EventArgs e)
	{
	}

	public ServiceHost Host;
}

[RunInstaller(true)]
public sealed class WindowsServiceInstaller : Installer
{
	private IContainer components;

	private ServiceProcessInstaller serviceProcessInstaller1;

	private ServiceInstaller serviceInstaller1;

	public WindowsServiceInstaller()
	{
		this.InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.serviceProcessInstaller1 = new ServiceProcessInstaller();
		this.serviceInstaller1 = new ServiceInstaller();
		this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
		this.serviceProcessInstaller1.Password = null;
		this.serviceProcessInstaller1.Username = null;
		this.serviceInstaller1.Description = StringTable.GetString2(1544438011);
		this.serviceInstaller1.DisplayName = StringTable.GetString2(1544438070);
		this.serviceInstaller1.ServiceName = StringTable.GetString2(1544438100);
		this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
		Installer[] value = new Installer[]
		{
			this.serviceProcessInstaller1,
			this.serviceInstaller1
		};
		base.Installers.AddRange(value);
	}
}
