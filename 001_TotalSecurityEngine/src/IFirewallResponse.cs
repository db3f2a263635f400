/*
 * Defines a session-bound contract of response operations that carry connection details, ulong IDs
 * with int lengths, and a process name. Every operation returns cEnums.eErrorCodes, and each Name
 * attribute sets the wire name independently of the method name.
 */
using System.ServiceModel;
using TotalSecurityEngine.Base;


[ServiceContract(Name="IFirewallResponse", SessionMode=SessionMode.Required)]
public interface IFirewallResponse
{
    [OperationContract(Name="FirewallStartResponse")]
	cEnums.eErrorCodes FirewallStartResponse();
    [OperationContract(Name="SendAppStatusResponse")]
    cEnums.eErrorCodes SendAppStatusResponse(ConnectionInfo oFileDetils);
    [OperationContract(Name="CloseTCPStatusResponse")]
	cEnums.eErrorCodes CloseTCPStatusResponse(ulong id);
    [OperationContract(Name="ReceiveTCPStatusResponse")]
	cEnums.eErrorCodes ReceiveTCPStatusResponse(ulong ID, int length);
    [OperationContract(Name="SendTCPStatusResponse")]
	cEnums.eErrorCodes SendTCPStatusResponse(ulong ID, int length);
    [OperationContract(Name="LoadProcessResponse")]
	cEnums.eErrorCodes LoadProcessResponse(string sProcessName);
}
