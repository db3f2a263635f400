/*
 * Keeps the main window's status views in step with the scan engine and settings. Helpers here
 * refresh the home screen text in AccessSettings and the scan and clean view state in ScanProgress
 * from the last scan log, the settings and the localized strings, and enable or disable menu items
 * and command predicates. Other helpers install the ELAM PPL component, upload scan results to the
 * account service, and prune network connection entries. Small holder classes carry the values a
 * callback needs, and their methods are passed to LINQ queries, ForEach, All or the dispatcher.
 * Some delegates are created on first use and kept in static fields. Popup helpers open their
 * window only when no window of that type is open, and then add to that window's list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TotalSecurity.Model.Common;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.InAppSDK;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Upgrader;

namespace TotalSecurity.Views
{
	public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		/// <summary>
		/// Runs only on Windows 10 with release id 1809 or later. On 1803, for example, it takes
		/// the else branch and only logs. Otherwise it runs savapi\ams_setup.exe with
		/// "install_elam_ppl silent" and waits two seconds. It then starts the AMS service if it is
		/// not running and moves SecurityProductInformation.ini from the application folder into
		/// Savapi\elam_ppl. Any exception is logged and not rethrown.
		/// </summary>
		private bool InstallElamPpl()
		{
			bool flag = false;
			try
			{
				if (RegionCatalog.Helper.IsWindows10OrLater() && AppHost.GetWindowsReleaseId() >= 1809)
				{
					RegionCatalog.Logger.LogInfo("Windows 10 and above 1809", new object[0]);
					RegionCatalog.RunTool("savapi\\ams_setup.exe", "install_elam_ppl silent", false, true, true, false);
					Thread.Sleep(2000);
					if (!AppHost.IsServiceRunning(AppHost.AmsServiceName))
					{
						AppHost.StartService(AppHost.AmsServiceName, 5000, true);
						RegionCatalog.Logger.LogInfo("AMPS Service Status Main: {0}", new object[]
						{
							"Started"
						});
					}
					string text = AppDomain.CurrentDomain.BaseDirectory + "\\Savapi\\elam_ppl\\SecurityProductInformation.ini";
					string text2 = AppDomain.CurrentDomain.BaseDirectory + "\\SecurityProductInformation.ini";
					// The copy comes before the delete, so if File.Copy throws, the source ini is
					// kept and the exception goes to the catch below.
					if (File.Exists(text2))
					{
						File.Copy(text2, text);
						File.Delete(text2);
					}
				}
				else
				{
					RegionCatalog.Logger.LogInfo("Windows 10 Lower Version", new object[0]);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|InstallELAM_PPL", ex);
			}
			return flag;
		}

		/// <summary>
		/// Each CanRun predicate in this run returns the shared CanExecute flag, so all of these
		/// commands are enabled or disabled together.
		/// </summary>
		private bool CanRunMenuCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunStartQuickScans(object e)
		{
			return CanExecute;
		}

		private bool CanRunShowPlansCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunShowSettingsCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunOverviewTabCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunIdentityTabCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunWebProtectionTabCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunFirewallTabCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunActionCenterTabCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunStartUpTabCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunHideSettingOnMouseClickCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunOpenActivationNagCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunBuyNowFSliderCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunOpenMyAccountCommand(object e)
		{
			return CanExecute;
		}

		private bool CanRunAccountWindowsCommand(object e)
		{
			return CanExecute;
		}

		/// <summary>
		/// Only calls OverlayManager.Show; nothing else is reset here.
		/// </summary>
		private static void ResetStatics()
		{
			OverlayManager.Show();
		}

		/// <summary>
		/// Matches by language id against SelectedLanguage; IsLanguageMatch below makes the same
		/// test.
		/// </summary>
		private bool IsSameLanguage(LanguageViewItem e)
		{
			return e.GetLanguageId() == SelectedLanguage.GetLanguageId();
		}

		private void HideSettingOnMouseClick()
		{
			try
			{
				// While the loader is visible, the click is ignored and the settings panel stays
				// as it is.
				if (!IsVisibleLoader)
				{
					// Acts when the panel is flagged visible or a blur is still applied; in both
					// branches the blur is cleared and the other grids take hits again.
					if (IsSettingsVisible || SettingsBlurEffect != null)
					{
						Grid grid = (Grid)SettingsGrid;
						// Resizes only when the panel is fully open at 210 wide. ActualWidth 210
						// is non-zero, so the animation target is 0 and the panel collapses over
						// 0.2 seconds. At any other width, such as partway through an animation,
						// the panel is only unblurred and not resized.
						if (grid.ActualWidth == 210.0)
						{
							grid.BeginAnimation(FrameworkElement.WidthProperty, new DoubleAnimation((grid.ActualWidth != 0.0) ? 0 : 210, TimeSpan.FromSeconds(0.2)));
							SettingsBlurEffect = null;
							WindowUtils.SetGridsHitTestVisible(true);
						}
						else
						{
							SettingsBlurEffect = null;
							WindowUtils.SetGridsHitTestVisible(true);
						}
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|HideSettingOnMouseClick|", ex);
			}
		}

		/// <summary>
		/// True only for a ticked item whose final status is Exclude or Quarantine; an unticked
		/// quarantined item gives false.
		/// </summary>
		private static bool IsExcludedOrQuarantined(cInfectedItemData e)
		{
			return e.IsSelected && (e.oFinalStatus == cEnums.eActionToPerform.Exclude || e.oFinalStatus == cEnums.eActionToPerform.Quarantine);
		}

		private static bool IsSelectedItem(cInfectedItemData e)
		{
			return e.IsSelected;
		}

		private void RefreshScanState()
		{
			this.UpdatePlanForHalf();
		}

		/// <summary>
		/// The command parameter is ignored. ExecuteRefreshScan runs
		/// RealTimeServiceStateCheckStatic2, while ExecuteRefreshAll and ExecuteRefreshFromCommand
		/// both run RealTimeServiceStateCheck2.
		/// </summary>
		private void ExecuteRefreshScan(object e)
		{
			this.RealTimeServiceStateCheckStatic2();
		}

		/// <summary>
		/// Removes every forward slash, so "/scan" becomes "scan"; backslashes are kept.
		/// </summary>
		private static string StripSlashes(string e)
		{
			return e.Replace("/", "");
		}

		private void ExecuteRefreshAll(object e)
		{
			this.RealTimeServiceStateCheck2();
		}

		private static bool IsSelectedForClean(cInfectedItemData e)
		{
			return e.IsSelected;
		}

		private static void ShowLowDiskSpaceMessage()
		{
			DialogNotifier.ShowDialog(StringResources.GetString("IDS_APPNAME"), StringResources.GetString("IDS_LOW_DISK_SPACE_FILE_SCAN"), MessageButtons.OK, false, false);
		}

		private void ShowScanStopped()
		{
			this.ScanProgress.EnableCommonButton = false;
			this.ScanProgress.DisplayItem = StringResources.GetString("IDS_SCANNING_STOPPED");
		}

		/// <summary>
		/// Puts the progress view back to its starting values: both file-system states become
		/// ScanStarted, elapsed time becomes 00:00:00 and the object count becomes "0".
		/// </summary>
		private void ResetScanProgress()
		{
			this.ScanProgress.eFileSystem = ProtectionEnums.ScanState.ScanStarted;
			this.ScanProgress.eFileSystemLevel = ProtectionEnums.ScanState.ScanStarted;
			this.ScanProgress.DisplayItem = StringResources.GetString("IDS_INITIALIZE");
			this.ScanProgress.Time_Elapsed = "00:00:00";
			this.ScanProgress.Objects_Scanned = "0";
		}

		/// <summary>
		/// After a completed scan, LastScan shows the scan date, passed as a string through
		/// LookupThreatName. Otherwise it shows the "scan now" prompt and IsScanPerformed is
		/// cleared.
		/// </summary>
		private void UpdateLastScanStatus()
		{
			if (this.AccessSettings.IsScanCompleted())
			{
				this.AccessSettings.IsScanPerformed = true;
				this.AccessSettings.LastScan = this.LookupThreatName(Convert.ToString(this.oLastScannedLogDetails.ScanDate), false);
				return;
			}
			this.AccessSettings.IsScanPerformed = false;
			this.AccessSettings.LastScan = StringResources.GetString("IDS_SCAN_NOW");
		}

		/// <summary>
		/// Copies counts and time from oLastScannedLogDetails into the views. isShowLastScan is
		/// true only when errors were logged: TotalErrorCount 3 shows it, and 0 hides it.
		/// </summary>
		private void UpdateLastScanSummary()
		{
			this.AccessSettings.InfectionFound = this.oLastScannedLogDetails.TotalErrorCount.ToString();
			this.AccessSettings.RealTimeProtection = ((RegionCatalog.Settings.OnAccessOn ? StringResources.GetString("IDS_ON") : StringResources.GetString("IDS_OFF")));
			this.ScanProgress.Total_Time_Elapsed = this.oLastScannedLogDetails.TimeTaken;
			this.ScanProgress.Total_Objects_Scanned = this.oLastScannedLogDetails.SecFileCount.ToString();
			this.ScanProgress.IsCheckAll = new bool?(true);
			this.AccessSettings.isShowLastScan = (this.oLastScannedLogDetails.TotalErrorCount != 0);
		}

		/// <summary>
		/// ShowDatabaseUpToDate and ShowProtectionUpToDate set the same two values, and so do the
		/// two out-of-date methods, so either pair can be used.
		/// </summary>
		private void ShowDatabaseUpToDate()
		{
			this.AccessSettings.IsDatabaseUptoDate = true;
			this.AccessSettings.ProtectionUpdate = StringResources.GetString("IDS_UP_TO_DATE");
		}

		private void ShowDatabaseOutOfDate()
		{
			this.AccessSettings.IsDatabaseUptoDate = false;
			this.AccessSettings.ProtectionUpdate = StringResources.GetString("IDS_OUT_OF_DATE");
		}

		/// <summary>
		/// Clears the scan and infection state, but leaves LastScan and ProtectionUpdate as they
		/// are.
		/// </summary>
		private void ResetHomeStatus()
		{
			this.AccessSettings.IsScanPerformed = false;
			this.AccessSettings.InfectionFound = "0";
			this.AccessSettings.RealTimeProtection = ((RegionCatalog.Settings.OnAccessOn ? StringResources.GetString("IDS_ON") : StringResources.GetString("IDS_OFF")));
			this.AccessSettings.isShowLastScan = false;
		}

		private void ShowProtectionUpToDate()
		{
			this.AccessSettings.IsDatabaseUptoDate = true;
			this.AccessSettings.ProtectionUpdate = StringResources.GetString("IDS_UP_TO_DATE");
		}

		private void ShowProtectionOutOfDate()
		{
			this.AccessSettings.IsDatabaseUptoDate = false;
			this.AccessSettings.ProtectionUpdate = StringResources.GetString("IDS_OUT_OF_DATE");
		}

		private void ShowScanNow()
		{
			this.AccessSettings.LastScan = StringResources.GetString("IDS_SCAN_NOW");
		}

		private void EnableCommonButton()
		{
			this.ScanProgress.EnableCommonButton = true;
		}

		/// <summary>
		/// The per-item delegate is created once, kept in the static EnableItemHandler and reused
		/// on later calls. Items are walked over a copy of lstItems, and RefreshCleanState runs
		/// only after every IsEnable flag has been set.
		/// </summary>
		private void EnableAllCleaning()
		{
			this.ScanProgress.IsEnableAllCleaning = true;
			List<cInfectedItemData> list = this.ScanProgress.lstItems.ToList<cInfectedItemData>();
			Action<cInfectedItemData> forEach;
			if ((forEach = MainWindowViewModel.EnableItemHandler) == null)
			{
				forEach = (MainWindowViewModel.EnableItemHandler = MainWindowViewModel.SetItemEnabled);
			}
			list.ForEach(forEach);
			this.ScanProgress.RefreshCleanState();
		}

		/// <summary>
		/// Quarantined or excluded rows are disabled whether or not they are ticked; any other
		/// final status enables the row.
		/// </summary>
		private static void SetItemEnabled(cInfectedItemData e)
		{
			e.IsEnable = !(e.oFinalStatus == cEnums.eActionToPerform.Quarantine || e.oFinalStatus == cEnums.eActionToPerform.Exclude);
		}

		private void ShowLoadingResult()
		{
			this.ScanProgress.DisplayItem = StringResources.GetString("IDS_LOADING_RESULT");
		}

		/// <summary>
		/// Swaps the common button for the remove button. PrepareClean and ResetCleanButtons swap
		/// them back.
		/// </summary>
		private void ShowInfectionFoundScreen()
		{
			this.ScanProgress.ShowCommonButton = false;
			this.ScanProgress.ShowRemoveButton = true;
			this.ScanProgress.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionFoundRed;
		}

		/// <summary>
		/// Uploads only when Result.xml exists in the installer's log directory and a last-scan
		/// record is present; if either is missing, nothing is sent. Failures are logged.
		/// </summary>
		private void ShowScanFinishScreen2()
		{
			try
			{
				string text = Path.Combine(this.firewallInstaller.GetLogDirectory(), "Result.xml");
				if (File.Exists(text))
				{
					cLastScanSettings lastScanDetails = RegionCatalog.Settings.GetLastScanDetails();
					if (lastScanDetails != null)
					{
						ScanResultData data = this.ScanProgress.CreateScanResult(lastScanDetails, text);
						this.firewallInstaller.UploadScanLog(data);
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowScanFinishScreen|in thread|", ex);
			}
		}

		/// <summary>
		/// Fetches the account details and goes on only when an email is present. It then fills the
		/// device id, the user id and the last scan's infection and file counts into RequestData
		/// and submits a ScanDetails request. Exceptions are logged.
		/// </summary>
		private static void SendLogToAccount2()
		{
			AccountService accountLinkBuilder = null;
			ResponseDetails responseDetails = null;
			try
			{
				accountLinkBuilder = new AccountService();
				responseDetails = new ResponseDetails();
				if (responseDetails != null)
				{
					accountLinkBuilder.GetAccountDetails(ref responseDetails);
					if (responseDetails != null && !string.IsNullOrEmpty(responseDetails.eml))
					{
						if (MainWindowViewModel.MatchDeviceHandler == null)
						{
							MainWindowViewModel.MatchDeviceHandler = MainWindowViewModel.MatchesDeviceCode;
						}
						// The device whose dvcrc matches this machine supplies dvid. If more than
						// one device matches, SingleOrDefault throws and the catch below logs it.
						accountLinkBuilder.RequestData.dvid = responseDetails.lsDevices.SingleOrDefault(MainWindowViewModel.MatchDeviceHandler).dvid;
						accountLinkBuilder.RequestData.uid = responseDetails.userid;
						// Counts are sent only when a last-scan record exists; without one,
						// nothing is submitted.
						if (RegionCatalog.Settings.GetLastScanDetails() != null)
						{
							accountLinkBuilder.RequestData.infectioncount = RegionCatalog.Settings.GetLastScanDetails().TotalErrorCount;
							accountLinkBuilder.RequestData.scanfilecount = RegionCatalog.Settings.GetLastScanDetails().SecFileCount;
							accountLinkBuilder.Submit(AccountService.AccountRequest.ScanDetails);
						}
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SendLogToAccount : Inner", ex);
			}
		}

		/// <summary>
		/// Compares the device's dvcrc with the CRC of this machine's key, converted to a string;
		/// the comparison is exact.
		/// </summary>
		private static bool MatchesDeviceCode(LsDevice e)
		{
			return e.dvcrc == Convert.ToString(BinarySerializer.GetCrc(SizeFormatter.GetMachineKey()));
		}

		private static void MinimizeMainWindow()
		{
			App.mainWindow.WindowState = WindowState.Minimized;
		}

		private void UpdateRealTimeProtectionText()
		{
			this.AccessSettings.RealTimeProtection = string.Format(RegionCatalog.Settings.OnAccessOn ? StringResources.GetString("IDS_ON") : StringResources.GetString("IDS_OFF"), new object[0]);
		}

		/// <summary>
		/// EnableMenuButtons sets the same seven controls back to true, so a control added to one
		/// method belongs in the other too.
		/// </summary>
		private void DisableMenuButtons()
		{
			this.cleanButtonControl.Enabled = false;
			this.scanTypeTwoItem.Enabled = false;
			this.reportButtonControl.Enabled = false;
			this.logsItem.Enabled = false;
			this.checkUpdateItem.Enabled = false;
			this.aboutItem.Enabled = false;
			this.protectionToggle.Enabled = false;
		}

		private void EnableMenuButtons()
		{
			this.cleanButtonControl.Enabled = true;
			this.scanTypeTwoItem.Enabled = true;
			this.reportButtonControl.Enabled = true;
			this.logsItem.Enabled = true;
			this.checkUpdateItem.Enabled = true;
			this.aboutItem.Enabled = true;
			this.protectionToggle.Enabled = true;
		}

		private bool IsLanguageMatch(LanguageViewItem e)
		{
			return e.GetLanguageId() == SelectedLanguage.GetLanguageId();
		}

		/// <summary>
		/// Exact, case-sensitive title comparisons: here against the configured LangAbv, and below
		/// against the literal "en".
		/// </summary>
		private static bool IsCurrentLangAbv(ServiceSettings e)
		{
			return e.GetTitle() == RegionCatalog.Settings.LangAbv;
		}

		private static bool IsEnglishLanguage(ServiceSettings e)
		{
			return e.GetTitle() == "en";
		}

		/// <summary>
		/// Builds a ProgressError message carrying CLIENT_SERVICE_NOT_RUNNING and passes it to
		/// OnScanProgressReceived, which handles it like a reported progress message.
		/// </summary>
		private void ShowClientServiceError()
		{
			wcfCommunicationProgress obj = new wcfCommunicationProgress();
			obj.oProgressType = eProgressType.ProgressError;
			obj.oProgressError = cEnums.eErrorCodes.CLIENT_SERVICE_NOT_RUNNING;
			this.OnScanProgressReceived(obj);
			obj = null;
		}

		/// <summary>
		/// Sets the view up for cleaning: the common button is shown but disabled, the remove
		/// button is hidden, all-cleaning is off and the total comes from
		/// AppHost.TotalFileSystemCount.
		/// </summary>
		private void PrepareClean()
		{
			this.ScanProgress.DisplayItem = StringResources.GetString("IDS_PREPARECLEAN");
			this.ScanProgress.Clean_ItemCount = this.itemCount;
			this.ScanProgress.Clean_ItemCount = 0;
			this.ScanProgress.ShowCommonButton = true;
			this.ScanProgress.ShowRemoveButton = false;
			this.ScanProgress.EnableCommonButton = false;
			this.ScanProgress.Total_FileSystemCount = AppHost.TotalFileSystemCount;
			this.ScanProgress.IsEnableAllCleaning = false;
		}

		private static void DisableItem(cInfectedItemData e)
		{
			e.IsEnable = false;
		}

		private void ExecuteRefreshFromCommand(object e)
		{
			this.RealTimeServiceStateCheck2();
		}

		/// <summary>
		/// Besides restoring the common button, it re-enables the clean view's action button.
		/// </summary>
		private void ResetCleanButtons()
		{
			this.ScanProgress.EnableCommonButton = false;
			this.ScanProgress.ShowCommonButton = true;
			this.CleanView.CleaningActionButton.IsEnabled = true;
		}

		/// <summary>The startup manager removed a startup item's threat: one infected startup item fewer.</summary>
		public void CountInfected()
		{
			// The guard stops the count going below zero: at 0 it stays 0.
			if (this.InfectedStartUpCount > 0)
			{
				this.InfectedStartUpCount--;
			}
		}

		private void ShowCleanedCount()
		{
			this.CleanView.StartCleaningGreenAnimation(this.itemCount);
		}

		private static void NoOpDp()
		{
		}

		private static void NoOpDs()
		{
		}

		private static void NoOpDu()
		{
		}

		private static void NoOpDw()
		{
		}

		private static void NoOpDy()
		{
		}

		/// <summary>
		/// Four identical tests for empty or whitespace-only text: "  " is blank and " a " is not.
		/// </summary>
		private static bool IsBlankText(string e)
		{
			return string.IsNullOrEmpty(e.Trim());
		}

		private static bool IsBlankTextEx(string e)
		{
			return string.IsNullOrEmpty(e.Trim());
		}

		private static bool IsBlankTextEz(string e)
		{
			return string.IsNullOrEmpty(e.Trim());
		}

		private static bool IsBlankTextFa(string e)
		{
			return string.IsNullOrEmpty(e.Trim());
		}

		/// <summary>
		/// Case-insensitive substring test against the OS name: "windows 10" matches "Microsoft
		/// Windows 10 Pro".
		/// </summary>
		private static bool IsCurrentOsMatch(string e)
		{
			return AppHost.HardwareDetails.OS.ToLower().Contains(e.ToLower());
		}

		/// <summary>
		/// Any registration status other than Registered counts as trial. The tooltip gets the
		/// phone number as its first format argument and the support hours as its second.
		/// </summary>
		private void UpdateTrialAndPhoneInfo()
		{
			this.IsTrialVersion = (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
			this.IsShowPhoneNumber = AppHost.IsSupportPhoneAvailable();
			this.TelephoneNumber = RegionCatalog.GetSupportPhoneNumber();
			this.TelephoneTooltipText = string.Format(StringResources.GetString("IDS_TOOLTIP_TELPEHONE_NUMBER"), RegionCatalog.GetSupportPhoneNumber(), AppHost.GetSupportHours());
		}

		/// <summary>
		/// This and the G, H and K variants all end the application the same way.
		/// </summary>
		private static void ShutdownApplication()
		{
			Application.Current.Shutdown();
		}

		private static void ShutdownApplicationG()
		{
			Application.Current.Shutdown();
		}

		private static void ShutdownApplicationH()
		{
			Application.Current.Shutdown();
		}

		private void ShowCreateRestorePoint()
		{
			this.ScanProgress.DisplayItem = StringResources.GetString("IDS_CREATE_RESTORE_POINT");
		}

		private void ExecuteRestorePointAction()
		{
			this.UpdateBottomStatus();
		}

		private void ExecuteRestorePointActionAlt()
		{
			this.UpdateBottomStatus();
		}

		private static void NoOpEj()
		{
		}

		/// <summary>
		/// Istrial is nullable. A null value passes neither the trial tests nor the not-trial
		/// tests, because null == false is false.
		/// </summary>
		private static bool IsTrialPlan(Plans e)
		{
			return (e.Istrial ?? false);
		}

		private static bool IsTrialPlanAlt(Plans e)
		{
			return (e.Istrial ?? false);
		}

		private static bool IsNotTrialPlan(Plans e)
		{
			return e.Istrial == false;
		}

		private static bool IsNotTrialPlanAlt(Plans e)
		{
			return e.Istrial == false;
		}

		/// <summary>
		/// Loads plan prices for the lowercased country code, and only when the internet is
		/// reachable; offline it does nothing.
		/// </summary>
		private void OpenLanguageOnStart()
		{
			if (SizeFormatter.IsInternetAvailable())
			{
				this.LoadPlanPrice(AppHost.GetCountryCode(true).ToLower());
			}
		}

		/// <summary>
		/// Prunes empty connection nodes from every entry, then removes the entries that are left
		/// with no nodes.
		/// </summary>
		private void UpdateNetworkConnections()
		{
			if (this.lstNetworkConnectionName.Count<AppEntry>() > 0)
			{
				MainWindowViewModel.ProgressCounter counter = new MainWindowViewModel.ProgressCounter();
				counter.count = 0;
				// Pruning runs first, so an entry whose nodes all had no connections ends with
				// zero positions and is removed in the next step.
				this.lstNetworkConnectionName.ToList<AppEntry>().ForEach(counter.CheckConnection);
				if (MainWindowViewModel.IsConnectedFilter == null)
				{
					MainWindowViewModel.IsConnectedFilter = MainWindowViewModel.HasNoPositions;
				}
				// The matching entries are copied to a list before removal, because each removal
				// changes lstNetworkConnectionName, the source the Where query reads.
				List<AppEntry> list = this.lstNetworkConnectionName.Where(MainWindowViewModel.IsConnectedFilter).ToList<AppEntry>();
				list.ForEach(this.DispatchConnectionUpdate);
			}
		}

		private static bool HasNoPositions(AppEntry e)
		{
			return e.Positions.Count<ConnectionNode>() == 0;
		}

		/// <summary>
		/// Each entry gets its own holder, so every dispatcher call removes the entry it was made
		/// for.
		/// </summary>
		private void DispatchConnectionUpdate(AppEntry e)
		{
			MainWindowViewModel.ConnectionDispatchState state = new MainWindowViewModel.ConnectionDispatchState();
			state.connection = e;
			state.owner = this;
			DispatcherHelper.Invoke(Application.Current.Dispatcher, state.UpdateConnection);
		}

		private static string GetPairKey(KeyValuePair<string, bool> e)
		{
			return e.Key;
		}

		private void ExecuteLoadAction()
		{
			this.ShowMainWindow();
		}

		private static void ShutdownApplicationK()
		{
			Application.Current.Shutdown();
		}

		private static Action<cInfectedItemData> EnableItemHandler;

		private static Func<LsDevice, bool> MatchDeviceHandler;

		private static Func<AppEntry, bool> IsConnectedFilter;

		/// <summary>
		/// ShowLoader sets the text before making the loader visible, so it appears with the new
		/// text. HideLoader leaves the text as it is.
		/// </summary>
		private sealed class LoaderContext
		{
			public MainWindowViewModel viewModel;

			public string displayText;

			public void ShowLoader()
			{
				this.viewModel.LoaderDisplayText = this.displayText;
				this.viewModel.IsVisibleLoader = true;
			}

			public void HideLoader()
			{
				this.viewModel.IsVisibleLoader = false;
			}
		}

		private sealed class OnAccessBatch
		{
			public List<cOnAccessInfectedItemData> collectedItems;

			public bool CollectOnAccessItem(cInfectedItemData e)
			{
				// Unticked on-access items are recorded as Skipped, not dropped, so the batch keeps
				// one record per item.
				this.collectedItems.Add(new cOnAccessInfectedItemData
				{
					ActionPerformed = (e.IsSelected ? cEnums.eActionToPerform.Cleaned : cEnums.eActionToPerform.Skipped),
					FilePath = e.FilePath,
					Infectedby = e.Infectedby,
					ScanArea = cEnums.eScanAreas.OnAccess
				});
				// Returns true so that a caller using All goes on to the next item.
				return true;
			}
		}

		private sealed class LanguageChangeContext
		{
			public LanguageViewItem language;

			/// <summary>
			/// Matches a setting whose kind, cast to int, equals the held language's id.
			/// </summary>
			public bool IsLanguageMatchWf(ServiceSettings e)
			{
				return (int)e.GetKind() == this.language.GetLanguageId();
			}
		}

		private sealed class CleanedItemsReporter<T>
		{
			public List<cInfectedItemData> cleanedItems;

			public MainWindowViewModel owner;

			private static Func<cInfectedItemData, bool> IsQuarantinedFilter;

			/// <summary>
			/// Opens the cleaned-items window only when none is open, and resets the count when it
			/// does. An already open window keeps its list and its count, and new items are added
			/// to them.
			/// </summary>
			public void ReportCleanedItems()
			{
				if (Application.Current.Windows.OfType<TrayAccessCleanedWindow>().Count<TrayAccessCleanedWindow>() == 0)
				{
					this.owner.cleanedItemCount = 0;
					this.owner.accessCleanedWindow = new TrayAccessCleanedWindow();
					this.owner.cleanedWindowModel = (TrayAccessCleanedViewModel)this.owner.accessCleanedWindow.DataContext;
					this.owner.cleanedWindowModel.RegisterMainWindowHandler(new EventHandler(this.owner.OnMainWindowEvent));
					this.owner.accessCleanedWindow.Show();
				}
				if (MainWindowViewModel.CleanedItemsReporter<T>.IsQuarantinedFilter == null)
				{
					MainWindowViewModel.CleanedItemsReporter<T>.IsQuarantinedFilter = MainWindowViewModel.CleanedItemsReporter<T>.IsQuarantined;
				}
				// AddRealTimeCleanedItem always returns true, so All visits every quarantined
				// item; it is used here for the visiting, not the result.
				this.cleanedItems.Where(MainWindowViewModel.CleanedItemsReporter<T>.IsQuarantinedFilter).All(this.AddRealTimeCleanedItem);
				// Uses the plural string only above 1: a count of 2 gives the plural text, while 1
				// and 0 both use the single-item string.
				this.owner.cleanedWindowModel.CleanedItemText = string.Format("{0} {1}", this.owner.cleanedItemCount, (this.owner.cleanedItemCount > 1) ? StringResources.GetString("IDS_LAST_INFECTIONS_CLEAN") : StringResources.GetString("IDS_LAST_INFECTIONS_CLEAN_ONE"));
			}

			private static bool IsQuarantined(cInfectedItemData e)
			{
				return e.oFinalStatus == cEnums.eActionToPerform.Quarantine;
			}

			private bool AddRealTimeCleanedItem(cInfectedItemData e)
			{
				MainWindowViewModel.CleanedItemsReporter<T>.RealTimeItemMatcher matcher = new MainWindowViewModel.CleanedItemsReporter<T>.RealTimeItemMatcher();
				matcher.reporter = this;
				matcher.item = e;
				// Adds an item only when no listed item has the same path. Each added item
				// increases cleanedItemCount and is stored with Quarantine status and its path
				// trimmed to 50 characters.
				if (this.owner.cleanedWindowModel.lstRealTimeCleanedItems.Where(matcher.IsSameFilePath).Count<cInfectedItemData>() == 0)
				{
					this.owner.cleanedItemCount++;
					this.owner.cleanedWindowModel.lstRealTimeCleanedItems.Add(new cInfectedItemData
					{
						IsSelected = true,
						FilePathTrim = LegalDocuments.TrimText(matcher.item.FilePath, 50),
						oExtensionType = RegionCatalog.Helper.GetFileExtensionType(matcher.item.FilePath),
						oFinalStatus = cEnums.eActionToPerform.Quarantine,
						Infectedby = matcher.item.Infectedby,
						FilePath = matcher.item.FilePath
					});
				}
				return true;
			}

			internal sealed class RealTimeItemMatcher
			{
				public MainWindowViewModel.CleanedItemsReporter<T> reporter;

				public cInfectedItemData item;

				public bool IsSameFilePath(cInfectedItemData e)
				{
					// Paths match ignoring case and surrounding spaces, so "C:\A.exe " equals
					// "c:\a.exe".
					return e.FilePath.ToLower().Trim() == this.item.FilePath.ToLower().Trim();
				}
			}
		}

		private sealed partial class ProgressCounter
		{
			public int count;

			/// <summary>
			/// Drops the connection nodes left without connections and counts them.
			/// </summary>
			public void CheckConnection(AppEntry e)
			{
				// The empty nodes are copied to a list first, because removing from Positions
				// while enumerating it would throw.
				foreach (ConnectionNode node in e.Positions.Where(n => n.lstConnection.Count == 0).ToList())
				{
					e.Positions.Remove(node);
					this.count++;
				}
			}

			internal sealed class NetworkConnectionCapture
			{
				public MainWindowViewModel.ProgressCounter counter;

				public AppEntry connection;
			}
		}

		private sealed class OfferSelection
		{
			public Notifier notifier;

			/// <summary>
			/// Offers match by OfferId; NotifierOfferContext.IsOfferShown makes the same test.
			/// </summary>
			public bool IsSameOffer(NotifiyShown e)
			{
				return e.GetNotifier().OfferId == this.notifier.OfferId;
			}
		}

		private sealed class DisplayItemUpdater
		{
			public MainWindowViewModel owner;

			public string displayText;

			public void ApplyDisplayItem()
			{
				this.owner.oMainWindowModel.DisplayItem = this.displayText;
			}
		}

		private sealed class ManagedAppAdder
		{
			public MainWindowViewModel owner;

			public global::AppEntry app;

			/// <summary>
			/// Before opening a new tag popup, the tray notifier windows are closed. An app is
			/// added only when no listed app has the same path, ignoring case and surrounding
			/// spaces.
			/// </summary>
			public void AddManagedApp()
			{
				if (Application.Current.Windows.OfType<TagPopupWindow>().Count<TagPopupWindow>() == 0)
				{
					WindowUtils.CloseTrayNotifierWindows();
					this.owner.tagPopupWindow = new TagPopupWindow();
					this.owner.tagPopupModel = (TagPopupModel)this.owner.tagPopupWindow.DataContext;
					this.owner.tagPopupModel.RegisterMainWindowHandler(new EventHandler(this.owner.OnMainWindowEvent));
					this.owner.tagPopupWindow.Show();
				}
				if (this.owner.tagPopupModel.lstAppsmanaged.Where(this.IsSameAppPath).Count<global::AppEntry>() == 0)
				{
					this.owner.tagPopupModel.lstAppsmanaged.Add(this.app);
				}
			}

			public bool IsSameAppPath(global::AppEntry e)
			{
				return e.sAppPath.ToLower().Trim() == this.app.sAppPath.ToLower().Trim();
			}
		}

		private sealed partial class ConnectionDispatchState
		{
			public AppEntry connection;

			public MainWindowViewModel owner;

			public void UpdateConnection()
			{
				// Called on the application dispatcher, so the list is changed on that thread.
				this.owner.lstNetworkConnectionName.Remove(this.connection);
			}
		}

		private sealed class NotifierOfferContext
		{
			public MainWindowViewModel.OfferSelection matcher;

			public Notifier notifier;

			public bool IsOfferShown(NotifiyShown e)
			{
				return e.GetNotifier().OfferId == this.notifier.OfferId;
			}
		}

		private sealed class CleanupContext
		{
			public List<cInfectedItemData> copies;

			public MainWindowViewModel owner;

			public void CopyInfectedItems()
			{
				// CopyInfectedItem always returns true, so All walks the whole list.
				this.owner.ScanProgress.lstItems.All(this.CopyInfectedItem);
			}

			public bool CopyInfectedItem(cInfectedItemData e)
			{
				cInfectedItemData copy = new cInfectedItemData();
				// Unticked items become Ignored here, not Skipped as in the on-access batch. Every
				// item is copied, whether ticked or not.
				copy.ActionPerformed = (e.IsSelected ? cEnums.eActionToPerform.Cleaned : cEnums.eActionToPerform.Ignored);
				copy.FilePath = e.FilePath;
				copy.Infectedby = e.Infectedby;
				copy.InfectedItemStatus = e.InfectedItemStatus;
				copy.InfectedItemType = e.InfectedItemType;
				copy.Message = e.Message;
				copy.ActionToPerformStatic = e.ActionToPerformStatic;
				copy.oFinalStatus = e.oFinalStatus;
				copy.ScanArea = e.ScanArea;
				this.copies.Add(copy);
				return true;
			}
		}

		private sealed class PixelFirer
		{
			public string url;

			/// <summary>
			/// Sends a request to url and disposes the response stream without reading it. The
			/// state argument is not used, and any failure is logged together with the url.
			/// </summary>
			public void FirePixel(object state)
			{
				try
				{
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.url);
					HttpWebResponse response = (HttpWebResponse)request.GetResponse();
					Stream stream = response.GetResponseStream();
					stream.Dispose();
				}
				catch (Exception ex)
				{
					RegionCatalog.Logger.LogError(string.Format("FirePixelInWeb()|url:{0}", this.url), ex);
				}
			}
		}

		private sealed class StartupItemsHolder
		{
			public List<TotalSecurityEngine.Base.StartupManager.cStartupItem> startupItems;
		}

		private sealed class FileSystemStatusUpdater
		{
			public MainWindowViewModel owner;

			public string countText;

			/// <summary>
			/// Convert.ToInt32 turns a null countText into 0 and throws on text that is not
			/// numeric.
			/// </summary>
			public void ApplyFileSystemStatus()
			{
				this.owner.ScanProgress.eFileSystem = ProtectionEnums.ScanState.InfectionFound;
				this.owner.ScanProgress.FileSystemCount = Convert.ToInt32(this.countText);
			}
		}

		private sealed partial class InstanceMessageContext
		{
			public MainWindowViewModel owner;

			public List<string> messages;

			private static Func<string, string> TrimSelector;

			private static Func<string, string> LowerSelector;

			/// <summary>
			/// A second start's arguments are handled like the first start's: they become the
			/// command line and the window acts on them again.
			/// </summary>
			public void HandleMessage()
			{
				if (TrimSelector == null)
				{
					TrimSelector = e => e.Trim();
				}
				if (LowerSelector == null)
				{
					LowerSelector = e => e.ToLower();
				}
				// Each argument is trimmed, then lowercased: " /Scan " becomes "/scan".
				App.commandLineArgs = this.messages.Select(TrimSelector).Select(LowerSelector).ToList();
				// screenHistory gets its own copy, so later changes to it do not touch
				// App.commandLineArgs.
				this.owner.screenHistory = App.commandLineArgs.ToList();
				this.owner.ShowMainWindow();
				this.owner.WindowLoadAfterComplete(false);
			}
		}
	
		private sealed class ScanProgressContext
		{
			public int infectionCount;

			public MainWindowViewModel owner;

			public void Apply()
			{
				// Pushes the held count to ScanProgress.InfectedItem. InfectedItemContext below
				// does the same, and can also add its item to lstItems or increase
				// InfectedStartUpCount.
				this.owner.ScanProgress.InfectedItem = this.infectionCount;
			}
		}

		private sealed class InfectedItemContext
		{
			public cInfectedItemData item;

			public int infectionCount;

			public MainWindowViewModel owner;

			public void UpdateStartupItems()
			{
				this.owner.InfectedStartUpCount++;
			}

			public void AddInfectedItem()
			{
				this.owner.ScanProgress.lstItems.Add(this.item);
			}

			public void UpdateInfectionCount()
			{
				this.owner.ScanProgress.InfectedItem = this.infectionCount;
			}
		}

		private sealed class RemoveFileContext
		{
			public cCleanInfectedItems cleanedItems;

			public MainWindowViewModel owner;

			/// <summary>
			/// The service reports each cleaned file; its row takes the final status reported.
			/// </summary>
			public void RemoveItem()
			{
				// Matching is exact and case-sensitive. Every row with that path is updated, and
				// if no row matches, nothing changes.
				foreach (cInfectedItemData e in this.owner.ScanProgress.lstItems.Where(e => e.FilePath == this.cleanedItems.GetFilePath()))
				{
					e.oFinalStatus = (cEnums.eActionToPerform)this.cleanedItems.GetFinalStatus();
				}
			}
		}

		private sealed class NotifierCheckContext
		{
			public List<bool> results;

			/// <summary>
			/// Records each path not found in the state it asks for (present, or absent when
			/// CheckPathAsExists is false).
			/// </summary>
			public void CheckPath(cPathItem p)
			{
				// Only failures are added, so an empty results list means every path was found in
				// the state it asked for.
				if (!RegionCatalog.Helper.CheckRegistryOrFileExists(p.Path, p.IsReg, !p.CheckPathAsExists))
				{
					this.results.Add(false);
				}
			}
		}

		private sealed class OnAccessItemNotifier<T>
		{
			public cInfectedItemData item;

			public MainWindowViewModel owner;

			/// <summary>
			/// Creates the notifier window and its view model only when no AccessNotifierWindow is
			/// open, then adds the item. InfectedItem is set to the list's count, so with three
			/// items it shows 3.
			/// </summary>
			public void ShowItem()
			{
				if (Application.Current.Windows.OfType<AccessNotifierWindow>().Count<AccessNotifierWindow>() == 0)
				{
					this.owner.pendingFirewallNotification = new OnAccessNotifierViewModel();
					this.owner.pendingFirewallNotification.RegisterMainWindowHandler(this.owner.OnMainWindowEvent);
					this.owner.pendingItemNotification = new AccessNotifierWindow();
					this.owner.pendingItemNotification.DataContext = this.owner.pendingFirewallNotification;
					this.owner.pendingItemNotification.Show();
				}
				this.owner.pendingFirewallNotification.lstRealTimeInfectedItems.Add(this.item);
				this.owner.pendingFirewallNotification.InfectedItem = this.owner.pendingFirewallNotification.lstRealTimeInfectedItems.Count;
			}
		}

		private sealed class UpgradePrompt
		{
			public MainWindowViewModel owner;

			public bool accepted;

			public void Ask()
			{
				// Accepted is true only when the user answers Yes; No or any other result leaves
				// it false.
				this.accepted = DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_UPGRADE_AVAILABLE"), MessageButtons.YesNo, false, false) == DialogResult.Yes;
			}
		}

		private sealed class UsbDriveContext
		{
			public DriveInfo drive;

			/// <summary>
			/// Returns the pair's flag; the key is not used.
			/// </summary>
			public bool GetDriveValue(KeyValuePair<string, bool> e)
			{
				return e.Value;
			}
		}
	}
}
