/// <summary>
/// Empty sealed class with no members or behavior of its own.
/// </summary>
public sealed class PlaceholderType {
}
