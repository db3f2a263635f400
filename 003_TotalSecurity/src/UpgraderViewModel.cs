/*
 * Drives the updater window. StartUpgradeAsync runs a BackgroundWorker that checks connectivity,
 * asks UpgradeManager for updates, and then either opens an update URL or starts a download.
 * UpgradeManager reports back through the handlers wired in InitializeUpgrader. Download callbacks
 * write byte counts into the shared downloadStats object and then marshal RefreshProgress onto the
 * application dispatcher, which turns those counts into the bound progress, name and percentage
 * properties. Outcomes that end the session close the window named AppUpdater. The handlers are
 * wired in the constructor, so they are in place before StartUpgradeAsync can start the worker.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TotalSecurity.Views;
using TotalSecurityEngine.Upgrader;

public sealed partial class UpgraderViewModel : TotalSecurityEngine.Data.PropertyChanges
{
	private string title;

	private double minProgressValue;

	private UpgradeManager upgradeManager;

	/// <summary>
	/// Passed to upgradeManager.DownloadUpdates when the check reports an app update, and read
	/// nowhere else.
	/// </summary>
	public bool ForceUpgrade;

	private BackgroundWorker bgUpgrader;

	/// <summary>
	/// OnUpgraderDoWork sets this to 1 at the start of each run and to 2 when
	/// UpdateStatus.AppAvailable comes back.
	/// </summary>
	private int screenNo;

	private double progressValue;

	private double maxProgressValue;

	private string downloadName;

	private string cancel;

	private bool isIndeterminate;

	/// <summary>
	/// Holds the byte counts and label for the current download. The UpgradeManager callbacks write
	/// it, and RefreshProgress reads it on the dispatcher.
	/// </summary>
	private ScanStatistics downloadStats;

	private string downloadPercentage;

	/// <summary>
	/// These delegates are created lazily on first use and shared by every instance. Their targets
	/// are static, so sharing them ties no action to one view model.
	/// </summary>
	private static Action totalProgressAction;

	private static Action internetErrorAction;

	private static Action upToDateAction;

	private static Action minimizeAction;

    public UpgraderViewModel()
	{
		ScreenNO = 1;
		Title = StringResources.GetString("IDS_UPDATER_TITLE");
		Cancel = StringResources.GetString("IDS_CANCEL");
		downloadStats = new ScanStatistics();
		bIsIndeterminate = false;
		MinProgressValue = 0.0;
		MaxProgressValue = 100.0;
		ProgressValue = 0.0;
		bgUpgrader = new BackgroundWorker();
		bgUpgrader.DoWork += OnUpgraderDoWork;
		bgUpgrader.RunWorkerCompleted += OnUpgraderCompleted;
		upgradeManager = new UpgradeManager();
		// Wires the progress and status handlers onto the manager just created, and
		// InitializeUpgrader stores the same instance back into upgradeManager.
		InitializeUpgrader(upgradeManager);
	}

    public int ScreenNO
	{
		get
		{
			return screenNo;
		}
		set
		{
			screenNo = value;
			OnPropertyChanged("ScreenNO");
		}
	}

    public double ProgressValue
	{
		get
		{
			return progressValue;
		}
		set
		{
			progressValue = value;
			OnPropertyChanged("ProgressValue");
		}
	}

    public double MinProgressValue
	{
		get
		{
			return minProgressValue;
		}
		set
		{
			minProgressValue = value;
			OnPropertyChanged("MinProgressValue");
		}
	}

    public double MaxProgressValue
	{
		get
		{
			return maxProgressValue;
		}
		set
		{
			maxProgressValue = value;
			OnPropertyChanged("MaxProgressValue");
		}
	}

    public string DownloadName
	{
		get
		{
			return downloadName;
		}
		set
		{
			downloadName = value;
			OnPropertyChanged("DownloadName");
		}
	}

    public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
			OnPropertyChanged("Title");
		}
	}

    public string Cancel
	{
		get
		{
			return cancel;
		}
		set
		{
			cancel = value;
			OnPropertyChanged("Cancel");
		}
	}

    public bool bIsIndeterminate
	{
		get
		{
			return isIndeterminate;
		}
		set
		{
			isIndeterminate = value;
			OnPropertyChanged("bIsIndeterminate");
		}
	}

    public string DownloadPercentage
	{
		get
		{
			return downloadPercentage;
		}
		set
		{
			downloadPercentage = value;
			OnPropertyChanged("DownloadPercentage");
		}
	}

    public ICommand MinimizeCommand
	{
		get
		{
			return new DelegateCommand(Minimize);
		}
	}

    public ICommand CancelCommand
	{
		get
		{
			// The enabled state comes from CanCancel, which simply returns CanExecute.
			return new DelegateCommand(CancelClicked, CanCancel);
		}
	}

    /// <summary>
    /// Each AddHandler call picks its overload from the delegate type, and several of these
    /// delegates bind to OnUpgradeEvent overloads chosen by signature. If one call throws, the
    /// handlers already added stay registered and the rest are skipped, with the exception only
    /// logged.
    /// </summary>
    internal void InitializeUpgrader(UpgradeManager manager)
	{
		try
		{
			upgradeManager = manager;
			upgradeManager.AddHandler(new UpgradeManager.TotalProgressHandler(OnTotalDownloadProgress));
			upgradeManager.AddHandler(new UpgradeManager.DownloadInitiatedHandler(OnDownloadInitiated));
			upgradeManager.AddHandler(new UpgradeManager.DownloadProgressHandler(OnUpgradeEvent));
			upgradeManager.AddHandler(new FileDownloader.UpgradeStartedHandler(OnUpgradeEvent));
			upgradeManager.AddHandler(new FileDownloader.ProgressHandler(OnUpgradeEvent));
			upgradeManager.AddHandler(new FileDownloader.DownloadStatusHandler(OnDownloadCompleted));
			upgradeManager.AddHandler(new UpgradeManager.UpgradeStatusHandler(OnUpgradeEvent));
			upgradeManager.AddHandler(new UpgradeManager.DisplayUIHandler(DisplayUI));
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|InitializeUpgrader|", ex);
		}
	}

    private void OnUpgradeEvent(int value)
	{
	}

    /// <summary>
    /// The statistics argument is not read, and the dispatched action is the no-op
    /// TotalProgressNoop.
    /// </summary>
    private void OnTotalDownloadProgress(ScanStatistics statistics)
	{
		try
		{
			Dispatcher dispatcher = Application.Current.Dispatcher;
			if (totalProgressAction == null)
			{
				totalProgressAction = TotalProgressNoop;
			}
			DispatcherHelper.Invoke(dispatcher, totalProgressAction);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_TotalDownloadProgress|", ex);
		}
	}

    private void OnUpgradeEvent(bool value)
	{
	}

    private void OnUpgradeEvent(cUpgrade upgrade)
	{
	}

    /// <summary>
    /// Resets downloadStats for a new file (done 0, total FileLength, label UpgradeName) and then
    /// refreshes through UpgradeContext.ShowDownload. For a 5,000,000-byte file, the first refresh
    /// shows 0 of 5,000,000 bytes.
    /// </summary>
    private void OnDownloadInitiated(cUpgrade upgrade)
	{
		Action action = null;
		UpgradeContext context = new UpgradeContext();
		context.Upgrade = upgrade;
		context.Owner = this;
		try
		{
			downloadStats.SetDone(0L);
			downloadStats.SetTotal(context.Upgrade.FileLength);
			downloadStats.SetLabel(context.Upgrade.UpgradeName);
			Dispatcher dispatcher = Application.Current.Dispatcher;
			if (action == null)
			{
				action = context.ShowDownload;
			}
			DispatcherHelper.Invoke(dispatcher, action);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_DownloadInitiated|", ex);
		}
	}

    /// <summary>
    /// Total is set before done, and then RefreshProgress is marshalled. With total 2,000 and done
    /// 500, the text line formats 500 and 2,000 bytes.
    /// </summary>
    private void OnUpgradeEvent(long total, long done)
	{
		try
		{
			downloadStats.SetTotal(total);
			downloadStats.SetDone(done);
			DisplayUI();
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_DownloadProgress|", ex);
		}
	}

    /// <summary>
    /// Success forces done to equal total, so the final refresh shows the full size before
    /// upgradeManager.InstallUpdate runs. Failed and PartialDownload show a message and then close.
    /// DownloadAborted closes without a message, and NotStarted leaves the window open.
    /// </summary>
    private void OnDownloadCompleted(cUpgrade upgrade, eDownloadStatus status)
	{
		try
		{
			eDownloadStatus currentStatus = status;
			switch (currentStatus)
			{
			case eDownloadStatus.Success:
				downloadStats.SetTotal(upgrade.FileLength);
				downloadStats.SetDone(upgrade.FileLength);
				DisplayUI();
				// Blocks the calling thread for one second between the final refresh and
				// upgradeManager.InstallUpdate.
				System.Threading.Thread.Sleep(1000);
				upgradeManager.InstallUpdate(upgrade);
				break;
			case eDownloadStatus.Failed:
				// The key with the _M suffix is used when AppHost.IsSupportPhoneAvailable() returns false.
				DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString(AppHost.IsSupportPhoneAvailable() ? "IDS_APPERROR" : "IDS_APPERROR_M"), MessageButtons.OK, false, false);
				CloseThis();
				break;
			case eDownloadStatus.PartialDownload:
				DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString(AppHost.IsSupportPhoneAvailable() ? "IDS_APPPARTIAL" : "IDS_APPPARTIAL_M"), MessageButtons.OK, false, false);
				CloseThis();
				break;
			case eDownloadStatus.DownloadAborted:
				CloseThis();
				break;
			case eDownloadStatus.NotStarted:
				break;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_DownloadCompleted|", ex);
		}
	}

    /// <summary>
    /// Switches the progress bar to indeterminate on the dispatcher. Only the constructor ever sets
    /// it to false.
    /// </summary>
    private void OnUpgradeEvent()
	{
		Action action = null;
		try
		{
			Dispatcher dispatcher = Application.Current.Dispatcher;
			if (action == null)
			{
				action = SetIndeterminate;
			}
			DispatcherHelper.Invoke(dispatcher, action);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_InstallInitiated|", ex);
		}
	}

    /// <summary>
    /// The installed flag is ignored, and any call closes the updater window.
    /// </summary>
    private void DisplayUI(bool installed)
	{
		try
		{
			CloseThis();
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|oUpgradeManager_InstallComplete|", ex);
		}
	}

    private void DisplayUI()
	{
		Action action = null;
		try
		{
			Dispatcher dispatcher = Application.Current.Dispatcher;
			if (action == null)
			{
				action = RefreshProgress;
			}
			DispatcherHelper.Invoke(dispatcher, action);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|DislpayUI|", ex);
		}
	}

    /// <summary>
    /// Runs on the BackgroundWorker thread. Without internet, the error dialog is dispatched and
    /// the method returns with the window still open. Otherwise CheckForUpdates(false, true) picks
    /// the path: AppAvailable opens the URL or downloads, UptoDate shows a dialog and closes the
    /// window, and None does nothing.
    /// </summary>
    private void OnUpgraderDoWork(object sender, DoWorkEventArgs e)
	{
		try
		{
			ScreenNO = 1;
			if (!SizeFormatter.IsInternetAvailable())
			{
				Dispatcher dispatcher = Application.Current.Dispatcher;
				if (internetErrorAction == null)
				{
					internetErrorAction = ShowInternetError;
				}
				DispatcherHelper.Invoke(dispatcher, internetErrorAction);
				return;
			}
			UpdateStatus status = upgradeManager.CheckForUpdates(false, true);
			// When AppHost.IsUninstallInProgress() is true, the status result is ignored and the cancellation check
			// below is skipped.
			if (AppHost.IsUninstallInProgress())
			{
				return;
			}
			switch (status)
			{
			case UpdateStatus.AppAvailable:
				ScreenNO = 2;
				// First() throws on an empty Updates. That exception lands in the catch below and is
				// only logged, with ScreenNO already at 2.
				if (upgradeManager.Updates.First().UpdateType == eUpgradeType.AppOpenInUrl)
				{
					upgradeManager.OpenUpdateUrl();
				}
				else
				{
					upgradeManager.DownloadUpdates(ForceUpgrade);
				}
				break;
			case UpdateStatus.UptoDate:
				{
					Dispatcher dispatcher = Application.Current.Dispatcher;
					if (upToDateAction == null)
					{
						upToDateAction = ShowUpToDate;
					}
					DispatcherHelper.Invoke(dispatcher, upToDateAction);
					// CloseThis is called straight from the worker thread here, not through the
					// dispatcher, after the dialog dispatch.
					CloseThis();
					break;
				}
			case UpdateStatus.None:
				break;
			}
			// Exceptions are caught and logged below, so RunWorkerCompletedEventArgs.Error stays
			// null.
			if (bgUpgrader.CancellationPending)
			{
				e.Cancel = true;
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|bgUpgrader_DoWork|", ex);
		}
	}

    private void OnUpgraderCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
	}

    /// <summary>
    /// Closes the window by name through WindowUtils. A failure to close is only logged.
    /// </summary>
    private void CloseThis()
	{
		try
		{
			WindowUtils.CloseWindowByName("AppUpdater");
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|CloseThis|", ex);
		}
	}

    /// <summary>
    /// RunWorkerAsync throws InvalidOperationException while the worker is busy. That exception
    /// lands in the catch, so a second start during a run only adds a log entry.
    /// </summary>
    internal void StartUpgradeAsync()
	{
		try
		{
			bgUpgrader.RunWorkerAsync();
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpgraderViewModel|StartUpgradeAsync|", ex);
		}
	}

    /// <summary>
    /// The command parameter is unused, and minimizing goes through the dispatcher to
    /// MinimizeMainWindow.
    /// </summary>
    private void Minimize(object parameter)
	{
		try
		{
			Dispatcher dispatcher = Application.Current.Dispatcher;
			if (minimizeAction == null)
			{
				minimizeAction = MinimizeMainWindow;
			}
			DispatcherHelper.Invoke(dispatcher, minimizeAction);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("MainWindowViewModel|Minimize|", ex);
		}
	}

    /// <summary>
    /// The Yes/No prompt is shown only while the worker is busy. SetPaused(true) is set before the prompt
    /// and SetPaused(false) after it, whatever the answer. If anything throws in between, SetPaused(false) is
    /// skipped.
    /// </summary>
    private void CancelClicked(object parameter)
	{
		try
		{
			upgradeManager.SetPaused(true);
			if (bgUpgrader.IsBusy && DialogNotifier.ShowDialog(StringResources.GetString("IDS_ABORT_UPDATER"), StringResources.GetString("IDS_STOP_UPDATE"), MessageButtons.YesNo, false, false) == DialogResult.Yes)
			{
				// Only upgradeManager is flagged here. bgUpgrader.CancelAsync is not called, so
				// CancellationPending stays false.
				upgradeManager.SetAborted(true);
			}
			upgradeManager.SetPaused(false);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("UpdaterDialogViewModel|CancelClicked|", ex);
		}
	}

    private bool CanCancel(object parameter)
	{
		return CanExecute;
	}

    private static void TotalProgressNoop()
	{
	}

    private void SetIndeterminate()
	{
		bIsIndeterminate = true;
	}

    private void RefreshProgress()
	{
		// Convert.ToInt32 turns the percentage into a whole number, which is then capped at 100
		// with no lower bound, so a reading of 130 becomes 100. The text fills IDS_DOWNLOADPRG
		// with the done and total bytes formatted by FormatBytes.
		int percentage = Convert.ToInt32(downloadStats.GetPercentage());
		if (percentage > 100)
		{
			percentage = 100;
		}
		ProgressValue = percentage;
		DownloadName = downloadStats.GetLabel();
		DownloadPercentage = string.Format(StringResources.GetString("IDS_DOWNLOADPRG"), new ScanUtils().FormatBytes(downloadStats.GetDone()), new ScanUtils().FormatBytes(downloadStats.GetTotal()));
	}

    private static void ShowInternetError()
	{
		DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_INTERNET_ERROR"), MessageButtons.OK, false, false);
	}

    private static void ShowUpToDate()
	{
		DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_APPUPTODATE"), MessageButtons.OK, false, false);
	}

    /// <summary>
    /// Casts the main window's DataContext to MainWindowViewModel, so any other context type throws
    /// InvalidCastException.
    /// </summary>
    private static void MinimizeMainWindow()
	{
		((MainWindowViewModel)App.mainWindow.DataContext).MinimizeToTray(true);
	}

    private sealed partial class UpgradeContext
	{
		public UpgraderViewModel Owner;

		public cUpgrade Upgrade;

		/// <summary>
		/// Only Owner is read here. OnDownloadInitiated fills both fields and then dispatches this
		/// method.
		/// </summary>
		public void ShowDownload()
		{
			Owner.RefreshProgress();
		}
	}
}
