using System.IO;

/// <summary>
/// Existence checks and removal for single paths.
/// </summary>
public static class FileExistenceChecker
{
    /// <summary>
    /// True when the path names an existing folder.
    /// </summary>
    public static bool DirectoryExists(string path)
    {
        return Directory.Exists(path);
    }

    /// <summary>
    /// True when the path names an existing file (a folder gives false).
    /// </summary>
    public static bool FileExists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Deletes the file when it exists; a missing file is not an error.
    /// </summary>
    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// True when the path names an existing file or folder.
    /// </summary>
    public static bool PathExists(string path)
    {
        return File.Exists(path) || Directory.Exists(path);
    }
}
