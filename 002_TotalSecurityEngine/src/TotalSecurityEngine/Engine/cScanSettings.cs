/*
 * Describes what a scan covers. cLocations is one path entry with selected and enabled flags,
 * cScanArea pairs a scan area with a selected flag, and cScanSettings gathers separate location
 * lists for quick, deep and custom scans along with the scan category and the area list. All three
 * are [Serializable] and keep their data in private fields, so binary serialization records those
 * field names, and renaming a field breaks data written under the old name. No constructor fills
 * anything in: a new cScanSettings has null lists until they are assigned.
 */
using System;
using System.Collections.Generic;
using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.Engine
{
    #region Classes
    [Serializable]
    public sealed class cLocations
    {
        private string cna;
        private bool cnb;
        private bool cnc;
        private string cnd;

        public cLocations()
        { 
        }


        /// <summary>
        /// sLocation and sFullLocation are stored independently; setting one does not update the
        /// other.
        /// </summary>
        public string sLocation
        {
            get
            {
                return this.cna;
            }
            set
            {
                this.cna = value;
            }
        }

        public bool bIsSelected
        {
            get
            {
                return this.cnb;
            }
            set
            {
                this.cnb = value;
            }
        }

        public bool bIsEnable
        {
            get
            {
                return this.cnc;
            }
            set
            {
                this.cnc = value;
            }
        }

        public string sFullLocation
        {
            get
            {
                return this.cnd;
            }
            set
            {
                this.cnd = value;
            }
        }
    }

    [Serializable]
    public sealed class cScanArea
    {
        private cEnums.eScanAreas cne;
        private bool cnf;

        public cScanArea()
        { 
        }

        public cEnums.eScanAreas ScanSection
        {
            get
            {
                return this.cne;
            }
            set
            {
                this.cne = value;
            }
        }

        /// <summary>
        /// IsSected starts false, so a new area is unselected until set.
        /// </summary>
        public bool IsSected
        {
            get
            {
                return this.cnf;
            }
            set
            {
                this.cnf = value;
            }
        }
    }

    [Serializable]
    public sealed class cScanSettings
    {

        private cEnums.eScanCategory cng;
        private List<cLocations> cnh;
        private List<cLocations> cni;
        private List<cLocations> cnj;
        private List<cScanArea> cnk;
        private bool cnl;

        public cScanSettings()
        { }

        public cEnums.eScanCategory ScanType
        {
            get
            {
                return this.cng;
            }
            set
            {
                this.cng = value;
            }
        }

        public List<cLocations> QuickScanLocations
        {
            get
            {
                return this.cnh;
            }
            set
            {
                this.cnh = value;
            }
        }

        public List<cLocations> DeepScanLocations
        {
            get
            {
                return this.cni;
            }
            set
            {
                this.cni = value;
            }
        }

        public List<cLocations> CustomScanLocations
        {
            get
            {
                return this.cnj;
            }
            set
            {
                this.cnj = value;
            }
        }

        public List<cScanArea> AllScanArea
        {
            get
            {
                return this.cnk;
            }
            set
            {
                this.cnk = value;
            }
        }

        /// <summary>
        /// Only stored here: nothing in this class sets it when ScanType or the lists change, so
        /// the code that edits settings on the user's behalf must set it itself.
        /// </summary>
        public bool IsSettingChangeByUser
        {
            get
            {
                return this.cnl;
            }
            set
            {
                this.cnl = value;
            }
        }
    }
    #endregion
}
