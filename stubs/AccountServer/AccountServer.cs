// A plain stand-in for the product's account service (sign-up, sign-in, the account's details:
// the HTTP JSON service AccountService calls under the registry value "serviceurl"), which can't be
// had here. It listens on 127.0.0.1, refuses every request with 400 Bad Request, as the client
// reads a refused sign-in or sign-up, and keeps the requests it was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class AccountServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public AccountServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        this.Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        this.listener.Prefixes.Add(this.Url);
        this.listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public string Url { get; private set; }

    /// <summary>Each request as "METHOD path" and its body on the next line.</summary>
    public List<string> Requests = new List<string>();

    private void Serve()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try { context = this.listener.GetContext(); }
            catch (Exception) { return; }
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                lock (this.Requests)
                    this.Requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + "\n" + reader.ReadToEnd());
            context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        this.listener.Close();
    }
}
