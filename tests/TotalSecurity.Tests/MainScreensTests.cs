using TotalSecurity.Views;
using TotalSecurityEngine.Settings;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>The main window's screens that load their data without a window.</summary>
    public class MainScreensTests
    {
        [Fact]
        public void HistoryScreenLoadsTheLastScanTheSettingsHold()
        {
            using (new TestData())
            {
                HistoryViewModel history = new HistoryViewModel();
                history.LoadHistory();
                Assert.Null(history.oLastScanSettings);
                RegionCatalog.Settings.SetLastScanDetails(new cLastScanSettings { TimeTaken = "00:01:02", SecFileCount = 5 });
                history.LoadHistory();
                Assert.Equal("00:01:02", history.oLastScanSettings.TimeTaken);
                Assert.Equal(5, history.oLastScanSettings.SecFileCount);
            }
        }
    }
}
