/*
 * Slides a notification window in from the right of the WPF work area and places it in the
 * bottom-right corner once loaded.
 */
namespace TotalSecurity.Views
{
    using System.Windows;

    public sealed partial class DaysNotifierWindow : Window
    {
        public DaysNotifierWindow()
        {
            // This call is required by the designer.
            this.InitializeComponent();
            this.SlideAnimation.From = new double?(SystemParameters.WorkArea.Width);
            this.SlideAnimation.To = new double?(SystemParameters.WorkArea.Width - this.Width);
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Left and Top come from the work area's width and height.
            this.Left = SystemParameters.WorkArea.Width - this.Width;
            this.Top = SystemParameters.WorkArea.Height - this.Height;
        }
    }
}
