/*
 * Turns Windows shortcut files and command-line strings into file paths, checks whether those
 * paths point at something usable, and pulls icons out of files, all through shell, kernel and
 * Shlwapi calls. ResolveShortcut loads a link through the COM interfaces declared at the end of
 * the class, then hands the target to IsAccessibleFile. IsAccessibleFile and FindExecutablePrefix
 * first normalise their input: they lower-case and trim it, strip surrounding quotes with
 * ParseCommandLine, and expand environment variables. IsAccessibleFile then runs a chain of tests
 * and accepts on the first that passes. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

public static partial class PathHelper
{
    [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern uint RegisterApplicationRestart(string pwzCommandLine, int dwFlags);

    /// <summary>
    /// Returns the length of the found path in characters, or 0 when nothing is found;
    /// TryFindInPath tests only for that zero.
    /// </summary>
    [DllImport("kernel32.dll")]
    public static extern int SearchPath(string lpPath, string lpFileName, string lpExtension, uint nBufferLength, StringBuilder lpBuffer, string lpFilePart);

    /// <summary>
    /// The drive root is marshalled as an ANSI string, whatever the CharSet of the other imports.
    /// </summary>
    [DllImport("kernel32.dll")]
    public static extern DriveType GetDriveType([MarshalAs(UnmanagedType.LPStr)] string nDrive);

    [DllImport("shell32.dll")]
    public static extern bool SHGetSpecialFolderPath(IntPtr hWnd, [Out] StringBuilder pszPath, int nFolder, bool fCreate);

    [DllImport("shell32.dll")]
    public static extern long FindExecutable(string fileName, string directory, System.Text.StringBuilder executable);

    [DllImport("shell32.dll")]
    public static extern Int32 ExtractIconEx(string lpszFile, Int32 nIconIndex, ref IntPtr phiconLarge, ref IntPtr phiconSmall, Int32 nIcons);

    [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr PathGetArgs([In] string szPath);

    [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern void PathRemoveArgs([In, Out] StringBuilder szPath);

    [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern Int32 PathParseIconLocation([In, Out] StringBuilder szPath);

    [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern void PathUnquoteSpaces([In, Out] StringBuilder szPath);

    [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool PathFileExists([In] string pszPath);

    [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool PathStripToRoot([In, Out] StringBuilder szPath);

    [DllImport(@"Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool PathRemoveFileSpec([In, Out] StringBuilder szPath);

    [DllImport("user32.dll")]
    public static extern int DestroyIcon(IntPtr hIcon);

    [DllImport("user32.dll")]
    public static extern IntPtr GetDesktopWindow();

    #region Resolve shortcuts, find executable path
    /// <summary>
    /// Loads a shortcut file and returns its target path and arguments.
    /// Returns true when the target is an accessible file.
    /// </summary>
    public static bool ResolveShortcut(string shortcutPath, out string targetPath, out string arguments)
    {
        // The link must be loaded before GetPath and GetArguments are called, because they read
        // from the loaded link; mode 0 opens the file for reading.
        ShellLinkObject link = new ShellLinkObject();
        ((IPersistFile)link).Load(shortcutPath, 0);

        // 260 characters is MAX_PATH, and GetPath writes at most Capacity characters, so longer
        // targets come back cut short.
        StringBuilder target = new StringBuilder(260);
        // Receives find data for the target; it is not read here.
        FindData data = default(FindData);
        ((IShellLink)link).GetPath(target, target.Capacity, out data, default(GetPathFlags));

        StringBuilder args = new StringBuilder(260);
        ((IShellLink)link).GetArguments(args, args.Capacity);

        targetPath = target.ToString();
        arguments = args.ToString();

        // Both out values are filled even when this returns false, so callers can still show the
        // unresolved target.
        if (IsAccessibleFile(targetPath))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// PathUnquoteSpaces removes quotes only when they enclose the whole string: "\"c:\\program
    /// files\\a.exe\"" becomes c:\program files\a.exe, while a quoted path followed by arguments is
    /// left as it is.
    /// </summary>
    private static string ParseCommandLine(string filePath)
    {
        StringBuilder command = new StringBuilder(filePath);

        PathUnquoteSpaces(command);

        return string.Copy(command.ToString());
    }
    public static bool IsAccessibleFile(string _path)
    {
        if (string.IsNullOrEmpty(_path))
            return false;

        // The normalised copy is used only for the checks, and the caller's string is never
        // changed.
        string path = _path.Trim().ToLower();
        path = ParseCommandLine(path);
        path = Environment.ExpandEnvironmentVariables(path);

        if (!PathIsValid(path))
            return false;

        // A relative path has no root, so it counts as Valid and goes on to the existence checks.
        DriveCheckResult pathType = GetPathType(path);
        if (pathType == DriveCheckResult.Invalid)
            return false;
        if (pathType == DriveCheckResult.Removable)
            return true;
        if (File.Exists(path))
            return true;
        if (PathFileExists(path))
            return true;
        // Despite its name, this is a SearchPath lookup, so a bare name such as one found in the
        // system directory is accepted here.
        if (IsShortcutFile(path))
            return true;

        return false;
    }
    /// <summary>
    /// Returns true when SearchPath finds exeName in the default search order (a null path list);
    /// the found path is discarded.
    /// </summary>
    public static bool IsShortcutFile(string exeName)
    {
        string app = "";
        return TryFindInPath(exeName, null, out app);
    }
    /// <summary>
    /// Same lookup as TryFindInPath, restricted to searchPath when it is given; the found path is
    /// dropped.
    /// </summary>
    public static bool FindInPath(string exeName, string searchPath)
    {
        string path = "";
        bool result = TryFindInPath(exeName, searchPath, out path);
        return result;
    }
    public static bool TryFindInPath(string exeName, string searchPath, out string exePath)
    {
        StringBuilder sb = new StringBuilder(260);
        // An empty searchPath becomes null, so the default search order is used rather than an
        // empty directory list.
        int length = SearchPath(!string.IsNullOrEmpty(searchPath) ? searchPath : null, exeName, null, 260, sb, null);

        if (length != 0)
        {
            exePath = sb.ToString();
            return true;
        }

        exePath = "";

        return false;
    }
    /// <summary>
    /// Example: "c:\\x\\a.exe" strips to "c:\\", and a drive type of NoRootDirectory or Unknown
    /// rejects it; when PathStripToRoot fails, as it does for relative names, the path passes as
    /// Valid.
    /// </summary>
    private static DriveCheckResult GetPathType(string path)
    {
        StringBuilder root = new StringBuilder(path);

        if (!PathStripToRoot(root))
            return DriveCheckResult.Valid;

        DriveType nDrive = GetDriveType(root.ToString());
        if ((nDrive == DriveType.NoRootDirectory) | (nDrive == DriveType.Unknown))
            return DriveCheckResult.Invalid;

        return DriveCheckResult.Valid;
    }
    /// <summary>
    /// Splits at the last backslash and checks the directory part against the invalid path
    /// characters and the file part against the invalid file-name characters. Example:
    /// "c:\\dir\\a?.exe" gives the file part "a?.exe", whose '?' makes the result false. Without a
    /// separator, the whole string is checked as a directory only.
    /// </summary>
    private static bool PathIsValid(string path)
    {
        string directory = path;
        string fileName = "";
        int indexOfDir = 0;

        if ((indexOfDir = path.LastIndexOf(Path.DirectorySeparatorChar)) >= 0)
        {
            directory = path.Substring(0, indexOfDir);

            // A trailing backslash leaves fileName empty, so only the directory part is checked.
            if (indexOfDir >= 0 && indexOfDir + 1 < path.Length)
            {
                fileName = path.Substring(indexOfDir + 1);
            }
        }

        if (directory.IndexOfAny(Path.GetInvalidPathChars()) > -1)
            return false;

        if (!String.IsNullOrEmpty(fileName))
            return fileName.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;

        return true;
    }
    /// <summary>
    /// Despite its name, fileNameNoArgs receives the argument text: "c:\\app.exe -x" yields
    /// fullPath "c:\\app.exe" and fileNameNoArgs "-x". Returns true only when the argument-free
    /// path passes IsAccessibleFile.
    /// </summary>
    public static bool SplitCommandLine(string _path, out string fullPath, out string fileNameNoArgs)
    {
        var path = string.Copy(_path.ToLower().Trim());
        StringBuilder longPath = new StringBuilder(path);
        
        fileNameNoArgs = fullPath = "";

        if (String.IsNullOrEmpty(_path))
            return false;

        // The arguments are read from a copy of the buffer before PathRemoveArgs cuts them off
        // longPath.
        fileNameNoArgs = Marshal.PtrToStringAuto(PathGetArgs(longPath.ToString()));
        PathRemoveArgs(longPath);
        fullPath = String.Copy(longPath.ToString());

        if (!String.IsNullOrEmpty(fullPath) && IsAccessibleFile(fullPath))
            return true;

        return false;
    }
    /// <summary>
    /// Grows a prefix of the normalised string one character at a time and stops at the first
    /// prefix that File.Exists accepts; the trimmed remainder becomes the argument text. Example:
    /// "c:\\tools\\run.exe /q" matches after 16 characters, and "/q" is left over. The shortest
    /// existing prefix wins, so a file "c:\\a" would match before "c:\\a b.exe".
    /// </summary>
    public static bool FindExecutablePrefix(string _path, out string fullPath, out string fileNameNoArgs)
    {
        var path = string.Copy(_path.ToLower().Trim());
                    
        int fileNameSize = 0;
        char[] parts;
        bool foundIt = false;
        fileNameNoArgs = fullPath = "";
        
        if (String.IsNullOrEmpty(path))
            return false;

        path = ParseCommandLine(path);
        path = Environment.ExpandEnvironmentVariables(path);

        StringBuilder guest = new StringBuilder(260);
        parts = path.ToCharArray();

        for (int i = 0; i < parts.Length; i++)
        {
            guest = guest.Append(parts[i]);
            fileNameSize++;

            //if the string yields an invalid path, return right now
            if (NativeMethods.IsInvalidChar(guest.ToString()))
                return false;

            if (File.Exists(guest.ToString()))
            {
                fullPath = String.Copy(guest.ToString());
                foundIt = true;
                break;
            }
        }

        if (foundIt && fileNameSize > 0)
        {
            // fileNameSize equals the matched prefix length, since it grows once per appended
            // character. The cut is made on the normalised string, which is unquoted and expanded,
            // not on the caller's original input.
            fileNameNoArgs = path.Remove(0, fileNameSize).Trim();
        }

        return foundIt;
    }
    #endregion

    /// <summary>
    /// Extracts only the first icon (index 0, count 1) and prefers its small version over the large
    /// one. Returns null when the file yields neither.
    /// </summary>
    public static Icon LoadIconFromFile(string filePath)
    {
        IntPtr hiconLarge = IntPtr.Zero, hiconSmall = IntPtr.Zero;

        var srcFile = ParseCommandLine(filePath);
        ExtractIconEx(srcFile, 0, ref hiconLarge, ref hiconSmall, 1);

        Icon myIcon = null;

        // Clone makes an Icon that does not depend on the native handle, so destroying both
        // handles afterwards leaves the returned icon valid.
        if (hiconSmall != IntPtr.Zero)
            myIcon = (Icon)System.Drawing.Icon.FromHandle(hiconSmall).Clone();
        else if (hiconLarge != IntPtr.Zero)
            myIcon = (Icon)System.Drawing.Icon.FromHandle(hiconLarge).Clone();

        DestroyIcon(hiconSmall);
        DestroyIcon(hiconLarge);

        return myIcon;
    }

    /// <summary>
    /// For COM interfaces, the members must be declared in vtable order, so their sequence here
    /// cannot be changed.
    /// </summary>
    [ComImport]
    [Guid("0000010c-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersist
    {
        [PreserveSig]
        void GetClassId(out Guid classId);
    }

    [ComImport]
    [Guid("0000010b-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersistFile : IPersist
    {
        /// <summary>
        /// COM interop does not pass inherited members through to the vtable, so IPersist's method
        /// is declared again here with new to keep its slot.
        /// </summary>
        new void GetClassId(out Guid classId);

        [PreserveSig]
        int IsDirty();

        [PreserveSig]
        void Load([In, MarshalAs(UnmanagedType.LPWStr)] string fileName, uint mode);

        [PreserveSig]
        void Save([In, MarshalAs(UnmanagedType.LPWStr)] string fileName, [In, MarshalAs(UnmanagedType.Bool)] bool remember);

        [PreserveSig]
        void SaveCompleted([In, MarshalAs(UnmanagedType.LPWStr)] string fileName);

        [PreserveSig]
        void GetCurFile([In, MarshalAs(UnmanagedType.LPWStr)] string fileName);
    }

    /// <summary>
    /// Only GetPath and GetArguments are called in this class. The other members are kept so the
    /// vtable slots line up, and all string parameters are marshalled as UTF-16.
    /// </summary>
    [ComImport]
    [Guid("000214F9-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellLink
    {
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder file, int maxPath, out FindData findData, GetPathFlags flags);
        void GetIdList(out IntPtr idList);
        void SetIdList(IntPtr idList);
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxName);
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string name);
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder dir, int maxPath);
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string dir);
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder args, int maxPath);
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string args);
        void GetHotkey(out short hotkey);
        void SetHotkey(short hotkey);
        void GetShowCommand(out int showCmd);
        void SetShowCommand(int showCmd);
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder iconPath, int maxIconPath, out int iconIndex);
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string iconPath, int iconIndex);
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string relativePath, int reserved);
        void Resolve(IntPtr hwnd, ResolveFlags flags);
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string file);
    }

    /// <summary>
    /// GetPathType only ever produces Valid or Invalid.
    /// </summary>
    private enum DriveCheckResult
    {
        Valid,
        Invalid,
        Removable
    }

    /// <summary>IShellLink.GetPath flags (SLGP_*).</summary>
    [Flags]
    internal enum GetPathFlags
    {
    }

    /// <summary>IShellLink.Resolve flags (SLR_*).</summary>
    [Flags]
    internal enum ResolveFlags
    {
    }

    /// <summary>
    /// Mirrors WIN32_FIND_DATA: each FILETIME is read as one 64-bit value, and the name fields are
    /// fixed inline buffers of 260 and 14 characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct FindData
    {
        public uint FileAttributes;
        public long CreationTime;
        public long LastAccessTime;
        public long LastWriteTime;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint Reserved0;
        public uint Reserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string AlternateFileName;
    }
}
