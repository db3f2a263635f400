/*
 * Groups the program's enumerations as nested types of one sealed class, so code refers to them as
 * cEnumsAll.Name. Many members carry a Tag or CultureCode attribute whose string travels with the
 * value: a file name for update databases, an IDS_ key for scan, clean and startup states, a
 * culture name for languages. A member without an explicit number takes the previous one plus one.
 * Inserting a member in the middle of such an enum therefore shifts every later value, so enums
 * whose numbers are stored or compared should only grow at the end.
 */
using System;
using TotalSecurityEngine.Base;
using cemkvsys;


namespace TotalSecurityEngine.Base
{
    /// <summary>
    /// Has no members of its own and only serves as the container that qualifies the enums below;
    /// being sealed, it cannot be subclassed.
    /// </summary>
    public sealed class cEnumsAll
    {
        #region Enum

        /// <summary>
        /// After None (0) the members are numbered by position, so From_OverView is 1 and
        /// From_CENTERDAYSDISABLE is 20. Several members (From_OverViewFixNow, From_AFTERCLEAN,
        /// From_OverViewStatus and others) carry identical Tag text, so a Tag value alone does not
        /// single out one of them.
        /// </summary>
        public enum PromptOrigin
        {
            [Tag("none")]
            None = 0,
            [Tag("itlovrw")]
            From_OverView,
            [Tag("")]
            From_OverViewFixNow,
            [Tag("")]
            From_ONACCESSTRIAL,
            [Tag("itltryexp")]
            From_TRAYEXPIRED,
            [Tag("itlabtus")]
            From_ABOUTUS,
            [Tag("")]
            From_AFTERCLEAN,
            [Tag("")]
            From_BEFORECLEAN,
            [Tag("")]
            From_NOTIFIYDAYS,
            [Tag("itlfreetrlact")]
            From_FREETRIALACTIVE,
            [Tag("itldisct")]
            From_DISCOUNT,
            [Tag("itlcenterdays")]
            From_CENTERDAYS,
            [Tag("itldisctinf")]
            From_DISCOUNTINFECTION,
            [Tag("itlupgradefs")]
            From_UPGRADEFRISTSHOW,
            [Tag("itlovrwrec")]
            From_OverViewRecommended,
            [Tag("itlfirewallupgrade")]
            From_FIREWALL,
            [Tag("itlusbupgrade")]
            From_USBUPGRADE,
            [Tag("itlonaccessupgrade")]
            From_ONACCESSUPGRADE,
            [Tag("itlliveupdateupgrade")]
            From_LIVEUPDATEUPGRADE,
            [Tag("")]
            From_OverViewStatus,
            [Tag("itlcenterdis")]
            From_CENTERDAYSDISABLE
        }

        /// <summary>The category of a security rule (nothing in the code names its values).</summary>
        public enum RuleCategory
        {
        }

        /// <summary>
        /// Every member sets its number explicitly and the numbers are not consecutive (23, 24, 29,
        /// 30, 33 …), so they follow neither position nor a count of languages; keep each number as
        /// written when adding or reordering entries.
        /// </summary>
        public enum LanguageCode
        {
            [CultureCode("")]
            Chinese_PRC = 23,
            [CultureCode("")]
            Chinese_Hong_Kong_SAR = 24,
            [CultureCode("da")]
            Danish = 29,
            [CultureCode("nl")]
            Dutch_Standard = 30,
            [CultureCode("en")]
            English = 33,
            [CultureCode("fi")]
            Finnish = 47,
            [CultureCode("fr")]
            French_Standard = 48,
            [CultureCode("de")]
            German_Standard = 54,
            [CultureCode("it")]
            Italian_Standard = 66,
            [CultureCode("ja")]
            Japanese = 68,
            [CultureCode("ko")]
            Korean = 69,
            Norwegian_Nynorsk = 76,
            [CultureCode("no")]
            Norwegian_Bokmal = 77,
            [CultureCode("pl")]
            Polish = 78,
            [CultureCode("pt")]
            Portuguese_Portugal = 79,
            [CultureCode("")]
            Portuguese_Brazil = 80,
            [CultureCode("ru")]
            Russian = 84,
            [CultureCode("es")]
            Spanish_Spain = 92,
            [CultureCode("sv")]
            Swedish = 112,
            /// <summary>
            /// The only entry with a region-qualified culture name; every other non-empty code here
            /// is a bare two-letter language name.
            /// </summary>
            [CultureCode("sv-fi")]
            Swedish_Finland = 113
        };

        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown; the others are 1 to 3, and each Tag is
        /// the database file for that kind of update, e.g. DailyUpdate (3) goes with
        /// DailyUpdate.db.
        /// </summary>
        public enum UpdateDatabaseKind
        {
            [Tag("")]
            Unknown = 0,
            [Tag("CompleteDatabase.db")]
            CompleteDatabase,
            [Tag("MergedUpdate.db")]
            MergedUpdate,
            [Tag("DailyUpdate.db")]
            DailyUpdate
        }

