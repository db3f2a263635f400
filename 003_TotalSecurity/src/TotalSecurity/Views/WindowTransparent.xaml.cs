using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The overlay DialogNotifier shows over the main window before a dialog; it is fully
    /// transparent, so clicks pass through it.
    /// </summary>
    public partial class WindowTransparent : Window
    {
        public WindowTransparent()
        {
            this.InitializeComponent();
            Window main = Application.Current.MainWindow;
            if (main != null && main != this)
            {
                this.Owner = main;
                this.Left = main.Left;
                this.Top = main.Top;
                this.Width = main.ActualWidth;
                this.Height = main.ActualHeight;
            }
        }
    }
}
