using System.Collections.Generic;
using System.IO;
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

    /// <summary>Set when the splash video has ended.</summary>
    public static bool SplashFinished;

    /// <summary>The free-trial key the licence server reactivates; none is known here.</summary>
    public static string TrialKey = string.Empty;

    /// <summary>The program's own path, as the scheduled tasks start it.</summary>
    public static string GetUiExePath()
    {
        return RegionCatalog.GetInstallPath() + RegionCatalog.GetUiExeName();
    }

    public static bool IsServiceRunning(string serviceName)
    {
        return RegionCatalog.GetServiceStatus(serviceName) == ServiceControllerStatus.Running;
    }

    /// <summary>Newest database version the update list offers (set by the update check).</summary>
    private static int latestDatabaseVersion;

    public static int GetLatestDatabaseVersion()
    {
        return latestDatabaseVersion;
    }

    public static void SetLatestDatabaseVersion(int value)
    {
        latestDatabaseVersion = value;
    }

    /// <summary>The definitions database (rule lists and DatabaseDetail), as ListLoader reads it.</summary>
    public static string GetDefinitionDatabasePath()
    {
        return Path.Combine(new ScanUtils().GetLogDirectory(), RegionCatalog.RulesDbFileName);
    }

    /// <summary>Creates the folder the update list and the update packages are downloaded to.</summary>
    public static void InitializeUpdatePaths()
    {
        Directory.CreateDirectory(RegionCatalog.GetTempFolder());
    }

    /// <summary>The downloaded update list (UpdateDetails XML).</summary>
    public static string GetUpdateFilePath()
    {
        return RegionCatalog.GetTempFolder() + "\\UpdateDetails.xml";
    }

    /// <summary>Folder of the program, where the complete database is installed.</summary>
    public static string GetAppBasePath()
    {
        return RegionCatalog.GetInstallPath();
    }

    /// <summary>Folder of the add-on databases installed by the database update.</summary>
    public static string GetAddonFolder()
    {
        string folder = RegionCatalog.GetDataFolder() + "\\Addons";
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Tells the scanner service that the database changed (its DatabaseUpdateRequest reloads the
    /// engine). When the service cannot be reached the failure is logged.
    /// </summary>
    public static void NotifyStatusToService()
    {
        try
        {
            new NamedPipeChannelFactory<IScanRequestService>(RegionCatalog.ScanRequestAddress).CreateChannel().DatabaseUpdateRequest();
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("AppHost|NotifyStatusToService|", ex);
        }
    }
}
