/*
 * Holds the data objects for detected, cleaned and ignored scan items, plus a helper for running
 * code on a WPF dispatcher. cInfectedItemData and cOnAccessInfectedItemData each describe one
 * detected item. Their XmlSerializer attributes map stored properties to short element codes, and
 * most of their setters call the inherited OnPropertyChanged. cVirusData and cScanData are small
 * XML records. cCleanInfectedItems and cIgnoredItemsEngine are plain holders with no change
 * notification. InvokeSafely lets any thread run an action on the dispatcher's thread and wait for
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Media.Animation;


using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;
using cemkvsys;

namespace TotalSecurityEngine.Data
{
    [Serializable]
    public static class Extension
    {
        /// <summary>
        /// Runs a on the dispatcher's thread and returns only after it has finished. If the caller
        /// already is that thread (CheckAccess true), a runs inline; otherwise Invoke marshals it
        /// and blocks the caller. Because of that block, the dispatcher thread must not be waiting
        /// on the calling thread at the time. A null d fails at d.CheckAccess with a
        /// NullReferenceException, since an extension call on null still runs the body.
        /// </summary>
        public static void InvokeSafely(this System.Windows.Threading.Dispatcher d, Action a)
        {
            if (d.CheckAccess())
                a();
            else 
                d.Invoke(a);
        }
    }
    #region Classes

    /// <summary>
    /// Records one item's cleaning progress in private fields behind Get/Set methods rather than
    /// properties. [Serializable] binary serialization stores those fields by name, so renaming
    /// them breaks data serialized under the old names. No value is checked, and no change is
    /// announced to bindings.
    /// </summary>
    [Serializable]
    public sealed class cCleanInfectedItems
    {
        private short vFinalStatus;
        private string vFilePath;
        private string vActionToPerformLabel;
        private short vCleaningPercent;

        public cCleanInfectedItems()
        { 
        }


        /// <summary>
        /// The final status is a bare short here, not an enum, and reads 0 until SetFinalStatus is
        /// called.
        /// </summary>
        public short GetFinalStatus()
        {
            return this.vFinalStatus;
        }

        public void SetFinalStatus(short eFinalStatus)
        {
            this.vFinalStatus = eFinalStatus;
        }

        public string GetFilePath()
        {
            return this.vFilePath;
        }

        public void SetFilePath(string FilePath)
        {
            this.vFilePath = FilePath;
        }

        public string GetActionLabel()
        {
            return this.vActionToPerformLabel;
        }

        public void SetActionLabel(string ActionToPerformLabel)
        {
            this.vActionToPerformLabel = ActionToPerformLabel;
        }

        public short GetCleaningPercent()
        {
            return this.vCleaningPercent;
        }

        /// <summary>
        /// Stores any short as given, with no clamp to 0–100, so -5 or 250 are kept as they are.
        /// </summary>
        public void SetCleaningPercent(short CleaningPercent)
        {
            this.vCleaningPercent = CleaningPercent;
        }
    }

    /// <summary>
    /// Plain holder for one entry of an ignore list (its type field is cEnums.eIgnoreListType). It
    /// raises no change notification, so a bound view does not refresh when these values change.
    /// </summary>
    public class cIgnoredItemsEngine
    {
        /// <summary>
        /// oScanItemType and the string sScanItemType are stored separately; assigning one leaves
        /// the other unchanged, so code must write the one it later reads.
        /// </summary>
        public TotalSecurityEngine.Base.cEnums.eIgnoreListType oScanItemType;
        private string vLocation;
        private bool vIsEnable;
        private bool vIsSelected;
        private string vScanItemType;

        public string sLocation
        {
            get
            {
                return this.vLocation;
            }
            set
            {
                this.vLocation = value;
            }
        }

        public bool bIsEnable
        {
            get
            {
                return this.vIsEnable;
            }
            set
            {
                this.vIsEnable = value;
            }
        }

        public bool bIsSelected
        {
            get
            {
                return this.vIsSelected;
            }
            set
            {
                this.vIsSelected = value;
            }
        }

        public string sScanItemType
        {
            get
            {
                return this.vScanItemType;
            }
            set
            {
                this.vScanItemType = value;
            }
        }
    }

    /// <summary>
    /// XmlSerializer writes this as a VirusData element with child elements TRT and VNA. The field
    /// names never appear in the XML, so fields can be renamed freely, but the codes must stay as
    /// they are to read XML written with them.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType(TypeName = "VirusData")]
    public class cVirusData
    {
        [System.Xml.Serialization.XmlElement("TRT")]
        public string nThreatname;
        [System.Xml.Serialization.XmlElement("VNA")]
        public string nVirusLocation;
    }

    /// <summary>
    /// Both fields start initialized, so a new instance has a count of 0 and an empty, non-null
    /// directory list. The XmlElement attribute on the list writes one DTR element per string, with
    /// no wrapping element.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType(TypeName = "ScanData")]
    public class cScanData
    {
        [System.Xml.Serialization.XmlElement("TFC")]
        public long nTotalFileCount = 0;
        [System.Xml.Serialization.XmlElement("DTR")]
        public List<string> nDirecroty = new List<string>();
    }

    /// <summary>
    /// Only properties with an XmlElement attribute get a short code. XmlSerializer also writes the
    /// remaining public read/write properties (FilePathTrim, IsSelected, CleaningPercent and so on)
    /// under their own names, so renaming those changes the XML.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType(TypeName = "InfectedItemData")]
    public class cInfectedItemData : PropertyChanges
    {
        private string vFilePath;
        private string vFilePathTrim;
        private string vInfectedByTrim;
        private cEnums.eInfectedItemStatus vInfectedItemStatus;
        private string vInfectedItemType;
        private cEnums.eActionToPerform vActionPerformed;
        private string vInfectedby;
        private string vMessage;
        private cEnums.eScanAreas vScanAreas;
        private bool vIsSelected;
        private int vCleaningPercent;
        private string vFileName;
        private cEnums.eExtensionType vExtensionType;
        private eActionTakenType vActionToPerformStatic;
        private string vActionToPerformLabel;
        private cEnums.eActionToPerform vFinalStatus;
        private bool vIsEnable;

        /// <summary>
        /// Gives strings the empty value, the status Error, the action NoActionTaken, the area None
        /// and the extension File. FilePathTrim, InfectedByTrim and ActionToPerformLabel stay null,
        /// IsSelected is false, and oFinalStatus and ActionToPerformStatic keep their default
        /// values.
        /// </summary>
        public cInfectedItemData()
        {
            vFilePath = string.Empty;
            vInfectedItemStatus = cEnums.eInfectedItemStatus.Error;
            vInfectedItemType = string.Empty;
            vInfectedby = string.Empty;
            vActionPerformed = cEnums.eActionToPerform.NoActionTaken;
            vMessage = string.Empty;
            vScanAreas = cEnums.eScanAreas.None;
            vCleaningPercent = 0;
            vFileName = string.Empty;
            vExtensionType = cEnums.eExtensionType.File;
            // Set through the property rather than the field, so it also calls
            // OnPropertyChanged("IsEnable"); every item built here starts enabled.
            IsEnable = true;
        }

        /// <summary>
        /// Sets only the seven values given. Unlike the parameterless constructor, it leaves
        /// FileName null, IsEnable false, and ScanArea and oExtensionType at their defaults rather
        /// than None and File, so callers that rely on those must set them afterwards.
        /// </summary>
        public cInfectedItemData(string nFilePath, cEnums.eInfectedItemStatus nItemStatus, string nItemType, cEnums.eActionToPerform nActionToPerform, string nInfectedBy, string nMessage, int nPercent)
        {
            this.vFilePath = nFilePath;
            this.vInfectedItemStatus = nItemStatus;
            this.vInfectedItemType = nItemType;
            this.vInfectedby = nInfectedBy;
            vActionPerformed = nActionToPerform;
            vMessage = nMessage;
            vCleaningPercent = nPercent;
        }

        /// <summary>
        /// FilePath, InfectedItemStatus, InfectedItemType, ActionPerformed and Message assign their
        /// field without calling OnPropertyChanged, so a view bound to them does not see later
        /// changes.
        /// </summary>
        [System.Xml.Serialization.XmlElement("FP")]
        public string FilePath
        {
            get
            {
                return this.vFilePath;
            }
            set
            {
                vFilePath = value;
            }
        }        

        [System.Xml.Serialization.XmlElement("IS")]
        public cEnums.eInfectedItemStatus InfectedItemStatus
        {
            get
            {
                return this.vInfectedItemStatus;
            }
            set
            {
                this.vInfectedItemStatus = value;
            }
        }

        [System.Xml.Serialization.XmlElement("IT")]
        public string InfectedItemType
        {
            get
            {
                return this.vInfectedItemType;
            }
            set
            {
                this.vInfectedItemType = value;
            }
        }

        [System.Xml.Serialization.XmlElement("AP")]
        public cEnums.eActionToPerform ActionPerformed
        {
            get
            {
                return this.vActionPerformed;
            }
            set
            {
                this.vActionPerformed = value;
            }
        }

        [System.Xml.Serialization.XmlElement("MS")]
        public string Message
        {
            get
            {
                return this.vMessage;
            }
            set
            {
                this.vMessage = value;
            }
        }

        /// <summary>
        /// From here on every setter calls OnPropertyChanged with its own property name as a string
        /// literal, so renaming a property means updating that literal too.
        /// </summary>
        [System.Xml.Serialization.XmlElement("IB")]
        public string Infectedby
        {
            get
            {
                return this.vInfectedby;
            }
            set
            {
                this.vInfectedby = value;
                OnPropertyChanged("Infectedby");
            }
        }

        [System.Xml.Serialization.XmlElement("SA")]
        public cEnums.eScanAreas ScanArea
        {
            get
            {
                return this.vScanAreas;
            }
            set
            {
                this.vScanAreas = value;
                OnPropertyChanged("ScanArea");
            }
        }

        /// <summary>
        /// FilePathTrim and InfectedByTrim are stored separately, not derived from FilePath or
        /// Infectedby; setting FilePath leaves FilePathTrim as it was.
        /// </summary>
        public string FilePathTrim
        {
            get
            {
                return this.vFilePathTrim;
            }
            set
            {
                this.vFilePathTrim = value;
                OnPropertyChanged("FilePathTrim");
            }
        }

        public string InfectedByTrim
        {
            get
            {
                return this.vInfectedByTrim;
            }
            set
            {
                this.vInfectedByTrim = value;
                OnPropertyChanged("InfectedByTrim");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.vIsSelected;
            }
            set
            {
                this.vIsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public int CleaningPercent
        {
            get
            {
                return this.vCleaningPercent;
            }
            set
            {
                this.vCleaningPercent = value;
                OnPropertyChanged("CleaningPercent");
            }
        }

        public string FileName
        {
            get
            {
                return this.vFileName;
            }
            set
            {
                this.vFileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public eActionTakenType ActionToPerformStatic
        {
            get
            {
                return this.vActionToPerformStatic;
            }
            set
            {
                this.vActionToPerformStatic = value;
                OnPropertyChanged("ActionToPerformStatic");
            }
        }

        public string ActionToPerformLabel
        {
            get
            {
                return this.vActionToPerformLabel;
            }
            set
            {
                this.vActionToPerformLabel = value;
                OnPropertyChanged("ActionToPerformLabel");
            }
        }

        public cEnums.eExtensionType oExtensionType
        {
            get
            {
                return this.vExtensionType;
            }
            set
            {
                this.vExtensionType = value;
                OnPropertyChanged("oExtensionType");
            }
        }

        /// <summary>
        /// Here oFinalStatus is written under the FS code; the matching property in
        /// cOnAccessInfectedItemData has no code.
        /// </summary>
        [System.Xml.Serialization.XmlElement("FS")]
        public cEnums.eActionToPerform oFinalStatus
        {
            get
            {
                return this.vFinalStatus;
            }
            set
            {
                this.vFinalStatus = value;
                OnPropertyChanged("oFinalStatus");
            }
        }

        /// <summary>
        /// Only this class has IsEnable; cOnAccessInfectedItemData has no counterpart.
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return this.vIsEnable;
            }
            set
            {
                this.vIsEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }
    }

    /// <summary>
    /// Has the same shape and XML codes as cInfectedItemData but is written under the
    /// OnAccessInfectedItemData type name, and it has no IsEnable or InfectedByTrim. Code that
    /// copies between the two must map only the members both share.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType(TypeName = "OnAccessInfectedItemData")]
    public class cOnAccessInfectedItemData : PropertyChanges
    {
        private string vFilePath;
        private string vFilePathTrim;
        private cEnums.eInfectedItemStatus vInfectedItemStatus;
        private string vInfectedItemType;
        private cEnums.eActionToPerform vActionPerformed;
        private string vInfectedby;
        private string vMessage;
        private cEnums.eScanAreas vScanAreas;
        private bool vIsSelected;
        private int vCleaningPercent;
        private string vFileName;
        private cEnums.eExtensionType vExtensionType;
        private eActionTakenType vActionToPerformStatic;
        private string vActionToPerformLabel;
        private cEnums.eActionToPerform vFinalStatus;

        /// <summary>
        /// Sets the same defaults as cInfectedItemData's parameterless constructor, minus IsEnable,
        /// which this class lacks.
        /// </summary>
        public cOnAccessInfectedItemData()
        {            
            vFilePath = string.Empty;
            vInfectedItemStatus = cEnums.eInfectedItemStatus.Error;
            vInfectedItemType = string.Empty;
            vInfectedby = string.Empty;
            vActionPerformed = cEnums.eActionToPerform.NoActionTaken;
            vMessage = string.Empty;
            vScanAreas = cEnums.eScanAreas.None;
            vCleaningPercent = 0;
            vFileName = string.Empty;
            vExtensionType = cEnums.eExtensionType.File;
        }        

        /// <summary>
        /// Like its cInfectedItemData counterpart, sets only the given values: FileName stays null,
        /// and ScanArea and oExtensionType keep their defaults.
        /// </summary>
        public cOnAccessInfectedItemData(string nFilePath, cEnums.eInfectedItemStatus nItemStatus, string nItemType, cEnums.eActionToPerform nActionToPerform, string nInfectedBy, string nMessage, int nPercent)
        {
            this.vFilePath = nFilePath;
            this.vInfectedItemStatus = nItemStatus;
            this.vInfectedItemType = nItemType;
            this.vInfectedby = nInfectedBy;
            vActionPerformed = nActionToPerform;
            vMessage = nMessage;
            vCleaningPercent = nPercent;
        }

        [System.Xml.Serialization.XmlElement("FP")]
        public string FilePath
        {
            get
            {
                return this.vFilePath;
            }
            set
            {
                vFilePath = value;
            }
        }

        [System.Xml.Serialization.XmlElement("IS")]
        public cEnums.eInfectedItemStatus InfectedItemStatus
        {
            get
            {
                return this.vInfectedItemStatus;
            }
            set
            {
                this.vInfectedItemStatus = value;
            }
        }

        [System.Xml.Serialization.XmlElement("IT")]
        public string InfectedItemType
        {
            get
            {
                return this.vInfectedItemType;
            }
            set
            {
                this.vInfectedItemType = value;
            }
        }

        [System.Xml.Serialization.XmlElement("AP")]
        public cEnums.eActionToPerform ActionPerformed
        {
            get
            {
                return this.vActionPerformed;
            }
            set
            {
                this.vActionPerformed = value;
            }
        }

        /// <summary>
        /// Unlike cInfectedItemData.Infectedby, this setter raises no change notification, so a
        /// bound view keeps showing the old value.
        /// </summary>
        [System.Xml.Serialization.XmlElement("IB")]
        public string Infectedby
        {
            get
            {
                return this.vInfectedby;
            }
            set
            {
                this.vInfectedby = value;
            }
        }

        [System.Xml.Serialization.XmlElement("MS")]
        public string Message
        {
            get
            {
                return this.vMessage;
            }
            set
            {
                this.vMessage = value;
            }
        }

        [System.Xml.Serialization.XmlElement("SA")]
        public cEnums.eScanAreas ScanArea
        {
            get
            {
                return this.vScanAreas;
            }
            set
            {
                this.vScanAreas = value;
                OnPropertyChanged("ScanArea");
            }
        }

        public string FilePathTrim
        {
            get
            {
                return this.vFilePathTrim;
            }
            set
            {
                this.vFilePathTrim = value;
                OnPropertyChanged("FilePathTrim");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.vIsSelected;
            }
            set
            {
                this.vIsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public int CleaningPercent
        {
            get
            {
                return this.vCleaningPercent;
            }
            set
            {
                this.vCleaningPercent = value;
                OnPropertyChanged("CleaningPercent");
            }
        }

        public string FileName
        {
            get
            {
                return this.vFileName;
            }
            set
            {
                this.vFileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public eActionTakenType ActionToPerformStatic
        {
            get
            {
                return this.vActionToPerformStatic;
            }
            set
            {
                this.vActionToPerformStatic = value;
                OnPropertyChanged("ActionToPerformStatic");
            }
        }

        public string ActionToPerformLabel
        {
            get
            {
                return this.vActionToPerformLabel;
            }
            set
            {
                this.vActionToPerformLabel = value;
                OnPropertyChanged("ActionToPerformLabel");
            }
        }

        public cEnums.eExtensionType oExtensionType
        {
            get
            {
                return this.vExtensionType;
            }
            set
            {
                this.vExtensionType = value;
                OnPropertyChanged("oExtensionType");
            }
        }

        /// <summary>
        /// Has no XmlElement attribute, so XmlSerializer writes it as an oFinalStatus element, not
        /// under the FS code that cInfectedItemData uses.
        /// </summary>
        public cEnums.eActionToPerform oFinalStatus
        {
            get
            {
                return this.vFinalStatus;
            }
            set
            {
                this.vFinalStatus = value;
                OnPropertyChanged("oFinalStatus");
            }
        }
    }
    #endregion

}
