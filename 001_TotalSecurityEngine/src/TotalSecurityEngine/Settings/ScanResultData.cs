/*
 * Gathers what goes into a scan report: product and database versions, scan type and date, threat
 * counts, system information, per-section names and counts, action and cleaning counts, time,
 * status and the list of infected items. XmlSerializer writes it as a ScanResult element and
 * leaves out any string property that is null. Several values come as a string paired with a
 * second member, and their element names do not follow the property names.
 */
using System;
using System.Collections.Generic;
using TotalSecurityEngine.Base;
using System.Xml.Serialization;
using TotalSecurityEngine.Data;

namespace TotalSecurityEngine.Settings
{
    [XmlType("ScanResult")]
    [Serializable()]
    public class ScanResultData
    {

        /// <summary>
        /// The list is created here because XmlSerializer calls this constructor and then adds each
        /// ScanResults element it reads to the existing list.
        /// </summary>
        public ScanResultData()
        {
            this.lstScanResult = new List<TotalSecurityEngine.Data.cInfectedItemData>();
        }

        [XmlElement("Name")]
        public String sAppName { get; set; }

        [XmlElement("Title")]
        public String sTitle { get; set; }

        [XmlElement("Copyright")]
        public String sCopyright { get; set; }

        [XmlElement("ProductDetails")]
        public String sProductDetails { get; set; }

        /// <summary>
        /// The element named ProductVersion belongs to sProductVersion, while the property
        /// ProductVersion is written as AppVersion. DatabaseVersion and ScanType follow the same
        /// swap: sDatabaseVersion and sScanType take those element names, and the properties
        /// DatabaseVersion and ScanType are written as DBVersion and SType.
        /// </summary>
        [XmlElement("ProductVersion")]
        public String sProductVersion { get; set; }

        [XmlElement("DatabaseVersion")]
        public String sDatabaseVersion { get; set; }

        [XmlElement("ScanType")]
        public String sScanType { get; set; }

        [XmlElement("ScanDate")]
        public String sLastScanDate { get; set; }

        [XmlElement("ThreatFound")]
        public String sTotalThreatFound { get; set; }

        [XmlElement("AppVersion")]
        public String ProductVersion { get; set; }

        [XmlElement("DBVersion")]
        public String DatabaseVersion { get; set; }

        [XmlElement("ScanDateTime")]
        public String ScanDateTime { get; set; }

        [XmlElement("SType")]
        public String ScanType { get; set; }

        /// <summary>
        /// Int32 counts such as TotalCount always appear in the output, as 0 when unset, unlike
        /// null strings.
        /// </summary>
        [XmlElement("Count")]
        public Int32 TotalCount { get; set; }

        [XmlElement("SystemInformation")]
        public String sSystemInformation { get; set; }

        [XmlElement("OperationSystem")]
        public String OperationSystem { get; set; }

        [XmlElement("ComputerName")]
        public String ComputerName { get; set; }

        [XmlElement("Board")]
        public String BoardMaker { get; set; }

        [XmlElement("ProcessorName")]
        public String ProcessorName { get; set; }

        [XmlElement("PhysicalMemory")]
        public String PhysicalMemory { get; set; }

        [XmlElement("CardInfo")]
        public String GraphicsCardInfo { get; set; }


        [XmlElement("ColMalwareName")]
        public String ColMalwareName { get; set; }

        [XmlElement("ColSection")]
        public String ColSection { get; set; }

        [XmlElement("ColMd5")]
        public String ColMd5 { get; set; }

        [XmlElement("ColAction")]
        public String ColAction { get; set; }

        [XmlElement("ColLocation")]
        public String ColLocation { get; set; }

        [XmlElement("FFCN")]
        public String sFileFolderCoockies { get; set; }

        [XmlElement("SMN")]
        public String sSystemMemory { get; set; }

        [XmlElement("SN")]
        public String sStartup { get; set; }

        [XmlElement("FFC")]
        public Int32 FileFolderCoockiesCount { get; set; }

        [XmlElement("SMC")]
        public Int32 SystemMemoryCount { get; set; }

        [XmlElement("SC")]
        public Int32 StartupCount { get; set; }

        [XmlElement("APERFORM")]
        public String ActionPerformed { get; set; }

        [XmlElement("CNT")]
        public Int32 CleanCount { get; set; }

        /// <summary>
        /// sTimeElasped and TimeElasped are separate strings, written as TimeElasped and TE. In the
        /// same way, sObjectScanned is a string under ObjectScanned, while ObjectScanned is an
        /// Int32 under STEM.
        /// </summary>
        [XmlElement("TimeElasped")]
        public String sTimeElasped { get; set; }

        [XmlElement("TE")]
        public string TimeElasped { get; set; }

        [XmlElement("ObjectScanned")]
        public String sObjectScanned { get; set; }

        [XmlElement("STEM")]
        public Int32 ObjectScanned { get; set; }

        [XmlElement("SS")]
        public String sScanStatus { get; set; }

        [XmlElement("SSV")]
        public string ScanStatus { get; set; }


        /// <summary>
        /// XmlElement on a list makes each item its own ScanResults element with no wrapper, so ten
        /// items produce ten sibling ScanResults elements.
        /// </summary>
        [XmlElement("ScanResults")]
        public List<TotalSecurityEngine.Data.cInfectedItemData> lstScanResult { get; set; }
    }
}
