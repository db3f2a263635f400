/// <summary>
/// Plain set of five protection switches, each false until assigned.
/// </summary>
public sealed class ProtectionOptions
{
    public bool IsAllowLog { get; set; }

    public bool IsAddNewProcess { get; set; }

    public bool IsAllowHTTPS { get; set; }

    public bool IsNotifyBlocked { get; set; }

    public bool IsBlockURL { get; set; }
}
