using Microsoft.Win32;

/// <summary>Internet Explorer major version; eNotRunning when none is installed.</summary>
public enum BrowserVersion
{
    eNotRunning = 0
}

/// <summary>
/// The embedded browsers' (WebBrowser) engine mode: the per-program FEATURE_BROWSER_EMULATION
/// registry value, set to the installed Internet Explorer version.
/// </summary>
public static class BrowserEmulation
{
    private const string EmulationKey = "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";

    /// <summary>The installed version (svcVersion, else Version, of HKLM\SOFTWARE\Microsoft\Internet Explorer).</summary>
    public static BrowserVersion GetBrowserVersion()
    {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer"))
        {
            string version = key == null ? null : System.Convert.ToString(key.GetValue("svcVersion") ?? key.GetValue("Version"));
            int major;
            if (string.IsNullOrEmpty(version) || !int.TryParse(version.Split('.')[0], out major))
                return BrowserVersion.eNotRunning;
            return (BrowserVersion)major;
        }
    }

    /// <summary>Sets this program's emulation to the installed version (e.g. 11 -> 11000).</summary>
    public static void SetBrowserEmulation()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EmulationKey))
        {
            key.SetValue(System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), (int)GetBrowserVersion() * 1000, RegistryValueKind.DWord);
        }
    }
}
