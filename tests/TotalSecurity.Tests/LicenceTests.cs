using System;
using Microsoft.Win32;
using TotalSecurity.ActService;
using TotalSecurityEngine.Base;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// Activation (LicenseManager -> ServiceManager -> the activation service under "serviceurl",
    /// here the refusing stand-in) and the licence dates RegDetails computes.
    /// </summary>
    public class LicenceTests
    {
        [Fact]
        public void KeysReachTheActivationServiceAndAreRefusedAndTheProductStaysATrial()
        {
            using (ActivationServer server = new ActivationServer())
            {
                RegionCatalog.SetRegistryValue("serviceurl", server.Url, RegistryValueKind.String);
                try
                {
                    RegionCatalog.Registration.Reload();
                    LicenseManager licence = new LicenseManager();
                    licence.SetRegistrationDetails(RegionCatalog.Registration.GetDetails());

                    Assert.Equal(cServEnumseKeyStatus.KeyInvalid, licence.InstallActivationKeyOnline("ABCD-1234", ActivationKeyCode.KeyActivation));
                    // The code has no check of its own for an empty key: the service turns it away.
                    Assert.Equal(cServEnumseKeyStatus.KeyInvalid, licence.InstallActivationKeyOnline("", ActivationKeyCode.KeyActivation));
                    Assert.Equal(cServEnumseKeyStatus.KeyInvalid, licence.CheckKeyExpiredOnline("ABCD-1234"));
                    // A trial is not checked online.
                    Assert.Equal(cServEnumseKeyStatus.KeyActive, licence.GetActivationStatusOnline());
                    // The trial key's reactivation reads the call alone: the refused call fails.
                    Assert.Equal(cServEnumseKeyStatus.Unknown, licence.ReactivateFreeTrialKey());

                    string machine = Uri.EscapeDataString(SizeFormatter.GetMachineKey());
                    Assert.Equal(new[]
                    {
                        "GET /InstallKey2/0/ABCD-1234/" + machine + "/0\n",
                        "GET /InstallKey2/0//" + machine + "/0\n",
                    }, server.Requests.GetRange(0, 2));
                    Assert.StartsWith("POST /ExpireKey\n{\"key\":\"ABCD-1234\",\"macadd\":", server.Requests[2]);
                    Assert.StartsWith("GET /updateactivation//" + machine + "\n", server.Requests[3]);
                    Assert.Equal(4, server.Requests.Count);

                    RegionCatalog.Registration.Reload();
                    Assert.Equal(eRegStats.Trial, RegionCatalog.Registration.GetDetails().GetRegStatus());
                    Assert.Equal(eRegStats.Trial, licence.GetRegistrationDetails().GetRegStatus());
                    Assert.Null(RegionCatalog.GetRegistryValue<byte[]>("regdetails", null));
                }
                finally
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length), true))
                        key.DeleteValue("serviceurl", false);
                }
            }
        }

        [Fact]
        public void DaysRemainingCountFromTheRegisterDateOnlyForARunningLicence()
        {
            // Details held by this test alone: nothing is saved or handed to the product.
            RegDetails details = new RegDetails();
            details.SetRegisterDate(new DateTime(2024, 3, 1));
            details.SetReferenceDate(new DateTime(2024, 3, 11));
            details.SetLicenseDays(30);
            details.SetDaysRemaining(5);
            Assert.Equal(new DateTime(2024, 3, 31), details.GetLicenseEndDate());
            Assert.Equal(5, details.GetDaysRemaining());

            details.SetRegStatus(eRegStats.SubscriptionExpired);
            Assert.Equal(5, details.GetDaysRemaining());
            Assert.True(details.GetIsExpired());

            details.SetRegStatus(eRegStats.Registered);
            Assert.Equal(20, details.GetDaysRemaining());
            details.SetReferenceDate(new DateTime(2024, 4, 5));
            Assert.Equal(-5, details.GetDaysRemaining());
        }
    }
}
