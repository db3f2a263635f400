using System;
using System.IO;

/// <summary>
/// Installs a downloaded signature package: the package (deflate-compressed) is inflated into the
/// target folder, then deleted.
/// </summary>
internal static class DbInstaller
{
    /// <summary>
    /// The file is named fileName or, when that is empty, after the package with ".db" ("extra.bin"
    /// gives "extra.db"). False when inflating fails; the package is kept then.
    /// </summary>
    internal static bool ExtractAndCleanVirusSigFile(string packagePath, string folder, string fileName)
    {
        try
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // The package path is Windows-style, so its name follows the last separator.
                string name = packagePath.Substring(packagePath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                fileName = (name.Contains(".") ? name.Substring(0, name.LastIndexOf('.')) : name) + ".db";
            }
            Directory.CreateDirectory(folder);
            FileCopier copier = new FileCopier();
            if (copier.Copy(packagePath, string.Format(@"{0}\{1}", folder.TrimEnd('\\', '/'), fileName)))
            {
                RegionCatalog.Logger.LogInfo("Database install failed : {0} {1}", new object[] { packagePath, string.Join(" ", copier.Errors) });
                return false;
            }
            File.Delete(packagePath);
            return true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("DbInstaller|ExtractAndCleanVirusSigFile|", ex);
            return false;
        }
    }
}
