/*
 * Backs the tray account prompt. The constructor turns AppHost.InfectionCount into a description
 * and an infected flag, and both the open and close commands save the user's do-not-show choice to
 * the registry. Opening also switches the main window to its account window. A converter in the
 * same file turns a double into a bool by comparing it with 180.
 */
using System;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using TotalSecurity.Views;


namespace TotalSecurity.Views
{
    public sealed class WindowsTrayAccountViewModel : PurchaseDialogModel
    {
        #region Properties
        private bool donotShow;
        public bool DonotShow
        {
            get { return donotShow; }

            set
            {
                donotShow = value;
                OnPropertyChanged("DonotShow");
            }
        }

        private bool isInfected;
        public bool IsInfected
        {
            get { return isInfected; }

            set
            {
                isInfected = value;
                OnPropertyChanged("IsInfected");
            }
        }

        private string descriptionStatus;
        public string sDescriptionStatus
        {
            get { return descriptionStatus; }

            set
            {
                descriptionStatus = value;
                OnPropertyChanged("sDescriptionStatus");
            }
        }
        #endregion
     
        #region Constructor
        public WindowsTrayAccountViewModel()
        {
            try
            {
                // Picks the text by count: exactly 1 uses IDS_ACCOUNTDESC_COUNTS, and any larger
                // count uses IDS_ACCOUNTDESC_COUNT, both with the count as the single format
                // argument; 3 gives IDS_ACCOUNTDESC_COUNT formatted with 3. Zero or a negative
                // count falls to the plain IDS_ACCOUNTDESC text with IsInfected false.
                if (AppHost.InfectionCount > 0)
                {
                    if (AppHost.InfectionCount == 1)
                        sDescriptionStatus = string.Format(StringResources.GetString("IDS_ACCOUNTDESC_COUNTS"), AppHost.InfectionCount);
                    else
                        sDescriptionStatus = string.Format(StringResources.GetString("IDS_ACCOUNTDESC_COUNT"), AppHost.InfectionCount); ;
                    IsInfected = true;
                }
                else
                {
                    sDescriptionStatus = StringResources.GetString("IDS_ACCOUNTDESC");
                    IsInfected = false;
                }
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("WindowsTrayAccountViewModel|WindowsTrayAccountViewModel|", ex); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// A new DelegateCommand is built on each read of the property.
        /// </summary>
        public ICommand OpenAccountCommand
        {
            get
            {
                return new DelegateCommand(OpenAccount);
            }
        }
        public ICommand CloseAccountCommand
        {
            get
            {
                return new DelegateCommand(CloseAccount);
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// When the account window close button clicked this function is called
        /// </summary>
        /// <param name="Parameter"></param>
        private void CloseAccount(object Parameter)
        {
            try
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(() =>
                {

                }));
                // Written as a DWORD, 1 when DonotShow is checked and 0 otherwise, under the same
                // dntshowact name that OpenAccount writes.
                RegionCatalog.SetRegistryValue("dntshowact", DonotShow ? 1 : 0, RegistryValueKind.DWord);
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("WindowsTrayAccountViewModel|CloseAccount|", ex); }
        }
        /// <summary>
        /// When the account window open button clicked this function is called
        /// </summary>
        /// <param name="Parameter"></param>
        private void OpenAccount(object Parameter)
        {
            // Clears IsAccountScreen on the main window view model before asking it to show the
            // account window, then saves the do-not-show choice just as CloseAccount does.
            try
            {
                DispatcherHelper.Invoke(Application.Current.Dispatcher, new Action(() =>
                {

                }));
                ((MainWindowViewModel)App.mainWindow.DataContext).IsAccountScreen = false;
                ((MainWindowViewModel)App.mainWindow.DataContext).ShowAccountWindow();
                RegionCatalog.SetRegistryValue("dntshowact", DonotShow ? 1 : 0, RegistryValueKind.DWord);
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("WindowsTrayAccountViewModel|OpenAccount|", ex); }
        }
        #endregion
    }
    public sealed class AngleThresholdConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Unboxes value as a double, so input that is not a boxed double throws
        /// InvalidCastException. Example: 180 gives false, and 180.5 gives true.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double height = (double)value;
            return height > 180;
        }
        /// <summary>
        /// Only one-way conversion is supported; a binding that pushes a value back gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
