using System.Net;
using System.Net.Sockets;

public sealed class SocketAddressHelper
{
    #region Public Methods Decl

    /// <summary>
    /// The to address.
    /// </summary>
    /// <param name="data">
    /// The raw address bytes.
    /// </param>
    /// <returns>
    /// The <see cref="SocketAddress"/>.
    /// </returns>
    public static SocketAddress ToSocketAddress(byte[] data)
    {
        // Null yields an empty IPv4 address of default size instead of throwing.
        if (null == data)
        {
            return new SocketAddress(AddressFamily.InterNetwork);
        }
        else
        {
            // Byte 0 picks the family, then exactly 28 bytes are copied. data needs at least 28
            // entries or indexing it throws IndexOutOfRangeException; any further bytes are
            // ignored.
            SocketAddress addrRet = new SocketAddress((AddressFamily)data[0], 28);

            for (int i = 0; i < 28; i++)
            {
                addrRet[i] = data[i];
            }

            return addrRet;
        }

    }

    /// <summary>
    /// The get from address.
    /// </summary>
    /// <param name="address">
    /// The address.
    /// </param>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    public static string ToEndPointString(SocketAddress address)
    {
        IPEndPoint endpoint;

        // Every family other than InterNetworkV6 gets an IPv4 template, and Create throws
        // ArgumentException when the families differ.
        if (address.Family == AddressFamily.InterNetworkV6)
        {
            endpoint = new IPEndPoint(System.Net.IPAddress.IPv6None, 0);
        }
        else
        {
            endpoint = new IPEndPoint(0, 0);
        }

        // By creating the AddressFamily specific IPEndPoint, the 
        // sockaddr type parameter is checked, and the 
        // IPEndPoint.Create function will call the appropriate IPEndPoint 
        // constructor.

        endpoint = (IPEndPoint)endpoint.Create(address);

        return endpoint.ToString();
    }

    #endregion
}
