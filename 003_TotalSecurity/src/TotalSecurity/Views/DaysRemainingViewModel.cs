/*
 * Backs the days-remaining purchase prompt. The constructor reads the remaining days and the
 * registration status once, turns them into localized heading, title and until texts plus a
 * seven-slot visibility array, and each property raises its change notification as it is set. The
 * commands then route user actions: opening an external document, opening the money-back
 * guarantee, or starting the buy flow. The buy flow records this dialog as the upgrade prompt's
 * origin before it hands off to the inherited HandleBuyNow and, when enabled, to the main window's
 * plan screen. Every failure is caught and logged rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Type : Class 
    /// Purpose : Days Remaining form View model used to bind the UI component and filter
    /// Revision History : 1.0
    /// </summary>
    public sealed class DaysRemainingViewModel : PurchaseDialogModel
    {
        #region Properties

        private string _licenseExpireText;

        /// <summary>
        /// Like every setter here, this raises PropertyChanged on each assignment, even when the
        /// new value equals the old one.
        /// </summary>
        public string LicenseExpireText
        {
            get { return _licenseExpireText; }
            set
            {
                _licenseExpireText = value;
                OnPropertyChanged("LicenseExpireText");
            }
        }

        private string _headingText;

        public string HeadingText
        {
            get { return _headingText; }
            set
            {
                _headingText = value;
                OnPropertyChanged("HeadingText");
            }
        }

        private string _licenseExpireUntil;

        public string LicenseExpireUntil
        {
            get { return _licenseExpireUntil; }
            set
            {
                _licenseExpireUntil = value;
                OnPropertyChanged("LicenseExpireUntil");
            }
        }

        System.Windows.Visibility[] _isVisible;

        /// <summary>
        /// Only replacing the whole array raises a notification; writing into single elements does
        /// not, so a bound view sees changes only when a new array is assigned.
        /// </summary>
        public System.Windows.Visibility[] IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        #endregion

        public DaysRemainingViewModel()
        {
            try
            {
                // The day count is read before the status check, so it still drives the visibility
                // array when the expired branch is taken.
                int UntilDays = RegionCatalog.Registration.GetDetails().GetDaysRemaining();

                // Expired status takes precedence over the day count: an expired subscription
                // shows the alert texts whatever UntilDays holds.
                if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.SubscriptionExpired)
                {
                    this.LicenseExpireUntil = StringResources.GetString("IDS_ALERT");
                    this.LicenseExpireText = StringResources.GetString("IDS_SUBS_EXPIRED");
                    this.HeadingText = $" - {StringResources.GetString("IDS_TRIALEXPIRED")}";
                }
                else if (UntilDays <= 1)
                {
                    // The _S strings cover one day or fewer, so counts of 1, 0 and negative values
                    // all get this wording; for example, UntilDays = 1 lands here, while 5 falls
                    // through to the plural branch below.
                    this.LicenseExpireUntil = string.Format(StringResources.GetString("IDS_DAY_REMANING_UNTIL_S"), UntilDays);
                    this.LicenseExpireText = string.Format(StringResources.GetString("IDS_DAY_REMANING_TITLE_S"), UntilDays);
                    this.HeadingText = $" - {string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUSSINGLE_CN"), UntilDays)}";
                }
                else
                {
                    this.LicenseExpireUntil = string.Format(StringResources.GetString("IDS_DAY_REMANING_UNTIL"), UntilDays);
                    this.LicenseExpireText = string.Format(StringResources.GetString("IDS_DAY_REMANING_TITLE"), UntilDays);
                    this.HeadingText = $" - {string.Format(StringResources.GetString("IDS_ACTIVATIONSTATUS_CN"), UntilDays)}";
                }

                // Slot i is Visible only when i < UntilDays: UntilDays = 3 shows slots 0–2 and
                // collapses 3–6, 7 or more shows all seven, and 0 or less collapses all seven. If
                // any earlier call throws, IsVisible stays null.
                IsVisible = new System.Windows.Visibility[7];
                for (int iCnt = 0; iCnt < 7; iCnt++)
                {
                    IsVisible[iCnt] = iCnt < UntilDays ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception oEx)
            {
                RegionCatalog.Logger.LogError($"DaysRemainingViewModel|DaysRemainingViewModel|", oEx);
            }
        }

        #region form Events

        /// <summary>
        /// Each read of these expression-bodied properties builds a new DelegateCommand, so every
        /// binding gets its own instance rather than a shared one.
        /// </summary>
        public ICommand OpenCheckMarkCommand => new DelegateCommand
        (
            new Action<object>(OpenCheckMark)
        );

        /// <summary>
        /// This is the only command here with a CanExecute predicate.
        /// </summary>
        public ICommand OpenMoneyBackURLCommand => new DelegateCommand
        (
            new Action<object>(OpenMoneyBackURL),
            new Predicate<object>(CanOpenMoneyBackURL)
        );

        public ICommand BuyNowWithLicenseCommand => new DelegateCommand
        (
            new Action<object>(BuyNowWithLicense)
        );

        public ICommand CloseCommand => new DelegateCommand
        (
            new Action<object>(CloseView)
        );

        #endregion

        #region method events

        private void OpenCheckMark(object obj)
        {
            try
            {
                // Any failure to start the document is logged and not shown to the user.
                Process.Start("https://www.vendor.example/doc/certified.pdf");
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError($"DaysRemainingViewModel|OpenCheckMark", e);
            }
        }

        private void OpenMoneyBackURL(object obj)
        {
            try
            {
                // The guarantee call runs through the application dispatcher, with an empty first
                // argument and Unknown as both discount level and result kind.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
                    {
                        LegalDocuments.OpenMoneyBackGuarantee("", cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
                    }
                );
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("DaysRemainingViewModel|OpenMoneyBackURL|", e);
            }
        }

        private void BuyNowWithLicense(object obj)
        {
            try
            {
                // Records this dialog as the upgrade prompt's origin in shared AppHost state
                // before the buy flow below runs.
                AppHost.UpgradeShowSource = cEnumsAll.PromptOrigin.From_CENTERDAYS;
                DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
                        {
                        }
                    );

                // Nothing happens while an uninstall is in progress; otherwise the main window is
                // brought up first, unless an external setup is running.
                if (!AppHost.IsUninstallInProgress())
                {
                    if (!AppHost.IsExternalSetupInProgress())
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
                    }
                    // HandleBuyNow comes from PurchaseDialogModel. After it returns, an enabled
                    // plan screen makes the main window show and switch to the plan screen, even
                    // if showing the window was skipped above.
                    HandleBuyNow(null);
                    if (AppHost.IsPlanScreenEnabled())
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
                        ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(cEnumsAll.ScreenAction.ActivateNow, false, null, ProtectionEnums.PageFlags.None, ProtectionEnums.PageOptions.None, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                    }
                }
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("DaysRemainingViewModel|BuyNowWithLicense|", e);
            }
        }

        public void CloseView(object XMLParam)
        {
            try
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
                    {
                    });
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("DaysRemainingViewModel|Close|", e);
            }
        }

        private bool CanOpenMoneyBackURL(object obj)
        {
            // Defers entirely to the inherited CanExecute flag, so the money-back command is
            // enabled and disabled along with it.
            return CanExecute;
        }
        #endregion
    }
}
