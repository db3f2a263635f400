using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;

// The tests restore and delete quarantined items through the internal members below.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TotalSecurity.Tests")]

/// <summary>
/// Moves infected files into a password-protected store under the quarantine folder and keeps one
/// QDetails row per quarantined source path, used to list, delete and restore items.
/// </summary>
public sealed class QuarantineManager
{
    /// <summary>
    /// for absoulte path
    /// </summary>
    private string quarantineFolder;

    /// <summary>
    /// for directory path
    /// </summary>
    private string backupDirectory;

    /// <summary>
    /// database model
    /// </summary>
    public SqliteDatabase database = new SqliteDatabase();

    private ScanUtils scanUtils = new ScanUtils();

    /// <summary>
    /// constructor
    /// </summary>
    public QuarantineManager()
    {
        try
        {
            // The database lives in the log directory and is created empty on first run, so the
            // table check below must run against a fresh file too.
            string _mFQuarantineDetailedDb = System.IO.Path.Combine(scanUtils.GetLogDirectory(), "Cuarentena.db");
            if (!(File.Exists(_mFQuarantineDetailedDb)))
            {
                SQLiteConnection.CreateFile(_mFQuarantineDetailedDb);
            }
            database.ConnectDatabaseFile(_mFQuarantineDetailedDb);
            if (database.GetConnection().State == ConnectionState.Closed)
            {
                database.GetConnection().Open();
            }
            // The table is created only when the schema lists no QDetails table; the IF NOT EXISTS
            // clause keeps the statement harmless if that check misses it.
            if (database.GetConnection().GetSchema("Tables").Select("Table_Name = 'QDetails'").Length == 0)
            {
                database.ExecuteNonQuery2("CREATE TABLE IF NOT EXISTS [QDetails] ( [ID] integer PRIMARY KEY ASC AUTOINCREMENT,QName varchar ,[QLoc] varchar ,[QTime] datetime ,[QType] varchar,[QRP] varchar,[QNM] varchar);");
            }
            // The connection used for setup is closed and replaced, so later queries run on a new
            // connection built from the same connection string.
            if (database.GetConnection().State == ConnectionState.Open)
            {
                database.GetConnection().Close();
            }
            //////// Sets the dataset and adapter///////
            database.Connection = new SQLiteConnection(database.GetConnectionString());
            // No row has ID 0 under AUTOINCREMENT, so this fills an empty table with the QDetails
            // columns; InsertQuarantineRecord adds new rows to it.
            database.FillDataSet("select ID,QName,QLoc,QTime,QType,QRP,QNM from QDetails where ID=0");
        }
        catch (Exception _mX)
        {
            // Any setup failure is only logged, so the manager can still be constructed with no
            // usable dataset, and later inserts then fail inside their own catch.
            RegionCatalog.Logger.LogError("cQuarantineItems|cQuarantineItems|error", _mX);
        }
    }

    public string GetQuarantineFolder()
    {
        // The folder is resolved lazily, so a path given to SetQuarantineFolder before first use
        // wins; passing null or empty there falls back to the default again.
        if (string.IsNullOrEmpty(quarantineFolder))
        {
            quarantineFolder = System.IO.Path.Combine(scanUtils.GetLogDirectory(), RegionCatalog.QuarantineFolderName);
        }
        return quarantineFolder;
    }

    public void SetQuarantineFolder(string orPath)
    {
        quarantineFolder = orPath;
    }

