/*
 * Finds, closes, shows, hides and enables the WPF client's windows and controls, mostly by
 * comparing the Name of each open window or visual-tree element with fixed strings. Most methods
 * put their work in a delegate handed to DispatcherHelper.Invoke with the application dispatcher
 * and log failures under a pipe-separated tag. The main window is reached through App.mainWindow,
 * and the shared flags AppHost.StartMinimized and AppHost.IsMinimizedToTray are read or cleared
 * around showing it. Control searches go through FindVisualChildren, a recursive depth-first walk
 * of the visual tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TotalSecurity.Views;
using TotalSecurityEngine.Base;
using System.Threading;
using System.Windows.Controls;

/// <summary>
/// Window helpers for the WPF client. Each public method catches its own exceptions and logs them
/// through the engine logger, so callers never see a failure.
/// </summary>
static internal class WindowUtils
{
    /// <summary>
    /// Closes every open window whose Name matches, ignoring case. When IsCallNeed is true and
    /// AppHost.IsMinimizedToTray is false, it then shows the main window.
    /// </summary>
    internal static void CloseOtherWindows(string Name, bool IsCallNeed)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                // ToList takes a snapshot of Application.Current.Windows, so windows that Close
                // removes from that collection do not change the list being walked.
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        // Both sides are lowered, so an argument of "windowabout" closes a window
                        // named "WindowAbout"; every matching window closes, not just the first.
                        if (val.Name.ToLower().Equals(Name.ToLower()))
                        {
                            val.Close();
                        }
                    }
                });

            }));
            // This runs after the close delegate is handed to DispatcherHelper.Invoke, outside that
            // delegate.
            if (IsCallNeed && !AppHost.IsMinimizedToTray)
                WindowUtils.ShowMainWindow();
        }
        catch (Exception ex)
        {
            // If DispatcherHelper.Invoke throws, the ShowMainWindow call above is skipped and only
            // this log entry remains.
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseOtherWindows|", ex);
        }
    }
    /// <summary>
    /// Same case-insensitive close loop as CloseOtherWindows, without the follow-up ShowMainWindow
    /// call; a name that matches no window closes nothing.
    /// </summary>
    internal static void CloseWindowByName(string Name)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        if (val.Name.ToLower().Equals(Name.ToLower()))
                        {
                            val.Close();
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            // This tag is shared with CloseTrayNotifierWindows, so log searches by tag return
            // failures from both methods.
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseSpecificWindow|", ex);
        }
    }

    /// <summary>
    /// Closes every open window whose Name equals, ignoring case, one of the eleven fixed names
    /// tested below; all other windows stay open.
    /// </summary>
    internal static void CloseTrayNotifierWindows()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        // Each test lowers both sides, so a window named "trialexpired" also
                        // closes; adding another notifier means adding one more Equals term to
                        // this condition.
                        if (val.Name.ToLower().Equals("WindowTrayNotifierDay".ToLower()) || val.Name.ToLower().Equals("WindowTrayExpire".ToLower()) || val.Name.ToLower().Equals("TrayNotifierDiscount".ToLower()) || val.Name.ToLower().Equals("OnAccessNotifierwithInfection".ToLower()) || val.Name.ToLower().Equals("TrayFreeTrailActivate".ToLower()) || val.Name.ToLower().Equals("WindowsAccount".ToLower()) || val.Name.ToLower().Equals("DaysRemaining".ToLower()) || val.Name.ToLower().Equals("OnAccessNotifier".ToLower()) || val.Name.ToLower().Equals("WindowsUSB".ToLower()) || val.Name.ToLower().Equals("WindowsAppManaged".ToLower()) || val.Name.ToLower().Equals("TrialExpired".ToLower()))
                        {
                            val.Close();
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseSpecificWindow|", ex);
        }
    }

    /// <summary>
    /// Closes windows named MessageDialogWindow in any letter case; failures are logged under the
    /// CloseOtherWindows tag.
    /// </summary>
    internal static void CloseMessageDialogs()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        if (val.Name.ToLower().Equals("MessageDialogWindow".ToLower()))
                        {
                            val.Close();
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseOtherWindows|", ex);
        }
    }

    /// <summary>
    /// Same close loop, matching only WindowTrayNotifierShields in any letter case.
    /// </summary>
    internal static void CloseShieldNag()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        if (val.Name.ToLower().Equals("WindowTrayNotifierShields".ToLower()))
                        {
                            val.Close();
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseShieldNag|", ex);
        }
    }
    /// <summary>
    /// Closes each window whose Name equals the argument, ignoring case. Then it shows the main
    /// window unless AppHost.IsMinimizedToTray is true.
    /// </summary>
    internal static void CloseAllWindowsExcept(string window)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        if (val.Name.ToLower().Equals(window.ToLower()))
                        {
                            val.Close();
                        }
                    }
                });

            }));
            // There is no caller flag here: the main window is shown whenever the app is not
            // minimized to tray, even if no window matched.
            if (!AppHost.IsMinimizedToTray)
                WindowUtils.ShowMainWindow();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseAllWindowsExcept|", ex);
        }
    }
    /// <summary>
    /// Behaves like CloseWindowByName for the same argument, differing only in its log tag.
    /// </summary>
    internal static void CloseWindow(string windowtoClose)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        if (val.Name.ToLower().Equals(windowtoClose.ToLower()))
                        {
                            val.Close();
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|CloseWindow|", ex);
        }
    }
    /// <summary>
    /// Unlike the close methods, this comparison is case-sensitive, so "mainwindowwindow" does not
    /// find a window named "MainWindowWindow"; an empty or unmatched name gives false.
    /// </summary>
    internal static Boolean IsWindowOpen(string windowtoCheck)
    {
        // flag is set through the delegate's closure; if the delegate throws or has not run when
        // Invoke returns, false is returned.
        Boolean flag = false;
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
                windowlist.ForEach(delegate(Window val)
                {
                    if (val != null)
                    {
                        // The loop keeps going after a match; flag only moves from false to true,
                        // so several windows with the same name give the same result.
                        if (val.Name.Equals(windowtoCheck))
                        {
                            flag = true;
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|IsWindowOpen|", ex);
        }
        return flag;
    }

    /// <summary>
    /// Returns true when at least one open window carries one of the fixed names in the Select
    /// below, compared case-sensitively; windows with any other name are ignored.
    /// </summary>
    internal static Boolean IsOtherWindowsOpened()
    {
        Boolean flag = false;
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                var windowlist = Application.Current.Windows.OfType<Window>().ToList();
                if (windowlist != null)
                {
                    // Select maps each window to true or false and Any stops at the first true, so
                    // an empty window list gives false; for windows named MainWindowWindow and
                    // WindowBackup the sequence is false, true and flag2 becomes true.
                    bool flag2 = windowlist.Select(o => o.Name == "WindowPasswordProtectionShield" || o.Name == "MessageDialogWindow" || o.Name == "LockedFolderWindow" || o.Name == "LockedFileWindow" || o.Name == "NewVersionUpdate" || o.Name == "DaysRemaining" || o.Name == "OnAccessQuarantineWindow" || o.Name == "OnAccessRestoreWindow" || o.Name == "OnAccessRestorewithInfectionWindow" || o.Name == "WindowRestoreScreen" || o.Name == "WindowBackup" || o.Name == "WindowRestore" || o.Name == "WindowFireWall" || o.Name == "ConfigureProxy" || o.Name == "AppTray" || o.Name == "SecurityToolVul" || o.Name == "WindowTrayNotifierWeb" || o.Name == "WindowsAccount" || o.Name == "WindowsPCTUPCKEYOFFERS" || o.Name == "WindowsAppManaged" || o.Name == "WindowsUSB" || o.Name == "WindowsParental" || o.Name == "WindowsHelp" || o.Name == "CleanLockedFile" || o.Name == "Downloader" || o.Name == "SchScanSetting" || o.Name == "UpdateSotfware" || o.Name == "AVSettings" || o.Name == "MessageDialogWindow" || o.Name == "WindowGrandTour" || o.Name == "WindowGrandOnDemand" || o.Name == "WindowGrandUpdate" || o.Name == "WindowGrandCleanup" || o.Name == "WindowGrandAVScheduler" || o.Name == "WindowGrandOnAcess" || o.Name == "OnAccessNotifier" || o.Name == "WindowGrandUpdateNow" || o.Name == "WindowGrandDataBackuRestore" || o.Name == "WindowGrandParentalControl" || o.Name == "WindowGrandVirtualPrivateNetwork" || o.Name == "WindowUnInstallReason" || o.Name == "Webscan_CustomPortsSlider" || o.Name == "FolderAlert" || o.Name == "AppCompleteScanNotification" || o.Name == "LockerFolderAlert" ? true : false).Any<bool>(o => o == true);
                    if (flag2)
                        flag = true;
                }
            }
            ));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|IsOtherWindowsOpened|", ex);
        }
        return flag;
    }

    /// <summary>
    /// shows main window
    /// </summary>
    internal static void ShowMainWindow()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                // AppHost.StartMinimized is cleared before the window is shown.
                AppHost.StartMinimized = false;
                // HideMainApplication clears ShowInTaskbar, so it is restored here before the
                // window is shown again.
                App.mainWindow.ShowInTaskbar = true;
                App.mainWindow.Show();
                // A minimized window is raised by setting Topmost, activating it and restoring
                // Normal state; Topmost is cleared at the end so the window is not left pinned
                // above others.
                if (App.mainWindow.WindowState == WindowState.Minimized)
                {
                    App.mainWindow.Topmost = true;
                    App.mainWindow.Activate();
                    App.mainWindow.WindowState = WindowState.Normal;
                    App.mainWindow.Topmost = false;
                }
                else
                {
                    // A window that is not minimized keeps its current state, Normal or Maximized,
                    // and only gets the Topmost toggle around Activate.
                    App.mainWindow.Topmost = true;
                    App.mainWindow.Activate();
                    App.mainWindow.Topmost = false;
                }
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|ShowMainWindow|" , ex);
        }
    }

    /// <summary>
    /// Unlike ShowMainWindow, Topmost is set and left true, while ShowInTaskbar, WindowState and
    /// AppHost.StartMinimized are not touched.
    /// </summary>
    internal static void ShowMainWindowOnTopmost()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                App.mainWindow.Topmost = true;
                App.mainWindow.Show();
                App.mainWindow.Activate();
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|ShowMainWindowOnTopmost|", ex);
        }
    }

    /// <summary>
    /// Hides the main window and takes it off the taskbar; ShowMainWindow and ShowActivateNowWindow
    /// undo both steps.
    /// </summary>
    internal static void HideMainApplication()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                App.mainWindow.Hide();
                App.mainWindow.ShowInTaskbar = false;
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|HideMainApplication|" , ex);
        }
    }
    
    /// <summary>
    /// ShowMainWindow is called inside a delegate already given to DispatcherHelper.Invoke, so its
    /// own Invoke call nests in this one; the screen switch follows once it returns.
    /// </summary>
    internal static void ShowScanResultWindow()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                // The cast assumes the main window's DataContext is a MainWindowViewModel; any
                // other type throws InvalidCastException.
                ShowMainWindow();
                ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ScanResult, false, null, ProtectionEnums.PageFlags.GenerateManually, ProtectionEnums.PageOptions.General, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|ShowMainWindowWithResult|" , ex);
        }
    }

    /// <summary>
    /// Repeats ShowMainWindow's steps inline, with an extra Show guard and pause, then switches the
    /// view model to the ActivateNow screen instead of ScanResult.
    /// </summary>
    internal static void ShowActivateNowWindow()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                AppHost.StartMinimized = false;
                App.mainWindow.ShowInTaskbar = true;
                // Show runs only when the window is not active, and then the thread running the
                // delegate sleeps 200 ms before WindowState is read; an already active window
                // skips both.
                if (App.mainWindow.IsActive == false)
                {
                    App.mainWindow.Show();
                    Thread.Sleep(200);
                }
                if (App.mainWindow.WindowState == WindowState.Minimized)
                {
                    App.mainWindow.Topmost = true;
                    App.mainWindow.Activate();
                    App.mainWindow.WindowState = WindowState.Normal;
                    App.mainWindow.Topmost = false;
                }
                else
                {
                    App.mainWindow.Topmost = true;
                    App.mainWindow.Activate();
                    App.mainWindow.Topmost = false;
                }

                ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, ProtectionEnums.PageFlags.GenerateManually, ProtectionEnums.PageOptions.General, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|ShowMainWindowWithResult|", ex);
        }
    }

    /// <summary>
    /// Shows the main window, then passes each open window to MinimizeIfMainWindow, so a window
    /// named MainWindowWindow causes App.mainWindow to be minimized and hidden again right after
    /// being shown.
    /// </summary>
    internal static void ShowMainWindowAndDialogs()
    {
        try
        {
            ShowMainWindow();
            // The window list is read here outside any DispatcherHelper.Invoke call.
            List<Window> windowlist = Application.Current.Windows.OfType<Window>().ToList();
            windowlist.ForEach(delegate(Window val) { MinimizeIfMainWindow(val); });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|ShowMainWindowAndDialogWindowAlso|", ex);
        }
    }

    /// <summary>
    /// Only the name decides: for a window named MainWindowWindow in any case, App.mainWindow
    /// rather than the argument is minimized and hidden. There is no catch here, so exceptions go
    /// to the caller's handler.
    /// </summary>
    private static void MinimizeIfMainWindow(Window window)
    {
        if (window != null)
        {
            if (window.Name.ToLower().Equals("MainWindowWindow".ToLower()))
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
                {
                    App.mainWindow.WindowState = WindowState.Minimized;
                    App.mainWindow.Hide();
                }));
            }
        }
    }
    /// <summary>
    /// WindowState is set to Minimized before Hide, so a later ShowMainWindow call takes its
    /// restore branch and returns the window to Normal.
    /// </summary>
    internal static void MinimizeMainWindowAndDialog(Window window)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                App.mainWindow.WindowState = WindowState.Minimized;
                App.mainWindow.Hide();
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|MinimizeWindowAndDialog|" , ex);
        }
    }

    /// <summary>
    /// Sets IsEnabled (not IsHitTestVisible) on every UserControl that FindVisualChildren returns for the main
    /// window. Values that already match are left untouched.
    /// </summary>
    internal static void SetHitTestVisible(bool flag)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                // The lazy tree walk is materialized with ToList before any IsEnabled change is
                // made.
                List<UserControl> userControls = FindVisualChildren<UserControl>(App.mainWindow).ToList();
                userControls.ForEach(delegate(UserControl val)
                {
                    if (val != null)
                    {
                        // The tree is walked depth first, so an outer UserControl changes before
                        // those inside it; since WPF reports elements inside a disabled parent as
                        // disabled, inner controls usually already read the target value and are
                        // skipped.
                        if (flag)
                        {
                            if (val.IsEnabled.Equals(false))
                            {
                                val.IsEnabled = flag;
                            }
                        }
                        else
                        {
                            if (val.IsEnabled.Equals(true))
                            {
                                val.IsEnabled = flag;
                            }
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|SetHitTestVisible|" , ex);
        }
    }

    /// <summary>
    /// Logs the lowered name of each named Control in the main window's tree at info level, then
    /// enables any whose Name is lstFirewallManagedDetails in any case; nothing is ever disabled
    /// here.
    /// </summary>
    internal static void EnableSpecificControl()
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                foreach (Control child in FindVisualChildren<Control>(App.mainWindow))
                {
                    if(!string.IsNullOrEmpty(child.Name))
                    { 
                        RegionCatalog.Logger.LogInfo("Control : {0}" ,child.Name.ToLower());
                    }
                    // This test runs for unnamed controls too; an empty Name lowers to an empty
                    // string and simply fails to match.
                    if (child.Name.ToLower().Equals("lstFirewallManagedDetails".ToLower()))
                    {
                        child.IsEnabled = true;
                    }                
                }
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|EnableSpecificControl|", ex);
        }
    }

    /// <summary>
    /// True for the eight names tested below, ignoring case, and false for null or any other name;
    /// SetButtonsEnabled uses it to spare these controls when disabling.
    /// </summary>
    private static bool IsControlAlwaysEnable(Control control)
    {
        bool flag = false;
        try
        {
            if (control != null)
            {
                if (control.Name.ToLower().Equals("btnMinimize".ToLower()) || control.Name.ToLower().Equals("btnMaximize".ToLower()) || control.Name.ToLower().Equals("btnClose".ToLower()) ||
                    control.Name.ToLower().Equals("btnStop".ToLower()) || control.Name.ToLower().Equals("btnUpdateCancel".ToLower()) || control.Name.ToLower().Equals("btnRestore".ToLower()) ||
                    control.Name.ToLower().Equals("btnDelRestore".ToLower()) || control.Name.ToLower().Equals("lstFirewallManagedDetails".ToLower()))
                {
                    flag = true;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|IsControlAlwaysEnable|", ex);
        }
        return flag;
    }

    /// <summary>
    /// Applies flag first to the main window's controls, then to userControl's. With flag true
    /// every disabled Control in both trees is enabled. With flag false, main-window Buttons and
    /// ComboBoxes are disabled except the five names excluded below, while inside userControl every
    /// Button is disabled with no exceptions and ComboBoxes keep their state.
    /// </summary>
    internal static void SetUserControlEnabled(UserControl userControl , bool flag)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                foreach (Control child in FindVisualChildren<Control>(App.mainWindow))
                {
                    if (child != null)
                    {
                        if (flag)
                        {
                            if (!child.IsEnabled)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                        else if (!(child.Name.ToLower().Equals("btnExtender".ToLower()) || child.Name.ToLower().Equals("btnMinimize".ToLower()) || child.Name.ToLower().Equals("btnMaximize".ToLower()) ||
                            child.Name.ToLower().Equals("btnClose".ToLower()) || child.Name.ToLower().Equals("btnUpdateCancel".ToLower())))
                        {
                            // child is Button also matches subclasses of Button, but CheckBox and
                            // RadioButton derive from ToggleButton, so like TextBox they keep
                            // their state when disabling.
                            if (child is Button)
                            {
                                child.IsEnabled = flag;
                            }
                            else if (child is ComboBox)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                    }
                }

                // This pass runs last, so when userControl sits inside the main window an excluded
                // name such as btnClose within it still ends up disabled.
                foreach (Control child in FindVisualChildren<Control>(userControl))
                {
                    if (child != null)
                    {
                        if (flag)
                        {
                            if (!child.IsEnabled)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                        else if (child is Button)
                        {
                            child.IsEnabled = flag;
                        }
                    }
                }
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|SetEnableDisableControls|", ex);
        }
    }

    /// <summary>
    /// Same two passes as SetUserControlEnabled, with a Window as the second tree; a null window
    /// yields no children, so only the main-window pass then takes effect.
    /// </summary>
    internal static void SetWindowControlsEnabled(Window window, bool flag)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                foreach (Control child in FindVisualChildren<Control>(App.mainWindow))
                {
                    if (child != null)
                    {
                        if (flag)
                        {
                            if (!child.IsEnabled)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                        else if (!(child.Name.ToLower().Equals("btnExtender".ToLower()) || child.Name.ToLower().Equals("btnMinimize".ToLower()) || child.Name.ToLower().Equals("btnMaximize".ToLower()) ||
                            child.Name.ToLower().Equals("btnClose".ToLower()) || child.Name.ToLower().Equals("btnUpdateCancel".ToLower())))
                        {
                            if (child is Button)
                            {
                                child.IsEnabled = flag;
                            }
                            else if (child is ComboBox)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                    }
                }

                // If window is App.mainWindow itself, this pass disables the buttons the first
                // pass spared.
                foreach (Control child in FindVisualChildren<Control>(window))
                {
                    if (child != null)
                    {
                        if (flag)
                        {
                            if (!child.IsEnabled)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                        else if (child is Button)
                        {
                            child.IsEnabled = flag;
                        }
                    }
                }
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|SetEnableDisableControls|", ex);
        }
    }

    /// <summary>
    /// Single pass over the main window: enabling turns on every disabled Control, while disabling
    /// reaches only Buttons and ComboBoxes that IsControlAlwaysEnable rejects. Its spared set
    /// differs from SetUserControlEnabled's: btnStop, btnRestore, btnDelRestore and
    /// lstFirewallManagedDetails are spared here, btnExtender is not.
    /// </summary>
    internal static void SetButtonsEnabled(Boolean flag)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                foreach (Control child in FindVisualChildren<Control>(App.mainWindow))
                {
                    if (child != null)
                    {
                        if (flag)
                        {
                            if (!child.IsEnabled)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                        else if (!IsControlAlwaysEnable(child))
                        {
                            if (child is Button)
                            {
                                child.IsEnabled = flag;
                            }
                            else if (child is ComboBox)
                            {
                                child.IsEnabled = flag;
                            }
                        }
                    }
                }
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|SetEnableDisableControls|" , ex);
        }
    }
    /// <summary>
    /// Gets corresponding window for prticular data context.
    /// </summary>
    /// <typeparam name="T"> T is data context type</typeparam>
    /// <param name="dataContext">dataContext is object of a T type</param>
    public static Window GetCorrespondingWindow<T>(T dataContext)
    {
        // Returns the first open window whose DataContext equals dataContext by object.Equals,
        // reading Application.Current.Windows without DispatcherHelper.Invoke; when none matches,
        // First throws InvalidOperationException, which is logged and turned into null.
        try
        {
            return Application.Current.Windows.OfType<Window>().Where(x => object.Equals(x.DataContext, dataContext)).First();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|GetCorresponingWindow|" + dataContext.ToString(), ex);
            return null;
        }
    }

    /// <summary>
    /// Sets IsHitTestVisible on main-window Grids whose Name is one of five exact, case-sensitive
    /// names; with false those grids and everything inside them stop receiving mouse input but stay
    /// drawn and keep IsEnabled.
    /// </summary>
    internal static void SetGridsHitTestVisible(bool flag)
    {
        try
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(delegate()
            {
                List<Grid> Listitems = FindVisualChildren<Grid>(App.mainWindow).ToList();
                Listitems.ForEach(delegate(Grid val)
                {
                    if (val != null)
                    {
                        if ((val.Name == "grdMainContainer") || (val.Name == "SliderGrid") || (val.Name == "SliderGridNag") ||(val.Name == "grdTabMenu") || (val.Name == "grdTabMenuI"))
                        {
                            val.IsHitTestVisible = flag;
                        }
                    }
                });
            }));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|EnableDisableOnSlider|", ex);
        }
    }

    internal static void ShowUpdator(UpgradeManager store)
    {
        try
        {
            if (store == null)
            {
                return;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cWindowsUtils|ShowUpdator|" , ex);
        }
    }

    /// <summary>
    /// Every element of type T below parent in the visual tree, depth first.
    /// </summary>
    private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
    {
        // A null parent yields an empty sequence rather than throwing.
        if (parent == null)
        {
            yield break;
        }
        // The parent itself is never yielded; each child comes before its own descendants, so for
        // a Window holding a Border holding a Grid holding a Button, asking for FrameworkElement
        // gives Border, Grid, Button in that order.
        for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
            if (child is T)
            {
                yield return (T)child;
            }
            // Recursion happens for every child, matched or not, so a Button inside a Grid, which
            // is not a Control, is still found; results are produced lazily while the caller
            // iterates.
            foreach (T descendant in FindVisualChildren<T>(child))
            {
                yield return descendant;
            }
        }
    }
}
