/*
 * Carries the counters and text of a running scan as plain getter/setter pairs, with no validation
 * or links between fields, so callers must keep the counts consistent themselves. The only derived
 * value is the completion percentage, computed from the processed and total byte counts.
 */
using System;
using System.Web;

public sealed class ScanProgress
{
	/// <summary>
	/// Total and processed byte counts feed GetPercentComplete, and nothing stops processed from
	/// exceeding total.
	/// </summary>
	private Int64 totalBytes;
	private Int64 processedBytes;
	private String statusText;
	private String currentFile;
	private Int32 fileCount;
	private Int32 errorCount;
	private Int32 threatCount;
	private Int32 skippedCount;
	private Int32 scannedCount;
	private Int32 queuedCount;
	/// <summary>
	/// Tick counts are stored as given, and nothing here converts them or derives the remaining
	/// value from the elapsed one.
	/// </summary>
	private Int64 elapsedTicks;
	private Int64 remainingTicks;
	private Int32 priority;
	private Int32 retries;
	private Int32 workers;
	private Int32 weight;

	public ScanProgress ()
	{
	}

	public Int64 GetTotalBytes ()
	{
		return this.totalBytes;
	}

	public void SetTotalBytes (Int64 value)
	{
		this.totalBytes = value;
	}

	/// <summary>
	/// Returns 1 rather than 0 when either byte count is zero, and otherwise rounds the percentage
	/// up: 1 of 3 bytes gives 33.33 and reports 34, while 250 of 1000 gives 25. When processed
	/// exceeds total the result passes 100, because nothing clamps it.
	/// </summary>
	public Decimal GetPercentComplete ()
	{
		if (this.GetProcessedBytes () == 0 || this.GetTotalBytes () == 0) {
			return new Decimal (1);
		}
		// Converting to Decimal before dividing keeps the fraction that Int64 division would drop.
		return Math.Ceiling (Convert.ToDecimal (Convert.ToDecimal (this.GetProcessedBytes ()) / Convert.ToDecimal (this.GetTotalBytes ()) * 100));
	}

	public Int64 GetProcessedBytes ()
	{
		return this.processedBytes;
	}

	public void SetProcessedBytes (Int64 value)
	{
		this.processedBytes = value;
	}

	public String GetStatusText ()
	{
		return this.statusText;
	}

	public void SetStatusText (String value)
	{
		this.statusText = value;
	}

	public String GetCurrentFile ()
	{
		return this.currentFile;
	}

	public void SetCurrentFile (String value)
	{
		this.currentFile = value;
	}

	public Int32 GetFileCount ()
	{
		return this.fileCount;
	}

	public void SetFileCount (Int32 value)
	{
		this.fileCount = value;
	}

	public Int32 GetErrorCount ()
	{
		return this.errorCount;
	}

	public void SetErrorCount (Int32 value)
	{
		this.errorCount = value;
	}

	public Int32 GetThreatCount ()
	{
		return this.threatCount;
	}

	public void SetThreatCount (Int32 value)
	{
		this.threatCount = value;
	}

	public Int32 GetSkippedCount ()
	{
		return this.skippedCount;
	}

	public void SetSkippedCount (Int32 value)
	{
		this.skippedCount = value;
	}

	public Int32 GetScannedCount ()
	{
		return this.scannedCount;
	}

	public void SetScannedCount (Int32 value)
	{
		this.scannedCount = value;
	}

	public Int32 GetQueuedCount ()
	{
		return this.queuedCount;
	}

	public void SetQueuedCount (Int32 value)
	{
		this.queuedCount = value;
	}

	public Int64 GetElapsedTicks ()
	{
		return this.elapsedTicks;
	}

	public void SetElapsedTicks (Int64 value)
	{
		this.elapsedTicks = value;
	}

	public Int64 GetRemainingTicks ()
	{
		return this.remainingTicks;
	}

	public void SetRemainingTicks (Int64 value)
	{
		this.remainingTicks = value;
	}

	public Int32 GetPriority ()
	{
		return this.priority;
	}

	public void SetPriority (Int32 value)
	{
		this.priority = value;
	}

	public Int32 GetRetries ()
	{
		return this.retries;
	}

	public void SetRetries (Int32 value)
	{
		this.retries = value;
	}

	public Int32 GetWorkers ()
	{
		return this.workers;
	}

	public void SetWorkers (Int32 value)
	{
		this.workers = value;
	}

	public Int32 GetWeight ()
	{
		return this.weight;
	}

	public void SetWeight (Int32 value)
	{
		this.weight = value;
	}
}
