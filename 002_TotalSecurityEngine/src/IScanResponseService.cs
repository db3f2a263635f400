/*
 * Declares the WCF contract through which scan progress, found items and the completion of scans
 * and cleaning are reported, one operation per event, each returning cEnums.eErrorCodes. Its
 * operations share parameter lists with the delegates declared alongside, such as ProgressHandler,
 * InfectedItemFoundHandler, InfectedItemHandler, CleanItemCallback and InfectedItemsListHandler.
 */
using System.ServiceModel;
using System.Collections.Generic;


using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;

/// <summary>
/// An interface which exposes all the responses sent about the progress and results of the scanner
/// </summary>
[ServiceContract(Name = "IScannerRequest", SessionMode = SessionMode.Required)]
public interface IScanResponseService
{

    [OperationContract(Name = "ScannerProgressResponse")]
    cEnums.eErrorCodes ScannerProgressResponse(wcfCommunicationProgress input);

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

    [OperationContract(Name = "InfectedOnAccessDeleteResponse")]
    cEnums.eErrorCodes InfectedOnAccessDeleteResponse(List<cInfectedItemData> nCleanedItem);

    [OperationContract(Name = "FinishCleanResponse")]
    cEnums.eErrorCodes FinishCleanResponse();

    [OperationContract(Name = "OnAccessStartResponse")]
    cEnums.eErrorCodes OnAccessStartResponse();


    [OperationContract(Name = "USBScannerProgressResponse")]
    cEnums.eErrorCodes USBScannerProgressResponse(wcfUSBProgress input);

}
