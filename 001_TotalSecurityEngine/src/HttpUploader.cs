/*
 * Sends data to a URL over HTTP in three ways: a serialized JSON object with a JSON reply, a file
 * with a JSON reply, and a file with a plain-text reply. Each call creates its own UploadWebClient
 * with caching turned off and a fixed timeout, so no state is shared between calls. The outcome is
 * reported through an out OperationResult that starts as Error, becomes Success only after the
 * upload and any parsing finish, and becomes NoInternet on any WebException. The returned object
 * or text is null when the reply body is empty or the call fails.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Runtime.Serialization.Json;

public sealed class HttpUploader
{
   public HttpUploader()
   {
   }

   public TOutput UploadJsonObject<TInput, TOutput>(string pErpUrl,
                                                    TInput pErpDataIn,
                                                    out OperationResult pLorrilioCommStatus) where TOutput : class
   {
      TOutput objOut = null;
      pLorrilioCommStatus = OperationResult.Error;

      try
      {
         // The runtime type is used rather than TInput, so an instance of a derived class is
         // written with its own data members.
         var type = pErpDataIn.GetType();
         using (UploadWebClient webClient = new UploadWebClient())
         {
            webClient.Proxy = RegionCatalog.Settings.GetProxy();

            var policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webClient.CachePolicy = policy;
            webClient.Headers[StringTable.GetString2(1544486837)] = StringTable.GetString2(1544423340);
            // The timeout is 180000 ms, which is three minutes; the file uploads below use 600000
            // ms, which is ten minutes.
            webClient.SetTimeout(180000);
            using (var ms = new MemoryStream())
            {
               var ser = new DataContractJsonSerializer(type);
               ser.WriteObject(ms, pErpDataIn);

               // Encoding.ASCII turns any non-ASCII character into '?', but only in this logged
               // copy; the bytes that are sent stay unchanged.
               RegionCatalog.Logger.LogError(StringTable.GetString2(1544486858), Encoding.ASCII.GetString(ms.ToArray()));
               var bytes = webClient.UploadData(pErpUrl, StringTable.GetString2(1544486876), ms.ToArray());
               MemoryStream rms = null;
               // An empty reply leaves objOut null, yet the status still ends as Success.
               if (bytes.Length > 0)
               {
                  using (rms = new MemoryStream(bytes))
                  {
                     var readSer =
                        new DataContractJsonSerializer(typeof(TOutput));
                     // The 'as' cast gives null instead of throwing when the parsed object is not
                     // a TOutput.
                     objOut = readSer.ReadObject(rms) as TOutput;
                  }
               }

               ser = null;
               policy = null;
               // This line is reached only if serialization, upload and parsing all succeed; a
               // malformed reply throws into the general catch, so the status stays Error.
               pLorrilioCommStatus = OperationResult.Success;
            }
         }
      }
      catch (WebException ex)
      {
         // Every WebException, including an HTTP error status from the server, is reported as
         // NoInternet; a ProtocolError is also logged with its exception.
         pLorrilioCommStatus = OperationResult.NoInternet;
         if (ex.Status == WebExceptionStatus.ProtocolError)
         {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544486889), ex);
         }
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544485904), ex.ToString(), ex.Status);
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(string.Empty, ex);
      }
      finally
      {
         // This runs on every path, so the URL and the final status are logged for successes and
         // failures alike.
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544485948) + pErpUrl + StringTable.GetString2(1544485991) + pLorrilioCommStatus.ToString());
      }

      return objOut;
   }

   public TOutput UploadFileForObject<TOutput>(string pErpUrl,
                                               string pFilePath,
                                               out OperationResult pLorrilioCommStatus) where TOutput : class
   {
      TOutput objOut = null;
      pLorrilioCommStatus = OperationResult.Error;

      try
      {
         using (UploadWebClient webClient = new UploadWebClient())
         {
            webClient.Proxy = RegionCatalog.Settings.GetProxy();
            var policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webClient.CachePolicy = policy;
            webClient.SetTimeout(600000);
            // UploadFile reads the file at pFilePath and sends its contents as the request body.
            var bytes = webClient.UploadFile(pErpUrl, StringTable.GetString2(1544486876), pFilePath);
            MemoryStream rms = null;
            if (bytes.Length > 0)
            {
               using (rms = new MemoryStream(bytes))
               {
                  var readSer =
                     new DataContractJsonSerializer(typeof(TOutput));
                  objOut = readSer.ReadObject(rms) as TOutput;
               }
            }
            policy = null;
         }
         // The status is set only after the using block has disposed the client and the reply has
         // been parsed.
         pLorrilioCommStatus = OperationResult.Success;
      }
      catch (WebException ex)
      {
         pLorrilioCommStatus = OperationResult.NoInternet;
         if (ex.Status == WebExceptionStatus.ProtocolError)
         {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544486889), ex);
         }
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544485904), ex.ToString(), ex.Status);
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(string.Empty, ex);
      }
      finally
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544485948) + pErpUrl + StringTable.GetString2(1544485991) + pLorrilioCommStatus.ToString());
      }

      return objOut;
   }

   public string UploadFileForText(string pErpUrl,
                                   string pFilePath,
                                   out OperationResult pLorrilioCommStatus)
   {
      string strOut = null;
      pLorrilioCommStatus = OperationResult.Error;

      try
      {
         using (UploadWebClient webClient = new UploadWebClient())
         {
            var policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            webClient.CachePolicy = policy;
            webClient.SetTimeout(600000);
            var bytes = webClient.UploadFile(pErpUrl, StringTable.GetString2(1544486876), pFilePath);
            MemoryStream rms = null;
            if (bytes.Length > 0)
            {
               using (rms = new MemoryStream(bytes))
               {
                  using (var readSer =
                     new StreamReader(rms))
                  {
                     // StreamReader decodes as UTF-8 by default unless a byte order mark in the
                     // reply says otherwise.
                     strOut = readSer.ReadToEnd();
                  }
               }
            }
            policy = null;
         }
         pLorrilioCommStatus = OperationResult.Success;
      }
      catch (WebException ex)
      {
         pLorrilioCommStatus = OperationResult.NoInternet;
         // This method writes its errors to a file with AppendAllText instead of
         // RegionCatalog.Logger.
         System.IO.File.AppendAllText(StringTable.GetString2(1544486014),
                                      string.Format(StringTable.GetString2(1544485904), ex.ToString(), ex.Status));
      }
      catch (Exception ex)
      {
         System.IO.File.AppendAllText(StringTable.GetString2(1544486014), string.Format(StringTable.GetString2(1544486029), ex.ToString()));
      }

      return strOut;
   }
}
