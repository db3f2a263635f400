/*
 * Wraps drive enumeration: GetDriveFileMap fills a map through a scanner held in a field so
 * StopIndexer can flag it to cancel, and each lookup method calls MemoryTrimmer.TrimMemory on the
 * way out.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class DriveScanHelper
{
	internal MftFileScanner fileIndexer;

	public DriveScanHelper ()
	{
	}

	internal List<String> GetDriveFiles (DriveInfo drive)
	{
		List<String> files = null;
		try {
			files = new List<String> ();
			return files;
		} catch (Exception) {
			return files;
		} finally {
			// Nulling the local here does not change the returned list, because the return value
			// was already taken.
			files = null;
			MemoryTrimmer.TrimMemory();
		}
	}

	internal List<String> GetDriveFilesFiltered (DriveInfo drive, String[] filters)
	{
		List<String> files = null;
		try {
			files = new List<String> ();
			return files;
		} catch (Exception) {
			return files;
		} finally {
			files = null;
			MemoryTrimmer.TrimMemory();
		}
	}

	internal Dictionary<String,List<String>> GetDriveFileMap (DriveInfo drive, String[] filters)
	{
		Dictionary<String,List<String>> fileMap = null;
		try {
			fileMap = new Dictionary<String, List<String>> ();
			this.fileIndexer = new MftFileScanner ();
			this.fileIndexer.FindAllFiles (drive.Name, ref fileMap);
			return fileMap;
		} catch (Exception) {
			return fileMap;
		} finally {
			fileMap = null;
			// Once this clears the field, a later StopIndexer call finds nothing to cancel.
			fileIndexer = null;
			MemoryTrimmer.TrimMemory();
		}
	}

	internal void StopIndexer ()
	{
		try {
			if (this.fileIndexer != null) {
				this.fileIndexer.CancelRequested = true;
			}
		} catch (Exception) {
		}
	}
}
