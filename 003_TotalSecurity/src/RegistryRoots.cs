/*
 * Maps a registry root name, either the full form such as HKEY_LOCAL_MACHINE or the short form
 * such as HKLM, to a registry root in two independent ways. ParseHive returns a RegistryHive
 * value, and GetRootKey returns the matching predefined RegistryKey from Registry.
 */
using System;
using Microsoft.Win32;

public sealed class RegistryRoots
{
    public static RegistryHive ParseHive(string hiveStr)
    {
        // Lowercasing makes the match case-insensitive, so "HKLM" and "hklm" both reach the hklm
        // case. A null argument throws here.
        hiveStr = hiveStr.ToLower();
        // This starting value is what gets returned when no case matches. For example, "hkcc"
        // yields LocalMachine, the same result as "hklm".
        RegistryHive hive = RegistryHive.LocalMachine;
        switch (hiveStr)
        {
            case "hkey_classes_root":
                hive = RegistryHive.ClassesRoot;
                break;
            case "hkey_current_user":
                hive = RegistryHive.CurrentUser;
                break;
            case "hkey_local_machine":
                hive = RegistryHive.LocalMachine;
                break;
            case "hkey_users":
                hive = RegistryHive.Users;
                break;
            case "hkcr":
                hive = RegistryHive.ClassesRoot;
                break;
            case "hkcu":
                hive = RegistryHive.CurrentUser;
                break;
            case "hklm":
                hive = RegistryHive.LocalMachine;
                break;
            case "hku":
                hive = RegistryHive.Users;
                break;
        }
        return hive;
    }

    public static RegistryKey GetRootKey(string hiveStr)
    {
        hiveStr = hiveStr.ToLower();
        // Unlike ParseHive, an unrecognised name leaves this null, so callers must check the
        // result before using it.
        RegistryKey hive = null;
        switch (hiveStr)
        {
            case "hkey_classes_root":
                hive = Registry.ClassesRoot;
                break;
            case "hkey_current_user":
                hive = Registry.CurrentUser;
                break;
            case "hkey_local_machine":
                hive = Registry.LocalMachine;
                break;
            case "hkey_users":
                hive = Registry.Users;
                break;
            case "hkcr":
                hive = Registry.ClassesRoot;
                break;
            case "hkcu":
                hive = Registry.CurrentUser;
                break;
            case "hklm":
                hive = Registry.LocalMachine;
                break;
            case "hku":
                hive = Registry.Users;
                break;
        }
        return hive;
    }
}
