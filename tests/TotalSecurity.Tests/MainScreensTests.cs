using System.IO;
using Microsoft.Win32;
using TotalSecurity.Views;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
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

        [Fact]
        public void ScanResultModelRemovesTheRunKeyProgramOfAThreat()
        {
            using (TestData data = new TestData())
            {
                string app = Path.Combine(data.Root, "threatapp.exe");
                File.WriteAllText(app, "run");
                using (RegistryKey run = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
                {
                    run.SetValue("TsThreatApp", app);
                }
                ScanResultModel model = new ScanResultModel();
                Assert.Equal(cEnums.eErrorCodes.SUCCESS, model.Initialize());
                Assert.Single(model.GetThreats("TsThreatApp"));
                Assert.True(model.RemoveThreat(new cStartupItem { Name = "TsThreatApp" }.ThreatInfo));
                Assert.Empty(model.GetThreats("TsThreatApp"));
                Assert.False(model.RemoveThreat(new cThreatInfo { Uid = "TsThreatApp" }));
            }
        }
    }
}
