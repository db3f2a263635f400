using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.Upgrader
{
    #region NameSpace    
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Implemention of Total Updater Engine
    /// Upgrade Information from Master 
    /// </summary>
    [Serializable()]
    [XmlType("UPD")]
    public class cUpgrade
    {
        #region Properties      

        /// <summary>
        /// Fields are not written to XML. Element names come from the XmlElement attributes on the
        /// public properties, so fields and properties can be renamed, but the element names must
        /// stay as saved.
        /// </summary>
        private string UpdateUrl; /// URL for which to updates has to be taken from;

        private string _sLocalsavePath;/// Local Path where the file has to be saved

        private string _sMd5Hash; /// MD5 code, to check the particular update has been tampered

        private string _sUpgradeName;/// Upgrade name

        private eUpgradeType _eUpdateType;/// Type of update

        private eDownloadStatus _eStatus; /// Current Status of Update

        private bool _bIsMandtory;   /// Flag to specify that user should be forced for update

        private string _UpdateVersion;  /// Version ot application / file being updated

        private long l_iFileLength; /// Size of the file

        private string _sKey;

        private string _sExeParams;
        #endregion

        #region Constructor
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild each entry, so
        /// removing it stops update lists from loading.
        /// </summary>
        public cUpgrade()
        {

        }
        #endregion

        #region Public Methods      
        /// <summary>
        /// Get/// Set for Update Url
        /// </summary>
        [XmlElement("UpdateUrl")]
        public string UpgradeUrl
        {
            get { return UpdateUrl; }
            set { UpdateUrl = value; }
        }
        /// <summary>
        /// Get/// Set for Local Save path
        /// </summary>
        [XmlElement("LocalSavePath")]
        public string LocalSavePath
        {
            get { return _sLocalsavePath; }
            set { _sLocalsavePath = value; }
        }
        /// <summary>
        /// Get/// Set for Md5 Hash
        /// </summary>
        [XmlElement("Md5Hash")]
        public string Md5Hash
        {
            get { return _sMd5Hash; }
            set { _sMd5Hash = value; }
        }
        /// <summary>
        /// Get/// Set for Upgrade Name
        /// </summary>
        [XmlElement("UpdateName")]
        public string UpgradeName
        {
            get { return _sUpgradeName; }
            set { _sUpgradeName = value; }
        }
        /// <summary>
        /// Get/// Set for Upgrade Type.
        /// </summary>
        [XmlElement("UpdateType")]
        public eUpgradeType UpdateType
        {
            // The enum is written by member name, so renaming an eUpgradeType member makes older
            // files fail to load.
            get { return _eUpdateType; }
            set { _eUpdateType = value; }
        }
        /// <summary>
        /// Get/// Set for Status of Upgrade
        /// </summary>
        [XmlElement("Status")]
        public eDownloadStatus Status
        {
            // Status is saved with the rest, so a loaded entry starts from whatever status was
            // last written.
            get { return _eStatus; }
            set { _eStatus = value; }
        }
        /// <summary>
        /// Get/// Set for Mandatory Upgrade
        /// </summary>
        [XmlElement("IsMandtory")]
        public bool IsMandtory
        {
            // The element stays spelled "IsMandtory". Renaming it makes existing files read back
            // as false, the bool default when the element is missing.
            get { return _bIsMandtory; }
            set { _bIsMandtory = value; }
        }
        /// <summary>
        /// Get/// Set for Upgrade version
        /// </summary>
        [XmlElement("UpdateVersion")]
        public string UpdateVersion
        {
            get { return _UpdateVersion; }
            set { _UpdateVersion = value; }
        }
        /// <summary>
        /// Get/// Set File Length;
        /// </summary>
        [XmlElement("FileLength")]
        public long FileLength
        {
            // Stored as a long, so sizes above int.MaxValue bytes (about 2 GB) still fit.
            get { return l_iFileLength; }
            set { l_iFileLength = value; }
        } 
        /// <summary>
        /// Get/// Set Update Key; 
        /// </summary>
        [XmlElement("Key")]
        public string Key 
        {
            get { return _sKey; }
            set { _sKey = value; }
        }
        /// <summary>
        /// Parameters to be passed to the EXE while launch
        /// </summary>
        [XmlElement("ExeParams",IsNullable=true)]
        public string ExeParams
        {
            // With IsNullable, a null value is written as an empty element marked xsi:nil instead
            // of being left out.
            get { return _sExeParams; }
            set { _sExeParams = value; }
        }
        #endregion

    }/// End Class

    /// <summary>
    /// Model for Upgrade Details
    /// </summary>
    [Serializable()]
    [XmlType("UDETAILS")]
    public class cUpgradeDetails
    {
        /// <summary>
        /// Notification Configure
        /// </summary>
        [XmlElement("NCONFIG")]
        public cNotifyInfo NotifyConfig { get; set; }


        /// <summary>
        /// List of Updates as whole
        /// </summary>
        [XmlElement("NCONF")]
        public List<cUpgrade> LsUpdates { get; set; }


        /// <summary>
        /// Phone Configuration Details
        /// </summary>
        [XmlElement("PHCONFIG")]
        public cPhoneConfig PhoneConfig { get; set; }

        /// <summary>
        /// URL Configuration
        /// </summary>       
        [XmlElement("URLCONF")]
        public cUrlConfig UrlConfig { get; set; }

        /// <summary>
        /// Patching Process
        /// </summary>
        [XmlElement("PATCHING")]
        public cPatching PatchConfig { get; set; }

    }
    /// <summary>
    /// Model for Url Configuration
    /// </summary>
    [Serializable()]
    [XmlType("URLCONF")]
    public class cUrlConfig
    {
        /// <summary>
        /// Satisfies the query or end with url of check
        /// </summary>
        public eUrlType UrlType { get; set; }

        /// <summary>
        /// URL with updates
        /// </summary>
        [XmlElement("url")]
        public string Url { get; set; }

        /// <summary>
        /// Source from which the URL will be loaded up with
        /// </summary>
        public List<string> Sources { get; set; }

    }

    [Serializable]
    [XmlType("VNS")]
    public class cViewNotifySettings
    {
        [XmlElement("Height")]
        public int Height { get; set; }

        [XmlElement("Width")]
        public int Width { get; set; }

        /// <summary>
        /// Written by member name like the other enums, so renaming an eNotifyDisplayStyle member
        /// stops older settings from loading.
        /// </summary>
        [XmlElement("NotifyDisplayStyle")]
        public eNotifyDisplayStyle NotifyDisplayStyle { get; set; }

        [XmlElement("LoadAsPage")]
        public bool LoadAsPage { get; set; }
    }

    /// <summary>
    /// The short names Dtl, TY and FP are what saved whitelist files hold. Changing them makes
    /// existing entries read back empty.
    /// </summary>
    [Serializable()]
    [XmlType("Dtl")]
    public class cWhiteList
    {
        /// <summary>
        /// File Type of Whitelist process
        /// </summary>
        [XmlElement("TY")]
        public eType FType { get; set; }


        /// <summary>
        /// Path of the file to be whitelisted
        /// </summary>
        [XmlElement("FP")]
        public string FilePath { get; set; }
    }
    #endregion    
}/// End NameSpace
