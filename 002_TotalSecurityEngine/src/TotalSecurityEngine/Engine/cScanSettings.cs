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


        public string sLocation
        {
            get
            {
                string Location = this.cna;
                return Location;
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
                bool IsSelected = this.cnb;
                return IsSelected;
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
                bool IsEnable = this.cnc;
                return IsEnable;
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
                string FullLocation = this.cnd;
                return FullLocation;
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
                cEnums.eScanAreas eScanAreas = this.cne;
                return eScanAreas;
            }
            set
            {
                this.cne = value;
            }
        }

        public bool IsSected
        {
            get
            {
                bool IsSelected = this.cnf;
                return IsSelected;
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
                cEnums.eScanCategory eScanType = this.cng;
                return eScanType;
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
                List<cLocations> QuickScanLocations = this.cnh;
                return QuickScanLocations;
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
                List<cLocations> DeepScanLocations = this.cni;
                return DeepScanLocations;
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
                List<cLocations> CustomScanLocations = this.cnj;
                return CustomScanLocations;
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
                List<cScanArea> AllScanArea = this.cnk;
                return AllScanArea;
            }
            set
            {
                this.cnk = value;
            }
        }

        public bool IsSettingChangeByUser
        {
            get
            {
                bool IsSettingChangeByUser = this.cnl;
                return IsSettingChangeByUser;
            }
            set
            {
                this.cnl = value;
            }
        }
    }
    #endregion
}
