/*
 * Checks whether a database update is available and, when it is, downloads and installs it.
 * CheckCustomDb drives the whole sequence: it stops early without internet, asks
 * GetDatabaseVersion for the status and the list of files to fetch, hands that list to
 * DatabaseUpdateDownloader, and passes the extracted files to DownLoad_Completed. That handler
 * installs the complete-database file into the application base path and other files into the
 * add-on folder. It then calls UpdateDownloadStatus to notify the service. Errors at every level
 * are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Updator;
using TotalSecurityEngine.Upgrader;

// The tests drive the database update through the internal members below.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TotalSecurity.Tests")]

public sealed class CustomDbDownloader
{
    private UpgradeManager _UpgradeManager;
    /// <summary>
    /// Created anew by each CheckCustomDb call that has files to download; it stays null until
    /// then.
    /// </summary>
    internal DatabaseUpdateDownloader Upgrader;
    private cEnumsAll.InstallPhase _InstallPhase;
    private InstallUpdate _InstallUpdate = new InstallUpdate();

    public CustomDbDownloader()
    {
        try
        {
            this._UpgradeManager = new UpgradeManager();
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("cCustomDBDownloader|cCustomDBDownloader|", exception);
        }
    }

    /// <summary>
    /// Maps the updater's status onto this class's enum: UpdateAvailable and OnlyEngineUpdate both
    /// become DatabaseUpdate, and NoUpdateAvailable becomes UptoDate. Any other status, or an
    /// exception, leaves UnKnown. The list of files to download comes back through the ref
    /// parameter.
    /// </summary>
    private cEnums.UpdateComponent GetDatabaseVersion(ref List<cDBUpdate> ListOfDownloadDB)
    {
        cEnums.UpdateComponent uPTODATE = cEnums.UpdateComponent.UnKnown;
        DatabaseUpdater updator = null;
        try
        {
            // Set before the updater is created, so the ref argument holds a fresh list even if
            // construction or ComputeUpdateStatus throws.
            ListOfDownloadDB = new List<cDBUpdate>();
            updator = new DatabaseUpdater();
            switch (updator.ComputeUpdateStatus(ref ListOfDownloadDB, null))
            {
                case UpdateStatus3.UpdateAvailable:
                case UpdateStatus3.OnlyEngineUpdate:
                    uPTODATE = cEnums.UpdateComponent.DatabaseUpdate;
                    break;

                case UpdateStatus3.NoUpdateAvailable:
                    uPTODATE = cEnums.UpdateComponent.UptoDate;
                    break;
            }
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("cCustomDBDownloader|GetDatabaseVersion|", exception);
        }
        finally
        {
            updator = null;
        }
        return uPTODATE;
    }

    /// <summary>
    /// Returns the update status, not the install result: download or install failures are only
    /// logged. It returns UnKnown when offline or when an exception occurs before the status is
    /// known.
    /// </summary>
    internal cEnums.UpdateComponent CheckCustomDb()
    {
        cEnums.UpdateComponent uPTODATE = cEnums.UpdateComponent.UnKnown;
        List<cDBUpdate> ListOfDownloadDB = null;
        List<string> ExtractedFiles = null;
        try
        {
            this._UpgradeManager = new UpgradeManager();
            if (!SizeFormatter.IsInternetAvailable())
            {
                return uPTODATE;
            }
            uPTODATE = this.GetDatabaseVersion(ref ListOfDownloadDB);
            // Downloads only when an update was reported and the list actually holds entries.
            if (((uPTODATE == cEnums.UpdateComponent.DatabaseUpdate) && (ListOfDownloadDB != null)) && (ListOfDownloadDB.Count<cDBUpdate>() > 0))
            {
                this.Upgrader = new DatabaseUpdateDownloader();
                eDownloadStatus dsc = this.Upgrader.DownloadUpdates(ListOfDownloadDB, ref ExtractedFiles);
                // DownLoad_Completed runs only when extraction produced at least one file, so a
                // download that yields no files never reaches UpdateDownloadStatus from here.
                if ((ExtractedFiles != null) && (ExtractedFiles.Count<string>() > 0))
                {
                    this.DownLoad_Completed(null, dsc, ExtractedFiles);
                }
            }
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("cCustomDBDownloader|CheckCustomeDB|", exception);
        }
        return uPTODATE;
    }

    /// <summary>
    /// Dispatches on the download status: Success installs the files, while Failed, PartialDownload
    /// and DownloadAborted only notify the service. Any other status does nothing.
    /// </summary>
    private void DownLoad_Completed(cUpgrade upgrade, eDownloadStatus DownloadStatus, List<string> Items)
    {
        try
        {
            switch (DownloadStatus)
            {
                case eDownloadStatus.Success:
                    try
                    {
                        List<string> list = new List<string>();
                        bool flag = true;
                        this._InstallPhase = cEnumsAll.InstallPhase.StartInstalling;
                        foreach (string str in Items)
                        {
                            try
                            {
                                // An item counts as the complete database when its lowercased name
                                // without extension contains the lowercased tag name of
                                // CompleteDatabase. Matching is by substring, so a longer name
                                // that includes the tag also matches.
                                if (Path.GetFileNameWithoutExtension(str).ToLower().Contains(Path.GetFileNameWithoutExtension(EnumHelper.GetText<cemkvsys.TagAttribute>(cEnumsAll.UpdateDatabaseKind.CompleteDatabase)).ToLower()))
                                {
                                    // Pooled SQLite connections are cleared and a collection is
                                    // forced before the complete database is extracted into the
                                    // base path, so no idle pooled connection still holds the
                                    // database file.
                                    SQLiteConnection.ClearAllPools();
                                    GC.Collect();
                                    flag = DbInstaller.ExtractAndCleanVirusSigFile(str, AppHost.GetAppBasePath(), EnumHelper.GetText<cemkvsys.TagAttribute>(cEnumsAll.UpdateDatabaseKind.CompleteDatabase));
                                    if (!flag)
                                    {
                                        // A false result stops processing the remaining items, but
                                        // UpdateDownloadStatus still runs after the loop.
                                        break;
                                    }
                                }
                                else
                                {
                                    string str3 = string.Format(@"{0}\{1}", AppHost.GetAddonFolder(), Path.GetFileNameWithoutExtension(str) + ".db");
                                    // Other items are extracted into the add-on folder with an
                                    // empty third argument, unlike the complete database, which
                                    // passes the tag name.
                                    flag = DbInstaller.ExtractAndCleanVirusSigFile(str, AppHost.GetAddonFolder(), string.Empty);
                                    if (!flag)
                                    {
                                        break;
                                    }
                                    list.Add(str3);
                                }
                            }
                            catch (Exception exception3)
                            {
                                // An exception for one item is logged and the loop moves on to the
                                // next item, unlike a false result, which ends the loop.
                                RegionCatalog.Logger.LogError("UpdatorViewModel|oDownloadAndInstallUpdate_DownloadCompleted|", exception3);
                            }
                        }
                        this.UpdateDownloadStatus();
                    }
                    catch (Exception exception)
                    {
                        RegionCatalog.Logger.LogError("UpdatorViewModel|oDownloadAndInstallUpdate_DownloadCompleted| inner|", exception);
                    }
                    break;

                case eDownloadStatus.Failed:
                case eDownloadStatus.PartialDownload:
                case eDownloadStatus.DownloadAborted:
                    this.UpdateDownloadStatus();
                    break;
            }
        }
        catch (Exception exception2)
        {
            RegionCatalog.Logger.LogError("UpdatorViewModel|oDownloadAndInstallUpdate_DownloadCompleted|", exception2);
        }
    }

    private void UpdateDownloadStatus()
    {
        try
        {
            AppHost.NotifyStatusToService();
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogError("UpdaterDialogViewModel|bgUpdator_RunWorkerCompleted|", exception);
        }
    }
}
