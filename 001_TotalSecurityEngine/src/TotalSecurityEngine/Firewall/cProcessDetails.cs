/*
 * Holds what the firewall shows about one process: its ID, process and product names, icon, file
 * path and two allow flags. Every setter stores the value first and then raises OnPropertyChanged
 * with its own property name, so listeners read the new value. Nothing is validated, so null
 * strings and any integer ID are accepted.
 */
using System;
using System.Data.SQLite;
using System.Timers;
using System.Xaml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Updator;
using TotalSecurityEngine.IPC;

namespace TotalSecurityEngine.Firewall
{
    [Serializable()]
    public sealed class cProcessDetails : PropertyChanges
    {
        private int _nProcessID;
        private string _sProcessName;
        private string _sProductName;
        private string _sIcon;
        private string _sFilePath;
        /// <summary>
        /// IsAllowed and IsAllowedbyUser are independent fields. Both start false, and setting one
        /// never changes the other.
        /// </summary>
        private bool _IsAllowed;
        private bool _IsAllowedbyUser;

        /// <summary>
        /// Each notification string here matches its property name character for character, so a
        /// rename must update both.
        /// </summary>
        public int nProcessID
        {
            get { return this._nProcessID; }
            set { _nProcessID = value; this.OnPropertyChanged("nProcessID"); }
        }
        public string sProcessName
        {
            get { return this._sProcessName; }
            set { _sProcessName = value; this.OnPropertyChanged("sProcessName"); }
        }
        public string sProductName
        {
            get { return this._sProductName; }
            set { _sProductName = value; this.OnPropertyChanged("sProductName"); }
        }
        public string sIcon
        {
            get { return this._sIcon; }
            set { _sIcon = value; this.OnPropertyChanged("sIcon"); }
        }
        public string sFilePath
        {
            get { return this._sFilePath; }
            set { _sFilePath = value; this.OnPropertyChanged("sFilePath"); }
        }
        public bool IsAllowed
        {
            get { return this._IsAllowed; }
            set { _IsAllowed = value; this.OnPropertyChanged("IsAllowed"); }
        }
        public bool IsAllowedbyUser
        {
            get { return this._IsAllowedbyUser; }
            set { _IsAllowedbyUser = value; this.OnPropertyChanged("IsAllowedbyUser"); }
        }
    }
}
