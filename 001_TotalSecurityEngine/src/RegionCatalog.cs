using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Firewall;
using TotalSecurityEngine.Settings;

public static partial class RegionCatalog
{
    // ------------------------------------------------------------------------------------------
    // Logger (declared first: the static initialisers below may log)
    // ------------------------------------------------------------------------------------------

    /// <summary>The engine log.</summary>
    public static readonly Logger Logger = new Logger();

    // ------------------------------------------------------------------------------------------
    // Settings and shared collaborators
    // ------------------------------------------------------------------------------------------

    private static GeneralSettings settings;
    private static ScanRepository scanHistory;
    private static SystemHelper helper;
    private static ScheduleManager taskManager;
    private static DataSerializer serializer;
    private static Registration registration;
    private static WhiteListDetails exclusions;

    /// <summary>The one settings object.</summary>
    public static GeneralSettings Settings
    {
        get { return LazyInitializer.EnsureInitialized(ref settings); }
    }

    /// <summary>Licence state holder.</summary>
    public static Registration Registration
    {
        get { return LazyInitializer.EnsureInitialized(ref registration); }
    }

    /// <summary>Task scheduler wrapper.</summary>
    public static ScheduleManager TaskManager
    {
        get { return LazyInitializer.EnsureInitialized(ref taskManager); }
    }

    /// <summary>XML file store.</summary>
    public static DataSerializer Serializer
    {
        get { return LazyInitializer.EnsureInitialized(ref serializer); }
    }

    /// <summary>
    /// The engine database (scan results, ignore list, shell folders). Created on first use: its
    /// constructor opens the database file under the data folder.
    /// </summary>
    public static ScanRepository ScanHistory
    {
        get { return LazyInitializer.EnsureInitialized(ref scanHistory); }
    }

    /// <summary>File, process and registry helpers.</summary>
    public static SystemHelper Helper
    {
        get { return LazyInitializer.EnsureInitialized(ref helper); }
    }

    /// <summary>Scan exclusions: the ignore list, default exclusions and white-listed signers.</summary>
    public static WhiteListDetails Exclusions
    {
        get { return LazyInitializer.EnsureInitialized(ref exclusions); }
    }

    /// <summary>The scanning engine instance, set by Worker.Run.</summary>
    public static ScanningEngine ScanEngine;

    /// <summary>The web filter, set by the firewall service's start (SecurityMonitor.Run).</summary>
    public static WebFilter Filter;

    // ------------------------------------------------------------------------------------------
    // Paths (all data files live under one data folder that a test can move)
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Environment variable that, when set, moves the data folder (tests point it at a temp folder).
    /// </summary>
    public const string DataFolderVariable = "TOTALSECURITY_DATA";

    public const string EngineDBName = "EngineData.db";
    public const string RulesDbFileName = "CustomRules.db";
    public const string QuarantineFolderName = "Quarantine";
    public const string QuarantineExtension = ".qtn";
    /// <summary>Password of the quarantine zip archives</summary>
    public const string QuarantinePassword = "TotalSecurity-Quarantine";

