/*
 * Part of the main window's view model. It handles tray and menu clicks, reacts to scan and
 * database-update progress messages, and drives the cleanup of infected items. It also restarts
 * the scanner and firewall services when they report a bad status, and checks whether an upgrade
 * offer applies to this device. Work that touches the UI is sent to Application.Current.Dispatcher
 * through DispatcherHelper.Invoke, often through small context objects that carry the data plus
 * owner = this. State shared across calls includes the static cached delegates, itemCount,
 * ViewLock, CleanupTimer and ScanProgress. Most methods catch, log and swallow exceptions;
 * StartUpdateCheck rethrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Upgrader;


namespace TotalSecurity.Views
{
    public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        // Delegates made once and reused (CleanInfectedFiles, OnUpdateProgressChanged).
        private static Action<cInfectedItemData> removeItemAction;
        /// <summary>
        /// Because these fields are static, the first call that creates a delegate stores it, and
        /// every later call on any instance reuses it. OnUpdateProgressChanged creates them lazily,
        /// one per install phase it reacts to.
        /// </summary>
        private static Action errorAction, initializeAction, installingAction, completedAction, abortedAction;

        #region Public Methods

        /// <summary>
        /// Returns the status code from starting or stopping real-time protection. NONE comes back
        /// when enabling finds the service not ready within the 5000 wait, and also when an
        /// exception is caught and logged. Disabling calls StopRealTimeProtection directly, with no
        /// service wait.
        /// </summary>
        public cEnums.eErrorCodes ApplyOnAccessState(bool p_eEnable)
        {
            cEnums.eErrorCodes mErrorCodes = cEnums.eErrorCodes.NONE;

            try
            {
                // WaitForService fills this through ref, but this method never reads it; only the
                // boolean return decides whether protection starts.
                bool bServiceStarted = false;
                if (p_eEnable == true)
                {
                    // On enable, StartRealTimeProtection runs only when WaitForService for the scanner service returns
                    // true; otherwise the result stays NONE.
                    if (AppHost.WaitForService(RegionCatalog.ServiceName, 5000, ref bServiceStarted))
                    {
                        mErrorCodes = AppGlobals.Config.StartRealTimeProtection();
                    }
                }
                else
                {
                    mErrorCodes = AppGlobals.Config.StopRealTimeProtection();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowsViewModel|EnableDisableOnAccess()|{0}", ex);
            }
            return mErrorCodes;
        }

        #endregion

        #region Menu Item

        /// <summary>
        /// ON/OFF Protection
        /// </summary>
        private void OnDisableProtectionClick(object sender, EventArgs e)
        {
            try
            {
                // Convert.ToInt32 turns a null Tag into 0, so a toggle with no Tag is treated as
                // off and this click tries to turn protection on. Any non-zero Tag turns it off.
                if (Convert.ToInt32(protectionToggle.Tag) == 0)
                {
                    // Only a Registered status may turn on-access protection on. Any other status
                    // brings up the main window and the activation nag, then returns before
                    // AccessSettings is touched. Turning protection off has no such check.
                    if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
                    {
                        WindowUtils.ShowMainWindow();

                        ShowActivationNag(null, cEnumsAll.ShieldType.ONACCESS);
                        return;
                    }

                    AccessSettings.IsAllowOnAccess = true;
                }
                else
                {
                    AccessSettings.IsAllowOnAccess = false;
                }

                // ShowNotices is set to true on both the enable and disable paths. UpdateShields
                // then applies the new state to the ONACCESS shield only.
                AccessSettings.ShowNotices = true;

                AccessSettings.UpdateShields(cEnumsAll.ShieldType.ONACCESS);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_DisableProtection_Click|", ex);
            }
        }

        /// <summary>
        /// Ignored during an uninstall. Otherwise it brings up the main window, closes other
        /// windows (passing the main window's name), then switches to the History screen. Unlike
        /// the Update and Settings handlers, it leaves tray notifier windows open.
        /// </summary>
        private void OnHistoryClick(object e, EventArgs k)
        {
            try
            {
                // Menu navigation does nothing while AppHost.IsUninstallInProgress() returns true.
                if (!AppHost.IsUninstallInProgress())
                {
                    ShowMainWindow();
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                    ChangeScreen(cEnumsAll.ScreenAction.History, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_Setting_Click|", ex);
            }
        }

        /// <summary>
        /// Same sequence as OnSettingsMenuClick, but it lands on the Update screen: close tray
        /// notifiers, show the main window, close other windows, change screen.
        /// </summary>
        private void OnUpdateMenuClick(object e, EventArgs k)
        {
            try
            {
                if (!AppHost.IsUninstallInProgress())
                {
                    WindowUtils.CloseTrayNotifierWindows();
                    ShowMainWindow();
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                    ChangeScreen(cEnumsAll.ScreenAction.Update, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_Setting_Click|", ex);
            }

        }

        private void OnSettingsMenuClick(object e, EventArgs k)
        {
            try
            {
                if (!AppHost.IsUninstallInProgress())
                {
                    WindowUtils.CloseTrayNotifierWindows();
                    ShowMainWindow();
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                    ChangeScreen(cEnumsAll.ScreenAction.Settings, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_Setting_Click|", ex);
            }
        }

        /// <summary>
        /// The only menu handler here with no uninstall-in-progress check. It just closes tray
        /// notifiers and brings the main window forward, without changing screen.
        /// </summary>
        private void OnAppMenuClick(object e, EventArgs k)
        {
            try
            {
                WindowUtils.CloseTrayNotifierWindows();
                ShowMainWindow();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_App_Click|", ex);
            }
        }

        /// <summary>
        /// Both menu scans raise the same QuickScan view event. They differ only in the ScanType
        /// written to the shared scan settings just before it: DeepScan here, QuickScan in
        /// OnQuickScanClick.
        /// </summary>
        private void OnFullScanClick(object e, EventArgs k)
        {
            try
            {
                if (!AppHost.IsUninstallInProgress())
                {
                    WindowUtils.CloseTrayNotifierWindows();
                    ShowMainWindow();
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);

                    RegionCatalog.Settings.oScanSettings.ScanType = cEnums.eScanCategory.DeepScan;
                    OnMainWindowEvent(UiEnums.ScanView.QuickScan, null);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_FullScan_Click|", ex);
            }
        }

        private void OnQuickScanClick(object e, EventArgs k)
        {
            try
            {
                if (!AppHost.IsUninstallInProgress())
                {
                    WindowUtils.CloseTrayNotifierWindows();
                    ShowMainWindow();
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);

                    RegionCatalog.Settings.oScanSettings.ScanType = cEnums.eScanCategory.QuickScan;
                    OnMainWindowEvent(UiEnums.ScanView.QuickScan, null);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMenuItem_QuickScan_Click|", ex);
            }
        }

        /// <summary>
        /// Wraps the text in a DisplayItemUpdater that points back at this view model, and runs its
        /// ApplyDisplayItem through the UI dispatcher. Failures are logged, not thrown.
        /// </summary>
        private void RefreshScanProgress(string QuickScan)
        {
            Action updateAction = null;
            DisplayItemUpdater displayItemUpdater = new DisplayItemUpdater();
            displayItemUpdater.displayText = QuickScan;
            displayItemUpdater.owner = this;
            try
            {
                var dispatcher0 = Application.Current.Dispatcher;
                // updateAction is a fresh local set to null, so this check always creates a new
                // delegate on every call.
                if (updateAction == null)
                {
                    updateAction = new Action(displayItemUpdater.ApplyDisplayItem);
                }

                DispatcherHelper.Invoke(dispatcher0, updateAction);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMainScanner_ProgressChanged|", ex);
            }
        }

        /// <summary>
        /// Dispatches on the progress type sent by the scanner. Start shows the stop button;
        /// Initialize and Scanning update the scan view; Complete and Stop show the finish screen;
        /// Error may show a dialog. Other types are ignored.
        /// </summary>
        public void OnScanProgressReceived(wcfCommunicationProgress p_ws)
        {
            try
            {

                switch (p_ws.oProgressType)
                {
                    case eProgressType.ProgressScanStart:
                        {
                            ShowStopButton();
                        }
                        break;
                    case eProgressType.ProgressInitialize:
                    case eProgressType.ProgressScanning:
                        {
                            // A progress message that arrives while another screen is shown pulls
                            // the UI onto the Scan screen. The StartupManager screen is the one
                            // exception and is left in place.
                            if (currentScreen != cEnumsAll.ScreenAction.Scan && currentScreen != cEnumsAll.ScreenAction.StartupManager)
                            {
                                ChangeScreen(cEnumsAll.ScreenAction.Scan, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                                
                            }

                            // Re-run on every Initialize or Scanning message, so the stop button
                            // comes back if the common button is disabled, unless AppHost records
                            // the scan as stopped.
                            if ((ScanProgress.EnableCommonButton == false)&& (AppHost.IsScanStopped != true))
                                ShowStopButton();
                            DisplayScanItem(p_ws);
                            // Only an exact 100 is written straight into ScanProgress here. Other
                            // percentages reach the view only through DisplayScanItem.
                            if (p_ws.TotalScanProgress == 100)
                            {
                                ScanProgress.ProgressValue = p_ws.TotalScanProgress;
                                ScanProgress.ProgressValueText = p_ws.TotalScanProgress;
                            }
                        }
                        break;
                    case eProgressType.ProgressComplete:
                    case eProgressType.ProgressStop:
                        {
                            // Complete and Stop both end on the finish screen. Only Complete
                            // writes the scancmpt registry value as DWORD 1, so a stopped scan
                            // leaves it unchanged.
                            if (p_ws.oProgressType == eProgressType.ProgressComplete)
                            {
                                RegionCatalog.SetRegistryValue<int>("scancmpt", 1, Microsoft.Win32.RegistryValueKind.DWord);
                            }

                            ShowScanFinishScreen();
                        }
                        break;
                    case eProgressType.ProgressError:
                        {
                            RegionCatalog.Logger.LogInfo("ProgressError {0}", Convert.ToString(p_ws.oProgressError));
                            // The message is chosen from the error code. SDK_NOT_INITIALIZED uses
                            // IDS_UPATETAKEERROR, CLIENT_SERVICE_NOT_RUNNING uses
                            // IDS_CLIENTSERVICEERROR, and any other code falls back to
                            // IDS_UNKNOWNERROR.
                            string p = string.Empty;
                            switch (p_ws.oProgressError)
                            {
                                case cEnums.eErrorCodes.SDK_NOT_INITIALIZED:
                                    p = StringResources.GetString("IDS_UPATETAKEERROR");
                                    break;
                                case cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING:
                                    p = StringResources.GetString("IDS_CLIENTSERVICEERROR");
                                    break;
                                default:
                                    p = StringResources.GetString("IDS_UNKNOWNERROR");
                                    break;
                            }

                            // The service status is checked again after the error. This decides
                            // whether the error ends the scan screen or is only logged.
                            cEnums.eErrorCodes eErrorCodes_ = AppGlobals.Config.IsServiceRunning();
                            // If IsServiceRunning reports SUCCESS, the error is only logged and the current
                            // screen stays.
                            if (cEnums.eErrorCodes.SUCCESS != eErrorCodes_)
                            {
                                // The dialog is skipped when AppHost.IsMinimizedToTray is true, but the finish
                                // screen still shows.
                                if (AppHost.IsMinimizedToTray == false)
                                {
                                    WindowUtils.ShowMainWindow();
                                    DialogNotifier.ShowDialog(StringResources.GetString("IDS_APPNAME"), p, MessageButtons.OK, false, false);
                                }
                                ShowScanFinishScreen();
                            }
                        }
                        break;
                    default:                        
                        break;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMainScanner_DisplayScanItem|", ex);
            }
        }

        /// <summary>
        /// A SUCCESS status means no restart and a result of true. Otherwise the service is stopped, a 2.5 s
        /// pause follows, then a start with a 5000 timeout that is retried once; the result is the
        /// last attempt. An exception before the start call leaves the result true.
        /// </summary>
        internal bool RestartServiceIfRequired()
        {
            // Starts as true, so a SUCCESS status, or an exception thrown before any StartService
            // call, is reported as "service fine".
            bool bResult = true;
            try
            {
                cEnums.eErrorCodes eErrorCodes_ = AppGlobals.Config.IsServiceRunning();
                if (cEnums.eErrorCodes.SUCCESS != eErrorCodes_)
                {
                    AppHost.StopService(RegionCatalog.ServiceName);
                    // Blocks the calling thread for 2.5 s between stop and start. Together with up
                    // to two 5000-timeout starts, a failing restart can hold the caller for
                    // several seconds.
                    Thread.Sleep(2500);
                    bResult = AppHost.StartService(RegionCatalog.ServiceName, 5000, true);
                    if (!bResult)
                    {
                        RegionCatalog.Logger.LogInfo("Service Start Failed : {0}", "Retry again");
                        // Second and final attempt. Its return value replaces the first, so true
                        // here means the retry succeeded.
                        bResult = AppHost.StartService(RegionCatalog.ServiceName, 5000, true);
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|RestartServiceifRequire|", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Same sequence as RestartServiceIfRequired, but for AppHost.FirewallServiceName, with the status taken
        /// from AppGlobals.Session.ProcessRequest.
        /// </summary>
        internal bool RestartFirewallServiceIfRequired()
        {
            // Same default-true rule as RestartServiceIfRequired: a SUCCESS status or an early
            // exception returns true without touching the firewall service.
            bool bResult = true;
            try
            {
                cEnums.eErrorCodes eErrorCodes_ = AppGlobals.Session.ProcessRequest();
                if (cEnums.eErrorCodes.SUCCESS != eErrorCodes_)
                {
                    AppHost.StopService(AppHost.FirewallServiceName);
                    Thread.Sleep(2500);
                    bResult = AppHost.StartService(AppHost.FirewallServiceName, 5000, true);
                    if (!bResult)
                    {
                        RegionCatalog.Logger.LogInfo("F Service Start Failed : {0}", "Retry again");
                        bResult = AppHost.StartService(AppHost.FirewallServiceName, 5000, true);
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|RestartFirewallServiceifRequire|", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Writes the list to the local path from RegionCatalog.GetInfectedItemsPath. Returns true only when the delete
        /// and the write finish without an exception.
        /// </summary>
        private bool SendInfectedFilesToServer(List<cInfectedItemData> p_items)
        {
            bool bResult = false;
            try
            {
                // The list is written as XML by DataSerializer. Deleting any existing file first
                // means the new write replaces, not merges with, the previous contents.
                DataSerializer eWrkIOConverter_ = new DataSerializer();
                if (File.Exists(RegionCatalog.GetInfectedItemsPath()))
                {
                    File.Delete(RegionCatalog.GetInfectedItemsPath());
                }

                eWrkIOConverter_.SaveObjectToXml<List<cInfectedItemData>>(p_items, RegionCatalog.GetInfectedItemsPath());
                eWrkIOConverter_ = null;
                // Reached only if both the delete and SaveObjectToXml returned without throwing.
                // Any exception leaves the result false and is logged.
                bResult = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|SendInfectedFileToServer|", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Only the preparation and item disabling take effect when the WaitForService call returns
        /// false; everything else depends on it returning true.
        /// </summary>
        private void CleanInfectedFiles(string p_value)
        {
            CleanupContext cleanupContext;
            Action eAction = null;
            TimerCallback eTimerCallback = null;
            Action eAction0 = null;

            try
            {
                RegionCatalog.Logger.LogInfo("Cleaning : {0}", "Started");
                // The cleaned-item counter is reset before cleanup begins. RemoveFileFromList then
                // raises it by one for each item the service reports as cleaned.
                itemCount = 0;
                var dispatcher = Application.Current.Dispatcher;
                if (eAction == null)
                {
                    eAction = new Action(PrepareClean);
                }

                // PrepareClean is sent to the UI dispatcher before the item list is copied, so the
                // UI side is set up before items are disabled.
                DispatcherHelper.Invoke(dispatcher, eAction);
                // ToList takes a separate copy of lstItems. DisableItem then runs over the copy,
                // so changes to lstItems during the ForEach cannot disturb the iteration.
                List<cInfectedItemData> bInfectedItemList = ScanProgress.lstItems.ToList();
                if (removeItemAction == null)
                {
                    removeItemAction = new Action<cInfectedItemData>(DisableItem);
                }
                bInfectedItemList.ForEach(removeItemAction);

                bool bServiceStarted = false;
                if (AppHost.WaitForService(RegionCatalog.ServiceName, 5000, ref bServiceStarted))
                {
                    cleanupContext = new CleanupContext();
                    cleanupContext.owner = this;
                    // Only when WaitForService reports that it started the service is the trial
                    // status pushed. A Registered status maps to 0 and gives false; any other
                    // status maps to 1 and gives true.
                    if (bServiceStarted)
                    {
                        AppGlobals.Config.UpdateTrailStatus((RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered ? 0 : 1) != 0);
                    }
                    //Restart the Service if not running
                    if (!RestartServiceIfRequired())
                    {
                        // If the service cannot be brought back after the retry, the finish view
                        // is shown and cleanup stops. No timer is created, nothing is saved or
                        // sent, and RemoveInfectedFiles is not called.
                        ShowCleanFinish();
                        return;
                    }

                    if (eTimerCallback == null)
                    {
                        eTimerCallback = new TimerCallback(ExecuteRefreshFromCommand);
                    }
                    // ExecuteRefreshFromCommand first fires after 64 ms and then every 60000 ms.
                    // The timer is stored in CleanupTimer, replacing any earlier reference held
                    // there.
                    CleanupTimer = new Timer(eTimerCallback, null, 64, 60000);
                    Thread.Sleep(500);
                    // Runs after a 500 ms pause, once the refresh timer is already running.
                    SaveResultInRegistry();
                    var dispatcher0 = Application.Current.Dispatcher;
                    if (eAction0 == null)
                    {
                        eAction0 = new Action(ResetCleanButtons);
                    }

                    DispatcherHelper.Invoke(dispatcher0, eAction0);

                    // The copy list is filled by CopyInfectedItems on the UI thread, then written
                    // to disk. The write's result is not checked, so RemoveInfectedFiles is called
                    // even if the XML could not be saved.
                    cleanupContext.copies = new List<cInfectedItemData>();
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(cleanupContext.CopyInfectedItems));
                    SendInfectedFilesToServer(cleanupContext.copies);
                    AppGlobals.Config.RemoveInfectedFiles();
                    // The copied list is dropped once the service has been asked to remove the
                    // files.
                    cleanupContext.copies = null;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|RemoveFiles", ex);
            }
        }

        /// <summary>
        /// Called once per cleaned item. The ViewLock write lock is held while the counter is
        /// bumped and while both UI actions are dispatched. The finally block releases the lock if
        /// it is held, even when an exception is thrown after it was taken.
        /// </summary>
        internal void RemoveFileFromList(cCleanInfectedItems p_cleanedItems)
        {
            Action eAction = null;
            Action eAction0 = null;
            RemoveFileContext removeFileContext = new RemoveFileContext();
            removeFileContext.cleanedItems = p_cleanedItems;
            removeFileContext.owner = this;
            try
            {
                ViewLock.EnterWriteLock();
                // The counter is shared with CleanInfectedFiles, which resets it, and read by
                // ShowCleanedCount. Incrementing under the write lock keeps concurrent
                // notifications from losing counts.
                itemCount++;
                var dispatcher = Application.Current.Dispatcher;
                if (eAction == null)
                {
                    eAction = new Action(removeFileContext.RemoveItem);
                }

                // RemoveItem removes the reported item from the view, using the cleaned-item data
                // carried by the context. The count display is refreshed after it.
                DispatcherHelper.Invoke(dispatcher, eAction);
                var dispatcher0 = Application.Current.Dispatcher;
                if (eAction0 == null)
                {
                    eAction0 = new Action(ShowCleanedCount);
                }

                DispatcherHelper.Invoke(dispatcher0, eAction0);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|RemoveFileFromList", ex);
            }
            finally
            {
                EnumIterators.ReleaseWriteLockIfHeld(ViewLock);
            }
        }

        /// <summary>
        /// Returns true only for the eight actions in the first group: ActivateNow, MessageDialog,
        /// FalsePositive, CheckForUpdate, AboutUs, ViewIssuess, BuyNowSlider and AddExclusion. The
        /// second group and any value not listed keep the default false.
        /// </summary>
        public bool IsDialogScreen(cEnumsAll.ScreenAction e)
        {
            bool bResult = false;

            switch (e)
            {
                case cEnumsAll.ScreenAction.ActivateNow:
                case cEnumsAll.ScreenAction.MessageDialog:
                case cEnumsAll.ScreenAction.FalsePositive:
                case cEnumsAll.ScreenAction.CheckForUpdate:
                case cEnumsAll.ScreenAction.AboutUs:
                case cEnumsAll.ScreenAction.ViewIssuess:
                case cEnumsAll.ScreenAction.BuyNowSlider:
                case cEnumsAll.ScreenAction.AddExclusion:
                    bResult = true;
                    break;
                case cEnumsAll.ScreenAction.Unknown:
                case cEnumsAll.ScreenAction.Overview:
                case cEnumsAll.ScreenAction.Scan:
                case cEnumsAll.ScreenAction.ScanResult:
                case cEnumsAll.ScreenAction.Finish:
                case cEnumsAll.ScreenAction.Help:
                case cEnumsAll.ScreenAction.EnterLicense:
                case cEnumsAll.ScreenAction.TechnicalSuport:
                case cEnumsAll.ScreenAction.FAQs:
                case cEnumsAll.ScreenAction.WebSite:
                case cEnumsAll.ScreenAction.Cleaning:
                case cEnumsAll.ScreenAction.ToolBox:
                case cEnumsAll.ScreenAction.StartupManager:
                case cEnumsAll.ScreenAction.TbSummary:
                case cEnumsAll.ScreenAction.TbMalware:
                case cEnumsAll.ScreenAction.TbSystem:
                case cEnumsAll.ScreenAction.TbDisk:
                case cEnumsAll.ScreenAction.TbWeb:
                case cEnumsAll.ScreenAction.BuyNow:
                    bResult = false;
                    break;
            }

            return bResult;
        }

        /// <summary>
        /// Accepts only the exact codes "scnq", "scnd" and "scnc". An explicit argument is compared
        /// with ==, which is case-sensitive. Any exception, for example while reading
        /// App.commandLineArgs, is logged and yields false.
        /// </summary>
        private bool IsScheduledScanParam(string param)
        {
            bool ps = false;
            try
            {
                // With no argument the check looks for a code among the command line arguments;
                // an explicit argument must equal a code.
                if (string.IsNullOrEmpty(param))
                {
                    if (App.commandLineArgs.Contains("scnq"))
                    {
                        ps = true;
                    }
                    else if (App.commandLineArgs.Contains("scnd"))
                    {
                        ps = true;
                    }
                    else if (App.commandLineArgs.Contains("scnc"))
                    {
                        ps = true;
                    }
                }
                else if (param == "scnq")
                {
                    ps = true;
                }
                else if (param == "scnd")
                {
                    ps = true;
                }
                else if (param == "scnc")
                {
                    ps = true;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|IsScheduleScanParam|"), ex);
            }
            return ps;
        }

        /// <summary>
        /// True only for an exact, case-sensitive match with one of five switches: /enable,
        /// /disable, /update, /renew or /launch. A null or empty argument returns false, and unlike
        /// IsScheduledScanParam there is no fallback to the command line arguments.
        /// </summary>
        private bool IsRemediationArgument(string param)
        {
            bool ps = false;
            try
            {
                if (!string.IsNullOrEmpty(param))
                {
                    if (param == "/enable")
                    {
                        ps = true;
                    }
                    else if (param == "/disable")
                    {
                        ps = true;
                    }
                    else if (param == "/update")
                    {
                        ps = true;
                    }
                    else if (param == "/renew")
                    {
                        ps = true;
                    }
                    else if (param == "/launch")
                    {
                        ps = true;
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|IsRemediationParam|"), ex);
            }
            return ps;
        }

        #endregion
        
        #region Helper

        
        /// <summary>
        /// Showing moves the list grid to the bottom and animates its height to 170 over 0.9 s.
        /// Hiding collapses the summary and animates the height to 300 with stretch alignment.
        /// </summary>
        private void ToggleSliderAnimation(bool mIsVisible)
        {
            try
            {
                if (mIsVisible == true)
                {
                    CleanView.ScanSummaryGrid.Visibility = Visibility.Visible;
                    // Both branches of the conditional give 170, so the target height is 170
                    // whatever ActualHeight is. By default the WPF animation holds its final
                    // value, so later direct Height sets do not show until the animation is
                    // replaced.
                    DoubleAnimation ms = new DoubleAnimation(CleanView.ScanListGrid.ActualHeight == 300 ? 170 : 170, TimeSpan.FromSeconds(0.9));
                    CleanView.ScanListGrid.BeginAnimation(FrameworkElement.HeightProperty, ms);
                    CleanView.ScanListGrid.VerticalAlignment = VerticalAlignment.Bottom;
                }
                else
                {
                    CleanView.ScanSummaryGrid.Visibility = Visibility.Collapsed;
                    // As in the show branch, the conditional yields 300 whichever height the grid
                    // currently has.
                    DoubleAnimation ms = new DoubleAnimation(CleanView.ScanListGrid.ActualHeight == 170 ? 300 : 300, TimeSpan.FromSeconds(0.9));
                    CleanView.ScanListGrid.BeginAnimation(FrameworkElement.HeightProperty, ms);
                    CleanView.ScanListGrid.VerticalAlignment = VerticalAlignment.Stretch;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|IsAnimationOnOff", ex);
            }
        }


        #endregion

        #region Messages & pipe

        /// <summary>
        /// The arguments from another instance are wrapped with this view model in a context, and
        /// HandleMessage runs on the UI dispatcher.
        /// </summary>
        public void OnInstanceMessageReceived(List<string> args)
        {
            Action eAction = null;
            InstanceMessageContext instanceMessageContext = new InstanceMessageContext();
            instanceMessageContext.messages = args;
            instanceMessageContext.owner = this;
            try
            {
                var dispatcher = Application.Current.Dispatcher;
                if (eAction == null)
                {
                    eAction = new Action(instanceMessageContext.HandleMessage);
                }

                DispatcherHelper.Invoke(dispatcher, eAction);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|InstaneManager_MessageReceived|"), ex);
            }
            finally
            {
                // Runs whether or not handling succeeded, so pending instance arguments are
                // cleared after every message, including one that failed.
                if (AppHost.PendingInstanceArgs != null)
                    AppHost.PendingInstanceArgs.Clear();
            }
        }

        /// <summary>
        /// The status listener is attached before the arguments are set and the download starts, so
        /// phase changes raised by StartUpdateDownload reach OnUpdateProgressChanged. Unlike the
        /// other methods, any exception here is passed on to the caller.
        /// </summary>
        private void StartUpdateCheck(bool obj)
        {
            DatabaseUpdateDownloader downloader = null;
            try
            {
                downloader = new DatabaseUpdateDownloader();
                downloader.AddStatusListener(new DatabaseUpdateDownloader.StatusChangedHandler(this.OnUpdateProgressChanged));
                downloader.UpdateArguments = AppHost.ScheduledUpdateArguments;
                downloader.StartUpdateDownload(false);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Maps each install phase either to a cached UI action sent to the dispatcher, or to
        /// synthetic scan-progress items shown through DisplayScanItem. Phases not listed are
        /// ignored.
        /// </summary>
        private void OnUpdateProgressChanged(OperationStatus e)
        {
            try
            {
                switch (e.GetKind())
                {
                    case cEnumsAll.InstallPhase.Error:
                        {
                            var dispatcher = Application.Current.Dispatcher;
                            if (errorAction == null)
                            {
                                errorAction = new Action(NoOpDp);
                            }

                            DispatcherHelper.Invoke(dispatcher, errorAction);
                        }
                        break;
                    case cEnumsAll.InstallPhase.Initialize:
                        {
                            var dispatcher0 = Application.Current.Dispatcher;
                            if (initializeAction == null)
                            {
                                initializeAction = new Action(NoOpDs);
                            }

                            DispatcherHelper.Invoke(dispatcher0, initializeAction);
                        }
                        break;

                    case cEnumsAll.InstallPhase.NoUpdateAvailable:
                        // With no update, fifty fake progress steps are shown, each pausing 50 ms.
                        // This blocks the calling thread for about 2.5 s while the Initialize area
                        // fills from 1 to 50.
                        for (int i = 1; i <= 50; i++)
                        {

                            wcfCommunicationProgress wcfProgress_ = new wcfCommunicationProgress();
                            wcfProgress_.CurrentFileName = StringResources.GetString("IDS_CLEANING_HEAD3");
                            wcfProgress_.oScanAreas = cEnums.eScanAreas.Initialize;
                            wcfProgress_.ScanAreaProgress = i;
                            // The total progress is the area progress divided by the
                            // InitializeEngine step weight, so the initialize phase covers only
                            // part of the overall bar.
                            wcfProgress_.TotalScanProgress = wcfProgress_.ScanAreaProgress / Convert.ToInt16(cEnums.ScanStepWeight.InitializeEngine);
                            DisplayScanItem(wcfProgress_);
                            wcfProgress_ = null;
                            Thread.Sleep(50);
                        }
                        break;
                    case cEnumsAll.InstallPhase.StartDownloading:
                        {

                            wcfCommunicationProgress wcfProgress_ = new wcfCommunicationProgress();
                            wcfProgress_.CurrentFileName = StringResources.GetString("IDS_CLEANING_HEAD3");
                            wcfProgress_.oScanAreas = cEnums.eScanAreas.Initialize;
                            // The download code is halved before display. For example, a code of
                            // 80 shows as 40 in the Initialize area, then is divided by the step
                            // weight for the total.
                            wcfProgress_.ScanAreaProgress = e.GetCode() / 2;
                            wcfProgress_.TotalScanProgress = wcfProgress_.ScanAreaProgress / Convert.ToInt16(cEnums.ScanStepWeight.InitializeEngine);
                            DisplayScanItem(wcfProgress_);
                            wcfProgress_ = null;
                        }
                        break;

                    case cEnumsAll.InstallPhase.StartInstalling:
                        {

                            var dispatcher = Application.Current.Dispatcher;
                            if (installingAction == null)
                            {
                                installingAction = new Action(NoOpDu);
                            }

                            DispatcherHelper.Invoke(dispatcher, installingAction);

                        }
                        break;

                    case cEnumsAll.InstallPhase.UpdateCompleted:
                        {
                            var dispatcher = Application.Current.Dispatcher;
                            if (completedAction == null)
                            {
                                completedAction = new Action(NoOpDw);
                            }

                            DispatcherHelper.Invoke(dispatcher, completedAction);
                        }
                        break;
                    case cEnumsAll.InstallPhase.UpdateAborted:
                        {
                            var dispatcher = Application.Current.Dispatcher;
                            if (abortedAction == null)
                            {
                                abortedAction = new Action(NoOpDy);
                            }

                            DispatcherHelper.Invoke(dispatcher, abortedAction);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|oDownloadPgrogress|", ex);
            }

        }

        internal void ShutDownApplication(int p_exitCode)
        {
            try
            {
                // Shutdown asks WPF to close. Environment.Exit then ends the process at once with
                // the same exit code, so code that would run after this call does not.
                Application.Current.Shutdown(p_exitCode);
                Environment.Exit(p_exitCode);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|ShutDownApplication|"), ex);
            }
        }

        /// <summary>
        /// The after-install URL is fired only when the afterInstallUrl registry value is non-empty
        /// and the affired count is still 0. Both are read with defaults, so missing values mean
        /// nothing is sent.
        /// </summary>
        private void TrackSilentInstall()
        {
            try
            {
                RegionCatalog.Logger.LogInfo("before firing url as silent build : ");
                int firedCount = RegionCatalog.GetRegistryValue<int>("affired", 0);
                string j = RegionCatalog.GetRegistryValue<string>("afterInstallUrl", "");
                RegionCatalog.Logger.LogInfo("firing url as silent build : " + j);
                if (!String.IsNullOrEmpty(j) && firedCount == 0)
                {
                    j = AppHost.BuildTrackingUrl(j, false, 0, "none", "", true, "", false);
                    // The second argument is the inverse of the isppi registry flag, so PPI builds
                    // pass false.
                    FirePixelInWeb2(j, !IsPpiBuild());
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("TrackInstallForSilent", ex);
            }
        }

        /// <summary>
        /// A null notifier returns false. CheckPath runs for every install path and collects
        /// results. With CheckAllPath set, the method returns true unless every path produced a
        /// result; for example, 3 paths and 2 results give true. Otherwise it returns true only
        /// when no path produced one.
        /// </summary>
        public bool IsNotificationInstalled(TotalSecurityEngine.Upgrader.Notifier e)
        {
            NotifierCheckContext notifierCheckContext;
            List<cPathItem> pathToFind;
            bool bResult;
            try
            {
                notifierCheckContext = new NotifierCheckContext();
                if (e == null)
                    return false;
                pathToFind = e.NotifierInstallLocation;
                bResult = false;
                var checkall = e.CheckAllPath;
                notifierCheckContext.results = new List<bool>();
                pathToFind.ForEach(new Action<cPathItem>(notifierCheckContext.CheckPath));
                if (checkall)
                {
                    bResult = !(notifierCheckContext.results.Count == pathToFind.Count);
                }
                else
                {
                    bResult = notifierCheckContext.results.Count <= 0;
                }
                notifierCheckContext.results = null;
                pathToFind = null;
                return bResult;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|CheckIfNotificationInstalled|", ex);
                // Any exception, such as a null NotifierInstallLocation, is logged and reported as
                // not installed.
                return false;
            }

        }

        /// <summary>
        /// Blank entries are first removed from the notifier's own lists, which changes the object
        /// passed in. Each filter is active only if its list is non-empty, or, for install days, if
        /// the day count is positive. With no active filter the offer is valid. Otherwise the
        /// filters run in order and the first failing one returns false.
        /// </summary>
        internal bool IsOfferValidForDevice(TotalSecurityEngine.Upgrader.Notifier e, int installDays)
        {
            bool result = true;
            bool checkCountry = true;
            bool checkOs = true;
            bool checkInclusion = true;
            bool checkExclusion = true;
            bool checkInstalldays = true;

            try
            {
                if (e.LsCountrySList != null)
                    e.LsCountrySList.RemoveAll(p => string.IsNullOrWhiteSpace(p));
                if (e.LsOSList != null)
                    e.LsOSList.RemoveAll(p => string.IsNullOrWhiteSpace(p));
                if (e.InclusioncSrc != null)
                    e.InclusioncSrc.RemoveAll(p => string.IsNullOrWhiteSpace(p));
                if (e.ExclusionSrc != null)
                    e.ExclusionSrc.RemoveAll(p => string.IsNullOrWhiteSpace(p));
                // A null list is skipped by the cleanup above but throws here when Count is read.
                // The catch then makes the whole result false.
                checkCountry = e.LsCountrySList.Count > 0;
                checkOs = e.LsOSList.Count > 0;
                checkInclusion = e.InclusioncSrc.Count > 0;
                checkExclusion = e.ExclusionSrc.Count > 0;
                checkInstalldays = e.ShowAfterIntallDays > 0;
                if (!checkCountry && !checkOs && !checkInclusion && !checkExclusion && !checkInstalldays)
                {
                    RegionCatalog.Logger.LogInfo("returning true CheckOfferIsValidforDevice  no validity condition found to compare");
                    return result;
                }
                var country = AppHost.GetCountryCode(true).ToLower();
                // The country code is lowercased, but List.Contains is case-sensitive, so list
                // entries must already be lowercase to match.
                if (checkCountry && !e.LsCountrySList.Contains(country))
                {
                    RegionCatalog.Logger.LogInfo("CheckOfferIsValidforDevice| country not found return false | {0}, checked value {1}", e.UpgradeName, country);
                    return false;
                }
                // OS entries are substrings: the check passes if any entry appears in the
                // lowercased OS description. For example, an entry "windows 10" matches an OS
                // string containing it.
                if (checkOs && e.LsOSList.FirstOrDefault(e1 => AppHost.HardwareDetails.OS.ToLower().Contains(e1)) == null)
                {
                    RegionCatalog.Logger.LogInfo("CheckOfferIsValidforDevice| os not found return false | {0} , checked value {1}", e.UpgradeName, AppHost.HardwareDetails.OS.ToLower());
                    return false;
                }

                // Inclusion needs the lowercased source to be in the list. Exclusion rejects the
                // offer when it is in the list. Both use exact, case-sensitive matching.
                if (checkInclusion && !e.InclusioncSrc.Contains(AppHost.GetSource().ToLower()))
                {
                    RegionCatalog.Logger.LogInfo("CheckOfferIsValidforDevice| InclusioncSrc not found return false | {0} , checked value {1}", e.UpgradeName, AppHost.GetSource().ToLower());
                    return false;
                }
                if (checkExclusion && e.ExclusionSrc.Contains(AppHost.GetSource().ToLower()))
                {
                    RegionCatalog.Logger.LogInfo("CheckOfferIsValidforDevice| ExclusionSrc not found return false | {0} , checked value {1}", e.UpgradeName, AppHost.GetSource().ToLower());
                    return false;
                }
                // The offer waits until the install is old enough. With ShowAfterIntallDays 7,
                // installDays 5 returns false and installDays 7 passes.
                if (checkInstalldays && installDays < e.ShowAfterIntallDays)
                {
                    RegionCatalog.Logger.LogInfo("CheckOfferIsValidforDevice| ShowAfterIntallDays not found return false | {0} , checked value {1}", e.UpgradeName, installDays);
                    return false;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|CheckOfferIsValidforDevice|", ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The delay registry value is in minutes and blocks the calling thread. A value of 2
        /// sleeps 2 * 1000 * 60 = 120000 ms; zero, negative or missing values cause no wait.
        /// </summary>
        private void ApplyInstallDelay()
        {
            try
            {
                int delay = RegionCatalog.GetRegistryValue<int>("delay", 0);
                if (delay > 0)
                {
                    RegionCatalog.Logger.LogInfo("setting delay for {0} min", delay);
                    Thread.Sleep(delay * 1000 * 60);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("SetDelay", ex);
            }
        }

        /// <summary>
        /// Reads the isppi registry flag. A missing value or a read error gives false.
        /// </summary>
        private bool IsPpiBuild()
        {

            bool isPPI = false;
            try
            {
                isPPI = RegionCatalog.GetRegistryValue<bool>("isppi", false);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("IsPPI", ex);
            }
            return isPPI;
        }

        /// <summary>
        /// Same pattern as IsPpiBuild, for the isautodb flag.
        /// </summary>
        private bool IsAutoDbBuild()
        {
            bool isppi = false;
            try
            {
                isppi = RegionCatalog.GetRegistryValue<bool>("isautodb", false);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("IsAutoDB", ex);
            }
            return isppi;
        }

        /// <summary>
        /// Runs UpdateTrialAndPhoneInfo on the UI dispatcher so the screen reflects the current
        /// activation status. Errors are logged only.
        /// </summary>
        public void SetScreenByActivation()
        {
            Action updateAction = null;

            try
            {
                var dispatcher = Application.Current.Dispatcher;
                if (updateAction == null)
                {
                    updateAction = new Action(UpdateTrialAndPhoneInfo);
                }

                DispatcherHelper.Invoke(dispatcher, updateAction);

            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|SetScreenAccordingToActivationStatus|", ex);
            }
        }

        /// <summary>
        /// When a slider is open, OpenSliderNag is called for it with the close flag and
        /// NagMode.None, and the maximize choice is passed through. ActiveUserControl is cleared
        /// only if that call returns, so a second call does nothing. If the call throws, the
        /// control reference stays set.
        /// </summary>
        internal void CloseOpenSlider(bool p_maximizeWindow)
        {
            try
            {
                if (ActiveUserControl != null)
                {
                    SliderUtils.OpenSliderNag(ActiveUserControl, true, SliderUtils.NagMode.None, null, p_maximizeWindow);
                    ActiveUserControl = null;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|CloseOpenSlider|", ex);
            }
        }

        #endregion
        
    }
}
