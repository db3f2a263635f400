/*
 * Holds one process's ID, names, icon, file path and two allow flags as a serializable object.
 * Each setter reports its change by name through the inherited OnPropertyChanged.
 */
using System;

namespace TotalSecurityEngine.Firewall
{
    [Serializable]
    public sealed class cProcessDetails : Data.PropertyChanges
    {
        private int _nProcessID;
        private string _sProcessName;
        private string _sProductName;
        private string _sIcon;
        private string _sFilePath;
        private bool _IsAllowed;
        private bool _IsAllowedbyUser;
        /// <summary>
        /// Each setter stores the value and then calls OnPropertyChanged, even when the new value
        /// equals the old one. The string passed is the property's own name, so renaming a property
        /// means changing that literal too.
        /// </summary>
        public int nProcessID { get { int _tmp = _nProcessID; return _tmp; } set { _nProcessID = value; OnPropertyChanged("nProcessID"); } }
        public string sProcessName { get { string _tmp = _sProcessName; return _tmp; } set { _sProcessName = value; OnPropertyChanged("sProcessName"); } }
        public string sProductName { get { string _tmp = _sProductName; return _tmp; } set { _sProductName = value; OnPropertyChanged("sProductName"); } }
        public string sIcon { get { string _tmp = _sIcon; return _tmp; } set { _sIcon = value; OnPropertyChanged("sIcon"); } }
        public string sFilePath { get { string _tmp = _sFilePath; return _tmp; } set { _sFilePath = value; OnPropertyChanged("sFilePath"); } }
        public bool IsAllowed { get { bool _tmp = _IsAllowed; return _tmp; } set { _IsAllowed = value; OnPropertyChanged("IsAllowed"); } }
        public bool IsAllowedbyUser { get { bool _tmp = _IsAllowedbyUser; return _tmp; } set { _IsAllowedbyUser = value; OnPropertyChanged("IsAllowedbyUser"); } }

        public cProcessDetails()
        {

        }

    }
}
