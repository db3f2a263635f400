using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>Scan schedules through ScheduleManager, and the startup manager (StartupManager2).</summary>
    public class ScheduleAndStartupTests
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        [Fact]
        public void WeeklyScanScheduleIsReadBackWithItsNextRunAndIsGoneAfterDelete()
        {
            using (new TestData())
            {
                ScheduleManager scheduler = RegionCatalog.TaskManager;
                DateTime start = DateTime.Today.AddDays(1).AddHours(10);
                DaysOfTheWeek day = (DaysOfTheWeek)(1 << (int)start.DayOfWeek);
                ScheduleInfo schedule = new ScheduleInfo();
                schedule.SetProgramPath("/opt/totalsecurity/TotalSecurity.exe");
                schedule.SetArguments("scnd");
                schedule.SetTriggerType(TaskTriggerType.Weekly);
                schedule.SetWeeklyTrigger(new WeeklyTrigger { DaysOfWeek = day, StartBoundary = start });
                Assert.True(scheduler.SetSchedule(schedule));

                Assert.True(scheduler.IsScheduleTaskExists(RegionCatalog.GetScanTaskName()));
                Assert.Equal(start.ToLongDateString(), scheduler.GetNextScheduleRun());
                ScheduleInfo details = scheduler.GetScheduleDetails();
                Assert.Equal(TaskTriggerType.Weekly, details.GetTriggerType());
                Assert.Equal(day, details.GetWeeklyTrigger().DaysOfWeek);
                Assert.Equal(start, details.GetWeeklyTrigger().StartBoundary);

                scheduler.DeleteRegistrySchedule(RegionCatalog.GetScanTaskName(), false);
                Assert.False(scheduler.IsScheduleTaskExists(RegionCatalog.GetScanTaskName()));
                Assert.Null(scheduler.GetNextScheduleRun());
                Assert.Null(scheduler.GetScheduleDetails());
            }
        }

        [Fact]
        public void StartupManagerListsRunKeyFolderAndTaskProgramsAndRemovesOneAtATime()
        {
            using (TestData data = new TestData())
            {
                string apps = Path.Combine(data.Root, "apps");
                string startup = Path.Combine(data.Root, "startup");
                Directory.CreateDirectory(apps);
                Directory.CreateDirectory(startup);
                string runApp = Path.Combine(apps, "runapp.exe");
                string linkApp = Path.Combine(apps, "linkapp.exe");
                File.WriteAllText(runApp, "run");
                File.WriteAllText(linkApp, "link");
                WriteShortcut(Path.Combine(startup, "linkapp.lnk"), linkApp, "/tray");
                RegionCatalog.SpecialFolders[cEnumsAll.CSIDL.CSIDL_STARTUP.ToString()] = startup;
                using (RegistryKey run = Registry.LocalMachine.CreateSubKey(RunKey))
                {
                    run.SetValue("TsRunApp", runApp);
                    run.SetValue("TsMissingApp", Path.Combine(apps, "gone.exe"));
                }
                try
                {
                    StartupManager2 manager = new StartupManager2();
                    manager.AddNewStartupItem(new cStartupItem { Name = "TsTaskApp", Path = Path.Combine(apps, "gone-task.exe"), Args = "/q" });
                    manager.LoadStartupDetails(false);

                    cStartupItem runItem = manager.startupItems.Single(i => i.Name == "TsRunApp");
                    Assert.Equal(cEnumsAll.eStartupType.RegistryDefault_64_32_view, runItem.StartupType);
                    Assert.Equal(runApp.ToLower(), runItem.Path);
                    Assert.Equal(cEnumsAll.eScanStatus.Clean, runItem.ScanStatus);
                    Assert.False(string.IsNullOrEmpty(runItem.IconBase64));
                    cStartupItem linkItem = manager.startupItems.Single(i => i.Name == "linkapp.lnk");
                    Assert.Equal(cEnumsAll.eStartupType.StartupFolder, linkItem.StartupType);
                    Assert.Equal(linkApp.ToLower(), linkItem.Path);
                    Assert.Equal("/tray", linkItem.Args);
                    // A task's program that is missing is listed, not scanned and without an icon.
                    cStartupItem taskItem = manager.startupItems.Single(i => i.Name == "TsTaskApp");
                    Assert.Equal(cEnumsAll.eStartupType.TaskSchedule, taskItem.StartupType);
                    Assert.Equal("/q", taskItem.Args);
                    Assert.Equal(cEnumsAll.eScanStatus.NotScanned, taskItem.ScanStatus);
                    Assert.Null(taskItem.IconBase64);
                    // A Run value naming a missing file goes through kernel32's SearchPath, which Mono
                    // lacks: CleanPath's catch leaves no path and AddFoundItem drops the item.
                    Assert.DoesNotContain(manager.startupItems, i => i.Name == "TsMissingApp");

                    // The list, stored as the UI stores it, is the one the startup scan reads.
                    Assert.True(RegionCatalog.Settings.SetStartUpItems(manager.startupItems));
                    Assert.Equal(manager.startupItems.Select(i => i.Path), RegionCatalog.Settings.GetStartUpItems().Select(i => i.Path));

                    Assert.True(manager.CleanStartupItem(runItem));
                    Assert.True(manager.CleanStartupItem(taskItem));
                    manager.LoadStartupDetails(false);
                    Assert.DoesNotContain(manager.startupItems, i => i.Name == "TsRunApp" || i.Name == "TsTaskApp");
                    Assert.Contains(manager.startupItems, i => i.Name == "linkapp.lnk");

                    Assert.True(manager.CleanStartupItem(linkItem));
                    Assert.False(File.Exists(Path.Combine(startup, "linkapp.lnk")));

                    // With allitems, each listed item not yet found clean goes, whichever is passed.
                    manager.AddNewStartupItem(new cStartupItem { Name = "TsTaskApp", Path = Path.Combine(apps, "gone-task.exe") });
                    manager.LoadStartupDetails(false);
                    manager.RemoveStartupItem(runItem, true);
                    manager.LoadStartupDetails(false);
                    Assert.DoesNotContain(manager.startupItems, i => i.Name == "TsTaskApp");
                }
                finally
                {
                    RegionCatalog.SpecialFolders.Remove(cEnumsAll.CSIDL.CSIDL_STARTUP.ToString());
                    using (RegistryKey run = Registry.LocalMachine.CreateSubKey(RunKey))
                    {
                        run.DeleteValue("TsRunApp", false);
                        run.DeleteValue("TsMissingApp", false);
                    }
                }
            }
        }

        /// <summary>
        /// A shortcut to a local file as the Shell Link format lays it out: the header, a LinkInfo
        /// with the local base path, and the arguments as Unicode string data.
        /// </summary>
        private static void WriteShortcut(string file, string target, string arguments)
        {
            byte[] path = Encoding.UTF8.GetBytes(target + "\0");
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(0x02 | 0x20 | 0x80);
                writer.Write(new byte[0x4C - 24]);
                writer.Write(0x1C + path.Length + 1);
                writer.Write(0x1C);
                writer.Write(1);
                writer.Write(0);
                writer.Write(0x1C);
                writer.Write(0);
                writer.Write(0x1C + path.Length);
                writer.Write(path);
                writer.Write((byte)0);
                writer.Write((ushort)arguments.Length);
                writer.Write(Encoding.Unicode.GetBytes(arguments));
            }
        }
    }
}
