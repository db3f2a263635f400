/*
 * WCF contract for commands to the firewall service: start, stop, a running check, loading
 * processes, settings, rules and a custom database, and setting an SSL flag. SessionMode.Required
 * means WCF rejects any binding that cannot carry a session.
 */
using System.ServiceModel;
using TotalSecurityEngine.Base;

/// <summary>
/// Requests sent to the firewall service
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, Name = "IFirewallRequest")]
public interface IFirewallRequest
{
    /// <summary>
    /// The Name in each OperationContract is the operation's name on the wire, so renaming the C#
    /// method keeps clients working but changing Name breaks them.
    /// </summary>
    [OperationContract(Name = "StartFirewallRequest")]
    cEnums.eErrorCodes StartFirewallRequest();

    [OperationContract(Name = "StopFirewallRequest")]
    cEnums.eErrorCodes StopFirewallRequest();

    [OperationContract(Name = "IsServiceRunning")]
    cEnums.eErrorCodes IsServiceRunning();

    [OperationContract(Name = "LoadProcessRequest")]
    cEnums.eErrorCodes LoadProcessRequest();

    [OperationContract(Name = "LoadFireWallSettingRequest")]
    cEnums.eErrorCodes LoadFireWallSettingRequest();

    [OperationContract(Name = "LoadRulesRequest")]
    cEnums.eErrorCodes LoadRulesRequest();

    [OperationContract(Name = "LoadAllFirewallSettings")]
    cEnums.eErrorCodes LoadAllFirewallSettings();

    [OperationContract(Name = "LoadCustomDatabase")]
    cEnums.eErrorCodes LoadCustomDatabase();

    [OperationContract(Name = "FirewallSSL")]
    cEnums.eErrorCodes FirewallSSL(bool nStatus);
}
