/*
 * Supplies the text and commands for a dialog driven by the registration's licence days and key
 * type. It builds on PurchaseDialogModel, which provides CanExecute and HandleBuyNow. The
 * constructor reads the day count and key type once and uses the key type to pick one of two sets
 * of strings. Both commands close the window they receive after marking any MessageDialogViewModel
 * found on the main window's MainWindow__ element as No. The buy path then continues to the
 * purchase flow and, when enabled, to the plan screen.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
    public sealed class WindowTrialExpiredViewModel : PurchaseDialogModel
    {
        #region Variables

        private string _Prem_Title_Desc;
        private string _DayCount;
        private string _sTrialDesc;
        private string _sUpgrade;
        private string _sUpgradeDESC;
        private string _sUpgradeorIns;
        private string _sButtonText;

        #endregion

        #region Contructors
        public WindowTrialExpiredViewModel()
        {
            try
            {
                // DayCount is filled first because the next line formats it into
                // IDS_PREM_TITLE_DESC. If GetLicenseDays throws, every text property stays null
                // and the error is only logged.
                DayCount = RegionCatalog.Registration.GetDetails().GetLicenseDays().ToString();
                Prem_Title_Desc = string.Format(StringResources.GetString("IDS_PREM_TITLE_DESC"), DayCount);
                // Key type 2 selects the first string set, with IDS_UPGREADENOW on the button. Any
                // other key type selects the second set, with IDS_RENEW_NOW.
                if (RegionCatalog.Registration.GetDetails().GetKeyType() == 2)
                {
                    sTrialDesc = StringResources.GetString("IDS_FREE_TRIL_EXP_TILE_DESC");
                    sUpgrade = StringResources.GetString("IDS_TRIL_UPGRADAFE_TILE");
                    sUpgradeDESC = StringResources.GetString("IDS_TRIL_UPGRADE_TILE_DESC");
                    sUpgradeorIns = StringResources.GetString("IDS_TRIL_UPGRADE_TILE_DESC3");
                    sButtonText = StringResources.GetString("IDS_UPGREADENOW");
                }
                else
                {
                    sTrialDesc = StringResources.GetString("IDS_TRIL_EXP_TILE_DESC");
                    sUpgrade = StringResources.GetString("IDS_TRIL_EXP_TILE1");
                    sUpgradeDESC = StringResources.GetString("IDS_TRIL_EXP_TILE_DESC1");
                    sUpgradeorIns = StringResources.GetString("IDS_TRIL_EXP_TILE_DESC3");
                    sButtonText = StringResources.GetString("IDS_RENEW_NOW");
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrialExpiredViewModel|WindowTrialExpiredViewModel|", ex);
            }
        }

        #endregion

        #region Properties

        public string Prem_Title_Desc
        {
            get
            {
                return _Prem_Title_Desc;
            }
            set
            {
                _Prem_Title_Desc = value;
                OnPropertyChanged("Prem_Title_Desc");
            }
        }

        public string DayCount
        {
            get
            {
                return _DayCount;
            }
            set
            {
                _DayCount = value;
                OnPropertyChanged("DayCount");
            }
        }

        public string sTrialDesc
        {
            get
            {
                return _sTrialDesc;
            }
            set
            {
                _sTrialDesc = value;
                OnPropertyChanged("sTrialDesc");
            }
        }

        public string sUpgrade
        {
            get
            {
                return _sUpgrade;
            }
            set
            {
                _sUpgrade = value;
                OnPropertyChanged("sUpgrade");
            }
        }

        public string sUpgradeDESC
        {
            get
            {
                return _sUpgradeDESC;
            }
            set
            {
                _sUpgradeDESC = value;
                OnPropertyChanged("sUpgradeDESC");
            }
        }

        public string sUpgradeorIns
        {
            get
            {
                return _sUpgradeorIns;
            }
            set
            {
                _sUpgradeorIns = value;
                OnPropertyChanged("sUpgradeorIns");
            }
        }

        public string sButtonText
        {
            get
            {
                return _sButtonText;
            }

            set
            {
                _sButtonText = value;
                OnPropertyChanged("sButtonText");
            }
        }
        #endregion

        #region Commands

        public ICommand BuyNowNewCommand
        {
            get
            {
                // Each read builds a new DelegateCommand whose availability follows the inherited
                // CanExecute.
                return new DelegateCommand(obj => BuyNowNewClicked(obj), obj => CanExecute);
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return new DelegateCommand(obj => Close(obj), obj => CanExecute);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Bound through CloseCommand. It does the same result marking and window closing as the
        /// first part of BuyNowNewClicked, without the purchase steps.
        /// </summary>
        public void Close(object obj)
        {
            try
            {
                // The close runs through DispatcherHelper.Invoke with the application's
                // dispatcher, since it touches windows.
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, () =>
                {
                    // Looks up the element named MainWindow__ in the main window. Only when its
                    // DataContext is a MessageDialogViewModel is that result set to No; then obj,
                    // which must be a Window, is closed.
                    if (((Window)System.Windows.Application.Current.MainWindow.FindName("MainWindow__")).DataContext is MessageDialogViewModel mdl)
                    {
                    mdl.DialogResult = DialogResult.No;
                    }
                    ((Window)obj).Close();
                });
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrialExpiredViewModel|Close|", ex);
            }
        }

        #endregion

        #region Method

        internal void BuyNowNewClicked(object obj)
        {              
            try
            {
                // The prompt origin is recorded before the window closes and before HandleBuyNow
                // runs.
                AppHost.UpgradeShowSource = cEnumsAll.PromptOrigin.From_CENTERDAYSDISABLE;
                DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, () =>
                {
                    if (((Window)System.Windows.Application.Current.MainWindow.FindName("MainWindow__")).DataContext is MessageDialogViewModel mdl)
                    {
                    mdl.DialogResult = DialogResult.No;
                    }
                    ((Window)obj).Close();
                });

                // While an uninstall is in progress, the method stops after closing the window: no
                // main window and no purchase flow.
                if (!AppHost.IsUninstallInProgress())
                {
                    // The main window is shown here unless an external setup is in progress;
                    // HandleBuyNow runs either way.
                    if(!AppHost.IsExternalSetupInProgress())
                            ((MainWindowViewModel)((FrameworkElement)App.mainWindow).DataContext).ShowMainWindow();
                    HandleBuyNow((object)null);
                    // When the plan screen is enabled, the main window is shown again and switched
                    // to PlanScreen with ActivateNow, and with Unknown for the page flags, page
                    // options and discount level.
                    if (AppHost.IsPlanScreenEnabled())
                    {
                        ((MainWindowViewModel)((FrameworkElement)App.mainWindow).DataContext).ShowMainWindow();
                        ((MainWindowViewModel)((FrameworkElement)App.mainWindow).DataContext).ChangeScreen(cEnumsAll.ScreenAction.ActivateNow, false, null, ProtectionEnums.PageFlags.Unknown, ProtectionEnums.PageOptions.Unknown, cEnumsAll.ScreenId.PlanScreen, cEnums.DiscountLevel.Unknown);
                    }
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowTrialExpiredViewModel|BuyNowNewClicked|", ex);
            }
       }         
        #endregion
    }
}
