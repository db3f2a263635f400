using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>The About/Activate page's licence texts, from the registration as saved.</summary>
    public class ActivateNowTests
    {
        [Fact]
        public void WithNoSavedLicenceThePageShowsATrialThatIsNotSubscribed()
        {
            using (new TestData())
            {
                ActivateNowViewModel page = new ActivateNowViewModel();

                Assert.Null(RegionCatalog.Registration.AccountDetails);
                Assert.Equal(StringResources.GetString("IDS_NOTSUBSCRIBED"), page.AccountStatus);
                Assert.False(string.IsNullOrEmpty(page.TrialL_Version));
            }
        }
    }
}
