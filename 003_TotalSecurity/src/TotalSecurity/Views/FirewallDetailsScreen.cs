using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Firewall;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The firewall details window DialogNotifier shows for the network connections, allowed and
    /// blocked applications, firewall log, firewall settings and one application's setting.
    /// </summary>
    public sealed class FirewallDetailsScreen : Window
    {
        public FirewallDetailsScreen()
        {
            this.DataContext = new FirewallConnectionScreenVM();
        }

        /// <summary>Shows the screen's panel (network connections).</summary>
        public void ShowWindow(ProtectionEnums.PanelVisibility visibility)
        {
            ((FirewallConnectionScreenVM)this.DataContext).ScreenPanel = visibility;
        }

        /// <summary>Shows the application's setting panel.</summary>
        public void ShowAppWindow(ProtectionEnums.PanelVisibility visibility)
        {
            ((FirewallConnectionScreenVM)this.DataContext).AppPanel = visibility;
        }
    }

    public sealed class FirewallConnectionScreenVM : TotalSecurityEngine.Data.PropertyChanges
    {
        private List<cProcessDetails> _lstApplications = new List<cProcessDetails>();
        private List<FirewallLogEntry> _lstFirewallLog = new List<FirewallLogEntry>();
        private ProtectionOptions _oFirewallSettings;
        private ProtectionEnums.PanelVisibility _ScreenPanel;
        private ProtectionEnums.PanelVisibility _AppPanel;

        public cEnumsAll.ScreenAction oFirewallDetailsScreen { get; set; }

        public List<cProcessDetails> lstApplications
        {
            get { return _lstApplications; }
            set { _lstApplications = value; OnPropertyChanged("lstApplications"); }
        }

        public List<FirewallLogEntry> lstFirewallLog
        {
            get { return _lstFirewallLog; }
            set { _lstFirewallLog = value; OnPropertyChanged("lstFirewallLog"); }
        }

        public ProtectionOptions oFirewallSettings
        {
            get { return _oFirewallSettings; }
            set { _oFirewallSettings = value; OnPropertyChanged("oFirewallSettings"); }
        }

        public ProtectionEnums.PanelVisibility ScreenPanel
        {
            get { return _ScreenPanel; }
            set { _ScreenPanel = value; OnPropertyChanged("ScreenPanel"); }
        }

        public ProtectionEnums.PanelVisibility AppPanel
        {
            get { return _AppPanel; }
            set { _AppPanel = value; OnPropertyChanged("AppPanel"); }
        }

        /// <summary>
        /// Loads the data of the screen set in oFirewallDetailsScreen: the log, the settings, or the
        /// applications from the firewall database (only sAppPath's, when one is given).
        /// </summary>
        public void FillDatas(string sAppPath)
        {
            try
            {
                switch (oFirewallDetailsScreen)
                {
                    case cEnumsAll.ScreenAction.FirewallLog:
                        lstFirewallLog = RegionCatalog.Settings.GetFirewallLog();
                        break;
                    case cEnumsAll.ScreenAction.FirewallSettings:
                        oFirewallSettings = RegionCatalog.Settings.GetFireWallSettings();
                        break;
                    default:
                        RegionCatalog.Settings.GetProcessDetails();
                        lstApplications = RegionCatalog.ProcessList.Where(p => string.IsNullOrEmpty(sAppPath) || p.sFilePath == sAppPath).ToList();
                        break;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("FirewallConnectionScreenVM|FillDatas|", ex);
            }
        }
    }
}
