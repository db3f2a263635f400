/*
 * Groups the engine's shared enums as members of one sealed class. They cover whitelist entries,
 * firewall operations, scan areas and categories, actions on found items, error codes, update
 * components and discount levels. Several members carry StringValue, AlternateValue or
 * LocalizedString attributes whose text other code reads, so changing that text or an explicit
 * number can change what is shown or stored. Members without an explicit value continue counting
 * from the one before.
 */
namespace TotalSecurityEngine.Base
{
    using System;

    public sealed class cEnums
    {
        public enum WhitelistEntryType
        {
            [StringValue("Url")]
            URL,
            [StringValue("Application")]
            Application,
            [StringValue("WhitelistDS")]
            WhiteListDS,
            [StringValue("SSL")]
            SSL,
            [StringValue("SSLEXE")]
            SSLEXE,
            /// <summary>
            /// Carries no StringValue, unlike the entries above it; its value is 5.
            /// </summary>
            DatabaseDetail
        }

        public enum FirewallOperation
        {
            ALL,
            ALLOW_CONNECTION,
            BLOCK_APP,
            APP_ATTACHED,
            FIREWALL_ON_STATUS,
            FIREWALL_OFF_STATUS,
            DISALLOW_CONNECTION
        }

        public enum MainTab
        {
            ProcessDetails = 1,
            AllowDisAllowConnection = 2,
            Settings = 3,
            FirewallLog = 4
        }

        /// <summary>
        /// InitializeEngine, RunningProcess and StartUpItems all equal 10, so at run time they are
        /// one value and ToString or parsing cannot tell them apart. The four weights add up to
        /// 100.
        /// </summary>
        public enum ScanStepWeight
        {
            InitializeEngine = 10,
            RunningProcess = 10,
            StartUpItems = 10,
            Files = 70
        }

        public enum WebsiteUnlockFlag
        {
            [StringValue("BITG_ThisWebsite_unlock")]
            WEBSITEON
        }

        /// <summary>
        /// Values run from NoActionTaken = 0 to Exclude = 7 in declaration order.
        /// </summary>
        public enum eActionToPerform
        {
            NoActionTaken,
            Skipped,
            [AlternateValue("Move to quaranine")]
            Cleaned,
            [LocalizedString("IDS_QUARANTINE")]
            Quarantine,
            CleanFailed,
            QuarantineFailed,
            Ignored,
            [LocalizedString("IDS_ITEM_EXCLUDED")]
            [AlternateValue("Exclusion")]
            Exclude
        }

        /// <summary>
        /// Explicit codes are out of order. The last two continue from SCAN_ABORTED_BY_USER = 3, so
        /// CLIENT_SERVICE_BUSY is 4 and FIREWALL_CLIENT_NOT_REACHABLE is 5; NONE is 0. Each member
        /// is marked with EnumMember for data contract serialization.
        /// </summary>
        public enum eErrorCodes
        {
            [System.Runtime.Serialization.EnumMember]
            NONE,
            [System.Runtime.Serialization.EnumMember]
            SUCCESS = 200,
            [System.Runtime.Serialization.EnumMember]
            FAILED = 55,
            [System.Runtime.Serialization.EnumMember]
            CLIENT_COMMUNICATION_FAILED = 236,
            [System.Runtime.Serialization.EnumMember]
            CLIENT_SERVICE_NOT_RUNNING = 61,
            [System.Runtime.Serialization.EnumMember]
            REQUEST_ALREADY_IN_PROCESS = 57,
            [System.Runtime.Serialization.EnumMember]
            INVALID_DATA = 226,
            [System.Runtime.Serialization.EnumMember]
            SDK_NOT_INITIALIZED = 2,
            [System.Runtime.Serialization.EnumMember]
            SCAN_ABORTED_BY_USER = 3,
            [System.Runtime.Serialization.EnumMember]
            CLIENT_SERVICE_BUSY,
            [System.Runtime.Serialization.EnumMember]
            FIREWALL_CLIENT_NOT_REACHABLE
        }

        public enum eExtensionType
        {
            File,
            Exe,
            Rar
        }

