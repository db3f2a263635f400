using System;
using System.Text.RegularExpressions;
using Microsoft.Win32;

/// <summary>
/// Display name and edition of the operating system, read from Windows' CurrentVersion key.
/// Outside Windows the name is Environment.OSVersion's text and the edition is empty.
/// </summary>
public static class OS_Info
{
    private const string CurrentVersionKey = "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion";

    /// <summary>
    /// The Windows release without its edition, e.g. "Windows 7", "Windows 10" or
    /// "Windows Server 2016". An unknown version gives Environment.OSVersion's text.
    /// </summary>
    public static string GetFullOSName()
    {
        if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return System.Environment.OSVersion.VersionString;
        }

        Version version = GetWindowsVersion();
        string installationType = Convert.ToString(Registry.GetValue(CurrentVersionKey, "InstallationType", string.Empty));
        string productName = Convert.ToString(Registry.GetValue(CurrentVersionKey, "ProductName", string.Empty));
        bool isServer = installationType.StartsWith("Server", StringComparison.OrdinalIgnoreCase)
            || productName.IndexOf("Server", StringComparison.OrdinalIgnoreCase) >= 0;

        string name = null;
        switch (version.Major * 10 + version.Minor)
        {
            case 50:
                name = isServer ? "Windows 2000 Server" : "Windows 2000";
                break;
            case 51:
                name = "Windows XP";
                break;
            case 52:
                name = isServer ? "Windows Server 2003" : "Windows XP";
                break;
            case 60:
                name = isServer ? "Windows Server 2008" : "Windows Vista";
                break;
            case 61:
                name = isServer ? "Windows Server 2008 R2" : "Windows 7";
                break;
            case 62:
                name = isServer ? "Windows Server 2012" : "Windows 8";
                break;
            case 63:
                name = isServer ? "Windows Server 2012 R2" : "Windows 8.1";
                break;
            case 100:
                if (isServer)
                {
                    name = version.Build >= 20348 ? "Windows Server 2022" : version.Build >= 17763 ? "Windows Server 2019" : "Windows Server 2016";
                }
                else
                {
                    name = version.Build >= 22000 ? "Windows 11" : "Windows 10";
                }
                break;
        }
        return name ?? System.Environment.OSVersion.VersionString;
    }

    /// <summary>
    /// The edition part of Windows' product name, e.g. "Pro" from "Windows 10 Pro" or
    /// "Home Premium" from "Windows 7 Home Premium"; the EditionID value when the product name has
    /// none; empty outside Windows or when neither is recorded.
    /// </summary>
    public static string GetOsEdition()
    {
        if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return string.Empty;
        }

        string productName = Convert.ToString(Registry.GetValue(CurrentVersionKey, "ProductName", string.Empty));
        productName = productName.Replace("(TM)", string.Empty).Replace("(R)", string.Empty).Replace("\u00AE", string.Empty).Replace("\u2122", string.Empty);
        Match match = Regex.Match(productName, @"^\s*(Microsoft\s+)?Windows\s+(Server\s+)?\S+(\s+R2)?\s*(?<edition>.*)$", RegexOptions.IgnoreCase);
        string edition = match.Success ? match.Groups["edition"].Value.Trim() : string.Empty;
        if (edition.Length == 0)
        {
            edition = Convert.ToString(Registry.GetValue(CurrentVersionKey, "EditionID", string.Empty));
        }
        return edition;
    }

    /// <summary>
    /// The real Windows version. Environment.OSVersion stops at 6.2 for programs without a
    /// compatibility manifest, so the registry is read first: CurrentMajorVersionNumber exists
    /// from Windows 10 on, CurrentVersion ("6.1", "6.3") before it.
    /// </summary>
    private static Version GetWindowsVersion()
    {
        Version reported = System.Environment.OSVersion.Version;
        int build;
        if (!int.TryParse(Convert.ToString(Registry.GetValue(CurrentVersionKey, "CurrentBuildNumber", string.Empty)), out build))
        {
            build = reported.Build;
        }

        object major = Registry.GetValue(CurrentVersionKey, "CurrentMajorVersionNumber", null);
        object minor = Registry.GetValue(CurrentVersionKey, "CurrentMinorVersionNumber", null);
        if (major is int && minor is int)
        {
            return new Version((int)major, (int)minor, build);
        }

        Version current;
        if (Version.TryParse(Convert.ToString(Registry.GetValue(CurrentVersionKey, "CurrentVersion", string.Empty)), out current))
        {
            return new Version(current.Major, current.Minor, build);
        }
        return reported;
    }
}
