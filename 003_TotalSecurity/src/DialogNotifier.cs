using System;
using System.Windows;
using System.Windows.Media.Effects;
using TotalSecurityEngine.Base;
using TotalSecurityEngine;
using TotalSecurity.Views;

/// <summary>
/// Opens every dialog of the app over the main window. Each entry point builds its window inside a
/// delegate handed to DispatcherHelper.Invoke and reads the result after that call returns. The value
/// is the user's choice only if byz has run the delegate by then; otherwise the default is
/// returned.
/// </summary>
public sealed class DialogNotifier
{
    #region ShowDialog

    internal static DialogResult ShowDialog(string title, string message, MessageButtons buttons, bool modal, bool topmost)
    {
        // ret_val is captured by the lambda below, so an assignment made inside the delegate lands
        // in this same local and is what the return after Invoke reads. Until then it holds
        // default(DialogResult), which is also the value returned from the catch.
        DialogResult ret_val = default(DialogResult);
        MessageDialog w = null;
        try
        {
            // Runs before the overlay and the new dialog are created. Whatever window is found
            // under this name is closed first, and the new MessageDialog can never be among the
            // windows it closes.
            WindowUtils.CloseWindowByName("MessageDialogWindow");
            // WindowTransparent is called outside the delegate and does its own dispatcher call.
            // It opens the overlay window before this dialog is built, so the overlay exists when
            // the dialog opens above the main window.
            WindowTransparent();
            System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
            DispatcherHelper.Invoke(dpt, () =>
             {
                 w = new MessageDialog(title, message, buttons, modal, topmost);
                 // Only the UpdatedPassword button set puts a drop shadow on the main window.
                 // Nothing in this method removes it afterwards. In this class only
                 // ShowDialogWithResult resets MainWindow.Effect, in its finally block.
                 if (buttons == MessageButtons.UpdatedPassword)
                 {
                     Effect fx = new DropShadowEffect() { Color = System.Windows.Media.Color.FromArgb(0xFF, 0x29, 0x59, 0xFF), Opacity = 0.7, ShadowDepth = 0, BlurRadius = 15 };
                     System.Windows.Application.Current.MainWindow.Effect = fx;
                 }

                 // The owner must be set before ShowDialog, because ShowDialog does not return
                 // until the dialog closes. Any later assignment would come too late for this
                 // showing.
                 w.Owner = Application.Current.MainWindow;
                 // This call blocks inside the delegate until the user closes the dialog. That is
                 // why DialogMessageResult, read on the next line, holds the final choice rather
                 // than a value from partway through.
                 w.ShowDialog();
                 ret_val = w.DialogMessageResult;
             });
            return ret_val;
        }
        catch(Exception e)
        {
            // Any exception from closing windows, from the overlay or from the dialog is logged
            // and not rethrown. The caller then gets whatever ret_val held at that moment.
            RegionCatalog.Logger.LogError("cDialogNotifier|ShowDialog|",e);
            return ret_val;
        }
        finally
        {
            w = null;
        }
    }

    /// <summary>
    /// Follows the same close, overlay and dispatch sequence as ShowDialog, with two differences.
    /// It uses the MessageDialog overload that takes a centered flag, and it has no drop-shadow
    /// branch. The result comes back through the captured ret_val in the same way.
    /// </summary>
    internal static DialogResult ShowDialogPopUp(string title, string message, MessageButtons buttons, bool modal, bool centered)
    {
        DialogResult ret_val = default(DialogResult);
        MessageDialog ppd = null;
        try
        {
            WindowUtils.CloseWindowByName("MessageDialogWindow");
            WindowTransparent();
            System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
            DispatcherHelper.Invoke(dpt, () =>
            {
                // The four-argument constructor receives centered where ShowDialog passes modal
                // and topmost.
                ppd = new MessageDialog(title, message, buttons, centered);
                ppd.Owner = System.Windows.Application.Current.MainWindow;
                ppd.ShowDialog();
                ret_val = ppd.DialogMessageResult;
            });
            return ret_val;
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDialogNotifier|ShowDialogPopUp|", e);
            return ret_val;
        }
        finally
        {
            ppd = null;
        }
    }

