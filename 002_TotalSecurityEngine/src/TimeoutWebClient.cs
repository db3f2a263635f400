using System;
using System.Net;

/// <summary>
/// A WebClient whose requests give up after the timeout set through SetTimeout (milliseconds).
/// </summary>
public sealed class TimeoutWebClient : WebClient
{
    private int timeout = 100000;

    /// <summary>Sets the request timeout in milliseconds.</summary>
    public void SetTimeout(int milliseconds)
    {
        this.timeout = milliseconds;
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        WebRequest request = base.GetWebRequest(address);
        request.Timeout = this.timeout;
        return request;
    }
}
