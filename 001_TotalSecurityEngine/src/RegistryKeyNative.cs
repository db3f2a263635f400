using System;
using System.Runtime.InteropServices;

public static partial class RegistryKeyNative
{
    [DllImport("advapi32.dll", CharSet=CharSet.Unicode, EntryPoint="RegOpenKeyEx")]
    private static extern int RegOpenKeyEx(IntPtr pHivePath, string pSubkey, uint pOption, int pAccessRights, out IntPtr pKeysOut);

    /// <summary>
    /// Opens the specified key. Returns a null reference if the key is not found.
    /// </summary>
    /// <param name="pRootHive">Open registry key whose handle is used to open the sub key</param>
    /// <param name="pSubKey">Name of the key to open</param>
    /// <param name="pIsWriteAccess">True if key can be modified</param>
    /// <param name="pViewModel">Registry view flags added to the access rights</param>
    public static Microsoft.Win32.RegistryKey TryOpenSubKey(this Microsoft.Win32.RegistryKey pRootHive, string pSubKey, bool pIsWriteAccess, RegistryHelper.Wow64AccessFlags pViewModel)
    {
        if (pRootHive == null || GetHandle(pRootHive).Equals(IntPtr.Zero))
        {
            throw new Exception(StringTable.GetString2(1544456584));
        }
        
        // 0x20019 = read acccess, 0x20006 = write access
        var rights = 0x20019;
        if (pIsWriteAccess) 
            rights = 0x20006;
        
        //Add the registry view part
        rights = rights |= (int)pViewModel;
        IntPtr KeyPtr;
        
        int retVal = RegOpenKeyEx(GetHandle(pRootHive), pSubKey, 0, rights, out KeyPtr);
        // Any nonzero Win32 code, not only a missing key, returns null.
        if (retVal != 0) return null;
        // The returned key owns the handle, so disposing it closes it.
        return CreateRegistryKey(KeyPtr, pIsWriteAccess, true);
    }

    /// <summary>
    /// Opens the specified key. Throws an exception if the key cannot be opened.
    /// </summary>
    /// <param name="pRegistryKey">Open registry key whose handle is used to open the sub key</param>
    /// <param name="pSubKey">Name of the key to open</param>
    /// <param name="pIsWriteAccess">True if key can be modified</param>
    /// <param name="pViewModel">Registry view flags added to the access rights</param>
    public static Microsoft.Win32.RegistryKey OpenSubKeyOrThrow(Microsoft.Win32.RegistryKey pRegistryKey, string pSubKey, bool pIsWriteAccess, RegistryHelper.Wow64AccessFlags pViewModel)
    {
        if (pRegistryKey == null || GetHandle(pRegistryKey).Equals(IntPtr.Zero))
        {
            throw new Exception(StringTable.GetString2(1544456584));
        }

        // 0x20019 = read acccess, 0x20006 = write access
        var rights = 0x20019;
        if (pIsWriteAccess)
            rights = 0x20006;

        //Add the registry view part
        rights = rights |= (int)pViewModel;
        IntPtr KeyPtr;

        var num = RegOpenKeyEx(GetHandle(pRegistryKey), pSubKey, 0, rights, out KeyPtr);
        if (num != 0)
        {
            // Win32Exception with no arguments reads the thread's last error, which RegOpenKeyEx
            // does not set; its return code is not passed in.
            var win32Exception = new System.ComponentModel.Win32Exception();
            throw new Exception(StringTable.GetString2(1544456631), win32Exception);
        }

        return CreateRegistryKey(KeyPtr, pIsWriteAccess, true);
    }

    /// <summary>
    /// Reads the key's private handle field by reflection; that field name must match the
    /// framework's RegistryKey.
    /// </summary>
    private static IntPtr GetHandle(Microsoft.Win32.RegistryKey pRegistryKey)
    {
        var type = System.Type.GetType(StringTable.GetString2(1544456683));
        var field = type.GetField(StringTable.GetString2(1544423989), System.Reflection.BindingFlags.NonPublic |
        System.Reflection.BindingFlags.Instance);
        var handle = (Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid)field.GetValue(pRegistryKey);
        handle.DangerousGetHandle();
        return handle.DangerousGetHandle();
    }

    /// <summary>
    /// Builds a RegistryKey around a raw handle through non-public constructors, trying a public
    /// one if the private one is absent.
    /// </summary>
    private static Microsoft.Win32.RegistryKey CreateRegistryKey(IntPtr handle, bool writable, bool ownsHandle)
    {
        var assembly = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly;
        var type = assembly.GetType(StringTable.GetString2(1544424002));
        const System.Reflection.BindingFlags bindingAttr = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        var types = new Type[2];
        types[0] = typeof(IntPtr);
        types[1] = typeof(bool);
        var constructor = type.GetConstructor(bindingAttr, null, types, null);
        if (constructor == null)
        {
            constructor = type.GetConstructor(
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance, null, types, null
            );
        }
        var safeHandle = constructor.Invoke(new object[2]
            {
               handle,
               ownsHandle
            }
        );
        var typeFromHandle = typeof(Microsoft.Win32.RegistryKey);
        var array = new System.Type[2];
        array[0] = type;
        array[1] = typeof(bool);
        var types2 = array;
        const System.Reflection.BindingFlags bindingAttr2 = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var constructor2 = typeFromHandle.GetConstructor(bindingAttr2, null, types2, null);
        var result = (Microsoft.Win32.RegistryKey)constructor2.Invoke(new object[]
        {
           safeHandle,
           writable
        });
        return result;
    }
}
