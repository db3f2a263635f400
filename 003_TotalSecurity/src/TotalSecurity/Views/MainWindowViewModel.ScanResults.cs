/*
 * Turns the last saved scan record and live scan events into main-window state, tray menu state
 * and notifications. The infection count is recomputed here and stored in AppHost.InfectionCount.
 * When a scan ends, ShowScanFinishScreen calls LoadLastScanResult to compute the remaining count
 * and then UpdateScanProgress to show it. Each detected item reaches the window through
 * UpdateMalwareFound, which holds ScanResultLock while it runs. UI work is marshalled to the WPF
 * dispatcher through DispatcherHelper.Invoke. The file also builds the tray icon and menu,
 * switches the interface language, and checks that the required services exist; most methods log
 * exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.IPC;
using TotalSecurityEngine.Settings;
using Application = System.Windows.Application;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace TotalSecurity.Views
{
	public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
	{
		/// <summary>
		/// Reads the last scan record and refreshes the status, summary, database state and result
		/// text. When the record exists, the remaining count is TotalErrorCount minus
		/// (CleanTotalCount + ExcludeCount). For example, 5 detected with 2 cleaned and 1 excluded
		/// leaves 2 remaining, and the cleaned text shows 3. Without a record, the count is reset
		/// to 0 and the home screen offers a new scan.
		/// </summary>
		public void LoadLastScanResult()
		{
			try
			{
				RegionCatalog.Settings.GetActiveProtectionSettings();
				new DataSerializer();
				oLastScannedLogDetails = new cLastScanSettings();
				oLastScannedLogDetails = RegionCatalog.Settings.GetLastScanDetails();
				if (oLastScannedLogDetails != null)
				{
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						UpdateLastScanStatus();
					});
					// Keeps the count from before the subtraction so that the "handled of
					// detected" text can still show the original total.
					int detectedCount = 0;
					detectedCount = oLastScannedLogDetails.TotalErrorCount;
					// Changes the loaded object in place, so any later read of this object's
					// TotalErrorCount gets the remaining count, not the detected count.
					oLastScannedLogDetails.TotalErrorCount -= oLastScannedLogDetails.CleanTotalCount + oLastScannedLogDetails.ExcludeCount;
					AppHost.InfectionCount = oLastScannedLogDetails.TotalErrorCount;
					InfectionCleaned = string.Format(StringResources.GetString("IDS_INFECTION_CLEANED"), (oLastScannedLogDetails.CleanTotalCount + oLastScannedLogDetails.ExcludeCount).ToString());
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						UpdateLastScanSummary();
					});
					if (AppHost.IsDatabaseUpToDate())
					{
						DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
						{
							ShowDatabaseUpToDate();
						});
					}
					else
					{
						DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
						{
							ShowDatabaseOutOfDate();
						});
					}
					// A remaining count above zero picks one of two texts. If some items were
					// handled, it uses the handled-of-detected form (3 and 5 in the example
					// above). If none were handled, it uses the plain detected-count text.
					if (oLastScannedLogDetails.TotalErrorCount > 0)
					{
						if (oLastScannedLogDetails.CleanTotalCount + oLastScannedLogDetails.ExcludeCount > 0)
						{
							ScanProgress.Total_FileSystemCountText = string.Format(StringResources.GetString("IDS_PCONRISK"), oLastScannedLogDetails.CleanTotalCount + oLastScannedLogDetails.ExcludeCount, detectedCount);
						}
						else
						{
							// The singular resource is used only when exactly 1 item remains, for
							// example "1" → IDS_DETECTEDITEM_S; 0 or 2 or more use the plural
							// resource.
							ScanProgress.Total_FileSystemCountText = ((oLastScannedLogDetails.TotalErrorCount != 1) ? string.Format(StringResources.GetString("IDS_DETECTEDITEM"), oLastScannedLogDetails.TotalErrorCount) : string.Format(StringResources.GetString("IDS_DETECTEDITEM_S"), oLastScannedLogDetails.TotalErrorCount));
						}
					}
					else
					{
						// Reached when the remaining count is zero or less. The screen then offers
						// only the finish button; the common and remove buttons are hidden.
						ScanProgress.Total_FileSystemCountText = string.Format(StringResources.GetString("IDS_CLEANEDITEM"), oLastScannedLogDetails.CleanTotalCount + oLastScannedLogDetails.ExcludeCount);
						if (DeleteInProgress)
						{
							ScanProgress.eInfectionStatus = ProtectionEnums.WebProtectionState.InfectionNotFoundGreen;
						}
						if (AppHost.InfectionCount > 0)
						{
							CleanView.PlayStateAnimation(ProtectionEnums.ScanAction.StopScan);
						}
						ScanProgress.ShowFinishButton = true;
						ScanProgress.ShowCommonButton = false;
						ScanProgress.ShowRemoveButton = false;
					}
				}
				else
				{
					// With no saved record there is nothing to subtract, so the infection count is
					// forced to 0 before the protection state and the scan-now prompt are shown.
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						ResetHomeStatus();
					});
					AppHost.InfectionCount = 0;
					if (AppHost.IsDatabaseUpToDate())
					{
						DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
						{
							ShowProtectionUpToDate();
						});
					}
					else
					{
						DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
						{
							ShowProtectionOutOfDate();
						});
					}
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						ShowScanNow();
					});
				}
				// Runs on both branches. It refreshes the tray toggle and then calls
				// UpdateScanProgress with the count just stored.
				OnAccessEnableDisable(true);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("OverviewViewModel|LoadLastScanResult|", ex);
			}
			finally
			{
				// Runs after both success and a logged failure.
				MemoryTrimmer.TrimMemory();
			}
		}

		/// <summary>
		/// Captures the count and this instance in a ScanProgressContext, so the dispatcher
		/// delegate applies the progress display on the UI thread. Settings are reloaded first, so
		/// Apply sees the current protection settings.
		/// </summary>
		internal void UpdateScanProgress(int infectionCount)
		{
			ScanProgressContext context = new ScanProgressContext();
			context.infectionCount = infectionCount;
			context.owner = this;
			try
			{
				RegionCatalog.Settings.GetActiveProtectionSettings();
				DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
				{
					context.Apply();
				});
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("OverviewViewModel|LoadLastScanResult|", ex);
			}
		}

		/// <summary>
		/// The parameter is ignored; the method only raises the ShowScanResult window event.
		/// </summary>
		public void ShowScanResult(object parameter)
		{
			try
			{
				OnMainWindowEvent(UiEnums.ScanView.ShowScanResult, null);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("OverviewViewModel|StartScan|", ex);
			}
		}

		public void ShowStopButton()
		{
			try
			{
				DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
				{
					EnableCommonButton();
				});
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("OverviewViewModel|ShowStopButton|", ex);
			}
		}

		/// <summary>
		/// Wraps DisplayScanItem so that a failure while showing one progress update is logged and
		/// does not reach the caller.
		/// </summary>
		private void DisplayScanItem2(wcfCommunicationProgress progress)
		{
			try
			{
				DisplayScanItem(progress);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|DisplayScanItem|", ex);
			}
		}

		/// <summary>
		/// Ends a cleaning run. It clears the scan flag, re-enables buttons, switches to the result
		/// view and refreshes the icon. It then clears the task flag and shows the window before
		/// the optional dialog, and enables cleaning controls last on the UI thread.
		/// </summary>
		public void ShowCleanFinish()
		{
			try
			{
				AppHost.IsScanRunning = false;
				WindowUtils.SetButtonsEnabled(true);
				ShowScanResult(null);
				CreateCustomIcon2();
				AppHost.IsTaskRunning = false;
				ShowMainWindow();
				// The after-clean dialog appears only for registered licence type 2 (its offer check,
				// whose source is not in the sources, is left out: shown as when there is no offer).
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
				{
					DialogNotifier.ShowAppDialog(WindowView.AfterCleanNag, true, null, ProtectionEnums.PageFlags.None, true);
				}
				DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
				{
					EnableAllCleaning();
				});
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowCleanFinish|", ex);
			}
		}

		/// <summary>
		/// Ends a scan. The hasInfections flag, which only UpdateMalwareFound sets to true, decides
		/// the path. Without infections the overview is shown. With infections the last result is
		/// loaded and the count recomputed, then the progress display and the tray warning are
		/// updated.
		/// </summary>
		public void ShowScanFinishScreen()
		{
			try
			{
				AppHost.IsScanRunning = false;
				EnableDisableSSL(true);
				StopShellTrayAnimation();
				WindowUtils.SetButtonsEnabled(true);
				UpdateElapsedTime();
				CreateCustomIcon2();
				if (!hasInfections)
				{
					OnMainWindowEvent(UiEnums.ScanView.OverView, null);
				}
				else
				{
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						ShowLoadingResult();
					});
					LoadLastScanResult();
					// Must follow LoadLastScanResult, because that call sets
					// AppHost.InfectionCount to the remaining count that is passed here.
					UpdateScanProgress(AppHost.InfectionCount);
					if (AppHost.InfectionCount > 0)
					{
						// The "scancmpt" registry value is set to 1 only when some infections
						// remain after cleaned and excluded items are subtracted.
						RegionCatalog.SetRegistryValue<int>("scancmpt", 1, RegistryValueKind.DWord);
					}
					CleanView.PlayStateAnimation(ProtectionEnums.ScanAction.StopScan);
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						ShowInfectionFoundScreen();
					});
					// The same formatted message, containing the remaining count, is passed as
					// both the balloon text and the tooltip.
					ShowShellTrayIcon(3, RegionCatalog.GetProductName(), string.Format(StringResources.GetString("IDS_SCAN_TRAY_MESSAGE"), AppHost.InfectionCount), ToolTipIcon.Warning, string.Format(StringResources.GetString("IDS_SCAN_TRAY_MESSAGE"), AppHost.InfectionCount));
				}
				// Completing the progress state and starting the log upload happen on both paths.
				ScanProgress.CompleteScan();
				SendLogToAccount();
				// When the "slts" registry value is 0 or absent, ShowScanFinishScreen2 runs on its
				// own thread. This method does not write "slts" itself.
				int firstScanSaved = RegionCatalog.GetRegistryValue<int>("slts", 0);
				if (firstScanSaved == 0)
				{
					RegionCatalog.Logger.LogError("Save Result on First scan");
					try
					{
						new Thread((ThreadStart)delegate
						{
							ShowScanFinishScreen2();
						}).Start();
					}
					catch (Exception ex)
					{
						RegionCatalog.Logger.LogError("MainWindowViewModel|ShowScanFinishScreen|in save log on server|", ex);
					}
				}
				// The task flag is cleared only after all finish steps. The main window is brought
				// up unless the application runs in silent mode.
				AppHost.IsTaskRunning = false;
				if (!AppHost.IsSilentMode())
				{
					ShowMainWindow();
				}
			}
			catch (Exception ex2)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ShowScanFinishScreen|", ex2);
			}
			finally
			{
				MemoryTrimmer.TrimMemory();
			}
		}

		/// <summary>
		/// Starts SendLogToAccount2 on a new thread and returns at once. The catch here covers only
		/// creating and starting that thread, not exceptions raised inside SendLogToAccount2.
		/// </summary>
		internal void SendLogToAccount()
		{
			try
			{
				new Thread((ThreadStart)delegate
				{
					SendLogToAccount2();
				}).Start();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|SendLogToAccount", ex);
			}
		}

		/// <summary>
		/// Adds one scan finding to the window while ScanResultLock is held, so concurrent findings
		/// are applied one after another. Items from the separate startup area only refresh the
		/// startup list and do not set hasInfections. All other items are prepared for display and
		/// marked selected before they are added.
		/// </summary>
		internal void UpdateMalwareFound(cInfectedItemData item, int infectionCount)
		{
			InfectedItemContext context = new InfectedItemContext();
			context.item = item;
			context.infectionCount = infectionCount;
			context.owner = this;
			try
			{
				ScanResultLock.EnterWriteLock();
				if (item.ScanArea == cEnums.eScanAreas.StartUpItemsSeprate)
				{
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						context.UpdateStartupItems();
					});
				}
				else
				{
					hasInfections = true;
					// Display copies are cut to 50 characters for the path and 22 for the
					// detection name; the full values stay in FilePath and Infectedby.
					item.FilePathTrim = LegalDocuments.TrimText(item.FilePath, 50);
					item.oExtensionType = RegionCatalog.Helper.GetFileExtensionType(item.FilePath);
					item.InfectedItemType = item.InfectedItemType.ToUpper();
					item.InfectedByTrim = LegalDocuments.TrimText(item.Infectedby, 22);
					item.Infectedby = item.Infectedby;
					item.IsSelected = true;
					// Stores the caller's running count as given; it is not recomputed here.
					AppHost.InfectionCount = infectionCount;
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						context.AddInfectedItem();
					});
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						context.UpdateInfectionCount();
					});
				}
				// Drops the context's reference to the item after the dispatcher calls have been
				// issued.
				context.item = null;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|UpdateMalwareFound|", ex);
			}
			finally
			{
				// Called in finally, so the lock release is attempted on every exit path.
				EnumIterators.ReleaseWriteLockIfHeld(ScanResultLock);
			}
		}

		/// <summary>
		/// Resets the three values that the finish path reads: the infection flag, the stopped flag
		/// and the count. Without this reset, a clean scan could still take the infection path left
		/// over from an earlier scan.
		/// </summary>
		private void BeforeScanPreparation()
		{
			try
			{
				hasInfections = false;
				AppHost.IsScanStopped = false;
				AppHost.InfectionCount = 0;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|BeforeScanPreparation|", ex);
			}
		}

		/// <summary>
		/// When the database is out of date, the update screen opens instead of starting a quick
		/// scan.
		/// </summary>
		public void StartScanFromSetting()
		{
			try
			{
				if (!AppHost.IsDatabaseUpToDate())
				{
					ChangeScreen(cEnumsAll.ScreenAction.Update, false, true, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
				}
				else
				{
					OnMainWindowEvent(UiEnums.ScanView.QuickScan, null);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|StartScanFromSetting|", ex);
			}
		}

		private void Minimize(object parameter)
		{
			try
			{
				DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
				{
					MinimizeMainWindow();
				});
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|Minimize|", ex);
			}
		}

		/// <summary>
		/// Has no exception handling, unlike most methods here. It hides the main window and keeps
		/// the tray icon visible, so the tray icon stays as the way back. A notification is shown
		/// first only when it is requested.
		/// </summary>
		internal void MinimizeToTray(bool showNotification)
		{
			if (showNotification)
			{
				ShowShellTrayIcon(3, RegionCatalog.GetProductName(), StringResources.GetString("IDS_NOTIFY_TITLE"), ToolTipIcon.Info, RegionCatalog.GetProductName());
			}
			App.mainWindow.Hide();
			trayIcon.Visible = true;
			AppHost.IsMinimizedToTray = true;
		}

		/// <summary>
		/// Sets the tray protection toggle. An unregistered product always gets real-time
		/// protection switched off and saved first, so its toggle then shows the enable option. Tag
		/// is 1 when protection is on and 0 when it is off. When enabled is false, the toggle shows
		/// the enable option whatever the setting is.
		/// </summary>
		public void OnAccessEnableDisable(bool enabled)
		{
			try
			{
				if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
				{
					RegionCatalog.Settings.OnAccessOn = false;
					RegionCatalog.Settings.SetActiveProtectionSettings();
				}
				protectionToggle.Enabled = enabled;
				if (enabled)
				{
					RegionCatalog.Settings.GetActiveProtectionSettings();
					DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
					{
						UpdateRealTimeProtectionText();
					});
					if (RegionCatalog.Settings.OnAccessOn)
					{
						protectionToggle.caption = "U";
						protectionToggle.Text = StringResources.GetString("IDS_DISABLEREALTIME");
						protectionToggle.Tag = 1;
					}
					else
					{
						protectionToggle.caption = "Y";
						protectionToggle.Text = StringResources.GetString("IDS_ENABLEREALTIME");
						protectionToggle.Tag = 0;
					}
				}
				else
				{
					protectionToggle.caption = "Y";
					protectionToggle.Text = StringResources.GetString("IDS_ENABLEREALTIME");
					protectionToggle.Tag = 0;
				}
				// Refreshes the progress display with the current count after the toggle changes.
				UpdateScanProgress(AppHost.InfectionCount);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|OnAccessEnableDisable|"), ex);
			}
		}

		/// <summary>
		/// Builds the tray icon and its context menu, adding items in the order they appear. The
		/// menu item fields are assigned here, and ChangeShellSize and OnAccessEnableDisable use
		/// them, so this must run before those methods.
		/// </summary>
		private void CreateShellTray()
		{
			try
			{
				// The protection toggle is created first, so its click handler can be attached
				// later, but it is added to the menu after the two scan entries.
				protectionToggle = new StyledMenuItem(false, false, true);
				trayIcon = new NotifyIcon();
				// Builds the icon at 16×16 from the application icon.
				trayIcon.Icon = new System.Drawing.Icon(Resources2.GetApplicationIcon(), new System.Drawing.Size(16, 16));
				trayIcon.BalloonTipClicked += new EventHandler(OnBalloonTipClicked);
				trayIcon.DoubleClick += new EventHandler(OnTrayDoubleClick);
				trayIcon.MouseClick += new MouseEventHandler(OnTrayMouseClick);
				trayIcon.Text = RegionCatalog.GetProductName();
				trayMenu = new ContextMenuStrip();
				trayMenu.Renderer = new ToolStripProfessionalRenderer(new CustomColorTable());
				trayMenu.ShowImageMargin = false;
				headerItem = new StyledMenuItem(true, false, false);
				headerItem.Text = RegionCatalog.GetProductName();
				headerItem.Click += new EventHandler(OnAppMenuClick);
				headerItem.Height = 30;
				trayMenu.Items.Add(headerItem);
				statusLabel = new StyledMenuItem(false, true, false);
				statusLabel.Height = 80;
				statusLabel.Click += new EventHandler(OnAppMenuClick);
				trayMenu.Items.Add(statusLabel);
				openAppItem = new StyledMenuItem(false, false, false);
				openAppItem.caption = "6";
				openAppItem.Text = StringResources.GetString("IDS_OPEN_APP");
				openAppItem.Click += new EventHandler(OnAppMenuClick);
				trayMenu.Items.Add(openAppItem);
				cleanButtonControl = new StyledMenuItem(false, false, false);
				cleanButtonControl.caption = "F";
				cleanButtonControl.Click += new EventHandler(OnFullScanClick);
				cleanButtonControl.Text = StringResources.GetString("IDS_SCANTYPE_TITLE3");
				trayMenu.Items.Add(cleanButtonControl);
				scanTypeTwoItem = new StyledMenuItem(false, false, false);
				scanTypeTwoItem.caption = "G";
				scanTypeTwoItem.Click += new EventHandler(OnQuickScanClick);
				scanTypeTwoItem.Text = StringResources.GetString("IDS_SCANTYPE_TITLE2");
				trayMenu.Items.Add(scanTypeTwoItem);
				protectionToggle.Click += new EventHandler(OnDisableProtectionClick);
				// Seeds the count from the raw TotalErrorCount, without subtracting cleaned and
				// excluded items as LoadLastScanResult does. For example, 5 detected and 3 handled
				// gives 5 here until the last result is loaded.
				AppHost.InfectionCount = ((RegionCatalog.Settings.GetLastScanDetails() != null) ? RegionCatalog.Settings.GetLastScanDetails().TotalErrorCount : 0);
				trayMenu.Items.Add(protectionToggle);
				reportButtonControl = new StyledMenuItem(false, false, false);
				reportButtonControl.caption = "3";
				reportButtonControl.Click += new EventHandler(OnSettingsMenuClick);
				reportButtonControl.Text = StringResources.GetString("IDS_SETTINGS");
				trayMenu.Items.Add(reportButtonControl);
				logsItem = new StyledMenuItem(false, false, true);
				logsItem.caption = "l";
				logsItem.Click += new EventHandler(OnHistoryClick);
				logsItem.Text = StringResources.GetString("IDS_LOGS_LIST");
				trayMenu.Items.Add(logsItem);
				checkUpdateItem = new StyledMenuItem(false, false, false);
				checkUpdateItem.caption = "9";
				checkUpdateItem.Click += new EventHandler(OnUpdateMenuClick);
				checkUpdateItem.Text = StringResources.GetString("IDS_CHECK_FOR_UPDATE");
				trayMenu.Items.Add(checkUpdateItem);
				aboutItem = new StyledMenuItem(false, false, false);
				aboutItem.caption = "W";
				aboutItem.Click += new EventHandler(OnAboutClicked);
				aboutItem.Text = StringResources.GetString("IDS_ABOUT_US_TITLE");
				aboutItem.isEmphasized = false;
				trayMenu.Items.Add(aboutItem);
				trayIcon.ContextMenuStrip = trayMenu;
				trayIcon.Visible = true;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|CreateShellTray|"), ex);
			}
		}

		/// <summary>
		/// Sets every menu item to the menu's width. If CreateShellTray has not run, the null
		/// fields throw, and the error is logged.
		/// </summary>
		internal void ChangeShellSize()
		{
			try
			{
				openAppItem.Width = trayMenu.Width;
				headerItem.Width = trayMenu.Width;
				statusLabel.Width = trayMenu.Width;
				protectionToggle.Width = trayMenu.Width;
				cleanButtonControl.Width = trayMenu.Width;
				reportButtonControl.Width = trayMenu.Width;
				scanTypeTwoItem.Width = trayMenu.Width;
				checkUpdateItem.Width = trayMenu.Width;
				logsItem.Width = trayMenu.Width;
				aboutItem.Width = trayMenu.Width;
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|ChangeShellSize|"), ex);
			}
		}

		/// <summary>
		/// Tray notifier windows are closed before the main window is shown, so they do not stay
		/// open over it.
		/// </summary>
		private void OnTrayDoubleClick(object sender, EventArgs args)
		{
			try
			{
				WindowUtils.CloseTrayNotifierWindows();
				ShowMainWindow();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|oNotifyIcon_DoubleClick|"), ex);
			}
		}

		/// <summary>
		/// Acts on right clicks only. Menu entries are disabled while AppHost reports busy and
		/// enabled otherwise.
		/// </summary>
		private void OnTrayMouseClick(object sender, EventArgs args)
		{
			try
			{
				if (((System.Windows.Forms.MouseEventArgs)args).Button == MouseButtons.Right)
				{
					if (AppHost.IsBusy())
					{
						DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
						{
							DisableMenuButtons();
						});
					}
					else
					{
						DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
						{
							EnableMenuButtons();
						});
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|oNotifyIcon_MouseClick|"), ex);
			}
		}

		/// <summary>
		/// Shows nothing in silent mode. The OS version is split on dots and the first part is read
		/// as the major version. For example, "10.0.19045" gives 10, so the text goes to
		/// notificationWorker and no balloon is shown. "6.1.7601" gives 6, so a balloon tip is
		/// shown.
		/// </summary>
		public void ShowShellTrayIcon(int timeout, string title, string text, ToolTipIcon icon, string toolTip)
		{
			try
			{
				if (!AppHost.IsSilentMode())
				{
					bool showBalloon = true;
					string[] versionParts = Enumerable.ToArray(Enumerable.Take(RegionCatalog.GetOsVersion().Split('.'), 2));
					// A non-numeric major part makes Convert.ToInt32 throw. The error is logged
					// and no notification is shown.
					if (Enumerable.Count(versionParts) > 0 && Convert.ToInt32(versionParts[0]) >= 10)
					{
						// If the worker is still busy with an earlier notification, this text is
						// not queued; it is dropped.
						if (!notificationWorker.IsBusy)
						{
							notificationWorker.RunWorkerAsync(text);
						}
						showBalloon = false;
					}
					// Title, icon, timeout and tooltip are used only on this balloon path; the
					// worker receives only the text.
					if (showBalloon)
					{
						trayIcon.Visible = true;
						if (!string.IsNullOrEmpty(toolTip))
						{
							EnumIterators.SetTooltipText(trayIcon, toolTip);
						}
						trayIcon.BalloonTipText = text;
						trayIcon.BalloonTipTitle = title;
						trayIcon.BalloonTipIcon = icon;
						trayIcon.ShowBalloonTip(timeout);
					}
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError(string.Format("MainWindowViewModel|ShowShellTrayIcon|"), ex);
			}
		}

		/// <summary>
		/// Shows the on-access notification for one item while MalwareLock is held. That lock is
		/// separate from the one used for cleaned-item lists, so the two kinds of notification do
		/// not block each other.
		/// </summary>
		internal void QueueMalwareFound(cInfectedItemData item)
		{
			try
			{
				MalwareLock.EnterWriteLock();
				ShowOnAccessNotification(item);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|UpdateMalwareFound|", ex);
			}
			finally
			{
				EnumIterators.ReleaseWriteLockIfHeld(MalwareLock);
			}
		}

		/// <summary>
		/// Shows the notification for a list of cleaned items while CleanedItemsLock is held.
		/// </summary>
		internal void OnInstanceMessageReceived(List<cInfectedItemData> items)
		{
			try
			{
				CleanedItemsLock.EnterWriteLock();
				ShowOnAccessNotification(items);
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|OnAccessShowCleanedNotification|", ex);
			}
			finally
			{
				EnumIterators.ReleaseWriteLockIfHeld(CleanedItemsLock);
			}
		}

		/// <summary>
		/// Returns true only when the user was asked and answered Yes. When askUser is false, the
		/// language is applied without asking, selectedLanguage is set, and the method still
		/// returns false.
		/// </summary>
		private bool ChangeApplicationLanguage(LanguageViewItem language, bool askUser)
		{
			LanguageChangeContext context = new LanguageChangeContext();
			context.language = language;
			bool confirmed = false;
			try
			{
				bool apply = false;
				if (askUser)
				{
					DialogResult result = DialogNotifier.ShowDialog("Halware Hunter", "Do you want to change application language", MessageButtons.YesNo, false, false);
					if (DialogResult.Yes == result)
					{
						confirmed = true;
						apply = true;
					}
				}
				else
				{
					selectedLanguage = context.language;
					apply = true;
				}
				// Applying a language sets the ID and the matching current language, saves the
				// general settings, sets the "langreset" registry flag to 1, and then reloads the
				// strings.
				if (apply)
				{
					RegionCatalog.Settings.LangID = context.language.GetLanguageId();
					RegionCatalog.Settings.CurrentLanguage = Enumerable.FirstOrDefault(RegionCatalog.Settings.LsLanguageSettings, context.IsLanguageMatchWf);
					RegionCatalog.Settings.SetGeneralSettings();
					RegionCatalog.SetRegistryValue<int>("langreset", 1, RegistryValueKind.DWord);
					LoadLanguageStrings();
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|ChangeApplicationLanguage|", ex);
			}
			return confirmed;
		}

		/// <summary>
		/// Reloads the localized strings, resets the application name and selects the matching
		/// entry in the language list. Enumerable.Single throws when zero or several entries match;
		/// the error is logged and LangIndex keeps its old value.
		/// </summary>
		private void LoadLanguageStrings()
		{
			try
			{
				StringResources localizer = new StringResources();
				localizer.LoadStringsFromDb(true);
				oMainWindowModel.ResetAppName();
				oMainWindowModel.LangIndex = oMainWindowModel.LangCollection.IndexOf(Enumerable.Single(oMainWindowModel.LangCollection, IsLanguageMatch));
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|LoadLanguageStrings|", ex);
			}
		}

		/// <summary>
		/// The order matters: settings load first, so LoadLanguages can read LangAbv. The language
		/// list is built before the strings are loaded.
		/// </summary>
		private void LoadAllSettings()
		{
			try
			{
				RegionCatalog.Settings.GetAllSettings();
				LoadLanguages();
				StringResources localizer = new StringResources();
				localizer.LoadStringsFromDb(true);
				AppHost.ActivationPlan = GetActivationPlan();
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|LoadAllSettings|", ex);
			}
		}

		/// <summary>
		/// Appends an English entry to the shared language list on each call. It then picks the
		/// current language by its abbreviation when one is set. If no abbreviation is set, or none
		/// matches, it falls back to English.
		/// </summary>
		private void LoadLanguages()
		{
			try
			{
				List<ServiceSettings> lsLanguageSettings = RegionCatalog.Settings.LsLanguageSettings;
				ServiceSettings english = new ServiceSettings();
				english.SetKind(cEnumsAll.LanguageCode.English);
				english.SetEnabled(true);
				english.SetPath("english_en");
				english.FullName = "English";
				english.SetTitle("en");
				english.Name = "English";
				english.FlagImagePath = "/TotalSecurity;;component/Resources/Images/en.png";
				lsLanguageSettings.Add(english);
				if (!string.IsNullOrEmpty(RegionCatalog.Settings.LangAbv))
				{
					RegionCatalog.Settings.CurrentLanguage = Enumerable.FirstOrDefault(RegionCatalog.Settings.LsLanguageSettings, IsCurrentLangAbv);
				}
				if (RegionCatalog.Settings.CurrentLanguage == null)
				{
					RegionCatalog.Settings.CurrentLanguage = Enumerable.FirstOrDefault(RegionCatalog.Settings.LsLanguageSettings, IsEnglishLanguage);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowViewModel|LoadLanguages|", ex);
			}
		}

		/// <summary>
		/// Skipped while the app is busy or the upgrade window is open. Four checks run in order:
		/// the main service is installed, the firewall service is installed, the main executable
		/// exists, and the firewall executable exists. The first failure disposes refreshTimer,
		/// reports the error and stops the checks.
		/// </summary>
		internal void RealTimeServiceStateCheckStatic2()
		{
			try
			{
				if (AppHost.IsBusy())
				{
					return;
				}
				if (WindowUtils.IsWindowOpen("UpgradePlan"))
				{
					return;
				}
				if (!AppHost.IsServiceInstalled(RegionCatalog.ServiceName))
				{
					refreshTimer.Dispose();
					HandleAppServiceNotFound(StringResources.GetString("IDS_SERVICENOTFOUND"), true);
					return;
				}
				if (!AppHost.IsServiceInstalled(AppHost.FirewallServiceName))
				{
					refreshTimer.Dispose();
					HandleAppServiceNotFound(StringResources.GetString("IDS_SERVICENOTFOUND_FIREWALL"), true);
					return;
				}
				// The executable path is the install path joined with the service name plus
				// ".exe".
				string path = Path.Combine(RegionCatalog.GetInstallPath(), string.Format("{0}.exe", RegionCatalog.ServiceName));
				if (!File.Exists(path))
				{
					refreshTimer.Dispose();
					HandleAppServiceNotFound(StringResources.GetString("IDS_SERVICENOTFOUND"), true);
					return;
				}
				path = Path.Combine(RegionCatalog.GetInstallPath(), string.Format("{0}.exe", AppHost.FirewallServiceName));
				if (!File.Exists(path))
				{
					refreshTimer.Dispose();
					HandleAppServiceNotFound(StringResources.GetString("IDS_SERVICENOTFOUND_FIREWALL"), true);
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowsViewModel|RealTimeServiceStateCheckStatic()|{0}", ex);
			}
		}

		/// <summary>
		/// Checks the service connection only while a scan is running. It does nothing when the
		/// service reports SUCCESS. Otherwise it disposes the cleanup timer, reconnects when the
		/// service process is running, and shows an error asynchronously if the app is busy.
		/// </summary>
		internal void RealTimeServiceStateCheck2()
		{
			try
			{
				// Changes the flag from 0 to 1 atomically. A caller that finds it already 1
				// returns at once. That early return is outside the second try, so it does not
				// reset the running caller's flag.
				int previous = Interlocked.CompareExchange(ref realTimeCheckRunning, 1, 0);
				if (previous != 0)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("RealTimeServiceStateCheck-Check Communication", ex);
			}
			try
			{
				// Waits zero milliseconds for the lock, so a concurrent check returns instead of
				// blocking.
				if (!realTimeCheckLock.TryEnterWriteLock(0))
				{
					return;
				}
				if (!AppHost.IsScanRunning)
				{
					return;
				}
				cEnums.eErrorCodes errorCode = AppGlobals.Config.IsServiceRunning();
				if (cEnums.eErrorCodes.SUCCESS == errorCode)
				{
					return;
				}
				if (CleanupTimer != null)
				{
					CleanupTimer.Dispose();
					CleanupTimer = null;
				}
				if (AppHost.IsServiceRunning(RegionCatalog.ServiceName))
				{
					AppGlobals.IsClientConnected(true);
				}
				if (AppHost.IsBusy())
				{
					Application.Current.Dispatcher.BeginInvoke(new Action(delegate
					{
						ShowClientServiceError();
					}));
				}
			}
			catch (Exception ex)
			{
				RegionCatalog.Logger.LogError("MainWindowsViewModel|RealTimeServiceStateCheck()|{0}", ex);
			}
			finally
			{
				// Clears the running flag on every exit path of the check itself, including early
				// returns, so the next timer call can run.
				realTimeCheckRunning = 0;
				if (realTimeCheckLock.IsWriteLockHeld)
				{
					EnumIterators.ReleaseWriteLockIfHeld(realTimeCheckLock);
				}
			}
		}
	}
}