        /// <summary>Phases of a database update, as the updater reports them to the UI.</summary>
        public enum InstallPhase
        {
            /// <summary>
            /// Numbered 0 to 7 in declaration order: Initialize is 0, so an unassigned value reads
            /// as Initialize, and Error is 7.
            /// </summary>
            Initialize,
            StartDownloading,
            StartInstalling,
            UpdateCompleted,
            NoUpdateAvailable,
            UpdateAborted,
            ConnectionError,
            Error
        }

        /// <summary>The state of one row of the updater screen; rows start Pending.</summary>
        public enum UiUpdateStatus
        {
            /// <summary>
            /// Pending is 0, the value an unassigned field of this type already holds, so a new row
            /// reads Pending without being set.
            /// </summary>
            Pending,
            Initialize,
            Complete,
            Abort,
            UnknownError
        }

        /// <summary>
        /// Windows shell CSIDL folder identifiers, with int as the underlying type to match the
        /// shell API's integer folder argument. Members are listed alphabetically, not by value,
        /// and mix hex and decimal: CSIDL_FONTS is 20 (0x14) and CSIDL_PROFILE is 40 (0x28).
        /// </summary>
        public enum CSIDL : int
        {
            CSIDL_ADMINTOOLS = 0x30,
            CSIDL_ALTSTARTUP = 0x1d,
            CSIDL_APPDATA = 0x1a,
            CSIDL_BITBUCKET = 0x0a,
            CSIDL_CDBURN_AREA = 0x3b,
            CSIDL_COMMON_ADMINTOOLS = 0x2f,
            CSIDL_COMMON_ALTSTARTUP = 0x1e,
            CSIDL_COMMON_APPDATA = 0x23,
            CSIDL_COMMON_DESKTOPDIRECTORY = 0x19,
            CSIDL_COMMON_DOCUMENTS = 0x2e,
            CSIDL_COMMON_FAVORITES = 0x1f,
            CSIDL_COMMON_MUSIC = 0x35,
            CSIDL_COMMON_OEM_LINKS = 0x3a,
            CSIDL_COMMON_PICTURES = 0x36,
            CSIDL_COMMON_PROGRAMS = 0x17,
            CSIDL_COMMON_STARTMENU = 0x16,
            CSIDL_COMMON_STARTUP = 0x18,
            CSIDL_COMMON_TEMPLATES = 0x2d,
            CSIDL_COMMON_VIDEO = 0x37,
            CSIDL_COMPUTERSNEARME = 0x3d,
            CSIDL_CONNECTIONS = 0x31,
            CSIDL_CONTROLS = 3,
            CSIDL_COOKIES = 0x21,
            /// <summary>
            /// CSIDL_DESKTOP is 0, so default(CSIDL) is the desktop folder, not an empty or invalid
            /// value.
            /// </summary>
            CSIDL_DESKTOP = 0,
            CSIDL_DESKTOPDIRECTORY = 0x10,
            CSIDL_DRIVES = 0x11,
            CSIDL_FAVORITES = 6,
            /// <summary>
            /// The CSIDL_FLAG_ members are not folders but bits in the second byte that are ORed
            /// onto a folder id, and CSIDL_FLAG_MASK (0xff00) covers all of them. For example,
            /// CSIDL_APPDATA | CSIDL_FLAG_CREATE is 0x1a | 0x8000 = 0x801a, and masking with
            /// ~CSIDL_FLAG_MASK gives back 0x1a.
            /// </summary>
            CSIDL_FLAG_CREATE = 0x8000,
            CSIDL_FLAG_DONT_VERIFY = 0x4000,
            CSIDL_FLAG_MASK = 0xff00,
            CSIDL_FLAG_NO_ALIAS = 0x1000,
            CSIDL_FLAG_PER_USER_INIT = 0x0800,
            CSIDL_FONTS = 20,
            CSIDL_HISTORY = 0x22,
            CSIDL_INTERNET = 1,
            CSIDL_INTERNET_CACHE = 0x20,
            CSIDL_LOCAL_APPDATA = 0x1c,
            CSIDL_MYDOCUMENTS = 0x0c,
            CSIDL_MYMUSIC = 13,
            CSIDL_MYPICTURES = 0x27,
            CSIDL_MYVIDEO = 14,
            CSIDL_NETHOOD = 0x13,
            CSIDL_NETWORK = 0x12,
            CSIDL_PERSONAL = 5,
            CSIDL_PRINTERS = 4,
            CSIDL_PRINTHOOD = 0x1b,
            CSIDL_PROFILE = 40,
            CSIDL_PROGRAM_FILES = 0x26,
            CSIDL_PROGRAM_FILES_COMMON = 0x2b,
            CSIDL_PROGRAM_FILES_COMMONX86 = 0x2c,
            CSIDL_PROGRAM_FILESX86 = 0x2a,
            CSIDL_PROGRAMS = 2,
            CSIDL_RECENT = 8,
            CSIDL_RESOURCES = 0x38,
            CSIDL_RESOURCES_LOCALIZED = 0x39,
            CSIDL_SENDTO = 9,
            CSIDL_STARTMENU = 11,
            CSIDL_STARTUP = 7,
            CSIDL_SYSTEM = 0x25,
            CSIDL_SYSTEMX86 = 0x29,
            CSIDL_TEMPLATES = 21,
            CSIDL_WINDOWS = 0x24
        }

