/*
 * Scans and changes the state of a browser extension by running an external tool found through
 * RegionCatalog.GetToolPath, with "addonstate", "addon" and "addonuninstall" arguments, and
 * reading the JSON it prints. StartWebScan rebuilds the shared ScanResults list from the tool's
 * per-browser report. FixAllExtensionIssues takes such a list and sends each entry's toggled state
 * back to the tool. Progress events are private and can only be subscribed through the Add/Remove
 * methods, and every raise is guarded by a null check. Tool and parsing failures are caught and
 * logged inside each method, so callers get default or fallback values rather than exceptions.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel.Security;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.WebBase;

public sealed class WebScanner : ScanCooldown
{
    // Fields
    public List<WebScanResult> ScanResults = new List<WebScanResult>();
    public cAddonInfo ExtensionCollector = new cAddonInfo();
    /// <summary>
    /// Launches the external tool; the "read output" variant returns its printed text for JSON
    /// parsing.
    /// </summary>
    private SystemHelper AddonScanner = new SystemHelper();
    /// <summary>
    /// Holds the worker passed to the most recent StartWebScan call.
    /// </summary>
    private BackgroundWorker backgroundExtensionScanner = null;
    /// <summary>
    /// Neither this flag nor reportOnly is set by the constructor, so both start false.
    /// </summary>
    private bool autoFixEnabled;
    private bool reportOnly;
    private bool chromeScanEnabled;
    private bool firefoxScanEnabled;
    private bool edgeScanEnabled;
    private bool ieScanEnabled;

    /// <summary>
    /// Private events are reachable only through the matching Add/Remove methods below.
    /// </summary>
    private event ScanStartedHandler ScanStarted;

    private event MessageHandler Message;

    private event ScanCompletedHandler ScanCompleted;

    private event ResultFoundHandler ResultFound;

    private event CountChangedHandler CountChanged;

    private event IndexedResultHandler IndexedResult;

    private event FixFinishedHandler FixFinished;

    // Methods
    public WebScanner()
    {
        // Every browser, Internet Explorer included, starts enabled.
        this.ChromeScanEnabled(true);
        this.FirefoxScanEnabled(true);
        this.EdgeScanEnabled(true);
        this.IeScanEnabled(true);
    }

    public bool ChromeScanEnabled()
    {
        return this.chromeScanEnabled;
    }

    public void ChromeScanEnabled(bool value)
    {
        this.chromeScanEnabled = value;
    }

    public bool FirefoxScanEnabled()
    {
        return this.firefoxScanEnabled;
    }

    public void FirefoxScanEnabled(bool value)
    {
        this.firefoxScanEnabled = value;
    }

    public bool EdgeScanEnabled()
    {
        return this.edgeScanEnabled;
    }

    public void EdgeScanEnabled(bool value)
    {
        this.edgeScanEnabled = value;
    }

    public bool IeScanEnabled()
    {
        return this.ieScanEnabled;
    }

    public void IeScanEnabled(bool value)
    {
        this.ieScanEnabled = value;
    }

    public void AddScanStartedHandler(ScanStartedHandler handler)
    {
        this.ScanStarted += handler;
    }

    public void RemoveScanStartedHandler(ScanStartedHandler handler)
    {
        this.ScanStarted -= handler;
    }

    public void AddMessageHandler(MessageHandler handler)
    {
        this.Message += handler;
    }

    public void RemoveMessageHandler(MessageHandler handler)
    {
        this.Message -= handler;
    }

    public void AddScanCompletedHandler(ScanCompletedHandler handler)
    {
        this.ScanCompleted += handler;
    }

    public void RemoveScanCompletedHandler(ScanCompletedHandler handler)
    {
        this.ScanCompleted -= handler;
    }

    public void AddResultFoundHandler(ResultFoundHandler handler)
    {
        this.ResultFound += handler;
    }

    public void RemoveResultFoundHandler(ResultFoundHandler handler)
    {
        this.ResultFound -= handler;
    }

    public void AddCountChangedHandler(CountChangedHandler handler)
    {
        this.CountChanged += handler;
    }

    public void RemoveCountChangedHandler(CountChangedHandler handler)
    {
        this.CountChanged -= handler;
    }

    public void AddIndexedResultHandler(IndexedResultHandler handler)
    {
        this.IndexedResult += handler;
    }

    public void RemoveIndexedResultHandler(IndexedResultHandler handler)
    {
        this.IndexedResult -= handler;
    }

    public void AddFixFinishedHandler(FixFinishedHandler handler)
    {
        this.FixFinished += handler;
    }

    public void RemoveFixFinishedHandler(FixFinishedHandler handler)
    {
        this.FixFinished -= handler;
    }

    public bool AutoFixEnabled()
    {
        return this.autoFixEnabled;
    }

    public void AutoFixEnabled(bool value)
    {
        this.autoFixEnabled = value;
    }

    public bool ReportOnly()
    {
        return this.reportOnly;
    }

    public void ReportOnly(bool value)
    {
        this.reportOnly = value;
    }

    /// <summary>
    /// Only the Chrome, Firefox and Edge flags are counted; the Internet Explorer flag has no
    /// effect on the result, so the maximum is 3.
    /// </summary>
    public int CountEnabledOptions()
    {
        int num = 0;
        if (this.ChromeScanEnabled())
        {
            num++;
        }
        if (this.FirefoxScanEnabled())
        {
            num++;
        }
        if (this.EdgeScanEnabled())
        {
            num++;
        }
        return num;
    }

    public void StartWebScan(ref BackgroundWorker backgroundWorker1, bool reportProgress)
    {
        try
        {
            int count = this.CountEnabledOptions();
            this.backgroundExtensionScanner = backgroundWorker1;
            // ScanStarted receives the enabled-option count, not the number of results the tool
            // will report.
            if ((this.ScanStarted != null) && reportProgress)
            {
                this.ScanStarted(count);
            }
            if (this.ScanResults == null)
            {
                this.ScanResults = new List<WebScanResult>();
            }
            else
            {
                this.ScanResults.Clear();
            }
            // Returning here still runs the finally block, so ScanCompleted fires with an empty
            // ScanResults list when the tool is missing.
            if (!File.Exists(RegionCatalog.GetToolPath()))
            {
                return;
            }
            // With no browser enabled the tool is not launched, but the results are still cleared
            // and completion is still reported.
            if (count != 0)
            {
                string datas = this.AddonScanner.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), "addonstate all", true, false, true);
                RegionCatalog.Logger.LogInfo("addonstate all={0}", new object[] { datas });
                if (!string.IsNullOrEmpty(datas))
                {
                    // ParseJsonField returns null on malformed output; ForEach on that null
                    // throws, and the catch below logs it.
                    List<WebProperties> listFinalBrowsers = this.ParseJsonField<List<WebProperties>>(datas, "data");
                    // Loads the template list before any item lookup, because GetCWebItem is
                    // called for each parsed browser entry in the loop below.
                    this.ExtensionCollector.lstTemplate = this.ExtensionCollector.DataList();
                    listFinalBrowsers.ForEach(delegate (WebProperties properties) {
                        eBrowserType keyByItem = (eBrowserType) properties.BrowserID;
                        cWebItem item = this.ExtensionCollector.GetCWebItem(properties);
                        // Marks the item as an issue only when the tool reports NotInstalled.
                        this.SetIssueFlag(item, (eExtensionStatus) properties.State);
                        WebScanResult result = new WebScanResult {
                            wbType = keyByItem,
                            Status = (eExtensionStatus) properties.State
                        };
                        this.ScanResults.Add(result);
                        if ((this.ResultFound != null) && reportProgress)
                        {
                            if (this.CountChanged != null)
                            {
                                // Counts results that are neither InstalledEnable nor
                                // BrowserNotInstalled; for example, Enable, NotInstalled and
                                // InstalledDisable give 2. It fires only when a ResultFound
                                // handler is also attached.
                                this.CountChanged(this.ScanResults.Count<WebScanResult>(p => p.Status != eExtensionStatus.InstalledEnable && p.Status != eExtensionStatus.BrowserNotInstalled));
                            }
                            this.ResultFound(result);
                        }
                    });
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|StartWebScan", ex);
        }
        finally
        {
            // Runs after success, early return or a caught exception alike, so subscribers always
            // get a completion signal when reportProgress is true.
            if ((this.ScanCompleted != null) && reportProgress)
            {
                this.ScanCompleted();
            }
        }
    }

    /// <summary>
    /// Maps a status to a required action: NotInstalled needs an install, InstalledDisable and
    /// InstalledNotConfigured need enabling, and every other value, listed or not, yields None.
    /// </summary>
    internal eExtensionStatActionRequired GetExtensionActionRequired(eExtensionStatus stat)
    {
        eExtensionStatActionRequired none = eExtensionStatActionRequired.None;
        try
        {
            switch (stat)
            {
                case eExtensionStatus.None:
                case eExtensionStatus.InstalledEnable:
                case eExtensionStatus.BrowserNotInstalled:
                case eExtensionStatus.InstalledEnableGPO:
                case eExtensionStatus.BrowserNotCompatible:
                case eExtensionStatus.FrameworkNotFound:
                case eExtensionStatus.BrowserNotScanned:
                    return eExtensionStatActionRequired.None;

                case eExtensionStatus.NotInstalled:
                    return eExtensionStatActionRequired.InstallNow;

                case eExtensionStatus.InstalledDisable:
                case eExtensionStatus.InstalledNotConfigured:
                    return eExtensionStatActionRequired.EnableNow;
            }
            none = eExtensionStatActionRequired.None;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|GetExtensionActionStat", ex);
        }
        return none;
    }

    /// <summary>
    /// Overwrites IsIssue each time, so a status other than NotInstalled clears a flag set earlier.
    /// </summary>
    public void SetIssueFlag(cWebItem webitem, eExtensionStatus eStat)
    {
        webitem.IsIssue = eStat == eExtensionStatus.NotInstalled;
    }

    /// <summary>
    /// The tool's JSON carries the payload as a string inside the named field, so the outer object
    /// is parsed first and that field's string is then deserialized a second time into T.
    /// </summary>
    public T ParseJsonField<T>(string scanResult, string inner)
    {
        try
        {
            JObject obj2 = (JObject) JsonConvert.DeserializeObject(scanResult);
            return JsonConvert.DeserializeObject<T>(obj2[inner].Value<string>());
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|ParseJson|input" + scanResult, ex);
        }
        // Reached after any parse failure, so reference types such as lists come back null.
        return default(T);
    }

    /// <summary>
    /// Queries one browser by its enum name; a null parse result makes the State access throw, and
    /// the catch turns that into None.
    /// </summary>
    public eExtensionStatus GetSingleExtensionStatus(eBrowserType btype)
    {
        try
        {
            string datas = this.AddonScanner.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), "addonstate " + btype.ToString(), true, false, true);
            if (!string.IsNullOrEmpty(datas))
            {
                return (eExtensionStatus) this.ParseJsonField<WebProperties>(datas, "data").State;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|GetSingleExtensionStatus", ex);
        }
        return eExtensionStatus.None;
    }

    /// <summary>
    /// Returns the state that was requested, not one read back from the tool; call
    /// QuerySingleExtensionStatus to confirm it.
    /// </summary>
    public eExtensionStatus SetSingleExtensionStatus(eBrowserType btype, eExtensionStatus estat, bool isGPO)
    {
        eExtensionStatus none = eExtensionStatus.None;
        try
        {
            // Example: a current state of InstalledDisable is sent as NotInstalled, and
            // NotInstalled is sent as InstalledEnable.
            none = this.GetToggledExtensionStatus(estat, btype == eBrowserType.GoogleChrome);
            RegionCatalog.Logger.LogInfo("addon {0} {1}", new object[] { btype.ToString(), (int) none });
            this.AddonScanner.RunProcess(RegionCatalog.GetToolPath(), string.Format("addon {0} {1}", btype.ToString(), (int) none), isGPO, true, false);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|SetSingleExtensionStatus", ex);
        }
        return none;
    }

    /// <summary>
    /// The estat argument is the fallback, returned unchanged when the tool prints nothing, parsing
    /// fails or an exception is caught.
    /// </summary>
    public eExtensionStatus QuerySingleExtensionStatus(eBrowserType btype, eExtensionStatus estat, bool isGPO)
    {
        try
        {
            string datas = this.AddonScanner.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), string.Format("addonstate {0}", btype.ToString()), isGPO, false, true);
            RegionCatalog.Logger.LogInfo("addonstate {0}={1}", new object[] { btype.ToString(), datas });
            if (!string.IsNullOrEmpty(datas))
            {
                WebProperties properties = this.ParseJsonField<WebProperties>(datas, "data");
                if (properties != null)
                {
                    estat = (eExtensionStatus) properties.State;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GeneralSettingsViewModel|GetSingleExtensionStatus", ex);
        }
        return estat;
    }

    public bool FixAllExtensionIssues(ref List<WebScanResult> lstResults, ref int resultCount)
    {
        try
        {
            if (lstResults != null)
            {
                if (this.CountChanged != null)
                {
                    this.CountChanged(lstResults.Count<WebScanResult>());
                }
                // Numbering continues from the caller's resultCount; with resultCount 5 and two
                // entries, IndexedResult receives 6 and then 7.
                int fixedCount = resultCount;
                // The delegate always returns true, so All visits every entry instead of stopping
                // early.
                lstResults.All<WebScanResult>(delegate(WebScanResult sd) {
                    RegionCatalog.Logger.LogInfo("addon {0} 3", new object[] { sd.wbType.ToString() });
                    // Each entry holds the state StartWebScan found; its toggled state is sent as
                    // the numeric target state. The log line always records "3" regardless of the
                    // value actually sent.
                    this.AddonScanner.RunProcess(RegionCatalog.GetToolPath(), string.Format("addon {0} {1}", sd.wbType.ToString(), (int) this.GetToggledExtensionStatus(sd.Status, sd.wbType == eBrowserType.GoogleChrome)), false, true, false);
                    fixedCount++;
                    if (this.IndexedResult != null)
                    {
                        this.IndexedResult(fixedCount, sd);
                    }
                    return true;
                });
                // An exception inside the loop skips this call, so FixFinished fires only when
                // every entry was processed.
                if (this.FixFinished != null)
                {
                    this.FixFinished(false);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|FixAllExtensionIssues", ex);
        }
        // Reached on every path, including success.
        return false;
    }

    /// <summary>
    /// Swaps between the installed group and NotInstalled, and maps browser-level states to None;
    /// values not listed keep the default InstalledEnable.
    /// </summary>
    public eExtensionStatus GetToggledExtensionStatus(eExtensionStatus stat, bool isChrome)
    {
        eExtensionStatus result = eExtensionStatus.InstalledEnable;
        switch (stat)
        {
            case eExtensionStatus.None:
            case eExtensionStatus.NotInstalled:
            case eExtensionStatus.FrameworkNotFound:
                result = eExtensionStatus.InstalledEnable;
                break;

            case eExtensionStatus.InstalledEnable:
            case eExtensionStatus.InstalledDisable:
            case eExtensionStatus.InstalledNotConfigured:
            case eExtensionStatus.InstalledEnableGPO:
                result = eExtensionStatus.NotInstalled;
                break;

            case eExtensionStatus.BrowserNotInstalled:
            case eExtensionStatus.BrowserNotCompatible:
            case eExtensionStatus.BrowserNotScanned:
                result = eExtensionStatus.None;
                break;
        }
        return result;
    }

    /// <summary>
    /// Groups statuses into the string codes "1" to "4", and any unlisted value falls back to "1".
    /// </summary>
    public string GetExtensionStatusCode(eExtensionStatus stat)
    {
        switch (stat)
        {
            case eExtensionStatus.None:
            case eExtensionStatus.BrowserNotInstalled:
            case eExtensionStatus.BrowserNotCompatible:
            case eExtensionStatus.FrameworkNotFound:
            case eExtensionStatus.BrowserNotScanned:
                return "1";

            case eExtensionStatus.NotInstalled:
                return "4";

            case eExtensionStatus.InstalledEnable:
            case eExtensionStatus.InstalledEnableGPO:
                return "2";

            case eExtensionStatus.InstalledDisable:
            case eExtensionStatus.InstalledNotConfigured:
                return "3";
        }
        return "1";
    }

    /// <summary>
    /// The tool's output is discarded; success turns false only when running the tool throws.
    /// </summary>
    internal bool UninstallAllAddons(bool isGPO)
    {
        bool success = true;
        try
        {
            this.AddonScanner.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), "addonuninstall all", isGPO, false, true);
        }
        catch (Exception ex)
        {
            success = false;
            RegionCatalog.Logger.LogError("cWebScanner|UninstallAllAddon", ex);
        }
        return success;
    }

    internal void InstallExtensionForBrowser(eBrowserType browser)
    {
        try
        {
            // Always sends the fixed code 3, whatever the browser's current state is.
            string str = string.Format("addon {0} 3", browser.ToString());
            RegionCatalog.Logger.LogInfo(str, new object[0]);
            this.AddonScanner.RunProcess(RegionCatalog.GetToolPath(), str, false, true, false);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWebScanner|InstallExtensionByBrowser", ex);
        }
    }

    // Nested Types
    public delegate void CountChangedHandler(int totalRecords);

    public delegate void FixFinishedHandler(bool reportIssue);

    /// <summary>
    /// The index counts up from the resultCount passed to FixAllExtensionIssues, not from zero.
    /// </summary>
    public delegate void IndexedResultHandler(int index, WebScanResult scanResult);

    public delegate void ResultFoundHandler(WebScanResult scanResult);

    public delegate void ScanCompletedHandler();

    /// <summary>
    /// Receives the CountEnabledOptions value computed at the start of StartWebScan.
    /// </summary>
    public delegate void ScanStartedHandler(int totalScan);

    public delegate void MessageHandler(string imageSource, cEnums.eSubTypes mContent);
}