    /// <summary>
    /// CommonApplicationData\company\product, created when missing; TOTALSECURITY_DATA, when set,
    /// takes the place of CommonApplicationData. Paths under it are joined with backslashes, as the
    /// code that uses them expects (under Mono, MONO_IOMAP=all maps them).
    /// </summary>
    public static string GetDataFolder()
    {
        string root = Environment.GetEnvironmentVariable(DataFolderVariable);
        if (string.IsNullOrEmpty(root))
        {
            root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        string folder = string.Format("{0}\\{1}\\{2}", root, GetCompanyFolder(), ProductName);
        Directory.CreateDirectory(folder);
        return folder;
    }

    private static string GetDataFile(string fileName)
    {
        return GetDataFolder() + "\\" + fileName;
    }

    private static string GetDataSubfolder(string name)
    {
        string folder = GetDataFolder() + "\\" + name;
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Folder of the running programs.</summary>
    public static string GetInstallPath()
    {
        return Path.GetDirectoryName(typeof(RegionCatalog).Assembly.Location) + Path.DirectorySeparatorChar;
    }

    /// <summary>Folder of the scanning engine and its key file.</summary>
    public static string EngineFolder
    {
        get { return GetInstallPath() + "savapi"; }
    }

    /// <summary>Helper program for browser add-ons.</summary>
    public static string GetToolPath()
    {
        return GetInstallPath() + "TotalSecurityCore.exe";
    }

    /// <summary>Language strings database.</summary>
    public static string GetStringsDbPath()
    {
        return GetInstallPath() + "Strings.db";
    }

    /// <summary>Scratch files (scan-result uploads).</summary>
    public static string GetTempFolder()
    {
        return GetDataSubfolder("Temp");
    }

    /// <summary>Backups of removed startup items.</summary>
    public static string GetStartupItemsTempFolder()
    {
        return GetDataSubfolder("StartupBackup");
    }

    /// <summary>Folder of the engine log and the per-scan logs.</summary>
    public static string GetLogFolder()
    {
        return GetDataSubfolder("logs");
    }

    /// <summary>Infected items handed over for cleaning (read, then deleted).</summary>
    public static string GetInfectedItemsPath() { return GetDataFile("InfectedItems.xml"); }
    /// <summary>cScanSettings.</summary>
    public static string GetScanSettingsPath() { return GetDataFile("ScanSettings.xml"); }
    /// <summary>GeneralSettingGeneric.</summary>
    public static string GetGeneralSettingsPath() { return GetDataFile("GeneralSettings.xml"); }
    /// <summary>List of custom scan paths.</summary>
    public static string GetCustomScanFilePath() { return GetDataFile("CustomScan.xml"); }
    /// <summary>cLastScanSettings.</summary>
    public static string GetLastScanSettingsPath() { return GetDataFile("LastScan.xml"); }
    /// <summary>Engine database versions (string dictionary).</summary>
    public static string GetDbversionLocation() { return GetDataFile("DbVersion.xml"); }
    /// <summary>ActiveProtection.</summary>
    public static string GetActiveProtectionPath() { return GetDataFile("ActiveProtection.xml"); }
    /// <summary>ALLShields.</summary>
    public static string GetAllShieldsPath() { return GetDataFile("Shields.xml"); }
    /// <summary>List of cStartupItem.</summary>
    public static string GetStartupItemsPath() { return GetDataFile("StartupItems.xml"); }
    /// <summary>cWscStatus.</summary>
    public static string GetWscStatusPath() { return GetDataFile("WscStatus.xml"); }

    /// <summary>
    /// href of the stylesheet written into uploaded scan-result XML (third argument of
    /// DataSerializer.SaveObjectWithStylesheet).
    /// </summary>
    public static string GetScanLogStylesheet()
    {
        return "mclog.xsl";
    }

    /// <summary>Random folder name for extracting a quarantined file.</summary>
    public static string GetRandomName()
    {
        return Guid.NewGuid().ToString("N");
    }

    // ------------------------------------------------------------------------------------------
    // Flags and shared state
    // ------------------------------------------------------------------------------------------

    /// <summary>Scan paused.</summary>
    public static volatile bool IsScanPaused;
    /// <summary>Scan stopped.</summary>
    public static volatile bool IsScanStopped;
    /// <summary>
    /// Released on resume. Pause: IsScanPaused = true; ScanPauseEvent.Reset(). Resume or stop:
    /// IsScanPaused = false; ScanPauseEvent.Set().
    /// </summary>
    public static readonly ManualResetEvent ScanPauseEvent = new ManualResetEvent(false);
    /// <summary>USB scan stopped.</summary>
    public static volatile bool IsUsbScanStopped;

    /// <summary>Security Center authentication done.</summary>
    public static volatile bool IsAuthenticated;
    /// <summary>Security Center remediation registered.</summary>
    public static volatile bool IsRemediationRegistered;
    /// <summary>Security Center check gave up after its retries.</summary>
    public static volatile bool IsWscCheckAbandoned;
    /// <summary>
    /// A browser whose certificates are not replaced was found (SSL of that browser is not
    /// filtered).
    /// </summary>
    public static volatile bool IgnoreCertificates;
    /// <summary>Set once an on-access detection has asked for the one-time scan task.</summary>
    public static bool OnAccessCleanupPending { get; set; }

    /// <summary>Programs known to the firewall.</summary>
    public static List<cProcessDetails> ProcessList = new List<cProcessDetails>();
    /// <summary>Open connections: small offset = process id, large offset = connection id.</summary>
    public static List<ScanOffsets> ActiveConnections = new List<ScanOffsets>();
    /// <summary>Programs whose SSL traffic is left alone (custom list SSLEXE).</summary>
    public static List<string> FirewallExcludeAppList = new List<string>();
    /// <summary>CSIDL name -> folder path (ScanRepository.GetSettingsMap).</summary>
    public static Dictionary<string, string> SpecialFolders = new Dictionary<string, string>();
    /// <summary>Localised strings, upper-case ids.</summary>
    public static Dictionary<string, string> resourceData = new Dictionary<string, string>();

    /// <summary>Lower-case fragments of file names the firewall never lists (the product's own programs).</summary>
    public const string ExcludedProcessName1 = "totalsecurity.exe";
    public const string ExcludedProcessName2 = "totalsecurityengine.exe";
    public const string ExcludedProcessName3 = "totalsecuritycore.exe";
    public const string ExcludedProcessName4 = "dorlevo.exe";
    public const string ExcludedProcessName5 = "nfregdrv.exe";

    // ------------------------------------------------------------------------------------------
    // Registry (HKLM\SOFTWARE\<company>\<product>; Mono keeps it under $MONO_REGISTRY_PATH)
    // ------------------------------------------------------------------------------------------

    private static string RegistrySubKey
    {
        get { return "SOFTWARE\\" + GetCompanyFolder() + "\\" + ProductName; }
    }

    /// <summary>Full key name for Registry.SetValue.</summary>
    public static string GetRegistryKeyPath()
    {
        return "HKEY_LOCAL_MACHINE\\" + RegistrySubKey;
    }

    /// <summary>
    /// The product's value, or defaultValue when it is missing or cannot be converted.
    /// </summary>
    public static T GetRegistryValue<T>(string name, T defaultValue)
    {
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistrySubKey, false))
            {
                object value = key == null ? null : key.GetValue(name);
                if (value == null)
                {
                    return defaultValue;
                }
                if (value is T)
                {
                    return (T)value;
                }
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("RegionCatalog|GetRegistryValue|" + name, ex);
            return defaultValue;
        }
    }

