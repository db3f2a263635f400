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

[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
public sealed class ScanningEngine
{
    #region Variable

    private static List<cInfectedItemData> onAccessDetections = new List<cInfectedItemData>();
    private static System.Timers.Timer onAccessStatusTimer = null;
    private static System.Timers.Timer wscServiceTimer = null;
    private static IScanner scanner;
    private IScanner usbScanner;
    private static int scannerInstanceCount = 1;
    private static bool reloadScannerRequested;
    private static bool useQuarantine;
    private static string lastDetectedFile = string.Empty;
    private static string scanLogPath = string.Empty;
    private static string onAccessLogPath = string.Empty;
    private static bool cleaningRunning;
    private static bool fileSystemSelected;
    private static bool memorySelected;
    private static bool startupSelected;
    private static int infectedCount = 0;
    private static int cleanedCount = 0;
    private static int filesScanned = 0;
    private static float totalProgress = 0.0F;
    private static float areaProgress = 0.0F;
    private static float usbTotalProgress = 0.0F;
    private static float usbAreaProgress = 0.0F;
    private static int usbFilesTotal = 0;
    private static int usbInfectedCount = 0;
    private static float cleanPercent = 0.0F;
    private cEnums.eScanCategory scanCategory;
    private List<string> scanPaths = new List<string>();
    private List<string> customScanPaths;
    private Dictionary<ulong, cInfectedItemData> foundItems = new Dictionary<ulong, cInfectedItemData>();
    private static cEnums.eScanAreas currentScanArea;
    private static Dictionary<ulong, cInfectedItemData> pendingInfections = new Dictionary<ulong, cInfectedItemData>();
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
    private static bool savapiInitialized;
    private static string protectedFileName;
    private static int wscRetryCount = 0;

    #endregion

    #region Flag

    public static bool IsSavapiInitialized()
    {
        bool result = savapiInitialized;
        return result;
    }

    public static void IsSavapiInitialized(bool value)
    {
        savapiInitialized = value;
    }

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

    public cEnums.eScanCategory ScanCategory()
    {
        var result = scanCategory;
        return result;
    }

    public void ScanCategory(cEnums.eScanCategory value)
    {
        scanCategory = value;
    }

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

    public Dictionary<ulong, cInfectedItemData> FoundItems()
    {
        var result = foundItems;
        return result;
    }

    public void FoundItems(Dictionary<ulong, cInfectedItemData> value)
    {
        foundItems = value;
    }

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

    public ScanningEngine()
    {
        try
        {
            useQuarantine = true;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|cScanningEngine|Error", ex);
        }
    }

    #endregion

    #region Event Action Region

    /// <summary>
    /// Registers a handler for scanning progress details.
    /// </summary>
    public static void AddProgressHandler(ProgressHandler value)
    {
        ProgressHandler previousHandler;
        ProgressHandler handler = progressHandler;
        do
        {
            previousHandler = handler;
            ProgressHandler combinedHandler = (ProgressHandler) Delegate.Combine(previousHandler, value);
            handler = Interlocked.CompareExchange(ref progressHandler, combinedHandler, previousHandler);
        } while (!ReferenceEquals(handler, previousHandler));
    }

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
        var functionreturnvalue = false;

        try
        {
            if ((dt == null))
            {
                dt = new Dictionary<ulong, cInfectedItemData>();
            }

            var nCount = (ulong) dt.Count;
            nCount = nCount + 1;
            dt.Add(nCount, data);
            functionreturnvalue = true;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|AddFoundItemsInResultArray|Error", ex);
        }

        bool returnvalue = functionreturnvalue;
        return returnvalue;
    }

    /// <summary>
    /// Function to add an infected file to the pending infections list
    /// </summary>
    private static cInfectedItemData AddFileScanResults(cInfectedItemData oInfectedData, ulong nKey)
    {
        cInfectedItemData oReturn = null;

        try
        {
            AddFoundItemToResults(ref pendingInfections, nKey, oInfectedData);
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|AddFileScanResults|Error", ex);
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
            if (filesScanned > 0)
            {
                Thread.Sleep(2000);
                CreateFinalList(pendingInfections, ref foundItems);
                var logList = "logAV_" + DateTime.Now.ToString("dd-MM-yy_hh-mm-ss");
                resultLogWriter.SaveDictionary(foundItems, logList);
                var log = string.Format("{0}.xml",
                    Path.Combine(scanUtils.GetLogDirectory(),
                        string.Format("logs\\{0}", logList)));
                if (File.Exists(log))
                {
                    var resultlog = Path.Combine(scanUtils.GetLogDirectory(),
                        "Result.xml");
                    if (File.Exists(resultlog))
                    {
                        File.Delete(resultlog);
                    }

                    File.Copy(log, resultlog);
                    resultlog = string.Empty;
                    log = string.Empty;
                }

                SaveResultInRegistry(infectedCount, filesScanned, string.Empty, ScanCategory(), logList, 0, 0, false);
                AppContext.bsb.axf(logList, infectedCount, 0, false, filesScanned, string.Empty, ScanCategory(), 0, AppContext.but ? 0 : 1, false);
            }

            UpdateScanStatus(infectedCount);
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|LoadFinalResult", ex);
        }
    }

    /// <summary>
    /// Function to update WSC status as per scanning result
    /// </summary>
    private void UpdateScanStatus(int nUpdateTotal)
    {
        try
        {
            if (nUpdateTotal > 0)
            {
                if (AppContext.brx.SetWSCStatus(ElamCommands.ElamCommand.InfectedScan, 3))
                {
                    CheckWscService();
                }
            }
            else
            {
                if (AppContext.brx.SetWSCStatus(ElamCommands.ElamCommand.InfectedScan, 1))
                {
                    CheckWscService();
                }
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|UpdateScanStatus", ex);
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
                ulong key = Convert.ToUInt64(dCleanData.Count);
                key++;
                dCleanData.Add(key, item.Value);
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|CreateFinalList", ex);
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
            AppContext.ErrorLogger.boc("cScanningEngine|CleanAllResults|Error", ex);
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
            aParentDirectory = aParentDirectory + "\\";
            aChildDirectory = aChildDirectory + "\\";
            if (aParentDirectory.Contains(aChildDirectory))
            {
                bRetValue = true;
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|IsContainDirectory|", ex);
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
            if (FileExistenceChecker.cep(Directory))
            {
                if (AppContext.bsh.bqm().Count(t => IsContainDirectory(Directory, t)) > 0)
                {
                    useDirectory = false;
                }
            }
            else if (FileExistenceChecker.ceq(Directory))
            {
                useDirectory = true;
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|IsDirectoryForScan|", ex);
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
            if (FileExistenceChecker.cep(sFile))
            {
                if (AppContext.bsh.bqo().Count(t => IsContainDirectory(sFile, t)) > 0)
                {
                    useFile = false;
                }
                else if (AppContext.bsh.bqp().Count(t => sFile.Contains(t)) > 0)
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
            AppContext.ErrorLogger.boc("cScanningEngine|IsDirectoryForScan|", ex);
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
            ScannedOn = System.DateTime.Now.ToString();
            lastDetectedFile = string.Empty;
            AppContext.ErrorLogger.boc("StartScan : Scanning Strated");
            if (((progressHandler != null)))
            {
                oCommutationObj = new wcfCommunicationProgress();
                oCommutationObj.oProgressType = eProgressType.ProgressScanStart;
                progressHandler(oCommutationObj);
                oCommutationObj = null;
            }

            try
            {
                scanLogPath = Path.Combine(AppContext.bxp(),
                    string.Format("scan_clean_{0}.log", DateTime.Now.ToString("yyyymmdd-hhmm")));
                AppContext.ErrorLogger.boc(scanLogPath, "***********************Scan Started***********************", new object[0]);
                AppContext.ErrorLogger.boc(scanLogPath, "Scan Type : {0}", ScanCategory());
                AppContext.ErrorLogger.boc(scanLogPath, "Scan Start Time : {0}", new object[] { ScannedOn });
                AppContext.ErrorLogger.boc(scanLogPath, "Savapi Version: {0}", scanner.Options.SavapiVersion.ToString());
                AppContext.ErrorLogger.boc(scanLogPath, "Savapi Engine Version: {0}", scanner.Options.SavapiEngineVersion.ToString());
                AppContext.ErrorLogger.boc(scanLogPath, "Vdf Version: {0}", scanner.Options.VdfVersion.ToString());
                AppContext.ErrorLogger.boc(scanLogPath, "Vdf No Of Signature: {0}", scanner.Options.VdfNumberOfSignatures.ToString());
                AppContext.ErrorLogger.boc(scanLogPath, "OS : {0}", AppContext.cbg());
                AppContext.ErrorLogger.boc(scanLogPath, "**********************************************************", new object[0]);
            }
            catch (Exception ex)
            {
                AppContext.ErrorLogger.boc("cScanningEngine|StartScan|inner Error", ex);
            }

            if (ApplyScanSettings())
            {
                while (AppContext.bus)
                {
                    AppContext.buv.WaitOne();
                }

                if (AppContext.but)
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

                if (!AppContext.but)
                {
                    if (memorySelected)  // memory scanning
                    {
                        totalProgress = 10f;
                        areaProgress = 0f;
                        ScanMemory();
                    }
                }

                if (!AppContext.but)
                {
                    if (startupSelected)   // start-up items scanning
                    {
                        totalProgress = 20f;
                        areaProgress = 0f;
                        PrepareStartupScan();
                    }
                }

                if (!AppContext.but)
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

                AppContext.ErrorLogger.boc("StartScan : BeforeScanningSetting {0}", new object[] { "Error" });
                functionreturnvalue = cEnums.eErrorCodes.FAILED;
            }

            if (AppContext.but)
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

            LoadFinalResult();

            if (((progressHandler != null)))
            {
                oCommutationObj = new wcfCommunicationProgress();
                if (AppContext.but)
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
                    TimeDifference = Convert.ToDateTime(scanEndTime) - Convert.ToDateTime(ScannedOn);
                    AppContext.ErrorLogger.boc(scanLogPath, "********************************************************", new object[0]);
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Scanned Time: {0}", new object[] { TimeDifference.ToString() });
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Files Scanned: {0}", filesScanned);
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Infected Found : {0}", infectedCount);
                    AppContext.ErrorLogger.boc(scanLogPath, "***********************Scan Ended***********************", new object[0]);
                }
                catch (Exception ex)
                {
                    AppContext.ErrorLogger.boc("cScanningEngine|StartScan|Inner Scan End Error", ex);
                }

                CleanAllResults();
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|StartScan|Error", ex);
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
        GC.Collect();

        currentScanArea = cEnums.eScanAreas.Memory;
        if (!AppContext.but)
        {
            ScanSystemMemory();
        }

        return true;
    }

    #endregion

    #region Recursive Folder Scanning

    /// <summary>
    /// Function to collect the files to scan from the given files and folders
    /// </summary>
    public List<string> CollectScanFiles(List<string> aPath)
    {
        List<iy> lsItems = null;

        //Dictionary contains all ntfs volume path
        Dictionary<string, List<string>> dOrganizeFile = null;
        List<string> lsFolderFoundPath = null;

        MftFileScanner oMftReader = null;

        try
        {
            lsItems = new List<iy>();
            oMftReader = new MftFileScanner();
            dOrganizeFile = new Dictionary<string, List<string>>();
            lsFolderFoundPath = new List<string>();

            if (aPath.Count > 0)
            {
                iy DriveEntry = null;
                foreach (string disk in aPath)
                {
                    if (AppContext.bus)
                    {
                        AppContext.buv.WaitOne();
                    }
                    if (AppContext.but)
                    {
                        break;
                    }

                    if (scanUtils.IsDirectory(disk))
                    {
                        DriveInfo basicParticipantDainfo = new DriveInfo(disk);

                        DriveEntry = new iy();
                        DriveEntry.bbi(false);
                        DriveEntry.bbi(disk);
                        DriveEntry.bbj(basicParticipantDainfo.Name);
                        lsItems.Add(DriveEntry);
                        DriveEntry = null;
                        basicParticipantDainfo = null;
                    }
                    else
                    {
                        DriveEntry = new iy();
                        DriveEntry.bbi(true);
                        DriveEntry.bbi(disk);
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
                            var ntfs = lsItems.Where(t => t.bbi()).Select(t => t.dgw()).ToList();

                            if (ntfs.Count > 0)
                            {
                                if (drive.DriveFormat.ToUpper() == "NTFS")
                                {
                                    // Read MFT
                                    oMftReader.FindAllFiles(drive.Name.Trim(), ref dOrganizeFile);

                                    foreach (var item in dOrganizeFile)
                                    {
                                        if (AppContext.bus)
                                        {
                                            AppContext.buv.WaitOne();
                                        }
                                        if (AppContext.but)
                                        {
                                            break;
                                        }
                                        if (IsFileForScan(item.Key))
                                        {
                                            item.Value.ForEach(d => lsFolderFoundPath.Add(d));
                                        }
                                    }
                                }
                                else
                                {
                                    ntfs.ForEach(s => lsFolderFoundPath.Add(s));
                                    if (dOrganizeFile.Count > 0)
                                    {
                                        dOrganizeFile.All(t =>
                                        {
                                            t.Value.Where(x => !x.Contains("$Recycle.Bin")).ToList()
                                                .ForEach(x => lsFolderFoundPath.Add(x));
                                            return true;
                                        });
                                    }
                                }

                                ntfs = null;
                                dOrganizeFile.Clear();
                            }
                        }

                        lsFolderFoundPath.AddRange(lsItems.Where(t => t.bbi())
                            .Select(t => t.dgw()));
                    }
                }

                lsItems = null;
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|SortFilenFolder|Error", ex);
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
            lsStartUpItemList = AppContext.brx.GetStartUpItems();

            AppContext.ErrorLogger.boc("Total Start up Items : {0}", new object[] { Convert.ToString(lsStartUpItemList.Count()) });

            float nPerSection = GetPercentValue2(lsStartUpItemList.Count());
            var nPerValue = GetTotalPercentValue2(lsStartUpItemList.Count(), 10);

            lsStartUpItemList.ForEach(s =>
            {
                areaProgress += nPerSection;
                totalProgress += nPerValue;
                scanner.ScanFile(s.Path);
            });

            SendHundredPercent(currentScanArea);
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|PreparingStartupScan|Error", ex);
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
            AppContext.ErrorLogger.boc("cScanningEngine|PreparingStartupScanAlone|Error", ex);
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
            List<ja> oProcess = null;

            lsModules = scanUtils.GetRunningProcessModules();
            oProcess = ja.bbq().ToList();

            sProcessList = scanUtils.MergeProcessAndServiceNames(oProcess, lsModules).Distinct().ToList();
            lsModules.Clear();
            oProcess.Clear();

            AppContext.ErrorLogger.boc("Total Process Cnt : {0}", sProcessList.Count());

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

            float nPerSection = GetPercentValue2(sProcessList.Count());
            float nPerValue = GetTotalPercentValue2(sProcessList.Count(), 10);

            foreach (string sProcess in sProcessList)
            {
                areaProgress += nPerSection;
                totalProgress += nPerValue;

                if (AppContext.bus)
                {
                    AppContext.buv.WaitOne();
                }

                if (AppContext.but)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(sProcess))
                {
                    if (AppContext.but)
                    {
                        return;
                    }

                    try
                    {
                        ProtectedFileName(sProcess);
                        scanner.ScanFile(sProcess);
                    }
                    catch (Exception Inner_ex)
                    {
                        AppContext.ErrorLogger.boc("ScanSystemMemory|Inner|", Inner_ex);
                    }
                }
            }

            oProcess = null;
            SendHundredPercent(currentScanArea);

            nPerSection = 0.0F;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|ScanSystemMemory|Error", ex);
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
            wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
            oCommutationObj.ScanAreaProgress = 100;
            oCommutationObj.oScanAreas = oScanAreas;
            progressHandler(oCommutationObj);
            oCommutationObj = null;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|SendHudredPercent|Error", ex);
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
            IsCleaningRunning(false);
            FoundItems().Clear();
            PendingInfections().Clear();
            AppContext.but = false;
            AppContext.bus = false;
            filesScanned = 0;
            infectedCount = 0;
            totalProgress = 0; // avoid scan showing 100% at the starting
            LoadLanguages();

            InitializeEngine();

            if (ScanCategory() != cEnums.eScanCategory.ContextMenuScan)
            {
                AppContext.brx.GetScanSettings();
            }

            customScanPaths = new List<string>();

            AppContext.bsd.Clear();

            AppContext.bsd = AppContext.bsb.dfn();

            SetScannerOptions();

            lsTotalScanList = new List<string>();

            if (ScanCategory() == cEnums.eScanCategory.CustomScan)
            {
                lsTotalScanList = AppContext.brx.oScanSettings.CustomScanLocations
                    .Where(t => t.bIsSelected)
                    .Select(t => t.sLocation)
                    .ToList();

                fileSystemSelected = AppContext.brx.oScanSettings.AllScanArea
                    .Count(s => s.ScanSection == cEnums.eScanAreas.FileSystem && s.IsSected) > 0;
                memorySelected = AppContext.brx.oScanSettings.AllScanArea
                    .Count(s => s.ScanSection == cEnums.eScanAreas.Memory && s.IsSected) > 0;
                startupSelected = AppContext.brx.oScanSettings.AllScanArea
                    .Count(s => s.ScanSection == cEnums.eScanAreas.StartUpItems && s.IsSected) > 0;
            }
            else
            {
                if (ScanCategory() == cEnums.eScanCategory.DeepScan)
                {
                    lsTotalScanList = AppContext.brx.oScanSettings.DeepScanLocations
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
                        scanPaths = new List<string>();

                        scanUtils.FillQuickScanPaths(ref scanPaths, ScanCategory());

                        lsTotalScanList = AppContext.brx.oScanSettings.QuickScanLocations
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

                        AppContext.brx.GetContextScanSettings();

                        lsTotalScanList = AppContext.brx.oScanSettings.CustomScanLocations
                            .Where(t => t.bIsSelected)
                            .Select(t => t.sLocation)
                            .ToList();

                        fileSystemSelected = true;
                        memorySelected = false;
                        startupSelected = false;
                    }
                }
            }

            foreach (string item in lsTotalScanList)
            {
                if (IsDirectoryForScan(item))
                {
                    customScanPaths.Add(item);
                }
            }

            if (!IsSavapiInitialized())
            {
                return false;
            }

            if (!FileUtilities.cbu("", 750ul))
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|BeforeScanningSetting", ex);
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

        Dictionary<string, List<string>> dicl = null;
        MftFileScanner oMftReader = null;
        List<string> lsFilePath = null;
        try
        {
            oMftReader = new MftFileScanner();
            dicl = new Dictionary<string, List<string>>();
            AppContext.ErrorLogger.boc("Checking Total Files");
            foreach (var disk in customScanPaths)
            {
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

            AppContext.ErrorLogger.boc("Total Files : {0}", new object[] { Convert.ToString(dicl.Count()) });

            if (AppContext.bus)
            {
                AppContext.buv.WaitOne();
            }
            if (AppContext.but)
            {
                return;
            }
            lsFilePath = new List<string>();

            dicl.All(s =>
            {
                if (IsFileForScan(s.Key))
                {
                    s.Value.Where(x => !x.Contains("$Recycle.Bin")).ToList().ForEach(x => lsFilePath.Add(x));
                }
                return true;
            });

            AppContext.ErrorLogger.boc("Total Files After Filter : {0}", new object[] { Convert.ToString(lsFilePath.Count()) });

            dicl.Clear();
            if (lsFilePath.Count() > 0)
            {
                lsFilePath.Sort();

                float nPerSection = GetPercentValue2(lsFilePath.Count());
                float nPerValue = GetTotalPercentValue2(lsFilePath.Count(), 70);

                for (int i = 0; i < lsFilePath.Count(); i++)
                {
                    areaProgress += nPerSection;
                    totalProgress += nPerValue;
                    if (AppContext.bus)
                    {
                        AppContext.buv.WaitOne();
                    }
                    if (AppContext.but)
                    {
                        break;
                    }

                    ProtectedFileName(lsFilePath[i]);
                    scanner.ScanFile(lsFilePath[i]);
                }

                nPerSection = 0.0F;
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|StartFileMFTSCAN", ex);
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
            if (lFiles.ContainsKey(sDirectory.ToLower()))
            {
                lFiles[sDirectory.ToLower()].AddRange(GetAllFileFromDirectory(sDirectory));
            }
            else
            {
                lFiles.Add(sDirectory.ToLower(), GetAllFileFromDirectory(sDirectory));
            }

            var subDirectories = Directory.GetDirectories(sDirectory);
            for (var i = 0; i < subDirectories.Length; i++)
            {
                var sEntry = subDirectories[i];
                try
                {
                    if (AppContext.bus)
                    {
                        AppContext.buv.WaitOne();
                    }

                    if (AppContext.but)
                    {
                        return;
                    }

                    RecursiveDirectorySearch(sEntry, ref lFiles);
                }
                catch (Exception inner_ex)
                {
                    AppContext.ErrorLogger.boc("cFileSystemScanner|RecursiveDirectorySearch|in dire loop|", inner_ex);
                }
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|RecursiveDirectorySearch|", ex);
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
            dat = new List<string>();
            var fileList = dat;
            fileList.AddRange(Directory.GetFiles(sDirectory, "*.*",
                SearchOption.TopDirectoryOnly).Select(s => Path.GetFileName(s.ToLower())));
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cFileSystemScanner|GetAllFileFromDirectory|", ex);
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

        if (AppContext.but)
        {
            return true;
        }
        else
        {
            if ((ScanCategory() == cEnums.eScanCategory.QuickScan) ||
                (ScanCategory() == cEnums.eScanCategory.DeepScan))
            {
                if (AppContext.bus)
                {
                    AppContext.buv.WaitOne();
                }

                if (AppContext.but)
                {
                    return true;
                }

                PrepareAllFileForScan(ScanCategory());
                AppContext.ErrorLogger.boc("Completed : StartFileMFTSCAN");
            }
            else if ((ScanCategory() == cEnums.eScanCategory.ContextMenuScan) ||
                     (ScanCategory() == cEnums.eScanCategory.CustomScan) ||
                     (ScanCategory() == cEnums.eScanCategory.External_DeviceScan))
            {
                {
                    var withBlock = CollectScanFiles(customScanPaths);
                    AppContext.ErrorLogger.boc("Total Files : {0}", new object[] { Convert.ToString(withBlock.Count()) });

                    float nPerSection = GetPercentValue2(withBlock.Count());
                    float nPerValue = GetTotalPercentValue2(withBlock.Count(), 70);

                    foreach (string item in withBlock)
                    {
                        areaProgress += nPerSection;
                        totalProgress += nPerValue;
                        if (AppContext.bus)
                        {
                            AppContext.buv.WaitOne();
                        }
                        if (AppContext.but)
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

        SendHundredPercent(currentScanArea);

        lt.bok();

        return true;
    }

    #endregion

    #region Scanner Events

    private static void DoSaveScannerEvent()
    {
        scanner.OnReportFileStatus += OnScannerReportFileStatus;
        scanner.OnReportError += OnScannerReportError;
    }

    private static void OnScannerReportError(object sender, Avira.SavapiNET.ErrorEventArgs args)
    {
        try
        {
            if (args.ErrorData.Code == 66)
            {
                AppContext.ErrorLogger.boc("Error : {0}",
                    new object[] { "Please make sure you entered the correct product ID. See ReadMe.txt for details." });
            }
            else
            {
                AppContext.ErrorLogger.boc(scanLogPath, "ERROR :  {0} | Code : {1}",
                    args.ErrorData.FileDetails.Name, (Status) args.ErrorData.Code);
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|OnReportError|", ex);
        }
    }

    private static void OnScannerReportFileStatus(object sender, FileStatusEventArgs args)
    {
        try
        {
            if (AppContext.bus)
            {
                AppContext.buv.WaitOne();
            }

            var fileName = args.FileStatusData.FileDetails.Name;
            var fileType = (int) args.FileStatusData.FileDetails.Type;
            var isEmbeddedObject = fileType == 3 || fileType == 1 || fileType == 2;

            if ((args.FileStatusData.ScanAnswer == ScanStatus.Infected) ||
                (args.FileStatusData.ScanAnswer == ScanStatus.Suspicious))
            {
                if (AppContext.bsh.bqo().Any(t => fileName.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (AppContext.bsh.bqm().Any(t => fileName.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (AppContext.bsh.bqn().Where(t => t.ToLower().Trim() == fileName.ToLower().Trim()).Count() > 0)
                {
                    return;
                }

                if (isEmbeddedObject)
                {
                    if (AppContext.bsh.bqn()
                            .Where(s => s.ToLower().Trim() == ProtectedFileName().ToLower().Trim()).Count() > 0)
                    {
                        return;
                    }
                }

                if (progressHandler != null)
                {
                    bool isKnownFile = pendingInfections.Values
                        .Where(x => x.FilePath.Trim().ToLower() == fileName.Trim().ToLower()).Count() != 0;
                    if (!isKnownFile || currentScanArea == cEnums.eScanAreas.StartUpItemsSeprate)
                    {
                        var filePath = isEmbeddedObject ? ProtectedFileName() : fileName;
                        bool isKnownPath = pendingInfections
                            .Where(t => t.Value.FilePath.ToLower().Trim() == filePath.ToLower().Trim()).Count() != 0;
                        if (!isKnownPath || currentScanArea == cEnums.eScanAreas.StartUpItemsSeprate)
                        {
                            infectedCount++;
                            cInfectedItemData item = new cInfectedItemData();
                            item.ActionPerformed = cEnums.eActionToPerform.NoActionTaken;
                            item.FilePath = filePath;
                            item.Infectedby = args.FileStatusData.MalwareInfo.Name;
                            item.InfectedItemStatus = args.FileStatusData.ScanAnswer;
                            item.InfectedItemType = args.FileStatusData.MalwareInfo.Type;
                            item.Message = args.FileStatusData.MalwareInfo.Message;
                            item.ScanArea = currentScanArea;
                            AddFileScanResults(item, 0);
                            infectionHandler(item, infectedCount);

                            if (lastDetectedFile.Trim() != filePath)
                            {
                                lastDetectedFile = filePath;
                                AppContext.ErrorLogger.boc(scanLogPath, "DETECTION : {0} | detection name : {1} | type : {2}",
                                    fileName, args.FileStatusData.MalwareInfo.Name, item.InfectedItemType);
                            }

                            item = null;
                        }
                    }
                }
            }
            else
            {
                AppContext.ErrorLogger.boc(scanLogPath, "{0}", new object[] { fileName });
            }

            if (args.FileStatusData.ScanAnswer == ScanStatus.Clean)
            {
                int nSendEvery;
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
            AppContext.ErrorLogger.boc("cFileSystemScanner|scanner_OnReportFileStatus|", ex);
        }
    }

    private static void SendScanningProgress(string sFileName)
    {
        wcfCommunicationProgress oCommutationObj = new wcfCommunicationProgress();
        oCommutationObj.CurrentFileName = sFileName;
        oCommutationObj.TotalFilesCount = filesScanned;
        oCommutationObj.oProgressType = eProgressType.ProgressScanning;
        oCommutationObj.oScanAreas = currentScanArea;
        oCommutationObj.ScanAreaProgress = (int) Math.Round(areaProgress, MidpointRounding.AwayFromZero);
        oCommutationObj.TotalScanProgress = (int) Math.Round(totalProgress, MidpointRounding.AwayFromZero);
        progressHandler(oCommutationObj);
        oCommutationObj = null;
    }

    private static int GetTotalPerCount(int nCount, cEnums.eScanAreas oScanAreas)
    {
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
            AppContext.ErrorLogger.boc("cScanningEngine|GetTotalPerCount : Error ", ex);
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
            DestroyInstance();
            IsSavapiInitialized(false);
            Savapi.Uninitialize();
            AppContext.ErrorLogger.boc("Engine Unload :{0}", new object[] { "Complete" });
            InitializeSavapi();
            CreateNewScanner();
            InsertDbDetails();
            AppContext.ErrorLogger.boc("Engine Load :{0}", new object[] { "Complete" });
            returnValue = true;
        }
        catch (Exception ex)
        {
            returnValue = false;
            AppContext.ErrorLogger.boc("cScanningEngine|ReloadEngine : Error ", ex.Message);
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
        if (((scanner == null)))
        {
            return;
        }

        AppContext.ErrorLogger.boc("AbortScan :{0}", new object[] { "AbortScan" });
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

            if (IsClean)
            {
                settings.CleanDate = new DateTime?(System.DateTime.Now);
                settings.CleanTotalCount = CleanTotalcount;
                settings.ScanDate = AppContext.bsb.dfk();
            }
            else
            {
                settings.ScanDate = System.DateTime.Now;
            }

            AppContext.brx.SetLastScanDetails(settings);

            settings = null;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("SaveResultinRegistry() : ", ex);
        }
    }

    public static cEnums.pr GetTotalSecondDiff2(string scanItem)
    {
        cEnums.pr value = cEnums.pr.OutSideDB;
        try
        {
            FileInfo fileInfo = new FileInfo(scanItem);
            DateTime lastAccess = fileInfo.LastAccessTime;
            DateTime currentTime = System.DateTime.Now;
            int differece = Convert.ToInt32((currentTime - lastAccess).TotalSeconds);
            if (differece <= 20 || AppContext.bru.dbo().dpp() != eRegStats.Registered)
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
            AppContext.ErrorLogger.boc("GetTotalSecondDiff() : ", ex.Message);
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
            AppContext.bru.dbo().clr(bIsRegistered ? eRegStats.Registered : eRegStats.TrailMode);

            if (AppContext.bru.dbo().dpp() == eRegStats.Registered)
            {
                StartOnAccess();
            }
            else
            {
                StopOnAccess(true);
            }

            AppContext.ErrorLogger.boc("UpdateTrailStatus : {0}", AppContext.bru.dbo().dpp());
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("UpdateTrailStatus() : ", ex.Message);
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
            AppContext.ErrorLogger.boc("cScanningEngine :: StartWSCTimer() : ", ex);
        }
    }

    private static void StartWscServiceTimer(int totalSec)
    {
        try
        {
            wscServiceTimer = new System.Timers.Timer();
            wscServiceTimer.Interval = (totalSec * 1000);
            wscServiceTimer.Elapsed += new ElapsedEventHandler(OnStart_WSC_ServiceTimer_Tick);
            wscServiceTimer.Start();
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.bod("cMainWorker::nCheckWSC_ServiceTimer : ", ex);
        }
    }

    private static void OnStart_WSC_ServiceTimer_Tick(object sender, ElapsedEventArgs e)
    {
        try
        {
            if (wscRetryCount >= 60)
            {
                AppContext.ErrorLogger.boe("WSCServices_Checker_Tick :: Issues during update of Windows Security Center :: all retry failed");
                wscServiceTimer.Stop();
                wscServiceTimer.Dispose();
                AppContext.btk = true;
            }
            AppContext.ErrorLogger.boe("WSCServices_Checker_Tick :: IN");

            if (AppContext.bti == false)
            {
                CheckWscService();
                wscRetryCount++;
            }
            else
            {
                wscServiceTimer.Stop();
                wscServiceTimer.Dispose();
                AppContext.ErrorLogger.boe("WSCServices_Checker_Tick :: Stopped");
            }
        }
        catch (Exception ex)
        {
            wscRetryCount++;
            AppContext.ErrorLogger.bod("cScanningEngine|WSCServices_Checker_Tick : Error ", ex);
        }
    }

    internal static void CheckWscService()
    {
        try
        {
            if (AppContext.dmm("") == System.ServiceProcess.ServiceControllerStatus.Running)
            {
                AppContext.ErrorLogger.boe("nCheckWSC_Service :: WSC Service is running");
                if ((AppContext.bti == false))
                {
                    ElamCommands.ExecuteCommand(ElamCommands.ElamCommand.Componenet, 0, 1);
                }

                if ((AppContext.bti == true))
                {
                    if ((AppContext.btj == false))
                    {
                        ElamCommands.ExecuteCommand(ElamCommands.ElamCommand.AV, 0, 1);
                    }

                    if ((AppContext.btj == true))
                    {
                        ElamCommands.StartUpdateAllStatus();
                    }
                }
            }
            else
            {
                AppContext.ErrorLogger.boe("nCheckWSC_Service:: WSC Service is not running");
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.bod("cMainWorker::nCheckWSC_Service : ", ex);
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
            if (AppContext.dme())
            {
                if (InitializeSavapi())
                {
                    usbFilesTotal = 0;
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
            AppContext.ErrorLogger.boc("StartUSBScan() : ", ex);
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
            if (AppContext.buu)
            {
                return;
            }

            MftReader = new MftFileScanner();
            listfiles = new Dictionary<string, List<string>>();
            DriveInfo basicParticipantDainfo = null;
            basicParticipantDainfo = new DriveInfo(sDriveLetter);
            if (basicParticipantDainfo.DriveFormat.ToUpper() == "NTFS")
            {
                MftReader.FindAllFiles(sDriveLetter, ref listfiles);
            }
            else
            {
                RecursiveDirectorySearch(sDriveLetter, ref listfiles);
            }

            if (AppContext.buu)
            {
                return;
            }

            AppContext.ErrorLogger.boc("Total USB Files : {0}", new object[] { Convert.ToString(listfiles.Count()) });

            listUSbfiles = new List<string>();
            listfiles.All(s =>
            {
                s.Value.ForEach(x => listUSbfiles.Add(x));
                return true;
            });
            listfiles.Clear();
            if (listUSbfiles.Count() > 0)
            {
                listUSbfiles.Sort();
                var nPerSection = GetPercentValue2(listUSbfiles.Count());
                var nPerValue = GetTotalPercentValue2(listUSbfiles.Count(), 70);

                for (int i = 0; i < listUSbfiles.Count(); i++)
                {
                    if (AppContext.buu)
                    {
                        break;
                    }

                    usbAreaProgress += nPerSection;
                    usbTotalProgress += nPerValue;
                    usbScanner.ScanFile(listUSbfiles[i]);
                }

                nPerSection = 0.0F;
            }

            wcfUSBProgress oScanProgress = new wcfUSBProgress();

            {
                var withBlock = oScanProgress;
                withBlock.CurrentFileName = string.Empty;
                withBlock.TotalFilesCount = usbFilesTotal;
                withBlock.oProgressType = eProgressType.ProgressScanning;
                withBlock.ScanAreaProgress = (int) Math.Round(usbAreaProgress, MidpointRounding.AwayFromZero);
                withBlock.TotalScanProgress = (int) Math.Round(usbTotalProgress, MidpointRounding.AwayFromZero);
                withBlock.TotalInfectedFiles = usbInfectedCount;
                if (AppContext.buu)
                {
                    withBlock.oScanAreas = cEnums.eUSBScanStatus.Manual_Cancled;
                }
                else
                {
                    withBlock.oScanAreas = cEnums.eUSBScanStatus.Completed;
                }
            }

            usbProgressHandler(oScanProgress);
            oScanProgress = null;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("StartUSBFileMFTSCAN() : ", ex);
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
        bool returnValue = usbScanner == null;
        return returnValue;
    }

    private void CreateNewUsbScanner()
    {
        try
        {
            if (!KillUSBEnginee())
            {
                return;
            }

            DestroyUSBScanner();
            usbScanner = Savapi.CreateScanner();
            SaveScannerEventHandle();
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("CreateNewUsbScanner() : ", ex);
        }
    }

    private void SaveScannerEventHandle()
    {
        try
        {
            usbScanner.OnReportFileStatus += bDLocking_EventScandFilesUSB;
            usbScanner.OnReportError += OnScannerReportError;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("CreateNewUsbScanner() : ", ex);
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
            var compressFile = AppContext.brx.GetGeneralSettingsXML().ScanCompressFile;
            usbScanner.Options.ScanArchive = compressFile;

            usbScanner.Options.ScanProgress = true;
            usbScanner.Options.ArchiveMaxCount = 0;
            usbScanner.Options.ArchiveMaxRatio = 1000;
            usbScanner.Options.ArchiveMaxRecursion = 500;
            usbScanner.Options.ArchiveMaxSize = 1073741824; // 1GB
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("SetUsbScannerOptions() : ", ex);
        }
    }

    private void bDLocking_EventScandFilesUSB(object sender, FileStatusEventArgs e)
    {
        try
        {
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
            AppContext.ErrorLogger.boc("SetUsbScannerOptions() : ", ex);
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
            AppContext.bsc.ast(20); // Each log file will be of max 20M 
            AppContext.bsc.ast(AppContext.bwx(), false); // LogSize, IsMaximumValue

            if (IsSavapiInitialized())
            {
                return true;
            }

            onAccessLogPath = Path.Combine(AppContext.bxp(),
                string.Format("onaccess_{0}.log", DateTime.Now.ToString("yyyymmdd-hhmm")));
            try
            {
                properties = new SavapiGlobalInitProperties();
                properties.ProductId = AppContext.bry;
                Savapi.Initialize(properties,
                    Avira.SavapiNET.ProtectionCloud.PROTECTIONCLOUD_USE_OPTIONS_INI_SETTING,
                    Avira.SavapiNET.OnAccessScan.ENABLE_ONACCESS_COMPONENT_WITH_OPTIONS_INI,
                    Avira.SavapiNET.EngineReloadHandling.CREATE_SCANNER_ON_RELOAD);

                IsSavapiInitialized(true);
                AppContext.ErrorLogger.boc("SavapiInitialized  : {0}", new object[] { Convert.ToString(IsSavapiInitialized()) });
            }
            catch (SavapiException ex)
            {
                if ((ex.Code == Status.APIVER_DOES_NOT_MATCH))
                {
                    IsSavapiInitialized(true);
                }
            }
            catch (Exception inner_ex)
            {
                AppContext.ErrorLogger.boc("Inner : InitializeSavapi :", inner_ex);
                IsSavapiInitialized(false);
            }

            Savapi.OnAccessScannerInitCallback += OnAccessScannerInitCallback;
            Savapi.OnAccessScannerUninitCallback += OnAccessScannerUninitCallback;

            onAccessStatusTimer = new System.Timers.Timer();
            onAccessStatusTimer.Interval = 10000;
            onAccessStatusTimer.Elapsed += new ElapsedEventHandler(nUpdateOnAccessStatus_Tick);
            onAccessStatusTimer.Start();

            try
            {
                Savapi.OnAccessCreateScanners();
                Savapi.onAccess.ExtensionsList = ".";
                Savapi.onAccess.ScanAtFileChanges = true;
                Savapi.onAccess.ScanTimeout = 5;
                Savapi.onAccess.ScanNetworkDrives = false;
                Savapi.onAccess.ExceptedFiles = string.Format("{0};{1};{2};{3}", "csrss.exe", "devenv.exe",
                    AppContext.cbr(),
                    AppContext.cbs());

                if (isStartOnAccess())
                {
                    StartOnAccess();
                }
            }
            catch (Exception inner_ex)
            {
                AppContext.ErrorLogger.boc("cScanningEngine|Inner :InitializeSavapi : On Access : Error ", inner_ex.Message);
            }

            functionReturnValue = IsSavapiInitialized();
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|InitializeSavapi : Error ", ex);
        }

        return functionReturnValue;
    }

    /// <summary>
    /// This function checks if on access has to be started.
    /// </summary>
    private static bool isStartOnAccess()
    {
        bool functionreturnvalue = true;

        try
        {
            if (AppContext.dly())
            {
                AppContext.dma();
                AppContext.brx.GetActiveProtectionSettings();
                if (AppContext.brx.OnAccessOn)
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
            AppContext.ErrorLogger.boc("cScanningEngine|isStartOnAccess : Error ", ex);
        }

        return functionreturnvalue;
    }

    private static void nUpdateOnAccessStatus_Tick(object sender, ElapsedEventArgs e)
    {
        try
        {
            if (onAccessDetections != null && onAccessDetections.Count() > 0)
            {
                accessHandler(onAccessDetections);
                onAccessDetections.Clear();
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|TimerOnAccessStart_Tick : Error ", ex);
        }
    }

    /// <summary>
    /// This function will set scanner object settings.
    /// </summary>
    private static void SetScannerOptions()
    {
        try
        {
            bool compressFile = AppContext.bwm("scncomprs64", "1") == "1";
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
            AppContext.ErrorLogger.boc("cScanningEngine|SetScannerOptions : Error ", ex);
        }
    }

    /// <summary>
    /// This function will reload the exception list.
    /// </summary>
    public static bool ReloadExceptedFiles()
    {
        try
        {
            if (AppContext.bsh != null)
            {
                AppContext.bsh.dli();
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|ReloadExceptedFiles : Error ", ex);
        }

        return true;
    }

    /// <summary>
    /// This function will be called when an on access scanner instance is initialized.
    /// </summary>
    private static void OnAccessScannerInitCallback(object sender, OnAccessInstanceEventArgs onAcInstParam)
    {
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
        Scanner onAccessInstance = (Scanner) sender;
        onAccessInstance.userData.malwareFound = false;
    }

    /// <summary>
    /// This function will be called after the file is scanned by Savapi.
    /// </summary>
    private static void ScannerOnReportFileStatus(object sender, FileStatusEventArgs args)
    {
        Scanner onAccessInstance = (Scanner) sender;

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
            if (!File.Exists(args.OnAccessFileResult.Filename))
            {
                return;
            }

            bool bIsRestore = false;
            onAccessInstance = (Scanner) sender;
            if ((onAccessInstance.userData.malwareFound))
            {
                if (AppContext.bsh.bqo().Any(t => args.OnAccessFileResult.Filename.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (AppContext.bsh.bqm().Any(t => args.OnAccessFileResult.Filename.ToLower().Trim().Contains(t.ToLower().Trim())))
                {
                    return;
                }

                if (AppContext.bsh.bqn().Where(x => x.ToLower().Trim() ==
                                                    args.OnAccessFileResult.Filename.ToLower().Trim()).Count() > 0)
                {
                    return;
                }

                if (AppContext.bsh.bqm(args.OnAccessFileResult.Filename.ToLower().Trim()))
                {
                    return;
                }

                FileUtilities.cbw();
                List<cInfectedItemData> list = new List<cInfectedItemData>();
                cInfectedItemData item = new cInfectedItemData();

                item.FilePath = args.OnAccessFileResult.Filename;
                item.Infectedby = onAccessInstance.userData.malwareName;
                item.FileName = Path.GetFileName(args.OnAccessFileResult.Filename);
                item.IsSelected = true;

                if (!string.IsNullOrEmpty(item.FilePath))
                {
                    if (!AppContext.dmb())
                    {
                        if (!AppContext.bsc.asu(AppContext.bwx()))
                        {
                            AppContext.dmt(true);
                        }
                    }

                    if (AppContext.bru.dbo().dpp() == eRegStats.Registered)
                    {
                        list.Add(item);
                        onAccessDetections.Add(item);

                        RemoveRealTimeInfection2(list, bIsRestore);
                        AppContext.ErrorLogger.boc(onAccessLogPath, "ONACCESS DETECTION :  {0} | detection name : {1}",
                            args.OnAccessFileResult.Filename, onAccessInstance.userData.malwareName);
                    }
                }

                if (AppContext.bru.dbo().dpp() == eRegStats.Registered)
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
            AppContext.ErrorLogger.boc("cScanningEngine|ScannerOnAccessFileResult : Error ", ex);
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
            if (AppContext.bru.dbo().dpp() != eRegStats.Registered)
            {
                return returnValue;
            }

            if ((IsSavapiInitialized()))
            {
                try
                {
                    if ((!IsCleaningRunning()))
                    {
                        Savapi.OnAccessStartScan();
                    }
                    else
                    {
                        AppContext.ErrorLogger.boc("cScanningEngine|Inner StartonAccess : ", new object[] { "In Progress" });
                    }
                }
                catch (Exception Inner_ex)
                {
                    if (Inner_ex.Message.Contains("OAScanInProgress"))
                    {
                        returnValue = true;
                    }

                    AppContext.ErrorLogger.boc("cScanningEngine|Inner StartonAccess : Error ", Inner_ex.Message);
                }

                returnValue = true;
                AppContext.ErrorLogger.boc("On Access Start : {0}", new object[] { "True" });

                AppContext.brx.GetActiveProtectionSettings();
                if (!AppContext.brx.IsAllowAllExtension)
                {
                    AppContext.ErrorLogger.boc("Extension Only");
                    Savapi.onAccess.ExtensionsList =
                        ".386;.htm;.html;.hta;.ani;.apk;.bas;.bat;.bin;.chm;.class;.cmd;.cpl;.cpx;.crt;.csh;.dll;.dlo;.doc;.docx;.flt;.fot;.jar;.job;.js;.lnk;.lsp;.mdb;.mpp;.mpt;.ocx;.olb;.osd;.pcd;.pdf;.pif;.pkg;.pl;.pot;.pps;.pptx;.ppt;.prg;.ps1;.psh;.pwz;.reg;.rpl;.rtf;.scr;.script;.sys;.shtm;.shtml;.swf;.sys;.tsp;.ttf;.vb;.vir;.vbs;.vxd;.vxo;.xls;.xlsx;.xxx;.exe";
                }

                AppContext.brx.OnAccessOn = true;
                AppContext.brx.SetActiveProtectionSettings();

                if (AppContext.brx.SetWSCStatus(ElamCommands.ElamCommand.OnAccessScan, 0))
                {
                    AppContext.ErrorLogger.boc("StartonAccess|SetWSCStatus : {0}", new object[] { "True" });
                    CheckWscService();
                }
                else
                {
                    AppContext.ErrorLogger.boc("StartonAccess|SetWSCStatus : {0}", new object[] { "False" });
                }
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|StartonAccess : Error ", ex.Message);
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
            if (IsSavapiInitialized())
            {
                Savapi.OnAccessStopScan();
                if ((bFromUI))
                {
                    if (AppContext.brx.SetWSCStatus(ElamCommands.ElamCommand.OnAccessScan, 2) == true)
                    {
                        CheckWscService();
                    }
                }

                AppContext.ErrorLogger.boc("On Access Start : {0}", new object[] { "False" });
            }
        }
        catch (SavapiException inner_ex)
        {
            if ((int) inner_ex.Code == 2004)
            {
                AppContext.ErrorLogger.boc("On Access Already Off");
            }
            else
            {
                AppContext.ErrorLogger.boc("cScanningEngine|SavapiException | StoponAccess", (Exception) inner_ex);
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|StoponAccess", ex);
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
        bool returnValue = scanner == null || (reloadScannerRequested == true);
        return returnValue;
    }

    private static bool IsMaxScanningCreated()
    {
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
            DoSaveScannerEvent();
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|CreateNewScanner", ex);
        }
    }

    /// <summary>
    /// This function will destroy scannerobject.
    /// </summary>
    private static void DestroyInstance()
    {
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
            if ((AppContext.dme()))
            {
                bRetValue = InitializeSavapi();
                CreateNewScanner();
                SetScannerOptions();

                AppContext.ErrorLogger.boc("InitializeSavapi");
                if (bRetValue)
                {
                    InsertDbDetails();
                }
            }
            else
            {
                AppContext.ErrorLogger.boc("Database not found, Initialization failed");

                AppContext.brx.OnAccessOn = false;
                AppContext.brx.SetActiveProtectionSettings();
            }
        }
        catch (Exception ex)
        {
            bRetValue = false;
            AppContext.ErrorLogger.boc("cScanningEngine|InitializeSavaipSKD", ex);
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
            Info.Add("SV", scanner.Options.SavapiVersion.ToString());
            Info.Add("SE", scanner.Options.SavapiEngineVersion.ToString());
            Info.Add("VV", scanner.Options.VdfVersion.ToString());
            Info.Add("NS", scanner.Options.VdfNumberOfSignatures.ToString("n"));
            AppContext.brx.SetDbVersion(Info);
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|InsertDbDetails", ex.Message);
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
            var nLangCode = "en";

            if (!string.IsNullOrEmpty(nLangCode))
            {
                AppContext.brx.LangAbv = nLangCode;
                AppContext.ErrorLogger.boc("Service Lang Code is : {0}", new object[] { nLangCode });
            }

            if (!string.IsNullOrEmpty(AppContext.brx.LangAbv))
            {
                AppContext.brx.CurrentLanguage = AppContext.brx.LsLanguageSettings.FirstOrDefault(s => s.GetTitle() == AppContext.brx.LangAbv);
            }
            else
            {
                AppContext.brx.CurrentLanguage = AppContext.brx.LsLanguageSettings.FirstOrDefault(s => s.GetTitle() == "en");
            }

            StringResources l_obj_UC = new StringResources();
            l_obj_UC.LoadStringsFromDb(false);
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("cScanningEngine|LoadLanguages|", ex);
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
            if (File.Exists(AppContext.byv()))
            {
                oSerializeObj.LoadObjectFromXml(ref returnlist, AppContext.byv());
                File.Delete(AppContext.byv());
            }
            oSerializeObj = null;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("GetInfectedData() : ", ex);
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
                oInfectedProperty.SetCleaningPercent((short) oProgress.CleaningPercent > 100 ? (short) 100 : (short) oProgress.CleaningPercent);
                oInfectedProperty.SetFilePath(oProgress.FilePath);
                oInfectedProperty.SetFinalStatus((short) oProgress.oFinalStatus);
                cleanHandler(oInfectedProperty);
                oInfectedProperty = null;
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("SendResponseToClient() : ", ex.Message);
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
            if (bFlagStart)
            {
                AppContext.brx.GetActiveProtectionSettings();
                if (AppContext.brx.OnAccessOn)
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
            AppContext.ErrorLogger.boc("cScanningEngine|StartStopOnAccessONCleaning() : ", ex);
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

        if (IsCleaningRunning())
        {
            AppContext.ErrorLogger.boc("Cleaning Already Running");
            return true;
        }

        try
        {
            AppContext.ErrorLogger.boc("Before Cleaning Start RemoveInfFile");
            IsCleaningRunning(true);
            LoadLanguages();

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
                        scanLogPath = Path.Combine(AppContext.bxp(), string.Format("scan_clean_{0}.log", DateTime.Now.ToString("yyyymmdd-hhmm")));
                    }

                    AppContext.ErrorLogger.boc(scanLogPath,
                        "***********************Cleaning Started***********************", new object[0]);
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Detection : {0}", nCount);
                    AppContext.ErrorLogger.boc(scanLogPath, "Cleaning Start Time : {0}", new object[] { sScanStartTime });
                    AppContext.ErrorLogger.boc(scanLogPath,
                        "**************************************************************", new object[0]);

                    int nTotalLock = 0;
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
                            if (scanUtils.RequiresFsRedirection(oItem.FilePath))
                            {
                                FileUtilities.cbw();
                                IsBdLocked = true;
                            }

                            if (AppContext.bus)
                            {
                                AppContext.buv.WaitOne();
                            }

                            if (AppContext.but)
                            {
                                break;
                            }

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

                            if ((oItem.ActionToPerformStatic ==
                                 eActionTakenType.EXCLUSION))
                            {
                                bool isAddedSQLite = true;
                                AppContext.bsb.axf(oItem.FilePath, oItem.Infectedby, out isAddedSQLite);
                                oItem.ActionPerformed = cEnums.eActionToPerform.Exclude;
                                oItem.oFinalStatus = cEnums.eActionToPerform.Exclude;
                                SendResponseToClient(oItem);
                                AppContext.ErrorLogger.boc(scanLogPath, "EXCLUDED : {0}", new object[] { oItem.FilePath });
                                continue;
                            }

                            // Other Wise Perfrom the Cleaning Operation
                            ScanUtils.KillProcessForItem(oItem);
                            if (useQuarantine)
                            {
                                var bFailedRsa = false;
                                if (quarantineManager.QuarantineFile(oItem, ref bFailedRsa, true))
                                {
                                    oItem.ActionPerformed = cEnums.eActionToPerform.Quarantine;
                                    oItem.oFinalStatus = cEnums.eActionToPerform.Quarantine;
                                }
                                else
                                {
                                    oItem.ActionPerformed = cEnums.eActionToPerform.QuarantineFailed;
                                }

                                AppContext.ErrorLogger.boc(scanLogPath, "QUARANTINED : {0}", new object[] { oItem.FilePath });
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
                                    AppContext.ErrorLogger.boc("unable to set arrtibutes : {0}", new object[] { oItem.FilePath });
                                }

                                AppContext.ErrorLogger.boc("Path :{0} ", new object[] { oItem.FilePath });

                                File.Delete(oItem.FilePath);
                                oItem.ActionPerformed = cEnums.eActionToPerform.Cleaned;
                                oItem.oFinalStatus = cEnums.eActionToPerform.Cleaned;
                                AppContext.ErrorLogger.boc(scanLogPath, "DELETED : {0}", new object[] { oItem.FilePath });

                                #endregion
                            }

                            oItem.CleaningPercent = (int) Math.Round(cleanPercent, MidpointRounding.AwayFromZero);

                            Thread.Sleep(nTotalLock);
                        }
                        catch (Exception ex)
                        {
                            oItem.ActionPerformed = cEnums.eActionToPerform.CleanFailed;
                            AppContext.ErrorLogger.boc("File Delete : ", ex);
                        }
                        finally
                        {
                            if (IsBdLocked)
                            {
                                FileUtilities.cbx();
                            }
                        }

                        SendResponseToClient(oItem);
                    }

                    quarantineManager.database.zf();
                    AppContext.ErrorLogger.boc("Loading Result after item removed");
                    processedTotal = lsInfectedFileReceived
                        .Where(s => s.oFinalStatus == cEnums.eActionToPerform.Exclude)
                        .ToList().Count();
                    cleanedTotal = lsInfectedFileReceived
                        .Where(s => s.oFinalStatus == cEnums.eActionToPerform.Quarantine)
                        .ToList().Count();
                    string log = "log_" + DateTime.Now.ToString("dd-MM-yy_hh-mm-ss");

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

                    var LogReport = AppContext.bsb.dfm();
                    SaveResultInRegistry(infectedCount, LogReport.nTotalFileScanned, LogReport.sTimeElapsed,
                        (cEnums.eScanCategory) Enum.Parse(typeof(cEnums.eScanCategory), LogReport.sScanType),
                        log, cleanedTotal, processedTotal, true);

                    int nFinalCount = infectedCount - (cleanedTotal + processedTotal);
                    UpdateScanStatus(nFinalCount);
                    AppContext.bsb.axg(LogReport.sLogPath);

                    AppContext.bsb.axf(log, infectedCount, cleanedTotal, false, LogReport.nTotalFileScanned, LogReport.sTimeElapsed,
                        (cEnums.eScanCategory) Enum.Parse(typeof(cEnums.eScanCategory), LogReport.sScanType),
                        processedTotal, AppContext.but ? 0 : 1, true);

                    DateTime scanEndTime = System.DateTime.Now;
                    string scanEndTimeformat = scanEndTime.ToString();
                    TimeSpan TimeDifference = Convert.ToDateTime(scanEndTimeformat) - Convert.ToDateTime(sScanStartTime);

                    AppContext.ErrorLogger.boc(scanLogPath,
                        "********************************************************", new object[0]);
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Cleaned Items: {0}", cleanedTotal);
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Excluded Items: {0}", processedTotal);
                    AppContext.ErrorLogger.boc(scanLogPath, "Total Time Taken : {0}", new object[] { TimeDifference.ToString() });
                    AppContext.ErrorLogger.boc(scanLogPath,
                        "***********************Cleaning Ended***********************", new object[0]);

                    ReloadExceptedFiles();
                    infectedCount = 0;
                    log = string.Empty;
                    LogReport = null;
                    cleanedTotal = 0;
                    lt.bok();
                }
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("RemoveInfFile() : ", ex);
        }
        finally
        {
            lsInfectedFileReceived = null;
            IsCleaningRunning(false);

            StartStopOnAccessONCleaning(true);
            AppContext.ErrorLogger.boc("Before oCleanResponse");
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
                            if ((item.ActionPerformed == cEnums.eActionToPerform.Skipped))
                            {
                                continue;
                            }

                            if ((item.ActionPerformed == cEnums.eActionToPerform.Ignored))
                            {
                                continue;
                            }

                            ScanUtils.KillProcessForItem(item);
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
                                AppContext.bsb.axf(item);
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
                                    AppContext.ErrorLogger.boc(
                                        "RemoveRealTimeInfection : unable to set arrtibutes : {0}", new object[] { item.FilePath });
                                }

                                oFileInfo.Delete();
                                item.ActionPerformed = cEnums.eActionToPerform.Quarantine;
                                item.oFinalStatus = cEnums.eActionToPerform.Quarantine;

                                oFileInfo = null;
                            }
                        }
                        catch (Exception inner_ex)
                        {
                            item.ActionPerformed = cEnums.eActionToPerform.CleanFailed;
                            AppContext.ErrorLogger.boc("RemoveRealTimeInfection :: Inner Error ", inner_ex);
                        }
                    }

                    oCleanClass.database.zf();
                    System.Threading.Thread.Sleep(500);
                }
            }
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("RemoveRealTimeInfection() : ", ex);
        }
        finally
        {
            oCleanClass = null;
            ReloadExceptedFiles();
        }

        lt.bok();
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
            dPercent = 100F / nTotalCount;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("GetPercentValue() : ", ex);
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
            dPersenTotal = (float) nPersecnt / (float) nTotalCount;
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("GetTotalPercentValue() : ", ex);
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
            AppContext.but = true;
            AppContext.bus = false; // Continue if scan is paused 
            AppContext.buv.Set(); // Set the Events again if running by resuming
            AppContext.brz.AbortScan();
        }
        catch (Exception ex)
        {
            AppContext.ErrorLogger.boc("StopScanifRunning() : ", ex);
        }
    }

    #endregion
}
