using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's scan history screen; its view model is HistoryViewModel.
    /// </summary>
    public partial class HistoryView : UserControl
    {
        public HistoryView()
        {
            this.InitializeComponent();
        }
    }
}
