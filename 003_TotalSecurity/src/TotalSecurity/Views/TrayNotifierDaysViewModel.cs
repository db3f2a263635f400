/*
 * Prepares the texts of a tray notice for an expired trial or subscription and offers two commands
 * that bring up the main window's plan screen. The constructor reads the registration details and
 * AppHost.InfectionCount once and fills LicenseExpireText, ExpiredTitle and IsExpired from them,
 * so values that change later reach the view only through a new instance. Both commands cast
 * App.mainWindow.DataContext to MainWindowViewModel and call ChangeScreen with the same arguments,
 * and each method catches and logs its own failures.
 */
namespace TotalSecurity.Views
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Threading;
    using TotalSecurity;
    using DiscountLevel = TotalSecurityEngine.Base.cEnums.DiscountLevel;
    using ScreenAction = TotalSecurityEngine.Base.cEnumsAll.ScreenAction;
    using ScreenId = TotalSecurityEngine.Base.cEnumsAll.ScreenId;
    using PromptOrigin = TotalSecurityEngine.Base.cEnumsAll.PromptOrigin;

    public sealed class TrayNotifierDaysViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        private Timer timer;
        private string recommended;
        private bool isExpired;
        private string dayCount;
        private string licenseExpireText;
        private string expiredTitle;

        public TrayNotifierDaysViewModel()
        {
            // If any registration call or resource lookup throws, the error is logged and the
            // properties not yet reached keep their defaults: null strings and IsExpired false.
            try
            {
                // Joins the two resource strings with one space, so "A" and "B" give "A B".
                this.sRecommended = string.Format("{0} {1}", StringResources.GetString("IDS_RECOMM"), StringResources.GetString("IDS_UPGREADENOW"));
                // GetKeyType() is read only after GetDaysRemaining() has run on the details. Keep
                // this order.
                RegionCatalog.Registration.GetDetails().GetDaysRemaining();
                // GetKeyType() equal to 2 selects the trial texts. Any other value selects the
                // subscription texts. The same test is repeated below.
                if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                {
                    this.LicenseExpireText = StringResources.GetString("IDS_TRIALEXPIRED");
                }
                else
                {
                    this.LicenseExpireText = StringResources.GetString("IDS_SUBSCRIPTION_EXPIRED");
                }
                // AppHost.InfectionCount above 0 sets IsExpired and puts the count in the title. A
                // count of 1 uses the INFECTION_ keys, and above 1 the INFECTIONS_ keys. For example,
                // 3 with key type 2 formats IDS_INFECTIONS_FREETRIALACT with 3. Zero or below shows
                // the fixed days description instead.
                if (AppHost.InfectionCount > 0)
                {
                    // Exactly one infection takes the singular keys, and the key type then picks
                    // FREETRIALACT for 2 and SUBTRIALACT for anything else; for example, 1 with
                    // key type 5 formats IDS_INFECTION_SUBTRIALACT with 1.
                    if (AppHost.InfectionCount == 1)
                    {
                        if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                        {
                            this.ExpiredTitle = string.Format(StringResources.GetString("IDS_INFECTION_FREETRIALACT"), AppHost.InfectionCount);
                        }
                        else
                        {
                            this.ExpiredTitle = string.Format(StringResources.GetString("IDS_INFECTION_SUBTRIALACT"), AppHost.InfectionCount);
                        }
                    }
                    else if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                    {
                        this.ExpiredTitle = string.Format(StringResources.GetString("IDS_INFECTIONS_FREETRIALACT"), AppHost.InfectionCount);
                    }
                    else
                    {
                        this.ExpiredTitle = string.Format(StringResources.GetString("IDS_INFECTIONS_SUBTRIALACT"), AppHost.InfectionCount);
                    }
                    this.IsExpired = true;
                }
                else
                {
                    this.IsExpired = false;
                    // With no infections the title is the fixed days description and takes no
                    // format argument, whatever the key type.
                    this.ExpiredTitle = StringResources.GetString("IDS_TRIALEXPIRED_DAYS_DESC");
                }
            }
            catch (Exception ex)
            {
                // The log tag names the class as WindowTrayNotifierDaysViewModel, which is the
                // text to search for in the log.
                RegionCatalog.Logger.LogError("WindowTrayNotifierDaysViewModel|WindowTrayNotifierDaysViewModel|", ex);
            }
        }

        public string sRecommended
        {
            get
            {
                return this.recommended;
            }
            set
            {
                this.recommended = value;
                base.OnPropertyChanged("sRecommended");
            }
        }

        public bool IsExpired
        {
            get
            {
                return this.isExpired;
            }
            set
            {
                this.isExpired = value;
                base.OnPropertyChanged("IsExpired");
            }
        }

        public string DayCount
        {
            get
            {
                return this.dayCount;
            }
            set
            {
                this.dayCount = value;
                base.OnPropertyChanged("DayCount");
            }
        }

        public string LicenseExpireText
        {
            get
            {
                return this.licenseExpireText;
            }
            set
            {
                this.licenseExpireText = value;
                base.OnPropertyChanged("LicenseExpireText");
            }
        }

        public string ExpiredTitle
        {
            get
            {
                return this.expiredTitle;
            }
            set
            {
                this.expiredTitle = value;
                base.OnPropertyChanged("ExpiredTitle");
            }
        }

        /// <summary>
        /// Each read returns a new DelegateCommand instance.
        /// </summary>
        public ICommand BuyNowWithLicenseCommand
        {
            get
            {
                return new DelegateCommand(new Action<object>(this.BuyNowWithLicense));
            }
        }

        /// <summary>
        /// Like BuyNowWithLicenseCommand, each read builds a new DelegateCommand, here bound to
        /// Openlicense.
        /// </summary>
        public ICommand OpenLicenseCommand
        {
            get
            {
                return new DelegateCommand(new Action<object>(this.Openlicense));
            }
        }

        internal void BuyNow()
        {

        }

        /// <summary>
        /// UpgradeShowSource is set to From_TRAYEXPIRED before OpenBuyNow(null) runs. The main window is shown and moved
        /// to the activation screen only when IsPlanScreenEnabled() is true.
        /// </summary>
        private void BuyNowWithLicense(object parameter)
        {
            try
            {
                AppHost.UpgradeShowSource = PromptOrigin.From_TRAYEXPIRED;
                AppHost.OpenBuyNow(null);
                // The delegate handed to the UI dispatcher has an empty body, and the plan-screen
                // check below runs after this call returns.
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new Action(delegate
                {
                }));
                // A null App.mainWindow or a DataContext that is not a MainWindowViewModel throws
                // here, and the catch below logs it with no screen change.
                if (AppHost.IsPlanScreenEnabled())
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
                    ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(ScreenAction.ActivateNow, false, null, 0, 0, ScreenId.PlanScreen, DiscountLevel.Unknown);
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayNotifierDaysViewModel|BuyNowWithLicense|", ex);
            }
        }

        /// <summary>
        /// The main window is always shown first. It switches to the activation screen only when
        /// IsUninstallInProgress() is false.
        /// </summary>
        private void Openlicense(object obj)
        {
            try
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
                if (!AppHost.IsUninstallInProgress())
                {
                    ((MainWindowViewModel)App.mainWindow.DataContext).ChangeScreen(ScreenAction.ActivateNow, false, null, 0, 0, ScreenId.PlanScreen, DiscountLevel.Unknown);
                }
                // This dispatcher call comes after the screen logic here, the reverse of
                // BuyNowWithLicense, where it comes before the IsPlanScreenEnabled check, and its
                // delegate is likewise empty.
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, new Action(delegate
                {
                }));
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrayNotifierDaysViewModel|OpenLicense|", ex);
            }
        }
    }
}
