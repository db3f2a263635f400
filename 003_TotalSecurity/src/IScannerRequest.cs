/*
 * WCF session contract for driving the scanner service. It starts scans by category, on a
 * schedule, on a USB drive or on startup items. It can pause, resume and stop a running scan or
 * clean. It also switches real-time protection on or off, removes infected or on-access items,
 * reloads exclusions, updates the database and sets the trial flag. Each operation returns only a
 * cEnums.eErrorCodes status.
 */
using System.Collections.Generic;
using System.ServiceModel;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;

/// <summary>
/// Requests sent to the scanner service
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, Name = "IScannerRequest")]
public interface IScannerRequest
{
    /// <summary>
    /// The category argument selects which kind of scan runs through this same operation.
    /// </summary>
    [OperationContract(Name = "QuickScanRunRequest")]
    cEnums.eErrorCodes QuickScanRunRequest(cEnums.eScanCategory oScanType);

    [OperationContract(Name = "IsServiceRunning")]
    cEnums.eErrorCodes IsServiceRunning();

    [OperationContract(Name = "ScheduleScannerRunRequest")]
    cEnums.eErrorCodes ScheduleScannerRunRequest();

    /// <summary>
    /// Pause, resume and stop for a scan are separate operations from the matching CleanItem ones,
    /// so each request acts on only one of the two jobs.
    /// </summary>
    [OperationContract(Name = "QuickScanPauseRequest")]
    cEnums.eErrorCodes QuickScanPauseRequest();

    [OperationContract(Name = "QuickScanResumeRequest")]
    cEnums.eErrorCodes QuickScanResumeRequest();

    [OperationContract(Name = "QuickScanStopRequest")]
    cEnums.eErrorCodes QuickScanStopRequest();

    [OperationContract(Name = "CleanItemStopRequest")]
    cEnums.eErrorCodes CleanItemStopRequest();

    [OperationContract(Name = "CleanItemResumeRequest")]
    cEnums.eErrorCodes CleanItemResumeRequest();

    [OperationContract(Name = "CleanItemPauseRequest")]
    cEnums.eErrorCodes CleanItemPauseRequest();

    [OperationContract(Name = "StartRealTimeProtection")]
    cEnums.eErrorCodes StartRealTimeProtection();

    [OperationContract(Name = "StopRealTimeProtection")]
    cEnums.eErrorCodes StopRealTimeProtection();

    [OperationContract(Name = "RemoveInfectedFiles")]
    cEnums.eErrorCodes RemoveInfectedFiles();

    [OperationContract(Name = "ReloadExcludeFiles")]
    cEnums.eErrorCodes ReloadExcludeFiles();

    /// <summary>
    /// Unlike RemoveInfectedFiles, this takes the exact on-access items to remove.
    /// </summary>
    [OperationContract(Name = "RemoveOnAccessInfectedFiles")]
    cEnums.eErrorCodes RemoveOnAccessInfectedFiles(List<cOnAccessInfectedItemData> nItems);

    [OperationContract(Name = "DatabaseUpdateRequest")]
    cEnums.eErrorCodes DatabaseUpdateRequest();

    /// <summary>
    /// Exposed on the wire under the attribute's Name, ScanStartuItems, so callers that work by
    /// operation name must use that spelling.
    /// </summary>
    [OperationContract(Name = "ScanStartuItems")]
    cEnums.eErrorCodes ScanStartupItems(List<TotalSecurityEngine.Base.StartupManager.cStartupItem> nStartUpItems);

    [OperationContract(Name = "UpdateTrailStatus")]
    cEnums.eErrorCodes UpdateTrailStatus(bool isTrail);

    /// <summary>
    /// The drive to scan is passed as a path string.
    /// </summary>
    [OperationContract(Name = "USbScanRunRequest")]
    cEnums.eErrorCodes USbScanRunRequest(string sDrivePath);

    [OperationContract(Name = "USBScanStopRequest")]
    cEnums.eErrorCodes USBScanStopRequest();

    [OperationContract(Name = "ExecuteWSCCommand")]
    cEnums.eErrorCodes ExecuteWSCCommand();

    [OperationContract(Name = "ExecuteWSCTimerCommand")]
    cEnums.eErrorCodes ExecuteWSCTimerCommand(int nTimer);
}
