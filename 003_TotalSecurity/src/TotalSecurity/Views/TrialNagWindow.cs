using System.Windows;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
    /// <summary>The trial reminder DialogNotifier shows for WindowView.TrialNag.</summary>
    public sealed class TrialNagWindow : Window
    {
        public TrialNagWindow()
        {
            this.DataContext = new TrialNagViewModel();
        }
    }

    /// <summary>
    /// The reminder's model: the purchase prompt's commands, with the shield type it is shown for.
    /// </summary>
    public sealed class TrialNagViewModel : PurchaseDialogModel
    {
        public cEnumsAll.ShieldType oscan_type;

        /// <summary>The action that ended the prompt, as the prompt's commands record it.</summary>
        public NotifyResult oflag
        {
            get { return CurrentStep; }
        }

        public void ini()
        {
            LoadLastScanSettings();
        }
    }
}
