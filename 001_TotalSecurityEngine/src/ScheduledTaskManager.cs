/*
 * Creates, reads and removes Windows Task Scheduler entries through the TaskScheduler library's
 * TaskService, opening a new TaskService for each call and working in its root folder. CreateTask
 * turns a TaskDefinitionBuilder's trigger type, name, executable and arguments into a registered
 * task. On legacy Windows, a logon trigger is written as registry values instead. GetTaskInfo
 * reverses this for the scan task and derives the scan category from the action's arguments. Most
 * methods catch every exception, log it through RegionCatalog.Logger and return a default such as
 * false, null or Stopped.
 */
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Linq;
using System.ServiceProcess;
using System.Security.Principal;

public sealed class ScheduledTaskManager
{
    public bool CheckPathsMatch(string firstPath, string secondPath, string thirdPath)
    {
        bool c = false;

        return c;
    }

    /// <summary>
    /// Any failure to open or query the service is swallowed, so Stopped is also what a missing or
    /// inaccessible service reports.
    /// </summary>
    public ServiceControllerStatus GetServiceStatus()
    {
        ServiceControllerStatus s = ServiceControllerStatus.Stopped;

        try
        {
            ServiceController sc = new ServiceController(StringTable.GetString2(1544446207));
            s = sc.Status;
        }
        catch (Exception)
        {
        }

        return s;
    }

