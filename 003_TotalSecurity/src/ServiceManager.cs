using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using TotalSecurity.ActService;

/// <summary>
///     Client for the activation service.
///     The service returns JSON strings which are deserialized to the required
///     objects in each function.
/// </summary>
public sealed class ServiceManager
{
    /// <summary>
    /// </summary>
    internal static string ServiceUrl = "";

    /// <summary>
    /// Filters a window's list by the text. Its only caller, the startup manager, passes an empty
    /// text; nothing in the code shows a filter, so it changes nothing.
    /// </summary>
    public static void ApplyFilters(WindowView window, string text, bool refresh = false)
    {
    }

    /// <summary>
    /// </summary>
    public ServiceManager()
    {
        try
        {
            // ServiceUrl is static, so every new instance overwrites it for all callers. If the
            // read fails, it keeps its previous value.
            ServiceUrl = RegionCatalog.GetServiceUrl();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ServiceManager", ex);
        }
    }

    /// <summary>
    ///     Gets the activation status of a key.
    /// </summary>
    /// <param name="I_Source"> The source requesting the status </param>
    /// <param name="I_Key"> </param>
    /// <param name="UsageRet"> Return of type <c> cRetCode </c></param>
    /// <returns>
    ///     The retcode type will returned <c> cServEnumseRetCode </c>
    ///     And will set the output value <paramref name="UsageRet" />
    /// </returns>
    public cServEnumseRetCode GetActivationStatus(ActivationKeyCode I_Source,
        string I_Key,
        out cRetCode UsageRet)
    {
        // FailedUnknown and a null out value are what the caller gets if the client throws before
        // setting them. The methods below follow the same pattern.
        var retCode = cServEnumseRetCode.FailedUnknown;
        UsageRet = null;
        try
        {
            var svcHelper = new JsonServiceClient<int, cRetCode>();
            // The path is source as an integer, then the key as given, then the serialized machine
            // key. For example, source 2 and key "ABC" give "/2/ABC/" followed by the machine key.
            UsageRet = svcHelper.GetData(ActivationCommand.GetActivationStatus2,
                string.Format("/{0}/{1}/{2}", (int)I_Source, I_Key, Serializer.Serialize(SizeFormatter.GetMachineKey())),
                out retCode);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("ServiceManager|GetActivationStatus|", e);
        }

        return retCode;
    }

    /// <summary>
    ///     Installs the key.
    /// </summary>
    /// <param name="I_Source">The i source.</param>
    /// <param name="I_Key"></param>
    /// <param name="I_Status">The i status.</param>
    /// <param name="InsKyRet">The ins ky return.</param>
    /// <returns>cRetCode.</returns>
    public cServEnumseRetCode InstallKey(ActivationKeyCode I_Source,
        string I_Key,
        int I_Status,
        out cRetCode InsKyRet)
    {
        var retCode = cServEnumseRetCode.FailedUnknown;
        InsKyRet = null;
        try
        {
            var svcHelper = new JsonServiceClient<int, cRetCode>();
            // This uses the same segments as GetActivationStatus, with the status integer added as
            // a fourth segment.
            InsKyRet = svcHelper.GetData(ActivationCommand.InstallKey2,
                string.Format("/{0}/{1}/{2}/{3}", (int)I_Source, I_Key, Serializer.Serialize(SizeFormatter.GetMachineKey()), I_Status),
                out retCode);
            RegionCatalog.Logger.LogInfo(Convert.ToString(Serializer.Serialize(SizeFormatter.GetMachineKey())), new object[0]);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("ServiceManager|InstallKey|", e);
        }
        return retCode;
    }

    /// <summary>
    ///     Installs the trial key.
    /// </summary>
    /// <param name="usrKey">The user key.</param>
    /// <param name="insKyRet">The ins ky return.</param>
    /// <returns>cRetCode.</returns>
    public cServEnumseRetCode InstallTrialKey(cUserKey usrKey, out cRetCode insKyRet)
    {
        var retCode = cServEnumseRetCode.FailedUnknown;
        insKyRet = null;
        try
        {
            // The whole cUserKey is posted as the body with an empty path suffix. The ref flag is
            // passed in as false.
            var svcHelper = new JsonServiceClient<cUserKey, cRetCode>();
            var isDevServer = false;
            insKyRet = svcHelper.PostData(ActivationCommand.ExpireKey, usrKey, string.Empty, out retCode, ref isDevServer);
            RegionCatalog.Logger.LogInfo(Convert.ToString(Serializer.Serialize(SizeFormatter.GetMachineKey())), new object[0]);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("ServiceManager|InstallKey|", e);
        }

        return retCode;
    }

