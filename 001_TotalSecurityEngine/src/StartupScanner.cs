/*
 * Builds the list of programs that start with Windows. It reads registry run keys, including the
 * 32-bit view on some systems, the per-user and common Startup folders, and Task Scheduler tasks
 * whose first action runs a program. RefreshStartupItems clears both lists and then reads each
 * source in turn. Every source passes its entries to AddStartupItem, which adds file details,
 * appends the entry to mCollectionStartUpItems and raises the item-added callback. The list is
 * then reduced by Name into StartupNames. Entries can be disabled again by type: a registry value
 * is deleted, a Startup-folder shortcut is deleted, or a task is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Data;
using System.Security.Principal;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

public sealed class StartupScanner
{
   /// <summary>
   /// Subscribers are invoked synchronously, once for each item added, on the thread that runs the
   /// scan.
   /// </summary>
   public delegate void ItemAddedCallback(TotalSecurityEngine.Base.StartupManager.cStartupItem pStartupItem);

   /// <summary>
   /// This holds every entry found during the current refresh, duplicates included; RemoveItem
   /// searches it later.
   /// </summary>
   private List<TotalSecurityEngine.Base.StartupManager.cStartupItem> mCollectionStartUpItems;
   /// <summary>
   /// This is replaced at the end of each refresh with the list reduced by Name.
   /// </summary>
   public List<TotalSecurityEngine.Base.StartupManager.cStartupItem> StartupNames;

   /// <summary>
   /// When false, AddStartupItem skips icon extraction.
   /// </summary>
   private bool mVerifyFile = true;

   private ScanEnvironment mDefault_WindowsExplorer = new ScanEnvironment();

   public StartupScanner(bool pVerifyFile = true)
   {
      mVerifyFile = pVerifyFile;
   }

   /// <summary>
   /// The compare-and-swap loop adds a handler without a lock: if another thread changed mOnLogged
   /// between the read and the swap, CompareExchange returns that newer value and the loop combines
   /// again from it.
   /// </summary>
   public void AddItemAddedHandler(ItemAddedCallback pOnLogged)
   {
      // Copy to a temporary variable to be thread-safe.  
      ItemAddedCallback mInternalLog = mOnLogged;
      ItemAddedCallback newInternalLog;

      do
      {
         newInternalLog = mInternalLog;

         ItemAddedCallback tempDel = newInternalLog + pOnLogged;

         mInternalLog = System.Threading.Interlocked.CompareExchange
            (ref mOnLogged, tempDel, newInternalLog);
      } while (mInternalLog != newInternalLog);
   }

   /// <summary>
   /// This mirrors AddItemAddedHandler. Removing a handler that was never added leaves the delegate
   /// unchanged.
   /// </summary>
   public void RemoveItemAddedHandler(ItemAddedCallback pOnLogged)
   {
      // Copy to a temporary variable to be thread-safe.    
      ItemAddedCallback mInternalLog = mOnLogged;
      ItemAddedCallback newInternalLog;

      do
      {
         newInternalLog = mInternalLog;

         ItemAddedCallback tempDel = newInternalLog - pOnLogged;

         mInternalLog = System.Threading.Interlocked.CompareExchange
            (ref mOnLogged, tempDel, newInternalLog);
      } while (mInternalLog != newInternalLog);
   }

   private ItemAddedCallback mOnLogged;

   /// <summary>
   /// If anything throws, for example a null display name reaching the Length check, the exception
   /// is logged and no item is added or reported.
   /// </summary>
   public void AddStartupItem(string pItemDesplayName,
                              string pValuePath,
                              string pValueArg,
                              string pUserName,
                              TotalSecurityEngine.Base.cEnumsAll.eStartupType pRegType,
                              string pRegHive,
                              string pRegValueName,
                              bool pChecked)
   {
      try
      {
         if (mCollectionStartUpItems == null)
         {
            mCollectionStartUpItems = new List<TotalSecurityEngine.Base.StartupManager.cStartupItem>();
         }
         // Format...
         pValuePath = PathNormalizer.Normalize(pValuePath);
         var objCompanyProduct = string.Empty;
         var ProductDescription = string.Empty;

         var fileName = Path.GetFileName(pValuePath);
         var directoryName = Path.GetDirectoryName(pValuePath);
         string iconBase64 = null;
         TotalSecurityEngine.Base.cEnumsAll.eScanStatus enScanStatus =
            TotalSecurityEngine.Base.cEnumsAll.eScanStatus.None;
         // Environment variables are expanded only to probe the file, so a value such as
         // %ProgramFiles%\x.exe can be found; the unexpanded path is what gets stored. Network
         // paths are never probed.
         if (!NativeMethods.IsNetworkPath(pValuePath) && File.Exists(Environment.ExpandEnvironmentVariables(pValuePath)))
         {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Environment.ExpandEnvironmentVariables(pValuePath));
            objCompanyProduct = fileVersionInfo.CompanyName;
            ProductDescription = fileVersionInfo.FileDescription;

            if (mVerifyFile)
            {
               // Extract the icon base64...
               iconBase64 = IconExtractor.GetIconBase64(pValuePath);
            }

            // Clean here only means the file exists locally. Entries whose target is missing or on
            // a network path get NotScanned.
            enScanStatus = TotalSecurityEngine.Base.cEnumsAll.eScanStatus.Clean;
         }
         else
         {
            enScanStatus = TotalSecurityEngine.Base.cEnumsAll.eScanStatus.NotScanned;
         }

         // The duplicate flag only looks at items added earlier, so the first entry with a given
         // name is never marked.
         var IsDup = (from entry in mCollectionStartUpItems where entry.Name == pItemDesplayName select entry).Count() > 0;

         var displayName = pItemDesplayName;
         // Example: a 40-character name keeps its first 35 characters, followed by a fixed suffix,
         // as the display name, while Name keeps the full text.
         if (pItemDesplayName.Length > 35)
         {
            displayName = pItemDesplayName.Substring(0, 35) + StringTable.GetString2(1544448218);
         }

         var StartupItem = new TotalSecurityEngine.Base.StartupManager.cStartupItem()
                           {
                              Name = pItemDesplayName,
                              DisplayName = displayName,
                              Path = pValuePath.ToLower(),
                              Location = pRegHive,
                              User = pUserName,
                              StartupType = pRegType,
                              Args = pValueArg,
                              ItemEnabled = pChecked,
                              Company = objCompanyProduct,
                              Desc = ProductDescription,
                              ScanStatus = enScanStatus,
                              IconBase64 = iconBase64,
                              ValueName = pRegValueName,
                              isDupilcate = IsDup,
                              DirPath = directoryName,
                              FileName = fileName,
                              DisplayIconPath = iconBase64 != null
                                                   ? iconBase64.Replace(StringTable.GetString2(1544448224),
                                                                        string.Empty).Replace('/', '\\')
                                                   : string.Empty
                           };

         // The item is added before the callback runs, so a subscriber already sees it in the
         // collection.
         mCollectionStartUpItems.Add(StartupItem);

         mOnLogged?.Invoke(StartupItem);
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544448242), ex);
      }
   }

   /// <summary>
   /// Every LocalMachine and CurrentUser key is read through the default view.
   /// </summary>
   private void ReadRegistryItems(bool pIncludeAll)
   {
      //
      //  Read list of registry keys that relate to windows startup
      //
      try
      {
         foreach (var regkey in StartupKeyLists.LocalMachineKeys)
         {
            ReadRegistryKey(RegistryHelper2.HiveKind.HKEY_LOCAL_MACHINE, regkey);
         }

         foreach (var regkey in StartupKeyLists.CurrentUserKeys)
         {
            ReadRegistryKey(RegistryHelper2.HiveKind.HKEY_CURRENT_USER, regkey);
         }

         foreach (var regkey in StartupKeyLists.RegistryViewKeys)
         {
            // On a matching architecture, a view read comes before the default read of the same
            // key, so one value can be collected twice; the duplicate flag and the later
            // DistinctBy deal with this.
            if (NativeMethods.GetOsArchitecture() == 0)
            {
               // With pIncludeAll the Wow64_64Key option is passed, which ReadRegistryView maps to
               // the default view; otherwise the 32-bit view is read.
               if (pIncludeAll)
               {
                  ReadRegistryView(RegistryHelper2.HiveKind.HKEY_LOCAL_MACHINE, regkey, RegistryKeyNative.RegistryOpenOptions.Wow64_64Key);
               }
               else
               {
                  ReadRegistryView(RegistryHelper2.HiveKind.HKEY_LOCAL_MACHINE, regkey, RegistryKeyNative.RegistryOpenOptions.Wow64_32Key);
               }
            }
            ReadRegistryKey(RegistryHelper2.HiveKind.HKEY_LOCAL_MACHINE, regkey);
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544448278), ex);
      }
   }

   /// <summary>
   /// Only HKEY_LOCAL_MACHINE with a non-empty path is read here; any other hive returns without
   /// doing anything.
   /// </summary>
   private void ReadRegistryView(RegistryHelper2.HiveKind pHKEY,
                                 string pRegPath,
                                 RegistryKeyNative.RegistryOpenOptions pPlatform)
   {
      RegistryKey regkey = null;
      try
      {
         // Only get from here...
         if (!string.IsNullOrEmpty(pRegPath) && pHKEY == RegistryHelper2.HiveKind.HKEY_LOCAL_MACHINE)
         {
            // Open the key associated with this resgistry key...
            try
            {
               regkey = RegistryHelper.OpenHiveKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                   pPlatform == RegistryKeyNative.RegistryOpenOptions.Wow64_32Key ? RegistryHelper.RegistryViewKind.Registry32 : RegistryHelper.RegistryViewKind.Default).OpenSubKey(pRegPath, false);

               if (regkey != null)
               {
                  var regItemNames = regkey.GetValueNames();
                  for (var j = 0; j < regItemNames.Length; j++)
                  {
                     // Get the path...
                     var path = Convert.ToString(regkey.GetValue(regItemNames[j], string.Empty));
                     if (!string.IsNullOrEmpty(path))
                     {
                        // Format...							
                        var finalPath = string.Empty;
                        var argPath = string.Empty;
                        ParseCommandLine(path, out finalPath, out argPath);

                        AddStartupItem(regItemNames[j],
                                       finalPath,
                                       argPath,
                                       Environment.UserName,
                                       pPlatform == RegistryKeyNative.RegistryOpenOptions.Wow64_32Key ? TotalSecurityEngine.Base.cEnumsAll.eStartupType.Registry32View : TotalSecurityEngine.Base.cEnumsAll.eStartupType.RegistryDefault_64_32_view,
                                       string.Format(StringTable.GetString2(1544442869), pHKEY.ToString(), pRegPath),
                                       regItemNames[j],
                                       true);
                     }
                  }
                  regkey.Close();
                  regkey = null;
               }
            }
            catch (Exception ex)
            {
               RegionCatalog.Logger.LogError(StringTable.GetString2(1544448324), ex);
            }
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544448391), ex);
      }
   }

   //
   // Reads registry values from the given registry key that relate to windows
   // startup.
   //
   private void ReadRegistryKey(RegistryHelper2.HiveKind pHKEY,
                                string pRegPath)
   {
      RegistryKey regkey = null;
      try
      {
         if (!string.IsNullOrEmpty(pRegPath))
         {
            if (pHKEY == RegistryHelper2.HiveKind.HKEY_LOCAL_MACHINE)
            {
               // Open the key associated with this resgistry key...
               regkey = Registry.LocalMachine.OpenSubKey(pRegPath, RegistryKeyPermissionCheck.Default);
            }
            else if (pHKEY == RegistryHelper2.HiveKind.HKEY_CURRENT_USER)
            {
               // Open the key associated with this resgistry key...
               regkey = Registry.CurrentUser.OpenSubKey(pRegPath, RegistryKeyPermissionCheck.Default);
            }
            if (regkey != null)
            {
               if (regkey.ValueCount > 0)
               {
                  var regItemNames = regkey.GetValueNames();
                  for (var j = 0; j < regItemNames.Length; j++)
                  {
                     // Get the path...
                     var path = Convert.ToString(regkey.GetValue(regItemNames[j], string.Empty));
                     if (!string.IsNullOrEmpty(path))
                     {
                        // Format...
                        var finalPath = string.Empty;
                        var argPath = string.Empty;
                        ParseCommandLine(path, out finalPath, out argPath);

                        AddStartupItem(regItemNames[j],
                                       finalPath,
                                       argPath,
                                       Environment.UserName,
                                       TotalSecurityEngine.Base.cEnumsAll.eStartupType.RegistryDefault_64_32_view,
                                       regkey.Name,
                                       regItemNames[j],
                                       true);
                     }
                  }
               }
               regkey.Close();
               regkey = null;
            }
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544448441), ex);
      }
   }

   /// <summary>
   /// A plain path is returned whole. Otherwise a quoted split is tried, then an unquoted one, and
   /// if both fail the whole string becomes the path. Both outputs are set first, so every path
   /// through the method, including the catch, leaves them assigned.
   /// </summary>
   public void ParseCommandLine(string pStartPath,
                                out string pFinalPath,
                                out string pFinalArgs)
   {
      try
      {
         pFinalPath = pFinalArgs = string.Empty;
         if (ShortcutParser.IsPlainPath(pStartPath))
         {
            pFinalPath = pStartPath;
         }
         else if (!ShortcutParser.TrySplitQuoted(pStartPath, out pFinalPath, out pFinalArgs) &&
                  !ShortcutParser.TrySplitUnquoted(pStartPath, out pFinalPath, out pFinalArgs))
         {
            pFinalPath = pStartPath;
         }
      }
      catch (Exception ex)
      {
         pFinalPath = pFinalArgs = string.Empty;
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544448493), ex);
      }
   }

   /// <summary>
   /// Each file is handled separately and its failures are ignored, so the method returns true even
   /// if files remain. It also returns true when the directory does not exist, and false only if
   /// listing the directory throws.
   /// </summary>
   public bool DeleteFilesInFolder(string pTargetDirectory)
   {
      var strOut = false;
      try
      {
         if (Directory.Exists(pTargetDirectory))
         {
            var files = Directory.GetFiles(pTargetDirectory);
            foreach (var file in files)
            {
               try
               {
                  if (File.Exists(file))
                  {                        
                     ScanEnvironment.KillProcessesByName(file);
                     try
                     {
                        File.Delete(file);
                     }
                     catch (UnauthorizedAccessException)
                     {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                     }
                  }
               }
               catch (Exception)
               {
                  // Ignore...
               }
            }
         }
         strOut = true;
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449548), ex);
      }
      return strOut;
   }

   /// <summary>
   /// The sources are read in a fixed order (registry, user Startup folder, common Startup folder,
   /// tasks), and each is wrapped on its own so that one failing does not stop the rest.
   /// </summary>
   public void RefreshStartupItems(bool pIncludeAll)
   {
      try
      {
         // The temporary folder is emptied before each refresh; the result of that call is
         // ignored.
         DeleteFilesInFolder(RegionCatalog.GetStartupItemsTempFolder());

         if (mCollectionStartUpItems == null)
         {
            mCollectionStartUpItems = new List<TotalSecurityEngine.Base.StartupManager.cStartupItem>();
         }
         else
         {
            mCollectionStartUpItems.Clear();
         }

         if (StartupNames == null)
         {
            StartupNames = new List<TotalSecurityEngine.Base.StartupManager.cStartupItem>();
         }
         else
         {
            StartupNames.Clear();
         }

         // Collect items from all sources...
         ReadRegistryItems(pIncludeAll);
         ///////////////
         /// Startup Folder
         try
         {
            ReadStartupFolder(mDefault_WindowsExplorer.GetSpecialFolderPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL.CSIDL_STARTUP));
         }
         catch (Exception ex)
         {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544449599), ex);
         }

         // Read from common startup folder
         try
         {
            ReadStartupFolder(mDefault_WindowsExplorer.GetSpecialFolderPath(TotalSecurityEngine.Base.cEnumsAll.CSIDL.CSIDL_COMMON_STARTUP));
         }
         catch (Exception ex)
         {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544449652), ex);
         }

         // Read from the Task Scheduler
         ScanTaskScheduler();

         // Removes all the duplicates..from mCollectionStartUpItems
         StartupNames = LockHelper.DistinctBy(mCollectionStartUpItems, GetItemName).ToList();
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449713), ex);
      }
   }

   //
   // Read Windows Startup from the given folder.
   //
   private void ReadStartupFolder(string pFolderPath)
   {
      try
      {
         // Only the top level of the folder is listed. A file is added only when its extension
         // matches and the shortcut resolves to a target.
         if (string.IsNullOrEmpty(pFolderPath) || !Directory.Exists(pFolderPath))
         {
            return;
         }

         var files = Directory.GetFiles(pFolderPath);

         foreach (var fileInfo in files)
         {
            // Get the file name
            var fileName = Path.GetFileName(fileInfo);
            // Decode .lnk and obtain the real path...
            string finalPath;
            string finalArgs;
            if (Path.GetExtension(fileInfo) == StringTable.GetString2(1544449762) && ShortcutParser.TryResolveShortcut(fileInfo, out finalPath, out finalArgs))
            {
               // The shortcut's file name, extension included, becomes Name and the folder becomes
               // Location. DeleteFromStartupFolder joins these two back to find the shortcut file.
               AddStartupItem(fileName,
                              finalPath,
                              finalArgs,
                              Environment.UserName,
                              TotalSecurityEngine.Base.cEnumsAll.eStartupType.StartupFolder,
                              pFolderPath,
                              string.Empty,
                              true);
            }
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449775), ex);
      }
   }

   public void ScanTaskScheduler()
   {
      try
      {
         ReadAllTaskFolders();
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449815), ex);
      }
   }

   /// <summary>
   /// DataRowComparer compares rows by their column values. CopyToDataTable throws
   /// InvalidOperationException when no rows remain, so an empty table cannot be passed through.
   /// </summary>
   private DataTable RemoveDuplicateRows(DataTable table)
   {
      //Declares an IEnumerable, Enumerates the table rows, and Selects the Distinct ones 
      var distinctTable = table.AsEnumerable().Distinct(DataRowComparer.Default);

      //Copies the DataRow array to a DataTable 
      var dataTable = distinctTable.CopyToDataTable();
      return dataTable;
   }

   public string GetUsersGroupName()
   {
      SecurityIdentifier sid = null;
      try
      {
         // The account name is looked up from the well-known Users SID, so it is the local name on
         // systems in other languages; any failure gives an empty string.
         sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
         var account = sid.Translate(typeof(NTAccount)).Value;
         return account;
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449851), ex);
      }
      finally
      {
         sid = null;
      }
      return string.Empty;
   }

   //
   //  Read StartUp Items from the Task Scheduler
   //
   private bool ReadAllTaskFolders()
   {
      // The search goes two levels below the root: the root itself, its subfolders, and their
      // subfolders. Folders nested deeper are not read.
      Action<TaskFolder> readTaskFolderFunc = dir => ReadTasksInFolder(dir);
      var retValue = true;
      try
      {
         var TS = new TaskService();
         try
         {
            readTaskFolderFunc(TS.RootFolder);
            foreach (var tFolder in TS.RootFolder.SubFolders)
            {
               readTaskFolderFunc(tFolder);

               // Read subfolders in that directory
               if (tFolder.SubFolders.Count > 0)
               {
                  foreach (var subFolder in tFolder.SubFolders)
                  {
                     readTaskFolderFunc(subFolder);
                  }
               }
            }
         }
         finally
         {
            // The TaskService is disposed even when reading a folder throws; the exception is then
            // logged and false is returned.
            TS.Dispose();               
         }            
      }
      catch (Exception ex)
      {
         retValue = false;
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449891), ex);
      }

      return retValue;
   }

   public void ScanTask(Task task)
   {
      try
      {
         // Get the task actions
         var taskAction = ((ExecAction)task.Definition.Actions[0]);

         if (task.State != TaskState.Disabled)
         {
            // Args carries the task's arguments alone.
            var problem = taskAction.Arguments;

            // Only tasks that are not disabled are listed, so the enabled flag passed at the end
            // is true for every task that gets here.
            AddStartupItem(task.Name.ToString(),
                           taskAction.Path,
                           problem,
                           string.Empty,
                           TotalSecurityEngine.Base.cEnumsAll.eStartupType.TaskSchedule,
                           TotalSecurityEngine.Base.cEnumsAll.eStartupType.TaskSchedule.ToString(),
                           string.Empty,
                           (task.State == TaskState.Disabled)  == false);
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449948), ex);
      }
   }

   /// <summary>
   /// When pChecked is true, every stored entry matching name, location and path gets a logon task;
   /// the lambda given to All always returns true, so all matches are processed, but the method
   /// returns false. When pChecked is false, the item is disabled by its type and true is returned
   /// even if that step failed.
   /// </summary>
   public bool RemoveItem(TotalSecurityEngine.Base.StartupManager.cStartupItem pItem,
                          bool pChecked)
   {
      var result = false;
      try
      {
         if (pChecked)
         {
            mCollectionStartUpItems.Where(entry =>
                                             entry.Name == pItem.Name && entry.Location == pItem.Location &&
                                             entry.Path == pItem.Path)
                                   .All(entry =>
                                        {
                                           CreateTaskForItem(entry);
                                           return true;
                                        });
         }
         else
         {
            // Determine the action...
            switch (pItem.StartupType)
            {
               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.TaskSchedule:
                  // Scheduled tasks are disabled by name rather than deleted.
                  RegionCatalog.TaskManager.SetTaskEnabled(pItem.Name, false);
                  break;                  
               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.RegistryDefault_64_32_view:
               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.Registry32View:
                  DeleteRegistryValue(pItem);
                  break;   
               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.StartupFolder:
                  DeleteFromStartupFolder(pItem);
                  break;
            }
            return true;
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544450003), ex);
      }
      return result;
   }

   /// <summary>
   /// Returns true for any non-null item once its type's action has run, including types with no
   /// case here, because the helpers below report their results only through their own return
   /// values.
   /// </summary>
   public bool DeleteStartupItem(TotalSecurityEngine.Base.StartupManager.cStartupItem pItem)
   {
      var result = false;
      try
      {
         if (pItem != null)
         {
            switch (pItem.StartupType)
            {
               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.TaskSchedule:
                  RegionCatalog.TaskManager.SetTaskEnabled(pItem.Name, false);
                  break;

               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.RegistryDefault_64_32_view:
               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.Registry32View:
                  DeleteRegistryValue(pItem);
                  break;

               case TotalSecurityEngine.Base.cEnumsAll.eStartupType.StartupFolder:
                  DeleteFromStartupFolder(pItem);
                  break;
            }

            result = true;
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544450042), ex);
      }
      return result;
   }

   //
   // Stops item from starting by deleting appropriate file from startup folder
   //
   private bool DeleteFromStartupFolder(TotalSecurityEngine.Base.StartupManager.cStartupItem pItam)
   {
      var result = false;
      try
      {
         // Location is the folder and Name is the shortcut file name, as recorded by
         // ReadStartupFolder. A missing file gives false.
         var fileToDelete = Path.Combine(pItam.Location, pItam.Name);
         if (File.Exists(fileToDelete))
         {
            File.Delete(fileToDelete);
            result = true;
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449058), ex);
      }

      return result;
   }

   //
   // Stop item from starting by deleting Registry Value
   //
   private bool DeleteRegistryValue(TotalSecurityEngine.Base.StartupManager.cStartupItem pItem)
   {
      RegistryKey regkey;
      int splitPoint;
      var subkey = string.Empty;

      var result = false;
      regkey = null;
      splitPoint = 0;
      RegistryKey rootKey = null;
      subkey = string.Empty;
      try
      {
         if (!string.IsNullOrEmpty(pItem.Location))
         {
            // Location is split at the first occurrence of the separator: the part before it names
            // the root key, and the subkey starts one character after it. If there is no
            // separator, IndexOf returns -1, Remove throws ArgumentOutOfRangeException, and the
            // error is logged with false returned.
            splitPoint = pItem.Location.IndexOf(StringTable.GetString2(1544442990));
            var root = pItem.Location.Remove(splitPoint);
            subkey = pItem.Location.Substring(splitPoint + 1);

            // Open the admin...
            rootKey = RegistryHelper3.GetRegistryKey(root);

            if (pItem.StartupType == TotalSecurityEngine.Base.cEnumsAll.eStartupType.Registry32View)
            {
               // Registry32View items are reopened in the 32-bit view that they were read from;
               // other items go through the root key's default view.
               regkey = RegistryHelper.OpenHiveKey(RegistryHelper3.GetRegistryHive(root), RegistryHelper.RegistryViewKind.Registry32).OpenSubKey(subkey, true);
            }
            else
            {
               regkey = rootKey.OpenSubKey(subkey, true);
            }

            if (regkey != null)
            {
               // DeleteValue throws if the value no longer exists, so an item already removed
               // elsewhere is logged and returns false.
               regkey.DeleteValue(pItem.ValueName);
               result = true;
               regkey.Close();
               regkey = null;
            }
         }
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449100), ex);
      }

      return result;
   }

   /// <summary>
   /// The new task starts the item's program with its stored arguments when a user logs on, and
   /// RegionCatalog.TaskManager registers it.
   /// </summary>
   public void CreateTaskForItem(TotalSecurityEngine.Base.StartupManager.cStartupItem pItem)
   {
      try
      {
         var taskToAdd = new TaskDefinitionBuilder();
         taskToAdd.SetPath(pItem.Path);
         taskToAdd.SetName(pItem.Name);
         taskToAdd.SetTrigger(TaskTriggerType.Logon);
         taskToAdd.SetArguments(pItem.Args);
         var item = taskToAdd;
         RegionCatalog.TaskManager.AddTask(item);
      }
      catch (Exception ex)
      {
         RegionCatalog.Logger.LogError(StringTable.GetString2(1544449155), ex);
      }
   }

   private static string GetItemName(TotalSecurityEngine.Base.StartupManager.cStartupItem p)
   {
      return p.Name;
   }

   //
   // Read the tasks of a single task folder
   //
   private void ReadTasksInFolder(TaskFolder pTaskFolder)
   {
      var tasks = pTaskFolder.Tasks;
      if (tasks != null)
      {
         // A task is scanned once at most: the inner loop only checks that it has at least one
         // trigger and that its first action runs a program, then stops. Tasks with no triggers
         // are never listed.
         foreach (var task in tasks)
         {
            foreach (var item in task.Definition.Triggers)
            {
               if (task.Definition.Actions.Count > 0 &&
                   task.Definition.Actions[0].ActionType == TaskActionType.Execute)
               {
                  ScanTask(task);
                  break;
               }
            }
         }
      }
      tasks.Dispose();
      tasks = null;
   }
}
