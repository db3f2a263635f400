using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using TotalSecurity.ActService;
using TotalSecurity.Views;
using TotalSecurityEngine.Base;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// Activation (LicenseManager -> ServiceManager -> the activation service under "serviceurl",
    /// here the refusing stand-in), the account page's sign-in, the purchase check and the licence
    /// dates RegDetails computes.
    /// </summary>
    public class LicenceTests
    {
        /// <summary>A thread's context that keeps back what is posted to it.</summary>
        private sealed class HeldPosts : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { }
        }

        /// <summary>Runs a test with "serviceurl" pointing at a refusing stand-in.</summary>
        private static void WithActivationServer(Action<ActivationServer> test)
        {
            using (ActivationServer server = new ActivationServer())
            {
                RegionCatalog.SetRegistryValue("serviceurl", server.Url, RegistryValueKind.String);
                try
                {
                    test(server);
                }
                finally
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length), true))
                        key.DeleteValue("serviceurl", false);
                }
            }
        }

        [Fact]
        public void KeysReachTheActivationServiceAndAreRefusedAndTheProductStaysATrial()
        {
            WithActivationServer(server =>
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
            });
        }

        [Fact]
        public void SignInIsRefusedByTheAccountServiceAndThePageShowsTheRefusal()
        {
            using (new TestData())
            {
                WithActivationServer(server =>
                {
                    AccountPageViewModel page = new AccountPageViewModel();
                    page.oAccountSignIN.Email = "user@example.com";
                    page.oAccountSignIN.Password = "secret";
                    ManualResetEventSlim shown = new ManualResetEventSlim();
                    page.oAccountSignIN.PropertyChanged += (s, e) => { if (e.PropertyName == "ShowErrorMessage") shown.Set(); };

                    // The request runs on the page's worker; what it posts back (its completion
                    // handler, WPF's) is held, as WPF can't load here.
                    SynchronizationContext test = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(new HeldPosts());
                    try { page.SignInCommand.Execute(null); }
                    finally { SynchronizationContext.SetSynchronizationContext(test); }
                    Assert.True(shown.Wait(30000), "the sign-in did not end");

                    Assert.StartsWith("POST /account/signin\n{", server.Requests.Single());
                    Assert.Contains("\"eml\":\"user@example.com\"", server.Requests[0]);
                    // The 400 answer is BAD_REQUEST: the form shows its message, and the activation
                    // flag stays raised (only a success lowers it).
                    Assert.Equal(StringResources.GetString("BAD_REQUEST"), page.oAccountSignIN.ErrorMessage);
                    Assert.True(page.oAccountSignIN.ShowErrorMessage);
                    Assert.True(AppHost.IsActivationRunning);
                });
            }
        }

        [Fact]
        public void PurchaseCheckAnswersUnpaidAndAnOrderRegistersNothing()
        {
            using (new TestData())
            {
                // WPF can't load here: each branch of the check ends, logged, at its first window.
                string log = RegionCatalog.GetLogFolder() + "\\TotalSecurityEngine.log";
                // Unpaid: the purchase nag screen is asked for, not the "already purchased" notice.
                new PaddleLauncher().ShowPaddle(cEnums.DiscountLevel.Unknown);
                Assert.Contains("cInAppUtils|ShowPaddle|", File.ReadAllText(log));
                Assert.DoesNotContain("DialogNotifier", File.ReadAllText(log));

                AppHost.InAppConfig.UserInAppReceiptData().SetPaid("order-1");
                try
                {
                    // Paid: only the "already purchased" notice; the licence is untouched.
                    new PaddleLauncher().ShowPaddle(cEnums.DiscountLevel.Unknown);
                    Assert.Contains("DialogNotifier", File.ReadAllText(log));
                    RegionCatalog.Registration.Reload();
                    Assert.Equal(eRegStats.Trial, RegionCatalog.Registration.GetDetails().GetRegStatus());
                    Assert.Null(RegionCatalog.GetRegistryValue<byte[]>("regdetails", null));
                }
                finally
                {
                    AppHost.InAppConfig.UserInAppReceiptData().SetPaid(null);
                }
            }
        }

        [Fact]
        public void ActivationCheckDateCountsTheDaysRemainingDownForARunningLicenceOnly()
        {
            Registration registration = RegionCatalog.Registration;
            try
            {
                RegDetails details = new RegDetails();
                details.SetRegStatus(eRegStats.Registered);
                details.SetRegisterDate(DateTime.Now.AddDays(-40));
                details.SetLicenseDays(30);
                details.SetDaysRemaining(5);
                registration.SaveDetails(details);
                // The activation check hands on the server's date, or the local one offline, as
                // ServiceManager.GetProductDetails writes it.
                registration.SaveProductDetails(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                registration.Reload();
                Assert.Equal(-10, registration.GetDetails().GetDaysRemaining());
                Assert.Equal(DateTime.Now.AddDays(-10).Date, registration.GetDetails().GetLicenseEndDate().Date);

                // Text that is no date leaves the reference date as it was.
                registration.SaveProductDetails("{}");
                registration.Reload();
                Assert.Equal(-10, registration.GetDetails().GetDaysRemaining());

                // Only a running licence counts: an expired one keeps the days it had.
                registration.GetDetails().SetRegStatus(eRegStats.SubscriptionExpired);
                registration.GetDetails().SetDaysRemaining(5);
                Assert.Equal(5, registration.GetDetails().GetDaysRemaining());
                Assert.True(registration.GetDetails().GetIsExpired());
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length), true))
                    key.DeleteValue("regdetails", false);
                registration.Reload();
            }
        }
    }
}
