/*
 * Gathers the programs Windows starts automatically into cStartupItem records and can remove them
 * or add new logon tasks. Sources are registry keys listed in RegistryPaths, read in the default
 * view and, on x64 systems, in an explicit 32- or 64-bit view, plus the user and common Startup
 * folders and Task Scheduler tasks. LoadStartupDetails runs one scan by clearing state and calling
 * each source in turn, and every source turns an entry into a path and arguments and passes it to
 * AddFoundItem. AddFoundItem adds file details, appends the item to m_Suspicious and notifies
 * handlers registered through AddItemAdded. After the scan, startupItems holds m_Suspicious
 * reduced to one item per Name. Removal dispatches on StartupType and uses the Location, Name and
 * ValueName stored at discovery, and failures are logged rather than thrown.
 */
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using eStartupType = TotalSecurityEngine.Base.cEnumsAll.eStartupType;
using eScanStatus = TotalSecurityEngine.Base.cEnumsAll.eScanStatus;
using CSIDL = TotalSecurityEngine.Base.cEnumsAll.CSIDL;
using OsBitness = TotalSecurityEngine.Base.cEnumsAll.OsBitness;

public sealed class StartupManager2
{
    private Int32 m_NormalImportance = 0;
    /// <summary>
    /// Every item found during the current scan, duplicates included; it is created lazily by
    /// AddFoundItem or LoadStartupDetails and is cleared at the start of each scan.
    /// </summary>
    private List<cStartupItem> m_Suspicious = null;
    /// <summary>
    /// Result of the last LoadStartupDetails call: m_Suspicious reduced to one entry per Name; it
    /// stays empty if the scan throws before the final step.
    /// </summary>
    public List<cStartupItem> startupItems = null;

    public delegate void ItemAddedHandler(cStartupItem item);

    /// <summary>
    /// Handlers called once for each item as soon as AddFoundItem records it, so a caller can show
    /// items while the scan is still running.
    /// </summary>
    private ItemAddedHandler m_ItemAdded;

    /// <summary>
    /// When false, AddFoundItem skips icon encoding, and IconBase64 and DisplayIconPath are left
    /// null and empty.
    /// </summary>
    bool m_virusDB = true;
    /// <summary>
    /// Used by LoadStartupDetails to resolve the Startup folder locations from CSIDL values.
    /// </summary>
    private ScanUtils m_ScanUtils = new ScanUtils();

    public StartupManager2(bool virusDB = true)
    {

        m_virusDB = virusDB;
    }

    private static string ColorCodeForVisual = "";

    /// <summary>
    /// Subscribes a handler without a lock: the combined delegate is stored only if m_ItemAdded
    /// still holds the value read at the start of the loop.
    /// </summary>
    public void AddItemAdded(ItemAddedHandler startupFound)
    {
        ItemAddedHandler oldSubscribedMethosd, newSubscribedMethods;
        bool exchanged;
        do
        {
            oldSubscribedMethosd = m_ItemAdded;
            newSubscribedMethods = (ItemAddedHandler)Delegate.Combine(oldSubscribedMethosd, startupFound);
            // CompareExchange returns the value it found, so a mismatch means another thread
            // changed the handler list in the meantime and the loop retries with the fresh value,
            // so no subscription is lost.
            var resultDelegate = Interlocked.CompareExchange(ref m_ItemAdded, newSubscribedMethods, oldSubscribedMethosd);
            exchanged = (resultDelegate == oldSubscribedMethosd);
        } while (!exchanged);
    }

    /// <summary>
    /// Mirror of AddItemAdded, using the same compare-and-swap retry so that concurrent removals
    /// and additions don't overwrite each other.
    /// </summary>
    public void RemoveItemAdded(ItemAddedHandler startupFound)
    {
        ItemAddedHandler oldSubscribedMethosd, newSubscribedMethods;
        bool exchanged;
        do
        {
            oldSubscribedMethosd = m_ItemAdded;
            // Delegate.Remove drops the last matching occurrence and returns null once no handlers
            // remain, which turns off notifications in AddFoundItem.
            newSubscribedMethods = (ItemAddedHandler)Delegate.Remove(oldSubscribedMethosd, startupFound);
            var resultDelegate = Interlocked.CompareExchange(ref m_ItemAdded, newSubscribedMethods, oldSubscribedMethosd);
            exchanged = (resultDelegate == oldSubscribedMethosd);
        } while (!exchanged);
    }

