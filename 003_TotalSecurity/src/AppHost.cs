using System.Collections.Generic;
using System.ServiceProcess;

/// <summary>
/// The UI's own state and helpers (the decompiler left them as AppHost, AppServices and
/// Bootstrapper). What is the engine's (logger, settings, licence, paths, registry) is called on
/// RegionCatalog directly.
/// </summary>
public static class AppHost
{
    /// <summary>App.config's IsDebug.</summary>
    public static bool IsDebug;

    /// <summary>Arguments another copy of the program handed over, until they are handled.</summary>
    public static List<string> PendingInstanceArgs = new List<string>();

    /// <summary>The program's own path, as the scheduled tasks start it.</summary>
    public static string GetUiExePath()
    {
        return RegionCatalog.GetInstallPath() + RegionCatalog.GetUiExeName();
    }

    public static bool IsServiceRunning(string serviceName)
    {
        return RegionCatalog.GetServiceStatus(serviceName) == ServiceControllerStatus.Running;
    }
}
