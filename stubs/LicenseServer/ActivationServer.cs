// A plain stand-in for the product's activation and account services (the HTTP JSON services
// ServiceManager and AccountService call under the registry value "serviceurl"), which can't be
// had here. It listens on 127.0.0.1, answers every request with a refusal in the form the client
// reads, and keeps the requests it was sent: an invalid key; for a trial key's reactivation (read
// only as a call that succeeded or failed) a refused call; for sign-up, sign-in and the account's
// details (account/...) 400 Bad Request, which AccountService reads as BAD_REQUEST.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TotalSecurity.ActService;

public sealed class ActivationServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public ActivationServer()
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
        int refusal = (int)cServEnumseKeyStatus.KeyInvalid;
        byte[] answer = Encoding.UTF8.GetBytes("{\"ret\":" + refusal + ",\"KeyDetails\":{\"Status\":" + refusal + "}}");
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try { context = this.listener.GetContext(); }
            catch (Exception) { return; }
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                lock (this.Requests)
                    this.Requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + "\n" + reader.ReadToEnd());
            if (context.Request.RawUrl.StartsWith("/updateactivation/"))
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
            else if (context.Request.RawUrl.StartsWith("/account/"))
                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
            else
            {
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
            }
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        this.listener.Close();
    }
}
