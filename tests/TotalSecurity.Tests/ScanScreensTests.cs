using System.Collections.Generic;
using System.IO;
using System.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Engine;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// The scanner service's answers to the requests the USB pop-up and the startup manager send
    /// (USbScanRunRequest, ScanStartuItems), as the service started in ScanServiceTests gives them.
    /// </summary>
    public class ScanScreensTests
    {
        [Fact]
        public void EachUsbScanReportsItsOwnFilesAndInfections()
        {
            TestData service = ScanServiceTests.ServiceData; // the service, started once
            using (TestData data = new TestData())
            {
                string drive = Path.Combine(data.Root, "usb");
                Directory.CreateDirectory(drive);
                File.WriteAllText(Path.Combine(drive, "eicar.com"), ScanServiceTests.Eicar);
                File.WriteAllText(Path.Combine(drive, "a.txt"), "clean");
                for (int run = 0; run < 2; run++)
                {
                    // The pop-up's texts come from the last progress: files and infections found;
                    // a second scan counts from zero again.
                    wcfUSBProgress last = null;
                    ManualResetEvent done = new ManualResetEvent(false);
                    UsbProgressHandler onProgress = progress =>
                    {
                        last = progress;
                        if (progress.oScanAreas == cEnums.eUSBScanStatus.Finished)
                            done.Set();
                    };
                    ScanningEngine.AddUsbProgressHandler(onProgress);
                    try
                    {
                        Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().USbScanRunRequest(drive));
                        Assert.True(done.WaitOne(60000), "the USB scan did not end");
                    }
                    finally
                    {
                        ScanningEngine.RemoveUsbProgressHandler(onProgress);
                    }
                    Assert.Equal(1, last.TotalInfectedFiles);
                    Assert.Equal(1, last.TotalFilesCount);
                }
            }
        }

        [Fact]
        public void StartupItemsScanReportsAnInfectedProgramAsAStartupFinding()
        {
            TestData service = ScanServiceTests.ServiceData;
            using (TestData data = new TestData())
            {
                string infected = Path.Combine(data.Root, "startapp.exe");
                File.WriteAllText(infected, ScanServiceTests.Eicar);
                List<cInfectedItemData> found = new List<cInfectedItemData>();
                ManualResetEvent done = new ManualResetEvent(false);
                InfectedItemFoundHandler onFound = (item, count) => { found.Add(item); done.Set(); };
                ScanningEngine.AddInfectionHandler(onFound);
                try
                {
                    // The startup manager hands the items it listed; the UI counts a finding of
                    // this area as a startup threat, not as a scan result.
                    List<cStartupItem> items = new List<cStartupItem> { new cStartupItem { Name = "startapp", Path = infected } };
                    Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().ScanStartuItems(items));
                    Assert.True(done.WaitOne(60000), "no finding was reported");
                }
                finally
                {
                    ScanningEngine.RemoveInfectionHandler(onFound);
                }
                Assert.Equal(infected.ToLower(), found[0].FilePath.ToLower());
                Assert.Equal(cEnums.eScanAreas.StartUpItemsSeprate, found[0].ScanArea);
            }
        }
    }
}
