/*
 * A notifier window slides in at the bottom-right corner of the screen work area and passes a
 * discount level to its TrialPopupModel data context once it has loaded. Any errors in
 * construction or loading are logged and not rethrown.
 */
using System.Windows;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
    public sealed partial class DiscountNotifierWindow : Window
    {
        public DiscountNotifierWindow()
        {
            try
            {
                InitializeComponent();
                // Slides from the right edge of the work area to the point where the window's
                // right edge lines up with it.
                slideAnimation.From = SystemParameters.WorkArea.Width;
                slideAnimation.To = SystemParameters.WorkArea.Width - this.Width;
                this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowsTrayNotifierDiscount_Infection|WindowsTrayNotifierDiscount_Infection|", ex);
            }
        }

        public DiscountNotifierWindow(TotalSecurityEngine.Base.cEnums.DiscountLevel type) : this()
        {
            // This runs after the parameterless constructor, but Loaded fires later, so
            // ShowDiscount still receives this value.
            _type = type;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Left = SystemParameters.WorkArea.Width - this.Width;
                this.Top = SystemParameters.WorkArea.Height - this.Height;
                ((TrialPopupModel)this.DataContext).ShowDiscount(_type);
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("WindowsTrayNotifierDiscount_Infection|MainWindow_Loaded|", ex);
            }
        }

        /// <summary>
        /// Level used when the parameterless constructor is called.
        /// </summary>
        private TotalSecurityEngine.Base.cEnums.DiscountLevel _type = TotalSecurityEngine.Base.cEnums.DiscountLevel.Dis_25;
    }

}
