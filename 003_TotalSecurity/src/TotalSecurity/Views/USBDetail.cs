using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>The USB details window DialogNotifier shows for WindowView.USBDetail.</summary>
    public sealed class USBDetail : Window
    {
        public USBDetail()
        {
            this.DataContext = new USBDetailViewModel();
        }
    }

    public sealed class USBDetailViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
    }
}
