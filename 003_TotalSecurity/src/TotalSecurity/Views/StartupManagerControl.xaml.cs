using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's startup manager screen; its view model is StartupManagerViewModel.
    /// </summary>
    public partial class StartupManagerControl : UserControl
    {
        public StartupManagerControl()
        {
            this.InitializeComponent();
        }
    }
}
