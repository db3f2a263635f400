/*
 * Implements the main window's view model actions: three lock-free lists of state handlers,
 * bindable flags, ICommand properties that route UI clicks to private handlers, and the handlers
 * themselves. Those handlers switch screens through ChangeScreen, open dialogs through
 * DialogNotifier and open web pages through Process.Start, and most of them catch and log their
 * exceptions under a "MainWindowViewModel|..." tag instead of rethrowing. Other handlers start
 * system and protection services on a BackgroundWorker, retry security-center reporting on a
 * timer, copy startup items into settings and merge a language theme into the application
 * resources. Settings-panel changes go through the UI dispatcher before WPF elements are touched.
 * Several actions first check AppHost.IsUninstallInProgress and do nothing while an uninstall is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using TotalSecurity.ViewModel.NG;
using Application = System.Windows.Application;
using Forms = System.Windows.Forms;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Handles the main window - containing code is executed when the main window is launched.  
    /// </summary>
    public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        #region events
        /// <summary>
        /// Adds e to firstHandlers without a lock. It takes a snapshot of the field, builds the
        /// combined delegate, and swaps it in with CompareExchange only if the field still holds
        /// the snapshot; otherwise the loop retries from the value that won. Delegates are
        /// immutable, so a concurrent reader sees either the old list or the new one, never a
        /// half-built one.
        /// </summary>
        public void AddFirstStateHandler(MainWindowViewModel.FirstStateHandler e)
        {
            MainWindowViewModel.FirstStateHandler f = firstHandlers;
            MainWindowViewModel.FirstStateHandler x;
            do
            {
                x = f;
                MainWindowViewModel.FirstStateHandler y = (MainWindowViewModel.FirstStateHandler)Delegate.Combine(x, e);
                // CompareExchange returns the value the field held before the call, so equality
                // with x means the swap took effect. Example: threads A and B both read null, and
                // A stores its handler first. B then gets A's handler back, loops, and combines
                // onto it, so both handlers are kept.
                f = Interlocked.CompareExchange(ref this.firstHandlers, y, x);
            } while (f != (object)x);
        }

        /// <summary>
        /// Mirrors AddFirstStateHandler but uses Delegate.Remove, so removal retries the same way
        /// under contention. Removing a handler that is not in the list leaves the list unchanged,
        /// and removing the last one leaves the field null.
        /// </summary>
        public void RemoveFirstStateHandler(MainWindowViewModel.FirstStateHandler e)
        {
            MainWindowViewModel.FirstStateHandler f = firstHandlers;
            MainWindowViewModel.FirstStateHandler x;
            do
            {
                x = f;
                // Delegate.Remove drops only the last matching occurrence, so a handler that was
                // added twice needs two removals.
                MainWindowViewModel.FirstStateHandler y = (MainWindowViewModel.FirstStateHandler)Delegate.Remove(x, e);
                f = Interlocked.CompareExchange(ref this.firstHandlers, y, x);
            } while (f != (object)x);
        }

        /// <summary>
        /// Same compare-and-swap add as AddFirstStateHandler, applied to secondHandlers.
        /// </summary>
        public void AddSecondStateHandler(MainWindowViewModel.SecondStateHandler e)
        {
            MainWindowViewModel.SecondStateHandler f = secondHandlers;
            MainWindowViewModel.SecondStateHandler x;
            do
            {
                x = f;
                MainWindowViewModel.SecondStateHandler y = (MainWindowViewModel.SecondStateHandler)Delegate.Combine(x, e);
                f = Interlocked.CompareExchange(ref this.secondHandlers, y, x);
            } while (f != (object)x);
        }

        /// <summary>
        /// Compare-and-swap removal on secondHandlers; the retry and null cases behave as in
        /// RemoveFirstStateHandler.
        /// </summary>
        public void RemoveSecondStateHandler(MainWindowViewModel.SecondStateHandler e)
        {
            MainWindowViewModel.SecondStateHandler f = secondHandlers;
            MainWindowViewModel.SecondStateHandler x;
            do
            {
                x = f;
                MainWindowViewModel.SecondStateHandler y = (MainWindowViewModel.SecondStateHandler)Delegate.Remove(x, e);
                f = Interlocked.CompareExchange(ref this.secondHandlers, y, x);
            } while (f != (object)x);
        }

        /// <summary>
        /// Same compare-and-swap add, applied to thirdHandlers; concurrent adds all survive because
        /// a lost race rebuilds the list from the winning value.
        /// </summary>
        public void AddThirdStateHandler(MainWindowViewModel.ThirdStateHandler e)
        {
            MainWindowViewModel.ThirdStateHandler f = thirdHandlers;
            MainWindowViewModel.ThirdStateHandler x;
            do
            {
                x = f;
                MainWindowViewModel.ThirdStateHandler y = (MainWindowViewModel.ThirdStateHandler)Delegate.Combine(x, e);
                f = Interlocked.CompareExchange(ref this.thirdHandlers, y, x);
            } while (f != (object)x);
        }

        /// <summary>
        /// Compare-and-swap removal on thirdHandlers; a handler missing from the list leaves the
        /// field as it was.
        /// </summary>
        public void RemoveThirdStateHandler(MainWindowViewModel.ThirdStateHandler e)
        {
            MainWindowViewModel.ThirdStateHandler f = thirdHandlers;
            MainWindowViewModel.ThirdStateHandler x;
            do
            {
                x = f;
                MainWindowViewModel.ThirdStateHandler y = (MainWindowViewModel.ThirdStateHandler)Delegate.Remove(x, e);
                f = Interlocked.CompareExchange(ref this.thirdHandlers, y, x);
            } while (f != (object)x);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Plain accessors for isBusy. Unlike the properties below, they raise no PropertyChanged,
        /// so bindings are not told when the value changes.
        /// </summary>
        private bool GetIsBusy()
        {
            return isBusy;
        }

        private void SetIsBusy(bool value)
        {
            isBusy = value;
        }

        /// <summary>
        /// This setter, like the ones that follow, raises PropertyChanged on every assignment, even
        /// when the value is the same, so bound views read the value again each time.
        /// </summary>
        public bool IsTrialVersion { get { return isTrialVersion; } set { isTrialVersion = value; OnPropertyChanged("IsTrialVersion"); } }

        public bool IsFreeTrialFooter { get { return isFreeTrialFooter; } set { isFreeTrialFooter = value; OnPropertyChanged("IsFreeTrialFooter"); } }

        public string FreeTrialAmount { get { return freeTrialAmount; } set { freeTrialAmount = value; OnPropertyChanged("FreeTrialAmount"); } }

        /// <summary>
        /// The value is stored in isLicenseChecked, so reading or writing this property reads or
        /// writes that field.
        /// </summary>
        public bool IsShowSupportIcon { get { return isLicenseChecked; } set { isLicenseChecked = value; OnPropertyChanged("IsShowSupportIcon"); } }

        /// <summary>
        /// Replacing the whole list raises PropertyChanged for lstNetworkConnectionName. Items
        /// added to or removed from an existing BindingList are reported by the list itself through
        /// ListChanged.
        /// </summary>
        public System.ComponentModel.BindingList<AppEntry> lstNetworkConnectionName { get { return networkConnectionNames; } set { networkConnectionNames = value; OnPropertyChanged("lstNetworkConnectionName"); } }

        /// <summary>
        /// Each read of a command property in this region builds a new DelegateCommand around its
        /// handler, and a binding keeps whichever instance it read.
        /// </summary>
        public System.Windows.Input.ICommand OpenCheckMarkCommand { get { return new DelegateCommand(new System.Action<object>(OpenCheckMarkPdf)); } }

        public System.Windows.Input.ICommand StartScanCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(StartScan));
            }
        }

        public System.Windows.Input.ICommand PauseScanCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(ContinueScanCommand));
            }
        }

        public System.Windows.Input.ICommand ResumeScanCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(StopScan));
            }
        }

        public System.Windows.Input.ICommand MinimizeCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(Minimize));
            }
        }

        public System.Windows.Input.ICommand MenuCommand
        {
            get
            {
                // Commands built with a predicate pass a CanRun method as the second argument,
                // which DelegateCommand can check before it runs the action. Commands built with
                // only an action have no such check here.
                return new DelegateCommand(new System.Action<object>(ShowScreen), new System.Predicate<object>(CanRunMenuCommand));
            }
        }

        public System.Windows.Input.ICommand StartQuickScans
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(StartCompleteScan), new System.Predicate<object>(CanRunStartQuickScans));
            }
        }

        public System.Windows.Input.ICommand ShowPlansCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(ShowPlansClick), new System.Predicate<object>(CanRunShowPlansCommand));
            }
        }

        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(HandleClose));
            }
        }

        public System.Windows.Input.ICommand ShowSettingsCommand
        {
            get
            {
                // Routes to ToggleSettingsOnUiThread, which hands the open/close toggle to the
                // application dispatcher.
                return new DelegateCommand(new System.Action<object>(ToggleSettingsOnUiThread), new System.Predicate<object>(CanRunShowSettingsCommand));
            }
        }

        public System.Windows.Input.ICommand EnterLicenseCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(ActivateNow));
            }
        }

        public System.Windows.Input.ICommand OverviewTabCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenOverviewTab), new System.Predicate<object>(CanRunOverviewTabCommand));
            }
        }

        public System.Windows.Input.ICommand IdentityTabCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenIdentityTab), new System.Predicate<object>(CanRunIdentityTabCommand));
            }
        }

        public System.Windows.Input.ICommand WebProtectionTabCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenWebProtectionTab), new System.Predicate<object>(CanRunWebProtectionTabCommand));
            }
        }

        public System.Windows.Input.ICommand FirewallTabCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenFirewallTab), new System.Predicate<object>(CanRunFirewallTabCommand));
            }
        }

        public System.Windows.Input.ICommand ActionCenterTabCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenActionCenterTab), new System.Predicate<object>(CanRunActionCenterTabCommand));
            }
        }

        public System.Windows.Input.ICommand StartUpTabCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenStartupManagerTab), new System.Predicate<object>(CanRunStartUpTabCommand));
            }
        }

        public System.Windows.Input.ICommand HideSettingOnMouseClickCommand
        {
            get
            {
                // RunOnUiThread sends HideSettingOnMouseClick through the dispatcher, in the same
                // way the settings toggle is sent.
                return new DelegateCommand(new System.Action<object>(RunOnUiThread), new System.Predicate<object>(CanRunHideSettingOnMouseClickCommand));
            }
        }

        public System.Windows.Input.ICommand OpenActivationNagCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(OpenActivationNag), new System.Predicate<object>(CanRunOpenActivationNagCommand));
            }
        }

        public System.Windows.Input.ICommand BuyNowFSliderCommand
        {
            get
            {
                // Runs BuyNowFromSlider, which closes tray notifiers and tags the purchase source
                // before the shared buy flow.
                return new DelegateCommand(new System.Action<object>(this.BuyNowFromSlider), new System.Predicate<object>(CanRunBuyNowFSliderCommand));
            }
        }

        public System.Windows.Input.ICommand OpenMyAccountCommand
        {
            get
            {
                return new DelegateCommand(new System.Action<object>(this.OpenMyAccountPage), new System.Predicate<object>(CanRunOpenMyAccountCommand));
            }
        }

        public System.Windows.Input.ICommand AccountWindowsCommand
        {
            get { return new DelegateCommand(new System.Action<object>(this.ShowAccountWindows), new System.Predicate<object>(CanRunAccountWindowsCommand)); }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Runs only when IsEligibleForUpgrade returns true. The tray icon is hidden while the main
        /// window comes up and the screens change, then shown again.
        /// </summary>
        public void ShowUpgradeScreen(bool e)
        {
            try
            {
                if (IsEligibleForUpgrade())
                {
                    trayIcon.Visible = false;
                    WindowUtils.ShowMainWindow();
                    // Clears the minimized-to-tray flag to match the window that was just shown.
                    AppHost.IsMinimizedToTray = false;
                    // ChangeScreen is called twice, first to Overview and then to UpgradePlan, so
                    // UpgradePlan is the screen left showing after the overview change.
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Overview, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.UpgradePlan, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                    trayIcon.Visible = true;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|UpgradeScreen", ex);
            }
        }

        /// <summary>
        /// Returns true in two cases. The first is when e is false, the registration is Registered,
        /// GetKeyType() is 2 and IsAutoUpdateLocked() is false. The second is when the "isdbdownloaded" value reads 0,
        /// which is also its default when absent. Otherwise the user's AutoUpdate setting decides.
        /// An exception here yields false.
        /// </summary>
        private bool IsAllowAutoUpdate(bool e)
        {
            bool ret = false;

            try
            {
                // The first condition short-circuits: when e is true, none of the registration
                // calls run and the check goes straight to the registry value.
                if (!e && RegionCatalog.Registration.GetDetails().GetRegStatus() == TotalSecurityEngine.Base.eRegStats.Registered && (RegionCatalog.Registration.GetDetails().GetKeyType() == 2) && !AppHost.IsAutoUpdateLocked())
                {
                    ret = true;
                }
                else if (RegionCatalog.GetRegistryValue<int>("isdbdownloaded", 0) == 0)
                {
                    ret = true;
                }
                else
                {
                    // Reached only when the first condition fails and the registry value exists
                    // and is not zero.
                    ret = RegionCatalog.Settings.oUpdateSettings.AutoUpdate;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|isAllowAutoUpdate", ex);
            }

            return ret;
        }

        /// <summary>
        /// Sets the status label and AppHost.InfectionStatus as a pair. In the protected case the
        /// resource string is centred in a field of about 28 characters. Example: a 10-character
        /// text gives restPad 18, leftPad 9+10=19 and rightPad 9+19=28, so the label shows 9
        /// spaces, the text and 9 spaces.
        /// </summary>
        private void UpdateProtectedText(bool e, string f, int x)
        {
            try
            {
                if (e)
                {
                    string txt = StringResources.GetString("IDS_PROTECTED_YOU");
                    // With an odd restPad, integer division drops one space: an 11-character text
                    // gets leftPad 19 and rightPad 27, so 8 spaces on each side. Text of 28
                    // characters or more comes back unpadded, because both widths are then no
                    // larger than its length.
                    int restPad = 28 - txt.Length;
                    int leftPad = restPad / 2 + txt.Length;
                    int rightPad = (restPad / 2) + leftPad;

                    this.statusLabel.Text = txt.PadLeft(leftPad).PadRight(rightPad);

                    // In the protected case InfectionStatus is always 4; otherwise it takes the caller's x
                    // together with the caller's text f.
                    AppHost.InfectionStatus = 4;
                }
                else
                {
                    this.statusLabel.Text = f;
                    AppHost.InfectionStatus = x;

                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|UpdateProtectedText", ex);
            }
        }

        /// <summary>
        /// DoWork handler, so StartServices runs on the worker's thread-pool thread, and its sleep
        /// and service starts do not block the thread that started the worker.
        /// </summary>
        private void OnServiceStartDoWork(object e, System.ComponentModel.DoWorkEventArgs f)
        {
            try
            {
                StartServices();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|bgServiceStart_DoWork", ex);
            }
        }

        /// <summary>
        /// Starts services in a fixed order: the security center, scheduler and WMI services first,
        /// then the firewall driver service, then RegionCatalog.ServiceName, and finally
        /// FirewallServiceName. If the main service cannot be started, the method returns, so the
        /// firewall service start is never tried.
        /// </summary>
        private void StartServices()
        {
            try
            {
                AppHost.StartServiceIfStopped(AppHost.SecurityCenterServiceName);
                AppHost.StartServiceIfStopped(AppHost.SchedulerServiceName);

                AppHost.StartServiceIfStopped(AppHost.WmiServiceName);

                #region Firewall
                // The firewall is touched only when it is not already running and
                // IsServicePack1Installed passes. The dll and key values it fills are not used
                // afterwards.
                ServiceControllerStatus fwstatus = RegionCatalog.GetServiceStatus("itlfirewall");
                if (fwstatus != ServiceControllerStatus.Running)
                {
                    string dll = string.Empty;
                    string key = string.Empty;
                    // IsServicePack1Installed fills dll and key by reference, but only its boolean
                    // result matters here. When it returns false, the firewall service is left as
                    // it was.
                    if (firewallInstaller.IsServicePack1Installed(ref dll, ref key))
                    {
                        if (!AppHost.IsServiceInstalled("itlfirewall"))
                        {
                            // The service is installed through nfregdrv.exe only when IsServiceInstalled reports
                            // it absent. The fixed 2000 ms pause gives the new service time to
                            // register before its status is read again.
                            RegionCatalog.RunTool("nfregdrv.exe", "itlfirewall", false, true, true, false);
                            System.Threading.Thread.Sleep(2000);
                        }

                        // The status is read again because the install step above may have changed
                        // it. A service that is already running is not started a second time.
                        fwstatus = RegionCatalog.GetServiceStatus("itlfirewall");
                        if (fwstatus != ServiceControllerStatus.Running)
                        {
                            AppHost.StartService("itlfirewall", 5000, false);
                        }
                    }
                }
                #endregion

                // The running check comes first, so a running service is only logged and is not
                // restarted.
                if (!AppHost.IsServiceRunning(RegionCatalog.ServiceName))
                {
                    if (AppHost.StartService(RegionCatalog.ServiceName, 5000, true))
                    {
                        RegionCatalog.Logger.LogInfo("Timer Service Started: {0}", "Started");
                    }
                    else
                    {
                        // A failed start is logged as not found and the method returns, which
                        // skips the firewall service block below.
                        RegionCatalog.Logger.LogInfo("Protection Service Not Found");
                        return;
                    }
                }
                else
                {
                    RegionCatalog.Logger.LogInfo("Timer Service Already Running");
                }


                // Reached only when the main service was already running or has just been started.
                if (!AppHost.IsServiceRunning(AppHost.FirewallServiceName))
                {
                    if (AppHost.StartService(AppHost.FirewallServiceName, 5000, true))
                    {
                        RegionCatalog.Logger.LogInfo("F Timer Service Started: {0}", "Started");
                    }
                    else
                    {
                        RegionCatalog.Logger.LogInfo("Firewall Service Not Found");
                        return;
                    }
                }
                else
                {
                    RegionCatalog.Logger.LogInfo("F Timer Service Already Running");
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StartServiceThread", ex);
            }
        }

        /// <summary>
        /// Starts the shared start worker with e as its argument, which the worker reads as
        /// DoWorkEventArgs.Argument. A call made while the worker is busy is dropped, not queued,
        /// because RunWorkerAsync on a busy BackgroundWorker throws InvalidOperationException.
        /// </summary>
        internal void StartAllShields(bool e)
        {
            try
            {
                if (!AccessSettings.StartWorker.IsBusy)
                {
                    AccessSettings.StartWorker.RunWorkerAsync(e);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StartALLShields", ex);
            }
        }

        private void ShowAccountWindows(object e)
        {
            try
            {
                // When IsUninstallInProgress() is true the account dialog is not shown, and the tray notifier
                // windows are left open as well.
                if (!AppHost.IsUninstallInProgress())
                {
                    // The order matters: notifiers are closed and the main window is shown before
                    // ShowAppDialog opens the Account view with the Account page flag.
                    WindowUtils.CloseTrayNotifierWindows();
                    WindowUtils.ShowMainWindow();
                    DialogNotifier.ShowAppDialog(WindowView.Account, true, null, ProtectionEnums.PageFlags.Account, false);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|AccountWindows", ex);
            }
        }

        public void RunEmulator()
        {
            try
            {
                BrowserEmulation.GetBrowserVersion();
                // The emulation is set only when this second result is not BrowserVersion.eNotRunning. The result of
                // the call just above is discarded.
                if (BrowserEmulation.GetBrowserVersion() != BrowserVersion.eNotRunning)
                {
                    BrowserEmulation.SetBrowserEmulation();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|RunEmulator", ex);
            }
        }

        /// <summary>
        /// Opens a fixed web document through Process.Start. Any exception, such as no program
        /// being able to open the address, is logged and the command ends.
        /// </summary>
        private void OpenCheckMarkPdf(object e)
        {
            try
            {
                Process.Start("https://downloads.example/doc/certified.pdf");
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|OpenCheckMark", ex);
            }
        }

        /// <summary>
        /// Fills Resdetail with the account details by reference, then opens the account URL built
        /// from its e-mail field. When eml is null or empty, nothing opens and no error is logged.
        /// </summary>
        private void OpenMyAccountPage(object e)
        {
            try
            {
                AccountService tmpJx = new AccountService();
                TotalSecurity.Model.Common.ResponseDetails Resdetail = new TotalSecurity.Model.Common.ResponseDetails();
                tmpJx.GetAccountDetails(ref Resdetail);
                if (!string.IsNullOrEmpty(Resdetail.eml))
                {
                    string val = tmpJx.GetAccountLink(Resdetail.eml, false);
                    // The link from GetAccountLink is passed through AppHost.GetAccountUrl before
                    // the result is started.
                    Process.Start(AppHost.GetAccountUrl(val));
                }
                tmpJx = null;
                Resdetail = null;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|OpenMyAccount", ex);
            }
        }

        /// <summary>
        /// Closes tray notifiers and records PromptOrigin.From_OverView in UpgradeShowSource before
        /// calling BuyNowCommon, so the source is already set when the buy page and plan screen
        /// open.
        /// </summary>
        public void BuyNowFromSlider(object e)
        {
            try
            {
                WindowUtils.CloseTrayNotifierWindows();
                AppHost.UpgradeShowSource = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin.From_OverView;
                this.BuyNowCommon();
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|BuyNowFromSlider", ex);
            }
        }

        /// <summary>
        /// AppHost.OpenBuyNow(null) always runs. The ActivateNow screen follows only when IsPlanScreenEnabled() is true.
        /// </summary>
        public void BuyNowCommon()
        {
            try
            {
                AppHost.OpenBuyNow(null);

                if (AppHost.IsPlanScreenEnabled())
                {
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|BuyNowCommon", ex);
            }
        }

        /// <summary>
        /// Opens the address returned by AppHost.GetSupportUrl; a failure to start it is logged.
        /// </summary>
        private void OpenTechnicalSupport(object e)
        {
            try
            {
                Process.Start(AppHost.GetSupportUrl());
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|TechnicalSupportClicked", ex);
            }
        }

        /// <summary>
        /// Opens the address returned by AppHost.GetFaqUrl, with the same logging of failures as
        /// the support link.
        /// </summary>
        private void OpenFaqs(object e)
        {
            try
            {
                Process.Start(AppHost.GetFaqUrl());
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|FAQsClicked", ex);
            }
        }

        /// <summary>
        /// Creates a temporary WinForms WebBrowser only to read its Version property, which reports
        /// the installed Internet Explorer version, and disposes it at the end of the using block.
        /// The control hosts an ActiveX object, so it needs an STA thread; a construction failure
        /// is logged.
        /// </summary>
        private void GetIeVersion()
        {
            try
            {
                using (var wb = new Forms.WebBrowser())
                {
                    AppHost.IeVersion = wb.Version;
                    // Only the major part is saved, as a string. Example: version 11.0.9600 is
                    // stored under iever as "11".
                    RegionCatalog.SetRegistryValue("iever", Convert.ToString(AppHost.IeVersion.Major), Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|GetIEVersion|", ex);
            }
        }

        /// <summary>
        /// Builds a new purchase nag view, reads its view model from DataContext and registers
        /// OnMainWindowEvent with it. The cast throws if DataContext is of another type, and a null
        /// DataContext fails at the register call; both are logged. Both fields are overwritten
        /// before registration, so a failure at that step leaves the new view stored with no
        /// handler registered.
        /// </summary>
        public void ReloadPurchaseNag()
        {
            try
            {
                purchaseNagView = new TotalSecurity.Views.NG.ucPurchaseNag();
                purchaseNagViewModel = (WindowPurchaseNagViewModel)purchaseNagView.DataContext;
                purchaseNagViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ReloadPurchaseNag|", ex);
            }
        }

        /// <summary>
        /// Personal, Team and Corporate map to themselves. Any other mode, or an exception from
        /// GetPlanType(), yields Team.
        /// </summary>
        private TotalSecurityEngine.Base.cEnumsAll.DeploymentMode GetActivationPlan()
        {
            // Team is the starting value, and the catch path keeps it.
            TotalSecurityEngine.Base.cEnumsAll.DeploymentMode planslidertype = TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Team;

            try
            {
                switch (AppHost.GetPlanType())
                {
                    case TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Personal:
                        {
                            planslidertype = TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Personal;
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Team:
                        {
                            planslidertype = TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Team;
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Corporate:
                        {
                            planslidertype = TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Corporate;
                            break;
                        }
                    default:
                        {
                            planslidertype = TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Team;
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|GetActivationPlan|", ex);
            }

            return planslidertype;
        }
   
        public void ShowPlansClick(object e)
        {
            try
            {
                // Personal and Corporate both go to the plans page and Team goes to the product page. Any other cxb value
                // skips this step but still reaches the jpi() check below.
                switch (AppHost.ActivationPlan)
                {
                    case TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Personal:
                        {
                            LegalDocuments.OpenPlanPage("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Team:
                        {
                            LegalDocuments.OpenProductPage("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.DeploymentMode.Corporate:
                        {
                            LegalDocuments.OpenPlanPage("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
                            break;
                        }
                }

                // This check runs for every plan value, matched or not, and switches the in-app
                // screen only after the external page has been opened.
                if (AppHost.IsPlanScreenEnabled())
                {
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ShowPlansClick|", ex);
            }
        }

        #endregion

        #region Language

        /// <summary>
        /// Merges one theme dictionary, chosen by the current language, into the application
        /// resources. English.xaml is used for English, both Chinese variants, Korean, Polish and
        /// any unlisted language; French, German, Japanese and Russian have their own files. Each
        /// call appends a new dictionary without removing earlier ones. In WPF the last merged
        /// dictionary wins a key lookup, so the latest language takes effect while older
        /// dictionaries stay loaded.
        /// </summary>
        internal void ChangeThemeByLanguage()
        {
            System.Windows.ResourceDictionary dict = null;
            try
            {
                // The Uri is relative to the application. Setting Source loads the file at once,
                // so a missing theme fails at that point; the catch logs it and nothing is merged.
                dict = new System.Windows.ResourceDictionary();

                switch (RegionCatalog.Settings.CurrentLanguage.GetKind())
                {
                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.Chinese_PRC:
                        {
                            dict.Source = new Uri("/Views/Themes/English.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.Chinese_Hong_Kong_SAR:
                        {
                            dict.Source = new Uri("/Views/Themes/English.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.English:
                        {
                            dict.Source = new Uri("/Views/Themes/English.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }

                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.French_Standard:
                        {
                            dict.Source = new Uri("/Views/Themes/French.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }

                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.German_Standard:
                        {
                            dict.Source = new Uri("/Views/Themes/German.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }

                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.Japanese:
                        {
                            dict.Source = new Uri("/Views/Themes/Japanese.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.Korean:
                        {
                            dict.Source = new Uri("/Views/Themes/English.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }

                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.Polish:
                        {
                            dict.Source = new Uri("/Views/Themes/English.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }
                    case TotalSecurityEngine.Base.cEnumsAll.LanguageCode.Russian:
                        {
                            dict.Source = new Uri("/Views/Themes/Russian.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }
                    default:
                        {
                            dict.Source = new Uri("/Views/Themes/English.xaml", UriKind.Relative);
                            Application.Current.Resources.MergedDictionaries.Add(dict);
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ChangeThemeAccordingToLanguage|", ex);
            }
        }


        #endregion

        #region Menu Commands
        
        /// <summary>
        /// Brings up the main window and switches to Settings unless an uninstall is in progress,
        /// in which case nothing happens.
        /// </summary>
        public void ShowGeneralSettings()
        {
            try
            {
                if (!AppHost.IsUninstallInProgress())
                {
                    this.ShowMainWindow();
                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Settings, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ShowGeneralSettings|", ex);
            }
        }

        /// <summary>
        /// Loads startup entries through StartupManager2 and saves them to settings only when at
        /// least one entry exists. A null or empty list leaves the stored items as they were.
        /// </summary>
        private void LoadStartUpItems()
        {
            StartupManager2 wsc = null;
            var holder = new StartupItemsHolder();
            holder.startupItems = null;
            try
            {
                wsc = new StartupManager2(true);
                holder.startupItems = new List<TotalSecurityEngine.Base.StartupManager.cStartupItem>();
                wsc.LoadStartupDetails(true);

                if (wsc.startupItems != null)
                {
                    // All with a predicate that always returns true visits every item, because All
                    // stops only at the first false. Here it works as a foreach that copies each
                    // entry into holder.
                    wsc.startupItems.All(item => { holder.startupItems.Add(item); return true; });

                    if (holder.startupItems != null && holder.startupItems.Count() > 0)
                    {
                        RegionCatalog.Settings.SetStartUpItems(holder.startupItems);
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|LoadStartUpForService", ex);
            }
            finally
            {
                // The finally block drops both references whether loading succeeded or not.
                if (wsc != null)
                    wsc = null;

                if (holder.startupItems != null)
                    holder.startupItems = null;
            }
        }

        /// <summary>
        /// A non-Registered install is reported to the security center as on-access status 3 (expired) before
        /// any check. The retry timer starts only when Config is missing or did(5) does not return
        /// SUCCESS.
        /// </summary>
        private void StartWscTimer()
        {
            try
            {
                if (RegionCatalog.Registration.GetDetails().GetRegStatus() != TotalSecurityEngine.Base.eRegStats.Registered)
                {
                    RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 3);
                }

                // A null Config counts as a failure, so the timer is enabled to try again on later
                // ticks.
                if (AppGlobals.Config == null || AppGlobals.Config.ExecuteWscTimerCommand(5) != TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS)
                {
                    this.wscTimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|StartWSCTimer|", ex);
            }
        }

        /// <summary>
        /// Retry tick for security-center reporting. If the count starts at 0, ticks 1 to 10 each
        /// add one. On the 11th tick the count is 10, so the failure is logged and the timer is
        /// disabled, yet the rest of that tick still makes one last attempt.
        /// </summary>
        private void OnWscTimerTick(object e, EventArgs f)
        {
            try
            {
                if (wscRetryCount >= 10)
                {
                    RegionCatalog.Logger.LogError("TimerCheckForWSC_Tick :: all retry failed");
                    this.wscTimer.Enabled = false;
                }

                wscRetryCount++;

                if (RegionCatalog.Registration.GetDetails().GetRegStatus() != TotalSecurityEngine.Base.eRegStats.Registered)
                {
                    RegionCatalog.Settings.SetWSCStatus(ElamCommands.ElamCommand.onaccessstauts, 3);
                }

                // A successful command stops the timer; together with the count check above, this
                // limits the number of retries.
                if (AppGlobals.Config != null && AppGlobals.Config.ExecuteWscTimerCommand(5) == TotalSecurityEngine.Base.cEnums.eErrorCodes.SUCCESS)
                {
                    this.wscTimer.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|TimerCheckForWSC_Tick()", ex);
            }
        }
        #endregion

        #region Activate Now Events

        /// <summary>
        /// Closes the settings panel only when IsSettingsVisible is true; otherwise the toggle
        /// would open it.
        /// </summary>
        internal void HideSettingsIfVisible()
        {
            if (IsSettingsVisible) ToggleSettingsOnUiThread(null);
        }

        /// <summary>
        /// Passes ToggleSettingsPanel to DispatcherHelper.Invoke with the application dispatcher,
        /// so the grid and its animation are handled on the thread that owns them.
        /// </summary>
        private void ToggleSettingsOnUiThread(object e)
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new System.Action(ToggleSettingsPanel));
        }

        /// <summary>
        /// Opens the settings panel (width 210) when it is closed and closes it when it is open, as
        /// HideSettingOnMouseClick closes it; the window's grids take clicks only while it is closed.
        /// </summary>
        private void ToggleSettingsPanel()
        {
            try
            {
                System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)SettingsGrid;
                // Whether to open is judged from ActualWidth, not from a flag. A panel in the
                // middle of an animation has a non-zero width and counts as open, so a second
                // click while it opens starts a close back to 0, and BeginAnimation replaces the
                // running animation.
                bool open = grid.ActualWidth == 0.0;
                grid.BeginAnimation(FrameworkElement.WidthProperty, new System.Windows.Media.Animation.DoubleAnimation(open ? 210 : 0, TimeSpan.FromSeconds(0.2)));
                // Hit testing on the grids changes at once, not when the animation ends. Example:
                // from width 0 the panel grows to 210 over 0.2 s, and the grids stop taking clicks
                // immediately.
                WindowUtils.SetGridsHitTestVisible(!open);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|ToggleSettingsPanel|", ex);
            }
        }

        /// <summary>
        /// Sends HideSettingOnMouseClick through the dispatcher in the same way
        /// ToggleSettingsOnUiThread sends the toggle.
        /// </summary>
        private void RunOnUiThread(object e)
        {
            DispatcherHelper.Invoke(Application.Current.Dispatcher, new System.Action(HideSettingOnMouseClick));
        }

        /// <summary>
        /// Passes the command parameter through unchanged with shield type NONE. A bool parameter
        /// decides whether the uninstall check applies.
        /// </summary>
        public void OpenActivationNag(object e)
        {
            try
            {
                this.ShowActivationNag(e, TotalSecurityEngine.Base.cEnumsAll.ShieldType.NONE);
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|OpenActivationNag|", ex);
            }
        }

        /// <summary>
        /// Chooses the activation UI from the registration status. The parameter e controls only
        /// the uninstall check, and f is forwarded to the nag dialogs.
        /// </summary>
        public void ShowActivationNag(object e, TotalSecurityEngine.Base.cEnumsAll.ShieldType f)
        {
            try
            {
                bool openactivation = true;
                // Anything that is not a bool, including null, keeps openactivation true. Example:
                // OpenActivationNag(false) skips the uninstall check, while a string parameter
                // leaves the check in force.
                if (e is bool)
                {
                    openactivation = (bool)e;
                }

                // Notifier windows are closed before any check, so they close even when the method
                // then returns early or no case matches the status.
                WindowUtils.CloseTrayNotifierWindows();

                if (openactivation && AppHost.IsUninstallInProgress())
                {
                    return;
                }

                // Statuses other than Registered, Trial, TrialExpired and SubscriptionExpired
                // match no case and show nothing.
                switch (RegionCatalog.Registration.GetDetails().GetRegStatus())
                {
                    case TotalSecurityEngine.Base.eRegStats.Registered:
                        {
                            // Only key type 2 goes through the free-plan check; other registered
                            // keys open AboutUs directly.
                            if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                            {
                                // LoadFreePlan runs before FreePlan is read, so the check below sees
                                // the plan just loaded. A null FreePlan leads to the
                                // AfterCleanNag dialog, not AboutUs.
                                RegionCatalog.Registration.LoadFreePlan();
                                if (RegionCatalog.Registration.FreePlan != null && !RegionCatalog.Registration.FreePlan.GetIsActive())
                                {
                                    this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.AboutUs, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                                }
                                else
                                {
                                    DialogNotifier.ShowAppDialog(WindowView.AfterCleanNag, true, f, 0, true);
                                }
                            }
                            else
                            {
                                this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.AboutUs, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                            }
                            break;
                        }
                    // All three non-registered statuses share the trial nag dialog and pass f
                    // through to it.
                    case TotalSecurityEngine.Base.eRegStats.Trial:
                    case TotalSecurityEngine.Base.eRegStats.TrialExpired:
                    case TotalSecurityEngine.Base.eRegStats.SubscriptionExpired:
                        {
                            DialogNotifier.ShowAppDialog(WindowView.TrialNag, true, f, 0, true);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MainWindowViewModel|OpenActivationNag|", ex);
            }
        }

        private void ShowScreen(object e)
        {
            try
            {
                // On the free-trial screen the argument is ignored. The window either completes
                // its load, when screenHistory exists and the command line holds "firstshow" or "insdb", or
                // falls back to Overview.
                if (this.currentScreen == TotalSecurityEngine.Base.cEnumsAll.ScreenAction.FreeTrailInAppScreen)
                {
                    if (screenHistory != null && (App.commandLineArgs.Contains("firstshow") || App.commandLineArgs.Contains("insdb") || App.commandLineArgs.Contains("insdb")))
                    {
                        WindowLoadAfterComplete(false);
                        RegionCatalog.Logger.LogInfo("FreeTrailInAppScreen : oCurrentMainScreen | {0}", "Close");
                    }
                    else
                    {
                        this.ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.Overview, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                    }
                }
                else
                {
                    // Outside the free-trial screen, the parameter's text is read as a
                    // ScreenAction name. Convert.ToString turns a null parameter into an empty
                    // string, and if ParseEnum throws, the error is logged under the frmMain tag
                    // and the screen stays as it was.
                    TotalSecurityEngine.Base.cEnumsAll.ScreenAction objtemp = EnumIterators.ParseEnum<TotalSecurityEngine.Base.cEnumsAll.ScreenAction>(Convert.ToString(e));
                    this.ChangeScreen(objtemp, false, null, 0, 0, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("frmMain|ShowScreen|error", ex);
            }
        }
        #endregion

    }
}
