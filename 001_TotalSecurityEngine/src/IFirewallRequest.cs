/*
 * Defines a session-bound service contract of firewall commands; each returns cEnums.eErrorCodes,
 * and only FirewallSSL takes an argument. SessionMode.Required means the contract can only be used
 * over a binding that supports sessions. Each Name fixes the operation's wire name, so renaming a
 * C# method does not change the contract.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using TotalSecurityEngine.Base;

[ServiceContract(Name="IFirewallRequest", SessionMode=SessionMode.Required)]
public interface IFirewallRequest
{
    [OperationContract(Name="StartFirewallRequest")]
    cEnums.eErrorCodes StartFirewallRequest();
    [OperationContract(Name="StopFirewallRequest")]
	cEnums.eErrorCodes StopFirewallRequest();
    [OperationContract(Name="IsServiceRunning")]
	cEnums.eErrorCodes IsServiceRunning();
    [OperationContract(Name="LoadProcessRequest")]
	cEnums.eErrorCodes LoadProcessRequest();
    [OperationContract(Name="LoadFireWallSettingRequest")]
	cEnums.eErrorCodes LoadFireWallSettingRequest();
    [OperationContract(Name="LoadRulesRequest")]
	cEnums.eErrorCodes LoadRulesRequest();
	[OperationContract(Name="LoadAllFirewallSettings")]
	cEnums.eErrorCodes LoadAllFirewallSettings();
	[OperationContract(Name="LoadCustomDatabase")]
	cEnums.eErrorCodes LoadCustomDatabase();
    [OperationContract(Name = "FirewallSSL")]
    cEnums.eErrorCodes FirewallSSL(bool nStatus);
}