    /// <summary>
    /// Unlike the two methods above, this one does not close an existing "MessageDialogWindow" and
    /// does not show the overlay. The dialog is owned by the window the caller passes in instead of
    /// the application's main window.
    /// </summary>
    internal static DialogResult ShowDialogWithOwner(string title, string message, MessageButtons buttons, Window window)
    {
        MessageDialog w = null;
        DialogResult ret_val = default(DialogResult);
        try
        {
            System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
            DispatcherHelper.Invoke(dpt, () =>
            {
                w = new MessageDialog(title, message, buttons);
                // WPF accepts a null Owner, so a null window argument leaves the dialog unowned
                // rather than throwing here.
                w.Owner = window;
                w.ShowDialog();
                ret_val = w.DialogMessageResult;
            });
            return ret_val;
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDialogNotifier|ShowDialog|", e);
            return ret_val;
        }
        finally
        {
            w = null;
        }
    }

    #endregion

    #region ShowFaddedDialog

    /// <summary>
    /// Shows the overlay, then runs ShowScreen inside the dispatcher delegate and returns its
    /// NotifyResult through the captured local. ShowScreen calls WindowTransparent again itself, so
    /// each call to this method reaches WindowTransparent twice. Each of those calls creates its
    /// own overlay instance. The payload's expected type depends on the view: a
    /// cEnumsAll.ShieldType for TrialNag and AfterCleanNag, and a string for FirAppliSetting.
    /// </summary>
    internal static NotifyResult ShowAppDialog(WindowView view, bool modal, object payload = null, ProtectionEnums.PageFlags options = default(ProtectionEnums.PageFlags), bool topmost = false)
    {
        var ret_val = default(NotifyResult);
        try
        {
            WindowTransparent();
            System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
            DispatcherHelper.Invoke(dpt, () =>
            {
                ret_val = ShowScreen(view, modal, payload, options, topmost);
            });
            return ret_val;
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDialogNotifier|ShowFaddedDialog|", e);
            return ret_val;
        }
    }

