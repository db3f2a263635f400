/*
 * Wraps the Savapi scanning library for a security service. It initializes the library, keeps one
 * shared on-demand scanner (single or pooled) plus a separate USB scanner, and runs memory,
 * startup-item and file-system scans whose per-file results come back through scanner events.
 * StartScan is the main path: ApplyScanSettings resets counters and picks areas and paths, each
 * area method feeds paths to ScanFile, OnScannerReportFileStatus filters detections into
 * pendingInfections and raises progress and detection callbacks, and LoadFinalResult writes the
 * result log and history. RemoveInfectedFiles later quarantines, deletes or excludes the items the
 * client chose, with on-access scanning stopped around it. Most state is static, so counters,
 * progress and handlers are shared by every instance and by the library's callback threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Timers;
using System.Threading;

using Avira.SavapiNET;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;

/// <summary>
/// The full-trust link demand requires the immediate caller of any member to hold full trust under
/// code access security, checked when the call is linked rather than on every call.
/// </summary>
[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
public sealed class ScanningEngine
{
    #region Variable

    /// <summary>
    /// On-access detections added by ScannerOnAccessFileResult on library threads and drained by
    /// nUpdateOnAccessStatus_Tick, which hands the list to accessHandler and then clears it.
    /// </summary>
    private static List<cInfectedItemData> onAccessDetections = new List<cInfectedItemData>();
    /// <summary>
    /// Ten-second timer created by InitializeSavapi; its tick delivers batched on-access
    /// detections, so clients learn of them up to ten seconds after the file was handled.
    /// </summary>
    private static System.Timers.Timer onAccessStatusTimer = null;
    /// <summary>
    /// Repeating retry timer for the security center registration; StartWscServiceTimer creates it
    /// and the tick stops it once authenticated or after 60 retries.
    /// </summary>
    private static System.Timers.Timer wscServiceTimer = null;
    /// <summary>
    /// The shared on-demand scanner used by memory, startup and file-system scans; CreateNewScanner
    /// replaces it and DestroyInstance disposes it. Its events go to OnScannerReportFileStatus and
    /// OnScannerReportError.
    /// </summary>
    private static IScanner scanner;
    /// <summary>
    /// Per-instance scanner for USB scans, with its own report handler and counters, so a USB scan
    /// does not feed the main scan's progress or results.
    /// </summary>
    private IScanner usbScanner;
    /// <summary>
    /// Number of scanner instances wanted: with 1 CreateNewScanner builds a single scanner, with
    /// more it builds a ScannerPool of that size.
    /// </summary>
    private static int scannerInstanceCount = 1;
    /// <summary>
    /// When true, IsExitingEngine makes CreateNewScanner rebuild the scanner even though one
    /// already exists.
    /// </summary>
    private static bool reloadScannerRequested;
    /// <summary>
    /// Selects quarantine (true) or outright deletion (false) in both cleaning paths; it is false
    /// until the constructor of any instance sets it to true.
    /// </summary>
    private static bool useQuarantine;
    /// <summary>
    /// Path of the last detection written to the scan log, so several reports for the same
    /// attributed path in a row produce one log line.
    /// </summary>
    private static string lastDetectedFile = string.Empty;
    /// <summary>
    /// Text log for the current scan and cleaning run, named to the minute; RemoveInfectedFiles
    /// names a new one only when no scan has set it yet.
    /// </summary>
    private static string scanLogPath = string.Empty;
    /// <summary>
    /// On-access detection log, named when the library is first initialized in this process.
    /// </summary>
    private static string onAccessLogPath = string.Empty;
    /// <summary>
    /// Guards RemoveInfectedFiles against re-entry, and while true StartOnAccess skips starting
    /// on-access scanning.
    /// </summary>
    private static bool cleaningRunning;
    /// <summary>
    /// Areas chosen for the current scan; ApplyScanSettings sets them from the scan category, and
    /// StartScan runs the selected ones in the order memory, startup items, file system.
    /// </summary>
    private static bool fileSystemSelected;
    private static bool memorySelected;
    private static bool startupSelected;
    /// <summary>
    /// Scan counters: infectedCount grows by one per recorded detection and filesScanned per
    /// counted clean report; ApplyScanSettings resets both before each scan.
    /// </summary>
    private static int infectedCount = 0;
    private static int cleanedCount = 0;
    private static int filesScanned = 0;
    /// <summary>
    /// Float percentages for the main scan: StartScan sets totalProgress to the base of each area
    /// (10, 20, 30), the area loops add per-item shares, and SendScanningProgress rounds them for
    /// the client.
    /// </summary>
    private static float totalProgress = 0.0F;
    private static float areaProgress = 0.0F;
    /// <summary>
    /// USB scan progress and counters, reset by StartUsbScan and updated by StartUSbMFTSCAN and the
    /// USB report handler.
    /// </summary>
    private static float usbTotalProgress = 0.0F;
    private static float usbAreaProgress = 0.0F;
    private static int usbFilesTotal = 0;
    private static int usbInfectedCount = 0;
    /// <summary>
    /// Cleaning progress, reset to 0 by RemoveInfectedFiles and advanced by one share per item that
    /// needs action.
    /// </summary>
    private static float cleanPercent = 0.0F;
    /// <summary>
    /// Chooses the locations and areas in ApplyScanSettings and the file collection route in
    /// ScanFileSystem; it has to be set before StartScan.
    /// </summary>
    private cEnums.eScanCategory scanCategory;
    /// <summary>
    /// Replaced by a new list for quick, context-menu and external-device scans; quick scans also
    /// fill it through FillQuickScanPaths.
    /// </summary>
    private List<string> scanPaths = new List<string>();
    /// <summary>
    /// Locations that passed IsDirectoryForScan in ApplyScanSettings; both file-system routes walk
    /// this list.
    /// </summary>
    private List<string> customScanPaths;
    /// <summary>
    /// Final per-instance result set keyed 1..n in insertion order; CreateFinalList fills it after
    /// a scan and RemoveInfectedFiles rebuilds it, and both serialise it to the result log.
    /// </summary>
    private Dictionary<ulong, cInfectedItemData> foundItems = new Dictionary<ulong, cInfectedItemData>();
    /// <summary>
    /// Area being scanned; the static event handler reads it to tag detections, pick the progress
    /// interval and decide whether repeat detections are kept.
    /// </summary>
    private static cEnums.eScanAreas currentScanArea;
    /// <summary>
    /// Detections gathered during a scan; static because the static scanner event handler adds to
    /// it, keyed by AddFoundItemToResults as count plus one.
    /// </summary>
    private static Dictionary<ulong, cInfectedItemData> pendingInfections = new Dictionary<ulong, cInfectedItemData>();
    /// <summary>
    /// Client callbacks; each is combined or removed through the matching Add and Remove methods
    /// below.
    /// </summary>
    private static ProgressHandler progressHandler;
    private static InfectedItemFoundHandler infectionHandler;
    private static InfectedItemHandler scanStoppedHandler;
    private static CleanItemCallback cleanHandler;
    private static InfectedItemsListHandler accessHandler;
    private static ActionCallback cleanCompletedHandler;
    private static CompletedHandler configHandler;
    private static UsbProgressHandler usbProgressHandler;
    private QuarantineManager quarantineManager = new QuarantineManager();
    private ScanUtils scanUtils = new ScanUtils();
    public DataSerializer resultLogWriter = new DataSerializer();
    /// <summary>
    /// Set once Savapi.Initialize succeeds or reports an API version mismatch; InitializeSavapi
    /// returns early while it is true, and ReloadEngine clears it before re-initializing.
    /// </summary>
    private static bool savapiInitialized;
    /// <summary>
    /// Top-level path currently handed to ScanFile by the memory and file-system loops; the event
    /// handler credits reports of file type 1, 2 or 3 to this path.
    /// </summary>
    private static string protectedFileName;
    /// <summary>
    /// Ticks of the security center timer that counted as a retry; the tick gives up once it
    /// reaches 60.
    /// </summary>
    private static int wscRetryCount = 0;

    #endregion

    #region Flag

    /// <summary>
    /// Each flag is exposed as a pair of same-named overloads: the parameterless one reads the
    /// static field and the one-argument one writes it, with no locking, while timer and scanner
    /// callbacks read the same fields from other threads.
    /// </summary>
    public static bool IsSavapiInitialized()
    {
        bool result = savapiInitialized;
        return result;
    }

    public static void IsSavapiInitialized(bool value)
    {
        savapiInitialized = value;
    }

    /// <summary>
    /// Written before each ScanFile call from the memory and file-system loops and read by
    /// OnScannerReportFileStatus to attribute embedded-object reports.
    /// </summary>
    public static string ProtectedFileName()
    {
        var result = protectedFileName;
        return result;
    }

    public static void ProtectedFileName(string value)
    {
        protectedFileName = value;
    }

    public static bool IsCleaningRunning()
    {
        var result = cleaningRunning;
        return result;
    }

    public static void IsCleaningRunning(bool value)
    {
        cleaningRunning = value;
    }

    public static bool IsFileSystemSelected()
    {
        var result = fileSystemSelected;
        return result;
    }

    public static void IsFileSystemSelected(bool value)
    {
        fileSystemSelected = value;
    }

    public static bool IsMemorySelected()
    {
        var result = memorySelected;
        return result;
    }

    public static void IsMemorySelected(bool value)
    {
        memorySelected = value;
    }

    public static bool IsStartupSelected()
    {
        var result = startupSelected;
        return result;
    }

    public static void IsStartupSelected(bool value)
    {
        startupSelected = value;
    }

    public static int InfectedCount()
    {
        var result = infectedCount;
        return result;
    }

    public static void InfectedCount(int value)
    {
        infectedCount = value;
    }

    public static int CleanedCount()
    {
        var result = cleanedCount;
        return result;
    }

    public static void CleanedCount(int value)
    {
        cleanedCount = value;
    }

    public static int FilesScanned()
    {
        var result = filesScanned;
        return result;
    }

    public static void FilesScanned(int value)
    {
        filesScanned = value;
    }

    public static float TotalProgress()
    {
        var result = totalProgress;
        return result;
    }

    public static void TotalProgress(float value)
    {
        totalProgress = value;
    }

    public static float AreaProgress()
    {
        var result = areaProgress;
        return result;
    }

    public static void AreaProgress(float value)
    {
        areaProgress = value;
    }

    public static float UsbTotalProgress()
    {
        var result = usbTotalProgress;
        return result;
    }

    public static void UsbTotalProgress(float value)
    {
        usbTotalProgress = value;
    }

    public static float UsbAreaProgress()
    {
        var result = usbAreaProgress;
        return result;
    }

    public static void UsbAreaProgress(float value)
    {
        usbAreaProgress = value;
    }

    public static int UsbFilesTotal()
    {
        var result = usbFilesTotal;
        return result;
    }

    public static void UsbFilesTotal(int value)
    {
        usbFilesTotal = value;
    }

    public static int UsbInfectedCount()
    {
        var result = usbInfectedCount;
        return result;
    }

    public static void UsbInfectedCount(int value)
    {
        usbInfectedCount = value;
    }

    public static float CleanPercent()
    {
        var result = cleanPercent;
        return result;
    }

    public static void CleanPercent(float value)
    {
        cleanPercent = value;
    }

    /// <summary>
    /// Per-instance scan category, unlike the static flags above.
    /// </summary>
    public cEnums.eScanCategory ScanCategory()
    {
        var result = scanCategory;
        return result;
    }

    public void ScanCategory(cEnums.eScanCategory value)
    {
        scanCategory = value;
    }

    /// <summary>
    /// Returns the live list, not a copy, so a caller that changes it changes the instance's list.
    /// </summary>
    public List<string> ScanPaths()
    {
        var result = scanPaths;
        return result;
    }

    public void ScanPaths(List<string> value)
    {
        scanPaths = value;
    }

    public List<string> CustomScanPaths()
    {
        var result = customScanPaths;
        return result;
    }

    public void CustomScanPaths(List<string> value)
    {
        customScanPaths = value;
    }

    public static cEnums.eScanAreas CurrentScanArea()
    {
        var result = currentScanArea;
        return result;
    }

    public static void CurrentScanArea(cEnums.eScanAreas value)
    {
        currentScanArea = value;
    }

    /// <summary>
    /// Returns the live dictionary; CleanAllResults and ApplyScanSettings clear it through this
    /// accessor.
    /// </summary>
    public Dictionary<ulong, cInfectedItemData> FoundItems()
    {
        var result = foundItems;
        return result;
    }

    public void FoundItems(Dictionary<ulong, cInfectedItemData> value)
    {
        foundItems = value;
    }

    /// <summary>
    /// Although these are instance methods, they read and replace the static pendingInfections, so
    /// every instance sees the same dictionary.
    /// </summary>
    public Dictionary<ulong, cInfectedItemData> PendingInfections()
    {
        var result = pendingInfections;
        return result;
    }

    public void PendingInfections(Dictionary<ulong, cInfectedItemData> value)
    {
        pendingInfections = value;
    }

    #endregion

    #region Constructor Region

    /// <summary>
    /// Only switches the shared useQuarantine flag on; because the field is static, building any
    /// instance makes both cleaning paths quarantine for the whole process.
    /// </summary>
    public ScanningEngine()
    {
        try
        {
            useQuarantine = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|cScanningEngine|Error", ex);
        }
    }

    #endregion

    #region Event Action Region

    /// <summary>
    /// Registers a handler for scanning progress details.
    /// </summary>
    public static void AddProgressHandler(ProgressHandler value)
    {
        // Lock-free subscribe: reads the current delegate, builds the combined one and publishes
        // it with CompareExchange only if no other thread changed the field meanwhile, otherwise
        // it retries from the newer value.
        ProgressHandler previousHandler;
        ProgressHandler handler = progressHandler;
        do
        {
            previousHandler = handler;
            ProgressHandler combinedHandler = (ProgressHandler) Delegate.Combine(previousHandler, value);
            // CompareExchange returns what the field held; if that differs from previousHandler
            // another thread won the race and the loop recombines from that value.
            handler = Interlocked.CompareExchange(ref progressHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Same loop with Delegate.Remove; removing a handler that was never added leaves the delegate
    /// unchanged, and removing the last one leaves the field null.
    /// </summary>
    public static void RemoveProgressHandler(ProgressHandler value)
    {
        ProgressHandler previousHandler;
        ProgressHandler handler = progressHandler;
        do
        {
            previousHandler = handler;
            ProgressHandler removedHandler = (ProgressHandler) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref progressHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Registers a handler for detections during scanning.
    /// </summary>
    public static void AddInfectionHandler(InfectedItemFoundHandler value)
    {
        // Same compare-exchange loop, for the callback OnScannerReportFileStatus invokes with each
        // recorded detection and the running infected count.
        InfectedItemFoundHandler previousHandler;
        InfectedItemFoundHandler handler = infectionHandler;
        do
        {
            previousHandler = handler;
            InfectedItemFoundHandler combinedHandler = (InfectedItemFoundHandler) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref infectionHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveInfectionHandler(InfectedItemFoundHandler value)
    {
        InfectedItemFoundHandler previousHandler;
        InfectedItemFoundHandler handler = infectionHandler;
        do
        {
            previousHandler = handler;
            InfectedItemFoundHandler removedHandler = (InfectedItemFoundHandler) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref infectionHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Same compare-exchange loop, for scanStoppedHandler.
    /// </summary>
    public static void AddScanStoppedHandler(InfectedItemHandler value)
    {
        InfectedItemHandler previousHandler;
        InfectedItemHandler handler = scanStoppedHandler;
        do
        {
            previousHandler = handler;
            InfectedItemHandler combinedHandler = (InfectedItemHandler) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref scanStoppedHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveScanStoppedHandler(InfectedItemHandler value)
    {
        InfectedItemHandler previousHandler;
        InfectedItemHandler handler = scanStoppedHandler;
        do
        {
            previousHandler = handler;
            InfectedItemHandler removedHandler = (InfectedItemHandler) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref scanStoppedHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Registers a handler for the cleaning state of an infected item.
    /// </summary>
    public static void AddCleanHandler(CleanItemCallback value)
    {
        // Same compare-exchange loop, for the callback SendResponseToClient invokes with each
        // item's cleaning state.
        CleanItemCallback previousHandler;
        CleanItemCallback handler = cleanHandler;
        do
        {
            previousHandler = handler;
            CleanItemCallback combinedHandler = (CleanItemCallback) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref cleanHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveCleanHandler(CleanItemCallback value)
    {
        CleanItemCallback previousHandler;
        CleanItemCallback handler = cleanHandler;
        do
        {
            previousHandler = handler;
            CleanItemCallback removedHandler = (CleanItemCallback) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref cleanHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Registers a handler for detections made by on-access scanning.
    /// </summary>
    public static void AddAccessHandler(InfectedItemsListHandler value)
    {
        // Same compare-exchange loop, for the callback nUpdateOnAccessStatus_Tick invokes with
        // each batch of on-access detections.
        InfectedItemsListHandler previousHandler;
        InfectedItemsListHandler handler = accessHandler;
        do
        {
            previousHandler = handler;
            InfectedItemsListHandler combinedHandler = (InfectedItemsListHandler) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref accessHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveAccessHandler(InfectedItemsListHandler value)
    {
        InfectedItemsListHandler previousHandler;
        InfectedItemsListHandler handler = accessHandler;
        do
        {
            previousHandler = handler;
            InfectedItemsListHandler removedHandler = (InfectedItemsListHandler) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref accessHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Registers a handler called when cleaning is completed.
    /// </summary>
    public static void AddCleanCompletedHandler(ActionCallback value)
    {
        // Same compare-exchange loop, for the callback RemoveInfectedFiles invokes in its finally
        // block once cleaning ends.
        ActionCallback previousHandler;
        ActionCallback handler = cleanCompletedHandler;
        do
        {
            previousHandler = handler;
            ActionCallback combinedHandler = (ActionCallback) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref cleanCompletedHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveCleanCompletedHandler(ActionCallback value)
    {
        ActionCallback previousHandler;
        ActionCallback handler = cleanCompletedHandler;
        do
        {
            previousHandler = handler;
            ActionCallback removedHandler = (ActionCallback) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref cleanCompletedHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Same compare-exchange loop, for configHandler.
    /// </summary>
    public static void AddConfigHandler(CompletedHandler value)
    {
        CompletedHandler previousHandler;
        CompletedHandler handler = configHandler;
        do
        {
            previousHandler = handler;
            CompletedHandler combinedHandler = (CompletedHandler) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref configHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveConfigHandler(CompletedHandler value)
    {
        CompletedHandler previousHandler;
        CompletedHandler handler = configHandler;
        do
        {
            previousHandler = handler;
            CompletedHandler removedHandler = (CompletedHandler) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref configHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    /// <summary>
    /// Registers a handler for USB scanning progress.
    /// </summary>
    public static void AddUsbProgressHandler(UsbProgressHandler value)
    {
        // Same compare-exchange loop, for the callback the USB scan invokes with detections,
        // periodic progress and its final state.
        UsbProgressHandler previousHandler;
        UsbProgressHandler handler = usbProgressHandler;
        do
        {
            previousHandler = handler;
            UsbProgressHandler combinedHandler = (UsbProgressHandler) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref usbProgressHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    public static void RemoveUsbProgressHandler(UsbProgressHandler value)
    {
        UsbProgressHandler previousHandler;
        UsbProgressHandler handler = usbProgressHandler;
        do
        {
            previousHandler = handler;
            UsbProgressHandler removedHandler = (UsbProgressHandler) Delegate.Remove(previousHandler, value);
            handler = Interlocked.CompareExchange(ref usbProgressHandler, removedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

    #endregion

    #region Single Scan

    #region Single and Combine Result COllection

    /// <summary>
    /// Function to add an infected item to a result list
    /// 
    /// Return : 
    ///     true    : Success
    ///     false   : Fail
    /// </summary>
    public static bool AddFoundItemToResults(ref Dictionary<ulong, cInfectedItemData> dt, Object key,
        cInfectedItemData data)
    {
        // Returns false only when the catch ran; the entry is then not added.
        var functionreturnvalue = false;

        try
        {
            // dt is passed by ref, so a null dictionary is replaced by a new one that the caller's
            // variable then points at.
            if ((dt == null))
            {
                dt = new Dictionary<ulong, cInfectedItemData>();
            }

            // The key is the current count plus one, so keys run 1, 2, 3 in insertion order; with
            // 4 entries the new item gets key 5. If count plus one already exists as a key, Add
            // throws, the catch logs it and false is returned.
            var nCount = (ulong) dt.Count;
            nCount = nCount + 1;
            dt.Add(nCount, data);
            functionreturnvalue = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|AddFoundItemsInResultArray|Error", ex);
        }

        bool returnvalue = functionreturnvalue;
        return returnvalue;
    }

    /// <summary>
    /// Function to add an infected file to the pending infections list
    /// </summary>
    private static cInfectedItemData AddFileScanResults(cInfectedItemData oInfectedData, ulong nKey)
    {
        // The detection is only stored in the shared pendingInfections; callers get null back.
        cInfectedItemData oReturn = null;

        try
        {
            AddFoundItemToResults(ref pendingInfections, nKey, oInfectedData);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|AddFileScanResults|Error", ex);
        }

        cInfectedItemData returnValue = oReturn;
        return returnValue;
    }

    #endregion

    #region Result

    public void LoadFinalResult()
    {
        try
        {
            // Result logs, registry and history are written only when at least one file was
            // counted as scanned; the security center status is updated either way.
            if (filesScanned > 0)
            {
                Thread.Sleep(2000);
                // Pending detections are appended after whatever foundItems already holds and
                // renumbered from its count plus one.
                CreateFinalList(pendingInfections, ref foundItems);
                // Log name from day-month-year and hours-minutes-seconds, hh being the 12-hour
                // clock; the same name is passed to the registry and history records.
                var logList = "logAV_" + DateTime.Now.ToString("dd-MM-yy_hh-mm-ss");
                resultLogWriter.SaveDictionary(foundItems, logList);
                // Path where the serialised log is looked for, <log directory>\logs\<name>.xml;
                // Result.xml is replaced only if that file exists, so otherwise the previous
                // Result.xml stays.
                var log = string.Format("{0}.xml",
                    Path.Combine(scanUtils.GetLogDirectory(),
                        string.Format("logs\\{0}", logList)));
                if (File.Exists(log))
                {
                    var resultlog = Path.Combine(scanUtils.GetLogDirectory(),
                        "Result.xml");
                    if (File.Exists(resultlog))
                    {
                        // File.Copy without the overwrite flag throws when the target exists, so
                        // the old Result.xml is deleted first.
                        File.Delete(resultlog);
                    }

                    File.Copy(log, resultlog);
                    resultlog = string.Empty;
                    log = string.Empty;
                }

                // Saved with IsClean false, so SaveResultInRegistry stamps the scan date as now;
                // the time taken is empty and the clean and exclude counts are 0.
                SaveResultInRegistry(infectedCount, filesScanned, string.Empty, ScanCategory(), logList, 0, 0, false);
                // The tenth argument is 0 when the scan was stopped and 1 otherwise.
                RegionCatalog.ScanHistory.SaveScanResult(logList, infectedCount, 0, false, filesScanned, string.Empty, ScanCategory(), 0, RegionCatalog.IsScanStopped ? 0 : 1, false);
            }

            UpdateScanStatus(infectedCount);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|LoadFinalResult", ex);
        }
    }

    /// <summary>
    /// Function to update WSC status as per scanning result
    /// </summary>
    private void UpdateScanStatus(int nUpdateTotal)
    {
        try
        {
            // Any detection (count above 0) sets scan sub-status 3 and none sets 1;
            // CheckWscService runs only when SetWSCStatus returns true.
            if (nUpdateTotal > 0)
            {
                if (RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.scansubstauts, 3))
                {
                    CheckWscService();
                }
            }
            else
            {
                if (RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.scansubstauts, 1))
                {
                    CheckWscService();
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|UpdateScanStatus", ex);
        }
    }

    /// <summary>
    /// Function to add the raw infected item list to the final result list
    /// 
    /// Parameter :
    ///     dOrganizeItems      : Contains List in raw format
    ///     dCleanData          : List in which the data will be added
    /// </summary>
    public void CreateFinalList(Dictionary<ulong, cInfectedItemData> dOrganizeItems,
        ref Dictionary<ulong, cInfectedItemData> dCleanData)
    {
        try
        {
            if ((dCleanData == null))
            {
                dCleanData = new Dictionary<ulong, cInfectedItemData>();
            }

            if ((dOrganizeItems == null))
            {
                dOrganizeItems = new Dictionary<ulong, cInfectedItemData>();
            }

            foreach (var item in dOrganizeItems)
            {
                // Keys continue from the target's count and the source keys are discarded; a
                // target with 2 entries receives 3, 4 and so on.
                ulong key = Convert.ToUInt64(dCleanData.Count);
                key++;
                dCleanData.Add(key, item.Value);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|CreateFinalList", ex);
        }
    }

    #endregion

    #region Clean Event Handler Function

    /// <summary>
    /// Function to clear the result dictionaries
    /// </summary>
    public void CleanAllResults()
    {
        try
        {
            // Clears the per-instance results and the shared pending detections; StartScan calls
            // this after the results were written, so the next scan starts empty.
            if (FoundItems() != null)
            {
                FoundItems().Clear();
            }

            if (PendingInfections() != null)
            {
                PendingInfections().Clear();
            }

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|CleanAllResults|Error", ex);
        }
    }

    #endregion

    #endregion

    #region File Scanning

    /// <summary>
    /// Function to check if a directory lies inside another directory
    /// 
    /// Return : 
    ///     true    : Contained
    ///     false   : Not contained
    /// </summary>
    private bool IsContainDirectory(string aParentDirectory, string aChildDirectory)
    {
        var bRetValue = false;
        try
        {
            // A trailing backslash on both stops partial-name matches, then a case-sensitive
            // substring test looks for the second path inside the first: C:\Data\Sub with C:\Data
            // gives true, C:\Data2 with C:\Data gives false.
            aParentDirectory = aParentDirectory + "\\";
            aChildDirectory = aChildDirectory + "\\";
            if (aParentDirectory.Contains(aChildDirectory))
            {
                bRetValue = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|IsContainDirectory|", ex);
            return bRetValue;
        }

        return bRetValue;
    }

    /// <summary>
    /// Function to check if folder scan is required 
    /// 
    /// Return : 
    ///     true    : Scan
    ///     false   : Skip
    /// </summary>
    private bool IsDirectoryForScan(string Directory)
    {
        var useDirectory = true;
        try
        {
            // An existing folder is refused when it lies in or equals any ignore-list entry; an
            // existing file is accepted, and a path that exists as neither also stays accepted
            // because useDirectory starts true.
            if (FileExistenceChecker.DirectoryExists(Directory))
            {
                if (RegionCatalog.Exclusions.GetFolderIgnoreList().Count(t => IsContainDirectory(Directory, t)) > 0)
                {
                    useDirectory = false;
                }
            }
            else if (FileExistenceChecker.FileExists(Directory))
            {
                useDirectory = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|IsDirectoryForScan|", ex);
        }

        return useDirectory;
    }

    /// <summary>
    /// Function to check if file scan is required 
    /// 
    /// Return : 
    ///     true    : Scan
    ///     false   : Skip
    /// </summary>
    private bool IsFileForScan(string sFile)
    {
        bool useFile = true;
        try
        {
            // The argument is a folder key of the file maps: anything that is not an existing
            // folder is refused, and a folder is refused when it lies in an expanded exclusion or
            // contains any excluded name fragment (case-sensitive).
            if (FileExistenceChecker.DirectoryExists(sFile))
            {
                if (RegionCatalog.Exclusions.GetExpandedExclusions().Count(t => IsContainDirectory(sFile, t)) > 0)
                {
                    useFile = false;
                }
                else if (RegionCatalog.Exclusions.GetExcludedNameFragments().Count(t => sFile.Contains(t)) > 0)
                {
                    useFile = false;
                }
            }
            else
            {
                useFile = false;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|IsDirectoryForScan|", ex);
        }

        return useFile;
    }

    #endregion

    #region Recursive MFT Scanning

    /// <summary>
    /// Function to perform the scan of all selected areas
    /// </summary>
    public cEnums.eErrorCodes StartScan()
    {
        wcfCommunicationProgress oCommutationObj;
        var functionreturnvalue = cEnums.eErrorCodes.FAILED;
        string ScannedOn;

        try
        {
            // The start time is kept as text and parsed back at the end to compute the duration.
            ScannedOn = System.DateTime.Now.ToString();
            lastDetectedFile = string.Empty;
            RegionCatalog.Logger.LogInfo("StartScan : Scanning Strated");
            // The start notification is sent only when a progress callback is registered.
            if (((progressHandler != null)))
            {
                oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.oProgressType = eProgressType.ProgressScanStart;
                progressHandler(oCommutationObj);
                oCommutationObj = null;
            }

            try
            {
                // The log header is written inside its own try, so a failure while writing it is
                // logged and the scan continues.
                scanLogPath = Path.Combine(RegionCatalog.GetLogFolder(),
                    string.Format("scan_clean_{0}.log", DateTime.Now.ToString("yyyyMMdd-hhmm")));
                RegionCatalog.Logger.LogToFile(scanLogPath, "***********************Scan Started***********************", new object[0]);
                RegionCatalog.Logger.LogToFile(scanLogPath, "Scan Type : {0}", ScanCategory());
                RegionCatalog.Logger.LogToFile(scanLogPath, "Scan Start Time : {0}", new object[] { ScannedOn });
                RegionCatalog.Logger.LogToFile(scanLogPath, "Savapi Version: {0}", scanner.Options.SavapiVersion.ToString());
                RegionCatalog.Logger.LogToFile(scanLogPath, "Savapi Engine Version: {0}", scanner.Options.SavapiEngineVersion.ToString());
                RegionCatalog.Logger.LogToFile(scanLogPath, "Vdf Version: {0}", scanner.Options.VdfVersion.ToString());
                RegionCatalog.Logger.LogToFile(scanLogPath, "Vdf No Of Signature: {0}", scanner.Options.VdfNumberOfSignatures.ToString());
                RegionCatalog.Logger.LogToFile(scanLogPath, "OS : {0}", RegionCatalog.GetOsName());
                RegionCatalog.Logger.LogToFile(scanLogPath, "**********************************************************", new object[0]);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("cScanningEngine|StartScan|inner Error", ex);
            }

            // ApplyScanSettings resets state, builds the engine and chooses areas and paths; if it
            // returns false an SDK_NOT_INITIALIZED error is sent, no area runs, and the code below
            // still loads results.
            if (ApplyScanSettings())
            {
                // Blocks while paused; the flag is read again after each signal of the pause
                // event.
                while (RegionCatalog.IsScanPaused)
                {
                    RegionCatalog.ScanPauseEvent.WaitOne();
                }

                // A stop requested before any area started returns here, skipping LoadFinalResult,
                // the end-of-scan log and CleanAllResults.
                if (RegionCatalog.IsScanStopped)
                {
                    functionreturnvalue = cEnums.eErrorCodes.SCAN_ABORTED_BY_USER;
                    oCommutationObj = new wcfCommunicationProgress();
                    oCommutationObj.oProgressType = eProgressType.ProgressStop;
                    oCommutationObj.CurrentFileName =
                        StringResources.GetString("IDS_SCANNING_STOPPED");
                    oCommutationObj.TotalFilesCount = filesScanned;
                    progressHandler(oCommutationObj);
                    oCommutationObj = null;
                    return functionreturnvalue;
                }

                if (!RegionCatalog.IsScanStopped)
                {
                    // Each area checks the stop flag first, so a stop between areas skips the
                    // remaining ones; area progress restarts at 0 for each.
                    if (memorySelected)  // memory scanning
                    {
                        totalProgress = 10f;
                        areaProgress = 0f;
                        ScanMemory();
                    }
                }

                if (!RegionCatalog.IsScanStopped)
                {
                    if (startupSelected)   // start-up items scanning
                    {
                        totalProgress = 20f;
                        areaProgress = 0f;
                        PrepareStartupScan();
                    }
                }

                if (!RegionCatalog.IsScanStopped)
                {
                    if (fileSystemSelected) //file scanning
                    {
                        totalProgress = 30f;
                        areaProgress = 0f;
                        ScanFileSystem();
                    }
                }
            }
            else
            {
                oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.oProgressType = eProgressType.ProgressError;
                oCommutationObj.oProgressError = cEnums.eErrorCodes.SDK_NOT_INITIALIZED;
                progressHandler(oCommutationObj);
                oCommutationObj = null;

                RegionCatalog.Logger.LogInfo("StartScan : BeforeScanningSetting {0}", new object[] { "Error" });
                functionreturnvalue = cEnums.eErrorCodes.FAILED;
            }

            // A stopped scan reports the stop text; otherwise total progress is forced to 100 and
            // the loading-result text is shown.
            if (RegionCatalog.IsScanStopped)
            {
                functionreturnvalue = cEnums.eErrorCodes.SCAN_ABORTED_BY_USER;
                oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.CurrentFileName = StringResources.GetString("IDS_SCANNING_STOPPED");
                oCommutationObj.TotalFilesCount = filesScanned;
                progressHandler(oCommutationObj);
                oCommutationObj = null;
            }
            else
            {
                functionreturnvalue = cEnums.eErrorCodes.SUCCESS;
                oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.CurrentFileName = StringResources.GetString("IDS_LOADING_RESULT");
                oCommutationObj.TotalFilesCount = filesScanned;
                oCommutationObj.TotalScanProgress = 100;
                progressHandler(oCommutationObj);
                oCommutationObj = null;
                Thread.Sleep(1000);
            }

            // Runs for stopped and completed scans alike, so a stopped scan's partial results are
            // saved when any file was counted.
            LoadFinalResult();

            if (((progressHandler != null)))
            {
                oCommutationObj = new wcfCommunicationProgress();
                if (RegionCatalog.IsScanStopped)
                {
                    oCommutationObj.oProgressType = eProgressType.ProgressStop;
                }
                else
                {
                    oCommutationObj.oProgressType = eProgressType.ProgressComplete;
                }

                oCommutationObj.CurrentFileName = "Loading Result Complete";
                progressHandler(oCommutationObj);
                oCommutationObj = null;
            }

            Thread.Sleep(1000);
            {
                string scanEndTime;
                TimeSpan TimeDifference;

                try
                {
                    scanEndTime = System.DateTime.Now.ToString();
                    // Both times went through text, so the duration is computed from whole-second
                    // values.
                    TimeDifference = Convert.ToDateTime(scanEndTime) - Convert.ToDateTime(ScannedOn);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "********************************************************", new object[0]);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Scanned Time: {0}", new object[] { TimeDifference.ToString() });
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Files Scanned: {0}", filesScanned);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Infected Found : {0}", infectedCount);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "***********************Scan Ended***********************", new object[0]);
                }
                catch (Exception ex)
                {
                    RegionCatalog.Logger.LogError("cScanningEngine|StartScan|Inner Scan End Error", ex);
                }

                CleanAllResults();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|StartScan|Error", ex);
        }

        return functionreturnvalue;
    }

    #endregion

    #region Min Folder Scanning

    /// <summary>
    /// This Function will scan the running processes.
    /// </summary>
    public bool ScanMemory()
    {
        // Forces a garbage collection before the area starts.
        GC.Collect();

        // Set before scanning so the reports raised during ScanFile are tagged as Memory.
        currentScanArea = cEnums.eScanAreas.Memory;
        if (!RegionCatalog.IsScanStopped)
        {
            ScanSystemMemory();
        }

        // Returns true in every case; errors are logged inside ScanSystemMemory.
        return true;
    }

    #endregion

    #region Recursive Folder Scanning

    /// <summary>
    /// Function to collect the files to scan from the given files and folders
    /// </summary>
    public List<string> CollectScanFiles(List<string> aPath)
    {
        // Flattens the given paths into file paths: folders are grouped by drive, each NTFS drive
        // with a selected folder is read through its MFT, and given files are appended unchanged
        // at the end. An empty input returns an empty list.
        List<ScanEntry> lsItems = null;

        //Dictionary contains all ntfs volume path
        Dictionary<string, List<string>> dOrganizeFile = null;
        List<string> lsFolderFoundPath = null;

        MftFileScanner oMftReader = null;

        try
        {
            lsItems = new List<ScanEntry>();
            oMftReader = new MftFileScanner();
            dOrganizeFile = new Dictionary<string, List<string>>();
            lsFolderFoundPath = new List<string>();

            if (aPath.Count > 0)
            {
                ScanEntry DriveEntry = null;
                foreach (string disk in aPath)
                {
                    // Pause and stop are honoured between input paths; a stop leaves the items
                    // gathered so far.
                    if (RegionCatalog.IsScanPaused)
                    {
                        RegionCatalog.ScanPauseEvent.WaitOne();
                    }
                    if (RegionCatalog.IsScanStopped)
                    {
                        break;
                    }

                    // A folder records its drive root from DriveInfo, e.g. C:\ for C:\Users, which
                    // is later matched against the names from DriveInfo.GetDrives ignoring case.
                    if (scanUtils.IsDirectory(disk))
                    {
                        DriveInfo basicParticipantDainfo = new DriveInfo(disk);

                        DriveEntry = new ScanEntry();
                        DriveEntry.IsFile = false;
                        DriveEntry.Path = disk;
                        DriveEntry.DrivePath = basicParticipantDainfo.Name;
                        lsItems.Add(DriveEntry);
                        DriveEntry = null;
                        basicParticipantDainfo = null;
                    }
                    else
                    {
                        DriveEntry = new ScanEntry();
                        DriveEntry.IsFile = true;
                        DriveEntry.Path = disk;
                        lsItems.Add(DriveEntry);
                        DriveEntry = null;
                    }
                }

                if (lsItems.Count > 0)
                {
                    var BasicDiskDriveList = DriveInfo.GetDrives();

                    if (BasicDiskDriveList.Length > 0)
                    {
                        foreach (var drive in BasicDiskDriveList)
                        {
                            // Selected folders on this drive; a drive without any is skipped.
                            var ntfs = lsItems.Where(t => !t.IsFile && string.Equals(t.DrivePath, drive.Name, StringComparison.OrdinalIgnoreCase)).Select(t => t.Path).ToList();

                            if (ntfs.Count > 0)
                            {
                                // On NTFS the drive's MFT fills dOrganizeFile with folder keys and
                                // file names, and every folder key that passes IsFileForScan
                                // contributes its files as full paths.
                                if (drive.DriveFormat.ToUpper() == "NTFS")
                                {
                                    // Read MFT
                                    oMftReader.FindAllFiles(drive.Name.Trim(), ref dOrganizeFile);

                                    foreach (var item in dOrganizeFile)
                                    {
                                        if (RegionCatalog.IsScanPaused)
                                        {
                                            RegionCatalog.ScanPauseEvent.WaitOne();
                                        }
                                        if (RegionCatalog.IsScanStopped)
                                        {
                                            break;
                                        }
                                        if (IsFileForScan(item.Key))
                                        {
                                            item.Value.ForEach(d => lsFolderFoundPath.Add(Path.Combine(item.Key, d)));
                                        }
                                    }
                                }
                                else
                                {
                                    // On other file systems the selected folder paths are added as
                                    // they are, not expanded into files, together with any map
                                    // entries outside $Recycle.Bin.
                                    ntfs.ForEach(s => lsFolderFoundPath.Add(s));
                                    if (dOrganizeFile.Count > 0)
                                    {
                                        // All is used only to iterate; the lambda returns true so
                                        // every entry is visited.
                                        dOrganizeFile.All(t =>
                                        {
                                            t.Value.Where(x => !x.Contains("$Recycle.Bin")).ToList()
                                                .ForEach(x => lsFolderFoundPath.Add(Path.Combine(t.Key, x)));
                                            return true;
                                        });
                                    }
                                }

                                ntfs = null;
                                // The map is cleared after each drive so one drive's folders are
                                // not added again for the next.
                                dOrganizeFile.Clear();
                            }
                        }

                        // Single files from the input come after all drive results, in input
                        // order.
                        lsFolderFoundPath.AddRange(lsItems.Where(t => t.IsFile)
                            .Select(t => t.Path));
                    }
                }

                lsItems = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|SortFilenFolder|Error", ex);
        }
        finally
        {
            oMftReader = null;
        }

        return lsFolderFoundPath;
    }

    #endregion

    #region Startup Scan

    /// <summary>
    /// This Function will find startup files and scan them.
    /// </summary>
    public bool PrepareStartupScan()
    {
        GC.Collect();
        // Set first so reports during the loop are tagged as startup items.
        currentScanArea = cEnums.eScanAreas.StartUpItems;
        List<cStartupItem> lsStartUpItemList = null;
        try
        {
            if (progressHandler != null)
            {
                wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.oProgressType = eProgressType.ProgressInitialize;
                oCommutationObj.CurrentFileName = StringResources.GetString("IDS_INITIAL_SCANSEC");
                oCommutationObj.TotalFilesCount = filesScanned;
                oCommutationObj.ScanAreaProgress = 0;
                progressHandler(oCommutationObj);
                oCommutationObj = null;
            }

            lsStartUpItemList = new List<cStartupItem>();
            lsStartUpItemList = RegionCatalog.Settings.GetStartUpItems();

            RegionCatalog.Logger.LogInfo("Total Start up Items : {0}", new object[] { Convert.ToString(lsStartUpItemList.Count()) });

            // Each item adds 100/n to area progress and 10/n to total progress, taking the total
            // from 20 to 30; with 4 items that is 25 and 2.5 per item.
            float nPerSection = GetPercentValue2(lsStartUpItemList.Count());
            var nPerValue = GetTotalPercentValue2(lsStartUpItemList.Count(), 10);

            lsStartUpItemList.ForEach(s =>
            {
                areaProgress += nPerSection;
                totalProgress += nPerValue;
                // No pause or stop check runs in this loop and ProtectedFileName is not set; only
                // the event handler's pause wait applies.
                scanner.ScanFile(s.Path);
            });

            SendHundredPercent(currentScanArea);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|PreparingStartupScan|Error", ex);
        }

        return true;
    }

    /// <summary>
    /// This Function will scan the given startup items.
    /// </summary>
    public bool PreparingStartupScanAlone(List<cStartupItem> lsStartUpItemList)
    {
        try
        {
            // Standalone variant: builds the engine itself and tags reports StartUpItemsSeprate,
            // which makes the event handler record detections even for paths already pending. A
            // null or empty list scans nothing and still returns true.
            GC.Collect();
            InitializeEngine();
            currentScanArea = cEnums.eScanAreas.StartUpItemsSeprate;
            if (lsStartUpItemList != null)
            {
                if (lsStartUpItemList.Count > 0)
                {
                    lsStartUpItemList.ForEach(s => scanner.ScanFile(s.Path));
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|PreparingStartupScanAlone|Error", ex);
        }

        return true;
    }

    #endregion

    #region Process Scan

    /// <summary>
    /// This Function will scan the running processes and their modules.
    /// </summary>
    public void ScanSystemMemory()
    {
        try
        {
            List<string> sProcessList = null;
            List<string> lsModules = null;
            List<InstalledService> oProcess = null;

            // Paths of modules loaded by running processes and of installed services are merged
            // and de-duplicated (Distinct compares case-sensitively) into the list scanned one by
            // one.
            lsModules = scanUtils.GetRunningProcessModules();
            oProcess = InstalledService.GetServices().ToList();

            sProcessList = scanUtils.MergeProcessAndServiceNames(oProcess, lsModules).Distinct().ToList();
            lsModules.Clear();
            oProcess.Clear();

            RegionCatalog.Logger.LogInfo("Total Process Cnt : {0}", sProcessList.Count());

            if (progressHandler != null)
            {
                wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.oProgressType = eProgressType.ProgressInitialize;
                oCommutationObj.CurrentFileName = StringResources.GetString("IDS_INITIAL_SCANSEC");
                oCommutationObj.oScanAreas = currentScanArea;
                oCommutationObj.ScanAreaProgress = 0;
                progressHandler(oCommutationObj);
                oCommutationObj = null;
            }

            // Each entry adds 100/n to area progress and 10/n to total progress, taking the total
            // from 10 to 20; with 50 entries that is 2 and 0.2 per entry.
            float nPerSection = GetPercentValue2(sProcessList.Count());
            float nPerValue = GetTotalPercentValue2(sProcessList.Count(), 10);

            foreach (string sProcess in sProcessList)
            {
                areaProgress += nPerSection;
                totalProgress += nPerValue;

                if (RegionCatalog.IsScanPaused)
                {
                    RegionCatalog.ScanPauseEvent.WaitOne();
                }

                if (RegionCatalog.IsScanStopped)
                {
                    break;
                }

                // Empty entries are skipped but have already added their share of progress.
                if (!string.IsNullOrEmpty(sProcess))
                {
                    // This stop check returns without sending the area's 100 percent, whereas the
                    // break above still sends it.
                    if (RegionCatalog.IsScanStopped)
                    {
                        return;
                    }

                    try
                    {
                        // Recorded before scanning so reports for objects inside this file are
                        // credited to it by the event handler.
                        ProtectedFileName(sProcess);
                        scanner.ScanFile(sProcess);
                    }
                    catch (Exception Inner_ex)
                    {
                        RegionCatalog.Logger.LogError("ScanSystemMemory|Inner|", Inner_ex);
                    }
                }
            }

            oProcess = null;
            SendHundredPercent(currentScanArea);

            nPerSection = 0.0F;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|ScanSystemMemory|Error", ex);
        }
    }

    #endregion

    #region Send Percentage Per section

    /// <summary>
    /// This Function will send 100 percent of a scan area to the UI.
    /// </summary>
    public void SendHundredPercent(cEnums.eScanAreas oScanAreas)
    {
        try
        {
            // Sends only the area and 100 area progress; the progress type keeps its default
            // value.
            wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
            oCommutationObj.ScanAreaProgress = 100;
            oCommutationObj.oScanAreas = oScanAreas;
            // There is no null check here, so with no subscriber the call throws and the catch
            // logs it.
            progressHandler(oCommutationObj);
            oCommutationObj = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|SendHudredPercent|Error", ex);
        }
    }

    #endregion

    #region Scan Prepare

    /// <summary>
    /// This Function will prepare all require setting before scanning.
    /// 
    /// Return : 
    ///     true    : Success
    ///     false   : Fail
    /// </summary>
    public bool ApplyScanSettings()
    {
        List<string> lsTotalScanList = null;

        try
        {
            // Cleaning flag, both result sets, stop and pause flags and counters are reset before
            // the engine is touched.
            IsCleaningRunning(false);
            FoundItems().Clear();
            PendingInfections().Clear();
            RegionCatalog.IsScanStopped = false;
            RegionCatalog.IsScanPaused = false;
            filesScanned = 0;
            infectedCount = 0;
            totalProgress = 0; // avoid scan showing 100% at the starting
            LoadLanguages();

            // The result is not checked here; the IsSavapiInitialized test at the end decides
            // whether the scan may run.
            InitializeEngine();

            // Context-menu scans skip the stored scan settings and load context settings further
            // down.
            if (ScanCategory() != cEnums.eScanCategory.ContextMenuScan)
            {
                RegionCatalog.Settings.GetScanSettings();
            }

            customScanPaths = new List<string>();

            RegionCatalog.SpecialFolders.Clear();

            // The special-folder map is replaced by the one from scan history.
            RegionCatalog.SpecialFolders = RegionCatalog.ScanHistory.GetSettingsMap();

            // InitializeEngine already applied the options once; they are applied again after the
            // settings load.
            SetScannerOptions();

            lsTotalScanList = new List<string>();

            // Custom scans use their selected locations and the user's area choices; deep and
            // quick scans always enable all three areas; context-menu and external-device scans
            // enable only the file system. Any other category leaves the list empty and the area
            // flags as they were.
            if (ScanCategory() == cEnums.eScanCategory.CustomScan)
            {
                lsTotalScanList = RegionCatalog.Settings.oScanSettings.CustomScanLocations
                    .Where(t => t.bIsSelected)
                    .Select(t => t.sLocation)
                    .ToList();

                fileSystemSelected = RegionCatalog.Settings.oScanSettings.AllScanArea
                    .Count(s => s.ScanSection == cEnums.eScanAreas.FileSystem && s.IsSected) > 0;
                memorySelected = RegionCatalog.Settings.oScanSettings.AllScanArea
                    .Count(s => s.ScanSection == cEnums.eScanAreas.Memory && s.IsSected) > 0;
                startupSelected = RegionCatalog.Settings.oScanSettings.AllScanArea
                    .Count(s => s.ScanSection == cEnums.eScanAreas.StartUpItems && s.IsSected) > 0;
            }
            else
            {
                if (ScanCategory() == cEnums.eScanCategory.DeepScan)
                {
                    lsTotalScanList = RegionCatalog.Settings.oScanSettings.DeepScanLocations
                        .Where(t => t.bIsSelected)
                        .Select(t => t.sLocation)
                        .ToList();

                    fileSystemSelected = true;
                    memorySelected = true;
                    startupSelected = true;
                }
                else
                {
                    if (ScanCategory() == cEnums.eScanCategory.QuickScan)
                    {
                        // Quick scans fill scanPaths, but the locations walked come from
                        // QuickScanLocations below.
                        scanPaths = new List<string>();

                        scanUtils.FillQuickScanPaths(ref scanPaths, ScanCategory());

                        lsTotalScanList = RegionCatalog.Settings.oScanSettings.QuickScanLocations
                            .Where(t => t.bIsSelected)
                            .Select(t => t.sLocation)
                            .ToList();

                        fileSystemSelected = true;
                        memorySelected = true;
                        startupSelected = true;
                    }
                    else if ((ScanCategory() == cEnums.eScanCategory.ContextMenuScan) ||
                             (ScanCategory() == cEnums.eScanCategory.External_DeviceScan))
                    {
                        scanPaths = new List<string>();

                        RegionCatalog.Settings.GetContextScanSettings();

                        lsTotalScanList = RegionCatalog.Settings.oScanSettings.CustomScanLocations
                            .Where(t => t.bIsSelected)
                            .Select(t => t.sLocation)
                            .ToList();

                        fileSystemSelected = true;
                        memorySelected = false;
                        startupSelected = false;
                    }
                }
            }

            // Only locations passing IsDirectoryForScan reach customScanPaths, which both
            // file-system routes walk.
            foreach (string item in lsTotalScanList)
            {
                if (IsDirectoryForScan(item))
                {
                    customScanPaths.Add(item);
                }
            }

            // The initialization check comes after path selection, so all settings are applied
            // even when the scan is then refused.
            if (!IsSavapiInitialized())
            {
                return false;
            }

            // The scan is refused when HasEnoughFreeSpace reports less than the 750 threshold
            // passed to it.
            if (!NativeMethods.HasEnoughFreeSpace("", 750ul))
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|BeforeScanningSetting", ex);
            return false;
        }
        finally
        {
            lsTotalScanList = null;
        }

        return true;
    }

    #endregion

    #region Recursive Scanning

    /// <summary>
    /// Scan all files of the selected paths
    /// </summary>
    private void PrepareAllFileForScan(cEnums.eScanCategory oScanType)
    {
        #region getAllFile

        // Route for quick and deep scans: each selected location becomes a folder-to-file-names
        // map (MFT read on NTFS, recursive listing otherwise), which is filtered, sorted and
        // scanned file by file.
        Dictionary<string, List<string>> dicl = null;
        MftFileScanner oMftReader = null;
        List<string> lsFilePath = null;
        try
        {
            oMftReader = new MftFileScanner();
            dicl = new Dictionary<string, List<string>>();
            RegionCatalog.Logger.LogInfo("Checking Total Files");
            foreach (var disk in customScanPaths)
            {
                // DriveInfo resolves a folder path to its drive, so the NTFS test is made on the
                // drive holding the location.
                var basicParticipantDainfo = new DriveInfo(disk);
                if (basicParticipantDainfo.DriveFormat.ToUpper() == "NTFS")
                {
                    oMftReader.FindAllFiles(disk, ref dicl);
                }
                else
                {
                    RecursiveDirectorySearch(disk, ref dicl);
                }
                basicParticipantDainfo = null;
            }

            // Logs the number of folder keys, since the map is keyed by folder.
            RegionCatalog.Logger.LogInfo("Total Files : {0}", new object[] { Convert.ToString(dicl.Count()) });

            if (RegionCatalog.IsScanPaused)
            {
                RegionCatalog.ScanPauseEvent.WaitOne();
            }
            // A stop during collection returns before any file is scanned and before the map is
            // cleared.
            if (RegionCatalog.IsScanStopped)
            {
                return;
            }
            lsFilePath = new List<string>();

            // Folders failing IsFileForScan are dropped and file names containing $Recycle.Bin are
            // skipped; the rest become full paths.
            dicl.All(s =>
            {
                if (IsFileForScan(s.Key))
                {
                    s.Value.Where(x => !x.Contains("$Recycle.Bin")).ToList().ForEach(x => lsFilePath.Add(Path.Combine(s.Key, x)));
                }
                return true;
            });

            RegionCatalog.Logger.LogInfo("Total Files After Filter : {0}", new object[] { Convert.ToString(lsFilePath.Count()) });

            dicl.Clear();
            if (lsFilePath.Count() > 0)
            {
                lsFilePath.Sort();

                // Each file adds 100/n to area progress and 70/n to total progress, taking the
                // total from 30 to 100; with 200 files that is 0.5 and 0.35 per file.
                float nPerSection = GetPercentValue2(lsFilePath.Count());
                float nPerValue = GetTotalPercentValue2(lsFilePath.Count(), 70);

                for (int i = 0; i < lsFilePath.Count(); i++)
                {
                    areaProgress += nPerSection;
                    totalProgress += nPerValue;
                    if (RegionCatalog.IsScanPaused)
                    {
                        RegionCatalog.ScanPauseEvent.WaitOne();
                    }
                    if (RegionCatalog.IsScanStopped)
                    {
                        break;
                    }

                    // Recorded before scanning so reports for objects inside the file are credited
                    // to it.
                    ProtectedFileName(lsFilePath[i]);
                    scanner.ScanFile(lsFilePath[i]);
                }

                nPerSection = 0.0F;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|StartFileMFTSCAN", ex);
        }
        finally
        {
            oMftReader = null;
            dicl = null;
            lsFilePath = null;
        }

        #endregion
    }

    /// <summary>
    /// recursively collect all files of each folder
    /// </summary>
    private void RecursiveDirectorySearch(string sDirectory, ref Dictionary<string, List<string>> lFiles)
    {
        try
        {
            // Keys are lower-cased folder paths; a folder reached twice, for example through
            // overlapping locations, gets its file names appended again.
            if (lFiles.ContainsKey(sDirectory.ToLower()))
            {
                lFiles[sDirectory.ToLower()].AddRange(GetAllFileFromDirectory(sDirectory));
            }
            else
            {
                lFiles.Add(sDirectory.ToLower(), GetAllFileFromDirectory(sDirectory));
            }

            // If listing subfolders throws, the outer catch logs it and this folder keeps its
            // files but no subfolders; a failure inside one subfolder is caught in the loop and
            // its siblings continue.
            var subDirectories = Directory.GetDirectories(sDirectory);
            for (var i = 0; i < subDirectories.Length; i++)
            {
                var sEntry = subDirectories[i];
                try
                {
                    if (RegionCatalog.IsScanPaused)
                    {
                        RegionCatalog.ScanPauseEvent.WaitOne();
                    }

                    if (RegionCatalog.IsScanStopped)
                    {
                        // A stop ends this level only; each caller up the recursion sees the flag
                        // on its next iteration and returns too.
                        return;
                    }

                    RecursiveDirectorySearch(sEntry, ref lFiles);
                }
                catch (Exception inner_ex)
                {
                    RegionCatalog.Logger.LogError("cFileSystemScanner|RecursiveDirectorySearch|in dire loop|", inner_ex);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|RecursiveDirectorySearch|", ex);
        }
    }

    /// <summary>
    /// This function will return all files in a folder
    /// 
    /// Return : 
    ///     List    : List of all files
    /// </summary>
    private List<string> GetAllFileFromDirectory(string sDirectory)
    {
        List<string> dat = null;
        try
        {
            // Returns lower-cased bare file names of the top level only; if listing fails, the
            // empty list created first is returned, so callers get an empty list rather than null.
            dat = new List<string>();
            var fileList = dat;
            fileList.AddRange(Directory.GetFiles(sDirectory, "*.*",
                SearchOption.TopDirectoryOnly).Select(s => Path.GetFileName(s.ToLower())));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFileSystemScanner|GetAllFileFromDirectory|", ex);
            return dat;
        }

        return dat;
    }

    /// <summary>
    /// This function will scan all files of the selected paths
    /// </summary>
    public bool ScanFileSystem()
    {
        System.GC.Collect();

        currentScanArea = cEnums.eScanAreas.FileSystem;

        if (((progressHandler != null)))
        {
            wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
            oCommutationObj.oProgressType = eProgressType.ProgressInitialize;
            oCommutationObj.CurrentFileName = StringResources.GetString("IDS_INITIAL_SCANSEC");
            oCommutationObj.TotalFilesCount = filesScanned;
            oCommutationObj.ScanAreaProgress = 0;
            progressHandler(oCommutationObj);
            oCommutationObj = null;
        }

        Thread.Sleep(1000);

        if (RegionCatalog.IsScanStopped)
        {
            return true;
        }
        else
        {
            // Quick and deep scans go through PrepareAllFileForScan; context-menu, custom and
            // external-device scans through CollectScanFiles; any other category scans nothing but
            // still reports 100 percent.
            if ((ScanCategory() == cEnums.eScanCategory.QuickScan) ||
                (ScanCategory() == cEnums.eScanCategory.DeepScan))
            {
                if (RegionCatalog.IsScanPaused)
                {
                    RegionCatalog.ScanPauseEvent.WaitOne();
                }

                if (RegionCatalog.IsScanStopped)
                {
                    return true;
                }

                PrepareAllFileForScan(ScanCategory());
                RegionCatalog.Logger.LogInfo("Completed : StartFileMFTSCAN");
            }
            else if ((ScanCategory() == cEnums.eScanCategory.ContextMenuScan) ||
                     (ScanCategory() == cEnums.eScanCategory.CustomScan) ||
                     (ScanCategory() == cEnums.eScanCategory.External_DeviceScan))
            {
                {
                    var withBlock = CollectScanFiles(customScanPaths);
                    RegionCatalog.Logger.LogInfo("Total Files : {0}", new object[] { Convert.ToString(withBlock.Count()) });

                    // Same shares as the quick and deep route: 100/n for the area and 70/n for the
                    // total.
                    float nPerSection = GetPercentValue2(withBlock.Count());
                    float nPerValue = GetTotalPercentValue2(withBlock.Count(), 70);

                    foreach (string item in withBlock)
                    {
                        areaProgress += nPerSection;
                        totalProgress += nPerValue;
                        if (RegionCatalog.IsScanPaused)
                        {
                            RegionCatalog.ScanPauseEvent.WaitOne();
                        }
                        if (RegionCatalog.IsScanStopped)
                        {
                            break;
                        }

                        ProtectedFileName(item);
                        scanner.ScanFile(item);
                    }

                    withBlock = null;
                }
            }
        }

        // Reached after a finished or stopped walk, but not after the two early stop returns
        // above.
        SendHundredPercent(currentScanArea);

        MemoryTrimmer.TrimMemory();

        return true;
    }

    #endregion

    #region Scanner Events

    /// <summary>
    /// Attaches the static handlers to the shared scanner; CreateNewScanner calls it once for each
    /// new scanner.
    /// </summary>
    private static void DoSaveScannerEvent()
    {
        scanner.OnReportFileStatus += OnScannerReportFileStatus;
        scanner.OnReportError += OnScannerReportError;
    }

    private static void OnScannerReportError(object sender, Avira.SavapiNET.ErrorEventArgs args)
    {
        try
        {
            // Code 66 is logged with a product ID hint; every other error goes to the scan log
            // with the file name and the code cast to Status so its name is written.
            if (args.ErrorData.Code == 66)
            {
                RegionCatalog.Logger.LogInfo("Error : {0}",
                    new object[] { "Please make sure you entered the correct product ID. See ReadMe.txt for details." });
            }
            else
            {
                RegionCatalog.Logger.LogToFile(scanLogPath, "ERROR :  {0} | Code : {1}",
                    args.ErrorData.FileDetails.Name, (Status) args.ErrorData.Code);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|OnReportError|", ex);
        }
    }

    private static void OnScannerReportFileStatus(object sender, FileStatusEventArgs args)
    {
        try
        {
            // While paused, the reporting thread blocks here until the pause event is signalled.
            if (RegionCatalog.IsScanPaused)
            {
                RegionCatalog.ScanPauseEvent.WaitOne();
            }

            var fileName = args.FileStatusData.FileDetails.Name;
            var fileType = args.FileStatusData.FileDetails.Type;
            // Reports of file type 1, 2 or 3 count as embedded objects and are credited to
            // ProtectedFileName, the top-level path being scanned.
            var isEmbeddedObject = fileType == 3 || fileType == 1 || fileType == 2;

            if ((args.FileStatusData.ScanAnswer == ScanStatus.Infected) ||
                (args.FileStatusData.ScanAnswer == ScanStatus.Suspicious))
            {
                // A detection is dropped when the path contains any expanded exclusion or ignored
                // folder (substring, ignoring case and outer spaces), equals an ignored path, or,
                // for an embedded object, when the container path equals an ignored path.
                if (RegionCatalog.Exclusions.GetExpandedExclusions().Any(t => fileName.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (RegionCatalog.Exclusions.GetFolderIgnoreList().Any(t => fileName.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (RegionCatalog.Exclusions.GetIgnoredPaths().Where(t => t.ToLower().Trim() == fileName.ToLower().Trim()).Count() > 0)
                {
                    return;
                }

                if (isEmbeddedObject)
                {
                    if (RegionCatalog.Exclusions.GetIgnoredPaths()
                            .Where(s => s.ToLower().Trim() == ProtectedFileName().ToLower().Trim()).Count() > 0)
                    {
                        return;
                    }
                }

                // Detections are recorded only when a progress callback is registered.
                if (progressHandler != null)
                {
                    // A path already in pendingInfections, checked for the reported name and again
                    // for the attributed path, is not recorded twice, except during standalone
                    // startup scans; two infected objects inside one container file therefore give
                    // one detection for that file.
                    bool isKnownFile = pendingInfections.Values
                        .Where(x => x.FilePath.Trim().ToLower() == fileName.Trim().ToLower()).Count() != 0;
                    if (!isKnownFile || currentScanArea == cEnums.eScanAreas.StartUpItemsSeprate)
                    {
                        var filePath = isEmbeddedObject ? ProtectedFileName() : fileName;
                        bool isKnownPath = pendingInfections
                            .Where(t => t.Value.FilePath.ToLower().Trim() == filePath.ToLower().Trim()).Count() != 0;
                        if (!isKnownPath || currentScanArea == cEnums.eScanAreas.StartUpItemsSeprate)
                        {
                            // The count is raised before the callback so the handler receives the
                            // running total that includes this item.
                            infectedCount++;
                            cInfectedItemData item = new cInfectedItemData();
                            item.ActionPerformed = cEnums.eActionToPerform.NoActionTaken;
                            item.FilePath = filePath;
                            item.Infectedby = args.FileStatusData.MalwareInfo.Name;
                            item.InfectedItemStatus = (cEnums.eInfectedItemStatus)args.FileStatusData.ScanAnswer;
                            item.InfectedItemType = args.FileStatusData.MalwareInfo.Type;
                            item.Message = args.FileStatusData.MalwareInfo.Message;
                            item.ScanArea = currentScanArea;
                            // The item is stored in pendingInfections before infectionHandler sees
                            // it.
                            AddFileScanResults(item, 0);
                            infectionHandler(item, infectedCount);

                            // Consecutive detections for the same path are logged once; the log
                            // line names the reported file, which for an embedded object is the
                            // inner name.
                            if (lastDetectedFile.Trim() != filePath)
                            {
                                lastDetectedFile = filePath;
                                RegionCatalog.Logger.LogToFile(scanLogPath, "DETECTION : {0} | detection name : {1} | type : {2}",
                                    fileName, args.FileStatusData.MalwareInfo.Name, item.InfectedItemType);
                            }

                            item = null;
                        }
                    }
                }
            }
            else
            {
                // Every non-detection report, clean or otherwise, is written to the scan log by
                // name.
                RegionCatalog.Logger.LogToFile(scanLogPath, "{0}", new object[] { fileName });
            }

            // Only clean reports count as scanned files.
            if (args.FileStatusData.ScanAnswer == ScanStatus.Clean)
            {
                int nSendEvery;
                // Progress is throttled per area: every 5th clean file in memory, every 55th in
                // the file system, every file for startup items, otherwise every 10th; in the file
                // system, files 55, 110 and 165 trigger reports.
                switch (currentScanArea)
                {
                    case cEnums.eScanAreas.Memory:
                        nSendEvery = 5;
                        break;
                    case cEnums.eScanAreas.FileSystem:
                        nSendEvery = 55;
                        break;
                    case cEnums.eScanAreas.StartUpItems:
                        nSendEvery = 1;
                        break;
                    default:
                        nSendEvery = 10;
                        break;
                }

                // A clean embedded report counts only when its lower-cased, trimmed name equals
                // ProtectedFileName, and then it reports progress without the throttle.
                if (isEmbeddedObject)
                {
                    if (fileName.ToLower().Trim() == ProtectedFileName())
                    {
                        filesScanned++;
                        if (progressHandler != null)
                        {
                            SendScanningProgress(fileName);
                        }
                    }
                }
                else
                {
                    filesScanned++;
                    if ((filesScanned % nSendEvery) == 0)
                    {
                        if (progressHandler != null)
                        {
                            SendScanningProgress(fileName);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cFileSystemScanner|scanner_OnReportFileStatus|", ex);
        }
    }

    private static void SendScanningProgress(string sFileName)
    {
        wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
        oCommutationObj.CurrentFileName = sFileName;
        oCommutationObj.TotalFilesCount = filesScanned;
        oCommutationObj.oProgressType = eProgressType.ProgressScanning;
        oCommutationObj.oScanAreas = currentScanArea;
        // Float progress is rounded half away from zero: 42.5 becomes 43 and 42.49 becomes 42.
        oCommutationObj.ScanAreaProgress = (int) Math.Round(areaProgress, MidpointRounding.AwayFromZero);
        oCommutationObj.TotalScanProgress = (int) Math.Round(totalProgress, MidpointRounding.AwayFromZero);
        progressHandler(oCommutationObj);
        oCommutationObj = null;
    }

    private static int GetTotalPerCount(int nCount, cEnums.eScanAreas oScanAreas)
    {
        // Divides the count by the step weight of the area, the InitializeEngine weight for memory
        // and startup and the Files weight for the file system, using integer division so the
        // remainder is dropped; other areas give 0.
        int nReturn = 0;
        try
        {
            switch (oScanAreas)
            {
                case cEnums.eScanAreas.Memory:
                    nReturn = nCount / Convert.ToInt16(cEnums.ScanStepWeight.InitializeEngine);
                    break;
                case cEnums.eScanAreas.StartUpItems:
                    nReturn = nCount / Convert.ToInt16(cEnums.ScanStepWeight.InitializeEngine);
                    break;
                case cEnums.eScanAreas.FileSystem:
                    nReturn = nCount / Convert.ToInt16(cEnums.ScanStepWeight.Files);
                    break;
                default:
                    nReturn = 0;
                    break;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|GetTotalPerCount : Error ", ex);
        }

        return nReturn;
    }

    /// <summary>
    /// This function will unload and load the scanning engine again.
    /// </summary>
    public static bool ReloadEngine()
    {
        bool returnValue = false;
        try
        {
            // Order matters: the scanner is disposed and the flag cleared before the library is
            // uninitialized, then the library is initialized again, a scanner created and the
            // version details stored.
            DestroyInstance();
            IsSavapiInitialized(false);
            Savapi.Uninitialize();
            RegionCatalog.Logger.LogInfo("Engine Unload :{0}", new object[] { "Complete" });
            InitializeSavapi();
            CreateNewScanner();
            InsertDbDetails();
            RegionCatalog.Logger.LogInfo("Engine Load :{0}", new object[] { "Complete" });
            returnValue = true;
        }
        catch (Exception ex)
        {
            returnValue = false;
            // Failures are logged at info level with the message only, and false is returned.
            RegionCatalog.Logger.LogInfo("cScanningEngine|ReloadEngine : Error ", ex.Message);
        }

        return returnValue;
    }

    #endregion

    #region Scan Logic Control

    /// <summary>
    /// This Function will stop any scan which is running at that moment.
    /// </summary>
    public void AbortScan()
    {
        // Does nothing when no scanner exists; otherwise asks the scanner to abort its current
        // work.
        if (((scanner == null)))
        {
            return;
        }

        RegionCatalog.Logger.LogInfo("AbortScan :{0}", new object[] { "AbortScan" });
        scanner.AbortScan();
    }

    #endregion

    #region Registry Saving

    /// <summary>
    /// This Function will save the result of the last scan.
    /// </summary>
    public void SaveResultInRegistry(int nInfected, int nTotalFile, string TimeTaken,
        cEnums.eScanCategory eTypeOfScan, string ReportLocation, int CleanTotalcount,
        int ExcludeCount, bool IsClean)
    {
        try
        {
            var logLocation = ReportLocation;
            // A bare log name becomes <log directory>\logs\<name> and .xml is added when there is
            // no extension, so logAV_x ends as ...\logs\logAV_x.xml, while a full path with an
            // extension is kept as it is.
            if (!logLocation.Contains("\\"))
            {
                logLocation = Path.Combine(scanUtils.GetLogDirectory(),
                    string.Format("logs\\{0}", logLocation));
            }

            if (string.IsNullOrEmpty(Path.GetExtension(logLocation)))
            {
                logLocation = logLocation + ".xml";
            }

            var settings = new cLastScanSettings();
            settings.SecFileCount = nTotalFile;
            settings.TotalErrorCount = nInfected;
            settings.oScanCategory = ScanCategory();
            settings.LogPath = logLocation;
            settings.TimeTaken = TimeTaken;
            settings.ExcludeCount = ExcludeCount;

            // A cleaning record keeps the scan date of the last scan and sets the clean date to
            // now; a scan record sets the scan date to now.
            if (IsClean)
            {
                settings.CleanDate = new DateTime?(System.DateTime.Now);
                settings.CleanTotalCount = CleanTotalcount;
                settings.ScanDate = RegionCatalog.ScanHistory.GetLastScanDate();
            }
            else
            {
                settings.ScanDate = System.DateTime.Now;
            }

            RegionCatalog.Settings.SetLastScanDetails(settings);

            settings = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("SaveResultinRegistry() : ", ex);
        }
    }

    public static cEnums.pr GetTotalSecondDiff2(string scanItem)
    {
        cEnums.pr value = cEnums.pr.OutSideDB;
        try
        {
            // InsideDB only when the file was last accessed more than 20 seconds ago and the
            // product is registered: accessed 5 s ago gives OutSideDB, 60 s ago and registered
            // gives InsideDB. Any exception, including overflow of the int conversion for very old
            // access times, also gives OutSideDB.
            FileInfo fileInfo = new FileInfo(scanItem);
            DateTime lastAccess = fileInfo.LastAccessTime;
            DateTime currentTime = System.DateTime.Now;
            int differece = Convert.ToInt32((currentTime - lastAccess).TotalSeconds);
            if (differece <= 20 || RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
            {
                value = cEnums.pr.OutSideDB;
            }
            else
            {
                value = cEnums.pr.InsideDB;
            }

            differece = 0;
            fileInfo = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("GetTotalSecondDiff() : ", ex.Message);
            value = cEnums.pr.OutSideDB;
        }

        return value;
    }

    /// <summary>
    /// This Function will update the registration status and start or stop on access.
    /// </summary>
    public void UpdateTrailStatus2(bool bIsRegistered)
    {
        try
        {
            // Registered turns on-access on; trial stops it with true so the security center
            // status is updated as well.
            RegionCatalog.Registration.GetDetails().SetRegStatus(bIsRegistered ? eRegStats.Registered : eRegStats.Trial);

            if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
            {
                StartOnAccess();
            }
            else
            {
                StopOnAccess(true);
            }

            RegionCatalog.Logger.LogInfo("UpdateTrailStatus : {0}", RegionCatalog.Registration.GetDetails().GetRegStatus());
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("UpdateTrailStatus() : ", ex.Message);
        }
    }

    #endregion

    #region WSC Service Checker

    public void StartWscTimer(int totalSec)
    {
        try
        {
            StartWscServiceTimer(totalSec);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine :: StartWSCTimer() : ", ex);
        }
    }

    private static void StartWscServiceTimer(int totalSec)
    {
        try
        {
            // Each call creates a new timer, with the interval converted from seconds to
            // milliseconds (30 becomes 30000), and the field keeps only the latest one; AutoReset
            // defaults to true, so it repeats until the tick stops it.
            wscServiceTimer = new System.Timers.Timer();
            wscServiceTimer.Interval = (totalSec * 1000);
            wscServiceTimer.Elapsed += new ElapsedEventHandler(OnStart_WSC_ServiceTimer_Tick);
            wscServiceTimer.Start();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMainWorker::nCheckWSC_ServiceTimer : ", ex);
        }
    }

    private static void OnStart_WSC_ServiceTimer_Tick(object sender, ElapsedEventArgs e)
    {
        try
        {
            // After 60 retries the timer is stopped, disposed and the check marked abandoned; this
            // tick then continues to the check below.
            if (wscRetryCount >= 60)
            {
                RegionCatalog.Logger.LogInfo("WSCServices_Checker_Tick :: Issues during update of Windows Security Center :: all retry failed");
                wscServiceTimer.Stop();
                wscServiceTimer.Dispose();
                RegionCatalog.IsWscCheckAbandoned = true;
            }
            RegionCatalog.Logger.LogInfo("WSCServices_Checker_Tick :: IN");

            // While not authenticated, each tick tries CheckWscService and counts one retry; once
            // authenticated the timer stops.
            if (RegionCatalog.IsAuthenticated == false)
            {
                CheckWscService();
                wscRetryCount++;
            }
            else
            {
                wscServiceTimer.Stop();
                wscServiceTimer.Dispose();
                RegionCatalog.Logger.LogInfo("WSCServices_Checker_Tick :: Stopped");
            }
        }
        catch (Exception ex)
        {
            // A tick that throws also counts as a retry, so failing ticks still move toward the
            // limit.
            wscRetryCount++;
            RegionCatalog.Logger.LogError("cScanningEngine|WSCServices_Checker_Tick : Error ", ex);
        }
    }

    internal static void CheckWscService()
    {
        try
        {
            // Steps advance as the flags turn true: authenticate, then register remediation, then
            // push all statuses. The flags are checked again after each command, so a command that
            // sets its flag lets the next step run in the same call.
            if (RegionCatalog.GetServiceStatus("") == System.ServiceProcess.ServiceControllerStatus.Running)
            {
                RegionCatalog.Logger.LogInfo("nCheckWSC_Service :: WSC Service is running");
                if ((RegionCatalog.IsAuthenticated == false))
                {
                    ElamCommands.ExecuteCommand(ElamCommands.ElamCommand.AUTHENTICATE, 0, 1);
                }

                if ((RegionCatalog.IsAuthenticated == true))
                {
                    if ((RegionCatalog.IsRemediationRegistered == false))
                    {
                        ElamCommands.ExecuteCommand(ElamCommands.ElamCommand.REGISTER, 0, 1);
                    }

                    if ((RegionCatalog.IsRemediationRegistered == true))
                    {
                        ElamCommands.StartUpdateAllStatus();
                    }
                }
            }
            else
            {
                RegionCatalog.Logger.LogInfo("nCheckWSC_Service:: WSC Service is not running");
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cMainWorker::nCheckWSC_Service : ", ex);
        }
    }

    #endregion

    #region USB Scanning

    /// <summary>
    /// This function will start scanning for usb drive, external hard drive etc . 
    /// for driveLetter wants to scan.
    /// </summary>
    public cEnums.eErrorCodes StartUsbScan(string sDriveLetter)
    {
        cEnums.eErrorCodes functionreturnvalue = cEnums.eErrorCodes.FAILED;

        try
        {
            // Needs the engine files to be present and the library initialized; counters are
            // reset, a USB scanner ensured and configured, and the drive scanned synchronously.
            // Errors inside the drive scan are logged there, so SUCCESS is returned once it
            // returns.
            if (RegionCatalog.IsEngineAvailable())
            {
                if (InitializeSavapi())
                {
                    usbFilesTotal = 0;
                    usbInfectedCount = 0;
                    usbTotalProgress = 0f;
                    usbAreaProgress = 0f;
                    CreateNewUsbScanner();
                    SetUsbScannerOptions();
                    StartUSbMFTSCAN(sDriveLetter);
                    functionreturnvalue = cEnums.eErrorCodes.SUCCESS;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("StartUSBScan() : ", ex);
        }

        return functionreturnvalue;
    }

    /// <summary>
    /// scan all files of the drive.
    /// </summary>
    private void StartUSbMFTSCAN(string sDriveLetter)
    {
        Dictionary<string, List<string>> listfiles = null;
        List<string> listUSbfiles = null;

        MftFileScanner MftReader = null;
        try
        {
            // A stop flagged before the drive is read returns without sending any USB progress.
            if (RegionCatalog.IsUsbScanStopped)
            {
                return;
            }

            MftReader = new MftFileScanner();
            listfiles = new Dictionary<string, List<string>>();
            DriveInfo basicParticipantDainfo = null;
            basicParticipantDainfo = new DriveInfo(sDriveLetter);
            // NTFS drives are read through the MFT; others are walked recursively, and that walk
            // checks the main scan's pause and stop flags, not the USB ones.
            if (basicParticipantDainfo.DriveFormat.ToUpper() == "NTFS")
            {
                MftReader.FindAllFiles(sDriveLetter, ref listfiles);
            }
            else
            {
                RecursiveDirectorySearch(sDriveLetter, ref listfiles);
            }

            if (RegionCatalog.IsUsbScanStopped)
            {
                return;
            }

            RegionCatalog.Logger.LogInfo("Total USB Files : {0}", new object[] { Convert.ToString(listfiles.Count()) });

            listUSbfiles = new List<string>();
            // USB files are not filtered by exclusions or $Recycle.Bin, unlike the main scan.
            listfiles.All(s =>
            {
                s.Value.ForEach(x => listUSbfiles.Add(Path.Combine(s.Key, x)));
                return true;
            });
            listfiles.Clear();
            if (listUSbfiles.Count() > 0)
            {
                listUSbfiles.Sort();
                // Each file adds 100/n to area progress and 70/n to total progress.
                var nPerSection = GetPercentValue2(listUSbfiles.Count());
                var nPerValue = GetTotalPercentValue2(listUSbfiles.Count(), 70);

                for (int i = 0; i < listUSbfiles.Count(); i++)
                {
                    // The USB stop flag is checked before each file; this loop has no pause check.
                    if (RegionCatalog.IsUsbScanStopped)
                    {
                        break;
                    }

                    usbAreaProgress += nPerSection;
                    usbTotalProgress += nPerValue;
                    usbScanner.ScanFile(listUSbfiles[i]);
                }

                nPerSection = 0.0F;
            }

            // After the loop a final report is sent, marked Stop or Finished by the USB stop flag,
            // unless one of the early returns above was taken.
            wcfUSBProgress oScanProgress = new wcfUSBProgress();

            {
                var withBlock = oScanProgress;
                withBlock.CurrentFileName = string.Empty;
                withBlock.TotalFilesCount = usbFilesTotal;
                withBlock.oProgressType = eProgressType.ProgressScanning;
                withBlock.ScanAreaProgress = (int) Math.Round(usbAreaProgress, MidpointRounding.AwayFromZero);
                withBlock.TotalScanProgress = (int) Math.Round(usbTotalProgress, MidpointRounding.AwayFromZero);
                withBlock.TotalInfectedFiles = usbInfectedCount;
                if (RegionCatalog.IsUsbScanStopped)
                {
                    withBlock.oScanAreas = cEnums.eUSBScanStatus.Stop;
                }
                else
                {
                    withBlock.oScanAreas = cEnums.eUSBScanStatus.Finished;
                }
            }

            usbProgressHandler(oScanProgress);
            oScanProgress = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("StartUSBFileMFTSCAN() : ", ex);
        }
        finally
        {
            MftReader = null;
            listUSbfiles = null;
            listfiles = null;
        }
    }

    #endregion

    #region USB Enginee

    private bool KillUSBEnginee()
    {
        // True only when usbScanner is null.
        bool returnValue = usbScanner == null;
        return returnValue;
    }

    private void CreateNewUsbScanner()
    {
        try
        {
            // An existing USB scanner is kept; StartUsbScan still resets the counters and sets its
            // options again.
            if (!KillUSBEnginee())
            {
                return;
            }

            // With no scanner present this only leaves usbScanner null.
            DestroyUSBScanner();
            usbScanner = Savapi.CreateScanner();
            SaveScannerEventHandle();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("CreateNewUsbScanner() : ", ex);
        }
    }

    private void SaveScannerEventHandle()
    {
        try
        {
            // Reports go to the USB handler, while errors share OnScannerReportError and so are
            // written to the main scan log.
            usbScanner.OnReportFileStatus += bDLocking_EventScandFilesUSB;
            usbScanner.OnReportError += OnScannerReportError;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("CreateNewUsbScanner() : ", ex);
        }
    }

    private void DestroyUSBScanner()
    {
        var disposable = usbScanner as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
            usbScanner = null;
        }
    }

    private void SetUsbScannerOptions()
    {
        try
        {
            // [ Handling of archives ]
            var compressFile = RegionCatalog.Settings.GetGeneralSettingsXML().ScanCompressFile;
            // Archive scanning follows the general setting; the limits below differ from the main
            // scanner's, with ArchiveMaxCount set to 0 here.
            usbScanner.Options.ScanArchive = compressFile;

            usbScanner.Options.ScanProgress = true;
            usbScanner.Options.ArchiveMaxCount = 0;
            usbScanner.Options.ArchiveMaxRatio = 1000;
            usbScanner.Options.ArchiveMaxRecursion = 500;
            usbScanner.Options.ArchiveMaxSize = 1073741824; // 1GB
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("SetUsbScannerOptions() : ", ex);
        }
    }

    private void bDLocking_EventScandFilesUSB(object sender, FileStatusEventArgs e)
    {
        try
        {
            // Infected and suspicious files are counted and reported at once with their name; no
            // exclusions or duplicate checks apply.
            if ((e.FileStatusData.ScanAnswer == ScanStatus.Infected) ||
                (e.FileStatusData.ScanAnswer == ScanStatus.Suspicious))
            {
                usbInfectedCount = usbInfectedCount + 1;
                wcfUSBProgress oScanProgress = new wcfUSBProgress();
                {
                    var withBlock = oScanProgress;
                    withBlock.CurrentFileName = e.FileStatusData.FileDetails.Name;
                    withBlock.TotalFilesCount = usbFilesTotal;
                    withBlock.oProgressType = eProgressType.ProgressScanning;
                    withBlock.ScanAreaProgress = (int) Math.Round(usbAreaProgress, MidpointRounding.AwayFromZero);
                    withBlock.TotalScanProgress = (int) Math.Round(usbTotalProgress, MidpointRounding.AwayFromZero);
                    withBlock.TotalInfectedFiles = usbInfectedCount;
                }

                usbProgressHandler(oScanProgress);
                oScanProgress = null;
            }

            if (e.FileStatusData.ScanAnswer == ScanStatus.Clean)
            {
                usbFilesTotal = usbFilesTotal + 1;

                // Clean files report every 15th file: 15, 30, 45 and so on.
                if ((usbFilesTotal % 15) == 0)
                {
                    if ((usbProgressHandler != null))
                    {
                        wcfUSBProgress oScanProgress = new wcfUSBProgress();
                        {
                            var withBlock = oScanProgress;
                            withBlock.CurrentFileName = e.FileStatusData.FileDetails.Name;
                            withBlock.TotalFilesCount = usbFilesTotal;
                            withBlock.oProgressType = eProgressType.ProgressScanning;
                            withBlock.ScanAreaProgress = (int) Math.Round(usbAreaProgress, MidpointRounding.AwayFromZero);
                            withBlock.TotalScanProgress = (int) Math.Round(usbTotalProgress, MidpointRounding.AwayFromZero);
                            withBlock.TotalInfectedFiles = usbInfectedCount;
                        }

                        usbProgressHandler(oScanProgress);
                        oScanProgress = null;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("SetUsbScannerOptions() : ", ex);
        }
    }

    #endregion

    #region Realtime Detection

    /// <summary>
    /// This function will be called to initialize required component.
    /// </summary>
    private static bool InitializeSavapi()
    {
        bool functionReturnValue = false;
        SavapiGlobalInitProperties properties;
        try
        {
            // The task schedule calls run on every call, before the early return for an
            // initialized library.
            RegionCatalog.TaskManager.SetOneTimeScheduleFromService(20);
            RegionCatalog.TaskManager.DeleteSchedule(RegionCatalog.GetOneTimeScanTaskName(), false);

            if (IsSavapiInitialized())
            {
                return true;
            }

            // The on-access log is named only on the first initialization, since later calls
            // return above.
            onAccessLogPath = Path.Combine(RegionCatalog.GetLogFolder(),
                string.Format("onaccess_{0}.log", DateTime.Now.ToString("yyyyMMdd-hhmm")));
            try
            {
                properties = new SavapiGlobalInitProperties();
                properties.ProductId = RegionCatalog.ProductId;
                Savapi.Initialize(properties,
                    Avira.SavapiNET.ProtectionCloud.PROTECTIONCLOUD_USE_OPTIONS_INI_SETTING,
                    Avira.SavapiNET.OnAccessScan.ENABLE_ONACCESS_COMPONENT_WITH_OPTIONS_INI,
                    Avira.SavapiNET.EngineReloadHandling.CREATE_SCANNER_ON_RELOAD);

                IsSavapiInitialized(true);
                RegionCatalog.Logger.LogInfo("SavapiInitialized  : {0}", new object[] { Convert.ToString(IsSavapiInitialized()) });
            }
            catch (SavapiException ex)
            {
                // An API version mismatch is still treated as initialized; any other library
                // exception leaves the flag as it was.
                if ((ex.Code == Status.APIVER_DOES_NOT_MATCH))
                {
                    IsSavapiInitialized(true);
                }
            }
            catch (Exception inner_ex)
            {
                RegionCatalog.Logger.LogError("Inner : InitializeSavapi :", inner_ex);
                IsSavapiInitialized(false);
            }

            // Callbacks, the detection timer and on-access settings are set up whatever the
            // initialization result; failures there are logged and do not change the returned
            // value.
            Savapi.OnAccessScannerInitCallback += OnAccessScannerInitCallback;
            Savapi.OnAccessScannerUninitCallback += OnAccessScannerUninitCallback;

            onAccessStatusTimer = new System.Timers.Timer();
            onAccessStatusTimer.Interval = 10000;
            onAccessStatusTimer.Elapsed += new ElapsedEventHandler(nUpdateOnAccessStatus_Tick);
            onAccessStatusTimer.Start();

            try
            {
                Savapi.OnAccessCreateScanners();
                // On-access is configured before it is started: the extension list is set to ".",
                // file changes are scanned, the timeout is set to 5, network drives are left out,
                // and four executables, this service's and the UI's among them, are excepted as a
                // semicolon-separated list.
                Savapi.onAccess.ExtensionsList = ".";
                Savapi.onAccess.ScanAtFileChanges = true;
                Savapi.onAccess.ScanTimeout = 5;
                Savapi.onAccess.ScanNetworkDrives = false;
                Savapi.onAccess.ExceptedFiles = string.Format("{0};{1};{2};{3}", "csrss.exe", "devenv.exe",
                    RegionCatalog.GetServiceExeName(),
                    RegionCatalog.GetUiExeName());

                // StartOnAccess itself returns early for unregistered products.
                if (isStartOnAccess())
                {
                    StartOnAccess();
                }
            }
            catch (Exception inner_ex)
            {
                RegionCatalog.Logger.LogInfo("cScanningEngine|Inner :InitializeSavapi : On Access : Error ", inner_ex.Message);
            }

            functionReturnValue = IsSavapiInitialized();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|InitializeSavapi : Error ", ex);
        }

        return functionReturnValue;
    }

    /// <summary>
    /// This function checks if on access has to be started.
    /// </summary>
    private static bool isStartOnAccess()
    {
        // Starts as true, so on-access is started when it is not configured or when an error
        // occurs; otherwise the saved OnAccessOn setting decides.
        bool functionreturnvalue = true;

        try
        {
            if (RegionCatalog.IsOnAccessConfigured())
            {
                RegionCatalog.PrepareOnAccessSettings();
                RegionCatalog.Settings.GetActiveProtectionSettings();
                if (RegionCatalog.Settings.OnAccessOn)
                {
                    functionreturnvalue = true;
                }
                else
                {
                    functionreturnvalue = false;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|isStartOnAccess : Error ", ex);
        }

        return functionreturnvalue;
    }

    private static void nUpdateOnAccessStatus_Tick(object sender, ElapsedEventArgs e)
    {
        try
        {
            // The list itself is handed to accessHandler and then cleared, so the handler has to
            // take what it needs before returning; with no subscriber the call throws, the catch
            // logs it, and the list is kept for the next tick.
            if (onAccessDetections != null && onAccessDetections.Count() > 0)
            {
                accessHandler(onAccessDetections);
                onAccessDetections.Clear();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|TimerOnAccessStart_Tick : Error ", ex);
        }
    }

    /// <summary>
    /// This function will set scanner object settings.
    /// </summary>
    private static void SetScannerOptions()
    {
        try
        {
            // Archive scanning is on when the registry value reads "1", which is also the default
            // when the value is missing.
            bool compressFile = RegionCatalog.GetRegistryValue("scncomprs64", "1") == "1";
            scanner.Options.ScanArchive = compressFile;
            scanner.Options.ArchiveMaxSize = 1073741824; // 1GB
            scanner.Options.ArchiveMaxCount = 1073741824;
            scanner.Options.MailboxScan = true;
            scanner.Options.MimeScan = true;
            scanner.Options.HeuristicMacroDetection = true;
            scanner.Options.HeuristicLevel = HeuristicDetectionLevels.MEDIUM_LEVEL_OF_DETECTION;
            scanner.Options.ScanMode = "ALL";
            scanner.Options.FPC = true;
            scanner.Options.Repair = false;
            scanner.Options.ArchiveMaxRatio = 1000;
            scanner.Options.ArchiveMaxRecursion = 500;
            scanner.Options.EnableAllCategories(); // All categories should be scanned
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|SetScannerOptions : Error ", ex);
        }
    }

    /// <summary>
    /// This function will reload the exception list.
    /// </summary>
    public static bool ReloadExceptedFiles()
    {
        try
        {
            // With no exclusions object nothing is reloaded; the method returns true in every
            // case.
            if (RegionCatalog.Exclusions != null)
            {
                RegionCatalog.Exclusions.LoadAllWhiteList();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|ReloadExceptedFiles : Error ", ex);
        }

        return true;
    }

    /// <summary>
    /// This function will be called when an on access scanner instance is initialized.
    /// </summary>
    private static void OnAccessScannerInitCallback(object sender, OnAccessInstanceEventArgs onAcInstParam)
    {
        // Each on-access scanner instance gets the three handlers; the instance's userData carries
        // the found flag and the malware name from the report to the final result.
        onAcInstParam.scanner.OnPreScan += ScannerOnPreScan;
        onAcInstParam.scanner.OnReportFileStatus += ScannerOnReportFileStatus;
        onAcInstParam.scanner.OnAccessFileResult += ScannerOnAccessFileResult;
    }

    /// <summary>
    /// This function will be called when an on access scanner instance is uninitialized.
    /// </summary>
    private static void OnAccessScannerUninitCallback(object sender, OnAccessInstanceEventArgs onAcInstParam)
    {
    }

    /// <summary>
    /// This function will be called before an on access file is scanned.
    /// </summary>
    private static void ScannerOnPreScan(object sender, PreScanEventArgs args)
    {
        // The flag is cleared before every file so a previous file's detection is not applied to
        // this one.
        Scanner onAccessInstance = (Scanner) sender;
        onAccessInstance.userData.malwareFound = false;
    }

    /// <summary>
    /// This function will be called after the file is scanned by Savapi.
    /// </summary>
    private static void ScannerOnReportFileStatus(object sender, FileStatusEventArgs args)
    {
        Scanner onAccessInstance = (Scanner) sender;

        // Only Infected sets the flag, so suspicious on-access results lead to no action here.
        if (args.FileStatusData.ScanAnswer == ScanStatus.Infected)
        {
            onAccessInstance.userData.malwareFound = true;
            onAccessInstance.userData.malwareName = args.FileStatusData.MalwareInfo.Name;
        }
    }

    /// <summary>
    /// This function will be called after an on access file is scanned by Savapi.
    /// </summary>
    private static void ScannerOnAccessFileResult(object sender, OnAccessFileResultEventArgs args)
    {
        Scanner onAccessInstance = null;

        try
        {
            // Files that no longer exist are ignored.
            if (!File.Exists(args.OnAccessFileResult.Filename))
            {
                return;
            }

            bool bIsRestore = false;
            onAccessInstance = (Scanner) sender;
            if ((onAccessInstance.userData.malwareFound))
            {
                // Same exclusion checks as on-demand detections, plus the digital whitelist.
                if (RegionCatalog.Exclusions.GetExpandedExclusions().Any(t => args.OnAccessFileResult.Filename.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (RegionCatalog.Exclusions.GetFolderIgnoreList().Any(t => args.OnAccessFileResult.Filename.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (RegionCatalog.Exclusions.GetIgnoredPaths().Where(x => x.ToLower().Trim() ==
                                                    args.OnAccessFileResult.Filename.ToLower().Trim()).Count() > 0)
                {
                    return;
                }

                if (RegionCatalog.Exclusions.IsDigitalWhiteListed(args.OnAccessFileResult.Filename.ToLower().Trim()))
                {
                    return;
                }

                // File-system redirection is disabled before the item is built and quarantined.
                NativeMethods.DisableFsRedirection();
                List<cInfectedItemData> list = new List<cInfectedItemData>();
                cInfectedItemData item = new cInfectedItemData();

                item.FilePath = args.OnAccessFileResult.Filename;
                item.Infectedby = onAccessInstance.userData.malwareName;
                item.FileName = Path.GetFileName(args.OnAccessFileResult.Filename);
                item.IsSelected = true;

                if (!string.IsNullOrEmpty(item.FilePath))
                {
                    // Cleanup is marked pending only when it is not pending yet and no one-time
                    // scan task exists.
                    if (!RegionCatalog.OnAccessCleanupPending)
                    {
                        if (!RegionCatalog.TaskManager.IsScheduleTaskExists(RegionCatalog.GetOneTimeScanTaskName()))
                        {
                            RegionCatalog.OnAccessCleanupPending = true;
                        }
                    }

                    // For a registered product the item is queued for the timer, quarantined
                    // through RemoveRealTimeInfection2 and logged; the queued object is the same
                    // one, so the timer sees the action set during cleanup.
                    if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
                    {
                        list.Add(item);
                        onAccessDetections.Add(item);

                        RemoveRealTimeInfection2(list, bIsRestore);
                        RegionCatalog.Logger.LogToFile(onAccessLogPath, "ONACCESS DETECTION :  {0} | detection name : {1}",
                            args.OnAccessFileResult.Filename, onAccessInstance.userData.malwareName);
                    }
                }

                // The library is told to move the object to quarantine for registered products and
                // to do nothing otherwise.
                if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
                {
                    args.OnAccessScanAction = OnAccessScanAction.INFECTED_OBJECT_MOVE_TO_QUARANTINE;
                }
                else
                {
                    args.OnAccessScanAction = OnAccessScanAction.DO_NOTHING;
                }

                item = null;
                list = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|ScannerOnAccessFileResult : Error ", ex);
        }
    }

    /// <summary>
    /// This function will start onaccess scanning if it is not already started.
    /// </summary>
    public static bool StartOnAccess()
    {
        var returnValue = false;
        try
        {
            // Unregistered products get false and nothing changes.
            if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
            {
                return returnValue;
            }

            if ((IsSavapiInitialized()))
            {
                try
                {
                    // During cleaning the start is skipped, yet the method still reports success
                    // and saves the setting as on.
                    if ((!IsCleaningRunning()))
                    {
                        Savapi.OnAccessStartScan();
                    }
                    else
                    {
                        RegionCatalog.Logger.LogInfo("cScanningEngine|Inner StartonAccess : ", new object[] { "In Progress" });
                    }
                }
                catch (Exception Inner_ex)
                {
                    // A message containing OAScanInProgress means on-access is already running and
                    // counts as success.
                    if (Inner_ex.Message.Contains("OAScanInProgress"))
                    {
                        returnValue = true;
                    }

                    RegionCatalog.Logger.LogInfo("cScanningEngine|Inner StartonAccess : Error ", Inner_ex.Message);
                    // Any other engine error means on-access did not start, so it is not marked on.
                    if (!returnValue)
                    {
                        return returnValue;
                    }
                }

                returnValue = true;
                RegionCatalog.Logger.LogInfo("On Access Start : {0}", new object[] { "True" });

                RegionCatalog.Settings.GetActiveProtectionSettings();
                // When not all extensions are allowed, on-access is limited to a fixed
                // semicolon-separated extension list.
                if (!RegionCatalog.Settings.IsAllowAllExtension)
                {
                    RegionCatalog.Logger.LogInfo("Extension Only");
                    Savapi.onAccess.ExtensionsList =
                        ".386;.htm;.html;.hta;.ani;.apk;.bas;.bat;.bin;.chm;.class;.cmd;.cpl;.cpx;.crt;.csh;.dll;.dlo;.doc;.docx;.flt;.fot;.jar;.job;.js;.lnk;.lsp;.mdb;.mpp;.mpt;.ocx;.olb;.osd;.pcd;.pdf;.pif;.pkg;.pl;.pot;.pps;.pptx;.ppt;.prg;.ps1;.psh;.pwz;.reg;.rpl;.rtf;.scr;.script;.sys;.shtm;.shtml;.swf;.sys;.tsp;.ttf;.vb;.vir;.vbs;.vxd;.vxo;.xls;.xlsx;.xxx;.exe";
                }

                // The setting is saved as on, then the security center status is set;
                // CheckWscService runs only when that succeeds.
                RegionCatalog.Settings.OnAccessOn = true;
                RegionCatalog.Settings.SetActiveProtectionSettings();

                if (RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 0))
                {
                    RegionCatalog.Logger.LogInfo("StartonAccess|SetWSCStatus : {0}", new object[] { "True" });
                    CheckWscService();
                }
                else
                {
                    RegionCatalog.Logger.LogInfo("StartonAccess|SetWSCStatus : {0}", new object[] { "False" });
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("cScanningEngine|StartonAccess : Error ", ex.Message);
        }

        return returnValue;
    }

    /// <summary>
    /// This function will stop on access if it is running. 
    /// Set flag bFromUI if the WSC status has to be updated.
    /// </summary>
    public static bool StopOnAccess(bool bFromUI)
    {
        try
        {
            // Does nothing before initialization; with bFromUI true the security center status is
            // updated too, while cleaning passes false so it stays as it was.
            if (IsSavapiInitialized())
            {
                Savapi.OnAccessStopScan();
                if ((bFromUI))
                {
                    if (RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 2) == true)
                    {
                        CheckWscService();
                    }
                }

                RegionCatalog.Logger.LogInfo("On Access Start : {0}", new object[] { "False" });
            }
        }
        catch (SavapiException inner_ex)
        {
            // Code 2004 is logged as on-access already being off; the method returns true on every
            // path.
            if ((int) inner_ex.Code == 2004)
            {
                RegionCatalog.Logger.LogInfo("On Access Already Off");
            }
            else
            {
                RegionCatalog.Logger.LogInfo("cScanningEngine|SavapiException | StoponAccess", inner_ex);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|StoponAccess", ex);
        }

        return true;
    }

    #endregion

    #region Scanning Check

    /// <summary>
    /// This function will check if the object of savapi is null or new savapi object is requested.
    /// </summary>
    private static bool IsExitingEngine()
    {
        // True when there is no scanner or a rebuild was requested; otherwise CreateNewScanner
        // keeps the current one.
        bool returnValue = scanner == null || (reloadScannerRequested == true);
        return returnValue;
    }

    private static bool IsMaxScanningCreated()
    {
        // True when more than one scanner instance is configured, which selects the pooled
        // scanner.
        bool returnValue = scannerInstanceCount > 1;
        return returnValue;
    }

    /// <summary>
    /// This function will initializing the new scanner.
    /// </summary>
    private static void CreateNewScanner()
    {
        try
        {
            // Keeping an existing scanner also keeps its options and event subscriptions.
            if (!IsExitingEngine())
            {
                return;
            }

            DestroyInstance();
            IScanner newScanner;
            if (!IsMaxScanningCreated())
            {
                IScanner SingleInstance = Savapi.CreateScanner();
                newScanner = SingleInstance;
            }
            else
            {
                newScanner = new ScannerPool(scannerInstanceCount);
            }

            scanner = newScanner;
            // The static handlers are attached to the new scanner.
            DoSaveScannerEvent();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|CreateNewScanner", ex);
        }
    }

    /// <summary>
    /// This function will destroy scannerobject.
    /// </summary>
    private static void DestroyInstance()
    {
        // A scanner that is not IDisposable stays in the field; CreateNewScanner then replaces the
        // reference without disposing it.
        var disposable = scanner as IDisposable;
        if (disposable != null)
        {
            disposable.Dispose();
            scanner = null;
        }
    }

    #endregion

    #region Initalize Savapi

    public bool InitializeEngine()
    {
        var bRetValue = false;
        try
        {
            // Without engine files on-access is switched off in the saved settings and false
            // returned; otherwise the library is initialized, a scanner ensured and configured,
            // and version details stored only when initialization succeeded.
            if ((RegionCatalog.IsEngineAvailable()))
            {
                bRetValue = InitializeSavapi();
                CreateNewScanner();
                SetScannerOptions();

                RegionCatalog.Logger.LogInfo("InitializeSavapi");
                if (bRetValue)
                {
                    InsertDbDetails();
                }
            }
            else
            {
                RegionCatalog.Logger.LogInfo("Database not found, Initialization failed");

                RegionCatalog.Settings.OnAccessOn = false;
                RegionCatalog.Settings.SetActiveProtectionSettings();
            }
        }
        catch (Exception ex)
        {
            bRetValue = false;
            RegionCatalog.Logger.LogError("cScanningEngine|InitializeSavaipSKD", ex);
        }

        return bRetValue;
    }

    /// <summary>
    /// This function will save the database version information.
    /// </summary>
    public static void InsertDbDetails()
    {
        Dictionary<string, string> Info = null;
        try
        {
            Info = new Dictionary<string, string>();
            // Version strings are stored under short keys; the signature count uses the "n"
            // format, which for a numeric value adds group separators and two decimals in the
            // current culture, e.g. 1,234,567.00 in en-US.
            Info.Add("SV", scanner.Options.SavapiVersion.ToString());
            Info.Add("SE", scanner.Options.SavapiEngineVersion.ToString());
            Info.Add("VV", scanner.Options.VdfVersion.ToString());
            Info.Add("NS", scanner.Options.VdfNumberOfSignatures.ToString("n"));
            RegionCatalog.Settings.SetDbVersion(Info);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("cScanningEngine|InsertDbDetails", ex.Message);
        }
        finally
        {
            Info = null;
        }
    }

    #endregion

    #region Configurable Function

    /// <summary>
    /// This function will load the language of the service.
    /// </summary>
    internal static void LoadLanguages()
    {
        try
        {
            // The language code is fixed to "en" here.
            var nLangCode = "en";

            if (!string.IsNullOrEmpty(nLangCode))
            {
                RegionCatalog.Settings.LangAbv = nLangCode;
                RegionCatalog.Logger.LogInfo("Service Lang Code is : {0}", new object[] { nLangCode });
            }

            if (!string.IsNullOrEmpty(RegionCatalog.Settings.LangAbv))
            {
                // FirstOrDefault leaves CurrentLanguage null when no entry's title matches the
                // code.
                RegionCatalog.Settings.CurrentLanguage = RegionCatalog.Settings.LsLanguageSettings.FirstOrDefault(s => s.GetTitle() == RegionCatalog.Settings.LangAbv);
            }
            else
            {
                RegionCatalog.Settings.CurrentLanguage = RegionCatalog.Settings.LsLanguageSettings.FirstOrDefault(s => s.GetTitle() == "en");
            }

            // The strings are loaded once the language is set.
            StringResources l_obj_UC = new StringResources();
            l_obj_UC.LoadStringsFromDb(false);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|LoadLanguages|", ex);
        }
    }

    #endregion

    #region scanning status

    /// <summary>
    /// This function will load the infected items sent by the client for cleaning
    /// </summary>
    public List<cInfectedItemData> GetInfectedData2()
    {
        List<cInfectedItemData> returnlist = null;

        try
        {
            returnlist = new List<cInfectedItemData>();
            DataSerializer oSerializeObj;
            oSerializeObj = new DataSerializer();
            // The file is read and then deleted, so each saved selection is consumed once; a
            // missing file gives an empty list, and a read that throws keeps the file.
            if (File.Exists(RegionCatalog.GetInfectedItemsPath()))
            {
                oSerializeObj.LoadObjectFromXml(ref returnlist, RegionCatalog.GetInfectedItemsPath());
                File.Delete(RegionCatalog.GetInfectedItemsPath());
            }
            oSerializeObj = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetInfectedData() : ", ex);
        }

        return returnlist;
    }

    /// <summary>
    /// This function will send the cleaning progress from the service to the client.
    /// </summary>
    public void SendResponseToClient(cInfectedItemData oProgress)
    {
        try
        {
            if ((oProgress != null))
            {
                cCleanInfectedItems oInfectedProperty = new cCleanInfectedItems();
                oInfectedProperty.SetActionLabel(oProgress.ActionToPerformLabel);
                // The cast binds before the comparison, so the percent is cast to short and then
                // capped at 100: 130 becomes 100 and 87 stays 87.
                oInfectedProperty.SetCleaningPercent((short) oProgress.CleaningPercent > 100 ? (short) 100 : (short) oProgress.CleaningPercent);
                oInfectedProperty.SetFilePath(oProgress.FilePath);
                oInfectedProperty.SetFinalStatus((short) oProgress.oFinalStatus);
                cleanHandler(oInfectedProperty);
                oInfectedProperty = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogInfo("SendResponseToClient() : ", ex.Message);
        }
    }

    #endregion

    #region On Access

    /// <summary>
    /// This function will start or stop on access around cleaning.
    /// </summary>
    public void StartStopOnAccessONCleaning(bool bFlagStart)
    {
        try
        {
            // After cleaning (true) the saved setting decides between restarting and stopping with
            // a status update; before cleaning (false) it stops without touching the security
            // center status.
            if (bFlagStart)
            {
                RegionCatalog.Settings.GetActiveProtectionSettings();
                if (RegionCatalog.Settings.OnAccessOn)
                {
                    StartOnAccess();
                }
                else
                {
                    StopOnAccess(true);
                }
            }
            else
            {
                StopOnAccess(false);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|StartStopOnAccessONCleaning() : ", ex);
        }
    }

    #endregion

    #region Clean And Remove Code

    /// <summary>
    /// This function will clean all infected entries provided by the user.
    /// </summary>
    public bool RemoveInfectedFiles()
    {
        List<cInfectedItemData> lsInfectedFileReceived = null;

        // A second call while cleaning runs returns true at once without cleaning.
        if (IsCleaningRunning())
        {
            RegionCatalog.Logger.LogInfo("Cleaning Already Running");
            return true;
        }

        try
        {
            RegionCatalog.Logger.LogInfo("Before Cleaning Start RemoveInfFile");
            // Stop and pause flags are shared with scanning, so a stop request also ends cleaning.
            IsCleaningRunning(true);
            RegionCatalog.IsScanStopped = false;
            RegionCatalog.IsScanPaused = false;
            LoadLanguages();

            // On-access is stopped before any file is touched and restored in finally.
            StartStopOnAccessONCleaning(false);

            lsInfectedFileReceived = GetInfectedData2();
            int cleanedTotal = 0, processedTotal = 0;

            if (lsInfectedFileReceived != null)
            {
                var IsBdLocked = false;
                cleanPercent = 0f;
                if ((lsInfectedFileReceived.Count > 0))
                {
                    int nCount = lsInfectedFileReceived.Count;
                    DateTime oScanStartTime = System.DateTime.Now;

                    string sScanStartTime = oScanStartTime.ToString();
                    if (String.IsNullOrEmpty(scanLogPath))
                    {
                        scanLogPath = Path.Combine(RegionCatalog.GetLogFolder(), string.Format("scan_clean_{0}.log", DateTime.Now.ToString("yyyyMMdd-hhmm")));
                    }

                    RegionCatalog.Logger.LogToFile(scanLogPath,
                        "***********************Cleaning Started***********************", new object[0]);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Detection : {0}", nCount);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Cleaning Start Time : {0}", new object[] { sScanStartTime });
                    RegionCatalog.Logger.LogToFile(scanLogPath,
                        "**************************************************************", new object[0]);

                    int nTotalLock = 0;
                    // Pause per item in milliseconds: 1 to 50 items wait 100, 52 to 100 wait 50,
                    // 101 to 200 wait 25; any other count leaves it at 0.
                    if ((nCount > 0) && (nCount <= 50))
                    {
                        nTotalLock = 100;
                    }
                    else if ((nCount > 51) && (nCount <= 100))
                    {
                        nTotalLock = 50;
                    }
                    else if ((nCount > 100) && (nCount <= 200))
                    {
                        nTotalLock = 25;
                    }

                    List<cInfectedItemData> oSortedInfectedList = new List<cInfectedItemData>();

                    // fPerSection divides 100 by the items whose final status is not yet Cleaned,
                    // Exclude or Quarantine, so 4 open items out of 6 add 25 each.
                    oSortedInfectedList = lsInfectedFileReceived
                        .Where(x => x.oFinalStatus != cEnums.eActionToPerform.Cleaned &&
                                    x.oFinalStatus != cEnums.eActionToPerform.Exclude &&
                                    x.oFinalStatus != cEnums.eActionToPerform.Quarantine).ToList();

                    float fPerSection = GetPercentValue2(oSortedInfectedList.Count());

                    oSortedInfectedList = null;

                    foreach (var oItem in lsInfectedFileReceived)
                    {
                        try
                        {
                            // Redirection is disabled when the item's path needs it and reverted
                            // in finally.
                            if (scanUtils.RequiresFsRedirection(oItem.FilePath))
                            {
                                NativeMethods.DisableFsRedirection();
                                IsBdLocked = true;
                            }

                            if (RegionCatalog.IsScanPaused)
                            {
                                RegionCatalog.ScanPauseEvent.WaitOne();
                            }

                            if (RegionCatalog.IsScanStopped)
                            {
                                break;
                            }

                            // Finished items and items the user skipped or ignored are passed
                            // over; finally still runs, but no response is sent for them.
                            if (oItem.oFinalStatus == cEnums.eActionToPerform.Cleaned
                                || oItem.oFinalStatus == cEnums.eActionToPerform.Exclude
                                || oItem.oFinalStatus == cEnums.eActionToPerform.Quarantine
                                || oItem.ActionPerformed == cEnums.eActionToPerform.Skipped
                                || oItem.ActionPerformed == cEnums.eActionToPerform.Ignored
                                || oItem.ActionPerformed == cEnums.eActionToPerform.Quarantine)
                            {
                                continue;
                            }

                            cleanPercent += fPerSection;

                            // Exclusions are recorded as ignored in history and reported at once;
                            // continue skips the response at the end of the loop.
                            if ((oItem.ActionToPerformStatic ==
                                 eActionTakenType.EXCLUSION))
                            {
                                bool isAddedSQLite = true;
                                RegionCatalog.ScanHistory.EnsureIgnoredItem(oItem.FilePath, oItem.Infectedby, out isAddedSQLite);
                                oItem.ActionPerformed = cEnums.eActionToPerform.Exclude;
                                oItem.oFinalStatus = cEnums.eActionToPerform.Exclude;
                                SendResponseToClient(oItem);
                                RegionCatalog.Logger.LogToFile(scanLogPath, "EXCLUDED : {0}", new object[] { oItem.FilePath });
                                continue;
                            }

                            // Other Wise Perfrom the Cleaning Operation
                            ScanUtils.KillProcessForItem(oItem);
                            if (useQuarantine)
                            {
                                var bFailedRsa = false;
                                // A failed quarantine leaves the final status unchanged, so the
                                // item counts toward neither total below; the QUARANTINED line is
                                // logged either way.
                                if (quarantineManager.QuarantineFile(oItem, ref bFailedRsa, true))
                                {
                                    oItem.ActionPerformed = cEnums.eActionToPerform.Quarantine;
                                    oItem.oFinalStatus = cEnums.eActionToPerform.Quarantine;
                                }
                                else
                                {
                                    oItem.ActionPerformed = cEnums.eActionToPerform.QuarantineFailed;
                                }

                                RegionCatalog.Logger.LogToFile(scanLogPath, "QUARANTINED : {0}", new object[] { oItem.FilePath });
                            }
                            else
                            {
                                #region Preclean Action

                                try
                                {
                                    File.SetAttributes(oItem.FilePath, FileAttributes.Normal);
                                }
                                catch (Exception)
                                {
                                    RegionCatalog.Logger.LogInfo("unable to set arrtibutes : {0}", new object[] { oItem.FilePath });
                                }

                                RegionCatalog.Logger.LogInfo("Path :{0} ", new object[] { oItem.FilePath });

                                // Delete path: attributes are reset to Normal first so read-only
                                // files can be deleted.
                                File.Delete(oItem.FilePath);
                                oItem.ActionPerformed = cEnums.eActionToPerform.Cleaned;
                                oItem.oFinalStatus = cEnums.eActionToPerform.Cleaned;
                                RegionCatalog.Logger.LogToFile(scanLogPath, "DELETED : {0}", new object[] { oItem.FilePath });

                                #endregion
                            }

                            oItem.CleaningPercent = (int) Math.Round(cleanPercent, MidpointRounding.AwayFromZero);

                            // Paces the items by the per-item pause chosen above.
                            Thread.Sleep(nTotalLock);
                        }
                        catch (Exception ex)
                        {
                            // Any failure marks the item CleanFailed; its response is still sent
                            // below.
                            oItem.ActionPerformed = cEnums.eActionToPerform.CleanFailed;
                            RegionCatalog.Logger.LogError("File Delete : ", ex);
                        }
                        finally
                        {
                            if (IsBdLocked)
                            {
                                NativeMethods.RevertFsRedirection();
                            }
                        }

                        SendResponseToClient(oItem);
                    }

                    // Quarantine database changes are saved once after the loop.
                    quarantineManager.database.UpdateDataSet();
                    RegionCatalog.Logger.LogInfo("Loading Result after item removed");
                    // processedTotal counts excluded items and cleanedTotal quarantined ones;
                    // items deleted outright, with status Cleaned, are in neither count.
                    processedTotal = lsInfectedFileReceived
                        .Where(s => s.oFinalStatus == cEnums.eActionToPerform.Exclude)
                        .ToList().Count();
                    cleanedTotal = lsInfectedFileReceived
                        .Where(s => s.oFinalStatus == cEnums.eActionToPerform.Quarantine)
                        .ToList().Count();
                    string log = "log_" + DateTime.Now.ToString("dd-MM-yy_hh-mm-ss");

                    // The result log is rebuilt from the whole received list, keyed 1..n, and
                    // copied over Result.xml as after a scan.
                    infectedCount = lsInfectedFileReceived.Count();
                    FoundItems().Clear();
                    foreach (cInfectedItemData item in lsInfectedFileReceived)
                    {
                        ulong key = Convert.ToUInt64(FoundItems().Count);
                        key++;
                        FoundItems().Add(key, item);
                    }

                    resultLogWriter.SaveDictionary(FoundItems(), log);
                    var logpath_temp = string.Format("{0}.xml",
                        Path.Combine(scanUtils.GetLogDirectory(),
                            string.Format("logs\\{0}", log)));
                    if (File.Exists(logpath_temp))
                    {
                        var resultlog = Path.Combine(scanUtils.GetLogDirectory(), "Result.xml");
                        if (File.Exists(resultlog))
                        {
                            File.Delete(resultlog);
                        }

                        File.Copy(logpath_temp, resultlog);
                        resultlog = string.Empty;
                        logpath_temp = string.Empty;
                    }

                    // The latest scan record supplies file count, time and type; it is removed and
                    // saved again under the new log name with the cleaning counts.
                    var LogReport = RegionCatalog.ScanHistory.GetLatestScanRecord();
                    SaveResultInRegistry(infectedCount, LogReport.nTotalFileScanned, LogReport.sTimeElapsed,
                        (cEnums.eScanCategory) Enum.Parse(typeof(cEnums.eScanCategory), LogReport.sScanType),
                        log, cleanedTotal, processedTotal, true);

                    // Remaining detections are received minus quarantined minus excluded, e.g. 10
                    // − (6 + 2) = 2, and this drives the security center status.
                    int nFinalCount = infectedCount - (cleanedTotal + processedTotal);
                    UpdateScanStatus(nFinalCount);
                    RegionCatalog.ScanHistory.RemoveScanRecord(LogReport.sLogPath);

                    RegionCatalog.ScanHistory.SaveScanResult(log, infectedCount, cleanedTotal, false, LogReport.nTotalFileScanned, LogReport.sTimeElapsed,
                        (cEnums.eScanCategory) Enum.Parse(typeof(cEnums.eScanCategory), LogReport.sScanType),
                        processedTotal, RegionCatalog.IsScanStopped ? 0 : 1, true);

                    DateTime scanEndTime = System.DateTime.Now;
                    string scanEndTimeformat = scanEndTime.ToString();
                    TimeSpan TimeDifference = Convert.ToDateTime(scanEndTimeformat) - Convert.ToDateTime(sScanStartTime);

                    RegionCatalog.Logger.LogToFile(scanLogPath,
                        "********************************************************", new object[0]);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Cleaned Items: {0}", cleanedTotal);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Excluded Items: {0}", processedTotal);
                    RegionCatalog.Logger.LogToFile(scanLogPath, "Total Time Taken : {0}", new object[] { TimeDifference.ToString() });
                    RegionCatalog.Logger.LogToFile(scanLogPath,
                        "***********************Cleaning Ended***********************", new object[0]);

                    // Exclusions are reloaded so items excluded during this run take effect.
                    ReloadExceptedFiles();
                    infectedCount = 0;
                    log = string.Empty;
                    LogReport = null;
                    cleanedTotal = 0;
                    MemoryTrimmer.TrimMemory();
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("RemoveInfFile() : ", ex);
        }
        finally
        {
            lsInfectedFileReceived = null;
            IsCleaningRunning(false);

            StartStopOnAccessONCleaning(true);
            RegionCatalog.Logger.LogInfo("Before oCleanResponse");
            // The completion callback runs in finally, so the client is told even when cleaning
            // ended in an error.
            cleanCompletedHandler();
        }

        return true;
    }

    /// <summary>
    /// This function will quarantine or delete the items found by on access scanning.
    /// </summary>
    public static bool RemoveRealTimeInfection2(List<cInfectedItemData> oItem, bool oIsRestore)
    {
        cInfectedItemData item;
        QuarantineManager oCleanClass = new QuarantineManager();
        try
        {
            oCleanClass = new QuarantineManager();
            if ((oItem != null))
            {
                if ((oItem.Count > 0))
                {
                    foreach (var item_loopVariable in oItem)
                    {
                        item = item_loopVariable;
                        try
                        {
                            // Skipped and ignored items are left alone.
                            if ((item.ActionPerformed == cEnums.eActionToPerform.Skipped))
                            {
                                continue;
                            }

                            if ((item.ActionPerformed == cEnums.eActionToPerform.Ignored))
                            {
                                continue;
                            }

                            ScanUtils.KillProcessForItem(item);
                            // With quarantine on, each item is also saved to scan history with a
                            // message key chosen by bFailedRsa.
                            if (useQuarantine)
                            {
                                var bFailedRsa = false;
                                if (oCleanClass.QuarantineFile(item, ref bFailedRsa, oIsRestore))
                                {
                                    item.ActionPerformed = cEnums.eActionToPerform.Quarantine;
                                    item.oFinalStatus = cEnums.eActionToPerform.Quarantine;
                                }
                                else
                                {
                                    item.ActionPerformed = cEnums.eActionToPerform.QuarantineFailed;
                                }

                                item.Message = bFailedRsa ? "IDS_ONACCESSRECOVERNOT" : "IDS_ONACCESSRECOVER";
                                RegionCatalog.ScanHistory.SaveInfectedItem(item);
                            }
                            else
                            {
                                var oFileInfo = new FileInfo(item.FilePath);
                                try
                                {
                                    File.SetAttributes(item.FilePath, FileAttributes.Normal);
                                }
                                catch (Exception)
                                {
                                    RegionCatalog.Logger.LogInfo(
                                        "RemoveRealTimeInfection : unable to set arrtibutes : {0}", new object[] { item.FilePath });
                                }

                                oFileInfo.Delete();
                                // Deleted items are marked Quarantine too, so the status is the
                                // same for both paths.
                                item.ActionPerformed = cEnums.eActionToPerform.Quarantine;
                                item.oFinalStatus = cEnums.eActionToPerform.Quarantine;

                                oFileInfo = null;
                            }
                        }
                        catch (Exception inner_ex)
                        {
                            item.ActionPerformed = cEnums.eActionToPerform.CleanFailed;
                            RegionCatalog.Logger.LogError("RemoveRealTimeInfection :: Inner Error ", inner_ex);
                        }
                    }

                    // Quarantine changes are saved once, followed by a half-second pause.
                    oCleanClass.database.UpdateDataSet();
                    System.Threading.Thread.Sleep(500);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("RemoveRealTimeInfection() : ", ex);
        }
        finally
        {
            oCleanClass = null;
            // Exclusions are reloaded in finally, whether or not cleanup threw.
            ReloadExceptedFiles();
        }

        MemoryTrimmer.TrimMemory();
        return true;
    }

    #endregion

    #region Calculation

    /// <summary>
    /// This function to calculate the percent value of one item.
    /// 
    /// Return : 
    ///     float    : Value
    /// </summary>
    public float GetPercentValue2(int nTotalCount)
    {
        float dPercent = 0F;

        try
        {
            // One item's share of a 0–100 area: 8 items give 12.5.
            dPercent = 100F / nTotalCount;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetPercentValue() : ", ex);
        }

        return dPercent;
    }

    /// <summary>
    /// This function to get the share of the given percent for one item
    /// 
    /// Return : 
    ///     float    : Value
    /// </summary>
    public float GetTotalPercentValue2(int nTotalCount, int nPersecnt)
    {
        float dPersenTotal = 0F;

        try
        {
            // One item's share of the given part of overall progress: 70 over 280 files gives
            // 0.25.
            dPersenTotal = nPersecnt / (float) nTotalCount;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetTotalPercentValue() : ", ex);
        }

        return dPersenTotal;
    }

    /// <summary>
    /// This function to stop the scan if it is running
    /// </summary>
    public void StopScanIfRunning()
    {
        try
        {
            // Stop is set before the pause event is released, so threads waking from WaitOne see
            // the stop and leave; the current file is then aborted through the engine
            // RegionCatalog holds.
            RegionCatalog.IsScanStopped = true;
            RegionCatalog.IsScanPaused = false; // Continue if scan is paused 
            RegionCatalog.ScanPauseEvent.Set(); // Set the Events again if running by resuming
            RegionCatalog.ScanEngine.AbortScan();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("StopScanifRunning() : ", ex);
        }
    }

    #endregion
}
