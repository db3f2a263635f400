using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TotalSecurityEngine.Upgrader;

/// <summary>
/// The program upgrade (updater screen, upgrade window). The upgrade list (cUpgradeDetails) is
/// downloaded from the service under the registry value "serviceurl" (the list's own address is
/// not in the sources); each listed package newer than this version is downloaded and MD5-checked
/// by FileDownloader, whose completion event lets the screen call InstallUpdate. It also reads
/// the action center's offers (GetActionCenterDetails; CustomDbDownloader creates one too).
/// </summary>
public sealed class UpgradeManager
{
    /// <summary>The offer whose setup the action center downloaded last (read by PopupDownload).</summary>
    public static TotalSecurity.Views.ActDisplayModel SelectedOffer;

    public delegate void UpgradeStatusHandler();

    public delegate void DisplayUIHandler(bool isComplete);

    public delegate void DownloadInitiatedHandler(cUpgrade upgrade);

    public delegate void TotalProgressHandler(ScanStatistics statistics);

    public delegate void DownloadProgressHandler(int percent);

    private UpgradeStatusHandler installStarted;

    private DisplayUIHandler installCompleted;

    private DownloadInitiatedHandler downloadInitiated;

    private TotalProgressHandler totalProgress;

    private DownloadProgressHandler downloadProgress;

    /// <summary>The phone numbers of the last upgrade list (PHCONFIG).</summary>
    private cPhoneConfig phoneConfig;

    private bool aborted;

    public FileDownloader FileDownloader = new FileDownloader();

    /// <summary>The application upgrades found by the last CheckForUpdates.</summary>
    public List<cUpgrade> Updates = new List<cUpgrade>();

    public void AddHandler(FileDownloader.UpgradeStartedHandler handler)
    {
        this.FileDownloader.AddUpgradeStartedHandler(handler);
    }

    public void AddHandler(FileDownloader.ProgressHandler handler)
    {
        this.FileDownloader.AddProgressHandler(handler);
    }

    public void AddHandler(FileDownloader.DownloadStatusHandler handler)
    {
        this.FileDownloader.AddStatusChangedHandler(handler);
    }

    public void AddHandler(UpgradeStatusHandler handler)
    {
        this.installStarted += handler;
    }

    public void AddHandler(DisplayUIHandler handler)
    {
        this.installCompleted += handler;
    }

    public void AddHandler(DownloadInitiatedHandler handler)
    {
        this.downloadInitiated += handler;
    }

    public void AddHandler(TotalProgressHandler handler)
    {
        this.totalProgress += handler;
    }

    public void AddHandler(DownloadProgressHandler handler)
    {
        this.downloadProgress += handler;
    }

    /// <summary>
    /// The support phone number the last upgrade list gave (its default phone); fromServer tells
    /// whether it gave one.
    /// </summary>
    public string GetSupportPhoneNumber(out bool fromServer)
    {
        string phone = this.phoneConfig == null ? null : this.phoneConfig.DefaultPhone;
        fromServer = !string.IsNullOrEmpty(phone);
        return phone;
    }

    public bool IsAborted()
    {
        return this.aborted;
    }

    /// <summary>Also stops a running download (FileDownloader's running flag ends its read loop).</summary>
    public void SetAborted(bool value)
    {
        this.aborted = value;
        this.FileDownloader.SetIsRunning(value);
    }

    public void SetPaused(bool value)
    {
        this.FileDownloader.SetIsPaused(value);
    }

    /// <summary>
    /// AppAvailable when the list holds an application upgrade of a higher version than this one
    /// (kept in Updates). The callers always pass (false, true); what the flags choose is not in
    /// the sources, so they are not read.
    /// </summary>
    public UpdateStatus CheckForUpdates(bool silent, bool includeApplication)
    {
        cUpgradeDetails details = null;
        string page;
        string path = RegionCatalog.GetDataFolder() + "\\Upgrade.xml";
        try
        {
            if (!this.FileDownloader.TryDownloadPage(RegionCatalog.GetServiceUrl() + "upgrade", out page) || string.IsNullOrEmpty(page))
            {
                return UpdateStatus.ConnectionError;
            }
            RegionCatalog.Logger.WriteToFile(page, path, false);
            if (!RegionCatalog.Serializer.TryLoadObjectFromXml<cUpgradeDetails>(ref details, path) || details.LsUpdates == null)
            {
                return UpdateStatus.UnknownError;
            }
            this.phoneConfig = details.PhoneConfig;
            Version current = new Version(RegionCatalog.GetProductVersion());
            this.Updates = details.LsUpdates.Where(u => (u.UpdateType == eUpgradeType.ApplicationUpdate || u.UpdateType == eUpgradeType.AppMandatoryUpdate || u.UpdateType == eUpgradeType.AppOpenInUrl) && new Version(u.UpdateVersion) > current).ToList();
            return this.Updates.Count > 0 ? UpdateStatus.AppAvailable : UpdateStatus.UptoDate;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("UpgradeManager|CheckForUpdates|", ex);
            return UpdateStatus.UnknownError;
        }
    }

    /// <summary>
    /// Downloads each upgrade into the temp folder; stops at the first that is not Success
    /// (PartialDownload when its MD5 does not match) and returns that status.
    /// </summary>
    public eDownloadStatus DownloadUpdates(bool forceUpgrade)
    {
        eDownloadStatus status = eDownloadStatus.NotStarted;
        foreach (cUpgrade update in this.Updates)
        {
            if (this.aborted)
            {
                return eDownloadStatus.DownloadAborted;
            }
            update.LocalSavePath = Path.Combine(RegionCatalog.GetTempFolder(), Path.GetFileName(new Uri(update.UpgradeUrl).LocalPath));
            if (this.downloadInitiated != null)
            {
                this.downloadInitiated(update);
            }
            status = this.FileDownloader.DownloadResumableFile2(update, true, true);
            if (status != eDownloadStatus.Success)
            {
                break;
            }
        }
        return status;
    }

    /// <summary>Runs the downloaded setup with its parameters and waits for it.</summary>
    public void InstallUpdate(cUpgrade update)
    {
        if (this.installStarted != null)
        {
            this.installStarted();
        }
        int exitCode = RegionCatalog.Helper.RunProcess(update.LocalSavePath, update.ExeParams, true, false, true);
        if (this.installCompleted != null)
        {
            this.installCompleted(exitCode == 0);
        }
    }

    /// <summary>
    /// The action center's offered products (ACTDetails), downloaded from the service under the
    /// registry value "serviceurl" (the list's own address is not in the sources) and kept in the
    /// data folder; null when none can be had.
    /// </summary>
    public cActCenterDetails GetActionCenterDetails()
    {
        cActCenterDetails details = null;
        string page;
        string path = RegionCatalog.GetDataFolder() + "\\ActCenter.xml";
        try
        {
            if (new FileDownloader().TryDownloadPage(RegionCatalog.GetServiceUrl() + "actcenter", out page) && !string.IsNullOrEmpty(page))
            {
                RegionCatalog.Logger.WriteToFile(page, path, false);
                RegionCatalog.Serializer.TryLoadObjectFromXml<cActCenterDetails>(ref details, path);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("UpgradeManager|GetActionCenterDetails|", ex);
        }
        return details;
    }

    public void OpenUpdateUrl()
    {
        System.Diagnostics.Process.Start(this.Updates.First().UpgradeUrl);
    }
}