        public enum eIgnoreListType
        {
            [AlternateValue("IDS_FILE")]
            [StringValue("IDS_FILE")]
            Files = 1,
            [StringValue("IDS_FOLDER")]
            [AlternateValue("IDS_FOLDER")]
            Folder = 2,
            /// <summary>
            /// ALL is 3, the bitwise OR of Files (1) and Folder (2).
            /// </summary>
            ALL = 3
        }

        public enum eInfectedItemStatus
        {
            Clean,
            Infected,
            Suspicious,
            Error,
            Finished
        }

        /// <summary>
        /// Values are sequential numbers written in hex, not separate bits: Initialize | Memory
        /// gives 3, which is FileSystem, so areas can't be combined with | without colliding.
        /// </summary>
        public enum eScanAreas
        {
            None = 0x00,
            Initialize = 0x01,
            [StringValue("IDS_SYSTEM_MEMORY")]
            Memory = 0x02,
            [StringValue("IDS_FILES_FOLDER_COOKIES_THREATS")]
            FileSystem = 0x03,
            [StringValue("IDS_STARTUP_THREATS")]
            StartUpItems = 0x04,
            OnAccess = 0x05,
            StartUpItemsSeprate = 0x06
        }

        /// <summary>
        /// Backed by byte, so values must fit 0 to 255; SingleFileScan carries no StringValue.
        /// </summary>
        public enum eScanCategory : byte
        {
            None = 0x00,
            [StringValue("IDS_SCANTYPE_TITLE2")]
            QuickScan = 0x01,
            [StringValue("IDS_SCANTYPE_TITLE3")]
            DeepScan = 0x02,
            [StringValue("IDS_SCANTYPE_TITLE4")]
            CustomScan = 0x03,
            SingleFileScan = 0x04,
            [StringValue("IDS_SCANTYPE_TITLE5")]
            ContextMenuScan = 0x05,
            [StringValue("IDS_SCANTYPE_TITLE6")]
            External_DeviceScan = 0x06
        }
        public enum eSubTypes
        {
            /// <summary>
            /// None is 0 and the three add-on members are 1 to 3, matching their declaration order.
            /// </summary>
            [AlternateValue("")]
            [StringValue("IDS_SUBCAT_CONTROL")]
            None,
            [AlternateValue("Q")]
            [StringValue("IDS_WEB_HEAD1")]
            Web_AddonIE = 0x01,
            [AlternateValue("R")]
            [StringValue("IDS_WEB_HEAD3")]
            Web_AddonFF = 0x02,
            [AlternateValue("S")]
            [StringValue("IDS_WEB_HEAD2")]
            Web_AddonGC = 0x03
        }
       
        public enum eUSBScanStatus
        {
            None,
            Start,
            Stop,
            Finished
        }

        /// <summary>Whether a file was accessed inside the window the scan compares against.</summary>
        public enum pr
        {
            OutSideDB,
            InsideDB
        }

        public enum eWebAssistantCommand
        {
            NONE,
            [StringValue("user-action")]
            USERACTION
        }

        /// <summary>
        /// UnKnown is 0, so an unset UpdateComponent field reads as UnKnown.
        /// </summary>
        public enum UpdateComponent : int
        {
            UnKnown = 0,
            Signature = 1,
            Engine = 2,
            Application = 3,
            DatabaseUpdate = 4,
            UptoDate = 5,
        }

        public enum ToggleState : byte
        {
            /// <summary>
            /// Enable is 0, so default(ToggleState) and any unset field mean Enable.
            /// </summary>
            Enable = 0,
            Disable = 1,
        }

        public enum DiscountLevel : int
        {
            /// <summary>
            /// Each underlying value equals the number in the member's name, and Unknown is 0, the
            /// default.
            /// </summary>
            [StringValue("")]
            Unknown = 0,
            [StringValue("")]
            Dis_25 = 25,
            [StringValue("ccode-50")]
            Dis_50 = 50,
            [StringValue("")]
            Dis_75 = 75,
            [StringValue("cpegtydnt")]
            Dis_80 = 80,
        }
    }
}
