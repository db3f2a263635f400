using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// The UI's start (App.Main -> LoadLicenseInfo): the free plan and the licence details are read
    /// back from the registry before anything is shown.
    /// </summary>
    public class UiStartTests
    {
        [Fact]
        public void LicenceAtStartIsATrialUntilDetailsAreSavedAndUnreadableDetailsAreATrial()
        {
            Registration registration = new Registration();
            try
            {
                registration.LoadFreePlan();
                registration.Reload();
                Assert.Null(registration.FreePlan);
                Assert.Equal(eRegStats.Trial, registration.GetDetails().GetRegStatus());

                RegDetails expired = new RegDetails();
                expired.SetRegStatus(eRegStats.TrialExpired);
                expired.SetKeyType(2);
                Save("regdetails", expired);
                FreePlanDetails plan = new FreePlanDetails();
                plan.SetPlanCode("plan-1");
                Save("freeplan", plan);
                registration.LoadFreePlan();
                registration.Reload();
                Assert.Equal(eRegStats.TrialExpired, registration.GetDetails().GetRegStatus());
                Assert.Equal(2, registration.GetDetails().GetKeyType());
                Assert.Equal("plan-1", registration.FreePlan.GetPlanCode());
                Assert.False(registration.FreePlan.GetIsActive());

                RegionCatalog.SetRegistryValue("regdetails", new byte[] { 1, 2, 3 }, RegistryValueKind.Binary);
                registration.Reload();
                Assert.Equal(eRegStats.Trial, registration.GetDetails().GetRegStatus());
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length), true))
                {
                    key.DeleteValue("regdetails", false);
                    key.DeleteValue("freeplan", false);
                }
            }
        }

        private static void Save(string name, object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                RegionCatalog.SetRegistryValue(name, stream.ToArray(), RegistryValueKind.Binary);
            }
        }

        [Fact]
        public void ScanRequestWhileTheScannerServiceIsNotSeenRunningIsTurnedAway()
        {
            using (new TestData())
            {
                // The UI asks for the service's state first; here none can be read, so no request
                // reaches the service and the caller answers as the code does for a busy service.
                Assert.Equal(cEnums.eErrorCodes.CLIENT_SERVICE_BUSY, new ScannerRequestCaller().RunQuickScan(cEnums.eScanCategory.QuickScan));
            }
        }
    }
}
