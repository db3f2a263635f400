/*
 * Slides a notification window in from the right edge of the primary screen's working area and,
 * once loaded, places it in the bottom-right corner.
 */
namespace TotalSecurity.Views
{
    using System.Windows;

    public sealed partial class AccountNotifierWindow : System.Windows.Window
    {
        public AccountNotifierWindow()
        {
            this.InitializeComponent();
            // For example, with a working area 1920 wide and a window 300 wide, the slide runs
            // from 1920 to 1620.
            this.SlideAnimation.From = new double?(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width);
            this.SlideAnimation.To = new double?(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - this.Width);
            base.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            base.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right - this.Width;
            base.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - this.Height;
        }
    }
}
