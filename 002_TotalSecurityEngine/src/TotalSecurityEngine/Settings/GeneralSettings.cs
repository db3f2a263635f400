/*
 * Reads and writes the engine's persisted settings, moving them between in-memory properties and
 * three kinds of store. Registry values are reached through RegionCatalog, with flags kept as
 * DWORDs and object graphs as BinarySerializer blobs; XML files sit at paths RegionCatalog
 * supplies; and the firewall database sits behind DataManager. GetAllSettings loads everything in
 * a fixed order, and because GetActiveProtectionSettings and GetAllShieldSettings both assign
 * OnAccessOn, the shield file's value is the one that remains. Each method catches and logs its
 * own exceptions through RegionCatalog.Logger, so failures surface as false, null, an empty
 * collection, a default object or simply no change, never as a thrown exception.
 */
#region USING
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using Microsoft.Win32;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Firewall;
using TotalSecurityEngine.WebBase;
#endregion

namespace TotalSecurityEngine.Settings
{
    /// <summary>
    /// Holds one set of engine settings as plain properties plus the public oUpdateSettings,
    /// oScanSettings and lstIgnoreList objects. Loader methods overwrite these from storage.
    /// Setters either persist the current properties (general, active protection, shields) or
    /// persist an object passed in, so for the property-based ones a caller edits properties first
    /// and then calls the matching Set method.
    /// </summary>
    public class GeneralSettings
    {
        #region DECLARATION

        /// <summary>
        /// To store the general settings object.
        /// </summary>

        #region GENERAL SETTINGS
        private bool _AutoLaunch;
        private bool _AutoUpdate;
        private bool _AutoScan;
        private bool _CloseOnExist;
        private bool _ScanCompressFile;
        private bool _UnknownFileType;
        private bool _ScanRegistry;
        private bool _ScanStartup;
        private bool _ScanSecurity;
        private bool _PlaySound;

        private int _LangID;
        private string _LangAbv;
        private bool _IsAllowAllExtension;

        /// <summary>
        /// Written by both GetActiveProtectionSettings and GetAllShieldSettings and read by both of
        /// their Set counterparts, so the active-protection file and the shields file each carry
        /// their own copy of this flag.
        /// </summary>
        private bool _OnAccessOn;
        private bool _IsServiceRestart;

        private bool _WebShieldOn;
        private bool _UsbProtectionOn;
        private bool _FireWallOn;
        /// <summary>
        /// Starts as an empty ServiceSettings from the constructor; SetGeneralSettings takes the
        /// stored language code and id from its GetTitle and GetKind, not from LangAbv or LangID,
        /// so it has to be assigned before saving.
        /// </summary>
        private ServiceSettings _CurrentLanguage = null;
        private bool _TurnOffNotification;

        private List<ServiceSettings> _LsLanguageSettings = null;

        #endregion

        /// <summary>
        /// Holds Update Settings
        /// </summary>
        public cUpdateSettings oUpdateSettings = null;
        /// <summary>
        /// Holds Scan Settings
        /// </summary>
        public cScanSettings oScanSettings = null;
        /// <summary>
        /// holds ignore list
        /// </summary>
        public List<cLocations> lstIgnoreList = null;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralSettings()
        {
            // Object Initialization
            try
            {
                // The objects that later methods dereference are created here, so a freshly built
                // instance already has non-null scan, update and list objects before
                // GetAllSettings runs; a throw here is only logged, leaving the fields after the
                // failing line null.
                _CurrentLanguage = new ServiceSettings();
                _LsLanguageSettings = new List<ServiceSettings>();
                oUpdateSettings = new cUpdateSettings();
                oScanSettings = new cScanSettings();
                lstIgnoreList = new List<cLocations>();
                _IsServiceRestart = false;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GeneralSettings|", ex);
            }
        }

        #endregion

        #region GENERIC

        /// <summary>
        /// Set/Gets the Autolaunch
        /// </summary>
        public bool AutoLaunch
        {
            get { return _AutoLaunch; }
            set { _AutoLaunch = value; }
        }

        /// <summary>
        /// Set/Gets the Auto update
        /// </summary>
        public bool AutoUpdate
        {
            get { return _AutoUpdate; }
            set { _AutoUpdate = value; }
        }

        /// <summary>
        /// Set/Gets the Auto Scan
        /// </summary>
        public bool AutoScan
        {
            get { return _AutoScan; }
            set { _AutoScan = value; }
        }

        /// <summary>
        /// Set/Gets the Close on exist
        /// </summary>
        public bool CloseOnExist
        {
            get { return _CloseOnExist; }
            set { _CloseOnExist = value; }
        }

        /// <summary>
        /// Set/Gets the compressed file scanning
        /// </summary>
        public bool ScanCompressFile
        {
            get { return _ScanCompressFile; }
            set { _ScanCompressFile = value; }
        }

        /// <summary>
        /// Set/Gets the unkown file type protection
        /// </summary>
        public bool UnknownFileType
        {
            get { return _UnknownFileType; }
            set { _UnknownFileType = value; }
        }

        /// <summary>
        /// Set/Gets the scan registry
        /// </summary>
        public bool ScanRegistry
        {
            get { return _ScanRegistry; }
            set { _ScanRegistry = value; }
        }

        /// <summary>
        /// Set/Gets the Scan Startup
        /// </summary>
        public bool ScanStartup
        {
            get { return _ScanStartup; }
            set { _ScanStartup = value; }
        }

        /// <summary>
        /// Set/Gets the Scan security
        /// </summary>
        public bool ScanSecurity
        {
            get { return _ScanSecurity; }
            set { _ScanSecurity = value; }
        }

        public bool PlaySound
        {
            get { return _PlaySound; }
            set { _PlaySound = value; }
        }

        /// <summary>
        /// Loaded from the langid registry value by GetGeneralSettings; SetGeneralSettings writes
        /// langid from CurrentLanguage.GetKind, so changing this property alone does not change
        /// what gets saved.
        /// </summary>
        public int LangID
        {
            get { return _LangID; }
            set { _LangID = value; }
        }

        /// <summary>
        /// Loaded from the langcode registry value; like LangID it is read-only in effect, since
        /// the saved langcode comes from CurrentLanguage.GetTitle.
        /// </summary>
        public string LangAbv
        {
            get { return _LangAbv; }
            set { _LangAbv = value; }
        }

        public bool IsAllowAllExtension
        {
            get { return _IsAllowAllExtension; }
            set { _IsAllowAllExtension = value; }
        }

        public bool OnAccessOn
        {
            get { return _OnAccessOn; }
            set { _OnAccessOn = value; }
        }

        public bool IsServiceRestart
        {
            get { return _IsServiceRestart; }
            set { _IsServiceRestart = value; }
        }

