/// <summary>
/// Windows and pages of the user interface
/// </summary>
public enum WindowView : int
{
    /// <summary>
    /// The numbers identify views and may be stored or compared as ints, so append new views rather
    /// than renumber.
    /// </summary>
    Unknown = 0,
    TrialNag = 1,
    CloseNag = 2,
    Settings = 3,
    AboutUs = 4,
    ActivateNow = 5,
    ViewIssuess = 6,
    Finish = 7,
    StartupManager = 8,
    ScanResult = 9,
    CheckForUpdate = 10,
    ScanType = 11,
    Scan = 12,
    MainWindow = 13,
    CleanNag = 14,
    TrialFinish = 15,
    TechnicalSuport = 16,
    History = 17,
    AppUpdater = 18,
    AfterCleanNag = 19,
    Identity = 20,
    WebProtection = 21,
    ActionCenter = 22,
    FalsePositive = 23,
    InAppPurchaseNag = 24,
    RestoreConfirm = 25,
    FinishWithPlan = 26,
    PurchaseNag = 27,
    FAQs = 28,
    Account = 29,
    FreeTrailInAPP = 30,
    NetworkConnection = 31,
    AllowDisaConnection = 32,
    FirewallLog = 33,
    FirewallSettings = 34,
    FirAppliSetting = 35,
    USBDetail = 36,
    UpgradePlan = 37,
    InitialUpdate = 38,
}

public enum ResultKind : int
{
    Unknown = 0,
}

/// <summary>
/// A ColorTheme of 0 (the default) means OfficeBlack, not "none".
/// </summary>
public enum ColorTheme : int
{
    OfficeBlack = 0,
    OfficeBlue = 1,
    OfficeSilver = 2,
    AeroNormal = 3,
    Classic = 4,
    LunaHomestead = 5,
    LunaNormal = 6,
    LunaMetallic = 7,
    Royale = 8,
    Zune = 9,
}

public enum UpdateStatus : int
{
    /// <summary>
    /// None = 0 is what an unset UpdateStatus holds.
    /// </summary>
    None = 0,
    AppAvailable = 1,
    OfferNotificationAvailable = 2,
    DBAvailable = 3,
    UptoDate = 4,
    ConnectionError = 5,
    UnknownError = 6,
}

public enum ActivationCommand : int
{
    /// <summary>
    /// An unset ActivationCommand of 0 means GetActivationStatus2, so a default value still runs a
    /// command.
    /// </summary>
    GetActivationStatus2 = 0,
    GetActivationStatus = 1,
    InstallKey = 2,
    InstallKey2 = 3,
    ExpireKey = 4,
    updateactivation = 5,
    UserActivateSync = 6,
}

public enum ConnectionResult : int
{
    /// <summary>
    /// Numbering starts at 1, so default(ConnectionResult) is 0, which is not a defined member and
    /// fails Enum.IsDefined.
    /// </summary>
    Success = 1,
    Error = 2,
    NoInternet = 3,
}

/// <summary>
/// The answer a message dialog returns; None is what a dialog that failed to show gives.
/// </summary>
public enum DialogResult : int
{
    None = 0,
    OK = 1,
    Cancel = 2,
    Yes = 3,
    No = 4,
}

/// <summary>
/// The buttons a message dialog shows.
/// </summary>
public enum MessageButtons : int
{
    OK = 0,
    YesNo = 1,
    UpdatedPassword = 2,
}

/// <summary>
/// What the user chose in a dialog or nag window (DialogNotifier.ShowAppDialog).
/// </summary>
public enum NotifyResult : int
{
    None = 0,
    Yes = 1,
    Cancel = 2,
    Close = 3,
    Retry = 4,
    Register = 5,
    ActivateNow = 6,
    OkInformation = 7,
}
