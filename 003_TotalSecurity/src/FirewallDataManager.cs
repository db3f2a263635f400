/*
 * Keeps the firewall's process list, connection rules, settings and event log in a SQLite file,
 * firewallManager.db, in the folder that ScanUtils.GetLogFolder returns. The constructor creates
 * the file and its four tables when they are missing. Most methods then wrap the shared connection
 * in a fresh SqliteHelper and run one statement; on any exception they log it through
 * AppHost.ErrorLogger and return false, a partial list or a default object rather than throwing.
 * Process inserts and loads also keep AppHost.lProcessDetails in step with the ProcessDetails
 * table. InsertProcess and InsertRule enter static write locks, and duplicate rules are found by
 * domain through isRuleAlreadyExists.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using TotalSecurityEngine.Firewall;
using PurchaseFeature = TotalSecurityEngine.Base.cEnums.PurchaseFeature;
using FirewallEventKind = TotalSecurityEngine.Base.cEnums.FirewallEventKind;

#region FirewallDataManager
public sealed class FirewallDataManager
{
    /// <summary>
    /// Holds the connection string and connection; the data methods wrap this connection in
    /// SqliteHelper instances of their own.
    /// </summary>
    private SqliteHelper oSqlite;
    /// <summary>
    /// Used here for the log folder and in isRuleAlreadyExists for extracting domains from
    /// addresses.
    /// </summary>
    private ScanUtils oFilePath;

    #region Constructor
    public FirewallDataManager()
    {
        try
        {
            oSqlite = new SqliteHelper();
            oFilePath = new ScanUtils();
            // CreateFile is guarded by File.Exists so that an existing database and its rows are
            // not replaced.
            string sFilePath = System.IO.Path.Combine(oFilePath.GetLogFolder(), "firewallManager.db");
            if (!File.Exists(sFilePath))
            {
                System.Data.SQLite.SQLiteConnection.CreateFile(sFilePath);
            }
            oSqlite.ConnectionString(sFilePath);
            // GetSchema needs an open connection, so each table check opens it first and closes it
            // afterwards; the same open, check, create and close block repeats for all four
            // tables.
            if (oSqlite.Connection.State == System.Data.ConnectionState.Closed)  //For first time creation
            {
                oSqlite.Connection.Open();
            }
            //For Creatring database for first time
            if (oSqlite.Connection.GetSchema("Tables").Select("Table_Name = '" + PurchaseFeature.ProcessDetails.ToString() + "'").Length == 0)
            {
                // IF NOT EXISTS guards the create a second time; ProcessID autoincrements and is
                // read back by GetLastInsertId after each process insert.
                oSqlite.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS [" + PurchaseFeature.ProcessDetails.ToString() + "] ( [ProcessID] integer PRIMARY KEY ASC AUTOINCREMENT,[ProcessName] varchar(255) ,[FilePath] varchar,[ProductName] varhcar(255),[FileVersion] varhcar(50) ,[CompanyName] varhcar(255),[IsAllowed] integer,[IsAllowedbyUser] integer);");
            }
            if (oSqlite.Connection.State == System.Data.ConnectionState.Open)  //For first time creation
            {
                oSqlite.Connection.Close();
            }
            if (oSqlite.Connection.State == System.Data.ConnectionState.Closed)  //For first time creation
            {
                oSqlite.Connection.Open();
            }
            //For Creatring database for first time
            if (oSqlite.Connection.GetSchema("Tables").Select("Table_Name = '" + PurchaseFeature.AllowDisAllowConnection.ToString() + "'").Length == 0)
            {
                // RuleName holds the rule address lower-cased by InsertRule, and the delete and
                // match methods compare against that text.
                oSqlite.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS [" + PurchaseFeature.AllowDisAllowConnection.ToString() + "] ( [RuleID] integer PRIMARY KEY ASC AUTOINCREMENT,[RuleName] varchar(255) ,[IsAllowed] integer);");
            }
            if (oSqlite.Connection.State == System.Data.ConnectionState.Open)  //For first time creation
            {
                oSqlite.Connection.Close();
            }
            if (oSqlite.Connection.State == System.Data.ConnectionState.Closed)  //For first time creation
            {
                oSqlite.Connection.Open();
            }
            //For Creatring database for first time
            if (oSqlite.Connection.GetSchema("Tables").Select("Table_Name = '" + PurchaseFeature.Settings.ToString() + "'").Length == 0)
            {
                // Settings has no key; InsertSettings keeps it to one row by clearing it before
                // each insert.
                oSqlite.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS [" + PurchaseFeature.Settings.ToString() + "] ( [AllowLogs] integer ,[AddNewProcess] integer,[AllowHTTPS] integer,[NotifyBlocked] integer,[BlockURL] integer);");
            }
            if (oSqlite.Connection.State == System.Data.ConnectionState.Open)  //For first time creation
            {
                oSqlite.Connection.Close();
            }
            if (oSqlite.Connection.State == System.Data.ConnectionState.Closed)  //For first time creation
            {
                oSqlite.Connection.Open();
            }
            //For Creatring database for first time
            if (oSqlite.Connection.GetSchema("Tables").Select("Table_Name = '" + PurchaseFeature.FirewallLog.ToString() + "'").Length == 0)
            {
                // InsertFirewallLog fills InsertDate with the text of DateTime.Now, and reads
                // order the rows by ID rather than by this column.
                oSqlite.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS [" + PurchaseFeature.FirewallLog.ToString() + "] ( [ID] integer PRIMARY KEY ASC AUTOINCREMENT,[Message] varchar(1000) ,[Type] int,  [InsertDate] datetime);");
            }
            // The connection is left closed here; later methods reach it through
            // oSqlite.Connection.
            if (oSqlite.Connection.State == System.Data.ConnectionState.Open)  //For first time creation
            {
                oSqlite.Connection.Close();
            }

        }
        catch (Exception e)
        {

            // Failures are logged, not rethrown, so the object is still constructed; if oSqlite
            // stayed null, each later method hits that null inside its own try block and logs it
            // there.
            AppHost.ErrorLogger.LogError("cDataManager|cDataManager|", e);
        }
    }
    #endregion Constructor

    #region Member variables
    /// <summary>
    /// Static, so every FirewallDataManager instance shares them; InsertProcess takes ProcessLock
    /// and InsertRule takes RuleLock for writing, and no method here takes a read lock.
    /// </summary>
    public static readonly ReaderWriterLockSlim ProcessLock = new ReaderWriterLockSlim();
    public static readonly ReaderWriterLockSlim RuleLock = new ReaderWriterLockSlim();
    #endregion Member variables



    #region Public Methods
    /// <summary>
    /// Inserting process entries in table
    /// </summary>
    /// <param name="fileFullPath"></param>
    /// <param name="isAllowed"></param>
    /// <returns></returns>
    internal bool InsertProcess(string fileFullPath, bool isAllowed)
    {
        bool isInserted = false;
        SqliteHelper oSQlite = null;
        FileVersionInfo oInfo;
        try
        {
            // Held for the whole method, including the early return for the product's own
            // processes, and handed to LockHelper.DowngradeFromWrite in finally.
            ProcessLock.EnterWriteLock();
            // Throws for a missing file, which lands in the catch and leaves the result false.
            oInfo = FileVersionInfo.GetVersionInfo(fileFullPath);
            #region Inserting process details
            if (oInfo != null)
            {

                // Only the last path segment is kept as the process name.
                var fileName = System.IO.Path.GetFileName(oInfo.FileName);
                // A blank or missing ProductName is stored as Unknown.
                var productName = string.IsNullOrEmpty(Convert.ToString(oInfo.ProductName)) ? "Unknown" : Convert.ToString(oInfo.ProductName);
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The product's own executables are never recorded; they are matched by
                    // substring of the lower-cased, trimmed file name against the AppHost name
                    // fragments. Returning inside try still runs finally.
                    if (fileName.ToLower().Trim().IndexOf(AppHost.sSvpPartialFullFileProcessName) != -1 || fileName.ToLower().Trim().IndexOf(AppHost.sEntPartialFullFileProcessName) != -1 || fileName.ToLower().Trim().IndexOf(AppHost.sGuestServicesPartialFullFileProcessName) != -1 || fileName.ToLower().Trim().IndexOf(AppHost.sGuardPartialFullFileProcessName) != -1 || fileName.ToLower().Trim().IndexOf(AppHost.sXMPPPartialFullFileProcessName.ToLower()) != -1)
                    {
                        return isInserted = false;
                    }
                }


                oSQlite = new SqliteHelper(oSqlite.Connection);
                // Duplicates are judged against the in-memory AppHost.lProcessDetails by
                // lower-cased, trimmed file name, not against the table. For example, C:\A\app.exe
                // is skipped when d:\b\app.exe is already cached.
                int oCount = AppHost.lProcessDetails.Where(c => c != null && c.sProcessName.ToLower().Trim() == fileName.ToLower().Trim()).Count();

                // A count above zero means the name is already cached; nothing is written and
                // false is returned.
                if (oCount == 0)
                {
                    // Names and paths are stored lower-cased; the byte array gives one type code
                    // per column, in the same order, and both flags go in as Convert.ToString of a
                    // bool.
                    oSQlite.InsertValues(PurchaseFeature.ProcessDetails.ToString(), new string[] { "ProcessName", "FilePath", "ProductName", "FileVersion", "CompanyName", "IsAllowed", "IsAllowedbyUser" }, new byte[] { 1, 1, 1, 1, 1, 2, 2 },
                    new string[] { fileName.ToLower(), fileFullPath.ToLower(), productName, oInfo.FileVersion, oInfo.CompanyName, Convert.ToString(isAllowed), Convert.ToString(false) });

                    cProcessDetails oProcessDetails = new cProcessDetails();
                    // Read back right after the insert while ProcessLock is still held, so the
                    // cached entry carries this row's ProcessID for later updates by ID.
                    oProcessDetails.nProcessID = GetLastInsertId(PurchaseFeature.ProcessDetails, "ProcessID");
                    oProcessDetails.sFilePath = fileFullPath.ToLower();
                    oProcessDetails.sIcon = IconExtractor.GetIcon(oProcessDetails.sFilePath);
                    oProcessDetails.sProcessName = fileName.ToLower();
                    oProcessDetails.sProductName = productName;
                    oProcessDetails.IsAllowed = isAllowed;
                    oProcessDetails.IsAllowedbyUser = false;
                    // The cache gets the same lower-cased values as the row, plus an icon from
                    // IconExtractor.
                    AppHost.lProcessDetails.Add(oProcessDetails);
                    oProcessDetails = null;
                    isInserted = true;
                }
                oInfo = null;
            }
            #endregion Inserting Process details
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|InsertProcessDetails|", ex);
        }
        finally
        {
            oSQlite = null;
            LockHelper.DowngradeFromWrite(ProcessLock);
        }
        // True only when both a new row and a new cache entry were added.
        return isInserted;
    }
    /// <summary>
    /// Getting the last inserted id of a table
    /// </summary>
    /// <param name="oTable"></param>
    /// <param name="sColumn"></param>

    internal int GetLastInsertId(PurchaseFeature oTable, string sColumn)
    {
        int lastId = 0;
        SqliteHelper oSQlite = null;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            // Scalar's result is unboxed straight to int; if that cast or the query throws, the
            // error is logged and 0 is returned.
            lastId = (int)(oSQlite.Scalar(oTable.ToString(), sColumn));
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|GetLastInsertID|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return lastId;
    }
    /// <summary>
    /// Updating process details
    /// </summary>
    /// <param name="isAllowed"></param>
    /// <param name="nProcessID"></param>

    internal bool UpdateProcessAllowed(bool isAllowed, int nProcessID)
    {

        SqliteHelper oSQlite = null;
        bool isUpdated = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.ProcessDetails.ToString()))
            {
                // Sets both IsAllowed and IsAllowedbyUser to 1 or 0 on the row with that
                // ProcessID; the cached AppHost.lProcessDetails entry is not touched here.
                oSQlite.UpdateValues(PurchaseFeature.ProcessDetails.ToString(), new string[] { "IsAllowed", "IsAllowedbyUser" }, new byte[] { 2, 2 },
                  new string[] { Convert.ToString(Convert.ToInt32(isAllowed)), Convert.ToString(Convert.ToInt32(isAllowed)) }, "ProcessID = " + nProcessID,
                  new string[] { "ProcessID" }, new byte[] { 2 }, new string[] { Convert.ToString(nProcessID) });
                // True once UpdateValues returns, even if no row had that ID; false if the table
                // is missing or the call throws.
                isUpdated = true;
            }
        }
        catch (Exception ex)
        {
            isUpdated = false;
            AppHost.ErrorLogger.LogError("cDataManager|UpdateProcess|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isUpdated;
    }
    /// <summary>
    /// Retrieving all process details
    /// </summary>
    internal bool GetAllProcesses()
    {
        DataSet oDs = null;
        SqliteHelper oSQlite = null;
        cProcessDetails oProcessDetails;
        int nRow;
        oDs = null;
        bool isOperationSucess = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.ProcessDetails.ToString()))
            {
                oDs = new DataSet();
                // Rows come back in insertion order, by ProcessID.
                oDs = oSQlite.FetchData("Select ProcessID,ProcessName,FilePath,ProductName,IsAllowed,IsAllowedbyUser from " + PurchaseFeature.ProcessDetails.ToString() + " order by ProcessID");
                if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0)
                {
                    // A fetch with no result tables counts as failure and adds nothing to the
                    // cache.
                    return isOperationSucess;
                }
                // Each row is appended to AppHost.lProcessDetails as it stands; the list is not
                // cleared here.
                for (nRow = 0; nRow < oDs.Tables[0].Rows.Count; nRow++)
                {
                    oProcessDetails = new cProcessDetails();
                    oProcessDetails.nProcessID = Convert.ToInt32(oDs.Tables[0].Rows[nRow]["ProcessID"]);
                    oProcessDetails.sFilePath = Convert.ToString(oDs.Tables[0].Rows[nRow]["FilePath"]);
                    oProcessDetails.sIcon = IconExtractor.GetIcon(oProcessDetails.sFilePath);
                    oProcessDetails.sProcessName = Convert.ToString(oDs.Tables[0].Rows[nRow]["ProcessName"]);
                    oProcessDetails.sProductName = Convert.ToString(oDs.Tables[0].Rows[nRow]["ProductName"]);
                    // Flags are read as integers, with 1 meaning true and anything else false.
                    oProcessDetails.IsAllowed = Convert.ToInt32(oDs.Tables[0].Rows[nRow]["IsAllowed"]) == 1;
                    oProcessDetails.IsAllowedbyUser = Convert.ToInt32(oDs.Tables[0].Rows[nRow]["IsAllowedbyUser"]) == 1;
                    // Entries whose file no longer exists are deleted from the table instead of
                    // loaded. Deleting during the loop is fine because the rows were already
                    // copied into the DataSet.
                    if (File.Exists(oProcessDetails.sFilePath))
                    {
                        AppHost.lProcessDetails.Add(oProcessDetails);
                    }
                    else
                    {
                        DeleteProcess(Convert.ToString(oDs.Tables[0].Rows[nRow]["FilePath"]));
                    }
                    oProcessDetails = null;
                }
                // True even when the table is empty; false when the table is missing, the fetch
                // returns no tables, or anything throws.
                isOperationSucess = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|GetAllProcess|", ex);
        }
        finally
        {
            oSQlite = null;
            oDs = null;
        }
        return isOperationSucess;
    }
    /// <summary>
    /// Deleteing processs with file path
    /// </summary>
    /// <returns></returns>
    internal bool DeleteProcess(string sPath )
    {
        bool isOperationSucess = false;
        SqliteHelper oSQlite = null;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.ProcessDetails.ToString()))
            {
                // Case-insensitive match on the stored path, with single quotes doubled for the
                // SQL literal: C:\It's\a.exe becomes c:\it''s\a.exe. A null sPath throws inside
                // try and returns false.
                oSQlite.ExecuteNonQuery(string.Format("delete from {0} where lower(FilePath) ='{1}'", PurchaseFeature.ProcessDetails.ToString(), sPath.ToLower().Replace("'", "''")));
                isOperationSucess = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|DeleteProcess|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isOperationSucess;
    }
    /// <summary>
    /// Updating process details
    /// </summary>
    /// <param name="isAllowed"></param>
    /// <param name="sProcessesName"></param>

    internal bool UpdateProcessNameAllowed(bool isAllowed, string sProcessesName)
    {

        SqliteHelper oSQlite = null;
        bool isUpdated = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.ProcessDetails.ToString()))
            {
                // Changes only IsAllowed, on every row whose ProcessName equals the given text
                // exactly. InsertProcess stores names lower-cased, so a mixed-case name matches no
                // row. A null name becomes an empty string in the where clause.
                oSQlite.UpdateValues(PurchaseFeature.ProcessDetails.ToString(), new string[] { "IsAllowed" }, new byte[] { 2 },
                  new string[] { Convert.ToString(Convert.ToInt32(isAllowed)) }, "ProcessName = '" + (sProcessesName ?? string.Empty).Replace("'", "''") + "'",
                  new string[] { "ProcessName" }, new byte[] { 1 }, new string[] { Convert.ToString(sProcessesName) });
                isUpdated = true;
            }
        }
        catch (Exception ex)
        {
            isUpdated = false;
            AppHost.ErrorLogger.LogError("cDataManager|UpdateProcess|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isUpdated;
    }
    /// <summary>
    /// Inserting rules level entries
    /// </summary>
    /// <param name="oRuleDetails"></param>
    /// <param name="sPath"></param>
    /// <returns></returns>
    internal bool InsertRule(FirewallRule oRuleDetails, string sPath)
    {
        SqliteHelper oSQlite = null;
        bool isOpeartionSucess = false;
        try
        {
            // Held through the duplicate check and the insert, then handed to
            // LockHelper.DowngradeFromWrite in finally.
            RuleLock.EnterWriteLock();
            oSQlite = new SqliteHelper(oSqlite.Connection);
            // Only a non-empty sPath turns on the duplicate check; with an empty or null one the
            // address is inserted even if it is already stored.
            if (!string.IsNullOrEmpty(sPath))
            {
                // Duplicates are looked up by domain; a match leaves the result false and inserts
                // nothing.
                if (!isRuleAlreadyExists(oRuleDetails.sAddress.ToLower(), false))
                {
                    // The address is stored lower-cased, which DeleteRuleByAddress and SaveRule
                    // depend on when they match by name.
                    oSQlite.InsertValues(PurchaseFeature.AllowDisAllowConnection.ToString(), new string[] { "RuleName", "IsAllowed" }, new byte[] { 1, 2 },
                        new string[] { oRuleDetails.sAddress.ToLower(), Convert.ToString(oRuleDetails.IsAllowed) });
                    isOpeartionSucess = true;
                }
            }
            else
            {
                oSQlite.InsertValues(PurchaseFeature.AllowDisAllowConnection.ToString(), new string[] { "RuleName", "IsAllowed" }, new byte[] { 1, 2 },
                                       new string[] { oRuleDetails.sAddress.ToLower(), Convert.ToString(oRuleDetails.IsAllowed) });
                isOpeartionSucess = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|InsertRuleDetails|", ex);
        }
        finally
        {
            oSQlite = null;
            LockHelper.DowngradeFromWrite(RuleLock);
        }
        return isOpeartionSucess;
    }
    /// <summary>
    /// Method deletes the rule with the given id
    /// </summary>
    /// <param name="sRuleID">Rule id</param>
    /// <returns></returns>
    public bool DeleteRuleById(int sRuleID)
    {
        SqliteHelper oSQlite = null;
        bool isDeleted = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            // The integer id is formatted straight into the statement, so no quoting is needed.
            // There is no TableAvailable check here, and true means only that nothing threw.
            oSQlite.ExecuteNonQuery(string.Format("delete from {0} where RuleID ={1}", PurchaseFeature.AllowDisAllowConnection.ToString(), sRuleID));
            isDeleted = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cScannerSettings|DeleteRuleDetailss|", ex);
        }
        return isDeleted;
    }
    /// <summary>
    /// Method deletes the rule with the given address
    /// </summary>
    /// <param name="sPath">Rule address</param>
    /// <returns></returns>
    public bool DeleteRuleByAddress(string sPath)
    {
        SqliteHelper oSQlite = null;
        bool isDeleted = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            // Exact, case-sensitive match against RuleName, with quotes doubled and null treated
            // as empty; since InsertRule stores names lower-cased, callers lower-case the address
            // first, as SaveRule does.
            oSQlite.ExecuteNonQuery(string.Format("delete from {0} where RuleName = '{1}'", PurchaseFeature.AllowDisAllowConnection.ToString(), (sPath ?? string.Empty).Replace("'", "''")));
            isDeleted = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cScannerSettings|DeleteRuleDetailss|", ex);
        }
        return isDeleted;
    }
    /// <summary>
    /// Method saves a rule, replacing the existing entry for the address
    /// </summary>
    /// <param name="sPath">Rule address</param>
    /// <param name="IsAllowed">Whether the address is allowed</param>
    /// <param name="oNewPath">Path used to decide whether an existing rule is checked</param>
    /// <returns></returns>
    public bool SaveRule(string sPath, bool IsAllowed, string oNewPath)
    {
        bool isUpdated = false;
        FirewallRule oRuleDetails = null;
        try
        {
            new SqliteHelper(oSqlite.Connection);
            // Replaces the rule by delete then insert. The old row for the lower-cased address
            // goes first, so the duplicate check in InsertRule does not find it and skip the
            // insert.
            DeleteRuleByAddress(sPath == null ? null : sPath.ToLower());
            oRuleDetails = new FirewallRule();
            oRuleDetails.IsAllowed = IsAllowed;
            oRuleDetails.sAddress = sPath;
            // oNewPath only decides whether InsertRule checks for duplicates. Its result is not
            // read, so SaveRule returns true whenever neither step throws, even if the insert was
            // skipped.
            InsertRule(oRuleDetails, oNewPath);
            isUpdated = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cScannerSettings|DeleteRuleDetailss|", ex);
        }
        finally
        {
            oRuleDetails = null;
        }
        return isUpdated;
    }
    /// <summary>
    /// Retrieving all rule details
    /// </summary>
    internal List<FirewallRule> GetAllRules()
    {
        DataSet oDs = null;
        SqliteHelper oSQlite = null;
        int nRow;
        FirewallRule oRuleDetails;
        oDs = null;
        List<FirewallRule> lRuleDetails = null;
        try
        {
            // Created before any query, so callers get an empty list, not null, when the table is
            // missing or the fetch has no tables, and get the rows read so far if a later row
            // throws.
            lRuleDetails = new List<FirewallRule>();
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.AllowDisAllowConnection.ToString()))
            {
                oDs = new DataSet();
                // Newest rules first, by descending RuleID.
                oDs = oSQlite.FetchData("Select RuleID,RuleName,IsAllowed from " + PurchaseFeature.AllowDisAllowConnection.ToString() + " order by RuleID DESC");
                if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0)
                {
                    return lRuleDetails;
                }
                for (nRow = 0; nRow < oDs.Tables[0].Rows.Count; nRow++)
                {
                    oRuleDetails = new FirewallRule();
                    oRuleDetails.sAddress = Convert.ToString(oDs.Tables[0].Rows[nRow]["RuleName"]);
                    // Convert.ToBoolean accepts both an integer value, where non-zero is true, and
                    // the text True or False.
                    oRuleDetails.IsAllowed = Convert.ToBoolean(oDs.Tables[0].Rows[nRow]["IsAllowed"]);
                    oRuleDetails.nRuleID = Convert.ToInt32(oDs.Tables[0].Rows[nRow]["RuleID"]);
                    lRuleDetails.Add(oRuleDetails);
                    oRuleDetails = null;
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|GetAllRules|", ex);
        }
        finally
        {
            oSQlite = null;
            oDs = null;
        }
        return lRuleDetails;
    }
    /// <summary>
    /// Inserting settings entries in table
    /// </summary>
    /// <returns></returns>

    internal bool InsertSettings(ProtectionOptions oSettingDetails)
    {
        SqliteHelper oSQlite = null;
        bool isOpeartionSucess = false;
        try
        {
            // Keeps Settings to one row: existing rows are deleted first. If the table is missing
            // or the delete fails, ClearTable returns false and nothing is inserted.
            if (ClearTable(PurchaseFeature.Settings))
            {
                oSQlite = new SqliteHelper(oSqlite.Connection);
                // Five flags in column order, each as Convert.ToString of a bool.
                oSQlite.InsertValues(PurchaseFeature.Settings.ToString(), new string[] { "AllowLogs", "AddNewProcess", "AllowHTTPS", "NotifyBlocked", "BlockURL" }, new byte[] { 2, 2, 2, 2, 2 },
                     new string[] { Convert.ToString(oSettingDetails.IsAllowLog), Convert.ToString(oSettingDetails.IsAddNewProcess), Convert.ToString(oSettingDetails.IsAllowHTTPS), Convert.ToString(oSettingDetails.IsNotifyBlocked), Convert.ToString(oSettingDetails.IsBlockURL) });
                isOpeartionSucess = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|InsertSettigs|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isOpeartionSucess;
    }
    /// <summary>
    /// Method Deletes the All rows in table
    /// </summary>
    /// <param name="oTable">Table</param>
    /// <returns></returns>
    internal bool ClearTable(PurchaseFeature oTable)
    {
        SqliteHelper oSQlite = null;
        bool isOpeartionSucess = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(oTable.ToString()))
            {
                // The table name comes from the enum's ToString, not from caller text, and every
                // row is removed.
                oSQlite.ExecuteNonQuery("Delete from " + oTable.ToString());
                isOpeartionSucess = true;
            }
        }
        catch (Exception ex)
        {
            isOpeartionSucess = false;
            AppHost.ErrorLogger.LogError("cScannerSettings|DeleteAllCounts|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isOpeartionSucess;
    }
    /// <summary>
    /// Function to get all settings 
    /// </summary>
    internal ProtectionOptions GetSettings()
    {
        SqliteHelper oSQlite = null;
        DataSet oDs = null;
        ProtectionOptions oSettingDetails = null;
        try
        {
            // Created before any query, so the method never returns null; an exception after this
            // point returns the object with only some flags set.
            oSettingDetails = new ProtectionOptions();
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.ProcessDetails.ToString()))
            {
                oDs = new DataSet();
                oDs = oSQlite.FetchData("Select AllowLogs,AddNewProcess,AllowHTTPS,NotifyBlocked,BlockURL from " + PurchaseFeature.Settings.ToString());
                // An empty Settings table yields the built-in defaults: logging, adding new
                // processes, blocked notifications and URL blocking on, and HTTPS off.
                if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0 || oDs.Tables[0] == null || oDs.Tables[0].Rows.Count == 0)
                {
                    oSettingDetails.IsAddNewProcess = true;
                    oSettingDetails.IsAllowLog = true;
                    oSettingDetails.IsAllowHTTPS = false;
                    oSettingDetails.IsNotifyBlocked = true;
                    oSettingDetails.IsBlockURL = true;
                    return oSettingDetails;
                }
                // Only the first row is read; InsertSettings keeps the table to one row.
                oSettingDetails.IsAddNewProcess = Convert.ToBoolean(oDs.Tables[0].Rows[0]["AddNewProcess"]);
                oSettingDetails.IsAllowLog = Convert.ToBoolean(oDs.Tables[0].Rows[0]["AllowLogs"]);
                oSettingDetails.IsAllowHTTPS = Convert.ToBoolean(oDs.Tables[0].Rows[0]["AllowHTTPS"]);
                oSettingDetails.IsNotifyBlocked = Convert.ToBoolean(oDs.Tables[0].Rows[0]["NotifyBlocked"]);
                oSettingDetails.IsBlockURL = Convert.ToBoolean(oDs.Tables[0].Rows[0]["BlockURL"]);
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|GetSettings|", ex);
        }
        finally
        {
            oSQlite = null;
            oDs = null;
        }
        return oSettingDetails;
    }

    /// <summary>
    /// Inserting firewall logs entries in table
    /// </summary>
    /// <param name="sMessage"></param>
    /// <param name="oCommandID"></param>
    /// <returns></returns>
    internal bool InsertFirewallLog(string sMessage, FirewallEventKind oCommandID)
    {
        SqliteHelper oSQlite = null;
        bool isOpeartionSucess = false;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            // The time is stored as DateTime.Now in the current culture's text form. The kind is
            // stored as its Int16 value, which GetFirewallLog and DeleteFirewallLog filter on.
            oSQlite.InsertValues(PurchaseFeature.FirewallLog.ToString(), new string[] { "Message", "InsertDate", "Type" }, new byte[] { 1, 1, 2 },
                new string[] { sMessage, Convert.ToString(DateTime.Now), Convert.ToString(Convert.ToInt16(oCommandID)) });
            isOpeartionSucess = true;
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|InsertFirewallLog|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isOpeartionSucess;
    }

    /// <summary>
    /// Retrieving all firewall log details
    /// </summary>
    internal List<FirewallLogEntry> GetFirewallLog(FirewallEventKind oCommandID)
    {
        DataSet oDs = null;
        SqliteHelper oSQlite = null;
        int nRow;
        FirewallLogEntry oLogDetails;
        string sWhereClause;
        oDs = null;
        List<FirewallLogEntry> lLogDetails = null;
        try
        {
            lLogDetails = new List<FirewallLogEntry>();
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.FirewallLog.ToString()))
            {

                oDs = new DataSet();
                sWhereClause = string.Empty;
                // Paired kinds share one filter: the two connection kinds read Type 1 and 6, and
                // the two status kinds read 4 and 5. BLOCK_APP and APP_ATTACHED each read their
                // own value. ALL and any kind not listed leave the clause empty and return every
                // row. DeleteFirewallLog repeats this mapping, so change both together.
                switch (oCommandID)
                {
                    case FirewallEventKind.ALLOW_CONNECTION:
                    case FirewallEventKind.DISALLOW_CONNECTION:
                        sWhereClause = " where Type in (1,6)";
                        break;
                    case FirewallEventKind.BLOCK_APP:
                    case FirewallEventKind.APP_ATTACHED:
                        sWhereClause = " where Type=" + Convert.ToInt16(oCommandID) + " ";
                        break;
                    case FirewallEventKind.FIREWALL_ON_STATUS:
                    case FirewallEventKind.FIREWALL_OFF_STATUS:
                        sWhereClause = " where Type in (4,5) ";
                        break;
                    case FirewallEventKind.ALL:
                        break;
                }
                // InsertDate is cast to text so it comes back as stored; rows follow insertion
                // order by ID.
                oDs = oSQlite.FetchData("Select Message,Type,Cast(InsertDate as VarChar) as InsertDate from " + PurchaseFeature.FirewallLog.ToString() + " " + sWhereClause + " order by ID");
                if (oDs == null || oDs.Tables == null || oDs.Tables.Count == 0)
                {
                    return lLogDetails;
                }
                for (nRow = 0; nRow < oDs.Tables[0].Rows.Count; nRow++)
                {
                    oLogDetails = new FirewallLogEntry();
                    oLogDetails.sMessage = Convert.ToString(oDs.Tables[0].Rows[nRow]["Message"]);
                    oLogDetails.sInsertDate = Convert.ToString(oDs.Tables[0].Rows[nRow]["InsertDate"]);
                    // FirewallLogEntry turns the stored Int16 back into the entry's kind.
                    oLogDetails.GetCommandTypeFromInt(Convert.ToInt16(oDs.Tables[0].Rows[nRow]["Type"]));
                    lLogDetails.Add(oLogDetails);
                    oLogDetails = null;
                }
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|GetFirewallLog|", ex);
        }
        finally
        {
            oSQlite = null;
            oDs = null;
        }
        return lLogDetails;
    }
    /// <summary>
    /// Deleting all firewall logs
    /// </summary>
    /// <returns></returns>
    internal bool DeleteFirewallLog(FirewallEventKind oCommandID)
    {
        bool isOperationSucess = false;
        SqliteHelper oSQlite = null;
        try
        {
            oSQlite = new SqliteHelper(oSqlite.Connection);
            if (oSQlite.TableAvailable(PurchaseFeature.FirewallLog.ToString()))
            {
                string sQuery = string.Empty;
                // Same kind-to-filter mapping as GetFirewallLog.
                switch (oCommandID)
                {
                    case FirewallEventKind.ALLOW_CONNECTION:
                    case FirewallEventKind.DISALLOW_CONNECTION:
                        sQuery = " where Type in (1,6)";
                        break;
                    case FirewallEventKind.BLOCK_APP:
                    case FirewallEventKind.APP_ATTACHED:
                        sQuery = " where Type=" + Convert.ToInt16(oCommandID) + " ";
                        break;
                    case FirewallEventKind.FIREWALL_ON_STATUS:
                    case FirewallEventKind.FIREWALL_OFF_STATUS:
                        sQuery = " where Type in (4,5) ";
                        break;
                    case FirewallEventKind.ALL:
                        break;
                }
                // An empty filter, from ALL or an unlisted kind, deletes every log row.
                if (string.IsNullOrEmpty(sQuery))
                {
                    oSQlite.ExecuteNonQuery(string.Format("delete from {0}", PurchaseFeature.FirewallLog.ToString()));
                }
                else
                {
                    oSQlite.ExecuteNonQuery(string.Format("delete from {0} {1}", PurchaseFeature.FirewallLog.ToString(), sQuery));
                }
                isOperationSucess = true;
            }
        }
        catch (Exception ex)
        {
            AppHost.ErrorLogger.LogError("cDataManager|DeleteAllFirewallLog|", ex);
        }
        finally
        {
            oSQlite = null;
        }
        return isOperationSucess;
    }
    #endregion Public Methods

    #region Private methods
    private bool isRuleAlreadyExists(string sPath, bool isFullPath)
    {
        bool isRuleExists = false;
        try
        {
            // Matching runs in two stages. First it keeps the rules whose address gives the same
            // GetDomainName result as sPath. Then it tests each kept rule by substring containment
            // of the GetDomainNameFilter results.
            string sFilePath = oFilePath.GetDomainName(sPath, isFullPath);
            // Rules are read through AppHost.oDataManager rather than this instance, with each
            // stored address lower-cased before the domain lookup.
            List<FirewallRule> odb = AppHost.oDataManager.GetAllRules().Where(oRule => oFilePath.GetDomainName(oRule.sAddress.ToLower(), false) == sFilePath).ToList();
            foreach (FirewallRule item in odb)
            {
                sFilePath = oFilePath.GetDomainNameFilter(sPath);
                if (sFilePath.EndsWith("\\"))
                {
                    sFilePath.Replace("\\", string.Empty);
                }
                // sPath's filtered form is lower-cased, trimmed and stripped of trailing
                // backslashes. A rule matches when its equally trimmed, filtered address is
                // contained in that text, so a shorter rule address can match a longer path.
                string sNormalizedPath = sFilePath.ToLower().Trim().TrimEnd(Path.DirectorySeparatorChar, '\\');
                if (sNormalizedPath.Contains(oFilePath.GetDomainNameFilter(item.sAddress.ToLower().Trim().TrimEnd(Path.DirectorySeparatorChar, '\\'))))
                {
                    isRuleExists = true;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure counts as no duplicate, so InsertRule goes ahead with the insert.
            AppHost.ErrorLogger.LogError("cDataManager|isRuleAlreadyExists|", ex);
        }
        return isRuleExists;
    }
    #endregion Private methods
}
#endregion FirewallDataManager
