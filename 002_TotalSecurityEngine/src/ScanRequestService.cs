using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using TotalSecurityEngine.Data;

/// <summary>
/// The scanner service's side of IScannerRequest: each request is handed to the scanning engine
/// the service runs. Scans and cleaning run on a worker thread, and their results go back to the
/// UI through ScanResponseCaller.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
public sealed class ScanRequestService : IScanRequestService
{
    public cEnums.eErrorCodes QuickScanRunRequest(cEnums.eScanCategory oScanType)
    {
        RegionCatalog.ScanEngine.ScanCategory(oScanType);
        return RunScan();
    }

    public cEnums.eErrorCodes IsServiceRunning()
    {
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes ScheduleScannerRunRequest()
    {
        RegionCatalog.Settings.GetScanSettings();
        RegionCatalog.ScanEngine.ScanCategory(RegionCatalog.Settings.oScanSettings.ScanType);
        return RunScan();
    }

    public cEnums.eErrorCodes QuickScanPauseRequest()
    {
        RegionCatalog.IsScanPaused = true;
        RegionCatalog.ScanPauseEvent.Reset();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes QuickScanResumeRequest()
    {
        RegionCatalog.IsScanPaused = false;
        RegionCatalog.ScanPauseEvent.Set();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes QuickScanStopRequest()
    {
        RegionCatalog.ScanEngine.StopScanIfRunning();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes CleanItemStopRequest()
    {
        RegionCatalog.IsScanStopped = true;
        return QuickScanResumeRequest();
    }

    public cEnums.eErrorCodes CleanItemResumeRequest()
    {
        return QuickScanResumeRequest();
    }

    public cEnums.eErrorCodes CleanItemPauseRequest()
    {
        return QuickScanPauseRequest();
    }

    public cEnums.eErrorCodes StartRealTimeProtection()
    {
        if (!ScanningEngine.StartOnAccess())
            return cEnums.eErrorCodes.FAILED;
        new ScanResponseCaller().StartItemRestore();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes StopRealTimeProtection()
    {
        return ScanningEngine.StopOnAccess(true) ? cEnums.eErrorCodes.SUCCESS : cEnums.eErrorCodes.FAILED;
    }

    public cEnums.eErrorCodes RemoveInfectedFiles()
    {
        InBackground(() => RegionCatalog.ScanEngine.RemoveInfectedFiles());
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes ReloadExcludeFiles()
    {
        return ScanningEngine.ReloadExceptedFiles() ? cEnums.eErrorCodes.SUCCESS : cEnums.eErrorCodes.FAILED;
    }

    public cEnums.eErrorCodes RemoveOnAccessInfectedFiles(List<cOnAccessInfectedItemData> nItems)
    {
        List<cInfectedItemData> items = nItems.Select(item => new cInfectedItemData(item.FilePath, item.InfectedItemStatus, item.InfectedItemType, item.ActionPerformed, item.Infectedby, item.Message, item.CleaningPercent)).ToList();
        return ScanningEngine.RemoveRealTimeInfection2(items, true) ? cEnums.eErrorCodes.SUCCESS : cEnums.eErrorCodes.FAILED;
    }

    public cEnums.eErrorCodes DatabaseUpdateRequest()
    {
        return ScanningEngine.ReloadEngine() ? cEnums.eErrorCodes.SUCCESS : cEnums.eErrorCodes.FAILED;
    }

    public cEnums.eErrorCodes ScanStartuItems(List<cStartupItem> nStartUpItems)
    {
        InBackground(() => RegionCatalog.ScanEngine.PreparingStartupScanAlone(nStartUpItems));
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes UpdateTrailStatus(bool isTrail)
    {
        RegionCatalog.ScanEngine.UpdateTrailStatus2(!isTrail);
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes USbScanRunRequest(string sDrivePath)
    {
        RegionCatalog.IsUsbScanStopped = false;
        InBackground(() => RegionCatalog.ScanEngine.StartUsbScan(sDrivePath));
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes USBScanStopRequest()
    {
        RegionCatalog.IsUsbScanStopped = true;
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes ExecuteWSCCommand()
    {
        ScanningEngine.CheckWscService();
        return cEnums.eErrorCodes.SUCCESS;
    }

    public cEnums.eErrorCodes ExecuteWSCTimerCommand(int nTimer)
    {
        RegionCatalog.ScanEngine.StartWscTimer(nTimer);
        return cEnums.eErrorCodes.SUCCESS;
    }

    /// <summary>
    /// Starts the scan on a worker thread; when it ends the UI is told that it finished, or that it
    /// was stopped.
    /// </summary>
    private static cEnums.eErrorCodes RunScan()
    {
        InBackground(() =>
        {
            RegionCatalog.ScanEngine.StartScan();
            ScanResponseCaller caller = new ScanResponseCaller();
            if (RegionCatalog.IsScanStopped)
                caller.SubmitPendingItems();
            else
                caller.StartItemOperation();
        });
        return cEnums.eErrorCodes.SUCCESS;
    }

    /// <summary>Runs the work on a worker thread; what it throws is logged.</summary>
    private static void InBackground(Action work)
    {
        ThreadPool.QueueUserWorkItem(state =>
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanRequestService|", ex);
            }
        });
    }
}
