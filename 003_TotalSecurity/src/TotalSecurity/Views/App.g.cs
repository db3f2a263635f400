using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TotalSecurity.ActService;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;

namespace TotalSecurity.Views {
    
    
    /// <summary>
    /// App
    /// </summary>
    public sealed partial class App : Application, IPathListValidator {

        private static string instanceKey = "79D4FEDE-1C9F-47C9-A858-25BA56CC3A22";

        private static readonly Key[] BlockedKeys = new Key[] {
            Key.LeftAlt, Key.RightAlt, Key.LWin, Key.RWin, Key.Escape, Key.LeftCtrl, Key.RightCtrl, Key.Sleep,
            Key.F1, Key.F2, Key.F3, Key.F4, Key.F5, Key.F6, Key.F7, Key.F8, Key.F9, Key.F10, Key.F11, Key.F12,
            Key.Tab, Key.Down, Key.Up, Key.Left, Key.Right
        };

        public static Window mainWindow = null;
        public static cInfectedItemData infectedItemData = new cInfectedItemData();
        public static WindowState windowState = WindowState.Normal;
        public static List<string> commandLineArgs = new List<string>();
        public static SplashScreen splashScreen = null;

        [STAThread]
        public static void Main() {
            string[] args = Environment.GetCommandLineArgs();
            args = args.Select(NormalizeArgument).ToArray();
            commandLineArgs = args.ToList();
            try {
                if (SingleInstanceGuard<App>.InitializeAsFirstInstance(instanceKey)) {
                    ReduceCpuLoad();
                    CheckDebug();
                    LoadLicenseInfo();
                    new StringResources().LoadStringsFromDb(true);
                    AppGlobals.Tracker.Start();
                    App app = new App();
                    app.InitializeComponent();
                    app.Run();
                    SingleInstanceGuard<App>.Cleanup();
                }
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError("App|Main|", ex);
            }
        }

        private static void CheckDebug() {
            try {
                if (ConfigurationManager.AppSettings["IsDebug"] != null) {
                    AppHost.IsDebug = Convert.ToBoolean(Convert.ToInt16(ConfigurationManager.AppSettings["IsDebug"]));
                }
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError("App|CheckDebug|", ex);
                AppHost.IsDebug = false;
            }
        }

        private static void LoadLicenseInfo() {
            try {
                RegionCatalog.Registration.LoadFreePlan();
                RegionCatalog.Registration.Reload();
                LicenseManager.Instance.SetRegistrationDetails(RegionCatalog.Registration.GetDetails());
                RegionCatalog.Helper.MoveShortcutByRegistration();
                RegionCatalog.Logger.LogInfo("Key Type : {0} | Day Remaining : {1}", new object[] { (cServEnumseKeyType)RegionCatalog.Registration.GetDetails().GetKeyType(), RegionCatalog.Registration.GetDetails().GetDaysRemaining() });
                RegionCatalog.Logger.LogInfo("Key Status : {0} | Days Registered : {1} | Install Days : {2}", new object[] { RegionCatalog.Registration.GetDetails().GetRegStatus().ToString(), RegionCatalog.Registration.GetDetails().GetDaysRegistered().ToString(), Convert.ToInt32(DateTime.Now.Subtract(RegionCatalog.Registration.GetDetails().GetInstallDate()).TotalDays) });
                AppGlobals.Config.UpdateTrailStatus(RegionCatalog.Registration.GetDetails().GetRegStatus() != eRegStats.Registered);
            }
            catch (Exception ex) {
                Trace.WriteLine(ex.Message);
            }
        }

        public bool ForwardCommandLineArgs(IList<string> arg00) {
            List<string> list = null;
            try {
                list = new List<string>();
                if (arg00 != null && arg00.Count > 0)
                {
                    list = arg00.Select(value => value.ToLower()).ToList();
                    list.Remove(AppHost.GetUiExePath().ToLower());
                }

                ((MainWindowViewModel)MainWindow.DataContext).OnInstanceMessageReceived(list);
            }
            catch (Exception arg01) {
                RegionCatalog.Logger.LogError("App|SignalExternalCommandLineArgs|", arg01);
            }

            return true;
        }

        bool IPathListValidator.ValidatePaths(IList<string> arg00) {
            return ForwardCommandLineArgs(arg00);
        }

        public static bool IsAdministrator() {
            bool isAdmin = false;
            try {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError("IsAdministrator|", ex);
            }
            return isAdmin;
        }

        public static string GetBaseDirectory() {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static int StartProcess(string fileName, string arguments, bool useShellExecute, bool createNoWindow, bool waitForExit, bool runAsAdmin) {
            int exitCode = 0;
            try {
                Process process = new Process();
                process.StartInfo.FileName = fileName;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.UseShellExecute = useShellExecute;
                process.StartInfo.CreateNoWindow = createNoWindow;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.RedirectStandardOutput = false;
                process.StartInfo.ErrorDialog = false;
                if (runAsAdmin) {
                    process.StartInfo.Verb = "runas";
                }
                process.Start();
                if (waitForExit) {
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                    process.Close();
                    process.Dispose();
                }
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError("GlobalObjects|ExecuteProcess", ex);
            }
            return exitCode;
        }

        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);
            EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyDownEvent, new RoutedEventHandler(this.Window_KeyDown));
        }

        private void Window_KeyDown(object sender, RoutedEventArgs e) {
            try {
                if (BlockedKeys.Any(Keyboard.IsKeyDown)) {
                    MainWindowViewModel viewModel = (MainWindowViewModel)mainWindow.DataContext;
                    if (viewModel.ActiveUserControl != null && ((FrameworkElement)viewModel.ActiveUserControl).Name == "PurchaseNag") {
                        e.Handled = false;
                    }
                    else if (WindowUtils.IsWindowOpen("Account")) {
                        e.Handled = false;
                    }
                    else {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindow|Window_KeyDown", ex);
            }
        }

        private static void ReduceCpuLoad() {
            try {
                Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 20 });
            }
            catch (Exception ex) {
                RegionCatalog.Logger.LogError("MainWindow|ReduceCPULoad", ex);
            }
        }

        private static string NormalizeArgument(string value) {
            return value.Replace(@"/", string.Empty).Replace(@"-", string.Empty).Replace(@"\", string.Empty).ToLower().Trim();
        }
    }
}
