/*
 * Backs a WPF purchase prompt and its slider variant by exposing bindable state (logo path,
 * close-button visibility, last-scan details and a level derived from them) and one ICommand
 * property per button. Each handler wraps the command parameter and often this model in a small
 * private context object, then runs that context's action through DispatcherHelper.Invoke on the
 * application dispatcher and logs any exception instead of rethrowing. The contexts test whether
 * the parameter is a Window or a UserControl. They close it or open a slider nag, and they steer
 * the main window's view model to the main, activation or settings screen or to shutdown. Several
 * contexts write the outcome into CurrentStep before closing, so CurrentStep holds whichever
 * button was handled last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TotalSecurity.Views;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;

public partial class PurchaseDialogModel : TotalSecurityEngine.Data.PropertyChanges
{
    public TotalSecurityEngine.Base.cEnums.DiscountLevel LastScanResult;
    public ResultKind ActivationState;
    /// <summary>
    /// Set only by the nested contexts, to a NotifyResult such as Close, Cancel, Yes, Retry or
    /// ActivateNow; handlers that only navigate, such as Buy Now or Show Application, leave it
    /// unchanged.
    /// </summary>
    internal NotifyResult CurrentStep;

    public PurchaseDialogModel()
    {
        // Runs before any other property is set, so EFinalLevelError already reflects the stored
        // scan details when the view first binds.
        LoadLastScanSettings();
        // English image as the fallback; it stays in effect when the current language has no
        // title.
        MoneyBackLogo = "pack://application:,,,/Resources/moneyback/money_back_en.png";
        if (!string.IsNullOrEmpty(RegionCatalog.Settings.CurrentLanguage.GetTitle()))
        {
            // The lowered language title is put into the file name, so a title "DE" would select
            // money_back_de.png; that image must exist under Resources/moneyback for the binding
            // to resolve.
            MoneyBackLogo = string.Format("pack://application:,,,/Resources/moneyback/money_back_{0}.png", RegionCatalog.Settings.CurrentLanguage.GetTitle().ToLower());
        }
        // Read once here; later changes in AppHost do not reach this property unless it is set
        // again.
        IsShowAviraLogo = AppHost.ShowAviraLogo;
    }

    public void LoadLastScanSettings()
    {
        // Goes through the property setter, so the view is notified of the new details even when
        // they are null.
        LastScanSettings = RegionCatalog.Settings.GetLastScanDetails();
        if (LastScanSettings != null)
        {
            // The count left after subtracting cleaned and excluded items is cast straight to a
            // RiskLevel numeric value, e.g. total 10, clean 6, excluded 1 gives 3. When the
            // details are null, the previous EFinalLevelError is kept.
            EFinalLevelError = (TotalSecurity.Views.ProtectionEnums.RiskLevel)(LastScanSettings.TotalErrorCount - (LastScanSettings.CleanTotalCount + LastScanSettings.ExcludeCount));
        }
    }

    private string _MoneyBackLogo;
    /// <summary>
    /// Pack URI of the money-back image; every setter in this class raises OnPropertyChanged with a
    /// literal name, which must match the property name exactly or bindings will not refresh.
    /// </summary>
    public string MoneyBackLogo
    {
        get
        {
            return _MoneyBackLogo;
        }
        set
        {
            _MoneyBackLogo = value;
            OnPropertyChanged("MoneyBackLogo");
        }
    }

    private bool _IsVisisbleClose;
    /// <summary>
    /// Cleared by the slider contexts after they act; the notification string carries the same
    /// spelling as the property, so a rename must change both.
    /// </summary>
    public bool IsVisisbleClose
    {
        get
        {
            return _IsVisisbleClose;
        }
        set
        {
            _IsVisisbleClose = value;
            OnPropertyChanged("IsVisisbleClose");
        }
    }

    /// <summary>
    /// Public backing field; assigning it directly instead of through IsShowAviraLogo raises no
    /// change notification.
    /// </summary>
    public bool showAviraLogo;
    public bool IsShowAviraLogo
    {
        get
        {
            return showAviraLogo;
        }
        set
        {
            showAviraLogo = value;
            OnPropertyChanged("IsShowAviraLogo");
        }
    }

    /// <summary>
    /// Public backing field starting at 3; writing it directly bypasses the nNagBorderWidth
    /// notification.
    /// </summary>
    public short nagBorderWidth = 3;
    public short nNagBorderWidth
    {
        get
        {
            return nagBorderWidth;
        }
        set
        {
            nagBorderWidth = value;
            OnPropertyChanged("nNagBorderWidth");
        }
    }

    /// <summary>
    /// Public backing field of LastScanSettings; only the property setter notifies bindings.
    /// </summary>
    public cLastScanSettings ScanSettingsSnapshot;
    public cLastScanSettings LastScanSettings
    {
        get
        {
            return ScanSettingsSnapshot;
        }
        set
        {
            ScanSettingsSnapshot = value;
            OnPropertyChanged("LastScanSettings");
        }
    }

    public TotalSecurity.Views.ProtectionEnums.RiskLevel FinalLevelValue;
    /// <summary>
    /// Has no writer in this class, so it keeps its default unless set from outside.
    /// </summary>
    public TotalSecurity.Views.ProtectionEnums.RiskLevel EFinalLevel
    {
        get
        {
            return FinalLevelValue;
        }
        set
        {
            FinalLevelValue = value;
            OnPropertyChanged("EFinalLevel");
        }
    }

    public TotalSecurity.Views.ProtectionEnums.RiskLevel FinalErrorLevelValue;
    /// <summary>
    /// Written by LoadLastScanSettings from the scan counts; the setter notifies even when the
    /// value is unchanged.
    /// </summary>
    public TotalSecurity.Views.ProtectionEnums.RiskLevel EFinalLevelError
    {
        get
        {
            return FinalErrorLevelValue;
        }
        set
        {
            FinalErrorLevelValue = value;
            OnPropertyChanged("EFinalLevelError");
        }
    }

    /// <summary>
    /// Starts true and changes only through outside assignment.
    /// </summary>
    private bool _bIsImgShield = true;
    public bool bIsImgShield
    {
        get
        {
            return _bIsImgShield;
        }
        set
        {
            _bIsImgShield = value;
            OnPropertyChanged("bIsImgShield");
        }
    }

    /// <summary>
    /// Every command getter builds a new DelegateCommand on each read, and all of them share
    /// CanExecuteCall as the enable check.
    /// </summary>
    public ICommand BuyNowCommand
    {
        get
        {
            return new DelegateCommand(HandleBuyNow, CanExecuteCall);
        }
    }

    public ICommand AlreadyPurchasedCommand
    {
        get
        {
            return new DelegateCommand(AlreadyPurchased, CanExecuteCall);
        }
    }

    public ICommand CloseCommand
    {
        get
        {
            return new DelegateCommand(HandleClose, CanExecuteCall);
        }
    }

    public ICommand CancelCommand
    {
        get
        {
            return new DelegateCommand(CancelClicked, CanExecuteCall);
        }
    }

    public ICommand ContinueCommand
    {
        get
        {
            return new DelegateCommand(ContinueClicked, CanExecuteCall);
        }
    }

    public ICommand RetryCommand
    {
        get
        {
            return new DelegateCommand(RetryClicked, CanExecuteCall);
        }
    }

    public ICommand ShowApplicationCommand
    {
        get
        {
            return new DelegateCommand(ShowApplicationClicked, CanExecuteCall);
        }
    }

    public ICommand UninstallBuyNowCommand
    {
        get
        {
            return new DelegateCommand(UninstallBuyNowClicked, CanExecuteCall);
        }
    }

    public ICommand UninstallCloseCommand
    {
        get
        {
            return new DelegateCommand(UninstallCloseClicked, CanExecuteCall);
        }
    }

    public ICommand UninstallApplicationCommand
    {
        get
        {
            return new DelegateCommand(UninstallApplicationClicked, CanExecuteCall);
        }
    }

    public ICommand ShowActivateNowCommand
    {
        get
        {
            return new DelegateCommand(ShowActivateNowClicked, CanExecuteCall);
        }
    }

    public ICommand OpneEULACommand
    {
        get
        {
            return new DelegateCommand(EULAClicked, CanExecuteCall);
        }
    }

    public ICommand OpnePrivacyPolicyCommand
    {
        get
        {
            return new DelegateCommand(PrivacyPolicyClicked, CanExecuteCall);
        }
    }

    public ICommand OpenGenralSettingCommand
    {
        get
        {
            return new DelegateCommand(OpenGenralSetting, CanExecuteCall);
        }
    }

    /// <summary>
    /// Runs the same HandleBuyNow handler as BuyNowCommand, so the prompt and the slider buy in the
    /// same way.
    /// </summary>
    public ICommand BuyNowSliderCommand
    {
        get
        {
            return new DelegateCommand(HandleBuyNow, CanExecuteCall);
        }
    }

    public ICommand AlreadyPurchasedSliderCommand
    {
        get
        {
            return new DelegateCommand(AlreadyPurchasedSlider, CanExecuteCall);
        }
    }

    public ICommand CloseSliderCommand
    {
        get
        {
            return new DelegateCommand(CloseSlider, CanExecuteCall);
        }
    }

    public ICommand CloseApplicationCommand
    {
        get
        {
            return new DelegateCommand(CloseApplication, CanExecuteCall);
        }
    }

    public ICommand OpenMoneyBackURLCommand
    {
        get
        {
            return new DelegateCommand(OpenMoneyBackURL, CanExecuteCall);
        }
    }

    private void UninstallBuyNowClicked(object row)
    {
        try
        {
            // Opens the URL from AppHost with the shell; if that throws, the shutdown below is
            // skipped and only the error is logged.
            System.Diagnostics.Process.Start(AppHost.GetUninstallBuyNowUrl());
            // Passing null is fine because UninstallApplicationClicked ignores its argument and
            // closes the main window and shuts down.
            UninstallApplicationClicked(null);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|UninstallBuyNowClicked|", ex);
        }
    }

    private void UninstallCloseClicked(object row)
    {
        try
        {
            // The command parameter is ignored; the application is closed without opening any
            // page.
            UninstallApplicationClicked(null);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|ShowApplicationClicked|", ex);
        }
    }

    private void ShowApplicationClicked(object row)
    {
        // The context carries the parameter into the dispatcher callback, which takes no
        // arguments.
        ShowApplicationContext context = new ShowApplicationContext();
        context.Argument = row;
        try
        {
            // Marshals the work to the UI thread, since closing a Window and changing screens must
            // happen there.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.ShowApplication));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|ShowApplicationClicked|", ex);
        }
    }

    private void ShowActivateNowClicked(object row)
    {
        ActivateNowContext context = new ActivateNowContext();
        context.Argument = row;
        try
        {
            // Closes the prompt if the parameter is a Window, then brings up the main window on
            // its activation screen.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.ShowActivateNow));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|ShowApplicationClicked|", ex);
        }
    }

    private void UninstallApplicationClicked(object row)
    {
        try
        {
            // CloseAndShutdown is static and needs no parameter, so it is passed directly without
            // a context.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(CloseAndShutdown));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|UninstallApplicationClicked|", ex);
        }
    }

    public void HandleBuyNow(object row)
    {
        // Unlike most handlers, this context gets no model reference, so buying never writes
        // CurrentStep.
        BuyNowContext context = new BuyNowContext();
        context.Argument = row;
        context.Disposables = null;
        try
        {
            // AppHost.OpenBuyNow receives the raw command parameter.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.BuyNow));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseWindowModel|BuyNowClicked|", ex);
        }
        finally
        {
            context.Disposables = null;
        }
    }

    private void AlreadyPurchased(object row)
    {
        AlreadyPurchasedContext context = new AlreadyPurchasedContext();
        context.Argument = row;
        // The model reference lets the context write CurrentStep = ActivateNow before closing.
        context.Model = this;
        try
        {
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.CheckPurchase));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|AlreadyPurchased|", ex);
        }
    }

    public void HandleClose(object row)
    {
        CloseContext context = new CloseContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            // Ends the prompt with CurrentStep = Close and closes it when the parameter is a
            // Window.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.Close));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|CloseClicked|", ex);
        }
    }

    private void CancelClicked(object row)
    {
        CancelContext context = new CancelContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.Cancel));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|CancelClicked|", ex);
        }
    }

    /// <summary>
    /// Records NotifyResult.Yes as the outcome, then closes a Window parameter.
    /// </summary>
    private void ContinueClicked(object row)
    {
        ContinueContext context = new ContinueContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.Continue));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|ContinueClicked|", ex);
        }
    }

    /// <summary>
    /// Records Retry only when the parameter is a Window; any other parameter leaves both
    /// CurrentStep and the UI untouched.
    /// </summary>
    private void RetryClicked(object row)
    {
        RetryContext context = new RetryContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.CloseWindow));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|RetryClicked|", ex);
        }
    }

    private void OpenMoneyBackURL(object row)
    {
        try
        {
            // OpenMoneyBack is static and ignores the command parameter.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(OpenMoneyBack));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|OpenMoneyBackURL|", ex);
        }
    }

    private void EULAClicked(object row)
    {
        try
        {
            // Any exception from opening the document is logged and swallowed, so the button click
            // never crashes the UI.
            LegalDocuments.OpenEula();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseWindowModel|EULAClicked|", ex);
        }
    }

    private void PrivacyPolicyClicked(object row)
    {
        try
        {
            LegalDocuments.OpenPrivacyPolicy();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseWindowModel|PrivacyPolicyClicked|", ex);
        }
    }

    private void OpenGenralSetting(object row)
    {
        GeneralSettingContext context = new GeneralSettingContext();
        context.Argument = row;
        try
        {
            // Nothing happens unless the parameter is a Window: then the prompt closes and the
            // main window's general settings open.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.CloseAndShowSettings));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifierModel|OpenGenralSetting|", ex);
        }
    }

    private void AlreadyPurchasedSlider(object row)
    {
        AlreadyPurchasedSliderContext context = new AlreadyPurchasedSliderContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            // Handles both cases: a UserControl parameter also records the step and hides the
            // close button; any other parameter only switches the main window to the activation
            // screen.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.NavigateToActivateNow));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|AlreadyPurchased|", ex);
        }
    }

    private void CloseSlider(object row)
    {
        CloseSliderContext context = new CloseSliderContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            // Acts only on a UserControl parameter, which is handed to SliderUtils.OpenSliderNag.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.CloseSliderWindow));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|CloseClicked|", ex);
        }
    }

    private void CloseApplication(object row)
    {
        CloseApplicationContext context = new CloseApplicationContext();
        context.Argument = row;
        context.Model = this;
        try
        {
            // Acts only on a UserControl parameter; the registry flag then decides between
            // shutdown and minimizing to the tray.
            DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(context.ShutdownOrCloseWindow));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cBaseNotifiers|CloseApplication|", ex);
        }
    }

    private bool CanExecuteCall(object row)
    {
        // Every command's enable state comes from the single CanExecute value, so commands cannot
        // be enabled one by one.
        return CanExecute;
    }

    private static void CloseAndShutdown()
    {
        // The main window is closed before Shutdown(0) ends the application with exit code 0.
        System.Windows.Application.Current.MainWindow.Close();
        System.Windows.Application.Current.Shutdown(0);
    }

    private static void OpenMoneyBack()
    {
        // Uses neither LastScanResult nor ActivationState; the Unknown members are passed for
        // both.
        LegalDocuments.OpenMoneyBackGuarantee("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
    }

    private sealed partial class ShowApplicationContext
    {
        public object Argument;

        public void ShowApplication()
        {
            // A non-Window parameter is not closed, but the main window is still shown.
            if (Argument is Window)
            {
                ((Window)Argument).Close();
            }
            ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
        }
    }

    private sealed class RetryContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        /// <summary>
        /// Does nothing at all when the parameter is not a Window.
        /// </summary>
        public void CloseWindow()
        {
            if (Argument is Window)
            {
                // Set before Close so handlers of the window's closing events already see Retry.
                Model.CurrentStep = NotifyResult.Retry;
                ((Window)Argument).Close();
            }
        }
    }

    private sealed partial class ActivateNowContext
    {
        public object Argument;

        public void ShowActivateNow()
        {
            if (Argument is Window)
            {
                ((Window)Argument).Close();
            }
            // Shared with AlreadyPurchasedContext, so both buttons open the same screen.
            ShowActivationScreen();
        }
    }

    /// <summary>The main window, on its activation (key entry) screen.</summary>
    private static void ShowActivationScreen()
    {
        ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, TotalSecurity.Views.ProtectionEnums.PageFlags.None, TotalSecurity.Views.ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
    }

    /// <summary>Records the step that ended the prompt and closes a Window argument.</summary>
    private static void EndPrompt(PurchaseDialogModel model, object argument, NotifyResult step)
    {
        // The step is stored even when the argument is not a Window, and before Close, so closing
        // handlers can read it.
        model.CurrentStep = step;
        if (argument is Window)
        {
            ((Window)argument).Close();
        }
    }

    private sealed class GeneralSettingContext
    {
        public object Argument;

        public void CloseAndShowSettings()
        {
            // The settings screen is shown only together with closing a Window; other parameters
            // do nothing.
            if (Argument is Window)
            {
                ((Window)Argument).Close();
                ((MainWindowViewModel)App.mainWindow.DataContext).ShowGeneralSettings();
            }
        }
    }

    private sealed partial class BuyNowContext
    {
        /// <summary>
        /// Set to null before and after the dispatch in HandleBuyNow and not read by BuyNow.
        /// </summary>
        public List<object> Disposables;
        public object Argument;

        public void BuyNow()
        {
            // The argument is passed on as is; its type is not checked here.
            AppHost.OpenBuyNow(Argument);
        }
    }

    private sealed class AlreadyPurchasedSliderContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        public void NavigateToActivateNow()
        {
            if (Argument is UserControl)
            {
                // Recorded before the screen change, so CurrentStep is ActivateNow even if
                // ChangeScreen throws.
                Model.CurrentStep = NotifyResult.ActivateNow;
                ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, TotalSecurity.Views.ProtectionEnums.PageFlags.None, TotalSecurity.Views.ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                // Hides the slider's close button once navigation has started.
                Model.IsVisisbleClose = false;
            }
            else
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, TotalSecurity.Views.ProtectionEnums.PageFlags.None, TotalSecurity.Views.ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
            }
        }
    }

    private sealed partial class CloseContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        public void Close()
        {
            // Same steps as Cancel and Continue except for the stored result.
            EndPrompt(Model, Argument, NotifyResult.Close);
        }
    }

    private sealed class CloseApplicationContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        public void ShutdownOrCloseWindow()
        {
            if (Argument is UserControl)
            {
                // The step is recorded first, then the slider nag opens in Close mode on the same
                // control.
                Model.CurrentStep = NotifyResult.Close;
                SliderUtils.OpenSliderNag((UserControl)Argument, true, SliderUtils.NagMode.Close, null, false);
                // The registry value defaults to 0; Convert.ToBoolean treats any nonzero int as
                // true, e.g. 1 or 2 both shut down, while 0 minimizes to the tray.
                if (Convert.ToBoolean(RegionCatalog.GetRegistryValue<int>("closeonexit", 0)))
                {
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).MinimizeToTray(true);
                }
                // Runs after either branch, so the close button is hidden even on the shutdown
                // path.
                Model.IsVisisbleClose = false;
            }
        }
    }

    private sealed partial class AlreadyPurchasedContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        /// <summary>A buyer enters the key on the activation screen.</summary>
        public void CheckPurchase()
        {
            // Ends the prompt first so the activation screen opens with CurrentStep already
            // ActivateNow.
            EndPrompt(Model, Argument, NotifyResult.ActivateNow);
            // Shows and switches the main window after the prompt window has closed.
            ShowActivationScreen();
        }
    }

    private sealed class CloseSliderContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        public void CloseSliderWindow()
        {
            if (Argument is UserControl)
            {
                // Same outcome value as a full close, so CurrentStep alone cannot tell a slider
                // close from an application close.
                Model.CurrentStep = NotifyResult.Close;
                // CloseSlider nag mode, not the Close mode that CloseApplicationContext uses.
                SliderUtils.OpenSliderNag((UserControl)Argument, true, SliderUtils.NagMode.CloseSlider, null, false);
                Model.IsVisisbleClose = false;
            }
        }
    }

    private sealed partial class CancelContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        public void Cancel()
        {
            // Stores Cancel and closes a Window argument.
            EndPrompt(Model, Argument, NotifyResult.Cancel);
        }
    }

    private sealed partial class ContinueContext
    {
        public PurchaseDialogModel Model;
        public object Argument;

        public void Continue()
        {
            // Continue is recorded as NotifyResult.Yes, not as a value of its own.
            EndPrompt(Model, Argument, NotifyResult.Yes);
        }
    }
}
