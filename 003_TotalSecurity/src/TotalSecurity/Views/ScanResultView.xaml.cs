using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's scan result screen.
    /// </summary>
    public partial class ScanResultView : UserControl
    {
        public ScanResultView()
        {
            this.InitializeComponent();
        }
    }
}
