using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Upgrader;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>A small HTTP server on 127.0.0.1 that answers each request with the test's handler.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalServer(Action<HttpListenerContext> handler)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { handler(context); }
                    finally { context.Response.Close(); }
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>Downloads (FileDownloader) and uploads (ServiceClient, the scan-log upload) against a local server.</summary>
    public class TransferTests
    {
        [DataContract]
        public sealed class Ticket
        {
            [DataMember] public string Name;
            [DataMember] public int Count;
        }

        private static string Md5(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", string.Empty);
        }

        /// <summary>
        /// Serves one file from a bare socket on 127.0.0.1, to any address named in the request (so
        /// it serves as a proxy too), from the byte a Range header asks for; records what was asked.
        /// </summary>
        private sealed class FileServer : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Requests = new List<string>();

            public FileServer(byte[] content)
            {
                listener.Start();
                new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient client;
                        try { client = listener.AcceptTcpClient(); }
                        catch (Exception) { return; }
                        using (client)
                        using (NetworkStream stream = client.GetStream())
                        {
                            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                            string request = reader.ReadLine().Split(' ')[1], line;
                            int from = 0;
                            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                                if (line.StartsWith("Range: bytes="))
                                    from = int.Parse(line.Substring("Range: bytes=".Length).TrimEnd('-'));
                            lock (Requests)
                                Requests.Add(request + " from " + from);
                            byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                                from > 0 ? "206 Partial Content" : "200 OK", content.Length - from));
                            stream.Write(head, 0, head.Length);
                            stream.Write(content, from, content.Length - from);
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public void Dispose()
            {
                listener.Stop();
            }
        }

        [Theory]
        [InlineData(0, true, false, eDownloadStatus.Success)]
        [InlineData(100000, true, false, eDownloadStatus.Success)]
        [InlineData(0, false, false, eDownloadStatus.PartialDownload)]
        [InlineData(100000, true, true, eDownloadStatus.Success)]
        public void DownloadArrivesWholeResumesAPartFileRefusesAWrongMd5AndTakesTheSetProxy(int alreadyThere, bool rightMd5, bool viaProxy, eDownloadStatus expected)
        {
            using (TestData data = new TestData())
            {
                byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7 + i / 256)).ToArray();
                using (FileServer server = new FileServer(content))
                {
                    string local = Path.Combine(data.Root, "update.bin");
                    File.WriteAllBytes(local, content.Take(alreadyThere).ToArray());
                    // Through the proxy the settings name (the server), an address that is never looked up.
                    string url = (viaProxy ? "http://updates.invalid" : "http://127.0.0.1:" + server.Port) + "/files/update.bin";
                    cUpgrade upgrade = new cUpgrade
                    {
                        UpgradeUrl = url,
                        LocalSavePath = local,
                        FileLength = content.Length,
                        Md5Hash = rightMd5 ? Md5(content) : Md5(new byte[1])
                    };
                    cUpdateSettings proxy = new cUpdateSettings { AutoDetectIESettings = !viaProxy, IPAddress = "127.0.0.1", Port = server.Port };
                    Assert.True(RegionCatalog.Settings.SetUpdateSettings(proxy));
                    try
                    {
                        Assert.Equal(expected, new FileDownloader().DownloadResumableFile2(upgrade, false, true));
                    }
                    finally
                    {
                        DeleteRegistryValue("updtsett");
                    }

                    Assert.Equal(new[] { (viaProxy ? url : "/files/update.bin") + " from " + alreadyThere }, server.Requests.ToArray());
                    Assert.Equal(content, File.ReadAllBytes(local));
                }
            }
        }

        private static void DeleteRegistryValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegionCatalog.GetRegistryKeyPath().Substring("HKEY_LOCAL_MACHINE\\".Length)))
                key.DeleteValue(name, false);
        }

        [Theory]
        [InlineData(200)]
        [InlineData(500)]
        public void ScanLogUploadReachesTheServiceAndARefusalGoesToTheFailureLog(int answer)
        {
            using (TestData data = new TestData())
            {
                List<string> requests = new List<string>();
                using (LocalServer server = new LocalServer(context =>
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + "\n" + reader.ReadToEnd());
                    context.Response.StatusCode = answer;
                }))
                {
                    string directory = Environment.CurrentDirectory;
                    RegionCatalog.SetRegistryValue("serviceurl", server.Url, RegistryValueKind.String);
                    try
                    {
                        // The failure log is written in the current folder.
                        Environment.CurrentDirectory = data.Root;
                        ScanResultData log = new ScanResultData { sAppName = "Total Security", sTitle = "Scan log" };

                        new ScanUtils().UploadScanLog(log);
                    }
                    finally
                    {
                        Environment.CurrentDirectory = directory;
                        DeleteRegistryValue("serviceurl");
                    }

                    string request = Assert.Single(requests);
                    Assert.StartsWith("POST /api/Files\n", request);
                    Assert.Matches("name=\"file\"; filename=\"[0-9a-f]{32}\\.xml\"", request);
                    Assert.Contains("href=\"mclog.xsl\"", request);
                    Assert.Contains("<Name>Total Security</Name>", request);
                    Assert.Contains("<Title>Scan log</Title>", request);
                    Assert.Empty(Directory.GetFiles(RegionCatalog.GetTempFolder()));
                    string failures = Path.Combine(data.Root, "upload.log");
                    if (answer == 200)
                        Assert.False(File.Exists(failures));
                    else
                        Assert.Contains("WebExceptionStatus:ProtocolError", File.ReadAllText(failures));
                }
            }
        }

        [Fact]
        public void JsonPostSendsTheObjectAndReadsTheAnswerOrReportsARefusal()
        {
            using (new TestData())
            {
                int answer = 200;
                string received = null;
                using (LocalServer server = new LocalServer(context =>
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        received = context.Request.ContentType + " " + reader.ReadToEnd();
                    context.Response.StatusCode = answer;
                    byte[] reply = Encoding.UTF8.GetBytes("{\"Count\":2,\"Name\":\"done\"}");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }))
                {
                    UpdateResult status;
                    Ticket result = new ServiceClient().PostJson<Ticket, Ticket>(server.Url + "api/tickets", new Ticket { Name = "scan", Count = 1 }, out status);

                    Assert.Equal(UpdateResult.Success, status);
                    Assert.Equal("application/json {\"Count\":1,\"Name\":\"scan\"}", received);
                    Assert.Equal("done", result.Name);
                    Assert.Equal(2, result.Count);

                    answer = 500;
                    Assert.Null(new ServiceClient().PostJson<Ticket, Ticket>(server.Url + "api/tickets", new Ticket { Name = "scan" }, out status));
                    Assert.Equal(UpdateResult.NoInternet, status);
                }
            }
        }
    }
}
