/*
 * Declares the WCF request contract a client calls to drive the scanner. It covers starting,
 * pausing, resuming and stopping scans and cleaning, switching real-time protection on or off,
 * database updates, removal of found items, startup-item scans and USB scans. Every operation
 * returns a cEnums.eErrorCodes value.
 */
using System.Collections.Generic;
using System.ServiceModel;

using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using TotalSecurityEngine.Data;

/// <summary>
/// SessionMode.Required makes WCF refuse a binding that does not support sessions when the service
/// or channel is opened, so calls from one client share a session.
/// </summary>
[ServiceContract(Name = "IScannerRequest", SessionMode = SessionMode.Required)]
public interface IScanRequestService
{
    /// <summary>
    /// Name sets the wire name of each operation. Changing it breaks existing clients even if the
    /// C# method name stays, while renaming only the method keeps the wire name.
    /// </summary>
    [OperationContract(Name = "QuickScanRunRequest")]
    cEnums.eErrorCodes QuickScanRunRequest(cEnums.eScanCategory oScanType);

    [OperationContract(Name = "IsServiceRunning")]
    cEnums.eErrorCodes IsServiceRunning();

    [OperationContract(Name = "ScheduleScannerRunRequest")]
    cEnums.eErrorCodes ScheduleScannerRunRequest();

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
    /// The whole list is serialized into each call.
    /// </summary>
    [OperationContract(Name = "RemoveOnAccessInfectedFiles")]
    cEnums.eErrorCodes RemoveOnAccessInfectedFiles(List<cOnAccessInfectedItemData> nItems);

    [OperationContract(Name = "DatabaseUpdateRequest")]
    cEnums.eErrorCodes DatabaseUpdateRequest();

    [OperationContract(Name = "ScanStartuItems")]
    cEnums.eErrorCodes ScanStartuItems(List<cStartupItem> nStartUpItems);

    [OperationContract(Name = "UpdateTrailStatus")]
    cEnums.eErrorCodes UpdateTrailStatus(bool isTrail);

    [OperationContract(Name = "USbScanRunRequest")]
    cEnums.eErrorCodes USbScanRunRequest(string sDrivePath);

    [OperationContract(Name = "USBScanStopRequest")]
    cEnums.eErrorCodes USBScanStopRequest();

    [OperationContract(Name = "ExecuteWSCCommand")]
    cEnums.eErrorCodes ExecuteWSCCommand();

    /// <summary>
    /// nTimer is passed as a plain int; the contract sets no range on it.
    /// </summary>
    [OperationContract(Name = "ExecuteWSCTimerCommand")]
    cEnums.eErrorCodes ExecuteWSCTimerCommand(int nTimer);

}
