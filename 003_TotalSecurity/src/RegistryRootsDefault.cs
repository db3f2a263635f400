/// <summary>
/// Adds nothing to its base; it only supplies a public parameterless constructor.
/// </summary>
public sealed class RegistryRootsDefault : TotalSecurityEngine.Data.PropertyChanges
{
    public RegistryRootsDefault()
    {
    }
}
