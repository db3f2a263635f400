using TotalSecurityEngine.Base;

/// <summary>
/// One row of the firewall log: its message, when it was written, and what happened.
/// </summary>
public sealed class FirewallLogEntry
{
    public string Message { get; set; }

    public string InsertDate { get; set; }

    public cEnums.FirewallOperation Type { get; set; }
}
