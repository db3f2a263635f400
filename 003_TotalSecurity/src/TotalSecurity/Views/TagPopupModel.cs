using System.Collections.ObjectModel;
using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the managed-apps pop-up: the firewall apps the main window adds to it.
    /// </summary>
    public sealed class TagPopupModel : PropertyChanges
    {
        public ObservableCollection<global::AppEntry> lstAppsmanaged { get; } = new ObservableCollection<global::AppEntry>();
    }
}
