/// <summary>
/// Subclass of PurchaseDialogModel that adds no members of its own.
/// </summary>
public sealed class ExtendedSettings : PurchaseDialogModel
{
    public ExtendedSettings()
    {
    }
}
