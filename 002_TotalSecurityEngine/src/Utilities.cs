/*
 * Collects registry access, small data holders and a callback forwarder. RegistryHelper opens keys
 * through advapi32 directly so it can choose the 32-bit or 64-bit registry view, and it reads
 * string values into fixed 100-character buffers. EnumerateSubKeys opens a path under
 * HKEY_CURRENT_USER with GetRegistryKeyHandle and reads each subkey's default value through
 * ReadRegistryValue, in whichever view bits64 says succeeded. OpenRegistryKey, GetKeyHandle and
 * WrapRegistryKeyHandle move handles between raw Win32 form and managed RegistryKey objects by
 * reflecting into RegistryKey's non-public members. The remaining classes hold a stream, three
 * plain values and a row of property-change data, or forward calls to a shared notifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Reflection;

/// <summary>
/// Registry Utility Functions
/// </summary>
public sealed partial class RegistryHelper
{
    /// <summary>
    /// Receives the handle opened by ReadRegistryValue, which closes it again before returning.
    /// </summary>
    private UIntPtr openedKey;

    #region "Extern functions (DLLIMPORTS)"
    [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, EntryPoint = "RegOpenKeyExW")]
    public static extern int RegOpenKeyExW(UIntPtr hKey, string lpSubKey, uint ulOption, int samDesired, out UIntPtr phkResult);

    /// <summary>
    /// Returns 0 for each existing index and 259 once the index passes the last subkey.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RegEnumKeyW")]
    public static extern int RegEnumKeyW(UIntPtr hKey, int dwIndex, System.Text.StringBuilder lpName, int cchName);

    /// <summary>
    /// Without a CharSet this binds the ANSI entry point, so a buffer of 100 characters holds 100
    /// bytes, which matches the byte count lpcbData expects.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
    public static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, out uint lpType, System.Text.StringBuilder lpData, ref int lpcbData);

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, int ulOptions, int samDesired, out IntPtr hkResult);

    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "RegCloseKey")]
    private static extern int RegCloseKey(UIntPtr hKey);
    #endregion

    /// <summary>
    /// Records which view GetRegistryKeyHandle succeeded with, so EnumerateSubKeys reads values
    /// from that same view.
    /// </summary>
    private bool bits64 = false;

    public RegistryHelper()
    {
    }

    public static UIntPtr HkeyCurrentUser = new UIntPtr(0x80000001u);
    public static UIntPtr HkeyLocalMachine = new UIntPtr(0x80000002u);

    public static int KeyQueryValue = 0x0001;
    /// <summary>
    /// KEY_READ already includes the query-value and enumerate-subkeys rights.
    /// </summary>
    public static int KeyRead = 0x20019;
    public static int KeySetValue = 0x0002;
    public static int KeyCreateSubKey = 0x0004;
    public static int KeyEnumerateSubKeys = 0x0008;
    /// <summary>
    /// These two flags choose the 64-bit or the 32-bit registry view on 64-bit Windows.
    /// </summary>
    public static int KeyWow64_64Key = 0x0100;
    public static int KeyWow64_32Key = 0x0200;

    private static UIntPtr HkeyClassesRoot = new UIntPtr(0x80000000u);
    private static UIntPtr HkeyUsers = new UIntPtr(0x80000003u);
    private static UIntPtr HkeyPerformanceData = new UIntPtr(0x80000004u);
    private static UIntPtr HkeyCurrentConfig = new UIntPtr(0x80000005u);
    private static UIntPtr HkeyDynData = new UIntPtr(0x80000006u);

    /// <summary>
    /// The match is exact and case-sensitive. Unknown names, including short forms such as "HKLM",
    /// fall back to HKEY_LOCAL_MACHINE.
    /// </summary>
    private UIntPtr GetHKeyFromString(string regKey)
    {
        UIntPtr result;
        switch (regKey)
        {
            case "HKEY_CLASSES_ROOT":
                result = HkeyClassesRoot;
                break;
            case "HKEY_CURRENT_USER":
                result = RegistryHelper.HkeyCurrentUser;
                break;
            case "HKEY_LOCAL_MACHINE":
                result = RegistryHelper.HkeyLocalMachine;
                break;
            case "HKEY_USERS":
                result = HkeyUsers;
                break;
            case "HKEY_PERFORMANCE_DATA":
                result = HkeyPerformanceData;
                break;
            case "HKEY_CURRENT_CONFIG":
                result = HkeyCurrentConfig;
                break;
            case "HKEY_DYN_DATA":
                result = HkeyDynData;
                break;
            default:
                result = RegistryHelper.HkeyLocalMachine;
                break;

        }

        return result;
    }

    /// <summary>
    /// subKey1 is a full path that starts with a root name, and subKey2 is a value name, where ""
    /// reads the default value. Example: "HKEY_CURRENT_USER\\Software\\X" gives the root
    /// HKEY_CURRENT_USER and the subPath "Software\\X". Returns null only when the key cannot be
    /// opened.
    /// </summary>
    public string ReadRegistryValue(string subKey1, string subKey2, int BitsMode64_32)
    {
        string[] subparts;
        subparts = subKey1.Split('\\');
        // subKey1 must contain a backslash after the root name; otherwise Remove runs past the end
        // of the string and throws.
        string subPath = subKey1.Remove(0, subparts[0].Length + 1);

        int flags = 0;

        // Any value other than 32 selects the 64-bit view.
        if (BitsMode64_32 == 32)
        {

            flags = KeyWow64_32Key;
        }
        else
        {

            flags = KeyWow64_64Key;
        }

        var res = RegOpenKeyExW(GetHKeyFromString(subparts[0]),
                               subPath, 0,
                               KeyRead | KeyQueryValue | flags,
                               out openedKey);

        if (res == 0)
        {
            System.Text.StringBuilder regName = new System.Text.StringBuilder(100);
            int len = regName.Capacity;
            uint retValue;
            // The query result is not checked, so a missing value comes back as the buffer's empty
            // contents, not as null.
            RegQueryValueEx(openedKey, subKey2, 0, out retValue, regName, ref len);
            RegCloseKey(openedKey);
            return regName.ToString();
        }

        return null;
    }

    /// <summary>
    /// Looks only under HKEY_CURRENT_USER, trying the 64-bit view first and then the 32-bit one,
    /// and sets bits64 to match. The caller owns the returned handle and must close it. Throws when
    /// the path is empty or when neither view opens.
    /// </summary>
    public UIntPtr GetRegistryKeyHandle(string registryPath)
    {

        if (String.IsNullOrEmpty(registryPath))
            throw new System.ArgumentNullException("registryPath", "GetRegistryKeyHandle: regKeyPath is null or empty.");

        UIntPtr retResult;

        //try 64bit
        bits64 = true;
        var res = RegOpenKeyExW(RegistryHelper.HkeyCurrentUser, registryPath, 0,
                 RegistryHelper.KeyRead | RegistryHelper.KeyQueryValue | RegistryHelper.KeyWow64_64Key, out retResult);

        //try 32 bit
        if (res != 0)
        {
            bits64 = false;
            res = RegOpenKeyExW(RegistryHelper.HkeyCurrentUser, registryPath, 0,
                  RegistryHelper.KeyRead | RegistryHelper.KeyQueryValue | RegistryHelper.KeyWow64_32Key, out retResult);
            if (res != 0)
            {
                throw new ApplicationException(String.Format("GetRegistryKeyHandle: Could not find regstrykey [{0}\\{1}]", Microsoft.Win32.Registry.LocalMachine, registryPath));
            }
        }

        return retResult;
    }

    /// <summary>
    /// Reads from a key that is already open and leaves that key open; values longer than the
    /// buffer are cut short.
    /// </summary>
    public string QueryValue(UIntPtr key1, string subKey)
    {
        uint res;
        StringBuilder value = new StringBuilder(100);
        int len = value.Capacity;
        RegQueryValueEx(key1, subKey, 0, out res, value, ref len);

        string st = value.ToString();
        return st;
    }

    /// <summary>
    /// Maps each subkey name to its default value. Each value is read by reopening the full path in
    /// the view recorded by bits64.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> EnumerateSubKeys(string pathKey)
    {
        System.Text.StringBuilder subKeyName;
        var dictionaryReturnPaths = new Dictionary<string, string>();
        int regReturnState;
        UIntPtr phKey = GetRegistryKeyHandle(pathKey);

        subKeyName = new System.Text.StringBuilder(2048);
        int index = 0;

        while (true)
        {
            regReturnState = RegistryHelper.RegEnumKeyW(phKey, index, subKeyName, subKeyName.Capacity);

            if (regReturnState == 0)
            {
                // RegEnumKeyW gives each subkey name once, so Add does not meet duplicate keys.
                dictionaryReturnPaths.Add(subKeyName.ToString(), ReadRegistryValue("HKEY_CURRENT_USER\\" + pathKey + "\\" + subKeyName.ToString(), "",
                                                                                    bits64 ? 64 : 32));
                Console.WriteLine(subKeyName.ToString());
                // Clears the reused buffer before the next index is read.
                subKeyName.Length = 0;
            }
            else if (regReturnState == 259)
            {
                // ERROR_NO_MORE_ITEMS
                break;
            }
            else
            {
                // Any code other than 0 or 259 stops the enumeration with an exception.
                throw new ApplicationException("This RegEnumKeyW result is unknown");
            }
            index++;
        }
        RegCloseKey(phKey);
        return dictionaryReturnPaths;
    }

    /// <summary>
    /// Returns null when key is null, when its handle is zero, or when the open fails. flags is
    /// OR-ed into the access mask as it is, and writable switches the mask to KEY_WRITE.
    /// </summary>
    public static RegistryKey OpenRegistryKey(RegistryKey key, string subkey, bool writable, RegistryHelper.Wow64AccessFlags flags)
    {
        if (key != null && GetKeyHandle(key) != IntPtr.Zero)
        {
            int flag = KeyRead;
            if (writable == true)
            {
                // KEY_WRITE
                flag = 0x20006;
            }

            IntPtr _phkResult;
            // The handle comes back as an IntPtr, which holds a pointer-sized handle value.
            int ret = RegistryHelper.RegOpenKeyEx(GetKeyHandle(key), subkey, 0, KeyQueryValue | flag | (int)flags, out _phkResult);
            if (ret == 0)
            {
                // The returned RegistryKey owns the handle, so disposing it closes it.
                return WrapRegistryKeyHandle(_phkResult, writable, true);
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads RegistryKey's private "hkey" field through reflection. DangerousGetHandle does not add
    /// a reference, so the key must stay alive and undisposed while the raw handle is in use.
    /// </summary>
    public static IntPtr GetKeyHandle(RegistryKey key0)
    {
        var type2 = typeof(Microsoft.Win32.RegistryKey);
        var fieldInfo = type2.GetField("hkey", BindingFlags.Instance | BindingFlags.NonPublic);
        var safeHandle = (SafeHandle)fieldInfo.GetValue(key0);

        var handle = safeHandle.DangerousGetHandle();
        var Handle2 = handle;
        return Handle2;
    }

    /// <summary>
    /// Builds a SafeRegistryHandle through its non-public (IntPtr, bool) constructor, then a
    /// RegistryKey through its non-public (handle, bool) constructor. When ownsHandle is true,
    /// disposing the returned key closes hKey.
    /// </summary>
    public static RegistryKey WrapRegistryKeyHandle(IntPtr hKey, bool writable, bool ownsHandle)
    {
        Type baseSafeRegistryHandleType = typeof(global::Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid)
            .Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");

        ConstructorInfo constructor = baseSafeRegistryHandleType.GetConstructor(
                  BindingFlags.NonPublic | BindingFlags.Instance,
                  null,
                  new Type[] { typeof(IntPtr), typeof(Boolean) },
                  null);
        object safeHandle = constructor.Invoke(new object[] { hKey, ownsHandle });

        Type k = typeof(RegistryKey);
        constructor = k.GetConstructor(
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            new Type[] { baseSafeRegistryHandleType, typeof(Boolean) },
            null);
        RegistryKey result = (RegistryKey)constructor.Invoke(new object[] { safeHandle, writable });

        return result;
    }
}

/// <summary>
/// Holds one FileStream reference in a public field; it does no opening, closing or other ownership
/// work.
/// </summary>
public sealed class FileHolder
{
    public System.IO.FileStream Stream;

    public FileHolder()
    {
    }
}

/// <summary>
/// Keeps a number, a text and a flag as separate fields set and read through method pairs, with no
/// checks.
/// </summary>
public sealed class StateBag
{
    private int drvind;
    private string drvname;
    private bool drvstate;

    public StateBag()
    {

    }

    public int GetNumber()
    {
        return drvind;
    }

    public void SetNumber(int value)
    {
        drvind = value;
    }

    public string GetText()
    {
        return drvname;
    }

    public void SetText(string value)
    {
        drvname = value;
    }

    public bool GetEnabled()
    {
        return drvstate;
    }

    public void SetEnabled(bool value)
    {
        drvstate = value;
    }
}

/// <summary>
/// Forwards every call to the static Provider, which must be assigned before FetchData or StoreData
/// is called. FetchData maps to Notify and StoreData to Report, and the record is passed on by
/// reference.
/// </summary>
internal sealed class NativeBridge
{
    public NativeBridge()
    {
    }

    public static IStructNotifier Provider = null;

    public static void FetchData(IntPtr hWnd, int error, ref RecordHeader record)
    {
        Provider.Notify(hWnd, error, ref record);
    }


    public static void StoreData(IntPtr hWnd, int error, ref RecordHeader record)
    {
        Provider.Report(hWnd, error, ref record);
    }
}

/// <summary>
/// Each setter raises OnPropertyChanged with the property's own name on every assignment, even when
/// the value has not changed. The names passed must match the property names, or bindings will not
/// update.
/// </summary>
public sealed class AppEntry : TotalSecurityEngine.Data.PropertyChanges
{
    private string _sAppName;
    private string _sAppPath;
    private string _sStatus;
    private bool _isAllowed;
    private string _sCompanyName;
    private bool _isSelected;
    public AppEntry()
    {
    }

    public string sAppName
    {
        get { return _sAppName; }
        set
        {
            _sAppName = value;
            OnPropertyChanged("sAppName");
        }
    }
    public string sAppPath
    {
        get { return _sAppPath; }
        set
        {
            _sAppPath = value;
            OnPropertyChanged("sAppPath");
        }
    }
    public string sStatus
    {
        get { return _sStatus; }
        set
        {
            _sStatus = value;
            OnPropertyChanged("sStatus");
        }
    }
    public bool IsAllowed
    {
        get { return _isAllowed; }
        set
        {
            _isAllowed = value;
            OnPropertyChanged("IsAllowed");
        }
    }
    public string sCompanyName
    {
        get { return _sCompanyName; }
        set
        {
            _sCompanyName = value;
            OnPropertyChanged("sCompanyName");
        }
    }
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            OnPropertyChanged("IsSelected");
        }
    }
}
