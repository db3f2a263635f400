using System;
using TotalSecurityEngine.Data;

namespace TotalSecurityEngine.Base.Firewall
{
    [Serializable]
    public sealed class cApplicationList : PropertyChanges
    {
        private string _IconBase64;
        public cApplicationList()
        {

        }

        public string Name { get; set; }
        public string IconBase64
        {
            get { return this._IconBase64; }
            set
            {
                this._IconBase64 = value;
                OnPropertyChanged("IconBase64");
            }
        }
        public string Desc { get; set; }
        public bool IsAllowed { get; set; }
    }
}
