/*
 * Collects programs that start with Windows from the registry keys listed in StartupRegistryKeys,
 * the per-user and all-users startup folders, and Task Scheduler tasks, and can remove an item
 * again or recreate one as a logon task. GetStartupDetails drives a scan: it empties the icon
 * cache folder, resets both lists, then reads the registry, the two startup folders and the task
 * folders. Each reader passes what it finds to AddFoundItem. AddFoundItem resolves the image path,
 * reads version details, builds a cStartupItem, stores it in foundItems and raises the registered
 * callback at once, so subscribers see items while the scan is still running. Removal dispatches
 * on the item's StartupType and relies on the Location, Name and ValueName values that the readers
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;

/// <summary>
/// To get a list of all the startup itmes on th system and also to remove or disable an item
/// </summary>
public sealed class StartupScanner
{
    /// <summary>
    /// Handlers receive each cStartupItem right after AddFoundItem stores it, on the thread that
    /// runs the scan.
    /// </summary>
    public delegate void StartupItemCallback(cStartupItem eventItem);

    private int appMode;

    /// <summary>
    /// Event Delegate
    /// </summary>
    private StartupItemCallback eh;

    /// <summary>
    /// GetStartupDetails rebuilds this list on each call, and AddFoundItem creates it if needed.
    /// RemoveStartupItem in whitelist mode searches it, so calling that before any scan fails on a
    /// null list and the error is only logged.
    /// </summary>
    private List<cStartupItem> foundItems;
    /// <summary>
    /// After a scan this holds foundItems passed through LockHelper.DistinctBy keyed on Name. It
    /// covers items of every startup type.
    /// </summary>
    public List<cStartupItem> foundItems_OnlyStartupFolder;
    /// <summary>
    /// This option will take higher execution time as the app during the scan has to get the file signature details.
    /// </summary>
    private bool isScanNeeded = true;

    /// <summary>
    /// Used here only to resolve the CSIDL startup folder paths during a scan.
    /// </summary>
    private ScanUtils objFilterMgr = new ScanUtils();

    /// <summary>
    /// Passing false skips icon extraction in AddFoundItem; version details are still read.
    /// </summary>
    public StartupScanner(bool checkFileSig = true)
    {
        isScanNeeded = checkFileSig;
    }

    private static string taskName = "";

    /// <summary>
    /// Lock-free add: read the current delegate, build a combined one, and publish it with
    /// CompareExchange only if eh still holds the value that was read. If another thread swapped eh
    /// in between, the returned value differs and the loop retries with it, so no concurrent
    /// subscription is lost.
    /// </summary>
    public void AddItemFoundHandler(StartupItemCallback value)
    {
        StartupItemCallback eventHandler = eh;
        StartupItemCallback eh2;
        do
        {
            eh2 = eventHandler;
            StartupItemCallback value2 = (StartupItemCallback) Delegate.Combine(eh2, value);
            eventHandler = Interlocked.CompareExchange(ref eh, value2, eh2);
        } while (eventHandler != eh2);
    }

    /// <summary>
    /// Same compare-and-swap loop as AddItemFoundHandler, using Delegate.Remove. Removing a handler
    /// that was never added leaves the list unchanged, and removing the last one sets eh to null.
    /// </summary>
    public void RemoveItemFoundHandler(StartupItemCallback value)
    {
        StartupItemCallback eventHandler = eh;
        StartupItemCallback eh2;
        do
        {
            eh2 = eventHandler;
            StartupItemCallback value2 = (StartupItemCallback)Delegate.Remove(eh2, value);
            eventHandler = Interlocked.CompareExchange(ref eh, value2, eh2);
        } while (eventHandler != eh2);
    }

    /// <summary>
    /// Used to Add the scanned items to the foundItem List.
    /// </summary>
    /// <param name="itemName">Name of the Startup Item</param>
    /// <param name="itemPath">Path to the Startup Item</param>
    /// <param name="args">Args of the Startup Entry</param>
    /// <param name="userSID">BY which User this program is running</param>
    /// <param name="startupType">The type of Startup item this is like a Task, Registry Value or a Startup Folder</param>
    /// <param name="location">Location like-> HKCU\software\microsoft\run</param>
    /// <param name="valueName">The value name of the registry entry</param>
    /// <param name="blIsEnabled"> if the value is disabled then false else True</param>
    public void AddFoundItem(string itemName, string itemPath, string args, string userSID, cEnumsAll.eStartupType startupType,
        string location, string valueName, bool blIsEnabled)
    {
        try
        {
            if (foundItems == null)
            {
                foundItems = new List<cStartupItem>();
            }

            // The resolved path is the one that gets stored, split into DirPath and FileName, and
            // checked on disk below.
            itemPath = PathResolver.ParseVariablesForImagePath(itemPath);
            var company = string.Empty;
            var ds = string.Empty;
            var fileName = Path.GetFileName(itemPath);
            var dirPath = Path.GetDirectoryName(itemPath);
            string imageBase64 = null;
            cEnumsAll.eScanStatus scanStatus = cEnumsAll.eScanStatus.None;

            // Version details, and the icon when isScanNeeded is set, are read only for an
            // existing file that SizeFormatter.IsExtraItem does not flag. Such an item gets the
            // Clean status value; any other item gets NotScanned, with company and description
            // left empty.
            if (!SizeFormatter.IsExtraItem(itemPath) && File.Exists(Environment.ExpandEnvironmentVariables(itemPath)))
            {
                var verInfo = FileVersionInfo.GetVersionInfo(Environment.ExpandEnvironmentVariables(itemPath));
                company = verInfo.CompanyName;
                ds = verInfo.FileDescription;
                if (isScanNeeded)
                {
                    imageBase64 = IconExtractor.Get_Base64Icon_FromPath(itemPath);
                }

                scanStatus = cEnumsAll.eScanStatus.Clean;
            }
            else
            {
                scanStatus = cEnumsAll.eScanStatus.NotScanned;
            }

            // The check runs against items added earlier in the same scan, with names trimmed and
            // case-folded. So the first "Updater" gets false and a later " updater " gets true,
            // and the same holds for a value read from two registry views.
            var isDuplicate = foundItems.Count(item => item.Name.Trim().ToLower() == itemName.Trim().ToLower()) > 0;

            var shortItemName = itemName;

            // Example: a 40-character name keeps its first 35 characters plus "...", 38 in all,
            // while Name keeps the full text.
            if (itemName.Length > 35)
            {
                shortItemName = itemName.Substring(0, 35) + "...";
            }

            // Path is stored lowercased, and RemoveStartupItem relies on that when it matches
            // items by Path in whitelist mode. DisplayIconPath turns a file URL in the icon string
            // into a backslash path, or is empty when no icon was taken.
            var newItem = new cStartupItem
            {
                Name = itemName,
                DisplayName = shortItemName, // this is displayed in the Startup Item List View
                Path = itemPath.ToLower(),
                Location = location,
                User = userSID,
                StartupType = startupType,
                Args = args,
                ItemEnabled = blIsEnabled,
                Company = company,
                Desc = ds,
                ScanStatus = scanStatus,
                IconBase64 = imageBase64,
                ValueName = valueName,
                isDupilcate = isDuplicate,
                DirPath = dirPath,
                FileName = fileName,
                DisplayIconPath = imageBase64 != null ? imageBase64.Replace("file://", "").Replace('/', '\\') : "",
            };

            // The item is stored before the callback runs, so if a handler throws, the catch below
            // logs it but the item stays in the list.
            foundItems.Add(newItem);
            if (eh != null)
            {
                eh(newItem);
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as an invalid path character in Path.GetFileName, skips only this
            // item; the caller's loop goes on.
            AppHost.ErrorLogger.Error("cStartupManager|AddFoundItem|", ex);
        }
    }

    /// <summary>
    /// Gets all the startup items found in the Registry
    /// </summary>
    /// <param name="GetReg64View"></param>
    private void GetStatupItemsFromReg32_64(bool GetReg64View)
    {
        // Order: HKLM keys from StartupItemsFromBitView, then HKCU keys from
        // StartupItemsFromCUser, both in the default view. Then each StartupItemsFromDefaultView
        // key is read, possibly through an explicit view first and always through the default
        // view.
        try
        {
            foreach (var regPath in StartupRegistryKeys.StartupItemsFromBitView)
            {
                GetStatupItemFromDefaultView(RegistryTypes.RegistryRootKey.HKEY_LOCAL_MACHINE, regPath);
            }
            foreach (var regPath in StartupRegistryKeys.StartupItemsFromCUser)
            {
                GetStatupItemFromDefaultView(RegistryTypes.RegistryRootKey.HKEY_CURRENT_USER, regPath);
            }
            foreach (var regPath in StartupRegistryKeys.StartupItemsFromDefaultView)
            {
                // When GetOsBitness returns 0, GetReg64View picks the 64-bit or the 32-bit view;
                // any other result reads only the default view. Because a key can then be read
                // twice, the same value may be added twice, and the later copy gets isDupilcate
                // set.
                if (SizeFormatter.GetOsBitness() == 0)
                {
                    if (GetReg64View)
                    {
                        GetStatupItemFromSpecifiedView(RegistryTypes.RegistryRootKey.HKEY_LOCAL_MACHINE, regPath, NativeMethods.RegistryAccessFlags.KEY_WOW64_64KEY);
                    }
                    else
                    {
                        GetStatupItemFromSpecifiedView(RegistryTypes.RegistryRootKey.HKEY_LOCAL_MACHINE, regPath, NativeMethods.RegistryAccessFlags.KEY_WOW64_32KEY);
                    }
                }

                GetStatupItemFromDefaultView(RegistryTypes.RegistryRootKey.HKEY_LOCAL_MACHINE, regPath);
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|GetStatupItemsFromReg32_64|", ex);
        }
    }

    private void GetStatupItemFromSpecifiedView(RegistryTypes.RegistryRootKey rh, string regPath, NativeMethods.RegistryAccessFlags regView)
    {
        RegistryKey regKey = null;
        try
        {
            // Only HKEY_LOCAL_MACHINE is handled here; any other root, or an empty path, adds
            // nothing.
            if (string.IsNullOrEmpty(regPath) == false &&
                rh == RegistryTypes.RegistryRootKey.HKEY_LOCAL_MACHINE)
            {
                try
                {
                    // Items read here are typed Registry32View only when the 32-bit view was
                    // requested. Their Location is the enum name plus the subkey, in the same
                    // "hive\subkey" form that RemoveRegistryStartupItem splits.
                    regKey = RegistryViewFactory.GetBaseKeyFromView(RegistryHive.LocalMachine, regView == NativeMethods.RegistryAccessFlags.KEY_WOW64_32KEY ? RegistryViewFactory.RegistryViewMode.Wow6432 : RegistryViewFactory.RegistryViewMode.Registry64)
                 .OpenSubKey(regPath, false);

                    // A missing subkey gives null and adds nothing. Values with empty data are
                    // skipped, and non-string data goes through Convert.ToString.
                    if (regKey != null)
                    {
                        string itemPath;
                        var getValueNames = regKey.GetValueNames();
                        foreach (var valueName in getValueNames)
                        {
                            itemPath = Convert.ToString(regKey.GetValue(valueName, string.Empty));
                            if (!string.IsNullOrEmpty(itemPath))
                            {
                                var itemName = "";
                                var itemArgs = "";
                                // The raw value data is split into the executable path and its
                                // arguments. The value name becomes both the item's Name and its
                                // ValueName, which RemoveRegistryStartupItem later deletes.
                                CleanPath(itemPath, out itemName, out itemArgs);

                                // The userSID slot receives Environment.UserName, the account
                                // running this process, whatever key the value came from.
                                AddFoundItem(valueName, itemName, itemArgs, Environment.UserName,
                                    regView == NativeMethods.RegistryAccessFlags.KEY_WOW64_32KEY ? cEnumsAll.eStartupType.Registry32View : cEnumsAll.eStartupType.RegistryDefault_64_32_view,
                                    string.Format("{0}\\{1}", rh.ToString(), regPath), valueName, true);
                            }
                        }

                        regKey.Close();
                        regKey = null;
                    }
                }
                catch (Exception ex)
                {
                    // An exception while reading ends this key. Items added before it stay in
                    // foundItems, and the caller goes on with the next key.
                    AppHost.ErrorLogger.Error("cStartupManager|GetStatupItemFromSpecifiedView| inner|", ex);
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|GetStatupItemFromSpecifiedView|", ex);
        }
    }

    /// <summary>
    /// Reads one key from Registry.LocalMachine or Registry.CurrentUser with no explicit view. Any
    /// other root leaves regKey null and adds nothing.
    /// </summary>
    private void GetStatupItemFromDefaultView(RegistryTypes.RegistryRootKey rh, string regPath)
    {
        RegistryKey regKey = null;
        try
        {
            if (string.IsNullOrEmpty(regPath) == false)
            {
                if (rh == RegistryTypes.RegistryRootKey.HKEY_LOCAL_MACHINE)
                {
                    regKey = Registry.LocalMachine.OpenSubKey(regPath, RegistryKeyPermissionCheck.Default);
                }
                else if (rh == RegistryTypes.RegistryRootKey.HKEY_CURRENT_USER)
                {
                    regKey = Registry.CurrentUser.OpenSubKey(regPath, RegistryKeyPermissionCheck.Default);
                }


                if (regKey != null)
                {
                    if (regKey.ValueCount > 0)
                    {
                        string itemPath;
                        var getValueNames = regKey.GetValueNames();
                        foreach (var valueName in getValueNames)
                        {
                            itemPath = Convert.ToString(regKey.GetValue(valueName, string.Empty));
                            if (!string.IsNullOrEmpty(itemPath))
                            {
                                var itemName = "";
                                var itemArgs = "";
                                CleanPath(itemPath, out itemName, out itemArgs);

                                // Location is regKey.Name, the full path that starts with the hive
                                // name, such as HKEY_CURRENT_USER\<subkey>;
                                // RemoveRegistryStartupItem splits it at the first backslash.
                                // Every item from here is typed RegistryDefault_64_32_view, so
                                // removal reopens the key without a view override.
                                AddFoundItem(valueName, itemName, itemArgs, Environment.UserName, cEnumsAll.eStartupType.RegistryDefault_64_32_view,
                                    regKey.Name, valueName, true);
                            }
                        }
                    }

                    regKey.Close();
                    regKey = null;
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|GetStatupItemFromDefaultView|", ex);
        }
    }

    /// <summary>
    /// Tries three forms in order. A simple path is taken whole with no arguments; otherwise
    /// PathCleaner.IsProperPath and then IsPathWithSpace may split the path from its arguments. If
    /// neither succeeds, the whole string becomes the path. An exception leaves both outputs empty.
    /// </summary>
    public void CleanPath(string argstring, out string realpath, out string arg)
    {
        try
        {
            realpath = arg = string.Empty;
            if (PathCleaner.IsSimplePath(argstring))
            {
                realpath = argstring;
            }
            else
            {
                if (!PathCleaner.IsProperPath(argstring, out realpath, out arg) &&
                    !PathCleaner.IsPathWithSpace(argstring, out realpath, out arg))
                {
                    realpath = argstring;
                }
            }

        }
        catch (Exception ex)
        {
            realpath = arg = string.Empty;
            AppHost.ErrorLogger.Error("cStartupManager|CleanPath|", ex);
        }
    }

    /// <summary>
    /// Deletes the top-level files of the folder and leaves subfolders alone. Returns true when the
    /// folder is missing or the loop finishes, even if some files could not be deleted; returns
    /// false only when listing the folder itself throws.
    /// </summary>
    public bool DeleteFilesFromFolder(string dirPath)
    {
        var blRet = false;
        try
        {
            if (Directory.Exists(dirPath))
            {
                foreach (var filePath in Directory.GetFiles(dirPath))
                {
                    try
                    {
                        if (File.Exists(filePath))
                        {
                            ScanUtils.KillProcessesByName(filePath);
                            // A read-only file also raises UnauthorizedAccessException, so
                            // attributes are reset to Normal and the delete is tried once more. A
                            // second failure is swallowed by the per-file catch, which moves on to
                            // the next file.
                            try
                            {
                                File.Delete(filePath);
                            }
                            catch (UnauthorizedAccessException)
                            {
                                File.SetAttributes(filePath, FileAttributes.Normal);
                                File.Delete(filePath);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            blRet = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|DeleteFilesFromFolder|", ex);
        }
        return blRet;
    }

    /// <summary>
    /// Call this before reading or removing items, since it rebuilds both lists from scratch. The
    /// icon cache folder is emptied first, before any item is added. GetReg64 picks the registry
    /// view as GetStatupItemsFromReg32_64 describes.
    /// </summary>
    public void GetStartupDetails(bool GetReg64)
    {
        try
        {
            DeleteFilesFromFolder(AppHost.GetIconCacheFolder());
            if (foundItems == null)
            {
                foundItems = new List<cStartupItem>();
            }
            else
            {
                foundItems.Clear();
            }

            if (foundItems_OnlyStartupFolder == null)
            {
                foundItems_OnlyStartupFolder = new List<cStartupItem>();
            }
            else
            {
                foundItems_OnlyStartupFolder.Clear();
            }

            GetStatupItemsFromReg32_64(GetReg64);
            // Each startup folder has its own try, so if resolving or reading the per-user folder
            // (CSIDL_STARTUP) fails, the all-users folder (CSIDL_COMMON_STARTUP) is still read,
            // and so are the tasks.
            try
            {
                AddStartupFolder(objFilterMgr.ResolveCsidlPath(cEnumsAll.CSIDL.CSIDL_STARTUP));
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.Error("cStartupManager|GetStartup()-->AddStartupFolder() 1|", ex);
            }

            try
            {
                AddStartupFolder(objFilterMgr.ResolveCsidlPath(cEnumsAll.CSIDL.CSIDL_COMMON_STARTUP));
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.Error("cStartupManager|GetStartup()-->AddStartupFolder() 2|", ex);
            }

            ScanOtherTasks();
            // Built last, after every source has been read. It replaces the list created above
            // with foundItems passed through DistinctBy keyed on Name, so it includes registry and
            // task items as well.
            foundItems_OnlyStartupFolder = LockHelper.DistinctBy(foundItems, item => item.Name).ToList();
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|Get_StartManagerDetails|", ex);
        }
    }

    /// <summary>
    /// Only files whose extension is exactly ".lnk" and whose shortcut
    /// PathCleaner.Resolve_AllLinkDetails resolves are added; a ".LNK" file, other files and
    /// subfolders are skipped. Name is the shortcut's file name with its extension and Location is
    /// the folder, which RemoveStartupFolderItem joins again to delete the shortcut.
    /// </summary>
    private void AddStartupFolder(string statupPath)
    {
        try
        {
            if (string.IsNullOrEmpty(statupPath) || !Directory.Exists(statupPath))
            {
                return;
            }

            foreach (var sFilePath in Directory.GetFiles(statupPath))
            {
                var fileName = Path.GetFileName(sFilePath);
                string targetPath, targetArgs;
                if (Path.GetExtension(sFilePath) == ".lnk" &&
                    PathCleaner.Resolve_AllLinkDetails(sFilePath, out targetPath, out targetArgs))
                {
                    AddFoundItem(fileName, targetPath, targetArgs, Environment.UserName, cEnumsAll.eStartupType.StartupFolder,
                        statupPath, "", true);
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|AddStartupFolder|", ex);
        }
    }

    /// <summary>
    /// Gets all the startup items which are present in the task scheduler.
    /// </summary>
    public void ScanOtherTasks()
    {
        // GetStartupItemsFromTaskSchedule catches its own errors and returns false. This wrapper
        // ignores that result, so a failed task read just leaves the list without task items.
        try
        {
            GetStartupItemsFromTaskSchedule();
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|getOtherTask|", ex);
        }
    }

    /// <summary>
    /// Rows count as duplicates when DataRowComparer.Default finds all their column values equal.
    /// CopyToDataTable throws InvalidOperationException when there are no rows, so an empty table
    /// cannot pass through.
    /// </summary>
    private DataTable RemoveDuplicateRows(DataTable dTable)
    {
        var uniqueRows = dTable.AsEnumerable().Distinct(DataRowComparer.Default);
        var resultTable = uniqueRows.CopyToDataTable();
        return resultTable;
    }

    /// <summary>
    /// Translates the well-known built-in Users SID to its account name, so the result follows the
    /// system language, for example BUILTIN\Users on an English system. On failure the error is
    /// logged and an empty string is returned.
    /// </summary>
    public string GetUserGroups2()
    {
        SecurityIdentifier sid = null;
        try
        {
            // S-1-5-32-545

            sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            var acctName = sid.Translate(typeof (NTAccount)).Value;

            return acctName;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|GetUserGroups()| ", ex);
            return "";
        }
        finally
        {
            sid = null;
        }
    }

    /// <summary>
    /// Gets all the startup items present in the task schedule using the System Namespace
    /// </summary>
    /// <returns>True if the function is called or is done with the thread</returns>
    private bool GetStartupItemsFromTaskSchedule()
    {
        // Walks the root task folder, each of its subfolders and one more level below those; tasks
        // in deeper folders are not read. Returns false only when the task service or a folder
        // walk throws, and items added before that failure remain.
        var blRet = true;
        Action<TaskFolder> readTasksInFolder = null;
        readTasksInFolder = (TaskFolder folder) =>
        {
            var tc = folder.Tasks;

            if (tc != null)
            {
                // Because of the break, the trigger loop adds a task at most once. It adds it only
                // if the task has at least one trigger and its first action runs a program, so
                // tasks without triggers are never added.
                foreach (Task t in tc)
                {
                    var triggers = t.Definition.Triggers;
                    foreach (Trigger tgr in triggers)
                    {
                        if (t.Definition.Actions.Count > 0 && t.Definition.Actions[0].ActionType == TaskActionType.Execute)
                        {
                            AddTaskStartupItem(t);
                            break;
                        }
                    }
                }
            }


            tc.Dispose();
            tc = null;
        };

        try
        {
            // Get the service on the local machine

            using (var ts = new TaskService())
            {
                readTasksInFolder(ts.RootFolder);
                foreach (TaskFolder folder in ts.RootFolder.SubFolders)
                {
                    readTasksInFolder(folder);
                    if (folder.SubFolders.Count > 0)
                    {
                        foreach (TaskFolder fold in folder.SubFolders)
                        {
                            readTasksInFolder(fold);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            blRet = false;
            AppHost.ErrorLogger.Error("cStartupManager|GetStartupItemsFromTaskSchedule|", ex);
        }
        return blRet;
    }

    /// <summary>
    /// Converts a Task Object to the Startup Item Object
    /// </summary>
    /// <param name="taskObj">The task whose details need to be fetched</param>
    public void AddTaskStartupItem(Task taskObj)
    {
        try
        {
            var taskPath = taskObj.Path;
            // The cast assumes the first action is an ExecAction, which
            // GetStartupItemsFromTaskSchedule checks before calling. A caller passing any other
            // task gets an InvalidCastException, which the catch logs.
            var firstaction = (ExecAction)taskObj.Definition.Actions[0];

            // Disabled tasks are not added, so every task item reaches AddFoundItem with
            // blIsEnabled true, an empty user and the Location "TaskSchedule". Removal later
            // passes only the Name to TaskHelper.DeleteQueryTask, not the task's folder path.
            if (taskObj.State != TaskState.Disabled)
            {
                string ImagePath = firstaction.Arguments;

                // The path slot gets the raw action path, and the args slot gets the arguments
                // alone, so a task made again from the item runs with the same arguments.
                AddFoundItem(taskObj.Name.ToString(), firstaction.Path, ImagePath, "", cEnumsAll.eStartupType.TaskSchedule,
                    cEnumsAll.eStartupType.TaskSchedule.ToString(), "", !(taskObj.State == TaskState.Disabled));
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|AddTaskDetailsStartupItem|", ex);
        }
    }

    /// <summary>
    /// With isWhitelist, every item from the last scan whose Path and Name match itemToRemove goes
    /// through CleanStartupItem. Stored Paths are lowercased, so itemToRemove should come from the
    /// scan results. Otherwise only itemToRemove itself is removed by its type, and true is
    /// returned whatever the helper reports, even for a type with no case.
    /// </summary>
    public bool RemoveStartupItem(cStartupItem itemToRemove, bool isWhitelist)
    {
        var blRet = false;
        try
        {
            if (isWhitelist)
            {
                // All, with a lambda that always returns true, forces the query to run over every
                // match; the lazy Where alone would do nothing.
                foundItems.Where(item => item.Path == itemToRemove.Path &&
                                         item.Name == itemToRemove.Name)
                    .All((item) =>
                    {
                        CleanStartupItem(item);
                        return true;
                    });
            }
            else
            {
                switch (itemToRemove.StartupType)
                {
                    case cEnumsAll.eStartupType.TaskSchedule:
                        AppHost.TaskHelper.DeleteQueryTask(itemToRemove.Name, false);
                        break;
                    case cEnumsAll.eStartupType.RegistryDefault_64_32_view:
                    case cEnumsAll.eStartupType.Registry32View:
                        RemoveRegistryStartupItem(itemToRemove);
                        break;
                    case cEnumsAll.eStartupType.StartupFolder:
                        RemoveStartupFolderItem(itemToRemove);
                        break;
                }

                return true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|RemoveStartupItem|", ex);
        }

        return blRet;
    }

    /// <summary>
    /// Uses the same dispatch as the non-whitelist branch of RemoveStartupItem. Returns true for
    /// any non-null item even when the helper removed nothing, and false for null or when an
    /// exception escapes a helper.
    /// </summary>
    public bool CleanStartupItem(cStartupItem itemToRemove)
    {
        var blRet = false;
        try
        {
            if (itemToRemove != null)
            {
                switch (itemToRemove.StartupType)
                {
                    case cEnumsAll.eStartupType.TaskSchedule:
                        AppHost.TaskHelper.DeleteQueryTask(itemToRemove.Name, false);
                        break;
                    case cEnumsAll.eStartupType.RegistryDefault_64_32_view:
                    case cEnumsAll.eStartupType.Registry32View:
                        RemoveRegistryStartupItem(itemToRemove);
                        break;
                    case cEnumsAll.eStartupType.StartupFolder:
                        RemoveStartupFolderItem(itemToRemove);
                        break;
                }

                blRet = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|CleanStartupItem|", ex);
        }

        return blRet;
    }

    /// <summary>
    /// Removes a startup item present inside a startup folder
    /// </summary>
    /// <param name="itemToRemove">The startup Item which needs to be removed.</param>
    /// <returns>true if the startup item was removed from the startup folders or else false</returns>
    private bool RemoveStartupFolderItem(cStartupItem itemToRemove)
    {
        var blRet = false;
        try
        {
            // Location is the startup folder and Name is the shortcut file name, as
            // AddStartupFolder stored them, so Combine rebuilds the shortcut's full path. The
            // result is false when the file is already gone or the delete throws.
            var filePath = System.IO.Path.Combine(itemToRemove.Location, itemToRemove.Name);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
                blRet = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|RemoveStartupFolderItem", ex);
        }

        return blRet;
    }

    /// <summary>
    /// Removes a startup item from the registry
    /// </summary>
    /// <param name="itemToRemove">The startup Item which needs to be removed</param>
    /// <returns> - true if the startup value was removed from the registry or else false</returns>
    private bool RemoveRegistryStartupItem(cStartupItem itemToRemove)
    {
        RegistryKey regKey = null;
        int index = 0;
        var blRet = false;
        string regPath;
        RegistryKey tempKey = null;
        regPath = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(itemToRemove.Location))
            {
                // Location is split at the first backslash into hive and subkey. For
                // HKEY_CURRENT_USER\<subkey> the index is 17, regHive is HKEY_CURRENT_USER, and
                // regPath starts after the backslash. A Location with no backslash gives -1,
                // Remove throws, and the error is logged with false returned.
                index = itemToRemove.Location.IndexOf("\\");
                var regHive = itemToRemove.Location.Remove(index);

                regPath = itemToRemove.Location.Substring(index + 1);
                tempKey = RegistryRoots.GetRootKey(regHive);

                // Registry32View items are reopened through the Wow6432 view so the value is
                // deleted from the view it was read from. All other items go through the root
                // key's default view.
                if (itemToRemove.StartupType == cEnumsAll.eStartupType.Registry32View)
                {
                    regKey = RegistryViewFactory.GetBaseKeyFromView(
                        RegistryRoots.ParseHive(regHive), RegistryViewFactory.RegistryViewMode.Wow6432)
                        .OpenSubKey(regPath, true);
                }
                else
                {
                    regKey = tempKey.OpenSubKey(regPath, true);
                }


                if (regKey != null)
                {
                    // DeleteValue with one argument throws when the value no longer exists; the
                    // catch logs this and false is returned. Opening the key for writing without
                    // rights also ends in the catch or in a null key.
                    regKey.DeleteValue(itemToRemove.ValueName);
                    blRet = true;
                    regKey.Close();
                    regKey = null;
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|RemoveRegistryStartupItem|", ex);
        }

        return blRet;
    }

    /// <summary>
    /// To create a startup item to the startup folder this is to be used in the WL manager
    /// </summary>
    /// <param name="itemToRemove">The item to be added to the startup folder</param>
    public void AddNewStartupItem(cStartupItem itemToRemove)
    {
        try
        {
            // Whatever its StartupType, the item is recreated as a task with a logon trigger, not
            // as a startup folder shortcut. Path is the lowercased path stored by AddFoundItem,
            // and for task items Args holds the action's arguments as they were read.
            var ti = new ScheduleInfo();
            // The task is named after the item and starts its program with its arguments.
            ti.SetProgramPath(itemToRemove.Path);
            ti.SetTaskName(itemToRemove.Name);
            ti.SetTriggerType(TaskTriggerType.Logon);
            ti.SetArguments(itemToRemove.Args);

            // TaskHelper.AddNewStartUpTask does the registration. The method returns nothing, so a
            // failure shows only as an entry in the error log.
            AppHost.TaskHelper.AddNewStartUpTask(ti);
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.Error("cStartupManager|AddNewStartupItem|", ex);
        }
    }
}
