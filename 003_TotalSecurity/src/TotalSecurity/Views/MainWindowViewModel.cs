/*
 * Routes the main window between its hosted panels, full-screen views and dialogs, and reacts to
 * commands raised by child views. ChangeScreen is the central path: it clears footer and blur
 * flags, closes any open slider nag and secondary windows, sets back-button visibility, records
 * the current screen, syncs the main menu tab, and then swaps the hosted user control, calls
 * ShowScreen or opens a dialog through DialogNotifier. OnMainWindowEvent is registered with each
 * new settings view model and turns boxed ScanView or UiCommand values into ChangeScreen calls or
 * scan and cleaning actions. Registration status gates scanning, cleaning and the USB detail
 * dialog. Most methods log exceptions instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Settings;
using ScreenAction = TotalSecurityEngine.Base.cEnumsAll.ScreenAction;
using ScreenId = TotalSecurityEngine.Base.cEnumsAll.ScreenId;
using ShieldType = TotalSecurityEngine.Base.cEnumsAll.ShieldType;
using MainMenuTab = TotalSecurityEngine.Base.cEnumsAll.MainMenuTab;
using DiscountLevel = TotalSecurityEngine.Base.cEnums.DiscountLevel;

namespace TotalSecurity.Views
{
    public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>
        /// Switches the UI to the requested screen. pageFlags is used only by Settings and History,
        /// pageOptions only by History, and screenId and discountLevel only by the two in-app
        /// purchase screens. parameter is read only by Update, as a bool, and FirAppliSetting,
        /// which passes it to its dialog. Any exception, including a bad cast of parameter, is
        /// logged and the UI is left as far as it got.
        /// </summary>
        internal void ChangeScreen(ScreenAction screen, bool showDialog, object parameter, ProtectionEnums.PageFlags pageFlags = ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions pageOptions = ProtectionEnums.PageOptions.None, ScreenId screenId = ScreenId.PlanScreen, DiscountLevel discountLevel = DiscountLevel.Unknown)
        {
            try
            {
                this.IsFreeTrialFooter = false;
                this.ShowBlurEffectOpacity = false;
                // The slider nag on the active control is closed and the reference dropped, except
                // when going to Cleaning or to a screen IsDialogScreen accepts. In those cases the
                // underlying control stays in place beneath the new content.
                bool flag = this.ActiveUserControl != null && screen != ScreenAction.Cleaning && !this.IsDialogScreen(screen);
                if (flag)
                {
                    SliderUtils.OpenSliderNag(this.ActiveUserControl, true, SliderUtils.NagMode.None, null, false);
                    this.ActiveUserControl = null;
                }
                // When secondary windows are open they are closed, passing the main window's name.
                // The settings blur is removed and buttons and grid hit testing are re-enabled, so
                // the main window accepts input again.
                bool flag2 = WindowUtils.IsOtherWindowsOpened();
                if (flag2)
                {
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                    bool flag3 = this.SettingsBlurEffect != null;
                    if (flag3)
                    {
                        this.SettingsBlurEffect = null;
                    }
                    WindowUtils.SetButtonsEnabled(true);
                    WindowUtils.SetGridsHitTestVisible(true);
                }
                // This switch reads currentScreen before the next switch overwrites it, so it
                // compares against the screen shown before this call. For example, opening FAQs
                // from Overview hides the back button, while opening FAQs from Firewall shows it.
                switch (screen)
                {
                case ScreenAction.Overview:
                case ScreenAction.USBDetail:
                    this.IsShowBackButton = false;
                    break;
                case ScreenAction.FAQs:
                case ScreenAction.EmailTo:
                case ScreenAction.TechnicalSuport:
                case ScreenAction.ActivateNow:
                case ScreenAction.AboutUs:
                case ScreenAction.WebSite:
                    this.IsShowBackButton = this.currentScreen != ScreenAction.Overview;
                    break;
                default:
                    this.IsShowBackButton = true;
                    break;
                }
                // The help and link screens, plus CheckForUpdate, leave currentScreen unchanged so
                // that it keeps naming the page underneath them. For example, Firewall followed by
                // AboutUs leaves currentScreen as Firewall. A later FAQs call then still shows the
                // back button.
                switch (screen)
                {
                case ScreenAction.FAQs:
                case ScreenAction.EmailTo:
                case ScreenAction.TechnicalSuport:
                case ScreenAction.ActivateNow:
                case ScreenAction.AboutUs:
                case ScreenAction.WebSite:
                case ScreenAction.CheckForUpdate:
                    break;
                default:
                    this.currentScreen = screen;
                    break;
                }
                // The menu tab is synced before the content changes, so even the early return for
                // an unregistered Scan has already moved the tab to ThreatDetection.
                this.UpdateMainMenuTab(screen);
                switch (screen)
                {
                case ScreenAction.Scan:
                {
                    // Only a registered copy reaches the scan panel. Otherwise the main window is
                    // brought up and the activation nag opened, and the method returns early,
                    // skipping the memory trim at the end.
                    bool flag7 = RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
                    if (flag7)
                    {
                        this.ShowScreen(WindowView.Scan, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    }
                    else
                    {
                        WindowUtils.ShowMainWindow();
                        this.OpenActivationNag(null);
                        return;
                    }
                    break;
                }
                case ScreenAction.ScanResult:
                    this.ShowScreen(WindowView.ScanResult, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    // The scan result view is shown first and then filled from ScanProgress.
                    this.ScanProgress.LoadScanResult();
                    break;
                case ScreenAction.ScanType:
                    this.ShowScreen(WindowView.ScanType, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    this.RefreshOsIconLogo();
                    // Registration and USB protection flags on the scan settings control are
                    // refreshed each time this screen opens, so they follow any change made since
                    // it was last shown.
                    this.ScanSettingsControl.IsRegisteredVersion = RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
                    this.ScanSettingsControl.IsAllowUSBProtection = RegionCatalog.Settings.UsbProtectionOn;
                    this.ScanTypeController.PlayDefaultAnimation();
                    break;
                case ScreenAction.StartupManager:
                    // Panel screens record themselves as the left-menu screen and replace
                    // ShowUserControl with a fresh one-item list holding their view, then ask
                    // their view model to load data.
                    this.oLeftMenuMainScreen = ScreenAction.StartupManager;
                    this.ShowUserControl = new List<object>
                    {
                        this.StartupManagerView
                    };
                    this.StartupManagerViewModel.LoadStartupItems(true);
                    break;
                case ScreenAction.Identity:
                    this.oLeftMenuMainScreen = ScreenAction.Identity;
                    this.ShowUserControl = new List<object>
                    {
                        this.IdentityView
                    };
                    this.IdentityViewModel.ShowFeature(UiEnums.IdentityFeature.IdentityStatus);
                    break;
                case ScreenAction.WebProtection:
                    this.oLeftMenuMainScreen = ScreenAction.WebProtection;
                    this.ShowUserControl = new List<object>
                    {
                        this.WebProtectionView
                    };
                    // The web protection panel is put in its top-visible animation state before
                    // its results load.
                    this.SetWebProtectionVisibility(ProtectionEnums.PanelVisibility.Top_Visable);
                    this.WebProtectionViewModel.LoadWebResults();
                    break;
                case ScreenAction.Firewall:
                    this.ShowBlurEffectOpacity = false;
                    this.oLeftMenuMainScreen = ScreenAction.Firewall;
                    this.ShowUserControl = new List<object>
                    {
                        this.FirewallView
                    };
                    this.FirewallViewModel.LoadApplications();
                    break;
                case ScreenAction.ActionCenter:
                    this.oLeftMenuMainScreen = ScreenAction.ActionCenter;
                    this.ShowUserControl = new List<object>
                    {
                        this.ActionCenterView
                    };
                    // The action center load runs on its worker rather than on this call's thread.
                    this.ActionCenterViewModel.loaderWorker.RunWorkerAsync();
                    break;
                case ScreenAction.Overview:
                {
                    // Overview also refreshes the scan settings flags, reloads the last scan
                    // result, and resets SelectedTab to the first tab.
                    this.ShowHideHeaderForFreeSubscription(true);
                    this.oLeftMenuMainScreen = ScreenAction.Overview;
                    this.ShowUserControl = new List<object>
                    {
                        this.OverviewControl
                    };
                    this.ScanSettingsControl.IsRegisteredVersion = RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
                    this.ScanSettingsControl.IsAllowUSBProtection = RegionCatalog.Settings.UsbProtectionOn;
                    this.LoadLastScanResult();
                    this.SelectedTab = 0;
                    break;
                }
                case ScreenAction.CloseNag:
                    this.ShowScreen(WindowView.CloseNag, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    break;
                case ScreenAction.CheckForUpdate:
                    this.ShowScreen(WindowView.CheckForUpdate, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    break;
                case ScreenAction.Settings:
                {
                    // A new SettingsView is built on every visit, and its DataContext is cast to
                    // SettingsViewModel, which throws if it is another type. OnMainWindowEvent is
                    // registered on that new view model so settings can drive scans back here.
                    // Settings load in the background while the screen is shown with the caller's
                    // pageFlags.
                    this.SettingsView = new SettingsView();
                    this.SettingsViewModel = (SettingsViewModel)this.SettingsView.DataContext;
                    this.SettingsViewModel.RegisterMainWindowHandler(this.OnMainWindowEvent);
                    this.SettingsViewModel.bgLoadSettings.RunWorkerAsync();
                    this.ShowScreen(WindowView.Settings, pageFlags, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    break;
                }
                case ScreenAction.History:
                    // History is loaded before its screen is shown. It is the only branch that
                    // forwards both pageFlags and pageOptions.
                    this.HistoryViewModel.LoadHistory();
                    this.ShowScreen(WindowView.History, pageFlags, pageOptions, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    break;
                case ScreenAction.AppUpdater:
                    DialogNotifier.ShowAppDialog(WindowView.AppUpdater, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.Update:
                    // Update reuses the CheckForUpdate view, marks a check as requested, and then
                    // starts the update.
                    this.ShowScreen(WindowView.CheckForUpdate, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    this.UpdateViewModel.isCheckRequested = true;
                    // A null parameter counts as false. Any other value is unboxed as bool, so a
                    // non-bool argument throws here, after the screen is already shown, and lands
                    // in the outer catch.
                    this.UpdateViewModel.StartScanAfterUpdate = (bool)((parameter == null) ? false : parameter);
                    this.UpdateViewModel.StartUpdateAsync(true);
                    break;
                case ScreenAction.ActivateNow:
                    DialogNotifier.ShowAppDialog(WindowView.ActivateNow, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.FalsePositive:
                    DialogNotifier.ShowAppDialog(WindowView.FalsePositive, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.AboutUs:
                    DialogNotifier.ShowAppDialog(WindowView.AboutUs, false, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.RestoreConfirm:
                    DialogNotifier.ShowAppDialog(WindowView.RestoreConfirm, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.InAppScreen:
                    // Only the two in-app screens forward the caller's screenId and discountLevel,
                    // and both slide in from the bottom.
                    this.ShowScreen(WindowView.InAppPurchaseNag, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.SlideFromBottom, screenId, discountLevel);
                    break;
                case ScreenAction.OverviewWithPurchaseNag:
                {
                    // Launcher failures are logged under their own tag here, so the memory trim
                    // below still runs. The outer catch would skip it.
                    PaddleLauncher paddleLauncher = null;
                    try
                    {
                        paddleLauncher = new PaddleLauncher();
                        paddleLauncher.ShowPaddle(DiscountLevel.Unknown);
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("MainWindowViewModel|ChangeScreen| in open inApp dialog|", e);
                    }
                    finally
                    {
                        paddleLauncher = null;
                    }
                    break;
                }
                case ScreenAction.TechnicalSuport:
                    this.OpenTechnicalSupport(WindowView.TechnicalSuport);
                    break;
                case ScreenAction.FAQs:
                    this.OpenFaqs(WindowView.FAQs);
                    break;
                case ScreenAction.EmailTo:
                    // The support mail resource string is handed straight to Process.Start. A
                    // failure to launch is caught by the outer catch.
                    Process.Start(StringResources.GetString("IDS_SUPPORT_MAIL"));
                    break;
                case ScreenAction.Account:
                    // Account is the only dialog whose last argument comes from a property,
                    // IsAccountScreen, rather than the constant true.
                    DialogNotifier.ShowAppDialog(WindowView.Account, true, null, ProtectionEnums.PageFlags.SlideFromBottom, this.IsAccountScreen);
                    break;
                case ScreenAction.FreeTrailInAppScreen:
                    this.ShowScreen(WindowView.FreeTrailInAPP, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.SlideFromBottom, screenId, discountLevel);
                    break;
                case ScreenAction.NetworkConnection:
                    DialogNotifier.ShowAppDialog(WindowView.NetworkConnection, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.AllowDisaConnection:
                    DialogNotifier.ShowAppDialog(WindowView.AllowDisaConnection, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.FirewallLog:
                    DialogNotifier.ShowAppDialog(WindowView.FirewallLog, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.FirewallSettings:
                    DialogNotifier.ShowAppDialog(WindowView.FirewallSettings, true, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.FirAppliSetting:
                    // FirAppliSetting is the only dialog that receives the caller's parameter.
                    DialogNotifier.ShowAppDialog(WindowView.FirAppliSetting, true, parameter, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.UpgradePlan:
                    DialogNotifier.ShowAppDialog(WindowView.UpgradePlan, false, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                case ScreenAction.USBDetail:
                    // Unlike Scan, an unregistered USBDetail request does not return early. It
                    // opens the activation nag tagged with the USB protection shield type and
                    // still reaches the memory trim.
                    if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered)
                    {
                        DialogNotifier.ShowAppDialog(WindowView.USBDetail, false, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    }
                    else
                    {
                        this.ShowActivationNag(null, ShieldType.USBPROTECTION);
                    }
                    break;
                case ScreenAction.IntialUdateScreen:
                    DialogNotifier.ShowAppDialog(WindowView.InitialUpdate, false, null, ProtectionEnums.PageFlags.PanelAnimation, true);
                    break;
                }
                // Runs after every branch except the early return for an unregistered Scan and any
                // path that throws.
                MemoryTrimmer.TrimMemory();
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ChangeScreen|", e);
            }
        }

        /// <summary>
        /// Maps the flag onto the scan command handler: true sends Scan and false sends StopScan.
        /// OnMainWindowEvent calls it for UpdateStart and UpdateStop.
        /// </summary>
        public void SetScanning(bool isScanning)
        {
            bool flag = isScanning;
            if (flag)
            {
                this.ScanCommandHandler.OnScanStateChanged(ProtectionEnums.ScanAction.Scan);
            }
            else
            {
                this.ScanCommandHandler.OnScanStateChanged(ProtectionEnums.ScanAction.StopScan);
            }
        }

        /// <summary>
        /// Forwards Top_Visable and Visable unchanged. Every other value, including Collapes,
        /// results in Collapes. Exceptions from the view are logged.
        /// </summary>
        public void SetWebProtectionVisibility(ProtectionEnums.PanelVisibility visibility)
        {
            try
            {
                bool flag = visibility == ProtectionEnums.PanelVisibility.Top_Visable;
                if (flag)
                {
                    this.WebProtectionView.AnimationStartStop(ProtectionEnums.PanelVisibility.Top_Visable);
                }
                else
                {
                    bool flag2 = visibility == ProtectionEnums.PanelVisibility.Visable;
                    if (flag2)
                    {
                        this.WebProtectionView.AnimationStartStop(ProtectionEnums.PanelVisibility.Visable);
                    }
                    else
                    {
                        this.WebProtectionView.AnimationStartStop(ProtectionEnums.PanelVisibility.Collapes);
                    }
                }
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|WebProtectionAnimation_CollapesVisable", e);
            }
        }

        /// <summary>
        /// Left and Right are forwarded as given, and any other alignment value falls through to
        /// Center.
        /// </summary>
        public void SetActionCenterAlignment(ProtectionEnums.ItemAlignment alignment)
        {
            try
            {
                bool flag = alignment == ProtectionEnums.ItemAlignment.Left;
                if (flag)
                {
                    this.ActionCenterView.SetItemAlignment(ProtectionEnums.ItemAlignment.Left);
                }
                else
                {
                    bool flag2 = alignment == ProtectionEnums.ItemAlignment.Right;
                    if (flag2)
                    {
                        this.ActionCenterView.SetItemAlignment(ProtectionEnums.ItemAlignment.Right);
                    }
                    else
                    {
                        this.ActionCenterView.SetItemAlignment(ProtectionEnums.ItemAlignment.Center);
                    }
                }
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|WebProtectionAnimation_CollapesVisable", e);
            }
        }

        /// <summary>
        /// Restores the window from tray mode. It clears the start-minimized and minimized-to-tray
        /// flags, resets the tray tooltip to the product name when a tray icon exists, and shows
        /// the window with its dialogs. Settings are then hidden through the view model taken from
        /// the main window's DataContext, which must be a MainWindowViewModel or the cast throws
        /// and is logged.
        /// </summary>
        public void ShowMainWindow()
        {
            try
            {
                AppHost.StartMinimized = false;
                bool flag = this.trayIcon != null;
                if (flag)
                {
                    this.trayIcon.Text = RegionCatalog.GetProductName();
                }
                AppHost.IsMinimizedToTray = false;
                WindowUtils.ShowMainWindowAndDialogs();
                object dataContext = App.mainWindow.DataContext;
                bool flag2 = dataContext != null;
                if (flag2)
                {
                    ((MainWindowViewModel)dataContext).HideSettingsIfVisible();
                }
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ShowMainWindow|", e);
            }
        }

        /// <summary>
        /// Opens Overview as the first screen. ChangeScreen's Overview branch does not read the
        /// flags passed here.
        /// </summary>
        private void LoadInitialScreen()
        {
            try
            {
                this.ChangeScreen(ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|LoadInitialScreen|", e);
            }
        }

        /// <summary>
        /// The command travels in sender as a boxed enum value, and args is not read. ScanView
        /// values navigate, UiCommand values act on scanning and cleaning, and any other sender,
        /// including null because the is checks fail for null, goes back to Overview.
        /// </summary>
        private void OnMainWindowEvent(object sender, EventArgs args)
        {
            try
            {
                bool flag = sender is UiEnums.ScanView;
                if (flag)
                {
                    try
                    {
                        switch ((UiEnums.ScanView)sender)
                        {
                        case UiEnums.ScanView.QuickScan:
                            {
                                // Registration is checked here so an unregistered quick scan goes
                                // to the activation nag instead of starting. Registered copies
                                // switch to the scan screen first and only then start the complete
                                // scan.
                                bool flag2 = RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
                                if (flag2)
                                {
                                    this.ChangeScreen(ScreenAction.Scan, false, null, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                                    this.StartCompleteScan(ScreenAction.Scan);
                                }
                                else
                                {
                                    WindowUtils.ShowMainWindow();
                                    this.OpenActivationNag(null);
                                    return;
                                }
                                break;
                            }
                        case UiEnums.ScanView.OverView:
                            this.ChangeScreen(ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                            break;
                        case UiEnums.ScanView.ShowScanResult:
                            this.ChangeScreen(ScreenAction.ScanResult, false, null, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                            break;
                        case UiEnums.ScanView.CustomScan:
                            // CustomScan opens Settings with MinimizeMaximize flags. That branch
                            // builds a new SettingsView and registers this handler again.
                            this.ChangeScreen(ScreenAction.Settings, true, null, ProtectionEnums.PageFlags.MinimizeMaximize, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("MainWindowViewModel|CallMainWindowEvent|in cEventHandler.eOverview|", e);
                    }
                }
                else
                {
                    bool flag3 = sender is UiEnums.UiCommand;
                    if (flag3)
                    {
                        try
                        {
                            switch ((UiEnums.UiCommand)sender)
                            {
                            // PauseScan and StopScan both begin by calling ContinueScanCommand.
                            case UiEnums.UiCommand.PauseScan:
                                this.ContinueScanCommand(null);
                                break;
                            case UiEnums.UiCommand.StopScan:
                                {
                                    this.ContinueScanCommand(null);
                                    // The abort prompt formats the description template with the
                                    // localized name of the current scan type. That name is found
                                    // by using the type's enum description as a resource key. Yes
                                    // leads to StopScanLocked, and any other answer to StopScan.
                                    string text = string.Format(StringResources.GetString("IDS_SCAN_ABORT_DESCRIPTION"), StringResources.GetString(EnumHelper.GetDescription(RegionCatalog.Settings.oScanSettings.ScanType)));
                                    DialogResult dialogResult = DialogNotifier.ShowDialog(StringResources.GetString("IDS_SCAN_ABORT_TITLE"), text, MessageButtons.YesNo, false, false);
                                    bool flag4 = dialogResult == DialogResult.Yes;
                                    if (flag4)
                                    {
                                        this.StopScanLocked(null);
                                    }
                                    else
                                    {
                                        this.StopScan(null);
                                    }
                                    break;
                                }
                            case UiEnums.UiCommand.RemoveStop:
                                {
                                    // Scanning is paused while the user decides. Yes stops
                                    // cleaning, and any other answer resumes.
                                    this.PauseScan();
                                    DialogResult dialogResult2 = DialogNotifier.ShowDialog(StringResources.GetString("IDS_ABORT_CLEANING"), StringResources.GetString("IDS_CLEAN_ABORT_DESCRIPTION"), MessageButtons.YesNo, false, false);
                                    bool flag5 = dialogResult2 == DialogResult.Yes;
                                    if (flag5)
                                    {
                                        this.StopCleaning();
                                    }
                                    else
                                    {
                                        this.ResumeScan();
                                    }
                                    break;
                                }
                            case UiEnums.UiCommand.RemoveFiles:
                                {
                                    // Cleaning is available only to registered copies.
                                    // Unregistered copies get the trial nag, and only a Register
                                    // answer moves on to ActivateNow.
                                    bool flag6 = RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered;
                                    if (flag6)
                                    {
                                        // Counts items that IsExcludedOrQuarantined accepts and
                                        // items that IsSelectedItem accepts. When the counts
                                        // match, there is nothing new to clean and an OK-only
                                        // notice is shown. For example, 3 and 3, or 0 and 0, gives
                                        // the notice, while 3 and 5 asks for confirmation.
                                        int num = this.ScanProgress.lstItems.Where(IsExcludedOrQuarantined).Count();
                                        int num2 = this.ScanProgress.lstItems.Where(IsSelectedItem).Count();
                                        bool flag7 = num == num2;
                                        if (flag7)
                                        {
                                            DialogNotifier.ShowDialog(StringResources.GetString("IDS_CLEAN_TITLE"), StringResources.GetString("IDS_SELECT_TO_REMOVEEXCLUDE"), MessageButtons.OK, false, false);
                                        }
                                        else
                                        {
                                            DialogResult dialogResult3 = DialogNotifier.ShowDialog(StringResources.GetString("IDS_CLEAN_TITLE"), StringResources.GetString("IDS_CLEAN_DESCRIPTION"), MessageButtons.YesNo, false, false);
                                            bool flag8 = dialogResult3 == DialogResult.Yes;
                                            if (flag8)
                                            {
                                                // The status is set to Cleaning before the worker
                                                // starts, so it is in place when ScanWorker runs.
                                                this.ScanProgress.eScanStatusProcess = ProtectionEnums.ScanAction.Cleaning;
                                                this.ScanWorker.RunWorkerAsync();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bool flag9 = DialogNotifier.ShowAppDialog(WindowView.TrialNag, true, null, ProtectionEnums.PageFlags.PanelAnimation, true) == NotifyResult.Register;
                                        if (flag9)
                                        {
                                            this.ChangeScreen(ScreenAction.ActivateNow, false, null, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                                        }
                                    }
                                    break;
                                }
                            case UiEnums.UiCommand.RemoveOnAccess:
                                // On-access removal is done by its own worker, separate from
                                // ScanWorker.
                                this.OnAccessWorker.RunWorkerAsync();
                                break;
                            case UiEnums.UiCommand.UpdateStart:
                                // Update start and stop reuse the scan state handler through
                                // SetScanning.
                                this.SetScanning(true);
                                break;
                            case UiEnums.UiCommand.UpdateStop:
                                this.SetScanning(false);
                                break;
                            case UiEnums.UiCommand.Rescan:
                                this.ReScanByType(null);
                                break;
                            case UiEnums.UiCommand.LoadResult:
                                this.ShowScanResult(null);
                                break;
                            }
                        }
                        catch (Exception e2)
                        {
                            RegionCatalog.Logger.LogError("MainWindowViewModel|CallMainWindowEvent|in cEventHandler.eScan|", e2);
                        }
                    }
                    else
                    {
                        // Senders that are neither ScanView nor UiCommand, null included, fall
                        // back to the Overview screen.
                        this.ChangeScreen(ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.PanelAnimation, ProtectionEnums.PageOptions.None, ScreenId.PlanScreen, DiscountLevel.Unknown);
                    }
                }
            }
            catch (Exception e3)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|CallMainWindowEvent|in cEventHandler.eOverview|", e3);
            }
        }

        /// <summary>
        /// Maps a screen to its main menu tab. Screens without a tab, and any value not listed, map
        /// to None, while ActionCenter maps to WindowFirewall. Settings is the one case that leaves
        /// both the tab index and SelectedMenuTab unchanged.
        /// </summary>
        private void UpdateMainMenuTab(ScreenAction screen)
        {
            bool flag = true;
            MainMenuTab menuTab = (MainMenuTab)this.MainMenuTabIndex;
            switch (screen)
            {
            case ScreenAction.Unknown:
                menuTab = MainMenuTab.None;
                break;
            case ScreenAction.Overview:
            case ScreenAction.OverviewWithPurchaseNag:
                menuTab = MainMenuTab.Home;
                break;
            case ScreenAction.Scan:
            case ScreenAction.ScanResult:
            case ScreenAction.Finish:
            case ScreenAction.Cleaning:
            case ScreenAction.PurchaseNag:
            case ScreenAction.TrialFinish:
                menuTab = MainMenuTab.ThreatDetection;
                break;
            case ScreenAction.ActivateNow:
            case ScreenAction.Help:
            case ScreenAction.EnterLicense:
            case ScreenAction.AboutUs:
            case ScreenAction.ToolBox:
            case ScreenAction.BuyNowSlider:
            case ScreenAction.CloseNag:
            case ScreenAction.TrialNag:
                menuTab = MainMenuTab.None;
                break;
            case ScreenAction.StartupManager:
                menuTab = MainMenuTab.ManageStartup;
                break;
            case ScreenAction.Settings:
                flag = false;
                break;
            case ScreenAction.ActionCenter:
                menuTab = MainMenuTab.WindowFirewall;
                break;
            default:
                menuTab = MainMenuTab.None;
                break;
            }
            bool flag2 = flag;
            if (flag2)
            {
                // The index is written only when it differs. SelectedMenuTab is assigned on every
                // path except Settings, even when the index is already equal.
                bool flag3 = (int)menuTab != this.MainMenuTabIndex;
                if (flag3)
                {
                    this.MainMenuTabIndex = (int)menuTab;
                }
                this.SelectedMenuTab = menuTab;
            }
        }
    }
}
