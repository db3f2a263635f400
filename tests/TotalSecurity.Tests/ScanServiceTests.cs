using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Settings;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>The scanner service as the program starts it, driven through its IScannerRequest side.</summary>
    public class ScanServiceTests
    {
        internal static readonly string Eicar = "X5O!P%@AP[4\\PZX54(P^)7CC)7}$" + "EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
        /// <summary>
        /// The data folder the service starts in: the engine opens its quarantine database there, at
        /// start, and keeps it for the whole run.
        /// </summary>
        internal static readonly TestData ServiceData;

        static ScanServiceTests()
        {
            string current = System.Environment.GetEnvironmentVariable(RegionCatalog.DataFolderVariable);
            ServiceData = new TestData();
            new Worker().Run();
            System.Environment.SetEnvironmentVariable(RegionCatalog.DataFolderVariable, current);
        }

        internal static void UseScanSettings(string folder, bool fileSystemOnly)
        {
            GeneralSettings settings = RegionCatalog.Settings;
            settings.GetScanSettings();
            settings.oScanSettings.CustomScanLocations = new List<cLocations> { new cLocations { sLocation = folder, bIsSelected = true } };
            settings.oScanSettings.AllScanArea = new List<cScanArea>
            {
                new cScanArea { ScanSection = cEnums.eScanAreas.FileSystem, IsSected = true },
                new cScanArea { ScanSection = cEnums.eScanAreas.Memory, IsSected = !fileSystemOnly },
                new cScanArea { ScanSection = cEnums.eScanAreas.StartUpItems, IsSected = !fileSystemOnly }
            };
            settings.SetScanSettings(settings.oScanSettings);
        }

        /// <summary>
        /// Runs a custom scan through the service and returns the infected paths it reported; the
        /// progress kinds it sent are added to progressKinds.
        /// </summary>
        internal static List<string> RunCustomScan(System.Action<List<eProgressType>> whileRunning = null, List<eProgressType> progressKinds = null)
        {
            List<string> found = new List<string>();
            List<eProgressType> kinds = progressKinds ?? new List<eProgressType>();
            ManualResetEvent done = new ManualResetEvent(false);
            InfectedItemFoundHandler onFound = (item, count) => found.Add(item.FilePath);
            ProgressHandler onProgress = progress =>
            {
                lock (kinds)
                    kinds.Add(progress.oProgressType);
                if (progress.oProgressType == eProgressType.ProgressComplete || progress.oProgressType == eProgressType.ProgressStop)
                    done.Set();
            };
            ScanningEngine.AddInfectionHandler(onFound);
            ScanningEngine.AddProgressHandler(onProgress);
            try
            {
                Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().QuickScanRunRequest(cEnums.eScanCategory.CustomScan));
                if (whileRunning != null)
                    whileRunning(kinds);
                Assert.True(done.WaitOne(120000), "the scan did not end");
            }
            finally
            {
                ScanningEngine.RemoveInfectionHandler(onFound);
                ScanningEngine.RemoveProgressHandler(onProgress);
            }
            return found;
        }

        [Fact]
        public void CustomScanReportsTheEicarFileAloneAndWritesItsLogs()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                Directory.CreateDirectory(Path.Combine(folder, "sub"));
                string infected = Path.Combine(folder, "sub", "eicar.com");
                File.WriteAllText(infected, Eicar);
                File.WriteAllText(Path.Combine(folder, "a.txt"), "clean one");
                File.WriteAllText(Path.Combine(folder, "b.txt"), "clean two");
                UseScanSettings(folder, true);

                List<string> found = RunCustomScan();

                Assert.Equal(new[] { infected.ToLower() }, found.Select(f => f.ToLower()).ToArray());
                TotalSecurityEngine.Settings.cLastScanSettings last = RegionCatalog.Settings.GetLastScanDetails();
                Assert.Equal(1, last.TotalErrorCount);
                Assert.Equal(2, last.SecFileCount); // the engine counts the clean files it scanned
                Assert.Equal(cEnums.eScanCategory.CustomScan, last.oScanCategory);
                string log = Directory.GetFiles(RegionCatalog.GetLogFolder(), "scan_clean_*.log").Single();
                Assert.Contains("DETECTION : " + infected, File.ReadAllText(log), System.StringComparison.OrdinalIgnoreCase);
            }
        }
    
        [Fact]
        public void StopEndsARunningScan()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "eicar.com"), Eicar);
                UseScanSettings(folder, true);
                List<eProgressType> kinds = new List<eProgressType>();

                List<string> found = RunCustomScan(seen =>
                {
                    // The file-system pass announces itself, then waits a second before it starts.
                    SpinWait.SpinUntil(() => { lock (seen) return seen.Contains(eProgressType.ProgressInitialize); }, 30000);
                    Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().QuickScanStopRequest());
                }, kinds);

                Assert.Empty(found);
                Assert.Contains(eProgressType.ProgressStop, kinds);
                Assert.DoesNotContain(eProgressType.ProgressComplete, kinds);
            }
        }

        [Fact]
        public void FilesUnderAnExcludedFolderAreSkippedAfterTheExclusionsAreReloaded()
        {
            using (new TestData())
            {
                // The program's own folder is one of the default exclusions.
                string folder = Path.Combine(RegionCatalog.GetInstallPath(), "scan-exclusion-test");
                Directory.CreateDirectory(folder);
                try
                {
                    File.WriteAllText(Path.Combine(folder, "eicar.com"), Eicar);
                    UseScanSettings(folder, true);
                    Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().ReloadExcludeFiles());

                    Assert.Empty(RunCustomScan());
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void CustomScanOfAMissingPathEndsWithNothingFound()
        {
            using (TestData data = new TestData())
            {
                string missing = Path.Combine(data.Root, "no-such-folder");
                UseScanSettings(missing, true);
                List<eProgressType> kinds = new List<eProgressType>();

                Assert.Empty(RunCustomScan(null, kinds));

                Assert.Contains(eProgressType.ProgressComplete, kinds);
                Assert.Null(RegionCatalog.Settings.GetLastScanDetails());
                string log = Directory.GetFiles(RegionCatalog.GetLogFolder(), "scan_clean_*.log").Single();
                Assert.Contains("ERROR :  " + missing, File.ReadAllText(log), System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
