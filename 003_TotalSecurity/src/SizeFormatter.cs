using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The UI's system checks (the decompiler left them under this name).
/// </summary>
public static partial class SizeFormatter
{
    /// <summary>True when a network interface other than loopback is up.</summary>
    public static bool IsInternetAvailable()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }

    /// <summary>The 8.3 form of a path; 0 when there is none.</summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
    public static extern int GetShortPathName(string longPath, StringBuilder shortPath, int bufferLength);
}
