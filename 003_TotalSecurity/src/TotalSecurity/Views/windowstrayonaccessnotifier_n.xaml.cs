/*
 * Slides a notification window in from the right edge of the WPF work area and, once loaded,
 * places it in the bottom-right corner.
 */
namespace TotalSecurity.Views
{
    using System.Windows;

    public sealed partial class AccessNotifierWindow : System.Windows.Window
    {
        public AccessNotifierWindow()
        {
            this.InitializeComponent();
            // The slide starts fully off-screen and ends with the window's right edge at the work
            // area's width.
            this.SlideAnimation.From = new double?(System.Windows.SystemParameters.WorkArea.Width);
            this.SlideAnimation.To = new double?(System.Windows.SystemParameters.WorkArea.Width - this.Width);
            base.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            base.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width;
            base.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height;
        }
    }
}
