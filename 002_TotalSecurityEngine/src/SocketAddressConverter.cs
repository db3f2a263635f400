/*
 * Converts a raw byte array to a SocketAddress, and a SocketAddress to its address-and-port text.
 */
using System.Net;
using System.Net.Sockets;

public sealed class SocketAddressConverter
{
    /// <returns>Returns the SocketAddress object.</returns>
    public static SocketAddress ToSocketAddress(byte[] arrayAddress)
    {
        // A null array gives an empty IPv4 address.
        if (arrayAddress == null)
        {
            return new SocketAddress(AddressFamily.InterNetwork);
        }

        // Byte 0 sets the address family. The array must hold at least 28 bytes, or the copy loop
        // throws.
        SocketAddress tmp = new SocketAddress((AddressFamily)arrayAddress[0], 28);

        for (int i = 0; i < 28; i++)
        {
            tmp[i] = arrayAddress[i];
        }

        return tmp;
    }

    /// <returns>Returns the a string containing the IP address.</returns>
    public static string ToEndPointString(SocketAddress socketAddress)
    {
        IPEndPoint tmp;

        if (socketAddress.Family == AddressFamily.InterNetworkV6)
        {
            tmp = new IPEndPoint(IPAddress.IPv6None, 0);
        }
        else
        {
            tmp = new IPEndPoint(0L, 0);
        }

        // The seed endpoint only picks the family; Create builds a new endpoint from the socket
        // address.
        tmp = (IPEndPoint)tmp.Create(socketAddress);

        return tmp.ToString();
    }
}
