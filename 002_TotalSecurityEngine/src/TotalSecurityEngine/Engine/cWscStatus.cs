using System;
using System.Security;
using TotalSecurityEngine.Base;

namespace TotalSecurityEngine.Engine
{
    #region Classes
    [Serializable]
    public sealed class cWscStatus
    {
        private int cnm;
        private int cnn;
        private int cno;
        private int cnp;
        private int cnq;
        public cWscStatus()
        { }

        public int nOnAccessStatus
        {
            get
            {
                int nOnAccessStatus = this.cnm;
                return nOnAccessStatus;
            }
            set
            {
                this.cnm = value;
            }
        }

        public int nDBStatus
        {
            get
            {
                int nDBStatus = this.cnn;
                return nDBStatus;
            }
            set
            {
                this.cnn = value;
            }
        }

        public int nScanSubStatus
        {
            get
            {
                int nScanSubStatus = this.cno;
                return nScanSubStatus;
            }
            set
            {
                this.cno = value;
            }
        }

        public int nProtectionUpdateSubStatus
        {
            get
            {
                int nProtectionUpdateSubStatus = this.cnp;
                return nProtectionUpdateSubStatus;
            }
            set
            {
                this.cnp = value;
            }
        }

        public int nSettingSubStatus
        {
            get
            {
                int nSettingSubStatus = this.cnq;
                return nSettingSubStatus;
            }
            set
            {
                this.cnq = value;
            }
        }
    }
    #endregion
}
