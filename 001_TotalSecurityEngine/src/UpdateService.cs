/*
 * Windows service whose OnStart queues SecurityMonitor.StartMonitor on a thread-pool thread, so
 * OnStart returns without waiting for the monitor. OnStop is empty and CanStop is false, so the
 * service controller cannot stop the service and a stop runs no cleanup. StartService and
 * StopService let code outside the controller call the same hooks.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;
using System.ServiceModel;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
public sealed class UpdateService : ServiceBase {
    private System.ComponentModel.IContainer components;
    private SecurityMonitor monitor = new SecurityMonitor();

    public UpdateService() {
        this.InitializeComponent();
        this.AutoLog = false;
    }

    protected override void OnStart(string[] args) {
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunMonitor));
    }

    protected override void OnStop() {
    }

    internal void StopService() {
        this.OnStop();
    }

    internal void StartService() {
        this.OnStart(null);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.components = new System.ComponentModel.Container();
        this.ServiceName = StringTable.GetString2(1544438120);
        this.CanStop = false;
    }

    private void RunMonitor(object state) {
        if (this.monitor != null) {
            this.monitor.StartMonitor();
        }
    }
}
