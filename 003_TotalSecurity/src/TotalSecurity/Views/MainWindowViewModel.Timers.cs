/*
 * Runs the main window's timer-driven and background work: a four-frame tray icon animation, the
 * update, database, notification and toast timers, activation and upgrade checks, and the close
 * and exit paths. BackgroundWorker DoWork handlers call the check methods off the UI thread, and
 * their completion handlers re-arm the timers. Each re-armed timer can take its interval from
 * registry minutes through SetTimersRuntime. Work that touches windows goes to the application
 * dispatcher through DispatcherHelper.Invoke. State shared between calls lives in timer Tag
 * counters, currentDateRangeConfig, isUserInitiated and the refreshIntervalMinutes frame counter,
 * and most methods catch and log their own exceptions instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Policy;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using TotalSecurity;
using TotalSecurity.ActService;
using TotalSecurity.Views;
using TotalSecurityEngine;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using Microsoft.VisualBasic;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using TotalSecurityEngine.Upgrader;
using System.Windows.Interop;
using System.Timers;
using System.Data.SQLite;
using System.Management;
using System.Runtime.Remoting.Messaging;
using Newtonsoft.Json;
using System.Web;
using ScreenAction = TotalSecurityEngine.Base.cEnumsAll.ScreenAction;
using ScreenId = TotalSecurityEngine.Base.cEnumsAll.ScreenId;
using EditionKind = TotalSecurityEngine.Base.cEnumsAll.EditionKind;
using DiscountLevel = TotalSecurityEngine.Base.cEnums.DiscountLevel;

namespace TotalSecurity.Views
{
	public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		// Shutdown delegates made once and reused (CloseApp, HandleClose, ConfirmExit).
		private static System.Action closeAppAction, closeAfterDialogAction, exitAppAction;

        /// <summary>
        /// Closes the window either by shutting the application down or by hiding it in the tray,
        /// chosen by the closeonexit registry value.
        /// </summary>
        internal void CloseApp()
		{
			try
			{
				// Convert.ToBoolean maps any nonzero DWORD to true, so 1 or 2 both mean exit,
				// while 0 or a missing value (default 0) means minimise to the tray.
				if (Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0)))
				{
                    Dispatcher dispatcher = Application.Current.Dispatcher;
                    // The shutdown delegate is built on first use and kept in the static field, so
                    // later calls reuse the same instance.
                    System.Action action = closeAppAction;
					if (action == null)
					{
						action = (closeAppAction = new System.Action(ShutdownApplication));
					}
					DispatcherHelper.Invoke(dispatcher, action);
				}
				else
				{
					// An open slider is closed before minimising so it is not left showing over a
					// hidden window.
					if (SliderUtils.IsSliderInWindow)
					{
						CloseOpenSlider(false);
					}
					MinimizeToTray(true);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|CloseApp|", ex);
			}
		}
        /// <summary>
        /// Only isForced is stored, in IsDatabaseUpdateForced, before the worker starts, so the
        /// worker reads it from the property. RunWorkerAsync on a worker that is still busy throws
        /// InvalidOperationException, which is caught and logged, so an overlapping request is
        /// dropped.
        /// </summary>
        private void StartDatabaseUpdate(bool isUserInitiated, bool showProgress, bool isForced)
        {
            try
            {
                this.IsDatabaseUpdateForced = isForced;
                this.databaseUpdateWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|StartDatabaseUpdator|", new object[0]), ex);
            }
        }
        /// <summary>
        /// Chooses the UI by the generic type: a single cInfectedItemData shows an on-access
        /// notifier and a List&lt;cInfectedItemData&gt; reports cleaned items. Any other T does
        /// nothing.
        /// </summary>
        public void ShowOnAccessNotification<T>(T item)
        {
            try
            {
                if (typeof(T) == typeof(cInfectedItemData))
                {
                    MainWindowViewModel.OnAccessItemNotifier<T> notifier = new MainWindowViewModel.OnAccessItemNotifier<T>();
                    notifier.owner = this;
                    notifier.item = new cInfectedItemData();
                    notifier.item = (cInfectedItemData)Convert.ChangeType(item, typeof(T));
                    // The helper object is handed to the dispatcher, and its item reference is
                    // cleared once Invoke returns.
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new System.Action(notifier.ShowItem));
                    notifier.item = null;
                }
                else if (typeof(T) == typeof(List<cInfectedItemData>))
                {
                    MainWindowViewModel.CleanedItemsReporter<T> reporter = new MainWindowViewModel.CleanedItemsReporter<T>();
                    reporter.owner = this;
                    reporter.cleanedItems = new List<cInfectedItemData>();
                    reporter.cleanedItems = (List<cInfectedItemData>)Convert.ChangeType(item, typeof(T));
                    // A null or empty list returns before anything is queued on the dispatcher.
                    if (reporter.cleanedItems == null || reporter.cleanedItems.Count<cInfectedItemData>() == 0)
                    {
                        return;
                    }
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, new System.Action(reporter.ReportCleanedItems));
                    reporter.cleanedItems = null;
                }
            }
            catch (Exception ex)
            {
                // On failure both pending notification fields are cleared, so a stale item or
                // firewall entry is not shown later.
                RegionCatalog.Logger.LogError("MainWindowViewModel|ShowOnAccessNotification|", ex);
                this.pendingItemNotification = null;
                this.pendingFirewallNotification = null;
            }
        }
        /// <summary>
        /// Wraps the firewall entry in a ManagedAppAdder and runs AddManagedApp on the dispatcher.
        /// Failures clear both pending notification fields.
        /// </summary>
        public void ShowFirewallNotification(global::AppEntry app)
        {
            System.Action action = null;
            MainWindowViewModel.ManagedAppAdder adder = new MainWindowViewModel.ManagedAppAdder();
            adder.app = app;
            adder.owner = this;
            try
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                System.Action action2 = action;
                if (action2 == null)
                {
                    action2 = (action = new System.Action(adder.AddManagedApp));
                }
                DispatcherHelper.Invoke(dispatcher, action2);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ShowFirewallNotification|", ex);
                this.pendingItemNotification = null;
                this.pendingFirewallNotification = null;
            }
        }
        /// <summary>
        /// Sets up the animation without starting it. The frame counter starts at 1 and frames
        /// change every 298 ms, so one full cycle of four icons takes about 1.19 s.
        /// AnimateShellTray enables the timer.
        /// </summary>
        public void InitializeShellTrayForAnimation()
        {
            try
            {
                this.refreshIntervalMinutes = 1;
                this.animationTimer.Interval = 298.0;
                this.animationTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnShellTrayAnimationElapsed);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|InitializeShellTrayForAnimation|", ex);
            }
        }
        /// <summary>
        /// Each tick shows one icon and stores the next frame number. Traced from 1: icon two, then
        /// 3 → icon three, then 2 → icon one, then 4 → icon four, then back to 1. A value outside
        /// 1–4 changes nothing and stays stuck.
        /// </summary>
        private void OnShellTrayAnimationElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            try
            {
                int frame = this.refreshIntervalMinutes;
                if (frame != 1)
                {
                    if (frame != 2)
                    {
                        if (frame != 3)
                        {
                            if (frame == 4)
                            {
                                this.trayIcon.Icon = Resources2.GetIconFour();
                                this.refreshIntervalMinutes = 1;
                            }
                        }
                        else
                        {
                            this.trayIcon.Icon = Resources2.GetIconThree();
                            this.refreshIntervalMinutes = 2;
                        }
                    }
                    else
                    {
                        this.trayIcon.Icon = Resources2.GetIconOne();
                        this.refreshIntervalMinutes = 4;
                    }
                }
                else
                {
                    this.trayIcon.Icon = Resources2.GetIconTwo();
                    this.refreshIntervalMinutes = 3;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|oShellTrayAnimaton_Timer_Elapsed|", ex);
            }
        }
		/// <summary>
		/// Shows an info balloon through ShowShellTrayIcon unless the app started minimised, then
		/// sets the tooltip, makes the icon visible and starts the frame timer.
		/// </summary>
		public void AnimateShellTray(string message)
		{
			try
			{
				if (!AppHost.StartMinimized)
				{
					// This runs only when StartMinimized is not set. A message over 65 characters becomes its
					// first 62 plus "..", 64 in all, and shorter ones pass unchanged. The tray
					// text below is cut to at most 63 characters.
					if (!string.IsNullOrEmpty(message) && message.Length > 65)
					{
						message = message.Substring(0, 62) + "..";
					}
					this.ShowShellTrayIcon(3, RegionCatalog.GetProductName(), message, ToolTipIcon.Info, "");
				}
                // NotifyIcon in the .NET Framework rejects tooltip text over 63 characters, hence
                // the cut. Example: a 70-character message under StartMinimized becomes its first
                // 61 characters plus "..", 63 in all. A null message passes through as null.
                this.trayIcon.Text = (message != null && message.Length > 63) ? message.Substring(0, 61) + ".." : message;
                this.trayIcon.Visible = true;
                this.animationTimer.Enabled = true;
            }
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|AnimateShellTray|", ex);
			}
		}
		/// <summary>
		/// Turns the frame timer off first so no further frames are scheduled, then restores the
		/// tooltip and the normal application icon.
		/// </summary>
		public void StopShellTrayAnimation()
		{
			try
			{
                this.animationTimer.Enabled = false;
                // The tooltip shows the product name normally and the IDS_NOTIFY_TITLE1 text while
                // the app is minimised to the tray.
                this.trayIcon.Text = ((!AppHost.IsMinimizedToTray) ? RegionCatalog.GetProductName() : StringResources.GetString("IDS_NOTIFY_TITLE1"));
                this.trayIcon.Icon = Resources2.GetApplicationIcon();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|StopShellTrayAnimation|", ex);
			}
		}
		/// <summary>
		/// Opens the ActivateNow screen on the plan screen with default flags and options and an
		/// unknown discount level.
		/// </summary>
		private void ActivateNow(object parameter)
		{
			try
			{
				this.ChangeScreen(ScreenAction.ActivateNow, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), ScreenId.PlanScreen, DiscountLevel.Unknown);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ActivateNow|", ex);
			}
		}
		/// <summary>
		/// Registers a weekly scan task, named by GetScanTaskName, that runs the UI executable with
		/// "scnq" on the weekday of the call, starting now.
		/// </summary>
		private void CreateWeeklySchedular()
		{
			try
			{
				int value = 0;
				DateTime now = DateTime.Now;
				// The values are the DaysOfTheWeek bit flags of the TaskScheduler library, Sunday
				// = 1 up to Saturday = 64. Example: a call on Wednesday gives 8, so the task
				// repeats every Wednesday.
				switch (now.DayOfWeek)
				{
					case DayOfWeek.Monday:
						value = 2;
						break;
					case DayOfWeek.Tuesday:
						value = 4;
						break;
					case DayOfWeek.Wednesday:
						value = 8;
						break;
					case DayOfWeek.Thursday:
						value = 16;
						break;
					case DayOfWeek.Friday:
						value = 32;
						break;
					case DayOfWeek.Saturday:
						value = 64;
						break;
					case DayOfWeek.Sunday:
						value = 1;
						break;
				}
				ScheduleInfo scheduleConfig = new ScheduleInfo();
				scheduleConfig.SetTaskName(RegionCatalog.GetScanTaskName());
				scheduleConfig.SetProgramPath(AppHost.GetUiExePath());
				scheduleConfig.SetArguments("scnq");
				scheduleConfig.SetTriggerType(TaskTriggerType.Weekly);
				scheduleConfig.SetWeeklyTrigger(new WeeklyTrigger
				{
					DaysOfWeek = (DaysOfTheWeek)Convert.ToInt16(value),
					StartBoundary = DateTime.Now
				});
				// The built ScheduleInfo goes to the task manager in one call, and any failure is
				// logged.
				RegionCatalog.TaskManager.SetSchedule(scheduleConfig);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|CreateWeeklySchedular|", ex);
			}
		}
		/// <summary>
		/// With enable true, StopFilterSsl receives the firewall's IsAllowHTTPS setting. With
		/// enable false it always receives false.
		/// </summary>
		private void EnableDisableSSL(bool enable)
		{
			try
			{
				if (enable)
				{
					AppGlobals.Session.StopFilterSsl(RegionCatalog.Settings.GetFireWallSettings().IsAllowHTTPS);
				}
				else
				{
					AppGlobals.Session.StopFilterSsl(enable);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|EnableDisableSSL|", ex);
			}
		}
		/// <summary>
		/// Only a string argument is shown, and other values are ignored. This runs on the worker
		/// thread because ShowToastNotification waits for the helper process to exit.
		/// </summary>
		private void ToastNotificationDoWork(object sender, DoWorkEventArgs args)
		{
			try
			{
				if (args.Argument is string)
				{
					string message = (string)args.Argument;
					this.ShowToastNotification(message);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgToastNotification_DoWork|", ex);
			}
		}
		private void ShowToastNotification(string message)
		{
			Process process = null;
			try
			{
				// The helper executable is looked up in the install folder. When it is missing,
				// nothing is shown and nothing is logged.
				string toastPath = Path.Combine(RegionCatalog.GetInstallPath(), "ToastNotification.exe");
				if (System.IO.File.Exists(toastPath))
				{
					process = new Process();
					process.StartInfo.FileName = toastPath;
					// The current module's file name becomes the first argument: directory
					// removed, then the last four characters (the extension) cut. Example:
					// "C:\\Apps\\Main.exe" gives "Main.exe", then "Main", so the arguments are
					// "Main " followed by the message.
					string fileName = Process.GetCurrentProcess().MainModule.FileVersionInfo.FileName;
					fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
					fileName = fileName.Substring(0, fileName.Length - 4);
					process.StartInfo.Arguments = fileName + " " + message;
					process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.CreateNoWindow = true;
					process.Start();
					// Blocks the calling thread until the toast process ends.
					process.WaitForExit();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowToastNotification|", ex);
			}
		}
		/// <summary>
		/// Returns true only when all of these hold: the licence holder is present, the country is us, uk or au, the
		/// status is Trial with at most 5 days installed, the order file deserializes to a non-null value,
		/// and its OrderDate is at least one hour before the current UTC time. An order 45 minutes
		/// old gives false; one 90 minutes old gives true.
		/// </summary>
		public bool CheckActReminder2(out cCdnOrderParam orderParam)
		{
			bool result = false;
			orderParam = null;
			UpgradeManager upgradeManager = null;
			cCdnOrderParam cCdnOrderParam = null;
			try
			{
				// orderParam is assigned again in finally, so every exit, early returns included,
				// hands back whatever order object was loaded, or null.
				orderParam = cCdnOrderParam;
				upgradeManager = new UpgradeManager();
				if (RegionCatalog.Registration == null)
				{
					return result;
				}
				RegionCatalog.Registration.Reload();
				// Any country other than us, uk or au, or any status other than Trial, or more
				// than 5 days installed returns false before any download.
				if ((AppHost.GetCountryCode(true).ToLower() != "us" && AppHost.GetCountryCode(true).ToLower() != "uk" && AppHost.GetCountryCode(true).ToLower() != "au") || (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Trial || RegionCatalog.Registration.GetDetails().GetDaysInstalled() > 5))
				{
					return result;
				}
				string s = string.Empty;
				// When the download fails, the method goes on and reads whatever order file is
				// already stored at GetCdnOrderPath. An empty downloaded page returns false
				// instead.
				if (upgradeManager.FileDownloader.TryDownloadPage(AppHost.GetCdnOrderUrl(), out s))
				{
					if (string.IsNullOrEmpty(s))
					{
						return result;
					}
					RegionCatalog.Logger.WriteToFile(s, AppHost.GetCdnOrderPath(), false);
				}
				if (!RegionCatalog.Serializer.TryLoadObjectFromXml<cCdnOrderParam>(ref cCdnOrderParam, AppHost.GetCdnOrderPath()))
				{
					RegionCatalog.Logger.LogInfo("CheckActReminder()|curropt file downloaded unable to Deserialize skipping", new object[0]);
					return result;
				}
				if (cCdnOrderParam != null)
				{
					result = (DateTime.UtcNow.Subtract(cCdnOrderParam.OrderDate).TotalHours >= 1.0);
					return result;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("{0}|CheckActReminder()|exception:", this), ex);
			}
			finally
			{
				orderParam = cCdnOrderParam;
			}
			// Reached when the file loads as null or an exception was logged.
			return false;
		}
		/// <summary>
		/// Tag 0 marks the first pass and 1 the follow-up pass. Registered with key type 1 stops the
		/// timer for good.
		/// </summary>
		private void OnResultToasterTick(object sender, System.EventArgs args)
		{
			cCdnOrderParam cCdnOrderParam = null;
			try
			{
				// A Registered key of type 1 switches the timer off before anything is shown, even
				// on the first pass.
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 1)
				{
					this.resultToastTimer.Enabled = false;
					return;
				}
				// On the first pass nothing is shown when the command line holds "firstshow". Later passes
				// always reach the notifiers.
				if (!App.commandLineArgs.Contains("firstshow") || Convert.ToInt32(this.resultToastTimer.Tag) != 0)
				{
					// The free plan is reloaded so the notifiers below see current registration
					// data.
					RegionCatalog.Registration.LoadFreePlan();
					int viewCount = 1;
					int nFoundItem = RegionCatalog.ScanHistory.GetLatestScanRecord().nFoundItem;
					// This branch is only for the first pass: an expired subscription with key
					// type 2 shows the startup notifier with false.
					if (Convert.ToInt32(this.resultToastTimer.Tag) == 0 && !AppHost.IsUninstallInProgress() && RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired && RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
					{
						LegalDocuments.Notifications.ShowStartupNotifier(false);
					}
					else if (!AppHost.IsUninstallInProgress())
					{
						// The not-activated tray notice needs all three: edition other than 3, no
						// external setup running and a dntshowact value of 0.
						if (AppHost.Edition != (EditionKind)3 && !AppHost.IsExternalSetupInProgress() && RegionCatalog.GetRegistryValue<int>("dntshowact", 0) == 0)
						{
							LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.TrayAccountNotActivate, DiscountLevel.Unknown, null, null);
						}
						else if (Convert.ToInt32(this.resultToastTimer.Tag) == 0 && this.CheckActReminder2(out cCdnOrderParam))
						{
							// Counts activation reminder views in the registry. Example: a stored
							// aroview of 3 is written back as 4 before the reminder is shown.
							viewCount = RegionCatalog.GetRegistryValue<int>("aroview", 0);
							RegionCatalog.SetRegistryValue<int>("aroview", ++viewCount, RegistryValueKind.DWord);
							LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.activationreminder, DiscountLevel.Unknown, null, null);
						}
						else
						{
							// The startup notifier gets true only on the first pass when the app
							// was started minimised.
							LegalDocuments.Notifications.ShowStartupNotifier(Convert.ToInt32(this.resultToastTimer.Tag) == 0 && AppHost.StartMinimized);
						}
					}
				}
				// Only the first pass reschedules, and only while the days since the install date are at most
				// ToastInstallDays. Convert.ToInt32 rounds the day count to the nearest whole number. The
				// 13,800,000 ms (230 minutes) is replaced by the "tosstnext" minutes when that
				// value is positive. The second pass always turns the timer off.
				if (Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetInstallDate()).TotalDays) <= AppHost.ToastInstallDays && Convert.ToInt32(this.resultToastTimer.Tag) == 0)
				{
                    // Enabled is set before the new interval. SetTimersRuntime then may replace
                    // it, and Tag 1 marks the next tick as the follow-up pass.
                    this.resultToastTimer.Enabled = true;
                    this.resultToastTimer.Interval = 13800000;
					this.SetTimersRuntime(ref this.resultToastTimer, "tosstnext");
					this.resultToastTimer.Tag = 1;
				}
				else
				{
                    this.resultToastTimer.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|TimerResToaster_Tick|", ex);
			}
		}
		/// <summary>
		/// Reads a minute count from the registry under key and converts it to milliseconds.
		/// Example: 5 gives 300,000 ms. A value of 0, a missing key or a negative number leaves the
		/// current interval unchanged.
		/// </summary>
		private void SetTimersRuntime(ref System.Windows.Forms.Timer timer, string key)
		{
			try
			{
				int minutes = RegionCatalog.GetRegistryValue<int>(key, 0);
				if (minutes > 0)
				{
					timer.Interval = 60000 * minutes;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SetTimersRuntime|", ex);
			}
		}
		/// <summary>
		/// With openInBrowser the URL is passed to Process.Start and opens in the shell's default
		/// handler. Otherwise PixelFirer.FirePixel runs on a thread-pool thread, so its errors are
		/// not caught by this try.
		/// </summary>
		public void FirePixelInWeb2(string url, bool openInBrowser)
		{
			MainWindowViewModel.PixelFirer pixelFirer = new MainWindowViewModel.PixelFirer();
			pixelFirer.url = url;
			try
			{
				if (openInBrowser)
				{
					Process.Start(pixelFirer.url);
				}
				else
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(pixelFirer.FirePixel));
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("FirePixelInWeb()|url:{0}", pixelFirer.url), ex);
			}
		}
		private void OnWebBrowserDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs args)
		{
		}
		/// <summary>
		/// Worker body for the full upgrade check. Its completion handler below re-arms the
		/// notification timer.
		/// </summary>
		private void OnAllUpgradeCheckDoWork(object sender, DoWorkEventArgs args)
		{
			try
			{
				this.UpgradeAllUrl();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgCheckForALLUpgrade_DoWork|", ex);
			}
		}
		private void OnAllUpgradeCheckCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			try
			{
				this.SetNotificationSettings();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgCheckForALLUpgrade_RunWorkerCompleted|", ex);
			}
		}
		/// <summary>
		/// Does nothing when upgradeChecker is null.
		/// </summary>
		private void UpgradeAllUrl()
		{
			try
			{
				if (this.upgradeChecker != null)
				{
					this.CheckPhoneAndAppUpdate();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|UpgradeALLURL|", ex);
			}
		}
		/// <summary>
		/// Runs an update check, saves the support phone values to the registry, refreshes the
		/// screen by activation state, then handles the result. It is called from worker threads,
		/// and window work goes through the dispatcher.
		/// </summary>
		private void CheckPhoneAndAppUpdate()
		{
			try
			{
				// isUserInitiated decides whether other windows are closed and whether "no
				// internet" and "up to date" dialogs appear. The update timer tick sets it to
				// false.
				if (this.isUserInitiated)
				{
					WindowUtils.CloseOtherWindows("MainWindowWindow", true);
					if (!SizeFormatter.IsInternetAvailable())
					{
						DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_INTERNET_ERROR"), MessageButtons.OK, false, false);
						return;
					}
				}
				UpdateStatus upgradeResult = this.upgradeChecker.CheckForUpdates(false, true);
				// Where the in-app number came from is not in the sources: the stored one is kept.
				string inAppPhone = RegionCatalog.GetRegistryValue<string>("TELNO_INAPP", string.Empty);
				// TELNO_INAPP is written even when empty, while TELNO keeps its old value when
				// none is returned. Each value was written twice, the second time to the other
				// registry view; Mono has one view.
				RegionCatalog.SetRegistryValue<string>("TELNO_INAPP", inAppPhone, RegistryValueKind.String);
				RegionCatalog.SetRegistryValue<string>("TELNO_INAPP", inAppPhone, RegistryValueKind.String);
				bool isTELNO_Server = false;
				// isTELNO_Server is filled by the checker, and ISTELNO stores it as 1 or 0 on
				// every run, even when no number came back.
				string phoneNumber = this.upgradeChecker.GetSupportPhoneNumber(out isTELNO_Server);
				if (!string.IsNullOrEmpty(phoneNumber))
				{
                    RegionCatalog.SetRegistryValue<string>("TELNO", phoneNumber, RegistryValueKind.String);
                    RegionCatalog.SetRegistryValue<string>("TELNO", phoneNumber, RegistryValueKind.String);
				}
				RegionCatalog.SetRegistryValue<int>("ISTELNO", isTELNO_Server ? 1 : 0, RegistryValueKind.DWord);
				this.SetScreenByActivation();
				// Upgrade prompts are skipped while an uninstall is in progress, but the phone values above are
				// still saved.
				if (!AppHost.IsUninstallInProgress())
				{
					switch (upgradeResult)
					{
						case UpdateStatus.AppAvailable:
							{
								// A mandatory first update is accepted without asking. Otherwise
								// Ask runs on the dispatcher, and accepted is read right after the
								// Invoke call, so the code relies on the answer being set by then.
								MainWindowViewModel.UpgradePrompt upgradePrompt = new MainWindowViewModel.UpgradePrompt();
								upgradePrompt.owner = this;
								upgradePrompt.accepted = false;
								// First throws on an empty Updates list, which would end in the
								// catch below.
								bool isMandtory = this.upgradeChecker.Updates.First<cUpgrade>().IsMandtory;
								if (isMandtory)
								{
									upgradePrompt.accepted = true;
								}
								else
								{
									Dispatcher dispatcher = Application.Current.Dispatcher;
									DispatcherHelper.Invoke(dispatcher, new System.Action(upgradePrompt.Ask));
								}
								if (upgradePrompt.accepted)
								{
									// AppOpenInUrl updates open a web page. Any other type
									// switches to the Update screen.
									eUpgradeType updateType = this.upgradeChecker.Updates.First<cUpgrade>().UpdateType;
									if (updateType == eUpgradeType.AppOpenInUrl)
									{
										this.upgradeChecker.OpenUpdateUrl();
									}
									else
									{
										this.ChangeScreen(ScreenAction.Update, false, null, default(ProtectionEnums.PageFlags), default(ProtectionEnums.PageOptions), ScreenId.PlanScreen, DiscountLevel.Unknown);
									}
								}
								return;
							}
						// None, ConnectionError and UnknownError end silently. Only a
						// user-initiated check reports that the app is up to date.
						case UpdateStatus.None:
							return;
						case UpdateStatus.UptoDate:
							{
								if (this.isUserInitiated)
								{
									DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_APPUPTODATE"), MessageButtons.OK, false, false);
								}
								return;
							}
						case UpdateStatus.ConnectionError:
							return;
						case UpdateStatus.UnknownError:
							return;
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|CheckPhoneandAppUpdate|", ex);
			}
		}
		/// <summary>
		/// Worker body for the periodic update check. The timer tick sets isUserInitiated to false
		/// before starting the worker.
		/// </summary>
		private void OnUpdateCheckDoWork(object sender, DoWorkEventArgs args)
		{
			try
			{
				this.CheckPhoneAndAppUpdate();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgCheckForUpdate_DoWork|", ex);
			}
		}
		/// <summary>
		/// Completion handler of the update check worker.
		/// </summary>
		private void CloseShell(object sender, RunWorkerCompletedEventArgs args)
		{
			try
			{
				// Each completed update check re-arms the database timer and then the notification
				// timer before ReloadExcludeFiles runs.
				this.UpdateDbUpdateTimer();
				this.SetNotificationSettings();
				AppGlobals.Config.ReloadExcludeFiles();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgCheckForUpdate_RunWorkerCompleted|", ex);
			}
		}
		/// <summary>
		/// Applies the "dbupdt" minutes from the registry, sets Enabled from IsAllowAutoUpdate,
		/// then calls Start.
		/// </summary>
		internal void UpdateDbUpdateTimer()
		{
			try
			{
				this.SetTimersRuntime(ref this.databaseUpdateTimer, "dbupdt");
                this.databaseUpdateTimer.Enabled = this.IsAllowAutoUpdate(false);
				this.databaseUpdateTimer.Start();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|UpdateDbUpdateTimer|", ex);
			}
		}
		/// <summary>
		/// Loads the notification schedule from the notify config file and arms the notification
		/// timer. A matching day range sets the first delay and the impression limit, and the
		/// registry "tosoff" minutes are used otherwise.
		/// </summary>
		internal void SetNotificationSettings()
		{
			try
			{
				cNotifyInfo cNotifyInfo = null;
				bool useDefault = true;
				if (RegionCatalog.Serializer.TryLoadObjectFromXml<cNotifyInfo>(ref cNotifyInfo, AppHost.GetNotifyConfigPath()))
				{
					List<cDateRangeConfig> dateRangeConfig = cNotifyInfo.DateRangeConfig;
					int installedDays = RegionCatalog.Registration.GetDetails().GetDaysInstalled();
                    // The first range wins where StartDayRange ≤ installed days ≤
                    // EndDayRange, and an end of 0 means open-ended. With ranges 0–7 and 8–0,
                    // day 10 matches the second. A null DateRangeConfig throws here and is logged,
                    // and the timer is not re-enabled.
                    this.currentDateRangeConfig = dateRangeConfig.FirstOrDefault(delegate(cDateRangeConfig range)
					{
						int startInstalleDays = range.StartDayRange;
						int endInstalleDays = range.EndDayRange;
						return startInstalleDays <= installedDays && (endInstalleDays >= installedDays || endInstalleDays == 0);
					});
                    if (this.currentDateRangeConfig != null)
					{
                        // FirstShowTime is in minutes. Example: 15 gives 900,000 ms.
                        // impressionCount is taken from the same range.
                        this.notificationTimer.Interval = 60000 * this.currentDateRangeConfig.FirstShowTime;
						this.impressionCount = this.currentDateRangeConfig.Impressions;
						useDefault = false;
					}
					else
					{
						RegionCatalog.Logger.LogInfo("MainWindowViewModel|SetNotificationSettings|no LsConfig for current daterange found| current install days :" + installedDays, new object[0]);
					}
				}
				if (useDefault)
				{
					// When the file cannot be loaded or no range matches, only a positive "tosoff"
					// value changes the interval. The timer is enabled either way.
					this.SetTimersRuntime(ref this.notificationTimer, "tosoff");
				}
                this.notificationTimer.Enabled = true;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SetNotificationSettings|", ex);
			}
		}
		/// <summary>
		/// Shows one notification per tick and decides whether another follows, using Tag as the
		/// count of ticks so far.
		/// </summary>
		private void OnNotificationTimerTick(object sender, System.EventArgs args)
		{
			try
			{
                // The timer is stopped first so it cannot fire again while the notification worker
                // is starting.
                this.notificationTimer.Enabled = false;
                this.RunShowNotificationWorker(sender, null);
                // A null Tag becomes 0 before the increment, so the first tick stores 1.
                this.notificationTimer.Tag = this.notificationTimer.Tag ?? 0;
                this.notificationTimer.Tag = (int)this.notificationTimer.Tag + 1;
                if (this.currentDateRangeConfig != null)
				{
                    // Example with Impressions 3: ticks 1 and 2 re-arm after NextShowTime minutes,
                    // and tick 3 leaves the timer off, so three notifications are shown in all.
                    if (Convert.ToInt32(this.notificationTimer.Tag) < this.currentDateRangeConfig.Impressions)
					{
                        this.notificationTimer.Interval = 60000 * this.currentDateRangeConfig.NextShowTime;
                        this.notificationTimer.Enabled = true;
                        RegionCatalog.Logger.LogInfo("next TimerShowNotification_Tick timer set at minutes :" + this.currentDateRangeConfig.NextShowTime, new object[0]);
					}
					else
					{
						RegionCatalog.Logger.LogInfo("next TimerShowNotification_Tick timer impressions exceeded stopping", new object[0]);
					}
				}
				else
				{
					// Without a matched range the timer keeps running at the "tosoff" interval and
					// no impression limit applies.
					this.SetTimersRuntime(ref this.notificationTimer, "tosoff");
                    this.notificationTimer.Enabled = true;
					RegionCatalog.Logger.LogInfo("next TimerShowNotification_Tick timer check failed oFoundRange is null enabling timer to default settings", new object[0]);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|TimerShowNotification_Tick|", ex);
			}
		}
		/// <summary>
		/// Asks for the online activation status, then fetches product details and stores them in
		/// the registration data.
		/// </summary>
		public void CheckActivation()
		{
			try
			{
				LicenseManager.Instance.GetActivationStatusOnline();
				string productDetails = new ServiceManager().GetProductDetails();
				RegionCatalog.Registration.SaveProductDetails(productDetails);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|CheckActivation|", ex);
			}
		}
		private void OnActivationCheckDoWork(object sender, DoWorkEventArgs args)
		{
			try
			{
				this.CheckActivation();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgCheckActivation_DoWork|", ex);
			}
		}
		/// <summary>
		/// Runs after the activation worker: registration is reloaded first so the bottom status
		/// and trial flag use the fresh state.
		/// </summary>
		private void ActivationCheckCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			try
			{
				RegionCatalog.Registration.Reload();
				this.UpdateBottomStatus();
				// UpdateTrailStatus receives true for every status other than Registered.
				AppGlobals.Config.UpdateTrailStatus(RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|bgCheckActivation_RunWorkerCompleted|", ex);
			}
		}
		/// <summary>
		/// While an uninstall is in progress, closeonexit shows a busy dialog instead of exiting; without it, the
		/// window goes to the tray. When Registered, the user confirms exit or the window
		/// minimises. When unregistered with the slider open, the app shuts down without the Yes/No
		/// question. Otherwise the user confirms or the window minimises.
		/// </summary>
		private void HandleClose(object parameter)
		{
			try
			{
				if (AppHost.IsUninstallInProgress())
				{
					if (Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0)))
					{
						DialogNotifier.ShowDialog(RegionCatalog.GetProductName(), StringResources.GetString("IDS_CLOSEAPPBUSY"), MessageButtons.OK, false, false);
					}
					else
					{
						this.MinimizeToTray(false);
					}
				}
				else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
				{
					if (Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0)))
					{
						this.ConfirmExit();
					}
					else
					{
						this.MinimizeToTray(true);
					}
				}
				else if (SliderUtils.IsSliderInWindow)
				{
					if (Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0)))
					{
						Dispatcher dispatcher = Application.Current.Dispatcher;
                        System.Action action = closeAfterDialogAction;
						if (action == null)
						{
							// The shutdown delegate is cached in its static field on first use,
							// like the one in CloseApp.
							action = (closeAfterDialogAction = new System.Action(ShutdownApplicationG));
						}
						DispatcherHelper.Invoke(dispatcher, action);
					}
					else
					{
						this.MinimizeToTray(true);
					}
				}
				else if (Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0)))
				{
					this.ConfirmExit();
				}
				else
				{
					this.MinimizeToTray(false);
				}
				// Memory is trimmed after every branch, including the ones that only show a
				// dialog.
				MemoryTrimmer.TrimMemory();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|Close|", ex);
			}
		}
		/// <summary>
		/// Asks a Yes/No question. No leaves the window as it is. Yes closes the purchase nag view
		/// model first when one exists, then shuts down on the dispatcher.
		/// </summary>
		public void ConfirmExit()
		{
			try
			{
				DialogResult result = DialogNotifier.ShowDialog(StringResources.GetString("IDS_APPNAME"), StringResources.GetString("IDS_EXIT_APP"), MessageButtons.YesNo, true, false);
				if (result == DialogResult.Yes)
				{
					// The field is copied to a local so the null check and the InAppClose call use
					// the same reference.
					TotalSecurity.ViewModel.NG.WindowPurchaseNagViewModel windowPurchaseNagViewModel = this.purchaseNagViewModel;
					if (windowPurchaseNagViewModel != null)
					{
                        windowPurchaseNagViewModel.InAppClose(null);
					}
                    Dispatcher dispatcher = Application.Current.Dispatcher;
                    System.Action action = exitAppAction;
					if (action == null)
					{
						action = (exitAppAction = new System.Action(ShutdownApplicationH));
					}
					DispatcherHelper.Invoke(dispatcher, action);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|Close|", ex);
			}
		}
		/// <summary>
		/// After the first tick the update check repeats every 10,800,000 ms (3 hours). Ticks are
		/// silent because isUserInitiated is cleared, and a busy worker is not started again, which
		/// avoids RunWorkerAsync throwing.
		/// </summary>
		private void OnUpdateCheckTimerTick(object sender, System.EventArgs args)
		{
			try
			{
                this.mainTimer.Interval = 10800000;
                this.isUserInitiated = false;
				if (!this.cardDetailWorker.IsBusy)
				{
                    this.cardDetailWorker.RunWorkerAsync();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|TimerCheckForUpdate_Tick", ex);
			}
		}
		/// <summary>
		/// Re-reads IsAllowAutoUpdate on each tick and sets a 7,200,000 ms (2 hour) interval before
		/// deciding whether to start the database update.
		/// </summary>
		private void OnDatabaseUpdateTimerTick(object sender, System.EventArgs args)
		{
			try
			{
                this.databaseUpdateTimer.Enabled = this.IsAllowAutoUpdate(true);
                this.databaseUpdateTimer.Interval = 7200000;
				if (!AppHost.IsUninstallInProgress())
				{
					// No update starts while one of these screens is current or an uninstall is in progress. A
					// skipped tick waits for the next interval.
					if (this.currentScreen == ScreenAction.AboutUs || this.currentScreen == ScreenAction.ActivateNow || this.currentScreen == ScreenAction.CloseNag || this.currentScreen == ScreenAction.MessageDialog || this.currentScreen == ScreenAction.RestoreConfirm || this.currentScreen == ScreenAction.Scan || this.currentScreen == ScreenAction.TrialFinish || this.currentScreen == ScreenAction.TrialNag || this.currentScreen == ScreenAction.OverviewWithPurchaseNag || this.currentScreen == ScreenAction.InAppScreen)
					{
						return;
					}
					RegionCatalog.Logger.LogInfo("Call Database update timer", new object[0]);
					// Timer-started updates are forced, without user flag or progress.
					this.StartDatabaseUpdate(false, false, true);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|TimerCheckForDatabaseUpdate_Tick|", ex);
			}
		}
		internal void ClearPendingState()
		{
		}
		private void OnTrialToasterTick(object sender, System.EventArgs args)
		{
			try
			{
				// Acts only when the status is Registered with key type 2 and no auto-renewal, or
				// SubscriptionExpired. Any other status stops the timer.
				if ((RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 2 && !RegionCatalog.Registration.GetDetails().GetIsAutoRenew()) || RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
				{
					if (!AppHost.IsUninstallInProgress())
					{
						WindowUtils.CloseMessageDialogs();
						// Only Registered with key type 2 shows the DaysRemaning notice, while
						// SubscriptionExpired reaches the counting below without a notification.
						if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
						{
							LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.DaysRemaning, DiscountLevel.Unknown, null, null);
						}
						this.SetTimersRuntime(ref this.trayTimer, "tossttnext");
						// Tag must already hold an int. It counts handled ticks, and the timer
						// stops at 2. While an uninstall is in progress, ticks count only when IsMinimizedToTray is set and
						// PurchaseNag is the active control.
						this.trayTimer.Tag = (int)this.trayTimer.Tag + 1;
						if ((int)this.trayTimer.Tag >= 2)
						{
							this.trayTimer.Enabled = false;
						}
					}
					else if (AppHost.IsMinimizedToTray && this.ActiveUserControl != null && ActiveUserControl.Name == "PurchaseNag")
					{
						this.SetTimersRuntime(ref this.trayTimer, "tossttnext");
						this.trayTimer.Tag = (int)this.trayTimer.Tag + 1;
						if ((int)this.trayTimer.Tag >= 2)
						{
							this.trayTimer.Enabled = false;
						}
						// In this branch the main window is brought back after counting.
						WindowUtils.ShowMainWindow();
					}
				}
				else
				{
					this.trayTimer.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|TimerTrialToaster_Tick|", ex);
			}
		}
		/// <summary>
		/// Shows the restore point UI through the dispatcher, then asks the engine to create a
		/// restore point with the default RestorePointType.
		/// </summary>
		public void SaveResultInRegistry()
		{
			try
			{
				Dispatcher dispatcher = Application.Current.Dispatcher;
				DispatcherHelper.Invoke(dispatcher, new System.Action(this.ShowCreateRestorePoint));
				// The engine's restore point call logs a failure (no System Restore) and goes on.
				RegionCatalog.Helper.InvokeWmiMethod(default(SystemHelper.RestorePointType));
				MemoryTrimmer.TrimMemory();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("cScanningEngine|SaveResultinRegistry|", ex);
			}
		}
		/// <summary>
		/// Sets header and settings visibility for the free subscription and marks web scan as
		/// running when show is false. It returns true in every case, even after a logged
		/// exception.
		/// </summary>
		public bool ShowHideHeaderForFreeSubscription(bool show)
		{
			try
			{
				if (!show)
				{
                    // The back button is only ever hidden here, and a true show leaves it
                    // unchanged.
                    this.IsShowBackButton = show;
				}
				RegionCatalog.Registration.LoadFreePlan();
				// The red icon shows only when show is true, there is no free plan or it is active, and the
				// state is not Registered with key type 1.
				if (RegionCatalog.Registration.FreePlan != null && !RegionCatalog.Registration.FreePlan.GetIsActive())
				{
                    this.IsStartupManager_RedIconMove = false;
                }
				else if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 1)
				{
					this.IsStartupManager_RedIconMove = false;
                }
				else
				{
					this.IsStartupManager_RedIconMove = show;
                }
                this.IsShowSetting = show;
                // Web scan is flagged as running whenever the header is hidden.
                AppHost.IsWebScanRunning = !show;
            }
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowHideHeaderForFreeSubscription|", ex);
			}
			return true;
		}
		public bool TryActivateNow(bool showMessage)
		{
			// Returns false only when there is no network. It returns true when the key type is 1 and no
			// activation runs, and true regardless of how ActivateKey ends.
			bool result;
			if (!SizeFormatter.IsInternetAvailable())
			{
				result = false;
			}
			else if (RegionCatalog.Registration.GetDetails().GetKeyType() == 1)
			{
				result = true;
			}
			else
			{
                this.ActivateKey(AppHost.TrialKey, true, false, showMessage, false);
				result = true;
			}
			return result;
		}

	}
}
