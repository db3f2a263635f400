using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's settings screen; its view model is SettingsViewModel.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            this.InitializeComponent();
        }
    }
}
