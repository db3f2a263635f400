using System;
using System.ComponentModel;
using System.Linq;
using TotalSecurityEngine.Base.Firewall;
using TotalSecurityEngine.Firewall;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The firewall screen (FirewallView): the applications the firewall has seen, from the
    /// firewall database, one CompanyRuleGroup per product name.
    /// </summary>
    public sealed class FirewallControlViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        private BindingList<CompanyRuleGroup> _lstCompanyRules = new BindingList<CompanyRuleGroup>();
        private bool _IsRegisteredVersion;
        private bool _IsHitVisableButton;

        public BindingList<CompanyRuleGroup> lstCompanyRules
        {
            get { return _lstCompanyRules; }
            set { _lstCompanyRules = value; OnPropertyChanged("lstCompanyRules"); }
        }

        public bool IsRegisteredVersion
        {
            get { return _IsRegisteredVersion; }
            set { _IsRegisteredVersion = value; OnPropertyChanged("IsRegisteredVersion"); }
        }

        public bool IsHitVisableButton
        {
            get { return _IsHitVisableButton; }
            set { _IsHitVisableButton = value; OnPropertyChanged("IsHitVisableButton"); }
        }

        /// <summary>
        /// Reads the applications from the firewall database (RegionCatalog.ProcessList) and
        /// groups them by product name.
        /// </summary>
        public void LoadApplications()
        {
            try
            {
                RegionCatalog.Settings.GetProcessDetails();
                BindingList<CompanyRuleGroup> groups = new BindingList<CompanyRuleGroup>();
                foreach (IGrouping<string, cProcessDetails> company in RegionCatalog.ProcessList.GroupBy(p => p.sProductName))
                {
                    CompanyRuleGroup group = new CompanyRuleGroup(company.Key, false, false);
                    foreach (cProcessDetails process in company)
                    {
                        group.lstAppRule.Add(new cApplicationList { Name = process.sProcessName, Desc = process.sFilePath, IconBase64 = process.sIcon, IsAllowed = process.IsAllowed });
                    }
                    group.lstAppRule.ListChanged += SaveApplicationRule;
                    groups.Add(group);
                }
                lstCompanyRules = groups;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("FirewallControlViewModel|LoadApplications|", ex);
            }
        }

        /// <summary>
        /// The user allowed or blocked an application (its IsAllowed, bound in the screen): the
        /// choice is saved in the firewall database as the user's, and the service reloads its list.
        /// </summary>
        private void SaveApplicationRule(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged || e.PropertyDescriptor == null || e.PropertyDescriptor.Name != "IsAllowed")
                return;
            try
            {
                cApplicationList app = ((BindingList<cApplicationList>)sender)[e.NewIndex];
                cProcessDetails process = RegionCatalog.ProcessList.FirstOrDefault(p => p.sFilePath == app.Desc);
                if (process != null && new DataManager().UpdateProcessById(app.IsAllowed, process.nProcessID))
                    AppGlobals.Session.LoadProcessRequest();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("FirewallControlViewModel|SaveApplicationRule|", ex);
            }
        }

        /// <summary>
        /// An application the firewall service has just stored (LoadProcessResponse): the list is
        /// read again from the database.
        /// </summary>
        public void LoadProcess(string sProcessPath)
        {
            LoadApplications();
        }
    }
}
