/*
 * Fetches text pages and resumable upgrade files over HTTP, using proxy settings from
 * RegionCatalog.Settings and logging failures through RegionCatalog.Logger. DownloadResumableFile2
 * carries the main flow. It raises the started event and checks any partial file already on disk.
 * It then asks the server for the remaining byte range and appends chunks while raising progress
 * events. Finally it checks the MD5 hash and raises the status event from its finally block.
 * Callers steer a running download from another thread through SetIsPaused and SetIsRunning, which
 * the read loop polls after each chunk; handlers attach only through the Add/Remove methods, since
 * the events are private.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Threading;
using System.Xml.Serialization;
using System.Windows;
using TotalSecurityEngine.Upgrader;

public sealed class FileDownloader
{
    // Fields
    private bool _isRunning;
    /// <summary>
    /// While true, the download loop sleeps in 250 ms steps and reads nothing more until it turns
    /// false again.
    /// </summary>
    private bool _isPaused;

    // Events
    private event DownloadStatusHandler UpgradeStatus;

    /// <summary>
    /// Despite its name, this carries UpgradeStartedHandler: it is raised at the start of
    /// DownloadResumableFile2, and only when EnableEvents is true.
    /// </summary>
    private event UpgradeStartedHandler FileDownloadStatus;

    /// <summary>
    /// Receives (total bytes, bytes downloaded) pairs; what the two numbers cover depends on
    /// whether the download resumed, as traced in DownloadResumableFile2.
    /// </summary>
    private event ProgressHandler FileDownloadProgress;

    // Methods
    public void AddUpgradeStartedHandler(UpgradeStartedHandler handler)
    {
        this.FileDownloadStatus += handler;
    }

    public void RemoveUpgradeStartedHandler(UpgradeStartedHandler handler)
    {
        this.FileDownloadStatus -= handler;
    }

    public void AddProgressHandler(ProgressHandler handler)
    {
        this.FileDownloadProgress += handler;
    }

    public void RemoveProgressHandler(ProgressHandler handler)
    {
        this.FileDownloadProgress -= handler;
    }

    public void AddStatusChangedHandler(DownloadStatusHandler handler)
    {
        this.UpgradeStatus += handler;
    }

    public void RemoveStatusChangedHandler(DownloadStatusHandler handler)
    {
        this.UpgradeStatus -= handler;
    }

    public bool GetIsRunning()
    {
        return this._isRunning;
    }

    public void SetIsRunning(bool value)
    {
        this._isRunning = value;
    }

    public bool GetIsPaused()
    {
        return this._isPaused;
    }

    public void SetIsPaused(bool value)
    {
        this._isPaused = value;
    }

    /// <summary>
    /// Timeout is only set for a positive value, so 0 or less keeps WebRequest's default. The
    /// NoCacheNoStore policy makes every call go to the server instead of a local cache. The caller
    /// owns the returned response and has to close it.
    /// </summary>
    public WebResponse OpenResponse(Uri Url, int TimoutInMilliseconds)
    {
        WebRequest request = WebRequest.Create(Url);
        request.Proxy = RegionCatalog.Settings.LoadProxySettings();
        if (TimoutInMilliseconds > 0)
        {
            request.Timeout = TimoutInMilliseconds;
        }
        var policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        request.CachePolicy = policy;
        return request.GetResponse();
    }

    /// <summary>
    /// Reads the whole body as text. On any exception, including a malformed URL rejected by new
    /// Uri, it logs the URL and returns false with Page left empty, so check the return value
    /// before using Page. Passing 0 keeps the default timeout, and the finally block closes reader,
    /// stream and response whatever happened.
    /// </summary>
    public bool TryDownloadPage(string Url, out string Page)
    {
        Page = string.Empty;
        WebResponse response = null;
        Stream responseStream = null;
        StreamReader reader = null;
        try
        {
            response = this.OpenResponse(new Uri(Url), 0);
            responseStream = response.GetResponseStream();
            reader = new StreamReader(responseStream);
            Page = reader.ReadToEnd();
            return true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("DownloadWebPage|" + Url, ex);
            return false;
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
            if (responseStream != null)
            {
                responseStream.Close();
            }
            if (response != null)
            {
                response.Close();
            }
        }
    }

    /// <summary>
    /// Returns Success without touching the network when VerifyHash is on and the local file
    /// already matches Upgrade.Md5Hash. Otherwise it resumes from the local file's length, or
    /// starts over. Any exception yields Failed.
    /// </summary>
    public eDownloadStatus DownloadResumableFile2(cUpgrade Upgrade, bool EnableEvents, bool VerifyHash)
    {
        if (EnableEvents && (this.FileDownloadStatus != null))
        {
            this.FileDownloadStatus(Upgrade);
        }
        // Stays NotStarted here unless VerifyHash is on and the file exists, in which case the
        // hash check sets Success or PartialDownload.
        eDownloadStatus Failed = eDownloadStatus.NotStarted;
        long TotalFileSize = 0L;
        long BUF = 0L;
        FileStream NDAT = null;
        HttpWebResponse response = null;
        Stream responseStream = null;
        try
        {
            if (File.Exists(Upgrade.LocalSavePath))
            {
                BUF = new FileInfo(Upgrade.LocalSavePath).Length;
                if (VerifyHash)
                {
                    // Both hashes are lowered before comparing, so letter case doesn't matter; a
                    // mismatch marks the file PartialDownload so it is resumed or recreated below.
                    Failed = (BinarySerializer.GetFileMD5Hash(Upgrade.LocalSavePath).ToLower() == Upgrade.Md5Hash.ToLower()) ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
                }
            }
            if (Failed == eDownloadStatus.Success)
            {
                if (EnableEvents && (this.FileDownloadProgress != null))
                {
                    // TotalFileSize is still 0 at this point, so this completion report is (0, 0).
                    this.FileDownloadProgress(TotalFileSize, TotalFileSize);
                }
                return Failed;
            }
            // Resumes only from a partial file. With 400 bytes on disk and FileLength 1000, it
            // appends and asks for bytes from 400. With 0 bytes, or 1000 or more, it recreates the
            // file and resets the offset to 0.
            if ((BUF > 0L) && (BUF < Upgrade.FileLength))
            {
                NDAT = new FileStream(Upgrade.LocalSavePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            }
            else
            {
                NDAT = new FileStream(Upgrade.LocalSavePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                BUF = 0L;
            }
            var request = (HttpWebRequest)WebRequest.Create(Upgrade.UpgradeUrl);
            request.Proxy = RegionCatalog.Settings.LoadProxySettings();
            // With BUF at 0 this asks for the whole file from byte 0; otherwise for everything
            // from BUF onward, the offset being cast to int.
            request.AddRange((int)BUF);
            response = (HttpWebResponse)request.GetResponse();
            // A server that ignores the range sends the whole file, which then starts it anew.
            if ((BUF > 0L) && (response.StatusCode != HttpStatusCode.PartialContent))
            {
                NDAT.Close();
                NDAT = new FileStream(Upgrade.LocalSavePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            }
            responseStream = response.GetResponseStream();
            // For a 206 reply ContentLength is the size of the remaining range, not of the file.
            // Resuming at 400 of 1000 bytes gives 600. buffersize counts only bytes read in this
            // call, so progress runs from 0 to 600.
            TotalFileSize = response.ContentLength;
            // 1024 * 1000 = 1,024,000 bytes per read.
            byte[] buffer = new byte[1024 * 1000];
            long buffersize = 0L;
            int totalbytesread;
            while ((totalbytesread = responseStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                NDAT.Write(buffer, 0, totalbytesread);
                buffersize += totalbytesread;
                if (EnableEvents && (this.FileDownloadProgress != null))
                {
                    // With events on, each chunk adds a 500 ms pause before its progress report.
                    Thread.Sleep(500);
                    this.FileDownloadProgress(TotalFileSize, buffersize);
                }
                while (this.GetIsPaused())
                {
                    Thread.Sleep(250);
                }
                // The loop ends when the stream is exhausted or when GetIsRunning returns true
                // after a chunk has been written.
                if (this.GetIsRunning())
                {
                    break;
                }
            }
            // Closing before hashing flushes every written byte to disk; the 2 second wait comes
            // before the first hash is read.
            NDAT.Close();
            Thread.Sleep(2000);
            if (VerifyHash)
            {
                RegionCatalog.Logger.LogInfo("live hash : {1} downloaded hash : {0} filename : {2} status :{3}", new object[] { BinarySerializer.GetFileMD5Hash(Upgrade.LocalSavePath).ToLower(), Upgrade.Md5Hash.ToLower(), Upgrade.LocalSavePath, Failed });
                Failed = (BinarySerializer.GetFileMD5Hash(Upgrade.LocalSavePath).ToLower() == Upgrade.Md5Hash.ToLower()) ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
                // A mismatch is hashed once more after a further 2 seconds before PartialDownload
                // is kept.
                if (Failed == eDownloadStatus.PartialDownload)
                {
                    Thread.Sleep(2000);
                    RegionCatalog.Logger.LogInfo("retrield live hash : {1} downloaded hash : {0} filename : {2} status :{3}", new object[] { BinarySerializer.GetFileMD5Hash(Upgrade.LocalSavePath).ToLower(), Upgrade.Md5Hash.ToLower(), Upgrade.LocalSavePath, Failed });
                    Failed = (BinarySerializer.GetFileMD5Hash(Upgrade.LocalSavePath).ToLower() == Upgrade.Md5Hash.ToLower()) ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
                }
            }
            else if (this.GetIsRunning())
            {
                // Without hash checking, an early stop through GetIsRunning counts as
                // DownloadAborted and a read loop that ran to the end counts as Success.
                Failed = eDownloadStatus.DownloadAborted;
            }
            else
            {
                Failed = eDownloadStatus.Success;
            }
            if (EnableEvents && (this.FileDownloadProgress != null))
            {
                this.FileDownloadProgress(TotalFileSize, TotalFileSize);
            }
        }
        catch (Exception exception)
        {
            // Any exception from the file, the request, the cast to HttpWebResponse or the stream
            // ends here as Failed after logging.
            RegionCatalog.Logger.LogError("DownloadResumableFile()", exception);
            Failed = eDownloadStatus.Failed;
        }
        finally
        {
            // NDAT may already be closed from the normal path; closing a FileStream a second time
            // does nothing.
            if (NDAT != null)
            {
                NDAT.Close();
            }
            if (responseStream != null)
            {
                responseStream.Close();
            }
            if (response != null)
            {
                response.Close();
            }
            // The status event fires on every outcome, including Failed, whatever EnableEvents
            // says; before its handlers run, the local file's MD5 is computed again for the log
            // line.
            if (this.UpgradeStatus != null)
            {
                RegionCatalog.Logger.LogInfo(" before event live hash : {1} downloaded hash : {0} filename : {2} status :{3}", new object[] { BinarySerializer.GetFileMD5Hash(Upgrade.LocalSavePath).ToLower(), Upgrade.Md5Hash.ToLower(), Upgrade.LocalSavePath, Failed });
                this.UpgradeStatus(Upgrade, Failed);
            }
        }
        return Failed;
    }

    // Nested Types
    public delegate void ProgressHandler(long TotalBytes, long BytesDownloaded);

    public delegate void UpgradeStartedHandler(cUpgrade Upgrade);

    /// <summary>
    /// Signature of the status event, called with the upgrade and its final eDownloadStatus.
    /// </summary>
    public delegate void DownloadStatusHandler(cUpgrade Upgrade, eDownloadStatus DownloadStatus);
}
