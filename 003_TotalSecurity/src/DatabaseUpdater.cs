/*
 * Checks for definition-database updates on a background worker and reports the result through two
 * handler chains. StartUpdate queues the worker with an optional version. The worker raises the
 * starting handlers, calls ComputeUpdateStatus and passes the status and list it gets to the
 * completed handlers. ComputeUpdateStatus downloads the update feed, saves it to the update file,
 * parses it and keeps the entries newer than the local level. When no version is given,
 * ReadDefinitionVersion reads that level from the database. Errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using TotalSecurityEngine.Updator;

public sealed class DatabaseUpdater
{
	public delegate void UpdateStartingHandler();
	public delegate void UpdateCompletedHandler(UpdateStatus3 Status, List<cDBUpdate> UpdateList);

	/// <summary>
	/// Handler chains are changed only through the Add and Remove methods below, and the worker
	/// thread reads them.
	/// </summary>
	private UpdateStartingHandler DatabaseUpdateCheckStatus;
	private UpdateCompletedHandler DatabaseUpdateCheckStatusFinish;

	/// <summary>
	/// Created once in the constructor. RunWorkerAsync throws while a run is still in progress, and
	/// StartUpdate logs that.
	/// </summary>
	private BackgroundWorker bgdDatabaseUpdator;

	public DatabaseUpdater()
	{
		try
		{
			bgdDatabaseUpdator = new BackgroundWorker();
			bgdDatabaseUpdator.DoWork += new DoWorkEventHandler(bgdDatabaseUpdator_DoWork);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cDatabseUpdator|cDatabseUpdator|", ex);
		}
	}

	public void AddUpdateStarting(UpdateStartingHandler e)
	{
		// Lock-free add: combine onto a snapshot and publish it with CompareExchange. If another
		// thread changed the field in the meantime, the returned value differs from the snapshot
		// and the loop retries with it, so no concurrent subscription is lost.
		UpdateStartingHandler obj = this.DatabaseUpdateCheckStatus;
		UpdateStartingHandler next;
		do
		{
			next = obj;
			UpdateStartingHandler value = (UpdateStartingHandler)System.Delegate.Combine(next, e);
			obj = System.Threading.Interlocked.CompareExchange<UpdateStartingHandler>(ref this.DatabaseUpdateCheckStatus, value, next);
		}
		while (obj != (object)next);
	}

	public void RemoveUpdateStarting(UpdateStartingHandler e)
	{
		// Same compare-and-swap retry as AddUpdateStarting, using Delegate.Remove. Removing a
		// handler that is not in the chain leaves the chain unchanged.
		UpdateStartingHandler obj = this.DatabaseUpdateCheckStatus;
		UpdateStartingHandler next;
		do
		{
			next = obj;
			UpdateStartingHandler value = (UpdateStartingHandler)System.Delegate.Remove(next, e);
			obj = System.Threading.Interlocked.CompareExchange<UpdateStartingHandler>(ref this.DatabaseUpdateCheckStatus, value, next);
		}
		while (obj != (object)next);
	}

	public void AddUpdateCompleted(UpdateCompletedHandler e)
	{
		// Same retry loop as AddUpdateStarting, for the completed-handler chain.
		UpdateCompletedHandler obj = this.DatabaseUpdateCheckStatusFinish;
		UpdateCompletedHandler finish;
		do
		{
			finish = obj;
			UpdateCompletedHandler value = (UpdateCompletedHandler)System.Delegate.Combine(finish, e);
			obj = System.Threading.Interlocked.CompareExchange<UpdateCompletedHandler>(ref this.DatabaseUpdateCheckStatusFinish, value, finish);
		}
		while (obj != (object)finish);
	}

	public void RemoveUpdateCompleted(UpdateCompletedHandler e)
	{
		// Same retry loop as RemoveUpdateStarting, for the completed-handler chain.
		UpdateCompletedHandler obj = this.DatabaseUpdateCheckStatusFinish;
		UpdateCompletedHandler finish;
		do
		{
			finish = obj;
			UpdateCompletedHandler value = (UpdateCompletedHandler)System.Delegate.Remove(finish, e);
			obj = System.Threading.Interlocked.CompareExchange<UpdateCompletedHandler>(ref this.DatabaseUpdateCheckStatusFinish, value, finish);
		}
		while (obj != (object)finish);
	}

	/// <summary>
	/// Any argument that is not a DefinitionsVersion leaves dbVersion null, and ComputeUpdateStatus then
	/// reads the version from disk. If a handler throws, the error is logged and the completion
	/// handler is skipped.
	/// </summary>
	private void bgdDatabaseUpdator_DoWork(object sender, DoWorkEventArgs e)
	{
		DefinitionsVersion dbVersion = null;

		try
		{
			if (e.Argument is DefinitionsVersion)
			{
				dbVersion = (DefinitionsVersion)e.Argument;
			}

			// Handlers run on the worker's thread, not on the thread that called StartUpdate.
			if (this.DatabaseUpdateCheckStatus != null)
			{
				this.DatabaseUpdateCheckStatus();
			}

			// Starting with an empty list means the completed handlers get an empty list, not
			// null, when no feed is parsed.
			List<cDBUpdate> dbLst = new List<cDBUpdate>();
			UpdateStatus3 dbStatus = ComputeUpdateStatus(ref dbLst, dbVersion);
			if (this.DatabaseUpdateCheckStatusFinish != null)
			{
				this.DatabaseUpdateCheckStatusFinish(dbStatus, dbLst);
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cDatabseUpdator|bgdDatabaseUpdator_DoWork|", ex);
		}
	}

	internal void StartUpdate(DefinitionsVersion DBVersion)
	{
		try
		{
			// The version travels as the DoWork argument. A null version makes ComputeUpdateStatus
			// read it from disk.
			bgdDatabaseUpdator.RunWorkerAsync(DBVersion);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cDatabseUpdator|CheckAsyncDatabaseUpdateStatus|", ex);
		}
	}

	/// <summary>
	/// With no database file, an empty DefinitionsVersion is returned. The date is only looked up for a
	/// positive level.
	/// </summary>
	internal DefinitionsVersion ReadDefinitionVersion()
	{
		ListLoader odb = null;
		DefinitionsVersion dbVersion = null;
		try
		{
			dbVersion = new DefinitionsVersion();
			if (File.Exists(AppHost.GetDefinitionDatabasePath()))
			{
				odb = new ListLoader();
				dbVersion.SetLevel(odb.GetDatabaseVersion());
				// A level of 0 or below counts as no database, so no date is looked up for it.
				if (dbVersion.GetLevel() > 0)
				{
					dbVersion.SetTimestamp(odb.GetDatabaseDate(dbVersion.GetLevel()));
				}
			}
			return dbVersion;
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cDatabseUpdator|GetDatabaseDefinitionVersion|", ex);
			return dbVersion;
		}
		finally
		{
			// Clearing the locals here does not change the result, because the return value is
			// taken before finally runs.
			odb = null;
			dbVersion = null;
		}
	}

	internal UpdateStatus3 ComputeUpdateStatus(ref List<cDBUpdate> UpdateList, DefinitionsVersion DBVersion)
	{
		UpdateStatus3 returnStatus = UpdateStatus3.NoUpdateAvailable;
		UpdateDetails union = null;
		FileDownloader cl = null;
		try
		{
			AppHost.InitializeUpdatePaths();
			union = new UpdateDetails();
			cl = new FileDownloader();
			if (DBVersion == null)
			{
				DBVersion = ReadDefinitionVersion();
			}

			string sUnion = string.Empty;
			// The feed address comes from the registry value dbupdateurl. The page is written to
			// the update file only when the download reports success and returns text.
			if (cl.TryDownloadPage(RegionCatalog.GetRegistryValue<string>("dbupdateurl", null), out sUnion))
			{
				if (!string.IsNullOrEmpty(sUnion))
				{
					RegionCatalog.Logger.WriteToFile(sUnion, AppHost.GetUpdateFilePath(), false);
				}
			}

			// A null or empty page is reported as InternetNotAvailable before anything is parsed.
			if (string.IsNullOrEmpty(sUnion))
			{
				return UpdateStatus3.InternetNotAvailable;
			}

			// Parsing reads the saved update file, not sUnion. If parsing fails, UpdateList keeps
			// the caller's list and NoUpdateAvailable is returned.
			if (RegionCatalog.Serializer.TryLoadObjectFromXml<UpdateDetails>(ref union, AppHost.GetUpdateFilePath()))
			{
				// Example: local level 5 and feed versions 4, 6 and 7 give a list of 6 and 7. The
				// level is positive and the list is not empty, so 7 is stored as the latest
				// version and UpdateAvailable is returned.
				UpdateList = union.Databases.Updates.Where(x => x.Version > DBVersion.GetLevel()).ToList();
				// A level of 0 or less returns Initiated, with every entry above that level and no
				// latest version stored.
				if (DBVersion.GetLevel() <= 0)
				{
					return UpdateStatus3.Initiated;
				}

				if (UpdateList.Count <= 0)
				{
					return UpdateStatus3.NoUpdateAvailable;
				}

				AppHost.SetLatestDatabaseVersion(UpdateList.Max(x => x.Version));
				return UpdateStatus3.UpdateAvailable;
			}
			return returnStatus;
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cDatabseUpdator|GetDatabaseUpdateStatus|", ex);
			return returnStatus;
		}
		finally
		{
			union = null;
			cl = null;
		}
	}
}

/// <summary>
/// Result of the database update check.
/// </summary>
public enum UpdateStatus3
{
	NoUpdateAvailable,
	UpdateAvailable,
	OnlyEngineUpdate,
	Initiated,
	InternetNotAvailable
}
