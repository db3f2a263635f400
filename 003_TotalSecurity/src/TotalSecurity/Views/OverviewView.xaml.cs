using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's overview screen; its view model is OverviewViewModel.
    /// </summary>
    public partial class OverviewView : UserControl
    {
        public OverviewView()
        {
            this.InitializeComponent();
        }
    }
}