        public bool WebShieldOn
        {
            get { return _WebShieldOn; }
            set { _WebShieldOn = value; }
        }

        public bool UsbProtectionOn
        {
            get { return _UsbProtectionOn; }
            set { _UsbProtectionOn = value; }
        }

        public bool FireWallOn
        {
            get { return _FireWallOn; }
            set { _FireWallOn = value; }
        }

        public bool TurnOffNotification
        {
            get { return _TurnOffNotification; }
            set { _TurnOffNotification = value; }
        }

        public ServiceSettings CurrentLanguage
        {
            get { return _CurrentLanguage; }
            set { _CurrentLanguage = value; }
        }

        public List<ServiceSettings> LsLanguageSettings
        {
            get { return _LsLanguageSettings; }
            set { _LsLanguageSettings = value; }
        }
       
        #endregion

        #region GETTINGS ALL SETTINGS

        /// <summary>
        /// To get all the settings for the laucn
        /// </summary>
        public void GetAllSettings()
        {
            try
            {
                // Order matters: GetActiveProtectionSettings sets OnAccessOn and
                // GetAllShieldSettings runs after it and sets OnAccessOn again (true by default),
                // so the shields file decides the final value; the shields loader also sets
                // AutoUpdate. Each callee has its own catch, so a failure in one does not stop the
                // later ones.
                GetLastScanDetails();
                GetGeneralSettings();
                GetUpdateSettings();
                GetScanSettings();
                GetActiveProtectionSettings();
                GetAllShieldSettings();
            }
            catch(Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetAllSettings|",ex);
            }
        }

        #endregion

        #region UPDATE SETTINGS

        /// <summary>
        /// To get the update settings from the registry
        /// </summary>
        /// <returns></returns>
        public bool GetUpdateSettings()
        {
            bool _bReturn = false;
            try
            {
                // The update settings live in the updtsett registry value as one binary blob
                // produced by BinarySerializer; when the read yields null the else branch builds
                // defaults instead of deserializing.
                byte[] bytes = RegionCatalog.GetRegistryValue<byte[]>("updtsett", null);
                if (!(bytes == null))
                {
                    // If the blob can't be deserialized or isn't a cUpdateSettings, the cast
                    // throws before the assignment, so oUpdateSettings keeps its previous object,
                    // the catch logs it and the method returns false.
                    oUpdateSettings =(cUpdateSettings) BinarySerializer.Deserialize(bytes);
                }
                else
                {
                    // Defaults: updates on, proxy taken from the system settings, no manual proxy,
                    // empty address and credentials, port 0. With AutoDetectIESettings true,
                    // LoadProxySettings takes its system-proxy branch and never uses the empty
                    // address.
                    oUpdateSettings = new cUpdateSettings();
                    oUpdateSettings.AutoUpdate = true;
                    oUpdateSettings.AutoDetectIESettings = true;
                    oUpdateSettings.UseProxy = false;
                    oUpdateSettings.IPAddress = oUpdateSettings.UserName = oUpdateSettings.Passoword = string.Empty;
                    oUpdateSettings.Port = 0;
                }
                // True for both the loaded and the defaulted case; only an exception leaves it
                // false.
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetInternetSettings|", ex);
            }
            return _bReturn;
        }

        /// <summary>
        /// To set the update settings
        /// </summary>
        /// <param name="oUpdateSettings"></param>
        /// <returns></returns>
        public bool SetUpdateSettings(cUpdateSettings oUpdateSettings)
        {
            // The parameter hides the oUpdateSettings field, so only the registry is written and
            // the field keeps its old object until GetUpdateSettings or LoadProxySettings reloads
            // it. A null argument returns false and writes nothing.
            bool _bReturn = false;
            try
            {
                if (oUpdateSettings == null)
                {
                    return _bReturn;
                }
                byte[] bytes = BinarySerializer.Serialize(oUpdateSettings);
                RegionCatalog.SetRegistryValue<byte[]>("updtsett", bytes, RegistryValueKind.Binary);
                _bReturn = true;
            }
            catch(Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetUpdateSettings|", ex);
            }
            return _bReturn;
        }

        #endregion

        #region SCAN SETTINGS

