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

    /// <summary>Set when the main window is hidden to the tray, cleared when it is shown.</summary>
    public static bool IsMinimizedToTray;

    /// <summary>Set for a launch in the background (bgshow, stplaunch, rebootshow); cleared when the window is shown.</summary>
    public static bool StartMinimized;

    /// <summary>The overview's infection status ((int)eInfectionStatus; 4 = protected).</summary>
    public static int InfectionStatus;

    /// <summary>Set while the web-protection scan runs.</summary>
    public static bool IsWebScanRunning;

    /// <summary>Two flags that keep IsWebScanRunning set; nothing sets them.</summary>
    public static bool IsShieldsBusy;

    public static bool IsFirewallBusy;

    /// <summary>The web-protection panel's visibility on the overview.</summary>
    public static TotalSecurity.Views.ProtectionEnums.PanelVisibility WebProtectionVisibility;

    /// <summary>Where the purchase screen was opened from.</summary>
    public static TotalSecurityEngine.Base.cEnumsAll.PromptOrigin UpgradeShowSource;

    /// <summary>The plan kind the plan screen shows (GetActivationPlan).</summary>
    public static TotalSecurityEngine.Base.cEnumsAll.DeploymentMode ActivationPlan;

    /// <summary>The machine's details, read when the main window starts.</summary>
    public static TotalSecurityEngine.Utility.cHardwareDetails HardwareDetails = new TotalSecurityEngine.Utility.cHardwareDetails();

    /// <summary>The Internet Explorer engine's version (GetIeVersion).</summary>
    public static System.Version IeVersion;

    /// <summary>The firewall service.</summary>
    public const string FirewallServiceName = "TotalSecurityFirewall";

    /// <summary>Windows services the product relies on, started with the main window.</summary>
    public const string SecurityCenterServiceName = "wscsvc";

    public const string SchedulerServiceName = "Schedule";

    public const string WmiServiceName = "Winmgmt";

    public static bool IsServiceInstalled(string serviceName)
    {
        try
        {
            return System.Linq.Enumerable.Any(ServiceController.GetServices(), s => s.ServiceName == serviceName);
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("AppHost|IsServiceInstalled|", ex);
            return false;
        }
    }

    /// <summary>Starts the service, waiting up to timeoutMs for it to run when wait is set.</summary>
    public static bool StartService(string serviceName, int timeoutMs, bool wait)
    {
        try
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                service.Start();
                if (wait)
                {
                    service.WaitForStatus(ServiceControllerStatus.Running, System.TimeSpan.FromMilliseconds(timeoutMs));
                }
            }
            return true;
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("AppHost|StartService|" + serviceName, ex);
            return false;
        }
    }

    public static void StartServiceIfStopped(string serviceName)
    {
        if (!IsServiceRunning(serviceName))
        {
            StartService(serviceName, 0, false);
        }
    }

    /// <summary>Whether an uninstall is running; nothing in the code sets one.</summary>
    public static bool IsUninstallInProgress()
    {
        return false;
    }

    /// <summary>Whether the in-app plan screen is shown instead of the web purchase page; nothing in the code turns it on.</summary>
    public static bool IsPlanScreenEnabled()
    {
        return false;
    }

    /// <summary>Whether automatic updates are locked off; nothing in the code sets it.</summary>
    public static bool IsAutoUpdateLocked()
    {
        return false;
    }

    /// <summary>The plan kind stored under "showpriceplan".</summary>
    public static TotalSecurityEngine.Base.cEnumsAll.DeploymentMode GetPlanType()
    {
        return (TotalSecurityEngine.Base.cEnumsAll.DeploymentMode)RegionCatalog.GetRegistryValue<int>("showpriceplan", 0);
    }

    public static string GetFaqUrl()
    {
        return RegionCatalog.GetServiceUrl() + "faq";
    }

    public static string GetSupportUrl()
    {
        return RegionCatalog.GetServiceUrl() + "support";
    }

    /// <summary>The ad blocker's page the web-protection screen opens.</summary>
    public static string GetAdBlockerUrl()
    {
        return RegionCatalog.GetServiceUrl() + "adblocker";
    }

    public static string GetAccountUrl(string token)
    {
        return RegionCatalog.GetServiceUrl() + "account?" + token;
    }

    /// <summary>Files the running scan has gone through.</summary>
    public static int ScanItemCount;

    /// <summary>The plan the plan service offers (LoadPlanInfo).</summary>
    public static TotalSecurityEngine.InAppSDK.PlanInfo PlanInfo;

    /// <summary>The product edition, from the plan info's model.</summary>
    public static TotalSecurityEngine.Base.cEnumsAll.EditionKind Edition;

    /// <summary>The discount the purchase screen offers.</summary>
    public static TotalSecurityEngine.Base.cEnums.DiscountLevel SelectedDiscount;

    /// <summary>The plan kind, from the plan info's action.</summary>
    public static TotalSecurityEngine.Base.cEnumsAll.DeploymentMode PlanAction;

    /// <summary>Set while the upgrade screen of the first start is pending.</summary>
    public static bool IsUpgradeFirstShow;

    /// <summary>Set when the update screen starts its update by itself.</summary>
    public static bool AutoStartUpdate;

    /// <summary>Flags nothing in the code sets: skip the plan check, honour the virtual-machine check, update silently.</summary>
    public static bool IsPlanCheckDisabled;

    public static bool IsVmCheckEnabled;

    public static bool IsSilentUpdate;

    /// <summary>Busy flags of the scan, the engine, the scheduled task, the startup manager and the updates.</summary>
    public static bool IsScanRunning;

    public static bool IsScanStopped;

    public static bool IsEngineBusy;

    public static bool IsTaskRunning;

    public static bool IsStartupBusy;

    public static bool IsUpdateRunning;

    public static bool IsDatabaseUpdating;

    public static bool IsBusy()
    {
        return IsScanRunning || IsEngineBusy || IsTaskRunning || IsStartupBusy || IsUpdateRunning || IsDatabaseUpdating;
    }

    /// <summary>Whether the program runs without any window; nothing in the code turns it on.</summary>
    public static bool IsSilentMode()
    {
        return false;
    }

    /// <summary>The machine's country (two letters); callers set the case.</summary>
    public static string GetCountryCode(bool currentRegion)
    {
        return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }

    /// <summary>The first-run screens were shown ("isfirstshow" is written 1 before them).</summary>
    public static bool IsFirstShowDone()
    {
        return RegionCatalog.GetRegistryValue<short>("isfirstshow", 0) == 1;
    }

    /// <summary>
    /// The database was updated ("protupdatedate", MM-dd-yyyy) no more than "dbotdt" days ago, the
    /// limit the overview uses.
    /// </summary>
    public static bool IsDatabaseUpToDate()
    {
        System.DateTime updated;
        return System.DateTime.TryParseExact(RegionCatalog.GetRegistryValue<string>("protupdatedate", string.Empty), "MM-dd-yyyy", RegionCatalog.DateCulture, System.Globalization.DateTimeStyles.None, out updated)
            && System.DateTime.Now.Date.Subtract(updated.Date).TotalDays <= RegionCatalog.GetRegistryValue<int>("dbotdt", 0);
    }

    /// <summary>Arguments the background database updates pass to the updater (none).</summary>
    public static string ScheduledUpdateArguments = string.Empty;

    /// <summary>Arguments a database update the user asked for passes to the updater (none).</summary>
    public static string ManualUpdateArguments = string.Empty;

    /// <summary>The scan-result toast is re-armed while the install is at most this many days old.</summary>
    public static int ToastInstallDays = 7;

    /// <summary>
    /// The after-install tracking address. The values the stored address takes are not known; it
    /// is used as stored.
    /// </summary>
    public static string BuildTrackingUrl(string url, bool flag1, int number, string text1, string text2, bool flag2, string text3, bool flag3)
    {
        return url;
    }

    /// <summary>The first database has been downloaded ("isdbdownloaded").</summary>
    public static bool IsDatabaseReady()
    {
        return RegionCatalog.GetRegistryValue<int>("isdbdownloaded", 0) == 1;
    }

    /// <summary>The notifier settings (cNotifyInfo).</summary>
    public static string GetNotifyConfigPath()
    {
        return RegionCatalog.GetDataFolder() + "\\NotifyConfig.xml";
    }

    /// <summary>Infections of the last scan still unresolved.</summary>
    public static int InfectionCount;

    /// <summary>Whether an outside setup is running; nothing in the code sets one.</summary>
    public static bool IsExternalSetupInProgress()
    {
        return false;
    }

    /// <summary>
    /// Starts the service when it is not running and waits up to timeoutMs; started tells
    /// whether it was started here (the callers then send it the licence state again).
    /// </summary>
    public static bool WaitForService(string serviceName, int timeoutMs, ref bool started)
    {
        if (IsServiceRunning(serviceName))
        {
            return true;
        }
        started = StartService(serviceName, timeoutMs, true);
        return started;
    }

    public static void StopService(string serviceName)
    {
        try
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                service.Stop();
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("AppHost|StopService|" + serviceName, ex);
        }
    }

    /// <summary>The install's source, as the offers filter on it.</summary>
    public static string GetSource()
    {
        return RegionCatalog.GetRegistryValue<string>("source", string.Empty);
    }

    /// <summary>The order (cCdnOrderParam) downloaded from GetCdnOrderUrl.</summary>
    public static string GetCdnOrderPath()
    {
        return RegionCatalog.GetDataFolder() + "\\CdnOrder.xml";
    }

    public static string GetCdnOrderUrl()
    {
        return RegionCatalog.GetServiceUrl() + "cdn/order";
    }

    /// <summary>The purchase page (also the uninstall prompt's buy button).</summary>
    public static string GetUninstallBuyNowUrl()
    {
        return RegionCatalog.GetServiceUrl() + "buy";
    }

    /// <summary>
    /// The buy buttons' action: opens the purchase page in the browser. The purchase is made on
    /// that page; this changes no licence.
    /// </summary>
    public static void OpenBuyNow(object source)
    {
        System.Diagnostics.Process.Start(GetUninstallBuyNowUrl());
    }

    /// <summary>The registry value "model" is 1.</summary>
    public static bool IsModelBuild;

    /// <summary>Plan prices as LoadFreeTrialPrice found them.</summary>
    public static bool HasFreePlan;
    /// <summary>The trial length the account sign-up sends; nothing in the code sets it.</summary>
    public static int TrialDays;
    public static string PlanPrice;
    public static int PlanPriceState;
    public static bool IsHalfPlan;
    /// <summary>The plan service's prices (LoadFreeTrialPrice) and the half-price plan's id.</summary>
    public static TotalSecurityEngine.InAppSDK.PlanInfo PlanPrices;
    public static int HalfPlanId;
    /// <summary>Whether the purchase screens show the engine maker's logo; nothing in the code sets it.</summary>
    public static bool ShowAviraLogo;

    /// <summary>The in-app checkout (stubs/Checkout): whether the product was bought there.</summary>
    public static TotalSecurity.Checkout.InAppCheckout InAppConfig = new TotalSecurity.Checkout.InAppCheckout();

    /// <summary>Whether a buyer's order is due to be checked again; nothing in the code sets one.</summary>
    public static bool IsTimeForRecheckPaddle()
    {
        return false;
    }
    public static TotalSecurityEngine.Base.cEnumsAll.CheckoutKind Checkout;

    public static bool IsPresentationMode;
    public static bool IsGameMode;
    public static bool IsActivationRunning;
    public static bool IsAppServiceMissing;
    public static int TotalFileSystemCount;

    /// <summary>The early-launch (ELAM/AMS) service savapi\ams_setup.exe installs.</summary>
    public const string AmsServiceName = "TotalSecurityAms";

    /// <summary>The server said a support phone number is shown (registry ISTELNO).</summary>
    public static bool IsSupportPhoneAvailable()
    {
        return RegionCatalog.GetRegistryValue<int>("ISTELNO", 0) == 1;
    }

    /// <summary>The account was removed from this device; nothing in the sources sets it.</summary>
    public static bool IsAccountRemoved;

    /// <summary>A registered licence of key type 1 (the subscription; type 2 is the trial key).</summary>
    public static bool IsPaidUser
    {
        get { return RegionCatalog.Registration.GetDetails().GetRegStatus() == TotalSecurityEngine.Base.eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 1; }
    }

    /// <summary>Whether the "uninstalloff" run asks the user; no rule for it is known, so it always asks.</summary>
    public static bool IsUninstallConfirmationRequired()
    {
        return true;
    }

    /// <summary>Whether the uninstall prompt without a phone number is left out; no rule for it is known, so it is shown.</summary>
    public static bool IsPhoneSupportHidden()
    {
        return false;
    }

    /// <summary>The product the plan service prices.</summary>
    public static string GetProductCode()
    {
        return RegionCatalog.ProductName;
    }

    /// <summary>Windows' release id (e.g. 1809); 0 when absent.</summary>
    public static int GetWindowsReleaseId()
    {
        try
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
            {
                int id;
                return key != null && int.TryParse(System.Convert.ToString(key.GetValue("ReleaseId")), out id) ? id : 0;
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("AppHost|GetWindowsReleaseId|", ex);
            return 0;
        }
    }

    public static string GetSupportHours()
    {
        return RegionCatalog.GetRegistryValue<string>("supporthours", string.Empty);
    }

    /// <summary>Deletes a file, or a folder with all it holds; a missing path is left as it is.</summary>
    public static void DeleteFileOrFolder(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        else if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
