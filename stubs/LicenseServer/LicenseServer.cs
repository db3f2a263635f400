// A plain stand-in for the product's licence server, which can't be had here. It answers every
// lookup RemoteLookup sends with a refusal, and keeps the queries it was asked.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class LicenseServer : IDisposable
{
    public const string Refusal = "refused";

    private readonly UdpClient socket;
    private readonly Thread thread;

    public LicenseServer(int port)
    {
        this.socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        this.thread = new Thread(Serve) { IsBackground = true };
        this.thread.Start();
    }

    public List<string> Queries = new List<string>();

    private void Serve()
    {
        try
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] request = this.socket.Receive(ref from);
                lock (this.Queries)
                    this.Queries.Add(Encoding.UTF8.GetString(request));
                byte[] answer = Encoding.UTF8.GetBytes(Refusal);
                this.socket.Send(answer, answer.Length, from);
            }
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }

    public void Dispose()
    {
        this.socket.Close();
    }
}
