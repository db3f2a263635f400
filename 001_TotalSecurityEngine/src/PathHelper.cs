using System;
using System.IO;

public static partial class PathHelper
{
    /// <summary>
    /// Null from GetDirectoryName, such as for a root path, becomes an empty string.
    /// </summary>
    public static string GetParentDirectory(string path)
    {
        return (Path.GetDirectoryName(path) ?? string.Empty);
    }

    public static string CombinePathParts(string first, string second)
    {
        // Trims the joining backslashes so exactly the format's separator sits between the parts.
        return string.Format(StringTable.GetString2(1544442869), first.TrimEnd(new char[] { '\\' }), second.TrimStart(new char[] { '\\' }));
    }
}
