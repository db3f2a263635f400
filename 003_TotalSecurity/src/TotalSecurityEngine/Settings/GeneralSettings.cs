/*
 * Loads and saves the engine's user settings across two stores: registry values read and written
 * through AppHost.GetRegValue and AppHost.SetRegValue, and XML files at paths AppHost supplies,
 * written through InfectedItemStore. Some registry values are plain DWord flags turned into bool
 * properties, while others are whole lists or objects turned into binary blobs by Serializer.
 * GetAllSettings runs the loaders in a fixed order, filling the public properties and the
 * oUpdateSettings and oScanSettings fields; each loader falls back to built-in defaults when
 * nothing is stored. The Set methods write current values back, and most XML writers delete the
 * old file before serializing the new one. The class also passes firewall queries and log writes
 * on to FirewallDataManager, and keeps a status XML that SetWSCStatus reads, edits and rewrites.
 * Each method catches its own exceptions and logs them through AppHost.ErrorLogger, returning
 * false, null or a partly filled result instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Firewall;
using TotalSecurityEngine.WebBase;

namespace TotalSecurityEngine.Settings
{
    /// <summary>
    /// One instance holds the settings in memory; callers run a Get method to fill the properties
    /// from storage, change them, then call the matching Set method to write them back.
    /// </summary>
    public class GeneralSettings
    {
        /// <summary>
        /// Backing field for CurrentLanguage. SetGeneralSettings takes the stored language code and
        /// id from this object, not from LangAbv or LangID.
        /// </summary>
        private LanguageInfo _CurrentLanguage;
        private List<LanguageInfo> _LsLanguageSettings;
        /// <summary>
        /// Replaced as a whole by GetUpdateSettings on each call, and read by LoadProxySettings
        /// right after it refreshes the value.
        /// </summary>
        public cUpdateSettings oUpdateSettings;
        /// <summary>
        /// Replaced by GetScanSettings, either with the deserialized file or with freshly built
        /// defaults. GetContextScanSettings then replaces only its CustomScanLocations list.
        /// </summary>
        public cScanSettings oScanSettings;
        /// <summary>
        /// Starts empty. SetIgnoreList saves the list passed to it, since its parameter has the
        /// same name and hides this field.
        /// </summary>
        public List<cLocations> lstIgnoreList;
        /// <summary>
        /// Creates empty objects so the fields are not null before any Get method runs. If one step
        /// throws, the exception is logged and the fields after it stay null.
        /// </summary>
        public GeneralSettings()
        {
            try
            {
                CurrentLanguage = new LanguageInfo();
                LsLanguageSettings = new List<LanguageInfo>();
                oUpdateSettings = new cUpdateSettings();
                oScanSettings = new cScanSettings();
                lstIgnoreList = new List<cLocations>();
                IsServiceRestart = false;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GeneralSettings|", ex);
            }
        }

        /// <summary>
        /// Loaded from the "autolaunch" DWord, which defaults to 1, so it is true when the value is
        /// absent.
        /// </summary>
        public bool AutoLaunch
        {
            get;
            set;
        }

        /// <summary>
        /// Not read from the registry by GetGeneralSettings. GetAllShieldSettings sets it from the
        /// shield file's LiveUpdateOn, and SetAllShieldSettings saves it there. It is a separate
        /// value from oUpdateSettings.AutoUpdate.
        /// </summary>
        public bool AutoUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Stored under "autoscan"; absent means 0, so false.
        /// </summary>
        public bool AutoScan
        {
            get;
            set;
        }

        /// <summary>
        /// Stored under the registry name "closeonexit".
        /// </summary>
        public bool CloseOnExist
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to true when "scncomprs" is absent. SetGeneralSettings writes it twice: as a
        /// DWord and as a "1"/"0" string under "scncomprs64".
        /// </summary>
        public bool ScanCompressFile
        {
            get;
            set;
        }

        /// <summary>
        /// Stored under "unkfiletype", defaulting to false.
        /// </summary>
        public bool UnknownFileType
        {
            get;
            set;
        }
        public bool ScanRegistry
        {
            get;
            set;
        }
        public bool ScanStartup
        {
            get;
            set;
        }
        public bool ScanSecurity
        {
            get;
            set;
        }
        /// <summary>
        /// Stored under "playsound", defaulting to true.
        /// </summary>
        public bool PlaySound
        {
            get;
            set;
        }

        /// <summary>
        /// Read from "langid", with 33 when the value is absent. On save, "langid" is written from
        /// CurrentLanguage.GetKind(), not from this property.
        /// </summary>
        public int LangID
        {
            get;
            set;
        }

        /// <summary>
        /// Read from "langcode", with "en" when the value is absent. On save, "langcode" comes from
        /// CurrentLanguage.GetKey().
        /// </summary>
        public string LangAbv
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in the active-protection XML file together with OnAccessOn. It defaults to true
        /// when that file does not exist.
        /// </summary>
        public bool IsAllowAllExtension
        {
            get;
            set;
        }

        /// <summary>
        /// Set by both GetActiveProtectionSettings and GetAllShieldSettings. GetAllSettings runs
        /// the shield loader last, so the shield file's value, or its default of true, is the one
        /// that stays.
        /// </summary>
        public bool OnAccessOn
        {
            get;
            set;
        }
        /// <summary>
        /// Set to false by the constructor; no method here loads or saves it.
        /// </summary>
        public bool IsServiceRestart
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in the shield XML and defaults to true when that file is missing or cannot be read
        /// into an object.
        /// </summary>
        public bool WebShieldOn
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in the shield XML with the same default of true as the other shield flags.
        /// </summary>
        public bool UsbProtectionOn
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in the shield XML with the same default of true as the other shield flags.
        /// </summary>
        public bool FireWallOn
        {
            get;
            set;
        }
        /// <summary>
        /// Stored under "offnotify", defaulting to false.
        /// </summary>
        public bool TurnOffNotification
        {
            get;
            set;
        }

        /// <summary>
        /// Must be non-null before SetGeneralSettings runs, because that method calls GetKey and
        /// GetKind on it.
        /// </summary>
        public LanguageInfo CurrentLanguage
        {
            get { return _CurrentLanguage; }
            set { _CurrentLanguage = value; }
        }

        /// <summary>
        /// Created empty by the constructor.
        /// </summary>
        public List<LanguageInfo> LsLanguageSettings
        {
            get { return _LsLanguageSettings; }
            set { _LsLanguageSettings = value; }
        }
        
        /// <summary>
        /// The loaders run in sequence and each catches its own exceptions, so a failure in one
        /// does not stop the rest. The order matters because both GetActiveProtectionSettings and
        /// GetAllShieldSettings assign OnAccessOn, and the later call wins.
        /// </summary>
        public void GetAllSettings()
        {
            try
            {
                GetLastScanDetails();
                GetGeneralSettings();
                GetUpdateSettings();
                GetScanSettings();
                GetActiveProtectionSettings();
                GetAllShieldSettings();
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetAllSettings|", ex);
            }
        }

        /// <summary>
        /// Reads the "updtsett" binary value and deserializes it into oUpdateSettings. When the
        /// value is absent it builds defaults: auto-update on, IE settings auto-detected, no proxy,
        /// and empty host and credentials. Returns true unless an exception occurs. If
        /// deserialization or the cast throws, oUpdateSettings keeps its earlier object and the
        /// method returns false.
        /// </summary>
        public bool GetUpdateSettings()
        {
            bool bReturn = false;
            try
            {
                var binary = AppHost.GetRegValue<byte[]>("updtsett", null);
                if (binary != null)
                {
                    oUpdateSettings = (cUpdateSettings)Serializer.ToObject(binary);
                }
                else
                {
                    oUpdateSettings = new cUpdateSettings();
                    oUpdateSettings.AutoUpdate = true;
                    oUpdateSettings.AutoDetectIESettings = true;
                    oUpdateSettings.UseProxy = false;
                    // One chained assignment sets the host, user name and password to the empty
                    // string.
                    oUpdateSettings.IPAddress = oUpdateSettings.UserName = oUpdateSettings.Passoword = string.Empty;
                    oUpdateSettings.Port = 0;
                }
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetInternetSettings|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// Writes the argument, not the oUpdateSettings field, because the parameter hides the
        /// field. GetUpdateSettings reads it back from the same "updtsett" key. A null argument
        /// returns false and writes nothing.
        /// </summary>
        public bool SetUpdateSettings(cUpdateSettings oUpdateSettings)
        {
            bool bReturn = false;
            try
            {
                if (oUpdateSettings == null) { return bReturn; }
                var binary = Serializer.ObjectToByteArray(oUpdateSettings);
                AppHost.SetRegValue<byte[]>("updtsett", binary, RegistryValueKind.Binary);
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetUpdateSettings|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// The existing file is deleted before the new one is serialized. If Serialize throws, the
        /// old file is already gone, and the next GetScanSettings call rebuilds defaults.
        /// </summary>
        public bool SetScanSettings(cScanSettings oScanSetting)
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetScanSettingsPath()))
                {
                    File.Delete(AppHost.GetScanSettingsPath());
                }
                oXMLHelper.Serialize<cScanSettings>(oScanSetting, AppHost.GetScanSettingsPath());
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetScanSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }
        /// <summary>
        /// Saves a GeneralSettingGeneric object to its own XML file, separate from the
        /// registry-backed properties of this class. It deletes the old file and then serializes
        /// the new one.
        /// </summary>
        public bool SetGeneralSettingsXML(GeneralSettingGeneric oGeneralSettingGeneric)
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetGeneralSettingsPath()))
                {
                    File.Delete(AppHost.GetGeneralSettingsPath());
                }
                oXMLHelper.Serialize<GeneralSettingGeneric>(oGeneralSettingGeneric, AppHost.GetGeneralSettingsPath());
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetGeneralSettingsXML|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }
        /// <summary>
        /// Returns a new object with ScanCompressFile set to true when the file is missing or
        /// deserializes to null. If reading throws, the exception is logged and null, or whatever
        /// the deserializer left, is returned.
        /// </summary>
        public GeneralSettingGeneric GetGeneralSettingsXML()
        {
            GeneralSettingGeneric oGeneralSettingGeneric = null;
            try
            {
                InfectedItemStore oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetGeneralSettingsPath()))
                {
                    oXMLHelper.DeSerializeXML<GeneralSettingGeneric>(ref oGeneralSettingGeneric, AppHost.GetGeneralSettingsPath());
                    if (oGeneralSettingGeneric == null)
                    {
                        oGeneralSettingGeneric = new GeneralSettingGeneric();
                        oGeneralSettingGeneric.ScanCompressFile = true;
                    }
                }
                else
                {
                    oGeneralSettingGeneric = new GeneralSettingGeneric();
                    oGeneralSettingGeneric.ScanCompressFile = true;
                }
                oXMLHelper = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetGeneralSettingsXML|", ex);
            }
            return oGeneralSettingGeneric;
        }
        /// <summary>
        /// Saves a plain list of path strings. GetContextScanSettings reads the same file and turns
        /// the paths into custom-scan locations.
        /// </summary>
        public bool SetCustomScanSettings(List<string> oPath)
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetCustomScanSettingsPath()))
                {
                    File.Delete(AppHost.GetCustomScanSettingsPath());
                }
                oXMLHelper.Serialize<List<string>>(oPath, AppHost.GetCustomScanSettingsPath());
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetCustomScanSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }
        /// <summary>
        /// Writes the argument as a binary blob under "ignorelst"; the parameter hides the
        /// lstIgnoreList field. A null list returns false without touching the registry.
        /// </summary>
        public bool SetIgnoreList(List<cLocations> lstIgnoreList)
        {
            bool bReturn = false;
            try
            {
                if (lstIgnoreList == null) { return bReturn; }
                var binary = Serializer.ObjectToByteArray(lstIgnoreList);
                AppHost.SetRegValue<byte[]>("ignorelst", binary, RegistryValueKind.Binary);
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetIgnoreList|", ex);
            }
            return bReturn;
        }      
        /// <summary>
        /// Returns null when the last-scan file does not exist or reading it fails. In that case
        /// callers such as GetTotalIssuesFound get no object to read.
        /// </summary>
        public cLastScanSettings GetLastScanDetails()
        {
            InfectedItemStore oXMLHelper = null;
            cLastScanSettings objLastScanDetails = null;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetLastScanSettingPath()))
                {
                    oXMLHelper.DeSerializeXML<cLastScanSettings>(ref objLastScanDetails, AppHost.GetLastScanSettingPath());
                }
                oXMLHelper = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetLastScanDetails|", ex.Message);
            }
            return objLastScanDetails;
        }
        /// <summary>
        /// Deletes the previous last-scan file, then serializes the given object in its place.
        /// </summary>
        public bool SetLastScanDetails(cLastScanSettings oLastScanDetails)
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetLastScanSettingPath()))
                {
                    File.Delete(AppHost.GetLastScanSettingPath());
                }
                oXMLHelper.Serialize<cLastScanSettings>(oLastScanDetails, AppHost.GetLastScanSettingPath());
                bReturn = true;
                oXMLHelper = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetLastScanDetails|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// Uses the two-type-argument Serialize overload to write the string-to-string dictionary
        /// to the database version file.
        /// </summary>
        public bool SetDbVersion(Dictionary<string, string> oPath)
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetDbVersionInfoPath()))
                {
                    File.Delete(AppHost.GetDbVersionInfoPath());
                }
                oXMLHelper.Serialize<string, string>(oPath, AppHost.GetDbVersionInfoPath());
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetDbVersion|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }
        /// <summary>
        /// The dictionary is created before anything else, so callers get an empty dictionary
        /// rather than null when AppHost.IsBaseEngineExists() is false or the version file is
        /// missing.
        /// </summary>
        public Dictionary<string, string> GetDbVersion()
        {
            InfectedItemStore oXMLHelper = null;
            Dictionary<string, string> dictVersion = null;
            try
            {
                dictVersion = new Dictionary<string, string>();
                oXMLHelper = new InfectedItemStore();
                if (AppHost.IsBaseEngineExists() && File.Exists(AppHost.GetDbVersionInfoPath()))
                {
                    oXMLHelper.DeSerializeXML<string, string>(ref dictVersion, AppHost.GetDbVersionInfoPath());
                }
                oXMLHelper = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetDbVersion|", ex);
            }
            return dictVersion;
        }

        /// <summary>
        /// Returns 1 and sets IssueCount to the last scan's TotalErrorCount. When
        /// GetLastScanDetails returns null, reading TotalErrorCount throws; the exception is caught
        /// and logged, and the method returns 0 with IssueCount still 0.
        /// </summary>
        public int GetTotalIssuesFound(out int IssueCount)
        {
            cLastScanSettings objLastScanSettings = null;
            IssueCount = 0;
            int returnVal = 1;

            try
            {
                objLastScanSettings = GetLastScanDetails();
                IssueCount = objLastScanSettings.TotalErrorCount;
                // The finally block still runs after this return, but it only clears a local
                // variable and does not change the returned value.
                return returnVal;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetTotalIssuesFound|", ex);
            }
            finally
            {
                objLastScanSettings = null;
            }
            return 0;
        }

        /// <summary>
        /// Each flag is stored as a DWord and converted with Convert.ToBoolean, so any nonzero
        /// value becomes true. For example, an absent "autolaunch" uses the default 1 and gives
        /// true, and an absent "autoscan" uses 0 and gives false. AutoUpdate is not among these
        /// values.
        /// </summary>
        public bool GetGeneralSettings()
        {
            bool bReturn = false;
            try
            {
                AutoLaunch = Convert.ToBoolean(AppHost.GetRegValue<int>("autolaunch", 1));
                AutoScan = Convert.ToBoolean(AppHost.GetRegValue<int>("autoscan", 0));
                CloseOnExist = Convert.ToBoolean(AppHost.GetRegValue<int>("closeonexit", 0));
                ScanCompressFile = Convert.ToBoolean(AppHost.GetRegValue<int>("scncomprs", 1));
                UnknownFileType = Convert.ToBoolean(AppHost.GetRegValue<int>("unkfiletype", 0));
                PlaySound = Convert.ToBoolean(AppHost.GetRegValue<int>("playsound", 1));
                LangID = AppHost.GetRegValue<int>("langid", 33);
                LangAbv = AppHost.GetRegValue<string>("langcode", "en");
                TurnOffNotification = Convert.ToBoolean(AppHost.GetRegValue<int>("offnotify", 0));
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetGeneralSettings|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// Writes each bool as a 0 or 1 DWord, in a fixed order. A failure partway through leaves
        /// the earlier values written and returns false. A null CurrentLanguage throws at the
        /// language step, after all the flags have been saved.
        /// </summary>
        public bool SetGeneralSettings()
        {
            bool bReturn = false;
            try
            {
                AppHost.SetRegValue<int>("autolaunch", Convert.ToInt32(AutoLaunch), RegistryValueKind.DWord);
                AppHost.SetRegValue<int>("autoscan", Convert.ToInt32(AutoScan), RegistryValueKind.DWord);
                AppHost.SetRegValue<int>("closeonexit", Convert.ToInt32(CloseOnExist), RegistryValueKind.DWord);
                AppHost.SetRegValue<int>("scncomprs", Convert.ToInt32(ScanCompressFile), RegistryValueKind.DWord);
                // A second copy of the compressed-file flag, stored as the string "1" or "0"
                // instead of a DWord.
                AppHost.SetRegValue<string>("scncomprs64", Convert.ToString(ScanCompressFile ? "1" : "0"), RegistryValueKind.String);
                AppHost.SetRegValue<int>("unkfiletype", Convert.ToInt32(UnknownFileType), RegistryValueKind.DWord);
                AppHost.SetRegValue<int>("offnotify", Convert.ToInt32(TurnOffNotification), RegistryValueKind.DWord);
                AppHost.SetRegValue<int>("playsound", Convert.ToInt32(PlaySound), RegistryValueKind.DWord);
                AppHost.SetRegValue<string>("langcode", CurrentLanguage.GetKey(), RegistryValueKind.String);
                AppHost.SetRegValue<int>("langid", Convert.ToInt32(CurrentLanguage.GetKind()), RegistryValueKind.DWord);
                // Writes the language code a second time, through Registry.SetValue, to the key
                // path from AppHost.GetWSCLicenseRegPath(). Registry.SetValue takes a full key
                // name starting with a root key and creates the key if it does not exist.
                Registry.SetValue(AppHost.GetWSCLicenseRegPath(), "langcode", CurrentLanguage.GetKey(), RegistryValueKind.String);
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetGeneralSettings|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// Replaces oScanSettings.CustomScanLocations with one selected, enabled entry for each
        /// path in the custom-scan file. A missing file or an empty list leaves the current
        /// locations unchanged. It needs oScanSettings to be non-null.
        /// </summary>
        public bool GetContextScanSettings()
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            List<string> lstPaths;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetCustomScanSettingsPath()))
                {
                    lstPaths = new List<string>();
                    oXMLHelper.DeSerializeXML<List<string>>(ref lstPaths, AppHost.GetCustomScanSettingsPath());
                    // An empty list does not clear the existing custom locations; only a non-empty
                    // list replaces them.
                    if (lstPaths.Count > 0)
                    {
                        oScanSettings.CustomScanLocations = new List<cLocations>();
                        foreach (var path in lstPaths)
                        {
                            oScanSettings.CustomScanLocations.Add(new cLocations() { sLocation = path, bIsSelected = true, bIsEnable = true });
                        }
                        lstPaths = null;
                    }
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetContextScanSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }

        /// <summary>
        /// When the scan-settings file exists, it deserializes the file and then matches the stored
        /// deep-scan drives against the drives present now. Otherwise it builds defaults: a quick
        /// scan of the system drive, every suitable drive offered for deep scan, and three scan
        /// areas selected. Returns true unless the outer block throws.
        /// </summary>
        public bool GetScanSettings()
        {
            InfectedItemStore oXMLHelper = null;
            bool bReturn = false;
            try
            {
                oXMLHelper = new InfectedItemStore();

                if (File.Exists(AppHost.GetScanSettingsPath()))
                {
                    oXMLHelper.DeSerializeXML<cScanSettings>(ref oScanSettings, AppHost.GetScanSettingsPath());

                    // Collects the names of drives that qualify right now, so stored entries for
                    // drives that are gone can be removed afterwards.
                    List<string> ls = null;
                    try
                    {
                        ls = new List<string>();
                        string sDrive = "";
                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                        {
                            // Each drive has its own try block, so one drive that throws is logged
                            // and skipped without ending the loop.
                            try
                            {
                                // Only fixed, network and removable drives qualify. They must also
                                // be ready and formatted NTFS, or use any format whose name
                                // contains FAT; for example "exFAT" becomes "EXFAT" and matches.
                                if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network || drive.DriveType == DriveType.Removable)
                                {
                                    // IsReady is checked first because DriveInfo.DriveFormat
                                    // throws on a drive that is not ready, such as an empty card
                                    // reader.
                                    if (drive.IsReady)
                                    {
                                        if (drive.DriveFormat.ToUpper() == "NTFS" || drive.DriveFormat.ToUpper().Contains("FAT"))
                                        {
                                            sDrive = drive.Name;
                                            ls.Add(sDrive);

                                            // A drive with no stored entry is added as unselected,
                                            // so a newly attached disk is offered but not scanned
                                            // by default. The Count check stops a drive already in
                                            // the list from being added twice.
                                            if (oScanSettings.DeepScanLocations.Count(c => c.sLocation == drive.Name) <= 0)
                                            {
                                                oScanSettings.DeepScanLocations.Add(new cLocations() { sLocation = drive.Name, bIsSelected = false });
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetInternetSettings|in drive info loop|", ex);
                            }
                        }
                        // Drops stored entries whose location is not in the current drive list.
                        // For example, a saved "E:\" entry for a USB stick that is now unplugged
                        // is removed, while "C:\" keeps its saved selection. The comparison is an
                        // exact string match against DriveInfo.Name.
                        oScanSettings.DeepScanLocations.RemoveAll(c => !ls.Contains(c.sLocation));
                    }
                    catch (Exception ex)
                    {
                        // A failure here, for example when the file held no DeepScanLocations
                        // list, is logged. The method then still returns true with the settings as
                        // deserialized.
                        AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetInternetSettings| validate drives|", ex);
                    }
                    finally
                    {
                        ls = null;
                    }
                }
                else
                {
                    // No file exists, so a full default object is built from scratch and the three
                    // location lists are created empty before they are filled.
                    oScanSettings = new cScanSettings();
                    oScanSettings.ScanType =  cEnums.eScanCategory.QuickScan;
                    oScanSettings.AllScanArea = new List<cScanArea>();

                    oScanSettings.QuickScanLocations = new List<cLocations>();
                    oScanSettings.DeepScanLocations = new List<cLocations>();
                    oScanSettings.CustomScanLocations = new List<cLocations>();

                    // Path.GetPathRoot(Environment.SystemDirectory) gives the system drive root,
                    // for example "C:\" for "C:\Windows\system32". This location is selected but
                    // not enabled.
                    oScanSettings.QuickScanLocations.Add(new cLocations() { sLocation = Path.GetPathRoot(Environment.SystemDirectory),
                        bIsSelected = true, bIsEnable = false });
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        try
                        {
                            if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network || drive.DriveType == DriveType.Removable)
                            {
                                if (drive.IsReady)
                                {
                                    if (drive.DriveFormat.ToUpper() == "NTFS" || drive.DriveFormat.ToUpper().Contains("FAT"))
                                    {
                                        // Each suitable drive is added as enabled, and only the
                                        // drive whose root equals the system root is selected.
                                        // Both names are lowercased before they are compared, so
                                        // "C:\" and "c:\" match.
                                        oScanSettings.DeepScanLocations.Add(new cLocations()
                                        {
                                            sLocation = drive.Name,
                                            bIsSelected = (Path.GetPathRoot(Environment.SystemDirectory).ToLower() == drive.Name.ToLower()),
                                            bIsEnable = true
                                        });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetInternetSettings|in drive info loop|", ex);
                        }
                    }
                    // The default scan covers three areas, all selected: the file system, memory
                    // and startup items.
                    oScanSettings.AllScanArea.Add(new cScanArea() { ScanSection = cEnums.eScanAreas.FileSystem, IsSected = true });
                    oScanSettings.AllScanArea.Add(new cScanArea() { ScanSection = cEnums.eScanAreas.Memory, IsSected = true });
                    oScanSettings.AllScanArea.Add(new cScanArea() { ScanSection = cEnums.eScanAreas.StartUpItems, IsSected = true });
                }
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetInternetSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }
        /// <summary>
        /// Saves the web-protection result list as a binary blob under "webprotect". A null list
        /// returns false and writes nothing.
        /// </summary>
        public bool SetWebProtection(List<WebScanResult> oWebScanResult)
        {
            bool bReturn = false;
            try
            {
                if (oWebScanResult == null) { return bReturn; }
                var binary = Serializer.ObjectToByteArray(oWebScanResult);
                AppHost.SetRegValue<byte[]>("webprotect", binary, RegistryValueKind.Binary);
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetIgnoreList|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// Returns null when "webprotect" is absent or cannot be deserialized, so callers must
        /// check for null before use.
        /// </summary>
        public List<WebScanResult> GetWebProtection()
        {
            List<WebScanResult> oWebScanResult = null;
            try
            {
                var binary = AppHost.GetRegValue<byte[]>("webprotect", null);
                if (binary != null)
                {
                    oWebScanResult = (List<WebScanResult>)Serializer.ToObject(binary);
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetWebProtection|", ex);
            }
            return oWebScanResult;
        }
        /// <summary>
        /// Reloads the update settings first, so the proxy matches what is stored now rather than
        /// an older in-memory copy. With manual settings it builds a WebProxy from the stored host
        /// and port and adds credentials when UseAuthenication is set. With auto-detect it returns
        /// the system proxy only when the default proxy has a non-empty address. Otherwise it
        /// returns null, which callers are meant to read as no proxy.
        /// </summary>
        public IWebProxy LoadProxySettings()
        {
            IWebProxy oWebproxy = null;
            try
            {
                GetUpdateSettings();
                if (oUpdateSettings.AutoDetectIESettings == false)
                {
                    oWebproxy = new WebProxy(oUpdateSettings.IPAddress, oUpdateSettings.Port);
                    if (oUpdateSettings.UseAuthenication == true)
                    {
                        NetworkCredential networkCredential = new
                        NetworkCredential(oUpdateSettings.UserName, oUpdateSettings.Passoword);
                        oWebproxy.Credentials = networkCredential;
                    }
                }
                else if (WebProxy.GetDefaultProxy() != null && WebProxy.GetDefaultProxy().Address != null
                                        && !string.IsNullOrEmpty(WebProxy.GetDefaultProxy().Address.AbsoluteUri))
                {
                    oWebproxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    oWebproxy = null;
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|LoadProxySettings|", ex);
            }
            return oWebproxy;
        }
        /// <summary>
        /// Copies IsAllowAllExtension and OnAccessOn into an ActiveProtection object, deletes the
        /// old file, then writes the new one.
        /// </summary>
        public bool SetActiveProtectionSettings()
        {
            bool isSuccessfull = false;
            InfectedItemStore oXMLHelper = null;
            ActiveProtection activeProtection = null;
            try
            {
                activeProtection = new ActiveProtection();
                activeProtection.IsAllowAllExtension = IsAllowAllExtension;
                activeProtection.OnAccessOn = OnAccessOn;
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetActiveProtectionSettingsPath()))
                {
                    File.Delete(AppHost.GetActiveProtectionSettingsPath());
                }
                oXMLHelper.Serialize<ActiveProtection>(activeProtection, AppHost.GetActiveProtectionSettingsPath());
                isSuccessfull = true;
                activeProtection = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetActiveProtectionSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Copies the two flags from the file when it deserializes to an object; a null result
        /// leaves the properties unchanged. When the file is missing it sets on-access off and all
        /// extensions allowed, then writes those defaults so the next load finds a file.
        /// </summary>
        public void GetActiveProtectionSettings()
        {
            InfectedItemStore oXMLHelper = null;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetActiveProtectionSettingsPath()))
                {
                    ActiveProtection activeProtection = new ActiveProtection();
                    oXMLHelper.DeSerializeXML<ActiveProtection>(ref activeProtection, AppHost.GetActiveProtectionSettingsPath());
                    if (activeProtection != null)
                    {
                        OnAccessOn = activeProtection.OnAccessOn;
                        IsAllowAllExtension = activeProtection.IsAllowAllExtension;
                    }
                }
                else
                {
                    OnAccessOn = false;
                    IsAllowAllExtension = true;
                    SetActiveProtectionSettings();
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetActiveProtectionSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
        }
        /// <summary>
        /// Saves the startup list as a binary blob under the "startup" registry value. This is
        /// separate from SetStartUpItems, which writes an XML file. A null list returns false.
        /// </summary>
        public bool SetStartUpData(List<cStartupItem> oStartUpResult)
        {
            bool bReturn = false;
            try
            {
                if (oStartUpResult == null) { return bReturn; }
                var binary = Serializer.ObjectToByteArray(oStartUpResult);
                AppHost.SetRegValue<byte[]>("startup", binary, RegistryValueKind.Binary);
                bReturn = true;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetStartUpData|", ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Returns null when the "startup" value is absent or cannot be deserialized.
        /// </summary>
        public List<cStartupItem> GetStartUpData()
        {
            List<cStartupItem> oStartUpResult = null;
            try
            {
                var binary = AppHost.GetRegValue<byte[]>("startup", null);
                if (binary != null)
                {
                    oStartUpResult = (List<cStartupItem>)Serializer.ToObject(binary);
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetStartUpData|", ex);
            }
            return oStartUpResult;
        }

        /// <summary>
        /// Saves the five shield flags together. AutoUpdate is stored under the name LiveUpdateOn.
        /// The old file is deleted before the new one is written.
        /// </summary>
        public bool SetAllShieldSettings()
        {
            bool isSuccessfull = false;
            InfectedItemStore oXMLHelper = null;
            ALLShields oALLshield = null;
            try
            {
                oALLshield = new ALLShields();
                oALLshield.OnAccessOn = OnAccessOn;
                oALLshield.WebShieldOn = WebShieldOn;
                oALLshield.UsbProtectionOn = UsbProtectionOn;
                oALLshield.LiveUpdateOn = AutoUpdate;
                oALLshield.FireWallOn = FireWallOn;
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetAllShieldSettingsPath()))
                {
                    File.Delete(AppHost.GetAllShieldSettingsPath());
                }
                oXMLHelper.Serialize<ALLShields>(oALLshield, AppHost.GetAllShieldSettingsPath());
                isSuccessfull = true;
                oALLshield = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetAllShieldSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Applies the stored flags, or turns all five on when the file is missing or deserializes
        /// to null. Unlike GetActiveProtectionSettings, it does not write the defaults back to
        /// disk.
        /// </summary>
        public void GetAllShieldSettings()
        {
            InfectedItemStore oXMLHelper = null;
            try
            {
                oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetAllShieldSettingsPath()))
                {
                    ALLShields oALLshield = new ALLShields();
                    oXMLHelper.DeSerializeXML<ALLShields>(ref oALLshield, AppHost.GetAllShieldSettingsPath());
                    if (oALLshield != null)
                    {
                        OnAccessOn = oALLshield.OnAccessOn;
                        WebShieldOn = oALLshield.WebShieldOn;
                        UsbProtectionOn = oALLshield.UsbProtectionOn;
                        AutoUpdate = oALLshield.LiveUpdateOn;
                        FireWallOn = oALLshield.FireWallOn;
                    }
                    else
                    {
                        OnAccessOn = true;
                        WebShieldOn = true;
                        UsbProtectionOn = true;
                        AutoUpdate = true;
                        FireWallOn = true;
                    }
                }
                else
                {
                    OnAccessOn = true;
                    WebShieldOn = true;
                    UsbProtectionOn = true;
                    AutoUpdate = true;
                    FireWallOn = true;
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetAllShieldSettings|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
        }

        /// <summary>
        /// Resets the shared AppHost.lstProcessDetails to an empty list before asking
        /// FirewallDataManager.GetAllProcesses, so entries from an earlier call are not kept.
        /// </summary>
        internal void GetProcessDetails()
        {
            FirewallDataManager objFirewallHelper = null;
            try
            {
                objFirewallHelper = new FirewallDataManager();
                AppHost.lstProcessDetails = new List<cProcessDetails>();
                objFirewallHelper.GetAllProcesses();
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetProcessDetails|", ex);
            }
            finally
            {
                objFirewallHelper = null;
            }
        }

        /// <summary>
        /// Returns the manager's settings object. If GetSettings throws, the freshly created
        /// ProtectionOptions with default values is returned instead of null.
        /// </summary>
        internal ProtectionOptions GetFireWallSettings()
        {
            ProtectionOptions oSettings = null;
            FirewallDataManager objFirewallHelper = null;
            try
            {
                oSettings = new ProtectionOptions();
                objFirewallHelper = new FirewallDataManager();

                oSettings = objFirewallHelper.GetSettings();
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetProcessDetails|", ex);
            }
            finally
            {
                objFirewallHelper = null;
            }
            return oSettings;
        }

        /// <summary>
        /// Does nothing when firewall logging is turned off; this check creates no
        /// FirewallDataManager. The four connection and app events put the process name into a
        /// localized format string. The firewall on and off events use a fixed localized text
        /// without it. Any other event kind leaves the message empty, and an entry with that empty
        /// message is still inserted.
        /// </summary>
        internal void InsertFirewallLog(string sProcessName, cEnums.FirewallEventKind oStatus)
        {
            FirewallDataManager objFirewallHelper = null;
            string sMessage = string.Empty;
            try
            {
                if (!AppHost.osGeneralData.GetFireWallSettings().IsAllowLog)
                {
                    return;
                }

                objFirewallHelper = new FirewallDataManager();

                switch (oStatus)
                {
                    case cEnums.FirewallEventKind.ALLOW_CONNECTION:
                        sMessage = string.Format(Localizer.GetLocalization("IDS_FIREWALL_ALLOWED"), sProcessName);
                        break;
                    case cEnums.FirewallEventKind.DISALLOW_CONNECTION:
                        sMessage = string.Format(Localizer.GetLocalization("IDS_FIREWALL_BLOCKED"), sProcessName);
                        break;
                    case cEnums.FirewallEventKind.APP_ATTACHED:
                        sMessage = string.Format(Localizer.GetLocalization("IDS_FIREWALL_AUTOMANANGE"), sProcessName);
                        break;
                    case cEnums.FirewallEventKind.BLOCK_APP:
                        sMessage = string.Format(Localizer.GetLocalization("IDS_FIREWALL_ACCESS"), sProcessName);
                        break;
                    case cEnums.FirewallEventKind.FIREWALL_OFF_STATUS:
                        sMessage = Localizer.GetLocalization("IDS_FIREWALL_DISABLED");
                        break;
                    case cEnums.FirewallEventKind.FIREWALL_ON_STATUS:
                        sMessage = Localizer.GetLocalization("IDS_FIREWALL_ENABLED");
                        break;
                }
                objFirewallHelper.InsertFirewallLog(sMessage, oStatus);
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|InsertFirewallLog|", ex);
            }
            finally
            {
                objFirewallHelper = null;
                sMessage = string.Empty;
            }
        }

        /// <summary>
        /// Passes the event filter straight to FirewallDataManager; by default it is ALL, which
        /// asks for entries of every kind.
        /// </summary>
        public List<FirewallLogEntry> GetFirewallLog(cEnums.FirewallEventKind oStatus = cEnums.FirewallEventKind.ALL)
        {
            FirewallDataManager objFirewallHelper = null;
            List<FirewallLogEntry> lstFWLog = null;
            try
            {
                lstFWLog = new List<FirewallLogEntry>();
                objFirewallHelper = new FirewallDataManager();
                lstFWLog = objFirewallHelper.GetFirewallLog(oStatus);
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetFirewallLog|", ex);
            }
            finally
            {
                objFirewallHelper = null;
            }
            return lstFWLog;
        }

        /// <summary>
        /// If FirewallDataManager cannot be created, null is returned. If GetAllRules itself
        /// throws, the empty list created just before it is returned instead.
        /// </summary>
        public List<FirewallRule> GetAllRules()
        {
            FirewallDataManager objFirewallHelper = null;
            List<FirewallRule> lstAllRules = null;
            try
            {
                objFirewallHelper = new FirewallDataManager();
                lstAllRules = new List<FirewallRule>();
                lstAllRules = objFirewallHelper.GetAllRules();
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetAllRules|", ex);
            }
            return lstAllRules;
        }
        /// <summary>
        /// Clears the shared process list as well as the firewall table selected by the given enum
        /// value.
        /// </summary>
        internal void DeleteFirewallTables(cEnums.PurchaseFeature oTableName)
        {
            FirewallDataManager objFirewallHelper = null;
            try
            {
                objFirewallHelper = new FirewallDataManager();
                AppHost.lstProcessDetails = new List<cProcessDetails>();
                objFirewallHelper.ClearTable(oTableName);
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetProcessDetails|", ex);
            }
            finally
            {
                objFirewallHelper = null;
            }
        }
        /// <summary>
        /// Passes the rule name to DeleteRuleByAddress and returns its result. Returns false if an
        /// exception occurs.
        /// </summary>
        internal bool DeleteRuleDetails(string sRuleName)
        {
            bool bStatus = false;
            FirewallDataManager objFirewallHelper = null;
            try
            {
                objFirewallHelper = new FirewallDataManager();
                bStatus = objFirewallHelper.DeleteRuleByAddress(sRuleName);
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|DeleteRuleDetails|", ex);
            }
            finally
            {
                objFirewallHelper = null;
            }
            return bStatus;
        }
        /// <summary>
        /// Saves the allow or block choice for the rule and domain through
        /// FirewallDataManager.SaveRule, and returns its result or false on an exception.
        /// </summary>
        internal bool UpdateRuleDetails(string sRuleName, bool isAllowed, string sDomainName)
        {
            bool bStatus = false;
            FirewallDataManager objFirewallHelper = null;
            try
            {
                objFirewallHelper = new FirewallDataManager();
                bStatus = objFirewallHelper.SaveRule(sRuleName, isAllowed, sDomainName);
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|UpdateRuleDetails|", ex);
            }
            finally
            {
                objFirewallHelper = null;
            }
            return bStatus;
        }

        /// <summary>
        /// Copies only five flags into a new ProtectionOptions before inserting it, so other
        /// members of oSetting are not passed on. A null oSetting throws, is logged, and returns
        /// false.
        /// </summary>
        internal bool InsertFirewallSetting(ProtectionOptions oSetting)
        {
            FirewallDataManager objFirewallHelper = null;
            ProtectionOptions oFWSettings = null;
            bool bStatus = false;
            try
            {
                objFirewallHelper = new FirewallDataManager();
                oFWSettings = new ProtectionOptions();
                oFWSettings.IsBlockURL = oSetting.IsBlockURL;
                oFWSettings.IsAddNewProcess = oSetting.IsAddNewProcess;
                oFWSettings.IsAllowLog = oSetting.IsAllowLog;
                oFWSettings.IsAllowHTTPS = oSetting.IsAllowHTTPS;
                oFWSettings.IsNotifyBlocked = oSetting.IsNotifyBlocked;

                if (objFirewallHelper.InsertSettings(oFWSettings))
                {
                    bStatus = true;
                }
                oFWSettings = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|InsertFirewallSetting|", ex);
            }
            finally
            {
                objFirewallHelper = null;
                oFWSettings = null;
            }
            return bStatus;
        }
        /// <summary>
        /// Writes only when the list has at least one item. A null or empty list returns false and
        /// leaves the existing startup file in place.
        /// </summary>
        public bool SetStartUpItems(List<cStartupItem> lstStartUpItems)
        {
            bool bReturn = false;
            try
            {
                if (lstStartUpItems != null && lstStartUpItems.Count() > 0)
                {
                    if (System.IO.File.Exists(AppHost.GetStartupSettingsPath()))
                    {
                        File.Delete(AppHost.GetStartupSettingsPath());
                    }

                    bReturn = AppHost.osCommon.SerializeToXML<List<cStartupItem>>(lstStartUpItems, AppHost.GetStartupSettingsPath(), true);
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|SetStartUpItems|", ex);
            }
            return bReturn;
        }
        /// <summary>
        /// Starts from an empty list, so when deserialization throws, the caller receives that
        /// empty list rather than null.
        /// </summary>
        public List<cStartupItem> GetStartUpItems()
        {
            List<cStartupItem> lstPlugInObject = new List<cStartupItem>();
            try
            {
                AppHost.osCommon.DeSerializeXML<List<cStartupItem>>(ref lstPlugInObject, AppHost.GetStartupSettingsPath());
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetStartUpItems|", ex);
            }
            return lstPlugInObject;
        }

        /// <summary>
        /// When the status file is missing or deserializes to null, it returns defaults: database
        /// up to date, on-access and scan on, and the protection-update and setting sub-statuses
        /// snoozed.
        /// </summary>
        public cWscStatus GetWSCStatusXML()
        {
            cWscStatus objWscStatus = null;
            try
            {
                InfectedItemStore oXMLHelper = new InfectedItemStore();
                if (File.Exists(AppHost.GetWscRegistryPath()))
                {
                    oXMLHelper.DeSerializeXML<cWscStatus>(ref objWscStatus, AppHost.GetWscRegistryPath());
                    if (objWscStatus == null)
                    {
                        objWscStatus = new cWscStatus();
                        objWscStatus.nDBStatus = (int)AntiVirusProductStatus.UpToDate;
                        objWscStatus.nOnAccessStatus = (int)AntiVirusProductStatus.On;
                        objWscStatus.nProtectionUpdateSubStatus = (int)AntiVirusProductStatus.Snoozed;
                        objWscStatus.nScanSubStatus = (int)AntiVirusProductStatus.On;
                        objWscStatus.nSettingSubStatus = (int)AntiVirusProductStatus.Snoozed;
                    }
                }
                else
                {
                    objWscStatus = new cWscStatus();
                    objWscStatus.nDBStatus = (int)AntiVirusProductStatus.UpToDate;
                    objWscStatus.nOnAccessStatus = (int)AntiVirusProductStatus.On;
                    objWscStatus.nProtectionUpdateSubStatus = (int)AntiVirusProductStatus.Snoozed;
                    objWscStatus.nScanSubStatus = (int)AntiVirusProductStatus.On;
                    objWscStatus.nSettingSubStatus = (int)AntiVirusProductStatus.Snoozed;
                }
                oXMLHelper = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog("GeneralSettings|GetWSCStatusXML|", ex);
            }
            return objWscStatus;
        }

        /// <summary>
        /// Reads the current status, deletes the file, changes the one field that the command
        /// selects, and writes the whole status back. A command that matches no case leaves every
        /// field as read, but still rewrites the file and returns true.
        /// </summary>
        public bool SetWSCStatus(SecurityCommand oCommands, int nStatus)
        {
            bool bReturn = false;
            InfectedItemStore oXMLHelper = null;
            cWscStatus objWscStatus = null;
            try
            {
                oXMLHelper = new InfectedItemStore();
                objWscStatus = GetWSCStatusXML();
                // The file is removed before the switch, so every way out of the switch, including
                // the early return below, must serialize the status again to restore it.
                if (File.Exists(AppHost.GetWscRegistryPath()))
                {
                    File.Delete(AppHost.GetWscRegistryPath());
                }
                switch (oCommands)
                {
                    case SecurityCommand.WSCUPDATEONACCESSSTATUS_QS_SNOOZED_CSTID:
                    case SecurityCommand.WSCUPDATEONACCESSSTATUS_QS_ON_CSTID:
                        // An on-access status that is already Expired is not snoozed. The
                        // unchanged status is written back and false is returned.
                        if (objWscStatus.nOnAccessStatus == (int)AntiVirusProductStatus.Expired && nStatus == (int)AntiVirusProductStatus.Snoozed)
                        {
                            AppHost.ErrorLogger.DebugLog("Status expired, then no need to snooze");
                            oXMLHelper.Serialize<cWscStatus>(objWscStatus, AppHost.GetWscRegistryPath());
                            return false;
                        }
                        // The setting sub-status follows the new value: On when nStatus is
                        // UpToDate, Snoozed for any other value. For example, a request with
                        // UpToDate stores nSettingSubStatus as On and nOnAccessStatus as UpToDate.
                        objWscStatus.nSettingSubStatus = nStatus == (int)AntiVirusProductStatus.UpToDate ? (int)AntiVirusProductStatus.On : (int)AntiVirusProductStatus.Snoozed;
                        objWscStatus.nOnAccessStatus = nStatus;
                        break;
                    case SecurityCommand.WSCUPDATEPROTECTIONUPDATESTATUS_QS_CSTID:
                        objWscStatus.nProtectionUpdateSubStatus = nStatus;
                        break;
                    case SecurityCommand.WSCUPDATESCANSTATUS_QS_CSTID:
                        objWscStatus.nScanSubStatus = nStatus;
                        break;
                    case SecurityCommand.WSCUPDATEDBSTATUS_QS_CSTID:
                        objWscStatus.nDBStatus = nStatus;
                        break;
                }

                oXMLHelper.Serialize<cWscStatus>(objWscStatus, AppHost.GetWscRegistryPath());
                bReturn = true;
                objWscStatus = null;
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.ExceptionLog1("GeneralSettings|SetWSCStatus|", ex);
            }
            finally
            {
                oXMLHelper = null;
            }
            return bReturn;
        }
    }
}
