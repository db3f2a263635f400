/*
 * Drives the main window's startup and the screen and nag routing that follows it.
 * WindowLoadCompleted runs once the window has loaded: it prepares the tray, scheduled tasks, plan
 * info and cached account details, then reads the command-line arguments, kept in screenHistory,
 * to pick the first screen. It either handles a buy-now launch itself or hands off to
 * WindowLoadAfterComplete, which picks a scan, update, finish or initial screen and starts the
 * background workers. ShowScreen hosts a chosen view in the slider nag, and the account helpers
 * ask AccountService for the user's details and order state. Nearly every method catches and logs
 * its own exceptions, so a failure ends only that method's remaining steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System.Windows.Forms;
using System.Data;
using TotalSecurity.Views.NG;
using System.Text;
using System.IO;
using Application = System.Windows.Application;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurity.Model.Common;

namespace TotalSecurity.Views
{
	public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		/// <summary>
		/// Puts the control for the given view into ActiveUserControl and opens it with
		/// SliderUtils.OpenSliderNag, using the nag mode and closability chosen per case. The page
		/// flags and options reach only the Settings and History views, and the discount level and
		/// screen id reach only the purchase views. An unlisted view returns before the slider
		/// opens.
		/// </summary>
		private void ShowScreen(WindowView view, ProtectionEnums.PageFlags pageFlags, ProtectionEnums.PageOptions pageOptions, cEnumsAll.ScreenId screenId, cEnums.DiscountLevel discountLevel)
		{
			// Cleared first so that a case which picks no control opens the slider with null
			// rather than the previous view.
			ActiveUserControl = null;
			try
			{
				SliderUtils.NagMode nagMode = default(SliderUtils.NagMode);
				ResponseDetails responseDetails;
				bool isClosable = true;
				AccountService accountBuilder;
				switch (view)
				{
				// These four views pick no control, so the slider opens with ActiveUserControl
				// null and the default nag mode.
				case WindowView.TrialNag:
				case WindowView.Unknown:
				case WindowView.AboutUs:
				case WindowView.ActivateNow:
					break;
				// ScanResult and Scan each build a fresh ScanView and wire its view model to
				// OnMainWindowEvent. They differ only in that Scan resets AppHost.ScanItemCount to
				// 0 and shows the snap area, while ScanResult hides it.
				case WindowView.ScanResult:
					CleanView = new ScanView();
					ScanProgress = (ScanResultViewModel)CleanView.DataContext;
					ScanProgress.RegisterMainWindowHandler(OnMainWindowEvent);
					nagMode = SliderUtils.NagMode.Slider;
					ActiveUserControl = CleanView;
					ScanProgress.SetSnapVisibility(false);
					break;
				case WindowView.Scan:
					CleanView = new ScanView();
					ScanProgress = (ScanResultViewModel)CleanView.DataContext;
					ScanProgress.RegisterMainWindowHandler(OnMainWindowEvent);
					nagMode = SliderUtils.NagMode.Slider;
					ActiveUserControl = CleanView;
					AppHost.ScanItemCount = 0;
					ScanProgress.SetSnapVisibility(true);
					break;
				case WindowView.ScanType:
					nagMode = SliderUtils.NagMode.Slider;
					RefreshOsIconLogo();
					ActiveUserControl = ScanTypeController;
					break;
				case WindowView.Settings:
					nagMode = SliderUtils.NagMode.Slider;
					ActiveUserControl = SettingsView;
					SettingsViewModel.ApplyPageFlags(pageFlags);
					break;
				case WindowView.History:
					nagMode = SliderUtils.NagMode.Slider;
					ActiveUserControl = historyView;
					HistoryViewModel.ApplyPageOptions(pageOptions);
					break;
				case WindowView.CheckForUpdate:
					nagMode = SliderUtils.NagMode.Slider;
					ActiveUserControl = ScanCommandHandler;
					break;
				case WindowView.InAppPurchaseNag:
					ActiveUserControl = purchaseNagView;
					nagMode = SliderUtils.NagMode.Slider;
					purchaseNagViewModel.ResetInApp(discountLevel, screenId, "");
					// The purchase nag is opened as not closable. The free-trial path below does
					// the same.
					isClosable = false;
					break;
				case WindowView.FreeTrailInAPP:
					// Without internet access, or without the plan info that WindowLoadCompleted
					// loads, the user sees the internet error and currentScreen falls back to
					// Overview. The method then returns before any slider is opened.
					if (!SizeFormatter.IsInternetAvailable())
					{
						DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_INTERNET_ERROR"), MessageButtons.OK, false, false);
						currentScreen = cEnumsAll.ScreenAction.Overview;
						return;
					}
					if (AppHost.PlanInfo == null)
					{
						DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_INTERNET_ERROR"), MessageButtons.OK, false, false);
						currentScreen = cEnumsAll.ScreenAction.Overview;
						return;
					}
					ShowHideHeaderForFreeSubscription(false);
					IsFreeTrialFooter = true;
					accountBuilder = null;
					responseDetails = null;
					try
					{
						accountBuilder = new AccountService();
						responseDetails = new ResponseDetails();
						accountBuilder.GetAccountDetails(ref responseDetails);
						// The trial purchase view loads only when the account has an email or the
						// edition is Test. Otherwise ActiveUserControl stays null when the slider
						// opens.
						if (!string.IsNullOrEmpty(responseDetails.eml) || AppHost.Edition == cEnumsAll.EditionKind.Test)
						{
							purchaseNagViewModel = (TotalSecurity.ViewModel.NG.WindowPurchaseNagViewModel)purchaseNagView.DataContext;
							purchaseNagViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
							ActiveUserControl = purchaseNagView;
							nagMode = SliderUtils.NagMode.Slider;
							// Only a non-zero discount level replaces AppHost.SelectedDiscount. A
							// zero level keeps the discount chosen earlier.
							if (discountLevel != 0)
							{
								AppHost.SelectedDiscount = discountLevel;
							}
							purchaseNagViewModel.LoadInAPPSDKFreeTrail(responseDetails.eml, "000000", AppHost.GetCountryCode(true).ToUpper());
							isClosable = false;
						}
					}
					catch (Exception exception)
					{
						// A failure while fetching account details is logged here, and the slider
						// still opens with whatever control was set before the throw.
						RegionCatalog.Logger.LogError("MainWindowViewModel|ShowSliderNags|Inner|FreeTrailInAPP|", exception);
					}
					finally
					{
						accountBuilder = null;
						responseDetails = null;
					}
					break;
				default:
					return;
				}
				SliderUtils.OpenSliderNag(ActiveUserControl, false, nagMode, null, isClosable);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowSliderNags|", ex);
			}
		}

		/// <summary>
		/// Closes any tray notifier windows before bringing the main window forward, so a toast
		/// does not stay on top of it.
		/// </summary>
		private void OnBalloonTipClicked(object sender, EventArgs e)
		{
			try
			{
				WindowUtils.CloseTrayNotifierWindows();
				ShowMainWindow();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|oNotifyIcon_BalloonTipClicked|", ex);
			}
		}

		/// <summary>
		/// The About screen opens only when the app is idle. When busy, the main window is still
		/// shown so the busy dialog has a visible owner context.
		/// </summary>
		private void OnAboutClicked(object sender, EventArgs e)
		{
			try
			{
				if (!AppHost.IsBusy())
				{
					WindowUtils.CloseTrayNotifierWindows();
					ShowMainWindow();
					ChangeScreen(cEnumsAll.ScreenAction.AboutUs, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
				else
				{
					ShowMainWindow();
					DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_CLOSEAPPBUSY"), MessageButtons.OK, false, false);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|oMenuItem_About_Click|", ex);
			}
		}

		/// <summary>
		/// Background work handler that loads the free-trial price for the lower-cased country
		/// code. Any error is logged rather than passed on to the worker's completion.
		/// </summary>
		public void GetPlansWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				LoadFreeTrialPrice(AppHost.GetCountryCode(true).ToLower());
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|bgGetPlans_DoWork|", ex);
			}
		}

		/// <summary>
		/// Completion handler. When the registry value "ishalf" equals 1, RefreshScanState runs
		/// through the application dispatcher so it touches the UI on the UI thread.
		/// </summary>
		public void ConfigureTimer(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				if (RegionCatalog.GetRegistryValue<int>("ishalf", 0) == 1)
				{
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						RefreshScanState();
					});
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|bgGetPlans_RunWorkerCompleted|", ex);
			}
		}

		internal void CloseSplash()
		{
			try
			{
				// Acts only while GetIsBusy reports true. It blocks the calling thread for 2000 ms
				// before hiding the overlay and showing the window.
				if (GetIsBusy())
				{
					Thread.Sleep(2000);
					OverlayManager.Hide();
					ShowMainWindow();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|CloseSplash|", ex);
			}
		}

		/// <summary>
		/// Returns true only when the IE major version is at least 11 and the country code is not
		/// "in". For example, IE 10 gives false, and IE 11 with code "IN" lowers to "in" and gives
		/// false. If an exception is thrown before either check sets the result, true is returned.
		/// </summary>
		internal bool IsShowFreeTrialInApp()
		{
			bool isShow = true;
			try
			{
				if (AppHost.IeVersion.Major >= 11)
				{
					if (AppHost.GetCountryCode(true).ToLower() == "in")
					{
						isShow = false;
					}
				}
				else
				{
					isShow = false;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|IsShowFreeTrialInApp|", ex);
			}
			return isShow;
		}

		/// <summary>
		/// Fills a new ResponseDetails through AccountService. After a failure it returns whatever
		/// was filled so far, or null if the failure came before the object was created.
		/// </summary>
		public ResponseDetails GetAccountDetails()
		{
			AccountService builder = null;
			ResponseDetails details = null;
			try
			{
				builder = new AccountService();
				details = new ResponseDetails();
				builder.GetAccountDetails(ref details);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|GetAccountDetails|", ex);
			}
			finally
			{
				builder = null;
			}
			return details;
		}

		/// <summary>
		/// True only when the account has an email and a GetDetails request, keyed by the CRC of
		/// the machine key and the user id, returns SUCCESS. ShowMessages is turned off so the
		/// request shows no dialogs of its own.
		/// </summary>
		public bool IsOrderActive()
		{
			bool isActive = false;
			AccountService builder = null;
			ResponseDetails details = null;
			try
			{
				builder = new AccountService();
				details = new ResponseDetails();
				builder.GetAccountDetails(ref details);
				if (!string.IsNullOrEmpty(details.eml))
				{
					builder.RequestData = new OrderDetails();
					builder.RequestData.dvcrc = Convert.ToString(BinarySerializer.GetCrc(SizeFormatter.GetMachineKey()));
					builder.RequestData.uid = details.userid;
					builder.ShowMessages = false;
					if (builder.Submit(AccountService.AccountRequest.GetDetails) == AccountService.AccountResult.SUCCESS)
					{
						isActive = true;
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|GetOrderDetails|", ex);
			}
			finally
			{
				builder = null;
				details = null;
			}
			return isActive;
		}

		/// <summary>
		/// Returns false without showing anything in silent mode, for a registered app with key
		/// type 1, or while the app is busy. Otherwise it opens Overview and then Account so that
		/// Account sits on top, and returns true. WindowLoadAfterComplete uses the result for the
		/// "onlyins" launch.
		/// </summary>
		public bool ShowAccountWindow()
		{
			bool shown = false;
			try
			{
				if (AppHost.IsSilentMode())
				{
					return shown;
				}
				if (RegionCatalog.Registration.GetDetails().GetKeyType() == 1 && RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
				{
					RegionCatalog.Logger.LogInfo("Skipped Card Detail work Due to PaidSubscription and Register app");
					return shown;
				}
				if (AppHost.IsBusy())
				{
					return shown;
				}
				WindowUtils.ShowMainWindow();
				ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				ChangeScreen(cEnumsAll.ScreenAction.Account, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				return true;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|ShowAccountWindow|", ex);
				return shown;
			}
		}

		/// <summary>
		/// Copies the account's email, user id, name and device id into the registry, but only when
		/// an email came back. A null result from GetAccountDetails throws here and is logged.
		/// </summary>
		private void FillUserDetails()
		{
			try
			{
				ResponseDetails responseDetails = GetAccountDetails();
				if (!string.IsNullOrEmpty(responseDetails.eml))
				{
					RegionCatalog.SetRegistryValue("usreml", responseDetails.eml, RegistryValueKind.String);
					RegionCatalog.SetRegistryValue("usrid", Convert.ToString(responseDetails.userid), RegistryValueKind.String);
					RegionCatalog.SetRegistryValue("usrnm", responseDetails.fnm, RegistryValueKind.String);
					RegionCatalog.SetRegistryValue("dvid", Convert.ToString(responseDetails.dvid), RegistryValueKind.String);
				}
				responseDetails = null;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|FillUserDetails|", ex);
			}
		}

		internal void WindowLoadCompleted()
		{
			try
			{
				// The tray icon must exist before the first-show block below toggles
				// trayIcon.Visible.
				if (trayIcon == null)
				{
					CreateShellTray();
				}
				if (AppHost.StartMinimized)
				{
					MinimizeToTray(false);
				}
				RegionCatalog.TaskManager.DeleteSchedule(RegionCatalog.GetLoadTaskName(), true);
				// ShowScreen's free-trial path depends on this plan info and treats null as no
				// connection.
				AppHost.PlanInfo = LoadPlanInfo();
				bool skipSignIn = false;
				// skipSignIn is true only for the Test edition and is passed on as
				// WindowLoadAfterComplete's isTestEdition. In the Test edition, TryActivateNow
				// runs only while the registry value "fts" is 0.
				if (AppHost.Edition == cEnumsAll.EditionKind.Test)
				{
					RegionCatalog.Logger.LogInfo("Skipped Sign In and free trial activate");
					skipSignIn = true;
					if (RegionCatalog.GetRegistryValue<int>("fts", 0) == 0)
					{
						TryActivateNow(false);
					}
				}
				FillUserDetails();
				CreateCustomIcon2();
				UpdateBottomStatus();
				OnAccessEnableDisable(true);
				mainTimer.Enabled = true;
				AppGlobals.Config.UpdateTrailStatus(RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
				if (screenHistory == null)
				{
					// The launch arguments are copied once. WindowLoadAfterComplete and the "stby"
					// branch later clear this list so the arguments are not acted on again.
					screenHistory = App.commandLineArgs.ToList();
				}
				// "stplaunch" is the argument the logon task created below passes. Startup toasts
				// apply only to unregistered apps or registered ones with key type 2.
				if (screenHistory.Contains("stplaunch"))
				{
					if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered || (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 2))
					{
						RegionCatalog.Registration.LoadFreePlan();
						// A free plan that exists but is inactive suppresses the startup toasts. A
						// missing free plan goes to the else branch and enables them.
						if (RegionCatalog.Registration.FreePlan != null && !RegionCatalog.Registration.FreePlan.GetIsActive())
						{
							RegionCatalog.Logger.LogInfo("Skipped StartUp Nags : {0}", new object[1]
							{
								"User PDL-CD Founds"
							});
						}
						else
						{
							SetTimersRuntime(ref resultToastTimer, "tosst1");
							// Each toast timer is disabled only when the VM check is on and the
							// machine is a virtual machine. In every other case it runs.
							resultToastTimer.Enabled = !AppHost.IsVmCheckEnabled || !AppHost.HardwareDetails.IsVirtualMachine;
							SetTimersRuntime(ref trayTimer, "tosstt");
							trayTimer.Enabled = !AppHost.IsVmCheckEnabled || !AppHost.HardwareDetails.IsVirtualMachine;
						}
					}
				}
				if (RegionCatalog.Settings.AutoLaunch)
				{
					// With auto-launch on, the logon task is created only when it does not already
					// exist, so repeated starts do not add duplicates. With auto-launch off, the
					// task is removed.
					if (!RegionCatalog.TaskManager.IsScheduleTaskExists(RegionCatalog.GetStartupTaskName()))
					{
						ScheduleInfo launchConfig = new ScheduleInfo();
						launchConfig.SetProgramPath(AppHost.GetUiExePath());
						launchConfig.SetArguments("stplaunch");
						launchConfig.SetTriggerType(TaskTriggerType.Logon);
						RegionCatalog.TaskManager.SetSchedule(launchConfig);
					}
				}
				else
				{
					RegionCatalog.TaskManager.DeleteSchedule(RegionCatalog.GetStartupTaskName(), true);
				}
				CloseSplash();
				if (!AppHost.IsPlanCheckDisabled)
				{
					// The plan worker is skipped when plan checking is disabled.
					planWorker.RunWorkerAsync();
				}
				if (screenHistory.Contains("stby"))
				{
					screenHistory = null;
					// Buy-now launch. On IE below 11 or country "in", the store opens directly,
					// and in silent mode the app then shuts down with code 0. Otherwise the trial
					// price is loaded when online before the store opens. The non-silent paths
					// return, which skips WindowLoadAfterComplete, the refresh timer and the test
					// notifications.
					if (AppHost.IeVersion.Major < 11 || AppHost.GetCountryCode(true).ToLower() == "in")
					{
						if (!AppHost.IsSilentMode())
						{
							WindowUtils.ShowMainWindow();
							ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
							AppHost.OpenBuyNow(null);
							return;
						}
						AppHost.OpenBuyNow(null);
						ShutDownApplication(0);
					}
					else
					{
						if (SizeFormatter.IsInternetAvailable())
						{
							LoadFreeTrialPrice(AppHost.GetCountryCode(true).ToLower());
						}
						WindowUtils.ShowMainWindow();
						ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
						AppHost.OpenBuyNow(null);
						return;
					}
				}
				if (!AppHost.IsFirstShowDone())
				{
					// The tray icon is hidden while the two initial screens are set up and shown
					// again afterwards. The "isfirstshow" flag is written first, so later
					// IsFirstShowDone checks see the first show as done.
					trayIcon.Visible = false;
					AppHost.IsMinimizedToTray = false;
					RegionCatalog.SetRegistryValue("isfirstshow", (short)1, RegistryValueKind.DWord);
					ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
					ChangeScreen(cEnumsAll.ScreenAction.IntialUdateScreen, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
					trayIcon.Visible = true;
					ShowMainWindow();
				}
				// Simplifies to: not a PPI build, or first show done, or not an auto-DB build. The
				// upgrade screen is skipped and "isppi" is left alone only for a PPI auto-DB build
				// whose first show is not yet done.
				if (!IsPpiBuild() || AppHost.IsFirstShowDone() || (IsPpiBuild() && !IsAutoDbBuild()))
				{
					ShowUpgradeScreen(false);
					RegionCatalog.SetRegistryValue("isppi", 0, RegistryValueKind.DWord);
				}
				// On an upgrade's first show where the first show is not yet done,
				// WindowLoadAfterComplete does not run. AppHost.IsUpgradeFirstShow therefore stays
				// set, and only the WSC timer starts, plus an automatic update when the plan
				// action is YesWithLatest.
				if (AppHost.IsUpgradeFirstShow)
				{
					AppHost.UpgradeShowSource = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin.From_UPGRADEFRISTSHOW;
					BuyNowCommon();
					if (!AppHost.IsFirstShowDone())
					{
						if (AppHost.PlanAction == TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.YesWithLatest)
						{
							AppHost.AutoStartUpdate = true;
							ChangeScreen(cEnumsAll.ScreenAction.Update, false, false);
						}
						StartWscTimer();
					}
					else
					{
						WindowLoadAfterComplete(skipSignIn);
					}
				}
				else
				{
					WindowLoadAfterComplete(skipSignIn);
				}
				// First refresh after 64 ms, then every 300000 ms, which is five minutes.
				refreshTimer = new System.Threading.Timer(ExecuteRefreshScan, null, 64, 300000);
				// Runs only when the IsShowNags app setting parses to 1. It raises each listed
				// tray and toast notifier once (the day-remaining notifier twice), then ten single
				// on-access notifications, and finally one batch notification for ten quarantined
				// items.
				if (ConfigurationManager.AppSettings["IsShowNags"] != null && Convert.ToInt16(ConfigurationManager.AppSettings["IsShowNags"]) == 1)
				{
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.StartupToaster2);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotifierSubExpired);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotifierDayRemaining);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotifierDayRemaining);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotifierSTPostReg);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotiferDis, TotalSecurityEngine.Base.cEnums.DiscountLevel.Dis_50);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.FreeTrailNotActivated);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotifierSTPostCardDetails);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayAccountNotActivate);
					LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayNotiferDisInfection, TotalSecurityEngine.Base.cEnums.DiscountLevel.Dis_50);
					List<cInfectedItemData> dataList = new List<cInfectedItemData>();
					for (int i = 1; i <= 10; i++)
					{
						cInfectedItemData item = new cInfectedItemData();
						item.FileName = $"test-{i}";
						item.IsSelected = true;
						item.FilePath = $"C:\\Users\\Quavatix\\Desktop\\abc{i}.pdf";
						item.FilePathTrim = $"C:\\Users\\Quavatix\\Desktop\\abc{i}.pdf";
						ShowOnAccessNotification(item);
					}
					for (int j = 1; j <= 10; j++)
					{
						cInfectedItemData cleanedItem = new cInfectedItemData();
						cleanedItem.FileName = $"test-{j}";
						cleanedItem.IsSelected = true;
						cleanedItem.oFinalStatus = TotalSecurityEngine.Base.cEnums.eActionToPerform.Quarantine;
						cleanedItem.FilePath = $"C:\\Users\\Quavatix\\Desktop\\abc{j}.pdf";
						cleanedItem.FilePathTrim = $"C:\\Users\\Quavatix\\Desktop\\abc{j}.pdf";
						dataList.Add(cleanedItem);
					}
					ShowOnAccessNotification(dataList);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|WindowLoadCompleted|", ex);
			}
		}

		/// <summary>
		/// isTestEdition is WindowLoadCompleted's skipSignIn. When it is false, the "firstshow" and
		/// "insdb" launches return early, which skips the workers, the firewall start, finishWorker
		/// and the WSC timer.
		/// </summary>
		public void WindowLoadAfterComplete(bool isTestEdition)
		{
			try
			{
				// Cleared so that a later call does not take the upgrade-first-show path in
				// WindowLoadCompleted again.
				AppHost.IsUpgradeFirstShow = false;
				short accountFlag = RegionCatalog.Registration.GetAccountFlag();
				IsShowMyAccount = accountFlag == 1;
				// A pending driver install takes priority: the update starts automatically, and
				// the command-line arguments and update workers are skipped this time.
				if (isDriverInstallPending)
				{
					AppHost.AutoStartUpdate = true;
					ChangeScreen(cEnumsAll.ScreenAction.Update, false, false);
					ShowMainWindow();
					isDriverInstallPending = false;
				}
				else
				{
					if (screenHistory != null)
					{
						// Scan arguments take precedence in the order "scnq", "scnc", "scnd". They
						// are ignored while the app is busy, and an unregistered app gets Overview
						// instead of a scan.
						if (screenHistory.Contains("scnq") || screenHistory.Contains("scnc") || screenHistory.Contains("scnd"))
						{
							if (!AppHost.IsBusy())
							{
								WindowUtils.ShowMainWindow();
								if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
								{
									if (screenHistory.Contains("scnq"))
									{
										RegionCatalog.Settings.oScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
									}
									else if (screenHistory.Contains("scnc"))
									{
										RegionCatalog.Settings.oScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan;
									}
									else if (screenHistory.Contains("scnd"))
									{
										RegionCatalog.Settings.oScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan;
									}
									ChangeScreen(cEnumsAll.ScreenAction.Scan, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
									StartCompleteScan(null);
								}
								else
								{
									ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
								}
							}
						}
						else
						{
							// Applied again here, because the screens opened earlier during load
							// may have brought the window forward.
							if (AppHost.StartMinimized)
							{
								MinimizeToTray(false);
							}
							if (App.commandLineArgs.Contains("minimize"))
							{
								MinimizeToTray(false);
								// A "minimize" launch comes from the one-time scan task, and that
								// task is removed here so it runs only once.
								RegionCatalog.TaskManager.DeleteSchedule(RegionCatalog.GetOneTimeScanTaskName(), false);
							}
							if (App.commandLineArgs.Contains("rebootshow"))
							{
								try
								{
									RegionCatalog.TaskManager.DeleteSchedule(RegionCatalog.GetRebootTaskName(), true);
									ShowMainWindow();
									ChangeScreen(cEnumsAll.ScreenAction.Finish, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
								}
								catch (Exception exception)
								{
									RegionCatalog.Logger.LogError("MainWindowViewModel|ShowApplication| show on top|", exception);
								}
							}
							else
							{
								RegionCatalog.Logger.LogInfo(string.Join(",", App.commandLineArgs.ToArray()));
								if (App.commandLineArgs.Contains("/cntxtmenu"))
								{
									WindowUtils.ShowMainWindow();
									if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
									{
										// Arguments pass through StripSlashes, and each resulting
										// path is logged.
										List<string> list = App.commandLineArgs.Select(StripSlashes).ToList();
										foreach (string item in list)
										{
											RegionCatalog.Logger.LogInfo("Context Menu Path : {0}", new object[1]
											{
												item
											});
										}
										// Drops the first two entries, leaving only the paths to
										// scan. Index 1 is removed before index 0 so that index 0
										// still refers to the original first entry. Fewer than two
										// entries would throw, and the outer catch would log it.
										list.RemoveAt(1);
										list.RemoveAt(0);
										// The context-menu scan starts only when the custom scan
										// settings accept the path list.
										if (RegionCatalog.Settings.SetCustomScanSettings(list))
										{
											RegionCatalog.Settings.oScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.ContextMenuScan;
											ChangeScreen(cEnumsAll.ScreenAction.Scan, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
											StartCompleteScan(null);
										}
										list = null;
									}
									else
									{
										ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
										OpenActivationNag(null);
									}
								}
								else if (RegionCatalog.Settings.AutoScan || App.commandLineArgs.Contains("firstshow") || App.commandLineArgs.Contains("bgshow"))
								{
									// On "firstshow", the weekly schedule is created before the
									// edition check, so it exists even when the non-test edition
									// returns right after.
									if (App.commandLineArgs.Contains("firstshow"))
									{
										CreateWeeklySchedular();
										if (!isTestEdition)
										{
											return;
										}
										if (AppHost.IsFirstShowDone())
										{
											if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
											{
												RegionCatalog.Settings.oScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
												ChangeScreen(cEnumsAll.ScreenAction.Scan, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
												StartCompleteScan(null);
											}
											else
											{
												ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
											}
										}
										else
										{
											// Boxed as object because it is passed to
											// ChangeScreen's third argument. For a PPI auto-DB
											// build with an update view model, the protected
											// screen is requested on that model and false is
											// passed instead.
											object showProtected = RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
											if (IsPpiBuild() && IsAutoDbBuild())
											{
												if (UpdateViewModel != null)
												{
													UpdateViewModel.ShowProtectedScreen = true;
													showProtected = false;
												}
												// Both build flags and the first-show flag are
												// reset, so this branch runs only on the first
												// launch.
												RegionCatalog.SetRegistryValue("isppi", 0, RegistryValueKind.DWord);
												RegionCatalog.SetRegistryValue("isautodb", 0, RegistryValueKind.DWord);
											}
											RegionCatalog.SetRegistryValue("isfirstshow", (short)1, RegistryValueKind.DWord);
											AppHost.AutoStartUpdate = true;
											ChangeScreen(cEnumsAll.ScreenAction.Update, false, showProtected);
										}
									}
									else if (App.commandLineArgs.Contains("minimize"))
									{
										RegionCatalog.Logger.LogInfo("Skip auto scan : {0}", new object[1]
										{
											"Minimize cmd received"
										});
										LoadInitialScreen();
									}
									else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
									{
										RegionCatalog.Settings.oScanSettings.ScanType = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
										ChangeScreen(cEnumsAll.ScreenAction.Scan, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
										StartCompleteScan(null);
									}
									else
									{
										ChangeScreen(cEnumsAll.ScreenAction.Overview, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
									}
								}
								else if (App.commandLineArgs.Contains("insdb"))
								{
									CreateWeeklySchedular();
									RegionCatalog.SetRegistryValue("isfirstshow", (short)1, RegistryValueKind.DWord);
									if (!isTestEdition)
									{
										return;
									}
									AppHost.AutoStartUpdate = true;
									ChangeScreen(cEnumsAll.ScreenAction.Update, false, false);
								}
								else if (App.commandLineArgs.Contains("onlyins"))
								{
									CreateWeeklySchedular();
									RegionCatalog.SetRegistryValue("isfirstshow", (short)1, RegistryValueKind.DWord);
									// For "onlyins" in a non-test edition, the method returns
									// early when the account window is shown. Otherwise the
									// initial screen loads.
									if (!isTestEdition && ShowAccountWindow())
									{
										return;
									}
									LoadInitialScreen();
								}
								else
								{
									LoadInitialScreen();
								}
							}
						}
					}
					// The update check (cardDetailWorker) runs when auto-update is allowed; otherwise
					// the update-settings worker runs when auto-update is off.
					if (!cardDetailWorker.IsBusy && !AppHost.IsBusy() && IsAllowAutoUpdate(false))
					{
						cardDetailWorker.RunWorkerAsync();
					}
					else if (!updateSettingsWorker.IsBusy && !RegionCatalog.Settings.oUpdateSettings.AutoUpdate)
					{
						updateSettingsWorker.RunWorkerAsync();
					}
					// Cleared after routing so the launch arguments are not acted on again.
					screenHistory = null;
				}
				// The firewall shield restarts in the background, with notices suppressed, when
				// the firewall is on or the registry value "firewallauto" is set, the app is
				// registered and the shields worker is idle.
				if ((RegionCatalog.Settings.FireWallOn || RegionCatalog.GetRegistryValue<bool>("firewallauto", false)) && RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && !AccessSettings.ShieldsWorker.IsBusy)
				{
					AccessSettings.ShowNotices = false;
					AccessSettings.IsRestartPending = true;
					AccessSettings.ShieldsWorker.RunWorkerAsync(cEnumsAll.ShieldType.FIREWALL);
				}
				// Started without an IsBusy check. If the worker is already running,
				// BackgroundWorker throws InvalidOperationException, which the catch below logs,
				// and StartWscTimer is then skipped.
				finishWorker.RunWorkerAsync();
				StartWscTimer();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError($"MainWindowViewModel|WindowLoadAfterComplete|", ex);
			}
		}
	}
}
