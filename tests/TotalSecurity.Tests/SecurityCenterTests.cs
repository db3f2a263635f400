using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Settings;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>The Security Center status and the database update request, through the scanner service.</summary>
    public class SecurityCenterTests
    {
        [Fact]
        public void SecurityCenterStatusFollowsRealTimeProtectionAndAnExpiredOneIsNotSnoozed()
        {
            using (new TestData())
            {
                GeneralSettings settings = RegionCatalog.Settings;
                Assert.True(settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 0));
                Assert.Equal(1, settings.GetWSCStatusXML().nSettingSubStatus);
                Assert.True(settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 2));
                Assert.Equal(2, settings.GetWSCStatusXML().nSettingSubStatus);
                // An out-of-date database, then an expired product, which a snooze does not hide.
                Assert.True(settings.SetWSCStatus(ElamCommands.ElamCommand.protectionUpdSubStatus, 3));
                Assert.True(settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 3));

                Assert.False(settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 2));

                cWscStatus status = settings.GetWSCStatusXML();
                Assert.Equal(3, status.nOnAccessStatus);
                Assert.Equal(3, status.nProtectionUpdateSubStatus);
            }
        }

        [Fact]
        public void SecurityCenterCommandReportsNothingWhereTheSecurityCenterServiceIsMissing()
        {
            using (TestData data = new TestData())
            {
                string calls = Path.Combine(data.Root, "amswsccomm.log");
                Environment.SetEnvironmentVariable("AMSWSC_LOG", calls);
                try
                {
                    Assert.True(RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 2));

                    Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().ExecuteWSCCommand());

                    // The Security Center service's state cannot be read here, so the product neither
                    // authenticates nor registers with it, and no status goes to its library.
                    Assert.Contains("WSC Service is not running", File.ReadAllText(RegionCatalog.GetLogFolder() + "\\TotalSecurityEngine.log"));
                    Assert.False(RegionCatalog.IsAuthenticated);
                    Assert.False(File.Exists(calls));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("AMSWSC_LOG", null);
                }
            }
        }

        [Fact]
        public void DatabaseUpdateReloadsTheEngineWhichRecordsItsVersionsAndScansOn()
        {
            using (TestData data = new TestData())
            {
                string folder = Path.Combine(data.Root, "docs");
                Directory.CreateDirectory(folder);
                string infected = Path.Combine(folder, "eicar.com");
                File.WriteAllText(infected, ScanServiceTests.Eicar);
                ScanServiceTests.UseScanSettings(folder, true);

                Assert.Equal(cEnums.eErrorCodes.SUCCESS, new ScanRequestService().DatabaseUpdateRequest());

                Dictionary<string, string> versions = RegionCatalog.Settings.GetDbVersion();
                Assert.Equal("1.0.0", versions["VV"]);
                Assert.Equal(1L.ToString("n"), versions["NS"]);
                Assert.Equal(new[] { infected.ToLower() }, ScanServiceTests.RunCustomScan().Select(f => f.ToLower()).ToArray());
            }
        }
    }
}
