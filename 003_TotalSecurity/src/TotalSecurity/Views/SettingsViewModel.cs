using System;
using System.ComponentModel;
using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the settings screen: the main window makes a new one on every visit, starts
    /// its worker to load the settings and hands it the page flags the screen is opened with.
    /// </summary>
    public sealed class SettingsViewModel : PropertyChanges
    {
        public BackgroundWorker bgLoadSettings;
        ProtectionEnums.PageFlags _PageFlags;

        public SettingsViewModel()
        {
            bgLoadSettings = new BackgroundWorker();
            bgLoadSettings.DoWork += new DoWorkEventHandler(bgLoadSettings_DoWork);
        }

        public ProtectionEnums.PageFlags PageFlags
        {
            get { return _PageFlags; }
            set
            {
                _PageFlags = value;
                OnPropertyChanged("PageFlags");
            }
        }

        public void ApplyPageFlags(ProtectionEnums.PageFlags pageFlags)
        {
            PageFlags = pageFlags;
        }

        void bgLoadSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                RegionCatalog.Settings.GetGeneralSettings();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("SettingsViewModel|bgLoadSettings_DoWork|", ex);
            }
        }
    }
}
