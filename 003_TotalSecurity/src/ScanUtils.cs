/*
 * Collects helper routines for a scanning and network-filtering engine: describing the local
 * machine, choosing scan paths, extensions and exclusions, finding the executables of running
 * processes, ending processes, writing and uploading scan logs, and turning URLs into domain
 * filter strings. Most methods catch every exception, log it through AppHost.ErrorLogger.bbh and
 * return a fallback such as an empty string, false, null or a partly filled list, so callers
 * should check results rather than expect throws. Shared state lives mainly in static AppHost
 * members, which the methods read for settings, lookup lists and pause or stop flags; the class
 * itself keeps only a cached node string. GetNodeInfo feeds WriteFinalLogXml, ResolveCsidlPath
 * feeds the scan and exclusion lists, and the URL methods share GetTopLevelDomain and
 * StripPathSuffix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Management;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using TotalSecurityEngine.ElroRel;
using TotalSecurityEngine.ScanningEngine;
using TotalSecurityEngine.Settings;
using System.Threading;
using System.Xml;
using TotalSecurityEngine.Base;
using TotalSecurityEngineCore;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using TotalSecurityEngine.Telemetry;
using TotalLDEngine.Net;
using TotalSecurityEngine.Firewall;
using System.Net.NetworkInformation;
using TotalSecurityEngine.FireNet;
using TotalSecurityEngine.FireNet.WFP;
using TotalSecurityMsi;
using System.Diagnostics.Eventing;
using System.ServiceModel;

/// <summary>
/// Instances hold no state except the cached node string, so a new one can be created wherever
/// needed.
/// </summary>
public sealed class ScanUtils
{
    /// <summary>
    /// Cache for GetNodeInfo; stays null or empty until a BuildNodeInfo call succeeds.
    /// </summary>
    private string nodeInfo;

    public ScanUtils()
    {
    }

    /// <summary>
    /// return node info
    /// </summary>
    /// <returns></returns>
    public string GetNodeInfo()
    {
        // Empty counts the same as null here, so a failed lookup is never kept and is retried on
        // the next call.
        if (string.IsNullOrEmpty(nodeInfo))
        {
            nodeInfo = BuildNodeInfo(Environment.MachineName);
        }
        return nodeInfo;
    }

    /// <summary>
    /// return node info
    /// </summary>
    /// <param name="strSystemName"></param>
    /// <returns></returns>
    public string BuildNodeInfo(string strSystemName)
    {

        string[] msgSplit = new string[3];
        try
        {
            msgSplit[0] = strSystemName;

            IPHostEntry host = null;

            try
            {
                // A failed name lookup returns an empty string at once rather than a partial
                // record.
                host = Dns.GetHostByName(strSystemName);
            }
            catch (Exception)
            {
                return string.Empty;
            }



            IPAddress[] objArray = host.AddressList;

            // Each address is appended with a trailing ';' that is trimmed below; with an empty
            // address list the slot stays null, EndsWith throws, and the outer catch leads to an
            // empty result.
            foreach (IPAddress address in objArray)
            {
                msgSplit[1] += address.ToString() + ";";
            }
            if (msgSplit[1].EndsWith(";"))
            {
                msgSplit[1] = msgSplit[1].Substring(0, msgSplit[1].Length - 1);
            }
            byte[] cMACAddress = new byte[6];

            int icMacAddLength = cMACAddress.Length;
            // Only the first address is passed, cast to int, and SizeFormatter.cgi fills the
            // six-byte buffer; BitConverter then renders it as six hex pairs separated by dashes.
            SizeFormatter.cgi((int)objArray[0].Address, 0, cMACAddress, ref icMacAddLength);
            string cMAC = BitConverter.ToString(cMACAddress, 0, 6);
            msgSplit[2] = cMAC;

            return String.Join("|", msgSplit);

        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|getNodeInfo()|Error : {0}", ex);

        }
        return string.Empty;
    }

    /// <summary>
    /// Return App Data Local Path
    /// </summary>
    /// <returns></returns>
    public string GetLogFolder()
    {
        // The folder is CommonApplicationData followed by AppHost.cyx() and AppHost.csl, created
        // on first use so callers can write into it directly.
        string appDataLocalPath = string.Format("{0}\\{1}\\{2}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppHost.cyx(), AppHost.csl);
        if (!System.IO.Directory.Exists(appDataLocalPath))
        {
            System.IO.Directory.CreateDirectory(appDataLocalPath);
        }
        return appDataLocalPath;
    }

    /// <summary>
    /// Return paths for each scan type
    /// </summary>
    /// <param name="lstScanPath"></param>
    /// <param name="scanType"></param>
    public void AddQuickScanPaths(ref List<string> lstScanPath, TotalSecurityEngine.Base.cEnums.eScanCategory scanType)
    {
        // A null list is replaced so the caller's ref variable always ends up usable; for
        // categories other than QuickScan nothing is added.
        if (lstScanPath == null)
        {
            lstScanPath = new List<string>();
        }
        if (scanType == TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan)
        {
            lstScanPath.Add(ResolveCsidlPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL.CSIDL_PROFILE));
            lstScanPath.Add(ResolveCsidlPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL.CSIDL_PROGRAM_FILES));
            lstScanPath.Add(Path.GetTempPath());
            // A zero result from SizeFormatter.jns() is the case that WriteFinalLogXml reports as
            // 64 bit, and only then is the x86 program folder added.
            if (SizeFormatter.jns() == 0)
            {
                lstScanPath.Add(ResolveCsidlPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL.CSIDL_PROGRAM_FILESX86));
            }
            
            AppHost.ErrorLogger.bbh("Quick Scan Path : {0}", string.Join(",", lstScanPath.ToArray()));
        }
        
    }

    /// <summary>
    /// Returns file extension list
    /// </summary>
    /// <returns></returns>
    public List<string> GetScanExtensionList2()
    {
        // A fixed set of 22 lower-case extensions with the leading dot, so callers must compare
        // extensions in the same form.
        List<string> lstExtensions = null;
        try
        {

            lstExtensions = new List<string>();
            lstExtensions.Add(".exe");
            lstExtensions.Add(".dll");
            lstExtensions.Add(".doc");
            lstExtensions.Add(".docx");
            lstExtensions.Add(".txt");
            lstExtensions.Add(".xls");
            lstExtensions.Add(".xlsx");
            lstExtensions.Add(".pdf");
            lstExtensions.Add(".au3");
            lstExtensions.Add(".py");
            lstExtensions.Add(".bat");
            lstExtensions.Add(".xml");
            lstExtensions.Add(".log");
            lstExtensions.Add(".otf");
            lstExtensions.Add(".ttf");
            lstExtensions.Add(".zip");
            lstExtensions.Add(".rar");
            lstExtensions.Add(".7z");
            lstExtensions.Add(".cab");
            lstExtensions.Add(".msi");
            lstExtensions.Add(".ps1");
            lstExtensions.Add(".cmd");
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|GetScanExtensionList()|Error : {0}", ex);
        }
        return lstExtensions;
    }

    /// <summary>
    /// Returns backgraound process file paths
    /// </summary>
    /// <returns></returns>
    public List<string> ListLoadedModulePaths()
    {
        List<string> lstProcessFilePaths = null;
        Process[] localByName = null;
        try
        {
            // Visits every process and gathers the lower-cased file paths of their loaded modules
            // without duplicates; processes whose modules can't be read fall back to
            // TryGetProcessExecutablePath.
            localByName = Process.GetProcesses();
            lstProcessFilePaths = new List<string>();
            foreach (Process p in localByName)
            {
                // AppHost.cvp works as a pause flag polled every 200 ms before each process, and
                // AppHost.cvq as a stop flag that ends the walk and returns what was gathered so
                // far.
                while (AppHost.cvp)
                {
                    System.Threading.Thread.Sleep(200);
                }
                if (AppHost.cvq)
                {
                    break;
                }
                try
                {
                    try
                    {
                        foreach (ProcessModule pm in p.Modules)
                        {
                            // Lower-casing before Contains makes the duplicate check
                            // case-insensitive; the check is a linear search, so cost grows with
                            // the square of the module count.
                            string pc = pm.FileName.ToLower();

                            if (!lstProcessFilePaths.Contains(pc))
                            {
                                lstProcessFilePaths.Add(pc);
                            }
                        }

                    }
                    catch (Win32Exception)
                    {
                        // Reached when reading p.Modules raises Win32Exception, such as when
                        // access is denied; the path found here is added as returned, without
                        // lower-casing or the duplicate check.
                        string wmQP = string.Empty;

                        if (TryGetProcessExecutablePath(p.Handle, p, out wmQP))
                        {
                            lstProcessFilePaths.Add(wmQP);
                        }
                        wmQP = null;
                    }
                }
                catch (Exception) { }

            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh(String.Format("ScanSystemMemory()|Exception : "), ex);
        }
        finally
        {
            if (localByName != null) localByName = null;
        }
        // Null when Process.GetProcesses itself fails; otherwise a list that may be partial if the
        // stop flag was set.
        return lstProcessFilePaths;
    }

    /// <summary>
    /// Gets the file path from process handle
    /// </summary>
    /// <param name="processHandle"></param>
    /// <param name="process"></param>
    /// <param name="processFilePath"></param>
    /// <returns></returns>
    public bool TryGetProcessExecutablePath(IntPtr processHandle, System.Diagnostics.Process process, out string processFilePath)
    {
        // Tries up to three SizeFormatter calls in turn, each on a handle opened from process.Id
        // and closed by SizeFormatter.cgm in a finally block, and returns true with the first
        // answer that succeeds.
        System.Text.StringBuilder builder = new System.Text.StringBuilder(1024);
        processFilePath = string.Empty;
        try
        {
            // The first attempt runs only when the OS major version is 6 or higher; earlier
            // systems start at the second.
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                IntPtr num = SizeFormatter.cgi(0x400 | 0x0010, 0, (uint)process.Id);
                
                
                if (num != IntPtr.Zero)
                {
                    try
                    {
                        int capacity = builder.Capacity;
                        // capacity starts at the builder's 1024-character size and is passed by
                        // ref so the call can update it.
                        if (SizeFormatter.cgi(num, 0, builder, ref capacity))
                        {
                            processFilePath = builder.ToString();
                            return true;
                        }
                    }
                    finally
                    {
                        SizeFormatter.cgm(num);
                        num = System.IntPtr.Zero;
                    }

                    
                }
            }
            IntPtr hWnd = SizeFormatter.cgi(0x400 | 0x0010, 0, (uint)process.Id);
            if (hWnd != IntPtr.Zero)
            {
                
                try
                {
                    // Success here is a positive return count, unlike the first attempt's boolean
                    // result.
                    if (SizeFormatter.cgi(hWnd, IntPtr.Zero, builder, builder.Capacity) > 0)
                    {
                        processFilePath = builder.ToString();
                        return true;
                    }
                }
                finally
                {
                    SizeFormatter.cgm(hWnd);
                    hWnd = System.IntPtr.Zero;
                }
            }

            IntPtr handle3 = SizeFormatter.cgi(0x0400, 0, (uint)process.Id);
            if (handle3 != IntPtr.Zero)
            {
                
                
                try
                {
                    // Reads a string into the builder, then for each logical drive with its
                    // trailing backslash removed ("C:\" becomes "C:") asks SizeFormatter.jnp for a
                    // value in the same builder, succeeding when the first string starts with it;
                    // processFilePath receives that per-drive value.
                    if (SizeFormatter.job(handle3, builder, builder.Capacity) > 0)
                    {
                        string str = builder.ToString();
                        string pathRoot = Path.GetPathRoot(str);
                        foreach (string str3 in Environment.GetLogicalDrives())
                        {
                            if (SizeFormatter.jnp(str3.TrimEnd(new char[] { '\\' }), builder, builder.Capacity) > 0)
                            {
                                if (str.StartsWith(builder.ToString()))
                                {
                                    str = str.Remove(0, builder.Length);
                                    processFilePath = builder.ToString();
                                    return true;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // builder is set to null here, so the outer finally and the rest of the method
                    // see no builder.
                    builder = null;
                    
                    SizeFormatter.cgm(handle3);
                    handle3 = System.IntPtr.Zero;
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cScanningEngine|GetExecutablePath", ex);
        }
        finally
        {
            builder = null;
        }
        return false;
    }

    /// <summary>
    /// Gets all application Logs to XML
    /// </summary>
    /// <param name="lstApplicationLogs"></param>
    /// <param name="outPutFile"></param>
    /// <returns></returns>
    public bool WriteFinalLogXml(ref List<TotalSecurityEngine.Settings.cLastScanSettings> lstApplicationLogs, string outPutFile)
    {
        // success turns true only after the writer is closed, so false means the output file may
        // be missing or incomplete.
        bool success = false;
        try
        {
            // GetNodeInfo can return an empty string, which then appears as an empty "system"
            // element.
            string system = GetNodeInfo();
            string key = string.Empty;
            // Writes UTF-8 with a standalone declaration; the root "info" holds LangStrings,
            // loginfo, companyinfo and then one "log" element per entry in lstApplicationLogs.
            XmlTextWriter writer = new XmlTextWriter(outPutFile, Encoding.UTF8);
            writer.WriteStartDocument(true);
            writer.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='" + "D:\\Projects\\totalsecurity\\TotalSecurity\\mclog.xsl" + "'");
            

            #region Strings
            writer.WriteStartElement("info");
            writer.WriteStartElement("LangStrings");

            writer.WriteElementString("string20", string.Empty);
            writer.WriteEndElement();
            #endregion

            #region Super Log

            var objScanManager = AppHost.csz;
            // Totals, elapsed time and found count come from the object returned by
            // AppHost.csz.jfp(), not from lstApplicationLogs.
            var objScanPerf = objScanManager.jfp();

            writer.WriteStartElement("loginfo");
            writer.WriteElementString("date", DateTime.Now.ToString());
            writer.WriteElementString("key", key);
            writer.WriteElementString("istrial", "Yes");
            writer.WriteElementString("system", system);
            writer.WriteElementString("scantype", "Quick");
            // The bitness text uses the same SizeFormatter.jns() == 0 test as AddQuickScanPaths.
            writer.WriteElementString("os", string.Format("{0} {1} Bit, Version : {2}", ox.Name, SizeFormatter.jns() == 0 ? "64" : "32", Environment.OSVersion.VersionString));
            writer.WriteElementString("time", objScanPerf.sTimeElapsed);

            writer.WriteElementString("objectscanned", objScanPerf.nTotalFileScanned.ToString());
            writer.WriteElementString("objectfound", objScanPerf.nFoundItem.ToString());
            writer.WriteElementString("cultureinfo", System.Globalization.CultureInfo.CurrentCulture.EnglishName);
            writer.WriteElementString("version", "1.1");
            writer.WriteEndElement();
            #endregion

            #region Proudct Information

            writer.WriteStartElement("companyinfo");
            writer.WriteElementString("productname", AppHost.csl);
            writer.WriteElementString("copyright", AppHost.cyy());

            writer.WriteEndElement();
            #endregion

            #region Scan Logs
            foreach (var logInfo in lstApplicationLogs)
            {
                XmlDocument scanLogInfo = new XmlDocument();
                // A null XmlResolver stops the load from fetching external DTDs or entities
                // referenced by the log file.
                scanLogInfo.XmlResolver = null;
                scanLogInfo.Load(logInfo.LogPath);

                // Assigning InnerXml to itself re-parses each "C" element's content as markup; an
                // element whose content does not parse keeps its old form because the exception is
                // swallowed.
                XmlNodeList nodeCData = scanLogInfo.GetElementsByTagName("C");
                foreach (XmlNode node in nodeCData)
                {
                    try
                    {
                        node.InnerXml = node.InnerXml;
                    }
                    catch (Exception)
                    {
                        
                    }
                    
                }
                // Each log's whole document element is copied in through WriteRaw without
                // escaping, so it must already be well-formed for the combined file to stay valid.
                string innerXML = scanLogInfo.DocumentElement.OuterXml;
                scanLogInfo = null;
                writer.WriteStartElement("log");
                writer.WriteAttributeString("logdate", logInfo.ScanDate.ToString());
                writer.WriteAttributeString("objectscanned", logInfo.SecFileCount.ToString());
                writer.WriteAttributeString("timeelapsed", logInfo.TimeTaken);
                writer.WriteRaw(innerXML);
                writer.WriteEndElement();
            }
            // Closes the "info" root opened at the start; the other sections were closed in their
            // own regions.
            writer.WriteEndElement();
            writer.Close();
            writer = null;
            #endregion

            success = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|GenerateFinalLogXML()|Error : {0}", ex);
        }


        return success;

    }

    /// <summary>
    /// Kills process with input process name
    /// </summary>
    /// <param name="strProcessName"></param>
    public static void KillProcessesByName(string strProcessName)
    {
        Process[] localByName = null;
        // The name is lower-cased before lookup, and GetProcessesByName expects a name without the
        // ".exe" extension.
        localByName = Process.GetProcessesByName(strProcessName.ToLower());
        // All serves as a loop here: the lambda always returns true, so every matching process is
        // visited and a failed Kill on one does not stop the rest.
        localByName.All(x =>
        {
            try
            {
                x.Kill();

            }
            catch (Exception)
            {


            }
            return true;
        });

    }

    /// <summary>
    /// Kills process of the infected system item
    /// </summary>
    /// <param name="cInfectedItem"></param>
    public static void KillProcessForSystemItem(TotalSecurityEngine.Data.cInfectedItemData cInfectedItem)
    {
        try
        {
            string fileName;
            string filePath = cInfectedItem.FilePath;
            // The process name is the file name after the last backslash with its last extension
            // removed, e.g. "C:\Temp\tool.v2.exe" gives "tool.v2"; a name without a dot is used
            // whole.
            fileName = filePath.Substring(filePath.LastIndexOf("\\") + 1);
            string sPname = fileName;

            if (fileName.LastIndexOf(".") != -1)
            {
                sPname = fileName.Substring(0, (fileName.LastIndexOf(".")));
            }

            Process[] localByName = null;
            localByName = Process.GetProcessesByName(sPname);

            // Case-insensitive list of process names that are never ended here; each candidate is
            // tested as its name plus ".exe", and the pattern is not anchored, so "mycmd.exe" also
            // matches through "cmd.exe".
            Regex processText = new Regex(@"(?i)cmd\.exe|conhost\.exe|csrss\.exe|dwm\.exe|lsass\.exe|explorer\.exe|lsm\.exe|unsecapp\.exe|WmiPrvSE\.exe|wininit\.exe|winlogon\.exe|services\.exe|smss\.exe|svchost\.exe|teamviewer\.exe|tv_w32\.exe|tv_x64\.exe|TeamViewer_Desktop\.exe|teamviewer_service\.exe|g2ax_service\.exe|g2ax_user_customer\.exe|g2ax_host\.exe|g2aprocessfactory\.exe|lsrvnt\.exe|techware\.exe|TWHost\.exe|TWServ\.exe|ShowMyPC\.exe|scremote\.exe|aeroadmin\.exe|showmypcssh\.exe");

            foreach (var proc in localByName)
            {
                try
                {
                    if (processText.IsMatch(string.Format("{0}.exe", proc.ProcessName)) == false)
                    {
                        // CloseMainWindow asks a windowed process to close before Kill forces it;
                        // the 200 ms sleeps space out each step before the next process.
                        proc.CloseMainWindow();
                        proc.Kill();
                        Thread.Sleep(200);
                        proc.Dispose();
                        Thread.Sleep(200);
                    }

                }
                catch (Exception ex)
                {
                    // A failure on one process is logged with its name and the loop moves on.
                    AppHost.ErrorLogger.bbh(string.Format("cUtils|KillProcessSystemItem()|:{0}| exception : ", sPname), ex);
                }

            }
            processText = null;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|KillProcessSystemItem()|Error : {0}", ex);

        }

    }

    /// <summary>
    /// Verify is this operating system is windows xp or older
    /// </summary>
    /// <returns></returns>
    public static bool IsWindowsXpOrOlder()
    {
        // Major version 5 satisfies both this and IsWindows2000OrLater, so the two tests overlap.
        return Environment.OSVersion.Version.Major <= 5;
    }
    public static bool IsWindows2000OrLater()
    {
        return Environment.OSVersion.Version.Major >= 5;
    }

    /// <summary>
    /// Returns csidl path for user
    /// </summary>
    /// <param name="csidl"></param>
    /// <returns></returns>
    public string ResolveCsidlPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL csidl)
    {
        // Looks up AppHost.ctb by the enum member's name, e.g. "CSIDL_PROFILE", and returns the
        // first matching value, or null when there is none.
        return AppHost.ctb.Where(x => x.Key.Equals(csidl.ToString())).Select(x => x.Value).FirstOrDefault();
    }

    /// <summary>
    /// Returns string with each character replaced by its negated code minus three
    /// </summary>
    /// <param name="originalText"></param>
    /// <returns></returns>
    public string ApplyCharOffset(string originalText)
    {
        // Each output character is (char)(-c - 3) with 16-bit wrap-around: 'A' (65) gives -68,
        // stored as 65468; applying the method again gives -65471, which wraps to 65, so the
        // transform is its own inverse.
        StringBuilder stringChanged = new StringBuilder(1024);

        char[] characters = originalText.ToCharArray();
        for (int j = 0; j < characters.Length; j++)
        {
            stringChanged.Append((char)(-characters[j] - 3));
        }

        return stringChanged.ToString();
    }

    /// <summary>
    /// returns application folder path
    /// </summary>
    /// <returns></returns>
    public static string GetExecutableDirectory()
    {
        // The folder is the executing assembly's location cut at the last backslash, with no
        // trailing separator.
        var strModulePath = Assembly.GetExecutingAssembly().Location;
        strModulePath = strModulePath.Substring(0, strModulePath.LastIndexOf("\\"));
        return strModulePath;
    }

    /// <summary>
    /// Return all exclusion list for client
    /// </summary>
    /// <param name="lstExclusionFiles"></param>
    public void FillClientExclusionList2(ref List<string> lstExclusionFiles)
    {
        try
        {
            if (lstExclusionFiles == null)
            {
                lstExclusionFiles = new List<string>();
            }
            // Adds lower-cased names of local user accounts, found by asking Win32_UserAccount for
            // entries whose domain equals the machine name, then the log folder, the program
            // folder, the CSIDL_NETHOOD path and System Volume Information on the system drive.
            string machineName = Environment.MachineName;
            ManagementScope scope = new ManagementScope(@"\\.\root\cimv2");
            scope.Connect();

            // The machine name goes into the WQL condition inside single quotes.
            SelectQuery query2 = new SelectQuery("Win32_UserAccount", string.Format("domain='{0}'", machineName));
            ManagementObjectSearcher query3 = new ManagementObjectSearcher(scope, query2);
            foreach (ManagementObject obj2 in query3.Get())
            {

                lstExclusionFiles.Add((obj2["Name"].ToString()).ToLower());

            }

            lstExclusionFiles.Add(GetLogFolder().ToLower());
            lstExclusionFiles.Add(GetExecutableDirectory().ToLower());
            // If ResolveCsidlPath finds no entry it returns null, ToLower throws, and the catch
            // leaves the list with only the entries added before it.
            lstExclusionFiles.Add(ResolveCsidlPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL.CSIDL_NETHOOD).ToLower());
            lstExclusionFiles.Add(string.Format("{0}\\{1}", Environment.GetEnvironmentVariable("systemdrive"), "system volume information").ToLower());
            query3.Dispose();
            scope = null;
            query2 = null;
            query3 = null;


        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|FillClientExclusionList()|Error : {0}", ex);
        }

    }

    /// <summary>
    /// Check if the path provided is folder or file
    /// </summary>
    /// <param name="strPath"></param>
    /// <returns></returns>
    public bool IsDirectory(string strPath)
    {
        try
        {
            // Any failure, including a missing path, returns false, so false does not prove the
            // path is a file.
            FileAttributes attr = File.GetAttributes(strPath);
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Check if given path is there for 
    /// file system redirection
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public bool RequiresFsRedirection(string filePath)
    {
        try
        {
            // A case-insensitive substring search: "C:\Windows\System32\drivers\x.sys" is true,
            // while "C:\Windows\System32" without a trailing backslash is false.
            string strWindowsPath = filePath.ToLower();
            if (strWindowsPath.IndexOf("windows\\system32\\") > -1)
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|CheckIfFsRedirectionIsRequired", ex);
        }
        return false;
    }

    /// <summary>
    /// Returns registry main key
    /// </summary>
    /// <param name="registryMainKeyName"></param>
    /// <returns></returns>
    public static Microsoft.Win32.RegistryKey GetRegistryRootKey(string registryMainKeyName)
    {
        // Full root names are matched case-insensitively, e.g. "HKEY_LOCAL_MACHINE"; short forms
        // such as "HKLM" and any unknown name fall to the default.
        registryMainKeyName = registryMainKeyName.ToLower();
        Microsoft.Win32.RegistryKey regMainKey = null;
        switch (registryMainKeyName)
        {
            case "hkey_classes_root":
                regMainKey = Microsoft.Win32.Registry.ClassesRoot;
                break;
            case "hkey_current_user":
                regMainKey = Microsoft.Win32.Registry.CurrentUser;
                break;
            case "hkey_local_machine":
                regMainKey = Microsoft.Win32.Registry.LocalMachine;
                break;
            case "hkey_current_config":
                regMainKey = Microsoft.Win32.Registry.CurrentConfig;
                break;
            case "hkey_users":
                regMainKey = Microsoft.Win32.Registry.Users;
                break;
            default:
                {
                    // Unknown names map to HKEY_USERS rather than null, so callers always get a
                    // key.
                    regMainKey = Microsoft.Win32.Registry.Users;
                    break;
                }
        }
        return regMainKey;
    }

    /// <summary>
    /// returns process name of the input path
    /// </summary>
    /// <param name="strPath"></param>
    /// <returns></returns>
    public string GetServiceName(string strPath)
    {
        string afterSPlit;
        string sFilePath = string.Empty;
        try
        {
            var contains = strPath.Contains("avira_prefix_testsamples_password");
            // Keeps the file name only up to its first space and rejoins it to the directory,
            // dropping arguments: "C:\Svc\app.exe -k grp" gives "c:\svc\app.exe".
            var beforeSPlit = System.IO.Path.GetFileName(strPath).Split(' ')[0];
            
            afterSPlit = System.IO.Path.GetDirectoryName(strPath);
            
            sFilePath = System.IO.Path.Combine(afterSPlit, beforeSPlit);

            afterSPlit = string.Empty;
            afterSPlit = string.Empty;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|GetServiceName", ex);
        }
        // The result is lower-cased, and is an empty string after an exception.
        return sFilePath.ToLower();
    }

    /// <summary>
    /// merges process and services
    /// </summary>
    /// <param name="lstProcess"></param>
    /// <param name="lstServices"></param>
    /// <returns></returns>
    public List<string> MergeProcessAndServiceNames(List<InstalledService> lstProcess, List<string> lstServices)
    {
        List<string> lstProcessList = null;
        try
        {
            lstProcessList = new List<string>();

            if (lstServices.Count() > 0)
            {
                // Services come first, then one GetServiceName result for each process entry. A
                // null list throws, and the entries added so far are returned.
                lstServices.ForEach(x =>
                {
                    lstProcessList.Add(x);
                });
            }
            if (lstProcess.Count() > 0)
            {
                lstProcess.ForEach(x =>
                {
                    // Each ImagePath is reduced by GetServiceName to a lower-cased path without
                    // arguments, while service names are added unchanged.
                    lstProcessList.Add(GetServiceName(x.ImagePath));
                });
            }

        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|MergeProcessNService", ex);
        }
        return lstProcessList;
    }

    /// <summary>
    /// upload logs for scanning
    /// </summary>
    /// <param name="logInfo"></param>
    internal void UploadScanLog(TotalSecurityEngine.Settings.ScanResultData logInfo)
    {
        UploadService apiService = null;
        try
        {
            // The dump file is named by a new GUID without dashes, 32 hex digits, inside the
            // folder from AppHost.dau().
            string xmlOutPut = @"{0}\{1}.xml";
            string dataFolderPath = AppHost.dau();
            string xmlPathDump;



            Guid gUid = Guid.NewGuid();

            xmlPathDump = string.Format(xmlOutPut, dataFolderPath, gUid.ToString().Replace("-", ""));

            // logInfo, the target path and AppHost.dav() are passed to AppHost.ctc.ckl before the
            // upload reads the file from that path.
            AppHost.ctc.ckl(logInfo, xmlPathDump, AppHost.dav());

            apiService = new UploadService();
            ConnectionResult geterr;
            // The out connection result is not checked, so the later steps run whatever the upload
            // reports; only a thrown exception skips them.
            apiService.UploadFileText("https://log.vendor.example/api/Files", xmlPathDump, out geterr);
            ip.jlb(xmlPathDump);
            // Writes 1 as a DWORD under the name "slts" through AppHost.cxm.
            AppHost.cxm<int>("slts", 1, RegistryValueKind.DWord);

        }

        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|UploadScanLog|", ex);
        }
        finally
        {
            apiService = null;
        }
    }

    /// <summary>
    /// Format bytes for each
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    internal string FormatBytes(Int64 value)
    {
        try
        {
            // Each branch compares against a power of two, from 0x400 (1 KiB) up to 2^60 for EB,
            // and divides in two stages, a shift and then a double division, to keep two decimals:
            // 1,572,864 passes 0x100000, shifts right 10 to 1536, and 1536 / 1024 gives "1.5 MB".
            if (value >= 0x1000000000000000)
            {
                return ((double)(value >> 0x32) / 1024).ToString("0.## EB");
            }
            if (value >= 0x4000000000000)
            {
                return ((double)(value >> 40) / 1024).ToString("0.## PB");
            }
            if (value >= 0x10000000000)
            {
                return ((double)(value >> 30) / 1024).ToString("0.## TB");
            }
            if (value >= 0x40000000)
            {
                return ((double)(value >> 20) / 1024).ToString("0.## GB");
            }
            if (value >= 0x100000)
            {
                return ((double)(value >> 10) / 1024).ToString("0.## MB");
            }
            if (value >= 0x400)
            {
                // Values from 1024 up to just under 1 MiB, e.g. 1536 gives "1.5 KB".
                return (value / 1024.0).ToString("0.##") + " KB";
            }
        }
        catch (Exception ex)
        {

            AppHost.ErrorLogger.bbh("cUtils|FormatBytes|", ex);
        }
        // Smaller and negative values print as whole bytes, e.g. 512 gives "512 Bytes".
        return value.ToString("0 Bytes");

    }

    /// <summary>
    /// collects nFilterID for getting 
    /// proper ID and Check for Prompt user for unkown 
    /// application
    /// </summary>
    /// <param name="nSessionID"></param>
    /// <param name="strAppPath"></param>
    /// <returns></returns>
    public bool IsProcessAllowedForBlock(ulong nSessionID, ref string strAppPath)
    {
        // Defaults to allowed: missing lists, an unknown session, an empty path, a missing file or
        // no matching filter all return true.
        bool retVal = true;
        string strApp;

        try
        {
            if (AppHost.cuj != null && AppHost.cuj.Count > 0 && AppHost.cuk != null && AppHost.cuk.Count() > 0)
            {
                // Finds the first AppHost.cuk entry whose Size() equals nSessionID, then passes
                // that same value to DriverApi.dsu to get the application path.
                var cNet = AppHost.cuk.FirstOrDefault(x => x.Size() == nSessionID);
                if (cNet == null)
                {
                    return retVal;
                }
                strApp = DriverApi.dsu(cNet.Size());
                if (string.IsNullOrEmpty(strApp) == false)
                {
                    TotalSecurityEngine.Firewall.cProcessDetails objFnd = null;
                    // GetOriginalFileName returns the bare file name only when the file exists, so
                    // FilterID is matched against names like "app.exe", not full paths.
                    var nnID = GetOriginalFileName(strApp);
                    if (string.IsNullOrEmpty(nnID) == false)
                    {
                        objFnd = AppHost.cuj.FirstOrDefault(x => x.FilterID == nnID);
                        if (objFnd == null)
                        {
                            return retVal;
                        }
                        // Only on a match are the result and strAppPath changed; otherwise
                        // strAppPath keeps the value the caller passed in.
                        retVal = objFnd.IsAllowed;
                        strAppPath = strApp;
                        objFnd = null;
                    }

                }
                strApp = string.Empty;
                cNet = null;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|IsProcessAllowForBlock(ulong nSessionID, ref bool isApplication)", ex);
        }

        return retVal;
    }

    /// <summary>
    /// Gets orginal file name from the 
    /// provided file path
    /// </summary>
    /// <param name="strFilePath"></param>
    /// <returns></returns>
    public string GetOriginalFileName(string strFilePath)
    {

        string strOrginalName = string.Empty;
        try
        {
            if (File.Exists(strFilePath))
            {
                strOrginalName = System.IO.Path.GetFileName(strFilePath);
            }


        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|sGetFileOrginalName", ex);
        }

        return strOrginalName;
    }

    /// <summary>
    /// returns domain name from url 
    /// </summary>
    /// <param name="sHTTPURL"></param>
    /// <param name="isHostName"></param>
    /// <returns></returns>
    public string GetDomainName(string sHTTPURL, bool isHostName)
    {
        string sDomainName = string.Empty;
        try
        {
            if (string.IsNullOrEmpty(sHTTPURL) == false)
            {
                if (sHTTPURL.Contains("https") || sHTTPURL.Contains("http") || sHTTPURL.Contains("ftp"))
                {
                    Uri MyUri = new Uri(sHTTPURL);
                    sDomainName = MyUri.Host.Replace("www.", "");

                    IPAddress dummyifaddr;
                    // With isHostName set, a host that is not an IP literal is cut to its last two
                    // labels by GetTopLevelDomain; IP hosts stay whole.
                    if (isHostName == true)
                    {
                        if (!IPAddress.TryParse(MyUri.Host.Replace("www.", ""), out dummyifaddr))
                        {
                            sDomainName = GetTopLevelDomain(sDomainName);
                        }
                    }

                    MyUri = null;
                }
                else
                {
                    Uri MyUri = new Uri("http://" + sHTTPURL);
                    sDomainName = MyUri.Host.Replace("www.", "");

                    IPAddress dummyifaddr;
                    if (isHostName == true)
                    {
                        if (!IPAddress.TryParse(MyUri.Host.Replace("www.", ""), out dummyifaddr))
                        {
                            sDomainName = GetTopLevelDomain(sDomainName);
                        }
                    }

                    MyUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            // On any parse error the input is returned unchanged, so the result is not always a
            // bare host.
            sDomainName = sHTTPURL;

            AppHost.ErrorLogger.bbh("cUtils|GetDomainNameFilter", ex);
        }

        return sDomainName;
    }

    public string GetDomainNameFilter(string sHTTPURL)
    {
        string sDomainName = string.Empty;
        try
        {
            if (string.IsNullOrEmpty(sHTTPURL) == false)
            {
                if (sHTTPURL.Contains("https") || sHTTPURL.Contains("http") || sHTTPURL.Contains("ftp"))
                {
                    Uri MyUri = new Uri(sHTTPURL);
                    sDomainName = MyUri.Host.Replace("www.", "");

                    MyUri = null;
                }
                else
                {
                    Uri MyUri = new Uri("http://" + sHTTPURL);
                    sDomainName = MyUri.Host.Replace("www.", "");

                    MyUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            sDomainName = sHTTPURL;

            AppHost.ErrorLogger.bbh("cUtils|GetDomainNameFilter", ex);
        }

        return sDomainName;
    }

    private string GetTopLevelDomain(string sTopDomain)
    {
        string[] urlParts = sTopDomain.Split('.');   // break the host of the current URI
        // Keeps only the last two dot-separated labels: "mail.example.com" becomes "example.com"
        // and "shop.example.co.uk" becomes "co.uk"; names with two or fewer labels are returned as
        // given.
        if (urlParts.Length > 2)
        {
            return urlParts[urlParts.Length - 2] + "."
                + urlParts[urlParts.Length - 1];     // reconstruct the host string
                                                     // using the final two parts
        }

        return sTopDomain;
    }

    /// <summary>
    /// returns domain name from url along with path
    /// </summary>
    /// <param name="sHTTPURL"></param>
    /// <returns></returns>
    public string GetFirewallDomainFilter(string sHTTPURL)
    {
        string sDomainName = string.Empty;
        try
        {
            if (string.IsNullOrEmpty(sHTTPURL) == false)
            {
                if (sHTTPURL.Contains("https") || sHTTPURL.Contains("http"))
                {
                    Uri MyUri = new Uri(sHTTPURL);
                    sDomainName = string.Format("{0}{1}", MyUri.Host.Replace("www.", ""), MyUri.AbsolutePath);

                    IPAddress dummyifaddr;
                    if (!IPAddress.TryParse(MyUri.Host.Replace("www.", ""), out dummyifaddr))
                    {
                        sDomainName = string.Format("{0}{1}", GetTopLevelDomain(MyUri.Host.Replace("www.", "")), MyUri.AbsolutePath);
                    }

                    MyUri = null;
                }
                else
                {
                    Uri MyUri = new Uri("http://" + sHTTPURL);
                    sDomainName = string.Format("{0}{1}", MyUri.Host.Replace("www.", ""), MyUri.AbsolutePath);

                    IPAddress dummyifaddr;
                    if (!IPAddress.TryParse(MyUri.Host.Replace("www.", ""), out dummyifaddr))
                    {
                        sDomainName = string.Format("{0}{1}", GetTopLevelDomain(MyUri.Host.Replace("www.", "")), MyUri.AbsolutePath);
                    }
                    MyUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            sDomainName = sHTTPURL;

            AppHost.ErrorLogger.bbh("cUtils|GetFirewallDomainNameFilter", ex);
        }

        return sDomainName;
    }

    /// <summary>
    /// returns domain name from url 
    /// </summary>
    /// <param name="sHTTPURL"></param>
    /// <returns></returns>
    public string GetHostDomain(string sHTTPURL)
    {
        string sDomainName = string.Empty;
        try
        {
            if (string.IsNullOrEmpty(sHTTPURL) == false)
            {
                if (sHTTPURL.Contains("https") || sHTTPURL.Contains("http"))
                {
                    Uri MyUri = new Uri(sHTTPURL);
                    sDomainName = MyUri.Host.Replace("www.", "");

                    MyUri = null;
                }
                else
                {
                    Uri MyUri = new Uri("http://" + sHTTPURL);
                    sDomainName = MyUri.Host.Replace("www.", "");

                    MyUri = null;
                }
            }
        }
        catch (Exception ex)
        {
            sDomainName = sHTTPURL;

            AppHost.ErrorLogger.bbh("cUtils|GetDomainNameFilter", ex);
        }

        return sDomainName;
    }

    public string GetWhiteListFilter(string sHTTPURL)
    {
        string sDomainName = string.Empty;
        try
        {
            sDomainName = sHTTPURL.Replace("http://www.", "@@||").Replace("https://www.", "@@||").Replace("http://", "@@||").Replace("https://", "@@||");
            sDomainName = StripPathSuffix(sDomainName);
        }
        catch (Exception ex)
        {
            sDomainName = sHTTPURL;

            AppHost.ErrorLogger.bbh("cUtils|GetFilterWhiteList", ex);
        }

        return sDomainName;
    }

    /// <summary>
    /// returns url without the part after the last slash
    /// </summary>
    /// <param name="sHTTPURL"></param>
    /// <returns></returns>
    public string StripPathSuffix(string sHTTPURL)
    {
        string sDomainName = string.Empty;
        try
        {
            // Everything from the last "/" on is dropped; with no slash the result is an empty
            // string rather than the input, e.g. "@@||example.com" gives "".
            int nlastIndex = sHTTPURL.LastIndexOf("/");

            if (nlastIndex >= 0)
            {
                sDomainName = sHTTPURL.Substring(0, nlastIndex);
            }
        }
        catch (Exception ex)
        {
            sDomainName = sHTTPURL;

            AppHost.ErrorLogger.bbh("cUtils|GetFilterWhiteList", ex);
        }

        return sDomainName;
    }

    /// <summary>
    /// Finds if form validated IP 
    /// </summary>
    /// <param name="IP"></param>
    /// <returns></returns>
    public bool IsValidIPv4(string IP)
    {
        bool result = false;

        try
        {
            Regex regex = new Regex("^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            if (string.IsNullOrEmpty(IP))
            {
                result = false;
            }
            else
            {
                result = regex.IsMatch(IP);
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|IsValidIP|", ex);
        }
        return result;
    }

    /// <summary>
    /// Finds if the drive is external
    /// </summary>
    /// <param name="driveLetter"></param>
    /// <returns></returns>
    public bool IsExternalDisk(string driveLetter)
    {
        bool result = false;

        try
        {
            // A trailing backslash is removed so "E:\" compares equal to a logical disk DeviceID
            // such as "E:".
            driveLetter = driveLetter.TrimEnd('\\');

            var diskJockey = new ManagementObjectSearcher("select DeviceID, MediaType,InterfaceType from Win32_DiskDrive");

            // Walks each physical disk to its partitions and then their logical disks, and for the
            // disk whose DeviceID matches returns true when MediaType contains "external" or
            // InterfaceType contains "usb".
            foreach (ManagementObject disk in diskJockey.Get())
            {
                ManagementObjectCollection partitionCollection =
                    new ManagementObjectSearcher(string.Format("associators of {{Win32_DiskDrive.DeviceID='{0}'}} where AssocClass = Win32_DiskDriveToDiskPartition",
                                                  disk["DeviceID"])).Get();



                foreach (ManagementObject partition in partitionCollection)
                {
                    if (partition != null)
                    {
                        ManagementObjectCollection driveCollection =
                            new ManagementObjectSearcher(
                            string.Format("associators of {{Win32_DiskPartition.DeviceID='{0}'}} where AssocClass= Win32_LogicalDiskToPartition",
                                          partition["DeviceID"])).Get();

                        

                        foreach (ManagementObject drive in driveCollection)
                        {
                            if (drive != null)
                            {
                                var logicalDisk = new ManagementObjectSearcher(string.Format("select DeviceID from Win32_LogicalDisk where Name='{0}'", drive["Name"]));
                                ManagementObject driveNr = (ManagementObject)logicalDisk.Get().Cast<ManagementObject>().First();

                                if (driveLetter.ToLowerInvariant().Equals(driveNr["DeviceID"].ToString().ToLowerInvariant()))
                                {
                                     // A null MediaType or InterfaceType makes ToString throw; the
                                     // catch logs it and returns the result found so far.
                                     if(disk["MediaType"].ToString().ToLowerInvariant().Contains("external")
                                            || disk["InterfaceType"].ToString().ToLowerInvariant().Contains("usb"))
                                    {
                                        result = true;
                                        // break leaves only the innermost loop; the outer loops
                                        // keep running but result stays true.
                                        break;
                                    }
                                }

                                driveNr = null;
                                logicalDisk = null;

                            }
                        }
                    }


                }
                
            }



        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|IsExternalDisk|", ex);
        }
        return result;
    }

    /// <summary>
    /// Verify is SSL interception is possible on the system
    /// for the given application
    /// </summary>
    /// <param name="cNet"></param>
    /// <returns></returns>
    public bool IsSslAllowed(ProcessRecord cNet)
    {
        bool bAllow = true;
        try
        {
            // The path comes from DriverApi.dsu for the record's ParentId; an empty path leaves
            // interception allowed.
            string firePath = DriverApi.dsu(cNet.ParentId);
            if (string.IsNullOrEmpty(firePath) == false)
            {
                // A path containing the fixed browser name in any case blocks interception only
                // while AppHost.cud is true; otherwise the whole path is compared,
                // case-insensitively, with each entry of AppHost.cue.
                if (firePath.IndexOf("firefox", StringComparison.OrdinalIgnoreCase) >= 0 && AppHost.cud == true)
                {
                    bAllow = false;
                }
                else if (AppHost.cue != null)
                {
                    if (AppHost.cue.FirstOrDefault(process => process.Equals(firePath, StringComparison.OrdinalIgnoreCase)) != null)
                    {
                        bAllow = false;
                    }
                }
            }

            firePath = string.Empty;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|IsAllowSSl", ex);
        }
        return bAllow;
    }

    /// <summary>
    /// Validate if service pack1 is installed
    /// </summary>
    /// <returns></returns>
    public bool CheckServicePack1Installed(ref string strErrInf, ref string strSPFile)
    {
        bool success = true;
        try
        {
            // strSPFile receives this base address plus a suffix chosen by case; the checks run
            // only on version 6.1, and other versions return true with both ref arguments
            // untouched.
            string exePath = @"https://setup.vendor.example/prod/getspsetup?updt=";
            if (Environment.OSVersion.Version.Major == 6 & Environment.OSVersion.Version.Minor == 1)
            {
                // A missing CurrentBuild value defaults to "8000", which passes the build test; a
                // build above 32767 overflows Int16 and lands in the catch with success still
                // true.
                short sBuildNumber = Convert.ToInt16(Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion", "CurrentBuild", "8000"));
                if (sBuildNumber < 7601)
                {
                    strErrInf = Localizer.ffj("IDS_SP1");
                    success= false;
                    if (SizeFormatter.jns() == 0)
                    {
                        strSPFile = string.Format("{0}{1}", exePath, "win764sp");
                    }
                    else
                    {
                        strSPFile = string.Format("{0}{1}", exePath, "win732sp");
                    }

                }
                else if (SizeFormatter.jns() == 0 && IsSecurityPatchInstalled() == false )
                {
                    // Builds at or above 7601 check the hotfix list only when SizeFormatter.jns()
                    // returns 0.
                    strErrInf = Localizer.ffj("IDS_SECURITYPDATE");
                    success = false;
                    strSPFile = string.Format("{0}{1}", exePath, "win764patch");
                }

                if(success == false)
                {
                    // Any failure on this version writes true to the "firewallauto" setting
                    // through AppHost.cxm.
                    AppHost.cxm<bool>("firewallauto", true, RegistryValueKind.DWord);
                }
                


            }
        }
        catch (Exception crr)
        {
            AppHost.ErrorLogger.bbh("cUtils|IsServicePack1Installed", crr);
        }


        return success;
    }

    /// <summary>
    /// Check if Security Patch is available
    /// </summary>
    /// <returns></returns>
    private bool IsSecurityPatchInstalled()
    {
        bool bSuccess = false;
        try
        {
            // Strips "KB" from each HotFixID and succeeds on the first number at or above 3033929;
            // an ID that does not parse as an integer throws and ends the search with false.
            ManagementObjectSearcher quFix = new ManagementObjectSearcher("SELECT HotFixID FROM Win32_QuickFixEngineering");
            ManagementObjectCollection quFixResult = quFix.Get();
            int nCount;
            foreach (ManagementObject pt in quFixResult)
            {
                if (pt["HotFixID"] != null)
                {
                    nCount = Convert.ToInt32(pt["HotFixID"].ToString().Replace("KB", ""));
                    if (nCount >= 3033929)
                    {
                        bSuccess = true;
                        AppHost.ErrorLogger.bbh("Security Update found: {0}", nCount);
                        break;
                    }
                    
                }
            }
        }
        catch(Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|SecurityKBUpdated", ex);
        }
        return bSuccess;
    }

    /// <summary>
    /// To check whether system requires restart
    /// </summary>
    /// <returns></returns>
    public bool IsRestartPending()
    {
        RegistryKey key;
        bool success = false;
        try
        {
            key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager");

            using (key)
            {
                if (key != null)
                {
                    // PendingFileRenameOperations is read as string[]; a value of another type
                    // makes the cast throw, and the method returns false.
                    object obj_PROVIDOR = key.GetValue("PendingFileRenameOperations");
                    if(obj_PROVIDOR != null)
                    {

                        var array = (string[])obj_PROVIDOR;
                        foreach (string Element in array)
                        {
                            // True only when some entry contains the fixed marker text, compared
                            // case-sensitively, so other pending renames do not count.
                            if (Element.IndexOf("norterix_aftupdt") != -1)
                            {
                                success = true;
                                break;
                            }

                        }
                    }
                    
                }

            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.bbh("cUtils|isRestartPending", ex);
        }

        return success;
    }
}
