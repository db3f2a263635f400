/*
 * Groups the engine's enums as nested types of one container class. Members may carry
 * LabelAttribute, LabelAttribute2, sf or EnumMember, each attaching a string or a serialization
 * marker that can be read by reflection. Numeric values are explicit and in several enums not
 * sequential, so stored or transmitted numbers must be matched to the values written here, not to
 * member order.
 */
using global::System;
using global::System.Runtime.Serialization;

namespace TotalSecurityEngine.Base
{
  public sealed class cEnums
  {
    public cEnums()
    {
    }

    /// <summary>
    /// Starts at 1, so default(PurchaseFeature), which is 0, is not a named member.
    /// </summary>
    public enum PurchaseFeature : int
    {
      ProcessDetails = 1,
      AllowDisAllowConnection = 2,
      Settings = 3,
      FirewallLog = 4,
    }

    public enum FirewallEventKind : int
    {
      ALL = 0,
      ALLOW_CONNECTION = 1,
      BLOCK_APP = 2,
      APP_ATTACHED = 3,
      FIREWALL_ON_STATUS = 4,
      FIREWALL_OFF_STATUS = 5,
      DISALLOW_CONNECTION = 6,
    }

    /// <summary>
    /// Three members share the value 10, so they compare equal, and converting 10 back to a name
    /// can return any of them. The four values total 100.
    /// </summary>
    public enum ScanStage : int
    {
      InitializeEngine = 10,
      RunningProcess = 10,
      StartUpItems = 10,
      Files = 70,
    }

    public enum UpdateComponent : int
    {
      UnKnown = 0,
      Signature = 1,
      Engine = 2,
      Application = 3,
      DatabaseUpdate = 4,
      UptoDate = 5,
    }

    public enum WebsiteFlag : int
    {
      [LabelAttribute2("BITG_ThisWebsite_unlock")]
      WEBSITEON = 0,
    }

    public enum eActionToPerform : int
    {
      NoActionTaken = 0,
      Skipped = 1,
      /// <summary>
      /// One member may carry several attribute types, and each is read separately.
      /// </summary>
      [LabelAttribute("Move to quaranine")]
      Cleaned = 2,
      [sf("IDS_QUARANTINE")]
      Quarantine = 3,
      CleanFailed = 4,
      QuarantineFailed = 5,
      Ignored = 6,
      [LabelAttribute("Exclusion")]
      [sf("IDS_ITEM_EXCLUDED")]
      Exclude = 7,
    }

    public enum eCustomDBType : int
    {
      [LabelAttribute2("Url")]
      URL = 0,
      [LabelAttribute2("Application")]
      Application = 1,
      [LabelAttribute2("WhitelistDS")]
      WhiteListDS = 2,
      [LabelAttribute2("SSL")]
      SSL = 3,
      [LabelAttribute2("SSLEXE")]
      SSLEXE = 4,
      DatabaseDetail = 5,
    }

    public enum eErrorCodes : int
    {
      /// <summary>
      /// EnumMember marks each value for DataContract serialization. Casting an int not listed here
      /// gives a value for which Enum.IsDefined is false.
      /// </summary>
      [EnumMember]
      NONE = 0,
      [EnumMember]
      SUCCESS = 200,
      [EnumMember]
      FAILED = 55,
      [EnumMember]
      CLIENT_COMMUNICATION_FAILED = 236,
      [EnumMember]
      CLIENT_SERVICE_NOT_RUNNING = 61,
      [EnumMember]
      REQUEST_ALREADY_IN_PROCESS = 57,
      [EnumMember]
      INVALID_DATA = 226,
      [EnumMember]
      SDK_NOT_INITIALIZED = 2,
      [EnumMember]
      SCAN_ABORTED_BY_USER = 3,
    }

    public enum eExtensionType : int
    {
      File = 0,
      Exe = 1,
      Rar = 2,
    }

    public enum eIgnoreListType : int
    {
      /// <summary>
      /// Both label attributes carry the same key on these members.
      /// </summary>
      [LabelAttribute2("IDS_FILE")]
      [LabelAttribute("IDS_FILE")]
      Files = 1,
      [LabelAttribute2("IDS_FOLDER")]
      [LabelAttribute("IDS_FOLDER")]
      Folder = 2,
      /// <summary>
      /// 3 equals Files | Folder (1 | 2).
      /// </summary>
      ALL = 3,
    }

    public enum eInfectedItemStatus : int
    {
      Clean = 0,
      Infected = 1,
      Suspicious = 2,
      Error = 3,
      Finished = 4,
    }

    public enum eScanAreas : int
    {
      None = 0,
      Initialize = 1,
      [LabelAttribute2("IDS_SYSTEM_MEMORY")]
      Memory = 2,
      [LabelAttribute2("IDS_FILES_FOLDER_COOKIES_THREATS")]
      FileSystem = 3,
      [LabelAttribute2("IDS_STARTUP_THREATS")]
      StartUpItems = 4,
      OnAccess = 5,
      StartUpItemsSeprate = 6,
    }

    /// <summary>
    /// Byte-backed, so stored values fit in 0–255.
    /// </summary>
    public enum eScanCategory : byte
    {
      None = 0,
      [LabelAttribute2("IDS_SCANTYPE_TITLE2")]
      QuickScan = 1,
      [LabelAttribute2("IDS_SCANTYPE_TITLE3")]
      DeepScan = 2,
      [LabelAttribute2("IDS_SCANTYPE_TITLE4")]
      CustomScan = 3,
      SingleFileScan = 4,
      [LabelAttribute2("IDS_SCANTYPE_TITLE5")]
      ContextMenuScan = 5,
      [LabelAttribute2("IDS_SCANTYPE_TITLE6")]
      External_DeviceScan = 6,
    }

    public enum eSubTypes : int
    {
      [LabelAttribute("")]
      [LabelAttribute2("IDS_SUBCAT_CONTROL")]
      None = 0,
      [LabelAttribute2("IDS_WEB_HEAD1")]
      [LabelAttribute("Q")]
      Web_AddonIE = 1,
      [LabelAttribute("R")]
      [LabelAttribute2("IDS_WEB_HEAD3")]
      Web_AddonFF = 2,
      [LabelAttribute2("IDS_WEB_HEAD2")]
      [LabelAttribute("S")]
      Web_AddonGC = 3,
    }

    public enum eUSBScanStatus : int
    {
      None = 0,
      Start = 1,
      Stop = 2,
      Finished = 3,
    }

    public enum eWebAssistantCommand : int
    {
      NONE = 0,
      [LabelAttribute2("user-action")]
      USERACTION = 1,
    }

    public enum ToggleState : byte
    {
      /// <summary>
      /// Enable is 0, so an unassigned ToggleState reads as Enable.
      /// </summary>
      Enable = 0,
      Disable = 1,
    }

    /// <summary>
    /// Each discount member's value equals the number in its name, so casting to int gives that
    /// number directly. Unknown, 0, is the default.
    /// </summary>
    public enum DiscountLevel : int
    {
      [LabelAttribute2("")]
      Unknown = 0,
      [LabelAttribute2("")]
      Dis_25 = 25,
      [LabelAttribute2("ccode-50")]
      Dis_50 = 50,
      [LabelAttribute2("")]
      Dis_75 = 75,
      [LabelAttribute2("cpegtydnt")]
      Dis_80 = 80,
    }
  }
}
