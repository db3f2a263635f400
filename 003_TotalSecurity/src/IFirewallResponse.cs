/*
 * WCF session contract through which the firewall service reports back: a start acknowledgement,
 * an application's file details, TCP close, send and receive events by connection id, and a loaded
 * process name.
 */
using System.ServiceModel;
using TotalSecurityEngine.Base;

/// <summary>
/// Responses sent back by the firewall service
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, Name = "IFirewallResponse")]
public interface IFirewallResponse
{
    [OperationContract(Name = "FirewallStartResponse")]
    cEnums.eErrorCodes FirewallStartResponse();

    [OperationContract(Name = "SendAppStatusResponse")]
    cEnums.eErrorCodes SendAppStatusResponse(FileDetails oFileDetils);

    [OperationContract(Name = "CloseTCPStatusResponse")]
    cEnums.eErrorCodes CloseTCPStatusResponse(ulong id);

    /// <summary>
    /// Takes the same (ulong, int) arguments as the IoResult-returning Send and Receive overloads
    /// of IDriverIoHandler.
    /// </summary>
    [OperationContract(Name = "ReceiveTCPStatusResponse")]
    cEnums.eErrorCodes ReceiveTCPStatusResponse(ulong ID, int length);

    [OperationContract(Name = "SendTCPStatusResponse")]
    cEnums.eErrorCodes SendTCPStatusResponse(ulong ID, int length);

    [OperationContract(Name = "LoadProcessResponse")]
    cEnums.eErrorCodes LoadProcessResponse(string sProcessName);
}
