/*
 * Collects the executable paths registered under the machine-wide App Paths registry key, and
 * offers small helpers for one-entry lists, parent directories and joining two path parts. A
 * registry failure is logged through RegionCatalog.Logger, and the paths collected up to that
 * point are returned.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;

public static partial class PathHelper
{
    /// <summary>
    /// Full paths of the programs registered under HKLM App Paths (default value of each key);
    /// empty when the key cannot be read.
    /// </summary>
    public static List<string> GetInstalledExePaths()
    {
        List<string> paths = new List<string>();
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths", false))
            {
                if (key != null)
                {
                    foreach (string sub in key.GetSubKeyNames())
                    {
                        using (RegistryKey entry = key.OpenSubKey(sub, false))
                        {
                            // entry is null when the subkey cannot be opened. GetValue("") reads
                            // the key's default value, and a non-string value becomes null through
                            // the as-cast, so both cases are skipped.
                            string path = entry == null ? null : entry.GetValue("") as string;
                            if (!string.IsNullOrEmpty(path))
                            {
                                // Trim('"') strips quote characters from both ends only, so
                                // "\"C:\\a b\\x.exe\"" becomes C:\a b\x.exe.
                                paths.Add(path.Trim('"'));
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("PathHelper|GetInstalledExePaths|", ex);
        }
        return paths;
    }

    /// <summary>A one-entry path list (cActCenterItem.AppExePathList form).</summary>
    public static List<string> ToPathList(string path)
    {
        return new List<string> { path };
    }

    public static string GetParentDirectory(string path)
    {
        // Path.GetDirectoryName returns null for a root such as C:\, which is mapped to an empty
        // string here.
        return (Path.GetDirectoryName(path) ?? string.Empty);
    }

    public static string CombinePathParts(string first, string second)
    {
        // Trailing backslashes are cut from first and leading ones from second before formatting.
        // For example, "C:\dir\" and "\file" enter the format as "C:\dir" and "file".
        return string.Format(StringTable.GetString2(1544442869), first.TrimEnd(new char[] { '\\' }), second.TrimStart(new char[] { '\\' }));
    }
}
