using System;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Settings;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the scan history screen: the main window reloads it before showing the
    /// screen and hands it the page options the screen is opened with.
    /// </summary>
    public sealed class HistoryViewModel : PropertyChanges
    {
        ProtectionEnums.PageOptions _PageOptions;
        cLastScanSettings _oLastScanSettings;

        public ProtectionEnums.PageOptions PageOptions
        {
            get { return _PageOptions; }
            set
            {
                _PageOptions = value;
                OnPropertyChanged("PageOptions");
            }
        }

        public cLastScanSettings oLastScanSettings
        {
            get { return _oLastScanSettings; }
            set
            {
                _oLastScanSettings = value;
                OnPropertyChanged("oLastScanSettings");
            }
        }

        public void ApplyPageOptions(ProtectionEnums.PageOptions pageOptions)
        {
            PageOptions = pageOptions;
        }

        public void LoadHistory()
        {
            try
            {
                oLastScanSettings = RegionCatalog.Settings.GetLastScanDetails();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("HistoryViewModel|LoadHistory|", ex);
            }
        }
    }
}
