/*
 * Collects helpers for a file-scanning and firewall engine. They build a
 * "host|addresses|hardware-address" identity string, gather quick-scan roots, file extensions and
 * exclusion entries, and list the modules loaded by running processes. They also end processes,
 * write and upload scan logs, and turn URLs into host, root-domain and filter strings. Many
 * methods catch every exception, log it through RegionCatalog.Logger and return a fallback such as
 * an empty string, false, true or a partly filled list, so callers seldom see failures. Shared
 * state lives in RegionCatalog (pause and stop flags, the special-folder map, process and
 * connection lists, settings); the only instance state is the node-info string, which GetNodeInfo
 * fills lazily and WriteFinalLogXml reuses. GetRunningProcessModules falls back to
 * TryGetProcessPath when a module list is refused, and the URL helpers share GetRootDomain to cut
 * hosts to their last two labels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Firewall;
using TotalSecurityEngine.Settings;

public sealed class ScanUtils
{
    /// <summary>
    /// Cache behind GetNodeInfo. It stays null until a build succeeds, and an empty result is never
    /// kept, so a failed lookup is tried again on the next call instead of being remembered.
    /// </summary>
    private string nodeInfo;

    public ScanUtils()
    {

    }
    public string GetNodeInfo()
    {
        string result;
        bool hasValue = !string.IsNullOrEmpty(this.nodeInfo);
        if (!hasValue)
        {
            // Built for the local machine name; other hosts can be described by calling
            // BuildNodeInfo directly.
            this.nodeInfo = this.BuildNodeInfo(System.Environment.MachineName);
        }
        result = this.nodeInfo;
        return result;
    }
    /// <summary>
    /// Produces "host|a;b|XX-XX-XX-XX-XX-XX": the given name, every resolved address joined by ';',
    /// and the six bytes SendARP returns for the first address, as hex pairs joined by '-' in
    /// BitConverter.ToString form. A failed name lookup returns an empty string without logging;
    /// any later failure is logged and also yields an empty string.
    /// </summary>
    public string BuildNodeInfo(string hostName)
    {
        string[] parts = new string[3];
        int index;
        byte[] macAddress;
        string macText;
        string result;
        bool noTrailingSeparator;
        System.Net.IPHostEntry hostEntry;
        System.Exception error;
        try
        {
            parts[0] = hostName;
            hostEntry = null;
            try
            {
                // A resolution failure returns at once with an empty string; unlike the errors
                // caught below, it is not logged.
                hostEntry = System.Net.Dns.GetHostByName(hostName);
            }
            catch (System.Exception)
            {
                result = string.Empty;
                return result;
            }
            System.Net.IPAddress[] addresses = hostEntry.AddressList;
            index = 0;
            while (index < addresses.Length)
            {
                System.Net.IPAddress address = addresses[index];
                // parts[1] starts out null, and string.Concat treats null as empty, so two
                // addresses a and b build "a;b;" before the trailing ';' is removed below.
                parts[1] = string.Concat(parts[1], address.ToString(), ";");
                index++;
            }
            // With an empty address list parts[1] is still null here, so EndsWith throws and the
            // outer catch returns an empty string.
            noTrailingSeparator = !parts[1].EndsWith(";");
            if (!noTrailingSeparator)
            {
                parts[1] = parts[1].Substring(0, parts[1].Length - 1);
            }
            macAddress = new byte[6];
            int macLength = macAddress.Length;
            // IPAddress.Address only works for IPv4; an IPv6 first address throws and ends in the
            // outer catch with an empty result. The SendARP return value is not checked, so the
            // buffer holds whatever the call wrote, or its initial bytes if it wrote nothing.
            NativeMethods.SendARP((int)addresses[0].Address, 0, macAddress, ref macLength);
            macText = BitConverter.ToString(macAddress, 0, 6);
            parts[2] = macText;
            result = string.Join("|", parts);
        }
        catch (System.Exception ex)
        {
            error = ex;
            RegionCatalog.Logger.LogError("cUtils|getNodeInfo()|Error : {0}", error);
            result = string.Empty;
        }
        return result;
    }
    public string GetLogDirectory()
    {
        // The data folder, CommonApplicationData\<company>\<product>, created when missing, so
        // callers can write there straight away.
        string directory = RegionCatalog.GetDataFolder();
        string result;
        bool exists = Directory.Exists(directory);
        if (!exists)
        {
            Directory.CreateDirectory(directory);
        }
        result = directory;
        return result;
    }
    /// <summary>
    /// The list is passed by ref so that a null argument can be replaced by a new list the caller
    /// then sees. Roots are appended only for QuickScan; for any other category the list comes back
    /// unchanged apart from that allocation. Entries from GetCsidlPath are null when the
    /// special-folder map lacks the key.
    /// </summary>
    public void FillQuickScanPaths(ref List<string> paths, cEnums.eScanCategory category)
    {
        bool skip = !object.ReferenceEquals(paths, null);
        if (!skip)
        {
            paths = new List<string>();
        }
        skip = !object.Equals(category, cEnums.eScanCategory.QuickScan);
        if (!skip)
        {
            paths.Add(this.GetCsidlPath(cEnumsAll.CSIDL.CSIDL_PROFILE));
            paths.Add(this.GetCsidlPath(cEnumsAll.CSIDL.CSIDL_PROGRAM_FILES));
            paths.Add(Path.GetTempPath());
            // The 32-bit program-files folder is added only on a 64-bit OS, where it is a separate
            // tree from the native one.
            skip = !object.Equals(NativeMethods.GetOsArchitecture(), cEnumsAll.OsBitness.x64);
            if (!skip)
            {
                paths.Add(this.GetCsidlPath(cEnumsAll.CSIDL.CSIDL_PROGRAM_FILESX86));
            }
            Logger logger = RegionCatalog.Logger;
            string format = "Quick Scan Path : {0}";
            // The log line joins the whole list, including any entries the caller had put there
            // before this call.
            object[] args = new object[] { string.Join(",", paths.ToArray()) };
            logger.LogInfo(format, args);
        }
    }
    /// <summary>
    /// Builds a new list on every call: 22 lowercase extensions, each with its leading dot, so
    /// callers may change their copy freely. Comparisons against it must use the same lowercase
    /// dotted form.
    /// </summary>
    public List<string> GetScanExtensions()
    {
        List<string> extensions = null;
        try
        {
            extensions = new List<string>();
            {
                extensions.Add(".exe");
                extensions.Add(".dll");
                extensions.Add(".doc");
                extensions.Add(".docx");
                extensions.Add(".txt");
                extensions.Add(".xls");
                extensions.Add(".xlsx");
                extensions.Add(".pdf");
                extensions.Add(".au3");
                extensions.Add(".py");
                extensions.Add(".bat");
                extensions.Add(".xml");
                extensions.Add(".log");
                extensions.Add(".otf");
                extensions.Add(".ttf");
                extensions.Add(".zip");
                extensions.Add(".rar");
                extensions.Add(".7z");
                extensions.Add(".cab");
                extensions.Add(".msi");
                extensions.Add(".ps1");
                extensions.Add(".cmd");
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|GetScanExtensionList()|Error : {0}", ex);
        }
        List<string> result = extensions;
        return result;
    }
    /// <summary>
    /// Returns the lowercased, deduplicated full paths of the modules loaded in each process that
    /// can be read. It honours the engine's pause flag and stops early on the stop flag, returning
    /// what it has gathered so far. It returns null only when listing the processes fails, because
    /// the list is created after GetProcesses succeeds.
    /// </summary>
    public List<string> GetRunningProcessModules()
    {
        bool flag;
        List<string> modules;
        Process[] processes = null;
        modules = null;
        try
        {
            try
            {
                processes = Process.GetProcesses();
                modules = new List<string>();
                int index = 0;
                while (index < processes.Length)
                {
                    Process process = processes[index];
                    // Blocks for as long as the scan is paused, checking every 200 ms. The stop
                    // flag is read after each pause ends and before each process is handled.
                    while (RegionCatalog.IsScanPaused)
                    {
                        Thread.Sleep(200);
                    }
                    flag = RegionCatalog.IsScanStopped;
                    if (flag)
                    {
                        break;
                    }
                    try
                    {
                        try
                        {
                            foreach (ProcessModule module in process.Modules)
                            {
                                string fileName = module.FileName.ToLower();
                                // Paths are lowercased before the Contains test, so "C:\X.DLL" and
                                // "c:\x.dll" count as one entry. Contains is a linear search, so
                                // the duplicate check grows more costly as the list grows.
                                flag = modules.Contains(fileName);
                                if (!flag)
                                {
                                    modules.Add(fileName);
                                }
                            }
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                            // When the module list cannot be read, only the process image path is
                            // recorded, taken through TryGetProcessPath's fallbacks. That path is
                            // neither lowercased nor checked for duplicates.
                            string processPath = string.Empty;
                            // Reading process.Handle can itself throw for a process that cannot be
                            // opened. The empty catch below takes that exception and the process
                            // is skipped.
                            flag = !this.TryGetProcessPath(process.Handle, process, out processPath);
                            if (!flag)
                            {
                                modules.Add(processPath);
                            }
                            processPath = null;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    index++;
                }
            }
            catch (System.Exception ex)
            {
                // The format string has no placeholder, so only the fixed text plus the exception
                // is logged.
                RegionCatalog.Logger.LogError(string.Format("ScanSystemMemory()|Exception : ", new object[0]), ex);
            }
        }
        finally
        {
            flag = processes == null;
            if (!flag)
            {
                processes = null;
            }
        }
        return modules;
    }

    /// <summary>
    /// Tries three native lookups in order and stops at the first that succeeds. Each opens its own
    /// handle by process id and closes it in a finally block. The first is
    /// QueryFullProcessImageName, used only when the OS major version is 6 or higher; the second is
    /// GetModuleFileNameEx; the third is GetProcessImageFileName, whose device-form path is then
    /// mapped back to a drive letter. It returns false with an empty path when all three fail. The
    /// buffer holds 1024 characters.
    /// </summary>
    public bool TryGetProcessPath(IntPtr processHandle, Process process, out string path)
    {
        bool failed;
        StringBuilder buffer = new StringBuilder(1024);
        path = string.Empty;
        IntPtr queryHandle = IntPtr.Zero;
        IntPtr moduleHandle = IntPtr.Zero;
        IntPtr imageHandle = IntPtr.Zero;

        try
        {
            failed = System.Environment.OSVersion.Version.Major < 6;
            if (!failed)
            {
                queryHandle = NativeMethods.OpenProcess(1040u, 0, (uint)process.Id);
                failed = object.Equals(queryHandle, IntPtr.Zero);
                if (!failed)
                {
                    try
                    {
                        int capacity = buffer.Capacity;
                        // capacity goes in as the buffer size and comes back as the number of
                        // characters written, which is why it is passed by ref.
                        failed = !NativeMethods.QueryFullProcessImageName(queryHandle, 0, buffer, ref capacity);
                        if (!failed)
                        {
                            path = buffer.ToString();
                            return true;
                        }
                    }
                    finally
                    {
                        NativeMethods.CloseHandle(queryHandle);
                        queryHandle = IntPtr.Zero;
                    }
                }
            }

            moduleHandle = NativeMethods.OpenProcess(1040u, 0, (uint)process.Id);
            failed = object.Equals(moduleHandle, IntPtr.Zero);
            if (!failed)
            {
                try
                {
                    // A null module handle asks for the process's main executable; a return of 0
                    // characters means failure.
                    failed = NativeMethods.GetModuleFileNameEx(moduleHandle, IntPtr.Zero, buffer, buffer.Capacity) == 0u;
                    if (!failed)
                    {
                        path = buffer.ToString();
                        return true;
                    }
                }
                finally
                {
                    NativeMethods.CloseHandle(moduleHandle);
                    moduleHandle = IntPtr.Zero;
                }
            }

            imageHandle = NativeMethods.OpenProcess(1024u, 0, (uint)process.Id);
            failed = object.Equals(imageHandle, IntPtr.Zero);
            if (!failed)
            {
                try
                {
                    // This call returns the image path in NT device form, a volume device name
                    // followed by the folder path, rather than with a drive letter.
                    failed = NativeMethods.GetProcessImageFileName(imageHandle, buffer, buffer.Capacity) == 0u;
                    if (!failed)
                    {
                        string devicePath = buffer.ToString();
                        Path.GetPathRoot(devicePath);
                        string[] drives = System.Environment.GetLogicalDrives();

                        // Each drive such as "C:\" is trimmed to "C:" and passed to
                        // QueryDosDevice, which writes that drive's device target into the shared
                        // buffer. When the saved device path starts with that target, the prefix
                        // is replaced by the drive letter. For example,
                        // "\Device\HarddiskVolume3\app\x.exe" with C: mapped to
                        // "\Device\HarddiskVolume3" becomes "C:\app\x.exe".
                        for (int index = 0; index < drives.Length; index++)
                        {
                            string drive = drives[index];
                            failed = NativeMethods.QueryDosDevice(drive.TrimEnd(new char[] { '\\' }), buffer, buffer.Capacity) == 0u;
                            if (!failed)
                            {
                                failed = !devicePath.StartsWith(buffer.ToString());
                                if (!failed)
                                {
                                    // buffer.Length is the length of the matched device prefix,
                                    // because QueryDosDevice has just overwritten the buffer.
                                    devicePath = devicePath.Remove(0, buffer.Length);
                                    path = drive.TrimEnd(new char[] { '\\' }) + devicePath;
                                    return true;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    buffer = null;
                    NativeMethods.CloseHandle(imageHandle);
                    imageHandle = IntPtr.Zero;
                }
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cScanningEngine|GetExecutablePath", ex);
        }
        finally
        {
            buffer = null;
        }
        return false;
    }

    /// <summary>
    /// Writes a combined report to logFilePath, replacing any existing file. The root &lt;info&gt;
    /// holds LangStrings, a &lt;loginfo&gt; block built from the latest scan record and system
    /// facts, and &lt;companyinfo&gt;, followed by one &lt;log&gt; element per entry in
    /// scanSettings with that entry's own XML file embedded. It returns true only after the writer
    /// has been closed. Any exception, such as an unreadable entry log or a missing scan record, is
    /// logged and makes it return false.
    /// </summary>
    public bool WriteFinalLogXml(ref List<cLastScanSettings> scanSettings, string logFilePath)
    {
        XmlTextWriter writer;
        bool isNull;
        cLastScanSettings settings;
        XmlDocument logDocument;
        ScanRecord scanStatistics;
        IEnumerator<XmlNode> nodeEnumerator;
        bool result = false;
        XmlNode node;
        Exception error;
        int count;

        try
        {
            // The cached identity string is reused; it is built here if it has not been built yet.
            string systemInfo = this.GetNodeInfo();
            string signature = string.Empty;

            writer = new XmlTextWriter(logFilePath, Encoding.UTF8);
            // The argument true writes standalone="yes" into the XML declaration.
            writer.WriteStartDocument(true);
            // Adds a stylesheet processing instruction with a fixed local path, so a viewer that
            // honours it can render the report.
            writer.WriteProcessingInstruction("xml-stylesheet", string.Concat("type='text/xsl' href='", "D:\\Projects\\totalsecurity\\TotalSecurity\\mclog.xsl", "'"));
            writer.WriteStartElement("info");
            writer.WriteStartElement("LangStrings");
            {
                writer.WriteElementString("string20", string.Empty);
            }
            writer.WriteEndElement();
            // A null record would throw at the first field read below, and the catch would turn
            // that into a false return.
            scanStatistics = RegionCatalog.ScanHistory.GetLatestScanRecord();
            writer.WriteStartElement("loginfo");
            {
                writer.WriteElementString("date", DateTime.Now.ToString());
                // signature is always empty here, and istrial and scantype are written as the
                // fixed strings shown.
                writer.WriteElementString("key", signature);
                writer.WriteElementString("istrial", "Yes");
                writer.WriteElementString("system", systemInfo);
                writer.WriteElementString("scantype", "Quick");
                // Combines the full OS name, "64" or "32" chosen from the OS bitness, and the
                // Environment version string into a single text element.
                writer.WriteElementString("os", string.Format("{0} {1} Bit, Version : {2}", OS_Info.GetFullOSName(), NativeMethods.GetOsArchitecture() == cEnumsAll.OsBitness.x64 ? "64" : "32", System.Environment.OSVersion.VersionString));
                writer.WriteElementString("time", scanStatistics.sTimeElapsed);
                count = scanStatistics.nTotalFileScanned;
                writer.WriteElementString("objectscanned", count.ToString());
                count = scanStatistics.nFoundItem;
                writer.WriteElementString("objectfound", count.ToString());
                writer.WriteElementString("cultureinfo", CultureInfo.CurrentCulture.EnglishName);
                writer.WriteElementString("version", "1.1");
            }
            writer.WriteEndElement();
            writer.WriteStartElement("companyinfo");
            {
                writer.WriteElementString("productname", RegionCatalog.ProductName);
                writer.WriteElementString("copyright", RegionCatalog.GetCopyright());
            }
            writer.WriteEndElement();
            // Entries are written in list order. The list is passed by ref but is never replaced
            // or changed here.
            using (List<cLastScanSettings>.Enumerator enumerator = scanSettings.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    settings = enumerator.Current;
                    logDocument = new XmlDocument();
                    // Each entry's LogPath must point to a well-formed XML file; a load failure
                    // ends the whole report with false.
                    logDocument.Load(settings.LogPath);
                    nodeEnumerator = logDocument.GetElementsByTagName("C").Cast<XmlNode>().GetEnumerator();
                    try
                    {
                        while (nodeEnumerator.MoveNext())
                        {
                            node = nodeEnumerator.Current;
                            try
                            {
                                // Each "C" element's markup is read and written back through
                                // InnerXml. Exceptions from the setter are swallowed, so one
                                // element that fails leaves the others to be processed.
                                node.InnerXml = node.InnerXml;
                            }
                            catch (Exception ex)
                            {
                                error = ex;
                            }
                        }
                    }
                    finally
                    {
                        isNull = object.ReferenceEquals(nodeEnumerator, null);
                        if (!isNull)
                        {
                            nodeEnumerator.Dispose();
                        }
                    }
                    // Only the root element's outer XML is taken, so the source file's XML
                    // declaration is dropped before embedding; a second declaration would make the
                    // combined file ill-formed.
                    string logXml = logDocument.DocumentElement.OuterXml;
                    logDocument = null;
                    writer.WriteStartElement("log");
                    string scanDate = settings.ScanDate.ToString();
                    writer.WriteAttributeString("logdate", scanDate);
                    count = settings.SecFileCount;
                    writer.WriteAttributeString("objectscanned", count.ToString());
                    string timeTaken = settings.TimeTaken;
                    writer.WriteAttributeString("timeelapsed", timeTaken);
                    // WriteRaw inserts the text without escaping, so the source log's markup
                    // becomes real child elements of <log> and not text.
                    writer.WriteRaw(logXml);
                    writer.WriteEndElement();
                }
            }
            // Closes the <info> root; every element opened above has been closed by this point.
            writer.WriteEndElement();
            writer.Close();
            writer = null;
            result = true;
        }
        catch (System.Exception ex)
        {
            error = ex;
            RegionCatalog.Logger.LogError("cUtils|GenerateFinalLogXML()|Error : {0}", error);
        }
        return result;
    }
    /// <summary>
    /// The name must come without an extension, as GetProcessesByName expects, and is lowercased
    /// first. All is used only to visit each match: the lambda always returns true, so iteration
    /// never stops early, and a failed Kill is ignored. A null name throws to the caller, since
    /// nothing here catches it.
    /// </summary>
    public static void KillProcessesByName(string processName)
    {
        Process[] processes = Process.GetProcessesByName(processName.ToLower());
        processes.All((Process process) =>
        {
            try
            {
                process.Kill();
            }
            catch (Exception)
            {
            }
            return true;
        });
    }
    /// <summary>
    /// Ends the running processes whose name equals the item's file name without its last
    /// extension, unless the name matches the protected-process pattern. For example "C:\t\bad.exe"
    /// gives "bad" and "a.b.exe" gives "a.b". A path with no backslash makes LastIndexOf return -1,
    /// so Substring starts at 0 and the whole string is used.
    /// </summary>
    public static void KillProcessForItem(cInfectedItemData item)
    {
        try
        {
            bool flag;
            string fileName;
            Process process;
            int index;
            string processName;
            // The pattern is case-insensitive and unanchored, so it matches anywhere in the name:
            // "xcmd.exe" contains "cmd.exe" and is therefore spared as well.
            Regex protectedProcesses = new Regex("(?i)cmd\\.exe|conhost\\.exe|csrss\\.exe|dwm\\.exe|lsass\\.exe|explorer\\.exe|lsm\\.exe|unsecapp\\.exe|WmiPrvSE\\.exe|wininit\\.exe|winlogon\\.exe|services\\.exe|smss\\.exe|svchost\\.exe|teamviewer\\.exe|tv_w32\\.exe|tv_x64\\.exe|TeamViewer_Desktop\\.exe|teamviewer_service\\.exe|g2ax_service\\.exe|g2ax_user_customer\\.exe|g2ax_host\\.exe|g2aprocessfactory\\.exe|lsrvnt\\.exe|techware\\.exe|TWHost\\.exe|TWServ\\.exe|ShowMyPC\\.exe|scremote\\.exe|aeroadmin\\.exe|showmypcssh\\.exe");
            fileName = item.FilePath.Substring(item.FilePath.LastIndexOf("\\") + 1);
            processName = fileName;
            flag = fileName.LastIndexOf(".") == -1;
            if (!flag)
            {
                processName = fileName.Substring(0, fileName.LastIndexOf("."));
            }
            Process[] processes = Process.GetProcessesByName(processName);
            index = 0;
            while (index < processes.Length)
            {
                process = processes[index];
                try
                {
                    // Process.ProcessName carries no extension, so ".exe" is appended to fit the
                    // pattern.
                    flag = protectedProcesses.IsMatch(string.Format("{0}.exe", process.ProcessName));
                    if (!flag)
                    {
                        // Kill follows CloseMainWindow straight away without waiting for the
                        // window to close. The 200 ms sleeps give the ended process time to go
                        // before the next one is handled.
                        process.CloseMainWindow();
                        process.Kill();
                        Thread.Sleep(200);
                        process.Dispose();
                        Thread.Sleep(200);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure on one process is logged and the loop goes on to the next.
                    RegionCatalog.Logger.LogError(string.Format("cUtils|KillProcessSystemItem()|:{0}| exception : ", processName), ex);
                }
                index++;
            }
            protectedProcesses = null;
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|KillProcessSystemItem()|Error : {0}", ex);
        }
    }
    /// <summary>
    /// Major version 5 counts as legacy here and also as XP-or-later in IsXpOrLater; the two tests
    /// overlap only at 5.
    /// </summary>
    public static bool IsLegacyWindows()
    {
        bool result = System.Environment.OSVersion.Version.Major <= 5;
        return result;
    }
    public static bool IsXpOrLater()
    {
        bool result = System.Environment.OSVersion.Version.Major >= 5;
        return result;
    }
    /// <summary>
    /// Looks up RegionCatalog.SpecialFolders by the enum member's name, so CSIDL_PROFILE matches
    /// the key "CSIDL_PROFILE" exactly, case included. It returns the first matching value, or null
    /// when no key matches.
    /// </summary>
    public string GetCsidlPath(cEnumsAll.CSIDL folder)
    {
        string path = (from q in RegionCatalog.SpecialFolders
                       where q.Key == folder.ToString()
                       select q).Select<KeyValuePair<string, string>, string>((KeyValuePair<string, string> q) => q.Value).FirstOrDefault<string>();
        return path;
    }
    /// <summary>
    /// The operator chain ~-~-~c equals -(c + 3), so each character c becomes 65533 - c (as a char):
    /// applied twice it gives the text back.
    /// </summary>
    public string ShiftCharacters(string text)
    {
        StringBuilder builder = new StringBuilder(1024);
        char[] characters = text.ToCharArray();
        for (int index = 0; index < characters.Length; index++)
        {
            builder.Append((char)~-~-~characters[index]);
        }
        string result = builder.ToString();
        return result;
    }
    /// <summary>
    /// Cuts the running assembly's full path at its last backslash, which gives the folder with no
    /// trailing separator.
    /// </summary>
    public static string GetAppDirectory()
    {
        string location = Assembly.GetExecutingAssembly().Location;
        location = location.Substring(0, location.LastIndexOf("\\"));
        string result = location;
        return result;
    }
    /// <summary>
    /// Creates the list if it is null, then appends the lowercase names of the accounts WMI reports
    /// for the local machine's domain. After those come the data folder, the application folder,
    /// the NetHood special folder and "&lt;system drive&gt;\system volume information". Existing
    /// entries are kept and nothing is deduplicated. An exception stops the appending, leaves the
    /// entries added so far in place and is logged.
    /// </summary>
    public void FillClientExclusionList2(ref List<string> exclusions)
    {
        try
        {
            bool skip = !object.ReferenceEquals(exclusions, null);
            if (!skip)
            {
                exclusions = new List<string>();
            }
            ManagementScope scope;
            ManagementObjectSearcher searcher;
            SelectQuery query;
            string machineName = System.Environment.MachineName;
            {
                // The WQL condition puts the machine name in quotes, which restricts the query to
                // accounts held locally on this machine.
                query = new SelectQuery("Win32_UserAccount", string.Format("domain='{0}'", machineName));
                // Connects to the local machine's root\cimv2 namespace, where the
                // Win32_UserAccount class lives.
                scope = new ManagementScope("\\\\.\\root\\cimv2");
                scope.Connect();
                searcher = new ManagementObjectSearcher(scope, query);
                ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ManagementObject account = (ManagementObject)enumerator.Current;
                        {
                            exclusions.Add(account["Name"].ToString().ToLower());
                        }
                    }
                }
                finally
                {
                    skip = object.ReferenceEquals(enumerator, null);
                    if (!skip)
                    {
                        enumerator.Dispose();
                    }
                }
                // GetLogDirectory also creates the data folder when it is missing, so this line
                // has that side effect.
                exclusions.Add(this.GetLogDirectory().ToLower());
                exclusions.Add(ScanUtils.GetAppDirectory().ToLower());
                // A missing NetHood entry makes GetCsidlPath return null; ToLower then throws, and
                // the system-volume entry below is never added.
                exclusions.Add(this.GetCsidlPath(cEnumsAll.CSIDL.CSIDL_NETHOOD).ToLower());
                // For example, a system drive of "C:" gives "c:\system volume information".
                exclusions.Add(string.Format("{0}\\{1}", Environment.GetEnvironmentVariable("systemdrive"), "system volume information").ToLower());
            }
            searcher.Dispose();
            scope = null;
            query = null;
            searcher = null;
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|FillClientExclusionList()|Error : {0}", ex);
        }
    }
    /// <summary>
    /// Returns false for paths that are missing, cannot be reached or are invalid, because
    /// GetAttributes throws in those cases and the catch maps that to false.
    /// </summary>
    public bool IsDirectory(string path)
    {
        bool result;
        try
        {
            result = ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory);
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Performs a case-insensitive substring test for "windows\system32\".
    /// "C:\Windows\System32\drivers\x.sys" returns true, but "C:\Windows\System32" with no trailing
    /// backslash returns false. A null path throws inside the try and is logged, then false is
    /// returned.
    /// </summary>
    public bool RequiresFsRedirection(string path)
    {
        bool result;
        try
        {
            string text = path.ToLower();
            if (text.IndexOf("windows\\system32\\") > -1)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("cUtils|CheckIfFsRedirectionIsRequired", exception);
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Only full hive names are recognised, in any letter case. Anything else, including short
    /// forms such as "HKLM", falls back to Registry.Users. A null name throws to the caller.
    /// </summary>
    public static RegistryKey GetRegistryRootKey(string hiveName)
    {
        hiveName = hiveName.ToLower();
        RegistryKey rootKey;
        switch (hiveName)
        {
            case "hkey_classes_root":
                rootKey = Registry.ClassesRoot;
                break;
            case "hkey_current_user":
                rootKey = Registry.CurrentUser;
                break;
            case "hkey_local_machine":
                rootKey = Registry.LocalMachine;
                break;
            case "hkey_current_config":
                rootKey = Registry.CurrentConfig;
                break;
            case "hkey_users":
                rootKey = Registry.Users;
                break;
            default:
                rootKey = Registry.Users;
                break;
        }
        return rootKey;
    }
    /// <summary>
    /// Keeps the directory, drops everything after the first space in the file-name part and
    /// lowercases the result. For example "C:\Dir\svc.exe -k x" becomes "c:\dir\svc.exe". On
    /// failure the logged error leaves the result as an empty string.
    /// </summary>
    public string GetServiceName(string servicePath)
    {
        string directory;
        string result = string.Empty;
        char[] separators;
        string name, serviceName;
        try
        {
            string fileName = Path.GetFileName(servicePath);
            separators = new char[1] { ' ' };
            name = fileName.Split(separators)[0];
            directory = Path.GetDirectoryName(servicePath);
            result = Path.Combine(directory, name);
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|GetServiceName", ex);
        }
        serviceName = result.ToLower();
        return serviceName;
    }
    /// <summary>
    /// Order-preserving, case-sensitive union: process names first, then each service's ImagePath. Null
    /// inputs throw into the catch and return the names gathered so far.
    /// </summary>
    public List<string> MergeProcessAndServiceNames(List<InstalledService> services, List<string> processNames)
    {
        List<string> result;
        List<string> names = null;
        try
        {
            names = new List<string>();
            bool isEmpty = processNames.Count() <= 0;
            if (!isEmpty)
            {
                processNames.ForEach((string q) =>
                {
                    bool contains = names.Contains(q);
                    if (!contains)
                    {
                        names.Add(q);
                    }
                });
            }
            isEmpty = services.Count() <= 0;
            if (!isEmpty)
            {
                services.ForEach((InstalledService q) =>
                {
                    // ImagePath is compared and added as it is, so a null ImagePath also goes in,
                    // but only once.
                    bool contains = names.Contains(q.ImagePath);
                    if (!contains)
                    {
                        names.Add(q.ImagePath);
                    }
                });
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|MergeProcessNService", ex);
        }
        result = names;
        return result;
    }
    /// <summary>
    /// Serialises the result to a temporary XML file with a stylesheet, uploads it to the service's
    /// "api/Files" endpoint, deletes the file, then sets the "slts" DWORD to 1. Any exception skips
    /// the rest of the steps and is logged, so the temporary file can remain and the flag is left
    /// unset.
    /// </summary>
    public void UploadScanLog(ScanResultData scanResult)
    {
        ServiceClient client = null;
        try
        {
            try
            {
                string format = "{0}\\{1}.xml";
                string directory = RegionCatalog.GetTempFolder();
                string filePath;
                Guid fileId = Guid.NewGuid();
                // The GUID without dashes gives a 32-hex-digit file name, so parallel uploads do
                // not collide in the temp folder.
                filePath = string.Format(format, directory, fileId.ToString().Replace("-", string.Empty));
                RegionCatalog.Serializer.SaveObjectWithStylesheet<ScanResultData>(scanResult, filePath, RegionCatalog.GetScanLogStylesheet());
                client = new ServiceClient();
                UpdateResult uploadResult;
                // uploadResult is never examined; the steps below run whenever the call returns
                // without throwing.
                client.UploadFileAsText(RegionCatalog.GetServiceUrl() + "api/Files", filePath, out uploadResult);
                FileExistenceChecker.DeleteFile(filePath);
                RegionCatalog.SetRegistryValue<int>("slts", 1, RegistryValueKind.DWord);
            }
            catch (System.Exception ex)
            {
                RegionCatalog.Logger.LogError("cUtils|UploadScanLog|", ex);
            }
        }
        finally
        {
            client = null;
        }
    }
    /// <summary>
    /// Scales by powers of two: 2^60 for EB, 2^50 PB, 2^40 TB, 2^30 GB and 2^20 MB. Each branch
    /// first shifts away all but one unit of 1024 and then divides by 1024 as a double, with at
    /// most two decimals. For example 1610612736 &gt;&gt; 20 = 1536, and 1536 / 1024 gives "1.5
    /// GB". Values from 1024 up to just under 1 MB are divided directly, so 1536 gives "1.5 KB" and
    /// 2048 gives "2 KB". Anything below 1024, negatives included, prints as a whole number of
    /// Bytes.
    /// </summary>
    internal string FormatBytes(long bytes)
    {
        string result;
        try
        {
            if (bytes >= 1152921504606846976L)
            {
                result = string.Concat(((double)(bytes >> 50) / 1024).ToString("0.## EB"));
            }
            else if (bytes >= 1125899906842624L)
            {
                result = string.Concat(((double)(bytes >> 40) / 1024).ToString("0.## PB"));
            }
            else if (bytes >= 1099511627776L)
            {
                result = string.Concat(((double)(bytes >> 30) / 1024).ToString("0.## TB"));
            }
            else if (bytes >= 1073741824L)
            {
                result = string.Concat(((double)(bytes >> 20) / 1024).ToString("0.## GB"));
            }
            else if (bytes >= 1048576L)
            {
                result = string.Concat(((double)(bytes >> 10) / 1024).ToString("0.## MB"));
            }
            else if (bytes < 1024L)
            {
                result = bytes.ToString("0 Bytes");
            }
            else
            {
                result = string.Concat(((double)bytes / 1024).ToString("0.##"), " KB");
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|FormatBytes|", ex);
            result = bytes.ToString("0 Bytes");
        }
        return result;
    }
    /// <summary>
    /// Defaults to allowing the process. It returns a stored decision only when both lists exist, a
    /// connection matches the session, its file exists and a details entry matches the file name;
    /// only then is processPath set.
    /// </summary>
    public bool IsProcessAllowedForBlock(ulong sessionId, ref string processPath)
    {
        bool skip, isAllowed;
        string path;
        ScanOffsets connection;
        TotalSecurityEngine.Firewall.cProcessDetails details;

        isAllowed = true;
        try
        {
            skip = object.ReferenceEquals(RegionCatalog.ProcessList, null) || RegionCatalog.ProcessList.Count <= 0;
            if (!skip)
            {
                skip = object.ReferenceEquals(RegionCatalog.ActiveConnections, null) || RegionCatalog.ActiveConnections.Count<ScanOffsets>() <= 0;
                if (!skip)
                {
                    // The first connection whose GetLargeOffset equals sessionId is used; a
                    // session with no connection falls through to the default allow.
                    connection = RegionCatalog.ActiveConnections.FirstOrDefault<ScanOffsets>((ScanOffsets q) => q.GetLargeOffset() == sessionId);
                    skip = !object.ReferenceEquals(connection, null);
                    if (!skip)
                    {
                        return isAllowed;
                    }
                    // GetSmallOffset of the matched connection is passed to
                    // FirewallApi.GetProcessName to get a path for the stored decision.
                    path = FirewallApi.GetProcessName(connection.GetSmallOffset());
                    skip = string.IsNullOrEmpty(path);
                    if (!skip)
                    {
                        string applicationPath = this.GetOriginalFileName(path);
                        skip = string.IsNullOrEmpty(applicationPath);
                        if (!skip)
                        {
                            List<TotalSecurityEngine.Firewall.cProcessDetails> processDetails = RegionCatalog.ProcessList;
                            // Matching is exact and case-sensitive on the file name only, so two
                            // executables with the same name in different folders share one
                            // decision.
                            details = processDetails.FirstOrDefault<TotalSecurityEngine.Firewall.cProcessDetails>((TotalSecurityEngine.Firewall.cProcessDetails q) => q.sProcessName == applicationPath);
                            skip = !object.ReferenceEquals(details, null);
                            if (!skip)
                            {
                                return isAllowed;
                            }
                            isAllowed = details.IsAllowed;
                            processPath = path;
                            details = null;
                        }
                    }
                    path = string.Empty;
                    connection = null;
                }
            }
        }
        catch (System.Exception exception)
        {
            RegionCatalog.Logger.LogError("cUtils|IsProcessAllowForBlock(ulong nSessionID, ref bool isApplication)", exception);
        }
        return isAllowed;
    }
    /// <summary>
    /// Returns only the name part of a path that exists as a file. A missing file, a folder, or an
    /// invalid or null path gives an empty string.
    /// </summary>
    public string GetOriginalFileName(string path)
    {
        string fileName = string.Empty;
        try
        {
            if (File.Exists(path))
            {
                fileName = Path.GetFileName(path);
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|sGetFileOrginalName", ex);
        }
        return fileName;
    }
    public string GetDomainNameFilter(string url, bool useRootDomain)
    {
        bool flag;
        string domain = string.Empty;
        Uri uri;
        string result;
        try
        {
            flag = string.IsNullOrEmpty(url);
            if (!flag)
            {
                // The test looks for the substring anywhere, so "a.b/http" is treated as absolute,
                // fails to parse, and comes back unchanged from the catch.
                flag = (url.Contains("https") || url.Contains("http") ? false : !url.Contains("ftp"));
                if (!flag)
                {
                    uri = new Uri(url);
                    domain = uri.Host.Replace("www.", string.Empty);
                    flag = !useRootDomain;
                    if (!flag)
                    {
                        System.Net.IPAddress address;
                        flag = System.Net.IPAddress.TryParse(uri.Host.Replace("www.", string.Empty), out address);
                        if (!flag)
                        {
                            domain = this.GetRootDomain(domain);
                        }
                    }
                    uri = null;
                }
                else
                {
                    uri = new Uri(string.Concat("http://", url));
                    domain = uri.Host.Replace("www.", string.Empty);
                    flag = !useRootDomain;
                    if (!flag)
                    {
                        System.Net.IPAddress address;
                        flag = System.Net.IPAddress.TryParse(uri.Host.Replace("www.", string.Empty), out address);
                        if (!flag)
                        {
                            domain = this.GetRootDomain(domain);
                        }
                    }
                    uri = null;
                }
            }
        }
        catch (System.Exception ex)
        {
            domain = url;
            RegionCatalog.Logger.LogError("cUtils|GetDomainNameFilter", ex);
        }
        result = domain;
        return result;
    }
    public string GetDomainName(string url)
    {
        Uri uri;
        string domain = string.Empty;
        bool flag;
        try
        {
            flag = string.IsNullOrEmpty(url);
            if (!flag)
            {
                flag = (url.Contains("https") || url.Contains("http") ? false : !url.Contains("ftp"));
                if (!flag)
                {
                    uri = new Uri(url);
                    domain = uri.Host.Replace("www.", string.Empty);
                    uri = null;
                }
                else
                {
                    uri = new Uri(string.Concat("http://", url));
                    domain = uri.Host.Replace("www.", string.Empty);
                    uri = null;
                }
            }
        }
        catch (System.Exception ex)
        {
            domain = url;
            RegionCatalog.Logger.LogError("cUtils|GetDomainNameFilter", ex);
        }
        string result = domain;
        return result;
    }
    /// <summary>
    /// Keeps the last two dot-separated labels, so "a.b.c.d" gives "c.d"; a host with two labels or
    /// fewer is returned as it is.
    /// </summary>
    private string GetRootDomain(string host)
    {
        string text = host;
        string[] labels;
        string result;
        char[] separators = new char[1] { '.' };
        labels = text.Split(separators);
        bool isShort = labels.Length <= 2;
        if (!isShort)
        {
            result = string.Concat(labels[labels.Length - 2], ".", labels[labels.Length - 1]);
        }
        else
        {
            result = host;
        }
        return result;
    }
    public string GetFirewallDomainFilter(string url)
    {
        Uri uri;
        bool flag;
        string filter = string.Empty;
        string result;
        try
        {
            flag = string.IsNullOrEmpty(url);
            if (!flag)
            {
                flag = !url.Contains("https") && !url.Contains("http");
                if (!flag)
                {
                    uri = new Uri(url);
                    filter = string.Format("{0}{1}", uri.Host.Replace("www.", string.Empty), uri.AbsolutePath);
                    System.Net.IPAddress address;
                    flag = System.Net.IPAddress.TryParse(uri.Host.Replace("www.", string.Empty), out address);
                    if (!flag)
                    {
                        filter = string.Format("{0}{1}", this.GetRootDomain(uri.Host.Replace("www.", string.Empty)), uri.AbsolutePath);
                    }
                    uri = null;
                }
                else
                {
                    uri = new Uri(string.Concat("http://", url));
                    filter = string.Format("{0}{1}", uri.Host.Replace("www.", string.Empty), uri.AbsolutePath);
                    System.Net.IPAddress address;
                    flag = System.Net.IPAddress.TryParse(uri.Host.Replace("www.", string.Empty), out address);
                    if (!flag)
                    {
                        filter = string.Format("{0}{1}", this.GetRootDomain(uri.Host.Replace("www.", string.Empty)), uri.AbsolutePath);
                    }
                    uri = null;
                }
            }
        }
        catch (System.Exception ex)
        {
            filter = url;
            RegionCatalog.Logger.LogError("cUtils|GetFirewallDomainNameFilter", ex);
        }
        result = filter;
        return result;
    }
    public string GetHostName(string url)
    {
        Uri uri;
        string host = string.Empty;
        bool flag;
        try
        {
            flag = string.IsNullOrEmpty(url);
            if (!flag)
            {
                flag = !url.Contains("https") && !url.Contains("http");
                if (!flag)
                {
                    uri = new Uri(url);
                    host = uri.Host.Replace("www.", string.Empty);
                    uri = null;
                }
                else
                {
                    uri = new Uri(string.Concat("http://", url));
                    host = uri.Host.Replace("www.", string.Empty);
                    uri = null;
                }
            }
        }
        catch (System.Exception ex)
        {
            host = url;
            RegionCatalog.Logger.LogError("cUtils|GetDomainNameFilter", ex);
        }
        string result = host;
        return result;
    }
    public string GetFilterWhiteList(string url)
    {
        string filter = string.Empty;
        try
        {
            filter = url.Replace("http://www.", "@@||").Replace("https://www.", "@@||").Replace("http://", "@@||").Replace("https://", "@@||");
            filter = this.TrimToPath(filter);
        }
        catch (System.Exception ex)
        {
            filter = url;
            RegionCatalog.Logger.LogError("cUtils|GetFilterWhiteList", ex);
        }
        string result = filter;
        return result;
    }
    /// <summary>
    /// Returns the text before the last '/', without the slash itself, so "@@||a.b/" gives
    /// "@@||a.b". Text with no '/' gives an empty string, not the input.
    /// </summary>
    public string TrimToPath(string text)
    {
        string trimmed = string.Empty;
        int slashIndex;
        string result;
        try
        {
            slashIndex = text.LastIndexOf("/");
            bool found = slashIndex >= 0;
            if (found)
            {
                trimmed = text.Substring(0, slashIndex);
            }
        }
        catch (System.Exception ex)
        {
            trimmed = text;
            RegionCatalog.Logger.LogError("cUtils|GetFilterWhiteList", ex);
        }
        result = trimmed;
        return result;
    }
    public bool IsValidIp(string address)
    {
        bool isValid = false;
        Regex pattern;
        bool result;
        try
        {
            pattern = new Regex("^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            bool hasValue = !string.IsNullOrEmpty(address);
            if (!hasValue)
            {
                isValid = false;
            }
            else
            {
                isValid = pattern.IsMatch(address, 0);
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|IsValidIP|", ex);
        }
        result = isValid;
        return result;
    }
    /// <summary>
    /// Walks the WMI chain from disk drive to partition to logical disk, then queries
    /// Win32_LogicalDisk again by name to read its DeviceID. It reports true when that DeviceID
    /// equals the given drive, ignoring case, and the physical disk's MediaType contains "external"
    /// or its InterfaceType contains "usb". Any WMI failure is logged and gives false.
    /// </summary>
    public bool IsExternalDisk(string drive)
    {
        bool skip;
        ManagementObjectCollection.ManagementObjectEnumerator diskEnumerator, partitionEnumerator, logicalDiskEnumerator;
        ManagementObject disk;
        ManagementObjectCollection.ManagementObjectEnumerator volumeEnumerator;
        bool isExternal = false;
        ManagementObjectCollection partitions;
        ManagementObject partition;
        ManagementObjectCollection logicalDisks;
        ManagementObject logicalDisk, volume;
        try
        {
            // Removes the trailing separator so that "E:\" compares equal to a DeviceID of "E:".
            drive = drive.TrimEnd(new char[] { '\\' });
            ManagementObjectSearcher diskSearcher = new ManagementObjectSearcher("select DeviceID, MediaType,InterfaceType from Win32_DiskDrive");
            diskEnumerator = diskSearcher.Get().GetEnumerator();
            try
            {
                while (diskEnumerator.MoveNext())
                {
                    disk = (ManagementObject)diskEnumerator.Current;
                    // The doubled braces produce literal braces in the WQL ASSOCIATORS OF path
                    // that string.Format builds.
                    partitions = new ManagementObjectSearcher(string.Format("associators of {{Win32_DiskDrive.DeviceID='{0}'}} where AssocClass = Win32_DiskDriveToDiskPartition", disk["DeviceID"])).Get();
                    partitionEnumerator = partitions.GetEnumerator();
                    try
                    {
                        while (partitionEnumerator.MoveNext())
                        {
                            partition = (ManagementObject)partitionEnumerator.Current;
                            skip = object.ReferenceEquals(partition, null);
                            if (!skip)
                            {
                                logicalDisks = new ManagementObjectSearcher(string.Format("associators of {{Win32_DiskPartition.DeviceID='{0}'}} where AssocClass= Win32_LogicalDiskToPartition", partition["DeviceID"])).Get();
                                logicalDiskEnumerator = logicalDisks.GetEnumerator();
                                try
                                {
                                    while (logicalDiskEnumerator.MoveNext())
                                    {
                                        logicalDisk = (ManagementObject)logicalDiskEnumerator.Current;
                                        skip = object.ReferenceEquals(logicalDisk, null);
                                        if (!skip)
                                        {
                                            volumeEnumerator = new ManagementObjectSearcher(string.Format("select DeviceID from Win32_LogicalDisk where Name='{0}'", logicalDisk["Name"])).Get().GetEnumerator();
                                            volumeEnumerator.MoveNext();
                                            volume = (ManagementObject)volumeEnumerator.Current;
                                            skip = !drive.ToLowerInvariant().Equals(volume["DeviceID"].ToString().ToLowerInvariant()) || (!disk["MediaType"].ToString().ToLowerInvariant().Contains("external") && !disk["InterfaceType"].ToString().ToLowerInvariant().Contains("usb"));
                                            if (!skip)
                                            {
                                                isExternal = true;
                                                // break leaves only the innermost loop; the outer
                                                // loops keep enumerating, but isExternal can no
                                                // longer be reset to false.
                                                break;
                                            }
                                            volume = null;
                                            volumeEnumerator = null;
                                        }
                                    }
                                }
                                finally
                                {
                                    skip = object.ReferenceEquals(logicalDiskEnumerator, null);
                                    if (!skip)
                                    {
                                        ((IDisposable)logicalDiskEnumerator).Dispose();
                                    }
                                }
                                logicalDisks = null;
                            }
                        }
                    }
                    finally
                    {
                        skip = object.ReferenceEquals(partitionEnumerator, null);
                        if (!skip)
                        {
                            ((IDisposable)partitionEnumerator).Dispose();
                        }
                    }
                    partitions = null;
                }
            }
            finally
            {
                skip = object.ReferenceEquals(diskEnumerator, null);
                if (!skip)
                {
                    ((IDisposable)diskEnumerator).Dispose();
                }
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|IsExternalDisk|", ex);
        }
        return isExternal;
    }
    /// <summary>
    /// Allowed unless one of two conditions holds. The first is that the process path contains
    /// "firefox" and certificates are being ignored. The second, checked otherwise, is that the
    /// path contains, ignoring case, any entry of the firewall exclude list. The certificate's
    /// Flags value is what is passed to FirewallApi.GetProcessName to get the path. An empty path,
    /// or an exception, keeps the default of true.
    /// </summary>
    public bool IsSslAllowed(CertificateInfo certificate)
    {
        bool skip;
        string processPath;
        bool isAllowed = true;
        try
        {
            processPath = FirewallApi.GetProcessName(certificate.Flags);
            skip = string.IsNullOrEmpty(processPath);
            if (!skip)
            {
                skip = processPath.IndexOf("firefox", StringComparison.OrdinalIgnoreCase) < 0 || !RegionCatalog.IgnoreCertificates;
                if (!skip)
                {
                    isAllowed = false;
                }
                else
                {
                    skip = object.ReferenceEquals(RegionCatalog.FirewallExcludeAppList, null);
                    if (!skip)
                    {
                        List<string> blockedProcesses = RegionCatalog.FirewallExcludeAppList;
                        // FirstOrDefault returns null when nothing matches. An empty string in the
                        // list matches every path, because IndexOf of "" is 0.
                        skip = object.Equals(blockedProcesses.FirstOrDefault<string>((string q) => processPath.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0), null);
                        if (!skip)
                        {
                            isAllowed = false;
                        }
                    }
                }
            }
            processPath = string.Empty;
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|IsAllowSSl", ex);
        }
        bool result = isAllowed;
        return result;
    }
    /// <summary>
    /// Only Windows 6.1 is examined; any other version returns true and leaves both ref strings
    /// untouched. A build below 7601 reports the service-pack message and a bitness-specific
    /// download query. A build of 7601 or higher on x64 also requires a hotfix found by
    /// IsSecurityUpdateInstalled. Whenever false is returned, the "firewallauto" setting is also
    /// written.
    /// </summary>
    public bool IsServicePack1Installed(ref string message, ref string downloadUrl)
    {
        bool skip;
        bool isInstalled = true;
        string baseUrl;
        short build;
        try
        {
            baseUrl = "https://setup.example/prod/getspsetup?updt=";
            skip = !(System.Environment.OSVersion.Version.Major == 6 & System.Environment.OSVersion.Version.Minor == 1);
            if (!skip)
            {
                // A missing CurrentBuild value yields the default "8000", which passes the build
                // check. A missing key makes Registry.GetValue return null, which Convert.ToInt16
                // turns into 0, so that case is treated as lacking the service pack.
                build = Convert.ToInt16(Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion", "CurrentBuild", "8000"));
                skip = build >= 7601;
                if (!skip)
                {
                    message = StringResources.GetString("IDS_SP1");
                    isInstalled = false;
                    skip = NativeMethods.GetOsArchitecture() != cEnumsAll.OsBitness.x64;
                    if (!skip)
                    {
                        downloadUrl = string.Format("{0}{1}", baseUrl, "win764sp");
                    }
                    else
                    {
                        downloadUrl = string.Format("{0}{1}", baseUrl, "win732sp");
                    }
                }
                else
                {
                    // Reached only when the build is new enough; 32-bit systems, or x64 systems
                    // with the hotfix, keep the result true.
                    skip = NativeMethods.GetOsArchitecture() != cEnumsAll.OsBitness.x64 || this.IsSecurityUpdateInstalled();
                    if (!skip)
                    {
                        message = StringResources.GetString("IDS_SECURITYPDATE");
                        isInstalled = false;
                        downloadUrl = string.Format("{0}{1}", baseUrl, "win764patch");
                    }
                }
                skip = isInstalled;
                if (!skip)
                {
                    RegionCatalog.SetRegistryValue<bool>("firewallauto", true, RegistryValueKind.DWord);
                }
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|IsServicePack1Installed", ex);
        }
        bool result = isInstalled;
        return result;
    }
    /// <summary>
    /// Returns true once any installed hotfix ID, with "KB" removed and parsed as an integer, is
    /// 3033929 or higher. An ID that is not numeric throws inside the loop, ending the search
    /// through the outer catch with false, even if a matching ID appears later.
    /// </summary>
    private bool IsSecurityUpdateInstalled()
    {
        bool skip;
        ManagementObjectCollection.ManagementObjectEnumerator enumerator;
        bool found = false;
        ManagementObject hotFix;
        int hotFixNumber;
        object[] args;
        ManagementObjectSearcher searcher;
        ManagementObjectCollection hotFixes;
        try
        {
            searcher = new ManagementObjectSearcher("SELECT HotFixID FROM Win32_QuickFixEngineering");
            hotFixes = searcher.Get();
            enumerator = hotFixes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    hotFix = (ManagementObject)enumerator.Current;
                    skip = object.ReferenceEquals(hotFix["HotFixID"], null);
                    if (!skip)
                    {
                        hotFixNumber = Convert.ToInt32(hotFix["HotFixID"].ToString().Replace("KB", string.Empty));
                        skip = hotFixNumber < 3033929;
                        if (!skip)
                        {
                            found = true;
                            Logger logger = RegionCatalog.Logger;
                            string format = "Security Update found: {0}";
                            args = new object[1];
                            args[0] = hotFixNumber;
                            logger.LogInfo(format, args);
                            break;
                        }
                    }
                }
            }
            finally
            {
                skip = object.ReferenceEquals(enumerator, null);
                if (!skip)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|SecurityKBUpdated", ex);
        }
        bool result = found;
        return result;
    }
    /// <summary>
    /// USB detection looks at removable and fixed drives; the system drive is not one to report.
    /// </summary>
    public bool IsDriveAllowed(string driveName)
    {
        // The system root is taken from the system directory, for example "C:\", and compared
        // ignoring case, so "c:\" is refused. "C:" without a backslash is a different string and
        // is allowed.
        return !string.Equals(Path.GetPathRoot(Environment.SystemDirectory), driveName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when any PendingFileRenameOperations entry contains the marker "norterix_aftupdt"
    /// (case-sensitive). The value is a REG_MULTI_SZ, hence the string[] cast.
    /// </summary>
    public bool IsRestartPending()
    {
        bool skip;
        RegistryKey sessionManager;
        int index;
        bool isPending = false;
        object value;
        string[] operations;
        string operation;
        try
        {
            // Opened read-only and disposed in the finally block; a missing key leaves the result
            // false.
            sessionManager = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager");
            try
            {
                skip = object.ReferenceEquals(sessionManager, null);
                if (!skip)
                {
                    value = sessionManager.GetValue("PendingFileRenameOperations");
                    skip = object.ReferenceEquals(value, null);
                    if (!skip)
                    {
                        // A value of any other registry type fails this cast; the exception is
                        // logged and the method returns false.
                        operations = (string[])value;
                        index = 0;
                        while (index < operations.Length)
                        {
                            operation = operations[index];
                            skip = operation.IndexOf("norterix_aftupdt") == -1;
                            if (!skip)
                            {
                                isPending = true;
                                break;
                            }
                            else
                            {
                                index++;
                            }
                        }
                    }
                }
            }
            finally
            {
                skip = object.ReferenceEquals(sessionManager, null);
                if (!skip)
                {
                    sessionManager.Dispose();
                }
            }
        }
        catch (System.Exception ex)
        {
            RegionCatalog.Logger.LogError("cUtils|isRestartPending", ex);
        }
        bool result = isPending;
        return result;
    }
}
