/*
 * Runs a virus-database update from a WPF view and mirrors its progress in bindable properties.
 * The constructor registers OnUpdateStatus with a single downloader and starts a check at once.
 * StartUpdateAsync resets the UI on the dispatcher, builds a fresh BackgroundWorker and runs it;
 * DoWork starts the download, and the downloader reports phases back through OnUpdateStatus, which
 * maps each phase onto the stage statuses, captions and progress. The isAborted flag is shared by
 * the cancel command, the error phases and OnUpdateStatus. When the worker finishes, success
 * closes the initial update window, and any other outcome shuts the application down.
 */
namespace TotalSecurity.Views
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using TotalSecurityEngine.Base;

    public sealed partial class UpdaterViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>
        /// Replaced by ResetAsync before every run, so each run uses a new worker; it stays null
        /// until PrepareUpdate has run once.
        /// </summary>
        private BackgroundWorker updateWorker;
        /// <summary>
        /// One downloader serves every run; its status listener is added once, in the constructor.
        /// </summary>
        private DatabaseUpdateDownloader downloader;
        /// <summary>
        /// Keeps the UpdateStart view change to at most once per run; PrepareUpdate clears it.
        /// </summary>
        public bool updateStartRaised;
        public bool updateStopRaised;
        /// <summary>
        /// Once true, OnUpdateStatus drops every later report until PrepareUpdate clears it. It is
        /// set by CancelClicked and by the UpdateAborted and ConnectionError phases.
        /// </summary>
        public bool isAborted;
        /// <summary>
        /// Holds the last phase OnUpdateStatus processed; CancelClicked reads it to decide whether
        /// the download can still be aborted.
        /// </summary>
        private TotalSecurityEngine.Base.cEnumsAll.InstallPhase databaseUpdateStatus;
        private TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus downloadUiStatus;
        /// <summary>
        /// Complete here is what bgUpdator_RunWorkerCompleted treats as a successful run.
        /// </summary>
        private TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus installUiStatus;
        private string updateStatusIU;
        private string updateStatusDU;
        private string updateStatusCFU;
        public bool startRequested;
        private string title;
        private string updateCountText;
        private string progressText;
        private string downloadingText;
        private string minimize;
        private string cancel;
        private double minProgressValue;
        private double maxProgressValue;
        private double progressValue;
        private string downloadProgress;
        private bool isIndeterminate;
        private bool showCancelButton;
        private bool showCheckForUpdateButton;
        private System.Collections.ObjectModel.ObservableCollection<OperationStatus> items;
        private bool startScanAfterUpdate;
        private bool showProtectedScreen;
        private string databaseTitle;
        /// <summary>
        /// Chooses manual rather than scheduled update arguments in bgUpdator_DoWork; no method in
        /// this class sets it back to false.
        /// </summary>
        public bool checkForUpdateRequested;
        /// <summary>
        /// Suppresses the error popup in bgUpdator_RunWorkerCompleted when the user chose to
        /// cancel.
        /// </summary>
        private bool cancelledByUser;

        public UpdaterViewModel()
        {
            try
            {
                this.Title = StringResources.GetString("IDS_UPDATER_TITLE");
                this.Cancel = StringResources.GetString("IDS_CANCEL");
                this.Minimize = StringResources.GetString("IDS_MINIMIZE");
                this.UpdateCountText = "";
                this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT");
                this.downloader = new DatabaseUpdateDownloader();
                // The listener must be attached before CheckforUpdate below, because that call
                // starts the worker, and the downloader reports phases straight into
                // OnUpdateStatus.
                this.downloader.AddStatusListener(new DatabaseUpdateDownloader.StatusChangedHandler(this.OnUpdateStatus));
                // Both stages start as Pending, with the cancel button shown and the check button
                // hidden.
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(this.ResetStatus));
                // The check starts during construction; if anything above throws, the error is
                // logged and no update is started.
                this.CheckforUpdate(null);
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|UpdatorViewModel|", exception);
            }
        }

        /// <summary>
        /// Set from every report that gets past the isAborted check, including phases that have no
        /// case in the switch.
        /// </summary>
        public TotalSecurityEngine.Base.cEnumsAll.InstallPhase oDatabaseUpdateStatus
        {
            get
            {
                return this.databaseUpdateStatus;
            }
            set
            {
                this.databaseUpdateStatus = value;
                base.OnPropertyChanged("oDatabaseUpdateStatus");
            }
        }

        public TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus oDatabaseUpdateUIStatusDU
        {
            get
            {
                return this.downloadUiStatus;
            }
            set
            {
                this.downloadUiStatus = value;
                base.OnPropertyChanged("oDatabaseUpdateUIStatusDU");
            }
        }

        public TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus oDatabaseUpdateUIStatusIU
        {
            get
            {
                return this.installUiStatus;
            }
            set
            {
                this.installUiStatus = value;
                base.OnPropertyChanged("oDatabaseUpdateUIStatusIU");
            }
        }

        public string UpdateStatusIU
        {
            get
            {
                return this.updateStatusIU;
            }
            set
            {
                this.updateStatusIU = value;
                base.OnPropertyChanged("UpdateStatusIU");
            }
        }

        public string UpdateStatusDU
        {
            get
            {
                return this.updateStatusDU;
            }
            set
            {
                this.updateStatusDU = value;
                base.OnPropertyChanged("UpdateStatusDU");
            }
        }

        public string UpdateStatusCFU
        {
            get
            {
                return this.updateStatusCFU;
            }
            set
            {
                this.updateStatusCFU = value;
                base.OnPropertyChanged("UpdateStatusCFU");
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                base.OnPropertyChanged("Title");
            }
        }

        public string UpdateCountText
        {
            get
            {
                return this.updateCountText;
            }
            set
            {
                this.updateCountText = value;
                base.OnPropertyChanged("UpdateCountText");
            }
        }

        public string ProgressText
        {
            get
            {
                return this.progressText;
            }
            set
            {
                this.progressText = value;
                base.OnPropertyChanged("ProgressText");
            }
        }

        public string DownloadingText
        {
            get
            {
                return this.downloadingText;
            }
            set
            {
                this.downloadingText = value;
                base.OnPropertyChanged("DownloadingText");
            }
        }

        public string Minimize
        {
            get
            {
                return this.minimize;
            }
            set
            {
                this.minimize = value;
                base.OnPropertyChanged("Minimize");
            }
        }

        public string Cancel
        {
            get
            {
                return this.cancel;
            }
            set
            {
                this.cancel = value;
                base.OnPropertyChanged("Cancel");
            }
        }

        /// <summary>
        /// MinProgressValue, MaxProgressValue and ProgressValue form a 0 to 100 scale set by
        /// PrepareUpdate; StartInstalling sets it to the full 100.
        /// </summary>
        public double MinProgressValue
        {
            get
            {
                return this.minProgressValue;
            }
            set
            {
                this.minProgressValue = value;
                base.OnPropertyChanged("MinProgressValue");
            }
        }

        public double MaxProgressValue
        {
            get
            {
                return this.maxProgressValue;
            }
            set
            {
                this.maxProgressValue = value;
                base.OnPropertyChanged("MaxProgressValue");
            }
        }

        public double ProgressValue
        {
            get
            {
                return this.progressValue;
            }
            set
            {
                this.progressValue = value;
                base.OnPropertyChanged("ProgressValue");
            }
        }

        public string DownloadProgress
        {
            get
            {
                return this.downloadProgress;
            }
            set
            {
                this.downloadProgress = value;
                base.OnPropertyChanged("DownloadProgress");
            }
        }

        /// <summary>
        /// Set to true by PrepareUpdate and SetIndeterminate; no method in this class sets it back
        /// to false.
        /// </summary>
        public bool bIsIndeterminate
        {
            get
            {
                return this.isIndeterminate;
            }
            set
            {
                this.isIndeterminate = value;
                base.OnPropertyChanged("bIsIndeterminate");
            }
        }

        public bool ShowCanCelButton
        {
            get
            {
                return this.showCancelButton;
            }
            set
            {
                this.showCancelButton = value;
                base.OnPropertyChanged("ShowCanCelButton");
            }
        }

        public bool ShowCheckForUpdateButton
        {
            get
            {
                return this.showCheckForUpdateButton;
            }
            set
            {
                this.showCheckForUpdateButton = value;
                base.OnPropertyChanged("ShowCheckForUpdateButton");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<OperationStatus> lstItems
        {
            get
            {
                return this.items;
            }
            set
            {
                this.items = value;
                base.OnPropertyChanged("lstItems");
            }
        }

        public bool StartScanAfterUpdate
        {
            get
            {
                return this.startScanAfterUpdate;
            }
            set
            {
                this.startScanAfterUpdate = value;
            }
        }

        public bool ShowProtectedScreen
        {
            get
            {
                return this.showProtectedScreen;
            }
            set
            {
                this.showProtectedScreen = value;
                base.OnPropertyChanged("ShowProtectedScreen");
            }
        }

        public string sDatabaseTitle
        {
            get
            {
                return this.databaseTitle;
            }
            set
            {
                this.databaseTitle = value;
                base.OnPropertyChanged("sDatabaseTitle");
            }
        }

        /// <summary>
        /// Runs the same CancelClicked as CancelCommand, but with no can-execute predicate, so it
        /// is always enabled.
        /// </summary>
        public ICommand StopScanCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(this.CancelClicked));
            }
        }

        /// <summary>
        /// Every read of this property builds a new DelegateCommand that wraps CheckforUpdate.
        /// </summary>
        public ICommand CheckforUpdateCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(this.CheckforUpdate));
            }
        }

        /// <summary>
        /// Called by the downloader and also directly from bgUpdator_DoWork on the worker thread.
        /// Property setters run on the calling thread, while the UpdateContext callbacks are sent
        /// to the UI dispatcher. Any exception is logged and the report is dropped.
        /// </summary>
        private void OnUpdateStatus(OperationStatus report)
        {
            // Packs the report and this view model together, so the parameterless callbacks sent
            // to the dispatcher can reach both.
            UpdateContext context = new UpdateContext();
            context.Report = report;
            context.Owner = this;
            try
            {
                // Reports that arrive after a cancel or an abort are ignored, so a late
                // StartInstalling, for example, cannot reopen a stage the user has already
                // cancelled.
                if (this.isAborted)
                {
                    return;
                }
                this.oDatabaseUpdateStatus = context.Report.GetKind();
                switch (context.Report.GetKind())
                {
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.Error:
                    {
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(this.ResetProgress));
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.Initialize:
                    {
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnInitialize));
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.NoUpdateAvailable:
                    {
                        // Marks both stages Complete, which bgUpdator_RunWorkerCompleted later
                        // counts as success, and records today's UTC date as protupdatedate in
                        // month-day-year form.
                        this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ALREADY");
                        this.ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.NoUpdateAvailable);
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnNoUpdateAvailable));
                        RegionCatalog.SetRegistryValue<string>("protupdatedate", System.DateTime.UtcNow.ToString("MM-dd-yyyy"), RegistryValueKind.String);
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartDownloading:
                    {
                        if (!this.isAborted)
                        {
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT_DNLD");
                            this.ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartDownloading);
                            // A download can report StartDownloading more than once, but
                            // UpdateStart is raised only on the first report of each run.
                            if (!this.updateStartRaised)
                            {
                                base.ChangeView(UiEnums.UiCommand.UpdateStart, null);
                                this.updateStartRaised = true;
                            }
                            this.oDatabaseUpdateUIStatusDU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Initialize;
                            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnStartDownloading));
                        }
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartInstalling:
                    {
                        this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT_INS");
                        // Installing means the download has finished, so the progress bar is
                        // filled to its maximum of 100.
                        this.ProgressValue = 100.0;
                        this.ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartInstalling);
                        if (!this.updateStopRaised)
                        {
                            base.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                            this.updateStopRaised = true;
                        }
                        this.oDatabaseUpdateUIStatusIU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Initialize;
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnStartInstalling));
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.UpdateCompleted:
                    {
                        this.UpdateStatusIU = StringResources.GetString("IDS_COMPLETED");
                        this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_INSTALLED");
                        // Both Security Center flags are set to 1 before the engine service is
                        // restarted.
                        AppHost.SecurityCenterClient.SetWSCStatus(SecurityCenter.SecurityCenterFlag.AntiSpyware, 1);
                        AppHost.SecurityCenterClient.SetWSCStatus(SecurityCenter.SecurityCenterFlag.AntiVirus, 1);
                        RegionCatalog.Logger.LogInfo("Db Update Completed", new object[0]);
                        // The service is told to reload only if isfirstshow reads 0. The value is
                        // then written as 0 every time, so every later completion also sends the
                        // reload notice.
                        if (RegionCatalog.GetRegistryValue<short>("isfirstshow", 0) == 0)
                        {
                            AppHost.NotifyStatusToService();
                            RegionCatalog.Logger.LogInfo("Engine reload request", new object[0]);
                        }
                        RegionCatalog.SetRegistryValue<short>("isfirstshow", 0, RegistryValueKind.DWord);
                        // Stops the service, waits 2.5 seconds, then starts it again; this blocks
                        // the thread that delivered the report for that whole time.
                        AppHost.StopService(RegionCatalog.ServiceName);
                        Thread.Sleep(2500);
                        AppHost.StartService(RegionCatalog.ServiceName, 10000, true);
                        RegionCatalog.SetRegistryValue<string>("protupdatedate", System.DateTime.UtcNow.ToString("MM-dd-yyyy"), RegistryValueKind.String);
                        this.oDatabaseUpdateUIStatusIU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete;
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnUpdateCompleted));
                        this.ShowCanCelButton = false;
                        // Passes true while the product is not Registered, and false once it is.
                        AppGlobals.Config.UpdateTrailStatus(RegionCatalog.Registration.GetDetails().GetRegStatus() != TotalSecurityEngine.Base.eRegStats.Registered);
                        AppGlobals.Config.UpdateDatabase();
                        // Only registered installs that have on-access scanning off get it
                        // switched on, and the switch is made on the UI thread through the main
                        // window's settings.
                        if ((RegionCatalog.Registration.GetDetails().GetRegStatus() == TotalSecurityEngine.Base.eRegStats.Registered) && !RegionCatalog.Settings.OnAccessOn)
                        {
                            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(EnableOnAccess));
                        }
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.UpdateAborted:
                    {
                        // Waits one second before the abort is shown, and raises UpdateStop
                        // without the updateStopRaised check used by StartInstalling.
                        Thread.Sleep(1000);
                        this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                        this.ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.UpdateAborted);
                        base.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                        // From here on, further reports are ignored; the run counts as failed,
                        // because install status never becomes Complete.
                        this.isAborted = true;
                        this.ShowCanCelButton = false;
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnUpdateAborted));
                        break;
                    }
                    case TotalSecurityEngine.Base.cEnumsAll.InstallPhase.ConnectionError:
                    {
                        // Handled like UpdateAborted but without the delay. bgUpdator_DoWork also
                        // reaches this case directly when no internet connection is available.
                        this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                        this.ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.ConnectionError);
                        base.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                        this.isAborted = true;
                        this.ShowCanCelButton = false;
                        RegionCatalog.Logger.LogInfo("oDownloadPgrogress | Database Connection {0}", new object[] { "Error" });
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.OnConnectionError));
                        break;
                    }
                }
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|oDownloadPgrogress|", exception);
            }
        }

        /// <summary>
        /// Sets the stage statuses and captions for a phase. For any phase other than
        /// NoUpdateAvailable, StartDownloading or StartInstalling, only stages not yet Complete
        /// become Abort, with a caption whose resource key is the phase's description. Example: on
        /// ConnectionError after the download stage is Complete, the download stage stays Complete
        /// and only the install stage turns to Abort.
        /// </summary>
        private void ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase Status)
        {
            try
            {
                if (Status == TotalSecurityEngine.Base.cEnumsAll.InstallPhase.NoUpdateAvailable)
                {
                    this.oDatabaseUpdateUIStatusDU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete;
                    this.oDatabaseUpdateUIStatusIU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete;
                    // One resource string is written to all three captions.
                    this.UpdateStatusDU = this.UpdateStatusCFU = this.UpdateStatusIU = StringResources.GetString("IDS_UP_TO_DATE");
                }
                else if (Status == TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartDownloading)
                {
                    // The download starting means the stage before it has finished; the download
                    // and install captions are left unchanged.
                    this.UpdateStatusCFU = StringResources.GetString("IDS_COMPLETED");
                }
                else if (Status == TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartInstalling)
                {
                    this.oDatabaseUpdateUIStatusDU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete;
                    this.UpdateStatusDU = this.UpdateStatusCFU = StringResources.GetString("IDS_COMPLETED");
                }
                else
                {
                    if (this.oDatabaseUpdateUIStatusDU != TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete)
                    {
                        this.oDatabaseUpdateUIStatusDU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Abort;
                        this.UpdateStatusDU = StringResources.GetString(EnumHelper.GetDescription(Status));
                    }
                    if (this.oDatabaseUpdateUIStatusIU != TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete)
                    {
                        this.oDatabaseUpdateUIStatusIU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Abort;
                        this.UpdateStatusIU = StringResources.GetString(EnumHelper.GetDescription(Status));
                    }
                }
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|ChangeStatusUpdator|", exception);
            }
        }

        public ICommand MinimizeCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(this.MinimizeClicked), new System.Predicate<object>(this.MinCanExecute));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(this.CancelClicked), new System.Predicate<object>(this.CancelCanExecute));
            }
        }

        private void MinimizeClicked(object parameter)
        {
            try
            {
                // Relies on the main window's DataContext being a MainWindowViewModel; any other
                // type makes the cast throw, and the error is logged.
                MainWindowViewModel viewModel = (MainWindowViewModel) App.mainWindow.DataContext;
                viewModel.MinimizeToTray(true);
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|MinimizeClicked|", exception);
            }
        }

        private void CancelClicked(object parameter)
        {
            try
            {
                // Nothing changes unless the user answers Yes.
                if (DialogNotifier.ShowDialogPopUp(StringResources.GetString("IDS_ABORT_UPDATER"), StringResources.GetString("IDS_ABORT_UPDATER_DES"), MessageButtons.YesNo, false, false) == DialogResult.Yes)
                {
                    WindowUtils.SetButtonsEnabled(true);
                    this.cancelledByUser = true;
                    // During installation the downloader is not aborted and isAborted stays false,
                    // so installation carries on and its reports are still processed; only the
                    // button and running flags are reset.
                    if (this.oDatabaseUpdateStatus != TotalSecurityEngine.Base.cEnumsAll.InstallPhase.StartInstalling)
                    {
                        this.downloader.SetAborted(true);
                        this.isAborted = true;
                        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(this.OnUpdateCancelled));
                    }
                    AppHost.IsUpdateRunning = false;
                }
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|CancelClicked|", exception);
            }
        }

        /// <summary>
        /// PrepareUpdate must run first, because it calls ResetAsync, which creates the
        /// updateWorker that RunWorkerAsync uses here.
        /// </summary>
        internal void StartUpdateAsync(bool QuickUpdate)
        {
            try
            {
                this.startRequested = QuickUpdate;
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(this.PrepareUpdate));
                this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT");
                this.updateWorker.RunWorkerAsync();
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|StartUpdateAsync|", exception);
            }
        }

        /// <summary>
        /// Used both by the constructor and by CheckforUpdateCommand; it marks the run as manual
        /// before starting it.
        /// </summary>
        private void CheckforUpdate(object parameter)
        {
            try
            {
                this.checkForUpdateRequested = true;
                this.StartUpdateAsync(true);
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|CheckforUpdate|", exception);
            }
        }

        /// <summary>
        /// Unhooks and disposes the old worker so its handlers cannot fire for a new run, then
        /// wires up a fresh one.
        /// </summary>
        private void ResetAsync()
        {
            try
            {
                if (this.updateWorker != null)
                {
                    this.updateWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.bgUpdator_DoWork);
                    this.updateWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgUpdator_RunWorkerCompleted);
                    this.updateWorker.Dispose();
                    this.updateWorker = null;
                }
                this.updateWorker = new BackgroundWorker();
                this.updateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgUpdator_DoWork);
                this.updateWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgUpdator_RunWorkerCompleted);
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|ResetAsync|", exception);
            }
        }

        /// <summary>
        /// Runs on the worker thread and sets the running flags before doing anything else. Every
        /// exit path still leads to bgUpdator_RunWorkerCompleted, where the result of the run is
        /// judged.
        /// </summary>
        private void bgUpdator_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            OperationStatus status;
            try
            {
                AppHost.IsUpdateRunning = true;
                AppHost.IsDatabaseUpdating = true;
                WindowUtils.SetButtonsEnabled(false);
                // With no internet, a ConnectionError report goes straight through OnUpdateStatus,
                // which marks the run aborted; the install stage is left not Complete, so the
                // completion handler takes the shutdown path.
                if (!SizeFormatter.IsInternetAvailable())
                {
                    status = new OperationStatus();
                    status.SetKind(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.ConnectionError);
                    this.OnUpdateStatus(status);
                    return;
                }
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(this.SetIndeterminate));
                if (this.checkForUpdateRequested)
                {
                    this.downloader.UpdateArguments = AppHost.ManualUpdateArguments;
                }
                else
                {
                    this.downloader.UpdateArguments = AppHost.ScheduledUpdateArguments;
                }
                // Any running avupdate process is ended before a new download starts.
                if (System.IO.File.Exists(System.IO.Path.Combine(RegionCatalog.GetInstallPath(), "avupdate.exe")))
                {
                    ScanUtils.KillProcessesByName("avupdate");
                    this.downloader.StartUpdateDownload(false);
                }
                else
                {
                    // Shows the main window and marks the stages aborted, but it sends no report
                    // through OnUpdateStatus, so neither isAborted nor the title changes.
                    WindowUtils.ShowMainWindow();
                    RegionCatalog.Logger.LogInfo("Database error : {0}", new object[] { "avupdate.exe not found" });
                    this.ChangeStatusUpdator(TotalSecurityEngine.Base.cEnumsAll.InstallPhase.UpdateAborted);
                }
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("IntialUpdateViewModel|bgUpdator_DoWork|", exception);
            }
        }

        /// <summary>
        /// The run counts as a success only when the install status is Complete. That happens after
        /// UpdateCompleted, and also after NoUpdateAvailable, because ChangeStatusUpdator marks
        /// both stages Complete in that case.
        /// </summary>
        private void bgUpdator_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                AppHost.IsDatabaseUpdating = false;
                if (this.oDatabaseUpdateUIStatusIU == TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete)
                {
                    RegionCatalog.SetRegistryValue<int>("isdbdownloaded", 1, RegistryValueKind.DWord);
                }
                // isdbdownloaded is written only on success, but dbavailable is reset to 0 after
                // every run.
                RegionCatalog.SetRegistryValue<short>("dbavailable", 0, RegistryValueKind.DWord);
                AppHost.IsUpdateRunning = false;
                WindowUtils.SetButtonsEnabled(true);
                if (System.IO.File.Exists(System.IO.Path.Combine(RegionCatalog.GetInstallPath(), "avupdate.exe")))
                {
                    ScanUtils.KillProcessesByName("avupdate");
                }
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(this.ShowCheckButton));
                if (this.oDatabaseUpdateUIStatusIU == TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete)
                {
                    WindowUtils.CloseWindow("IntialUpdate");
                }
                else
                {
                    // A user cancel leaves the install status not Complete, so the application
                    // still exits here, just without the error popup.
                    if (!this.cancelledByUser)
                    {
                        DialogNotifier.ShowDialogPopUp(RegionCatalog.GetProductName(), StringResources.GetString("IDS_DECTECTION_UPDATE_ERROR"), MessageButtons.OK, false, false);
                    }
                    ScanUtils.KillProcessesByName("avupdate");
                    // Ends the updater and service processes, then shuts down WPF and exits the
                    // process with code 0.
                    ScanUtils.KillProcessesByName(RegionCatalog.ServiceName);
                    System.Windows.Application.Current.Shutdown(0);
                    Environment.Exit(0);
                }
            }
            catch (System.Exception exception)
            {
                RegionCatalog.Logger.LogError("InitialUpdateViewModel|bgUpdator_RunWorkerCompleted|", exception);
            }
        }

        /// <summary>
        /// Sets the state the view starts in; it is called only from the constructor, through the
        /// dispatcher.
        /// </summary>
        private void ResetStatus()
        {
            this.oDatabaseUpdateUIStatusDU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Pending;
            this.oDatabaseUpdateUIStatusIU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Pending;
            this.ShowCanCelButton = true;
            this.ShowCheckForUpdateButton = false;
            this.StartScanAfterUpdate = false;
            this.ShowProtectedScreen = false;
        }

        private void ResetProgress()
        {
            this.ProgressValue = 0.0;
        }

        private static void EnableOnAccess()
        {
            // The setting is written only when it is currently off.
            if (!((MainWindowViewModel) App.mainWindow.DataContext).AccessSettings.IsAllowOnAccess)
            {
                ((MainWindowViewModel) App.mainWindow.DataContext).AccessSettings.IsAllowOnAccess = true;
            }
        }

        /// <summary>
        /// Both the minimize and cancel commands depend on the base CanExecute flag.
        /// </summary>
        private bool MinCanExecute(object parameter)
        {
            return base.CanExecute;
        }

        private bool CancelCanExecute(object parameter)
        {
            return base.CanExecute;
        }

        private void OnUpdateCancelled()
        {
            this.ShowCheckForUpdateButton = true;
            this.ShowCanCelButton = false;
            // A stage that has already finished stays Complete; any other stage becomes Abort.
            this.oDatabaseUpdateUIStatusDU = (this.oDatabaseUpdateUIStatusDU == TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete) ? TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete : TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Abort;
            this.oDatabaseUpdateUIStatusIU = (this.oDatabaseUpdateUIStatusIU == TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete) ? TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Complete : TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Abort;
        }

        /// <summary>
        /// Resets the guards for each run and clears isAborted, so a run started after an abort or
        /// cancel processes reports again. It ends with ResetAsync, which StartUpdateAsync relies
        /// on.
        /// </summary>
        private void PrepareUpdate()
        {
            this.updateStopRaised = false;
            this.updateStartRaised = false;
            this.bIsIndeterminate = true;
            this.MinProgressValue = 0.0;
            this.MaxProgressValue = 100.0;
            this.ProgressValue = 0.0;
            this.ShowCanCelButton = true;
            this.isAborted = false;
            this.oDatabaseUpdateUIStatusDU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Pending;
            this.oDatabaseUpdateUIStatusIU = TotalSecurityEngine.Base.cEnumsAll.UiUpdateStatus.Pending;
            this.ShowCheckForUpdateButton = false;
            this.ResetAsync();
        }

        private void SetIndeterminate()
        {
            this.bIsIndeterminate = true;
            this.ProgressValue = 0.0;
        }

        /// <summary>
        /// Called after every run, whether it succeeded, failed or was cancelled.
        /// </summary>
        private void ShowCheckButton()
        {
            this.ShowCheckForUpdateButton = true;
            this.ShowCanCelButton = false;
        }

        private sealed partial class UpdateContext
        {
            /// <summary>
            /// Both fields are filled for each report before any of its callbacks are sent to the
            /// dispatcher.
            /// </summary>
            public UpdaterViewModel Owner;
            public OperationStatus Report;
        }
    }
}