    /// <summary>
    /// Quarantine the file
    /// </summary>
    /// <param name="infectedItemsFiles"></param>
    public void QuarantineInfectedItems<T>(ref List<cInfectedItemData> infectedItemsFiles, int active_Engine)
    {
        try
        {
            int quarantinedFiles = 0;
            // With no active engine nothing is touched and every item keeps its current status.
            if (active_Engine > 0)
            {
                foreach (cInfectedItemData file in infectedItemsFiles)
                {
                    // Each item waits here while the scan is paused and stops the loop when it is
                    // stopped, so items after the stop keep their previous status.
                    if (RegionCatalog.IsScanPaused)
                        RegionCatalog.ScanPauseEvent.WaitOne();

                    if (RegionCatalog.IsScanStopped)
                        break;

                    // Items already cleaned, excluded, skipped or ignored are passed over, so
                    // running this twice on one list does not quarantine them again.
                    if (file.oFinalStatus == cEnums.eActionToPerform.Cleaned || file.oFinalStatus == cEnums.eActionToPerform.Exclude
                        || file.ActionPerformed == cEnums.eActionToPerform.Skipped || file.ActionPerformed == cEnums.eActionToPerform.Ignored)
                    {
                        continue;
                    }

                    // An exclusion adds the path to the ignore list instead of moving the file;
                    // the file stays where it is.
                    if (file.ActionToPerformStatic == eActionTakenType.EXCLUSION)
                    {
                        bool _mAddedSuccively = true;
                        RegionCatalog.ScanHistory.AddIgnoreEntries(file.FilePath, cEnums.eIgnoreListType.Files, true, out _mAddedSuccively);
                        file.ActionPerformed = cEnums.eActionToPerform.Exclude;
                        file.oFinalStatus = cEnums.eActionToPerform.Exclude;
                    }
                    else
                    {
                        // The owning process is ended first, since a file held open by a running
                        // process may not copy or delete.
                        ScanUtils.KillProcessForItem(file);
                        bool _mDeleted = false;
                        if (QuarantineFile(file, ref _mDeleted, true))
                        {
                            quarantinedFiles += 1;
                            file.ActionPerformed = cEnums.eActionToPerform.Quarantine;
                            file.oFinalStatus = cEnums.eActionToPerform.Quarantine;
                        }
                        else
                        {
                            // On failure only ActionPerformed changes, so oFinalStatus keeps the
                            // value it had before.
                            file.ActionPerformed = cEnums.eActionToPerform.QuarantineFailed;
                        }
                    }
                }
            }
        }
        catch (Exception _mX)
        {
            RegionCatalog.Logger.LogError("cQuarantineItems|QuarantineItem|error", _mX);
        }
    }