        /// <summary>
        /// Numbers 0 to 3 are written out, and each member has its own IDS_ key, unlike eScanStatus
        /// and eStartupType, where keys repeat.
        /// </summary>
        public enum eCleanStatus
        {
            [Tag("IDS_NOTSCANNED_TITLE")]
            NotScanned = 0,
            [Tag("IDS_OVERVIEWHEAD1")]
            CompletePending = 1,
            [Tag("IDS_OVERVIEWHEAD2")]
            NoTracesFound = 2,
            [Tag("IDS_OVERVIEWHEAD3")]
            CleanComplete = 3
        }

        /// <summary>
        /// default(eScanStatus) is NotScanned (0), not None (-1). Both carry the same Tag, so their
        /// text cannot tell them apart even though the values differ.
        /// </summary>
        public enum eScanStatus
        {
            [Tag("IDS_NOT_SCANNED")]
            None = -1,
            [Tag("IDS_NOT_SCANNED")]
            NotScanned = 0,
            [Tag("IDS_SAFE")]
            Clean = 1,
            [Tag("IDS_UNSAFE")]
            Infected = 2,
            // Startup items known to be harmless, left running or turned off (StartupManager2).
            NormalEnabled = 3,
            NormalDisabled = 4
        }

        /// <summary>
        /// None (0) has no Tag. RegistryDefault_64_32_view (2) and Registry32View (3) share one
        /// Tag, so both registry kinds show the same text while staying distinct as values.
        /// </summary>
        public enum eStartupType
        {
            None = 0,
            [Tag("IDS_STP_TASK")]
            TaskSchedule = 1,
            [Tag("IDS_STP_REG")]
            RegistryDefault_64_32_view = 2,
            [Tag("IDS_STP_REG")]
            Registry32View = 3,
            [Tag("IDS_STP_STARTUP")]
            StartupFolder = 4,
        }

        /// <summary>
        /// Bitness of the operating system (not of the process), as NativeMethods.GetOsBitness
        /// reports it. 64-bit is 0: callers that compare with 0 (001 NativeMethods.GetOsArchitecture,
        /// 003 SizeFormatter) take that branch for the 64-bit case, as the 002 copies of the same
        /// code do with x64.
        /// </summary>
        public enum OsBitness
        {
            x64 = 0,
            x86 = 1
        }

