/// <summary>
/// Adds nothing to KeyLookupBase; it only supplies a public parameterless constructor.
/// </summary>
public sealed class RegistryRootsDefault : KeyLookupBase
{
    public RegistryRootsDefault()
    {
    }
}