    /// <summary>
    /// Writes the product's value; a bool stored as DWord becomes 0 or 1. Errors reach the caller
    /// (HardwareInfo relies on that).
    /// </summary>
    public static void SetRegistryValue<T>(string name, T value, RegistryValueKind kind)
    {
        object data = value;
        if (kind == RegistryValueKind.DWord && data is bool)
        {
            data = (bool)data ? 1 : 0;
        }
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistrySubKey))
        {
            key.SetValue(name, data, kind);
        }
    }

    // ------------------------------------------------------------------------------------------
    // Product, machine, licence
    // ------------------------------------------------------------------------------------------

    /// <summary>Short product name, also the data-folder name.</summary>
    public const string ProductName = "TotalSecurity";
    /// <summary>Program name shown to the user (IDS_APPNAME).</summary>
    public static string GetProductName() { return "Total Security"; }
    /// <summary>Company folder under ProgramData and the registry.</summary>
    public static string GetCompanyFolder() { return "BelveZaInc"; }
    /// <summary>Copyright line of the scan-log XML.</summary>
    public static string GetCopyright() { return GetProductName(); }
    /// <summary>Support phone number (IDS_TELEPHONE_NO).</summary>
    public static string GetSupportPhoneNumber() { return GetRegistryValue<string>("TELNO", string.Empty); }
    /// <summary>Support e-mail (IDS_SUPPORT_MAIL / IDS_SUPPORT_EMAILTO).</summary>
    public static string GetSupportEmail() { return GetRegistryValue<string>("supportmail", "support@totalsecurity.example"); }

    public static string GetProductVersion()
    {
        Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(RegionCatalog).Assembly;
        return assembly.GetName().Version.ToString();
    }

    /// <summary>Edition text for the system report, or nullGetEdition()).</summary>
    public static string GetEdition() { return GetRegistryValue<string>("edition", null); }

    /// <summary>Savapi product id (SavapiGlobalInitProperties.ProductId).</summary>
    public const int ProductId = 0;
    /// <summary>Second argument of RegisterRemediation.</summary>
    public const string ProductGuid = "{7F0B5A1E-3C2D-4E8F-9A6B-1D2C3E4F5A60}";
    /// <summary>Application key for Security Center authentication, issued to the vendor; empty
    /// until configured.</summary>
    public static string ProductCode = string.Empty;

    /// <summary>Program started by the one-time scan task, without ".exe".</summary>
    public const string UiProcessName = "TotalSecurity";
    /// <summary>Own programs left out of on-access scanning., cbs().</summary>
    public static string GetServiceExeName() { return "TotalSecurityEngine.exe"; }
    /// <summary>The scanner service's name, by which the UI asks for it and starts it.</summary>
    public const string ServiceName = "TotalSecurityEngine";
    public static string GetUiExeName() { return UiProcessName + ".exe"; }

    /// <summary>Task names.</summary>
    public static string GetScanTaskName() { return "TotalSecurity Scheduled Scan"; }
    public static string GetStartupTaskName() { return "TotalSecurity Startup"; }
    public static string GetOneTimeScanTaskName() { return "TotalSecurity One Time Scan"; }
    /// <summary>Tasks the setup leaves to start the UI once (after install, after a reboot); the UI deletes them.</summary>
    public static string GetLoadTaskName() { return "TotalSecurity Load"; }
    public static string GetRebootTaskName() { return "TotalSecurity Reboot"; }
    /// <summary>Culture of the task date strings.</summary>
    public static readonly CultureInfo DateCulture = new CultureInfo("en-US");

    /// <summary>WCF addresses of the scanner service (requests) and of the UI (callbacks).</summary>
    public const string ScanRequestAddress = "net.pipe://localhost/TotalSecurity/ScannerRequest";
    /// <summary></summary>
    public const string UiCallbackAddress = "net.pipe://localhost/TotalSecurity/ScannerResponse";

    /// <summary>The firewall service's request address and the UI's address for its answers.</summary>
    public const string FirewallRequestAddress = "net.pipe://localhost/TotalSecurity/FirewallRequest";
    public const string FirewallCallbackAddress = "net.pipe://localhost/TotalSecurity/FirewallResponse";

    /// <summary>
    /// The licence server the firewall service asks at start ("host:port"); registry value
    /// licenseserver, this machine by default.
    /// </summary>
    public static string GetLicenseServer() { return GetRegistryValue<string>("licenseserver", "127.0.0.1:5353"); }

    /// <summary>Web filter root certificate.</summary>
    public const string RootCertificateName = "TotalSecurity Web Filter Root";
    /// <summary>Base URL of the product's web service (registry value serviceurl, as 003 reads it).</summary>
    public static string GetServiceUrl() { return GetRegistryValue<string>("serviceurl", "https://service.totalsecurity.example/"); }
    /// <summary>Path part of the web-assistant URLs.</summary>
    public const string WebAssistantPath = "webassistant";

    public static string GetMachineName() { return Environment.MachineName; }

    /// <summary>Stable id of this machine, made once and kept in the registry.</summary>
    public static string GetMachineId()
    {
        string id = GetRegistryValue<string>("machineid", null);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            try { SetRegistryValue("machineid", id, RegistryValueKind.String); }
            catch (Exception ex) { Logger.LogError("RegionCatalog|GetMachineId|", ex); }
        }
        return id;
    }

    /// <summary>OS product name.</summary>
    public static string GetOsName()
    {
        try
        {
            object name = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", null);
            if (name != null)
            {
                return name.ToString();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("RegionCatalog|GetOsName|", ex);
        }
        return Environment.OSVersion.Platform.ToString();
    }

    public static string GetOsVersion() { return Environment.OSVersion.Version.ToString(); }
    public static string GetOsArchitecture() { return Environment.Is64BitOperatingSystem ? "64-Bit" : "32-Bit"; }
    public static string GetCulture() { return CultureInfo.CurrentCulture.Name; }

    /// <summary>A program whose uninstall entry's DisplayName contains name.</summary>
    public static bool IsProgramInstalled(string name)
    {
        string[] roots =
        {
            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"
        };
        try
        {
            foreach (string root in roots)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root, false))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    foreach (string sub in key.GetSubKeyNames())
                    {
                        using (RegistryKey entry = key.OpenSubKey(sub, false))
                        {
                            string display = entry == null ? null : entry.GetValue("DisplayName") as string;
                            if (display != null && display.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("RegionCatalog|IsProgramInstalled|" + name, ex);
        }
        return false;
    }

    /// <summary>
    /// Status of a Windows service; "" means the Security Center service. Stopped when it cannot
    /// be read (ServiceController.Status throws under Mono).
    /// </summary>
    public static ServiceControllerStatus GetServiceStatus(string serviceName)
    {
        try
        {
            using (ServiceController controller = new ServiceController(string.IsNullOrEmpty(serviceName) ? "wscsvc" : serviceName))
            {
                return controller.Status;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("RegionCatalog|GetServiceStatus|" + serviceName, ex);
            return ServiceControllerStatus.Stopped;
        }
    }

    /// <summary>
    /// Starts a program (a bare name is looked up in the install folder) and returns its exit code
    /// when waited for, 0 when not waited for, -1 when it could not start. Same argument order as
    /// 003 App.StartProcess.
    /// </summary>
    public static int RunTool(string fileName, string arguments, bool useShellExecute, bool createNoWindow, bool waitForExit, bool runAsAdmin)
    {
        try
        {
            string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(GetInstallPath(), fileName);
            using (Process process = new Process())
            {
                process.StartInfo.FileName = path;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.UseShellExecute = useShellExecute;
                process.StartInfo.CreateNoWindow = createNoWindow;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                if (runAsAdmin)
                {
                    process.StartInfo.Verb = "runas";
                }
                process.Start();
                if (!waitForExit)
                {
                    return 0;
                }
                process.WaitForExit();
                return process.ExitCode;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("RegionCatalog|RunTool|" + fileName, ex);
            return -1;
        }
    }

    /// <summary>Licence in force (second argument of the Security Center status).</summary>
    public static bool GetLicenseStatus()
    {
        return Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
    }

    /// <summary>Trial licence (forces that argument to 0).</summary>
    public static bool IsTrialUser()
    {
        return Registration.GetDetails().GetRegStatus() == eRegStats.Trial;
    }

    /// <summary>Centrally managed installation (SystemHelper.GetInstallState).</summary>
    public static bool IsManagedMode()
    {
        return GetRegistryValue<int>("managedmode", 0) == 1;
    }

    /// <summary>Engine files present, so database versions mean something.</summary>
    public static bool IsProtectionInstalled()
    {
        return Directory.Exists(EngineFolder);
    }

    /// <summary>Engine may be started (InitializeEngine, StartUsbScan).</summary>
    public static bool IsEngineAvailable()
    {
        return IsProtectionInstalled();
    }

    /// <summary>On-access setting stored, so it decides whether on-access starts.</summary>
    public static bool IsOnAccessConfigured()
    {
        return File.Exists(GetActiveProtectionPath());
    }

    /// <summary>Called before the on-access setting is read; no effect is visible from the caller.</summary>
    public static void PrepareOnAccessSettings()
    {
    }
}