        /// <summary>The main window's screens (ChangeScreen).</summary>
        public enum ScreenAction
        {
            Unknown = 0,
            /// <summary>
            /// Numbering runs on from Unknown = 0 through these names in order, so Overview is 1,
            /// Settings 6 and TrialFinish 53; add new screens at the end to keep the existing
            /// numbers.
            /// </summary>
            Overview, Scan, ScanResult, Update, CheckForUpdate, Settings, History, StartupManager,
            Identity, ActionCenter, WebProtection, Firewall, FirewallLog, FirewallSettings,
            FirAppliSetting, NetworkConnection, AllowDisaConnection, USBDetail, UpgradePlan,
            AboutUs, Account, ActivateNow, EnterLicense, BuyNow, BuyNowSlider, PurchaseNag, TrialNag,
            CloseNag, Finish, Cleaning, ViewIssuess, FalsePositive, AddExclusion, MessageDialog,
            FreeTrailInAppScreen, IntialUdateScreen, TechnicalSuport, FAQs, Help, WebSite, ToolBox,
            TbSummary, TbMalware, TbDisk, TbSystem, TbWeb,
            ScanType, EmailTo, AppUpdater, RestoreConfirm, InAppScreen, OverviewWithPurchaseNag, TrialFinish
        }

        /// <summary>Which purchase screen a screen change opens.</summary>
        public enum ScreenId
        {
            /// <summary>
            /// PlanScreen is 0, so an unassigned ScreenId opens the plan screen value.
            /// </summary>
            PlanScreen = 0,
            InAppScreen,
            ThankYouScreen,
            FreeTrailInAPP
        }

        /// <summary>The account page's form (AccountPageViewModel.AccountTypeShow).</summary>
        public enum AccountScreenType
        {
            /// <summary>
            /// SignUp is 0, so an unset AccountScreenType is SignUp.
            /// </summary>
            SignUp = 0,
            SignIn
        }

        /// <summary>The protection shields the overview shows.</summary>
        public enum ShieldType
        {
            /// <summary>
            /// NONE is 0 and the four shields follow as 1 to 4, LIVEUPDATE being 4.
            /// </summary>
            NONE = 0,
            ONACCESS,
            FIREWALL,
            USBPROTECTION,
            LIVEUPDATE
        }

        /// <summary>The plan kind (registry "showpriceplan", plan info "action").</summary>
        public enum DeploymentMode
        {
            /// <summary>
            /// Numbered 0 to 6 by position, so a stored 2 reads as Corporate and 6 as
            /// newSubscription.
            /// </summary>
            Personal = 0,
            Team,
            Corporate,
            InAppDefault,
            OemPartner,
            YesWithLatest,
            newSubscription
        }

        /// <summary>The product edition (plan info "model"); Test skips the sign-in.</summary>
        public enum EditionKind
        {
            /// <summary>
            /// Default is 0 and Test 1, so an unset value is Default.
            /// </summary>
            Default = 0,
            Test
        }

        /// <summary>The main window's menu tabs (tab index; None selects no tab).</summary>
        public enum MainMenuTab
        {
            /// <summary>
            /// With None at -1, Home is 0 and each later tab matches its tab index: ThreatDetection
            /// is 1, up to Firewall at 6.
            /// </summary>
            None = -1,
            Home,
            ThreatDetection,
            ManageStartup,
            WindowFirewall,
            Identity,
            WebProtection,
            Firewall
        }

        /// <summary>The offer the main window shows (NoOffer until the licence warrants one).</summary>
        public enum OfferKind
        {
            /// <summary>
            /// NoOffer is the only member, so any value other than 0 has no name.
            /// </summary>
            NoOffer = 0
        }

        /// <summary>Whether the purchase nag shows the in-app free-trial price.</summary>
        public enum DisplayMode
        {
            /// <summary>
            /// Hide is 0, so default(DisplayMode) hides the price.
            /// </summary>
            Hide = 0,
            Show
        }

        /// <summary>The plan info's checkout kind; no code names its values.</summary>
        public enum CheckoutKind
        {
        }

        #endregion
    }
}
