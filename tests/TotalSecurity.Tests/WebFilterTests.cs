using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// The web filter as the firewall service starts it, handed HTTP traffic through the driver
    /// library's stand-in (stubs/NetFilter). Each test uses its own connection ids.
    /// </summary>
    public class WebFilterTests
    {
        /// <summary>Adds rules to a custom list of CustomRules.db, stored as ListLoader reads them.</summary>
        static void WriteCustomList(string table, params string[] rules)
        {
            string path = Path.Combine(new ScanUtils().GetLogDirectory(), RegionCatalog.RulesDbFileName).Replace('\\', '/');
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                new SQLiteCommand("CREATE TABLE IF NOT EXISTS [" + table + "] ([ID] integer PRIMARY KEY, [Rules] varchar, [isEnable] integer)", connection).ExecuteNonQuery();
                foreach (string rule in rules)
                {
                    SQLiteCommand insert = new SQLiteCommand("INSERT INTO [" + table + "] (Rules, isEnable) VALUES (@rule, 1)", connection);
                    insert.Parameters.AddWithValue("@rule", new ScanUtils().ShiftCharacters(rule));
                    insert.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Loads the settings and rules as SecurityMonitor.Run does, then starts the filter as the
        /// StartFirewallRequest operation does; the block state of each whole request is added to
        /// blockStates.
        /// </summary>
        static WebFilter StartFilter(List<bool> blockStates)
        {
            WebFilter filter = new WebFilter();
            RegionCatalog.Filter = filter;
            filter.AddResponseReady((id, message, blocked) => blockStates.Add(blocked));
            filter.LoadFirewallSettings();
            filter.LoadAllRules();
            Assert.Equal(cEnums.eErrorCodes.SUCCESS, filter.StartFirewall());
            filter.IsEnabled = true;
            return filter;
        }

        static List<string> LogMessages(cEnums.FirewallOperation type)
        {
            return RegionCatalog.Settings.GetFirewallLog(type).Where(e => e.Type == type).Select(e => e.Message).ToList();
        }

        [Fact]
        public void ListedUrlGetsTheBlockPageAndIsLoggedWhileOthersPassUnchanged()
        {
            using (new TestData())
            {
                RegionCatalog.resourceData["IDS_FIREWALL_BLOCKED"] = "Blocked {0}";
                WriteCustomList("Url", "blocked.example");
                List<bool> blockStates = new List<bool>();
                FilterBase filter = StartFilter(blockStates);

                HttpMessage blocked = new HttpMessage("GET /page?q=1 HTTP/1.1\r\nHost: www.blocked.example\r\n\r\n");
                Assert.Equal(FilterAction.Block, filter.OnDataPartAvailable(1, ref blocked));
                Assert.Equal("HTTP/1.1 302 found\r\nLocation: https://www.vendor.example/notify/blockpage.html?burl=http://www.blocked.example/page?q=1\r\nContent-Length: 0\r\n\r\n",
                    FilterUtils.GetPosted(1).Single().ToText());

                string text = "POST /form HTTP/1.1\r\nHost: open.example\r\nContent-Length: 3\r\n\r\na=1";
                HttpMessage allowed = new HttpMessage(text);
                Assert.Equal(FilterAction.Bypass, filter.OnDataPartAvailable(2, ref allowed));
                filter.OnRequestReceived(2, ref allowed);
                Assert.Equal(text, FilterUtils.GetPosted(2).Single().ToText());
                Assert.Equal(new[] { false }, blockStates);

                Assert.Equal(new[] { "Blocked blocked.example" }, LogMessages(cEnums.FirewallOperation.DISALLOW_CONNECTION));
            }
        }

        [Fact]
        public void MalformedRequestsAreMatchedOnTheUrlTextTheyGive()
        {
            using (new TestData())
            {
                WriteCustomList("Url", "blocked.example");
                List<bool> blockStates = new List<bool>();
                FilterBase filter = StartFilter(blockStates);

                // No request line: no URL, nothing to match, passed on as it came.
                HttpMessage noLine = new HttpMessage("blocked.example\r\n\r\n");
                Assert.Equal(FilterAction.Bypass, filter.OnDataPartAvailable(11, ref noLine));
                filter.OnRequestReceived(11, ref noLine);
                Assert.Equal("blocked.example\r\n\r\n", FilterUtils.GetPosted(11).Single().ToText());
                Assert.Equal(new[] { false }, blockStates);

                // No Host: the URL "http:///..." has no host, so its whole text is matched.
                HttpMessage noHost = new HttpMessage("GET /blocked.example HTTP/1.1\r\n\r\n");
                Assert.Equal(FilterAction.Block, filter.OnDataPartAvailable(12, ref noHost));
                Assert.Contains("Location: https://www.vendor.example/notify/blockpage.html?burl=http:///blocked.example\r\n", FilterUtils.GetPosted(12).Single().ToText());
                Assert.Single(LogMessages(cEnums.FirewallOperation.DISALLOW_CONNECTION));
            }
        }

        [Fact]
        public void WebAssistantUnlockAllowsTheListedSite()
        {
            using (new TestData())
            {
                RegionCatalog.resourceData["IDS_FIREWALL_ALLOWED"] = "Allowed {0}";
                RegionCatalog.SetRegistryValue("serviceurl", "127.0.0.1/", RegistryValueKind.String);
                WriteCustomList("Url", "blocked.example");
                FilterBase filter = StartFilter(new List<bool>());

                // Sent by another site's page, the same command unlocks nothing.
                HttpMessage forged = new HttpMessage("GET /webassistant/user-action?BITG_ThisWebsite_unlock=http://blocked.example/ HTTP/1.1\r\nHost: 127.0.0.1\r\nReferer: http://news.example/\r\n\r\n");
                filter.OnDataPartAvailable(20, ref forged);
                Assert.DoesNotContain(RegionCatalog.Settings.GetAllRules(), r => r.sAddress == "blocked.example");

                HttpMessage unlock = new HttpMessage("GET /webassistant/user-action?BITG_ThisWebsite_unlock=http://blocked.example/ HTTP/1.1\r\nHost: 127.0.0.1\r\nReferer: https://www.vendor.example/\r\n\r\n");
                filter.OnDataPartAvailable(21, ref unlock);
                Assert.Equal("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nAccess-Control-Allow-Origin: *\r\nCache-Control: no-cache\r\nContent-Length: 12\r\nConnection: close\r\n\r\n{\"isOpen\":1}",
                    FilterUtils.GetPosted(21).Single().ToText());
                Assert.True(RegionCatalog.Settings.GetAllRules().Single(r => r.sAddress == "blocked.example").IsAllowed);
                Assert.Equal(new[] { "Allowed blocked.example" }, LogMessages(cEnums.FirewallOperation.ALLOW_CONNECTION));

                HttpMessage request = new HttpMessage("GET / HTTP/1.1\r\nHost: blocked.example\r\n\r\n");
                Assert.Equal(FilterAction.Bypass, filter.OnDataPartAvailable(22, ref request));
                Assert.Empty(FilterUtils.GetPosted(22));
            }
        }

        [Fact]
        public void AnAllowedSiteLetsOnlyItselfThroughPastABlockedOne()
        {
            using (new TestData())
            {
                // The allowed site's address holds the blocked one's, and its rule, the newer, is
                // read first.
                new DataManager().SaveRule("example.com", false, "");
                new DataManager().SaveRule("mail.example.com", true, "");
                FilterBase filter = StartFilter(new List<bool>());

                HttpMessage blocked = new HttpMessage("GET / HTTP/1.1\r\nHost: example.com\r\n\r\n");
                Assert.Equal(FilterAction.Block, filter.OnDataPartAvailable(31, ref blocked));
                HttpMessage allowed = new HttpMessage("GET / HTTP/1.1\r\nHost: mail.example.com\r\n\r\n");
                Assert.Equal(FilterAction.Bypass, filter.OnDataPartAvailable(32, ref allowed));
            }
        }

        [Fact]
        public void ListedApplicationHasItsTrafficBlocked()
        {
            using (new TestData())
            {
                RegionCatalog.resourceData["IDS_FIREWALL_ACCESS"] = "Access {0}";
                uint processId = (uint)Process.GetCurrentProcess().Id;
                string program = FirewallApi.GetProcessName(processId);
                Assert.True(new DataManager().InsertProcessDetails(program, true));
                WriteCustomList("Application", Path.GetFileName(program).ToLower());
                WebFilter filter = StartFilter(new List<bool>());
                ScanOffsets connection = new ScanOffsets();
                connection.SetSmallOffset(processId);
                connection.SetLargeOffset(31);
                RegionCatalog.ActiveConnections.Add(connection);
                try
                {
                    HttpMessage request = new HttpMessage("GET / HTTP/1.1\r\nHost: open.example\r\n\r\n");
                    Assert.Equal(FilterAction.Block, ((FilterBase)filter).OnDataPartAvailable(31, ref request));
                    Assert.Empty(FilterUtils.GetPosted(31));
                    Assert.False(filter.IsAllowedApp(program));
                    Assert.Equal(new[] { "Access " + program }, LogMessages(cEnums.FirewallOperation.BLOCK_APP));
                }
                finally
                {
                    RegionCatalog.ActiveConnections.Remove(connection);
                }
            }
        }

        static HttpMessage ClientHello(string host)
        {
            HttpMessage hello = HttpMessage.Create(HttpStatus.OT_SSL_CLIENT_HELLO, 1);
            byte[] bytes = Encoding.ASCII.GetBytes(host + "\0");
            GCHandle pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            hello.GetStream(0).Write(pinned.AddrOfPinnedObject(), (uint)bytes.Length);
            pinned.Free();
            return hello;
        }

        [Fact]
        public void SslOfListedHostsAndProgramsIsNotInspected()
        {
            using (new TestData())
            {
                RegionCatalog.Settings.InsertFirewallSetting(new ProtectionOptions { IsAllowLog = true, IsAddNewProcess = true, IsAllowHTTPS = true, IsNotifyBlocked = true, IsBlockURL = true });
                uint processId = (uint)Process.GetCurrentProcess().Id;
                WriteCustomList("SSL", "bank.example");
                WriteCustomList("SSLEXE", Path.GetFileName(FirewallApi.GetProcessName(processId)));
                FilterBase filter = StartFilter(new List<bool>());

                HttpMessage listed = ClientHello("www.bank.example"), other = ClientHello("shop.example");
                Assert.Equal(FilterAction.Bypass, filter.OnDataPartAvailable(41, ref listed));
                Assert.Equal(FilterAction.Filter, filter.OnDataPartAvailable(42, ref other));

                ((WebFilter)filter).AddDataReceived((id, info, opened) => { });
                filter.OnConnectionStarted(43, new CertificateInfo { Level = 2, Flags = processId });
                filter.OnConnectionStarted(44, new CertificateInfo { Level = 2, Flags = uint.MaxValue });
                Assert.DoesNotContain(FilterUtils.GetFilters(43), f => f.Key == FilterType.Ssl);
                Assert.Contains(FilterUtils.GetFilters(44), f => f.Key == FilterType.Ssl);
            }
        }
    }
}
