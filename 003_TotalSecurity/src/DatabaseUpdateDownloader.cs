/*
 * Drives database updating in two ways. StartUpdateDownload runs avupdate.exe from the install
 * folder and turns each recognised output line into a status message for listeners and a final
 * UpdateStatus. DownloadUpdates fetches a list of database files into the temporary folder: the
 * complete database first, then the remaining files by ascending version, stopping at the first
 * failure. Listeners are held in one delegate that StartUpdateDownload, the output handler and an
 * aborting SetAborted invoke with no null check. The running updater is kept in a field so
 * SetAborted can kill it while StartUpdateDownload is blocked waiting for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;

using System.Data.SQLite;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Upgrader;
using TotalSecurityEngine.Updator;

public sealed partial class DatabaseUpdateDownloader
{
    // fields
    private bool _stopUpdate;

    private long _readBytes;

    /// <summary>
    /// Number of non-complete files started in the current DownloadUpdates run; reset to zero at
    /// its start.
    /// </summary>
    private int _totalComplete;

    private int _initComplete;

    /// <summary>
    /// Updater started by the latest StartUpdateDownload; SetAborted kills it.
    /// </summary>
    private Process process;

    /// <summary>
    /// Listener chain; every call that notifies needs at least one handler registered, since it is
    /// invoked directly.
    /// </summary>
    private StatusChangedHandler _statusChanged;

    // properties
    public string UpdateArguments = string.Empty;

    /// <summary>
    /// Set by SetAborted and cleared when StartUpdateDownload begins.
    /// </summary>
    public bool IsAborted;

    public DatabaseUpdateDownloader()
    {
        try
        {
            this._readBytes = 0;
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDownloadUpdate|cDownloadUpdate|", e);
        }
    }

    #region Events

    public void AddStatusListener(StatusChangedHandler handler)
    {
        this._statusChanged += handler;
    }

    public void RemoveStatusListener(StatusChangedHandler handler)
    {
        this._statusChanged -= handler;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Blocks until the updater exits. The result starts as UptoDate and changes only through lines
    /// mapped in OnOutputDataReceived, so an updater that prints nothing recognised reports
    /// UptoDate. Any exception, including no listener or a failed start, yields UnknownError.
    /// </summary>
    internal UpdateStatus StartUpdateDownload(bool isFullUpdate)
    {
        DownloadContext context = new DownloadContext();
        context.Owner = this;
        context.Status = UpdateStatus.UptoDate;

        try
        {
            DownloadMessageState state = new DownloadMessageState();
            state.Context = context;

            this._stopUpdate = false;
            this.IsAborted = false;

            // post message to start initialize scan
            state.Message = new OperationStatus();
            // Listeners get an Initialize message with code 0 before the updater is launched.
            state.Message.SetKind(cEnumsAll.InstallPhase.Initialize);
            state.Message.SetCode(0);

            this._statusChanged(state.Message);
            state.Message = null;

            this.process = new Process();
            this.process.StartInfo.FileName = Path.Combine(RegionCatalog.GetInstallPath(), "avupdate.exe");
            this.process.StartInfo.Arguments = this.UpdateArguments;
            this.process.StartInfo.UseShellExecute = false;
            this.process.StartInfo.RedirectStandardOutput = true;
            this.process.StartInfo.CreateNoWindow = true;
            this.process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Lines arrive on a thread-pool thread and update context.Status through the shared
            // state object.
            this.process.OutputDataReceived += new DataReceivedEventHandler(state.OnOutputDataReceived);
            this.process.Start();
            this.process.BeginOutputReadLine();
            // The parameterless wait also waits until the redirected output has been fully
            // delivered, so context.Status reflects the last mapped line when it is returned.
            this.process.WaitForExit();
            this.process.Close();
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDownloadUpdate|StartUpdateDownloading|", e);

            context.Status = UpdateStatus.UnknownError;
        }
        return context.Status;
    }

    /// <summary>
    /// Passing false only clears IsAborted. Passing true kills the tracked updater, ignoring errors
    /// such as it having already exited or been closed. It then kills every process named avupdate
    /// and reports UpdateAborted with code 100.
    /// </summary>
    internal void SetAborted(bool stopUpdate)
    {
        try
        {
            this.IsAborted = stopUpdate;

            if (this.IsAborted)
            {
                if (this.process != null)
                {
                    try
                    {
                        this.process.Kill();
                    }
                    catch { }
                }
                ScanUtils.KillProcessesByName("avupdate");

                OperationStatus ev = new OperationStatus();
                ev.SetKind(cEnumsAll.InstallPhase.UpdateAborted);
                ev.SetCode(100);
                this._statusChanged(ev);
                ev = null;
            }
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("cDownloadUpdate|ResumeUpdate|", e);
        }
    }

    #endregion

    #region Download Operation

    /// <summary>
    /// Removes a stale copy before a download. If the first delete fails, SQLite's connection pools
    /// are cleared, a garbage collection is forced to release handles, read-only is cleared, and
    /// the delete is tried once more. False means that retry also failed; the error is logged.
    /// </summary>
    private bool DeleteExistingDatabaseFile(string fileName)
    {
        bool status = true;
        try
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                    // the file may still be held open by a pooled connection
                    SQLiteConnection.ClearAllPools();
                    GC.Collect();

                    File.SetAttributes(fileName, FileAttributes.Normal);
                    File.Delete(fileName);
                }
            }
        }
        catch (Exception e)
        {
            status = false;

            RegionCatalog.Logger.LogError("cDownloadUpdate|DeleteExistingDatabaseFile|", e);
        }
        return status;
    }

    /// <summary>
    /// Replaces lstFiles with a new list holding the saved path of each file that downloaded
    /// successfully. Example: given a complete database plus v12 and v11, the order is complete,
    /// v11, v12. If v11 fails, the next pass breaks before v12, and lstFiles holds only the
    /// complete file. If the complete database fails, nothing else is tried.
    /// </summary>
    internal eDownloadStatus DownloadUpdates(List<cDBUpdate> lstDBUpdates, ref List<string> lstFiles)
    {
        eDownloadStatus status;

        PendingUpdateHolder holder;

        List<cDBUpdate> lstDbUpdate;

        holder = new PendingUpdateHolder();
        holder.PendingUpdate = null;
        lstDbUpdate = null;
        status = eDownloadStatus.Success;

        try
        {
            string fileName = "";

            this._totalComplete = 0;
            this._initComplete = 0;
            this._readBytes = 0;
            lstFiles = new List<string>();

            //Complete Database
            holder.PendingUpdate = (from DBContext in lstDBUpdates
                                    where DBContext.UpdateKind == UpdateType.CompleteDatabase
                                    select DBContext).FirstOrDefault();

            lstDbUpdate = lstDBUpdates;
            if (holder.PendingUpdate != null)
            {
                // Only the first CompleteDatabase entry is picked. It is filtered out here so it
                // is not fetched a second time; any further CompleteDatabase entries stay in the
                // list.
                lstDbUpdate = lstDBUpdates.Where(holder.IsNotPendingUpdate).ToList();
            }
            // Remaining entries are sorted by Version, lowest first.
            lstDbUpdate = (from DBContext in lstDbUpdate
                           orderby DBContext.Version
                           select DBContext).ToList();

            if (holder.PendingUpdate != null)
            {
                Directory.CreateDirectory(RegionCatalog.GetTempFolder());

                fileName = GetUpdateFilePath(holder.PendingUpdate.FileName);

                // Option for existing file
                this.DeleteExistingDatabaseFile(fileName);

                // Download File
                status = this.DowunloadingUpdates(holder.PendingUpdate);
                if (status == eDownloadStatus.Success)
                {
                    lstFiles.Add(fileName);
                }
            }

            if (status == eDownloadStatus.Success)
            {
                foreach (cDBUpdate item in lstDbUpdate)
                {
                    try
                    {
                        // Once a download fails, the next iteration reaches the break, so later
                        // files are skipped.
                        if (status == eDownloadStatus.Success)
                        {
                            fileName = GetUpdateFilePath(item.FileName);
                            this._totalComplete++;

                            this.DeleteExistingDatabaseFile(fileName);

                            status = this.DowunloadingUpdates(item);
                            if (status == eDownloadStatus.Success)
                            {
                                lstFiles.Add(fileName);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception for one item, such as a rejected file name, is logged and
                        // leaves status unchanged, so the loop goes on to the next item.
                        RegionCatalog.Logger.LogError("cDownloadUpdate|StartUpdateDownloading|", e);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Reached for failures outside the loop, such as a rejected complete-database file
            // name.
            status = eDownloadStatus.Failed;

            RegionCatalog.Logger.LogError("cDownloadUpdate|StartUpdateDownloading|", e);
        }
        finally
        {
            holder.PendingUpdate = null;
            lstDbUpdate = null;
        }
        return status;
    }

    /// <summary>
    /// Builds tempFolder\name and requires the normalised path to lie strictly inside the temporary
    /// folder, ignoring case. Example: "..\x.db" resolves to the folder's parent and an empty name
    /// resolves to the folder itself, so both throw InvalidDataException. The unnormalised path is
    /// what is returned.
    /// </summary>
    private static string GetUpdateFilePath(string name)
    {
        string tempDir = RegionCatalog.GetTempFolder();
        string filePath = string.Format("{0}\\{1}", tempDir, name);
        string basePath = Path.GetFullPath(string.Format("{0}\\", tempDir));
        string fullPath = Path.GetFullPath(filePath);
        if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length == basePath.Length)
            throw new InvalidDataException("Update file name is outside the temporary folder.");
        return filePath;
    }

    /// <summary>
    /// Copies size, expected MD5 hash, URL and the checked save path into a download request and
    /// returns the downloader's status; an exception is logged and gives Failed.
    /// </summary>
    private eDownloadStatus DowunloadingUpdates(cDBUpdate updates)
    {
        cUpgrade updates_2;
        eDownloadStatus _status = eDownloadStatus.Success;
        FileDownloader downloader = null;
        updates_2 = null;

        try
        {
            downloader = new FileDownloader();

            updates_2 = new cUpgrade();
            updates_2.FileLength = updates.Size;
            updates_2.IsMandtory = false;
            updates_2.LocalSavePath = GetUpdateFilePath(updates.FileName);
            updates_2.Md5Hash = updates.Hash;
            updates_2.UpgradeUrl = updates.DownloadUrl;

            _status = downloader.DownloadResumableFile2(updates_2, true, true);

            return _status;
        }
        catch (Exception e)
        {
            _status = eDownloadStatus.Failed;

            RegionCatalog.Logger.LogError("cDownloadUpdate|DowunloadingUpdates|", e);

            return _status;
        }
        finally
        {
            updates_2 = null;
            downloader = null;
        }
    }
    #endregion

    /// <summary>
    /// Result shared between StartUpdateDownload and the output handler; Owner gives the handler
    /// access to the listeners.
    /// </summary>
    private sealed class DownloadContext
    {
        public UpdateStatus Status;

        public DatabaseUpdateDownloader Owner;
    }

    private sealed partial class DownloadMessageState
    {
        public DownloadContext Context;

        public OperationStatus Message;

        /// <summary>
        /// Reads one line of the updater's output, "phase [code]" (a cEnumsAll.InstallPhase name
        /// and a percentage), reports it, and keeps the run's result. Other lines are skipped.
        /// </summary>
        public void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // The first space-separated word must exactly match an InstallPhase name, case
            // included. For example, "StartDownloading 45" gives kind StartDownloading, code 45
            // and status DBAvailable. The null line at end of stream becomes an empty word and is
            // skipped.
            string[] parts = (e.Data ?? string.Empty).Trim().Split(' ');
            if (!Enum.IsDefined(typeof(cEnumsAll.InstallPhase), parts[0]))
            {
                return;
            }
            int code;
            this.Message = new OperationStatus();
            this.Message.SetKind((cEnumsAll.InstallPhase)Enum.Parse(typeof(cEnumsAll.InstallPhase), parts[0]));
            // A missing or non-numeric second word gives code 0.
            this.Message.SetCode(parts.Length > 1 && int.TryParse(parts[1], out code) ? code : 0);
            // Phases not listed leave Status as it was but are still sent to listeners.
            switch (this.Message.GetKind())
            {
                case cEnumsAll.InstallPhase.NoUpdateAvailable:
                    this.Context.Status = UpdateStatus.UptoDate;
                    break;
                case cEnumsAll.InstallPhase.StartDownloading:
                    this.Context.Status = UpdateStatus.DBAvailable;
                    break;
                case cEnumsAll.InstallPhase.ConnectionError:
                    this.Context.Status = UpdateStatus.ConnectionError;
                    break;
                case cEnumsAll.InstallPhase.UpdateAborted:
                case cEnumsAll.InstallPhase.Error:
                    this.Context.Status = UpdateStatus.UnknownError;
                    break;
            }
            this.Context.Owner._statusChanged(this.Message);
        }
    }

    private sealed partial class PendingUpdateHolder
    {
        /// <summary>
        /// Complete-database entry picked by DownloadUpdates, held here so IsNotPendingUpdate can
        /// be passed to Where as a method group.
        /// </summary>
        public cDBUpdate PendingUpdate;

        public bool IsNotPendingUpdate(cDBUpdate update)
        {
            return update != this.PendingUpdate;
        }
    }

    public delegate void StatusChangedHandler(OperationStatus status);
}
