using System;
using Microsoft.Win32;

/// <summary>
/// Names a registry hive, parses a hive name such as "HKEY_LOCAL_MACHINE" or "HKLM", and tells
/// whether a key exists.
/// </summary>
public sealed class RegistryAccessor
{
    public enum RegistryHiveKind
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
        Users,
        PerformanceData,
        CurrentConfig,
        DynData
    }

    /// <summary>The hive a root name stands for; an unknown name is LocalMachine.</summary>
    public static RegistryHiveKind ParseHive(string name)
    {
        switch ((name ?? string.Empty).Trim().ToUpperInvariant())
        {
            case "HKEY_CLASSES_ROOT":
            case "HKCR":
                return RegistryHiveKind.ClassesRoot;
            case "HKEY_CURRENT_USER":
            case "HKCU":
                return RegistryHiveKind.CurrentUser;
            case "HKEY_USERS":
            case "HKU":
                return RegistryHiveKind.Users;
            case "HKEY_PERFORMANCE_DATA":
                return RegistryHiveKind.PerformanceData;
            case "HKEY_CURRENT_CONFIG":
            case "HKCC":
                return RegistryHiveKind.CurrentConfig;
            case "HKEY_DYN_DATA":
                return RegistryHiveKind.DynData;
            default:
                return RegistryHiveKind.LocalMachine;
        }
    }

    public bool KeyExists(RegistryHiveKind hive, string subKey)
    {
        using (RegistryKey root = RegistryKey.OpenBaseKey((RegistryHive)Enum.Parse(typeof(RegistryHive), hive.ToString()), RegistryView.Default))
        using (RegistryKey key = root.OpenSubKey(subKey, false))
        {
            return key != null;
        }
    }
}
