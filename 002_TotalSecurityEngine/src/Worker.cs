using System;

/// <summary>
/// Sets the scanner service going: the scanning engine, its languages and Security Center timer,
/// the engine's events handed on to the UI, and the WCF host for IScannerRequest.
/// </summary>
public sealed class Worker
{
    private NamedPipeServiceHost<ScanRequestService, IScanRequestService> host;

    public void Run()
    {
        try
        {
            RegionCatalog.ScanEngine = new ScanningEngine();
            ScanningEngine.LoadLanguages();
            RegionCatalog.ScanEngine.InitializeEngine();

            ScanResponseCaller caller = new ScanResponseCaller();
            ScanningEngine.AddProgressHandler(progress => caller.ReportScannerProgress(progress));
            ScanningEngine.AddInfectionHandler((item, count) => caller.ReportInfectedItemWithCode(item, count));
            ScanningEngine.AddCleanHandler(items => caller.ReportCleanedItems(items));
            ScanningEngine.AddCleanCompletedHandler(() => caller.StartItemRemoval());
            ScanningEngine.AddAccessHandler(items => caller.ReportInfectedItemBatch(items));
            ScanningEngine.AddUsbProgressHandler(progress => caller.ReportUsbProgress(progress));

            this.host = new NamedPipeServiceHost<ScanRequestService, IScanRequestService>(RegionCatalog.ScanRequestAddress);
            RegionCatalog.Logger.LogInfo("Scanner service host opened at {0}", new object[] { RegionCatalog.ScanRequestAddress });
            RegionCatalog.ScanEngine.StartWscTimer(60);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Worker::Run", ex);
        }
    }
}
