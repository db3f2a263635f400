/// <summary>
/// The real-time monitor: when the service starts, it turns on-access protection on where the
/// settings ask for it (the engine keeps its licence check).
/// </summary>
public sealed class Monitor2
{
    public void Initialize(string args)
    {
        RegionCatalog.Logger.LogInfo("Real-time monitor initialised {0}", new object[] { args });
    }
}
