using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's identity protection screen; its view model is IdentityViewModel.
    /// </summary>
    public partial class IdentityControl : UserControl
    {
        public IdentityControl()
        {
            this.InitializeComponent();
        }
    }
}
