/// <summary>
/// Tidies the program path of a startup item before StartupManager2 lists it.
/// </summary>
public static class PathResolver
{
    /// <summary>
    /// The path without surrounding blanks and double quotes: "\"C:\Program Files\a.exe\" " becomes
    /// C:\Program Files\a.exe. Environment variables are left in; the caller expands them.
    /// </summary>
    public static string CleanString(string path)
    {
        return path.Trim().Trim('"').Trim();
    }
}
