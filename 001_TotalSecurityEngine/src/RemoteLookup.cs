using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Asks a lookup service one question: the record type and the query go as one UDP datagram to
/// "host:port", and the text of the reply datagram is the answer. When no answer can be had, the
/// failure is the answer.
/// </summary>
public static class RemoteLookup
{
    public enum LookupFlags
    {
        NONE
    }

    /// <summary>The licence server's address.</summary>
    public static string ServiceAddress
    {
        get { return RegionCatalog.GetLicenseServer(); }
    }

    public static string Query(string address, string query, LookupFlags flags, string recordType)
    {
        try
        {
            string[] hostAndPort = address.Split(':');
            using (UdpClient client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 5000;
                client.Connect(hostAndPort[0], int.Parse(hostAndPort[1]));
                byte[] request = Encoding.UTF8.GetBytes(recordType + " " + query);
                client.Send(request, request.Length);
                IPEndPoint from = null;
                return Encoding.UTF8.GetString(client.Receive(ref from));
            }
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
}
