/*
 * Downloads upgrade files over HTTP, with resume, progress callbacks and an optional hash check
 * against the upgrade's Md5Hash. Callers register start, progress and finish handlers and then
 * call DownloadUpgrade. Another thread can set the pause or abort flag, and the copy loop checks
 * both after each chunk it writes. A partial file on disk is resumed with a byte-range request,
 * and an existing file whose hash already matches needs no network access. TryReadUrl and
 * FetchResponse do single uncached reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using TotalSecurityEngine.Upgrader;

public sealed class UpgradeDownloader
{
    public delegate void UpgradeStartedHandler(cUpgrade upgrade);
    public delegate void ProgressHandler(long totalBytes, long receivedBytes);
    public delegate void DownloadFinishedHandler(cUpgrade upgrade, eDownloadStatus status);

    private event UpgradeStartedHandler upgradeStarted;
    private event ProgressHandler progressChanged;
    private event DownloadFinishedHandler downloadFinished;
    /// <summary>
    /// Set through the setters below and read between chunks in the copy loop of DownloadUpgrade.
    /// </summary>
    private bool abortRequested;
    private bool pauseRequested;

    public void AddUpgradeStartedHandler(UpgradeStartedHandler handler) {
        this.upgradeStarted += handler;
    }

    public void RemoveUpgradeStartedHandler(UpgradeStartedHandler handler) {
        this.upgradeStarted -= handler;
    }

    public void AddProgressHandler(ProgressHandler handler) {
        this.progressChanged += handler;
    }

    public void RemoveProgressHandler(ProgressHandler handler) {
        this.progressChanged -= handler;
    }

    public void AddDownloadFinishedHandler(DownloadFinishedHandler handler) {
        this.downloadFinished += handler;
    }

    public void RemoveDownloadFinishedHandler(DownloadFinishedHandler handler) {
        this.downloadFinished -= handler;
    }

    public bool AbortRequested() {
        return this.abortRequested;
    }

    public void AbortRequested(bool value) {
        this.abortRequested = value;
    }

    public bool PauseRequested() {
        return this.pauseRequested;
    }

    public void PauseRequested(bool value) {
        this.pauseRequested = value;
    }

    /// <summary>
    /// Returns an open response, and the caller must close it. A timeout of zero or less keeps the
    /// WebRequest default, and the no-cache policy sends each request to the server.
    /// </summary>
    public WebResponse FetchResponse(Uri uri, int timeout) {
        WebRequest request = WebRequest.Create(uri);
        request.Proxy = RegionCatalog.Settings.deb();
        if (timeout > 0) {
            request.Timeout = timeout;
        }

        HttpRequestCachePolicy cachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        request.CachePolicy = cachePolicy;
        WebResponse response = request.GetResponse();
        return response;
    }

    /// <summary>
    /// Logs the error and returns false instead of throwing, and content stays empty on failure.
    /// Whichever step fails, the reader, stream and response that were opened are closed in reverse
    /// order.
    /// </summary>
    public bool TryReadUrl(string url, out string content) {
        content = string.Empty;
        WebResponse response = null;
        Stream stream = null;
        StreamReader reader = null;
        try {
            response = this.FetchResponse(new Uri(url), 0);
            stream = response.GetResponseStream();
            reader = new StreamReader(stream);
            content = reader.ReadToEnd();
            return true;
        } catch (Exception ex) {
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544482978) + url, ex);
            return false;
        } finally {
            if (reader != null) {
                reader.Close();
            }

            if (stream != null) {
                stream.Close();
            }

            if (response != null) {
                response.Close();
            }
        }
    }

    /// <summary>
    /// Status starts as NotStarted. It becomes Success or PartialDownload when an existing file is
    /// hashed, then after the copy becomes the hash result, DownloadAborted or Success, and becomes
    /// Failed on any exception. The downloadFinished handler runs in the finally block, so it runs
    /// on every exit from the try, including the early Success return.
    /// </summary>
    public eDownloadStatus DownloadUpgrade(cUpgrade upgrade, bool notify, bool verifyHash) {
        if (notify && this.upgradeStarted != null) {
            this.upgradeStarted(upgrade);
        }

        eDownloadStatus status = eDownloadStatus.NotStarted;
        long totalBytes = 0L;
        // 1024 * 1000 gives a read buffer of 1,024,000 bytes.
        int bufferSize = 1024;
        bufferSize *= 1000;
        long existingLength = 0L;
        FileStream fileStream = null;
        HttpWebResponse response = null;
        Stream responseStream = null;
        try {
            if (File.Exists(upgrade.LocalSavePath)) {
                FileInfo fileInfo = new FileInfo(upgrade.LocalSavePath);
                existingLength = fileInfo.Length;
                fileInfo = null;
                // Without verifyHash the status stays NotStarted, so an existing file is never
                // taken as complete and is resumed or rewritten below.
                if (verifyHash) {
                    status = BinarySerializer.bpn(upgrade.LocalSavePath).ToLower() == upgrade.Md5Hash.ToLower() ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
                }
            }

            if (status == eDownloadStatus.Success) {
                if (notify && this.progressChanged != null) {
                    // totalBytes is still 0 at this point, so the handler receives (0, 0) for a
                    // file that is already complete.
                    this.progressChanged(totalBytes, totalBytes);
                }

                return status;
            } else {
                // The file is resumed only when it is non-empty and shorter than FileLength. For
                // example, a file holding 400 of 1000 bytes is appended from byte 400, while an
                // empty, full-size or oversized file is truncated and downloaded from byte 0.
                if (existingLength > 0L && existingLength < upgrade.FileLength) {
                    fileStream = new FileStream(upgrade.LocalSavePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                } else {
                    fileStream = new FileStream(upgrade.LocalSavePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    existingLength = 0L;
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(upgrade.UpgradeUrl);
                request.AddRange((int)existingLength);
                response = (HttpWebResponse)request.GetResponse();
                // A server that ignores the range sends the whole file instead of 206 Partial
                // Content. The append handle is then replaced with a truncating one so that the
                // first bytes are not written twice.
                if (existingLength > 0L && response.StatusCode != HttpStatusCode.PartialContent) {
                    fileStream.Close();
                    fileStream = new FileStream(upgrade.LocalSavePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                }
                responseStream = response.GetResponseStream();
                // For a range response, ContentLength counts only the remaining bytes, and it is
                // -1 when the server sends no length.
                totalBytes = response.ContentLength;
                byte[] buffer = new byte[bufferSize];
                long receivedBytes = 0L;

                int bytesRead;
                while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                    fileStream.Write(buffer, 0, bytesRead);
                    receivedBytes += (long)bytesRead;
                    if (notify && this.progressChanged != null) {
                        // The half-second wait runs only when progress is reported. Downloads
                        // without notify copy without it.
                        System.Threading.Thread.Sleep(500);
                        this.progressChanged(totalBytes, receivedBytes);
                    }

                    // A pause blocks in 250 ms steps once the current chunk is written, and abort
                    // is checked only after the pause flag is cleared.
                    while (this.PauseRequested()) {
                        System.Threading.Thread.Sleep(250);
                    }

                    if (this.AbortRequested()) {
                        break;
                    }
                }

                // Closing the stream flushes all written bytes before the file is hashed.
                fileStream.Close();
                System.Threading.Thread.Sleep(2000);
                // With verifyHash the result depends only on the hash, so an aborted download does
                // not get DownloadAborted. A mismatch is hashed once more after a further
                // two-second wait.
                if (verifyHash) {
                    RegionCatalog.Logger.LogError(StringTable.GetString2(1544483003), new object[] { BinarySerializer.bpn(upgrade.LocalSavePath).ToLower(), upgrade.Md5Hash.ToLower(), upgrade.LocalSavePath, status });
                    status = BinarySerializer.bpn(upgrade.LocalSavePath).ToLower() == upgrade.Md5Hash.ToLower() ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
                    if (status == eDownloadStatus.PartialDownload) {
                        System.Threading.Thread.Sleep(2000);
                        RegionCatalog.Logger.LogError(StringTable.GetString2(1544483068), new object[] { BinarySerializer.bpn(upgrade.LocalSavePath).ToLower(), upgrade.Md5Hash.ToLower(), upgrade.LocalSavePath, status });
                        status = BinarySerializer.bpn(upgrade.LocalSavePath).ToLower() == upgrade.Md5Hash.ToLower() ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
                    }
                } else if (this.AbortRequested()) {
                    status = eDownloadStatus.DownloadAborted;
                } else {
                    // Without verifyHash, a loop that ends without an abort counts as Success
                    // without any check of the file size.
                    status = eDownloadStatus.Success;
                }

                // This returns from inside the try, and the finally block still runs. Without
                // notify, control falls through to the last return with the same status.
                if (notify && this.progressChanged != null) {
                    this.progressChanged(totalBytes, totalBytes);
                    return status;
                }
            }
        } catch (Exception ex) {
            // An exception from opening the file, from the request or from hashing sets the status
            // to Failed. The finally block then closes whatever was opened.
            RegionCatalog.Logger.LogError(StringTable.GetString2(1544483148), ex);
            status = eDownloadStatus.Failed;
        } finally {
            if (fileStream != null) {
                fileStream.Close();
            }

            if (responseStream != null) {
                responseStream.Close();
            }

            if (response != null) {
                response.Close();
            }

            // The log entry and the callback run only when a finish handler is registered. The log
            // entry hashes the file again after the streams above are closed.
            if (this.downloadFinished != null) {
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544483182), new object[] { BinarySerializer.bpn(upgrade.LocalSavePath).ToLower(), upgrade.Md5Hash.ToLower(), upgrade.LocalSavePath, status });
                this.downloadFinished(upgrade, status);
            }

        }

        return status;
    }
}
