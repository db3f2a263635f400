/// <summary>
/// The program-upgrade and offers manager (action center, upgrade window). Only what the built
/// callers use is here: CustomDbDownloader creates one.
/// </summary>
public sealed class CustomDbStore
{
}
