/*
 * Maps a registry hive name, lowercased first, either to a RegistryHive value or to the matching
 * root RegistryKey. Each method fills its own static eight-entry name-to-index table on first use,
 * then switches on the index it finds. Indices 4 to 7 select the same four hives as indices 0 to
 * 3, in the same order. An unknown name falls back to LocalMachine in GetRegistryHive and to null
 * in GetRegistryKey.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

public sealed class RegistryHelper3 {
    /// <summary>
    /// The input is lowercased before the lookup, so it matches a table key only if that key is
    /// lowercase. A name not in the table leaves the LocalMachine default in place.
    /// </summary>
    public static RegistryHive GetRegistryHive(string name) {
        name = name.ToLower();
        RegistryHive hive = RegistryHive.LocalMachine;
        string key;
        if ((key = name) != null) {
            // The table is built on the first call and kept in the static field, so later calls
            // reuse it.
            if (LookupTables.LookupTable1 == null) {
                Dictionary<string, int> map = new Dictionary<string, int>(8);
                map.Add(StringTable.GetString2(1544452027), 0);
                map.Add(StringTable.GetString2(1544452056), 1);
                map.Add(StringTable.GetString2(1544452093), 2);
                map.Add(StringTable.GetString2(1544451119), 3);
                map.Add(StringTable.GetString2(1544452051), 4);
                map.Add(StringTable.GetString2(1544452080), 5);
                map.Add(StringTable.GetString2(1544451092), 6);
                map.Add(StringTable.GetString2(1544451105), 7);
                LookupTables.LookupTable1 = map;
            }
            int index;
            // For example, a name that maps to index 5 yields CurrentUser, the same result as
            // index 1.
            if (LookupTables.LookupTable1.TryGetValue(key, out index)) {
                switch (index) {
                    case 0:
                        hive = RegistryHive.ClassesRoot;
                        break;
                    case 1:
                        hive = RegistryHive.CurrentUser;
                        break;
                    case 2:
                        hive = RegistryHive.LocalMachine;
                        break;
                    case 3:
                        hive = RegistryHive.Users;
                        break;
                    case 4:
                        hive = RegistryHive.ClassesRoot;
                        break;
                    case 5:
                        hive = RegistryHive.CurrentUser;
                        break;
                    case 6:
                        hive = RegistryHive.LocalMachine;
                        break;
                    case 7:
                        hive = RegistryHive.Users;
                        break;
                }
            }
        }

        return hive;
    }

    /// <summary>
    /// Runs the same lookup as GetRegistryHive but returns the root key object itself. An unmatched
    /// name returns null, so callers must check the result before they open subkeys.
    /// </summary>
    public static RegistryKey GetRegistryKey(string name) {
        name = name.ToLower();
        RegistryKey rootKey = null;
        string key;
        if ((key = name) != null) {
            // Fills its own slot, LookupTable2, with the same eight names as LookupTable1, so each
            // method sets up its table on its own.
            if (LookupTables.LookupTable2 == null) {
                Dictionary<string, int> map = new Dictionary<string, int>(8);
                map.Add(StringTable.GetString2(1544452027), 0);
                map.Add(StringTable.GetString2(1544452056), 1);
                map.Add(StringTable.GetString2(1544452093), 2);
                map.Add(StringTable.GetString2(1544451119), 3);
                map.Add(StringTable.GetString2(1544452051), 4);
                map.Add(StringTable.GetString2(1544452080), 5);
                map.Add(StringTable.GetString2(1544451092), 6);
                map.Add(StringTable.GetString2(1544451105), 7);
                LookupTables.LookupTable2 = map;
            }
            int index;
            if (LookupTables.LookupTable2.TryGetValue(key, out index)) {
                switch (index) {
                    case 0:
                        rootKey = Registry.ClassesRoot;
                        break;
                    case 1:
                        rootKey = Registry.CurrentUser;
                        break;
                    case 2:
                        rootKey = Registry.LocalMachine;
                        break;
                    case 3:
                        rootKey = Registry.Users;
                        break;
                    case 4:
                        rootKey = Registry.ClassesRoot;
                        break;
                    case 5:
                        rootKey = Registry.CurrentUser;
                        break;
                    case 6:
                        rootKey = Registry.LocalMachine;
                        break;
                    case 7:
                        rootKey = Registry.Users;
                        break;
                }
            }
        }

        return rootKey;
    }
}
