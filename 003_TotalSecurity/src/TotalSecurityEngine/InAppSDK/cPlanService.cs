using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace TotalSecurityEngine.InAppSDK
{
    /// <summary>
    /// The plan (pricing) service: asks the service under the registry value serviceurl for a
    /// product's or a country's plans and reads its JSON answer. A failed call throws to the
    /// caller, which logs it.
    /// </summary>
    public sealed class cPlanService
    {
        public PlanInfo GetPlanPrice(string productCode, string planId)
        {
            return Read("plan?pcode=" + Uri.EscapeDataString(productCode) + "&planid=" + Uri.EscapeDataString(planId ?? ""));
        }

        public PlanInfo SetDefaultPlan(string countryCode)
        {
            return Read("plan?ccode=" + Uri.EscapeDataString(countryCode));
        }

        public PlanInfo SetDefaultInAppPlan(string countryCode)
        {
            return Read("plan?inapp=1&ccode=" + Uri.EscapeDataString(countryCode));
        }

        private static PlanInfo Read(string path)
        {
            using (TimeoutWebClient client = new TimeoutWebClient())
            using (MemoryStream stream = new MemoryStream(client.DownloadData(RegionCatalog.GetServiceUrl() + path)))
            {
                return (PlanInfo)new DataContractJsonSerializer(typeof(PlanInfo)).ReadObject(stream);
            }
        }
    }
}
