using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// An item of the scan result screen's tree (ScanResultViewModel.Items).
    /// </summary>
    public sealed class TreeView_Model : PropertyChanges
    {
    }
}
