using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// The firewall service as the program starts it (SecurityMonitor.Run, with the licence server's
    /// stand-in answering), driven through its IFirewallRequest side and the filter's handlers.
    /// </summary>
    public class FirewallServiceTests
    {
        static readonly List<string> LicenceQueries;
        /// <summary>The data folder the service starts in: its firewall database is opened there.</summary>
        static readonly TestData FirewallData;

        static FirewallServiceTests()
        {
            string current = System.Environment.GetEnvironmentVariable(RegionCatalog.DataFolderVariable);
            FirewallData = new TestData();
            using (LicenseServer server = new LicenseServer(53531))
            {
                RegionCatalog.SetRegistryValue("licenseserver", "127.0.0.1:53531", RegistryValueKind.String);
                new SecurityMonitor().Run();
                LicenceQueries = server.Queries;
            }
            System.Environment.SetEnvironmentVariable(RegionCatalog.DataFolderVariable, current);
        }

        [Fact]
        public void TheLicenceServerIsAskedAtStartAndItsRefusalLeavesTheProductUnregistered()
        {
            Assert.Single(LicenceQueries);
            Assert.Equal(eRegStats.Trial, RegionCatalog.Registration.GetDetails().GetRegStatus());
            Assert.NotNull(RegionCatalog.Filter);
        }

        /// <summary>A connection of this test's own process, as the driver reports one.</summary>
        static CertificateInfo Connection()
        {
            byte[] local = new byte[28], remote = new byte[28];
            local[0] = remote[0] = 2;
            remote[4] = 10;
            remote[7] = 1;
            return new CertificateInfo { Flags = (uint)Process.GetCurrentProcess().Id, Level = 1, Hash = local, Signature = remote };
        }

        static FilterAction Request(ulong id)
        {
            HttpMessage request = new HttpMessage("GET / HTTP/1.1\r\nHost: open.example\r\n\r\n");
            return ((FilterBase)RegionCatalog.Filter).OnDataPartAvailable(id, ref request);
        }

        [Fact]
        public void ConnectionsOfAnApplicationFollowItsRuleUntilTheFirewallStops()
        {
            FirewallData.Use();
            RegionCatalog.resourceData["IDS_FIREWALL_AUTOMANANGE"] = "{0}";
            RegionCatalog.resourceData["IDS_FIREWALL_ACCESS"] = "{0}";
            FirewallRequestService service = new FirewallRequestService();
            Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.StartFirewallRequest());
            Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.LoadAllFirewallSettings());
            string program = FirewallApi.GetProcessName((uint)Process.GetCurrentProcess().Id);
            string name = Path.GetFileName(program).ToLower();

            ((FilterBase)RegionCatalog.Filter).OnConnectionStarted(7001, Connection());
            Assert.True(SpinWait.SpinUntil(() => RegionCatalog.Settings.GetFirewallLog(cEnums.FirewallOperation.APP_ATTACHED).Any(e => e.Message == program), 30000), "the new application was not logged");
            Assert.Contains(RegionCatalog.ProcessList, p => p.sProcessName == name && p.IsAllowed);
            Assert.NotEqual(FilterAction.Block, Request(7001));

            Assert.True(new DataManager().UpdateProcessByName(false, name));
            Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.LoadProcessRequest());
            Assert.Contains(RegionCatalog.ProcessList, p => p.sProcessName == name && !p.IsAllowed);
            Assert.Contains(RegionCatalog.ActiveConnections, c => c.GetLargeOffset() == 7001);
            Assert.Equal(FilterAction.Block, Request(7001));
            Assert.Contains(program, RegionCatalog.Settings.GetFirewallLog(cEnums.FirewallOperation.BLOCK_APP).Select(e => e.Message));

            // A rule for a program the firewall never saw changes nothing.
            Assert.True(new DataManager().UpdateProcessByName(true, "no-such-program.exe"));
            Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.LoadProcessRequest());
            Assert.DoesNotContain(RegionCatalog.ProcessList, p => p.sProcessName == "no-such-program.exe");
            Assert.Equal(FilterAction.Block, Request(7001));

            Assert.Equal(cEnums.eErrorCodes.SUCCESS, service.StopFirewallRequest());
            Assert.NotEqual(FilterAction.Block, Request(7001));
        }

        [Fact]
        public void FirewallSettingsSavedAreReadBack()
        {
            using (new TestData())
            {
                ProtectionOptions saved = new ProtectionOptions { IsAllowLog = false, IsAddNewProcess = true, IsAllowHTTPS = true, IsNotifyBlocked = false, IsBlockURL = false };
                Assert.True(RegionCatalog.Settings.InsertFirewallSetting(saved));

                ProtectionOptions read = RegionCatalog.Settings.GetFireWallSettings();
                Assert.False(read.IsAllowLog);
                Assert.True(read.IsAddNewProcess);
                Assert.True(read.IsAllowHTTPS);
                Assert.False(read.IsNotifyBlocked);
                Assert.False(read.IsBlockURL);
            }
        }
    }
}
