/*
 * WCF session contract for the scanner service's reports. It covers scan and USB scan progress,
 * each infected item found with a running count, on-access detections and deletions, file clean
 * results, scan and clean completion, and on-access start. Its payload types match the handler
 * delegates in Delegates.cs, such as wcfCommunicationProgress and cCleanInfectedItems.
 */
using System.Collections.Generic;
using System.ServiceModel;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;

/// <summary>
/// Responses sent back by the scanner service
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, Name = "IScannerRequest")]
public interface IScannerResponse
{
    [OperationContract(Name = "ScannerProgressResponse")]
    cEnums.eErrorCodes ScannerProgressResponse(wcfCommunicationProgress input);

    /// <summary>
    /// The item arrives together with an int count, so a listener can show a total without counting
    /// items itself.
    /// </summary>
    [OperationContract(Name = "InfectedItemFoundResponse")]
    cEnums.eErrorCodes InfectedItemFoundResponse(cInfectedItemData input, int nItemFound);

    [OperationContract(Name = "InfectedOnAccessFoundResponse")]
    cEnums.eErrorCodes InfectedOnAccessFoundResponse(cInfectedItemData output);

    [OperationContract(Name = "StopScanResponse")]
    cEnums.eErrorCodes StopScanResponse();

    [OperationContract(Name = "FileDeleteResponse")]
    cEnums.eErrorCodes FileDeleteResponse(cCleanInfectedItems oInfectedItemData);

    [OperationContract(Name = "FinishScanResponse")]
    cEnums.eErrorCodes FinishScanResponse();

    /// <summary>
    /// Cleaned on-access items arrive as one list per call, not one call per item.
    /// </summary>
    [OperationContract(Name = "InfectedOnAccessDeleteResponse")]
    cEnums.eErrorCodes InfectedOnAccessDeleteResponse(List<cInfectedItemData> nCleanedItem);

    [OperationContract(Name = "FinishCleanResponse")]
    cEnums.eErrorCodes FinishCleanResponse();

    [OperationContract(Name = "OnAccessStartResponse")]
    cEnums.eErrorCodes OnAccessStartResponse();

    [OperationContract(Name = "USBScannerProgressResponse")]
    cEnums.eErrorCodes USBScannerProgressResponse(wcfUSBProgress input);
}
