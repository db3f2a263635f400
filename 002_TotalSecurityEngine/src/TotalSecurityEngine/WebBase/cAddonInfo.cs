using System;
using System.Collections.Generic;
using System.Linq;

namespace TotalSecurityEngine.WebBase
{
    /// <summary>
    /// One entry of the core tool's "addonstate" answer: a browser (eBrowserType) and the state of
    /// the product's extension in it (eExtensionStatus).
    /// </summary>
    public sealed class WebProperties
    {
        public int BrowserID { get; set; }

        public int State { get; set; }
    }

    /// <summary>
    /// The per-browser items of the extension scan.
    /// </summary>
    public sealed class cAddonInfo
    {
        public List<cWebItem> lstTemplate = new List<cWebItem>();

        /// <summary>One item per browser the extension is made for, nothing found yet.</summary>
        public List<cWebItem> DataList()
        {
            return Enum.GetValues(typeof(eBrowserType)).Cast<eBrowserType>().Where(p => p != eBrowserType.Unknown)
                .Select(p => new cWebItem { ExtensionType = p, Status = eExtensionStatus.None }).ToList();
        }

        /// <summary>The item of the browser an entry reports, filled in from it.</summary>
        public cWebItem GetCWebItem(WebProperties properties)
        {
            eBrowserType browser = (eBrowserType)properties.BrowserID;
            cWebItem item = lstTemplate.FirstOrDefault(p => p.ExtensionType == browser);
            if (item == null)
            {
                item = new cWebItem { ExtensionType = browser };
                lstTemplate.Add(item);
            }
            item.Status = (eExtensionStatus)properties.State;
            item.BrowserStatus = item.Status != eExtensionStatus.BrowserNotInstalled;
            return item;
        }
    }
}
