/*
 * Holds a URL string, a System.Uri parsed from that same string, and an optional display name
 * taken from the second constructor argument.
 */
using System;
using System.Net.Cache;

public sealed class ServiceEndpoint
{
    private string displayName;

    private Uri uri;

    private string url;

    public ServiceEndpoint(string RelativeUri)
    {
      SetUrl(RelativeUri);
      // new Uri(string) throws UriFormatException unless the string is an absolute URI, so
      // relative input fails construction.
      uri = new Uri(RelativeUri);
    }

    public ServiceEndpoint(string RelativeUri, string pFileToUpload)
    {
      displayName = pFileToUpload;
      SetUrl(RelativeUri);
      uri = new Uri(RelativeUri);
    }

    public string GetDisplayName()
    {
      return displayName;
    }
    public void SetDisplayName(string p_value)
    {
      if (!(displayName != p_value))
        return;
      displayName = p_value;
    }

    public string GetUrl()
    {
      return url;
    }

    public void SetUrl(string p_value)
    {
      url = p_value;
    }
}
