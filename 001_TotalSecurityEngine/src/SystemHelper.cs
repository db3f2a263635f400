/*
 * Gathers Windows helper routines: mapping hive names and hive kinds to registry keys and hives,
 * starting, focusing and killing processes, checking the OS version, checking free disk space,
 * creating a restore point through WMI, and reading, moving and deleting files. Some methods build
 * on others. CheckRegistryOrFileExists maps a hive name through GetRegistryHiveByName and, on
 * 64-bit systems, falls back to the 64-bit registry view or both Program Files folders.
 * GetInstallState combines registration status, managed mode and FileExistsInProgramFiles. Several
 * of the file, WMI and registry methods catch exceptions, log them through RegionCatalog.Logger
 * and return a default such as false, null or an empty string. The only instance field, ageState,
 * is written by FormatDateAge.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using static TotalSecurityEngine.Base.cEnums;
using static TotalSecurityEngine.Base.cEnumsAll;

public sealed class SystemHelper
{
    /// <summary>
    /// Show-window command passed to ShowWindow to restore a minimized window.
    /// </summary>
    private const int SwRestore = 9;

    /// <summary>
    /// Set to 0 by FormatDateAge when a date is missing, unparsable or out of range.
    /// </summary>
    private int ageState;

    /// <summary>
    /// Called before the startup items are read again; nothing in the code shows more to do.
    /// </summary>
    public void Prepare()
    {
    }

    /// <summary>
    /// Lower-cases the name before the lookup. All is used only to run KillProcess on each match;
    /// KillProcess always returns true, so All never stops early. A process that can't be killed is
    /// skipped silently.
    /// </summary>
    public void KillProcessesByName(string name)
    {
        Process[] processes = Process.GetProcessesByName(name.ToLower());
        processes.All(KillProcess);
    }

    /// <summary>
    /// Brings the first process with this name to the front, restoring it first if it is minimized,
    /// and returns true. With no match it returns false. Only the first match is used, and its
    /// MainWindowHandle is zero when it has no main window.
    /// </summary>
    public bool FocusProcessWindow(string name)
    {
        Process[] processes = Process.GetProcessesByName(name);
        if (processes.Length > 0)
        {
            Process process = processes[0];
            IntPtr handle = process.MainWindowHandle;
            if (NativeMethods.IsIconic(handle)) NativeMethods.ShowWindow(handle, SwRestore);
            NativeMethods.SetForegroundWindow(handle);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Accepts a short or full hive name in any case: "HKLM" and "hkey_local_machine" both give
    /// Registry.LocalMachine. Any other name gives null, and a null name throws on ToLower.
    /// </summary>
    public RegistryKey GetRegistryKeyByName(string name)
    {
        name = name.ToLower();
        RegistryKey key = null;

        switch (name)
        {
            case "hkcr":
                key = Registry.ClassesRoot;
                break;
            case "hkcu":
                key = Registry.CurrentUser;
                break;
            case "hklm":
                key = Registry.LocalMachine;
                break;
            case "hku":
                key = Registry.Users;
                break;
            case "hkey_classes_root":
                key = Registry.ClassesRoot;
                break;
            case "hkey_current_user":
                key = Registry.CurrentUser;
                break;
            case "hkey_local_machine":
                key = Registry.LocalMachine;
                break;
            case "hkey_users":
                key = Registry.Users;
                break;
            default:
                break;
        }

        return key;
    }

    /// <summary>
    /// Same mapping as GetRegistryKeyByName but to a RegistryHive. An unknown name falls back to
    /// LocalMachine instead of failing, so a caller can't tell a bad name from "hklm".
    /// </summary>
    public RegistryHive GetRegistryHiveByName(string name)
    {
        name = name.ToLower();
        RegistryHive hive = RegistryHive.LocalMachine;

        switch (name)
        {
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
            default:
                break;
        }

        return hive;
    }

    /// <summary>
    /// Maps the accessor's hive kind to the matching predefined key and returns null for any kind
    /// not listed.
    /// </summary>
    public RegistryKey GetRegistryKeyByRoot(RegistryAccessor.RegistryHiveKind root)
    {
        RegistryKey key = null;
        switch (root)
        {
            case RegistryAccessor.RegistryHiveKind.ClassesRoot:
                key = Registry.ClassesRoot;
                break;
            case RegistryAccessor.RegistryHiveKind.CurrentUser:
                key = Registry.CurrentUser;
                break;
            case RegistryAccessor.RegistryHiveKind.LocalMachine:
                key = Registry.LocalMachine;
                break;
            case RegistryAccessor.RegistryHiveKind.Users:
                key = Registry.Users;
                break;
            case RegistryAccessor.RegistryHiveKind.PerformanceData:
                key = Registry.PerformanceData;
                break;
            case RegistryAccessor.RegistryHiveKind.CurrentConfig:
                key = Registry.CurrentConfig;
                break;
            case RegistryAccessor.RegistryHiveKind.DynData:
                key = Registry.DynData;
                break;
            default:
                break;
        }

        return key;
    }

    /// <summary>
    /// Counterpart of GetRegistryKeyByRoot that returns a RegistryHive, with LocalMachine for any
    /// kind not listed.
    /// </summary>
    public RegistryHive GetRegistryHiveByRoot(RegistryAccessor.RegistryHiveKind root)
    {
        RegistryHive hive = RegistryHive.LocalMachine;
        switch (root)
        {
            case RegistryAccessor.RegistryHiveKind.ClassesRoot:
                hive = RegistryHive.ClassesRoot;
                break;
            case RegistryAccessor.RegistryHiveKind.CurrentUser:
                hive = RegistryHive.CurrentUser;
                break;
            case RegistryAccessor.RegistryHiveKind.LocalMachine:
                hive = RegistryHive.LocalMachine;
                break;
            case RegistryAccessor.RegistryHiveKind.Users:
                hive = RegistryHive.Users;
                break;
            case RegistryAccessor.RegistryHiveKind.PerformanceData:
                hive = RegistryHive.PerformanceData;
                break;
            case RegistryAccessor.RegistryHiveKind.CurrentConfig:
                hive = RegistryHive.CurrentConfig;
                break;
            case RegistryAccessor.RegistryHiveKind.DynData:
                hive = RegistryHive.DynData;
                break;
            default:
                break;
        }

        return hive;
    }

    public string GetPlaceholderText(string text)
    {
        string result = string.Empty;
        return result;
    }

    /// <summary>
    /// Returns the text after the first '=' on the first line that starts with "message_file_id";
    /// for example "message_file_id=42" gives "42". The key must begin the line and match case
    /// exactly. For "message_file_id=a=b" only "a" is kept. If no line matches, the result is
    /// empty, and a missing file throws from the StreamReader.
    /// </summary>
    public string ReadValueFromFile(string path)
    {
        string value = string.Empty;
        using (TextReader reader = new StreamReader(path))
        {
            string line = string.Empty;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("message_file_id"))
                {
                    string[] parts = line.Split(new[] { '=' });
                    if (parts.Length > 1)
                    {
                        value = parts[1];
                        break;
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Finds the first placeholder, either %N or {N}, and returns its digit captures ordered by
    /// position in the text. Regex.Match stops at the first match, so at most one capture comes
    /// back: "x {3} %1" gives only the capture "3".
    /// </summary>
    private Capture[] GetPlaceholderCaptures(string text)
    {
        Match match = Regex.Match(text, @"\%(\d+)|\{(\d+)\}");
        Capture[] captures = match.Groups[1].Captures.Cast<Capture>().Concat(match.Groups[2].Captures.Cast<Capture>()).OrderBy(GetCaptureIndex).ToArray();
        return captures;
    }

    /// <summary>
    /// A requiredSpace of 0 becomes 750, in the unit NativeMethods.HasEnoughFreeSpace uses. The
    /// check runs against the drive root of the install path.
    /// </summary>
    public bool CheckFreeDiskSpace(bool exitOnFailure, ulong requiredSpace)
    {
        if (requiredSpace == 0)
        {
            requiredSpace = 750;
        }
        if (!NativeMethods.HasEnoughFreeSpace(Directory.GetDirectoryRoot(RegionCatalog.GetInstallPath()), requiredSpace))
        {
            // With exitOnFailure the process ends with exit code 1 after the message, so false is
            // returned only when the flag is clear.
            if (exitOnFailure)
            {
                MessageBox.Show(string.Format(StringResources.GetString("SYSLIN_03"), requiredSpace.ToString()), RegionCatalog.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
                Environment.Exit(1);
            }
            else
            {
                MessageBox.Show(string.Format(StringResources.GetString(StringTable.GetString2(1544461119)), requiredSpace.ToString()), RegionCatalog.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only when waitForExit is true does the method block until the program ends and return its
    /// exit code; otherwise it returns 0 right after Start. hidden sets both CreateNoWindow and a
    /// hidden window style.
    /// </summary>
    public int RunProcess(string fileName, string arguments, bool waitForExit, bool useShellExecute, bool hidden)
    {
        int exitCode = 0;
        Process process = new Process();
        process.StartInfo.FileName = fileName;
        process.StartInfo.Arguments = arguments;
        process.StartInfo.UseShellExecute = useShellExecute;
        process.StartInfo.CreateNoWindow = hidden;
        if (hidden)
        {
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        }
        process.Start();
        if (waitForExit)
        {
            process.WaitForExit();
            exitCode = process.ExitCode;
        }
        return exitCode;
    }

    /// <summary>
    /// Returns everything the child writes to standard output. Redirection requires useShellExecute
    /// to be false, otherwise Start throws. ReadToEnd already waits until standard output closes,
    /// so waitForExit only adds waiting for the process to end.
    /// </summary>
    public string RunProcessAndReadOutput(string fileName, string arguments, bool waitForExit, bool useShellExecute, bool hidden)
    {
        StringBuilder output = new StringBuilder();

        Process process = new Process();
        process.StartInfo.FileName = fileName;
        process.StartInfo.Arguments = arguments;
        process.StartInfo.UseShellExecute = useShellExecute;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.Start();
        // Standard error is drained in the background, so a child that writes a lot to it can't
        // block on a full pipe while standard output is read below.
        process.BeginErrorReadLine();
        StreamReader reader = process.StandardOutput;
        output.Append(reader.ReadToEnd());
        if (waitForExit)
        {
            process.WaitForExit();
        }
        return output.ToString();
    }

    /// <summary>
    /// Creates a restore point of the given type through each SystemRestore instance, with
    /// privileges enabled on the scope before the call. Any WMI failure, such as a missing class or
    /// missing rights, is logged and swallowed.
    /// </summary>
    public void InvokeWmiMethod(RestorePointType restorePointType)
    {
        try
        {
            // SystemRestore lives in the root\default namespace, not in the default root\cimv2.
            ManagementClass restoreClass = new ManagementClass(@"\\.\root\default:SystemRestore");
            restoreClass.Get();
            restoreClass.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject parameters = restoreClass.GetMethodParameters("CreateRestorePoint");
            parameters["RestorePointType"] = ((int)restorePointType).ToString();
            parameters["Description"] = "Restore Point created by WELREBEX Firewall";
            foreach (ManagementObject instance in restoreClass.GetInstances())
            {
                instance.InvokeMethod("CreateRestorePoint", parameters, null);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Unable to create a restore point: ", ex);
        }
    }

    /// <summary>
    /// True for major version 5 or below, so version 5 counts both as legacy and as Windows 2000 or
    /// later.
    /// </summary>
    public bool IsLegacyWindows()
    {
        return Environment.OSVersion.Version.Major <= 5;
    }

    public bool IsWindows2000OrLater()
    {
        return Environment.OSVersion.Version.Major >= 5;
    }

    /// <summary>
    /// Windows 8 is NT 6.2, so 6.2 and 6.3 pass the minor check, any major above 6 passes directly,
    /// and 6.1 fails.
    /// </summary>
    public bool IsWindows8OrLater()
    {
        System.OperatingSystem os = Environment.OSVersion;
        return os.Platform == PlatformID.Win32NT && ((os.Version.Major > 6) || (os.Version.Major == 6 && os.Version.Minor >= 2));
    }

    /// <summary>
    /// Depends on the version Environment.OSVersion reports, which is 10 only when the process is
    /// manifested for it. Otherwise newer Windows reports 6.2 and this returns false.
    /// </summary>
    public bool IsWindows10OrLater()
    {
        return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10;
    }

    /// <summary>
    /// True only when the PosReady key exists and its RTMProductName value starts with
    /// "Professional". A value that isn't a string makes the cast throw.
    /// </summary>
    public bool CheckInstallRegistryValue()
    {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\WPA\PosReady");
        if (key == null)
        {
            return false;
        }
        string productName = (string)key.GetValue("RTMProductName");
        return productName != null && productName.StartsWith("Professional");
    }

    public int GetOsBuildNumber()
    {
        return Environment.OSVersion.Version.Build;
    }

    /// <summary>
    /// Checks for the engine DLL under Program Files, using the 32-bit Program Files folder on a
    /// 64-bit OS. Any failure is logged and treated as absent.
    /// </summary>
    internal bool FileExistsInProgramFiles()
    {
        try
        {
            string path = NativeMethods.GetFolderPath(CSIDL.CSIDL_PROGRAM_FILES);
            if (NativeMethods.GetOsArchitecture() == OsBitness.x64)
            {
                path = NativeMethods.GetFolderPath(CSIDL.CSIDL_PROGRAM_FILESX86);
            }
            path = Path.Combine(path, "BelveZaInc", "Antivirus", "Resource", "Engine", "Savrt.dll");
            return File.Exists(path);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: cuo - ", ex);
        }
        return false;
    }

    /// <summary>
    /// If unregistered, managed mode gives Managed and anything else gives Trial, except that
    /// strict returns EngineMissing for a non-managed install without the engine file. If
    /// registered, a missing engine file always gives EngineMissing. Otherwise strict returns
    /// Managed in managed mode and Licensed outside it, and non-strict returns Licensed.
    /// </summary>
    public InstallState GetInstallState(bool strict)
    {
        if (RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered)
        {
            if (strict)
            {
                if (RegionCatalog.IsManagedMode())
                {
                    return InstallState.Managed;
                }
                if (!FileExistsInProgramFiles())
                {
                    return InstallState.EngineMissing;
                }
                return InstallState.Trial;
            }
            if (!RegionCatalog.IsManagedMode())
            {
                return InstallState.Trial;
            }
            return InstallState.Managed;
        }
        if (strict)
        {
            if (RegionCatalog.IsManagedMode())
            {
                if (!FileExistsInProgramFiles())
                {
                    return InstallState.EngineMissing;
                }
                return InstallState.Managed;
            }
            if (!FileExistsInProgramFiles())
            {
                return InstallState.EngineMissing;
            }
            return InstallState.Licensed;
        }
        if (!FileExistsInProgramFiles())
        {
            return InstallState.EngineMissing;
        }
        return InstallState.Licensed;
    }

    /// <summary>
    /// When registered with shortcut option 1, the shortcut moves from the common Programs folder
    /// into the startup folder, or is deleted if a copy is already there. In any other state it
    /// moves back, but only if the Programs folder exists and holds no shortcut yet. Errors are
    /// logged.
    /// </summary>
    public void MoveShortcutByRegistration()
    {
        try
        {
            string folder = Path.Combine(NativeMethods.GetFolderPath(CSIDL.CSIDL_COMMON_PROGRAMS), RegionCatalog.GetProductName());
            string shortcut = Path.Combine(folder, @"BelveZa Firewall " + RegionCatalog.GetProductName() + ".lnk");
            string localShortcut = Path.Combine(Application.StartupPath, Path.GetFileName(shortcut));
            if (RegionCatalog.Registration.GetDetails().GetRegStatus() == eRegStats.Registered && RegionCatalog.Registration.GetDetails().GetShortcutOption() == 1)
            {
                if (File.Exists(shortcut))
                {
                    if (!File.Exists(localShortcut))
                    {
                        File.Move(shortcut, localShortcut);
                    }
                    else
                    {
                        File.Delete(shortcut);
                    }
                }
            }
            else if (File.Exists(localShortcut) && Directory.Exists(folder) && !File.Exists(shortcut))
            {
                File.Move(localShortcut, shortcut);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: adj - ", ex);
        }
    }

    /// <summary>
    /// Deletes each file directly in the temporary folder and leaves subfolders alone. The first
    /// file that can't be deleted throws out of ForEach, so the remaining files stay.
    /// </summary>
    public void DeleteAllFilesInFolder()
    {
        try
        {
            var files = Directory.GetFiles(RegionCatalog.GetTempFolder()).ToList();
            files.ForEach(DeleteFile);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: adk - ", ex.Message);
        }
    }

    /// <summary>
    /// Checks only for invalid path characters, not for existence. A null path throws inside, is
    /// logged, and gives false.
    /// </summary>
    public bool IsValidPath(string path)
    {
        bool valid = false;
        try
        {
            valid = path.IndexOfAny(Path.GetInvalidPathChars()) == -1;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: adn - ", ex);
        }
        return valid;
    }

    /// <summary>
    /// Reads the file with FileShare.ReadWrite, so a file another process holds open for writing
    /// can still be opened. An invalid path or any failure gives null. Combining with an empty
    /// string leaves the path unchanged.
    /// </summary>
    public byte[] ReadFileBytes(string path)
    {
        byte[] data = null;
        try
        {
            if (IsValidPath(path))
            {
                using (FileStream stream = new FileStream(Path.Combine(path, string.Empty), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: add - ", ex);
        }
        return data;
    }

    /// <summary>
    /// Joins the report's field names into one alternation pattern, as written, and replaces each
    /// match with that field's value from the same report. At any position the first name that
    /// matches wins. On any failure, including a null text, the result is empty rather than the
    /// original text.
    /// </summary>
    public string ReplaceKeywords(string text)
    {
        string result = string.Empty;
        SystemInfoReport report = null;

        try
        {
            report = new SystemInfoReport();
            Regex pattern = new Regex(string.Join("|", report.GetReportFields().Keys.ToArray<string>()));
            result = pattern.Replace(text, (match) => { return Convert.ToString(report.GetReportFields()[match.Value]); });
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: dks - ", ex);
        }
        finally
        {
            report = null;
        }
        return result;
    }

    /// <summary>
    /// When kind is 1, path is read as "HIVE\subkey", split at the first backslash; any other kind
    /// treats it as a file path. invert asks whether the item is absent rather than present.
    /// </summary>
    public bool CheckRegistryOrFileExists(string path, int kind, bool invert)
    {
        bool found = false;
        try
        {
            RegistryAccessor registry = new RegistryAccessor();
            bool negate = invert;
            if (kind == 1)
            {
                string root = path.Substring(0, path.IndexOf(@"\"));
                string subKey = path.Substring(path.IndexOf(@"\") + 1);

                if (!negate)
                {
                    found = registry.KeyExists(RegistryAccessor.ParseHive(root), subKey);
                    // On a 64-bit OS, a key missing from the default view is looked up again in
                    // the 64-bit view, so a key in either view counts as present.
                    if (!found && NativeMethods.GetOsArchitecture() == OsBitness.x64)
                    {
                        found = RegistryHelper.OpenHiveKey(RegionCatalog.Helper.GetRegistryHiveByName(root), RegistryHelper.RegistryViewKind.Registry64).OpenSubKey(subKey, false) != null ? true : false;
                    }
                }
                else
                {
                    found = !registry.KeyExists(RegistryAccessor.ParseHive(root), subKey);
                    // Absent from the default view, the key must be absent from the 64-bit one too.
                    if (found && NativeMethods.GetOsArchitecture() == OsBitness.x64)
                    {
                        found = RegistryHelper.OpenHiveKey(RegionCatalog.Helper.GetRegistryHiveByName(root), RegistryHelper.RegistryViewKind.Registry64).OpenSubKey(subKey, false) == null ? true : false;
                    }
                }
                return found;
            }

            // On a 64-bit OS, if the part before the last backslash mentions hkey_local_machine,
            // the last segment is looked for in the x86 Program Files folder and then the native
            // one. The full path is then checked with environment variables expanded. For example,
            // "HKEY_LOCAL_MACHINE\App\tool.exe" checks tool.exe in both Program Files folders
            // first.
            if (NativeMethods.GetOsArchitecture() == OsBitness.x64)
            {
                if (path.LastIndexOf(@"\") > -1)
                {
                    string prefix = path.Substring(0, path.LastIndexOf(@"\") + 1);
                    string relativePath = path.Substring(path.LastIndexOf(@"\") + 1);

                    if (prefix.ToLower().Contains("hkey_local_machine"))
                    {
                        string x86Path = Path.Combine(NativeMethods.GetFolderPath(CSIDL.CSIDL_PROGRAM_FILESX86), relativePath);
                        string nativePath = Path.Combine(NativeMethods.GetFolderPath(CSIDL.CSIDL_PROGRAM_FILES), relativePath);
                        found = FileExistenceChecker.PathExists(x86Path);
                        if (!found) { found = FileExistenceChecker.PathExists(nativePath); }
                    }
                }

                if (!found) { found = FileExistenceChecker.PathExists(Environment.ExpandEnvironmentVariables(path)); }
            }
            else
            {
                found = FileExistenceChecker.PathExists(Environment.ExpandEnvironmentVariables(path));
            }

            // For files, invert simply negates the final result.
            if (!negate) { return found; }
            return !found;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: dkv - ", ex);
        }
        // Reached only after an exception, so an error reads as false whether invert was set or
        // not.
        return false;
    }

    /// <summary>
    /// Formats how long ago a date was and returns the age in days through days, or -1 when
    /// unknown. compactFormat expects yyyyMMdd; otherwise any format DateTime.TryParse accepts is
    /// used.
    /// </summary>
    public string FormatDateAge(string date, bool compactFormat, out bool isToday, out int days)
    {
        isToday = false;
        DateTime parsed = DateTime.Now;
        int age = -1;
        days = -1;
        int limit = compactFormat ? 8 : 30;
        string text = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(date))
            {
                if (compactFormat)
                {
                    DateTimeFormatInfo format = new DateTimeFormatInfo();
                    format.ShortDatePattern = "yyyyMMdd";
                    if (DateTime.TryParseExact(date, format.ShortDatePattern, format, DateTimeStyles.AdjustToUniversal, out parsed))
                    {
                        parsed = parsed.Date;
                        // A compact date in the future is clamped to today, so it reads as age 0.
                        if (DateTime.Now.Subtract(parsed).Days < 0)
                        {
                            parsed = DateTime.Now.Date;
                        }
                        age = DateTime.Now.Subtract(parsed).Days;
                    }
                }
                else
                {
                    // A future date in the long format gives a negative age and ends up with the
                    // unknown text.
                    if (DateTime.TryParse(date, out parsed))
                    {
                        parsed = parsed.Date;
                        age = DateTime.Now.Subtract(parsed).Days;
                    }
                }
            }

            // Unparsable dates and ages over 30 days all become -1 and share the unknown text; a
            // date 45 days back gives days = -1.
            if (age < 0 || age > 30)
            {
                age = -1;
                ageState = 0;
            }

            days = age;
            // Compact format shows counts only up to 8 days and uses the unknown text for 9 to 30,
            // while the long format shows every count up to 30. Age 1 uses the singular text, and
            // age 5 the plural text with "5" filled in.
            if (age < 0)
            {
                text = StringResources.GetString(compactFormat ? "ASIGNFILTERDB_27" : "ASIGNFILTERDB_12");
            }
            else if (age == 0)
            {
                isToday = true;
                text = StringResources.GetString(compactFormat ? "ASIGNFILTERDB_28" : "ASIGNFILTERDB_13");
            }
            else if (age >= 0 && age <= limit)
            {
                if (age == 1)
                {
                    text = string.Format(StringResources.GetString(compactFormat ? "ASIGNFILTERDB_29" : "ASIGNFILTERDB_14"), age.ToString());
                }
                else
                {
                    text = string.Format(StringResources.GetString(compactFormat ? "ASIGNFILTERDB_30" : "ASIGNFILTERDB_15"), age.ToString());
                }
            }
            else if (age > limit)
            {
                text = StringResources.GetString(compactFormat ? "ASIGNFILTERDB_27" : "ASIGNFILTERDB_12");
            }
            else
            {
                if (age <= 1)
                {
                    text = string.Format(StringResources.GetString(compactFormat ? "ASIGNFILTERDB_29" : "ASIGNFILTERDB_14"), age.ToString());
                }
                else
                {
                    text = string.Format(StringResources.GetString(compactFormat ? "ASIGNFILTERDB_30" : "ASIGNFILTERDB_15"), age.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: dkw - ", ex);
        }
        return text;
    }

    /// <summary>
    /// Matches the extension case-sensitively: ".rar" and ".ice" give Rar and ".exe" gives Exe. An
    /// upper-case extension, any other extension or a missing file gives File.
    /// </summary>
    public eExtensionType GetFileExtensionType(string path)
    {
        eExtensionType type = eExtensionType.File;
        try
        {
            if (!File.Exists(path))
            {
                return type;
            }

            string extension = Path.GetExtension(path);

            if (extension == ".rar" || extension == ".ice")
            {
                type = eExtensionType.Rar;
            }
            else if (extension == ".exe")
            {
                type = eExtensionType.Exe;
            }
            else
            {
                type = eExtensionType.File;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Error: adt - ", new object[] { path });
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544461895), ex);
        }
        return type;
    }

    /// <summary>
    /// Kill errors, such as a process that already exited or needs more rights, are ignored.
    /// Returning true keeps Enumerable.All running over every process.
    /// </summary>
    private static bool KillProcess(System.Diagnostics.Process process)
    {
        try
        {
            process.Kill();
        }
        catch (Exception) { }
        return true;
    }

    /// <summary>
    /// Sort key for GetPlaceholderCaptures: the capture's position in the input text.
    /// </summary>
    private static int GetCaptureIndex(Capture capture) { return capture.Index; }

    private static void DeleteFile(string path)
    {
        File.Delete(path);
    }

    /// <summary>
    /// Mutable pair whose equality and hash code use only the first value, so pairs with equal
    /// first values and different second values are equal. A null first value throws in both
    /// methods.
    /// </summary>
    public sealed class Pair<T0, T1>
    {
        private T0 first;
        private T1 second;

        public T0 GetFirst()
        {
            return first;
        }

        public void SetFirst(T0 value)
        {
            first = value;
        }

        public T1 GetSecond()
        {
            return second;
        }

        public void SetSecond(T1 value)
        {
            second = value;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Pair<T0, T1>))
            {
                return false;
            }
            return GetFirst().Equals((obj as Pair<T0, T1>).GetFirst());
        }

        public override int GetHashCode()
        {
            return GetFirst().GetHashCode();
        }
    }

    /// <summary>The kind of system restore point asked for.</summary>
    public enum RestorePointType
    {
    }

    /// <summary>How the product is installed and licensed.</summary>
    public enum InstallState
    {
        Trial,
        Licensed,
        Managed,
        EngineMissing
    }
}
