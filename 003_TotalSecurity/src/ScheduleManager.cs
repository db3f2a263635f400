using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using DorveNiaEngine.Base;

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
        Action<TaskFolder> FolderActionDeleteScheduleItem = (oFolder) =>
         {
             var oDeleteTasks = (from task in oFolder.GetTasks() where task.Name == folderName select task).ToList();
             //Delete each line
             for (int i = 0; i <= oDeleteTasks.Count; i++)
             {
                 try
                 {
                     oFolder.DeleteTask(folderName);
                 }
                 catch (Exception lException)
                 {
                     AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteSchedule|in TaskFolder loop|", lException);
                 }
             }
         };
        try
        {
            if (bForceXp && AppHost.FileHelper.IsXpOperatingSystem())
            {
                DeleteStartupEntryOnXP(folderName);
                return;
            }
            tasksService = new TaskService();
            // Get the service on the local machine
            FolderActionDeleteScheduleItem(tasksService.RootFolder);
            if (tasksService.RootFolder.SubFolders.Count > 0)
            {
                foreach (TaskFolder oFolder in tasksService.RootFolder.SubFolders)
                {
                    try
                    {
                        FolderActionDeleteScheduleItem(oFolder);
                    }
                    catch (Exception lException)
                    {
                        AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteSchedule|in TaskFolder loop|", lException);
                    }
                }
            }
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteSchedule", lException);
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
            if (bForceXp && ScanUtils.IsWindowsXpOrOlder())
            {
                DeleteStartupEntryOnXP(taskName);
                return;
            }

            tasksService = new TaskService();
            var scheduledTasks = tasksService.RootFolder.GetTasks();
            var scheduledTask = (from task in scheduledTasks
                                 where task.Name == taskName
                                 select task).FirstOrDefault();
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
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteRegistrySchedule", lException);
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
        try
        {
            foreach (var existingTask in subTaskFolder.GetTasks())
            {
                try
                {
                    subTaskFolder.DeleteTask(existingTask.Name);
                }
                catch (Exception lException)
                {
                    AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteRegistrySchedule", lException);
                }
            }
            if (subTaskFolder.SubFolders.Count() > 0)
            {
                foreach (var tasksTestFolder in subTaskFolder.SubFolders)
                {
                    this.DeleteExistingTasks(subTaskFolder, tasksTestFolder);
                }
            }
            else
            {
                mainTaskFolder.DeleteFolder(subTaskFolder.Name);
            }
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteRegistrySchedule", lException);
        }
    }

    /// <summary>
    /// Sets the schedule.
    /// </summary>
    /// <param name="taskDetails">The task details.</param>
    /// <returns><c>true</c> if success <c>false</c> otherwise.</returns>
    public bool SetSchedule(ScanScheduleConfig taskDetails)
    {
        bool bIsSucceeded = false;
        try
        {
            string TaskName = taskDetails.GetTaskArguments() ?? AppHost.GetServiceDisplayName();
            if (ScanUtils.IsWindowsXpOrOlder() && taskDetails.GetTriggerType() == TaskTriggerType.Logon)
            {
                TaskName = taskDetails.GetTaskArguments() ?? AppHost.GetTrayDisplayName();
                bIsSucceeded = CreateStartupEntryOnXP(taskDetails, TaskName);
                return bIsSucceeded;
            }
            
            using (TaskService tasksService = new TaskService())
            {
                TaskDefinition taskDefinintion = null;
                taskDefinintion = tasksService.NewTask();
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
                            TaskName = taskDetails.GetTaskArguments() ?? AppHost.GetTrayDisplayName();
                            if (ScanUtils.IsWindowsXpOrOlder())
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
                DeleteSchedule(TaskName, false);

                if (Environment.OSVersion.Version.Major > 5)
                {
                    taskDefinintion.RegistrationInfo.Description = taskDetails.GetTaskAuthor();
                    taskDefinintion.Settings.Priority = System.Diagnostics.ProcessPriorityClass.Normal;
                    taskDefinintion.Settings.DisallowStartIfOnBatteries = false;
                    taskDefinintion.Settings.StopIfGoingOnBatteries = false;
                    taskDefinintion.Principal.GroupId = this.GetBuiltinUsersAccountName();
                    taskDefinintion.Principal.LogonType = TaskLogonType.Group;
                    taskDefinintion.Principal.LogonType = TaskLogonType.InteractiveToken;
                    taskDefinintion.Principal.RunLevel = TaskRunLevel.Highest;

                }
                taskDefinintion.Actions.Add(new ExecAction(taskDetails.GetTaskName(), taskDetails.GetTaskDescription(), null));
                
                tasksService.RootFolder.RegisterTaskDefinition(TaskName, taskDefinintion);
                bIsSucceeded = true;
            }
            return bIsSucceeded;
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|SetSchedule", lException);
        }

        return bIsSucceeded;
    }
    public string GetBuiltinUsersAccountName()
    {
        SecurityIdentifier sid_for_BUILTIN_USERS = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
        return sid_for_BUILTIN_USERS.Translate(typeof(NTAccount)).Value;
    }
    /// <summary>
    /// Creates the startup entry on xp.
    /// </summary>
    /// <param name="taskDetails">The task details.</param>
    /// <returns>true if startup entry created</returns>
    public bool CreateStartupEntryOnXP(ScanScheduleConfig taskDetails, string taskName)
    {
        bool bIsSucceeded = false;
        try
        {
            AppHost.ErrorLogger.WriteExceptionLog("inside CreateStartupEntryOnXP");
            Registry.SetValue(@"hkey_local_machine\Software\Microsoft\Windows\CurrentVersion\Run", taskName,
                       @"""" + taskDetails.GetTaskName() + @""" " + taskDetails.GetTaskDescription());
            Registry.SetValue(@"hkey_current_user\Software\Microsoft\Windows\CurrentVersion\Run", taskName,
                       @"""" + taskDetails.GetTaskName() + @""" " + taskDetails.GetTaskDescription());
            return bIsSucceeded;
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|CreateStartupEntryOnXP|", lException);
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
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
            if (key != null)
            {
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
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|DeleteStartupEntryOnXP|", lException);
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
                Task oTask = lstTasks.Where(info => info.Name == AppHost.GetServiceDisplayName()).FirstOrDefault();
                if (oTask != null)
                {
                    szNextRuntime = oTask.NextRunTime.ToLongDateString();
                }
            }
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|GetNextScheduleRun|", lException);
        }
        return szNextRuntime;
    }
    /// <summary>
    /// Gets the schedule run time if any.
    /// </summary>
    /// <returns>scanType, trigger type, repeat pattern and trigger</returns>
    public ScanScheduleConfig GetScheduleDetails()
    {
        ScanScheduleConfig oCalandarDetail = null;
        try
        {
            using (TaskService ts = new TaskService())
            {
                TaskCollection lstTasks = ts.RootFolder.GetTasks();
                Task oTask = lstTasks.Where(info => info.Name == AppHost.GetServiceDisplayName()).FirstOrDefault();
                if (oTask != null)
                {
                    Trigger oTrigger = oTask.Definition.Triggers.FirstOrDefault();
                    oCalandarDetail = new ScanScheduleConfig();
                    oCalandarDetail.oScanType = GetScanType(oTask.Definition);
                    if (oTrigger != null)
                    {
                        oCalandarDetail.SetTriggerType(oTrigger.TriggerType);
                        oCalandarDetail.SetTaskPath(oTrigger.ToString());
                        switch (oTrigger.TriggerType)
                        {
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
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|GetScheduleDetails|", lException);
        }
        return oCalandarDetail;
    }

    /// <summary>
    /// Gets the type of the scan.
    /// </summary>
    /// <param name="taskDefinition">The task definition.</param>
    /// <returns>scan category matching the arguments if found, otherwise QuickScan</returns>
    private DorveNiaEngine.Base.cEnums.eScanCategory GetScanType(TaskDefinition taskDefinition)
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
                        oAction = ((ExecAction)action);
                        if (oAction != null)
                        {
                            break;
                        }
                    }
                    catch (Exception lException)
                    {
                        AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|GetScanType| in Microsoft.Win32.TaskScheduler.Action|", lException);
                    }
                }
                if (oAction != null)
                {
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
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|GetScanType|", lException);
        }
        return oScanType;
    }

    #region One time Schedule
    /// <summary>
    /// Sets the onetime schedule for tray icon.
    /// </summary>
    public bool SetOneTimeScheduleFromService(int iNoOfSeconds)
    {
        ScanScheduleConfig taskDetails = null;
        bool bOutPut = false;
        try
        {
            string szTrayApp = System.IO.Path.Combine(AppHost.GetInstallationDir(), string.Format("{0}.exe", AppHost.STR_PROGRAM_NAME));
            taskDetails = new ScanScheduleConfig();
            taskDetails.SetTaskName(szTrayApp);
            taskDetails.SetTaskDescription("minimize");
            DateTime dateOnly = Serializer.StringToDate(DateTime.Now.ToString("MM/dd/yyy", AppHost.DateCulture));
            DateTime timeToRun = Serializer.StringTo12HrTime(DateTime.Now.AddSeconds(iNoOfSeconds).ToString("MM/dd/yyy hh:mm:ss tt", AppHost.DateCulture));
            DateTime uTime = new DateTime(dateOnly.Year, dateOnly.Month, dateOnly.Day, timeToRun.Hour, timeToRun.Minute, timeToRun.Second);
            taskDetails.SetTaskArguments(AppHost.GetMakeTrayDescription());
            taskDetails.SetTriggerType(TaskTriggerType.Time);
            taskDetails.SetTimeTrigger(new TimeTrigger
            {
                Enabled = true,
                StartBoundary = uTime,
            });
            
            taskDetails.SetTaskPath(taskDetails.GetTimeTrigger().ToString());

            if (AppHost.oAgentTaskScheduler.SetSchedule(taskDetails))
            {
                AppHost.ErrorLogger.WriteExceptionLog("SetoneTimeScheduleFromService : {0}", "created successfully");
            }
            else
            {
                AppHost.ErrorLogger.WriteExceptionLog("SetoneTimeScheduleFromService : SetSchedule {0}", "Error");
            }
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|SetoneTimeScheduleFromService|", lException);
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
                Task oTask = lstTasks.Where(info => info.Name == targetName).FirstOrDefault();
                if (oTask != null)
                {
                    foundTask = true;
                }
            }
        }
        catch (Exception lException)
        {
            AppHost.ErrorLogger.WriteExceptionLog("cTaskScheduler|isScheduleTaskExists|", lException);
        }

        return foundTask;
    }
    #endregion
}
#endregion
