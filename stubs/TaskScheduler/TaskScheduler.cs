// Plain stand-in for the Windows Task Scheduler as the TaskScheduler package
// (Microsoft.Win32.TaskScheduler) wraps it, used where the OS is not Windows: there the package's
// "new TaskService()" throws and its finalizer then ends the process. Written from the project's
// callers (ScheduleManager; the startup managers' task reading), with only the types and members
// they use.
// Each registered task is an XML file (name, enabled, triggers, program path and arguments) in a
// folder tree that stands for the scheduler's folders: the folder named by TOTALSECURITY_TASKS,
// or "Tasks" under the data folder (RegionCatalog.GetDataFolder()). Tasks are read back from those
// files, listed and deleted per folder; NextRunTime is worked out from the time, daily and weekly
// triggers. Nothing is ever started: there is no scheduler service behind it. The task
// description, principal and settings other than Enabled are accepted and not kept.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskTriggerType
    {
        Time = 1,
        Daily = 2,
        Weekly = 3,
        Logon = 9
    }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    public enum TaskActionType
    {
        Execute = 0
    }

    public enum TaskState
    {
        Disabled = 1,
        Ready = 3
    }

    public enum TaskLogonType
    {
        InteractiveToken = 3,
        Group = 4
    }

    public enum TaskRunLevel
    {
        Highest = 1
    }

    /// <summary>The local scheduler: its root folder and new, unregistered definitions.</summary>
    public sealed class TaskService : IDisposable
    {
        /// <summary>Environment variable naming the folder that holds the task files.</summary>
        public const string StoreVariable = "TOTALSECURITY_TASKS";

        public TaskService()
        {
            string store = Environment.GetEnvironmentVariable(StoreVariable);
            if (string.IsNullOrEmpty(store))
            {
                store = Path.Combine(RegionCatalog.GetDataFolder(), "Tasks");
            }
            Directory.CreateDirectory(store);
            RootFolder = new TaskFolder("\\", "\\", store);
        }

        public TaskFolder RootFolder { get; private set; }

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A scheduler folder: a directory of task files and of subfolders.</summary>
    public sealed class TaskFolder
    {
        private const string TaskFileExtension = ".xml";
        private readonly string directory;
        private readonly string path;

        internal TaskFolder(string name, string path, string directory)
        {
            Name = name;
            this.path = path;
            this.directory = directory;
        }

        public string Name { get; private set; }

        public TaskFolderCollection SubFolders
        {
            get
            {
                List<TaskFolder> folders = new List<TaskFolder>();
                foreach (string subDirectory in Directory.GetDirectories(directory).OrderBy(d => d, StringComparer.Ordinal))
                {
                    string name = Unescape(System.IO.Path.GetFileName(subDirectory));
                    folders.Add(new TaskFolder(name, (path == "\\" ? string.Empty : path) + "\\" + name, subDirectory));
                }
                return new TaskFolderCollection(folders);
            }
        }

        public TaskCollection Tasks
        {
            get { return GetTasks(null); }
        }

        /// <summary>The tasks of this folder (not of its subfolders) whose name matches filter.</summary>
        public TaskCollection GetTasks(Regex filter = null)
        {
            List<Task> tasks = new List<Task>();
            foreach (string file in Directory.GetFiles(directory, "*" + TaskFileExtension).OrderBy(f => f, StringComparer.Ordinal))
            {
                Task task = Task.Load(file, path);
                if (filter == null || filter.IsMatch(task.Name))
                {
                    tasks.Add(task);
                }
            }
            return new TaskCollection(tasks);
        }

        /// <summary>Saves the definition under name, replacing a task of that name.</summary>
        public Task RegisterTaskDefinition(string name, TaskDefinition definition)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOf('\\') >= 0)
            {
                throw new ArgumentException("Task name is empty or holds a folder path.", "name");
            }
            string file = GetTaskFile(name);
            Task.Save(file, name, definition);
            return Task.Load(file, path);
        }

        public void DeleteTask(string name)
        {
            string file = GetTaskFile(name);
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("The task does not exist.", name);
            }
            File.Delete(file);
        }

        /// <summary>Removes an empty subfolder; one that still holds tasks or folders throws.</summary>
        public void DeleteFolder(string subFolderName)
        {
            Directory.Delete(System.IO.Path.Combine(directory, Escape(subFolderName)), false);
        }

        private string GetTaskFile(string name)
        {
            return System.IO.Path.Combine(directory, Escape(name) + TaskFileExtension);
        }

        // Task and folder names may hold characters a file name can't ('/', or '\' for names that
        // are read back on Windows); those and '%' are written as %XX.
        private static string Escape(string name)
        {
            return name.Replace("%", "%25").Replace("/", "%2F").Replace("\\", "%5C");
        }

        private static string Unescape(string name)
        {
            return Uri.UnescapeDataString(name);
        }
    }

    public sealed class TaskFolderCollection : IEnumerable<TaskFolder>
    {
        private readonly List<TaskFolder> folders;

        internal TaskFolderCollection(List<TaskFolder> folders)
        {
            this.folders = folders;
        }

        public int Count
        {
            get { return folders.Count; }
        }

        public IEnumerator<TaskFolder> GetEnumerator()
        {
            return folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class TaskCollection : IEnumerable<Task>, IDisposable
    {
        private readonly List<Task> tasks;

        internal TaskCollection(List<Task> tasks)
        {
            this.tasks = tasks;
        }

        public IEnumerator<Task> GetEnumerator()
        {
            return tasks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A registered task, as read from its file.</summary>
    public sealed class Task
    {
        private Task(string name, string path, TaskDefinition definition)
        {
            Name = name;
            Path = path;
            Definition = definition;
        }

        public string Name { get; private set; }

        /// <summary>Folder path and name, e.g. "\TotalSecurity Scheduled Scan".</summary>
        public string Path { get; private set; }

        public TaskDefinition Definition { get; private set; }

        public TaskState State
        {
            get { return Definition.Settings.Enabled ? TaskState.Ready : TaskState.Disabled; }
        }

        /// <summary>
        /// The earliest coming start of the enabled triggers, or DateTime.MinValue when the task is
        /// disabled or none will start again (logon triggers, a time trigger already past).
        /// </summary>
        public DateTime NextRunTime
        {
            get
            {
                if (!Definition.Settings.Enabled)
                {
                    return DateTime.MinValue;
                }
                DateTime now = DateTime.Now;
                DateTime next = DateTime.MinValue;
                foreach (Trigger trigger in Definition.Triggers)
                {
                    DateTime run = trigger.Enabled ? trigger.GetNextRun(now) : DateTime.MinValue;
                    if (run != DateTime.MinValue && (next == DateTime.MinValue || run < next))
                    {
                        next = run;
                    }
                }
                return next;
            }
        }

        internal static void Save(string file, string name, TaskDefinition definition)
        {
            XElement task = new XElement("Task",
                new XAttribute("Name", name),
                new XAttribute("Enabled", definition.Settings.Enabled));
            foreach (Trigger trigger in definition.Triggers)
            {
                XElement element = new XElement("Trigger",
                    new XAttribute("Type", trigger.TriggerType),
                    new XAttribute("Enabled", trigger.Enabled),
                    new XAttribute("StartBoundary", trigger.StartBoundary.ToString("s", CultureInfo.InvariantCulture)));
                WeeklyTrigger weekly = trigger as WeeklyTrigger;
                if (weekly != null)
                {
                    element.Add(new XAttribute("DaysOfWeek", (short)weekly.DaysOfWeek));
                }
                task.Add(element);
            }
            foreach (Action action in definition.Actions)
            {
                ExecAction exec = (ExecAction)action;
                task.Add(new XElement("Exec",
                    new XAttribute("Path", exec.Path ?? string.Empty),
                    new XAttribute("Arguments", exec.Arguments ?? string.Empty)));
            }
            new XDocument(task).Save(file);
        }

        internal static Task Load(string file, string folderPath)
        {
            XElement task = XDocument.Load(file).Root;
            TaskDefinition definition = new TaskDefinition();
            definition.Settings.Enabled = (bool)task.Attribute("Enabled");
            foreach (XElement element in task.Elements("Trigger"))
            {
                Trigger trigger = Trigger.CreateTrigger((TaskTriggerType)Enum.Parse(typeof(TaskTriggerType), (string)element.Attribute("Type")));
                trigger.Enabled = (bool)element.Attribute("Enabled");
                trigger.StartBoundary = DateTime.ParseExact((string)element.Attribute("StartBoundary"), "s", CultureInfo.InvariantCulture);
                WeeklyTrigger weekly = trigger as WeeklyTrigger;
                if (weekly != null)
                {
                    weekly.DaysOfWeek = (DaysOfTheWeek)short.Parse((string)element.Attribute("DaysOfWeek"), CultureInfo.InvariantCulture);
                }
                definition.Triggers.Add(trigger);
            }
            foreach (XElement element in task.Elements("Exec"))
            {
                definition.Actions.Add(new ExecAction((string)element.Attribute("Path"), (string)element.Attribute("Arguments"), null));
            }
            string name = (string)task.Attribute("Name");
            return new Task(name, (folderPath == "\\" ? string.Empty : folderPath) + "\\" + name, definition);
        }
    }

    public sealed class TaskDefinition
    {
        public TaskDefinition()
        {
            Triggers = new TriggerCollection();
            Actions = new ActionCollection();
            RegistrationInfo = new TaskRegistrationInfo();
            Settings = new TaskSettings();
            Principal = new TaskPrincipal();
        }

        public TriggerCollection Triggers { get; private set; }
        public ActionCollection Actions { get; private set; }
        public TaskRegistrationInfo RegistrationInfo { get; private set; }
        public TaskSettings Settings { get; private set; }
        public TaskPrincipal Principal { get; private set; }
    }

    public sealed class TaskRegistrationInfo
    {
        public string Description { get; set; }
    }

    public sealed class TaskSettings
    {
        public TaskSettings()
        {
            Enabled = true;
        }

        /// <summary>Kept in the task file; a disabled task reads back as TaskState.Disabled.</summary>
        public bool Enabled { get; set; }
        public ProcessPriorityClass Priority { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; }
        public bool StopIfGoingOnBatteries { get; set; }
    }

    public sealed class TaskPrincipal
    {
        public string GroupId { get; set; }
        public TaskLogonType LogonType { get; set; }
        public TaskRunLevel RunLevel { get; set; }
    }

    public sealed class TriggerCollection : IEnumerable<Trigger>
    {
        private readonly List<Trigger> triggers = new List<Trigger>();

        public Trigger Add(Trigger trigger)
        {
            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }
            triggers.Add(trigger);
            return trigger;
        }

        public IEnumerator<Trigger> GetEnumerator()
        {
            return triggers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class ActionCollection : IEnumerable<Action>
    {
        private readonly List<Action> actions = new List<Action>();

        public Action Add(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            actions.Add(action);
            return action;
        }

        public int Count
        {
            get { return actions.Count; }
        }

        public Action this[int index]
        {
            get { return actions[index]; }
        }

        public IEnumerator<Action> GetEnumerator()
        {
            return actions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class Action
    {
        public abstract TaskActionType ActionType { get; }
    }

    /// <summary>Starts a program; the working directory is not kept (the callers pass none).</summary>
    public sealed class ExecAction : Action
    {
        public ExecAction(string path, string arguments, string workingDirectory)
        {
            Path = path;
            Arguments = arguments;
        }

        public override TaskActionType ActionType
        {
            get { return TaskActionType.Execute; }
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
    }

    public abstract class Trigger
    {
        protected Trigger(TaskTriggerType triggerType)
        {
            TriggerType = triggerType;
            Enabled = true;
            // As in the package, a new trigger starts now (to the second).
            DateTime now = DateTime.Now;
            StartBoundary = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        public TaskTriggerType TriggerType { get; private set; }
        public bool Enabled { get; set; }
        public DateTime StartBoundary { get; set; }

        public static Trigger CreateTrigger(TaskTriggerType triggerType)
        {
            switch (triggerType)
            {
                case TaskTriggerType.Time:
                    return new TimeTrigger();
                case TaskTriggerType.Daily:
                    return new DailyTrigger();
                case TaskTriggerType.Weekly:
                    return new WeeklyTrigger();
                case TaskTriggerType.Logon:
                    return new LogonTrigger();
                default:
                    throw new ArgumentOutOfRangeException("triggerType");
            }
        }

        /// <summary>First start after now, or DateTime.MinValue when there is none.</summary>
        internal abstract DateTime GetNextRun(DateTime now);

        protected string StartTimeText
        {
            get { return StartBoundary.ToString("t", CultureInfo.CurrentCulture); }
        }

        protected string StartDateText
        {
            get { return StartBoundary.ToString("d", CultureInfo.CurrentCulture); }
        }
    }

    /// <summary>Starts once, at StartBoundary.</summary>
    public sealed class TimeTrigger : Trigger
    {
        public TimeTrigger() : base(TaskTriggerType.Time)
        {
        }

        internal override DateTime GetNextRun(DateTime now)
        {
            return StartBoundary > now ? StartBoundary : DateTime.MinValue;
        }

        public override string ToString()
        {
            return string.Format("At {0} on {1}", StartTimeText, StartDateText);
        }
    }

    /// <summary>Starts every day at the time of day of StartBoundary, from StartBoundary on.</summary>
    public sealed class DailyTrigger : Trigger
    {
        public DailyTrigger() : base(TaskTriggerType.Daily)
        {
        }

        internal override DateTime GetNextRun(DateTime now)
        {
            if (StartBoundary > now)
            {
                return StartBoundary;
            }
            return StartBoundary.AddDays(Math.Floor((now - StartBoundary).TotalDays) + 1);
        }

        public override string ToString()
        {
            return string.Format("At {0} every day", StartTimeText);
        }
    }

    /// <summary>
    /// Starts every week on each of DaysOfWeek at the time of day of StartBoundary, from
    /// StartBoundary on.
    /// </summary>
    public sealed class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger() : base(TaskTriggerType.Weekly)
        {
            DaysOfWeek = DaysOfTheWeek.Sunday;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }

        internal override DateTime GetNextRun(DateTime now)
        {
            DateTime day = (now > StartBoundary ? now : StartBoundary).Date;
            // Eight days cover every weekday once more after a start already past today.
            for (int i = 0; i <= 7; i++, day = day.AddDays(1))
            {
                DateTime run = day + StartBoundary.TimeOfDay;
                if (run > now && run >= StartBoundary && (DaysOfWeek & (DaysOfTheWeek)(1 << (int)day.DayOfWeek)) != 0)
                {
                    return run;
                }
            }
            return DateTime.MinValue;
        }

        public override string ToString()
        {
            string[] days = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>()
                .Where(d => (DaysOfWeek & (DaysOfTheWeek)(1 << (int)d)) != 0)
                .Select(d => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(d)).ToArray();
            return string.Format("At {0} every {1} of every week, starting {2}", StartTimeText, string.Join(", ", days), StartDateText);
        }
    }

    /// <summary>Starts when a user logs on; it has no time of its own.</summary>
    public sealed class LogonTrigger : Trigger
    {
        public LogonTrigger() : base(TaskTriggerType.Logon)
        {
        }

        internal override DateTime GetNextRun(DateTime now)
        {
            return DateTime.MinValue;
        }

        public override string ToString()
        {
            return "At log on of any user";
        }
    }
}
