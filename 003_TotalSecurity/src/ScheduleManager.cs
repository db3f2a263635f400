/*
 * Creates, reads and removes Windows Task Scheduler entries that launch the product's programs,
 * with registry Run values used instead on legacy Windows. SetSchedule turns a ScheduleInfo into a
 * task definition with one trigger and one exec action, removes same-named tasks from the root
 * folder and its direct subfolders through DeleteSchedule, then registers the new task in the root
 * folder. GetScheduleDetails, GetNextScheduleRun and IsScheduleTaskExists look up tasks by exact
 * name in the root folder only. Each TaskService is disposed after use, and most failures are
 * logged and turned into a false, null or default result instead of being thrown.
 */
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using TotalSecurityEngine.Base;

#region Agent Task Scheduler
public sealed class ScheduleManager
{
    #region Public Methods
    public bool CheckScheduleArgs(string scheduleName, string appToStart, string arguments)
    {
        return false;
    }
    public ServiceControllerStatus GetSchedulerServiceStatus()
    {
        // Callers also get Stopped when querying the service throws, because the catch leaves this
        // default in place.
        ServiceControllerStatus oServiceStatus = ServiceControllerStatus.Stopped;
        try
        {
            //Below constructure takes the service name (not the dispay name)
            ServiceController oServiceController = new ServiceController("schedule");
            oServiceStatus = oServiceController.Status;
        }
        catch (Exception)
        {
        }
        return oServiceStatus;
    }
    public void DeleteSchedule(string folderName, bool bForceXp)
    {
        TaskService tasksService = null;
        // Matches tasks named folderName inside the given folder; per-deletion errors are logged
        // so the remaining matches are still tried.
        Action<TaskFolder> FolderActionDeleteScheduleItem = (oFolder) =>
         {
             // ToList takes a snapshot of the matches before any deletion, so the loop count stays
             // fixed. The name comparison is ordinal and case-sensitive.
             var oDeleteTasks = (from task in oFolder.GetTasks() where task.Name == folderName select task).ToList();
             //Delete each line (once per match: DeleteTask throws when the name is gone)
             for (int i = 0; i < oDeleteTasks.Count; i++)
             {
                 try
                 {
                     oFolder.DeleteTask(folderName);
                 }
                 catch (Exception lException)
                 {
                     RegionCatalog.Logger.LogError("cTaskScheduler|DeleteSchedule|in TaskFolder loop|", lException);
                 }
             }
         };
        try
        {
            // With bForceXp on legacy Windows only the Run registry values are removed and the
            // Task Scheduler is not touched.
            if (bForceXp && RegionCatalog.Helper.IsLegacyWindows())
            {
                DeleteStartupEntryOnXP(folderName);
                return;
            }
            tasksService = new TaskService();
            // Get the service on the local machine
            FolderActionDeleteScheduleItem(tasksService.RootFolder);
            // Only the root and its direct subfolders are searched; tasks in deeper folders are
            // left alone.
            if (tasksService.RootFolder.SubFolders.Count > 0)
            {
                // Each subfolder has its own try so a failing folder does not stop the search of
                // the others.
                foreach (TaskFolder oFolder in tasksService.RootFolder.SubFolders)
                {
                    try
                    {
                        FolderActionDeleteScheduleItem(oFolder);
                    }
                    catch (Exception lException)
                    {
                        RegionCatalog.Logger.LogError("cTaskScheduler|DeleteSchedule|in TaskFolder loop|", lException);
                    }
                }
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteSchedule", lException);
        }
        finally
        {
            if (tasksService != null)
            {
                tasksService.Dispose();
            }
        }
    }
    /// <summary>
    /// Deletes the delete schedule registry.
    /// </summary>
    /// <param name="taskName">Name of the string task.</param>
    public void DeleteRegistrySchedule(string taskName, bool bForceXp)
    {
        TaskService tasksService = null;            
        try
        {
            if (bForceXp && ScanUtils.IsLegacyWindows())
            {
                DeleteStartupEntryOnXP(taskName);
                return;
            }

            tasksService = new TaskService();
            var scheduledTasks = tasksService.RootFolder.GetTasks();
            var scheduledTask = (from task in scheduledTasks
                                 where task.Name == taskName
                                 select task).FirstOrDefault();
            // A root task with this name takes priority; only when none exists is taskName treated
            // as the name of a root subfolder to remove.
            if (scheduledTask != null)
            {
                tasksService.RootFolder.DeleteTask(taskName);
            }
            else
            {
                var tasksFolders = tasksService.RootFolder.SubFolders;
                if (tasksFolders.Where(x => x.Name == taskName).Count() > 0)
                {
                    if (tasksService.RootFolder.SubFolders.Count > 0)
                    {
                        var tasksFolder = (from folder in tasksService.RootFolder.SubFolders
                                           where folder.Name == taskName
                                           select folder).FirstOrDefault();
                        if (tasksFolder != null)
                        {
                            // Empties the folder first, since the Task Scheduler refuses to delete
                            // a folder that still holds tasks or subfolders.
                            DeleteExistingTasks(tasksService.RootFolder, tasksFolder);
                        }
                        tasksService.RootFolder.DeleteFolder(taskName);
                    }
                    else
                    {
                        tasksService.RootFolder.DeleteFolder(taskName);
                    }
                }
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteRegistrySchedule", lException);
        }
        finally
        {
            if (tasksService != null)
            {
                tasksService.Dispose();
            }
        }
    }

    /// <summary>
    /// Deletes the existing tasks.
    /// </summary>
    /// <param name="mainTaskFolder">The main task folder.</param>
    /// <param name="subTaskFolder">The sub task folder.</param>
    private void DeleteExistingTasks(TaskFolder mainTaskFolder, TaskFolder subTaskFolder)
    {
        // Removes a folder depth-first: its own tasks, then each nested folder through recursion
        // with this folder as parent, then the folder itself from mainTaskFolder. For root\A\B,
        // the call (root, A) deletes A's tasks, recurses with (A, B) to delete B's tasks and B
        // from A, and finally deletes A from root.
        try
        {
            foreach (var existingTask in subTaskFolder.GetTasks())
            {
                try
                {
                    // A task that fails to delete is logged and skipped, and the later folder
                    // delete then fails and is logged by the outer catch.
                    subTaskFolder.DeleteTask(existingTask.Name);
                }
                catch (Exception lException)
                {
                    RegionCatalog.Logger.LogError("cTaskScheduler|DeleteRegistrySchedule", lException);
                }
            }
            if (subTaskFolder.SubFolders.Count() > 0)
            {
                foreach (var tasksTestFolder in subTaskFolder.SubFolders)
                {
                    this.DeleteExistingTasks(subTaskFolder, tasksTestFolder);
                }

                mainTaskFolder.DeleteFolder(subTaskFolder.Name);
            }
            else
            {
                mainTaskFolder.DeleteFolder(subTaskFolder.Name);
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteRegistrySchedule", lException);
        }
    }

    /// <summary>
    /// Sets the schedule.
    /// </summary>
    /// <param name="taskDetails">The task details.</param>
    /// <returns><c>true</c> if success <c>false</c> otherwise.</returns>
    public bool SetSchedule(ScheduleInfo taskDetails)
    {
        bool bIsSucceeded = false;
        try
        {
            // A null task name falls back to the scan task name.
            string TaskName = taskDetails.GetTaskName() ?? RegionCatalog.GetScanTaskName();
            // On legacy Windows a logon schedule becomes HKLM and HKCU Run values instead of a
            // task, and their result is returned directly.
            if (ScanUtils.IsLegacyWindows() && taskDetails.GetTriggerType() == TaskTriggerType.Logon)
            {
                TaskName = taskDetails.GetTaskName() ?? RegionCatalog.GetStartupTaskName();
                bIsSucceeded = CreateStartupEntryOnXP(taskDetails, TaskName);
                return bIsSucceeded;
            }
            
            using (TaskService tasksService = new TaskService())
            {
                TaskDefinition taskDefinintion = null;
                taskDefinintion = tasksService.NewTask();
                // Adds one trigger for Daily, Weekly, Time or Logon; any other trigger type leaves
                // the definition with no trigger.
                switch (taskDetails.GetTriggerType())
                {
                    case TaskTriggerType.Daily:
                        taskDefinintion.Triggers.Add(taskDetails.GetDailyTrigger());
                        break;
                    case TaskTriggerType.Weekly:
                        taskDefinintion.Triggers.Add(taskDetails.GetWeeklyTrigger());
                        break;
                    case TaskTriggerType.Time:
                        taskDefinintion.Triggers.Add(taskDetails.GetTimeTrigger());
                        break;
                    case TaskTriggerType.Logon:
                        {
                            // For logon schedules a missing name falls back to the startup task
                            // name rather than the scan task name, so that entry is the one
                            // replaced.
                            TaskName = taskDetails.GetTaskName() ?? RegionCatalog.GetStartupTaskName();
                            if (ScanUtils.IsLegacyWindows())
                            {
                                bIsSucceeded = CreateStartupEntryOnXP(taskDetails, TaskName);
                                return bIsSucceeded;
                            }
                            taskDefinintion.Triggers.Add(Trigger.CreateTrigger(TaskTriggerType.Logon));
                        }
                        break;
                    default:
                        break;
                }
                // Clears any same-named task from the root and its direct subfolders before
                // registering. bForceXp is false so the Task Scheduler path is used even on legacy
                // Windows.
                DeleteSchedule(TaskName, false);

                // Major version 6 and later are Vista onward; on NT 5.x the description, power,
                // principal and run-level settings are not applied.
                if (Environment.OSVersion.Version.Major > 5)
                {
                    taskDefinintion.RegistrationInfo.Description = taskDetails.GetDescription();
                    taskDefinintion.Settings.Priority = System.Diagnostics.ProcessPriorityClass.Normal;
                    taskDefinintion.Settings.DisallowStartIfOnBatteries = false;
                    taskDefinintion.Settings.StopIfGoingOnBatteries = false;
                    // The group is the localized name of BUILTIN\Users from
                    // GetBuiltinUsersAccountName.
                    taskDefinintion.Principal.GroupId = this.GetBuiltinUsersAccountName();
                    taskDefinintion.Principal.LogonType = TaskLogonType.Group;
                    // This later assignment replaces Group, so InteractiveToken is the logon type
                    // registered.
                    taskDefinintion.Principal.LogonType = TaskLogonType.InteractiveToken;
                    // Asks the scheduler to run the action with the highest privileges available
                    // to the principal.
                    taskDefinintion.Principal.RunLevel = TaskRunLevel.Highest;

                }
                // A null working directory leaves it unset on the action.
                taskDefinintion.Actions.Add(new ExecAction(taskDetails.GetProgramPath(), taskDetails.GetArguments(), null));
                
                // Registered in the root folder, where the lookup methods below search; true is
                // set only after registration returns.
                tasksService.RootFolder.RegisterTaskDefinition(TaskName, taskDefinintion);
                bIsSucceeded = true;
            }
            return bIsSucceeded;
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|SetSchedule", lException);
        }

        return bIsSucceeded;
    }
    public string GetBuiltinUsersAccountName()
    {
        // Building the SID from its well-known type and translating it yields the local account
        // name, for example BUILTIN\Users on an English system. The translation is not caught
        // here, so in SetSchedule a failure falls to its outer catch.
        SecurityIdentifier sid_for_BUILTIN_USERS = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
        return sid_for_BUILTIN_USERS.Translate(typeof(NTAccount)).Value;
    }
    /// <summary>
    /// Creates the startup entry on xp.
    /// </summary>
    /// <param name="taskDetails">The task details.</param>
    /// <returns>true if startup entry created</returns>
    public bool CreateStartupEntryOnXP(ScheduleInfo taskDetails, string taskName)
    {
        bool bIsSucceeded = false;
        try
        {
            RegionCatalog.Logger.LogInfo("inside CreateStartupEntryOnXP");
            Registry.SetValue(@"hkey_local_machine\Software\Microsoft\Windows\CurrentVersion\Run", taskName,
                       @"""" + taskDetails.GetProgramPath() + @""" " + taskDetails.GetArguments());
            Registry.SetValue(@"hkey_current_user\Software\Microsoft\Windows\CurrentVersion\Run", taskName,
                       @"""" + taskDetails.GetProgramPath() + @""" " + taskDetails.GetArguments());
            bIsSucceeded = true;
            return bIsSucceeded;
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|CreateStartupEntryOnXP|", lException);
        }
        return bIsSucceeded;
    }
    /// <summary>
    /// Deletes the startup entry.
    /// </summary>
    /// <param name="strTaskName">Name of the string task.</param>
    /// <returns>true is succeeded</returns>
    public bool DeleteStartupEntryOnXP(string strTaskName)
    {
        bool bIsSucceeded = false;
        try
        {
            Microsoft.Win32.RegistryKey key;
            // Opened writable so the value can be removed; a missing key gives null and is
            // skipped.
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            if (key != null)
            {
                // Passing false means a missing value name is not an error.
                key.DeleteValue(strTaskName, false);
                key.Close();
            }

            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            if (key != null)
            {
                key.DeleteValue(strTaskName, false);
                key.Close();
            }
            return bIsSucceeded;
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|DeleteStartupEntryOnXP|", lException);
        }
        return bIsSucceeded;
    }

    /// <summary>
    /// Gets the next schedule runtime.
    /// </summary>
    /// <returns>next run time</returns>
    public string GetNextScheduleRun()
    {
        string szNextRuntime = null;
        try
        {
            using (TaskService ts = new TaskService())
            {
                TaskCollection lstTasks = ts.RootFolder.GetTasks();
                // Only the scan task in the root folder is considered; a missing task leaves the
                // result null.
                Task oTask = lstTasks.Where(info => info.Name == RegionCatalog.GetScanTaskName()).FirstOrDefault();
                if (oTask != null)
                {
                    // ToLongDateString keeps only the date, formatted by the current culture, with
                    // no time of day.
                    szNextRuntime = oTask.NextRunTime.ToLongDateString();
                }
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|GetNextScheduleRun|", lException);
        }
        return szNextRuntime;
    }
    /// <summary>
    /// Gets the schedule run time if any.
    /// </summary>
    /// <returns>scanType, trigger type, repeat pattern and trigger</returns>
    public ScheduleInfo GetScheduleDetails()
    {
        ScheduleInfo oCalandarDetail = null;
        try
        {
            using (TaskService ts = new TaskService())
            {
                TaskCollection lstTasks = ts.RootFolder.GetTasks();
                // Reads back the same scan task that SetSchedule registers under the default scan
                // name.
                Task oTask = lstTasks.Where(info => info.Name == RegionCatalog.GetScanTaskName()).FirstOrDefault();
                if (oTask != null)
                {
                    // Only the first trigger is reported; a task with none still yields a
                    // ScheduleInfo with only the scan type set.
                    Trigger oTrigger = oTask.Definition.Triggers.FirstOrDefault();
                    oCalandarDetail = new ScheduleInfo();
                    oCalandarDetail.SetScanType(GetScanType(oTask.Definition));
                    if (oTrigger != null)
                    {
                        oCalandarDetail.SetTriggerType(oTrigger.TriggerType);
                        oCalandarDetail.SetTriggerText(oTrigger.ToString());
                        switch (oTrigger.TriggerType)
                        {
                            // Logon triggers, like unknown types, carry only the type and text
                            // already set above.
                            case TaskTriggerType.Logon:
                                break;
                            case TaskTriggerType.Daily:
                                oCalandarDetail.SetDailyTrigger((DailyTrigger)oTrigger);
                                break;
                            case TaskTriggerType.Time:
                                oCalandarDetail.SetTimeTrigger((TimeTrigger)oTrigger);
                                break;
                            case TaskTriggerType.Weekly:
                                {
                                    oCalandarDetail.SetWeeklyTrigger((WeeklyTrigger)oTrigger);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            } // using
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|GetScheduleDetails|", lException);
        }
        return oCalandarDetail;
    }

    /// <summary>
    /// Gets the type of the scan.
    /// </summary>
    /// <param name="taskDefinition">The task definition.</param>
    /// <returns>scan category matching the arguments if found, otherwise QuickScan</returns>
    private cEnums.eScanCategory GetScanType(TaskDefinition taskDefinition)
    {
        ExecAction oAction = null;
        cEnums.eScanCategory oScanType = cEnums.eScanCategory.QuickScan;
        try
        {
            if (taskDefinition.Actions != null)
            {
                oAction = null;
                foreach (var action in taskDefinition.Actions)
                {
                    try
                    {
                        // The cast throws for any non-exec action, which is logged so the loop
                        // goes on; the first ExecAction found ends the loop.
                        oAction = ((ExecAction)action);
                        if (oAction != null)
                        {
                            break;
                        }
                    }
                    catch (Exception lException)
                    {
                        RegionCatalog.Logger.LogError("cTaskScheduler|GetScanType| in Microsoft.Win32.TaskScheduler.Action|", lException);
                    }
                }
                if (oAction != null)
                {
                    // Arguments are compared case-insensitively against the three tokens; any
                    // other argument string keeps QuickScan, and a null Arguments throws into the
                    // outer catch with the same result.
                    if (oAction.Arguments.ToLower() == "scnq".ToLower())
                    {
                        oScanType = cEnums.eScanCategory.QuickScan;
                    }
                    else if (oAction.Arguments.ToLower() == "scnd".ToLower())
                    {
                        oScanType = cEnums.eScanCategory.DeepScan;
                    }
                    else if (oAction.Arguments.ToLower() == "scnc".ToLower())
                    {
                        oScanType = cEnums.eScanCategory.CustomScan;
                    }
                    
                }
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|GetScanType|", lException);
        }
        return oScanType;
    }

    #region One time Schedule
    /// <summary>
    /// Sets the onetime schedule for tray icon.
    /// </summary>
    public bool SetOneTimeScheduleFromService(int iNoOfSeconds)
    {
        ScheduleInfo taskDetails = null;
        bool bOutPut = false;
        try
        {
            // Targets the UI executable in the install folder, launched with the minimize
            // argument.
            string szTrayApp = System.IO.Path.Combine(RegionCatalog.GetInstallPath(), string.Format("{0}.exe", RegionCatalog.UiProcessName));
            taskDetails = new ScheduleInfo();
            taskDetails.SetProgramPath(szTrayApp);
            taskDetails.SetArguments("minimize");
            // Both values pass through strings in RegionCatalog.DateCulture; the trigger takes the
            // year, month and day from today and only the hour, minute and second from now plus
            // iNoOfSeconds.
            DateTime dateOnly = BinarySerializer.StringToDate(DateTime.Now.ToString("MM/dd/yyy", RegionCatalog.DateCulture));
            DateTime timeToRun = BinarySerializer.StringTo12HrTime(DateTime.Now.AddSeconds(iNoOfSeconds).ToString("MM/dd/yyy hh:mm:ss tt", RegionCatalog.DateCulture));
            // For example, at 10:15:00 with 90 seconds the start boundary is today at 10:16:30.
            DateTime uTime = new DateTime(dateOnly.Year, dateOnly.Month, dateOnly.Day, timeToRun.Hour, timeToRun.Minute, timeToRun.Second);
            taskDetails.SetTaskName(RegionCatalog.GetOneTimeScanTaskName());
            taskDetails.SetTriggerType(TaskTriggerType.Time);
            taskDetails.SetTimeTrigger(new TimeTrigger
            {
                Enabled = true,
                StartBoundary = uTime,
            });
            
            taskDetails.SetTriggerText(taskDetails.GetTimeTrigger().ToString());

            // Goes through RegionCatalog.TaskManager, whose SetSchedule deletes any task of this
            // name first, so repeated calls replace the one-time task.
            bOutPut = RegionCatalog.TaskManager.SetSchedule(taskDetails);
            if (bOutPut)
            {
                RegionCatalog.Logger.LogInfo("SetoneTimeScheduleFromService : {0}", "created successfully");
            }
            else
            {
                RegionCatalog.Logger.LogError("SetoneTimeScheduleFromService : SetSchedule {0}", "Error");
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|SetoneTimeScheduleFromService|", lException);
        }
        return bOutPut;
    }
    #endregion
    /// <summary>
    /// check for a any schedule tasks exist on system
    /// </summary>
    /// <param name="targetName"></param>
    /// <returns>true, if tasks finds</returns>
    public bool IsScheduleTaskExists(string targetName)
    {
        bool foundTask = false;
        try
        {
            using (var ts = new TaskService())
            {
                TaskCollection lstTasks = ts.RootFolder.GetTasks();
                // The exact, case-sensitive name is looked up in the root folder only; subfolder
                // tasks and lookup errors both give false.
                Task oTask = lstTasks.Where(info => info.Name == targetName).FirstOrDefault();
                if (oTask != null)
                {
                    foundTask = true;
                }
            }
        }
        catch (Exception lException)
        {
            RegionCatalog.Logger.LogError("cTaskScheduler|isScheduleTaskExists|", lException);
        }

        return foundTask;
    }
    #endregion
}
#endregion
