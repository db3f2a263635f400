/*
 * Collects facts about the local machine, its processes, paths and URLs for a scan engine, and
 * writes an XML report of past scans. GetMachineIdentity caches one DNS and ARP lookup in
 * mDeviceID, and SaveScanReport puts that value in the report together with the latest scan record
 * and the contents of each listed scan log. GetLoadedModulePaths walks the running processes; when
 * a process's module list can't be read, it calls TryGetProcessImagePath, which tries three native
 * lookups in turn. The URL helpers parse text with Uri and share ExcludedDomain, which keeps only
 * the last two host labels. Shared settings, flags and the logger come from RegionCatalog, and
 * most methods log an exception and return a default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Settings;
using CSIDL = TotalSecurityEngine.Base.cEnumsAll.CSIDL;
using eScanCategory = TotalSecurityEngine.Base.cEnums.eScanCategory;

/// <summary>
/// Holds one piece of per-instance state, the cached identity string. Every other member either
/// computes its result from its arguments, the operating system and WMI, or reads shared state
/// through RegionCatalog, so separate instances agree except for that cache.
/// </summary>
public sealed class ScanEnvironment
{
    //Variable Declaration
    #region "Variable declaration"

    private const uint PROCESS_QUERY_INFORMATION = 0x0400;
    private const uint PROCESS_VM_READ = 0x0010;

    /// <summary>
    /// Cached identity text. It stays null until GetMachineIdentity first runs and then holds the
    /// comma-joined name, address and MAC text.
    /// </summary>
    string mDeviceID = null;

    #endregion


    //Public Methods and Properties
    #region Public Methods & Properties

    /// <summary>
    /// Get device ID
    /// </summary>
    public string GetMachineIdentity()
    {
        // An empty result from a failed lookup is not cached, so the next call runs DNS and ARP
        // again. A successful result is reused for the life of this instance.
        if (string.IsNullOrEmpty(mDeviceID))
        {
            mDeviceID = GetHostIdentity(System.Environment.MachineName);
        }

        return mDeviceID;
    }

    /// <summary>
    /// Get mac id of the spacified PC
    /// </summary>
    public string GetHostIdentity(string machinename)
    {
        string[] IpPlusMACAddr = new string[3];

        byte[] BMac;

        try
        {
            IpPlusMACAddr[0] = machinename;

            IPHostEntry hosttcpip = null;

            try
            {
                // A name that doesn't resolve returns an empty string at once, before anything is
                // logged.
                hosttcpip = Dns.GetHostByName(machinename);
            }
            catch
            {
                return string.Empty;
            }

            // Each address is appended with a trailing comma, which the next step trims. With an
            // empty address list the slot stays null, the EndsWith call throws, and the outer
            // catch logs and returns an empty string.
            IPAddress[] ipadd = hosttcpip.AddressList;

            foreach (IPAddress x in ipadd)
            {
                IpPlusMACAddr[1] += x.ToString() + ",";
            }

            if (IpPlusMACAddr[1].EndsWith(","))
            {
                IpPlusMACAddr[1] = IpPlusMACAddr[1].Substring(0, IpPlusMACAddr[1].Length - 1);
            }

            BMac = new byte[6];

            // PhyLen gives SendARP the buffer size of six bytes. Only the first resolved address
            // is queried, and IPAddress.Address throws for an IPv6 address, which the outer catch
            // turns into an empty result.
            int PhyLen = BMac.Length;

            //ACall the imported function with the cbyt array
            NativeMethods.SendARP((int)ipadd[0].Address, 0, BMac, ref PhyLen);
            // BitConverter writes the six buffer bytes as dash-separated hex pairs, such as
            // 00-1A-2B-3C-4D-5E.
            string XMac = BitConverter.ToString(BMac, 0, 6);				//Convert the Mac address from the native in the XMac string

            IpPlusMACAddr[2] = XMac;

            return string.Join(",", IpPlusMACAddr);
        }
        catch (Exception ex)
        {
            // Any other failure is logged and returns the same empty string as a DNS failure, so a
            // caller can't tell the two cases apart.
            RegionCatalog.Logger.LogError("GetMacAddress", ex);
            return string.Empty;
        }
    }


    /// <summary>
    /// Get application data directory
    /// </summary>
    public string GetAppDataDirectory()
    {
        // The folder is built from a StringTable format with three arguments: the common
        // application data folder, the company folder and the product name. It is created on
        // demand. There is no try block, so an I/O or access error while creating it reaches the
        // caller.
        string logAppDataDir = string.Format(StringTable.GetString2(1544442642), System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), RegionCatalog.GetCompanyFolder(), RegionCatalog.ProductName);
        if (!Directory.Exists(logAppDataDir))
        {
            Directory.CreateDirectory(logAppDataDir);
        }
        return logAppDataDir;
    }

    /// <summary>
    /// Add the drive
    /// </summary>
    public void AddScanPaths(ref List<string> folders, eScanCategory scanCate)
    {
        // The list is passed by ref, so a null argument comes back as a new list. For categories
        // other than QuickScan, that new list is returned empty.
        if (folders == null)
            folders = new List<string>();
        // QuickScan adds the profile, Program Files and temp folders, plus the x86 Program Files
        // folder on 64-bit systems. Any null from GetSpecialFolderPath is added as a null entry.
        if (scanCate == eScanCategory.QuickScan)
        {
            folders.Add(GetSpecialFolderPath(CSIDL.CSIDL_PROFILE));
            folders.Add(GetSpecialFolderPath(CSIDL.CSIDL_PROGRAM_FILES));
            folders.Add(Path.GetTempPath());

            // An architecture value of 0 is OsBitness.x64, the system that has this folder.
            if (NativeMethods.GetOsArchitecture() == 0)
            {
                folders.Add(GetSpecialFolderPath(CSIDL.CSIDL_PROGRAM_FILESX86));
            }

            // Records the final folder list through the error logger, joined with a separator
            // taken from StringTable.
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544463120), string.Join(StringTable.GetString2(1544452998), folders.ToArray()));
        }
    }

    /// <summary>
    /// Get active process
    /// </summary>
    public List<string> GetKnownFileNames()
    {
        // Returns a fixed list of 22 names read from StringTable. If a lookup throws, the catch
        // logs it and the entries added so far are returned, because the list is created before
        // the first Add.
        List<string> activeApps = null;

        try
        {
            activeApps = new List<string>();
            activeApps.Add(StringTable.GetString2(1544461835));
            activeApps.Add(StringTable.GetString2(1544463148));
            activeApps.Add(StringTable.GetString2(1544463161));
            activeApps.Add(StringTable.GetString2(1544463174));
            activeApps.Add(StringTable.GetString2(1544463186));
            activeApps.Add(StringTable.GetString2(1544463199));
            activeApps.Add(StringTable.GetString2(1544463204));
            activeApps.Add(StringTable.GetString2(1544463216));
            activeApps.Add(StringTable.GetString2(1544463229));
            activeApps.Add(StringTable.GetString2(1544463242));
            activeApps.Add(StringTable.GetString2(1544463248));
            activeApps.Add(StringTable.GetString2(1544444230));
            activeApps.Add(StringTable.GetString2(1544463261));
            activeApps.Add(StringTable.GetString2(1544463274));
            activeApps.Add(StringTable.GetString2(1544463287));
            activeApps.Add(StringTable.GetString2(1544457609));
            activeApps.Add(StringTable.GetString2(1544460798));
            activeApps.Add(StringTable.GetString2(1544463292));
            activeApps.Add(StringTable.GetString2(1544463306));
            activeApps.Add(StringTable.GetString2(1544463319));
            activeApps.Add(StringTable.GetString2(1544463324));
            activeApps.Add(StringTable.GetString2(1544463337));
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetActiveProcess", ex);
        }
        return activeApps;
    }

    /// <summary>
    /// Get running processes
    /// </summary>
    public List<string> GetLoadedModulePaths()
    {
        Process[] pss = null;
        List<string> runningProcesses = null;
        try
        {
            // Takes one snapshot of the processes. Processes that start later are not seen, and
            // processes that exit during the walk surface as exceptions that the inner empty catch
            // drops.
            pss = Process.GetProcesses();
            runningProcesses = new List<string>();

            foreach (Process runningProcess in pss)
            {
                // While paused, the loop polls every 200 ms without touching the remaining
                // processes. A stop request breaks out and returns whatever paths were collected
                // so far.
                while (RegionCatalog.IsScanPaused)
                {
                    System.Threading.Thread.Sleep(200);
                }
                if (RegionCatalog.IsScanStopped)
                {
                    break;
                }
                try
                {
                    try
                    {
                        // Module paths are lowercased before the duplicate check, so C:\A.DLL and
                        // c:\a.dll count as one entry. Each Contains call scans the whole list, so
                        // the cost grows with the square of the number of modules.
                        foreach (ProcessModule module in runningProcess.Modules)
                        {
                            string filepath = module.FileName.ToLower();
                            if (!runningProcesses.Contains(filepath))
                                runningProcesses.Add(filepath);
                        }
                    }
                    catch (Win32Exception)
                    {
                        string filepath = string.Empty;
                        // Reading the Modules list throws Win32Exception when the process can't be
                        // read, for example a protected or cross-bitness process; then only the
                        // main image path is recovered. If reading Handle throws here as well, the
                        // outer empty catch skips this process and the loop continues.
                        if (TryGetProcessImagePath(runningProcess.Handle, runningProcess, out filepath))
                        {
                            runningProcesses.Add(filepath);
                        }
                        filepath = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("GetRunningProcesses:"), ex);
        }
        finally
        {
            if (pss != null)
                pss = null;
        }
        return runningProcesses;
    }

    /// <summary>
    /// Get modules file path
    /// </summary>
    public bool TryGetProcessImagePath(IntPtr hProcess, Process proc, out string pszName)
    {
        // One 1024-character buffer is shared by all three strategies. Each call gets its capacity
        // as the limit, and the last strategy also reuses it as the output of QueryDosDevice.
        StringBuilder filename = new StringBuilder(1024);
        pszName = string.Empty;

        try
        {
            // QueryFullProcessImageName exists only from major version 6. Flag 0 asks for a normal
            // drive-letter path, so a hit needs no conversion.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                IntPtr hprocess = NativeMethods.OpenProcess(PROCESS_QUERY_INFORMATION | PROCESS_VM_READ, 0, (uint)proc.Id);
                if (hprocess != IntPtr.Zero)
                {
                    try
                    {
                        // size is in and out: on input it is the buffer capacity in characters,
                        // and on success it is the length written.
                        int size = filename.Capacity;
                        if (NativeMethods.QueryFullProcessImageName(hprocess, 0, filename, ref size))
                        {
                            pszName = filename.ToString();
                            return true;
                        }
                    }
                    finally
                    {
                        // The handle is closed on both success and failure before the code falls
                        // through to the next strategy.
                        NativeMethods.CloseHandle(hprocess);
                        hprocess = IntPtr.Zero;
                    }
                }
            }

            //Failed, try GetModuleFileNameEx
            IntPtr hprocess1 = NativeMethods.OpenProcess(PROCESS_QUERY_INFORMATION | PROCESS_VM_READ, 0, (uint)proc.Id);
            // The second strategy calls GetModuleFileNameEx with a null module handle, which gives
            // the main executable's path. It returns the number of characters copied, and 0 means
            // failure.
            if (hprocess1 != IntPtr.Zero)
            {
                try
                {
                    if ((NativeMethods.GetModuleFileNameEx(hprocess1, IntPtr.Zero, filename, filename.Capacity)) > 0)
                    {
                        pszName = filename.ToString();
                        return true;
                    }
                }
                finally
                {
                    NativeMethods.CloseHandle(hprocess1);
                    hprocess1 = IntPtr.Zero;
                }
            }

            //Still failed, use QueryDosDevice
            IntPtr hprocess2 = NativeMethods.OpenProcess(PROCESS_QUERY_INFORMATION, 0, (uint)proc.Id);
            // The last strategy gets a device path such as \Device\HarddiskVolume2\dir\app.exe and
            // maps it to a drive. For drive C:\, the trimmed name C: maps to
            // \Device\HarddiskVolume2; the prefix matches and is removed, which leaves
            // \dir\app.exe, and the result is C:\dir\app.exe.
            if (hprocess2 != IntPtr.Zero)
            {
                try
                {
                    if ((NativeMethods.GetProcessImageFileName(hprocess2, filename, filename.Capacity)) > 0)
                    {
                        string tempname = filename.ToString();
                        foreach (string drive in Environment.GetLogicalDrives())
                        {
                            // QueryDosDevice overwrites the shared buffer, which is why the device
                            // path was first copied into tempname.
                            if ((NativeMethods.QueryDosDevice(drive.TrimEnd(new char[] { '\\' }), filename, filename.Capacity)) > 0)
                            {
                                // This is a plain prefix test, so the first drive whose device
                                // name starts tempname wins; drives that don't match are skipped.
                                if (tempname.StartsWith(filename.ToString()))
                                {
                                    tempname = tempname.Remove(0, filename.Length);
                                    pszName = drive.TrimEnd(new char[] { '\\' }) + tempname;
                                    return true;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    filename = null;
                    NativeMethods.CloseHandle(hprocess2);
                    hprocess2 = IntPtr.Zero;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetModuleFileName failed", ex);
        }
        finally
        {
            filename = null;
        }
        // False means all three lookups failed or an exception was logged; pszName is then empty.
        return false;
    }

    /// <summary>
    /// Generate xml log for last scan
    /// </summary>
    public bool SaveScanReport(ref List<cLastScanSettings> lastScanSettingsTempList, string outputXmlFilePath)
    {

        XmlTextWriter strmWriter;
        XmlDocument editDoc;
        ScanRecord scanRecord;
        bool blnStatus = false;

        try
        {
            // Uses the cached identity, so at most one DNS and ARP lookup happens per instance.
            string macAddress = GetMachineIdentity();

            string licInfo = string.Empty;

            // Opening the writer creates or overwrites the file at outputXmlFilePath. An invalid
            // path throws into the catch, and the method returns false.
            strmWriter = new XmlTextWriter(outputXmlFilePath, Encoding.UTF8);

            // true makes the declaration standalone="yes".
            strmWriter.WriteStartDocument(true);

            strmWriter.WriteProcessingInstruction(StringTable.GetString2(1544462851), StringTable.GetString2(1544462448) + StringTable.GetString2(1544462483) + StringTable.GetString2(1544452177));
            strmWriter.WriteStartElement(StringTable.GetString2(1544462539));

            strmWriter.WriteStartElement(StringTable.GetString2(1544462544));
            strmWriter.WriteElementString(StringTable.GetString2(1544462566), string.Empty);
            strmWriter.WriteEndElement();

            // INSERT COMMON ELEMENT
            scanRecord = RegionCatalog.ScanHistory.GetLatestRecord();
            strmWriter.WriteStartElement(StringTable.GetString2(1544462583));
            strmWriter.WriteElementString(StringTable.GetString2(1544462593), DateTime.Now.ToString());
            strmWriter.WriteElementString(StringTable.GetString2(1544462606), licInfo);
            strmWriter.WriteElementString(StringTable.GetString2(1544462612), "2.0");
            strmWriter.WriteElementString(StringTable.GetString2(1544462636), macAddress);
            strmWriter.WriteElementString(StringTable.GetString2(1544462655), "1.0");
            strmWriter.WriteElementString(StringTable.GetString2(1544440854), string.Format(StringTable.GetString2(1544462676), SystemInfo.GetMachineName(), (NativeMethods.GetOsArchitecture() == 0 ? "64-Bit" : "32-Bit"), Environment.OSVersion.VersionString));
            // These lines read scanRecord directly. If GetLatestRecord returns null, the first
            // access throws, the catch logs it, and the method returns false with a partly written
            // file.
            strmWriter.WriteElementString(StringTable.GetString2(1544462729), scanRecord.sTimeElapsed);
            strmWriter.WriteElementString(StringTable.GetString2(1544435290), scanRecord.nTotalFileScanned.ToString());
            strmWriter.WriteElementString(StringTable.GetString2(1544462742), scanRecord.nFoundItem.ToString());
            strmWriter.WriteElementString(StringTable.GetString2(1544462756), CultureInfo.CurrentCulture.EnglishName);
            strmWriter.WriteElementString(StringTable.GetString2(1544462778), StringTable.GetString2(1544462788));
            strmWriter.WriteEndElement();

            // INSERT HISTORY ELEMENT
            strmWriter.WriteStartElement(StringTable.GetString2(1544462802));
            strmWriter.WriteElementString(StringTable.GetString2(1544462816), RegionCatalog.ProductName);
            strmWriter.WriteElementString(StringTable.GetString2(1544462838), RegionCatalog.GetCopyright());
            strmWriter.WriteEndElement();

            foreach (cLastScanSettings lastScanSettings in lastScanSettingsTempList)
            {
                editDoc = new XmlDocument();
                // A null XmlResolver stops Load from fetching external resources such as DTDs
                // referenced by the log file.
                editDoc.XmlResolver = null;
                editDoc.Load(lastScanSettings.LogPath);

                XmlNodeList currentSettingNodeList = editDoc.GetElementsByTagName(StringTable.GetString2(1544454607));

                foreach (XmlNode currentSettingNode in currentSettingNodeList)
                {
                    try
                    {
                        // Each matching node's markup is read and parsed back into the same node.
                        // A node that fails this round trip is left as it was, and the rest of the
                        // document is still used.
                        currentSettingNode.InnerXml = currentSettingNode.InnerXml;
                    }
                    catch (Exception)
                    {

                    }
                }
                // The whole document element is captured as text, so its root tag is nested inside
                // the new element written next.
                string innerXml = editDoc.DocumentElement.OuterXml;
                editDoc = null;

                strmWriter.WriteStartElement(StringTable.GetString2(1544463878));
                strmWriter.WriteAttributeString(StringTable.GetString2(1544463884), lastScanSettings.ScanDate.ToString());
                strmWriter.WriteAttributeString(StringTable.GetString2(1544435290), lastScanSettings.SecFileCount.ToString());
                strmWriter.WriteAttributeString(StringTable.GetString2(1544433933), lastScanSettings.TimeTaken);
                // WriteRaw copies the markup unchanged, so the output is well formed only if the
                // loaded log was. A log that can't be loaded throws out of the loop and makes the
                // method return false.
                strmWriter.WriteRaw(innerXml);
                strmWriter.WriteEndElement();
            }

            strmWriter.WriteEndElement();
            strmWriter.Close();
            strmWriter = null;

            // Reached only after the root is closed and the file is flushed by Close.
            blnStatus = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GenerateXmlLog", ex);
        }
        return blnStatus;
    }

    /// <summary>
    /// Kill all processes with the given name
    /// </summary>
    public static void KillProcessesByName(string filePath)
    {
        // GetProcessesByName expects a name without an extension, so passing notepad matches
        // notepad.exe but notepad.exe matches nothing.
        Process[] process = System.Diagnostics.Process.GetProcessesByName(filePath.ToLower());
        // KillProc returns true for every process, so All never stops early and visits each match
        // once.
        process.All(KillProc);
    }

    /// <summary>
    /// Close process for perticular file
    /// </summary>
    public static void KillProcessesOfInfectedFile(cInfectedItemData infectedData)
    {
        // Derives a process name from the file path and ends processes with that name, filtered by
        // the regular expression below. Each kill is followed by two 200 ms pauses.
        try
        {
            string fileName, fileExt;

            // A process whose name is made only of letters, spaces and the characters & . _ -
            // matches this pattern and is skipped. Only names that contain other characters, such
            // as digits, are ended: setup2 is killed, while setup is left running.
            Regex rgx = new Regex("^[a-zA-Z &._-]+$");
            string filepath = infectedData.FilePath;

            // The path is cut after the last backslash and the extension is dropped, so fileExt
            // holds the base name. For example, C:\tmp\bad.exe gives bad.exe and then bad; a name
            // without a dot is used as is.
            fileName = filepath.Substring(filepath.LastIndexOf(@"\") + 1);
            fileExt = fileName;

            if (fileName.LastIndexOf(".") != -1)
            {
                fileExt = fileName.Substring(0, fileName.LastIndexOf("."));
            }

            Process[] p = Process.GetProcessesByName(fileExt);

            foreach (var process in p)
            {
                try
                {
                    if (!rgx.IsMatch(string.Format("{0}", process.ProcessName)))
                    {
                        // CloseMainWindow only posts a close request, and Kill follows at once
                        // without waiting for it. Errors for one process are logged, and the loop
                        // moves on to the next.
                        process.CloseMainWindow();
                        process.Kill();
                        System.Threading.Thread.Sleep(200);
                        process.Dispose();
                        System.Threading.Thread.Sleep(200);
                    }
                }
                catch (Exception ex1)
                {
                    RegionCatalog.Logger.LogError(string.Format("CloseFileProcess for :{0}", fileExt), ex1);
                }
            }
            rgx = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("CloseFileProcess", ex);
        }
    }
    #endregion

    //Static Methods and Properties
    #region Static Properties & Methods

    /// <summary>
    /// Check whether the OS is Windows XP or older
    /// </summary>
    public static bool IsLegacyWindows()
    {
        // Compares only the major version, so every 5.x and older release counts.
        return ((Environment.OSVersion.Version.Major <= 5));
    }

    /// <summary>
    /// Major version 5 satisfies both this check and IsLegacyWindows, so the two overlap at 5.
    /// </summary>
    public static bool IsWindows2000OrLater()
    {
        return ((Environment.OSVersion.Version.Major >= 5));
    }

    /// <summary>
    /// Get the specified system directory
    /// </summary>
    public string GetSpecialFolderPath(CSIDL type)
    {
        // Matches the enum's name text, such as CSIDL_PROFILE, against the keys of
        // RegionCatalog.SpecialFolders. Keys are compared with ordinal case-sensitive string
        // equality.
        var matched = from kv in RegionCatalog.SpecialFolders
                      where kv.Key == type.ToString()
                      select kv;
        // Returns the value of the first matching entry, or null when no key matches; callers that
        // call ToLower on the result then throw.
        return matched.Select(Select).FirstOrDefault();
    }

    /// <summary>
    /// Transform each character of a text
    /// </summary>
    public string ShiftCharacters(string data)
    {
        // Each character is widened to int, has 2 added, is bit-inverted and is cast back to char,
        // keeping the low 16 bits. For 'A' (65): 65+2=67, ~67 is -68, and the cast gives U+FFBC. A
        // null argument throws to the caller.
        StringBuilder output = new StringBuilder(1024);
        char[] characters = data.ToCharArray();

        for (int i = 0; i < characters.Length; i++)
        {
            output.Append((char)~(characters[i] + 2));
        }
        return output.ToString();
    }

    /// <summary>
    /// Get startup path
    /// </summary>
    public static string GetExecutableDirectory()
    {
        // Cuts at the last backslash, so the directory comes back without a trailing separator,
        // such as C:\App for C:\App\engine.dll.
        string path = Assembly.GetExecutingAssembly().Location;
        path = path.Substring(0, path.LastIndexOf(@"\"));
        return path;
    }

    /// <summary>
    /// Get sysyem root directory
    /// </summary>
    public void AddNetworkLocations(ref List<string> folders)
    {
        // Appends the logical-disk device IDs returned by the WMI query, then four fixed
        // locations, all lowercased. An exception stops further additions, but entries already
        // added stay in the caller's list.
        try
        {

            if (folders == null)
                folders = new List<string>();

            ManagementScope scope;
            ManagementObjectSearcher searcher;
            SelectQuery query;

            string machinename = System.Environment.MachineName;

            // The filter text comes from StringTable and has the local machine name formatted into
            // it.
            query = new SelectQuery("Win32_LogicalDisk", string.Format(StringTable.GetString2(1544463378), machinename));
            scope = new ManagementScope(@"\root\cimv2");
            scope.Connect();
            searcher = new ManagementObjectSearcher(scope, query);

            foreach (ManagementObject mos in searcher.Get())
            {

                // DeviceID values are drive names such as C:, stored as c:.
                folders.Add(mos["DeviceID"].ToString().ToLower());
            }
            // GetAppDataDirectory also creates that folder if it is missing.
            folders.Add(GetAppDataDirectory().ToLower());
            folders.Add(GetExecutableDirectory().ToLower());
            folders.Add(this.GetSpecialFolderPath(CSIDL.CSIDL_NETHOOD).ToLower());
            folders.Add(string.Format(@"{0}\{1}\AppData\Roaming", Environment.GetEnvironmentVariable("SystemDrive"), @"Users").ToLower());

            searcher.Dispose();
            scope = null;
            query = null;
            searcher = null;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetSysRootDirectories", ex);
        }
    }

    /// <summary>
    /// Checks if given folder is directory or not
    /// </summary>
    public bool IsDirectory(string path)
    {
        try
        {
            // A missing path, a bad path or a denied request throws and is reported as false, the
            // same as a regular file.
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Checks if given path is inside the system directory
    /// </summary>
    public bool IsFlaggedPath(string path)
    {
        try
        {
            string tempPath = path.ToLower();

            // This is a substring test on the lowercased path, so D:\Backup\Windows\System32\x.dll
            // also returns true.
            if (tempPath.IndexOf(@"windows\system32") >= 0)
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544463541), ex);
        }
        return false;
    }

    /// <summary>
    /// Search the specified root from the registry
    /// </summary>
    public static RegistryKey GetRegistryRootByName(string root)
    {
        // Input is lowercased, so any casing of the full hive name matches. A null argument throws
        // to the caller because nothing here catches it.
        root = root.ToLower();
        RegistryKey rootKey = null;

        switch (root)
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

            // Abbreviations such as HKLM and any unknown name fall back to the Users hive instead
            // of null.
            default:
                rootKey = Registry.Users;
                break;
        }
        return rootKey;
    }

    /// <summary>
    /// Get executable path from a command line
    /// </summary>
    public string GetExecutablePath(string path)
    {
        // Cuts command-line arguments off the file-name part of the path. For C:\Tools\app.exe
        // -silent, GetFileName gives app.exe -silent, the split keeps app.exe, and the result is
        // c:\tools\app.exe.
        string buffer = string.Empty;
        string filetilte = string.Empty;
        string directory;

        try
        {
            //Get file title
            filetilte = Path.GetFileName(path);

            //Split filename by space for get ss file title
            char[] delim = { ' ' };
            // Only the file-name part is split, so spaces in the directory are kept.
            string filetilteBuffer = filetilte.Split(delim)[0];

            //Get directory path for file
            directory = Path.GetDirectoryName(path);

            //Get full file path with file name
            buffer = Path.Combine(directory, filetilteBuffer);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ConvertSSQuotedPath", ex);
        }
        // On an exception the result is the empty buffer, lowercased.
        return buffer.ToLower();
    }

    /// <summary>
    /// Get lastscanlog from appdata and other drive save in xml file
    /// </summary>
    public List<string> MergeLists(List<ScanEntry> drive, List<string> defaultLogFileList)
    {
        // The result holds the default paths first, then one path per drive, made by combining
        // DrivePath with Constants.SysData. A null argument throws inside the try, is logged, and
        // the entries added so far are returned.
        List<string> lastlogList = null;
        try
        {
            if (lastlogList == null)
                lastlogList = new List<string>();

            if (defaultLogFileList.Count() > 0)
            {
                defaultLogFileList.ForEach(c => lastlogList.Add(c));
            }

            if (drive.Count() > 0)
            {
                drive.ForEach(c => lastlogList.Add(Path.Combine(c.DrivePath, Constants.SysData)));
            }

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("GetLastScanLogPath"), ex);
        }
        return lastlogList;
    }

    /// <summary>
    /// Serialize the scan result to a temporary file and upload it
    /// </summary>
    internal void SaveScanResult(ScanResultData scanResultData)
    {
        HttpUploader rsHelper = null;
        try
        {
            // The temp file name comes from a StringTable format filled with the temp folder and a
            // GUID with its dashes removed, so each call writes a new file.
            string lastScanFile = string.Format(StringTable.GetString2(1544463713), RegionCatalog.GetTempFolder(), Guid.NewGuid().ToString().Replace("-", string.Empty));
            RegionCatalog.Serializer.SerializeModel(scanResultData, lastScanFile, RegionCatalog.GetScanLogStylesheet());

            rsHelper = new HttpUploader();

            string sTableName = "LogResultMaster";
            string xPath = lastScanFile;
            OperationResult oXmlDBInterface;
            // The outcome in oXmlDBInterface isn't read. The temp file is deleted and the registry
            // flag is set whenever this call returns without throwing.
            rsHelper.UploadFileForText(sTableName, xPath, out oXmlDBInterface);
            DirectoryChecks.DeleteFile(lastScanFile);
            RegionCatalog.SetRegistryValue("LastAutoScan", 1, RegistryValueKind.DWord);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("InserScanHistoryLog", ex);
        }
        finally
        {
            rsHelper = null;
        }
    }

    /// <summary>
    /// Combine size value in string format
    /// </summary>
    internal string FormatByteSize(long size)
    {
        try
        {


            // Each unit shifts the size down by ten bits fewer than the unit needs, then divides
            // by 1024 to keep up to three decimals. For 5,368,709,120 bytes, the GB test passes,
            // shifting by 20 gives 5120, and dividing by 1024 gives 5 GB. The EB limit, 2^60, fits
            // in a long.
            if (size >= 1024L * 1024 * 1024 * 1024 * 1024 * 1024)
                return (((size >> 50) / 1024D)).ToString("0.### EB");
            if (size >= 1024L * 1024 * 1024 * 1024 * 1024)
                return (((size >> 40) / 1024D)).ToString("0.### PB");
            if (size >= 1024L * 1024 * 1024 * 1024)
                return (((size >> 30) / 1024D)).ToString("0.### TB");
            if (size >= 1024L * 1024 * 1024)
            {
                return (((size >> 20) / 1024D)).ToString("0.### GB");
            }
            if (size >= 1024L * 1024)
            {
                return (((size >> 10) / 1024D)).ToString("0.### MB");
            }
            if (size >= 1024)
            {
                // The KB case takes both its number format and its unit text from StringTable.
                return ((size / 1024D)).ToString(StringTable.GetString2(1544464910)) + StringTable.GetString2(1544464923);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("FormatSize", ex);
        }
        // Sizes under 1024 use the ### B format, which prints no digits for zero, so 0 gives " B".
        // Negative sizes also end here.
        return size.ToString("### B");
    }

    /// <summary>
    /// Get firewallextinfo from database by calling validate query
    /// </summary>
    public bool IsProcessAllowed(ulong hHadle, ref string filepath)
    {
        // Starts from true and changes only when every step matches: a process list exists, a
        // connection with this process number exists, its path resolves to an existing file, and
        // that file name equals a listed process name. filepath is written only in that case.
        bool allow = true;
        try
        {

            if (RegionCatalog.ProcessList != null && RegionCatalog.ProcessList.Count > 0)
            {
                if (RegionCatalog.ActiveConnections != null && RegionCatalog.ActiveConnections.Count() > 0)
                {
                    // Finds the first active connection whose ProcessNumber equals the handle
                    // value; if there is none, the process is allowed.
                    ScanOffsets extinfo = RegionCatalog.ActiveConnections.Where(ext => ext.ProcessNumber == hHadle).FirstOrDefault();
                    if (extinfo == null)
                        return allow;
                    // The path comes from the value returned by GetSmallOffset, converted through
                    // ImageHelper.GetDosPath.
                    string fullpath = ImageHelper.GetDosPath(extinfo.GetSmallOffset());
                    if (!string.IsNullOrEmpty(fullpath))
                    {
                        string fileName = GetFileNameIfExists(fullpath);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // Names are compared upper-cased and trimmed, so " App.EXE" equals
                            // "app.exe".
                            var processinfo = RegionCatalog.ProcessList.Where(p => p.ProcessName.ToUpperInvariant().Trim().Equals(fileName.ToUpperInvariant().Trim())).FirstOrDefault();

                            if (processinfo == null)
                                return allow;

                            allow = processinfo.IsAllowed;
                            filepath = fullpath;
                            processinfo = null;
                        }
                    }
                    fullpath = string.Empty;
                    extinfo = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetFirewallExtInfo", ex);
        }
        return allow;
    }

    /// <summary>
    /// Returns only the file name when the file exists, and an empty string for a missing file or
    /// an invalid path.
    /// </summary>
    public string GetFileNameIfExists(string filepath)
    {
        string oPathName = string.Empty;
        try
        {
            if (File.Exists(filepath))
            {
                oPathName = Path.GetFileName(filepath);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetOnlyFName", ex);
        }
        return oPathName;
    }

    public string GetHostFromUrl(string appPath, bool needExcludeDomain)
    {
        string url = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(appPath))
            {

                // "http" also matches "https" input. Input with no scheme, such as a bare domain,
                // gets "http://" in front in the else branch.
                if (appPath.Contains(Uri.UriSchemeHttp) || appPath.Contains(Uri.UriSchemeHttps) || appPath.Contains(Uri.UriSchemeFtp))
                {

                    Uri objUri = new Uri(appPath);
                    // Uri.Host never includes the scheme, so the Replace leaves the host as it is.
                    url = objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty);

                    if (needExcludeDomain)
                    {
                        IPAddress ipAddress;

                        if (!IPAddress.TryParse(objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty), out ipAddress))
                        {
                            url = ExcludedDomain(url);
                        }
                    }
                    objUri = null;

                }
                else
                {
                    Uri myUri = new Uri(Uri.UriSchemeHttp + "://" + appPath);
                    url = myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty);

                    if (needExcludeDomain)
                    {
                        IPAddress ipAddress;

                        if (!IPAddress.TryParse(myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty), out ipAddress))
                        {
                            url = ExcludedDomain(url);
                        }
                    }
                    myUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            url = appPath;
            RegionCatalog.Logger.LogError("GetUrlFromPacket", ex);
        }
        return url;

    }

    /// <summary>
    /// Returns the host name without domain trimming. Input containing a dot goes straight to the
    /// Uri constructor.
    /// </summary>
    public string GetUrlHost(string appPath)
    {
        string url = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(appPath))
            {

                // A bare name such as example.com takes this branch because of its dot; the Uri
                // constructor rejects it as not absolute, so the catch returns the input
                // unchanged.
                if (appPath.Contains(Uri.UriSchemeHttp) || appPath.Contains(Uri.UriSchemeHttps) || appPath.Contains("."))
                {

                    Uri objUri = new Uri(appPath);
                    url = objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty);
                    objUri = null;
                }
                else
                {
                    Uri myUri = new Uri(Uri.UriSchemeHttp + "://" + appPath);
                    url = myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty);
                    myUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            url = appPath;
            RegionCatalog.Logger.LogError("GetUrlFromPacket", ex);
        }
        return url;

    }

    /// <summary>
    /// Keeps the last two dot-separated labels: a.b.example.com becomes example.com, and names with
    /// two labels or fewer are returned as they are.
    /// </summary>
    private string ExcludedDomain(string hostName)
    {
        string[] domainParts = hostName.Split(new char[] { '.' });
        // Only the label count is checked, so mail.example.co.uk becomes co.uk.
        if (domainParts.Length > 2)
        {
            return domainParts[domainParts.Length - 2] + "." + domainParts[domainParts.Length - 1];
        }
        return hostName;
    }

    public string GetUrlAddress(string appPath)
    {
        string url = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(appPath))
            {

                if (appPath.Contains(Uri.UriSchemeHttp) || appPath.Contains(Uri.UriSchemeHttps))
                {

                    Uri objUri = new Uri(appPath);
                    // This first value is kept only for IP hosts; the block below replaces it for
                    // named hosts.
                    url = string.Format("{0}{1}", objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty), objUri.AbsolutePath);
                    IPAddress ipAddress;
                    if (!IPAddress.TryParse(objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty), out ipAddress))
                    {
                        url = string.Format("{0}{1}", ExcludedDomain(objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty)), objUri.AbsolutePath);
                    }

                    objUri = null;

                }
                else
                {
                    Uri myUri = new Uri(Uri.UriSchemeHttp + "://" + appPath);
                    url = string.Format("{0}{1}", myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty), myUri.AbsolutePath);
                    IPAddress ipAddress;
                    if (!IPAddress.TryParse(myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty), out ipAddress))
                    {
                        url = string.Format("{0}{1}", ExcludedDomain(myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty)), myUri.AbsolutePath);
                    }

                    myUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            url = appPath;
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544465127), ex);
        }
        return url;

    }

    public string GetUrlHostName(string appPath)
    {
        string url = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(appPath))
            {

                if (appPath.Contains(Uri.UriSchemeHttp) || appPath.Contains(Uri.UriSchemeHttps))
                {

                    Uri objUri = new Uri(appPath);
                    url = objUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty);
                    objUri = null;

                }
                else
                {
                    Uri myUri = new Uri(Uri.UriSchemeHttp + "://" + appPath);
                    url = myUri.Host.Replace(System.Uri.UriSchemeHttp + "://", string.Empty);
                    myUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            url = appPath;
            RegionCatalog.Logger.LogError("GetUrlFromPacket", ex);
        }
        return url;

    }

    /// <summary>
    /// Removes the device prefixes and the two scheme prefixes, then cuts at the separator used by
    /// StripPathSuffix. Replace is case-sensitive, so only the lowercase forms of the device
    /// prefixes are removed.
    /// </summary>
    public string NormalizeUrl(string url)
    {
        string oUrlPrefix = string.Empty;
        try
        {
            // Literal ToLower calls run on constant text; the input itself is not lowercased.
            oUrlPrefix = url.Replace(@"\\?\globalroot".ToLower(), string.Empty).Replace(@"\device\mup".ToLower(), string.Empty).Replace(System.Uri.UriSchemeHttp + "://", string.Empty).Replace(System.Uri.UriSchemeHttps + "://", string.Empty);
            oUrlPrefix = StripPathSuffix(oUrlPrefix);
        }
        catch (Exception ex)
        {
            oUrlPrefix = url;
            RegionCatalog.Logger.LogError("ReplaceUrlPrefix", ex);
        }
        return oUrlPrefix;
    }

    /// <summary>
    /// Returns the text before the last occurrence of a separator taken from StringTable.
    /// </summary>
    public string StripPathSuffix(string url)
    {
        string oUrlPrefix = string.Empty;
        try
        {
            // A null argument throws here, and the catch returns null as the result.
            int indexID = url.LastIndexOf(StringTable.GetString2(1544458167));

            if (indexID >= 0)
            {
                // When the separator is absent, the result stays empty instead of echoing the
                // input.
                oUrlPrefix = url.Substring(0, indexID);
            }
        }
        catch (Exception ex)
        {
            oUrlPrefix = url;
            RegionCatalog.Logger.LogError("ReplaceUrlPrefix", ex);
        }

        return oUrlPrefix;
    }

    public bool IsValidHostName(string hostAddress)
    {
        bool status = false;
        try
        {
            // \b allows the match to sit inside longer text, as long as it starts and ends on word
            // boundaries.
            Regex rx = new Regex(@"\b(?:\d{1,3}\.){3}\d{1,3}\b");

            if (string.IsNullOrEmpty(hostAddress))
            {
                status = false;
            }
            else
            {
                status = rx.IsMatch(hostAddress, 0);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("IsValidIP", ex);
        }
        return status;
    }

    /// <summary>
    /// Check whether the given service belongs to an enabled network adapter of this computer
    /// </summary>
    public bool IsProcessRunningFromPath(string packageID)
    {
        // Follows a chain of WMI queries: the computer system, its associated network adapters,
        // the configuration whose InterfaceIndex equals the adapter Name, and the services whose
        // processId equals that configuration's DeviceID.
        bool status = false;
        try
        {
            // Trailing backslashes are removed before the case-insensitive comparison with the
            // service Name.
            packageID = packageID.TrimEnd(new char[] { '\\' });

            ManagementObjectCollection moCollection;
            ManagementObjectCollection moCollection2;

            var ms1 = new ManagementObjectSearcher("select * from Win32_ComputerSystem");
            ManagementObjectCollection.ManagementObjectEnumerator moEnum;

            foreach (ManagementObject mo1 in ms1.Get())
            {
                moCollection = new ManagementObjectSearcher(string.Format("Associators of {{Win32_ComputerSystem.Name='{0}'}} Where Resultclass = Win32_NetworkAdapter", mo1["Name"])).Get();
                foreach (ManagementObject mo2 in moCollection)
                {
                    if (mo2 != null)
                    {
                        moCollection2 = new ManagementObjectSearcher(string.Format(@"Select * from Win32_NetworkAdapterConfiguration Where InterfaceIndex = {0}", mo2["Name"])).Get();
                        foreach (ManagementObject mo3 in moCollection2)
                        {
                            if (mo3 != null)
                            {
                                // Only the first service returned is compared.
                                moEnum = new ManagementObjectSearcher(string.Format("select * from Win32_Service where processId={0}", mo3["DeviceID"])).Get().GetEnumerator();
                                moEnum.MoveNext();
                                var Svchost = (ManagementObject)moEnum.Current;

                                if (packageID.ToLowerInvariant().Equals(Svchost["Name"].ToString().ToLowerInvariant()))
                                {
                                    if (mo1["IPEnabled"].ToString().ToLowerInvariant().Contains("true") || mo1["DHCPEnabled"].ToString().ToLowerInvariant().Contains("true"))
                                    {
                                        status = true;
                                        // break leaves only the innermost loop, but status stays
                                        // true once set. Any exception ends the search and returns
                                        // the status reached so far.
                                        break;
                                    }
                                }
                                Svchost = null;
                                moEnum = null;
                            }
                        }
                        moCollection2 = null;
                    }
                }
                moCollection = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("IsRDPSservice", ex);
        }
        return status;
    }

    /// <summary>
    /// Returns true unless the resolved path names iExplorer.exe while IgnoreCertificates is set,
    /// or equals an entry in FirewallExcludeAppList, ignoring case. An empty path or an exception
    /// leaves the result true.
    /// </summary>
    public bool ShouldScanFile(FileDescriptor data)
    {
        bool isBlock = true;
        try
        {
            string appPath = ImageHelper.GetDosPath(data.Size);
            if (!string.IsNullOrEmpty(appPath))
            {
                if (appPath.IndexOf(@"iExplorer.exe", StringComparison.OrdinalIgnoreCase) >= 0 && RegionCatalog.IgnoreCertificates)
                {
                    isBlock = false;
                }
                else if (RegionCatalog.FirewallExcludeAppList != null)
                {
                    // This is an exact whole-path match, so a listed folder doesn't cover the
                    // files inside it.
                    if (RegionCatalog.FirewallExcludeAppList.FirstOrDefault(ex => ex.Equals(appPath, StringComparison.OrdinalIgnoreCase)) != null)
                    {
                        isBlock = false;
                    }
                }
            }
            appPath = string.Empty;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("ExcludeApplication", ex);
        }
        return isBlock;
    }

    /// <summary>
    /// Only major 6, minor 1 is checked; every other version returns true without any lookup. The
    /// result is false for a build below 7601, or for a 64-bit system with no hotfix numbered
    /// 3033929 or higher.
    /// </summary>
    public bool CheckOsCompatibility(ref string productName, ref string sErrorMessage)
    {
        bool success = true;
        try
        {
            string ex = "Your computer is still not secured.";
            if (Environment.OSVersion.Version.Major == 6 & Environment.OSVersion.Version.Minor == 1)
            {
                // GetValue returns the 7600 default when the value is missing, and null when the
                // key is missing. Convert.ToInt16 turns null into 0, which also fails the build
                // test.
                short build = System.Convert.ToInt16(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild", "7600"));
                if (build < 7601)
                {
                    productName = CacheLoader.ResolveString("Need 7601 build or higher");
                    success = false;
                    if (NativeMethods.GetOsArchitecture() == 0)
                    {
                        sErrorMessage = string.Format(@"{0}{1}", ex, " The Highest OS build version on a 64-bit Windows 7 SP1 that has been verified");
                    }
                    else
                    {
                        sErrorMessage = string.Format(@"{0}{1}", ex, " The Highest OS build version on a 32-bit Windows 7 SP1 that has been verified");
                    }
                }
                else if (NativeMethods.GetOsArchitecture() == 0 && !IsKB3033929Installed())
                {
                    productName = CacheLoader.ResolveString("Need Hotfix");
                    success = false;
                    sErrorMessage = string.Format(@"{0}{1}", ex, " KB3033929 is missing");
                }
                if (!success)
                {
                    // The failure is also recorded in the registry. The out messages are set only
                    // on the failing paths.
                    RegionCatalog.SetRegistryValue("WindowsOSCheckFailed", true, RegistryValueKind.DWord);
                }
            }
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("CheckOS: CheckOS Failed.", e);
        }
        return success;
    }

    /// <summary>
    /// Check KB is Installed??
    /// </summary>
    private bool IsKB3033929Installed()
    {
        // Counts any installed hotfix whose number is 3033929 or higher. KB4012212 gives 4012212
        // and passes; IDs that aren't numeric once KB is removed are skipped.
        bool isKB = false;
        try
        {
            var searcher = new ManagementObjectSearcher(@"SELECT HotFixID FROM Win32_QuickFixEngineering");

            ManagementObjectCollection mc = searcher.Get();
            foreach (ManagementObject mo in mc)
            {
                if (mo["HotFixID"] != null)
                {
                    int hotfix;
                    if (int.TryParse(mo["HotFixID"].ToString().Replace("KB", ""), out hotfix) && hotfix >= 3033929)
                    {
                        isKB = true;
                        // A success is also written through the error logger.
                        RegionCatalog.Logger.LogError("KB is Installed: {0} ", hotfix);
                        break;
                    }
                }
            }
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("ErrorCheckKB", exception);
        }
        return isKB;
    }

    /// <summary>
    /// Check whether a dll is listed in ExcludeFromKnownDlls
    /// </summary>
    public bool HasPendingFileRename()
    {
        // Reads the multi-string value ExcludeFromKnownDlls under Session Manager and returns true
        // when any entry contains LowLevelService.dll. The IndexOf test is case-sensitive.
        bool status = false;
        try
        {
            using (RegistryKey rkEngines = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\"))
            {
                if (rkEngines != null)
                {
                    object objSetup = rkEngines.GetValue("ExcludeFromKnownDlls");
                    if (objSetup != null)
                    {
                        // A value of another registry type makes this cast throw; the catch logs
                        // it and the result is false.
                        string[] savers = (string[])objSetup;

                        foreach (string saver in savers)
                        {
                            if (saver.IndexOf("LowLevelService.dll") != -1)
                            {
                                status = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Failed2DetectIntelMPXTech", ex);
        }
        return status;
    }

    /// <summary>
    /// kill process
    /// </summary>
    private static bool KillProc(System.Diagnostics.Process p)
    {
        // Errors from Kill, such as a process that has already exited, are ignored, and the method
        // returns true in every case so that All in KillProcessesByName keeps going.
        try { p.Kill(); }
        catch { }
        return true;
    }

    #endregion
    /// <summary>
    /// Projection used by GetSpecialFolderPath to turn a matched entry into its path value.
    /// </summary>
    private static string Select(KeyValuePair<string, string> x)
    {
        return x.Value;
    }
}
