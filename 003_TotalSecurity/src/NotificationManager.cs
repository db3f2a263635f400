using TotalSecurityEngine.Base;
using TotalSecurityEngine.Upgrader;

/// <summary>
/// The tray notifiers and online offers (LegalDocuments.Notifications). The kinds with a tray
/// window of their name open it; which window the others showed is not in the sources, so they
/// are logged and not shown. ShowNotification answers NotifyResult.None (nothing chosen).
/// Tracking pixels send nothing, as the telemetry stand-in.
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

    /// <summary>The USB pop-up's view model, made for the last drive detected.</summary>
    public TotalSecurity.Views.UsbDetectionViewModel UsbDetection;

    public NotifyResult ShowNotification(NotifierKind kind, cEnums.DiscountLevel discount = cEnums.DiscountLevel.Unknown, object data = null, object owner = null)
    {
        // The tray windows named after their kind slide in at the screen's corner; the others are logged.
        DispatcherHelper.Invoke(System.Windows.Application.Current.Dispatcher, delegate
        {
            System.Windows.Window window;
            switch (kind)
            {
                case NotifierKind.USBDetectedTask:
                    // The USB pop-up window is not in the sources: only its view model is made (on
                    // the UI thread, as it reads the main window's view model).
                    this.UsbDetection = new TotalSecurity.Views.UsbDetectionViewModel { Tag = (TotalSecurity.Views.UsbDeviceInfo)data };
                    return;
                case NotifierKind.TrayNotifierSTPostReg: window = new TotalSecurity.Views.TrayPostRegWindow(); break;
                case NotifierKind.TrayNotifierSTPostCardDetails: window = new TotalSecurity.Views.TrayPostCardDetailsWindow(); break;
                case NotifierKind.FreeTrailNotActivated: window = new TotalSecurity.Views.TrayFreeTrialActivateWindow(); break;
                case NotifierKind.TrayNotifierDayRemaining: window = new TotalSecurity.Views.DaysNotifierWindow(); break;
                case NotifierKind.DaysRemaning: window = new TotalSecurity.Views.DaysRemainingWindow(); break;
                case NotifierKind.TrayNotiferDisInfection: window = new TotalSecurity.Views.DiscountNotifierWindow(discount); break;
                default:
                    RegionCatalog.Logger.LogInfo("NotificationManager|ShowNotification|{0} not shown", new object[] { kind });
                    return;
            }
            window.Show();
        });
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
