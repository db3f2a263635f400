/*
 * Sends HTTP POST requests through a TimedWebClient and turns the response body into a result.
 * PostJson serializes an object to JSON, UploadFileJson uploads a file, and both deserialize a
 * JSON reply; UploadFileText uploads a file and returns the reply as text. Each method reports
 * through its out parameter: Error at the start, Success once the body is handled, NoInternet on
 * any WebException, and Error kept on other exceptions. An empty reply body gives a null result
 * together with Success.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Runtime.Serialization.Json;
using System.Text;

public sealed class UploadService
{
    public TOutput PostJson<TInput, TOutput>(string url, TInput InputObj, out ConnectionResult nErrorCode)
      where TOutput : class
    {
      TimedWebClient webClient = default (TimedWebClient);
      MemoryStream memoryStream = default (MemoryStream);
      HttpRequestCachePolicy policy = default (HttpRequestCachePolicy);
      DataContractJsonSerializer serializer = default (DataContractJsonSerializer);
      byte[] contentArray = default (byte[]);
      MemoryStream stream = default (MemoryStream);
      TOutput Output = default (TOutput);
      Output = default (TOutput);
      nErrorCode = ConnectionResult.Error;
      try
      {
        // GetType runs outside the inner catches, so a null input throws out of the method after
        // the exit line logs Error. The serializer is built for this runtime type, not for TInput.
        Type type = InputObj.GetType();
        webClient = new TimedWebClient();
        try
        {
          // The proxy comes from the stored proxy settings. UploadFileJson loads it too, but
          // UploadFileText does not.
          webClient.Proxy = AppHost.csv.LoadProxySettings();
          policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
          webClient.CachePolicy = (RequestCachePolicy) policy;
          webClient.Headers["Content-type"] = "application/json";
          webClient.apx(180000);
          memoryStream = new MemoryStream();
          serializer = new DataContractJsonSerializer(type);
          serializer.WriteObject((Stream) memoryStream, (object) InputObj);
          // The body is decoded as ASCII only for the log. DataContractJsonSerializer writes
          // UTF-8, so non-ASCII characters show as '?' in the log.
          AppHost.ErrorLogger.bbh("call input: {0}", Encoding.ASCII.GetString(memoryStream.ToArray()));
          contentArray = webClient.UploadData(url, "POST", memoryStream.ToArray());
          stream = (MemoryStream) null;
          if (contentArray.Length > 0)
          {
            stream = new MemoryStream(contentArray);
            DataContractJsonSerializer serializer1 = new DataContractJsonSerializer(typeof (TOutput));
            // The as cast yields null rather than throwing when the object is not a TOutput. A
            // malformed body throws instead, lands in the general catch and leaves Error.
            Output = serializer1.ReadObject((Stream) stream) as TOutput;
          }
          if (memoryStream != null)
            memoryStream.Dispose();
          serializer = (DataContractJsonSerializer) null;
          policy = (HttpRequestCachePolicy) null;
          nErrorCode = ConnectionResult.Success;
        }
        catch (WebException ex)
        {
          // Every WebException counts as NoInternet, including ProtocolError replies such as HTTP
          // 500 where the server was reached.
          nErrorCode = ConnectionResult.NoInternet;
          if (ex.Status == WebExceptionStatus.ProtocolError)
            AppHost.ErrorLogger.bbh("Exception:{0}, WebExceptionStatus:", (Exception) ex);
          AppHost.ErrorLogger.bbh("Exception:{0}, WebExceptionStatus:{1}", (object) ex.ToString(), (object) ex.Status);
        }
        catch (Exception ex)
        {
          AppHost.ErrorLogger.bbh("", ex);
        }
        finally
        {
          webClient.Dispose();
        }
      }
      finally
      {
        // This line is logged on every exit, including an exception escaping from GetType or the
        // client constructor.
        AppHost.ErrorLogger.bbh("PostDataToService:Exit-Called:" + url + ", With Error Code:" + nErrorCode.ToString());
      }
      return Output;
    }

    public TOutput UploadFileJson<TOutput>(
      string url,
      string pFileToUpload,
      out ConnectionResult nErrorCode)
      where TOutput : class
    {
      TimedWebClient webClient = default (TimedWebClient);
      HttpRequestCachePolicy policy = default (HttpRequestCachePolicy);
      byte[] contentArray = default (byte[]);
      MemoryStream stream = default (MemoryStream);
      TOutput Output = default (TOutput);
      Output = default (TOutput);
      nErrorCode = ConnectionResult.Error;
      try
      {
        webClient = new TimedWebClient();
        try
        {
          webClient.Proxy = AppHost.csv.LoadProxySettings();
          policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
          webClient.CachePolicy = (RequestCachePolicy) policy;
          // No Content-type header is set here, and WebClient.UploadFile sends the file as a
          // multipart/form-data POST.
          webClient.apx(600000);
          // The file is read at this call, so a missing or locked file fails here and is handled
          // by the catches below.
          contentArray = webClient.UploadFile(url, "POST", pFileToUpload);
          stream = (MemoryStream) null;
          if (contentArray.Length > 0)
          {
            stream = new MemoryStream(contentArray);
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof (TOutput));
            Output = serializer.ReadObject((Stream) stream) as TOutput;
          }
          policy = (HttpRequestCachePolicy) null;
          nErrorCode = ConnectionResult.Success;
        }
        catch (WebException ex)
        {
          nErrorCode = ConnectionResult.NoInternet;
          if (ex.Status == WebExceptionStatus.ProtocolError)
            AppHost.ErrorLogger.bbh("Exception:{0}, WebExceptionStatus:", (Exception) ex);
          AppHost.ErrorLogger.bbh("Exception:{0}, WebExceptionStatus:{1}", (object) ex.ToString(), (object) ex.Status);
        }
        catch (Exception ex)
        {
          AppHost.ErrorLogger.bbh("", ex);
        }
        finally
        {
          webClient.Dispose();
        }
      }
      finally
      {
        AppHost.ErrorLogger.bbh("PostDataToService:Exit-Called:" + url + ", With Error Code:" + nErrorCode.ToString());
      }
      return Output;
    }

    /// <summary>
    /// Returns the reply decoded by StreamReader, which defaults to UTF-8 with byte-order-mark
    /// detection. No proxy settings are loaded here.
    /// </summary>
    public string UploadFileText(
      string url,
      string pFileToUpload,
      out ConnectionResult nErrorCode)
    {
      string str1 = (string) null;
      nErrorCode = ConnectionResult.Error;
      try
      {
        TimedWebClient webClient = new TimedWebClient();
        try
        {
          HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
          webClient.CachePolicy = (RequestCachePolicy) policy;
          webClient.apx(600000);
          byte[] contentArray = webClient.UploadFile(url, "POST", pFileToUpload);
          MemoryStream memoryStream = (MemoryStream) null;
          if (contentArray.Length > 0)
          {
            memoryStream = new MemoryStream(contentArray);
            StreamReader streamReader = new StreamReader((Stream) memoryStream);
            try
            {
              str1 = streamReader.ReadToEnd();
            }
            finally
            {
              streamReader.Dispose();
            }
          }
          policy = (HttpRequestCachePolicy) null;
          nErrorCode = ConnectionResult.Success;
        }
        catch (WebException ex)
        {
          nErrorCode = ConnectionResult.NoInternet;
          // Errors go to upload.log in the current working directory, which is created if missing,
          // rather than to AppHost.ErrorLogger. Entries are appended without a line break.
          File.AppendAllText("upload.log", string.Format("Exception:{0}, WebExceptionStatus:{1}", (object) ex.ToString(), (object) ex.Status));
        }
        catch (Exception ex)
        {
          File.AppendAllText("upload.log", string.Format("Exception:{0}", (object) ex.ToString()));
        }
        finally
        {
          webClient.Dispose();
        }
      }
      catch (Exception ex)
      {
        // The outer catch also receives exceptions from the TimedWebClient constructor and from
        // File.AppendAllText in the inner catches. A failure to write here escapes the method.
        File.AppendAllText("upload.log", string.Format("Exception:{0}", (object) ex.ToString()));
      }
      return str1;
    }
}
