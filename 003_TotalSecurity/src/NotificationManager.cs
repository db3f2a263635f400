using TotalSecurityEngine.Base;
using TotalSecurityEngine.Upgrader;

/// <summary>
/// The tray notifiers and online offers (LegalDocuments.Notifications). Which window each kind
/// showed is not in the sources: a notice is logged and not shown, so ShowNotification answers
/// NotifyResult.None (nothing chosen). Tracking pixels send nothing, as the telemetry stand-in.
/// </summary>
public sealed class NotificationManager
{
    public enum NotifierKind
    {
        StartupToaster2,
        TrayNotifierSubExpired,
        TrayNotifierDayRemaining,
        TrayNotifierSTPostReg,
        TrayNotiferDis,
        FreeTrailNotActivated,
        TrayNotifierSTPostCardDetails,
        TrayAccountNotActivate,
        TrayNotiferDisInfection,
        activationreminder,
        DaysRemaning,
        USBDetectedTask,
        Uninstall,
        UninstallNoPhone,
    }

    public enum PixelKind
    {
        AcceptPixel,
        OpenInBrowser,
    }

    public NotifyResult ShowNotification(NotifierKind kind, cEnums.DiscountLevel discount = cEnums.DiscountLevel.Unknown, object data = null, object owner = null)
    {
        RegionCatalog.Logger.LogInfo("NotificationManager|ShowNotification|{0} not shown", new object[] { kind });
        return NotifyResult.None;
    }

    public void ShowStartupNotifier(bool minimized)
    {
        RegionCatalog.Logger.LogInfo("NotificationManager|ShowStartupNotifier|not shown", new object[0]);
    }

    public void ShowOnlineNotification(Notifier offer, NotifiyShown shown)
    {
        RegionCatalog.Logger.LogInfo("NotificationManager|ShowOnlineNotification|{0} not shown", new object[] { offer.UpgradeName });
    }

    public void TrackPixel(Notifier offer, NotifiyShown shown, PixelKind kind)
    {
    }

    public void DownloadNotifier(Notifier offer, bool accepted, bool install)
    {
        RegionCatalog.Logger.LogInfo("NotificationManager|DownloadNotifier|{0} not downloaded", new object[] { offer.UpgradeName });
    }
}
