/*
 * Runs the two-stage update screen: a BackgroundWorker first asks UpgradeManager for an
 * application upgrade, then starts DatabaseUpdateDownloader, and both report back through
 * callbacks that set the row statuses and texts the view binds to. StartUpdateAsync sets every row
 * to Pending, builds a fresh worker through ResetAsync and starts it. OnUpdaterDoWork runs the
 * checks on the worker, and OnUpdaterCompleted turns rows still Pending into Abort and picks the
 * next screen. Many property writes go through DispatcherHelper.Invoke on the application
 * dispatcher, while some writes in the same handlers are made directly. The updateAborted flag
 * makes OnDatabaseUpdateStatus drop later phase reports until the next start.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Upgrader;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model for the updater screen. It drives two stages: the application upgrade through
    /// UpgradeManager, then the database refresh through DatabaseUpdateDownloader running avupdate.exe. Each
    /// row has a UiUpdateStatus and a text. AU goes with ApplicationUpdateStatus; CFU, DU and IU go
    /// with their UpdateStatus strings.
    /// </summary>
    public sealed class UpdaterViewModel2 : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>
        /// Set in the constructor and again by AttachUpgrader. It carries the application stage:
        /// check, download, install and abort flag.
        /// </summary>
        private UpgradeManager upgradeManager;

        /// <summary>
        /// Stays null until StartUpdateAsync calls ResetAsync, which replaces it with a new worker
        /// on each start.
        /// </summary>
        private BackgroundWorker updaterWorker;

        /// <summary>
        /// Drives the database stage; its status reports reach OnDatabaseUpdateStatus through the
        /// listener added in the constructor.
        /// </summary>
        private DatabaseUpdateDownloader downloadManager;

        /// <summary>
        /// Makes UiCommand.UpdateStart go out once per run, on the first StartDownloading phase;
        /// StartUpdateAsync clears it.
        /// </summary>
        public bool updateStartNotified;

        /// <summary>
        /// Makes UiCommand.UpdateStop go out once per run from the StartInstalling phase; the
        /// aborted and connection-error phases send UpdateStop without checking it.
        /// </summary>
        public bool updateStopNotified;

        /// <summary>
        /// When true, OnDatabaseUpdateStatus ignores every phase report. Set by CancelClicked,
        /// UpdateAborted and ConnectionError; cleared by StartUpdateAsync.
        /// </summary>
        public bool updateAborted;

        /// <summary>
        /// Last phase the downloader reported. CancelClicked reads it to leave a running install
        /// alone.
        /// </summary>
        private cEnumsAll.InstallPhase databaseUpdateStatus;

        /// <summary>
        /// Row states drive the bound status icons; each goes Pending, then Initialize, then
        /// Complete or Abort, with UnknownError also possible for AU.
        /// </summary>
        private cEnumsAll.UiUpdateStatus statusAU;

        private cEnumsAll.UiUpdateStatus statusCFU;

        private cEnumsAll.UiUpdateStatus statusDU;

        private cEnumsAll.UiUpdateStatus statusIU;

        private string updateStatusIU;

        private string updateStatusDU;

        private string updateStatusCFU;

        private string applicationUpdateStatus;

        /// <summary>
        /// Written by StartUpdateAsync from its argument.
        /// </summary>
        public bool isUpdateRequested;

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

        /// <summary>
        /// Backing field for lstItems; nothing shown here fills it.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<OperationStatus> items;

        /// <summary>
        /// Read by OnUpdaterCompleted to start a quick scan after the run; its property raises no
        /// change notice.
        /// </summary>
        private bool startScanAfterUpdate;

        /// <summary>
        /// Read by OnUpdaterCompleted to show the upgrade screen after a completed install; that
        /// branch clears it again.
        /// </summary>
        private bool showProtectedScreen;

        private string databaseTitle;

        /// <summary>
        /// Chooses the manual rather than the scheduled argument set for the database downloader;
        /// CheckForUpdate sets it to true.
        /// </summary>
        public bool isCheckRequested;

        /// <summary>
        /// Any exception here is logged and swallowed, so a partly built instance can remain; for
        /// example, if the downloader constructor throws, upgradeManager stays null and later calls
        /// fail inside their own try blocks.
        /// </summary>
        public UpdaterViewModel2()
        {
            try
            {
                this.Title = StringResources.GetString("IDS_UPDATER_TITLE");
                this.Cancel = StringResources.GetString("IDS_CANCEL");
                this.Minimize = StringResources.GetString("IDS_MINIMIZE");
                // Cleared so the count label starts empty; nothing shown here sets it again.
                this.UpdateCountText = "";
                this.ProgressText = StringResources.GetString("IDS_SEARCHINGFOR_UPDATE");
                this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT");
                // The downloader is built before the upgrader, so database phase reports can be
                // heard as soon as the listener is added.
                this.downloadManager = new DatabaseUpdateDownloader();
                this.downloadManager.AddStatusListener(new DatabaseUpdateDownloader.StatusChangedHandler(this.OnDatabaseUpdateStatus));
                // Sets the four rows to Pending and shows Cancel instead of Check for Update,
                // through the application dispatcher.
                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, this.ResetStatuses);
                this.upgradeManager = new UpgradeManager();
                // Adds the five upgrade callbacks. Without this, download progress, download
                // results and install notices would not reach this view model.
                this.AttachUpgrader(this.upgradeManager);
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|UpdatorViewModel|", value);
            }
        }

        /// <summary>
        /// CancelClicked compares this with StartInstalling, so it must be written before the
        /// switch in OnDatabaseUpdateStatus acts on the phase.
        /// </summary>
        public cEnumsAll.InstallPhase oDatabaseUpdateStatus
        {
            get
            {
                return this.databaseUpdateStatus;
            }
            set
            {
                this.databaseUpdateStatus = value;
                this.OnPropertyChanged("oDatabaseUpdateStatus");
            }
        }

        public cEnumsAll.UiUpdateStatus oDatabaseUpdateUIStatusAU
        {
            get
            {
                return this.statusAU;
            }
            set
            {
                this.statusAU = value;
                this.OnPropertyChanged("oDatabaseUpdateUIStatusAU");
            }
        }

        public cEnumsAll.UiUpdateStatus oDatabaseUpdateUIStatusCFU
        {
            get
            {
                return this.statusCFU;
            }
            set
            {
                this.statusCFU = value;
                this.OnPropertyChanged("oDatabaseUpdateUIStatusCFU");
            }
        }

        public cEnumsAll.UiUpdateStatus oDatabaseUpdateUIStatusDU
        {
            get
            {
                return this.statusDU;
            }
            set
            {
                this.statusDU = value;
                this.OnPropertyChanged("oDatabaseUpdateUIStatusDU");
            }
        }

        public cEnumsAll.UiUpdateStatus oDatabaseUpdateUIStatusIU
        {
            get
            {
                return this.statusIU;
            }
            set
            {
                this.statusIU = value;
                this.OnPropertyChanged("oDatabaseUpdateUIStatusIU");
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
                this.OnPropertyChanged("UpdateStatusIU");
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
                this.OnPropertyChanged("UpdateStatusDU");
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
                this.OnPropertyChanged("UpdateStatusCFU");
            }
        }

        public string ApplicationUpdateStatus
        {
            get
            {
                return this.applicationUpdateStatus;
            }
            set
            {
                this.applicationUpdateStatus = value;
                this.OnPropertyChanged("ApplicationUpdateStatus");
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
                this.OnPropertyChanged("Title");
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
                this.OnPropertyChanged("UpdateCountText");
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
                this.OnPropertyChanged("ProgressText");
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
                this.OnPropertyChanged("DownloadingText");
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
                this.OnPropertyChanged("Minimize");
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
                this.OnPropertyChanged("Cancel");
            }
        }

        /// <summary>
        /// StartUpdateAsync sets the range to 0 through 100, so ProgressValue is read as a
        /// percentage.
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
                this.OnPropertyChanged("MinProgressValue");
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
                this.OnPropertyChanged("MaxProgressValue");
            }
        }

        /// <summary>
        /// Holds a percentage of the current download: OnDownloadProgress computes it,
        /// StartInstalling sets 100, and errors and restarts set 0.
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return this.progressValue;
            }
            set
            {
                this.progressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Text beside the bar; OnDownloadProgress rewrites it with megabyte counts on each
        /// progress report.
        /// </summary>
        public string DownloadProgress
        {
            get
            {
                return this.downloadProgress;
            }
            set
            {
                this.downloadProgress = value;
                this.OnPropertyChanged("DownloadProgress");
            }
        }

        /// <summary>
        /// True while no byte counts are known: during checking, database downloading and
        /// installing. OnDownloadProgress turns it off.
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
                this.OnPropertyChanged("bIsIndeterminate");
            }
        }

        /// <summary>
        /// Bound to the Cancel button; hidden when a run ends, aborts or completes, and shown again
        /// by StartUpdateAsync.
        /// </summary>
        public bool ShowCanCelButton
        {
            get
            {
                return this.showCancelButton;
            }
            set
            {
                this.showCancelButton = value;
                this.OnPropertyChanged("ShowCanCelButton");
            }
        }

        /// <summary>
        /// Bound to the button that restarts a run through CheckforUpdateCommand; shown after
        /// cancel or an unsuccessful end.
        /// </summary>
        public bool ShowCheckForUpdateButton
        {
            get
            {
                return this.showCheckForUpdateButton;
            }
            set
            {
                this.showCheckForUpdateButton = value;
                this.OnPropertyChanged("ShowCheckForUpdateButton");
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
                this.OnPropertyChanged("lstItems");
            }
        }

        /// <summary>
        /// Unlike the other properties, the setter raises no PropertyChanged, so the view is not
        /// told when it changes.
        /// </summary>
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
                this.OnPropertyChanged("ShowProtectedScreen");
            }
        }

        /// <summary>
        /// The main headline of the screen; each phase swaps in a resource string for waiting,
        /// downloading, installing, done or aborted.
        /// </summary>
        public string sDatabaseTitle
        {
            get
            {
                return this.databaseTitle;
            }
            set
            {
                this.databaseTitle = value;
                this.OnPropertyChanged("sDatabaseTitle");
            }
        }

        /// <summary>
        /// Each get returns a new DelegateCommand. StopScanCommand and CancelCommand both lead to
        /// CancelClicked, but only CancelCommand has a can-execute check.
        /// </summary>
        public ICommand StopScanCommand => new DelegateCommand((object e) => this.CancelClicked(e));

        /// <summary>
        /// Marks the run as user-requested and starts a new run through StartUpdateAsync.
        /// </summary>
        public ICommand CheckforUpdateCommand => new DelegateCommand((object e) => this.CheckForUpdate(e));

        /// <summary>
        /// Sends the main window back to the overview screen.
        /// </summary>
        public ICommand GotobackCommand => new DelegateCommand((object e) => this.GoBack(e));

        /// <summary>
        /// Both UpgradeStatusHandler and DisplayUIHandler point at OnInstallStatus; the compiler
        /// picks the overload whose parameters match each delegate type.
        /// </summary>
        internal void AttachUpgrader(UpgradeManager upgrader)
        {
            try
            {
                this.upgradeManager = upgrader;
                this.upgradeManager.AddHandler(new FileDownloader.UpgradeStartedHandler(this.OnDownloadStarted));
                this.upgradeManager.AddHandler(new FileDownloader.ProgressHandler(this.OnDownloadProgress));
                this.upgradeManager.AddHandler(new FileDownloader.DownloadStatusHandler(this.OnDownloadCompleted));
                this.upgradeManager.AddHandler(new UpgradeManager.UpgradeStatusHandler(this.OnInstallStatus));
                this.upgradeManager.AddHandler(new UpgradeManager.DisplayUIHandler(this.OnInstallStatus));
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpgraderViewModel|InitializeUpgrader|", value);
            }
        }

        /// <summary>
        /// Left empty; the upgrade started event needs no change on this screen.
        /// </summary>
        private void OnDownloadStarted(cUpgrade update)
        {
        }

        /// <summary>
        /// Turns byte counts into the progress bar and text. Example: 5,242,880 of 20,971,520 bytes
        /// gives "Downloading : 5.00 MB of 20.00 MB" and ProgressValue 25; under 1 MB the format
        /// prints no leading zero, so 524,288 bytes shows ".50".
        /// </summary>
        private void OnDownloadProgress(long bytesReceived, long totalBytes)
        {
            try
            {
                // Once the upgrader is aborted, late progress reports do not overwrite the aborted
                // screen.
                if (!this.upgradeManager.IsAborted())
                {
                    DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                    {
                        this.bIsIndeterminate = false;
                        this.ProgressText = "Downloading";
                        this.DownloadProgress = $"Downloading : {bytesReceived / 1048576.0:###.00} MB of {totalBytes / 1048576.0:#.00} MB";
                        // Double division: when totalBytes is 0 the result is infinity or NaN
                        // instead of an exception.
                        this.ProgressValue = bytesReceived * 100.0 / totalBytes;
                    });
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_DownloadProgress|", value);
            }
        }

        /// <summary>
        /// Handles the result of the application download. Only Success goes on to install; the
        /// failure cases show a dialog and set the aborted title.
        /// </summary>
        private void OnDownloadCompleted(cUpgrade update, eDownloadStatus status)
        {
            try
            {
                switch (status)
                {
                    case eDownloadStatus.Success:
                        DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                        {
                            // AU moves back to Initialize while installing; OnInstallStatus(bool)
                            // later sets it to Complete.
                            this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Initialize;
                            this.ApplicationUpdateStatus = StringResources.GetString("IDS_UPDATE_WAIT_INS");
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT_DNLD");
                        });
                        // Runs outside the dispatcher call, on whatever thread raised this
                        // callback.
                        this.upgradeManager.InstallUpdate(update);
                        break;
                    case eDownloadStatus.Failed:
                        WindowUtils.ShowMainWindow();
                        // The text key depends on whether a support phone number is available,
                        // giving two versions of the same error message.
                        DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString(AppHost.IsSupportPhoneAvailable() ? "IDS_APPERROR" : "IDS_APPERROR_M"), MessageButtons.OK, false, false);
                        DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                        {
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                        });
                        break;
                    case eDownloadStatus.PartialDownload:
                        WindowUtils.ShowMainWindow();
                        DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString(AppHost.IsSupportPhoneAvailable() ? "IDS_APPPARTIAL" : "IDS_APPPARTIAL_M"), MessageButtons.OK, false, false);
                        DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                        {
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                        });
                        break;
                    // A user abort marks AU as Abort. OnUpdaterDoWork then keeps that Abort
                    // instead of changing it to UnknownError.
                    case eDownloadStatus.DownloadAborted:
                        DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                        {
                            this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Abort;
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                        });
                        break;
                    // Nothing to show; the row keeps its current state.
                    case eDownloadStatus.NotStarted:
                        break;
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_DownloadCompleted|", value);
            }
        }

        /// <summary>
        /// Install notice without a result: only puts the bar into indeterminate mode while the
        /// installer runs.
        /// </summary>
        private void OnInstallStatus()
        {
            try
            {
                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                {
                    this.bIsIndeterminate = true;
                });
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_InstallInitiated|", value);
            }
        }

        /// <summary>
        /// Marks the application row Complete whatever value isComplete holds.
        /// </summary>
        private void OnInstallStatus(bool isComplete)
        {
            try
            {
                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                {
                    this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Complete;
                });
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_InstallComplete|", value);
            }
        }

        /// <summary>
        /// Central handler for database phases, called by the downloader and directly by
        /// OnUpdaterDoWork. Each phase updates the headline, the rows through ChangeUpdaterStatus,
        /// view notices, and for completion the registry and service.
        /// </summary>
        private void OnDatabaseUpdateStatus(OperationStatus item)
        {
            try
            {
                // Drops every report after an abort, so a late phase cannot reopen rows that were
                // already marked Abort.
                if (!this.updateAborted)
                {
                    this.oDatabaseUpdateStatus = item.GetKind();
                    switch (item.GetKind())
                    {
                        case cEnumsAll.InstallPhase.Error:
                            DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                            {
                                this.ProgressText = "An error Occured";
                                this.ProgressValue = 0.0;
                            });
                            break;
                        case cEnumsAll.InstallPhase.Initialize:
                            // Set directly, while the text beside it goes through the dispatcher.
                            this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Initialize;
                            DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                            {
                                this.ApplicationUpdateStatus = StringResources.GetString("IDS_CHEKINGUPDATE");
                            });
                            break;
                        // No new database: all rows become Complete, the date written in the
                        // MM-dd-yyyy format is stored as the last protection update, and the
                        // application row shows the product version.
                        case cEnumsAll.InstallPhase.NoUpdateAvailable:
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ALREADY");
                            this.ChangeUpdaterStatus(cEnumsAll.InstallPhase.NoUpdateAvailable);
                            DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                            {
                                this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Complete;
                                this.ApplicationUpdateStatus = string.Format("{0} {1} {2}", StringResources.GetString("IDS_UP_TO_DATE"), "Version :", RegionCatalog.GetProductVersion());
                            });
                            // Uses UTC, so the stored day can differ from the local calendar day
                            // near midnight.
                            RegionCatalog.SetRegistryValue<string>("protupdatedate", global::System.DateTime.UtcNow.ToString("MM-dd-yyyy"), RegistryValueKind.String);
                            break;
                        // First download phase: the check row is done, the database row starts,
                        // and the start notice is sent once per run.
                        case cEnumsAll.InstallPhase.StartDownloading:
                            if (!this.updateAborted)
                            {
                                this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT_DNLD");
                                this.ChangeUpdaterStatus(cEnumsAll.InstallPhase.StartDownloading);
                                if (!this.updateStartNotified)
                                {
                                    this.ChangeView(UiEnums.UiCommand.UpdateStart, null);
                                    this.updateStartNotified = true;
                                }
                                this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Initialize;
                                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                                {
                                    this.UpdateStatusDU = StringResources.GetString("IDS_UPDATE_WAIT");
                                    this.bIsIndeterminate = true;
                                    this.ProgressValue = 0.0;
                                    this.DownloadingText = "Downloading...";
                                });
                            }
                            break;
                        // The install phase marks the check and download rows Complete, sets the
                        // bar to 100 and sends the stop notice once. IU is set to Initialize and
                        // then, through the dispatcher, to Complete.
                        case cEnumsAll.InstallPhase.StartInstalling:
                            {
                                this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT_INS");
                                this.ProgressValue = 100.0;
                                this.ChangeUpdaterStatus(cEnumsAll.InstallPhase.StartInstalling);
                                if (!this.updateStopNotified)
                                {
                                    this.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                                    this.updateStopNotified = true;
                                }
                                this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Initialize;
                                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                                {
                                    this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Complete;
                                });
                                break;
                            }
                        // Database installed: records the status, stores the date and restarts the
                        // service so the new data is loaded. It then updates trial and database
                        // info and turns on-access protection back on for registered users who
                        // have it off.
                        case cEnumsAll.InstallPhase.UpdateCompleted:
                            this.UpdateStatusIU = StringResources.GetString("IDS_COMPLETED");
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_INSTALLED");
                            RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.protectionUpdSubStatus, 1);
                            RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.protectionUpdSubStatus, 1);
                            RegionCatalog.Logger.LogInfo("Db Update Completed");
                            // When the registry flag reads 0, which is also the default when it is
                            // missing, the service is told about the new status before the flag is
                            // written back as 0.
                            if (RegionCatalog.GetRegistryValue<short>("isfirstshow", 0) == 0)
                            {
                                AppHost.NotifyStatusToService();
                                RegionCatalog.Logger.LogInfo("Engine reload request");
                            }
                            RegionCatalog.SetRegistryValue<short>("isfirstshow", 0, RegistryValueKind.DWord);
                            // Stop, a 2.5 second wait, then a start with 10000 as its second
                            // argument. This blocks the calling thread for the whole sequence.
                            AppHost.StopService(RegionCatalog.ServiceName);
                            global::System.Threading.Thread.Sleep(2500);
                            AppHost.StartService(RegionCatalog.ServiceName, 10000, true);
                            RegionCatalog.SetRegistryValue<string>("protupdatedate", global::System.DateTime.UtcNow.ToString("MM-dd-yyyy"), RegistryValueKind.String);
                            this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Complete;
                            DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                            {
                                this.ProgressText = StringResources.GetString("IDS_UPDATED");
                            });
                            this.ShowCanCelButton = false;
                            // The trial flag passed on is true for every registration state other
                            // than Registered.
                            AppGlobals.Config.UpdateTrailStatus(RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
                            AppGlobals.Config.UpdateDatabase();
                            // Two checks together: the engine setting must show on-access off, and
                            // the view model's IsAllowOnAccess is set only if it is still false.
                            if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && !RegionCatalog.Settings.OnAccessOn)
                            {
                                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                                {
                                    if (!((MainWindowViewModel)App.mainWindow.DataContext).AccessSettings.IsAllowOnAccess)
                                    {
                                        ((MainWindowViewModel)App.mainWindow.DataContext).AccessSettings.IsAllowOnAccess = true;
                                    }
                                });
                            }
                            break;
                        // Waits one second, then marks every unfinished row Abort with this
                        // phase's text, sends the stop notice without checking updateStopNotified,
                        // and blocks further reports.
                        case cEnumsAll.InstallPhase.UpdateAborted:
                            global::System.Threading.Thread.Sleep(1000);
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                            this.ChangeUpdaterStatus(cEnumsAll.InstallPhase.UpdateAborted);
                            this.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                            this.updateAborted = true;
                            this.ShowCanCelButton = false;
                            DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                            {
                                this.ProgressText = "Update Aborted";
                            });
                            break;
                        // Same path as UpdateAborted but with no wait and a log entry;
                        // OnUpdaterDoWork raises this phase itself when there is no internet.
                        case cEnumsAll.InstallPhase.ConnectionError:
                            this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_ABORTED");
                            this.ChangeUpdaterStatus(cEnumsAll.InstallPhase.ConnectionError);
                            this.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                            this.updateAborted = true;
                            this.ShowCanCelButton = false;
                            RegionCatalog.Logger.LogInfo("oDownloadPgrogress | Database Connection {0}", "Error");
                            DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                            {
                                this.ProgressText = "Install Aborted";
                            });
                            break;
                    }
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|oDownloadPgrogress|", value);
            }
        }

        /// <summary>
        /// Moves the three database rows forward for a phase. NoUpdateAvailable completes all of
        /// them; StartDownloading completes CFU; StartInstalling completes CFU and DU. Any other
        /// phase aborts every row not yet Complete, including AU.
        /// </summary>
        private void ChangeUpdaterStatus(cEnumsAll.InstallPhase phase)
        {
            try
            {
                if (phase == cEnumsAll.InstallPhase.NoUpdateAvailable)
                {
                    this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Complete;
                    this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Complete;
                    this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Complete;
                    // The chained assignment gives all three texts the same up-to-date string.
                    this.UpdateStatusDU = (this.UpdateStatusCFU = (this.UpdateStatusIU = StringResources.GetString("IDS_UP_TO_DATE")));
                }
                else if (phase == cEnumsAll.InstallPhase.StartDownloading)
                {
                    // Only the check row finishes here; DU is set to Initialize by the caller
                    // after this returns.
                    this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Complete;
                    this.UpdateStatusCFU = StringResources.GetString("IDS_COMPLETED");
                }
                else if (phase == cEnumsAll.InstallPhase.StartInstalling)
                {
                    this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Complete;
                    this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Complete;
                    this.UpdateStatusDU = (this.UpdateStatusCFU = StringResources.GetString("IDS_COMPLETED"));
                }
                else
                {
                    // The phase's enum description is used as a resource key. Example:
                    // ConnectionError after CFU is Complete leaves CFU as it is and turns AU, DU
                    // and IU into Abort with that text.
                    if (this.oDatabaseUpdateUIStatusAU != cEnumsAll.UiUpdateStatus.Complete)
                    {
                        this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Abort;
                        this.ApplicationUpdateStatus = StringResources.GetString(EnumHelper.GetDescription(phase));
                    }
                    if (this.oDatabaseUpdateUIStatusCFU != cEnumsAll.UiUpdateStatus.Complete)
                    {
                        this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Abort;
                        this.UpdateStatusCFU = StringResources.GetString(EnumHelper.GetDescription(phase));
                    }
                    if (this.oDatabaseUpdateUIStatusDU != cEnumsAll.UiUpdateStatus.Complete)
                    {
                        this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Abort;
                        this.UpdateStatusDU = StringResources.GetString(EnumHelper.GetDescription(phase));
                    }
                    if (this.oDatabaseUpdateUIStatusIU != cEnumsAll.UiUpdateStatus.Complete)
                    {
                        this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Abort;
                        this.UpdateStatusIU = StringResources.GetString(EnumHelper.GetDescription(phase));
                    }
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|ChangeStatusUpdator|", value);
            }
        }

        /// <summary>
        /// A new command is built on each get; CanMinimize supplies the can-execute check.
        /// </summary>
        public ICommand MinimizeCommand => new DelegateCommand(delegate (object e)
        {
            this.MinimizeClicked(e);
        }, CanMinimize);

        /// <summary>
        /// Same action as StopScanCommand but with a CanCancel check.
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(delegate (object e)
        {
            this.CancelClicked(e);
        }, CanCancel);

        /// <summary>
        /// Sends the main window to the tray through the main view model. This fails and is logged
        /// if DataContext is not a MainWindowViewModel.
        /// </summary>
        private void MinimizeClicked(object e)
        {
            try
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).MinimizeToTray(true);
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|MinimizeClicked|", value);
            }
        }

        /// <summary>
        /// Asks for confirmation, then aborts the application stage. The database stage is aborted
        /// only when it has not reached StartInstalling, so an install that has begun runs to its
        /// end.
        /// </summary>
        private void CancelClicked(object e)
        {
            try
            {
                if (DialogNotifier.ShowDialog(StringResources.GetString("IDS_ABORT_UPDATER"), StringResources.GetString("IDS_ABORT_UPDATER_DES"), MessageButtons.YesNo, false, false) == DialogResult.Yes)
                {
                    // Runs on every confirmed cancel, even during a database install, so the rest
                    // of OnUpdaterDoWork skips the database stage if it checks after this.
                    this.upgradeManager.SetAborted(true);
                    WindowUtils.SetButtonsEnabled(true);
                    // During StartInstalling the rows and flags are left for the install phases to
                    // finish.
                    if (this.oDatabaseUpdateStatus != cEnumsAll.InstallPhase.StartInstalling)
                    {
                        this.downloadManager.SetAborted(true);
                        this.updateAborted = true;
                        DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                        {
                            this.ShowCheckForUpdateButton = true;
                            this.ShowCanCelButton = false;
                            // Complete rows keep Complete; every other state, including
                            // Initialize, becomes Abort.
                            this.oDatabaseUpdateUIStatusCFU = ((this.oDatabaseUpdateUIStatusCFU != cEnumsAll.UiUpdateStatus.Complete) ? cEnumsAll.UiUpdateStatus.Abort : cEnumsAll.UiUpdateStatus.Complete);
                            this.oDatabaseUpdateUIStatusDU = ((this.oDatabaseUpdateUIStatusDU != cEnumsAll.UiUpdateStatus.Complete) ? cEnumsAll.UiUpdateStatus.Abort : cEnumsAll.UiUpdateStatus.Complete);
                            this.oDatabaseUpdateUIStatusIU = ((this.oDatabaseUpdateUIStatusIU != cEnumsAll.UiUpdateStatus.Complete) ? cEnumsAll.UiUpdateStatus.Abort : cEnumsAll.UiUpdateStatus.Complete);
                            // AU keeps Complete or UnknownError, so a finished or failed
                            // application stage is not relabeled as a user abort.
                            if (this.oDatabaseUpdateUIStatusAU != cEnumsAll.UiUpdateStatus.Complete && this.oDatabaseUpdateUIStatusAU != cEnumsAll.UiUpdateStatus.UnknownError)
                            {
                                this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Abort;
                            }
                        });
                    }
                    // Cleared on every confirmed cancel, including the install case above.
                    AppHost.IsDatabaseUpdating = false;
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdatorViewModel|CancelClicked|", value);
            }
        }

        /// <summary>
        /// Resets the run state and starts the worker. ResetAsync inside the dispatched delegate
        /// creates the worker that RunWorkerAsync then starts; if that delegate has not run,
        /// updaterWorker is null or the old worker and the call fails into the catch.
        /// </summary>
        internal void StartUpdateAsync(bool isRequested)
        {
            try
            {
                this.isUpdateRequested = isRequested;
                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                {
                    // Both notice flags are cleared so the next run can send UpdateStart and
                    // UpdateStop again.
                    this.updateStopNotified = false;
                    this.updateStartNotified = false;
                    this.bIsIndeterminate = true;
                    this.MinProgressValue = 0.0;
                    this.MaxProgressValue = 100.0;
                    this.ProgressValue = 0.0;
                    this.ShowCanCelButton = true;
                    // Clearing this reopens OnDatabaseUpdateStatus for the new run.
                    this.updateAborted = false;
                    this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Pending;
                    this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Pending;
                    this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Pending;
                    this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Pending;
                    this.ShowCheckForUpdateButton = false;
                    this.ResetAsync();
                });
                this.sDatabaseTitle = StringResources.GetString("IDS_UPDATE_WAIT");
                // BackgroundWorker throws if started while busy; the fresh worker from ResetAsync
                // avoids that for the new instance.
                this.updaterWorker.RunWorkerAsync();
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|StartUpdateAsync|", value);
            }
        }

        /// <summary>
        /// Button path: marks the run as a manual check so OnUpdaterDoWork passes manual arguments
        /// to the downloader.
        /// </summary>
        private void CheckForUpdate(object e)
        {
            try
            {
                this.isCheckRequested = true;
                this.StartUpdateAsync(true);
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|CheckforUpdate|", value);
            }
        }

        private void GoBack(object e)
        {
            try
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|Gotoback|", value);
            }
        }

        /// <summary>
        /// Replaces the worker. Unhooking first keeps the old worker from calling OnUpdaterDoWork
        /// or OnUpdaterCompleted again; Dispose does not stop work already running on it.
        /// </summary>
        private void ResetAsync()
        {
            try
            {
                if (this.updaterWorker != null)
                {
                    this.updaterWorker.DoWork -= OnUpdaterDoWork;
                    this.updaterWorker.RunWorkerCompleted -= OnUpdaterCompleted;
                    this.updaterWorker.Dispose();
                    this.updaterWorker = null;
                }
                // New worker with one DoWork and one completion handler.
                this.updaterWorker = new BackgroundWorker();
                this.updaterWorker.DoWork += OnUpdaterDoWork;
                this.updaterWorker.RunWorkerCompleted += OnUpdaterCompleted;
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|ResetAsync|", value);
            }
        }

        /// <summary>
        /// Worker body. It marks the app busy, checks for internet, runs the application check and
        /// download, then starts the database downloader unless the upgrader was aborted.
        /// OnUpdaterCompleted runs afterwards, including after the early return.
        /// </summary>
        private void OnUpdaterDoWork(object e, DoWorkEventArgs f)
        {
            try
            {
                // These flags stay set until OnUpdaterCompleted or CancelClicked clears
                // IsDatabaseUpdating.
                AppHost.IsDatabaseUpdating = true;
                AppHost.IsUpdateRunning = true;
                WindowUtils.SetButtonsEnabled(false);
                // Without internet a synthetic ConnectionError is fed through the normal phase
                // handler. That aborts the rows and sets updateAborted before the early return.
                if (!SizeFormatter.IsInternetAvailable())
                {
                    OperationStatus item = new OperationStatus();
                    item.SetKind(cEnumsAll.InstallPhase.ConnectionError);
                    this.OnDatabaseUpdateStatus(item);
                    return;
                }
                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                {
                    this.ProgressText = "Checking For Update";
                    // Resets the text to the literal "DownloadProgress" until byte counts arrive.
                    this.DownloadProgress = "DownloadProgress";
                    this.bIsIndeterminate = true;
                    this.ProgressValue = 0.0;
                });
                DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                {
                    this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Initialize;
                    this.ApplicationUpdateStatus = StringResources.GetString("IDS_CHEKINGUPDATE");
                });
                // Fixed one-second pause before and after the application check; each one blocks
                // the worker thread only.
                global::System.Threading.Thread.Sleep(1000);
                // The switch handles AppAvailable, UptoDate and None; any other value falls
                // through to the database stage.
                UpdateStatus result = this.upgradeManager.CheckForUpdates(false, true);
                switch (result)
                {
                    case UpdateStatus.AppAvailable:
                        // The first entry of Updates decides the path: open a URL, or download and
                        // install in the app through OnDownloadCompleted.
                        if (this.upgradeManager.Updates.First().UpdateType == eUpgradeType.AppOpenInUrl)
                        {
                            this.upgradeManager.OpenUpdateUrl();
                        }
                        else
                        {
                            eDownloadStatus downloadStatus = this.upgradeManager.DownloadUpdates(false);
                            // Failed, partial and aborted downloads mark AU as UnknownError unless
                            // a user abort already set Abort, so the two causes stay apart.
                            if (downloadStatus == eDownloadStatus.PartialDownload || downloadStatus == eDownloadStatus.Failed || downloadStatus == eDownloadStatus.DownloadAborted)
                            {
                                if (this.oDatabaseUpdateUIStatusAU != cEnumsAll.UiUpdateStatus.Abort)
                                {
                                    DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                                    {
                                        this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.UnknownError;
                                    });
                                }
                            }
                        }
                        break;
                    case UpdateStatus.UptoDate:
                        DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                        {
                            this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Complete;
                            this.ApplicationUpdateStatus = string.Format("{0} {1} {2}", StringResources.GetString("IDS_UP_TO_DATE"), "Version :", RegionCatalog.GetProductVersion());
                        });
                        break;
                    case UpdateStatus.None:
                        break;
                }
                // The database stage runs after the application stage whether or not an upgrade
                // was found, unless the upgrader was aborted.
                global::System.Threading.Thread.Sleep(1000);
                if (!this.upgradeManager.IsAborted())
                {
                    // Example: a run started from CheckforUpdateCommand uses
                    // ManualUpdateArguments; a run started directly through StartUpdateAsync, with
                    // the flag never set, uses ScheduledUpdateArguments.
                    if (this.isCheckRequested)
                    {
                        this.downloadManager.UpdateArguments = AppHost.ManualUpdateArguments;
                    }
                    else
                    {
                        this.downloadManager.UpdateArguments = AppHost.ScheduledUpdateArguments;
                    }
                    if (File.Exists(Path.Combine(RegionCatalog.GetInstallPath(), "avupdate.exe")))
                    {
                        // Running avupdate processes are killed before a new download starts.
                        ScanUtils.KillProcessesByName("avupdate");
                        this.downloadManager.StartUpdateDownload(false);
                    }
                    else
                    {
                        // Without the executable the user gets a dialog and every unfinished row
                        // is aborted. ChangeUpdaterStatus is called directly here, so
                        // updateAborted stays false.
                        WindowUtils.ShowMainWindow();
                        DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_DATABASE_INSTALL_ERROR_MAIL"), MessageButtons.OK, false, false);
                        RegionCatalog.Logger.LogInfo("Database error : {0}", "avupdate.exe not found");
                        this.ChangeUpdaterStatus(cEnumsAll.InstallPhase.UpdateAborted);
                    }
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|bgUpdator_DoWork|", value);
            }
        }

        /// <summary>
        /// Runs when the worker ends. It clears busy flags, records whether the database was
        /// installed, and picks one path: a scan, the protected or upgrade screen after a
        /// successful install, or cleanup that turns unfinished rows into errors.
        /// </summary>
        private void OnUpdaterCompleted(object e, RunWorkerCompletedEventArgs f)
        {
            try
            {
                // IsDatabaseUpdating is cleared a few lines below; these flags must end up false
                // or other screens would think an update is still running.
                AppHost.IsUpdateRunning = false;
                // IU Complete means the database install finished in this run; only then is the
                // downloaded flag written.
                if (this.oDatabaseUpdateUIStatusIU == cEnumsAll.UiUpdateStatus.Complete)
                {
                    RegionCatalog.SetRegistryValue<int>("isdbdownloaded", 1, RegistryValueKind.DWord);
                }
                // Written as 0 on every completion, successful or not.
                RegionCatalog.SetRegistryValue<short>("dbavailable", 0, RegistryValueKind.DWord);
                AppHost.IsDatabaseUpdating = false;
                // Highest-priority path. An unregistered user is first sent to the overview, then
                // both get a quick scan request.
                if (this.StartScanAfterUpdate && !AppHost.IsBusy())
                {
                    if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
                    {
                        WindowUtils.SetButtonsEnabled(true);
                        this.ChangeView(UiEnums.ScanView.OverView, null);
                    }
                    this.ChangeView(UiEnums.ScanView.QuickScan, null);
                }
                else if (this.ShowProtectedScreen && !AppHost.IsMinimizedToTray && this.oDatabaseUpdateUIStatusIU == cEnumsAll.UiUpdateStatus.Complete)
                {
                    // Runs only when ShowProtectedScreen is set, the window is not in the tray and
                    // the install completed; on the first show it also runs the purchase prompt.
                    WindowUtils.SetButtonsEnabled(true);
                    ((MainWindowViewModel)App.mainWindow.DataContext).ShowUpgradeScreen(false);
                    if (AppHost.IsUpgradeFirstShow)
                    {
                        AppHost.IsUpgradeFirstShow = false;
                        AppHost.UpgradeShowSource = cEnumsAll.PromptOrigin.From_UPGRADEFRISTSHOW;
                        ((MainWindowViewModel)App.mainWindow.DataContext).BuyNowCommon();
                        // The country code is lower-cased and compared with a fixed code; only a
                        // match goes on to the plan screen and a registered-user scan.
                        if (AppHost.GetCountryCode(true).ToLower() == "in")
                        {
                            ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                            if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
                            {
                                this.ChangeView(UiEnums.ScanView.QuickScan, null);
                            }
                        }
                    }
                    else
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                        if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
                        {
                            this.ChangeView(UiEnums.ScanView.QuickScan, null);
                        }
                    }
                    // Cleared so the next run does not show the protected screen again without a
                    // new request.
                    this.ShowProtectedScreen = false;
                }
                else
                {
                    // Only the first row still in Initialize goes back to Pending and sends the
                    // stop notice; the Pending checks below then turn it into Abort.
                    if (this.oDatabaseUpdateUIStatusCFU == cEnumsAll.UiUpdateStatus.Initialize)
                    {
                        this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Pending;
                        this.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                    }
                    else if (this.oDatabaseUpdateUIStatusDU == cEnumsAll.UiUpdateStatus.Initialize)
                    {
                        this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Pending;
                        this.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                    }
                    else if (this.oDatabaseUpdateUIStatusIU == cEnumsAll.UiUpdateStatus.Initialize)
                    {
                        this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Pending;
                        this.ChangeView(UiEnums.UiCommand.UpdateStop, null);
                    }
                    // Each row left Pending becomes Abort with a text that depends on internet
                    // availability. Example: with DU Initialize and IU Pending offline, both end
                    // as Abort with the no-internet text.
                    if (this.oDatabaseUpdateUIStatusAU == cEnumsAll.UiUpdateStatus.Pending)
                    {
                        this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Abort;
                        if (SizeFormatter.IsInternetAvailable())
                        {
                            this.ApplicationUpdateStatus = StringResources.GetString("IDS_UNKNOWN_ERROR");
                        }
                        else
                        {
                            this.ApplicationUpdateStatus = StringResources.GetString("IDS_NOINT");
                        }
                    }
                    if (this.oDatabaseUpdateUIStatusCFU == cEnumsAll.UiUpdateStatus.Pending)
                    {
                        this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Abort;
                        if (SizeFormatter.IsInternetAvailable())
                        {
                            this.UpdateStatusCFU = StringResources.GetString("IDS_UNKNOWN_ERROR");
                        }
                        else
                        {
                            this.UpdateStatusCFU = StringResources.GetString("IDS_NOINT");
                        }
                    }
                    if (this.oDatabaseUpdateUIStatusDU == cEnumsAll.UiUpdateStatus.Pending)
                    {
                        this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Abort;
                        if (SizeFormatter.IsInternetAvailable())
                        {
                            this.UpdateStatusDU = StringResources.GetString("IDS_UNKNOWN_ERROR");
                        }
                        else
                        {
                            this.UpdateStatusDU = StringResources.GetString("IDS_NOINT");
                        }
                    }
                    if (this.oDatabaseUpdateUIStatusIU == cEnumsAll.UiUpdateStatus.Pending)
                    {
                        this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Abort;
                        if (SizeFormatter.IsInternetAvailable())
                        {
                            this.UpdateStatusIU = StringResources.GetString("IDS_UNKNOWN_ERROR");
                        }
                        else
                        {
                            this.UpdateStatusIU = StringResources.GetString("IDS_NOINT");
                        }
                    }
                    // Buttons are enabled again and any avupdate process still running is killed,
                    // so the next run starts from a clean state.
                    WindowUtils.SetButtonsEnabled(true);
                    if (File.Exists(Path.Combine(RegionCatalog.GetInstallPath(), "avupdate.exe")))
                    {
                        ScanUtils.KillProcessesByName("avupdate");
                    }
                    // Swaps Cancel for Check for Update through the dispatcher.
                    DispatcherHelper.Invoke(global::System.Windows.Application.Current.Dispatcher, delegate
                    {
                        this.ShowCheckForUpdateButton = true;
                        this.ShowCanCelButton = false;
                    });
                    // A forced update clears its flag and, unless the user is on the update
                    // screen, shows the window if needed and returns to the current screen.
                    // Otherwise a completed install goes to the overview.
                    if (((MainWindowViewModel)App.mainWindow.DataContext).IsDatabaseUpdateForced)
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).IsDatabaseUpdateForced = false;
                        if (((MainWindowViewModel)App.mainWindow.DataContext).currentScreen != cEnumsAll.ScreenAction.Update)
                        {
                            if (AppHost.IsMinimizedToTray)
                            {
                                WindowUtils.ShowMainWindow();
                            }
                            ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(((MainWindowViewModel)App.mainWindow.DataContext).currentScreen, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                        }
                    }
                    else if (this.oDatabaseUpdateUIStatusIU == cEnumsAll.UiUpdateStatus.Complete)
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                    }
                }
            }
            catch (global::System.Exception value)
            {
                RegionCatalog.Logger.LogError("UpdaterDialogViewModel|bgUpdator_RunWorkerCompleted|", value);
            }
        }

        /// <summary>
        /// Called once through the dispatcher from the constructor; StartUpdateAsync resets the
        /// rows itself and leaves the scan and protected-screen flags alone.
        /// </summary>
        private void ResetStatuses()
        {
            this.oDatabaseUpdateUIStatusCFU = cEnumsAll.UiUpdateStatus.Pending;
            this.oDatabaseUpdateUIStatusDU = cEnumsAll.UiUpdateStatus.Pending;
            this.oDatabaseUpdateUIStatusIU = cEnumsAll.UiUpdateStatus.Pending;
            this.oDatabaseUpdateUIStatusAU = cEnumsAll.UiUpdateStatus.Pending;
            this.ShowCanCelButton = true;
            this.ShowCheckForUpdateButton = false;
            this.StartScanAfterUpdate = false;
            this.ShowProtectedScreen = false;
        }

        /// <summary>
        /// Both checks return the same CanExecute value from the base class, so Minimize and Cancel
        /// are enabled together.
        /// </summary>
        private bool CanMinimize(object e)
        {
            return this.CanExecute;
        }

        private bool CanCancel(object e)
        {
            return this.CanExecute;
        }
    }
}
