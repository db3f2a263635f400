/*
 * Sends HTTP POST requests through TimeoutWebClient and turns the reply into an object or a
 * string, reporting the outcome in an UpdateResult out parameter. Each method sets that status to
 * Error at the start and changes it to Success only after the request and the reply handling
 * finish. A caught WebException gives NoInternet, and any other exception leaves Error. The two
 * methods that return objects take their proxy from RegionCatalog.Settings and log through
 * RegionCatalog.Logger; UploadFileAsText sets no proxy and appends failures to a local file. Every
 * method turns off caching and returns null when the reply body is empty or the call fails.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Runtime.Serialization.Json;

public sealed class ServiceClient
{
    public ServiceClient()
    { }

    /// <summary>
    /// Serializes input to JSON and posts it to serviceUri. The serializer is built from input's
    /// runtime type rather than TInput, so a derived object is written with its own members. A null
    /// input throws at GetType, outside the inner catch blocks, so that exception reaches the
    /// caller after the finally block has logged.
    /// </summary>
    public TOutput PostJson<TInput, TOutput>(string serviceUri, TInput input, out UpdateResult status) where TOutput : class
    {
        TOutput result = default(TOutput);
        status = UpdateResult.Error;

        try
        {
            Type inputType = input.GetType();
            using (TimeoutWebClient mwebcli = new TimeoutWebClient())
            {
                try
                {
                    mwebcli.Proxy = RegionCatalog.Settings.LoadProxySettings();
                    HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                    mwebcli.CachePolicy = policy;
                    mwebcli.Headers["Content-type"] = "application/json";
                    mwebcli.SetTimeout(180000);
                    MemoryStream requestStream = new MemoryStream();
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(inputType);
                    serializer.WriteObject(requestStream, input);
                    // The request bytes are decoded as ASCII only for this log line, so non-ASCII
                    // characters appear as question marks in the log; the bytes sent are not
                    // changed.
                    RegionCatalog.Logger.LogInfo("call input: {0}", System.Text.Encoding.ASCII.GetString(requestStream.ToArray()));
                    byte[] response = mwebcli.UploadData(serviceUri, "POST", requestStream.ToArray());
                    System.IO.MemoryStream buf = null;
                    if (response.Length > 0)
                    {
                        buf = new MemoryStream(response);
                        DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(TOutput));
                        // The as cast yields null instead of throwing when the object read is not
                        // a TOutput. A reply that is not valid JSON makes ReadObject throw, which
                        // the general catch logs while status stays Error.
                        result = deserializer.ReadObject(buf) as TOutput;
                    }
                    if (requestStream != null)
                    {
                        requestStream.Dispose();
                    }
                    serializer = null;
                    policy = null;
                    // Success is set even when the reply body was empty and result is still null,
                    // so callers must check both the status and the returned value.
                    status = UpdateResult.Success;
                }
                catch (WebException wex)
                {
                    // Every WebException, including HTTP error statuses and timeouts, is reported
                    // as NoInternet; protocol errors are also logged at error level.
                    status = UpdateResult.NoInternet;
                    if (wex.Status == WebExceptionStatus.ProtocolError)
                    {
                        RegionCatalog.Logger.LogError("Exception:{0}, WebExceptionStatus:", wex);
                    }
                    RegionCatalog.Logger.LogInfo("Exception:{0}, WebExceptionStatus:{1}", wex.ToString(), wex.Status);
                }
                catch (Exception e)
                {
                    RegionCatalog.Logger.LogError(string.Empty, e);
                }
            }
        }
        finally
        {
            RegionCatalog.Logger.LogInfo("PostDataToService:Exit-Called:" + serviceUri + ", With Error Code:" + status.ToString());
        }
        return result;
    }

    /// <summary>
    /// Posts the file at filePath and reads a JSON reply into TOutput, handling status the same way
    /// as PostJson. The catch blocks sit outside the using statement, so the client is already
    /// disposed when a failure is logged.
    /// </summary>
    public TOutput UploadFileAsObject<TOutput>(string serviceURI, string filePath, out UpdateResult avrStatus) where TOutput : class
    {
        TOutput result = default(TOutput);
        avrStatus = UpdateResult.Error;
        try
        {
            using (TimeoutWebClient mwebcli = new TimeoutWebClient())
            {
                mwebcli.Proxy = RegionCatalog.Settings.LoadProxySettings();
                HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                mwebcli.CachePolicy = policy;
                mwebcli.SetTimeout(600000);
                byte[] responseArray = mwebcli.UploadFile(serviceURI, "POST", filePath);
                MemoryStream str = null;
                if (responseArray.Length > 0)
                {
                    str = new MemoryStream(responseArray);
                    DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(TOutput));
                    result = deserializer.ReadObject(str) as TOutput;
                }
                policy = null;
                avrStatus = UpdateResult.Success;
            }
        }
        catch (WebException wex)
        {
            avrStatus = UpdateResult.NoInternet;
            if (wex.Status == WebExceptionStatus.ProtocolError)
            {
                RegionCatalog.Logger.LogError("Exception:{0}, WebExceptionStatus:", wex);
            }
            RegionCatalog.Logger.LogInfo("Exception:{0}, WebExceptionStatus:{1}", wex.ToString(), wex.Status);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError(string.Empty, e);
        }
        finally
        {
            RegionCatalog.Logger.LogInfo("PostDataToService:Exit-Called:" + serviceURI + ", With Error Code:" + avrStatus.ToString());
        }
        return result;
    }

    /// <summary>
    /// Uploads a file like UploadFileAsObject but returns the reply as text. StreamReader decodes
    /// it as UTF-8 unless the bytes begin with a byte order mark.
    /// </summary>
    public string UploadFileAsText(string serviceUri, string filePath, out UpdateResult status)
    {
        string buf = null;
        status = UpdateResult.Error;
        try
        {
            using (TimeoutWebClient wc = new TimeoutWebClient())
            {
                HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                wc.CachePolicy = policy;
                wc.SetTimeout(600000);
                byte[] responseArray = wc.UploadFile(serviceUri, "POST", filePath);
                MemoryStream ms = null;
                if (responseArray.Length > 0)
                {

                    ms = new MemoryStream(responseArray);
                    using (StreamReader streamReader = new StreamReader(ms))
                    {
                        buf = streamReader.ReadToEnd();
                    }
                }
                policy = null;
                status = UpdateResult.Success;
            }
        }
        catch (WebException ex)
        {
            status = UpdateResult.NoInternet;
            // Failures go to upload.log, resolved against the current directory, instead of
            // RegionCatalog.Logger. AppendAllText creates the file if it does not exist, and no
            // line break is written between entries.
            System.IO.File.AppendAllText("upload.log", String.Format("Exception:{0}, WebExceptionStatus:{1}", ex.ToString(), ex.Status));
        }
        catch (Exception ex)
        {
            System.IO.File.AppendAllText("upload.log", String.Format("Exception:{0}", ex.ToString()));
        }
        return buf;

    }
}
