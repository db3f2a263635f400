using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the updater (the main window only declares a field of it).
    /// </summary>
    public sealed class UpdaterModel : PropertyChanges
    {
    }
}
