/*
 * Receives JSON text sent by script in a hosted browser page and passes it to the subscribers of
 * delsendInAppDataEve. It logs the payload first, and logs any exception raised while forwarding
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace TotalSecurity.Views.NG
{
    /// <summary>
    /// ComVisible lets a WinForms WebBrowser accept this object as its ObjectForScripting, which
    /// ucPurchaseNag assigns.
    /// </summary>
    [ComVisible(true)]
    public class HtmlInteropInternalTestClass
    {
        public delegate void InAppDataHandler(string sJsonData);
        public event InAppDataHandler delsendInAppDataEve;

        public void sendInAppData(string sJsonData)
        {
            try
            {
                RegionCatalog.Logger.LogInfo("sJsonData : {0}", sJsonData);
                delsendInAppDataEve(sJsonData);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowPurchaseNagViewModel|sendInAppData|", ex);
            }
        }
    }
}
