using System.Collections.Generic;
using System.IO;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Settings;
using Xunit;

namespace TotalSecurity.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ScanSettingsAndShieldsAreReadBackFromTheFilesWritten()
        {
            using (new TestData())
            {
                GeneralSettings writer = new GeneralSettings();
                cScanSettings scan = new cScanSettings();
                scan.ScanType = cEnums.eScanCategory.CustomScan;
                scan.AllScanArea = new List<cScanArea> { new cScanArea { ScanSection = cEnums.eScanAreas.Memory, IsSected = false } };
                scan.QuickScanLocations = new List<cLocations>();
                scan.DeepScanLocations = new List<cLocations>();
                scan.CustomScanLocations = new List<cLocations> { new cLocations { sLocation = "/data/docs", bIsSelected = true } };
                Assert.True(writer.SetScanSettings(scan));
                writer.OnAccessOn = false;
                writer.WebShieldOn = false;
                writer.UsbProtectionOn = true;
                writer.FireWallOn = false;
                Assert.True(writer.SetAllShieldSettings());
                Assert.True(File.Exists(RegionCatalog.GetScanSettingsPath()));
                Assert.True(File.Exists(RegionCatalog.GetAllShieldsPath()));

                GeneralSettings reader = new GeneralSettings();
                Assert.True(reader.GetScanSettings());
                reader.GetAllShieldSettings();

                Assert.Equal(cEnums.eScanCategory.CustomScan, reader.oScanSettings.ScanType);
                Assert.Equal("/data/docs", reader.oScanSettings.CustomScanLocations[0].sLocation);
                Assert.False(reader.oScanSettings.AllScanArea[0].IsSected);
                Assert.False(reader.OnAccessOn);
                Assert.False(reader.WebShieldOn);
                Assert.True(reader.UsbProtectionOn);
                Assert.False(reader.FireWallOn);
            }
        }

        [Fact]
        public void MissingSettingsFilesGiveTheDefaults()
        {
            using (new TestData())
            {
                GeneralSettings settings = new GeneralSettings();
                settings.OnAccessOn = false;
                settings.FireWallOn = false;
                settings.GetAllShieldSettings();
                cWscStatus status = settings.GetWSCStatusXML();

                Assert.True(settings.OnAccessOn);
                Assert.True(settings.FireWallOn);
                Assert.Equal(1, status.nOnAccessStatus);
                Assert.Equal(2, status.nSettingSubStatus);
                Assert.Null(settings.GetLastScanDetails());
                Assert.False(File.Exists(RegionCatalog.GetAllShieldsPath()));
            }
        }
    }
}
