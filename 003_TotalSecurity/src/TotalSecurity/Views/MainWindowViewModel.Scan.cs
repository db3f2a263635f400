/*
 * Drives the main window's scan, clean, offer-notification and database-update work, mostly in
 * handlers written for BackgroundWorker events that catch and log their exceptions rather than
 * raising them. StartScan creates the scan worker. Its RunQuickScanWorker sets the shared AppHost
 * busy flags, waits for the service, asks the engine to run the scan and pushes a first progress
 * message through DisplayScanItem, which applies every progress update on the UI dispatcher. Entry
 * points such as StartFirstScan, StartCompleteScan and StartScanByType open an update screen when
 * the database is not ready, and otherwise start or show the scan. RunShowNotificationWorker picks
 * at most one offer per run from an XML config, using per-offer history kept in the registry.
 * RunUpdaterWorker and OnAutoUpdateCompleted download and announce database updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Upgrader;

namespace TotalSecurity.Views {
    public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges {
        /// <summary>
        /// The flag argument is not read. Closing the splash only brings up the main window, and a
        /// failure there is logged instead of reaching the splash's caller.
        /// </summary>
        private void CloseSplashWindow(bool e) {
            try {
                this.ShowMainWindow();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oWindowSplash_CloseThis|", ex);
            }
        }

        /// <summary>
        /// Runs on the scan BackgroundWorker thread. Exceptions are logged and end at the finish
        /// screen, so the completed handler gets no error and there is no scan result here.
        /// </summary>
        private void RunQuickScanWorker(object e, DoWorkEventArgs f) {
            wcfCommunicationProgress wcfCommunicationProgress;
            cEnums.eErrorCodes eErrorCodes2 = cEnums.eErrorCodes.SUCCESS;
            try {
                // Only an external-device scan counts as not normal; every other scan type sets
                // IsNormalScan to true.
                this.ScanProgress.IsNormalScan = (RegionCatalog.Settings.oScanSettings.ScanType != cEnums.eScanCategory.External_DeviceScan);

                // The flags are raised before the service wait, so StartScan and
                // StartCompleteScan, which both check IsScanRunning, refuse a second scan while
                // this one is still starting.
                AppHost.IsScanRunning = true;
                AppHost.IsEngineBusy = true;
                AppHost.IsScanStopped = false;
                // Clears the previous scan's state in the history before the engine can report new
                // results.
                RegionCatalog.ScanHistory.ResetScanState();
                this.EnableDisableSSL(false);
                bool flag = App.commandLineArgs.Contains("firstshow");
                bool flag2 = false;
                // flag2 is filled in by WaitForService. When it comes back true, the trial status
                // is refreshed: trial is set whenever the registration status is anything other
                // than Registered.
                if (AppHost.WaitForService(RegionCatalog.ServiceName, 5000, ref flag2)) {
                    // If the service cannot be brought into the required state, the scan request
                    // is never sent and the finish screen ends the attempt.
                    if (!this.RestartServiceIfRequired()) {
                        this.ShowScanFinishScreen();
                        return;
                    }
                    if (flag2) {
                        AppGlobals.Config.UpdateTrailStatus(RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
                    }
                    this.LoadStartUpItems();
                    // Per System.Threading.Timer, ExecuteRefreshAll first runs after 64 ms and
                    // then every 60000 ms on a pool thread. Holding the timer in CleanupTimer
                    // keeps it referenced while the scan runs.
                    this.CleanupTimer = new System.Threading.Timer(this.ExecuteRefreshAll, null, 64, 60000);
                    // Uses whatever scan type the entry point stored in the settings;
                    // StartScanByType and StartFirstScan set QuickScan first.
                    eErrorCodes2 = AppGlobals.Config.RunQuickScan(RegionCatalog.Settings.oScanSettings.ScanType);
                    if (eErrorCodes2 == cEnums.eErrorCodes.SUCCESS) {
                        // This progress message is built locally rather than received from the
                        // engine. It marks the Initialize area as done (100) and the whole scan at
                        // 10, so the progress view moves as soon as the request is accepted.
                        wcfCommunicationProgress = new TotalSecurityEngine.IPC.wcfCommunicationProgress();
                        wcfCommunicationProgress.oScanAreas = cEnums.eScanAreas.Initialize;
                        wcfCommunicationProgress.ScanAreaProgress = 100;
                        wcfCommunicationProgress.TotalScanProgress = 10;
                        wcfCommunicationProgress.CurrentFileName = StringResources.GetString("IDS_INITIAL_SCANSEC");
                        this.DisplayScanItem(wcfCommunicationProgress);
                        wcfCommunicationProgress = null;
                        RegionCatalog.Logger.LogInfo("Successfully Sent QuickScanRunRequest", new object[0]);
                    } else {
                        RegionCatalog.Logger.LogInfo("QuickScanRunRequest : Error {0}", new object[] { eErrorCodes2.ToString() });
                        // A refused request ends the same way as a failed service wait, except
                        // that no stop is sent to the engine.
                        this.ShowScanFinishScreen();
                    }
                } else {
                    RegionCatalog.Logger.LogInfo("Service not Started. Scan Aborted", new object[0]);
                    // Takes the scan write lock, shows the stopped view, tells the engine to stop
                    // and marks the scan stopped before the finish screen appears.
                    this.StopScanLocked(null);
                    this.ShowScanFinishScreen();
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgMainScanner_DoWork|", ex);
                // As on a refused request: the finish screen clears the running flag, so a later
                // scan can start.
                this.ShowScanFinishScreen();
            }
        }

        /// <summary>
        /// Nothing runs on completion. Every early end of the scan is handled inside
        /// RunQuickScanWorker itself.
        /// </summary>
        private void OnQuickScanCompleted(object e, System.ComponentModel.RunWorkerCompletedEventArgs f) {
        }

        private void OnScanWorkerDisposed(object e, EventArgs f) {
        }

        /// <summary>
        /// DeleteInProgress is read by DisplayScanItem, which resets the elapsed time once on the
        /// next progress message and then clears the flag.
        /// </summary>
        private void RunDeleteFilesWorker(object e, DoWorkEventArgs f) {
            try {
                WindowUtils.SetButtonsEnabled(false);
                this.DeleteInProgress = true;
                AppHost.IsEngineBusy = true;
                AppHost.IsScanRunning = true;
                this.itemCount = 0;
                // The progress view is reset to zero with a yellow infection state before
                // CleanInfectedFiles starts, so the clean does not show the scan's figures.
                this.CleanView.PlayStateAnimation(ProtectionEnums.ScanAction.RemoveFiles);
                this.ScanProgress.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionYellow;
                this.ScanProgress.ProgressValueText = 0;
                this.ScanProgress.ProgressValue = 0.0;
                this.ScanProgress.Time_Elapsed = "00:00:00";
                this.ScanProgress.RefreshView();
                this.CleanInfectedFiles(null);
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgDeleteFiles_DoWork|", ex);
            }
        }

        private void OnDeleteFilesCompleted(object e, System.ComponentModel.RunWorkerCompletedEventArgs f) {

        }

        private void OnNotificationWorkerDisposed(object e, EventArgs f) {
        }

        private void RunDeleteOnAccessWorker(object e, DoWorkEventArgs f) {
            try {
                List<cOnAccessInfectedItemData> lstInfectedItem = new List<cOnAccessInfectedItemData>();
                // If no item passes IsSelectedForClean, the engine is never called and the history
                // is not touched.
                if (this.pendingFirewallNotification.lstRealTimeInfectedItems.Where(IsSelectedForClean).Count() > 0) {
                    this.pendingFirewallNotification.lstRealTimeInfectedItems.All(item => {
                        lstInfectedItem.Add(new cOnAccessInfectedItemData { Infectedby = item.Infectedby, FilePath = item.FilePath, FileName = item.FileName });
                        return true;
                    });

                    // History is written only when the engine reports SUCCESS. ToList passes a
                    // separate list, so the Clear in OnDeleteOnAccessDisposed does not empty what
                    // was saved.
                    if (TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS == AppGlobals.Config.RemoveOnAccessInfectedFiles(lstInfectedItem)) {
                        RegionCatalog.ScanHistory.SaveInfectedItems(this.pendingFirewallNotification.lstRealTimeInfectedItems.ToList());
                    }
                }
                lstInfectedItem = null;
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgDeleteOnAccessFiles_DoWork|", ex);
            }
        }

        private void OnDeleteOnAccessCompleted(object e, System.ComponentModel.RunWorkerCompletedEventArgs f) {
        }

        /// <summary>
        /// Runs when the worker is disposed. It resets the pending notification's count and list
        /// whether or not the removal succeeded.
        /// </summary>
        private void OnDeleteOnAccessDisposed(object e, EventArgs f) {
            try {
                this.pendingFirewallNotification.InfectedItem = 0;
                this.pendingFirewallNotification.lstRealTimeInfectedItems.Clear();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgDeleteOnAccessFiles_Disposed|", ex);
            }
        }

        private void RunShowNotificationWorker(object e, DoWorkEventArgs f) {
            try {
                // In silent mode no offer is chosen and the stored history in the registry is left
                // as it is.
                if (AppHost.IsSilentMode()) {
                    return;
                }
                List<NotifiyShown> lstNotifiyShown = new List<NotifiyShown>();
                cNotifyInfo cNotifyInfo = null;
                List<TotalSecurityEngine.Upgrader.Notifier> notifyConfig = null;
                List<int> source = new List<int>();
                TotalSecurityEngine.Upgrader.Notifier upgradeInfo = null;
                try {

                    // If the XML cannot be loaded or gives null, the method returns before the
                    // registry history is read or rewritten.
                    if (!RegionCatalog.Serializer.TryLoadObjectFromXml<cNotifyInfo>(ref cNotifyInfo, AppHost.GetNotifyConfigPath())) {
                        RegionCatalog.Logger.LogInfo("returning from bgShowNotification_DoWork  Deserialize failed", new object[0]);
                        return;
                    }
                    if (cNotifyInfo == null) {
                        RegionCatalog.Logger.LogInfo("returning from bgShowNotification_DoWork  cNotifyConfig is null", new object[0]);
                        return;
                    }
                    // Days since install, rounded to the nearest whole day by Convert.ToInt32
                    // (ties go to even): 2.6 days gives 3. The same value is passed to
                    // IsOfferValidForDevice below.
                    int num = Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetInstallDate()).TotalDays);
                    // Within InitStartDays of install, only registered users go on, and only after
                    // InitRegUserStartDays since registering. After that window, trial users go
                    // on, but registered users still need InitRegUserStartDays. Example with
                    // InitStartDays 7 and InitRegUserStartDays 3: a trial install 5 days old
                    // returns here, while one 10 days old continues.
                    if (num <= cNotifyInfo.InitStartDays) {
                        if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered) {
                            RegionCatalog.Logger.LogInfo("returning from bgShowNotification_DoWork  cNotifyConfig is null", new object[0]);
                            return;
                        }
                        if (Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetRegisterDate()).TotalDays) < cNotifyInfo.InitRegUserStartDays) {
                            RegionCatalog.Logger.LogInfo(("returning from bgShowNotification_DoWork  InitRegUserStartDays not matched and InitStartDays also less current registered days found : " + Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetRegisterDate()).TotalDays).ToString()), new object[0]);
                            return;
                        }
                    } else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetRegisterDate()).TotalDays) < cNotifyInfo.InitRegUserStartDays) {
                        RegionCatalog.Logger.LogInfo(("returning from bgShowNotification_DoWork  InitRegUserStartDays not matched current registered days found : " + Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetRegisterDate()).TotalDays).ToString()), new object[0]);
                        return;
                    }
                    notifyConfig = cNotifyInfo.LsNotifications;
                    // The shown-offer history is a binary-serialized list. A missing value starts
                    // an empty list, and an unreadable one is replaced by an empty list that is
                    // written back at the end of the run.
                    byte[] array = RegionCatalog.GetRegistryValue<byte[]>("ofdata", null);
                    if (array != null) {
                        try {
                            lstNotifiyShown = (List<NotifiyShown>)BinarySerializer.Deserialize(array);
                        } catch (Exception) {
                            lstNotifiyShown = new List<NotifiyShown>();
                        }
                    }
                    // Offers are tried in config order, and the first one that passes every check
                    // is shown. Some checks end the whole search with a break, in which case
                    // nothing is shown this run.
                    foreach (TotalSecurityEngine.Upgrader.Notifier notifier in notifyConfig) {
                        bool flag2 = true;
                        // Offers are matched to their history entry by UpgradeName only.
                        NotifiyShown notifiyShown = lstNotifiyShown.FirstOrDefault((shown => shown.GetNotifier().UpgradeName == notifier.UpgradeName));
                        if (notifiyShown != null) {
                            if (!this.IsOfferValidForDevice(notifier, num)) {
                                flag2 = false;
                            }
                            if (notifiyShown.GetDismissed()) {
                                flag2 = false;
                            }
                            // This branch handles an offer that is still valid, not dismissed and
                            // already installed. The first time, it stamps NextShowDate and shows
                            // nothing this run. Until DelayLoadIfFound hours have passed from that
                            // stamp, it keeps showing nothing. After that, it only skips this
                            // offer. Example with DelayLoadIfFound 24: a stamp 10 hours old gives
                            // 10 < 24, so the search stops.
                            if (flag2 && this.IsNotificationInstalled(notifier)) {
                                if (notifiyShown.GetNextShowDate() == DateTime.MinValue) {
                                    notifiyShown.SetNextShowDate(DateTime.Now);
                                    source.Clear();
                                    break;
                                }
                                if (DateTime.Now.Subtract(notifiyShown.GetNextShowDate()).TotalHours < notifier.DelayLoadIfFound) {
                                    source.Clear();
                                    break;
                                }
                                flag2 = false;
                                continue;
                            }
                            // Hours since last shown, rounded to the nearest hour. The limit comes
                            // from the stored entry's notifier, not from the current config.
                            // Example: RepeatFreqency 48 and last shown 30 hours ago means nothing
                            // is shown this run.
                            int num2 = Convert.ToInt32(DateTime.Now.Subtract(notifiyShown.GetLastShownDate()).TotalHours);
                            if (flag2 && notifiyShown.GetNotifier().RepeatFreqency > num2) {
                                source.Clear();
                                break;
                            }
                            // An offer already shown MaxNoOfImpressions times or more is passed
                            // over, and the search moves on to the next offer.
                            if (flag2 && notifiyShown.GetShownCount() >= notifier.MaxNoOfImpressions) {
                                flag2 = false;
                                source.Add(notifier.OfferId);
                                continue;
                            }
                        } else {
                            // An offer with no history needs only to be valid for the device and
                            // not already installed.
                            if (!this.IsOfferValidForDevice(notifier, num)) {
                                flag2 = false;
                            }
                            if (flag2 && this.IsNotificationInstalled(notifier)) {
                                flag2 = false;
                            }
                        }
                        if (flag2) {
                            // Registration gates the offer by OfferType. Any other type keeps the
                            // result of the checks above.
                            switch (notifier.OfferType) {
                                case TotalSecurityEngine.Upgrader.eNotifyType.ShowAlways:
                                    flag2 = true;
                                    break;
                                case TotalSecurityEngine.Upgrader.eNotifyType.ShowInRegisterOnly:
                                    flag2 = (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered);
                                    break;
                                case TotalSecurityEngine.Upgrader.eNotifyType.ShowInTrialOnly:
                                    flag2 = (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (flag2) {
                            upgradeInfo = notifier;
                            break;
                        }
                    }
                    // The chosen offer's history entry is created with count 1, or has its count
                    // raised by one. The last-shown time is set to now in both cases.
                    if (upgradeInfo != null) {
                        NotifiyShown notifiyShown2 = lstNotifiyShown.FirstOrDefault((shown => shown.GetNotifier().UpgradeName == upgradeInfo.UpgradeName));
                        if (notifiyShown2 == null) {
                            notifiyShown2 = new NotifiyShown();
                            notifiyShown2.SetNotifier(upgradeInfo);
                            notifiyShown2.SetLastShownDate(DateTime.Now);
                            notifiyShown2.SetShownCount(1);
                            lstNotifiyShown.Add(notifiyShown2);
                        } else {
                            notifiyShown2.SetShownCount(notifiyShown2.GetShownCount() + 1);
                            notifiyShown2.SetLastShownDate(DateTime.Now);
                        }
                        RegionCatalog.Logger.LogInfo("Displaying offer : " + upgradeInfo.UpgradeName, new object[0]);
                        // ShowNag opens the offer window, DirectDownload records an accept pixel
                        // and starts the download, and OpenInBrowser records only a pixel here.
                        // Any other display type updates the history but shows nothing.
                        switch (upgradeInfo.NotifierDisplayType) {
                            case eNotifyDisplayType.ShowNag:
                                WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                                LegalDocuments.Notifications.ShowOnlineNotification(upgradeInfo, notifiyShown2);
                                break;
                            case eNotifyDisplayType.DirectDownload:
                                LegalDocuments.Notifications.TrackPixel(upgradeInfo, notifiyShown2, NotificationManager.PixelKind.AcceptPixel);
                                LegalDocuments.Notifications.DownloadNotifier(upgradeInfo, true, true);
                                break;
                            case eNotifyDisplayType.OpenInBrowser:
                                LegalDocuments.Notifications.TrackPixel(upgradeInfo, notifiyShown2, NotificationManager.PixelKind.OpenInBrowser);
                                break;
                            default:
                                break;
                        }
                        RegionCatalog.SetRegistryValue<byte[]>("ofdata", BinarySerializer.Serialize(lstNotifiyShown), RegistryValueKind.Binary);
                    } else {
                        RegionCatalog.Logger.LogInfo("returning from bgShowNotification_DoWork no offer found to display..", new object[0]);
                        // History is saved even when no offer is chosen, so a NextShowDate stamped
                        // in the loop and a history rebuilt from unreadable data persist.
                        RegionCatalog.SetRegistryValue<byte[]>("ofdata", BinarySerializer.Serialize(lstNotifiyShown), RegistryValueKind.Binary);
                    }
                } catch (Exception ex) {
                    RegionCatalog.Logger.LogError("MainWindowViewModel|bgShowNotification_DoWork|bgShowNotification_DoWork|", ex);
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgShowNotification_DoWork|", ex);
            }
        }
        /// <summary>
        /// The result goes into updateResult, which OnAutoUpdateCompleted reads once the worker
        /// ends. None makes that handler do nothing.
        /// </summary>
        private void RunUpdaterWorker(object e, DoWorkEventArgs f) {
            DatabaseUpdateDownloader downloader = null;
            try {
                if (AppHost.IsSilentMode()) {
                    this.updateResult = UpdateStatus.None;
                    return;
                }
                if (!this.IsAllowAutoUpdate(false)) {
                    this.updateResult = UpdateStatus.None;
                    RegionCatalog.Logger.LogInfo("Auto Update Skipped : {0}", new object[] { RegionCatalog.Registration.GetDetails().GetRegStatus().ToString() });
                    return;
                }
                downloader = new DatabaseUpdateDownloader();
                // Download progress reaches this view model through OnUpdateProgressChanged while
                // StartUpdateDownload runs.
                downloader.AddStatusListener(new DatabaseUpdateDownloader.StatusChangedHandler(this.OnUpdateProgressChanged));
                downloader.UpdateArguments = AppHost.ScheduledUpdateArguments;
                this.updateResult = downloader.StartUpdateDownload(false);
                downloader = null;
                RegionCatalog.Logger.LogInfo("Auto Update Database Status : {0}", new object[] { Convert.ToString(this.updateResult) });
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgUpdater_DoWork|", ex);
            } finally {
                downloader = null;
            }
        }

        /// <summary>
        /// Only DBAvailable leads to any action here. If the database was already updated today,
        /// dbavailable is set to 1 and the user is not prompted.
        /// </summary>
        private void OnAutoUpdateCompleted(object e, System.ComponentModel.RunWorkerCompletedEventArgs f) {
            try {
                if (this.updateResult == UpdateStatus.DBAvailable) {
                    if (AppHost.IsSilentMode()) {
                        return;
                    }
                    RegionCatalog.Logger.LogInfo("Auto Update : {0}", new object[] { "Database Available" });
                    if (this.IsDatabaseUpdatedToday()) {
                        RegionCatalog.SetRegistryValue<short>("dbavailable", 1, RegistryValueKind.DWord);
                        return;
                    }
                    RegionCatalog.SetRegistryValue<short>("dbavailable", 0, RegistryValueKind.DWord);
                    // A silent update skips the question and goes straight to the update screen.
                    // Otherwise, a No answer ends here, with dbavailable left at 0.
                    if (!AppHost.IsSilentUpdate) {
                        WindowUtils.ShowMainWindow();
                        // The wording depends on whether a database is already present: found an
                        // update versus needs a download.
                        DialogResult lb = DialogNotifier.ShowDialogPopUp(StringResources.GetString("IDS_APPNAME"), AppHost.IsDatabaseReady() ? StringResources.GetString("IDS_DATABASE_UPDATE_FOUND") : StringResources.GetString("IDS_DOWNLOAD_DATABASE"), MessageButtons.YesNo, false, false);
                        if (DialogResult.No == lb) {
                            return;
                        }
                    }
                    WindowUtils.CloseWindow("MessageDialogWindow");
                    // Opens the update screen and starts the update asynchronously, with the
                    // follow-up scan turned off.
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.CheckForUpdate, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                    this.UpdateViewModel.isCheckRequested = true;
                    this.UpdateViewModel.StartScanAfterUpdate = false;
                    this.UpdateViewModel.StartUpdateAsync(true);
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgMainScanner_RunWorkerCompleted|", ex);
            }
        }

        /// <summary>
        /// A missing or empty registry value gives false, and a value that does not match
        /// MM-dd-yyyy is logged and also gives false. The parsed date is midnight, and TotalDays is
        /// rounded, so 10 hours after that midnight gives 0.42 and counts as today, while 14 hours
        /// gives 0.58, rounds to 1 and does not.
        /// </summary>
        public bool IsDatabaseUpdatedToday() {
            bool result = false;
            try {
                string value = RegionCatalog.GetRegistryValue<string>("protupdatedate", string.Empty);
                if (!string.IsNullOrEmpty(value)) {
                    DateTime minValue = DateTime.ParseExact(value, "MM-dd-yyyy", RegionCatalog.DateCulture);
                    int num = Convert.ToInt32(DateTime.UtcNow.Subtract(minValue).TotalDays);
                    if (num == 0) {
                        result = true;
                    }
                }
                value = string.Empty;
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|IsDatabasAutoUpdate|", ex);
            }
            return result;
        }
        /// <summary>
        /// Has three outcomes: already running (logged only), not enough free space (message and
        /// overview screen, no worker), or a new BackgroundWorker running RunQuickScanWorker. A new
        /// worker is created on every start.
        /// </summary>
        private void StartScan(object e) {
            try {
                if (AppHost.IsScanRunning) {
                    RegionCatalog.Logger.LogInfo("StartScan : {0}", new object[] { "Already Running" });
                } else if (!NativeMethods.HasEnoughFreeSpace("", 750uL)) {
                    // The message box must be raised on the UI dispatcher, because this method can
                    // be called from StartCompleteScan on other threads.
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate {
                        ShowLowDiskSpaceMessage();
                    });
                    this.OnMainWindowEvent(UiEnums.ScanView.OverView, null);
                } else {
                    WindowUtils.SetButtonsEnabled(false);
                    this.AnimateShellTray($"{RegionCatalog.ProductName} - {StringResources.GetString("IDS_NOTIFY_TITLE2")}");
                    this.MainScanWorker = new System.ComponentModel.BackgroundWorker();
                    this.MainScanWorker.WorkerSupportsCancellation = true;
                    this.MainScanWorker.DoWork += this.RunQuickScanWorker;
                    this.MainScanWorker.RunWorkerCompleted += this.OnQuickScanCompleted;
                    this.MainScanWorker.Disposed += this.OnScanWorkerDisposed;
                    this.MainScanWorker.RunWorkerAsync();
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StartScan|", ex);
            }
        }

        private void StopScan(object e) {
            try {
                AppGlobals.Config.ResumeScan();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StopScan|", ex);
            }
        }

        /// <summary>
        /// The stopped view is shown before the engine is told to stop. IsScanStopped is set only
        /// if StopScan returns without throwing. The finally block releases the write lock even
        /// when either call fails.
        /// </summary>
        private void StopScanLocked(object e) {
            try {
                scanStateLock.EnterWriteLock();
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, delegate {
                    this.ShowScanStopped();
                });
                AppGlobals.Config.StopScan();
                AppHost.IsScanStopped = true;
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StopScan|", ex);
            }
            finally {
                EnumIterators.ReleaseWriteLockIfHeld(scanStateLock);
            }
        }

        /// <summary>
        /// Like the pause and resume helpers below it, this forwards a single call to
        /// AppGlobals.Config and logs any exception instead of raising it to the command.
        /// </summary>
        private void StopCleaning() {
            try {
                AppGlobals.Config.StopCleaning();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StopCleaning|", ex);
            }
        }

        private void PauseScan() {
            try {
                AppGlobals.Config.PauseCleaning();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|PauseScan|", ex);
            }
        }

        private void ResumeScan() {
            try {
                AppGlobals.Config.ResumeCleaning();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|PauseScan|", ex);
            }
        }

        private void ContinueScanCommand(object e) {
            try {
                AppGlobals.Config.PauseScan();
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|PauseScan|", ex);
            }
        }

        /// <summary>
        /// The argument is ignored and the scan type is always set to QuickScan. Without a ready
        /// database, the update screen opens instead, with true passed only for registered users.
        /// </summary>
        public void StartScanByType(object e) {
            try {
                RegionCatalog.Settings.oScanSettings.ScanType = cEnums.eScanCategory.QuickScan;
                if (!AppHost.IsDatabaseReady()) {
                    object isFirstRegister = false;
                    if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered) {
                        isFirstRegister = true;
                    }
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, isFirstRegister, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                } else {
                    RegionCatalog.Settings.oScanSettings.ScanType = cEnums.eScanCategory.QuickScan;
                    this.OnMainWindowEvent(UiEnums.ScanView.QuickScan, null);
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("ScanTypeViewModel|StartScan|", ex);
            }
        }

        /// <summary>
        /// Keeps the scan type already in the settings. When the database is not ready, the update
        /// screen always gets true, whatever the registration state.
        /// </summary>
        private void ReScanByType(object e) {
            try {
                cEnums.eScanCategory scanType = RegionCatalog.Settings.oScanSettings.ScanType;
                if (!AppHost.IsDatabaseReady()) {
                    object isFirstRegister = true;
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, isFirstRegister, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                } else {
                    this.OnMainWindowEvent(UiEnums.ScanView.QuickScan, null);
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("ScanTypeViewModel|ReScan|", ex);
            }
        }


        /// <summary>
        /// Does nothing if a scan is running or the app is in silent mode. Otherwise, the progress
        /// reset is done on the dispatcher before StartScan, which checks IsScanRunning again.
        /// </summary>
        public void StartCompleteScan(object e) {
            try {
                if (AppHost.IsScanRunning) {
                    RegionCatalog.Logger.LogInfo("StartQuickScan : {0}", new object[] { "Already Running" });
                } else if (!AppHost.IsSilentMode()) {
                    if (!AppHost.IsDatabaseReady()) {
                        object flag = true;
                        this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, flag, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                    } else {
                        this.BeforeScanPreparation();
                        DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate {
                            this.ResetScanProgress();
                        });
                        this.CleanView.PlayStateAnimation(ProtectionEnums.ScanAction.Scan);
                        this.StartScan(null);
                    }
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|StartCompleteScan|", new object[0]), ex);
            }
        }

        /// <summary>
        /// Switches to the scan screen before StartCompleteScan, so the progress reset and
        /// animation happen on the screen that shows them.
        /// </summary>
        public void StartFirstScan(object e) {
            try {
                RegionCatalog.Settings.oScanSettings.ScanType = cEnums.eScanCategory.QuickScan;
                if (!AppHost.IsDatabaseReady()) {
                    object flag = true;
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, flag, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                } else {
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Scan, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                    this.StartCompleteScan(null);
                }
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|StartFirstScan|", new object[0]), ex);
            }
        }

        /// <summary>
        /// Unlike the scan entry points, this passes null as the update screen's argument.
        /// </summary>
        public void StartUpdateOnly(object e) {
            try {
                this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Update, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|StartFirstScan|", new object[0]), ex);
            }
        }
        /// <summary>
        /// All fields are set inside one dispatcher call, and RefreshView at the end publishes them
        /// together. Each call first resets the phase label to the generic scan text.
        /// </summary>
        private void DisplayScanItem(TotalSecurityEngine.IPC.wcfCommunicationProgress e) {
            try {
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, delegate {
                    this.ScanProgress.TotalProgressValue = e.TotalScanProgress;
                    this.ScanProgress.strCurrentScanPhase = StringResources.GetString("IDS_SCAN");
                    this.ScanProgress.ScanProgressValue = e.ScanAreaProgress;
                    // The engine's message carries the scanned count only; the infected, PUP and
                    // cookie counts, the total and the elapsed time keep the values set elsewhere.
                    this.ScanProgress.ScannedCount = (int)e.TotalFilesCount;
                    // Messages starting with "Started " are phase markers, not paths. Only real
                    // paths reach CurrentScanningFile, reduced to their file name.
                    if (!string.IsNullOrEmpty(e.CurrentFileName) && !e.CurrentFileName.StartsWith("Started ")) {
                        this.ScanProgress.CurrentScanningFile = Path.GetFileName(e.CurrentFileName);
                    }
                    // Known markers replace the generic phase label with the memory, quarantine or
                    // registry label followed by the scan text. Unknown markers keep the generic
                    // label.
                    string currentFileName = e.CurrentFileName;
                    if (!string.IsNullOrEmpty(currentFileName)) {
                        if (currentFileName.StartsWith("Started Memory ")) {
                            this.ScanProgress.strCurrentScanPhase = $"{StringResources.GetString("IDS_MEMORY")} {StringResources.GetString("IDS_SCAN")}";
                        } else if (currentFileName.StartsWith("Started Quarantine ")) {
                            this.ScanProgress.strCurrentScanPhase = $"{StringResources.GetString("IDS_QUARANTINE_FILE")} {StringResources.GetString("IDS_SCAN")}";
                        } else if (currentFileName.StartsWith("Started Registry ")) {
                            this.ScanProgress.strCurrentScanPhase = $"{StringResources.GetString("IDS_REGISTRY")} {StringResources.GetString("IDS_SCAN")}";
                        }
                    }
                    if (this.DeleteInProgress) {
                        this.ScanProgress.Time_Elapsed = "00:00:00";
                        this.DeleteInProgress = false;
                    }
                    // RemainingValue goes down by ScannedCount on every call and never below zero.
                    // Example: 5000 remaining and 1200 scanned gives 3800; a later call reporting
                    // 4000 gives 0.
                    if (this.ScanProgress.RemainingValue - this.ScanProgress.ScannedCount <= 0) {
                        this.ScanProgress.RemainingValue = 0;
                    } else {
                        this.ScanProgress.RemainingValue -= this.ScanProgress.ScannedCount;
                    }
                    // A popup appears only while items remain, the infected count has risen since
                    // the last popup, and at least 1000 items are counted. Example: OldStatus 0,
                    // InfectedItem 2, TotalValues 1500 and Remaining 300 shows the plural message
                    // and sets OldStatus to 2, so the same count does not prompt again.
                    if (this.ScanProgress.RemainingValue > 0 && this.ScanProgress.InfectedItem > this.ScanProgress.OldStatus && this.ScanProgress.TotalValues >= 1000) {
                        WindowUtils.ShowMainWindow();
                        DialogNotifier.ShowDialog(StringResources.GetString("IDS_APPNAME"), (this.ScanProgress.InfectedItem == 1) ? $"{this.ScanProgress.InfectedItem} {StringResources.GetString("IDS_1INFECTEDIN")} {this.ScanProgress.TotalValues} {StringResources.GetString("IDS_ITEMS")} {StringResources.GetString("IDS_FOUND_MESSAGE_AND")} {this.ScanProgress.RemainingValue} {StringResources.GetString("IDS_ITEMSAREREMAINING")}" : $"{this.ScanProgress.InfectedItem} {StringResources.GetString("IDS_INFECTEDIN")} {this.ScanProgress.TotalValues} {StringResources.GetString("IDS_ITEMS")} {StringResources.GetString("IDS_FOUND_MESSAGE_AND")} {this.ScanProgress.RemainingValue} {StringResources.GetString("IDS_ITEMSAREREMAINING")}", MessageButtons.OK, false, false);
                        this.ScanProgress.OldStatus = this.ScanProgress.InfectedItem;
                    }
                    // Cookies are counted within InfectedItem, so viruses are the rest. Example:
                    // InfectedItem 7 with CookiesValue 3 shows 4 viruses and 3 cookies.
                    this.ScanProgress.CookiesFound.Count = this.ScanProgress.CookiesValue;
                    this.ScanProgress.VirusesFound.Count = this.ScanProgress.InfectedItem - this.ScanProgress.CookiesValue;
                    this.ScanProgress.PupsFound.Count = this.ScanProgress.PUPItem;
                    this.ScanProgress.RefreshView();
                });
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oMainScanner_DisplayScanItem|", ex);
            }
        }

        /// <summary>
        /// The status text is set on the UI dispatcher, because the caller may be on another
        /// thread.
        /// </summary>
        private void DisplayVirusFound(string e) {
            try {
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, delegate {
                    this.ScanProgress.InfectionStatus = e;
                });
            } catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oVirus_DisplayFound|", ex);
            }
        }

        /// <summary>
        /// Returns the helper's string for mvein and F. The two out values it also produces are
        /// discarded.
        /// </summary>
        public string LookupThreatName(string mvein, bool F)
        {
            int index = -1;
            bool pu;
            return RegionCatalog.Helper.FormatDateAge(mvein, F, out pu, out index);
        }
    }
}
