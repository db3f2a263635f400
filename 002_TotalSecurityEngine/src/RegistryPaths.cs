/// <summary>
/// Registry keys whose values name the programs Windows starts at logon, as StartupManager2 reads
/// them.
/// </summary>
public static class RegistryPaths
{
    /// <summary>HKLM keys of 32-bit programs on 64-bit Windows, read through the default view.</summary>
    public static readonly string[] RegCheckSoftware32 =
    {
        "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run",
        "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\RunOnce"
    };

    /// <summary>HKCU keys.</summary>
    public static readonly string[] RegCheckSoftware64 =
    {
        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",
        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce"
    };

    /// <summary>HKLM keys, read through the 32- or 64-bit view and through the default view.</summary>
    public static readonly string[] RegcheckProductionSoftware =
    {
        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run",
        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce"
    };
}
