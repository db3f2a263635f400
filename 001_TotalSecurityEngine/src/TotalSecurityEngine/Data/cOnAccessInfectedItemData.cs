/*
 * Describes one item flagged by on-access scanning: its path, status, type, action taken, what
 * infected it, a message, scan area, cleaning percentage and display state. XmlSerializer writes
 * the first seven properties under the short element names FP, IS, IT, AP, IB, MS and SA. The
 * remaining properties have no attribute, so they are written under their own property names. Only
 * ScanArea and the properties after it raise change notifications through the inherited
 * OnPropertyChanged, each after the new value is stored. The setters for FilePath through Message
 * only store the value.
 */
using System;
using System.Xml.Serialization;
using TotalSecurityEngine.Base;


namespace TotalSecurityEngine.Data
{
    /// <summary>
    /// Renaming this type name or any XmlElement name changes the XML shape, so those members would
    /// keep their constructor defaults when XML written under the old names is read.
    /// </summary>
    [XmlType(TypeName = "OnAccessInfectedItemData")]
    [Serializable()]
    public class cOnAccessInfectedItemData : PropertyChanges
    {
        string vFilePath;
        /// <summary>
        /// Neither constructor sets vFilePathTrim, so it stays null until FilePathTrim is assigned.
        /// </summary>
        string vFilePathTrim;
        cEnums.eInfectedItemStatus vInfectedItemStatus;
        string vInfectedItemType;
        cEnums.eActionToPerform vActionPerformed;
        string vInfectedby;
        string vMessage;
        cEnums.eScanAreas vScanAreas;
        Boolean vIsSelected;
        int vCleaningPercent;
        string vFileName;
        cEnums.eExtensionType vExtensionType;

        /// <summary>
        /// Both constructors leave vActionToPerformStatic and vFinalStatus at their enum's zero
        /// value.
        /// </summary>
        eActionTakenType vActionToPerformStatic;
        string vActionToPerformLabel;
        cEnums.eActionToPerform vFinalStatus;

        /// <summary>
        /// XmlSerializer calls this parameterless constructor, so these defaults remain for any
        /// element missing from the XML: status Error, action NoActionTaken, area None, extension
        /// File and empty strings.
        /// </summary>
        public cOnAccessInfectedItemData()
        {
            vFilePath = string.Empty;
            vInfectedItemStatus = cEnums.eInfectedItemStatus.Error;
            vInfectedItemType = string.Empty;
            vInfectedby = string.Empty;
            vActionPerformed = cEnums.eActionToPerform.NoActionTaken;
            vMessage = string.Empty;
            vScanAreas = TotalSecurityEngine.Base.cEnums.eScanAreas.None;
            vCleaningPercent = 0;
            vFileName = string.Empty;
            vExtensionType = cEnums.eExtensionType.File;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves FileName null and ScanArea and
        /// oExtensionType at their enum's zero value. nPercent is stored as given, with no range
        /// check.
        /// </summary>
        public cOnAccessInfectedItemData(string nFilePath, cEnums.eInfectedItemStatus nItemStatus, string nItemType, cEnums.eActionToPerform nActionToPerform, string nInfectedBy, string nMessage, int nPercent)
        {
            vFilePath = nFilePath;
            vInfectedItemStatus = nItemStatus;
            vInfectedItemType = nItemType;
            vInfectedby = nInfectedBy;
            vActionPerformed = nActionToPerform;
            vMessage = nMessage;
            vCleaningPercent = nPercent;
        }
        /// <summary>
        /// The setters from here through Message raise no change notification.
        /// </summary>
        [XmlElement("FP")]
        public string FilePath
        {
            get
            {
                return vFilePath;
            }
            set
            {
                vFilePath = value;
            }
        }
        [XmlElement("IS")]
        public cEnums.eInfectedItemStatus InfectedItemStatus
        {
            get
            {
                return vInfectedItemStatus;
            }
            set
            {
                vInfectedItemStatus = value;
            }
        }
        [XmlElement("IT")]
        public string InfectedItemType
        {
            get
            {
                return vInfectedItemType;
            }
            set
            {
                vInfectedItemType = value;
            }
        }
        [XmlElement("AP")]
        public cEnums.eActionToPerform ActionPerformed
        {
            get
            {
                return vActionPerformed;
            }
            set
            {
                vActionPerformed = value;
            }
        }
        [XmlElement("IB")]
        public string Infectedby
        {
            get
            {
                return vInfectedby;
            }
            set
            {
                vInfectedby = value;
            }
        }
        [XmlElement("MS")]
        public string Message
        {
            get
            {
                return vMessage;
            }
            set
            {
                vMessage = value;
            }
        }
        [XmlElement("SA")]
        public cEnums.eScanAreas ScanArea
        {
            get
            {
                return vScanAreas;
            }
            set
            {
                vScanAreas = value;
                // The string must match the property name exactly; if ScanArea is renamed without
                // this string, listeners watch a name that is never raised.
                this.OnPropertyChanged("ScanArea");
            }
        }
        /// <summary>
        /// Without an XmlElement attribute, XmlSerializer still writes this property and the ones
        /// after it, under their own names such as FilePathTrim.
        /// </summary>
        public string FilePathTrim
        {
            get
            {
                return vFilePathTrim;
            }
            set
            {
                vFilePathTrim = value;
                this.OnPropertyChanged("FilePathTrim");
            }
        }

        public Boolean IsSelected
        {
            get
            {
                return vIsSelected;
            }
            set
            {
                vIsSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public int CleaningPercent
        {
            get
            {
                return vCleaningPercent;
            }
            set
            {
                vCleaningPercent = value;
                this.OnPropertyChanged("CleaningPercent");
            }
        }

        public string FileName
        {
            get
            {
                return vFileName;
            }
            set
            {
                vFileName = value;
                this.OnPropertyChanged("FileName");
            }
        }

        public eActionTakenType ActionToPerformStatic
        {
            get
            {
                return vActionToPerformStatic;
            }
            set
            {
                vActionToPerformStatic = value;
                this.OnPropertyChanged("ActionToPerformStatic");
            }
        }

        public string ActionToPerformLabel
        {
            get
            {
                return vActionToPerformLabel;
            }
            set
            {
                vActionToPerformLabel = value;
                this.OnPropertyChanged("ActionToPerformLabel");
            }
        }

        /// <summary>
        /// The o-prefixed name is both the XML element name and the notification string, so a
        /// rename changes both.
        /// </summary>
        public cEnums.eExtensionType oExtensionType
        {
            get
            {
                return vExtensionType;
            }
            set
            {
                vExtensionType = value;
                this.OnPropertyChanged("oExtensionType");

            }
        }

        public cEnums.eActionToPerform oFinalStatus
        {
            get
            {
                return vFinalStatus;
            }
            set
            {
                vFinalStatus = value;
                this.OnPropertyChanged("oFinalStatus");

            }
        }
    }
}
