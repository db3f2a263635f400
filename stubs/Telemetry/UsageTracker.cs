/// <summary>
/// Stands in for the product's usage-telemetry client, which is not among the sources (App.Main
/// starts it; the UI's sources name only the namespace TotalSecurityEngine.Telemetry). It sends
/// nothing: no run may call the maker's servers.
/// </summary>
public sealed class UsageTracker
{
    public void Start()
    {
    }
}
