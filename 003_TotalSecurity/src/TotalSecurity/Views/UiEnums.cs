/*
 * Groups the enumerations the views use for the startup window, scan views, browsers, UI commands
 * and identity features, each nested in one sealed class.
 */
namespace TotalSecurity.Views {
    public sealed class UiEnums {
        public enum StartupWindow
        {
            Unknown,
            MainWindow
        }
        public enum ScanView
        {
            Unknown,
            QuickScan,
            OverView,
            ShowScanResult,
            CustomScan
        }
        public enum BrowserKind
        {
            /// <summary>
            /// Numbering starts at 1, so Firefox is 2 and Chrome is 3, and no member has the
            /// default value 0.
            /// </summary>
            InternetExplorer = 1,
            Firefox,
            Chrome
        }
        public enum UiCommand
        {
            /// <summary>
            /// Unknown is pinned to 0, the default value. Later members count up by one from
            /// StopScan, so PauseScan is 2 and LoadResult is 16.
            /// </summary>
            Unknown = 0,
            StopScan = 1,
            PauseScan,
            ResumeScan,
            RemoveFiles,
            ScanType,
            Scan,
            RemoveStop,
            Settings,
            RemoveOnAccess,
            Update,
            UpdateStart,
            UpdateStop,
            Rescan,
            History,
            USBDetail,
            LoadResult
        }
        public enum IdentityFeature
        {
            IdentityProtection,
            ManageAddOn,
            PassWordGenerator,
            IdentityStatus
        }
    }
}