        /// <summary>
        /// To set the scan setting.
        /// </summary>
        /// <param name="oScanSetting"></param>
        /// <returns></returns>
        public bool SetScanSettings(cScanSettings oScanSetting)
        {
            DataSerializer _FileManager = null;
            bool _bReturn = false;
            try
            {
                _FileManager = new DataSerializer();
                // The old XML file is removed before the new one is written, so if SaveObjectToXml
                // throws, no scan settings file remains and the next GetScanSettings rebuilds the
                // in-memory defaults.
                if (System.IO.File.Exists(RegionCatalog.GetScanSettingsPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetScanSettingsPath());
                }
                _FileManager.SaveObjectToXml<cScanSettings>(oScanSetting, RegionCatalog.GetScanSettingsPath());
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetScanSettings|",ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        /// <summary>
        /// This function creates general setting XML file.
        /// </summary>
        public bool SetGeneralSettingsXML(GeneralSettingGeneric oGeneralSettingGeneric)
        {
            DataSerializer _FileManager = null;
            bool _bReturn = false;
            try
            {
                _FileManager = new DataSerializer();
                // Same delete-then-save pattern as SetScanSettings, targeting
                // RegionCatalog.GetGeneralSettingsPath, the file GetGeneralSettingsXML reads back.
                if (System.IO.File.Exists(RegionCatalog.GetGeneralSettingsPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetGeneralSettingsPath());
                }
                _FileManager.SaveObjectToXml<GeneralSettingGeneric>(oGeneralSettingGeneric, RegionCatalog.GetGeneralSettingsPath());
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetGeneralSettingsXML|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        /// <summary>
        /// This function gets general setting values from local XML.
        /// </summary>
        public GeneralSettingGeneric GetGeneralSettingsXML()
        {
            // Stays null if the path lookup or the load throws, so callers have to handle a null
            // return as well as the loaded or defaulted object.
            GeneralSettingGeneric _GeneralSettingGeneric = null;
            try
            {
                DataSerializer _FileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetGeneralSettingsPath()))
                {
                    _FileManager.LoadObjectFromXml<GeneralSettingGeneric>(ref _GeneralSettingGeneric, RegionCatalog.GetGeneralSettingsPath());
                    // A file that exists but yields no object is treated like a missing file: a
                    // new GeneralSettingGeneric with ScanCompressFile set to true.
                    if (_GeneralSettingGeneric == null)
                    {
                        //We have to make default, these values are causing some lag in scan.
                        _GeneralSettingGeneric = new GeneralSettingGeneric();
                        _GeneralSettingGeneric.ScanCompressFile = true;
                    }
                }
                else
                {
                    //We have to make default, these values are causing some lag in scan.
                    _GeneralSettingGeneric = new GeneralSettingGeneric();
                    _GeneralSettingGeneric.ScanCompressFile = true;
                }
                _FileManager = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetGeneralSettingsXML|", ex);
            }
            return _GeneralSettingGeneric;
        }

        /// <summary>
        /// Saves the given paths as an XML string list at RegionCatalog.GetCustomScanFilePath,
        /// replacing any earlier file; GetContextScanSettings later turns each string into a
        /// selected, enabled cLocations entry in oScanSettings.CustomScanLocations.
        /// </summary>
        public bool SetCustomScanSettings(List<string> oPath)
        {
            DataSerializer _FileManager = null;
            bool _bReturn = false;
            try
            {
                _FileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetCustomScanFilePath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetCustomScanFilePath());
                }
                _FileManager.SaveObjectToXml<List<string>>(oPath, RegionCatalog.GetCustomScanFilePath());
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetCustomScanSettings|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        #endregion

        #region IGNORE LIST SETTINGS
        /// <summary>
        /// To set the ignore list details.
        /// </summary>
        /// <param name="lstIgnoreList"></param>
        /// <returns></returns>
        public bool SetIgnoreList(List<cLocations> lstIgnoreList)
        {
            bool _bReturn = false;
            try
            {
                // The parameter hides the public lstIgnoreList field, so the list passed in goes
                // only to the ignorelst registry blob and the field stays as it was. A null list
                // returns false; an empty list is still serialized and stored, replacing any
                // earlier one.
                if (lstIgnoreList == null)
                {
                    return _bReturn;
                }
                byte[] bytes = BinarySerializer.Serialize(lstIgnoreList);
                RegionCatalog.SetRegistryValue<byte[]>("ignorelst", bytes, RegistryValueKind.Binary);
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetIgnoreList|", ex);
            }
            return _bReturn;
        }

        #endregion

        #region LAST SCAN & ERROR COUNT DETAILS

        /// <summary>
        /// To get last scan details
        /// </summary>
        /// <returns></returns>
        public cLastScanSettings GetLastScanDetails()
        {
            // Returns null when the last-scan XML file doesn't exist or the load throws; the catch
            // logs only the exception message, not the full exception.
            cLastScanSettings _cLastScanDetails = null;
            DataSerializer _FileManager = null;
            try
            {
                _FileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetLastScanSettingsPath()))
                {
                    _FileManager.LoadObjectFromXml<cLastScanSettings>(ref _cLastScanDetails, RegionCatalog.GetLastScanSettingsPath());
                }
                _FileManager = null;
            }
            catch(Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetLastScanDetails|",ex.Message);
            }
            return _cLastScanDetails;
        }

        /// <summary>
        /// To set last scan date and time
        /// </summary>
        /// <param name="oLastScanDetails"></param>
        /// <returns></returns>
        public bool SetLastScanDetails(cLastScanSettings oLastScanDetails)
        {
            bool _bReturn = false;
            DataSerializer _FileManager = null;
            try
            {
                
                _FileManager = new DataSerializer();
                // Replaces the last-scan XML file with delete-then-save; GetTotalIssuesFound reads
                // TotalErrorCount back from this file through GetLastScanDetails.
                if (System.IO.File.Exists(RegionCatalog.GetLastScanSettingsPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetLastScanSettingsPath());
                }
                _FileManager.SaveObjectToXml<cLastScanSettings>(oLastScanDetails, RegionCatalog.GetLastScanSettingsPath());
                _bReturn = true;
                _FileManager = null;
                
            }
            catch(Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetLastScanDetails|",ex);
            }
            return _bReturn;
        }

        #endregion

        #region DEF VERSION DETAILS

        /// <summary>
        /// Writes the whole key/value map with SaveDictionary to RegionCatalog.GetDbversionLocation
        /// after deleting any previous file, so keys absent from oPath disappear from storage
        /// rather than being merged with the old ones.
        /// </summary>
        public bool SetDbVersion(Dictionary<string, string> oPath)
        {
            DataSerializer _FileManager = null;
            bool _bReturn = false;
            try
            {
                _FileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetDbversionLocation()))
                {
                    System.IO.File.Delete(RegionCatalog.GetDbversionLocation());
                }
                _FileManager.SaveDictionary<string, string>(oPath, RegionCatalog.GetDbversionLocation());
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetDbVersion|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        /// <summary>
        /// Starts from an empty dictionary, which is what comes back when protection is not
        /// installed or the file is missing; otherwise LoadDictionary fills it through the ref
        /// argument.
        /// </summary>
        public Dictionary<string, string> GetDbVersion()
        {
            Dictionary<string, string> _dbVersion = null;
            DataSerializer _FileManager = null;
            try
            {
                _dbVersion = new Dictionary<string, string>();
                _FileManager = new DataSerializer();
                // The installed check comes first, so the file is not even probed when
                // RegionCatalog.IsProtectionInstalled returns false.
                if (RegionCatalog.IsProtectionInstalled() && System.IO.File.Exists(RegionCatalog.GetDbversionLocation()))
                {
                    _FileManager.LoadDictionary<string, string>(ref _dbVersion, RegionCatalog.GetDbversionLocation());
                }
                _FileManager = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetDbVersion|", ex);
            }
            return _dbVersion;
        }

        /// <summary>
        /// To get total issues found
        /// </summary>
        /// <returns></returns>
        public int GetTotalIssuesFound(out int IssueCount)
        {
            // Returns 1 with IssueCount set to the last scan's TotalErrorCount, or 0 with
            // IssueCount 0 when anything throws. When no last-scan file exists, GetLastScanDetails
            // returns null and reading TotalErrorCount from it throws, so that case also ends with
            // 0.
            cLastScanSettings _oLastScanDetails = null;
            IssueCount = 0;
            int _nReturn = 1;
            try
            {
                _oLastScanDetails = GetLastScanDetails();

                IssueCount = _oLastScanDetails.TotalErrorCount;
                // Returning here skips the final return 0; the finally block still runs before the
                // value reaches the caller.
                return _nReturn;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetTotalIssuesFound|", ex);
            }
            finally
            {
                _oLastScanDetails = null;
            }
            return 0;
        }

        #endregion