    /// <summary>
    /// Quarantine the file
    /// </summary>
    public bool QuarantineFile(cInfectedItemData infectedTaskItem, ref bool qDeletedwithoutQt, bool deleteFile)
    {
        // Returns true only once a database row is written, or when the file is deleted without
        // quarantine. A false result can still leave a copy in the quarantine folder.
        bool result = false;
        bool recordInDatabase = true;
        bool redirectionDisabled = false;
        string orgFileName, encryptedname, orFileNameWithExtension, qtFileName;
        FileInfo orgFile;
        Exception _mX;
        try
        {
            // The stored name comes from the source path, so quarantining the same path twice
            // reuses the same quarantine file name.
            orgFileName = BinarySerializer.GetHashName(infectedTaskItem.FilePath);
            // The result of CreateBackupDir is overwritten later, so a folder that cannot be
            // created shows up only as a failed copy.
            result = CreateBackupDir(ref orgFileName);
            encryptedname = System.IO.Path.Combine(GetQuarantineFolder(), orgFileName);
            orFileNameWithExtension = System.IO.Path.Combine(GetQuarantineFolder(), orgFileName + RegionCatalog.QuarantineExtension);
            qtFileName = string.Format("{0}{1}", orgFileName, RegionCatalog.QuarantineExtension);
            // A path that is not found directly may live under a redirected system folder;
            // redirection is turned off only in that case and turned back on before returning.
            if (!File.Exists(infectedTaskItem.FilePath))
            {
                if (scanUtils.RequiresFsRedirection(infectedTaskItem.FilePath))
                {
                    NativeMethods.DisableFsRedirection();
                    redirectionDisabled = true;
                }
            }

            if (File.Exists(infectedTaskItem.FilePath))
            {
                orgFile = new FileInfo(infectedTaskItem.FilePath);

                try
                {
                    // The free-space check uses the drive of the source file, which is not always
                    // the drive of the quarantine folder.
                    var qtFolderDrive = new System.IO.DriveInfo(Path.GetPathRoot(orgFile.FullName));
                    if (qtFolderDrive != null)
                    {
                        // With too little free space nothing is copied, result stays false and a
                        // row is still recorded below for an archive that was never written.
                        if (qtFolderDrive.AvailableFreeSpace > orgFile.Length)
                        {
                            // The plain copy is made first and then zipped with the quarantine
                            // password into the .QT path next to it.
                            orgFile.CopyTo(encryptedname); //copy to quarantine location
                            if (File.Exists(encryptedname))
                            {
                                //Encrypt and write qt file at .QT path 
                                Archiver.ZipFileWithPassword(encryptedname, orFileNameWithExtension, RegionCatalog.QuarantinePassword);
                                try
                                {
                                    // Attributes are cleared so a read-only or system flag does
                                    // not block the later delete; a failure here is only logged.
                                    File.SetAttributes(orFileNameWithExtension, FileAttributes.Normal);
                                    File.SetAttributes(infectedTaskItem.FilePath, FileAttributes.Normal);
                                }
                                catch (Exception _mX1)
                                {
                                    _mX = _mX1;
                                    RegionCatalog.Logger.LogInfo("cQuarantineItems:unable to set arrtibutes : {0}", infectedTaskItem.FilePath);
                                }
                                // When deleteFile is false the source file stays, but the item is
                                // still recorded as quarantined.
                                if (deleteFile)
                                {
                                    orgFile.Delete();
                                }
                                orgFile = null;
                                result = true;
                            }
                            else
                            {
                                RegionCatalog.Logger.LogInfo("cQuarantineItems:Failed to copy file : {0}", infectedTaskItem.FilePath);
                            }
                        }
                    }
                    else
                    {
                        // The else branch runs only when DriveInfo is null. In that case the file
                        // is deleted without a quarantine copy and no database row is written.
                        recordInDatabase = false;
                        qDeletedwithoutQt = true;
                        try
                        {
                            File.SetAttributes(orFileNameWithExtension, FileAttributes.Normal);
                            File.SetAttributes(infectedTaskItem.FilePath, FileAttributes.Normal);
                        }
                        catch (Exception _mX2)
                        {
                            _mX = _mX2;
                            RegionCatalog.Logger.LogInfo("cQuarantineItems:unable to set arrtibutes : {0}", infectedTaskItem.FilePath);
                        }
                        orgFile.Delete();
                    }
                    qtFolderDrive = null;
                }
                catch (Exception)
                {
                    // On a copy, zip or delete failure, the file's protection is removed and an
                    // allowed entry is added for Administrators, then the delete is tried again.
                    RegionCatalog.Logger.LogInfo("cQuarantineItems:Failed to delete file, again try and set addition permission: {0}", infectedTaskItem.FilePath);
                    SecurityDescriptor descriptor = null;
                    AclEditor aclEditor = null;
                    try
                    {
                        descriptor = new SecurityDescriptor();
                        descriptor.ApplyProtection(infectedTaskItem.FilePath, SecurityDescriptor.ProtectionLevel.Unprotected);
                        aclEditor = new AclEditor(infectedTaskItem.FilePath, 2);

                        try
                        {
                            aclEditor.InsertAllowedAce(3, 268435456, "Administrators");
                        }
                        catch (Exception _mX4)
                        {
                            RegionCatalog.Logger.LogInfo("QuarantineFolderItem()|error c.InsertAllowedAce(3, 268435456, Administrators):" + _mX4.Message);
                        }
                        aclEditor.ApplyTo(infectedTaskItem.FilePath, 2);

                        if (deleteFile)
                        {
                            File.Delete(infectedTaskItem.FilePath);
                        }
                    }
                    catch (Exception _mX5)
                    {
                        // If this retry also fails, result is set to false here, but the database
                        // insert below can still set it back to true.
                        RegionCatalog.Logger.LogInfo("cQuarantineItems()|file traces found before removing folders, delete file failed|error:" + _mX5.Message);
                        result = false;
                    }
                    finally
                    {
                        descriptor = null;
                        aclEditor = null;
                    }
                }
                // A row is written even when the copy failed. In that case QLoc points to an
                // archive that may not exist.
                if (recordInDatabase)
                {
                    result = InsertQuarantineRecord(qtFileName, orFileNameWithExtension, infectedTaskItem.FilePath, infectedTaskItem.Infectedby, infectedTaskItem.ScanArea);
                }
                else
                {
                    result = true;
                }
                orFileNameWithExtension = string.Empty;
                encryptedname = string.Empty;
                orgFileName = string.Empty;
            }
            // Redirection is restored only on the normal path; an exception thrown after it was
            // turned off skips this revert.
            if (redirectionDisabled)
            {
                NativeMethods.RevertFsRedirection();
            }
        }
        catch (Exception _mX6)
        {
            _mX = _mX6;
            RegionCatalog.Logger.LogInfo("cQuarantineItems|QuarantineFiles|error", _mX.Message);
        }
        return result;
    }

