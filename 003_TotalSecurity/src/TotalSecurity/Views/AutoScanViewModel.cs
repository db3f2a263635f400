using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the automatic scan (the main window only declares a field of it).
    /// </summary>
    public sealed class AutoScanViewModel : PropertyChanges
    {
    }
}
