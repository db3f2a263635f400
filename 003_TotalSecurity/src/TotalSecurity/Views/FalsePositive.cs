using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>The false-positive window DialogNotifier shows for WindowView.FalsePositive.</summary>
    public sealed class FalsePositive : Window
    {
        public FalsePositive()
        {
            this.DataContext = new FalsePositiveViewModel();
        }
    }

    public sealed class FalsePositiveViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
    }
}
