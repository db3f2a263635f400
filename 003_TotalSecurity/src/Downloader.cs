/*
 * Fetches text pages and resumable upgrade files over HTTP for cUpgrade items and reports progress
 * through three delegate-based notifications. Callers subscribe with the Add/Remove methods, then
 * call DownloadResumableFile2, which raises started when asked, progress after each chunk, and
 * completed from its finally block, so completed fires on success, early exit and failure alike.
 * Another thread steers a running download through the paused flag, which ends the read loop, and
 * the aborted flag, which holds it. SendRequest serves DownloadWebPage; the resumable download
 * builds its own ranged request.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Threading;
using TotalSecurityEngine.Upgrader;

public sealed class Downloader
{
	#region Events, Delegates

	public delegate void DownloadCompletedHandler (cUpgrade upgrade, eDownloadStatus status);
	public delegate void DownloadStartedHandler (cUpgrade upgrade);
	public delegate void DownloadProgressHandler (long totalBytes, long receivedBytes);
	#endregion

	#region Constructors, Destructors

	public Downloader() { }
	
	#endregion

	#region Variables

	private DownloadStartedHandler downloadStarted;

	private DownloadProgressHandler downloadProgress;

	private DownloadCompletedHandler downloadCompleted;

	/// <summary>
	/// Checked after each chunk; setting it ends the read loop and leaves the partial file on disk
	/// for a later append.
	/// </summary>
	private bool paused;

	/// <summary>
	/// While true, the read loop sleeps in 250 ms steps and resumes only after SetAborted(false).
	/// </summary>
	private bool aborted;
	#endregion

	#region Public Methods

	public void AddDownloadStarted(DownloadStartedHandler handler)
	{
		// Lock-free subscribe: build a combined delegate and publish it with CompareExchange only
		// if the field still holds the value read; if another thread changed it meanwhile, retry
		// with the newer value so no subscription is lost. The other Add and Remove methods use
		// the same loop.
		DownloadStartedHandler current = downloadStarted;
		DownloadStartedHandler expected;
		do
		{
			expected = current;
			DownloadStartedHandler combined = (DownloadStartedHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref downloadStarted, combined, expected);
		} while (current != expected);
	}

	public void RemoveDownloadStarted(DownloadStartedHandler handler)
	{
		DownloadStartedHandler current = downloadStarted;
		DownloadStartedHandler expected;
		do
		{
			expected = current;
			DownloadStartedHandler remaining = (DownloadStartedHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref downloadStarted, remaining, expected);
		} while (current != expected);
	}

	public void AddDownloadProgress(DownloadProgressHandler handler)
	{
		DownloadProgressHandler current = downloadProgress;
		DownloadProgressHandler expected;
		do
		{
			expected = current;
			DownloadProgressHandler combined = (DownloadProgressHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref downloadProgress, combined, expected);
		} while (current != expected);
	}

	public void RemoveDownloadProgress(DownloadProgressHandler handler)
	{
		DownloadProgressHandler current = downloadProgress;
		DownloadProgressHandler expected;
		do
		{
			expected = current;
			DownloadProgressHandler remaining = (DownloadProgressHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref downloadProgress, remaining, expected);
		} while (current != expected);
	}

	public void AddDownloadCompleted(DownloadCompletedHandler handler)
	{
		DownloadCompletedHandler current = downloadCompleted;
		DownloadCompletedHandler expected;
		do
		{
			expected = current;
			DownloadCompletedHandler combined = (DownloadCompletedHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref downloadCompleted, combined, expected);
		} while (current != expected);
	}

	public void RemoveDownloadCompleted(DownloadCompletedHandler handler)
	{
		DownloadCompletedHandler current = downloadCompleted;
		DownloadCompletedHandler expected;
		do
		{
			expected = current;
			DownloadCompletedHandler remaining = (DownloadCompletedHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref downloadCompleted, remaining, expected);
		} while (current != expected);
	}

	public bool IsPaused()
    {
		return paused;
	}

	public void SetPaused(bool value)
    {
		paused = value;
	}

	public bool IsAborted()
    {
		return aborted;
	}

	public void SetAborted(bool value)
    {
		aborted = value;
	}

	public WebResponse SendRequest (Uri uri, int timeout)
    {
		WebRequest request = WebRequest.Create(uri);
		request.Proxy = AppHost.ProxySettings.LoadProxySettings();
		// A timeout of zero or less keeps the request's default; DownloadWebPage passes 0.
		if (timeout > 0)
        {
			request.Timeout = timeout;
		}
		// NoCacheNoStore sends each request to the server and keeps the response out of the cache.
		HttpRequestCachePolicy cachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
		request.CachePolicy = cachePolicy;
		WebResponse response = request.GetResponse();
		return response;
	}

	public bool DownloadWebPage (string url, out string content)
    {
		// Content stays empty on failure; any exception, including a malformed URL in the Uri
		// constructor, is logged with the URL and turns into false.
		content = string.Empty;
		WebResponse response = null;
		Stream responseStream = null;
		StreamReader reader = null;
		try
        {
			response = SendRequest(new Uri(url), 0);
			responseStream = response.GetResponseStream();
			reader = new StreamReader(responseStream);
			content = reader.ReadToEnd();
			return true;
		}
		catch (Exception ex)
        {
			AppHost.ErrorLogger.Log("DownloadWebPage|" + url, ex);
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

	public eDownloadStatus DownloadResumableFile2(cUpgrade upgrade, bool raiseEvents, bool verifyHash){
		if (raiseEvents && downloadStarted != null)
        {
			downloadStarted(upgrade);
		}
		eDownloadStatus status = eDownloadStatus.NotStarted;
		long totalBytes = 0L;
		FileStream fileStream = null;
		long existingLength;
		int bufferSize = 1024;
		// 1024 * 1000 gives a 1,024,000-byte read buffer.
		bufferSize *= 1000;
		existingLength = 0L;
		fileStream = null;
		HttpWebResponse response = null;
		Stream responseStream = null;
		try
        {
			byte[] buffer;
			// An existing file may be a finished or partial earlier download; with verifyHash a
			// case-insensitive MD5 match against upgrade.Md5Hash marks it complete.
			if (File.Exists(upgrade.LocalSavePath))
            {
				FileInfo fileInfo = new FileInfo(upgrade.LocalSavePath);
				existingLength = fileInfo.Length;
				fileInfo = null;
				if (verifyHash)
                {
					status = Serializer.GetMd5Hash(upgrade.LocalSavePath).ToLower() == upgrade.Md5Hash.ToLower() ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
				}
			}
			// This early return still runs the finally block, so completed fires with Success;
			// progress reports 0 of 0 because totalBytes is not yet known.
			if (status == eDownloadStatus.Success)
            {
				if (raiseEvents && downloadProgress != null)
                {
					downloadProgress(totalBytes, totalBytes);
				}
				return status;
			}
			// Resume only when the file holds part of the expected length: 400 bytes of a
			// 1000-byte file is appended to and fetched from offset 400, while an empty, complete
			// or larger file is recreated and fetched from offset 0.
			if (existingLength > 0L && existingLength < upgrade.FileLength)
            {
				fileStream = new FileStream(upgrade.LocalSavePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
			} else
            {
				fileStream = new FileStream(upgrade.LocalSavePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				existingLength = 0L;
			}
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(upgrade.UpgradeUrl);
			request.AddRange((int)existingLength);
			response = (HttpWebResponse)request.GetResponse();
			int bytesRead;
			responseStream = response.GetResponseStream();
			// ContentLength is this response's body length, so on a resumed request the progress
			// total covers only the remaining bytes, and it is -1 when the server sends no length.
			totalBytes = response.ContentLength;
			buffer = new byte[bufferSize];
			long receivedBytes;
			receivedBytes = 0L;
            
			while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
            {
				fileStream.Write(buffer, 0, bytesRead);
				receivedBytes += bytesRead;
				if (raiseEvents && downloadProgress != null)
                {
					// Each progress report waits half a second first, adding 500 ms per chunk
					// whenever progress subscribers exist.
					Thread.Sleep(500);
					downloadProgress(totalBytes, receivedBytes);
				}
				while (IsAborted())
                {
					Thread.Sleep(250);
				}
				// Breaking after the chunk is written keeps the file a clean prefix for the next
				// append.
				if (IsPaused())
                {
					break;
				}
			}
			// Closed here so the data is flushed before hashing; the second Close in finally has
			// no further effect.
			fileStream.Close();
			Thread.Sleep(2000);
			// With verifyHash the hash alone decides Success or PartialDownload, even after a
			// pause, and a failed check is repeated once after 2 s.
			if (verifyHash)
            {
				AppHost.ErrorLogger.Log("live hash : {1} downloaded hash : {0} filename : {2} status :{3}", Serializer.GetMd5Hash(upgrade.LocalSavePath).ToLower(), upgrade.Md5Hash.ToLower(), upgrade.LocalSavePath, status);
				status = Serializer.GetMd5Hash(upgrade.LocalSavePath).ToLower() == upgrade.Md5Hash.ToLower() ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
				if (status == eDownloadStatus.PartialDownload)
                {
					Thread.Sleep(2000);
					AppHost.ErrorLogger.Log("retrield live hash : {1} downloaded hash : {0} filename : {2} status :{3}", Serializer.GetMd5Hash(upgrade.LocalSavePath).ToLower(), upgrade.Md5Hash.ToLower(), upgrade.LocalSavePath, status);
					status = Serializer.GetMd5Hash(upgrade.LocalSavePath).ToLower() == upgrade.Md5Hash.ToLower() ? eDownloadStatus.Success : eDownloadStatus.PartialDownload;
				}
			} else if (IsPaused())
            {
				status = eDownloadStatus.DownloadAborted;
			} else
            {
				status = eDownloadStatus.Success;
			}
			if (raiseEvents && downloadProgress != null)
            {
				downloadProgress(totalBytes, totalBytes);
			}
		}
		catch (Exception ex)
        {
			AppHost.ErrorLogger.Log("DownloadResumableFile()", ex);
			status = eDownloadStatus.Failed;
		}
        finally
        {
			if (fileStream != null)
            {
				fileStream.Close();
			}
			if (responseStream != null)
            {
				responseStream.Close();
			}
			if (response != null)
            {
				response.Close();
			}
			// Completed is raised whenever it has subscribers, independent of raiseEvents, after
			// all streams are closed.
			if (downloadCompleted != null)
            {
				AppHost.ErrorLogger.Log(" before event live hash : {1} downloaded hash : {0} filename : {2} status :{3}", Serializer.GetMd5Hash(upgrade.LocalSavePath).ToLower(), upgrade.Md5Hash.ToLower(), upgrade.LocalSavePath, status);
				downloadCompleted(upgrade, status);
			}
		}
		return status;
	}
	#endregion
}
