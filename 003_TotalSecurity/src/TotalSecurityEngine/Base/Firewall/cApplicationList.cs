/*
 * A serializable firewall entry for one application, holding its name, description, base64 icon
 * and allow flag. Setting IconBase64 or IsAllowed raises a change notification through
 * PropertyChanges, so bound views refresh. Name and Desc are auto-properties and raise nothing.
 */
using System;
using TotalSecurityEngine.Data;

namespace TotalSecurityEngine.Base.Firewall
{
    [Serializable]
    public sealed class cApplicationList : PropertyChanges
    {
        private string _IconBase64;
        private bool _IsAllowed;
        public cApplicationList()
        {

        }

        public string Name { get; set; }
        public string IconBase64
        {
            get { return this._IconBase64; }
            set
            {
                // Every assignment notifies, even when the value is unchanged.
                this._IconBase64 = value;
                OnPropertyChanged("IconBase64");
            }
        }
        public string Desc { get; set; }
        /// <summary>Raises a change, so the screen's rule list (CompanyRuleGroup.lstAppRule) reports the user's allow or block.</summary>
        public bool IsAllowed
        {
            get { return this._IsAllowed; }
            set
            {
                this._IsAllowed = value;
                OnPropertyChanged("IsAllowed");
            }
        }
    }
}
