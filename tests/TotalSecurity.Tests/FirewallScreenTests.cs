using System.IO;
using System.Linq;
using TotalSecurity.Views;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>The firewall screen's view model over the firewall database, without a window.</summary>
    public class FirewallScreenTests
    {
        [Fact]
        public void TheScreenListsTheStoredApplicationsByProductWithTheirRule()
        {
            using (TestData data = new TestData())
            {
                // The database keeps paths lower-cased: a program under a lower-case path.
                string program = Path.Combine(data.Root, "firewalled.exe");
                File.Copy(typeof(FirewallScreenTests).Assembly.Location, program);
                string name = Path.GetFileName(program).ToLower();
                FirewallControlViewModel screen = new FirewallControlViewModel();
                screen.LoadApplications();
                Assert.Empty(screen.lstCompanyRules);

                Assert.True(new DataManager().InsertProcessDetails(program, true));
                screen.LoadApplications();
                Assert.Contains(screen.lstCompanyRules.SelectMany(g => g.lstAppRule), a => a.Name == name && a.Desc == program && a.IsAllowed);

                // Blocked in the database (as the service's LoadProcessRequest reads it): the
                // screen shows it blocked once the service reports the application again.
                Assert.True(new DataManager().UpdateProcessByName(false, name));
                screen.LoadProcess(program);
                Assert.Contains(screen.lstCompanyRules.SelectMany(g => g.lstAppRule), a => a.Name == name && !a.IsAllowed);
                Assert.Single(screen.lstCompanyRules.SelectMany(g => g.lstAppRule));
            }
        }
    }
}
