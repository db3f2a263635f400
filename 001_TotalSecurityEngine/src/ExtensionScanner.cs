/*
 * Runs an external tool, found through RegionCatalog.GetToolPath(), to read and change the state
 * of a browser extension. It parses the tool's JSON output into ExtensionInfo objects and maps
 * each status to a required action, a display text or a toggled status. RunScan clears Results,
 * runs the tool once, and hands every parsed entry to an ExtensionBatch that shares a ScanContext
 * and the registry's extension list; the completed handler fires from its finally block. Callers
 * register handlers through Add/Remove methods that update delegate fields without locks.
 * ProcessResults passes an existing result list through a ResultFilter that starts counting at a
 * caller-given index.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static TotalSecurityEngine.Base.cEnums;
using TotalSecurityEngine.WebBase;

/// <summary>
/// Scans the browsers for the state of the protection extension
/// </summary>
public sealed partial class ExtensionScanner : ScannerBase
{
    #region Public Property

    /// <summary>
    /// Each handler field holds a multicast delegate, or null when nothing is registered, and is
    /// changed only through its Add/Remove method pair below.
    /// </summary>
    private ProgressHandler progressHandler;
    private LogHandler logHandler;
    private CompletedHandler completedHandler;
    private ResultHandler resultHandler;
    private CountHandler countHandler;
    private IndexedResultHandler indexedResultHandler;
    private BusyHandler busyHandler;
    private bool isActive;
    private bool isCompleted;
    /// <summary>
    /// Set from RunScan's ref parameter on every scan, before any early return.
    /// </summary>
    private BackgroundWorker mBckWorker;
    /// <summary>
    /// All four report flags start as true because the constructor sets them.
    /// </summary>
    private bool reportProgress;
    private bool reportStatus;
    private bool reportResults;
    private bool reportBusy;

    /// <summary>
    /// RunScan replaces or clears this list at the start of every scan, so results from an earlier
    /// scan never carry over.
    /// </summary>
    public List<WebScanResult> Results = new List<WebScanResult>();
    /// <summary>
    /// RunScan reads the extension list from the registry once per scan and shares it across every
    /// parsed entry.
    /// </summary>
    public ExtensionRegistry Registry = new ExtensionRegistry();
    private SystemHelper systemHelper = new SystemHelper();

    /// <summary>
    /// With these defaults CountEnabledReports returns 3, which is the value RunScan passes to the
    /// progress handler.
    /// </summary>
    public ExtensionScanner()
    {
        SetReportProgress(true);
        SetReportStatus(true);
        SetReportResults(true);
        SetReportBusy(true);
    }

    public bool GetReportProgress()
    {
        return reportProgress;
    }

    public void SetReportProgress(bool d)
    {
        reportProgress = d;
    }

    public bool GetReportStatus()
    {
        return reportStatus;
    }

    public void SetReportStatus(bool d)
    {
        reportStatus = d;
    }

    public bool GetReportResults()
    {
        return reportResults;
    }

    public void SetReportResults(bool d)
    {
        reportResults = d;
    }

    public bool GetReportBusy()
    {
        return reportBusy;
    }

    public void SetReportBusy(bool d)
    {
        reportBusy = d;
    }

    /// <summary>
    /// This is a lock-free update. The loop reads the field, builds the combined delegate and swaps
    /// it in only if the field still holds the value it read; otherwise it retries with the newer
    /// value. Adding the same handler twice registers it twice, and combining with a null field
    /// yields d itself.
    /// </summary>
    public void AddProgressHandler(ProgressHandler d)
    {
        ProgressHandler current = progressHandler;
        ProgressHandler previous;
        do
        {
            previous = current;
            ProgressHandler combined = (ProgressHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref progressHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same compare-exchange loop as the add method. Delegate.Remove drops the last matching entry,
    /// leaves the list unchanged when d was never added, and sets the field to null when the last
    /// handler goes.
    /// </summary>
    public void RemoveProgressHandler(ProgressHandler d)
    {
        ProgressHandler current = progressHandler;
        ProgressHandler previous;
        do
        {
            previous = current;
            ProgressHandler remaining = (ProgressHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref progressHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same lock-free combine loop as AddProgressHandler, applied to the log handler field.
    /// </summary>
    public void AddLogHandler(LogHandler d)
    {
        LogHandler current = logHandler;
        LogHandler previous;
        do
        {
            previous = current;
            LogHandler combined = (LogHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref logHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same lock-free remove loop as RemoveProgressHandler, applied to the log handler field.
    /// </summary>
    public void RemoveLogHandler(LogHandler d)
    {
        LogHandler current = logHandler;
        LogHandler previous;
        do
        {
            previous = current;
            LogHandler remaining = (LogHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref logHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// The completed handler registered here is the one RunScan invokes from its finally block.
    /// </summary>
    public void AddCompletedHandler(CompletedHandler d)
    {
        CompletedHandler current = completedHandler;
        CompletedHandler previous;
        do
        {
            previous = current;
            CompletedHandler combined = (CompletedHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref completedHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveCompletedHandler(CompletedHandler d)
    {
        CompletedHandler current = completedHandler;
        CompletedHandler previous;
        do
        {
            previous = current;
            CompletedHandler remaining = (CompletedHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref completedHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same lock-free combine loop as the other handler methods, applied to the result handler
    /// field.
    /// </summary>
    public void AddResultHandler(ResultHandler d)
    {
        ResultHandler current = resultHandler;
        ResultHandler previous;
        do
        {
            previous = current;
            ResultHandler combined = (ResultHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref resultHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveResultHandler(ResultHandler d)
    {
        ResultHandler current = resultHandler;
        ResultHandler previous;
        do
        {
            previous = current;
            ResultHandler remaining = (ResultHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref resultHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// The count handler is invoked by ProcessResults with the number of items before they are
    /// filtered.
    /// </summary>
    public void AddCountHandler(CountHandler d)
    {
        CountHandler current = countHandler;
        CountHandler previous;
        do
        {
            previous = current;
            CountHandler combined = (CountHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref countHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveCountHandler(CountHandler d)
    {
        CountHandler current = countHandler;
        CountHandler previous;
        do
        {
            previous = current;
            CountHandler remaining = (CountHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref countHandler, remaining, previous);
        } while (current != previous);
    }

    public void AddIndexedResultHandler(IndexedResultHandler d)
    {
        IndexedResultHandler current = indexedResultHandler;
        IndexedResultHandler previous;
        do
        {
            previous = current;
            IndexedResultHandler combined = (IndexedResultHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref indexedResultHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveIndexedResultHandler(IndexedResultHandler d)
    {
        IndexedResultHandler current = indexedResultHandler;
        IndexedResultHandler previous;
        do
        {
            previous = current;
            IndexedResultHandler remaining = (IndexedResultHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref indexedResultHandler, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// The busy handler is invoked by ProcessResults with false once all items have been passed
    /// through the filter.
    /// </summary>
    public void AddBusyHandler(BusyHandler d)
    {
        BusyHandler current = busyHandler;
        BusyHandler previous;
        do
        {
            previous = current;
            BusyHandler combined = (BusyHandler)Delegate.Combine(previous, d);
            current = Interlocked.CompareExchange(ref busyHandler, combined, previous);
        } while (current != previous);
    }

    public void RemoveBusyHandler(BusyHandler d)
    {
        BusyHandler current = busyHandler;
        BusyHandler previous;
        do
        {
            previous = current;
            BusyHandler remaining = (BusyHandler)Delegate.Remove(previous, d);
            current = Interlocked.CompareExchange(ref busyHandler, remaining, previous);
        } while (current != previous);
    }

    public bool GetIsActive()
    {
        return isActive;
    }

    public void SetIsActive(bool d)
    {
        isActive = d;
    }

    public bool GetIsCompleted()
    {
        return isCompleted;
    }

    public void SetIsCompleted(bool d)
    {
        isCompleted = d;
    }

    /// <summary>
    /// Counts the report options that are switched on
    /// </summary>
    public int CountEnabledReports()
    {
        // Only three flags count, so the busy flag never affects the total. For example, progress
        // on, status off and results on gives 2. A total of 0 makes RunScan return before it runs
        // the tool.
        int counter = 0;
        if (GetReportProgress()) { counter++; }
        if (GetReportStatus()) { counter++; }
        if (GetReportResults()) { counter++; }
        return counter;
    }

    /// <summary>
    /// Reads the extension state of all browsers and fills Results
    /// </summary>
    public void RunScan(ref BackgroundWorker BackgroundWorker, bool AGENTTS)
    {
        // The context carries AGENTTS as runEvents. That flag gates the progress and completed
        // handlers here, and the context is shared with the batch.
        ScanContext context = new ScanContext();
        context.runEvents = AGENTTS;
        context.owner = this;
        try
        {
            string result;
            ExtensionBatch batch;
            // The count is taken before the tool and flag checks, so the progress handler still
            // receives it when the scan returns early.
            int rescount = CountEnabledReports();
            mBckWorker = BackgroundWorker;
            if (progressHandler != null && context.runEvents)
            {
                progressHandler(rescount);
            }

            // Clearing happens before the checks below, so an early return leaves Results empty
            // rather than stale.
            if (Results == null)
            {
                Results = new List<WebScanResult>();
            }
            else
            {
                Results.Clear();
            }
            // If the tool is missing the scan returns at once, but the finally block still signals
            // completion.
            if (!System.IO.File.Exists(RegionCatalog.GetToolPath()))
            {
                return;
            }
            if (rescount == 0)
            {
                return;
            }

            // The tool runs once and its output is read as a string; the raw output is logged
            // next.
            result = systemHelper.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), StringTable.GetString2(1544467253), true, false, true);
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544467272), new object[] { result });
            // Empty output adds nothing, and completion is still signalled.
            if (!String.IsNullOrEmpty(result))
            {
                batch = new ExtensionBatch();
                batch.context = context;
                // ReadJsonProperty returns null when the output cannot be read. deLISTS.ForEach
                // then throws, and that exception is caught and logged below.
                List<ExtensionInfo> deLISTS = ReadJsonProperty<List<ExtensionInfo>>(result, StringTable.GetString2(1544446565));
                batch.items = Registry.GetExtensions();
                // Each parsed entry is handed to the batch, which holds both the scan context and
                // the registry list.
                deLISTS.ForEach(batch.ProcessExtension);
            }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544467303), Ex);
        }
        finally
        {
            // Runs on every path, including early returns and caught exceptions, when runEvents is
            // true and a handler is registered.
            if (completedHandler != null && context.runEvents)
            {
                completedHandler();
            }
        }
    }

    /// <summary>
    /// Only NotInstalled maps to InstallNow, and only InstalledDisable and InstalledNotConfigured
    /// map to EnableNow. Every other status, including values outside the listed cases, yields
    /// None.
    /// </summary>
    internal eExtensionStatActionRequired GetRequiredAction(eExtensionStatus status)
    {
        eExtensionStatActionRequired sAGENTS = eExtensionStatActionRequired.None;
        try
        {
            switch (status)
            {
                //If Installed and Enabled, No need to install/enable or Browser not available then also no need to install
                case eExtensionStatus.None:
                case eExtensionStatus.InstalledEnable:
                case eExtensionStatus.BrowserNotInstalled:
                case eExtensionStatus.InstalledEnableGPO:
                case eExtensionStatus.BrowserNotCompatible:
                case eExtensionStatus.FrameworkNotFound:
                case eExtensionStatus.BrowserNotScanned:
                    sAGENTS = eExtensionStatActionRequired.None;
                    break;
                //If Not Installed, then Prompt Action Required to Install
                case eExtensionStatus.NotInstalled:
                    sAGENTS = eExtensionStatActionRequired.InstallNow;
                    break;

                //If installed and but Disabled then prompt Action Required to Enable
                case eExtensionStatus.InstalledDisable:
                case eExtensionStatus.InstalledNotConfigured:
                    sAGENTS = eExtensionStatActionRequired.EnableNow;
                    break;
                default:
                    sAGENTS = eExtensionStatActionRequired.None;
                    break;
            }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544467328), Ex);
        }

        return sAGENTS;
    }

    /// <summary>
    /// Marks the item as an issue when the extension is not installed
    /// </summary>
    public void ApplyIssueFlag(cWebItem webitem, eExtensionStatus extstatus)
    {
        // The flag is overwritten both ways. For example, InstalledDisable sets IsIssue to false,
        // so only a missing extension counts as an issue.
        webitem.IsIssue = extstatus == eExtensionStatus.NotInstalled;
    }

    /// <summary>
    /// Deserializes the JSON held in the given property of the report
    /// </summary>
    public T ReadJsonProperty<T>(string sReport, string sKey)
    {
        // The report is parsed twice. The outer JSON object must hold, under sKey, a string whose
        // text is itself JSON for T; for example {"k":"[...]"} yields a list. Any failure along
        // the way is logged with the full report and gives default(T), which is null for class and
        // list types.
        try
        {
            JObject oSectionJObject = (JObject)JsonConvert.DeserializeObject(sReport);
            string sSection = oSectionJObject[sKey].Value<string>();

            T oReport = JsonConvert.DeserializeObject<T>(sSection);
            return oReport;
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544467375) + sReport, Ex);
        }
        return default(T);
    }

    /// <summary>
    /// Reads the stored extension state of a browser
    /// </summary>
    public eExtensionStatus LoadExtensionState(eBrowserType eBrowser)
    {
        try
        {
            // The tool's argument is a fixed string with the browser's enum name appended
            // directly, without a format call.
            string sBrowser = systemHelper.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), StringTable.GetString2(1544467405) + eBrowser.ToString(), true, false, true);
            if (!String.IsNullOrEmpty(sBrowser))
            {
                ExtensionInfo scanResult = ReadJsonProperty<ExtensionInfo>(sBrowser, StringTable.GetString2(1544446565));
                // State is cast straight to the enum without a range check. Unknown numbers pass
                // through and fall into the default branches of the mapping methods. A null parse
                // result throws here and ends in the catch, which returns None.
                return (eExtensionStatus)scanResult.State;
            }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544467427), Ex);
        }
        return eExtensionStatus.None;
    }

    /// <summary>
    /// Toggles the extension state of a browser and stores it
    /// </summary>
    public eExtensionStatus SaveExtensionStatus(eBrowserType eBrowser, eExtensionStatus status, bool applyToAll)
    {
        eExtensionStatus extnSttus = eExtensionStatus.None;
        try
        {
            // The stored state is the toggle of the given status, not the given status itself. For
            // example, NotInstalled becomes InstalledEnable.
            extnSttus = ToggleStatus(status, eBrowser == eBrowserType.GoogleChrome);
            // The same format string is logged with the browser name and the numeric status, and
            // is then filled with those values to build the tool's arguments.
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466440), new object[] { eBrowser.ToString(), (int)extnSttus });
            systemHelper.RunProcess(RegionCatalog.GetToolPath(), string.Format(StringTable.GetString2(1544466440), eBrowser.ToString(), (int)extnSttus), applyToAll, true, false);
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466460), Ex);
        }
        // Returns the toggled status even when running the tool throws after the toggle, and None
        // only if the toggle itself failed.
        return extnSttus;
    }

    /// <summary>
    /// Reads the current extension state of a browser, keeping the given one when none is stored
    /// </summary>
    public eExtensionStatus RefreshExtensionStatus(eBrowserType eBrowser, eExtensionStatus ExtnStatus, bool applyToAll)
    {
        string sBrowser;

        // Starts from the caller's value, so empty output, an unreadable reply or an exception all
        // return it unchanged.
        eExtensionStatus sExtnStatus = ExtnStatus;
        try
        {
            sBrowser = systemHelper.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), string.Format(StringTable.GetString2(1544466505), eBrowser.ToString()), applyToAll, false, true);
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466524), new object[] { eBrowser.ToString(), sBrowser });
            if (!String.IsNullOrEmpty(sBrowser))
            {
                ExtensionInfo scanResult = ReadJsonProperty<ExtensionInfo>(sBrowser, StringTable.GetString2(1544446565));
                // Unlike LoadExtensionState, a null parse result is checked here, so unreadable
                // output keeps the passed status.
                if (scanResult != null)
                {
                    sExtnStatus = (eExtensionStatus)scanResult.State;
                }
            }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466555), Ex);
        }
        return sExtnStatus;
    }

    /// <summary>
    /// Reports the item count, then runs ResultFilter.ProcessResult over the items through LINQ
    /// All, starting the filter's index at wCountItems. All stops at the first item for which
    /// ProcessResult returns false. When wItems is null, no handler is called.
    /// </summary>
    public bool ProcessResults(ref List<WebScanResult> wItems, ref int wCountItems)
    {
        bool success = false;
        try
        {
            if (wItems != null)
            {
                ResultFilter filter = new ResultFilter();
                filter.scanner = this;
                if (countHandler != null)
                {
                    // This call is not gated by runEvents or by the report flags, unlike the
                    // handler calls in RunScan.
                    countHandler(wItems.Count());
                }
                filter.resultIndex = wCountItems;
                wItems.All(filter.ProcessResult);
                if (busyHandler != null)
                {
                    busyHandler(false);
                }
            }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466611), Ex);
        }
        return success;
    }

    public eExtensionStatus ToggleStatus(eExtensionStatus extnSttus, bool isChrome)
    {
        // A status outside the listed cases keeps this starting value, so it toggles to
        // InstalledEnable.
        eExtensionStatus InstStatus = eExtensionStatus.InstalledEnable;
        switch (extnSttus)
        {
            // The toggle has three groups. Not-yet-installed states become InstalledEnable, every
            // installed state becomes NotInstalled, and states where the browser is unusable
            // become None. For example, InstalledEnableGPO becomes NotInstalled.
            case eExtensionStatus.None:
            case eExtensionStatus.NotInstalled:
            case eExtensionStatus.FrameworkNotFound:
                InstStatus = eExtensionStatus.InstalledEnable;
                break;
            case eExtensionStatus.InstalledEnable:
            case eExtensionStatus.InstalledDisable:
            case eExtensionStatus.InstalledNotConfigured:
            case eExtensionStatus.InstalledEnableGPO:
                InstStatus = eExtensionStatus.NotInstalled;
                break;
            case eExtensionStatus.BrowserNotInstalled:
            case eExtensionStatus.BrowserNotCompatible:
            case eExtensionStatus.BrowserNotScanned:
                InstStatus = eExtensionStatus.None;
                break;
            default:
                break;
        }
        return InstStatus;
    }

    /// <summary>
    /// Returns the action text shown for an extension state
    /// </summary>
    public string GetStatusText(eExtensionStatus eExtnStatus)
    {
        // This default text is the same one used by the unusable-browser group and the default
        // branch, so any unlisted status also gets it.
        string sActionDesc = StringTable.GetString2(1544439334);
        switch (eExtnStatus)
        {
            case eExtensionStatus.None:
            case eExtensionStatus.BrowserNotInstalled:
            case eExtensionStatus.BrowserNotCompatible:
            case eExtensionStatus.FrameworkNotFound:
            case eExtensionStatus.BrowserNotScanned:
                sActionDesc = StringTable.GetString2(1544439334);
                break;
            case eExtensionStatus.NotInstalled:
                // Four distinct texts exist: a neutral one, one for NotInstalled, one for the
                // enabled states and one for the disabled or unconfigured states.
                sActionDesc = StringTable.GetString2(1544466651);
                break;
            case eExtensionStatus.InstalledEnable:
            case eExtensionStatus.InstalledEnableGPO:
                sActionDesc = StringTable.GetString2(1544445375);
                break;
            case eExtensionStatus.InstalledDisable:
            case eExtensionStatus.InstalledNotConfigured:
                sActionDesc = StringTable.GetString2(1544453082);
                break;
            default:
                sActionDesc = StringTable.GetString2(1544439334);
                break;
        }
        return sActionDesc;
    }

    internal bool StoreFlag(bool d)
    {
        // The result reflects only whether running the tool threw. The tool's output is read but
        // discarded.
        bool success = true;
        try
        {
            // The flag d is passed as the tool runner's third argument, where other methods pass
            // applyToAll.
            systemHelper.RunProcessAndReadOutput(RegionCatalog.GetToolPath(), StringTable.GetString2(1544466659), d, false, true);
        }
        catch (Exception ex)
        {
            success = false;
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466682), ex);
        }
        return success;
    }

    internal void MarkBrowserDisabled(eBrowserType eBrowser)
    {
        try
        {
            // The argument string is built from a format string and the browser name, logged, and
            // then passed to the tool. Failures are logged and swallowed, and no result is
            // returned.
            string sKey = string.Format(StringTable.GetString2(1544466718), eBrowser.ToString());
            RegionCatalog.Logger.LogError(sKey, new object[0]);
            systemHelper.RunProcess(RegionCatalog.GetToolPath(), sKey, false, true, false);
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544466732), Ex);
        }
    }
    #endregion

    #region Scan state

    /// <summary>
    /// A single instance per scan is shared by the batch and each of its BrowserTask objects. It
    /// carries the owning scanner and whether handlers should run.
    /// </summary>
    private sealed class ScanContext
    {
        public ExtensionScanner owner;
        public bool runEvents;
    }

    private sealed partial class ExtensionBatch
    {
        /// <summary>
        /// Set by RunScan before any entry is processed; items is the registry list fetched for
        /// that scan.
        /// </summary>
        public ScanContext context;
        public List<BrowserExtension> items;

        /// <summary>
        /// Holds one browser together with back references to its batch and the shared scan
        /// context.
        /// </summary>
        internal sealed class BrowserTask
        {
            public ExtensionBatch batch;
            public ScanContext context;
            public eBrowserType browser;
        }
    }

    private sealed partial class ResultFilter
    {
        /// <summary>
        /// Starts at the wCountItems value that the caller passes to ProcessResults.
        /// </summary>
        public int resultIndex;
        public ExtensionScanner scanner;
    }

    #endregion

    #region Delegate Events

    /// <summary>
    /// Receives the number of items handed to ProcessResults.
    /// </summary>
    public delegate void CountHandler(int count);

    /// <summary>
    /// Called with false once ProcessResults has passed all items through the filter.
    /// </summary>
    public delegate void BusyHandler(bool enabled);

    public delegate void IndexedResultHandler(int index, WebScanResult webScanResult);

    public delegate void ResultHandler(WebScanResult webScan);

    /// <summary>
    /// Delegate for scan completed
    /// </summary>
    public delegate void CompletedHandler();

    /// <summary>
    /// RunScan passes the number of enabled report flags here, not a percentage.
    /// </summary>
    public delegate void ProgressHandler(int progress);

    public delegate void LogHandler(string message, eSubTypes subType);

    #endregion
}
