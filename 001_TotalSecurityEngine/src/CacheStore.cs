/// <summary>
/// Quarantine store. Infected files are zipped into a cache folder and each one gets a row in a
/// local SQLite table.
/// </summary>
public sealed class CacheStore
{
    private string cacheDirectory;
    private string currentDirectory;
    private ScanEnvironment scanEnvironment;
    public SqliteDatabase database;
    /// <summary>
    /// The database file is created if absent and the table is created if the schema lacks it. The
    /// setup connection is then closed and replaced by a fresh one built from the connection string
    /// before the table is loaded. Any failure is only logged, so the instance may exist without
    /// loaded table data.
    /// </summary>
    public CacheStore()
    {
        this.scanEnvironment = new ScanEnvironment();
        this.database = new SqliteDatabase();
        try
        {
            string databasePath = System.IO.Path.Combine(this.scanEnvironment.GetAppDataDirectory(), StringTable.GetString2(1544428943));
			if (!System.IO.File.Exists(databasePath))
			{
				System.Data.SQLite.SQLiteConnection.CreateFile(databasePath);
			}
			this.database.SetDatabaseFile(databasePath);
			if (this.database.GetConnection().State == System.Data.ConnectionState.Closed)
			{
				this.database.GetConnection().Open();
			}
			if (!(this.database.GetConnection().GetSchema(StringTable.GetString2(1544428963)).Select(StringTable.GetString2(1544428974)).Length > 0))
			{
				this.database.ExecuteNonQuery(StringTable.GetString2(1544429000));
			}
			if (this.database.GetConnection().State == System.Data.ConnectionState.Open)
			{
				this.database.GetConnection().Close();
			}
			this.database.Connection = new System.Data.SQLite.SQLiteConnection(this.database.GetConnectionString());
			this.database.LoadTable(StringTable.GetString2(1544430208));
        }
		catch (System.Exception e)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544430280), e);
		}
    }
    /// <summary>
    /// Computed lazily from the app data folder. Passing null or empty to SetCacheDirectory makes
    /// the next call fall back to this default again.
    /// </summary>
    public string GetCacheDirectory()
    {
		if (string.IsNullOrEmpty(this.cacheDirectory))
		{
			this.cacheDirectory = System.IO.Path.Combine(this.scanEnvironment.GetAppDataDirectory(), RegionCatalog.QuarantineFolderName);
		}
		return this.cacheDirectory;
    }
    public void SetCacheDirectory(string directory)
    {
        this.cacheDirectory = directory;
    }
    /// <summary>
    /// Does nothing unless count is positive. Items already cleaned, excluded, skipped or ignored
    /// are left untouched.
    /// </summary>
    public void QuarantineItems<T>(ref System.Collections.Generic.List<TotalSecurityEngine.Data.cInfectedItemData> items, int count)
    {
		try
		{
			int quarantinedCount = 0;
			if (count > 0)
			{
				using (System.Collections.Generic.List<TotalSecurityEngine.Data.cInfectedItemData>.Enumerator enumerator = items.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						TotalSecurityEngine.Data.cInfectedItemData item = enumerator.Current;
						// Blocks here while paused. Cancellation is checked only between items, so
						// an item already in progress finishes.
						if (RegionCatalog.IsScanPaused)
						{
							RegionCatalog.ScanPauseEvent.WaitOne();
						}
						if (RegionCatalog.IsScanStopped)
						{
							break;
						}
						if (item.oFinalStatus != TotalSecurityEngine.Base.cEnums.eActionToPerform.Cleaned && item.oFinalStatus != TotalSecurityEngine.Base.cEnums.eActionToPerform.Exclude && item.ActionPerformed != TotalSecurityEngine.Base.cEnums.eActionToPerform.Skipped && item.ActionPerformed != TotalSecurityEngine.Base.cEnums.eActionToPerform.Ignored)
						{
							if (item.ActionToPerformStatic == TotalSecurityEngine.Base.eActionTakenType.EXCLUSION)
							{
								bool added = true;
								RegionCatalog.ScanHistory.AddEntry(item.FilePath, TotalSecurityEngine.Base.cEnums.eIgnoreListType.Files, true, out added);
								item.ActionPerformed = TotalSecurityEngine.Base.cEnums.eActionToPerform.Exclude;
								item.oFinalStatus = TotalSecurityEngine.Base.cEnums.eActionToPerform.Exclude;
							}
							else
							{
								// Processes using the file are ended first so that the copy and
								// delete are not blocked by open handles.
								ScanEnvironment.KillProcessesOfInfectedFile(item);
								bool accessDenied = false;
								if (this.QuarantineFile(item, ref accessDenied, true))
								{
									quarantinedCount++;
									item.ActionPerformed = TotalSecurityEngine.Base.cEnums.eActionToPerform.Quarantine;
									item.oFinalStatus = TotalSecurityEngine.Base.cEnums.eActionToPerform.Quarantine;
								}
								else
								{
									item.ActionPerformed = TotalSecurityEngine.Base.cEnums.eActionToPerform.QuarantineFailed;
								}
							}
						}
					}
				}
			}
		}
		catch (System.Exception e2)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544430330), e2);
		}
    }
    /// <summary>
    /// The archive name is a hash of the original path, so quarantining the same path again
    /// produces the same archive and copy names. If the file cannot be found even after the
    /// redirection step, no record is written and the result is whatever EnsureCacheDirectory
    /// returned.
    /// </summary>
    public bool QuarantineFile(TotalSecurityEngine.Data.cInfectedItemData item, ref bool deletedWithoutCopy, bool deleteOriginal)
    {
		bool result = false;
		try
		{
			bool recordEntry = true;
			bool redirectionDisabled = false;
			string hashedName = BinarySerializer.ComputeNameHash(item.FilePath);
			result = this.EnsureCacheDirectory(ref hashedName);
			string copyPath = System.IO.Path.Combine(this.GetCacheDirectory(), hashedName);
			string archivePath = System.IO.Path.Combine(this.GetCacheDirectory(), hashedName + RegionCatalog.QuarantineExtension);
			string archiveName = string.Format(StringTable.GetString2(1544439838), hashedName, RegionCatalog.QuarantineExtension);
			// Turned off only for flagged paths that are not visible through the redirected view.
			// It is switched back near the end of the outer try.
			if (!System.IO.File.Exists(item.FilePath) && this.scanEnvironment.IsFlaggedPath(item.FilePath))
			{
				NativeMethods.DisableFsRedirection();
				redirectionDisabled = true;
			}
			if (System.IO.File.Exists(item.FilePath))
			{
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(item.FilePath);
				try
				{
					System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(fileInfo.FullName));
					if (driveInfo != null)
					{
						// The copy is made on the source file's own drive root, so the space check
						// is against that drive.
						if (driveInfo.AvailableFreeSpace > fileInfo.Length)
						{
							fileInfo.CopyTo(copyPath);
							if (System.IO.File.Exists(copyPath))
							{
								// Zipping removes the plain copy, leaving only the
								// password-protected archive in the cache folder.
								FileArchiver.ZipFileAndDeleteSource(copyPath, archivePath, RegionCatalog.QuarantinePassword);
								try
								{
									// Clears read-only and similar attributes so the later deletes
									// are not refused.
									System.IO.File.SetAttributes(archivePath, System.IO.FileAttributes.Normal);
									System.IO.File.SetAttributes(item.FilePath, System.IO.FileAttributes.Normal);
								}
								catch (System.Exception)
								{
									RegionCatalog.Logger.LogError(StringTable.GetString2(1544430374), new object[]
									{
										item.FilePath
									});
								}
								if (deleteOriginal)
								{
									fileInfo.Delete();
								}
								fileInfo = null;
								result = true;
							}
							else
							{
								RegionCatalog.Logger.LogError(StringTable.GetString2(1544430424), new object[]
								{
									item.FilePath
								});
							}
						}
					}
					else
					{
						recordEntry = false;
						deletedWithoutCopy = true;
						try
						{
							System.IO.File.SetAttributes(archivePath, System.IO.FileAttributes.Normal);
							System.IO.File.SetAttributes(item.FilePath, System.IO.FileAttributes.Normal);
						}
						catch (System.Exception)
						{
							RegionCatalog.Logger.LogError(StringTable.GetString2(1544430374), new object[]
							{
								item.FilePath
							});
						}
						fileInfo.Delete();
					}
					driveInfo = null;
				}
				catch (System.Exception)
				{
					RegionCatalog.Logger.LogError(StringTable.GetString2(1544430479), new object[]
					{
						item.FilePath
					});
					// Fallback when the drive check or copy throws. The file is unlocked, access
					// is granted, it is marked quarantined and optionally deleted, but no archive
					// is made.
					FileLockHelper fileLock = null;
					SharedFileHandle sharedHandle = null;
					try
					{
						fileLock = new FileLockHelper();
						fileLock.ReleaseLock(item.FilePath, FileLockHelper.LockMode.Unlock);
						sharedHandle = new SharedFileHandle(item.FilePath, SharedFileHandle.HandleMode.Unlock);
						try
						{
							sharedHandle.GrantAccess(3u, 268435456, StringTable.GetString2(1544430566));
						}
						catch (System.Exception ex)
						{
							RegionCatalog.Logger.LogError(StringTable.GetString2(1544430585) + ex.Message, new object[0]);
						}
						sharedHandle.SetState(item.FilePath, SharedFileHandle.HandleMode.Quarantined);
						if (deleteOriginal)
						{
							System.IO.File.Delete(item.FilePath);
						}
					}
					catch (System.Exception ex2)
					{
						RegionCatalog.Logger.LogError(StringTable.GetString2(1544429644) + ex2.Message, new object[0]);
						result = false;
					}
					finally
					{
						fileLock = null;
						sharedHandle = null;
					}
				}
				// Runs on both the normal and the fallback path. The return value becomes the
				// outcome of the database insert.
				if (recordEntry)
				{
					result = this.InsertRecord(archiveName, archivePath, item.FilePath, item.Infectedby, item.ScanArea);
				}
				else
				{
					result = true;
				}
				archivePath = string.Empty;
				copyPath = string.Empty;
				hashedName = string.Empty;
			}
			if (redirectionDisabled)
			{
				NativeMethods.RevertFsRedirection();
			}
		}
		catch (System.Exception ex3)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544429742), ex3.Message);
		}
		return result;
    }
    private bool EnsureCacheDirectory(ref string name)
    {
        try
        {
			this.currentDirectory = this.GetCacheDirectory();
			if (!System.IO.Directory.Exists(this.currentDirectory))
			{
				System.IO.Directory.CreateDirectory(this.currentDirectory);
			}
			return true;
        }
		catch (System.Exception e)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544429785), e);
		}
		return false;
    }
    /// <summary>
    /// The original path is lower-cased and its single quotes are doubled before being placed in
    /// the SQL text. For example, C:\A'b.exe becomes c:\a''b.exe.
    /// </summary>
    public bool InsertRecord(string archiveName, string archivePath, string originalPath, string infectedBy, TotalSecurityEngine.Base.cEnums.eScanAreas scanArea)
    {
		bool result = false;
		try
		{
			uint existingId = this.database.ExecuteScalar(string.Format(StringTable.GetString2(1544429828), originalPath.ToLower().Replace("'", "''")));
			// When a record for the same path already exists, its id is used in a second statement
			// before the new row is added.
			if (existingId > 0u)
			{
				this.database.ExecuteScalar(string.Format(StringTable.GetString2(1544429886), existingId));
			}
			// The new row is added only to the in-memory table. The timestamp is local time.
			System.Data.DataRow dataRow = this.database.TableData.Tables[0].NewRow();
			dataRow[StringTable.GetString2(1544429925)] = archiveName;
			dataRow[StringTable.GetString2(1544429937)] = archivePath;
			dataRow[StringTable.GetString2(1544429950)] = System.DateTime.Now;
			dataRow[StringTable.GetString2(1544429962)] = scanArea.ToString();
			dataRow[StringTable.GetString2(1544429974)] = originalPath;
			dataRow[StringTable.GetString2(1544429980)] = infectedBy;
			this.database.TableData.Tables[0].Rows.Add(dataRow);
			dataRow = null;
			result = true;
		}
		catch (System.Exception e2)
		{
			result = false;
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544429994), e2);
		}
		return result;
    }
    /// <summary>
    /// Returns an empty list when the query yields no table or throws.
    /// </summary>
    public System.Collections.Generic.List<ScanResultItem> LoadEntries()
    {
        System.Collections.Generic.List<ScanResultItem> result = new System.Collections.Generic.List<ScanResultItem>();
        try
        {
			System.Data.DataSet data = this.database.ExecuteQuery(StringTable.GetString2(1544430037));
			if (data != null && data.Tables.Count > 0)
			{
				System.Collections.Generic.IEnumerable<System.Data.DataRow> source = 
					System.Linq.Enumerable.Cast<System.Data.DataRow>(data.Tables[0].Rows);
				result = System.Linq.Enumerable.ToList<ScanResultItem>(System.Linq.Enumerable.Select<System.Data.DataRow, ScanResultItem>(
					source, 
					row => new ScanResultItem
					{
						ScanId = System.Convert.ToInt32(row[StringTable.GetString2(1544431302)]),
						sQname = row[StringTable.GetString2(1544429980)].ToString(),
						sQResotePath = row[StringTable.GetString2(1544429974)].ToString(),
						sQDate = row[StringTable.GetString2(1544430925)].ToString(),
						sQMD5Name = row[StringTable.GetString2(1544429925)].ToString(),
						Location = row[StringTable.GetString2(1544429937)].ToString()
					}));
			}
			data = null;
        }
        catch (System.Exception e)
        {
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544431175), e);
        }
		return result;
    }
    internal void DeleteEntry(int entryId)
    {
		try
		{
			System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
			list.Add(entryId);
			this.DeleteEntries(list);
		}
		catch (System.Exception e)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544431217), e);
		}
    }
    /// <summary>
    /// All ids go into a single query. Each row is handled separately, so one failing row does not
    /// stop the rest.
    /// </summary>
    internal void DeleteEntries(System.Collections.Generic.List<int> entryIds)
    {
        ScanResultItem item = null;
		System.Data.DataSet dataSet = null;
		try
		{
            string queryFormat = StringTable.GetString2(1544431253);
            string separator = StringTable.GetString2(1544452998);
			string sql = string.Format(queryFormat, string.Join(separator, 
				System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<int, string>(entryIds, 
				id => id.ToString()))));
			dataSet = this.database.ExecuteQuery(sql);
			if (dataSet.Tables[0].Rows.Count > 0)
			{
				foreach (System.Data.DataRow dataRow in dataSet.Tables[0].Rows)
				{
					item = null;
					try
					{
						item = new ScanResultItem();
						item.ScanId = System.Convert.ToInt32(dataRow[StringTable.GetString2(1544431302)]);
						item.Location = System.Convert.ToString(dataRow[StringTable.GetString2(1544429937)]);
						item.sQname = System.Convert.ToString(dataRow[StringTable.GetString2(1544429925)]);
						this.database.ExecuteNonQuery(string.Format(StringTable.GetString2(1544431309), item.ScanId));
						// Several records can share one archive name, because the name comes from
						// the path hash. The archive file is removed only when no record still
						// refers to it. Errors while deleting the file are ignored.
						uint remaining = this.database.ExecuteScalar(string.Format(
							StringTable.GetString2(1544431355), 
							item.sQname.ToLower()));
						if (remaining == 0u && System.IO.File.Exists(item.Location))
						{
							try
							{
								System.IO.File.SetAttributes(item.Location, System.IO.FileAttributes.Normal);
								System.IO.File.Delete(item.Location);
							}
							catch (System.Exception)
							{
							}
						}
					}
					catch (System.Exception e)
					{
						RegionCatalog.Logger.LogError(StringTable.GetString2(1544431417), e);
					}
					finally
					{
						item = null;
					}
				}
			}
		}
		catch (System.Exception e2)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544431479), e2);
		}
		finally
		{
			dataSet = null;
		}
    }
    /// <summary>
    /// originalDriveAvailable is reset to true on every call and set to false only when restoring
    /// to the original location finds its drive root missing.
    /// </summary>
    internal void RestoreEntry(int entryId, string targetDirectory, bool restoreToOriginal, ref bool accessDenied, ref bool originalDriveAvailable)
    {
		try
		{
			originalDriveAvailable = true;
            ScanResultItem item = null;
			System.Data.DataSet dataSet = null;
			item = null;
			try
			{
				string sql = string.Format(StringTable.GetString2(1544431518), entryId.ToString());
				dataSet = this.database.ExecuteQuery(sql);
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					item = new ScanResultItem();
					// If several rows match, the values from the last row are the ones used.
					foreach (System.Data.DataRow dataRow in dataSet.Tables[0].Rows)
					{
						item.ScanId = entryId;
						item.Location = System.Convert.ToString(dataRow[StringTable.GetString2(1544429937)]);
						item.sQResotePath = System.Convert.ToString(dataRow[StringTable.GetString2(1544429974)]);
						item.sQname = System.Convert.ToString(dataRow[StringTable.GetString2(1544429925)]);
					}
					if (System.IO.File.Exists(item.Location))
					{
						// Extraction goes into a new temporary folder beside the archive. That
						// folder is deleted afterwards whether or not the restore succeeded.
						string extractDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(item.Location), RegionCatalog.GetRandomName());
						if (FileArchiver.ExtractZipAndFlagAccessFailure(item.Location, extractDirectory, RegionCatalog.QuarantinePassword, ref accessDenied) && !accessDenied)
						{
							try
							{
								if (restoreToOriginal)
								{
									string pathRoot = System.IO.Path.GetPathRoot(item.sQResotePath);
									if (System.IO.Directory.Exists(pathRoot))
									{
										this.RestoreFile(extractDirectory, item.sQname.Replace(RegionCatalog.QuarantineExtension, string.Empty), item);
									}
									else
									{
										originalDriveAvailable = false;
									}
								}
								else
								{
									// Restoring elsewhere keeps only the original file name and
									// places it in targetDirectory.
									string fileName = System.IO.Path.GetFileName(item.sQResotePath);
									item.sQResotePath = System.IO.Path.Combine(targetDirectory, fileName);
									this.RestoreFile(extractDirectory, item.sQname.Replace(RegionCatalog.QuarantineExtension, string.Empty), item);
								}
							}
							catch (System.Exception e2)
							{
								RegionCatalog.Logger.LogError(StringTable.GetString2(1544431596), e2);
							}
						}
						System.IO.Directory.Delete(extractDirectory, true);
					}
				}
			}
			catch (System.Exception e3)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544430633), e3);
			}
			finally
			{
				item = null;
				dataSet = null;
			}
		}
		catch (System.Exception e4)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544430668), e4);
		}
    }
    /// <summary>
    /// Returns the id of the last matching row, or 0 when nothing matches or an error occurs. This
    /// method always restores to the original path.
    /// </summary>
    public int RestoreEntryByName(string name, ref bool accessDenied)
    {
		int result = 0;
		try
		{
            ScanResultItem item = null;
            System.Data.DataSet dataSet = null;
			string extractDirectory = null;
			dataSet = null;
			item = null;
			try
			{
				string sql = string.Format(StringTable.GetString2(1544430714), name.ToLower().Replace("'", "''"));
				dataSet = this.database.ExecuteQuery(sql);
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					item = new ScanResultItem();
					foreach (System.Data.DataRow dataRow in dataSet.Tables[0].Rows)
					{
						result = System.Convert.ToInt32(dataRow[StringTable.GetString2(1544431302)]);
						item.ScanId = System.Convert.ToInt32(dataRow[StringTable.GetString2(1544431302)]);
						item.Location = System.Convert.ToString(dataRow[StringTable.GetString2(1544429937)]);
						item.sQResotePath = System.Convert.ToString(dataRow[StringTable.GetString2(1544429974)]);
						item.sQname = System.Convert.ToString(dataRow[StringTable.GetString2(1544429925)]);
					}
					if (System.IO.File.Exists(item.Location))
					{
						extractDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(item.Location), RegionCatalog.GetRandomName());
						if (FileArchiver.ExtractZipAndFlagAccessFailure(item.Location, extractDirectory, RegionCatalog.QuarantinePassword, ref accessDenied) && !accessDenied)
						{
							try
							{
								this.RestoreFile(extractDirectory, item.sQname.Replace(RegionCatalog.QuarantineExtension, string.Empty), item);
							}
							catch (System.Exception e2)
							{
								RegionCatalog.Logger.LogError(StringTable.GetString2(1544431596), e2);
							}
						}
						System.IO.Directory.Delete(extractDirectory, true);
					}
				}
			}
			catch (System.Exception e3)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544430633), e3);
			}
			finally
			{
				item = null;
				dataSet = null;
			}
		}
		catch (System.Exception e4)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544430668), e4);
		}
		return result;
    }
    /// <summary>
    /// fileName is the archive name with the quarantine extension removed, which matches the hashed
    /// name of the file inside the archive.
    /// </summary>
    private void RestoreFile(string extractDirectory, string fileName, ScanResultItem item)
    {
		try
		{
			try
			{
				string directoryName = System.IO.Path.GetDirectoryName(item.sQResotePath);
				if (!DirectoryChecks.DirectoryExists(directoryName))
				{
					System.IO.Directory.CreateDirectory(directoryName);
				}
				// An existing file at the destination is never overwritten.
				if (!DirectoryChecks.FileExists(item.sQResotePath))
				{
					if (DirectoryChecks.FileExists(System.IO.Path.Combine(extractDirectory, fileName)))
					{
						System.IO.File.Copy(System.IO.Path.Combine(extractDirectory, fileName), item.sQResotePath, true);
					}
					else
					{
						// If the archive did not contain the expected file, an empty file is
						// created at the destination instead.
						System.IO.File.Create(item.sQResotePath).Dispose();
					}
				}
			}
			catch (System.UnauthorizedAccessException e2)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544430807) + item.sQResotePath, e2);
			}
			catch (System.Exception e3)
			{
				RegionCatalog.Logger.LogError(StringTable.GetString2(1544430876) + item.sQResotePath, e3);
			}
		}
		catch (System.Exception e4)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544430633), e4);
		}
    }
}
