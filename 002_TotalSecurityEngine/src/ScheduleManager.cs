/*
 * Creates, reads and removes the scheduled tasks that run the product's executables, using the
 * Task Scheduler library and falling back to registry Run entries on legacy Windows. SetSchedule
 * turns a ScheduleInfo into a task definition, first removing any task of the same name with
 * DeleteSchedule, and then registers it in the root folder. GetScheduleDetails and
 * GetNextScheduleRun read the scan task back from the root folder. Every public operation catches
 * and logs its own exceptions, so callers learn of failure only through a false or null result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using TotalSecurityEngine.Base;

public sealed class ScheduleManager
{
    public ScheduleManager()
    {
    }

    public bool ValidateEntry(string name, string path, string arguments)
    {
        return false;
    }

    /// <summary>
    /// Queries the Task Scheduler service by its service name "schedule"; any failure, such as the
    /// service not being found, leaves the default Stopped.
    /// </summary>
    public ServiceControllerStatus GetSchedulerServiceStatus()
    {
        ServiceControllerStatus status = ServiceControllerStatus.Stopped;
        try
        {
            ServiceController controller = new ServiceController("schedule");
            status = controller.Status;
        }
        catch (Exception)
        {
        }
        return status;
    }

    /// <summary>
    /// Deletes the named task from the root folder and from each direct subfolder, one level deep
    /// only. When checkLegacy is set and RegionCatalog.Helper.aur() returns true, only the registry
    /// Run entries of that name are removed.
    /// </summary>
    public void DeleteSchedule(string scheduleName, bool checkLegacy)
    {
        System.Action<TaskFolder> deleteInFolder = folder =>
        {
            // Checking for the name first means a folder that lacks the task is skipped rather
            // than asked to delete it.
            if (folder.GetTasks(null).Any(task => task.Name == scheduleName))
            {
                folder.DeleteTask(scheduleName);
            }
        };
        try
        {
            if (checkLegacy && RegionCatalog.Helper.aur())
            {
                DeleteStartupEntryOnXP(scheduleName);
                return;
            }
            using (TaskService service = new TaskService())
            {
                deleteInFolder(service.RootFolder);
                if (service.RootFolder.SubFolders.Count > 0)
                {
                    foreach (TaskFolder folder in service.RootFolder.SubFolders)
                    {
                        // A failure in one subfolder is logged and the loop moves on to the next
                        // one.
                        try
                        {
                            deleteInFolder(folder);
                        }
                        catch (Exception ex)
                        {
                            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteSchedule|in TaskFolder loop|", ex);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteSchedule", ex);
        }
    }

    /// <summary>
    /// Looks only in the root folder: a task with this name is deleted, and otherwise a subfolder
    /// with this name is emptied recursively and removed.
    /// </summary>
    public void DeleteRegistrySchedule(string taskName, bool checkLegacy)
    {
        try
        {
            if (checkLegacy && ScanUtils.IsLegacyWindows())
            {
                DeleteStartupEntryOnXP(taskName);
                return;
            }
            using (TaskService service = new TaskService())
            {
                TaskCollection tasks = service.RootFolder.GetTasks(null);
                if (tasks.Count(task => task.Name == taskName) > 0)
                {
                    service.RootFolder.DeleteTask(taskName);
                }
                else if (service.RootFolder.SubFolders.Count(folder => folder.Name == taskName) > 0)
                {
                    if (service.RootFolder.SubFolders.Count > 0)
                    {
                        TaskFolder taskFolder = service.RootFolder.SubFolders.Where(folder => folder.Name == taskName).FirstOrDefault();
                        if (taskFolder != null)
                        {
                            DeleteFolderContents(service.RootFolder, taskFolder);
                        }
                        service.RootFolder.DeleteFolder(taskName);
                    }
                    else
                    {
                        service.RootFolder.DeleteFolder(taskName);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteRegistrySchedule", ex);
        }
    }

    /// <summary>
    /// Recursive removal: the tasks of folder are deleted one by one, then each subfolder is
    /// processed by the same method with folder as its parent, and finally folder itself is deleted
    /// through parentFolder.
    /// </summary>
    private void DeleteFolderContents(TaskFolder parentFolder, TaskFolder folder)
    {
        try
        {
            foreach (Task task in folder.GetTasks(null))
            {
                // A task that fails to delete is logged and the remaining tasks are still tried.
                try
                {
                    folder.DeleteTask(task.Name);
                }
                catch (Exception ex)
                {
                    RegionCatalog.Logger.LogError("cTaskScheduler|DeleteRegistrySchedule", ex);
                }
            }
            // A folder is deleted here once its subfolders are gone.
            if (folder.SubFolders.Count() > 0)
            {
                foreach (TaskFolder subFolder in folder.SubFolders)
                {
                    DeleteFolderContents(folder, subFolder);
                }

                parentFolder.DeleteFolder(folder.Name);
            }
            else
            {
                parentFolder.DeleteFolder(folder.Name);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteRegistrySchedule", ex);
        }
    }

    /// <summary>
    /// Returns true only when registration completes without an exception. A trigger type other
    /// than Logon, Daily, Weekly or Time adds no trigger at all.
    /// </summary>
    public bool SetSchedule(ScheduleInfo info)
    {
        bool result = false;
        try
        {
            // When info.beu() is null, the default scan task name is used; Logon schedules switch
            // to the startup task name below.
            string taskName = info.beu() ?? RegionCatalog.GetScanTaskName();
            // On legacy Windows, a logon schedule is written as registry Run entries instead of a
            // task, and no TaskService is opened.
            if (ScanUtils.IsLegacyWindows() && info.beq() == TaskTriggerType.Logon)
            {
                taskName = info.beu() ?? RegionCatalog.GetStartupTaskName();
                return CreateStartupEntryOnXP(info, taskName);
            }
            using (TaskService service = new TaskService())
            {
                TaskDefinition definition = service.NewTask();
                switch (info.beq())
                {
                    case TaskTriggerType.Logon:
                        taskName = info.beu() ?? RegionCatalog.GetStartupTaskName();
                        if (ScanUtils.IsLegacyWindows())
                        {
                            return CreateStartupEntryOnXP(info, taskName);
                        }
                        definition.Triggers.Add(Trigger.CreateTrigger(TaskTriggerType.Logon));
                        break;
                    case TaskTriggerType.Daily:
                        definition.Triggers.Add(info.dho());
                        break;
                    case TaskTriggerType.Weekly:
                        definition.Triggers.Add(info.dhp());
                        break;
                    case TaskTriggerType.Time:
                        definition.Triggers.Add(info.dhq());
                        break;
                }
                // The old task is removed before registering. Passing false keeps DeleteSchedule
                // on the Task Scheduler path even on legacy systems.
                DeleteSchedule(taskName, false);
                // Major version 6 and later, Vista onward, support the description, battery,
                // principal and run-level settings; version 5 systems register only the trigger
                // and action.
                if (Environment.OSVersion.Version.Major > 5)
                {
                    definition.RegistrationInfo.Description = info.bes();
                    definition.Settings.Priority = ProcessPriorityClass.Normal;
                    definition.Settings.DisallowStartIfOnBatteries = false;
                    definition.Settings.StopIfGoingOnBatteries = false;
                    // Resolved from the well-known SID so that the group name matches the system's
                    // language.
                    definition.Principal.GroupId = GetUsersGroupName();
                    definition.Principal.LogonType = TaskLogonType.Group;
                    definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                    definition.Principal.RunLevel = TaskRunLevel.Highest;
                }
                // The task runs the executable from info.dhr() with the arguments from info.ber();
                // no working directory is set.
                definition.Actions.Add(new ExecAction(info.dhr(), info.ber(), null));
                service.RootFolder.RegisterTaskDefinition(taskName, definition);
                result = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|SetSchedule", ex);
        }
        return result;
    }

    /// <summary>
    /// Translates the BUILTIN Users SID into its account name, for example "BUILTIN\Users" on an
    /// English system, so that the name is correct on localized Windows.
    /// </summary>
    public string GetUsersGroupName()
    {
        SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
        return sid.Translate(typeof(NTAccount)).Value;
    }

    /// <summary>
    /// Writes the same command line under the machine Run key and then the user Run key. The path
    /// is quoted and the arguments are appended, so app.exe with scnq gives "\"app.exe\" scnq". If
    /// the machine write throws, for example without administrator rights, the user key is not
    /// written and false is returned.
    /// </summary>
    public bool CreateStartupEntryOnXP(ScheduleInfo info, string name)
    {
        bool result = false;
        try
        {
            RegionCatalog.Logger.LogInfo("inside CreateStartupEntryOnXP");
            Registry.SetValue("hkey_local_machine\\Software\\Microsoft\\Windows\\CurrentVersion\\Run", name, string.Format("\"{0}\" {1}", info.dhr(), info.ber()));
            Registry.SetValue("hkey_current_user\\Software\\Microsoft\\Windows\\CurrentVersion\\Run", name, string.Format("\"{0}\" {1}", info.dhr(), info.ber()));
            result = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|CreateStartupEntryOnXP|", ex);
        }
        return result;
    }

    public bool DeleteStartupEntryOnXP(string name)
    {
        bool result = false;
        try
        {
            // Both keys are opened writable. DeleteValue with false ignores a missing value, so
            // deleting a name that was never created is harmless.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (key != null)
            {
                key.DeleteValue(name, false);
                key.Close();
            }
            key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (key != null)
            {
                key.DeleteValue(name, false);
                key.Close();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteStartupEntryOnXP|", ex);
        }
        return result;
    }

    /// <summary>
    /// Looks only in the root folder for the scan task. Returns the next run's date without its
    /// time, formatted by the current culture, or null when the task is absent or the query fails.
    /// </summary>
    public string GetNextScheduleRun()
    {
        string nextRun = null;
        try
        {
            using (TaskService service = new TaskService())
            {
                Task task = service.RootFolder.GetTasks(null).FirstOrDefault(t => t.Name == RegionCatalog.GetScanTaskName());
                if (task != null)
                {
                    nextRun = task.NextRunTime.ToLongDateString();
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|GetNextScheduleRun|", ex);
        }
        return nextRun;
    }

    /// <summary>
    /// Rebuilds a ScheduleInfo from the first trigger of the scan task in the root folder. Returns
    /// null when the task is not found. A task with no trigger still gets its scan type.
    /// </summary>
    public ScheduleInfo GetScheduleDetails()
    {
        ScheduleInfo details = null;
        try
        {
            using (TaskService service = new TaskService())
            {
                Task task = service.RootFolder.GetTasks(null).FirstOrDefault(t => t.Name == RegionCatalog.GetScanTaskName());
                if (task != null)
                {
                    Trigger trigger = task.Definition.Triggers.FirstOrDefault();
                    details = new ScheduleInfo();
                    details.beq(GetScanType(task.Definition));
                    if (trigger != null)
                    {
                        details.beq(trigger.TriggerType);
                        details.bet(trigger.ToString());
                        // Logon and other trigger types are kept only as their type and text, with
                        // no typed trigger object.
                        switch (trigger.TriggerType)
                        {
                            case TaskTriggerType.Daily:
                                details.beq((DailyTrigger)trigger);
                                break;
                            case TaskTriggerType.Time:
                                details.beq((TimeTrigger)trigger);
                                break;
                            case TaskTriggerType.Weekly:
                                details.beq((WeeklyTrigger)trigger);
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|GetScheduleDetails|", ex);
        }
        return details;
    }

    /// <summary>
    /// Defaults to QuickScan and keeps that default for unrecognized arguments or any error.
    /// </summary>
    private cEnums.eScanCategory GetScanType(TaskDefinition definition)
    {
        cEnums.eScanCategory scanType = cEnums.eScanCategory.QuickScan;
        try
        {
            if (definition.Actions != null)
            {
                ExecAction execAction = null;
                foreach (var action in definition.Actions)
                {
                    try
                    {
                        // The cast throws for actions that are not ExecAction; the exception is
                        // logged and the loop tries the next action.
                        execAction = (ExecAction)action;
                        if (execAction != null)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError("cTaskScheduler|GetScanType| in Microsoft.Win32.TaskScheduler.Action|", ex);
                    }
                }
                if (execAction != null)
                {
                    // Comparison ignores case, so "SCND" selects DeepScan. Only an exact match of
                    // the whole argument string counts, so "scnd -x" falls back to QuickScan.
                    if (execAction.Arguments.ToLower() == "scnq".ToLower())
                    {
                        scanType = cEnums.eScanCategory.QuickScan;
                    }
                    else if (execAction.Arguments.ToLower() == "scnd".ToLower())
                    {
                        scanType = cEnums.eScanCategory.DeepScan;
                    }
                    else if (execAction.Arguments.ToLower() == "scnc".ToLower())
                    {
                        scanType = cEnums.eScanCategory.CustomScan;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|GetScanType|", ex);
        }
        return scanType;
    }

    /// <summary>
    /// Schedules the UI executable to start once with the "minimize" argument, delaySeconds after
    /// now, under the one-time scan task name. Registration goes through
    /// RegionCatalog.TaskManager.SetSchedule, which also replaces any earlier task of that name.
    /// </summary>
    public bool SetOneTimeScheduleFromService(int delaySeconds)
    {
        bool result = false;
        try
        {
            string exePath = Path.Combine(RegionCatalog.GetInstallPath(), string.Format("{0}.exe", RegionCatalog.UiProcessName));
            ScheduleInfo info = new ScheduleInfo();
            info.beq(exePath);
            info.ber("minimize");
            DateTime startDate = BinarySerializer.dnq(DateTime.Now.ToString("MM/dd/yyy", RegionCatalog.DateCulture));
            DateTime startTime = BinarySerializer.dnr(DateTime.Now.AddSeconds(delaySeconds).ToString("MM/dd/yyy hh:mm:ss tt", RegionCatalog.DateCulture));
            // The day comes from the parsed date and the hour, minute and second come from the
            // parsed delayed time, so milliseconds are dropped. With delaySeconds 90 at 10:15:20
            // today, the boundary is 10:16:50 today.
            DateTime startBoundary = new DateTime(startDate.Year, startDate.Month, startDate.Day, startTime.Hour, startTime.Minute, startTime.Second);
            info.beu(RegionCatalog.GetOneTimeScanTaskName());
            info.beq(TaskTriggerType.Time);
            TimeTrigger trigger = new TimeTrigger();
            trigger.Enabled = true;
            trigger.StartBoundary = startBoundary;
            info.beq(trigger);
            // The text form of the trigger is stored alongside it, matching what
            // GetScheduleDetails records from trigger.ToString().
            info.bet(info.dhq().ToString());
            result = RegionCatalog.TaskManager.SetSchedule(info);
            if (result)
            {
                RegionCatalog.Logger.LogInfo("SetoneTimeScheduleFromService : {0}", "created successfully");
            }
            else
            {
                RegionCatalog.Logger.LogInfo("SetoneTimeScheduleFromService : SetSchedule {0}", "Error");
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|SetoneTimeScheduleFromService|", ex);
        }
        return result;
    }

    /// <summary>
    /// Checks only tasks directly in the root folder, with an exact string match on the name.
    /// Errors are logged and reported as false.
    /// </summary>
    public bool IsScheduleTaskExists(string taskName)
    {
        bool exists = false;
        try
        {
            using (TaskService service = new TaskService())
            {
                Task task = service.RootFolder.GetTasks(null).FirstOrDefault(t => t.Name == taskName);
                if (task != null)
                {
                    exists = true;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|isScheduleTaskExists|", ex);
        }
        return exists;
    }
}
