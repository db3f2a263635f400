using Microsoft.Win32.TaskScheduler;
using TotalSecurityEngine.Base;

/// <summary>
/// One task for ScheduleManager.SetSchedule: the task name, the program it runs with its
/// arguments, and one trigger of the chosen type. GetScheduleDetails fills it back from the
/// registered scan task.
/// </summary>
public sealed class ScheduleInfo
{
    private string taskName;
    private string programPath;
    private string arguments;
    private string description;
    private string triggerText;
    private TaskTriggerType triggerType;
    private DailyTrigger dailyTrigger;
    private WeeklyTrigger weeklyTrigger;
    private TimeTrigger timeTrigger;
    private cEnums.eScanCategory scanType;

    /// <summary>Name of the task; null lets SetSchedule use the scan or startup task name.</summary>
    public string GetTaskName() { return taskName; }
    public void SetTaskName(string name) { taskName = name; }

    /// <summary>Program the task starts.</summary>
    public string GetProgramPath() { return programPath; }
    public void SetProgramPath(string path) { programPath = path; }

    /// <summary>Command line given to the program ("scnq", "minimize", "stplaunch", ...).</summary>
    public string GetArguments() { return arguments; }
    public void SetArguments(string value) { arguments = value; }

    /// <summary>Description of the registered task.</summary>
    public string GetDescription() { return description; }

    /// <summary>Which of the triggers below is used (Logon needs none).</summary>
    public TaskTriggerType GetTriggerType() { return triggerType; }
    public void SetTriggerType(TaskTriggerType type) { triggerType = type; }

    public DailyTrigger GetDailyTrigger() { return dailyTrigger; }
    public void SetDailyTrigger(DailyTrigger trigger) { dailyTrigger = trigger; }

    public WeeklyTrigger GetWeeklyTrigger() { return weeklyTrigger; }
    public void SetWeeklyTrigger(WeeklyTrigger trigger) { weeklyTrigger = trigger; }

    public TimeTrigger GetTimeTrigger() { return timeTrigger; }
    public void SetTimeTrigger(TimeTrigger trigger) { timeTrigger = trigger; }

    /// <summary>The trigger as text (Trigger.ToString()).</summary>
    public void SetTriggerText(string text) { triggerText = text; }

    /// <summary>Scan the task starts, read from its arguments.</summary>
    public void SetScanType(cEnums.eScanCategory type) { scanType = type; }
}