    /// <summary>
    /// Adds a startup type item to the pool of threats found. Call this 
    /// function only when a startup type malware is found.
    /// </summary>
    public void AddFoundItem(string title, string binPath, string args, string user,
        eStartupType type, string location, string VisualLocation, bool enabled)
    {
        try
        {
            cStartupItem item;
            if (m_Suspicious == null)
            {
                m_Suspicious = new List<cStartupItem>();
            }
            // binPath is normalised before it is split, so FileName and DirPath come from the
            // cleaned string.
            binPath = PathResolver.CleanString(binPath);
            string fileCompany = string.Empty;
            string fileDescription = string.Empty;
            string strBase64Icon;
            string file_name = Path.GetFileName(binPath);
            string file_directory = Path.GetDirectoryName(binPath);

            strBase64Icon = null;
            var action = eScanStatus.None;
            // Version info is read only for an existing file, not a folder, with environment
            // variables expanded, for example %windir%. Everything else is marked NotScanned and
            // keeps empty company and description.
            if (!NativeMethods.IsFolderType(binPath) && File.Exists(System.Environment.ExpandEnvironmentVariables(binPath)))
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(System.Environment.ExpandEnvironmentVariables(binPath));
                fileCompany = versionInfo.CompanyName;
                fileDescription = versionInfo.FileDescription;
                if (m_virusDB)
                {
                    // The icon is encoded from the unexpanded binPath, whereas the existence check
                    // above used the expanded form.
                    strBase64Icon = IconEncoder.EncodeFileIcon(binPath);
                }
                action = eScanStatus.Clean;
                versionInfo = null;
            }
            else
            {
                action = eScanStatus.NotScanned;
            }
            // Checked before the item is added, so the first item with a given title gets false
            // and every later one with the same title gets true.
            bool duplicate_Item = ((m_Suspicious.Where((search_name) => search_name.Name == title).Count() > 0));
            string DisplayedName = title;
            // Example: a 40-character title keeps its first 35 characters plus "...", giving a
            // 38-character DisplayName, while Name keeps the full title for matching and removal.
            if (title.Length > 35)
            {
                DisplayedName = title.Substring(0, 35) + "...";
            }
            // Path is stored lowercased, so later uses such as AddNewStartupItem see the lowercase
            // form.
            item = new cStartupItem
            {
                Name = title,
                DisplayName = DisplayedName,
                Path = binPath.ToLower(),
                Location = location,
                User = user,
                StartupType = type,
                Args = args,
                ItemEnabled = enabled,
                Company = fileCompany,
                Desc = fileDescription,
                ScanStatus = action,
                IconBase64 = strBase64Icon,
                ValueName = VisualLocation,
                isDupilcate = duplicate_Item,
                DirPath = file_directory,
                FileName =file_name,
                DisplayIconPath =(strBase64Icon != null? strBase64Icon.Replace("file://","").Replace('/','\\') :"")
                
            };
            m_Suspicious.Add(item);
            // Handlers run synchronously on the scanning thread, and an exception thrown by a
            // handler is caught and logged below like any other failure.
            if (m_ItemAdded != null)
            {
                m_ItemAdded(item);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|AddFoundItem|", ex);
        }
    }
    /// <summary>
    /// Get startup Items from 32 bit view
    /// </summary>
    /// <param name="is_operatingSystem_32bit"></param>
    private void GetStatupItemsFromReg32_64(bool is_operatingSystem_32bit)
    {
        try
        {
            foreach (string path in RegistryPaths.RegCheckSoftware32)
            {
                GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind.LocalMachine, path);
            }
            foreach (string path in RegistryPaths.RegCheckSoftware64)
            {
                GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind.CurrentUser, path);
            }
            foreach (var path in RegistryPaths.RegcheckProductionSoftware)
            {
                // On an x64 OS each production path is read twice: once in an explicit view
                // (64-bit when the flag is true, 32-bit otherwise) and once in the default view
                // below. On other systems only the default view is read.
                if (NativeMethods.GetOsArchitecture() == OsBitness.x64)
                {
                    if (is_operatingSystem_32bit)
                        GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind.LocalMachine, path, RegistryHelper.RegistryViewKind.Registry64);
                    else
                        GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind.LocalMachine, path, RegistryHelper.RegistryViewKind.Registry32);
                }
                GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind.LocalMachine, path);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|GetStatupItemsFromReg32_64|", ex);
        }
    }
    /// <summary>
    /// Get Startup Items from Sepecified view
    /// </summary>
    /// <param name="strlocation"></param>
    /// <param name="strRegLocation"></param>
    /// <param name="rv"></param>
    private void GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind strlocation, string strRegLocation, RegistryHelper.RegistryViewKind rv)
    {
        try
        {
            if (!string.IsNullOrEmpty(strRegLocation))
            {
                // HKEY_LOCAL_MACHINE
                if (strlocation == RegistryAccessor.RegistryHiveKind.LocalMachine)
                {
                    try
                    {
                        // OpenHiveKey selects the view explicitly, and the subkey is opened
                        // read-only.
                        RegistryKey key = RegistryHelper.OpenHiveKey(RegistryHive.LocalMachine,
                            rv == RegistryHelper.RegistryViewKind.Registry32 ? RegistryHelper.RegistryViewKind.Registry32 : RegistryHelper.RegistryViewKind.Registry64).OpenSubKey(strRegLocation, false);
                        if (key != null)
                        {
                            string[] keyvalue = key.GetValueNames();
                            foreach (string strValue in keyvalue)
                            {
                                // Missing or empty values are skipped; non-string data such as a
                                // DWORD is turned into its text form by Convert.ToString before it
                                // is parsed.
                                string regItemValue = Convert.ToString(key.GetValue(strValue, string.Empty));
                                if (!string.IsNullOrEmpty(regItemValue))
                                {
                                    string trimmed_StartupPath = "", args = "";
                                    CleanPath(regItemValue, out trimmed_StartupPath, out args);
                                    // Location is the hive kind's name, a backslash, then the
                                    // subkey path. RemoveRegistryStartupItem later splits it at
                                    // the first backslash, and the value name is stored as
                                    // ValueName so that exact value can be deleted.
                                    AddFoundItem(strValue, trimmed_StartupPath, args, System.Environment.UserName, eStartupType.Registry32View, string.Format("{0}\\{1}", strlocation.ToString(), strRegLocation), strValue, true);
                                }
                                regItemValue = null;
                            }
                            key.Close();
                            key = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError("cStartupManager|GetStatupItemFromSpecifiedView| inner|", ex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|GetStatupItemFromSpecifiedView|", ex);
        }
    }
    /// <summary>
    /// Get StartupItem from DefaultView
    /// </summary>
    /// <param name="strlocation"></param>
    /// <param name="strRegLocation"></param>
    private void GetStatupItemFromSpecifiedView(RegistryAccessor.RegistryHiveKind strlocation, string strRegLocation)
    {
        try
        {
            if (!string.IsNullOrEmpty(strRegLocation))
            {
                RegistryKey key = null;
                // HKEY_LOCAL_MACHINE
                if (strlocation == RegistryAccessor.RegistryHiveKind.LocalMachine)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegLocation, RegistryKeyPermissionCheck.Default);
                }
                else if (strlocation == RegistryAccessor.RegistryHiveKind.CurrentUser)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegLocation, RegistryKeyPermissionCheck.Default);
                }
                if (key != null)
                {
                    if (key.ValueCount > 0)
                    {
                        string[] keyvalue = key.GetValueNames();
                        foreach (string strValue in keyvalue)
                        {
                            string regItemValue = Convert.ToString(key.GetValue(strValue, string.Empty));
                            if (!string.IsNullOrEmpty(regItemValue))
                            {
                                string trimmed_StartupPath = "", arg = "";
                                CleanPath(regItemValue, out trimmed_StartupPath, out arg);
                                // Here Location is key.Name, the full key path that begins with
                                // the hive name, for example "HKEY_CURRENT_USER\...".
                                // RemoveRegistryStartupItem splits it at the first backslash to
                                // reopen the key.
                                AddFoundItem(strValue, trimmed_StartupPath, arg, System.Environment.UserName, eStartupType.RegistryDefault_64_32_view, key.Name, strValue, true);
                            }
                            regItemValue = null;
                        }
                    }
                    key.Close();
                    key = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|GetStatupItemFromDefaultView|", ex);
        }
    }

    /// <summary>
    /// Splits a registry command line into executable and arguments with three attempts: the whole
    /// string if it is already an accessible file, then SplitCommandLine, then
    /// FindExecutablePrefix. If all of them fail, the whole string is used as the path with empty
    /// arguments.
    /// </summary>
    public void CleanPath(string strPath, out string strTrimmedPath, out string strArgs)
    {
        try
        {
            strArgs = strTrimmedPath = string.Empty;
            if (PathHelper.IsAccessibleFile(strPath))
            {
                strTrimmedPath = strPath;
            }
            else
            {
                if (!PathHelper.SplitCommandLine(strPath, out strTrimmedPath, out strArgs))
                {
                    if (!PathHelper.FindExecutablePrefix(strPath, out strTrimmedPath, out strArgs))
                    {
                        strTrimmedPath = strPath;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // On an exception both outputs are empty, so the caller passes an empty path to
            // AddFoundItem and the item is marked NotScanned.
            strTrimmedPath = strArgs = string.Empty;
            RegionCatalog.Logger.LogError("cStartupManager|CleanPath|", ex);
        }
    }
    /// <summary>
    /// Deletes all the files in a folder
    /// </summary>
    /// <param name="strFolderPath"></param>
    /// <returns></returns>
    public bool DeleteFilesFromFolder(string strFolderPath)
    {
        bool bIsDeleted = false;
        try
        {
            if (Directory.Exists(strFolderPath))
            {
                string[] Files = Directory.GetFiles(strFolderPath);
                foreach (string File in Files)
                {
                    try
                    {
                        if (System.IO.File.Exists(File))
                        {
                            // Matching processes are ended first, because a file that a running
                            // process holds open usually can't be deleted.
                            ScanUtils.KillProcessesByName(File);
                            try
                            {
                                System.IO.File.Delete(File);
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // An access-denied error can come from the read-only attribute, so
                                // the attributes are reset to Normal and the delete is tried once
                                // more; a second failure falls to the silent catch.
                                System.IO.File.SetAttributes(File, System.IO.FileAttributes.Normal);
                                System.IO.File.Delete(File);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            bIsDeleted = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|DeleteFilesFromFolder|", ex);
        }
        return bIsDeleted;
    }
    /// <summary>
    /// Get StartupItems
    /// </summary>
    /// <param name="is_operatingSystem_32bit"></param>
    public void LoadStartupDetails(bool is_operatingSystem_32bit)
    {
        try
        {
            DeleteFilesFromFolder(RegionCatalog.GetStartupItemsTempFolder());
            if (m_Suspicious == null)
            {
                m_Suspicious = new List<cStartupItem>();
            }
            else
            {
                m_Suspicious.Clear();
            }
            if (startupItems == null)
            {
                startupItems = new List<cStartupItem>();
            }
            else
            {
                startupItems.Clear();
            }
            GetStatupItemsFromReg32_64(is_operatingSystem_32bit);
            // Each Startup folder has its own try block, so a failure resolving or reading one
            // folder still lets the other folder and the task scan run.
            try
            {
                AddStartupFolder(m_ScanUtils.GetCsidlPath(CSIDL.CSIDL_STARTUP));
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("cStartupManager|GetStartup()-->AddStartupFolder() 1|", ex);
            }
            try
            {
                AddStartupFolder(m_ScanUtils.GetCsidlPath(CSIDL.CSIDL_COMMON_STARTUP));
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("cStartupManager|GetStartup()-->AddStartupFolder() 2|", ex);
            }
            LoadOtherTasks();
            // Deduplication is by Name only, so two sources that report the same title end up as
            // one item in startupItems, while m_Suspicious keeps both.
            startupItems = EnumIterators.DistinctByLazy(m_Suspicious, a => a.Name).ToList();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|Get_StartManagerDetails|", ex);
        }
    }
    /// <summary>
    /// Add startup files from special folders.
    /// </summary>
    /// <param name="strPath"></param>
    private void AddStartupFolder(string strPath)
    {
        try
        {
            if (string.IsNullOrEmpty(strPath) || !Directory.Exists(strPath))
            {
                return;
            }
            string[] files = Directory.GetFiles(strPath);
            for (int nCounter = 0; nCounter < files.Length; ++nCounter)
            {
                string strFullPath = files[nCounter];
                string file_name = Path.GetFileName(strFullPath);
                if (Path.GetExtension(strFullPath) == ".lnk")
                {
                    // Shortcuts whose target can't be resolved are skipped, and the item records
                    // the target path and arguments, not the .lnk path.
                    if (!PathHelper.ResolveShortcut(strFullPath
                        , out string tempLnkPath, out string tempLnkArgs))
                        continue;
                    AddFoundItem(file_name, tempLnkPath
                       , tempLnkArgs, System.Environment.UserName
                       , eStartupType.StartupFolder, strPath, "", true);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|AddStartupFolder|", ex);
        }
    }
    /// <summary>
    /// Get startup items from Windows Task Scheduler
    /// </summary>
    public void LoadOtherTasks()
    {
        try
        {
            GetOtherTask();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|getOtherTask|", ex);
        }
    }

    /// <summary>
    /// Removes rows whose column values are all equal, using DataRowComparer. CopyToDataTable
    /// throws on an empty input table because it has no rows to copy.
    /// </summary>
    private DataTable RemoveDuplicateRows(DataTable table)
    {
        IEnumerable<DataRow> distinctRows = table.AsEnumerable().Distinct(DataRowComparer.Default);
        DataTable result = distinctRows.CopyToDataTable();
        return result;
    }

    /// <summary>
    /// Translates the built-in Users group SID into its localized account name, such as
    /// "BUILTIN\Users" on an English system, and returns an empty string if the translation fails.
    /// </summary>
    public string GetUserGroups2()
    {
        SecurityIdentifier user_group_sid = null;
        string userGroups;
        try
        {
           user_group_sid = 
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
           userGroups = 
                user_group_sid.Translate(typeof(NTAccount)).Value;
            return userGroups;
        }
        catch (Exception ex)
        {
            
            RegionCatalog.Logger.LogError("cStartupManager|GetUserGroups()| ", ex);
        }
        finally
        {
            user_group_sid = null;
        }
        return "";
    }

    /// <summary>
    /// Visits the root task folder, its subfolders and their subfolders, three levels in all; tasks
    /// in deeper folders are not enumerated. Returns false only when the TaskService work throws.
    /// </summary>
    private bool GetOtherTask()
    {
        try
        {
            // Get the service on the local machine
            using (TaskService ts = new TaskService())
            {
                // Get the root tasks

                getFoldersFromDir_planetmint_TaskFolder(ts.RootFolder);
                foreach (TaskFolder tf in ts.RootFolder.SubFolders)
                {
                    getFoldersFromDir_planetmint_TaskFolder(tf);
                    if (tf.SubFolders.Count > 0)
                    {
                        foreach (TaskFolder tf2 in tf.SubFolders)
                        {
                            getFoldersFromDir_planetmint_TaskFolder(tf2);
                        }
                    }
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|GetStartupItemsFromTaskSchedule|", ex);
        }
        return false;
    }

    /// <summary>
    /// A task is added at most once: the trigger loop breaks after the first add. A task with no
    /// triggers is never added, and neither is one whose first action is not Execute, even if a
    /// later action is.
    /// </summary>
    private void getFoldersFromDir_planetmint_TaskFolder(TaskFolder Folder)
    {
        // Enumerates tasks
        TaskCollection col = Folder.Tasks;
        if (col != null)
        {
            foreach (Task task in col)
            {
                foreach (Trigger trigger in task.Definition.Triggers)
                {
                    if (task.Definition.Actions.Count > 0)
                    {
                        if (task.Definition.Actions[0].ActionType == TaskActionType.Execute)
                        {
                            AddTaskStartupItem(task);
                            break;
                        }
                    }
                }
            }
        }
        col.Dispose();
        col = null;
    }

    /// <summary>
    /// The caller has already checked that the first action is Execute, which makes the ExecAction
    /// cast valid. Disabled tasks are skipped, so every task item is recorded as enabled, with an
    /// empty user and the string "TaskSchedule" as Location.
    /// </summary>
    public void AddTaskStartupItem(Task task)
    {
        try
        {
            string taskpath = task.Path;
            ExecAction a = (ExecAction)task.Definition.Actions[0];
            bool status = task.State == TaskState.Disabled;
            if(!status)
            {
                // The args passed on hold the task's arguments alone, so a task made again from
                // the item runs with the same arguments.
                string cmdValue = a.Arguments;
                AddFoundItem(task.Name.ToString(), a.Path, cmdValue, "", eStartupType.TaskSchedule,
                    eStartupType.TaskSchedule.ToString(), "", task.State == TaskState.Disabled ? false : true);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|AddTaskDetailsStartupItem|", ex);
        }
    }


    /// <summary>
    /// Removes a startup item from the list of suspicious items. These items are found in win32,win64,task folder and special folder
    /// </summary>
    /// <param name="item">Reference to the startup item to be removed.</param>
    /// <param name="allitems"></param>
    public bool RemoveStartupItem(cStartupItem item, bool allitems)
    {
        bool bRet = false;
        try
        {
            if (allitems)
            {
                // m_Suspicious must have been filled by a scan first; if it is null, the exception
                // is logged and false is returned.
                var all_malware_startup_malware_items = m_Suspicious.Where(st => (st.ScanStatus ==
                (eScanStatus.NormalDisabled) || (st.ScanStatus == eScanStatus.NormalEnabled) ||
                (st.ScanStatus == eScanStatus.NotScanned)));

                // All is used only to visit every element: the lambda always returns true, so All
                // never stops early, and the outcome of each removal is not checked.
                all_malware_startup_malware_items.All(st =>
                {
                    switch (st.StartupType)
                    {
                        case eStartupType.TaskSchedule:
                            // The task is deleted by item.Name, which AddTaskStartupItem set from
                            // the task's own name.
                            RegionCatalog.TaskManager.DeleteRegistrySchedule(st.Name, false);
                            break;
                        case eStartupType.RegistryDefault_64_32_view:
                        case eStartupType.Registry32View:
                            RemoveRegistryStartupItem(st);
                            break;
                        case eStartupType.StartupFolder:
                            RemoveStartupFolderItem(st);
                            break;
                    }
                    return true;
                });
            }
            else
            {
                switch (item.StartupType)
                {
                    case eStartupType.TaskSchedule:
                        RegionCatalog.TaskManager.DeleteRegistrySchedule(item.Name, false);
                        break;
                    case eStartupType.RegistryDefault_64_32_view:
                    case eStartupType.Registry32View:
                        RemoveRegistryStartupItem(item);
                        break;
                    case eStartupType.StartupFolder:
                        RemoveStartupFolderItem(item);
                        break;
                }
                // The single-item path returns true once the removal is dispatched, even if the
                // removal helper failed or the type matched no case; the all-items path returns
                // bRet, which stays false.
                return true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|RemoveStartupItem|", ex);
        }
        return bRet;
    }

    /// <summary>
    /// Removes a startup item from the list of suspicious items. These items are found in win32,win64,task folder and special folder
    /// </summary>
    /// <param name="item">Reference to the startup item to be removed.</param>
    public bool CleanStartupItem(cStartupItem item)
    {
        bool bRet = false;
        try
        {
            if (item != null)
            {
                switch (item.StartupType)
                {
                    case eStartupType.TaskSchedule:
                        RegionCatalog.TaskManager.DeleteRegistrySchedule(item.Name, false);
                        break;
                    case eStartupType.RegistryDefault_64_32_view:
                    case eStartupType.Registry32View:
                        RemoveRegistryStartupItem(item);
                        break;
                    case eStartupType.StartupFolder:
                        RemoveStartupFolderItem(item);
                        break;
                }
                bRet = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|CleanStartupItem|", ex);
        }
        return bRet;
    }

    /// <summary>
    /// Remove the startup folder item
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private bool RemoveStartupFolderItem(cStartupItem item)
    {
        bool isremoved = false;
        try
        {
            string ItemPath = Path.Combine(item.Location, item.Name);
            if (File.Exists(ItemPath))
            {
                File.Delete(ItemPath);
                isremoved = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|RemoveStartupFolderItem", ex);
        }
        return isremoved;
    }
    /// <summary>
    /// Removes registry startup item
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private bool RemoveRegistryStartupItem(cStartupItem item)
    {
        bool RetStatus = false;
        RegistryKey psub_key = null;
        int num = 0;
        RegistryKey key = null;
        string strRegSubKey = string.Empty;
        try
        {
            if (!string.IsNullOrEmpty(item.Location))
            {
                // The first backslash separates the root from the subkey. Example:
                // "HKEY_CURRENT_USER\Software\X\Run" gives root "HKEY_CURRENT_USER" and subkey
                // "Software\X\Run". A Location without a backslash makes IndexOf return -1, Remove
                // throws, and the method returns false.
                num = item.Location.IndexOf("\\");
                string strRootKey = item.Location.Remove(num);
                strRegSubKey = item.Location.Substring(num + 1);
                key = RegionCatalog.Helper.GetRegistryKeyByName(strRootKey);
                // Registry32View items are reopened in the 32-bit view, with the hive looked up
                // from the same root name, while default-view items reuse the key returned by
                // GetRegistryKeyByName. Both are opened writable.
                if (item.StartupType == TotalSecurityEngine.Base.cEnumsAll.eStartupType.Registry32View)
                {
                    psub_key = RegistryHelper.OpenHiveKey(RegionCatalog.Helper.GetRegistryHiveByName(strRootKey), RegistryHelper.RegistryViewKind.Registry32).OpenSubKey(strRegSubKey, true);
                }
                else
                {
                    psub_key = key.OpenSubKey(strRegSubKey, true);
                }

                if (psub_key != null)
                {
                    // The value name recorded at discovery is deleted. DeleteValue without a flag
                    // throws if the value is already gone, and that lands in the catch and returns
                    // false.
                    psub_key.DeleteValue(item.ValueName);
                    RetStatus = true;
                    psub_key.Close();
                    psub_key = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|RemoveRegistryStartupItem|", ex);
        }
        return RetStatus;
    }

    /// <summary>
    /// The new logon task is named after item.Name and starts item.Path with item.Args.
    /// </summary>
    public void AddNewStartupItem(cStartupItem item)
    {
        try
        {
            ScheduleInfo schedule = new ScheduleInfo();
            schedule.SetProgramPath(item.Path);
            schedule.SetTaskName(item.Name);
            schedule.SetTriggerType(TaskTriggerType.Logon);
            schedule.SetArguments(item.Args);
            RegionCatalog.TaskManager.SetSchedule(schedule);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cStartupManager|AddNewStartupItem|", ex);
        }
    }

}
