/*
 * Describes one startup entry for display and scanning, with most data kept in auto-properties.
 * Only StartupType and IconBase64 raise PropertyChanged through the PropertyChanges base when set.
 * Bindings to any other property see a new value only when they read it again. The constructor
 * gives each instance a fresh id and empty strings, so no string property starts null.
 */
namespace TotalSecurityEngine.Base.StartupManager
{
    using System;
    using TotalSecurityEngine.Data;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class cStartupItem : PropertyChanges
    {
        // Fields
        private cEnumsAll.eStartupType _StartupType;
        private string _IconBase64;

        // Methods
        public cStartupItem()
        {
            // Guid text with the dashes removed: 32 hexadecimal characters, different for each
            // instance.
            this.sGuid = Guid.NewGuid().ToString().Replace("-", "");
            this.ScanStatus = cEnumsAll.eScanStatus.None;
            // Goes through the notifying setter, so a PropertyChanged for StartupType is already
            // raised during construction, as is one for IconBase64 below.
            this.StartupType = cEnumsAll.eStartupType.None;
            this.isDupilcate = false;
            this.ItemEnabled = false;
            this.Name = "";
            this.DisplayName = "";
            this.Location = "";
            this.Path = "";
            this.User = "";
            this.DirPath = "";
            this.FileName = "";
            this.Company = "";
            this.IconBase64 = "";
            this.Desc = "";
            this.Args = "";
            this.ValueName = "";
            this.DisplayIconPath = "";
            sSafeUnsafe = "";
        }

        // Properties
        public string sGuid { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Location { get; set; }

        public string Path { get; set; }

        public string User { get; set; }

        public string DirPath { get; set; }

        public string FileName { get; set; }

        public cEnumsAll.eScanStatus ScanStatus { get; set; }

        public string Company { get; set; }

        public string Desc { get; set; }

        public cEnumsAll.eStartupType StartupType
        {
            get
            {
                return this._StartupType;
            }
            set
            {
                this._StartupType = value;
                this.OnPropertyChanged("StartupType");
            }
        }

        public string Args { get; set; }

        public bool ItemEnabled { get; set; }

        public string IconBase64
        {
            get
            {
                return this._IconBase64;
            }
            set
            {
                this._IconBase64 = value;
                this.OnPropertyChanged("IconBase64");
            }
        }

        public string ValueName { get; set; }

        public bool isDupilcate { get; set; }

        public string DisplayIconPath { get; set; }

        public string sSafeUnsafe { get; set; }

        public cThreatInfo ThreatInfo
        {
            // Builds a new cThreatInfo on every read with Uid taken from Name, so changes made to
            // the returned object are not kept.
            get { return new cThreatInfo { Uid = this.Name }; }
        }
    }
}
