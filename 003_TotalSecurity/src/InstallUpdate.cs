using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TotalSecurityEngine.Base;

/// <summary>
///     Install Update Class
/// </summary>
public sealed class InstallUpdate
{
    /// <summary>
    ///     Main database
    /// </summary>
    private SqliteDatabase m_Main_Db;

    /// <summary>
    ///     Custom database currently being merged
    /// </summary>
    private SqliteDatabase m_Custom_Database;

    private ProgressHandler m_Progress;

    private FileProgressHandler m_FileProgress;

    private UpdateCompletedHandler m_Completed;

    /// <summary>
    /// </summary>
    public InstallUpdate()
    {
        // If the connection cannot be created, the error is only logged and m_Main_Db stays null.
        // A later UpdateCompleteDatabase call then fails inside its outer catch and returns false
        // without raising the completed event.
        try
        {
            m_Main_Db = new SqliteDatabase();
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cInstallUpdate|cInstallUpdate|", ex);
        }
    }

    #region Event Functions

    /// <summary>
    ///     Progress Event
    /// </summary>
    /// <param name="value"></param>
    /// <param name="value1"></param>
    public delegate void ProgressHandler(int value, int value1);

    /// <summary>
    ///     Database File Progress Event
    /// </summary>
    /// <param name="value"></param>
    /// <param name="value1"></param>
    public delegate void FileProgressHandler(int value, int value1);

    /// <summary>
    ///     On Update Complete Event
    /// </summary>
    /// <param name="status"></param>
    public delegate void UpdateCompletedHandler(UpdateStatus2 status);

    /// <summary>
    /// Handlers are combined with delegate +=, so adding the same handler twice makes it run twice.
    /// Removing a handler that was never added does nothing.
    /// </summary>
    public void AddProgress(ProgressHandler handler)
    {
        m_Progress += handler;
    }

    public void RemoveProgress(ProgressHandler handler)
    {
        m_Progress -= handler;
    }

    public void AddFileProgress(FileProgressHandler handler)
    {
        m_FileProgress += handler;
    }

    public void RemoveFileProgress(FileProgressHandler handler)
    {
        m_FileProgress -= handler;
    }

    public void AddCompleted(UpdateCompletedHandler handler)
    {
        m_Completed += handler;
    }

    public void RemoveCompleted(UpdateCompletedHandler handler)
    {
        m_Completed -= handler;
    }

    #endregion

    #region Custom Database Functions

    /// <summary>
    /// </summary>
    /// <param name="sDbList">database file paths</param>
    /// <returns></returns>
    internal bool UpdateCompleteDatabase(List<string> sDbList)
    {
        // This flag becomes false when a listed file is missing, merging one file throws or the
        // outer block throws. Either way the packages after it are not merged.
        var bSuccess = true;
        try
        {
            var databaseStatus = 0;
            // Overall progress is reported once as 0 of N before anything is opened. With three
            // files, m_Progress gets (0,3) and m_FileProgress then gets (1,3), (2,3), (3,3). An
            // empty list reports (0,0) and completes as success.
            m_Progress?.Invoke(databaseStatus, sDbList.Count);
            // The main database is opened once, before the loop, with the same flags that are used
            // for every package.
            m_Main_Db.ConnectDatabaseFile(AppHost.GetDefinitionDatabasePath());
            foreach (var dbZipPath in sDbList)
            {
                DataSet dataSet = null;
                try
                {
                    // After the first missing file, the remaining entries are still iterated but
                    // skipped, and no file progress is reported for them.
                    if (bSuccess)
                    {
                        // The counter is increased before the existence check, so numbering is
                        // 1-based and a missing file still takes its number.
                        databaseStatus++;
                        m_FileProgress?.Invoke(databaseStatus, sDbList.Count);
                        if (File.Exists(dbZipPath))
                        {
                            // A new connection is created for each package. After the loop,
                            // m_Custom_Database refers to the last package that was opened.
                            m_Custom_Database = new SqliteDatabase();
                            m_Custom_Database.ConnectDatabaseFile(dbZipPath);
                            // Only the first DetailRow is read. If the table is empty, Rows[0]
                            // throws, and the inner catch logs the file and marks the run failed.
                            dataSet = m_Custom_Database.SelectData2("SELECT CAST(DatabaseDate AS VARCHAR) AS DatabaseDate, Version FROM DatabaseDetail");
                            // copy entry from custom db meta to DatabaseDetail table
                            m_Main_Db.ExecuteNonQuery($"INSERT INTO DatabaseDetail VALUES ('{Convert.ToString(dataSet.Tables[0].Rows[0]["DatabaseDate"]).Replace("'", "''")}','{Convert.ToInt32(dataSet.Tables[0].Rows[0]["Version"])}')");
                            foreach (cEnums.WhitelistEntryType enumCustomDBType in Enum.GetValues(typeof(cEnums.WhitelistEntryType)))
                            {
                                if (!bSuccess)
                                {
                                    break;
                                }
                                switch (enumCustomDBType)
                                {
                                    case cEnums.WhitelistEntryType.URL:
                                        break;
                                    case cEnums.WhitelistEntryType.Application:
                                        break;
                                    case cEnums.WhitelistEntryType.WhiteListDS:
                                        break;
                                    case cEnums.WhitelistEntryType.SSL:
                                        break;
                                    case cEnums.WhitelistEntryType.SSLEXE:
                                        break;
                                    case cEnums.WhitelistEntryType.DatabaseDetail:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // A missing package marks the whole run as failed and stops merging of
                            // the packages after it.
                            bSuccess = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    bSuccess = false;
                    RegionCatalog.Logger.LogError($"cInstallUpdate|UpdateCompleteDatabase|{dbZipPath}|", ex);
                }
                finally
                {
                    dataSet = null;
                }
            }
            // This is raised once, after all files. True maps to QueNoYesOK and false to
            // QueNoCancelError.
            m_Completed?.Invoke(bSuccess ? UpdateStatus2.QueNoYesOK : UpdateStatus2.QueNoCancelError);
        }
        catch (Exception ex)
        {
            bSuccess = false;
            RegionCatalog.Logger.LogError("cInstallUpdate|UpdateCompleteDatabase|", ex);
        }
        return bSuccess;
    }

    #endregion
}

/// <summary>
/// Outcome of installing downloaded database packages.
/// </summary>
public enum UpdateStatus2
{
    QueNoYesOK,
    QueNoCancelError
}
