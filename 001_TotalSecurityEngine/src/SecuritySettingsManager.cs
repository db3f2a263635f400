/*
 * Holds the engine's settings in memory and moves them to and from three kinds of storage.
 * Binary-serialized blobs go in registry values through RegionCatalog, XML files are written by
 * XmlFileStore at paths RegionCatalog supplies, and firewall rules and logs go through
 * FirewallDatabase. LoadAllSettings fills the flag fields and the public UpdateSettings and
 * ScanSettings objects, and the Save methods read those same members back out, so a caller loads,
 * changes values through the paired accessor methods, then saves. The storage methods each catch
 * and log their own exceptions and return false, null or a default object instead of throwing. The
 * XML saves delete any existing file before writing the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using System.Management;
using System.Windows;
using System.Security.AccessControl;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using TotalSecurityEngine.Base.StartupManager;
using System.Net;
using System.Net.Cache;
using System.Net.Sockets;

/// <summary>
/// One mutable settings object. The private flag fields are used inside the class only through
/// paired overloads ending in 2: the no-argument overload returns the field and the one-argument
/// overload assigns it.
/// </summary>
public sealed class SecuritySettingsManager
{
    /// <summary>
    /// Source of the last-update string and build number that SaveRegistrySettings writes. The
    /// constructor gives it an empty EngineInfo so those calls have an object to read before
    /// anything is loaded.
    /// </summary>
    private EngineInfo engineInfo;

    /// <summary>
    /// Only the constructor and its own accessor pair touch this list in this class.
    /// </summary>
    private List<EngineInfo> engineInfoList;

    /// <summary>
    /// LoadUpdateSettings replaces this whole object, and GetProxy calls LoadUpdateSettings on
    /// every use. Edits made here but not passed to SaveUpdateSettings are therefore lost the next
    /// time a proxy is requested.
    /// </summary>
    public TotalSecurityEngine.Settings.cUpdateSettings UpdateSettings;

    /// <summary>
    /// Filled by InitializeScanSettings, either from the XML file or from built-in defaults;
    /// LoadCustomScanLocations replaces its CustomScanLocations list. Because it is a field,
    /// InitializeScanSettings can pass it by ref to the XML loader, which a property could not be.
    /// </summary>
    public TotalSecurityEngine.Engine.cScanSettings ScanSettings;

    /// <summary>
    /// Starts as an empty list. SaveLocations takes its list as an argument and does not read this
    /// field.
    /// </summary>
    public List<TotalSecurityEngine.Engine.cLocations> ScanLocations;

    /// <summary>
    /// Persisted as the DWORD RegOnClick; LoadRegistrySettings reads it with a second argument of
    /// 1.
    /// </summary>
    private bool isProtectionEnabled;

    /// <summary>
    /// Persisted only in the all-shields XML file, not in the registry.
    /// </summary>
    private bool liveUpdateOn;

    /// <summary>
    /// Persisted as the DWORD RegOnXP32.
    /// </summary>
    private bool isScanEnabled;

    /// <summary>
    /// Persisted as the DWORD RegOnMail.
    /// </summary>
    private bool isScheduleEnabled;

    /// <summary>
    /// Persisted twice by SaveRegistrySettings: as the DWORD RegOnEfficientStop and as the YES/NO
    /// string RegOnLowMemory. Only the DWORD is read back.
    /// </summary>
    private bool isAlertEnabled;

    private bool isAutoStartEnabled;

    /// <summary>
    /// No load or save method in this class reads or writes this flag; it changes only through its
    /// setter.
    /// </summary>
    private bool isSilentMode;

    /// <summary>
    /// Like the silent-mode flag, this is neither loaded nor saved by any method here.
    /// </summary>
    private bool isLogEnabled;

    /// <summary>
    /// Neither loaded nor saved by any method in this class.
    /// </summary>
    private bool isReportEnabled;

    /// <summary>
    /// Persisted as the DWORD RegOnRTP; read with a second argument of 1.
    /// </summary>
    private bool isStartupProtectionOn;

    /// <summary>
    /// Loaded from RegBetaID. SaveRegistrySettings writes RegBetaID from EngineInfo's build number
    /// instead of from this field, so a value set here through the setter is not what gets saved.
    /// </summary>
    private int statusCode;

    /// <summary>
    /// Loaded from RegLastDBUpdate. On save, RegLastDBUpdate comes from EngineInfo's last-update
    /// value, not from this field, so the two can differ.
    /// </summary>
    private string engineVersion;

    /// <summary>
    /// Stored in the active-protection XML file. A missing file resets it to true.
    /// </summary>
    private bool isAllowAllExtension;

    /// <summary>
    /// Set by both LoadActiveProtection and LoadAllShields. LoadAllSettings runs the shields load
    /// second and that method always assigns this flag, so the all-shields value, or its default of
    /// true, is the one left.
    /// </summary>
    private bool onAccessOn;

    /// <summary>
    /// The constructor sets this to false, and no method in this class sets it to true.
    /// </summary>
    private bool isLoaded;

    /// <summary>
    /// Stored in the all-shields XML file; defaults to true when that file is missing or loads as
    /// null.
    /// </summary>
    private bool webShieldOn;

    private bool usbProtectionOn;

    private bool fireWallOn;

    /// <summary>
    /// Persisted as the DWORD RegOnLeakProtection.
    /// </summary>
    private bool isDeepScanEnabled;

    /// <summary>
    /// Creates empty objects for every reference member except engineVersion, which stays null
    /// until LoadRegistrySettings runs. Nothing is read from storage here, so callers must still
    /// call LoadAllSettings.
    /// </summary>
    public SecuritySettingsManager()
    {
        try
        {
            // With parentheses, EngineInfo(...) calls the accessor overload below; new
            // EngineInfo() still refers to the type.
            this.EngineInfo(new EngineInfo());
            this.EngineInfoList(new List<EngineInfo>());
            this.UpdateSettings = new TotalSecurityEngine.Settings.cUpdateSettings();
            this.ScanSettings = new TotalSecurityEngine.Engine.cScanSettings();
            this.ScanLocations = new List<TotalSecurityEngine.Engine.cLocations>();
            this.IsLoaded2(false);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.hv()", ex);
        }
    }

    /// <summary>
    /// Each setting uses two same-named overloads with no validation and no side effects. Changing
    /// a value does not persist it; the matching Save method must be called.
    /// </summary>
    public bool IsProtectionEnabled2()
    {
        return this.isProtectionEnabled;
    }

    public void IsProtectionEnabled2(bool value)
    {
        this.isProtectionEnabled = value;
    }

    public bool LiveUpdateOn2()
    {
        return this.liveUpdateOn;
    }

    public void LiveUpdateOn2(bool value)
    {
        this.liveUpdateOn = value;
    }

    public bool IsScanEnabled2()
    {
        return this.isScanEnabled;
    }

    public void IsScanEnabled2(bool value)
    {
        this.isScanEnabled = value;
    }

    public bool IsScheduleEnabled2()
    {
        return this.isScheduleEnabled;
    }

    public void IsScheduleEnabled2(bool value)
    {
        this.isScheduleEnabled = value;
    }

    public bool IsAlertEnabled2()
    {
        return this.isAlertEnabled;
    }

    public void IsAlertEnabled2(bool value)
    {
        this.isAlertEnabled = value;
    }

    public bool IsAutoStartEnabled2()
    {
        return this.isAutoStartEnabled;
    }

    public void IsAutoStartEnabled2(bool value)
    {
        this.isAutoStartEnabled = value;
    }

    public bool IsSilentMode2()
    {
        return this.isSilentMode;
    }

    public void IsSilentMode2(bool value)
    {
        this.isSilentMode = value;
    }

    public bool IsLogEnabled2()
    {
        return this.isLogEnabled;
    }

    public void IsLogEnabled2(bool value)
    {
        this.isLogEnabled = value;
    }

    public bool IsReportEnabled2()
    {
        return this.isReportEnabled;
    }

    public void IsReportEnabled2(bool value)
    {
        this.isReportEnabled = value;
    }

    public bool IsStartupProtectionOn2()
    {
        return this.isStartupProtectionOn;
    }

    public void IsStartupProtectionOn2(bool value)
    {
        this.isStartupProtectionOn = value;
    }

    public int StatusCode2()
    {
        return this.statusCode;
    }

    public void StatusCode2(int value)
    {
        this.statusCode = value;
    }

    public string EngineVersion2()
    {
        return this.engineVersion;
    }

    public void EngineVersion2(string value)
    {
        this.engineVersion = value;
    }

    public bool IsAllowAllExtension2()
    {
        return this.isAllowAllExtension;
    }

    public void IsAllowAllExtension2(bool value)
    {
        this.isAllowAllExtension = value;
    }

    public bool OnAccessOn2()
    {
        return this.onAccessOn;
    }

    public void OnAccessOn2(bool value)
    {
        this.onAccessOn = value;
    }

    public bool IsLoaded2()
    {
        return this.isLoaded;
    }

    public void IsLoaded2(bool value)
    {
        this.isLoaded = value;
    }

    public bool WebShieldOn2()
    {
        return this.webShieldOn;
    }

    public void WebShieldOn2(bool value)
    {
        this.webShieldOn = value;
    }

    public bool UsbProtectionOn2()
    {
        return this.usbProtectionOn;
    }

    public void UsbProtectionOn2(bool value)
    {
        this.usbProtectionOn = value;
    }

    public bool FireWallOn2()
    {
        return this.fireWallOn;
    }

    public void FireWallOn2(bool value)
    {
        this.fireWallOn = value;
    }

    public bool IsDeepScanEnabled2()
    {
        return this.isDeepScanEnabled;
    }

    public void IsDeepScanEnabled2(bool value)
    {
        this.isDeepScanEnabled = value;
    }

    /// <summary>
    /// Returns the EngineInfo instance that SaveRegistrySettings reads for its last-update and
    /// build-number writes.
    /// </summary>
    public EngineInfo EngineInfo()
    {
        return this.engineInfo;
    }

    public void EngineInfo(EngineInfo value)
    {
        this.engineInfo = value;
    }

    public List<EngineInfo> EngineInfoList()
    {
        return this.engineInfoList;
    }

    public void EngineInfoList(List<EngineInfo> value)
    {
        this.engineInfoList = value;
    }

    /// <summary>
    /// Runs the loaders in a fixed order under one try block. Each callee catches its own
    /// exceptions, so a failure in one does not skip the later ones. LoadActiveProtection must come
    /// before LoadAllShields, because both set the on-access flag and the later call wins. The
    /// last-scan object returned by LoadLastScanSettings is not kept here.
    /// </summary>
    public void LoadAllSettings()
    {
        try
        {
            this.LoadLastScanSettings();
            this.LoadRegistrySettings();
            this.LoadUpdateSettings();
            this.InitializeScanSettings();
            this.LoadActiveProtection();
            this.LoadAllShields();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.LoadObjects()", ex);
        }
    }

    /// <summary>
    /// Reads the RegConfigUpdate blob. If it is present, the blob is deserialized into
    /// UpdateSettings; otherwise defaults are built. Returns true whenever no exception occurs,
    /// including on the default path. A throw during deserialization leaves the previous
    /// UpdateSettings in place and returns false.
    /// </summary>
    public bool LoadUpdateSettings()
    {
        bool flag = false;
        try
        {
            byte[] myArray = RegionCatalog.GetRegistryValue<byte[]>("RegConfigUpdate", null);
            if (myArray != null)
            {
                this.UpdateSettings = ((TotalSecurityEngine.Settings.cUpdateSettings)BinarySerializer.Deserialize(myArray));
            }
            else
            {
                // Defaults: auto-update on, IE settings auto-detected, no proxy, empty credentials
                // and address, port 0. They stay in memory only until SaveUpdateSettings is
                // called.
                this.UpdateSettings = new TotalSecurityEngine.Settings.cUpdateSettings();
                this.UpdateSettings.SetAutoUpdate(true);
                this.UpdateSettings.SetAutoDetectIESettings(true);
                this.UpdateSettings.SetUseProxy(false);
                // The chained assignments below set the password, then the user name, then the IP
                // address, each to string.Empty, on the same object through three references.
                TotalSecurityEngine.Settings.cUpdateSettings addressSettings = this.UpdateSettings;
                TotalSecurityEngine.Settings.cUpdateSettings userSettings = this.UpdateSettings;
                string password;
                this.UpdateSettings.SetPassword(password = string.Empty);
                string userName;
                userSettings.SetUserName(userName = password);
                addressSettings.SetIPAddress(userName);
                this.UpdateSettings.SetPort(0);
            }
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.LoadUpdateSettings()", ex);
        }
        return flag;
    }

    /// <summary>
    /// Serializes the argument, not the UpdateSettings field, so a caller who edited the field must
    /// pass it in. A null argument returns false without touching RegConfigUpdate.
    /// </summary>
    public bool SaveUpdateSettings(TotalSecurityEngine.Settings.cUpdateSettings settings)
    {
        bool flag = false;
        try
        {
            if (settings == null)
            {
                return flag;
            }
            byte[] value = BinarySerializer.Serialize(settings);
            RegionCatalog.SetRegistryValue("RegConfigUpdate", value, RegistryValueKind.Binary);
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveUpdateSettings()", ex);
        }
        return flag;
    }

    /// <summary>
    /// Deletes the existing file, then writes the given object. If SaveObject throws after the
    /// delete, the old file is gone and false is returned.
    /// </summary>
    public bool SaveScanSettings(TotalSecurityEngine.Engine.cScanSettings settings)
    {
        XmlFileStore store = null;
        bool flag = false;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetScanSettingsPath()))
            {
                File.Delete(RegionCatalog.GetScanSettingsPath());
            }
            store.SaveObject(settings, RegionCatalog.GetScanSettingsPath());
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveScanSettings()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// Same delete-then-write pattern as SaveScanSettings, at the general-settings path.
    /// LoadGeneralSettings reads this file back.
    /// </summary>
    public bool SaveGeneralSettings(TotalSecurityEngine.Settings.GeneralSettingGeneric settings)
    {
        XmlFileStore store = null;
        bool flag = false;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetGeneralSettingsPath()))
            {
                File.Delete(RegionCatalog.GetGeneralSettingsPath());
            }
            store.SaveObject(settings, RegionCatalog.GetGeneralSettingsPath());
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveGeneralSettings()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// Returns the loaded object, or a new one with ScanCompressFile set to true when the file is
    /// missing or loads as null. If an exception is thrown, whatever was assigned before it is
    /// returned, which can be null.
    /// </summary>
    public TotalSecurityEngine.Settings.GeneralSettingGeneric LoadGeneralSettings()
    {
        TotalSecurityEngine.Settings.GeneralSettingGeneric generalSettingGeneric = null;
        try
        {
            XmlFileStore store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetGeneralSettingsPath()))
            {
                store.TryLoadXmlFromPath(ref generalSettingGeneric, RegionCatalog.GetGeneralSettingsPath());
                if (generalSettingGeneric == null)
                {
                    generalSettingGeneric = new TotalSecurityEngine.Settings.GeneralSettingGeneric();
                    generalSettingGeneric.ScanCompressFile = true;
                }
            }
            else
            {
                generalSettingGeneric = new TotalSecurityEngine.Settings.GeneralSettingGeneric();
                generalSettingGeneric.ScanCompressFile = true;
            }
            store = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.GetGeneralSettings()", ex);
        }
        return generalSettingGeneric;
    }

    /// <summary>
    /// Stores plain path strings. LoadCustomScanLocations reads the same file and turns each path
    /// into a selected, enabled location.
    /// </summary>
    public bool SaveCustomScanFiles(List<string> files)
    {
        XmlFileStore store = null;
        bool flag = false;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetCustomScanFilePath()))
            {
                File.Delete(RegionCatalog.GetCustomScanFilePath());
            }
            store.SaveObject(files, RegionCatalog.GetCustomScanFilePath());
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveCompareFiles()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// Null returns false. Otherwise the list is binary-serialized into the RegLocations registry
    /// value; no method in this class reads RegLocations back.
    /// </summary>
    public bool SaveLocations(List<TotalSecurityEngine.Engine.cLocations> locations)
    {
        bool flag = false;
        try
        {
            if (locations == null)
            {
                return flag;
            }
            byte[] value = BinarySerializer.Serialize(locations);
            RegionCatalog.SetRegistryValue("RegLocations", value, RegistryValueKind.Binary);
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveLocations(List<TotalSecurityEngine.Engine.cLocations> SourceLocations)", ex);
        }
        return flag;
    }

    /// <summary>
    /// Returns null when the file is missing, when it loads as null, or when an exception occurs,
    /// so a caller reading fields from the result needs a null check.
    /// </summary>
    public TotalSecurityEngine.Settings.cLastScanSettings LoadLastScanSettings()
    {
        TotalSecurityEngine.Settings.cLastScanSettings cLastScanSettings = null;
        try
        {
            XmlFileStore store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetLastScanSettingsPath()))
            {
                store.TryLoadXmlFromPath(ref cLastScanSettings, RegionCatalog.GetLastScanSettingsPath());
            }
            store = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetLastScanSettings()", ex.Message);
        }
        return cLastScanSettings;
    }

    /// <summary>
    /// Replaces any existing last-scan file with the given object.
    /// </summary>
    public bool SaveLastScanSettings(TotalSecurityEngine.Settings.cLastScanSettings settings)
    {
        bool flag = false;
        try
        {
            XmlFileStore store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetLastScanSettingsPath()))
            {
                File.Delete(RegionCatalog.GetLastScanSettingsPath());
            }
            store.SaveObject(settings, RegionCatalog.GetLastScanSettingsPath());
            store = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveLastScanSettings()", ex);
        }
        return flag;
    }

    /// <summary>
    /// Writes the dictionary with SaveDictionary to the path from GetDbversionLocation, deleting
    /// any existing file first.
    /// </summary>
    public bool SaveStringMap(Dictionary<string, string> map)
    {
        XmlFileStore store = null;
        bool flag = false;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetDbversionLocation()))
            {
                File.Delete(RegionCatalog.GetDbversionLocation());
            }
            store.SaveDictionary(map, RegionCatalog.GetDbversionLocation());
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveOccuredFiles()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// The empty dictionary is created first. It is what the caller gets back when protection is
    /// not installed or the file is missing; only when both checks pass is the file loaded into it.
    /// </summary>
    public Dictionary<string, string> LoadStringMap()
    {
        Dictionary<string, string> dictionary = null;
        try
        {
            dictionary = new Dictionary<string, string>();
            XmlFileStore store = new XmlFileStore();
            if (RegionCatalog.IsProtectionInstalled() && File.Exists(RegionCatalog.GetDbversionLocation()))
            {
                store.LoadDictionary(ref dictionary, RegionCatalog.GetDbversionLocation());
            }
            store = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetOccuredFiles()", ex);
        }
        return dictionary;
    }

    /// <summary>
    /// Returns 1 with errorCount taken from the last scan's TotalErrorCount. Any exception,
    /// including a null last-scan result, returns 0 with errorCount left at 0. The finally block
    /// runs before the early return completes but only clears a local reference.
    /// </summary>
    public int GetTotalErrorCount(out int errorCount)
    {
        TotalSecurityEngine.Settings.cLastScanSettings cLastScanSettings = null;
        errorCount = 0;
        int result = 1;
        try
        {
            cLastScanSettings = this.LoadLastScanSettings();
            errorCount = cLastScanSettings.TotalErrorCount;
            return result;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetLastScanInectedCount(out int nInfected)", ex);
        }
        finally
        {
            cLastScanSettings = null;
        }
        return 0;
    }

    /// <summary>
    /// Each flag is read as an int and converted with Convert.ToBoolean, so any nonzero value
    /// counts as true: 2 gives true, 0 gives false. RegOnLowMemory, which the save writes, is not
    /// read here.
    /// </summary>
    public bool LoadRegistrySettings()
    {
        bool flag = false;
        try
        {
            // The second argument to each GetRegistryValue call differs per value. Protection,
            // alert and startup protection are read with 1; the other flags are read with 0.
            this.IsProtectionEnabled2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnClick", 1)));
            this.IsScanEnabled2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnXP32", 0)));
            this.IsScheduleEnabled2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnMail", 0)));
            this.IsAlertEnabled2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnEfficientStop", 1)));
            this.IsAutoStartEnabled2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnAutoRun", 0)));
            this.IsStartupProtectionOn2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnRTP", 1)));
            this.StatusCode2(RegionCatalog.GetRegistryValue<int>("RegBetaID", 33));
            this.EngineVersion2(RegionCatalog.GetRegistryValue<string>("RegLastDBUpdate", "20170421"));
            this.IsDeepScanEnabled2(Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("RegOnLeakProtection", 0)));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.LoadGeneralSettings()", ex);
        }
        return flag;
    }

    /// <summary>
    /// Writes each flag as DWORD 0 or 1 through Convert.ToInt32(bool). A throw on any write stops
    /// the remaining writes and returns false, leaving earlier values already changed.
    /// </summary>
    public bool SaveRegistrySettings()
    {
        bool flag = false;
        try
        {
            RegionCatalog.SetRegistryValue("RegOnClick", Convert.ToInt32(this.IsProtectionEnabled2()), RegistryValueKind.DWord);
            RegionCatalog.SetRegistryValue("RegOnXP32", Convert.ToInt32(this.IsScanEnabled2()), RegistryValueKind.DWord);
            RegionCatalog.SetRegistryValue("RegOnMail", Convert.ToInt32(this.IsScheduleEnabled2()), RegistryValueKind.DWord);
            RegionCatalog.SetRegistryValue("RegOnEfficientStop", Convert.ToInt32(this.IsAlertEnabled2()), RegistryValueKind.DWord);
            // The alert flag is written a second time as the string YES or NO, alongside its
            // DWORD.
            RegionCatalog.SetRegistryValue("RegOnLowMemory", Convert.ToString(this.IsAlertEnabled2() ? "YES" : "NO"), RegistryValueKind.String);
            RegionCatalog.SetRegistryValue("RegOnAutoRun", Convert.ToInt32(this.IsAutoStartEnabled2()), RegistryValueKind.DWord);
            RegionCatalog.SetRegistryValue("RegOnLeakProtection", Convert.ToInt32(this.IsDeepScanEnabled2()), RegistryValueKind.DWord);
            RegionCatalog.SetRegistryValue("RegOnRTP", Convert.ToInt32(this.IsStartupProtectionOn2()), RegistryValueKind.DWord);
            // RegBetaID and RegLastDBUpdate come from EngineInfo, not from statusCode or
            // engineVersion. A load followed by a save therefore carries EngineInfo's values for
            // these two, not the ones just read.
            RegionCatalog.SetRegistryValue("RegLastDBUpdate", this.EngineInfo().GetLastUpdate(), RegistryValueKind.String);
            RegionCatalog.SetRegistryValue("RegBetaID", Convert.ToInt32(this.EngineInfo().GetBuildNumber()), RegistryValueKind.DWord);
            // Writes RegLastDBUpdate again, this time directly through
            // Microsoft.Win32.Registry.SetValue with the full key path from GetRegistryKeyPath.
            Registry.SetValue(RegionCatalog.GetRegistryKeyPath(), "RegLastDBUpdate", this.EngineInfo().GetLastUpdate(), RegistryValueKind.String);
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveGeneralSettings()", ex);
        }
        return flag;
    }

    /// <summary>
    /// Replaces CustomScanLocations only when the file holds at least one path. An empty or missing
    /// file leaves the existing list untouched.
    /// </summary>
    public bool LoadCustomScanLocations()
    {
        XmlFileStore store = null;
        bool flag = false;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetCustomScanFilePath()))
            {
                List<string> list = new List<string>();
                store.TryLoadXmlFromPath(ref list, RegionCatalog.GetCustomScanFilePath());
                if (list.Count > 0)
                {
                    this.ScanSettings.CustomScanLocations = new List<TotalSecurityEngine.Engine.cLocations>();
                    foreach (string current in list)
                    {
                        this.ScanSettings.CustomScanLocations.Add(new TotalSecurityEngine.Engine.cLocations
                        {
                            sLocation = current,
                            bIsSelected = true,
                            bIsEnable = true
                        });
                    }
                    list = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.LoadCompareFile()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// With a saved file, loads it and reconciles DeepScanLocations with the drives present now.
    /// Without a file, builds a full default configuration in memory. Returns true unless the outer
    /// code throws, because drive-level errors are caught and logged inside.
    /// </summary>
    public bool InitializeScanSettings()
    {
        XmlFileStore store = null;
        bool flag = false;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetScanSettingsPath()))
            {
                // If the load leaves DeepScanLocations null, each drive's Count call throws into
                // the per-drive catch, and RemoveAll then throws into the enclosing catch. The
                // reconcile is skipped, but flag still becomes true.
                store.TryLoadXmlFromPath(ref this.ScanSettings, RegionCatalog.GetScanSettingsPath());
                List<string> readyDriveRoots = null;
                // Declared outside the loop and captured by the Count lambda. Count runs the
                // lambda immediately, so it always sees the current drive's root.
                string currentRoot;
                try
                {
                    readyDriveRoots = new List<string>();
                    currentRoot = string.Empty;
                    foreach (DriveInfo current in System.IO.DriveInfo.GetDrives())
                    {
                        try
                        {
                            // A drive qualifies when it is fixed, network or removable, is ready,
                            // and reports NTFS or any format containing FAT, such as FAT32 or
                            // exFAT. IsReady is tested before DriveFormat, which throws on a drive
                            // that isn't ready. A throw for one drive is logged and the loop moves
                            // on.
                            if ((
                                    current.DriveType == System.IO.DriveType.Fixed || 
                                    current.DriveType == System.IO.DriveType.Network || 
                                    current.DriveType == System.IO.DriveType.Removable) && 
                                    current.IsReady && (
                                    current.DriveFormat.ToUpper() == "NTFS" || 
                                    current.DriveFormat.ToUpper().Contains("FAT")))
                            {
                                currentRoot = current.Name;
                                readyDriveRoots.Add(currentRoot);
                                if (this.ScanSettings.DeepScanLocations.Count((TotalSecurityEngine.Engine.cLocations location) => 
                                        location.sLocation.ToLower().Contains(currentRoot.ToLower())) <= 0)
                                {
                                    this.ScanSettings.DeepScanLocations.Add(new TotalSecurityEngine.Engine.cLocations
                                    {
                                        sLocation = current.Name,
                                        bIsSelected = false
                                    });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            RegionCatalog.Logger.LogError("pd.EveryDriveToDeepScanArea()", ex);
                        }
                    }
                    // Drops stored entries whose path contains none of the ready roots; for
                    // example, a saved "E:\" is removed after drive E is unplugged. Because the
                    // test uses Contains, an entry is kept when any current root appears anywhere
                    // in its path.
                    this.ScanSettings.DeepScanLocations.RemoveAll((TotalSecurityEngine.Engine.cLocations location) => 
                    ! readyDriveRoots.Exists((string root) => location.sLocation.ToLower().Contains(root.ToLower())));
                }
                catch (Exception ex2)
                {
                    RegionCatalog.Logger.LogError("pd.EveryDriveToDeepScanArea()", ex2);
                }
            }
            else
            {
                // Defaults are built in memory only and are not written to disk here;
                // SaveScanSettings must be called to keep them.
                this.ScanSettings = new TotalSecurityEngine.Engine.cScanSettings();
                this.ScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
                this.ScanSettings.AllScanArea = new List<TotalSecurityEngine.Engine.cScanArea>();
                this.ScanSettings.QuickScanLocations = new List<TotalSecurityEngine.Engine.cLocations>();
                this.ScanSettings.DeepScanLocations = new List<TotalSecurityEngine.Engine.cLocations>();
                this.ScanSettings.CustomScanLocations = new List<TotalSecurityEngine.Engine.cLocations>();
                // The quick-scan location is the root of the system directory's drive, for example
                // "C:\" for a system directory under C, and it is selected but not enabled.
                this.ScanSettings.QuickScanLocations.Add(new TotalSecurityEngine.Engine.cLocations
                {
                    sLocation = Path.GetPathRoot(Environment.SystemDirectory),
                    bIsSelected = true,
                    bIsEnable = false
                });
                foreach (DriveInfo current2 in System.IO.DriveInfo.GetDrives())
                {
                    try
                    {
                        if ((
                                current2.DriveType == System.IO.DriveType.Fixed || 
                                current2.DriveType == System.IO.DriveType.Network || 
                                current2.DriveType == System.IO.DriveType.Removable) && 
                                current2.IsReady && (
                                current2.DriveFormat.ToUpper() == "NTFS" || 
                                current2.DriveFormat.ToUpper().Contains("FAT")))
                        {
                            // Every qualifying drive is added as enabled, but only the one whose
                            // name equals the system drive root, compared case-insensitively,
                            // starts selected.
                            this.ScanSettings.DeepScanLocations.Add(new TotalSecurityEngine.Engine.cLocations
                            {
                                sLocation = current2.Name,
                                bIsSelected = Path.GetPathRoot(Environment.SystemDirectory).ToLower() == current2.Name.ToLower() ? true : false,
                                bIsEnable = true
                            });
                        }
                    }
                    catch (Exception ex3)
                    {
                        RegionCatalog.Logger.LogError("pd.EveryDriveToDeepScanArea()", ex3);
                    }
                }
                // Three scan areas are added, all selected: FileSystem, Memory and StartUpItems.
                this.ScanSettings.AllScanArea.Add(new TotalSecurityEngine.Engine.cScanArea
                {
                    ScanSection = TotalSecurityEngine.Base.cEnums.eScanAreas.FileSystem,
                    IsSected = true
                });
                this.ScanSettings.AllScanArea.Add(new TotalSecurityEngine.Engine.cScanArea
                {
                    ScanSection = TotalSecurityEngine.Base.cEnums.eScanAreas.Memory,
                    IsSected = true
                });
                this.ScanSettings.AllScanArea.Add(new TotalSecurityEngine.Engine.cScanArea
                {
                    ScanSection = TotalSecurityEngine.Base.cEnums.eScanAreas.StartUpItems,
                    IsSected = true
                });
            }
            flag = true;
        }
        catch (Exception ex4)
        {
            RegionCatalog.Logger.LogError("idata.LoadUpdateSettings()", ex4);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// Same pattern as SaveLocations: null returns false; otherwise the list is stored as a binary
    /// blob in RegWebScanResult, which LoadWebScanResults reads back.
    /// </summary>
    public bool SaveWebScanResults(List<TotalSecurityEngine.WebBase.WebScanResult> results)
    {
        bool flag = false;
        try
        {
            if (results == null)
            {
                return flag;
            }
            byte[] value = BinarySerializer.Serialize(results);
            RegionCatalog.SetRegistryValue("RegWebScanResult", value, RegistryValueKind.Binary);
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveLocations(List<TotalSecurityEngine.Engine.cLocations> SourceLocations)", ex);
        }
        return flag;
    }

    /// <summary>
    /// Returns null when the registry value is absent or when deserialization throws.
    /// </summary>
    public List<TotalSecurityEngine.WebBase.WebScanResult> LoadWebScanResults()
    {
        List<TotalSecurityEngine.WebBase.WebScanResult> result = null;
        try
        {
            byte[] array = RegionCatalog.GetRegistryValue<byte[]>("RegWebScanResult", null);
            if (array != null)
            {
                result = (List<TotalSecurityEngine.WebBase.WebScanResult>)BinarySerializer.Deserialize(array);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetWebScanResult()", ex);
        }
        return result;
    }

    /// <summary>
    /// Reloads UpdateSettings from the registry first, overwriting any unsaved in-memory changes.
    /// Returns null on exception.
    /// </summary>
    public System.Net.IWebProxy GetProxy()
    {
        System.Net.IWebProxy webProxy = null;
        try
        {
            this.LoadUpdateSettings();
            // With auto-detect off, builds a WebProxy from the stored address and port, and
            // attaches credentials only when authentication is on. The defaults from
            // LoadUpdateSettings turn auto-detect on, so this branch is taken only after an
            // auto-detect-off setting has been saved.
            if (!this.UpdateSettings.GetAutoDetectIESettings())
            {
                webProxy = new System.Net.WebProxy(this.UpdateSettings.GetIPAddress(), this.UpdateSettings.GetPort());
                if (this.UpdateSettings.GetUseAuthentication())
                {
                    NetworkCredential credentials = new NetworkCredential(this.UpdateSettings.GetUserName(), this.UpdateSettings.GetPassword());
                    webProxy.Credentials = credentials;
                }
            }
            else if (System.Net.WebProxy.GetDefaultProxy() != null && System.Net.WebProxy.GetDefaultProxy().Address != null && !string.IsNullOrEmpty(System.Net.WebProxy.GetDefaultProxy().Address.AbsoluteUri))
            {
                webProxy = System.Net.WebRequest.GetSystemWebProxy();
            }
            else
            {
                webProxy = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetWebProxy()", ex);
        }
        return webProxy;
    }

    /// <summary>
    /// Copies the two active-protection flags into a new ActiveProtection object and replaces the
    /// file with it.
    /// </summary>
    public bool SaveActiveProtection()
    {
        bool flag = false;
        XmlFileStore store = null;
        try
        {
            TotalSecurityEngine.Settings.ActiveProtection activeProtection = new TotalSecurityEngine.Settings.ActiveProtection();
            activeProtection.IsAllowAllExtension = this.IsAllowAllExtension2();
            activeProtection.OnAccessOn = this.OnAccessOn2();
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetActiveProtectionPath()))
            {
                File.Delete(RegionCatalog.GetActiveProtectionPath());
            }
            store.SaveObject(activeProtection, RegionCatalog.GetActiveProtectionPath());
            flag = true;
            activeProtection = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveActiveProtection()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// A missing file sets on-access off and allow-all-extensions on, then saves them so the file
    /// exists on the next load. A file that loads as null leaves both flags unchanged.
    /// </summary>
    public void LoadActiveProtection()
    {
        XmlFileStore store = null;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetActiveProtectionPath()))
            {
                TotalSecurityEngine.Settings.ActiveProtection activeProtection = new TotalSecurityEngine.Settings.ActiveProtection();
                store.TryLoadXmlFromPath(ref activeProtection, RegionCatalog.GetActiveProtectionPath());
                if (activeProtection != null)
                {
                    this.OnAccessOn2(activeProtection.OnAccessOn);
                    this.IsAllowAllExtension2(activeProtection.IsAllowAllExtension);
                }
            }
            else
            {
                this.OnAccessOn2(false);
                this.IsAllowAllExtension2(true);
                this.SaveActiveProtection();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveActiveProtection()", ex);
        }
        finally
        {
            store = null;
        }
    }

    /// <summary>
    /// Null returns false. Otherwise the list is stored as a binary blob in RegStartupItems,
    /// separate from the XML file used by SaveStartupItemList.
    /// </summary>
    public bool SaveStartupItems(List<cStartupItem> items)
    {
        bool flag = false;
        try
        {
            if (items == null)
            {
                return flag;
            }
            byte[] value = BinarySerializer.Serialize(items);
            RegionCatalog.SetRegistryValue("RegStartupItems", value, RegistryValueKind.Binary);
            flag = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveStartupItems()", ex);
        }
        return flag;
    }

    /// <summary>
    /// Returns null when RegStartupItems is absent or deserialization throws.
    /// </summary>
    public List<cStartupItem> LoadStartupItems()
    {
        List<cStartupItem> result = null;
        try
        {
            byte[] array = RegionCatalog.GetRegistryValue<byte[]>("RegStartupItems", null);
            if (array != null)
            {
                result = (List<cStartupItem>)BinarySerializer.Deserialize(array);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetStartupItems()", ex);
        }
        return result;
    }

    /// <summary>
    /// Copies the five shield flags into a new ALLShields object and replaces the shields file with
    /// it.
    /// </summary>
    public bool SaveAllShields()
    {
        bool flag = false;
        XmlFileStore store = null;
        try
        {
            TotalSecurityEngine.Settings.ALLShields allShields = new TotalSecurityEngine.Settings.ALLShields();
            allShields.OnAccessOn = this.OnAccessOn2();
            allShields.WebShieldOn = this.WebShieldOn2();
            allShields.UsbProtectionOn = this.UsbProtectionOn2();
            allShields.LiveUpdateOn = this.LiveUpdateOn2();
            allShields.FireWallOn = this.FireWallOn2();
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetAllShieldsPath()))
            {
                File.Delete(RegionCatalog.GetAllShieldsPath());
            }
            store.SaveObject(allShields, RegionCatalog.GetAllShieldsPath());
            flag = true;
            allShields = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveActiveProtection()", ex);
        }
        finally
        {
            store = null;
        }
        return flag;
    }

    /// <summary>
    /// Anything other than a successful, non-null load turns all five shields on. Because the flags
    /// are set in memory only, that default reaches disk only through a later SaveAllShields.
    /// </summary>
    public void LoadAllShields()
    {
        XmlFileStore store = null;
        try
        {
            store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetAllShieldsPath()))
            {
                TotalSecurityEngine.Settings.ALLShields allShields = new TotalSecurityEngine.Settings.ALLShields();
                store.TryLoadXmlFromPath(ref allShields, RegionCatalog.GetAllShieldsPath());
                if (allShields != null)
                {
                    this.OnAccessOn2(allShields.OnAccessOn);
                    this.WebShieldOn2(allShields.WebShieldOn);
                    this.UsbProtectionOn2(allShields.UsbProtectionOn);
                    this.LiveUpdateOn2(allShields.LiveUpdateOn);
                    this.FireWallOn2(allShields.FireWallOn);
                }
                else
                {
                    this.OnAccessOn2(true);
                    this.WebShieldOn2(true);
                    this.UsbProtectionOn2(true);
                    this.LiveUpdateOn2(true);
                    this.FireWallOn2(true);
                }
            }
            else
            {
                this.OnAccessOn2(true);
                this.WebShieldOn2(true);
                this.UsbProtectionOn2(true);
                this.LiveUpdateOn2(true);
                this.FireWallOn2(true);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.LoadActiveProtection()", ex);
        }
        finally
        {
            store = null;
        }
    }

    /// <summary>
    /// The shared RegionCatalog.ProcessList is replaced with an empty list before LoadProcesses is
    /// called, so the list is emptied even if the load throws.
    /// </summary>
    internal void ResetProcessDetails()
    {
        FirewallDatabase database = null;
        try
        {
            database = new FirewallDatabase();
            RegionCatalog.ProcessList = new List<TotalSecurityEngine.Firewall.cProcessDetails>();
            database.LoadProcesses();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.LoadFireWallConfig", ex);
        }
        finally
        {
            database = null;
        }
    }

    /// <summary>
    /// The FirewallRule created first is normally replaced by the result of LoadSettings. If
    /// creating the database or LoadSettings throws, that fresh default object is returned instead
    /// of null.
    /// </summary>
    internal FirewallRule GetFirewallRules()
    {
        FirewallRule rule = null;
        FirewallDatabase database = null;
        try
        {
            rule = new FirewallRule();
            database = new FirewallDatabase();
            rule = database.LoadSettings();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.LoadFireWallConfig", ex);
        }
        finally
        {
            database = null;
        }
        return rule;
    }

    /// <summary>
    /// The logging flag is read through RegionCatalog.Settings, not from this instance; when
    /// logging is off, nothing is written. The message is a localized template from
    /// CacheLoader.ResolveString. For the four connection and application events, name is inserted
    /// with string.Format; the two firewall on/off messages do not use name.
    /// </summary>
    internal void LogFirewallEvent(string name, TotalSecurityEngine.Base.cEnums.LogEventType eventType)
    {
        FirewallDatabase database = null;
        string empty = string.Empty;
        try
        {
            if (!RegionCatalog.Settings.GetFirewallRules().IsLoggingEnabled())
            {
                return;
            }
            database = new FirewallDatabase();
            switch (eventType)
            {
                case TotalSecurityEngine.Base.cEnums.LogEventType.ALLOW_CONNECTION:
                    empty = string.Format(CacheLoader.ResolveString("Allows_network_access_for"), name);
                    break;
                case TotalSecurityEngine.Base.cEnums.LogEventType.DISALLOW_CONNECTION:
                    empty = string.Format(CacheLoader.ResolveString("Blocks_network_access_for"), name);
                    break;
                case TotalSecurityEngine.Base.cEnums.LogEventType.APP_ATTACHED:
                    empty = string.Format(CacheLoader.ResolveString("Network_activity_for"), name);
                    break;
                case TotalSecurityEngine.Base.cEnums.LogEventType.BLOCK_APP:
                    empty = string.Format(CacheLoader.ResolveString("Network_access_for"), name);
                    break;
                case TotalSecurityEngine.Base.cEnums.LogEventType.FIREWALL_OFF_STATUS:
                    empty = CacheLoader.ResolveString("Firewall_has_been_turned_OFF_now");
                    break;
                case TotalSecurityEngine.Base.cEnums.LogEventType.FIREWALL_ON_STATUS:
                    empty = CacheLoader.ResolveString("Firewall_has_been_turned_ON_now");
                    break;
            }
            // Reached for every event type. A type not listed in the switch still inserts a row,
            // with an empty message.
            database.InsertLog(empty, eventType);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveFireWallConfig", ex);
        }
        finally
        {
            database = null;
            empty = string.Empty;
        }
    }

    /// <summary>
    /// On success, returns the database's list. If the database constructor or GetLogs throws, the
    /// empty list created first is returned.
    /// </summary>
    public List<FirewallLogEntry> GetFirewallLog(TotalSecurityEngine.Base.cEnums.LogEventType eventType)
    {
        List<FirewallLogEntry> list = null;
        FirewallDatabase database = null;
        try
        {
            list = new List<FirewallLogEntry>();
            database = new FirewallDatabase();
            list = database.GetLogs(eventType);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.GetFireWallLogData", ex);
        }
        finally
        {
            database = null;
        }
        return list;
    }

    /// <summary>
    /// The database is created before the list here, so a throw from its constructor returns null,
    /// while a throw from GetConnectionRules returns the empty list.
    /// </summary>
    public List<AddressRule> GetConnectionEntries()
    {
        FirewallDatabase database = null;
        List<AddressRule> result = null;
        try
        {
            database = new FirewallDatabase();
            result = new List<AddressRule>();
            result = database.GetConnectionRules();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.GetFireWallProcessLogData", ex);
        }
        return result;
    }

    /// <summary>
    /// Empties the shared process list, then drops the given table. The list is reset even if
    /// DropTable throws.
    /// </summary>
    internal void ResetFirewall(TotalSecurityEngine.Base.cEnums.TableName table)
    {
        FirewallDatabase database = null;
        try
        {
            database = new FirewallDatabase();
            RegionCatalog.ProcessList = new List<TotalSecurityEngine.Firewall.cProcessDetails>();
            database.DropTable(table);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.LoadFireWallConfig", ex);
        }
        finally
        {
            database = null;
        }
    }

    /// <summary>
    /// Deletes the connection entry for address through DeleteConnectionByAddress and returns the
    /// database's result; on exception it returns false.
    /// </summary>
    internal bool CheckFirewallRule(string address)
    {
        bool result = false;
        FirewallDatabase database = null;
        try
        {
            database = new FirewallDatabase();
            result = database.DeleteConnectionByAddress(address);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.RemoveConnectionFromLog", ex);
        }
        finally
        {
            database = null;
        }
        return result;
    }

    /// <summary>
    /// Passes the address, block flag and file name straight to AddConnectionRule and returns its
    /// result, or false on exception.
    /// </summary>
    internal bool AddFirewallRule(string address, bool isBlocked, string fileName)
    {
        bool result = false;
        FirewallDatabase database = null;
        try
        {
            database = new FirewallDatabase();
            result = database.AddConnectionRule(address, isBlocked, fileName);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.AddConnectionToProcessLog", ex);
        }
        finally
        {
            database = null;
        }
        return result;
    }

    /// <summary>
    /// Only the five flags copied below reach SaveSettings, through a new FirewallRule. A null
    /// source throws on the first copy and returns false.
    /// </summary>
    internal bool SaveFirewallRule(FirewallRule source)
    {
        bool result = false;
        FirewallDatabase database = null;
        FirewallRule rule = null;
        try
        {
            database = new FirewallDatabase();
            rule = new FirewallRule();
            rule.IsLearningMode(source.IsLearningMode());
            rule.IsEnabled(source.IsEnabled());
            rule.IsLoggingEnabled(source.IsLoggingEnabled());
            rule.IsNotifyEnabled(source.IsNotifyEnabled());
            rule.IsBlockUnknown(source.IsBlockUnknown());
            if (database.SaveSettings(rule))
            {
                result = true;
            }
            rule = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveFireWallConfig", ex);
        }
        finally
        {
            database = null;
            rule = null;
        }
        return result;
    }

    /// <summary>
    /// A null or empty list returns false and leaves any existing file in place. Otherwise the file
    /// is replaced through RegionCatalog.Serializer, and true is returned whenever no exception
    /// occurs. This XML file is separate from the RegStartupItems registry blob.
    /// </summary>
    public bool SaveStartupItemList(List<cStartupItem> items)
    {
        bool result = false;
        try
        {
            if (items != null && items.Count<cStartupItem>() > 0)
            {
                if (File.Exists(RegionCatalog.GetStartupItemsPath()))
                {
                    File.Delete(RegionCatalog.GetStartupItemsPath());
                }
                result = RegionCatalog.Serializer.SaveXmlFileIndented(items, RegionCatalog.GetStartupItemsPath(), true);
                result = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.SaveStartupServicesItems(List<cStartupItem> oStartupServicesItems)", ex);
        }
        return result;
    }

    /// <summary>
    /// Returns whatever the loader leaves in the ref variable, which starts as an empty list. On an
    /// exception, that variable is returned as it stands.
    /// </summary>
    public List<cStartupItem> LoadStartupItemList()
    {
        List<cStartupItem> result = new List<cStartupItem>();
        try
        {
            RegionCatalog.Serializer.TryLoadXmlFromPath(ref result, RegionCatalog.GetStartupItemsPath());
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("idata.GetSavedStartupItems()", ex);
        }
        return result;
    }

    /// <summary>
    /// The same default status values are used whether the file is missing or loads as null. They
    /// are not written here; UpdateWscStatus stores them on its next save. Null is returned only if
    /// an exception is thrown.
    /// </summary>
    public TotalSecurityEngine.Engine.cWscStatus LoadWscStatus()
    {
        TotalSecurityEngine.Engine.cWscStatus cWscStatus = null;
        try
        {
            XmlFileStore store = new XmlFileStore();
            if (File.Exists(RegionCatalog.GetWscStatusPath()))
            {
                store.TryLoadXmlFromPath(ref cWscStatus, RegionCatalog.GetWscStatusPath());
                if (cWscStatus == null)
                {
                    cWscStatus = new TotalSecurityEngine.Engine.cWscStatus();
                    cWscStatus.nDBStatus = 0;
                    cWscStatus.nOnAccessStatus = 1;
                    cWscStatus.nProtectionUpdateSubStatus = 2;
                    cWscStatus.nScanSubStatus = 1;
                    cWscStatus.nSettingSubStatus = 2;
                }
            }
            else
            {
                cWscStatus = new TotalSecurityEngine.Engine.cWscStatus();
                cWscStatus.nDBStatus = 0;
                cWscStatus.nOnAccessStatus = 1;
                cWscStatus.nProtectionUpdateSubStatus = 2;
                cWscStatus.nScanSubStatus = 1;
                cWscStatus.nSettingSubStatus = 2;
            }
            store = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.GetWscStatus()", ex);
        }
        return cWscStatus;
    }

    /// <summary>
    /// A read-modify-write: it loads the current status or the defaults, deletes the file, changes
    /// the field chosen by action, then writes the whole object back. Because the delete happens
    /// before the switch, the early-return branch has to save the unchanged status itself to keep
    /// the file present.
    /// </summary>
    public bool UpdateWscStatus(ProtectionController.ProtectionAction action, int status)
    {
        bool result = false;
        XmlFileStore store = null;
        try
        {
            store = new XmlFileStore();
            TotalSecurityEngine.Engine.cWscStatus cWscStatus = this.LoadWscStatus();
            if (File.Exists(RegionCatalog.GetWscStatusPath()))
            {
                File.Delete(RegionCatalog.GetWscStatusPath());
            }
            // An action not listed in the switch changes no field, but the file is still rewritten
            // and true is returned.
            switch (action)
            {
                case ProtectionController.ProtectionAction.OnAccessScan:
                case ProtectionController.ProtectionAction.RealTimeProtection:
                    // An on-access status of 3 cannot be moved to 2 through this path: the stored
                    // statuses are written back unchanged. Any other pair is written as given, with
                    // no range check on status.
                    if (cWscStatus.nOnAccessStatus == 3 && status == 2)
                    {
                        RegionCatalog.Logger.LogWarning("hv.SaveStatus :: You cannot enable Real-time Scan sub status from 3rd Party product", new object[0]);
                        store.SaveObject(cWscStatus, RegionCatalog.GetWscStatusPath());
                        return false;
                    }
                    // The setting sub-status is derived from the new on-access status: 0 gives 1
                    // and any other value gives 2. For example, status 1 gives 2 and status 0
                    // gives 1.
                    cWscStatus.nSettingSubStatus = ((status == 0) ? 1 : 2);
                    cWscStatus.nOnAccessStatus = status;
                    break;
                // The remaining actions each copy status unchanged into one field and leave the
                // others as loaded.
                case ProtectionController.ProtectionAction.ProtectionUpdate:
                    cWscStatus.nProtectionUpdateSubStatus = status;
                    break;
                case ProtectionController.ProtectionAction.Scan:
                    cWscStatus.nScanSubStatus = status;
                    break;
                case ProtectionController.ProtectionAction.DatabaseStatus:
                    cWscStatus.nDBStatus = status;
                    break;
            }
            store.SaveObject(cWscStatus, RegionCatalog.GetWscStatusPath());
            result = true;
            cWscStatus = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("hv.SaveStatus(eWscCategories eSSOStatus, int nStatus)", ex);
        }
        finally
        {
            store = null;
        }
        return result;
    }
}
