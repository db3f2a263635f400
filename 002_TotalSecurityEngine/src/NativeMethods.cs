using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TotalSecurityEngine.Base;

/// <summary>
/// Win32 functions and small wrappers used by the firewall service's helpers: process image
/// paths, window focus, WOW64 file-system redirection, shell folders, OS bitness, free disk space,
/// network paths and the ARP lookup. The Win32 functions are declared as they are; outside Windows
/// they throw DllNotFoundException or EntryPointNotFoundException, which their callers catch.
/// </summary>
public static class NativeMethods
{
    /// <summary>
    /// Registry access bits that pick the 64-bit or the 32-bit view of a key (KEY_WOW64_*).
    /// </summary>
    [Flags]
    public enum RegistryAccessFlags
    {
        KEY_WOW64_64KEY = 0x0100,
        KEY_WOW64_32KEY = 0x0200
    }

    private const int MaxPath = 260;

    [DllImport("kernel32.dll", EntryPoint = "OpenProcess", SetLastError = true)]
    public static extern IntPtr OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool CloseHandle(IntPtr handle);

    [DllImport("kernel32.dll", EntryPoint = "QueryFullProcessImageNameW", CharSet = CharSet.Unicode, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool QueryFullProcessImageName(IntPtr process, int flags, StringBuilder exeName, ref int size);

    [DllImport("psapi.dll", EntryPoint = "GetModuleFileNameExW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern uint GetModuleFileNameEx(IntPtr process, IntPtr module, StringBuilder fileName, int size);

    [DllImport("psapi.dll", EntryPoint = "GetProcessImageFileNameW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern uint GetProcessImageFileName(IntPtr process, StringBuilder imageFileName, int size);

    [DllImport("kernel32.dll", EntryPoint = "QueryDosDeviceW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern uint QueryDosDevice(string deviceName, StringBuilder targetPath, int maxLength);

    [DllImport("iphlpapi.dll", EntryPoint = "SendARP", ExactSpelling = true)]
    public static extern int SendARP(int destinationIp, int sourceIp, byte[] macAddress, ref int macAddressLength);

    [DllImport("user32.dll", EntryPoint = "IsIconic")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsIconic(IntPtr window);

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindow(IntPtr window, int showCommand);

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(IntPtr window);

    /// <summary>
    /// True for a UNC path ("\\server\share\...") or a path on a drive letter mapped to a network
    /// share (PathIsNetworkPath).
    /// </summary>
    [DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPathW", CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsNetworkPath(string path);

    [DllImport("shell32.dll", EntryPoint = "SHGetFolderPathW", CharSet = CharSet.Unicode)]
    private static extern int SHGetFolderPath(IntPtr owner, int folder, IntPtr token, uint flags, StringBuilder path);

    [DllImport("kernel32.dll", EntryPoint = "Wow64DisableWow64FsRedirection", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);

    [DllImport("kernel32.dll", EntryPoint = "Wow64RevertWow64FsRedirection", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

    // Redirection is a per-thread setting, so the value to restore is kept per thread too.
    [ThreadStatic]
    private static IntPtr redirectionOldValue;

    /// <summary>
    /// True for a 32-bit process on 64-bit Windows, the only case where system32 is redirected.
    /// </summary>
    private static bool IsWow64Process()
    {
        return Environment.OSVersion.Platform == PlatformID.Win32NT
            && Environment.Is64BitOperatingSystem
            && !Environment.Is64BitProcess;
    }

    /// <summary>
    /// Turns off WOW64 file-system redirection for the calling thread, so a 32-bit process sees the
    /// real system32 folder. Returns false, doing nothing, where there is no redirection (a 64-bit
    /// process, 32-bit Windows, or another OS).
    /// </summary>
    public static bool DisableFsRedirection()
    {
        if (!IsWow64Process())
        {
            return false;
        }
        IntPtr oldValue;
        bool disabled = Wow64DisableWow64FsRedirection(out oldValue);
        if (disabled)
        {
            redirectionOldValue = oldValue;
        }
        return disabled;
    }

    /// <summary>
    /// Turns redirection back on for the calling thread after DisableFsRedirection. Returns false,
    /// doing nothing, where there is no redirection.
    /// </summary>
    public static bool RevertFsRedirection()
    {
        if (!IsWow64Process())
        {
            return false;
        }
        bool reverted = Wow64RevertWow64FsRedirection(redirectionOldValue);
        redirectionOldValue = IntPtr.Zero;
        return reverted;
    }

    /// <summary>
    /// Path of a shell folder, as SHGetFolderPath gives it for the current user, or an empty string
    /// when the folder has no file-system path. A CSIDL that Environment.SpecialFolder also names
    /// (they share the numbers) is resolved through Environment.GetFolderPath, the others through
    /// SHGetFolderPath itself.
    /// </summary>
    public static string GetFolderPath(cEnumsAll.CSIDL folder)
    {
        if (Enum.IsDefined(typeof(Environment.SpecialFolder), (int)folder))
        {
            return Environment.GetFolderPath((Environment.SpecialFolder)folder);
        }
        StringBuilder path = new StringBuilder(MaxPath);
        // 0 is SHGFP_TYPE_CURRENT; any result but S_OK leaves no path.
        if (SHGetFolderPath(IntPtr.Zero, (int)folder, IntPtr.Zero, 0, path) != 0)
        {
            return string.Empty;
        }
        return path.ToString();
    }

    /// <summary>
    /// Bitness of the operating system, whatever the bitness of this process.
    /// </summary>
    public static cEnumsAll.OsBitness GetOsArchitecture()
    {
        return Environment.Is64BitOperatingSystem ? cEnumsAll.OsBitness.x64 : cEnumsAll.OsBitness.x86;
    }

    /// <summary>
    /// True when the drive holding the given folder has at least requiredMegabytes of space free
    /// for the current user. An empty folder means the drive of the current directory.
    /// </summary>
    public static bool HasEnoughFreeSpace(string folder, ulong requiredMegabytes)
    {
        string root = string.IsNullOrEmpty(folder)
            ? Path.GetPathRoot(Environment.CurrentDirectory)
            : Path.GetPathRoot(Path.GetFullPath(folder));
        DriveInfo drive = new DriveInfo(root);
        return (ulong)drive.AvailableFreeSpace >= requiredMegabytes * 1024ul * 1024ul;
    }

    /// <summary>
    /// True when the path, once environment variables are expanded, names an existing folder.
    /// </summary>
    public static bool IsFolderType(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }
        return Directory.Exists(Environment.ExpandEnvironmentVariables(path));
    }

    /// <summary>
    /// True when the text holds a character that may not appear in a path.
    /// </summary>
    public static bool IsInvalidChar(string path)
    {
        return path.IndexOfAny(Path.GetInvalidPathChars()) >= 0;
    }
}
