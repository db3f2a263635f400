using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TotalSecurity.Views;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.WebBase;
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

        [Fact]
        public void AllowOrBlockOnTheScreenIsSavedAsTheUsersRuleThatTheServiceLoads()
        {
            using (TestData data = new TestData())
            {
                string program = Path.Combine(data.Root, "chosen.exe");
                File.Copy(typeof(FirewallScreenTests).Assembly.Location, program);
                Assert.True(new DataManager().InsertProcessDetails(program, true));
                FirewallControlViewModel screen = new FirewallControlViewModel();
                screen.LoadApplications();

                // The screen's check box. Its LoadProcessRequest reaches no service here (named
                // pipes), so the test makes the service's own call.
                screen.lstCompanyRules.SelectMany(g => g.lstAppRule).Single().IsAllowed = false;
                Assert.Equal(cEnums.eErrorCodes.SUCCESS, new FirewallRequestService().LoadProcessRequest());
                Assert.Contains(RegionCatalog.ProcessList, p => p.sFilePath == program && !p.IsAllowed);

                screen.LoadApplications();
                screen.lstCompanyRules.SelectMany(g => g.lstAppRule).Single().IsAllowed = true;
                new FirewallRequestService().LoadProcessRequest();
                Assert.Contains(RegionCatalog.ProcessList, p => p.sFilePath == program && p.IsAllowed && p.IsAllowedbyUser);
            }
        }

        [Fact]
        public void ExtensionScanKeepsTheStateTheToolFoundAndCountsTheIssues()
        {
            // The add-on tool's answer to "addonstate all", after much on standard error: Firefox without the extension, Chrome with it.
            string tool = RegionCatalog.GetToolPath();
            File.WriteAllText(tool, "#!/bin/sh\nhead -c 200000 /dev/zero >&2\nprintf '%s' '{\"data\":\"[{\\\"BrowserID\\\":2,\\\"State\\\":2},{\\\"BrowserID\\\":3,\\\"State\\\":3}]\"}'\n");
            Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            try
            {
                WebScanner scanner = new WebScanner();
                List<int> issues = new List<int>();
                scanner.AddResultFoundHandler(r => { });
                scanner.AddCountChangedHandler(issues.Add);
                BackgroundWorker worker = null;
                scanner.StartWebScan(ref worker, true);
                Assert.Equal(eExtensionStatus.NotInstalled, scanner.ScanResults.Single(r => r.wbType == eBrowserType.Firefox).Status);
                Assert.Equal(eExtensionStatus.InstalledEnable, scanner.ScanResults.Single(r => r.wbType == eBrowserType.GoogleChrome).Status);
                Assert.Equal(1, issues.Last());
                // The web-protection screen keeps what the scan found, and reads it back.
                Assert.True(RegionCatalog.Settings.SetWebProtection(scanner.ScanResults));
                Assert.Equal(new[] { eExtensionStatus.NotInstalled, eExtensionStatus.InstalledEnable }, RegionCatalog.Settings.GetWebProtection().Select(r => r.Status).ToArray());
            }
            finally
            {
                File.Delete(tool);
            }
        }
    }
}