    /// <summary>
    /// If allowRegistryFallback is set and RegionCatalog.Helper.anj() is true, only the registry
    /// value named folderPath is deleted and Task Scheduler is not opened. Otherwise the delegate
    /// runs on the root folder and on each direct subfolder of the root.
    /// </summary>
    public void ApplyActionToFolders(string folderPath, bool allowRegistryFallback)
    {
        try
        {
            Action<TaskFolder> RecurssiveFolderAnalyzer = x =>
            {
                try
                {
                }
                catch (Exception)
                {
                }
            };

            if (allowRegistryFallback && RegionCatalog.Helper.anj())
            {
                DeleteRunRegistryValue(folderPath);
                return;
            }

            using (TaskService ts = new TaskService())
            {
                RecurssiveFolderAnalyzer(ts.RootFolder);

                if (ts.RootFolder.SubFolders.Count > 0)
                {
                    foreach (TaskFolder item in ts.RootFolder.SubFolders)
                    {
                        // A failure in one subfolder is logged and the loop moves on to the next.
                        try
                        {
                            RecurssiveFolderAnalyzer(item);
                        }
                        catch (Exception ex)
                        {
                            RegionCatalog.Logger.LogError(StringTable.GetString2(1544446216), ex);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544446272), ex);
        }
    }

    /// <summary>
    /// Names are compared case-insensitively through ToLower. A root-level task with the name wins
    /// over a folder with the same name, and nothing is deleted when neither matches. On legacy
    /// Windows with allowRegistryFallback, only the registry value is removed.
    /// </summary>
    public void DeleteTaskOrFolder(string name, bool allowRegistryFallback)
    {
        try
        {
            if (allowRegistryFallback && ScanEnvironment.IsLegacyWindows())
            {
                DeleteRunRegistryValue(name);
                return;
            }

            using (TaskService ts = new TaskService())
            {
                if (ts.RootFolder.GetTasks().Count(x => x.Name.ToLower() == name.ToLower()) > 0)
                {
                    ts.RootFolder.DeleteTask(name);
                }
                else if (ts.RootFolder.SubFolders.Count(x => x.Name.ToLower() == name.ToLower()) > 0)
                {
                    if (ts.RootFolder.SubFolders.Count > 0)
                    {
                        var ter = ts.RootFolder.SubFolders.Where(x => x.Name.ToLower() == name.ToLower()).FirstOrDefault();

                        if (ter != null)
                        {
                            // Empties the matching folder depth-first, removing its tasks and
                            // nested subfolders, before the folder is deleted by name.
                            DeleteFolderRecursive(ts.RootFolder, ter);
                        }

                        ts.RootFolder.DeleteFolder(name);
                    }
                    else
                    {
                        ts.RootFolder.DeleteFolder(name);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544446308), ex);
        }
    }

    /// <summary>
    /// Deletes every task in tf, then recurses into subfolders; tf itself is then removed from its
    /// parent p.
    /// </summary>
    private void DeleteFolderRecursive(TaskFolder p, TaskFolder tf)
    {
        try
        {
            // Each task is deleted in its own try, so one failing task does not stop the rest from
            // being removed.
            foreach (var item in tf.GetTasks())
            {
                try
                {
                    tf.DeleteTask(item.Name);
                }
                catch (Exception ex)
                {
                    RegionCatalog.Logger.LogError(StringTable.GetString2(1544446308), ex);
                }
            }

            // A folder that had subfolders is removed once its subfolders are gone.
            if (tf.SubFolders.Count() > 0)
            {
                foreach (var item in tf.SubFolders)
                {
                    // tf is passed as the parent, so each child folder removes itself from tf
                    // after emptying its own contents.
                    DeleteFolderRecursive(tf, item);
                }

                p.DeleteFolder(tf.Name);
            }
            else
            {
                p.DeleteFolder(tf.Name);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544446308), ex);
        }
    }

    /// <summary>
    /// Returns true once RegisterTaskDefinition completes. On the legacy logon path, it returns the
    /// result of SetRegistryRunValues instead. Any exception is logged and leaves the result false.
    /// </summary>
    public bool CreateTask(TaskDefinitionBuilder builder)
    {
        bool b = false;

        try
        {
            // bjv() carries an explicit task name; when it is null, the scan task name is used.
            string tn = builder.bjv() ?? RegionCatalog.GetScanTaskName();

            // Legacy Windows with a logon trigger never reaches Task Scheduler; the command goes
            // into registry values under the startup task name.
            if (ScanEnvironment.IsLegacyWindows() && builder.bjr() == TaskTriggerType.Logon)
            {
                tn = builder.bjv() ?? RegionCatalog.GetStartupTaskName();
                b = SetRegistryRunValues(builder, tn);
            }
            else
            {
                using (TaskService ts = new TaskService())
                {
                    TaskDefinition td = ts.NewTask();

                    // Trigger types other than Daily, Weekly, Time and Logon add no trigger, so
                    // the task is registered without one.
                    switch (builder.bjr())
                    {
                        case TaskTriggerType.Daily:
                            td.Triggers.Add(builder.dfu());
                            break;
                        case TaskTriggerType.Weekly:
                            td.Triggers.Add(builder.dfv());
                            break;
                        case TaskTriggerType.Time:
                            td.Triggers.Add(builder.dfw());
                            break;
                        case TaskTriggerType.Logon:
                            tn = builder.bjv() ?? RegionCatalog.GetStartupTaskName();

                            if (!ScanEnvironment.IsLegacyWindows())
                            {
                                td.Triggers.Add(Trigger.CreateTrigger(TaskTriggerType.Logon));
                            }
                            else
                            {
                                b = SetRegistryRunValues(builder, tn);
                                return b;
                            }
                            break;
                        default:
                            break;
                    }

                    // Passing false keeps ApplyActionToFolders from taking its registry branch, so
                    // it always opens Task Scheduler here.
                    ApplyActionToFolders(tn, false);

                    // Major version above 5 means Windows Vista or later. Only there are the
                    // description, battery settings and principal (the Users group, highest run
                    // level) applied.
                    if (Environment.OSVersion.Version.Major > 5)
                    {
                        td.RegistrationInfo.Description = builder.bjt();
                        td.Settings.Priority = System.Diagnostics.ProcessPriorityClass.Normal;
                        td.Settings.DisallowStartIfOnBatteries = false;
                        td.Settings.StopIfGoingOnBatteries = false;
                        td.Principal.GroupId = GetBuiltinUsersAccountName();
                        td.Principal.LogonType = TaskLogonType.Group;
                        // This second assignment replaces the previous one, so the principal keeps
                        // InteractiveToken as its logon type.
                        td.Principal.LogonType = TaskLogonType.InteractiveToken;
                        td.Principal.RunLevel = TaskRunLevel.Highest;
                    }

                    // dfx() supplies the executable and bjs() its arguments; the working directory
                    // is left unset.
                    td.Actions.Add(new ExecAction(builder.dfx(), builder.bjs(), null));
                    ts.RootFolder.RegisterTaskDefinition(tn, td);

                    b = true;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544446352), ex);
        }

        return b;
    }

    /// <summary>
    /// Translating the well-known Users SID gives the account name in the system's own language, so
    /// the group lookup does not rely on an English name.
    /// </summary>
    public string GetBuiltinUsersAccountName()
    {
        var systemId = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
        return systemId.Translate(typeof(NTAccount)).Value;
    }

    /// <summary>
    /// Writes the same value name and the same formatted command (executable plus arguments) under
    /// two registry keys read from StringTable. Registry.SetValue creates a key that does not exist
    /// yet.
    /// </summary>
    public bool SetRegistryRunValues(TaskDefinitionBuilder builder, string valueName)
    {
        bool b = false;

        try
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544446391));

            Registry.SetValue(StringTable.GetString2(1544446427), valueName, string.Format(StringTable.GetString2(1544447516), builder.dfx(), builder.bjs()));
            Registry.SetValue(StringTable.GetString2(1544447532), valueName, string.Format(StringTable.GetString2(1544447516), builder.dfx(), builder.bjs()));

            return b;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447606), ex);
        }

        return b;
    }

    /// <summary>
    /// Deletes valueName from the same subkey path under HKEY_LOCAL_MACHINE and then under
    /// HKEY_CURRENT_USER. Because throwOnMissingValue is false, an absent value is not an error.
    /// </summary>
    public bool DeleteRunRegistryValue(string valueName)
    {
        bool b = false;

        try
        {
            RegistryKey registry = Registry.LocalMachine.OpenSubKey(StringTable.GetString2(1544447649), true);

            if (registry != null)
            {
                registry.DeleteValue(valueName, false);
            }

            registry.Close();

            registry = Registry.CurrentUser.OpenSubKey(StringTable.GetString2(1544447649), true);

            if (registry != null)
            {
                registry.DeleteValue(valueName, false);
            }

            registry.Close();

            return b;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447701), ex);
        }

        return b;
    }

    /// <summary>
    /// Looks only in the root folder and matches the scan task name exactly, case included. The
    /// next run time is formatted as a long date in the current culture, so the time of day is not
    /// included. Returns null when the task is missing or an error occurs.
    /// </summary>
    public string GetNextRunTimeOfTask()
    {
        string nst = null;

        try
        {
            using (TaskService ts = new TaskService())
            {
                Task td = ts.RootFolder.GetTasks().FirstOrDefault(x => x.Name == RegionCatalog.GetScanTaskName());

                if (td != null)
                {
                    nst = td.NextRunTime.ToLongDateString();
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447744), ex);
        }

        return nst;
    }

    /// <summary>
    /// Rebuilds a TaskDefinitionBuilder from the registered scan task, or returns null if that task
    /// is absent. Only the first trigger is read, and with no trigger, only the scan category is
    /// filled in.
    /// </summary>
    public TaskDefinitionBuilder GetTaskInfo()
    {
        TaskDefinitionBuilder tm = null;

        try
        {
            using (TaskService ts = new TaskService())
            {
                Task td = ts.RootFolder.GetTasks().FirstOrDefault(x => x.Name == RegionCatalog.GetScanTaskName());

                if (td != null)
                {
                    Trigger t = td.Definition.Triggers.FirstOrDefault();

                    tm = new TaskDefinitionBuilder();

                    tm.bjr(GetScanCategory(td.Definition));

                    if (t != null)
                    {
                        tm.bjr(t.TriggerType);
                        // Stores the library's readable description of the trigger next to its
                        // type.
                        tm.bju(t.ToString());

                        switch (t.TriggerType)
                        {
                            // A logon trigger has no settings of its own to copy.
                            case TaskTriggerType.Logon:
                                break;
                            case TaskTriggerType.Daily:
                                tm.bjr((DailyTrigger)t);
                                break;
                            case TaskTriggerType.Time:
                                tm.bjr((TimeTrigger)t);
                                break;
                            case TaskTriggerType.Weekly:
                                tm.bjr((WeeklyTrigger)t);
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447791), ex);
        }

        return tm;
    }

    /// <summary>
    /// Takes the first action that casts to ExecAction. Other action types throw on the cast, which
    /// is logged, and the loop continues. The arguments are compared case-insensitively with three
    /// StringTable strings. If nothing matches, if there are no actions, or if an error occurs,
    /// QuickScan is kept.
    /// </summary>
    private TotalSecurityEngine.Base.cEnums.eScanCategory GetScanCategory(TaskDefinition definition)
    {
        TotalSecurityEngine.Base.cEnums.eScanCategory sc = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;

        try
        {
            if (definition.Actions != null)
            {
                ExecAction ea = null;

                foreach (var item in definition.Actions)
                {
                    try
                    {
                        ea = (ExecAction)item;

                        if (ea != null)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError(StringTable.GetString2(1544447830), ex);
                    }
                }

                if (ea != null)
                {
                    if (ea.Arguments.ToLower() == StringTable.GetString2(1544447907).ToLower())
                    {
                        sc = TotalSecurityEngine.Base.cEnums.eScanCategory.QuickScan;
                    }
                    else if (ea.Arguments.ToLower() == StringTable.GetString2(1544447912).ToLower())
                    {
                        sc = TotalSecurityEngine.Base.cEnums.eScanCategory.DeepScan;
                    }
                    else if (ea.Arguments.ToLower() == StringTable.GetString2(1544447925).ToLower())
                    {
                        sc = TotalSecurityEngine.Base.cEnums.eScanCategory.CustomScan;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447938), ex);
        }

        return sc;
    }

    /// <summary>
    /// Schedules the UI executable under the install path as a one-time, time-triggered task named
    /// after the one-time scan task, delaySeconds from now, then hands it to
    /// RegionCatalog.TaskManager.CreateTask.
    /// </summary>
    public bool CreateOneTimeTask(int delaySeconds)
    {
        bool b = false;

        try
        {
            string st = System.IO.Path.Combine(RegionCatalog.GetInstallPath(), string.Format(StringTable.GetString2(1544447968), RegionCatalog.UiProcessName));

            TaskDefinitionBuilder tm = new TaskDefinitionBuilder();
            tm.bjr(st);
            tm.bjs(StringTable.GetString2(1544447986));

            DateTime sd = BinarySerializer.dhg(DateTime.Now.ToString(StringTable.GetString2(1544446979), RegionCatalog.DateCulture));
            DateTime soe = BinarySerializer.dhh(DateTime.Now.AddSeconds(delaySeconds).ToString(StringTable.GetString2(1544446995), RegionCatalog.DateCulture));
            // The trigger time combines the year, month and day parsed from now with the hour,
            // minute and second parsed from now plus the delay.
            DateTime nt = new DateTime(sd.Year, sd.Month, sd.Day, soe.Hour, soe.Minute, soe.Second);

            tm.bjv(RegionCatalog.GetOneTimeScanTaskName());
            tm.bjr(TaskTriggerType.Time);
            tm.bjr(new TimeTrigger { Enabled = true, StartBoundary = nt });
            // Stores the trigger's text description, as GetTaskInfo does for a task read back.
            tm.bju(tm.dfw().ToString());

            if (RegionCatalog.TaskManager.CreateTask(tm))
            {
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544447023), StringTable.GetString2(1544447061));
            }
            else
            {
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544447090), StringTable.GetString2(1544447140));
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447152), ex);
        }

        return b;
    }

    /// <summary>
    /// Checks only the root folder for an exact, case-sensitive name match. Returns false both when
    /// the task is absent and when the query fails.
    /// </summary>
    public bool TaskExists(string taskName)
    {
        bool b = false;

        try
        {
            using (TaskService ts = new TaskService())
            {
                Task td = ts.RootFolder.GetTasks().FirstOrDefault(x => x.Name == taskName);

                if (td != null)
                {
                    b = true;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544447204), ex);
        }

        return b;
    }
}
