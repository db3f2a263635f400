/*
 * Holds five integer status codes (on-access, database, scan, protection update and settings) with
 * no meaning attached in this class; each starts at 0 and any int is accepted. As a [Serializable]
 * type with private fields, binary serialization stores them under their field names, so those
 * names must stay fixed for saved data to load.
 */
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
                return this.cnm;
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
                return this.cnn;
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
                return this.cno;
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
                return this.cnp;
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
                return this.cnq;
            }
            set
            {
                this.cnq = value;
            }
        }
    }
    #endregion
}