    /// <summary>
    ///     Reinstalls the trial key.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="insKyRet">The ins ky return.</param>
    /// <returns>cRetCode.</returns>
    public cServEnumseRetCode ReInstallTrialKey(string key, out cRetCode insKyRet)
    {
        var retCode = cServEnumseRetCode.FailedUnknown;
        insKyRet = null;
        try
        {
            var svcHelper = new JsonServiceClient<int, cRetCode>();
            // There is no source segment here: the path is just "/key/machinekey".
            insKyRet = svcHelper.GetData(ActivationCommand.updateactivation,
                string.Format("/{0}/{1}", key, Serializer.Serialize(SizeFormatter.GetMachineKey())),
                out retCode);
            RegionCatalog.Logger.LogInfo(Convert.ToString(Serializer.Serialize(SizeFormatter.GetMachineKey())), new object[0]);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("ServiceManager|ReInstallTrialKey|", e);
        }
        return retCode;
    }

    /// <summary>
    ///     Gets the product details from the server.
    ///     Without network, or on failure, the current local date and time is returned.
    /// </summary>
    /// <returns></returns>
    public string GetProductDetails()
    {
        // The caller receives either the server's string or the current local time formatted as
        // text. Both are plain strings, so only their content tells them apart.
        var retValue = string.Empty;
        if (!SizeFormatter.IsInternetAvailable())
        {
            var dt = DateTime.Now;
            retValue = dt.ToString("yyyy-MM-dd HH:mm:ss");
            return retValue;
        }
        // The using block disposes the client on every path, including the catch branches.
        using (var client = new TimeoutWebClient())
        {
            try
            {
                // The system proxy is used, and NoCacheNoStore makes every call go to the server
                // instead of reusing a cached response.
                client.Proxy = System.Net.WebRequest.GetSystemWebProxy();
                var policy = new System.Net.Cache.HttpRequestCachePolicy(
                    System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                client.CachePolicy = policy;
                var str = string.Format("{0}{1}{2}", "https://service.example/getproductdetails", string.Empty, string.Empty);
                var result = client.DownloadData(str);
                DataContractJsonSerializer js = null;
                MemoryStream ms = null;
                // An empty body leaves retValue as string.Empty, not the date fallback. The body
                // must be a JSON string. A JSON null yields null, and any other JSON type throws
                // and falls to the date.
                if (result.Length > 0)
                {
                    js = new DataContractJsonSerializer(typeof(string));
                    ms = new MemoryStream(result); 
                    retValue = js.ReadObject(ms) as string; 
                }
                // The raw body is logged only when one was received.
                if (ms != null)
                    RegionCatalog.Logger.LogInfo("call output: {0}",
                        new object[] { Encoding.ASCII.GetString(ms.ToArray()) });
                js = null;
                result = null;
                ms?.Dispose();
                policy = null;
            }
            catch (System.Net.WebException wex)
            {
                // An HTTP error status is logged twice: once here and once below. Every
                // WebException ends in the date fallback.
                if (wex.Status == System.Net.WebExceptionStatus.ProtocolError)
                    RegionCatalog.Logger.LogInfo("Exception:{0}, WebExceptionStatus:{1}, HTTP Status Code:",
                        new object[] { wex.ToString(), wex.Status });
                RegionCatalog.Logger.LogInfo(wex.ToString(), new object[0]);
                retValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogInfo(ex.ToString(), new object[0]);
                retValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        return retValue;
    }

    /// <summary>
    ///     Synchronizes the user activation.
    /// </summary>
    /// <param name="activateSync">activation sync DTO.</param>
    /// <param name="outRetCode">The out return ok.</param>
    /// <returns>cRetCode.</returns>
    public cServEnumseRetCode UserActivateSync(cUserActivateSync activateSync, out cRetCode outRetCode)
    {
        var retCode = cServEnumseRetCode.FailedUnknown;
        outRetCode = null;
        try
        {
            var svcHelper = new JsonServiceClient<cUserActivateSync, cRetCode>();
            var isDevServer = false;
            // The sync DTO is posted as the body under the UserActivateSync command, with an empty
            // path suffix.
            outRetCode = svcHelper.PostData(ActivationCommand.UserActivateSync, activateSync,
                string.Empty, out retCode, ref isDevServer);
            RegionCatalog.Logger.LogInfo(Convert.ToString(Serializer.Serialize(SizeFormatter.GetMachineKey())), new object[0]);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("ServiceManager|ActivationKeyDate|", e);
        }
        return retCode;
    }
}
