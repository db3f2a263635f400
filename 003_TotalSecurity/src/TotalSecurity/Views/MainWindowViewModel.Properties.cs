/*
 * Holds the main window view model's shared state and its whole start-up sequence: static
 * reader-writer locks, Windows Forms and thread-pool timers, background workers, tray menu items,
 * and the child views and view models the window drives. The bindable properties store a value and
 * raise PropertyChanged by name. The constructor copies the command-line arguments into
 * screenHistory and first runs one-shot modes, such as telephone or detail setup, uninstall
 * prompts, the plans screen, driver install and the after-update window, which end by calling
 * ShutDownApplication. Normal start-up then loads settings and language, builds every child view,
 * registers OnMainWindowEvent on their view models, wires workers and timers, and starts the plans
 * and service workers. An exception anywhere in that sequence is logged and ends construction
 * early. The Add/Remove handler methods update the navigation and status delegate fields with a
 * lock-free compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.IPC;
using TotalSecurity.Views.NG;
using TotalSecurity.ViewModel.NG;

namespace TotalSecurity.Views
{
    public sealed partial class MainWindowViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>
        /// These locks are static, so every instance shares one set. The constructor creates them,
        /// which leaves them null until the first MainWindowViewModel is built. A later
        /// construction replaces them for all code that reads these fields after that point.
        /// </summary>
        private static ReaderWriterLockSlim scanStateLock = null;
        public static ReaderWriterLockSlim MalwareLock = null;
        public static ReaderWriterLockSlim CleanedItemsLock = null;
        public static ReaderWriterLockSlim StatusLock = null;
        public static ReaderWriterLockSlim ScanResultLock = null;
        public static ReaderWriterLockSlim ViewLock = null;

        /// <summary>
        /// Set to true when the constructor runs the driver setup tool because the
        /// "isinstalldrivers" registry value was true.
        /// </summary>
        private bool isDriverInstallPending;

        private UpdateStatus updateResult = UpdateStatus.DBAvailable;
        public Dictionary<string, bool> featureStates = new Dictionary<string, bool>();

        private cEnumsAll.MainMenuTab SelectedMenuTab = cEnumsAll.MainMenuTab.None;

        /// <summary>
        /// Store the MainMenuTabIndex
        /// </summary>
        private int mainMenuTabIndex;

        /// <summary>
        /// Backs TabMenuIdentitySow. The constructor loads it from the "showidentity" registry
        /// value, which defaults to false when absent.
        /// </summary>
        private bool tabMenuIdentitySow;

        /// <summary>
        /// Normal blur effect object
        /// </summary>
        private BlurEffect settingsBlurEffect;

        /// <summary>
        /// Store grid object to apply blure effect
        /// </summary>
        private object settingsGrid;

        private bool showBlurEffectOpacity;

        /// <summary>
        /// Store the IsStartupManager_RedIconMove value
        /// </summary>
        private bool isStartupManagerRedIconMove;

        private int redIconCount;

        /// <summary>
        /// Backs ShowUserControl. It is typed object, but the constructor assigns an empty
        /// List&lt;object&gt; to it, so at start it holds a list.
        /// </summary>
        private object showUserControl;

        private object childUserControl;

        private bool isStartUpdator;

        /// <summary>
        /// To store the updator user control
        /// </summary>
        private UserControl updatorControl;

        private bool isVisibleLoader;

        private string loaderDisplayText;

        /// <summary>
        /// Store offer discount value
        /// </summary>
        private cEnums.DiscountLevel offerDiscount;

        /// <summary>
        /// Store the offer type value
        /// </summary>
        private cEnumsAll.OfferKind offerType;

        /// <summary>
        /// Store the IsShowRecommendedButton value
        /// </summary>
        private bool isShowRecommendedButton;

        /// <summary>
        /// Store the activation status
        /// </summary>
        private string activationStatus;

        private bool isShowSetting;

        private LanguageViewItem selectedLanguage;

        private cEnumsAll.ScreenAction leftMenuMainScreen;

        private string quickScan;

        private string infectionCleaned;

        /// <summary>
        /// This public field also backs oLastScannedLogDetails. Writing the field directly raises
        /// no PropertyChanged, so bound views see only changes made through the property.
        /// </summary>
        public TotalSecurityEngine.Settings.cLastScanSettings lastScannedLogDetails;

        private bool isShowActivateNow;

        private string startUpStatus;

        private int startUpCount;

        private int infectedStartUpCount;

        private ProtectionEnums.WebProtectionState startUpStatusCode;

        private int selectedTab;

        private bool isShowBackButton;

        private bool isShowMyAccount;

        private bool isShowAllMyAccount;

        private bool isShowPhoneNumber;

        /// <summary>
        /// To store telephone number
        /// </summary>
        private string telephoneNumber;

        /// <summary>
        /// Store the tool tip text of telephone
        /// </summary>
        private string telephoneTooltipText;

        /// <summary>
        /// Multicast delegate changed by AddNavigationRequestedHandler and
        /// RemoveNavigationRequestedHandler. Both use a compare-and-swap loop, so subscriptions
        /// made at the same time from different threads are not lost.
        /// </summary>
        private NavigationRequestedHandler navigationRequested;

        /// <summary>
        /// Multicast delegate changed by AddStatusChangedHandler and RemoveStatusChangedHandler,
        /// with the same compare-and-swap loop as navigationRequested.
        /// </summary>
        private StatusChangedHandler statusChanged;

        private FirstStateHandler firstHandlers;

        private SecondStateHandler secondHandlers;

        private ThirdStateHandler thirdHandlers;

        public delegate void NavigationRequestedHandler(ConnectionInfo response);

        public delegate void StatusChangedHandler(ulong connectionId);

        public delegate void FirstStateHandler(ulong connectionId, int status);

        public delegate void SecondStateHandler(ulong connectionId, int status);

        public delegate void ThirdStateHandler(wcfUSBProgress progress);

        private bool isTrialVersion;

        private bool isRegisteredVersion;

        private int itemCount;

        public bool DeleteInProgress;

        public bool isPrimaryScanRunning;

        private int refreshIntervalMinutes = 1;

        public bool isAutoUpdateEnabled = true;

        public bool IsAccountScreen = true;

        private bool isFreeTrialFooter;

        private string freeTrialAmount;

        private bool isLicenseChecked;

        private BindingList<AppEntry> networkConnectionNames;

        public DataSerializer settingsModel = new DataSerializer();

        public DriverScanner scanModel = new DriverScanner();

        /// <summary>
        /// Its IsRestartPending result makes the constructor run the after-update sequence even
        /// when the "afterupdate" argument is absent.
        /// </summary>
        private ScanUtils firewallInstaller = new ScanUtils();

        public int impressionCount = 5;

        /// <summary>
        /// This timer is created in the constructor but not started there. A System.Timers.Timer
        /// with no synchronizing object raises Elapsed on a thread-pool thread. The Windows Forms
        /// timers below instead tick through the message loop of the thread that created them.
        /// </summary>
        private System.Timers.Timer animationTimer;

        private System.Windows.Forms.Timer resultToastTimer;

        private System.Windows.Forms.Timer notificationTimer;

        private System.Windows.Forms.Timer mainTimer;

        private System.Windows.Forms.Timer databaseUpdateTimer;

        private System.Windows.Forms.Timer customDatabaseUpdateTimer;

        private System.Windows.Forms.Timer trayTimer;

        private System.Windows.Forms.Timer activationCheckTimer;

        private System.Windows.Forms.Timer wscTimer;

        public BackgroundWorker MainScanWorker;

        public BackgroundWorker databaseUpdateWorker;

        public BackgroundWorker ScanWorker;

        public BackgroundWorker OnAccessWorker;

        public BackgroundWorker ShowNotificationWorker;

        public BackgroundWorker PlansWorker;

        private BackgroundWorker notificationWorker;

        private BackgroundWorker serviceStartWorker;

        private BackgroundWorker planWorker;

        private BackgroundWorker cardDetailWorker;

        /// <summary>
        /// Taskbar icon
        /// </summary>
        private System.Windows.Forms.NotifyIcon trayIcon;

        /// <summary>
        /// To load context menu strip on notify icon click
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip trayMenu;

        private BackgroundWorker updateSettingsWorker;

        public BackgroundWorker UsbDetectionWorker;

        private BackgroundWorker finishWorker;

        private StyledMenuItem protectionToggle;

        private StyledMenuItem cleanButtonControl;

        private StyledMenuItem scanTypeTwoItem;

        private StyledMenuItem reportButtonControl;

        private StyledMenuItem logsItem;

        private StyledMenuItem headerItem;

        private StyledMenuItem checkUpdateItem;

        private StyledMenuItem openAppItem;

        private StyledMenuItem aboutItem;

        public StyledMenuItem statusLabel;

        /// <summary>
        /// Assigned in the telephone and detail branches when a connection is available, and again
        /// during normal start-up.
        /// </summary>
        private UpgradeManager upgradeChecker;

        private bool hasInfections;

        public cEnumsAll.ScreenAction currentScreen;

        /// <summary>
        /// To store the user control object that we want to show at run time
        /// </summary>
        public UserControl ActiveUserControl;

        private bool isUserInitiated;

        /// <summary>
        /// Store list of string for command line
        /// </summary>
        private List<string> screenHistory;

        private OverviewView OverviewControl;

        public ScanView CleanView;

        private ScanResultView scanResultView;

        /// <summary>
        /// Despite its name, this holds the UpdatorControl view. Its DataContext becomes
        /// UpdateViewModel, and the UpdatorControl property exposes the same instance.
        /// </summary>
        private UpdatorControl ScanCommandHandler;

        /// <summary>
        /// Holds the ScanTypeControl view, whose DataContext is taken as ScanSettingsControl.
        /// </summary>
        private ScanTypeControl ScanTypeController;

        private SettingsView SettingsView;

        private HistoryView historyView;

        private StartupManagerControl StartupManagerView;

        private IdentityControl IdentityView;

        private WebProtectionControl WebProtectionView;

        private FirewallView FirewallView;

        private ActionCenterControl ActionCenterView;

        public ucPurchaseNag purchaseNagView;

        public AutoScanViewModel AutoScanModel;

        /// <summary>
        /// Holds the OverviewViewModel taken from OverviewControl.DataContext, not a settings
        /// object.
        /// </summary>
        public OverviewViewModel AccessSettings;

        /// <summary>
        /// Holds the ScanResultViewModel taken from CleanView (a ScanView) DataContext, not from
        /// scanResultView.
        /// </summary>
        public ScanResultViewModel ScanProgress;

        private UpdaterViewModel2 UpdateViewModel;

        /// <summary>
        /// The ScanTypeViewModel taken from ScanTypeController.DataContext. Its internal access
        /// lets other classes in the same assembly reach it.
        /// </summary>
        internal ScanTypeViewModel ScanSettingsControl;

        private SettingsViewModel SettingsViewModel;

        public HistoryViewModel HistoryViewModel;

        private StartupManagerViewModel StartupManagerViewModel;

        private IdentityViewModel IdentityViewModel;

        private WebProtectionViewModel WebProtectionViewModel;

        public FirewallControlViewModel FirewallViewModel;

        private ActionCenterViewModel ActionCenterViewModel;

        public WindowPurchaseNagViewModel purchaseNagViewModel;

        private static int realTimeCheckRunning = 0;

        public System.Threading.Timer CleanupTimer;

        public System.Threading.Timer refreshTimer;

        /// <summary>
        /// Unlike the other static locks, this one is created at type initialization, so it exists
        /// before any instance is constructed.
        /// </summary>
        private static ReaderWriterLockSlim realTimeCheckLock = new ReaderWriterLockSlim();

        private int wscRetryCount;

        private bool isInitialized;

        public bool IsDatabaseUpdateForced;

        private AccessNotifierWindow pendingItemNotification;

        private OnAccessNotifierViewModel pendingFirewallNotification;

        private TrayAccessCleanedWindow accessCleanedWindow;

        private TrayAccessCleanedViewModel cleanedWindowModel;

        private int cleanedItemCount;

        private Dictionary<string, bool> detectedDrives = new Dictionary<string, bool>();

        private UpdaterModel updaterModel;

        private int lastUpdateCheckDay;

        private TagPopupWindow tagPopupWindow;

        private TagPopupModel tagPopupModel;

        private TotalSecurityEngine.Upgrader.cDateRangeConfig currentDateRangeConfig;

        private MainWindowModel mainWindowModel;

        private bool isBusy;

        /// <summary>
        /// The setter raises no PropertyChanged, so a binding to this property picks up only the
        /// instance present when it first reads it. The constructor assigns it before computing the
        /// language index.
        /// </summary>
        public MainWindowModel oMainWindowModel
        {
            get
            {
                return mainWindowModel;
            }
            set
            {
                mainWindowModel = value;
            }
        }

        /// <summary>
        /// Like the other bindable properties here, the setter stores the value and raises
        /// PropertyChanged with a name string that must exactly match the property name. It raises
        /// the event even when the new value equals the old one.
        /// </summary>
        public int MainMenuTabIndex
        {
            get { return mainMenuTabIndex; }
            set
            {
                mainMenuTabIndex = value;

                OnPropertyChanged("MainMenuTabIndex");
            }
        }

        /// <summary>
        /// Computed on every read and never announced through PropertyChanged. It is true only when
        /// SettingsGrid holds a Grid whose ActualWidth is above zero. A grid that is not yet laid
        /// out or is collapsed reports 0 and counts as hidden, and null or any non-Grid object
        /// gives false.
        /// </summary>
        public bool IsSettingsVisible
        {
            get
            {
                if (SettingsGrid != null && SettingsGrid is Grid)
                {
                    return (((Grid)SettingsGrid).ActualWidth > 0) ? true : false;
                }

                return false;
            }
        }

        public bool TabMenuIdentitySow
        {
            get
            {
                return tabMenuIdentitySow;
            }
            set
            {
                tabMenuIdentitySow = value;

                OnPropertyChanged("TabMenuIdentitySow");
            }
        }

        public BlurEffect SettingsBlurEffect
        {
            get
            {
                return settingsBlurEffect;
            }
            set
            {
                settingsBlurEffect = value;

                OnPropertyChanged("SettingsBlurEffect");
            }
        }

        /// <summary>
        /// Changing SettingsGrid changes the result of IsSettingsVisible, but only "SettingsGrid"
        /// is announced. Bindings on IsSettingsVisible are therefore not refreshed by this setter.
        /// </summary>
        public object SettingsGrid
        {
            get
            {
                return settingsGrid;
            }
            set
            {
                settingsGrid = value;

                OnPropertyChanged("SettingsGrid");
            }
        }

        public bool ShowBlurEffectOpacity
        {
            get
            {
                return showBlurEffectOpacity;
            }
            set
            {
                showBlurEffectOpacity = value;

                OnPropertyChanged("ShowBlurEffectOpacity");
            }
        }

        public bool IsStartupManager_RedIconMove
        {
            get
            {
                return isStartupManagerRedIconMove;
            }
            set
            {
                isStartupManagerRedIconMove = value;

                OnPropertyChanged("IsStartupManager_RedIconMove");
            }
        }

        public int RedIconCount
        {
            get { return redIconCount; }
            set
            {
                redIconCount = value;
                OnPropertyChanged("RedIconCount");
            }
        }

        public object ShowUserControl
        {
            get
            {
                return showUserControl;
            }
            set
            {
                showUserControl = value;

                OnPropertyChanged("ShowUserControl");
            }
        }

        public object ChildUserControl
        {
            get
            {
                return childUserControl;
            }
            set
            {
                childUserControl = value;

                OnPropertyChanged("ChildUserControl");
            }
        }

        public bool IsStartUpdator
        {
            get
            {
                return isStartUpdator;
            }
            set
            {
                isStartUpdator = value;

                OnPropertyChanged("IsStartUpdator");
            }
        }

        /// <summary>
        /// The constructor points this at the UpdatorControl instance held in ScanCommandHandler.
        /// </summary>
        public UserControl UpdatorControl
        {
            get
            {
                return updatorControl;
            }
            set
            {
                updatorControl = value;

                OnPropertyChanged("UpdatorControl");
            }
        }

        public bool IsVisibleLoader
        {
            get
            {
                return isVisibleLoader;
            }
            set
            {
                isVisibleLoader = value;

                OnPropertyChanged("IsVisibleLoader");
            }
        }

        public string LoaderDisplayText
        {
            get
            {
                return loaderDisplayText;
            }
            set
            {
                loaderDisplayText = value;

                OnPropertyChanged("LoaderDisplayText");
            }
        }

        public cEnums.DiscountLevel oOfferDiscount
        {
            get
            {
                return offerDiscount;
            }
            set
            {
                offerDiscount = value;

                OnPropertyChanged("oOfferDiscount");
            }
        }

        public cEnumsAll.OfferKind oOfferType
        {
            get
            {
                return offerType;
            }
            set
            {
                offerType = value;

                OnPropertyChanged("oOfferType");
            }
        }

        public bool IsShowRecommendedButton
        {
            get
            {
                return isShowRecommendedButton;
            }
            set
            {
                isShowRecommendedButton = value;

                OnPropertyChanged("IsShowRecommendedButton");
            }
        }

        public string ActivationStatus
        {
            get
            {
                return activationStatus;
            }
            set
            {
                activationStatus = value;

                OnPropertyChanged("ActivationStatus");
            }
        }

        public bool IsShowSetting
        {
            get
            {
                return isShowSetting;
            }
            set
            {
                isShowSetting = value;

                OnPropertyChanged("IsShowSetting");
            }
        }

        /// <summary>
        /// A language change goes through ChangeApplicationLanguage before the new item is stored.
        /// While selectedLanguage is still null, that call is skipped and the item is simply stored
        /// and announced. The constructor relies on this to seed the current language.
        /// </summary>
        public LanguageViewItem SelectedLanguage
        {
            get
            {
                return selectedLanguage;
            }
            set
            {
                LanguageViewItem previousLanguage = selectedLanguage;
                // Once a language is set, value must not be null, because its id is read for the
                // comparison. Example: with current id 1, assigning id 2 calls
                // ChangeApplicationLanguage(value, true). Assigning id 1 again skips that call and
                // only stores and re-announces the item.
                if (selectedLanguage != null && this.SelectedLanguage.GetLanguageId() != value.GetLanguageId())
                    if (!ChangeApplicationLanguage(value, true))
                    {
                        // When the change is refused, the previous item is restored later at
                        // ContextIdle priority rather than inline, so the revert runs after the
                        // binding that pushed the new value has finished. The setter returns
                        // without storing value. On the revert pass the ids are equal, so
                        // ChangeApplicationLanguage is skipped and PropertyChanged makes the
                        // control show the old language again.
                        Application.Current.Dispatcher.BeginInvoke(new Action(delegate()
                        {
                            SelectedLanguage = previousLanguage;
                        }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                        return;
                    }

                selectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        public cEnumsAll.ScreenAction oLeftMenuMainScreen
        {
            get
            {
                return leftMenuMainScreen;
            }
            set
            {
                leftMenuMainScreen = value;

                OnPropertyChanged("oLeftMenuMainScreen");
            }
        }

        public string QuickScan
        {
            get
            {
                return quickScan;
            }
            set
            {
                quickScan = value;

                OnPropertyChanged("QuickScan");
            }
        }

        public string InfectionCleaned
        {
            get
            {
                return infectionCleaned;
            }
            set
            {
                infectionCleaned = value;

                OnPropertyChanged("InfectionCleaned");
            }
        }

        public cLastScanSettings oLastScannedLogDetails
        {
            get
            {
                return lastScannedLogDetails;
            }
            set
            {
                lastScannedLogDetails = value;

                OnPropertyChanged("oLastScannedLogDetails");
            }
        }

        public bool IsShowActivateNow
        {
            get
            {
                return isShowActivateNow;
            }
            set
            {
                isShowActivateNow = value;

                OnPropertyChanged("IsShowActivateNow");
            }
        }

        public string StartUpStatus
        {
            get
            {
                return startUpStatus;
            }
            set
            {
                startUpStatus = value;

                OnPropertyChanged("StartUpStatus");
            }
        }

        public int StartUpCount
        {
            get
            {
                return startUpCount;
            }
            set
            {
                startUpCount = value;

                OnPropertyChanged("StartUpCount");
            }
        }

        public int InfectedStartUpCount
        {
            get
            {
                return infectedStartUpCount;
            }
            set
            {
                infectedStartUpCount = value;

                OnPropertyChanged("InfectedStartUpCount");
            }
        }

        /// <summary>
        /// Backed by the field startUpStatusCode but announced as "eStartUpStatus", because the
        /// name must equal the property that bindings use.
        /// </summary>
        public ProtectionEnums.WebProtectionState eStartUpStatus
        {
            get
            {
                return startUpStatusCode;
            }
            set
            {
                startUpStatusCode = value;

                OnPropertyChanged("eStartUpStatus");
            }
        }

        public int SelectedTab
        {
            get
            {
                return selectedTab;
            }
            set
            {
                selectedTab = value;
                OnPropertyChanged("SelectedTab");
            }
        }

        public bool IsShowBackButton
        {
            get
            {
                return isShowBackButton;
            }
            set
            {
                isShowBackButton = value;
                OnPropertyChanged("IsShowBackButton");
            }
        }

        public bool IsShowMyAccount
        {
            get
            {
                return isShowMyAccount;
            }
            set
            {
                isShowMyAccount = value;
                OnPropertyChanged("IsShowMyAccount");
            }
        }

        public bool IsShowAllMyAccount
        {
            get
            {
                return isShowAllMyAccount;
            }
            set
            {
                isShowAllMyAccount = value;
                OnPropertyChanged("IsShowAllMyAccount");
            }
        }
        public bool IsShowPhoneNumber
        {
            get
            {
                return isShowPhoneNumber;
            }
            set
            {
                isShowPhoneNumber = value;
                OnPropertyChanged("IsShowPhoneNumber");
            }
        }

        public string TelephoneNumber
        {
            get
            {
                return telephoneNumber;
            }
            set
            {
                telephoneNumber = value;
                OnPropertyChanged("TelephoneNumber");
            }
        }
        public string TelephoneTooltipText
        {
            get
            {
                return telephoneTooltipText;
            }
            set
            {
                telephoneTooltipText = value;
                OnPropertyChanged("TelephoneTooltipText");
            }
        }

        public bool IsRegisteredVersion
        {
            get
            {
                return isRegisteredVersion;
            }
            set
            {
                isRegisteredVersion = value;
                OnPropertyChanged("IsRegisteredVersion");
            }
        }

        /// <summary>
        /// The constructor does all start-up work synchronously: command-line modes first, then
        /// settings, language, child views, workers, locks and timers. Everything sits in one try
        /// block. An exception at any step is logged and skips every later step, leaving later
        /// fields such as workers, locks and timers unset.
        /// </summary>
        public MainWindowViewModel()
        {
            try
            {
                // The busy flag starts true. Branches that launch into the tray clear it. If it is
                // still true after command-line handling, the main window is brought to the front
                // further down.
                IsShowBackButton = true;
                IsShowSetting = true;
                this.SetIsBusy(true);

                // Reset before the argument checks, which set it back to true for the minimized
                // launch modes.
                AppHost.StartMinimized = false;
                lstNetworkConnectionName = new BindingList<AppEntry>();
                this.GetIeVersion();

                // Read before the argument checks because the "stby" branch compares it with
                // OemPartner.
                AppHost.ActivationPlan = GetActivationPlan();
                screenHistory = App.commandLineArgs.ToList();

                // Two independent chains of argument checks follow, this one and the
                // install-keyword chain after it, so one argument list can trigger a branch in
                // each. The telephone mode prepares machine id, settings and the emulator, then
                // calls SetTelephoneNumber. When a connection is available it refreshes the trial
                // price and upgrade URLs. It then cleans up the single-instance guard and asks for
                // shutdown with code 0.
                if (screenHistory.Contains("settelno"))
                {
                    RegionCatalog.GetMachineId();
                    RegionCatalog.Settings.GetGeneralSettings();
                    RunEmulator();

                    SetLanguageViaCommandLine oSetLanguageCmd = new SetLanguageViaCommandLine();
                    oSetLanguageCmd.SetTelephoneNumber();

                    if (SizeFormatter.IsInternetAvailable())
                    {
                        LoadFreeTrialPrice(AppHost.GetCountryCode(true).ToLower());
                        upgradeChecker = new UpgradeManager();
                        UpgradeAllUrl();
                    }

                    SingleInstanceGuard<App>.Cleanup();
                    ShutDownApplication(0);
                }
                else if (screenHistory.Contains("stplaunch") || screenHistory.Contains("rebootshow"))
                {
                    AppHost.StartMinimized = true;
                    this.SetIsBusy(false);
                }

                // Install-related launches. With "bgshow", or when IsPpiBuild returns true, the
                // window starts minimized and not busy. Every launch in this branch then calls
                // TrackSilentInstall and ApplyInstallDelay, in that order.
                if (screenHistory.Contains("bgshow") || screenHistory.Contains("firstshow") || screenHistory.Contains("insdb") || screenHistory.Contains("onlyins"))
                {
                    if (screenHistory.Contains("bgshow"))
                    {
                        AppHost.StartMinimized = true;
                        this.SetIsBusy(false);
                    }
                    if (IsPpiBuild())
                    {
                        this.SetIsBusy(false);
                        AppHost.StartMinimized = true;
                    }

                    TrackSilentInstall();
                    ApplyInstallDelay();

                }
                else if (screenHistory.Contains("uninstalloff"))
                {
                    // The result starts as Cancel, so the exit code stays 0 when no confirmation
                    // is required. It also stays 0 when no support phone is available and phone
                    // support is hidden. If a support phone is available the Uninstall notifier is
                    // shown; otherwise UninstallNoPhone is shown unless phone support is hidden.
                    NotifyResult dResult = NotifyResult.Cancel;

                    if (AppHost.IsUninstallConfirmationRequired())
                    {
                        if (AppHost.IsSupportPhoneAvailable())
                            dResult = LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.Uninstall, cEnums.DiscountLevel.Unknown, null, null);
                        else if (!AppHost.IsPhoneSupportHidden())
                            dResult = LegalDocuments.Notifications.ShowNotification(NotificationManager.NotifierKind.UninstallNoPhone, cEnums.DiscountLevel.Unknown, null, null);
                    }

                    // A Yes or OkInformation answer gives exit code 1 and any other answer gives
                    // 0. The same code is stored in Environment.ExitCode and passed to
                    // ShutDownApplication.
                    if (dResult == NotifyResult.Yes || dResult == NotifyResult.OkInformation)
                        Environment.ExitCode = 1;
                    else
                        Environment.ExitCode = 0;

                    ShutDownApplication(Environment.ExitCode);
                }
                else if (screenHistory.Contains("stby"))
                {
                    // A free plan that loaded and is inactive shuts the application down at once
                    // with code 0. A null plan or an active one falls through: the busy flag is
                    // cleared and, except for the OemPartner deployment mode, the plans screen is
                    // shown before shutdown. OemPartner continues into normal start-up.
                    RegionCatalog.Registration.LoadFreePlan();
                    if (RegionCatalog.Registration.FreePlan != null && !RegionCatalog.Registration.FreePlan.GetIsActive())
                    {
                        ShutDownApplication(0);
                    }
                    else
                    {
                        this.SetIsBusy(false);
                        if (AppHost.ActivationPlan != cEnumsAll.DeploymentMode.OemPartner)
                        {
                            ShowPlansClick(null);
                            ShutDownApplication(0);
                        }
                    }
                }
                else if (screenHistory.Contains("getdetails"))
                {
                    // Same preparation as the telephone branch, but it calls GetDetails instead of
                    // SetTelephoneNumber. It then refreshes the price and URLs when online, cleans
                    // up the single-instance guard and asks for shutdown with code 0.
                    RegionCatalog.GetMachineId();
                    RegionCatalog.Settings.GetGeneralSettings();
                    RunEmulator();

                    SetLanguageViaCommandLine oSetLanguageCmd = new SetLanguageViaCommandLine();
                    oSetLanguageCmd.GetDetails();

                    if (SizeFormatter.IsInternetAvailable())
                    {
                        LoadFreeTrialPrice(AppHost.GetCountryCode(true).ToLower());
                        upgradeChecker = new UpgradeManager();
                        UpgradeAllUrl();
                    }

                    SingleInstanceGuard<App>.Cleanup();
                    ShutDownApplication(0);
                }
                else if (screenHistory.Contains("inselamppl"))
                {
                    InstallElamPpl();
                    ShutDownApplication(0);
                }
                else if (screenHistory.Contains("changeie"))
                {
                    // This mode only asks for shutdown; GetIeVersion has already run at the top of
                    // the constructor.
                    ShutDownApplication(0);
                }
                else if (screenHistory.Contains("bgshow"))
                {
                    AppHost.StartMinimized = true;
                    this.SetIsBusy(false);
                }
                else if (screenHistory.Contains("minimize"))
                {
                    this.SetIsBusy(false);
                }
                else if (screenHistory.Contains("uninstall"))
                {
                    try
                    {
                        // Deletes the temp marker, then the context helper library matching the OS
                        // bitness (64 or 32), then the whole install folder. It waits one second
                        // and asks for shutdown. A failure in any delete is logged, and start-up
                        // continues with the steps below.
                        AppHost.DeleteFileOrFolder(Path.Combine(Path.GetTempPath(), "appsecurity_toberst"));
                        string sTempax = string.Empty;
                        if (Environment.Is64BitOperatingSystem)
                        {
                            sTempax = string.Format("{0}\\tscontexthelper64.dll", RegionCatalog.GetInstallPath());
                        }
                        else
                        {
                            sTempax = string.Format("{0}\\tscontexthelper32.dll", RegionCatalog.GetInstallPath());
                        }
                        AppHost.DeleteFileOrFolder(sTempax);

                        AppHost.DeleteFileOrFolder(RegionCatalog.GetInstallPath());

                        Thread.Sleep(1000);
                        ShutDownApplication(0);
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError("MainWindowViewModel|Inner CMD_UNINSTALLURL", ex);
                    }
                }

                // Update packages left in the temp folder by an earlier run are removed.
                RegionCatalog.Helper.DeleteAllFilesInFolder();

                // Settings are loaded here, before the theme change and before the language item
                // is built from RegionCatalog.Settings further down.
                LoadAllSettings();

                ChangeThemeByLanguage();

                // Runs after an update, or whenever firewallInstaller reports a pending restart.
                // It ends in a modal window followed by shutdown.
                if (screenHistory.Contains("afterupdate") || firewallInstaller.IsRestartPending())
                {
                    try
                    {
                        // This registry value works as a once-only guard. The tracking request is
                        // sent while the value is missing or false, and the value is then written
                        // as DWORD 1, so later after-update launches skip the request.
                        if (!RegionCatalog.GetRegistryValue<bool>("isaftrupdtfire", false))
                        {
                            string sURL = string.Format("http://trk.tracker.example/trackerwcfsrv/tracker.svc/trackOffersView/?q=utm_source%3D{0}%26utm_campaign%3D{0}%26pxl%3D{1}%26utm_pubid%3D{0}%26x-count%3D1", "appafterupdate", "PIXEL_ID_PLACEHOLDER");
                            FirePixelInWeb2(sURL, false);
                            RegionCatalog.SetRegistryValue<int>("isaftrupdtfire", 1, Microsoft.Win32.RegistryValueKind.DWord);
                        }

                        this.SetIsBusy(false);
                        AppHost.DeleteFileOrFolder(Path.Combine(Path.GetTempPath(), "appsecurity_aftupdt"));
                        // Re-creates the logon task when it does not exist. The task launches the
                        // UI with "stplaunch", which the first argument chain maps to a minimized,
                        // non-busy start.
                        if (!RegionCatalog.TaskManager.IsScheduleTaskExists(RegionCatalog.GetStartupTaskName()))
                        {
                            ScheduleInfo oStartup = new ScheduleInfo();
                            oStartup.SetProgramPath(AppHost.GetUiExePath());
                            oStartup.SetArguments("stplaunch");
                            oStartup.SetTriggerType(Microsoft.Win32.TaskScheduler.TaskTriggerType.Logon);
                            RegionCatalog.TaskManager.SetSchedule(oStartup);
                        }
                        AfterUpdateWindow oAfterUpdtBtn = new AfterUpdateWindow();
                        AfterUpdateViewModel model = new AfterUpdateViewModel();
                        // The handler must be registered on the window's own DataContext, because
                        // that is the instance the dialog binds to.
                        model = (AfterUpdateViewModel)oAfterUpdtBtn.DataContext;
                        model.RegisterMainWindowHandler(OnMainWindowEvent);
                        // ShowDialog blocks the constructor until the window closes; only then is
                        // ShutDownApplication(0) called.
                        oAfterUpdtBtn.ShowDialog();
                        ShutDownApplication(0);
                    }
                    catch (Exception ex)
                    {
                        RegionCatalog.Logger.LogError("MainWindowViewModel|Inner CMD_UNINSTALLURL", ex);
                    }
                }

                // The driver setup tool runs once per request. The registry flag is reset to 0
                // right after the call, and isDriverInstallPending records that the tool ran
                // during this start.
                if (RegionCatalog.GetRegistryValue<bool>("isinstalldrivers", false))
                {
                    RegionCatalog.RunTool(System.IO.Path.Combine(RegionCatalog.GetInstallPath(), "savapi\\ams_setup.exe"), "install", false, true, true, false);
                    RegionCatalog.SetRegistryValue<int>("isinstalldrivers", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    isDriverInstallPending = true;
                }


                // If the window is still busy here, no branch asked for a minimized start. The
                // window is activated and focused through the dispatcher. Setting Topmost to true
                // and then false lifts it above other windows without keeping it pinned. Errors
                // are caught inside the delegate, so they do not abort the constructor.
                if (this.GetIsBusy())
                {
                    DispatcherHelper.Invoke(Application.Current.Dispatcher, delegate
                    {
                        try
                        {
                            App.Current.MainWindow.Activate();
                            App.Current.MainWindow.Focusable = true;
                            App.Current.MainWindow.Focus();
                            App.Current.MainWindow.Topmost = true;
                            App.Current.MainWindow.Topmost = false;
                        }
                        catch (Exception eX)
                        {
                            RegionCatalog.Logger.LogError("MainWindowViewModel|MainWindowViewModel|Dispatcher.CurrentDispatcher", eX);
                        }
                    });
                }

                IsStartUpdator = false;
                oMainWindowModel = new MainWindowModel();
                // Built from the current language settings. Because selectedLanguage is still null
                // here, the setter stores this item without calling ChangeApplicationLanguage.
                LanguageViewItem __sLanguage = new LanguageViewItem();
                __sLanguage.SetLanguageId((int)RegionCatalog.Settings.CurrentLanguage.GetKind());
                __sLanguage.SetAbbreviation(RegionCatalog.Settings.CurrentLanguage.GetTitle());
                __sLanguage.SetFullName(RegionCatalog.Settings.CurrentLanguage.FullName);
                this.SelectedLanguage = __sLanguage;

                // Single throws unless exactly one entry in LangCollection has the same id. That
                // exception reaches the outer catch before any child view is created. Example: if
                // the collection holds ids 0, 1 and 2 in that order and the current id is 1,
                // LangIndex becomes 1.
                this.oMainWindowModel.LangIndex = this.oMainWindowModel.LangCollection.IndexOf(this.oMainWindowModel.LangCollection.Single(x => x.GetLanguageId() == this.SelectedLanguage.GetLanguageId()));

                // Each view is created once here and reused. Its DataContext is cast to the
                // expected view-model type, and a view whose DataContext has another type makes
                // the cast throw. Registering OnMainWindowEvent lets each child view model call
                // back into this class.
                OverviewControl = new OverviewView();
                CleanView = new ScanView();
                scanResultView = new ScanResultView();
                ScanCommandHandler = new UpdatorControl();
                ScanTypeController = new ScanTypeControl();
                SettingsView = new SettingsView();
                historyView = new HistoryView();
                StartupManagerView = new StartupManagerControl();
                IdentityView = new IdentityControl();
                WebProtectionView = new WebProtectionControl();
                FirewallView = new FirewallView();
                ActionCenterView = new ActionCenterControl();
                AccessSettings = (OverviewViewModel)OverviewControl.DataContext;
                AccessSettings.RegisterMainWindowHandler(OnMainWindowEvent);
                ScanProgress = (ScanResultViewModel)CleanView.DataContext;
                ScanProgress.RegisterMainWindowHandler(OnMainWindowEvent);
                ScanSettingsControl = (ScanTypeViewModel)ScanTypeController.DataContext;
                ScanSettingsControl.RegisterMainWindowHandler(OnMainWindowEvent);
                UpdateViewModel = (UpdaterViewModel2)ScanCommandHandler.DataContext;
                UpdateViewModel.RegisterMainWindowHandler(OnMainWindowEvent);

                // The firewall's answers reach ReceiveTcpStatusResponse/CloseTcpStatusResponse through NotificationService.
                AppGlobals.IsFirewallClientConnected(false);

                upgradeChecker = new UpgradeManager();

                SettingsViewModel = (SettingsViewModel)SettingsView.DataContext;
                SettingsViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
                HistoryViewModel = (HistoryViewModel)historyView.DataContext;
                HistoryViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
                StartupManagerViewModel = (StartupManagerViewModel)StartupManagerView.DataContext;
                StartupManagerViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
                IdentityViewModel = (IdentityViewModel)IdentityView.DataContext;
                IdentityViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
                WebProtectionViewModel = (WebProtectionViewModel)WebProtectionView.DataContext;
                WebProtectionViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
                FirewallViewModel = (FirewallControlViewModel)FirewallView.DataContext;
                FirewallViewModel.RegisterMainWindowHandler(OnMainWindowEvent);
                ActionCenterViewModel = (ActionCenterViewModel)ActionCenterView.DataContext;
                ActionCenterViewModel.RegisterMainWindowHandler(OnMainWindowEvent);

                ReloadPurchaseNag();

                // Each worker gets its handlers here, but only PlansWorker and serviceStartWorker
                // are started in the constructor. RunWorkerCompleted handlers run on the
                // synchronization context that was current when RunWorkerAsync was called, such as
                // the WPF UI thread.
                ShowNotificationWorker = new BackgroundWorker();
                ShowNotificationWorker.DoWork += new DoWorkEventHandler(RunShowNotificationWorker);
                PlansWorker = new BackgroundWorker();
                PlansWorker.DoWork += new DoWorkEventHandler(GetPlansWork);
                PlansWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ConfigureTimer);
                notificationWorker = new BackgroundWorker();
                notificationWorker.DoWork += new DoWorkEventHandler(ToastNotificationDoWork);
                ScanWorker = new BackgroundWorker();
                // Only ScanWorker and OnAccessWorker accept cancellation. Calling CancelAsync on
                // any of the other workers throws InvalidOperationException.
                ScanWorker.WorkerSupportsCancellation = true;
                ScanWorker.DoWork += new DoWorkEventHandler(RunDeleteFilesWorker);
                ScanWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDeleteFilesCompleted);
                ScanWorker.Disposed += new EventHandler(OnNotificationWorkerDisposed);
                OnAccessWorker = new BackgroundWorker();
                OnAccessWorker.WorkerSupportsCancellation = true;
                OnAccessWorker.DoWork += new DoWorkEventHandler(RunDeleteOnAccessWorker);
                OnAccessWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDeleteOnAccessCompleted);
                OnAccessWorker.Disposed += new EventHandler(OnDeleteOnAccessDisposed);
                // planWorker gets its handlers in the region below. Both handlers must be attached
                // before the worker is started.
                planWorker = new BackgroundWorker();
                cardDetailWorker = new BackgroundWorker();
                cardDetailWorker.DoWork += new DoWorkEventHandler(OnUpdateCheckDoWork);
                cardDetailWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CloseShell);
                updateSettingsWorker = new BackgroundWorker();
                updateSettingsWorker.DoWork += new DoWorkEventHandler(OnAllUpgradeCheckDoWork);
                updateSettingsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnAllUpgradeCheckCompleted);
                #region BackgroundWorker

                planWorker.DoWork += new DoWorkEventHandler(OnActivationCheckDoWork);
                planWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ActivationCheckCompleted);


                databaseUpdateWorker = new BackgroundWorker();
                databaseUpdateWorker.DoWork += new DoWorkEventHandler(RunUpdaterWorker);
                databaseUpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnAutoUpdateCompleted);
                UsbDetectionWorker = new BackgroundWorker();
                UsbDetectionWorker.DoWork += new DoWorkEventHandler(DetectUsbDrives);
                #endregion BackgroundWorker
                // serviceStartWorker has only a DoWork handler, so nothing here runs when it
                // finishes.
                serviceStartWorker = new BackgroundWorker();
                serviceStartWorker.DoWork += new DoWorkEventHandler(OnServiceStartDoWork);
                finishWorker = new BackgroundWorker();
                finishWorker.DoWork += new DoWorkEventHandler(DownloadFirewallDbWork);
                finishWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnFirewallDbDownloadCompleted);
                #region Updator Start Window
                UpdatorControl = ScanCommandHandler;
                #endregion Updator Start Window
                ShowUserControl = new List<object>();

                #region Reader Writer Lock Slim
                // The shared static locks are created only after the views and workers. Code that
                // takes these locks needs construction to have reached this step.
                StatusLock = new ReaderWriterLockSlim();
                ScanResultLock = new ReaderWriterLockSlim();
                ViewLock = new ReaderWriterLockSlim();
                scanStateLock = new ReaderWriterLockSlim();
                MalwareLock = new ReaderWriterLockSlim();
                CleanedItemsLock = new ReaderWriterLockSlim();
                #endregion Reader Writer Lock Slim

                #region Timer
                animationTimer = new System.Timers.Timer();

                mainTimer = new System.Windows.Forms.Timer();
                resultToastTimer = new System.Windows.Forms.Timer();

                notificationTimer = new System.Windows.Forms.Timer();

                databaseUpdateTimer = new System.Windows.Forms.Timer();

                trayTimer = new System.Windows.Forms.Timer();

                customDatabaseUpdateTimer = new System.Windows.Forms.Timer();

                // Left disabled here with its Tag starting at 0; 600000 ms is ten minutes between
                // ticks once enabled.
                resultToastTimer.Tick += new EventHandler(OnResultToasterTick);
                resultToastTimer.Enabled = false;
                resultToastTimer.Tag = 0;
                resultToastTimer.Interval = 600000;

                mainTimer.Tick += new EventHandler(OnUpdateCheckTimerTick);
                mainTimer.Enabled = false;
                // 10800000 ms is three hours between update-check ticks once enabled.
                mainTimer.Interval = 10800000;

                notificationTimer.Tag = 0;
                notificationTimer.Tick += new EventHandler(OnNotificationTimerTick);
                notificationTimer.Enabled = false;
                // 1 * 60 * 60 * 1000 = 3600000 ms, one hour; Tag starts at 0 and the timer is
                // disabled at creation.
                notificationTimer.Interval = 1 * 60 * 60 * 1000;

                databaseUpdateTimer.Tick += new EventHandler(OnDatabaseUpdateTimerTick);
                databaseUpdateTimer.Enabled = false;
                // 600000 ms, ten minutes; disabled at creation.
                databaseUpdateTimer.Interval = 600000;

                trayTimer.Tick += new EventHandler(OnTrialToasterTick);
                trayTimer.Enabled = false;
                // 10000 ms, ten seconds; Tag starts at 0 and the timer is disabled at creation.
                trayTimer.Interval = 10000;
                trayTimer.Tag = 0;

                customDatabaseUpdateTimer.Tick += new EventHandler(OnCustomDatabaseUpdateTick);
                customDatabaseUpdateTimer.Enabled = false;
                // (1 * 60 * 60 * 1000) * 2 = 7200000 ms, two hours.
                customDatabaseUpdateTimer.Interval = (1 * 60 * 60 * 1000) * 2;
                #region Timer for KeyAct
                activationCheckTimer = new System.Windows.Forms.Timer();
                activationCheckTimer.Tick += new EventHandler(OnActivationCheckTick);
                // This is the only timer enabled in the constructor. Its interval comes from
                // SetTimersRuntime under the "keyact" key rather than a constant. Passing the
                // field by ref lets that method replace it.
                activationCheckTimer.Enabled = true;
                SetTimersRuntime(ref activationCheckTimer, "keyact");
                #endregion Timer for KeyAct

                wscTimer = new System.Windows.Forms.Timer();
                wscTimer.Tick += new EventHandler(OnWscTimerTick);
                wscTimer.Enabled = false;
                // 5000 ms, five seconds; disabled at creation.
                wscTimer.Interval = 5000;

                #endregion Timer

                // Hardware details are gathered only when no OS string is stored yet, so a
                // previously filled AppHost.HardwareDetails is reused.
                if (string.IsNullOrEmpty(AppHost.HardwareDetails.OS))
                {
                    AppHost.HardwareDetails = new HardwareInfo().GetAllSystemDetails2();
                }

                // Only the registry value 1 counts as a model build; a missing value defaults to 0
                // and gives false.
                AppHost.IsModelBuild = RegionCatalog.GetRegistryValue<int>("model", 0) == 1;

                RegionCatalog.Settings.GetAllSettings();

                InitializeShellTrayForAnimation();
                SelectedTab = 0;
                TabMenuIdentitySow = RegionCatalog.GetRegistryValue<bool>("showidentity", false);
                // RunWorkerAsync throws InvalidOperationException on a worker that is already
                // running, and this check avoids that. When PlansWorker completes, ConfigureTimer
                // runs.
                if (!PlansWorker.IsBusy)
                    PlansWorker.RunWorkerAsync();

                serviceStartWorker.RunWorkerAsync();

                IsFreeTrialFooter = false;

            }
            catch (Exception ex)
            {
                // Logging is the only handling here. The object is still constructed, possibly
                // with views, workers, locks or timers unset, depending on where the exception
                // occurred.
                RegionCatalog.Logger.LogError("MainWindowViewModel|MainWindowViewModel", ex);
            }
        }

        /// <summary>
        /// Adds a handler without a lock. The method reads the current delegate, builds a combined
        /// copy, and publishes it only if the field still holds what was read. If another thread
        /// changed the field in between, CompareExchange returns the newer delegate and the loop
        /// retries with it. Example: the field holds A; thread 1 wants A+B, but thread 2 swaps in
        /// A+C first. Thread 1's swap fails, it reads A+C, and it publishes A+C+B.
        /// </summary>
        public void AddNavigationRequestedHandler(NavigationRequestedHandler eHandler)
        {
            NavigationRequestedHandler eDelegate = navigationRequested;
            NavigationRequestedHandler eOldDelegate;
            do
            {
                eOldDelegate = eDelegate;
                NavigationRequestedHandler eNewDelegate = (NavigationRequestedHandler)Delegate.Combine(eOldDelegate, eHandler);
                eDelegate = Interlocked.CompareExchange<NavigationRequestedHandler>(ref navigationRequested, eNewDelegate, eOldDelegate);
            } while (eDelegate != eOldDelegate);

        }

        /// <summary>
        /// Same retry loop using Delegate.Remove, which removes the last occurrence of eHandler.
        /// Removing a handler that was never added leaves the delegate unchanged. Removing the only
        /// remaining handler sets the field to null, so callers must check for null before
        /// invoking.
        /// </summary>
        public void RemoveNavigationRequestedHandler(NavigationRequestedHandler eHandler)
        {
            NavigationRequestedHandler eDelegate = navigationRequested;
            NavigationRequestedHandler eOldDelegate;
            do
            {
                eOldDelegate = eDelegate;
                NavigationRequestedHandler eNewDelegate = (NavigationRequestedHandler)Delegate.Remove(eOldDelegate, eHandler);
                eDelegate = Interlocked.CompareExchange<NavigationRequestedHandler>(ref navigationRequested, eNewDelegate, eOldDelegate);
            } while (eDelegate != eOldDelegate);

        }

        /// <summary>
        /// Same lock-free add loop as AddNavigationRequestedHandler, applied to statusChanged.
        /// Delegate.Combine keeps duplicates, so adding one handler twice makes it run twice per
        /// invocation.
        /// </summary>
        public void AddStatusChangedHandler(StatusChangedHandler eHandler)
        {
            StatusChangedHandler eDelegate = statusChanged;
            StatusChangedHandler eOldDelegate;
            do
            {
                eOldDelegate = eDelegate;
                StatusChangedHandler eNewDelegate = (StatusChangedHandler)Delegate.Combine(eOldDelegate, eHandler);
                eDelegate = Interlocked.CompareExchange<StatusChangedHandler>(ref statusChanged, eNewDelegate, eOldDelegate);
            } while (eDelegate != eOldDelegate);

        }

        /// <summary>
        /// Mirror of RemoveNavigationRequestedHandler for statusChanged. Each call removes one
        /// subscription, so a handler added twice needs two removals before it stops being called.
        /// </summary>
        public void RemoveStatusChangedHandler(StatusChangedHandler eHandler)
        {
            StatusChangedHandler eDelegate = statusChanged;
            StatusChangedHandler eOldDelegate;
            do
            {
                eOldDelegate = eDelegate;
                StatusChangedHandler eNewDelegate = (StatusChangedHandler)Delegate.Remove(eOldDelegate, eHandler);
                eDelegate = Interlocked.CompareExchange<StatusChangedHandler>(ref statusChanged, eNewDelegate, eOldDelegate);
            } while (eDelegate != eOldDelegate);

        }
    }
}
