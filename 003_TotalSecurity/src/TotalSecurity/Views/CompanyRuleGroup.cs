/*
 * Holds one company's application rules as a bindable group: a company name, selected and expanded
 * flags, and a BindingList of cApplicationList rules. Each property setter stores the value and
 * then raises PropertyChanged under the property's own name, so bound views refresh. Changes
 * inside the list reach listeners through the list's own ListChanged.
 */
using System.ComponentModel;
using TotalSecurityEngine.Base.Firewall;

namespace TotalSecurity.Views
{
    public sealed class CompanyRuleGroup : TotalSecurityEngine.Data.PropertyChanges
    {
        #region Variables
        /// <summary>
        /// BindingList raises ListChanged when rules are added or removed. When cApplicationList
        /// implements INotifyPropertyChanged, it also raises ListChanged when a rule's properties
        /// change.
        /// </summary>
        private BindingList<cApplicationList> _lstAppRule;
        private bool _IsSelected;
        private bool _IsExpanded;
        private string _CompanyName;
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CompanyRuleGroup(string strCompanyName, bool isSelected, bool isExpanded)
        {
            CompanyName = strCompanyName;
            // Created here, so lstAppRule is not null after construction unless a caller later
            // assigns null.
            _lstAppRule = new BindingList<cApplicationList>();
            // These go through the setters, so PropertyChanged is raised during construction,
            // before any outside code can have subscribed.
            IsSelected = isSelected;
            IsExpanded = isExpanded;
        }
        #endregion Constructors

        #region Properties
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }
            set
            {
                _IsExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                _CompanyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
        public BindingList<cApplicationList> lstAppRule
        {
            get
            {
                return _lstAppRule;
            }
            set
            {
                _lstAppRule = value;
                // Replacing the list raises lstAppRule, so bindings move to the new list. Handlers
                // attached to the old list's ListChanged stay on the old list.
                OnPropertyChanged("lstAppRule");
            }
        }
        #endregion Properties
    }
}
