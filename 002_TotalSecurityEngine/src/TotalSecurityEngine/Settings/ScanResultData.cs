/*
 * Holds one scan report as a flat set of text and count values plus a list of cInfectedItemData
 * entries, shaped for XmlSerializer: the class maps to an XML type named ScanResult and each
 * property to a named child element. Nothing here computes or checks values; callers fill the
 * properties and the serializer reads them back. Several values appear twice under different
 * element names with separate backing fields, so each copy must be set on its own.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using TotalSecurityEngine.Data;

namespace TotalSecurityEngine.Settings
{
    /// <summary>
    /// XmlType names the type ScanResult in the XML, while Serializable separately allows runtime
    /// serialization of the private fields, which does not use these XML names.
    /// </summary>
    [XmlType("ScanResult")]
    [Serializable()]
    public class ScanResultData
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one also starts the result
        /// list empty rather than null, so callers can add entries straight away.
        /// </summary>
        public ScanResultData()
        {
            lstScanResult = new List<cInfectedItemData>();
        }

        private string strAppName;
        /// <summary>
        /// The element names, not the property names, form the stored format: renaming a property
        /// leaves saved XML readable, but changing an XmlElement string stops older files from
        /// filling that property.
        /// </summary>
        [XmlElement("Name")]
        public string sAppName
        {
            get { return strAppName;}
            set { strAppName=value;}

        }

        private string strTitle;
        [XmlElement("Title")]
        public string sTitle
        {
            get { return strTitle; }
            set { strTitle = value; }

        }

        private string strCopyright;
        [XmlElement("Copyright")]
        public string sCopyright
        {
            get { return strCopyright; }
            set { strCopyright = value; }

        }

        private string strProductDetails;
        [XmlElement("ProductDetails")]
        public string sProductDetails
        {
            get { return strProductDetails; }
            set { strProductDetails = value; }

        }

        /// <summary>
        /// Stored under ProductVersion, while the property named ProductVersion further down is
        /// stored under AppVersion; the two have separate fields and nothing keeps them equal.
        /// </summary>
        private string strVersion;
        [XmlElement("ProductVersion")]
        public string sProductVersion
        {
            get { return strVersion; }
            set { strVersion = value; }

        }

        /// <summary>
        /// Independent of the DatabaseVersion property, which writes a DBVersion element from its
        /// own field.
        /// </summary>
        private string strDatabaseVersion;
        [XmlElement("DatabaseVersion")]
        public string sDatabaseVersion
        {
            get { return strDatabaseVersion; }
            set { strDatabaseVersion = value; }

        }

        /// <summary>
        /// Distinct from the ScanType property, which writes an SType element from another field.
        /// </summary>
        private string strScanType;
        [XmlElement("ScanType")]
        public string sScanType
        {
            get { return strScanType; }
            set { strScanType = value; }

        }

        /// <summary>
        /// Kept as text, so no date format is enforced here; whatever string the caller sets is
        /// written back unchanged, and ScanDateTime uses a separate field.
        /// </summary>
        private string strLastScanDate;
        [XmlElement("ScanDate")]
        public string sLastScanDate
        {
            get { return strLastScanDate; }
            set { strLastScanDate = value; }

        }

        /// <summary>
        /// A string, unlike the int counts below, so it can carry any text and is never summed or
        /// checked against the length of the result list.
        /// </summary>
        private string strTotalThreatFound;
        [XmlElement("ThreatFound")]
        public string sTotalThreatFound
        {
            get { return strTotalThreatFound; }
            set { strTotalThreatFound = value; }

        }

        private string strVersions;
        [XmlElement("AppVersion")]
        public string ProductVersion
        {
            get { return strVersions; }
            set { strVersions = value; }

        }

        private string strDatabaseVersions;
        [XmlElement("DBVersion")]
        public string DatabaseVersion
        {
            get { return strDatabaseVersions; }
            set { strDatabaseVersions = value; }

        }

        private string strScanDateTime;
        [XmlElement("ScanDateTime")]
        public string ScanDateTime
        {
            get { return strScanDateTime; }
            set { strScanDateTime = value; }

        }

        private string strScanType1;
        [XmlElement("SType")]
        public string ScanType
        {
            get { return strScanType1; }
            set { strScanType1 = value; }

        }

        /// <summary>
        /// Ints are always written, and appear as 0 when never set; null strings are instead left
        /// out of the XML.
        /// </summary>
        private int intCount;
        [XmlElement("Count")]
        public int TotalCount
        {
            get { return intCount; }
            set { intCount = value; }

        }

        private string strSystemInformation;
        [XmlElement("SystemInformation")]
        public string sSystemInformation
        {
            get { return strSystemInformation; }
            set { strSystemInformation = value; }

        }

        private string strOperationSystem;
        [XmlElement("OperationSystem")]
        public string OperationSystem
        {
            get { return strOperationSystem; }
            set { strOperationSystem = value; }

        }

        private string strComputerName;
        [XmlElement("ComputerName")]
        public string ComputerName
        {
            get { return strComputerName; }
            set { strComputerName = value; }

        }

        private string strBoardMaker;
        [XmlElement("Board")]
        public string BoardMaker
        {
            get { return strBoardMaker; }
            set { strBoardMaker = value; }

        }

        private string strProcessorName;
        [XmlElement("ProcessorName")]
        public string ProcessorName
        {
            get { return strProcessorName; }
            set { strProcessorName = value; }

        }

        private string strPhysicalMemory;
        [XmlElement("PhysicalMemory")]
        public string PhysicalMemory
        {
            get { return strPhysicalMemory; }
            set { strPhysicalMemory = value; }

        }

        private string strGraphicsCardInfo;
        [XmlElement("CardInfo")]
        public string GraphicsCardInfo
        {
            get { return strGraphicsCardInfo; }
            set { strGraphicsCardInfo = value; }

        }

        private string strColMalwareName;
        [XmlElement("ColMalwareName")]
        public string ColMalwareName
        {
            get { return strColMalwareName; }
            set { strColMalwareName = value; }

        }

        private string strColSection;
        [XmlElement("ColSection")]
        public string ColSection
        {
            get { return strColSection; }
            set { strColSection = value; }

        }

        private string strColMd5;
        [XmlElement("ColMd5")]
        public string ColMd5
        {
            get { return strColMd5; }
            set { strColMd5 = value; }

        }

        private string strColAction;
        [XmlElement("ColAction")]
        public string ColAction
        {
            get { return strColAction; }
            set { strColAction = value; }

        }

        private string strColLocation;
        [XmlElement("ColLocation")]
        public string ColLocation
        {
            get { return strColLocation; }
            set { strColLocation = value; }

        }

        /// <summary>
        /// The element names from here on are short codes. Keep them exactly as written, because
        /// reading saved reports matches them character for character.
        /// </summary>
        private string strFFC;
        [XmlElement("FFCN")]
        public string sFileFolderCoockies
        {
            get { return strFFC; }
            set { strFFC = value; }

        }

        private string strSM;
        [XmlElement("SMN")]
        public string sSystemMemory
        {
            get { return strSM; }
            set { strSM = value; }

        }

        private string strStartup;
        [XmlElement("SN")]
        public string sStartup
        {
            get { return strStartup; }
            set { strStartup = value; }

        }

        /// <summary>
        /// Not tied to the result list or to the string above; the caller must set each count
        /// itself.
        /// </summary>
        private int intFileFolderCoockiesCount;
        [XmlElement("FFC")]
        public int FileFolderCoockiesCount
        {
            get { return intFileFolderCoockiesCount; }
            set { intFileFolderCoockiesCount = value; }

        }

        private int intSystemMemoryCount;
        [XmlElement("SMC")]
        public int SystemMemoryCount
        {
            get { return intSystemMemoryCount; }
            set { intSystemMemoryCount = value; }

        }

        private int intStartupCount;
        [XmlElement("SC")]
        public int StartupCount
        {
            get { return intStartupCount; }
            set { intStartupCount = value; }

        }

        private string strActionPerformed;
        [XmlElement("APERFORM")]
        public string ActionPerformed
        {
            get { return strActionPerformed; }
            set { strActionPerformed = value; }

        }

        private int intCleanCount;
        [XmlElement("CNT")]
        public int CleanCount
        {
            get { return intCleanCount; }
            set { intCleanCount = value; }

        }

        /// <summary>
        /// Two elapsed-time strings with separate fields: TimeElasped holds this one and TE holds
        /// the next.
        /// </summary>
        private string strTimeElaspedDes;
        [XmlElement("TimeElasped")]
        public string sTimeElasped
        {
            get { return strTimeElaspedDes; }
            set { strTimeElaspedDes = value; }

        }

        private string strTimeElasped;
        [XmlElement("TE")]
        public string TimeElasped
        {
            get { return strTimeElasped; }
            set { strTimeElasped = value; }

        }

        /// <summary>
        /// Text counterpart of the int ObjectScanned (element STEM); nothing converts between them.
        /// </summary>
        private string strObjectScanned;
        [XmlElement("ObjectScanned")]
        public string sObjectScanned
        {
            get { return strObjectScanned; }
            set { strObjectScanned = value; }

        }

        private int intObjectScanned;
        [XmlElement("STEM")]
        public int ObjectScanned
        {
            get { return intObjectScanned; }
            set { intObjectScanned = value; }

        }

        /// <summary>
        /// Likewise separate from ScanStatus, which is written under SSV.
        /// </summary>
        private string strScanStatus;
        [XmlElement("SS")]
        public string sScanStatus
        {
            get { return strScanStatus; }
            set { strScanStatus = value; }

        }

        private string strScanStatus1;
        [XmlElement("SSV")]
        public string ScanStatus
        {
            get { return strScanStatus1; }
            set { strScanStatus1 = value; }

        }

        private List<cInfectedItemData> lstInfected;
        /// <summary>
        /// XmlElement on a list writes each cInfectedItemData as its own ScanResults element
        /// directly inside ScanResult, with no wrapping element; an empty or null list writes none.
        /// </summary>
        [XmlElement("ScanResults")]
        public List<cInfectedItemData> lstScanResult
        {
            // The setter can replace the list with null, which undoes the empty list the
            // constructor starts with.
            get { return lstInfected; }
            set { lstInfected = value; }

        }
    }
}
