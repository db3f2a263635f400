using System.Collections.ObjectModel;
using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the tray window that lists the files real-time protection cleaned.
    /// </summary>
    public sealed class TrayAccessCleanedViewModel : PropertyChanges
    {
        string _CleanedItemText;

        public ObservableCollection<cInfectedItemData> lstRealTimeCleanedItems { get; } = new ObservableCollection<cInfectedItemData>();

        public string CleanedItemText
        {
            get { return _CleanedItemText; }
            set
            {
                _CleanedItemText = value;
                OnPropertyChanged("CleanedItemText");
            }
        }
    }
}