    /// <summary>
    /// to create directory
    /// </summary>
    private bool CreateBackupDir(ref string name)
    {
        bool result;
        try
        {
            if (!Directory.Exists(backupDirectory = GetQuarantineFolder()))
            {
                Directory.CreateDirectory(backupDirectory);
            }
            result = true;
        }
        catch (Exception _mX)
        {
            RegionCatalog.Logger.LogError("cQuarantineItems|CreateBackupDir|error", _mX);
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Method to perform Insert QDetails record
    /// </summary>
    public bool InsertQuarantineRecord(string orgFileName, string reqQTFIle, string sFileLocaleString, string threatName, cEnums.eScanAreas scanArea)
    {
        bool flag = false;
        uint iVal;

        try
        {
            //DELETE DUPLICATE RECORD USING ID IF FOUND
            iVal = database.GetScalarUInt(string.Format("select ID from QDetails where lower(QRP) ='{0}'", sFileLocaleString.ToLower().Replace("'", "''")));
            if (iVal != 0)
            {
                database.GetScalarUInt(string.Format("Delete from QDetails where Id ={0}", iVal));
            }

            DataRow QtRowddColumns;
            // The new row is only added to the in-memory table filled by the constructor. Whether
            // it reaches the database file depends on SqliteDatabase.
            QtRowddColumns = database.DataSet.Tables[0].NewRow();
            QtRowddColumns["QName"] = orgFileName;
            QtRowddColumns["QLoc"] = reqQTFIle;
            QtRowddColumns["QTime"] = DateTime.Now;
            QtRowddColumns["QType"] = scanArea.ToString();
            QtRowddColumns["QRP"] = sFileLocaleString;
            QtRowddColumns["QNM"] = threatName;
            database.DataSet.Tables[0].Rows.Add(QtRowddColumns);
            QtRowddColumns = null;
            flag = true;
        }
        catch (Exception _mX)
        {
            flag = false;
            RegionCatalog.Logger.LogError("cQuarantineItems|InsertItemsInDB|error", _mX);

        }
        return flag;
    }

    public List<ScanQueueItem> GetQuarantineItems()
    {
        List<ScanQueueItem> listQtDetails = new List<ScanQueueItem>();
        try
        {
            // Newest items come first. QTime is cast to text, so sQDate holds whatever string the
            // stored value had.
            DataSet _mQuartiline = database.SelectData2("select ID, QType, Cast(QTime as VarChar) as QDate, QName , QLoc,QRP,QNM  from QDetails order by ID desc");
            // On an empty table or a failed query the caller gets an empty list, never null.
            if (_mQuartiline != null && _mQuartiline.Tables.Count > 0)
            {
                listQtDetails = _mQuartiline.Tables[0].Rows.Cast<DataRow>().Select(r => new ScanQueueItem()
                {
                    QueueId = Convert.ToInt32(r["ID"]),
                    sQname = r["QNM"].ToString(),
                    sQResotePath = r["QRP"].ToString(),
                    sQDate = r["QDate"].ToString(),
                    sQMD5Name = r["QName"].ToString(),
                    Location = r["QLoc"].ToString()
                }).ToList();
            }
            _mQuartiline = null;
        }
        catch (Exception _mX)
        {
            RegionCatalog.Logger.LogError("cQuarantineItems|ShowQuarantineDetails|", _mX);
        }
        return listQtDetails;
    }

    internal void DeleteQuarantineById(int qID)
    {
        try
        {
            // Wraps one ID in a list so single and bulk deletes share one path.
            List<int> a = new List<int>();
            a.Add(qID);
            DeleteQuarantineByIds(a);
        }
        catch (Exception _mX)
        {
            RegionCatalog.Logger.LogError("cQuarantine|DeleteQuarantine|", _mX);
        }
    }

    /// <summary>
    /// Deletes the file from quarantine
    /// </summary>
    /// <param name="qIDs"></param>
    internal void DeleteQuarantineByIds(List<int> qIDs)
    {
        ScanQueueItem sQID;
        DataSet lstQtDetails = null;
        try
        {
            string strQuery = "SELECT * FROM QDetails WHERE ID IN ({0})";
            // With an empty ID list this builds "IN ()". The query then fails and the error is
            // only logged.
            strQuery = string.Format(strQuery, string.Join(",", qIDs.Select(x => x.ToString()).ToArray()));
            lstQtDetails = database.SelectData2(strQuery);
            if (lstQtDetails.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in lstQtDetails.Tables[0].Rows)
                {
                    sQID = null;
                    try
                    {
                        sQID = new ScanQueueItem();
                        sQID.QueueId = Convert.ToInt32(dr["ID"]);
                        sQID.Location = Convert.ToString(dr["QLoc"]);
                        sQID.sQname = Convert.ToString(dr["QName"]);
                        // The row is deleted before its file, so a failed file delete leaves an
                        // orphan file but never a row without an archive.
                        database.ExecuteNonQuery2(string.Format("DELETE FROM QDetails WHERE ID = {0}", sQID.QueueId));

                        //DELETE FILE IF NAME NOT FOUND IN DATABASE
                        uint iVal = database.GetScalarUInt(string.Format("select Count(QName) from QDetails where lower(QName) ='{0}'", sQID.sQname.ToLower().Replace("'", "''")));
                        if (iVal == 0 && System.IO.File.Exists(sQID.Location))
                        {
                            try
                            {
                                File.SetAttributes(sQID.Location, FileAttributes.Normal);
                                File.Delete(sQID.Location);
                            }
                            catch (Exception _mX1)
                            {
                                // A failed file delete is silently ignored and the row stays
                                // deleted.
                                Exception _mX = _mX1;
                            }
                        }
                    }
                    catch (Exception _mX)
                    {
                        RegionCatalog.Logger.LogError("cQuarantineItems|DeleteQuarantine|in data row loop|", _mX);
                    }
                    finally
                    {
                        sQID = null;
                    }
                }
            }
        }
        catch (Exception _mX)
        {
            RegionCatalog.Logger.LogError("cQuarantineItems|DeleteQuarantine|", _mX);
        }
        finally
        {
            lstQtDetails = null;
        }
    }

    /// <summary>
    /// Restores the corresponding quaruntined file
    /// </summary>
    internal void RestoreQuarantineById(int qID, string restoreFolder, bool overwrite, ref bool extractFailed, ref bool restorePathFound)
    {
        ScanQueueItem sQID;
        bool errorOccured;
        Exception _mX;
        try
        {
            // restorePathFound stays true unless overwrite is set and the drive of the original
            // path is missing.
            restorePathFound = true;
            DataSet lstQtDetails = null;
            sQID = null;
            try
            {
                string strQuery = "SELECT ID, QType, QTime, QName , QLoc,QRP,QNM  from QDetails WHERE ID = {0}";
                strQuery = string.Format(strQuery, qID.ToString());
                lstQtDetails = database.SelectData2(strQuery);
                // The errorOccured flag holds success conditions here (row found, file exists,
                // extract worked), not errors.
                errorOccured = lstQtDetails.Tables[0].Rows.Count > 0;
                if (errorOccured)
                {
                    sQID = new ScanQueueItem();
                    foreach (DataRow dr in lstQtDetails.Tables[0].Rows)
                    {
                        sQID.QueueId = qID;
                        sQID.Location = Convert.ToString(dr["QLoc"]);
                        sQID.sQResotePath = Convert.ToString(dr["QRP"]);
                        sQID.sQname = Convert.ToString(dr["QName"]);
                    }
                    errorOccured = File.Exists(sQID.Location);
                    if (errorOccured)
                    {

                        // The archive is extracted into a randomly named folder next to it, and
                        // that folder is removed recursively once the restore is done.
                        string filepath = System.IO.Path.Combine(Path.GetDirectoryName(sQID.Location), RegionCatalog.GetRandomName());
                        errorOccured = Archiver.ExtractZipFileReportingFull(sQID.Location, filepath, RegionCatalog.QuarantinePassword, ref extractFailed);
                        if (errorOccured)
                        {
                            // extractFailed is set by the archiver and is expected to signal a
                            // wrong password or a broken archive. Only when it stays false is the
                            // file copied out.
                            errorOccured = extractFailed;
                            if (!errorOccured)
                            {
                                try
                                {
                                    // overwrite means restore to the original path. Otherwise the
                                    // file goes to restoreFolder under its original file name.
                                    errorOccured = overwrite;
                                    if (errorOccured)
                                    {
                                        string drive = Path.GetPathRoot(sQID.sQResotePath);
                                        errorOccured = Directory.Exists(drive);
                                        if (errorOccured)
                                        {
                                            // The entry inside the archive is QName with the
                                            // quarantine extension removed.
                                            RestoreFile(filepath, sQID.sQname.Replace(RegionCatalog.QuarantineExtension, string.Empty), sQID);
                                        }
                                        else
                                        {
                                            restorePathFound = false;
                                        }
                                    }
                                    else
                                    {
                                        string fname = Path.GetFileName(sQID.sQResotePath);
                                        sQID.sQResotePath = System.IO.Path.Combine(restoreFolder, fname);
                                        RestoreFile(filepath, sQID.sQname.Replace(RegionCatalog.QuarantineExtension, string.Empty), sQID);
                                    }
                                }
                                catch (Exception _mX1)
                                {
                                    _mX = _mX1;
                                    RegionCatalog.Logger.LogError("cQuarantine|RestoreQuarantine| in lstQtDetails loop|", _mX);
                                }
                            }
                        }
                        // This runs even when extraction failed; an exception here lands in the
                        // outer catch and is only logged.
                        Directory.Delete(filepath, true);
                    }
                }
            }
            catch (Exception _mX1)
            {
                _mX = _mX1;
                RegionCatalog.Logger.LogError("cQuarantine|RestoreQuarantine|", _mX);
            }
            finally
            {
                sQID = null;
                lstQtDetails = null;
            }
        }
        catch (Exception _mX1)
        {
            _mX = _mX1;
            RegionCatalog.Logger.LogError("cQuarantineItems|RestoreQuarantine|", _mX);
        }
    }

    /// <summary>
    /// Restore using the sFileLocaleString as string match.
    /// </summary>
    /// <param name="sFileLocaleString"></param>
    public int RestoreQuarantineByPath(string sFileLocaleString, ref bool invalidZipPass)
    {
        // Returns the ID of the last matching row, or 0 when nothing matched or the lookup failed.
        ScanQueueItem sQID;
        bool errorOccured;
        Exception _mX;

        int qID = 0;
        DataSet lstQtDetails = null;
        sQID = null;
        try
        {
            // The path is matched without case and with single quotes doubled. Only the last
            // matching row is used.
            string strQuery = "SELECT ID, QType, QTime, QName , QLoc,QRP,QNM  from QDetails WHERE lower(QRP) ='{0}'";
            strQuery = string.Format(strQuery, sFileLocaleString.ToLower().Replace("'", "''"));
            lstQtDetails = database.SelectData2(strQuery);
            errorOccured = lstQtDetails.Tables[0].Rows.Count > 0;
            if (errorOccured)
            {
                sQID = new ScanQueueItem();
                foreach (DataRow dr in lstQtDetails.Tables[0].Rows)
                {
                    qID = System.Convert.ToInt32(dr["ID"]);
                    sQID.QueueId = Convert.ToInt32(dr["ID"]);
                    sQID.Location = Convert.ToString(dr["QLoc"]);
                    sQID.sQResotePath = Convert.ToString(dr["QRP"]);
                    sQID.sQname = Convert.ToString(dr["QName"]);
                }
                errorOccured = System.IO.File.Exists(sQID.Location);
                if (errorOccured)
                {

                    string filepath = System.IO.Path.Combine(Path.GetDirectoryName(sQID.Location), RegionCatalog.GetRandomName());
                    errorOccured = Archiver.ExtractZipFileReportingFull(sQID.Location, filepath, RegionCatalog.QuarantinePassword, ref invalidZipPass);
                    if (errorOccured)
                    {
                        errorOccured = invalidZipPass;
                        if (!errorOccured)
                        {
                            try
                            {
                                RestoreFile(filepath, sQID.sQname.Replace(RegionCatalog.QuarantineExtension, string.Empty), sQID);
                            }
                            catch (Exception _mX1)
                            {
                                _mX = _mX1;
                                RegionCatalog.Logger.LogError("cQuarantine|RestoreQuarantine| in lstQtDetails loop|", _mX);
                            }
                        }
                    }
                    Directory.Delete(filepath, true);

                }
            }
        }
        catch (Exception _mX1)
        {
            _mX = _mX1;
            RegionCatalog.Logger.LogError("cQuarantine|RestoreQuarantine|", _mX);
        }
        finally
        {
            sQID = null;
            lstQtDetails = null;
        }
        return qID;
    }

    private void RestoreFile(string filepath, string fileName, ScanQueueItem sQID)
    {
        string strPath;
        Exception _mX;
        try
        {
            // A missing target folder is created. An existing target file is never overwritten, so
            // restoring onto a present file does nothing.
            strPath = Path.GetDirectoryName(sQID.sQResotePath);
            if (!FileExistenceChecker.DirectoryExists(strPath))
            {
                System.IO.Directory.CreateDirectory(strPath);
            }
            if (!FileExistenceChecker.FileExists(sQID.sQResotePath))
            {
                if (FileExistenceChecker.FileExists(System.IO.Path.Combine(filepath, fileName)))
                {
                    System.IO.File.Copy(System.IO.Path.Combine(filepath, fileName), sQID.sQResotePath, true);
                }
                else
                {
                    // If the extracted entry is missing, an empty file is created at the target
                    // path in its place.
                    System.IO.File.Create(sQID.sQResotePath).Dispose();
                }
            }
        }
        catch (UnauthorizedAccessException _mX1)
        {
            RegionCatalog.Logger.LogError("cQuarantineItems|RestoreQuarantine|File|UnauthorizedAccessException|" + sQID.sQResotePath, _mX1);
        }
        catch (Exception _mX3)
        {
            _mX = _mX3;
            RegionCatalog.Logger.LogError("cQuarantineItems|RestoreQuarantine|File|" + sQID.sQResotePath, _mX);
        }
    }
}