        #region GENERAL SETTINGS
        /// <summary>
        /// To get the general settings
        /// </summary>
        /// <returns></returns>
        public bool GetGeneralSettings()
        {
            bool _bReturn = false;
            try
            {               
                // Each flag is stored as a DWORD and read as int, then Convert.ToBoolean maps 0 to
                // false and any other number to true, so a stored 2 reads as true just like 1. The
                // second argument differs per key: 1 for autolaunch, scncomprs and playsound, 0
                // for the rest.
                AutoLaunch = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("autolaunch", 1));
                AutoScan = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("autoscan", 0));
                CloseOnExist = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0));
                ScanCompressFile = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("scncomprs", 1));
                UnknownFileType = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("unkfiletype", 0));
                PlaySound = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("playsound", 1));
                
                // langid and langcode go into LangID and LangAbv only; CurrentLanguage is not
                // updated here, so it does not reflect the stored language after this call.
                LangID = RegionCatalog.GetRegistryValue<int>("langid", 33);
                LangAbv = RegionCatalog.GetRegistryValue<string>("langcode", "en");
                TurnOffNotification = System.Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("offnotify", 0));
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetGeneralSettings|", ex);
            }
            return _bReturn;
        }

        /// <summary>
        /// To set the general settings
        /// </summary>
        /// <returns></returns>
        public bool SetGeneralSettings()
        {
            bool _bReturn = false;
            try
            {
                // Booleans become 1 or 0 through Convert.ToInt32 and are written as DWORDs, the
                // encoding GetGeneralSettings decodes. The writes run in sequence, so an exception
                // partway, for example from a null CurrentLanguage, leaves the earlier values
                // saved and returns false.
                RegionCatalog.SetRegistryValue<int>("autolaunch", System.Convert.ToInt32(AutoLaunch), RegistryValueKind.DWord);
                RegionCatalog.SetRegistryValue<int>("autoscan", System.Convert.ToInt32(AutoScan), RegistryValueKind.DWord);
                RegionCatalog.SetRegistryValue<int>("closeonexit", System.Convert.ToInt32(CloseOnExist), RegistryValueKind.DWord);
                RegionCatalog.SetRegistryValue<int>("scncomprs", System.Convert.ToInt32(ScanCompressFile), RegistryValueKind.DWord);
                // Compressed-file scanning is also written under scncomprs64 as the string "1" or
                // "0"; GetGeneralSettings reads only the DWORD scncomprs.
                RegionCatalog.SetRegistryValue<string>("scncomprs64", System.Convert.ToString((ScanCompressFile ? "1" : "0")), RegistryValueKind.String);
                RegionCatalog.SetRegistryValue<int>("unkfiletype", System.Convert.ToInt32(UnknownFileType), RegistryValueKind.DWord);
                RegionCatalog.SetRegistryValue<int>("offnotify", System.Convert.ToInt32(TurnOffNotification), RegistryValueKind.DWord);
                RegionCatalog.SetRegistryValue<int>("playsound", System.Convert.ToInt32(PlaySound), RegistryValueKind.DWord);

                // Language code and id come from CurrentLanguage, so a value loaded into LangAbv
                // or LangID and then edited there is not what gets saved.
                RegionCatalog.SetRegistryValue<string>("langcode", CurrentLanguage.GetTitle(), RegistryValueKind.String);
                RegionCatalog.SetRegistryValue<int>("langid", Convert.ToInt32(CurrentLanguage.GetKind()), RegistryValueKind.DWord);

                // langcode is written once more straight through Microsoft.Win32.Registry under
                // the key path from RegionCatalog.GetRegistryKeyPath; Registry.SetValue creates
                // that key if it does not exist.
                Registry.SetValue(RegionCatalog.GetRegistryKeyPath(), "langcode", CurrentLanguage.GetTitle(), RegistryValueKind.String);

                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetGeneralSettings|", ex);
            }
            return _bReturn;
        }

        #endregion

        #region CONTEXT SCAN SETTINGS
        /// <summary>
        /// To get context scan setting...
        /// </summary>
        /// <returns></returns>
        public bool GetContextScanSettings()
        {
            DataSerializer _FileManager = null;
            
            bool _bReturn = false;
            try
            {
                _FileManager = new DataSerializer();
                // Reads the file SetCustomScanSettings writes. With at least one path,
                // CustomScanLocations is replaced, not appended to, with one selected, enabled
                // entry per path, so a list holding D:\data gives a single entry; an empty list or
                // missing file leaves the existing locations untouched.
                if (System.IO.File.Exists(RegionCatalog.GetCustomScanFilePath()))
                {
                    List<string> _lstString = new List<string>();
                    _FileManager.LoadObjectFromXml<List<string>>(ref _lstString, RegionCatalog.GetCustomScanFilePath());
                    if (_lstString.Count > 0)
                    {
                        // Works on the oScanSettings currently on this instance, so a later
                        // GetScanSettings call replaces these entries with whatever the scan
                        // settings file holds or with the defaults.
                        oScanSettings.CustomScanLocations = new List<cLocations>();
                        foreach (string _sCustom in _lstString)
                        {
                            oScanSettings.CustomScanLocations.Add(new cLocations
                            {
                                sLocation = _sCustom,
                                bIsSelected = true, 
                                bIsEnable = true,
                            });
                        }
                        _lstString = null;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetContextScanSettings|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        #endregion

        #region SCAN SETTINGS

        /// <summary>
        /// To get the scan settings
        /// </summary>
        /// <returns></returns>
        public bool GetScanSettings()
        {   
            bool _bReturn = false;
            DataSerializer _FileManager = null;
            try
            {
                _FileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetScanSettingsPath()))
                {
                    // LoadObjectFromXml writes into the oScanSettings field through ref, so the
                    // loaded object replaces the one the constructor created.
                    _FileManager.LoadObjectFromXml<cScanSettings>(ref oScanSettings, RegionCatalog.GetScanSettingsPath());

                    List<string> _oEligibleLocations = null;
                    try
                    {
                        // The saved deep-scan list is reconciled with the drives present now: each
                        // eligible drive is recorded and added unselected if missing, then saved
                        // entries whose drive is no longer eligible are removed. Example: saved
                        // C:\ and D:\, current drives C:\ and E:\ gives C:\ with its selection
                        // kept, E:\ unselected, and D:\ dropped.
                        _oEligibleLocations = new List<string>();
                        foreach (DriveInfo _oDriveInfo in DriveInfo.GetDrives())
                        {
                            try
                            {
                                // Only fixed, network and removable drives qualify; optical and
                                // RAM drives, among others, are skipped.
                                if (_oDriveInfo.DriveType == DriveType.Fixed || _oDriveInfo.DriveType == DriveType.Network || _oDriveInfo.DriveType == DriveType.Removable)
                                {
                                    // IsReady is tested first because reading DriveFormat on a
                                    // drive that isn't ready throws. The format test accepts NTFS
                                    // and any name containing FAT, so FAT32 and exFAT pass while
                                    // ReFS does not.
                                    if (_oDriveInfo.IsReady && (_oDriveInfo.DriveFormat.ToUpper() == "NTFS" || _oDriveInfo.DriveFormat.ToUpper().Contains("FAT")))
                                    {
                                        string sTempDrive = _oDriveInfo.Name;
                                        _oEligibleLocations.Add(sTempDrive);
                                        // Matching is an exact, case-sensitive comparison with
                                        // DriveInfo.Name such as E:\, so a saved location spelled
                                        // e:\ would not match; the drive would be added again and
                                        // the lowercase entry removed below.
                                        if (oScanSettings.DeepScanLocations.Count(x => x.sLocation == sTempDrive) <= 0)
                                            oScanSettings.DeepScanLocations.Add(new cLocations { sLocation = sTempDrive, bIsSelected = false });
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The per-drive try keeps one failing drive from stopping the
                                // check of the remaining drives.
                                RegionCatalog.Logger.LogError("GeneralSettings|GetInternetSettings|in drive info loop|", ex);
                            }
                        }

                        // Runs after the loop so only drives seen in this pass survive; if the
                        // drive enumeration itself throws, the outer catch skips this pruning and
                        // the loaded list stays as read.
                        oScanSettings.DeepScanLocations.RemoveAll(obj_Item => _oEligibleLocations.Contains(obj_Item.sLocation) == false);
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError("GeneralSettings|GetInternetSettings| validate drives|", ex);
                    }
                    finally
                    {
                        _oEligibleLocations = null;
                    }
                }
                else
                {
                    // Without a file a default QuickScan setup is built in memory only; nothing is
                    // saved to disk here.
                    oScanSettings = new cScanSettings();
                    oScanSettings.ScanType = Base.cEnums.eScanCategory.QuickScan;
                    oScanSettings.AllScanArea = new List<cScanArea>();
                    oScanSettings.QuickScanLocations = new List<cLocations>();
                    oScanSettings.DeepScanLocations = new List<cLocations>();
                    oScanSettings.CustomScanLocations = new List<cLocations>();

                    // Quick scan gets only the system drive root, e.g. C:\ when
                    // Environment.SystemDirectory is C:\Windows\system32, selected but with
                    // bIsEnable false.
                    oScanSettings.QuickScanLocations.Add(new cLocations { sLocation = Path.GetPathRoot(Environment.SystemDirectory), bIsSelected = true, bIsEnable = false });
                    foreach (DriveInfo _oDriveInfo in DriveInfo.GetDrives())
                    {
                        try
                        {
                            if (_oDriveInfo.DriveType == DriveType.Fixed || _oDriveInfo.DriveType == DriveType.Network || _oDriveInfo.DriveType == DriveType.Removable)
                            {
                                if (_oDriveInfo.IsReady && (_oDriveInfo.DriveFormat.ToUpper() == "NTFS" || _oDriveInfo.DriveFormat.ToUpper().Contains("FAT")))
                                {
                                    // Each eligible drive is listed for deep scan and enabled, but
                                    // only the one whose name matches the system root, compared in
                                    // lowercase, starts selected.
                                    oScanSettings.DeepScanLocations.Add(new cLocations { sLocation = _oDriveInfo.Name, bIsSelected = (Path.GetPathRoot(Environment.SystemDirectory).ToLower() == _oDriveInfo.Name.ToLower()), bIsEnable = true });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            RegionCatalog.Logger.LogError("GeneralSettings|GetInternetSettings|in drive info loop|", ex);
                        }
                    }

                    oScanSettings.AllScanArea.Add(new cScanArea { ScanSection = Base.cEnums.eScanAreas.FileSystem, IsSected = true });
                    oScanSettings.AllScanArea.Add(new cScanArea { ScanSection = Base.cEnums.eScanAreas.Memory, IsSected = true });
                    oScanSettings.AllScanArea.Add(new cScanArea { ScanSection = Base.cEnums.eScanAreas.StartUpItems, IsSected = true });
                }
                // Reached in both branches even if drive validation logged errors, since those
                // loops have their own catches.
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetInternetSettings|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        #endregion

        #region WEB PROTECTION

        /// <summary>
        /// Stores the web scan results as a BinarySerializer blob in the webprotect registry value,
        /// replacing what was there; a null list returns false and writes nothing, while an empty
        /// list is still stored.
        /// </summary>
        public bool SetWebProtection(List<WebScanResult> oWebScanResult)
        {
            bool _bReturn = false;
            try
            {
                if (oWebScanResult == null)
                {
                    return _bReturn;
                }
                byte[] bytes = BinarySerializer.Serialize(oWebScanResult);
                RegionCatalog.SetRegistryValue<byte[]>("webprotect", bytes, RegistryValueKind.Binary);
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetIgnoreList|", ex);
            }
            return _bReturn;
        }

        /// <summary>
        /// Returns null both when the webprotect value yields no bytes and when the blob fails to
        /// deserialize or cast, so callers can't tell nothing stored from a failure.
        /// </summary>
        public List<WebScanResult> GetWebProtection()
        {
            List<WebScanResult> _oWebScanResult = null;
            try
            {
                byte[] bytes = RegionCatalog.GetRegistryValue<byte[]>("webprotect", null);
                if (!(bytes == null))
                {
                    _oWebScanResult = (List<WebScanResult>)BinarySerializer.Deserialize(bytes);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetWebProtection|", ex);
            }
            return _oWebScanResult;
        }
        
        #endregion

        #region LOAD PROXY
        /// <summary>
        /// To get the proxy settings
        /// </summary>
        /// <returns></returns>
        public IWebProxy LoadProxySettings()
        {
            IWebProxy _IWP = null;            
            try
            {
                // Reloads oUpdateSettings from the registry first, so the proxy reflects what
                // SetUpdateSettings last stored rather than any unsaved edits made to the field.
                GetUpdateSettings();
                if (!oUpdateSettings.AutoDetectIESettings)
                {
                    // Manual proxy: WebProxy(host, port) is built from IPAddress and Port, and
                    // credentials are attached only when UseAuthenication is set.
                    _IWP = new WebProxy(oUpdateSettings.IPAddress, oUpdateSettings.Port);
                    if (oUpdateSettings.UseAuthenication)
                    {
                        NetworkCredential _cd = new NetworkCredential(oUpdateSettings.UserName, oUpdateSettings.Passoword);
                        _IWP.Credentials = _cd;
                    }
                }
                else
                {
                    // Auto-detect: the system proxy is returned only when the default proxy
                    // reports an address with a non-empty absolute URI; otherwise, or when
                    // GetDefaultProxy returns null, the method returns null.
                    if (WebProxy.GetDefaultProxy() != null)
                    {
                        if (WebProxy.GetDefaultProxy().Address != null && !string.IsNullOrEmpty(WebProxy.GetDefaultProxy().Address.AbsoluteUri))
                        {
                            _IWP = WebRequest.GetSystemWebProxy();
                        }
                        else
                        {
                            _IWP = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|LoadProxySettings|", ex);
            }
            return _IWP;
        }

        #endregion

        #region PROTECTION SETTINGS

        /// <summary>
        /// To set the active protection settings.
        /// </summary>
        public bool SetActiveProtectionSettings()
        {
            DataSerializer _FileManager = null;
            bool _bReturn = false;
            try
            {
                // Only IsAllowAllExtension and OnAccessOn are copied into the ActiveProtection
                // object, which then replaces the file with delete-then-save.
                ActiveProtection _ActiveProtection = new ActiveProtection();
                _ActiveProtection.IsAllowAllExtension = this.IsAllowAllExtension;
                _ActiveProtection.OnAccessOn = this.OnAccessOn;

                _FileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetActiveProtectionPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetActiveProtectionPath());
                }
                _FileManager.SaveObjectToXml<ActiveProtection>(_ActiveProtection, RegionCatalog.GetActiveProtectionPath());
                _bReturn = true;
                _ActiveProtection = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetActiveProtectionSettings|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bReturn;
        }

        public void GetActiveProtectionSettings()
        {
            DataSerializer oFileManager = null;
            try
            {
                oFileManager = new DataSerializer();
                // When the file exists but loads as null, both properties keep whatever values
                // they already had.
                if (System.IO.File.Exists(RegionCatalog.GetActiveProtectionPath()))
                {
                    ActiveProtection _ActiveProtection = new ActiveProtection();
                    oFileManager.LoadObjectFromXml<ActiveProtection>(ref _ActiveProtection, RegionCatalog.GetActiveProtectionPath());
                    if (_ActiveProtection != null)
                    {
                        this.OnAccessOn = _ActiveProtection.OnAccessOn;
                        this.IsAllowAllExtension = _ActiveProtection.IsAllowAllExtension;
                    }
                }
                else
                {
                    // On first run the defaults (on-access off, all extensions allowed) are
                    // written straight back through SetActiveProtectionSettings, so later calls
                    // find the file and take the loading branch.
                    this.OnAccessOn = false;
                    this.IsAllowAllExtension = true;
                    SetActiveProtectionSettings();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetActiveProtectionSettings|", ex);
            }
            finally{
                oFileManager = null;
            }
        }

        #endregion

        #region STARTUPITEMS

        /// <summary>
        /// To set the scan results.
        /// </summary>
        /// <param name="oStartUpResult"></param>
        /// <returns></returns>
        public bool SetStartUpData(List<cStartupItem> oStartUpResult)
        {
            bool _bReturn = false;
            try
            {
                if (oStartUpResult == null)
                {
                    return _bReturn;
                }
                byte[] bytes = BinarySerializer.Serialize(oStartUpResult);
                RegionCatalog.SetRegistryValue<byte[]>("startup", bytes, RegistryValueKind.Binary);
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetStartUpData|", ex);
            }
            return _bReturn;
        }

        /// <summary>
        /// To get the scan results.
        /// </summary>
        /// <returns></returns>
        public List<cStartupItem> GetStartUpData()
        {
            List<cStartupItem> _StartUpItemsResult = null;
            try
            {
                byte[] bytes = RegionCatalog.GetRegistryValue<byte[]>("startup", null);
                if (!(bytes == null))
                {
                    _StartUpItemsResult = (List<cStartupItem>)BinarySerializer.Deserialize(bytes);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetStartUpData|", ex);
            }
            return _StartUpItemsResult;
        }

        #endregion

        #region SHIELD SETTINGS

        /// <summary>
        /// Snapshots five switches into the shields XML file; AutoUpdate is stored as LiveUpdateOn
        /// and GetAllShieldSettings maps it back to AutoUpdate.
        /// </summary>
        public bool SetAllShieldSettings()
        {
            DataSerializer oFileManager = null;
            bool _bReturn = false;
            try
            {
                ALLShields _ALLShields = new ALLShields();
                _ALLShields.OnAccessOn = this.OnAccessOn;
                _ALLShields.WebShieldOn = this.WebShieldOn;
                _ALLShields.UsbProtectionOn = this.UsbProtectionOn;
                _ALLShields.LiveUpdateOn = this.AutoUpdate;
                _ALLShields.FireWallOn = this.FireWallOn;

                oFileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetAllShieldsPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetAllShieldsPath());
                }
                oFileManager.SaveObjectToXml<ALLShields>(_ALLShields, RegionCatalog.GetAllShieldsPath());
                _bReturn = true;
                _ALLShields = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetAllShieldSettings|", ex);
            }
            finally
            {
                oFileManager = null;
            }
            return _bReturn;
        }

        public void GetAllShieldSettings()
        {
            DataSerializer oFileManager = null;
            try
            {
                oFileManager = new DataSerializer();
                if (System.IO.File.Exists(RegionCatalog.GetAllShieldsPath()))
                {
                    ALLShields _ALLShields = new ALLShields();
                    oFileManager.LoadObjectFromXml<ALLShields>(ref _ALLShields, RegionCatalog.GetAllShieldsPath());
                    if (_ALLShields != null)
                    {
                        this.OnAccessOn = _ALLShields.OnAccessOn;
                        this.WebShieldOn = _ALLShields.WebShieldOn;
                        this.UsbProtectionOn = _ALLShields.UsbProtectionOn;
                        this.AutoUpdate = _ALLShields.LiveUpdateOn;
                        this.FireWallOn = _ALLShields.FireWallOn;
                    }
                    else
                    {
                        // A file that loads as null falls back to every shield on, the same as a
                        // missing file; unlike GetActiveProtectionSettings, these defaults are not
                        // written back to disk.
                        this.OnAccessOn = true;
                        this.WebShieldOn = true;
                        this.UsbProtectionOn = true;
                        this.AutoUpdate = true;
                        this.FireWallOn = true;
                    }
                }
                else
                {
                    this.OnAccessOn = true;
                    this.WebShieldOn = true;
                    this.UsbProtectionOn = true;
                    this.AutoUpdate = true;
                    this.FireWallOn = true;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetAllShieldSettings|", ex);
            }
            finally
            {
                oFileManager = null;
            }
        }
        #endregion

        #region FIREWALL
        /// <summary>
        /// RegionCatalog.ProcessList is replaced with an empty list before
        /// DataManager.GetAllProcess runs, so entries from an earlier load don't remain in that
        /// shared list.
        /// </summary>
        internal void GetProcessDetails()
        {
            DataManager _DatabaseLayer = null;
            try
            {
                _DatabaseLayer = new DataManager();
                RegionCatalog.ProcessList = new List<cProcessDetails>();
                _DatabaseLayer.GetAllProcess();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetProcessDetails|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
            }
        }

        /// <summary>
        /// Returns whatever DataManager.GetSettings gives; if creating the DataManager or the query
        /// throws, the fresh ProtectionOptions built first is returned instead.
        /// </summary>
        public ProtectionOptions GetFireWallSettings()
        {
            ProtectionOptions _cFireWallSetting = null;
            DataManager _DatabaseLayer = null;
            try
            {
                _cFireWallSetting = new ProtectionOptions();
                _DatabaseLayer = new DataManager();
                _cFireWallSetting = _DatabaseLayer.GetSettings();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetProcessDetails|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
            }
            return _cFireWallSetting;
        }
        #endregion

        #region FIREWALL LOG
        /// <summary>
        /// Writes a localized description of a firewall event to the log table, but only when the
        /// current firewall settings have IsAllowLog set.
        /// </summary>
        public void InsertFirewallLog(string sProcessName,Base.cEnums.FirewallOperation oStatus)
        {
            DataManager _DatabaseLayer = null;
            string _sLogDescription = string.Empty;
            try
            {
                // Reads the flag through the shared RegionCatalog.Settings instance rather than
                // this one; if GetFireWallSettings returns null, the property access throws and
                // the catch logs it with nothing inserted.
                bool _blog = RegionCatalog.Settings.GetFireWallSettings().IsAllowLog;
                if (_blog == false)
                {
                    return;
                }
                _DatabaseLayer = new DataManager();
                // Process-related operations substitute sProcessName into the resource string
                // through String.Format; the on/off status cases use their resource text as is.
                // Any other operation value leaves the description empty, yet the row is still
                // inserted.
                switch (oStatus)
                {
                    case Base.cEnums.FirewallOperation.ALLOW_CONNECTION:
                        _sLogDescription = String.Format(StringResources.GetString("IDS_FIREWALL_ALLOWED"), sProcessName);
                        break;
                    case Base.cEnums.FirewallOperation.DISALLOW_CONNECTION:
                        _sLogDescription = String.Format(StringResources.GetString("IDS_FIREWALL_BLOCKED"), sProcessName);
                        break;
                    case Base.cEnums.FirewallOperation.APP_ATTACHED:
                        _sLogDescription = String.Format(StringResources.GetString("IDS_FIREWALL_AUTOMANANGE"), sProcessName);
                        break;
                    case Base.cEnums.FirewallOperation.BLOCK_APP:
                        _sLogDescription = String.Format(StringResources.GetString("IDS_FIREWALL_ACCESS"), sProcessName);
                        break;
                    case Base.cEnums.FirewallOperation.FIREWALL_OFF_STATUS:
                        _sLogDescription = StringResources.GetString("IDS_FIREWALL_DISABLED");
                        break;
                    case Base.cEnums.FirewallOperation.FIREWALL_ON_STATUS:
                        _sLogDescription = StringResources.GetString("IDS_FIREWALL_ENABLED");
                        break;
                }
                _DatabaseLayer.InsertFirewallLog(_sLogDescription,oStatus);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|InsertFirewallLog|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
                _sLogDescription = string.Empty;
            }
        }

        /// <summary>
        /// Defaults to FirewallOperation.ALL and leaves filtering by oStatus to
        /// DataManager.GetFirewallLog; if that call throws, the empty list created first is
        /// returned.
        /// </summary>
        public List<FirewallLogEntry> GetFirewallLog(Base.cEnums.FirewallOperation oStatus = Base.cEnums.FirewallOperation.ALL)
        {
            List<FirewallLogEntry> _lstFireWallLogView = null;
            DataManager _DatabaseLayer = null;
            try
            {
                _lstFireWallLogView = new List<FirewallLogEntry>();
                _DatabaseLayer = new DataManager();
                _lstFireWallLogView = _DatabaseLayer.GetFirewallLog(oStatus);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetFirewallLog|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
            }
            return _lstFireWallLogView;
        }

        #endregion

        #region FIREWALLCONTROL

        /// <summary>
        /// Returns DataManager's rule list, or the empty list created beforehand when creating the
        /// DataManager or the query throws.
        /// </summary>
        public List<AddressRule> GetAllRules()
        {
            DataManager _DatabaseLayer = null;
            List<AddressRule> _lt_cRuleDetails = null;
            try
            {
                _DatabaseLayer = new DataManager();
                _lt_cRuleDetails = new List<AddressRule>();
                _lt_cRuleDetails = _DatabaseLayer.GetAllRules();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetAllRules|", ex);
            }
            return _lt_cRuleDetails;
        }

        /// <summary>
        /// Empties RegionCatalog.ProcessList in memory before asking DataManager.ClearTable to
        /// clear the chosen table, so the shared list does not keep entries for cleared data.
        /// </summary>
        internal void DeleteFirewallTables(TotalSecurityEngine.Base.cEnums.MainTab oTableName)
        {
            DataManager _DatabaseLayer = null;
            try
            {
                _DatabaseLayer = new DataManager();
                RegionCatalog.ProcessList = new List<cProcessDetails>();
                _DatabaseLayer.ClearTable(oTableName);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetProcessDetails|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
            }
        }

        /// <summary>
        /// Deletes through DataManager.DeleteRuleByAddress with the rule name as the key, returning
        /// its result, or false when it throws.
        /// </summary>
        internal bool DeleteRuleDetails(string sRuleName)
        {
            DataManager _DatabaseLayer = null;
            bool _bReturn = false;
            try
            {
                _DatabaseLayer = new DataManager();
                _bReturn = _DatabaseLayer.DeleteRuleByAddress(sRuleName);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|DeleteRuleDetails|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
            }
            return _bReturn;
        }

        /// <summary>
        /// Saves the allow/deny state and domain for a rule through DataManager.SaveRule; returns
        /// its result, or false on an exception.
        /// </summary>
        internal bool UpdateRuleDetails(string sRuleName, bool isAllowed,string sDomainName)
        {
            DataManager _DatabaseLayer = null;
            bool _bReturn = false;
            try
            {
                _DatabaseLayer = new DataManager();
                _bReturn = _DatabaseLayer.SaveRule(sRuleName, isAllowed,sDomainName);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|UpdateRuleDetails|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
            }
            return _bReturn;
        }

        /// <summary>
        /// Copies exactly five flags from oSetting into a new ProtectionOptions before inserting
        /// it, so no other members of oSetting reach the database; a null oSetting throws on the
        /// first copy and returns false.
        /// </summary>
        internal bool InsertFirewallSetting(ProtectionOptions oSetting)
        {
            DataManager _DatabaseLayer = null;
            ProtectionOptions _cFireWallSetting = null;
            bool _bReturn = false;
            try
            {
                _DatabaseLayer = new DataManager();
                _cFireWallSetting = new ProtectionOptions();
                _cFireWallSetting.IsAllowHTTPS = oSetting.IsAllowHTTPS;
                _cFireWallSetting.IsAddNewProcess = oSetting.IsAddNewProcess;
                _cFireWallSetting.IsAllowLog = oSetting.IsAllowLog;
                _cFireWallSetting.IsNotifyBlocked = oSetting.IsNotifyBlocked;
                _cFireWallSetting.IsBlockURL = oSetting.IsBlockURL;
                if (_DatabaseLayer.InsertSettings(_cFireWallSetting) == true)
                {
                    _bReturn = true;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|InsertFirewallSetting|", ex);
            }
            finally
            {
                _DatabaseLayer = null;
                _cFireWallSetting = null;
            }
            return _bReturn;

        }

        #endregion

        #region STARTUP ITEMS (NEW)

        /// <summary>
        /// Saves startup items to an XML file through the shared RegionCatalog.Serializer; this
        /// store is separate from the startup registry blob that SetStartUpData writes.
        /// </summary>
        public bool SetStartUpItems(List<cStartupItem> lstStartUpItems)
        {
            bool _bReturn = false;
            try
            {
                // A null or empty list returns false before the old file is deleted, so an earlier
                // saved list survives an empty save.
                if (lstStartUpItems == null || lstStartUpItems.Count() <= 0)
                {
                    return _bReturn;
                }
                //Check for previous instances of the startupitems...
                if (System.IO.File.Exists(RegionCatalog.GetStartupItemsPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetStartupItemsPath());
                }
                _bReturn = RegionCatalog.Serializer.SaveObjectToXmlFile<List<cStartupItem>>(lstStartUpItems, RegionCatalog.GetStartupItemsPath(), true);
                _bReturn = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetStartUpItems|", ex);
            }
            return _bReturn;
        }

        /// <summary>
        /// Starts with an empty list and lets LoadObjectFromXml fill it through ref without first
        /// checking that the file exists; if loading throws, the caller gets the list as it stands
        /// after the failed call.
        /// </summary>
        public List<cStartupItem> GetStartUpItems()
        {
            List<cStartupItem> _StartUpItemsResult = new List<cStartupItem>();
            try
            {
                RegionCatalog.Serializer.LoadObjectFromXml<List<cStartupItem>>(ref _StartUpItemsResult, RegionCatalog.GetStartupItemsPath());
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetStartUpItems|", ex);
            }
            return _StartUpItemsResult;
        }

        #endregion

        #region WSC Status
        /// <summary>
        /// A missing file and a file that loads as null both produce the same fixed default status
        /// values, so null comes back only when something throws.
        /// </summary>
        public cWscStatus GetWSCStatusXML()
        {
            cWscStatus _oWscStatus = null;
            DataSerializer _FileManager = null;
            try
            {
                _FileManager = new DataSerializer();
                if (File.Exists(RegionCatalog.GetWscStatusPath()))
                {
                    _FileManager.LoadObjectFromXml<cWscStatus>(ref _oWscStatus, RegionCatalog.GetWscStatusPath());
                    if (_oWscStatus == null) //if access is denied then also we'll get null.
                    {
                        _oWscStatus = new cWscStatus
                        {
                            nDBStatus = 0,
                            nOnAccessStatus = 1,
                            nProtectionUpdateSubStatus = 2,
                            nScanSubStatus = 1,
                            nSettingSubStatus = 2
                        };
                    }
                }
                else
                {
                    _oWscStatus = new cWscStatus
                    {
                        nDBStatus = 0,
                        nOnAccessStatus = 1,
                        nProtectionUpdateSubStatus = 2,
                        nScanSubStatus = 1,
                        nSettingSubStatus = 2
                    };
                }
                _FileManager = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|GetWSCStatusXML|", ex);
            }
            return _oWscStatus;
        }

        /// <summary>
        /// Read-modify-write of the WSC status file: GetWSCStatusXML supplies the current or
        /// default values, the command picks which field nStatus replaces, and the whole object is
        /// saved back with delete-then-save.
        /// </summary>
        public bool SetWSCStatus(ElamCommands.ElamCommand oCommands, int nStatus)
        {
            cWscStatus _oWscStatus = null;
            DataSerializer _FileManager = null;
            bool _bRet = false;
            try
            {
                _FileManager = new DataSerializer();
                // If GetWSCStatusXML returned null after an exception, the first field access
                // below throws and the method returns false.
                _oWscStatus = GetWSCStatusXML();
                switch (oCommands)
                {
                    case ElamCommands.ElamCommand.onaccesscontrol:
                    case ElamCommands.ElamCommand.onaccessstauts:
                        // When the stored on-access status is 3 and the new one is 2, nothing is
                        // changed or written and false is returned; the log line records why.
                        if (_oWscStatus.nOnAccessStatus == 3 && nStatus == 2)
                        {
                            RegionCatalog.Logger.LogInfo("Status expired, then no need to snooze");
                            return false;
                        }
                        // The setting sub-status follows the new on-access value: nStatus 0 gives
                        // 1 and any other value gives 2, so nStatus 1 stores nOnAccessStatus 1 and
                        // nSettingSubStatus 2.
                        _oWscStatus.nSettingSubStatus = (nStatus == 0 ? 1 : 2);
                        _oWscStatus.nOnAccessStatus = nStatus;
                        break;
                    case ElamCommands.ElamCommand.protectionUpdSubStatus:
                        _oWscStatus.nProtectionUpdateSubStatus = nStatus;
                        break;
                    case ElamCommands.ElamCommand.scansubstauts:
                        _oWscStatus.nScanSubStatus = nStatus;
                        break;
                    case ElamCommands.ElamCommand.dbupdstauts:
                        _oWscStatus.nDBStatus = nStatus;
                        break;
                }
                // Commands not listed in the switch change no field, but the file is still
                // rewritten with the current values, which writes the defaults out when no file
                // existed before.
                if (System.IO.File.Exists(RegionCatalog.GetWscStatusPath()))
                {
                    System.IO.File.Delete(RegionCatalog.GetWscStatusPath());
                }
                _FileManager.SaveObjectToXml<cWscStatus>(_oWscStatus, RegionCatalog.GetWscStatusPath());
                _bRet = true;
                _oWscStatus = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("GeneralSettings|SetWSCStatus|", ex);
            }
            finally
            {
                _FileManager = null;
            }
            return _bRet;
        }
        #endregion
    }
}
