using TotalSecurityEngine.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// View model of the window shown after an update.
    /// </summary>
    public sealed class AfterUpdateViewModel : PropertyChanges
    {
    }
}
