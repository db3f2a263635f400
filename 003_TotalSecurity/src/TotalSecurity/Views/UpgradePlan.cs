using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The plan window DialogNotifier shows for WindowView.UpgradePlan (WindowUtils finds it open
    /// by its name).
    /// </summary>
    public sealed class UpgradePlan : Window
    {
        public UpgradePlan()
        {
            this.Name = "UpgradePlan";
            this.DataContext = new UpgradePlanViewModel();
        }
    }

    public sealed class UpgradePlanViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
    }
}
