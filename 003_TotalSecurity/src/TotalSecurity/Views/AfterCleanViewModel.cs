/*
 * A view model for the screen shown after a clean. It builds a summary of cleaned and excluded
 * items, picks a title from either the trial days left or the shield result, and offers purchase
 * and money-back commands. LoadCleanMessages reads LastScanSettings and CleanResult, so both must
 * be set before it is called. It may also turn IsClean, which the constructor sets to true, to
 * false. Every property setter raises OnPropertyChanged with its own name, so bindings refresh
 * when LoadCleanMessages writes the text.
 */
using System;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
    public sealed class AfterCleanViewModel : PurchaseDialogModel
    {
        #region Fields
        private string recommended;
        private string infectedItemsCleaned;
        private string trialTitle;
        private bool isClean;
        private string appName;
        /// <summary>
        /// A public field, not a property, so setting it raises no change notification.
        /// LoadCleanMessages reads it: NONE leads to the trial-days title, and any other value
        /// takes its title and description keys from attributes on that enum member.
        /// </summary>
        public cEnumsAll.ShieldType CleanResult;
        #endregion

        #region Contructor

        /// <summary>
        /// IsClean is set before the string lookup, so if the lookup throws, the state is still
        /// clean and only the app name stays null; the exception is logged, not rethrown.
        /// </summary>
        public AfterCleanViewModel()
        {
            try
            {
                this.IsClean = true;
                this.sAppname = StringResources.GetString("IDS_APPNAME_FREE");
            }
            catch (Exception exception)
            {
                RegionCatalog.Logger.LogError("wAfterCleanViewModel|wAfterCleanViewModel|", exception);
            }
        }

        #endregion

        #region Properties
        /// <summary>The action that ended the prompt, as the prompt's commands record it.</summary>
        public NotifyResult oflag
        {
            get { return CurrentStep; }
        }

        /// <summary>
        /// The string passed to OnPropertyChanged must match the property name exactly, or bindings
        /// to it stop updating; the same holds for every setter below.
        /// </summary>
        public string sRecommended
        {
            get { return this.recommended; }
            set
            {
                this.recommended = value;
                OnPropertyChanged("sRecommended");
            }
        }

        public string InfectedItemsCleaned
        {
            get { return this.infectedItemsCleaned; }
            set
            {
                this.infectedItemsCleaned = value;
                OnPropertyChanged("InfectedItemsCleaned");
            }
        }

        public string TrialTitle
        {
            get { return this.trialTitle; }
            set
            {
                this.trialTitle = value;
                OnPropertyChanged("TrialTitle");
            }
        }

        /// <summary>
        /// True from the constructor until LoadCleanMessages finds nothing to report or a non-NONE
        /// CleanResult; nothing in this class sets it back to true afterwards.
        /// </summary>
        public bool IsClean
        {
            get { return this.isClean; }
            set
            {
                this.isClean = value;
                OnPropertyChanged("IsClean");
            }
        }

        public string sAppname
        {
            get { return this.appName; }
            set
            {
                this.appName = value;
                OnPropertyChanged("sAppname");
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// Each read builds a new DelegateCommand around BuyNowWithLicense, with no can-execute
        /// check passed.
        /// </summary>
        public System.Windows.Input.ICommand BuyNowWithLicenseCommand
        {
            get { return new DelegateCommand(this.BuyNowWithLicense); }
        }

        /// <summary>
        /// The new modifier hides the base-class member of the same name. Code that sees the object
        /// as AfterCleanViewModel gets this command, which is gated by the base CanExecute through
        /// CanOpenMoneyBackURL.
        /// </summary>
        public new System.Windows.Input.ICommand OpenMoneyBackURLCommand
        {
            get { return new DelegateCommand(this.OpenMoneyBackURL, this.CanOpenMoneyBackURL); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// To handle languages
        /// </summary>
        internal void LoadCleanMessages()
        {
            // The count text is built first; the CleanResult branch below may then replace it. Any
            // exception is logged and leaves whatever properties were already written.
            try
            {
                this.sRecommended = StringResources.GetString("IDS_ENTER_LICENSE_KEY");

                string cleanedVal = string.Empty;
                string excludeVal = string.Empty;

                // For example, CleanTotalCount 3 and ExcludeCount 1 give IDS_CLEANEDITEMS
                // formatted with 3, then ", ", then IDS_EXCLUDE_ONE formatted with 1. When both
                // counts are 0, or the settings are null, InfectedItemsCleaned keeps its previous
                // value.
                if (LastScanSettings != null)
                {
                    if (LastScanSettings.CleanTotalCount > 0 && LastScanSettings.ExcludeCount > 0)
                    {
                        // Counts above 1 take the plural key; exactly 1 takes the singular key.
                        if (LastScanSettings.CleanTotalCount > 1)
                        {
                            cleanedVal = string.Format(StringResources.GetString("IDS_CLEANEDITEMS"), LastScanSettings.CleanTotalCount);
                        }
                        else
                        {
                            cleanedVal = string.Format(StringResources.GetString("IDS_CLEANEDITEM"), LastScanSettings.CleanTotalCount);
                        }

                        if (LastScanSettings.ExcludeCount > 1)
                        {
                            excludeVal = string.Format(StringResources.GetString("IDS_EXCLUDE_CLEAN"), LastScanSettings.ExcludeCount);
                        }
                        else
                        {
                            excludeVal = string.Format(StringResources.GetString("IDS_EXCLUDE_ONE"), LastScanSettings.ExcludeCount);
                        }

                        this.InfectedItemsCleaned = string.Format("{0}, {1}", cleanedVal, excludeVal);
                    }
                    else if (LastScanSettings.CleanTotalCount > 0)
                    {
                        if (LastScanSettings.CleanTotalCount > 1)
                        {
                            cleanedVal = string.Format(StringResources.GetString("IDS_CLEANEDITEMS"), LastScanSettings.CleanTotalCount);
                        }
                        else
                        {
                            cleanedVal = string.Format(StringResources.GetString("IDS_CLEANEDITEM"), LastScanSettings.CleanTotalCount);
                        }

                        this.InfectedItemsCleaned = cleanedVal;
                    }
                    else if (LastScanSettings.ExcludeCount > 0)
                    {
                        if (LastScanSettings.ExcludeCount > 1)
                        {
                            excludeVal = string.Format(StringResources.GetString("IDS_EXCLUDE_CLEAN"), LastScanSettings.ExcludeCount);
                        }
                        else
                        {
                            excludeVal = string.Format(StringResources.GetString("IDS_EXCLUDE_ONE"), LastScanSettings.ExcludeCount);
                        }

                        this.InfectedItemsCleaned = excludeVal;
                    }
                }

                cleanedVal = string.Empty;
                excludeVal = string.Empty;

                // NONE means no shield result to report, so the title shows the trial days left
                // instead.
                if (CleanResult == cEnumsAll.ShieldType.NONE)
                {
                    // The singular key covers every value up to 1, including 0 and negatives.
                    if (RegionCatalog.Registration.FreePlan.GetDaysLeft() <= 1)
                    {  
                        this.TrialTitle = string.Format(StringResources.GetString("IDS_AFTERCLEANTRAIL_S"), RegionCatalog.Registration.FreePlan.GetDaysLeft());
                    }
                    else
                    {
                        this.TrialTitle = string.Format(StringResources.GetString("IDS_AFTERCLEANTRAIL"), RegionCatalog.Registration.FreePlan.GetDaysLeft());
                    }

                    // Empty here means the count branches wrote nothing now and nothing earlier,
                    // so the attention message is shown and the state is marked not clean.
                    if (string.IsNullOrEmpty(InfectedItemsCleaned))
                    {
                        this.InfectedItemsCleaned = StringResources.GetString("IDS_ATTENTION_ACTION");
                        this.IsClean = false;
                    }
                }
                else
                {
                    // Both keys are read from attributes on the CleanResult enum member. This
                    // overwrites any count text built above and always marks the state as not
                    // clean.
                    this.TrialTitle = StringResources.GetString(EnumHelper.GetText<TitleKeyAttribute>(CleanResult));
                    this.InfectedItemsCleaned = StringResources.GetString(EnumHelper.GetText<DescriptionKeyAttribute>(CleanResult));
                    this.IsClean = false;
                }
            }
            catch (Exception exception)
            {
                RegionCatalog.Logger.LogError("wAfterCleanViewModel|LoadlanguageString|", exception);
            }
        }

        /// <summary>
        /// Stores the after-clean origin in AppHost before acting. Then it either switches the main
        /// window to the plan screen or, when that screen is disabled, opens the buy page with the
        /// command parameter. If the main window's DataContext is not a MainWindowViewModel, the
        /// cast throws, and the exception is logged.
        /// </summary>
        private void BuyNowWithLicense(object obj)
        {
            try
            {
                TotalSecurityEngine.Base.cEnumsAll.PromptOrigin source = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin.From_AFTERCLEAN;

                // The after-clean source is recorded before the screen changes or the purchase page
                // opens.
                AppHost.UpgradeShowSource = source;

                if (AppHost.IsPlanScreenEnabled())
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(TotalSecurityEngine.Base.cEnumsAll.ScreenAction.ActivateNow, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, TotalSecurityEngine.Base.cEnumsAll.ScreenId.PlanScreen, TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown);

                    DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(() =>
                    {
                    }));
                }
                else
                {
                    AppHost.OpenBuyNow(obj);
                }
            }
            catch (Exception exception)
            {
                RegionCatalog.Logger.LogError("WindowTrayNotifierDaysViewModel|BuyNowWithLicense|", exception);
            }
        }


        /// <summary>
        /// Opens the money-back document on the application dispatcher, passing an empty string and
        /// the Unknown discount and result values.
        /// </summary>
        private void OpenMoneyBackURL(object obj)
        {
            try
            {
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new System.Action(() =>
                {
                    LegalDocuments.OpenMoneyBackGuarantee("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
                }));
            }
            catch (Exception exception)
            {
                RegionCatalog.Logger.LogError("cBaseNotifiers|OpenMoneyBackURL|", exception);
            }
        }

        /// <summary>
        /// Ignores the parameter and returns the base CanExecute flag.
        /// </summary>
        private bool CanOpenMoneyBackURL(object obj)
        {
            return CanExecute;
        }
        #endregion
    }
}
