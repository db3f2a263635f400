/*
 * Runs the account screen, where a user signs up or signs in and the main window then moves on. A
 * bound command first validates the matching form model. If the form passes and that form's
 * BackgroundWorker is idle, the command starts the worker. The worker's DoWork handler builds a
 * request from the form and from machine data, and submits it through the shared AccountService. A
 * failure writes a mapped error message into the form model and leaves no result, while success
 * stores SUCCESS as the result. The completion handler restores the controls and, only for
 * SUCCESS, clears AppHost.IsActivationRunning and routes to the free-trial screen, the overview or
 * the first-run window load.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using TotalSecurityEngine.Base;
using TotalSecurity.Model.Common;
using cEnums = TotalSecurityEngine.Base.cEnumsAll;

namespace TotalSecurity.Views
{
    public sealed partial class AccountPageViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>
        /// One worker per form, each wired in the constructor to a DoWork handler and a completion
        /// handler; each command checks only its own worker's IsBusy.
        /// </summary>
        private BackgroundWorker _SignUpWorker;
        private BackgroundWorker _SignInWorker;
        /// <summary>
        /// Holds the result of the last form validation, from whichever form's command ran most
        /// recently.
        /// </summary>
        public bool IsFormValid;
        /// <summary>
        /// Starts true. The success and close paths read it: true continues the main window's load,
        /// and false sends the main window to the overview with the plan screen.
        /// </summary>
        public bool IsFirstRun = true;

        private bool _IsVisibleLoader;
        private bool _IsEnableAllControls;
        /// <summary>
        /// Which form the view shows; it starts on SignUp and is switched by ShowSignUp and
        /// ShowSignIn.
        /// </summary>
        private cEnums.AccountScreenType _AccountTypeShow;
        private string _SignUpText;
        private string _SignInText;
        private string _PageHeader;

        /// <summary>
        /// Bound sign-up form: the name, email, password, alert choice and policy flag are read
        /// from it, and sign-up errors are written back to it.
        /// </summary>
        private SignUpModel _oAccountInfoError;
        private SignInModel _oAccountSignIN;

        /// <summary>
        /// Shared by both workers. Each DoWork handler assigns a new RequestData just before
        /// calling Submit, so no field from an earlier request carries over.
        /// </summary>
        private AccountService _AccountService = new AccountService();

        /// <summary>
        /// The screen opens on sign-up, with email alerts off and the privacy policy already
        /// ticked. AppHost.IsActivationRunning is raised here and cleared only on a successful
        /// sign-in or sign-up, or in CloseMainApp.
        /// </summary>
        public AccountPageViewModel()
        {
            try
            {
                oAccountInfoError = new SignUpModel();
                oAccountSignIN = new SignInModel();
                oAccountInfoError.IsSendEmailAlert = false;
                oAccountInfoError.IsAccpetPrivacyPolicy = true;
                IsVisibleLoader = false;
                // Each worker runs DoWork on a pool thread, and its completion handler is raised
                // back on the synchronization context of the thread that called RunWorkerAsync.
                _SignUpWorker = new System.ComponentModel.BackgroundWorker();
                _SignUpWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(DoWorkSignUp);
                _SignUpWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(RunWorkerCompletedSignUp);
                _SignInWorker = new System.ComponentModel.BackgroundWorker();
                _SignInWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(DoWorkSignIN);
                _SignInWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(RunWorkerCompletedSignIN);
                IsEnableAllControls = true;
                AccountTypeShow = cEnums.AccountScreenType.SignUp;
                AppHost.IsActivationRunning = true;
                this.SignUpText = StringResources.GetString("IDS_SIGNUP");
                this.SignInText = StringResources.GetString("IDS_SIGNIN");
                this.PageHeader = StringResources.GetString("IDS_SIGNUP");
            }
            catch (Exception ex)
            {
                // A failure here skips the remaining steps, such as the worker wiring, and is only
                // logged; the entry is the type name and method name separated by '|'.
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }

        }

        #region Property Implement
        /// <summary>
        /// Unlike the display properties below, this setter and the next one raise no
        /// OnPropertyChanged.
        /// </summary>
        public SignUpModel oAccountInfoError
        {
            get { return _oAccountInfoError; }
            set
            {
                _oAccountInfoError = value;
            }
        }

        public SignInModel oAccountSignIN
        {
            get { return _oAccountSignIN; }
            set
            {
                _oAccountSignIN = value;
            }
        }

        /// <summary>
        /// The loader and enabled-controls flags move together: DoWork shows the loader and
        /// disables the controls, and each completion handler reverses both.
        /// </summary>
        public bool IsVisibleLoader
        {
            get { return _IsVisibleLoader; }
            set
            {
                _IsVisibleLoader = value;
                OnPropertyChanged("IsVisibleLoader");
            }
        }

        public bool IsEnableAllControls
        {
            get { return _IsEnableAllControls; }
            set
            {
                _IsEnableAllControls = value;
                OnPropertyChanged("IsEnableAllControls");
            }
        }

        public cEnums.AccountScreenType AccountTypeShow
        {
            get { return _AccountTypeShow; }
            set
            {
                _AccountTypeShow = value;
                OnPropertyChanged("AccountTypeShow");
            }
        }

        /// <summary>
        /// Each worker swaps its button caption to the wait text while it runs, and its completion
        /// handler restores the caption.
        /// </summary>
        public string SignUpText
        {
            get { return _SignUpText; }
            set
            {
                _SignUpText = value;
                OnPropertyChanged("SignUpText");
            }
        }

        public string SignInText
        {
            get { return _SignInText; }
            set
            {
                _SignInText = value;
                OnPropertyChanged("SignInText");
            }
        }

        /// <summary>
        /// Set to the sign-up or sign-in string by the constructor and by the two Show methods.
        /// </summary>
        public string PageHeader
        {
            get { return _PageHeader; }
            set
            {
                _PageHeader = value;
                OnPropertyChanged("PageHeader");
            }
        }
        #endregion Property Implement

        #region Implement Command
        /// <summary>
        /// Every command getter builds a new DelegateCommand on each read. The method group
        /// resolves to the one-parameter DoWorkSignUp, which validates and starts the worker, not
        /// to the two-parameter DoWork handler.
        /// </summary>
        public System.Windows.Input.ICommand SignUpCommand
        {
            get
            {
                return new DelegateCommand(DoWorkSignUp, CanSignUpCommand);
            }
        }

        public System.Windows.Input.ICommand ShowSignUpCommand
        {
            get
            {
                return new DelegateCommand(ShowSignUp, CanSignUp);
            }
        }

        public System.Windows.Input.ICommand ShowSignInCommand
        {
            get
            {
                return new DelegateCommand(ShowSignIn, CanSignIn);
            }
        }

        /// <summary>
        /// As with SignUpCommand, this binds the one-parameter DoWorkSignIN, the validation step.
        /// </summary>
        public System.Windows.Input.ICommand SignInCommand
        {
            get
            {
                return new DelegateCommand(DoWorkSignIN, CanSignInCommand);
            }
        }

        public System.Windows.Input.ICommand CloseMainAppCommand
        {
            get
            {
                return new DelegateCommand(CloseMainApp, CanClose);
            }
        }

        public System.Windows.Input.ICommand ForgotPasswordCommand
        {
            get
            {
                return new DelegateCommand(ForgotPasswordClick, CanForgotPasswordClick);
            }
        }

        public System.Windows.Input.ICommand LostFocusCommand
        {
            get
            {
                return new DelegateCommand(LostFocusPassword, CanExecuteLostFocus);
            }
        }
        #endregion Implement Command

        #region Method


        private void LostFocusPassword(object e)
        {
            try
            {
                // Only the sign-in form is affected; the property name "Password" is passed to its
                // model.
                oAccountSignIN.ShowPassword("Password");
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }


        private void DoWorkSignUp(object e)
        {
            try
            {

                // Both display flags are raised so Authentications can report empty and invalid
                // fields. Afterwards only the empty-field flag is lowered, so
                // IsValidShowErrorMessage stays true.
                oAccountInfoError.IsDataEmptyShowErrorMessage = true;
                oAccountInfoError.IsValidShowErrorMessage = true;
                IsFormValid = oAccountInfoError.Authentications();
                oAccountInfoError.IsDataEmptyShowErrorMessage = false;
                // RunWorkerAsync throws if the worker is still busy, so a repeat click during a
                // request is skipped here instead. An invalid form never starts the worker.
                if (IsFormValid && !_SignUpWorker.IsBusy)
                {
                    _SignUpWorker.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }


        private void ShowSignUp(object e)
        {
            try
            {
                // Switches to the sign-up form and empties the sign-in form's message text, so
                // that text is blank when the sign-in form is shown again.
                this.PageHeader = StringResources.GetString("IDS_SIGNUP");
                AccountTypeShow = cEnums.AccountScreenType.SignUp;
                this.oAccountSignIN.ErrorMessage = string.Empty;
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        private void ShowSignIn(object e)
        {
            try
            {
                // Mirror of ShowSignUp: it shows the sign-in form and empties the sign-up form's
                // message text.
                this.PageHeader = StringResources.GetString("IDS_SIGNIN");
                AccountTypeShow = cEnums.AccountScreenType.SignIn;
                this.oAccountInfoError.ErrorMessage = string.Empty;
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }        

        /// <summary>
        /// Final routing step, reached from both success paths through the card-details check.
        /// </summary>
        private void RunWorkerCompletedDevice()
        {
            try
            {
                // A first run only finishes the main window's load, passing false. Later runs
                // refresh the My Account flag and change screen to the overview with the plan
                // screen id.
                if (!IsFirstRun)
                {
                    // My Account is shown only when the account flag is exactly 1. A flag of 0 or
                    // 2 hides it.
                    short nDeviceInfo = RegionCatalog.Registration.GetAccountFlag();
                    ((MainWindowViewModel)App.mainWindow.DataContext).IsShowMyAccount = nDeviceInfo == 1;
                    ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnums.ScreenAction.Overview, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnums.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                }
                else
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).WindowLoadAfterComplete(false);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// Decides where a successful sign-in or sign-up lands.
        /// </summary>
        private void RunWorkerCompletedDeviceCardDetails()
        {
            try
            {
                // The country code is lower-cased before comparison, so "IN" also matches "in".
                // That code, or an IE major version below 11, logs the skip and goes straight to
                // RunWorkerCompletedDevice.
                if (AppHost.GetCountryCode(true).ToLower() == "in" || AppHost.IeVersion.Major < 11)
                {
                    RegionCatalog.Logger.LogError("Skipped Card Detail work : CC {0}", AppHost.GetCountryCode(true).ToLower());
                    this.RunWorkerCompletedDevice();
                    return;
                }

                // The free-trial in-app screen is chosen only when all four conditions hold: the
                // key type is not 1, there is no expiry override, the plan action is
                // newSubscription, and a free plan exists. If any one fails, for example a key
                // type of 1, routing falls through to RunWorkerCompletedDevice.
                if (RegionCatalog.Registration.GetDetails().GetKeyType() != 1
                 && RegionCatalog.Registration.GetDetails().GetExpiryOverride() == null
                 && AppHost.PlanAction == cEnums.DeploymentMode.newSubscription
                 && AppHost.HasFreePlan)
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnums.ScreenAction.FreeTrailInAppScreen, 
                        false, null, ProtectionEnums.PageFlags.None, 
                        ProtectionEnums.PageOptions.None, cEnums.ScreenId.FreeTrailInAPP, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);
                }
                else
                {
                    this.RunWorkerCompletedDevice();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }


        /// <summary>
        /// Reports success only through e.Result. Every other outcome, including exceptions caught
        /// below, leaves e.Result null, so the completion handler then only restores the UI.
        /// </summary>
        private void DoWorkSignUp(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An unticked policy box shows a dialog and returns before any UI state changes or
                // any request is built. The completion handler then just resets the caption and
                // loader.
                if (!oAccountInfoError.IsAccpetPrivacyPolicy)
                {
                    DialogNotifier.ShowDialog(StringResources.GetString("IDS_SIGNUP"), StringResources.GetString("IDS_ACCEPT_PP"), MessageButtons.OK, true, false);
                    return;
                }
                // Raised again because CloseMainApp or an earlier success may have cleared it; no
                // failure path below lowers it.
                AppHost.IsActivationRunning = true;
                IsEnableAllControls = false;
                IsVisibleLoader = true;
                SignUpText = StringResources.GetString("IDS_WAIT_FOR_ISSUES");

                AccountService.AccountResult oWLStatusResponse;

                // A fresh OrderDetails is built on every attempt; platform and dvnm are fixed
                // values.
                _AccountService.RequestData = new OrderDetails();
                _AccountService.RequestData.platform = 1;
                // dvcrc is the CRC of the machine key, and dvsr is the key itself. Both
                // describe the same machine.
                _AccountService.RequestData.dvcrc = Convert.ToString(BinarySerializer.GetCrc(SizeFormatter.GetMachineKey()));
                _AccountService.RequestData.dvnm = "Windows";
                _AccountService.RequestData.dvsr = SizeFormatter.GetMachineKey();
                _AccountService.RequestData.eml = oAccountInfoError.Email;
                _AccountService.RequestData.osnm = AppHost.HardwareDetails.OS;
                _AccountService.RequestData.osver = RegionCatalog.GetOsVersion();
                _AccountService.RequestData.pwd = oAccountInfoError.Password;
                _AccountService.RequestData.fnm = oAccountInfoError.FirstName;
                _AccountService.RequestData.lnm = oAccountInfoError.LastName;
                // Convert.ToInt16 turns the alert checkbox into 1 when ticked and 0 otherwise.
                _AccountService.RequestData.isnotification = Convert.ToInt16(oAccountInfoError.IsSendEmailAlert);
                _AccountService.RequestData.source = AppHost.GetSource();
                // Campaign, medium and pixel are read from the registry with string.Empty passed
                // as the default.
                _AccountService.RequestData.campaign = RegionCatalog.GetRegistryValue<string>("campaign", string.Empty);
                _AccountService.RequestData.medium = RegionCatalog.GetRegistryValue<string>("medium", string.Empty);
                _AccountService.RequestData.pixel = RegionCatalog.GetRegistryValue<string>("pixel", string.Empty);
                _AccountService.RequestData.trial_days = AppHost.TrialDays;

                // Submit returns the result directly, so the worker thread waits here until the
                // service answers.
                oWLStatusResponse = _AccountService.Submit(AccountService.AccountRequest.SignUp);
                if (oWLStatusResponse == AccountService.AccountResult.SUCCESS)
                {
                    // After a successful sign-up, holds the worker for five seconds before the
                    // result is posted, so the loader stays visible that long; sign-in has no such
                    // pause.
                    System.Threading.Thread.Sleep(5000);
                    e.Result = oWLStatusResponse;
                }
                else if (oWLStatusResponse == AccountService.AccountResult.BAD_REQUEST)
                {
                    // Sign-up looks up the BAD_REQUEST message by the enum name. Sign-in uses
                    // EnumHelper.GetDescription for the same result, so the two resource keys differ.
                    oAccountInfoError.ErrorMessage = StringResources.GetString(AccountService.AccountResult.BAD_REQUEST.ToString());
                    oAccountInfoError.ShowErrorMessage = true;
                }
                else
                {
                    // Any other result uses its own enum name as the resource key for the message.
                    oAccountInfoError.ErrorMessage = StringResources.GetString(oWLStatusResponse.ToString());
                    oAccountInfoError.ShowErrorMessage = true;
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// Restores the caption, loader and controls first, whether the request succeeded, failed,
        /// or never ran because of the policy check.
        /// </summary>
        private void RunWorkerCompletedSignUp(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                #region UX Elements
                IsEnableAllControls = true;
                SignUpText = StringResources.GetString("IDS_SIGNUP");
                IsVisibleLoader = false;
                // Also hides the main window's loader through the dispatcher; the sign-in
                // completion does not do this.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new System.Action(HideMainLoader));
                #endregion UX Elements
                // e.Result is non-null only when DoWork stored SUCCESS, so the inner check repeats
                // that condition.
                if (e.Result != null)
                {
                    AccountService.AccountResult oWLStatusResponse = (AccountService.AccountResult)e.Result;
                    if (oWLStatusResponse == AccountService.AccountResult.SUCCESS)
                    {
                        #region UX Updates
                        // Cleared before routing to the next screen; failed attempts leave it
                        // raised.
                        AppHost.IsActivationRunning = false;

                        // Routing goes through the dispatcher so the screen change runs on the UI
                        // thread.
                        DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate ()
                        {                            
                            RunWorkerCompletedDeviceCardDetails();
                        });

                        #endregion UX Updates
                    }
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// Splits on single spaces. The first piece becomes the first name, and all later pieces
        /// are joined back with spaces into the second slot. "Ann Marie Lee" gives ["Ann", "Marie
        /// Lee"] and "Ann" gives ["Ann", null]. A null input throws inside the try, is logged, and
        /// returns [null, null].
        /// </summary>
        public string[] SplitFullName(string lblNameText)
        {
            string[] splitNameText = new string[2];
            try
            {
                var arrNameTexts = lblNameText.Split(' ');
                for (int arrK = 0; arrK < arrNameTexts.Length; arrK++)
                {
                    if (arrK == 0)
                        splitNameText[0] = arrNameTexts[arrK];
                    else if (splitNameText[1] == null)
                        splitNameText[1] = arrNameTexts[arrK];
                    else
                    {
                        // Empty pieces from repeated spaces are kept. "A  B" splits into "A", "",
                        // "B", so the second slot becomes "" and then " B".
                        splitNameText[1] = string.Format("{0} {1}", splitNameText[1], arrNameTexts[arrK]);
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
            return splitNameText;
        }

        /// <summary>
        /// Sign-in counterpart of the sign-up validation step. It uses ValidEmailAndPwd on the
        /// sign-in form with the same flag sequence and the same busy guard.
        /// </summary>
        private void DoWorkSignIN(object e)
        {
            try
            {
                this.oAccountSignIN.IsDataEmptyShowErrorMessage = true;
                this.oAccountSignIN.IsValidShowErrorMessage = true;
                IsFormValid = oAccountSignIN.ValidEmailAndPwd();
                this.oAccountSignIN.IsDataEmptyShowErrorMessage = false;
                if (IsFormValid && !this._SignInWorker.IsBusy)
                {
                    this._SignInWorker.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// Clears and hides the sign-up form's error first, so a message left from an earlier
        /// sign-up attempt does not stay on screen.
        /// </summary>
        private void DoWorkSignIN(object sender, DoWorkEventArgs e)
        {
            try
            {
                oAccountInfoError.ErrorMessage = string.Empty;
                oAccountInfoError.ShowErrorMessage = false;

                AppHost.IsActivationRunning = true;
                SignInText = StringResources.GetString("IDS_WAIT_FOR_ISSUES");
                IsVisibleLoader = true;
                IsEnableAllControls = false;
                AccountService.AccountResult oWLStatusResponse;


                // The sign-in request sets only the device, OS, email and password fields; names,
                // notification choice, source, campaign data and trial days are not set here.
                _AccountService.RequestData = new OrderDetails()
                {
                    platform = 1,
                    dvcrc = Convert.ToString(BinarySerializer.GetCrc(SizeFormatter.GetMachineKey())),
                    dvnm = "Windows",
                    dvsr = SizeFormatter.GetMachineKey(),
                    eml = oAccountSignIN.Email,
                    osnm = AppHost.HardwareDetails.OS,
                    osver = RegionCatalog.GetOsVersion(),
                    pwd = oAccountSignIN.Password,
                };

                oWLStatusResponse = _AccountService.Submit(AccountService.AccountRequest.SignIn);

                // Unlike sign-up, success is posted at once with no pause.
                if (oWLStatusResponse == AccountService.AccountResult.SUCCESS)
                {
                    e.Result = oWLStatusResponse;
                }
                else if (oWLStatusResponse == AccountService.AccountResult.BAD_REQUEST)
                {
                    oAccountSignIN.ErrorMessage = StringResources.GetString(EnumHelper.GetDescription(oWLStatusResponse));
                    oAccountSignIN.ShowErrorMessage = true;
                }
                else
                {
                    oAccountSignIN.ErrorMessage = StringResources.GetString(oWLStatusResponse.ToString());
                    oAccountSignIN.ShowErrorMessage = true;
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// Restores the sign-in caption, loader and controls, but leaves the main window's loader
        /// as it is.
        /// </summary>
        private void RunWorkerCompletedSignIN(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                #region UX Elements
                IsEnableAllControls = true;
                IsVisibleLoader = false;
                SignInText = StringResources.GetString("IDS_SIGNIN");
                #endregion UX Elements

                if (e.Result != null)
                {

                    AccountService.AccountResult oWLStatusResponse = (AccountService.AccountResult)e.Result;

                    if (oWLStatusResponse == AccountService.AccountResult.SUCCESS)
                    {
                        // Same success routing as sign-up: the activation flag is cleared, then
                        // the card-details check runs on the dispatcher.
                        AppHost.IsActivationRunning = false;
                        DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate ()
                        {                            
                            RunWorkerCompletedDeviceCardDetails();
                        });
                    }                        
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// The window passed as the command parameter is hidden through the dispatcher and the main
        /// window's blur is removed. The back button is hidden when the current screen is Overview
        /// and shown otherwise.
        /// </summary>
        private void CloseMainApp(object e)
        {
            System.Action cFUpdateMsgBox = null;
            CloseContext closeContext = new CloseContext();
            closeContext.Argument = e;

            try
            {
                cFUpdateMsgBox = new System.Action(closeContext.HideWindow);
                DispatcherHelper.Invoke(Application.Current.Dispatcher, cFUpdateMsgBox);
                ((MainWindowViewModel)App.mainWindow.DataContext).ShowBlurEffectOpacity = false;
                if (((MainWindowViewModel)App.mainWindow.DataContext).currentScreen == cEnums.ScreenAction.Overview)
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).IsShowBackButton = false;
                }
                else
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).IsShowBackButton = true;
                }
                // Cleared on close whether or not a sign-up or sign-in ever finished.
                AppHost.IsActivationRunning = false;
                // Only a first run continues the main window's load, passing true where the
                // success path passes false.
                if (IsFirstRun)
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).WindowLoadAfterComplete(true);
                }
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        private void ForgotPasswordClick(object e)
        {
            try
            {
                // The page path is appended directly to GetServiceUrl's value with no separator
                // added. Process.Start then opens the resulting address.
                System.Diagnostics.Process.Start(string.Format("{0}Home/ForgotPassword", RegionCatalog.GetServiceUrl()));
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name), ex);
            }
        }

        /// <summary>
        /// Every CanExecute predicate here returns the base class's CanExecute, so all the commands
        /// on this screen are enabled and disabled together.
        /// </summary>
        private bool CanSignUp(object e)
        {
            return base.CanExecute;
        }

        private bool CanSignIn(object e)
        {
            return base.CanExecute;
        }

        private bool CanSignInCommand(object e)
        {
            return base.CanExecute;
        }

        private bool CanClose(object e)
        {
            return base.CanExecute;
        }

        private bool CanForgotPasswordClick(object e)
        {
            return base.CanExecute;
        }

        private bool CanExecuteLostFocus(object e)
        {
            return base.CanExecute;
        }

        /// <summary>
        /// Reaches the main window through App.mainWindow and passes false to hide its loader,
        /// along with the wait text.
        /// </summary>
        private static void HideMainLoader()
        {
            ((MainWindowViewModel)App.mainWindow.DataContext)
                .ShowHideLoader(false, StringResources.GetString("IDS_WAIT_FOR_ISSUES"));
        }

        private bool CanSignUpCommand(object e)
        {
            return base.CanExecute;
        }
        #endregion Method

        private sealed partial class CloseContext
        {
            /// <summary>
            /// If this is null or not a Window, HideWindow does nothing.
            /// </summary>
            public object Argument;

            /// <summary>The close command's parameter is the account window.</summary>
            public void HideWindow()
            {
                (this.Argument as Window)?.Hide();
            }
        }
    }


}
