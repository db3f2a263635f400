/*
 * Hosts a Windows service whose start, whether it comes from the service controller through
 * OnStart or from a direct call to BeginStart or StartService, queues a thread-pool item that runs
 * the single Worker instance. The constructor builds the component container and service settings,
 * and then initializes the Monitor2 instance before any start can run.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
public sealed class MonitorService : ServiceBase
{
  private Worker worker = new Worker();
  private Monitor2 monitor = new Monitor2();
  private IContainer components = null;

  public MonitorService()
  {
    RegionCatalog.Logger.LogInfo("cRealTimeMonitor::InitializeComponent : {0}", new object[1]
    {
      "Entered"
    });
    this.InitializeComponent();
    this.monitor.Initialize("");
    // Turning AutoLog off keeps ServiceBase from writing its own start and stop entries to the
    // event log.
    this.AutoLog = false;
  }

  public void BeginStart()
  {
    RegionCatalog.Logger.LogInfo("cTSClientService:: : OnStart enter", new object[0]);
    ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunWorker));
  }

  protected override void OnStart(string[] args)
  {
    RegionCatalog.Logger.LogInfo("cTSClientService:: : OnStart enter", new object[0]);
    // Queuing the work lets OnStart return quickly, because the service controller waits for
    // OnStart to finish before it reports the service as started.
    ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartWorker));
  }

  protected override void OnStop()
  {
  }

  private void ScanFileSystem()
  {
  }

  public void Heartbeat()
  {
  }

  public void HandleReceived(string args)
  {
    RegionCatalog.Logger.LogInfo("Received {0}", new object[1]
    {
      1
    });
    this.ScanFileSystem();
  }

  internal void StopService()
  {
    this.OnStop();
  }

  internal void StartService()
  {
    // Passing null works because OnStart never reads its arguments.
    this.OnStart(null);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// With CanStop false, the service controller sends no stop request, so OnStop is reached here
  /// through StopService.
  /// </summary>
  private void InitializeComponent()
  {
    this.components = new Container();
    this.ServiceName = "Service1";
    this.CanStop = false;
  }

  private void RunWorker(object state)
  {
    // The thread-pool state argument is unused, and the check only keeps Run from being called on
    // a cleared worker field.
    if (this.worker == null)
      return;
    this.worker.Run();
  }

  private void StartWorker(object state)
  {
    if (this.worker == null)
      return;
    this.worker.Run();
  }
}
