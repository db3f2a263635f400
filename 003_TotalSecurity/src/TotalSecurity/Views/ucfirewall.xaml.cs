using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for ucfirewall.xaml
    /// </summary>
    public sealed partial class FirewallView : UserControl
    {
        /// <summary>
        /// FirewallView
        /// </summary>
        public FirewallView()
        {
            // Named elements like ruleListView and settingsLink stay null until this runs.
            this.InitializeComponent();
        }
    }
}
