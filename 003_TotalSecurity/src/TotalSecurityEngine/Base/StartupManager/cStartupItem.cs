/*
 * A serializable record of one startup entry. The constructor gives it a fresh id and empty
 * strings, so readers never see null text unless a caller assigns one. Only StartupType and
 * IconBase64 pass their property name to iwv when set. Every other member is an auto-property with
 * no notification.
 */
using System;
using TotalSecurityEngine.Data;

namespace TotalSecurityEngine.Base.StartupManager
{
    [Serializable]
    public class cStartupItem : PropertyChanges
    {
        private cEnumsAll.eStartupType _StartupType;
        private string _IconBase64;

        public cStartupItem()
        {
            // Guid.ToString() uses the dashed 36-character form. Removing the four dashes leaves
            // 32 hex characters.
            sGuid = Guid.NewGuid().ToString().Replace("-", "");
            ScanStatus = cEnumsAll.eScanStatus.None;
            // This assignment goes through the property setter, so iwv runs during construction.
            StartupType = cEnumsAll.eStartupType.None;
            isDupilcate = false;
            // Flags start false and enums start at None until a scanner fills them in.
            ItemEnabled = false;
            Name = "";
            DisplayName = "";
            Location = "";
            Path = "";
            User = "";
            DirPath = "";
            FileName = "";
            Company = "";
            // Also goes through the notifying setter, like StartupType above.
            IconBase64 = "";
            Desc = "";
            Args = "";
            ValueName = "";
            DisplayIconPath = "";
            this.sSafeUnsafe = "";

        }

        public string sGuid { get; set; }
        public string Name
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public string DirPath
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }

        public cEnumsAll.eScanStatus ScanStatus { get; set; }
        public string Company
        {
            get;
            set;
        }

        public string Desc
        {
            get;
            set;
        }

        public cEnumsAll.eStartupType StartupType
        {
            get { return this._StartupType; }
            set
            {
                this._StartupType = value;
                // Called on every assignment, including one that does not change the value.
                iwv("StartupType");
            }
        }

        public string Args
        {
            get;
            set;
        }

        public bool ItemEnabled
        {
            get;
            set;
        }

        public string IconBase64
        {
            get { return this._IconBase64; }
            set
            {
                this._IconBase64 = value;
                iwv("IconBase64");
            }
        }

        public string ValueName
        {
            get;
            set;
        }

        public bool isDupilcate { get; set; }

        public string DisplayIconPath
        {
            get;
            set;
        }

        public string sSafeUnsafe { get; set; }
    }
}