    /// <summary>
    /// Picks the window to open from the view value. Each case builds the window, reads its view
    /// model from DataContext, sets owner and size where given, then calls ShowDialog or Show
    /// depending on modal. Only TrialNag and AfterCleanNag, and only when modal, copy the view
    /// model's oflag into the result. Every other path returns default(NotifyResult).
    /// </summary>
    private static NotifyResult ShowScreen(WindowView view, bool modal, object payload, ProtectionEnums.PageFlags options, bool topmost)
    {
        var flag = default(NotifyResult);
        try
        {
            WindowTransparent();

            switch (view)
            {
                case WindowView.TrialNag:
                    // This runs before the nag window is constructed, so the window it creates
                    // next is never affected by this close.
                    WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                    var tn = new TrialNagWindow();
                    var tnc = (TrialNagViewModel)tn.DataContext;
                    tn.Owner = Application.Current.MainWindow; 

                    // A null payload, or a payload of any other type, is ignored. In that case
                    // oscan_type keeps whatever value the view model already had.
                    if(payload != null && payload is cEnumsAll.ShieldType)
                        tnc.oscan_type = (cEnumsAll.ShieldType)payload;

                    // ini runs after oscan_type is assigned, so it sees the payload's shield type.
                    // Swapping these two lines would initialise the view model with the old value.
                    tnc.ini();
                    if (modal)
                    {
                        tn.ShowDialog();

                        // oflag is read only after ShowDialog returns, that is, after the window
                        // has closed. In the modeless branch the window may still be open, so flag
                        // stays at its default.
                        flag = tnc.oflag;
                    }
                    else
                    {
                        tn.Show();
                    }
                    break;
                case WindowView.AppUpdater:
                    break;
                case WindowView.ActivateNow:
                    ActivateNowWindow activwin = null;
                    try
                    {
                        activwin = new ActivateNowWindow();
                        // If DataContext is not this view model type, the cast throws
                        // InvalidCastException. The inner catch logs it and the case breaks
                        // without showing the window, and ShowScreen returns default. The same
                        // applies to the casts in the other try-wrapped cases.
                        var viewModel = (ActivateNowViewModel)activwin.DataContext;
                        // Fixed size of 690 by 350. It is set before Show or ShowDialog, so the
                        // window opens at this size.
                        activwin.Height = 350;
                        activwin.Width = 690;
                        if (modal)
                        {
                            activwin.ShowDialog();
                        }
                        else
                        {
                            activwin.Show();
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|", e);
                    }
                    finally
                    {
                        activwin = null;
                    }
                    break;
                case WindowView.RestoreConfirm:
                    RestoreConfirmWindow Win = null;
                    try
                    {
                        Win = new RestoreConfirmWindow();
                        // The DataContext here is cast to MalwareExaminer. As in the other wrapped
                        // cases, a mismatch is logged by the inner catch and nothing is shown.
                        var ViewModel = (MalwareExaminer)Win.DataContext;
                        Win.Height = 350;
                        Win.Width = 690;
                        Win.Owner = System.Windows.Application.Current.MainWindow;
                        if (modal)
                        {
                            Win.ShowDialog();
                        }
                        else
                        {
                            Win.Show();
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg", e);
                    }
                    finally
                    {
                        Win = null;
                    }
                    break;
                case WindowView.FalsePositive:
                    FalsePositive falseWin = null;
                    try
                    {
                        falseWin = new FalsePositive();
                        var falsev = (FalsePositiveViewModel)falseWin.DataContext;
                        // The size is 675 by 370, with the owner set to the main window before
                        // showing.
                        falseWin.Height = 370;
                        falseWin.Width = 675;
                        falseWin.Owner = System.Windows.Application.Current.MainWindow;
                        if (modal)
                        {
                            falseWin.ShowDialog();
                        }
                        else
                        {
                            falseWin.Show();
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|FalsePositive", e);
                    }
                    finally
                    {
                        falseWin = null;
                    }
                    break;
                case WindowView.AboutUs:
                    AboutUsWindow About = null;
                    try
                    {
                        About = new AboutUsWindow();
                        var Viewmodel = (AboutUsViewModel)About.DataContext;
                        About.Owner = System.Windows.Application.Current.MainWindow;
                        // The size is 700 by 450. The owner is assigned before the size here, and
                        // both happen before the window is shown.
                        About.Height = 450;
                        About.Width = 700;
                        if (modal)
                        {
                            About.ShowDialog();
                        }
                        else
                        {
                            About.Show();
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|AboutUs", e);
                    }
                    finally
                    {
                        activwin = null;
                    }
                    break;
                case WindowView.AfterCleanNag:
                     WindowUtils.CloseOtherWindows("MainWindowWindow", true);
                    var ancNn = new AfterCleanWindow();
                    var ancNNc = (AfterCleanViewModel)ancNn.DataContext;
                    ancNn.Owner = Application.Current.MainWindow;
                    // Same rule as TrialNag: only a cEnumsAll.ShieldType payload is copied into
                    // CleanResult, and anything else leaves it unchanged.
                    if (payload != null && payload is cEnumsAll.ShieldType)
                        ancNNc.CleanResult = (cEnumsAll.ShieldType)payload;

                    // LoadCleanMessages runs after CleanResult is set, so the messages it loads
                    // reflect the payload's value.
                    ancNNc.LoadCleanMessages();
                    if (modal)
                    {
                        ancNn.ShowDialog();

                        flag = ancNNc.oflag;
                    }
                    else
                    {
                        ancNn.Show();
                    }
                    break;
                case WindowView.Account:
                    AccountWindow accouyntWindow = null;
                    AccountPageViewModel accountViewModel1 = null;
                    try
                    {
                        accouyntWindow = new AccountWindow();
                        accountViewModel1 = (AccountPageViewModel)accouyntWindow.DataContext;
                        accouyntWindow.Owner = System.Windows.Application.Current.MainWindow;
                        // Both the account-info and sign-in sub-models have their error flag
                        // turned off and their message emptied. The window therefore opens with no
                        // error shown from any earlier use.
                        accountViewModel1.oAccountInfoError.ShowErrorMessage = false;
                        accountViewModel1.oAccountSignIN.ShowErrorMessage = false;
                        accountViewModel1.oAccountSignIN.ErrorMessage = string.Empty;
                        accountViewModel1.oAccountInfoError.ErrorMessage = string.Empty;
                        // The topmost argument that came through ShowAppDialog is applied here as
                        // IsFirstRun, not as a window topmost setting.
                        accountViewModel1.IsFirstRun = topmost;
                        // The size is 760 by 560, set before showing.
                        accouyntWindow.Height = 560;
                        accouyntWindow.Width = 760;
                        if (modal)
                        {
                            accouyntWindow.ShowDialog();
                        }
                        else
                        {
                            accouyntWindow.Show();
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|AboutUs", e);
                    }
                    finally
                    {
                        activwin = null;
                    }
                    break;
                case WindowView.NetworkConnection:
                    ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails = new FirewallDetailsScreen();
                    // The new screen is stored in the main window view model's FirewallDetails
                    // property, and every following step reaches it through that property. In this
                    // switch only NetworkConnection and FirAppliSetting store the screen this way.
                    var FirewallNetworkConnectioncs = (FirewallConnectionScreenVM)((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.DataContext;
                    ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.Owner = System.Windows.Application.Current.MainWindow;
                    FirewallNetworkConnectioncs.oFirewallDetailsScreen = cEnumsAll.ScreenAction.NetworkConnection;
                    // An empty string is passed as the FillDatas argument. Only FirAppliSetting
                    // supplies a real value, taken from the payload.
                    FirewallNetworkConnectioncs.FillDatas("");
                    ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.ShowWindow(ProtectionEnums.PanelVisibility.Top_Visable);
                    if (modal)
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.ShowDialog();
                    }
                    else
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.Show();
                    }
                    break;
                case WindowView.AllowDisaConnection:
                    // AllowDisaConnection, FirewallLog and FirewallSettings build a local
                    // FirewallDetailsScreen that is not stored on the main view model. They skip
                    // the ShowWindow call and differ only in the ScreenAction value assigned.
                    FirewallDetailsScreen AllowDisaConnectionScreen = new FirewallDetailsScreen();
                    var AllowDisaConnectionScreencs = (FirewallConnectionScreenVM)AllowDisaConnectionScreen.DataContext;
                    AllowDisaConnectionScreen.Owner = System.Windows.Application.Current.MainWindow;
                    // The ScreenAction is assigned before FillDatas, so FillDatas runs with this
                    // action already selected.
                    AllowDisaConnectionScreencs.oFirewallDetailsScreen = cEnumsAll.ScreenAction.AllowDisaConnection;
                    AllowDisaConnectionScreencs.FillDatas("");
                    if (modal)
                    {
                        AllowDisaConnectionScreen.ShowDialog();
                    }
                    else
                    {
                        AllowDisaConnectionScreen.Show();
                    }
                    break;
                case WindowView.FirewallLog:
                    FirewallDetailsScreen FirewallLogScreen = new FirewallDetailsScreen();
                    var FirewallLogScreencs = (FirewallConnectionScreenVM)FirewallLogScreen.DataContext;
                    FirewallLogScreen.Owner = System.Windows.Application.Current.MainWindow;
                    FirewallLogScreencs.oFirewallDetailsScreen = cEnumsAll.ScreenAction.FirewallLog;
                    FirewallLogScreencs.FillDatas("");
                    if (modal)
                    {
                        FirewallLogScreen.ShowDialog();
                    }
                    else
                    {
                        FirewallLogScreen.Show();
                    }
                    break;
                case WindowView.FirewallSettings:
                    FirewallDetailsScreen FirewallSettingsScreen = new FirewallDetailsScreen();
                    var FirewallSettingsScreencs = (FirewallConnectionScreenVM)FirewallSettingsScreen.DataContext;
                    FirewallSettingsScreen.Owner = System.Windows.Application.Current.MainWindow;
                    FirewallSettingsScreencs.oFirewallDetailsScreen = cEnumsAll.ScreenAction.FirewallSettings;
                    FirewallSettingsScreencs.FillDatas("");
                    if (modal)
                    {
                        FirewallSettingsScreen.ShowDialog();
                    }
                    else
                    {
                        FirewallSettingsScreen.Show();
                    }
                    break;
                case WindowView.FirAppliSetting:
                    ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails = new FirewallDetailsScreen();
                    var FirAppliSettingcs = (FirewallConnectionScreenVM)((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.DataContext;
                    ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.Owner = System.Windows.Application.Current.MainWindow;
                    FirAppliSettingcs.oFirewallDetailsScreen = cEnumsAll.ScreenAction.FirAppliSetting;
                    // The payload is cast directly to string. A null payload passes through as
                    // null. Any non-string payload throws InvalidCastException, and because this
                    // case has no inner try, the outer catch logs it and ShowScreen returns
                    // default.
                    FirAppliSettingcs.FillDatas((string)payload);
                    ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.ShowAppWindow(ProtectionEnums.PanelVisibility.Top_Visable);
                    if (modal)
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.ShowDialog();
                    }
                    else
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).FirewallDetails.Show();
                    }
                    break;
                case WindowView.USBDetail:
                    USBDetail widUsbDetail = null;
                    try
                    {
                        widUsbDetail = new USBDetail();
                        var vm7 = (USBDetailViewModel)widUsbDetail.DataContext;
                        widUsbDetail.Owner = System.Windows.Application.Current.MainWindow;
                        // The size is 700 by 440. An exception is logged by the inner catch and
                        // the case still breaks normally.
                        widUsbDetail.Height = 440;
                        widUsbDetail.Width = 700;
                        if (modal)
                        {
                            widUsbDetail.ShowDialog();
                        }
                        else
                        {
                            widUsbDetail.Show();
                        }
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|UsbDetail", e);
                    }
                    break;
                case WindowView.UpgradePlan:
                    UpgradePlan win = null;
                    try
                    {
                        win = new UpgradePlan();
                        var viewModel9 = (UpgradePlanViewModel)win.DataContext;
                        win.Owner = System.Windows.Application.Current.MainWindow;
                        win.Height = 719;
                        win.Width = 1021;
                        // UpgradePlan always opens with ShowDialog at 1021 by 719, whatever the
                        // modal argument says. The call blocks until this window closes.
                        win.ShowDialog();
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|AboutUs", e);
                    }
                    finally
                    {
                        win = null;
                    }
                    break;
                case WindowView.InitialUpdate:
                    InitialUpdateWindow winintialupdate = null;
                    try
                    {
                        winintialupdate = new InitialUpdateWindow();
                        var viewModel10 = (UpdaterViewModel2)winintialupdate.DataContext;
                        winintialupdate.Owner = System.Windows.Application.Current.MainWindow;
                        winintialupdate.Height = 719;
                        winintialupdate.Width = 1021;
                        // Like UpgradePlan, InitialUpdate ignores modal and always opens modally
                        // at 1021 by 719.
                        winintialupdate.ShowDialog();
                    }
                    catch (Exception e)
                    {
                        RegionCatalog.Logger.LogError("cDialogNotifier|ShowDlg|wIntialUpdate", e);
                    }

                    break;
                // Any other view opens no window of its own. The overlay from WindowTransparent
                // has already been shown by then.
                default:
                    break;
            }
        }
        catch (Exception e)
        {
            // This catches exceptions from the cases without their own try: TrialNag,
            // AfterCleanNag and the five firewall cases. Control then returns flag as it stood,
            // which is default unless a nag had already finished modally.
            RegionCatalog.Logger.LogError("WindowTransparent|WindowTransparent_Loaded|", e);
        }
        return flag;
    }

    #endregion

    #region smallfun

    /// <summary>
    /// Shows the OfferApp window for the given offer over the main window and returns its boolean
    /// DialogMessageResult. It returns false if an exception is thrown, or if the delegate has not
    /// assigned a result.
    /// </summary>
    internal static bool ShowOfferAppDialog(ActDisplayModel offer)
    {
        OfferApp er = null;
        bool result = false;
        try
        {
            WindowTransparent();
            System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
            DispatcherHelper.Invoke(dpt, () =>
            {
                er = new OfferApp(offer, "", true);
                er.Owner = Application.Current.MainWindow;
                er.ShowDialog();
                // This is read after the blocking ShowDialog inside the delegate, so it reflects
                // the window's final state.
                result = er.DialogMessageResult;
            });
            return result;
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDialogNotifier|ShowOfferAppDialog|", e);
            return result;
        }
        finally
        {
            er = null;
        }
    }
 
    /// <summary>
    /// Builds a MalwareExaminer from seed, shows it modally inside the delegate and returns its
    /// dlg_result. It also copies oscanresult into the caller's status.
    /// </summary>
    internal static ExaminerResult ShowDialogWithResult(string title, string message, int seed, ref ServiceStatusHolder status, bool modal, bool topmost)
    {
        MalwareExaminer w = null;


        ExaminerResult ret_val = default(ExaminerResult);

        try
        {
            WindowTransparent();
            System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
            DispatcherHelper.Invoke(dpt, () =>
            {
                w = new MalwareExaminer(seed);
                w.Owner = System.Windows.Application.Current.MainWindow;
                w.ShowDialog();
                ret_val = w.dlg_result;
            });
            // This read happens outside the delegate. If the delegate has not run, w is still null
            // and this line throws NullReferenceException. The catch then logs it, status keeps
            // the caller's original value and default(ExaminerResult) is returned.
            status = w.oscanresult;

            return ret_val;
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDialogNotifier|ShowDialog|", e);
            return ret_val;
        }
        finally
        {
            w = null;
            // This runs on every exit, success or exception, and removes any effect on the main
            // window. That includes the drop shadow that ShowDialog applies for UpdatedPassword.
            Application.Current.MainWindow.Effect = null;
        }
    }

    /// <summary>
    /// Each call creates a new WindowTransparent window and opens it with Show rather than
    /// ShowDialog, so it returns without waiting on that window. Nothing in this class closes it.
    /// Exceptions are logged and swallowed, so callers continue to open their dialog even if the
    /// overlay fails.
    /// </summary>
    private static void WindowTransparent()
    {
        Window wt = null;
        try
        {
            try
            {
                System.Windows.Threading.Dispatcher dpt = Application.Current.Dispatcher;
                DispatcherHelper.Invoke(dpt, () =>
                {
                    wt = new WindowTransparent();
                    wt.Show();
                });
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("cDialogNotifier|ResetMainWindowInCenterScreen|", e);
            }
        }
        finally
        {
            wt = null;
        }
    }

    #endregion
}
