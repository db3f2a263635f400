/*
 * Backs the on-access detection notifier. The constructor picks a warning text from the
 * registration status, builds the recommendation text and an empty infected-item list, then
 * switches the button flags so the purchase button shows in place of Fix Now. FixNow asks the base
 * model for the RemoveOnAccess view change and then closes the window passed as the parameter.
 * BuyNowWithLicense records the prompt origin, closes that window and starts the buy flow. Errors
 * are caught and logged.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    public sealed class OnAccessNotifierViewModel : PurchaseDialogModel
    {
        #region Properties
        private string _warningText;

        /// <summary>
        /// Every setter in this class raises PropertyChanged on each assignment, even when the
        /// value is unchanged.
        /// </summary>
        public string sWarningText
        {
            get { return _warningText; }
            set
            {
                _warningText = value;
                OnPropertyChanged("sWarningText");
            }
        }

        private string _recommended;

        public string sRecommended
        {
            get { return _recommended; }
            set
            {
                _recommended = value;
                OnPropertyChanged("sRecommended");
            }
        }

        private int _infectedItem;

        public int InfectedItem
        {
            get { return _infectedItem; }
            set
            {
                _infectedItem = value;
                OnPropertyChanged("InfectedItem");
            }
        }

        private string _infectedItemText;

        public string InfectedItemText
        {
            get { return _infectedItemText; }
            set
            {
                _infectedItemText = value;
                OnPropertyChanged("InfectedItemText");
            }
        }

        /// <summary>
        /// Starts as null and is replaced by an empty collection in the constructor; items added to
        /// it update bound lists without reassigning the property.
        /// </summary>
        private ObservableCollection<cInfectedItemData> _realTimeInfectedItems = null;

        public ObservableCollection<cInfectedItemData> lstRealTimeInfectedItems
        {
            get { return _realTimeInfectedItems; }
            set
            {
                _realTimeInfectedItems = value;
                OnPropertyChanged("lstRealTimeInfectedItems");
            }
        }
        #endregion

        #region Showing Button
        private bool _isPurchaseNowShow;

        public bool bIsPurchaseNowShow
        {
            get { return _isPurchaseNowShow; }
            set
            {
                _isPurchaseNowShow = value;
                OnPropertyChanged("bIsPurchaseNowShow");
            }
        }

        /// <summary>
        /// Starts as true, but the constructor's SetButtonStatus turns it off, so it stays true
        /// only if the constructor fails before or during that call.
        /// </summary>
        private bool _isFixNowShow = true;

        public bool bIsFixNowShow
        {
            get { return _isFixNowShow; }
            set
            {
                _isFixNowShow = value;
                OnPropertyChanged("bIsFixNowShow");
            }
        }

        #endregion

        public OnAccessNotifierViewModel()
        {
            try
            {
                // Trial status is checked first. Otherwise key type 2 selects the trial-expired
                // text, and every other case gets the subscription-expired text.
                if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Trial)
                {
                    this.sWarningText = StringResources.GetString("IDS_TRIAL_VERSION");
                }
                else if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                {
                    this.sWarningText = StringResources.GetString("IDS_TRIALEXPIRED");
                }
                else
                {
                    this.sWarningText = StringResources.GetString("IDS_SUBSCRIPTION_EXPIRED");
                }

                this.sRecommended = StringResources.GetString("IDS_RECOMM") + " " + StringResources.GetString("IDS_UPGREADENOW") + "";

                this.lstRealTimeInfectedItems = new ObservableCollection<cInfectedItemData>();

                // Runs last, after the texts and the list are in place.
                SetButtonStatus();
            }
            catch (Exception oEx)
            {
                RegionCatalog.Logger.LogError($"WindowsTrayOnAccessNotifierViewModel|WindowsTrayOnAccessNotifierViewModel|", oEx);
            }
        }

        #region Events

        public ICommand FixNowCommand => new DelegateCommand(new Action<object>(FixNow));

        public ICommand BuyNowWithLicenseCommand => new DelegateCommand(new Action<object>(BuyNowWithLicense));

        #endregion

        #region method
        public void FixNow(object source)
        {
            try
            {
                // The view change is requested before the window cast, so it still happens when
                // the parameter is not a Window; the failed cast is then logged.
                base.ChangeView(UiEnums.UiCommand.RemoveOnAccess, null);
                ((Window)source).Close();
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("WindowsTrayOnAccessNotifierViewModel|FixNow|", e);
            }
        }

        private void SetButtonStatus()
        {
            try
            {
                // The flag change is routed through the application dispatcher.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, OnAccessTrialAlert);
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError("WindowsTrayOnAccessNotifierViewModel|SetButtonStatus|", e);
            }
        }

        private void BuyNowWithLicense(object obj)
        {
            try
            {
                // Records this notifier as the upgrade prompt's origin before the window is closed
                // and the buy flow begins.
                AppHost.UpgradeShowSource = cEnumsAll.PromptOrigin.From_ONACCESSTRIAL;
                // The parameter is expected to be this notifier's window: it is hidden, then cast
                // to AfterCleanWindow and closed.
                DispatcherHelper.Invoke(Application.Current.Dispatcher, () =>
                        {
                            Window wScan = (obj as Window);
                            wScan.Hide();
                            ((AfterCleanWindow)wScan).Close();
                        }
                );

                // Nothing happens while an uninstall is in progress; otherwise the main window is
                // shown first, unless an external setup is running.
                if (!AppHost.IsUninstallInProgress())
                {
                    if (!AppHost.IsExternalSetupInProgress())
                    {
                        ((MainWindowViewModel)App.mainWindow.DataContext).ShowMainWindow();
                    }
                    // After the inherited HandleBuyNow returns, an enabled plan screen makes the
                    // main window show and switch to the plan screen.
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
                RegionCatalog.Logger.LogError("WindowsTrayOnAccessNotifierViewModel|BuyNowWithLicense|", e);
            }
        }

        private void OnAccessTrialAlert()
        {
            // Swaps the buttons so Fix Now is hidden and Purchase Now is shown; each setter raises
            // its own notification.
            bIsFixNowShow = false;
            bIsPurchaseNowShow = true;
        }
        #endregion
    }
}
