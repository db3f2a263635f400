using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>
    /// The database update (CustomDbDownloader.CheckCustomDb): the update list and its packages come
    /// from a local server named by the registry value "dbupdateurl"; each package is checked
    /// against the list's MD5, inflated and installed.
    /// </summary>
    public class UpdateTests
    {
        private static byte[] Deflate(string text)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(text);
                    deflate.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        private static string Entry(string kind, int version, string name, byte[] content, string url)
        {
            string md5;
            using (MD5 hash = MD5.Create())
                md5 = BitConverter.ToString(hash.ComputeHash(content)).Replace("-", string.Empty);
            return string.Format("<Update><UpdateType>{0}</UpdateType><Version>{1}</Version><FileName>{2}</FileName><Hash>{3}</Hash><DownloadURL>{4}{2}</DownloadURL><Size>{5}</Size></Update>",
                kind, version, name, md5, url, content.Length);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PackagesNewerThanTheLocalDatabaseAreDownloadedCheckedAndInstalledAndADamagedOneIsRefused(bool damaged)
        {
            using (TestData data = new TestData())
            {
                // The local definitions database is at version 5.
                SqliteDatabase local = new SqliteDatabase();
                local.ConnectDatabaseFile(AppHost.GetDefinitionDatabasePath());
                local.ExecuteNonQuery("CREATE TABLE DatabaseDetail (DatabaseDate TEXT, Version INTEGER)");
                local.ExecuteNonQuery("INSERT INTO DatabaseDetail VALUES ('2026-01-01', 5)");
                local.GetConnection().Close();

                string fullText = string.Concat(Enumerable.Repeat("complete database ", 5000));
                byte[] complete = Deflate(fullText), extra = Deflate("extra rules"), old = Deflate("old");
                string installed = RegionCatalog.GetInstallPath() + "CompleteDatabase.db";
                File.Delete(installed);
                string list = null;
                using (LocalServer server = new LocalServer(context =>
                {
                    string name = context.Request.Url.AbsolutePath.TrimStart('/');
                    byte[] body = name == "updates.xml" ? Encoding.UTF8.GetBytes(list)
                        : name == "CompleteDatabase.bin" ? complete.Select((b, i) => damaged && i == 10 ? (byte)~b : b).ToArray()
                        : name == "extra.bin" ? extra : old;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }))
                {
                    list = "<UpdateDetails><DatabaseUpdates>" + Entry("CompleteDatabase", 7, "CompleteDatabase.bin", complete, server.Url)
                        + Entry("MergeUpdate", 6, "extra.bin", extra, server.Url) + Entry("DailyUpdate", 4, "old.bin", old, server.Url)
                        + "</DatabaseUpdates></UpdateDetails>";
                    RegionCatalog.SetRegistryValue("dbupdateurl", server.Url + "updates.xml", RegistryValueKind.String);
                    try
                    {
                        Assert.Equal(cEnums.UpdateComponent.DatabaseUpdate, new CustomDbDownloader().CheckCustomDb());
                    }
                    finally
                    {
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length)))
                            key.DeleteValue("dbupdateurl", false);
                    }
                }

                Assert.Equal(7, AppHost.GetLatestDatabaseVersion());
                string addon = Path.Combine(AppHost.GetAddonFolder(), "extra.db");
                string temp = RegionCatalog.GetTempFolder();
                try
                {
                    if (damaged)
                    {
                        // The complete database fails its MD5 check: nothing is installed and the
                        // packages after it are not fetched.
                        Assert.False(File.Exists(installed));
                        Assert.False(File.Exists(addon));
                        Assert.False(File.Exists(Path.Combine(temp, "extra.bin")));
                    }
                    else
                    {
                        Assert.Equal(fullText, File.ReadAllText(installed));
                        Assert.Equal("extra rules", File.ReadAllText(addon));
                        Assert.False(File.Exists(Path.Combine(temp, "CompleteDatabase.bin")));
                        Assert.False(File.Exists(Path.Combine(temp, "extra.bin")));
                    }
                    // A package not newer than the local database is never fetched.
                    Assert.False(File.Exists(Path.Combine(temp, "old.bin")));
                }
                finally
                {
                    File.Delete(installed);
                }
            }
        }

        [Fact]
        public void UpdaterRunReportsItsStartAndTheUpdatersLinesAndAbortReportsCode100()
        {
            using (new TestData())
            {
                DatabaseUpdateDownloader downloader = new DatabaseUpdateDownloader();
                // Without a listener the first report fails, and so does the run.
                Assert.Equal(UpdateStatus.UnknownError, downloader.StartUpdateDownload(false));

                System.Collections.Generic.List<string> reports = new System.Collections.Generic.List<string>();
                downloader.AddStatusListener(report => reports.Add(report.GetKind() + " " + report.GetCode()));
                // The engine's updater (its stand-in, stubs/AvUpdate) finds nothing to update.
                Assert.Equal(UpdateStatus.UptoDate, downloader.StartUpdateDownload(false));
                downloader.SetAborted(true);
                Assert.Equal(new[] { "Initialize 0", "NoUpdateAvailable 100", "UpdateAborted 100" }, reports.ToArray());
            }
        }
        [Fact]
        public void ActionCenterListsTheServedOffersAndDownloadsTheSetupOfOneNotInstalled()
        {
            using (TestData data = new TestData())
            {
                string exe = Path.Combine(data.Root, "cleaner.exe");
                File.WriteAllText(exe, "installed");
                byte[] setup = Encoding.ASCII.GetBytes("setup program");
                string url = null;
                using (LocalServer server = new LocalServer(context =>
                {
                    byte[] body = context.Request.Url.AbsolutePath == "/actcenter" ? Encoding.UTF8.GetBytes("<ACTDetails><LsItems>"
                        + "<ACTitem><ProductID>1</ProductID><ProductName>Cleaner</ProductName><DownloadURL>" + url + "cleaner.exe</DownloadURL><exepaths>" + exe + "</exepaths></ACTitem>"
                        + "<ACTitem><ProductID>2</ProductID><ProductName>Vpn</ProductName><DownloadURL>" + url + "vpnsetup.exe</DownloadURL></ACTitem>"
                        + "<ACTitem><ProductID>3</ProductID><ProductName>Site</ProductName><DownloadURL>" + url + "page</DownloadURL><DownloadURLIsWeb>true</DownloadURLIsWeb></ACTitem>"
                        + "</LsItems></ACTDetails>") : setup;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }))
                {
                    url = server.Url;
                    RegionCatalog.SetRegistryValue("serviceurl", server.Url, RegistryValueKind.String);
                    try
                    {
                        TotalSecurity.Views.ActDisplayModel[] cards = new UpgradeManager().GetActionCenterDetails().LsItems.Select(i => new TotalSecurity.Views.ActDisplayModel(i)).ToArray();
                        // An installed product is launched, a web offer opened, any other downloaded.
                        Assert.Equal(new[] { "Cleaner True False", "Vpn False False", "Site False True" }, cards.Select(c => c.SAppName + " " + c.InstallStatus + " " + c.OpenInBrowser).ToArray());
                        Assert.Equal(TotalSecurityEngine.Upgrader.eDownloadStatus.Success, cards[1].DownLoadData());
                        Assert.Equal(Path.Combine(RegionCatalog.GetTempFolder(), "vpnsetup.exe"), cards[1].LocalSavePath);
                        Assert.Equal("setup program", File.ReadAllText(cards[1].LocalSavePath));
                    }
                    finally
                    {
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length)))
                            key.DeleteValue("serviceurl", false);
                    }
                }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ProgramUpgradeNewerThanThisVersionIsDownloadedAndMd5CheckedAndADamagedOneIsRefused(bool damaged)
        {
            using (new TestData())
            {
                byte[] setup = Encoding.ASCII.GetBytes("upgrade setup program");
                string md5;
                using (MD5 hash = MD5.Create())
                    md5 = BitConverter.ToString(hash.ComputeHash(setup)).Replace("-", string.Empty);
                string url = null;
                using (LocalServer server = new LocalServer(context =>
                {
                    string name = context.Request.Url.AbsolutePath.TrimStart('/');
                    byte[] body = name == "upgrade" ? Encoding.UTF8.GetBytes("<UDETAILS>"
                        + "<NCONF><UpdateUrl>" + url + "setup.exe</UpdateUrl><Md5Hash>" + md5 + "</Md5Hash><UpdateName>New</UpdateName><UpdateType>ApplicationUpdate</UpdateType><UpdateVersion>99.0.0.0</UpdateVersion><FileLength>" + setup.Length + "</FileLength></NCONF>"
                        + "<NCONF><UpdateUrl>" + url + "old.exe</UpdateUrl><Md5Hash>" + md5 + "</Md5Hash><UpdateName>Old</UpdateName><UpdateType>ApplicationUpdate</UpdateType><UpdateVersion>" + RegionCatalog.GetProductVersion() + "</UpdateVersion><FileLength>1</FileLength></NCONF>"
                        + "</UDETAILS>")
                        : setup.Select((b, i) => damaged && i == 3 ? (byte)~b : b).ToArray();
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }))
                {
                    url = server.Url;
                    RegionCatalog.SetRegistryValue("serviceurl", server.Url, RegistryValueKind.String);
                    try
                    {
                        UpgradeManager manager = new UpgradeManager();
                        System.Collections.Generic.List<TotalSecurityEngine.Upgrader.eDownloadStatus> completed = new System.Collections.Generic.List<TotalSecurityEngine.Upgrader.eDownloadStatus>();
                        manager.AddHandler(new FileDownloader.DownloadStatusHandler((upgrade, status) => completed.Add(status)));
                        Assert.Equal(UpdateStatus.AppAvailable, manager.CheckForUpdates(false, true));
                        Assert.Equal("New", Assert.Single(manager.Updates).UpgradeName);
                        TotalSecurityEngine.Upgrader.eDownloadStatus expected = damaged ? TotalSecurityEngine.Upgrader.eDownloadStatus.PartialDownload : TotalSecurityEngine.Upgrader.eDownloadStatus.Success;
                        Assert.Equal(expected, manager.DownloadUpdates(false));
                        // The screen installs on this event only when it reports Success.
                        Assert.Equal(new[] { expected }, completed.ToArray());
                        Assert.Equal(Path.Combine(RegionCatalog.GetTempFolder(), "setup.exe"), manager.Updates[0].LocalSavePath);
                    }
                    finally
                    {
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length)))
                            key.DeleteValue("serviceurl", false);
                    }
                }
            }
        }
    }
}
