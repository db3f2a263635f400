using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Text;

// The activation service's client and wire types, as ServiceManager and LicenseManager call them:
// JSON over HTTP under the base URL of the registry value "serviceurl" (ServiceManager.ServiceUrl).
namespace TotalSecurity.ActService
{
    public enum cServEnumseRetCode
    {
        Success,
        FailedUnknown
    }

    public enum cServEnumseKeyStatus
    {
        None,
        Unknown,
        NoInternet,
        KeyActive,
        KeyRegisterSuccess,
        KeyAlreadyRegisteredGood,
        KeyExpired,
        KeyInvalid,
        KeyBlackListed,
        NoOfMachinesExceeded
    }

    /// <summary>The key type RegDetails keeps (KeyMode: 1 paid, 2 reactivated trial).</summary>
    public enum cServEnumseKeyType
    {
    }

    public enum ActivationKeyCode
    {
        KeyActivation,
        ManualActivation
    }

    public sealed class cKeyDetails
    {
        public int Status;
        public DateTime? RegisterDate;
        public int? KeyMode;
        public int? ValidityDays;
    }

    public sealed class cRetCode
    {
        public int? ret;
        public cKeyDetails KeyDetails;
    }

    public sealed class cUserKey
    {
        public string key;
        public string macadd;
    }

    public sealed class cUserActivateSync
    {
        public string key;
        public string macaddnew;
        public string macaddold;
        public int installdays;
    }

    /// <summary>
    /// Sends an operation to ServiceManager.ServiceUrl + command + path and reads the JSON answer.
    /// A failed call throws to the caller, which keeps FailedUnknown.
    /// </summary>
    public sealed class JsonServiceClient<TIn, TOut> where TOut : class
    {
        public TOut GetData(ActivationCommand command, string path, out cServEnumseRetCode retCode)
        {
            using (TimeoutWebClient client = new TimeoutWebClient())
                return Read(client.DownloadData(ServiceManager.ServiceUrl + command + path), out retCode);
        }

        public TOut PostData(ActivationCommand command, TIn data, string path, out cServEnumseRetCode retCode, ref bool isDevServer)
        {
            using (TimeoutWebClient client = new TimeoutWebClient())
            using (MemoryStream body = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(TIn)).WriteObject(body, data);
                client.Headers["Content-Type"] = "application/json";
                return Read(client.UploadData(ServiceManager.ServiceUrl + command + path, "POST", body.ToArray()), out retCode);
            }
        }

        private static TOut Read(byte[] answer, out cServEnumseRetCode retCode)
        {
            using (MemoryStream stream = new MemoryStream(answer))
            {
                TOut result = (TOut)new DataContractJsonSerializer(typeof(TOut)).ReadObject(stream);
                retCode = cServEnumseRetCode.Success;
                return result;
            }
        }
    }

    public static class Serializer
    {
        /// <summary>The text as a URL path segment.</summary>
        public static string Serialize(string value)
        {
            return Uri.EscapeDataString(value);
        }

        public static string Encode(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
    }
}

/// <summary>The machine details the activation sends (the UI's system checks: SizeFormatter.cs).</summary>
public static partial class SizeFormatter
{
    /// <summary>The first working network card's address without separators ("001A2B3C4D5E").</summary>
    public static string GetMacAddress()
    {
        NetworkInterface card = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        return card == null ? string.Empty : card.GetPhysicalAddress().ToString();
    }

    /// <summary>The key the service knows this machine by: its name and its card's address.</summary>
    public static string GetMachineKey()
    {
        return Environment.MachineName + GetMacAddress();
    }
}
