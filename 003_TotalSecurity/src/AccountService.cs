using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using TotalSecurity.Model.Common;

// The account service's client (sign-up, sign-in, the account and its devices, scan figures), as
// AccountPageViewModel and MainWindowViewModel call it: JSON over HTTP under the base URL of the
// registry value "serviceurl" (RegionCatalog.GetServiceUrl()), "account/" and the request's name.
public sealed class AccountService
{
    public enum AccountRequest
    {
        SignUp,
        SignIn,
        GetDetails,
        ScanDetails
    }

    public enum AccountResult
    {
        SUCCESS,
        BAD_REQUEST,
        FAILED
    }

    /// <summary>The fields the next request sends.</summary>
    public OrderDetails RequestData = new OrderDetails();

    /// <summary>The account the last successful request answered with.</summary>
    public ResponseDetails Response;

    /// <summary>When false, a failed request is not logged.</summary>
    public bool ShowMessages = true;

    /// <summary>
    /// Posts RequestData; a 400 answer is BAD_REQUEST, any other failure FAILED.
    /// </summary>
    public AccountResult Submit(AccountRequest request)
    {
        try
        {
            using (TimeoutWebClient client = new TimeoutWebClient())
            using (MemoryStream body = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(OrderDetails)).WriteObject(body, this.RequestData);
                client.Headers["Content-Type"] = "application/json";
                byte[] answer = client.UploadData(RegionCatalog.GetServiceUrl() + "account/" + request.ToString().ToLower(), "POST", body.ToArray());
                using (MemoryStream stream = new MemoryStream(answer))
                    this.Response = (ResponseDetails)new DataContractJsonSerializer(typeof(ResponseDetails)).ReadObject(stream);
                return AccountResult.SUCCESS;
            }
        }
        catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.BadRequest)
        {
            if (this.ShowMessages)
                RegionCatalog.Logger.LogError("AccountService|Submit|" + request, ex);
            return AccountResult.BAD_REQUEST;
        }
        catch (Exception ex)
        {
            if (this.ShowMessages)
                RegionCatalog.Logger.LogError("AccountService|Submit|" + request, ex);
            return AccountResult.FAILED;
        }
    }

    /// <summary>The account this machine is signed in to; details stay as they are when there is none.</summary>
    public void GetAccountDetails(ref ResponseDetails details)
    {
        this.RequestData.dvcrc = Convert.ToString(BinarySerializer.GetCrc(SizeFormatter.GetMachineKey()));
        if (this.Submit(AccountRequest.GetDetails) == AccountResult.SUCCESS && this.Response != null)
            details = this.Response;
    }

    /// <summary>The query of the account page's link (AppHost.GetAccountUrl) for an email.</summary>
    public string GetAccountLink(string email, bool encode)
    {
        return "eml=" + (encode ? TotalSecurity.ActService.Serializer.Encode(email) : Uri.EscapeDataString(email));
    }
}

namespace TotalSecurity.Model.Common
{
    /// <summary>The fields an account request sends (sign-up, sign-in, order and scan details).</summary>
    public sealed class OrderDetails
    {
        public int platform;
        public string dvcrc;
        public string dvnm;
        public string dvsr;
        public string eml;
        public string osnm;
        public string osver;
        public string pwd;
        public string fnm;
        public string lnm;
        public short isnotification;
        public string source;
        public string campaign;
        public string medium;
        public string pixel;
        public int trial_days;
        public long uid;
        public long dvid;
        public int infectioncount;
        public int scanfilecount;
    }

    /// <summary>The account the service answers with.</summary>
    public sealed class ResponseDetails
    {
        public string eml;
        public long userid;
        public string fnm;
        public long dvid;
        public List<LsDevice> lsDevices;
    }

    /// <summary>A device of the account.</summary>
    public sealed class LsDevice
    {
        public long dvid;
        public string dvcrc;
    }
}
