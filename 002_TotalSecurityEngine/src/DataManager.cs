/*
 * Stores firewall data in a SQLite file in the log directory: known programs, address allow/deny
 * rules, a single settings row and a firewall event log. The constructor creates the file and any
 * missing table once. After that, each method opens its own SqliteDatabase from the shared
 * connection string, and any exception is logged and turned into false, an empty or partial list,
 * or default settings instead of being thrown. Stored programs are mirrored in
 * RegionCatalog.ProcessList, which InsertProcessDetails and GetAllProcess add to. Rule inserts
 * check for an existing match through RegionCatalog.Settings.GetAllRules under a static write
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Diagnostics;
using TotalSecurityEngine.Firewall;
using TotalSecurityEngine.Base;

public sealed partial class DataManager
{
    #region Initialization of Database
    /// <summary>
    /// The connection here is used only by the constructor's schema checks; every other method
    /// takes just its connection string and opens a new SqliteDatabase with it.
    /// </summary>
    private SqliteDatabase database = null;
    private ScanUtils scanUtils = null;
    /// <summary>
    /// The four table blocks each open the connection if it is closed, look for the table in
    /// GetSchema("Tables"), create it if absent and then close the connection again. An exception
    /// anywhere is logged and construction still completes, so later methods can fail inside their
    /// own try blocks and return their failure values.
    /// </summary>
    public DataManager()
    {
        try
        {
            database = new SqliteDatabase();
            scanUtils = new ScanUtils();
            string databasePath = Path.Combine(scanUtils.GetLogDirectory(), "firewallManager.db");
            bool status = File.Exists(databasePath);
            if (!status)
            {
                // Only created when absent, so an existing database keeps its rows across
                // restarts.
                SQLiteConnection.CreateFile(databasePath);
            }
            database.ConnectDatabaseFile(databasePath);
            // status is true when the connection is anything but Closed, so Open runs only on a
            // closed connection; GetSchema below needs it open.
            status = database.GetConnection().State != ConnectionState.Closed;
            if (!status)
            {
                database.GetConnection().Open();
            }
            // DataTable.Select filters the schema rows by table name; a count of zero means the
            // table has to be created.
            status = database.GetConnection().GetSchema("Tables").Select("Table_Name = '" + cEnums.MainTab.ProcessDetails.ToString() + "'").Length != 0;
            if (!status)
            {
                database.ExecuteNonQuery2("CREATE TABLE IF NOT EXISTS [" + cEnums.MainTab.ProcessDetails.ToString() + "] ( [ProcessID] integer PRIMARY KEY ASC AUTOINCREMENT,[ProcessName] varchar(255) ,[FilePath] varchar,[ProductName] varhcar(255),[FileVersion] varhcar(50) ,[CompanyName] varhcar(255),[IsAllowed] integer,[IsAllowedbyUser] integer);");
            }

            // status is false exactly when the connection is Open, so this closes it; the next
            // block reopens it before its own schema query.
            status = database.GetConnection().State != ConnectionState.Open;
            if (!status)
            {
                database.GetConnection().Close();
            }
            status = database.GetConnection().State != ConnectionState.Closed;
            if (!status)
            {
                database.GetConnection().Open();
            }
            status = database.GetConnection().GetSchema("Tables").Select("Table_Name = '" + cEnums.MainTab.AllowDisAllowConnection.ToString() + "'").Length != 0;
            if (!status)
            {
                database.ExecuteNonQuery2("CREATE TABLE IF NOT EXISTS [" + cEnums.MainTab.AllowDisAllowConnection.ToString() + "] ( [RuleID] integer PRIMARY KEY ASC AUTOINCREMENT,[RuleName] varchar(255) ,[IsAllowed] integer);");
            }

            status = database.GetConnection().State != ConnectionState.Open;
            if (!status)
            {
                database.GetConnection().Close();
            }

            status = database.GetConnection().State != ConnectionState.Closed;
            if (!status)
            {
                database.GetConnection().Open();
            }
            status = database.GetConnection().GetSchema("Tables").Select("Table_Name = '" + cEnums.MainTab.Settings.ToString() + "'").Length != 0;
            if (!status)
            {
                // The Settings table has no key. InsertSettings keeps it to one row by clearing it
                // before each insert, and GetSettings reads only the first row.
                database.ExecuteNonQuery2("CREATE TABLE IF NOT EXISTS [" + cEnums.MainTab.Settings.ToString() + "] ( [AllowLogs] integer ,[AddNewProcess] integer,[AllowHTTPS] integer,[NotifyBlocked] integer,[BlockURL] integer);");
            }

            status = database.GetConnection().State != ConnectionState.Open;
            if (!status)
            {
                database.GetConnection().Close();
            }

            status = database.GetConnection().State != ConnectionState.Closed;
            if (!status)
            {
                database.GetConnection().Open();
            }

            status = database.GetConnection().GetSchema("Tables").Select("Table_Name = '" + cEnums.MainTab.FirewallLog.ToString() + "'").Length != 0;
            if (!status)
            {
                // Type holds the integer value of a cEnums.FirewallOperation, which GetFirewallLog
                // and DeleteFirewallLog filter on.
                database.ExecuteNonQuery2("CREATE TABLE IF NOT EXISTS [" + cEnums.MainTab.FirewallLog.ToString() + "] ( [ID] integer PRIMARY KEY ASC AUTOINCREMENT,[Message] varchar(1000) ,[Type] int,  [InsertDate] datetime);");
            }
            status = database.GetConnection().State != ConnectionState.Open;
            if (!status)
            {
                database.GetConnection().Close();
            }
        }
        catch (Exception ex)
        {
            // Swallowed after logging, so a DataManager always comes back from construction even
            // when the file or tables could not be prepared.
            RegionCatalog.Logger.LogError("cDataManager|cDataManager|", ex);
        }
    }

    #endregion

    /// <summary>
    /// Held for writing by InsertProcessDetails across its check of ProcessList and the insert, so
    /// two threads adding the same program cannot both find it missing.
    /// </summary>
    public static readonly ReaderWriterLockSlim ProcessLock = new ReaderWriterLockSlim();
    /// <summary>
    /// Uses the default no-recursion policy, so a thread that holds it and tries to take it again
    /// gets a LockRecursionException instead of waiting.
    /// </summary>
    public static readonly ReaderWriterLockSlim RuleLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Doubles single quotes so the value can sit inside a '...' SQL literal, e.g. c:\it's\a.exe
    /// becomes c:\it''s\a.exe. Null passes through unchanged, and string.Format renders it as an
    /// empty literal.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Adds a program to the database and to RegionCatalog.ProcessList unless its file name matches an
    /// excluded name or the list already holds the same process. Returns true only when a row was
    /// added.
    /// </summary>
    internal bool InsertProcessDetails(string filePath, bool isAllowed)
    {
        cProcessDetails details = null;
        ProcessInfo processInfo = null;
        FileVersionInfo versionInfo = null;
        bool check = false;
        bool inserted = false;
        SqliteDatabase db = null;
        string productName;

        try
        {
            // Taken before anything else. The finally block releases it, and that also runs on the
            // early return for excluded names and on any exception.
            ProcessLock.EnterWriteLock();

            //bind file version info.
            versionInfo = FileVersionInfo.GetVersionInfo(filePath);
            // GetVersionInfo throws FileNotFoundException for a missing file; the catch below logs
            // it and the method returns false.
            check = versionInfo != null;
            if (check)
            {
                processInfo = new ProcessInfo();
                // versionInfo.FileName is the full path, so GetFileName leaves only the name, e.g.
                // c:\apps\tool.exe gives tool.exe.
                processInfo.FileName = System.IO.Path.GetFileName(versionInfo.FileName);
                // A null or empty product name is stored and listed as "Unknown".
                productName = string.IsNullOrEmpty(Convert.ToString(versionInfo.ProductName)) ? "Unknown" : Convert.ToString(versionInfo.ProductName);

                //verify with dirty know firewall application.
                check = !string.IsNullOrEmpty(processInfo.FileName);
                // An empty file name skips the exclusion test and goes straight on to the
                // duplicate check and insert.
                if (check)
                {
                    // Each excluded name is looked for as a substring of the lower-cased, trimmed
                    // file name, not as an exact match. The first four names are compared as they
                    // are stored, and only the fifth is lower-cased first.
                    check = processInfo.FileName.ToLower().Trim().IndexOf(RegionCatalog.ExcludedProcessName1) == -1 && processInfo.FileName.ToLower().Trim().IndexOf(RegionCatalog.ExcludedProcessName2) == -1 && processInfo.FileName.ToLower().Trim().IndexOf(RegionCatalog.ExcludedProcessName3) == -1 && processInfo.FileName.ToLower().Trim().IndexOf(RegionCatalog.ExcludedProcessName4) == -1 && processInfo.FileName.ToLower().Trim().IndexOf(RegionCatalog.ExcludedProcessName5.ToLower()) == -1;
                    if (!check)
                    {
                        return false;
                    }
                }

                //check with memory collection.
                db = new SqliteDatabase(database.GetConnectionString());

                // Matches on the lower-cased file name only, so c:\a\app.exe and d:\b\app.exe both
                // count as the same app.exe, and the second is not added.
                int count = RegionCatalog.ProcessList.Where(processInfo.IsSameProcess).Count();
                check = count == 0;
                if (check)
                {
                    // One type code per column, in the same order as the names and values.
                    // IsAllowed is passed as Convert.ToString(bool), "True" or "False", while the
                    // two update methods pass "1" or "0".
                    db.InsertData(cEnums.MainTab.ProcessDetails.ToString(), new string[] { "ProcessName", "FilePath", "ProductName", "FileVersion", "CompanyName", "IsAllowed", "IsAllowedbyUser" },
                        new byte[] { 1, 1, 1, 1, 1, 2, 2 },
                        new string[] { processInfo.FileName.ToLower(), filePath.ToLower(), productName, versionInfo.FileVersion, versionInfo.CompanyName, Convert.ToString(isAllowed), Convert.ToString(false) });

                    details = new cProcessDetails();
                    // The ID is read back as the table's largest ProcessID. With AUTOINCREMENT
                    // that is the new row as long as no other insert into the table runs in
                    // between, and ProcessLock covers that for inserts made through this method.
                    details.nProcessID = GetLastInsertId(cEnums.MainTab.ProcessDetails, "ProcessID");
                    details.sFilePath = filePath.ToLower();
                    details.sIcon = IconEncoder.EncodeFileIcon(details.sFilePath);
                    details.sProcessName = processInfo.FileName.ToLower();
                    details.sProductName = productName;
                    details.IsAllowed = isAllowed;
                    details.IsAllowedbyUser = false;

                    // The list entry uses the same lower-cased path and name as the row, so later
                    // name comparisons against ProcessList match the stored text.
                    RegionCatalog.ProcessList.Add(details);
                    details = null;

                    inserted = true;
                }

                versionInfo = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|InsertProcessDetails|", ex);
        }
        finally
        {
            db = null;
            EnumIterators.ReleaseWriteLockIfHeld(ProcessLock);
        }
        // False when the file is excluded, already listed, has no version info, or any step
        // throws.
        return inserted;
    }

    /// <summary>
    /// Reads the column's maximum through GetMax; a failure is logged and gives 0.
    /// </summary>
    internal int GetLastInsertId(cEnums.MainTab table, string columnName)
    {
        int lastId = 0;
        SqliteDatabase db = null;

        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            lastId = (int)db.GetMax(table.ToString(), columnName);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|GetLastInsertID|", ex);
        }
        finally
        {
            db = null;
        }
        return lastId;
    }

    /// <summary>
    /// Sets IsAllowed and IsAllowedbyUser to the same value, e.g. true writes "1" to both. The
    /// result is true whenever the table exists and the update does not throw, even if no row has
    /// that ID. RegionCatalog.ProcessList is not changed here.
    /// </summary>
    internal bool UpdateProcessById(bool isAllowed, int processId)
    {
        SqliteDatabase db = null;
        bool updated = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            bool tableExists = db.DoesTableExist(cEnums.MainTab.ProcessDetails.ToString());
            if (tableExists)
            {
                string table = cEnums.MainTab.ProcessDetails.ToString();
                string[] columns = new string[] { "IsAllowed", "IsAllowedbyUser" };
                byte[] columnTypes = new byte[] { 2, 2 };
                string[] values = new string[] { Convert.ToString(Convert.ToInt32(isAllowed)), Convert.ToString(Convert.ToInt32(isAllowed)) };
                string where = "ProcessID = " + processId + "";
                string[] whereColumns = new string[] { "ProcessID" };
                byte[] whereTypes = new byte[] { 2 };
                string[] whereValues = new string[] { Convert.ToString(processId) };
                db.UpdateData(table, columns, columnTypes, values, where, whereColumns, whereTypes, whereValues);
                updated = true;
            }
        }
        catch (Exception ex)
        {
            updated = false;
            RegionCatalog.Logger.LogError("cDataManager|UpdateProcess|", ex);
        }
        finally
        {
            db = null;
        }
        return updated;
    }

    /// <summary>
    /// Loads every stored program into RegionCatalog.ProcessList in ID order. Rows whose file no
    /// longer exists are deleted from the table instead of loaded.
    /// </summary>
    internal bool GetAllProcess()
    {
        DataSet data = null;
        cProcessDetails details = null;
        bool check;
        SqliteDatabase db = null;
        bool loaded = false;
        try
        {
            // No ProcessLock is taken while rows are read and added to the list.
            db = new SqliteDatabase(database.GetConnectionString());
            check = db.DoesTableExist(cEnums.MainTab.ProcessDetails.ToString());
            if (check)
            {
                data = new DataSet();
                // Ordered by ProcessID, so the list follows insertion order.
                data = db.SelectData2("Select ProcessID,ProcessName,FilePath,ProductName,IsAllowed,IsAllowedbyUser from " + cEnums.MainTab.ProcessDetails.ToString() + " order by ProcessID");
                // A missing table or an empty result leaves the method returning false.
                check = data != null && data.Tables != null && data.Tables.Count != 0;
                if (!check)
                {
                    return loaded;
                }
                // ProcessList is not cleared first, so each call appends every surviving row
                // again.
                for (int i = 0; i < data.Tables[0].Rows.Count; i++)
                {
                    details = new cProcessDetails();
                    details.nProcessID = Convert.ToInt32(data.Tables[0].Rows[i]["ProcessID"]);
                    details.sFilePath = Convert.ToString(data.Tables[0].Rows[i]["FilePath"]);
                    details.sIcon = IconEncoder.EncodeFileIcon(details.sFilePath);
                    details.sProcessName = Convert.ToString(data.Tables[0].Rows[i]["ProcessName"]);
                    details.sProductName = Convert.ToString(data.Tables[0].Rows[i]["ProductName"]);
                    // Only a stored value of 1 counts as true; any other integer counts as false.
                    details.IsAllowed = (Convert.ToInt32(data.Tables[0].Rows[i]["IsAllowed"]) == 1 ? true : false);
                    details.IsAllowedbyUser = (Convert.ToInt32(data.Tables[0].Rows[i]["IsAllowedbyUser"]) == 1 ? true : false);
                    check = File.Exists(details.sFilePath);
                    if (check)
                    {
                        RegionCatalog.ProcessList.Add(details);
                    }
                    else
                    {
                        // A program whose file is gone is deleted from the table by path,
                        // case-insensitively, and is left out of the list. DeleteProcess opens its
                        // own connection while this loop works from the already filled DataSet.
                        DeleteProcess(Convert.ToString(data.Tables[0].Rows[i]["FilePath"]));
                    }
                    details = null;
                }
                loaded = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|GetAllProcess|", ex);
        }
        finally
        {
            db = null;
            data = null;
        }
        return loaded;
    }

    /// <summary>
    /// Deletes every row whose path matches without regard to case, e.g. C:\Apps\X.EXE removes the
    /// stored c:\apps\x.exe. True means the table exists and the statement ran, not that a row
    /// matched. A null path throws inside the try and gives false. ProcessList is not touched.
    /// </summary>
    internal bool DeleteProcess(string filePath)
    {
        bool deleted = false;
        SqliteDatabase db = null;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            bool tableExists = db.DoesTableExist(cEnums.MainTab.ProcessDetails.ToString());
            if (tableExists)
            {
                db.ExecuteNonQuery2(string.Format("delete from {0} where lower(FilePath) ='{1}'", cEnums.MainTab.ProcessDetails.ToString(), EscapeSqlText(filePath.ToLower())));

                deleted = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|DeleteProcess|", ex);
        }
        finally
        {
            db = null;
        }
        return deleted;
    }

    /// <summary>
    /// Changes only IsAllowed and leaves IsAllowedbyUser as it is. SQLite's = on text is
    /// case-sensitive by default, and inserts store names lower-cased, so a mixed-case name matches
    /// no row yet still returns true.
    /// </summary>
    internal bool UpdateProcessByName(bool isAllowed, string processName)
    {
        SqliteDatabase db = null;
        bool updated = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            bool tableExists = db.DoesTableExist(cEnums.MainTab.ProcessDetails.ToString());
            if (tableExists)
            {
                string table = cEnums.MainTab.ProcessDetails.ToString();
                string[] columns = new string[] { "IsAllowed" };
                byte[] columnTypes = new byte[] { 2 };
                string[] values = new string[] { Convert.ToString(Convert.ToInt32(isAllowed)) };
                string where = "ProcessName = '" + EscapeSqlText(processName) + "'";
                string[] whereColumns = new string[] { "ProcessName" };
                byte[] whereTypes = new byte[] { 1 };
                string[] whereValues = new string[] { Convert.ToString(processName) };
                db.UpdateData(table, columns, columnTypes, values, where, whereColumns, whereTypes, whereValues);
                updated = true;
            }
        }
        catch (Exception ex)
        {
            updated = false;
            RegionCatalog.Logger.LogError("cDataManager|UpdateProcess|", ex);
        }
        finally
        {
            db = null;
        }
        return updated;
    }

    /// <summary>
    /// The address is always stored lower-cased. A null rule or address throws inside the try, is
    /// logged and gives false.
    /// </summary>
    internal bool InsertRuleDetails(AddressRule rule, string source)
    {
        SqliteDatabase db = null;
        bool inserted = false;
        bool check;
        try
        {
            RuleLock.EnterWriteLock();
            db = new SqliteDatabase(database.GetConnectionString());
            // A null or empty source skips the duplicate check and always inserts, so the same
            // address can end up in more than one row.
            check = string.IsNullOrEmpty(source);
            if (!check)
            {
                // This reads the rules through RegionCatalog.Settings while RuleLock is held
                // for writing, so that path must not try to take RuleLock.
                check = IsRuleAlreadyExists(rule.sAddress.ToLower(), false);
                if (!check)
                {
                    db.InsertData(cEnums.MainTab.AllowDisAllowConnection.ToString(), new string[] { "RuleName", "IsAllowed" },
                        new byte[] { 1, 2 },
                        new string[] { rule.sAddress.ToLower(), Convert.ToString(rule.IsAllowed) });
                    inserted = true;
                }
            }
            else
            {
                db.InsertData(cEnums.MainTab.AllowDisAllowConnection.ToString(), new string[] { "RuleName", "IsAllowed" },
                    new byte[] { 1, 2 },
                    new string[] { rule.sAddress.ToLower(), Convert.ToString(rule.IsAllowed) });
                inserted = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|InsertRuleDetails|", ex);
        }
        finally
        {
            db = null;
            EnumIterators.ReleaseWriteLockIfHeld(RuleLock);
        }
        return inserted;
    }

    /// <summary>
    /// The integer ID is formatted straight into the statement. There is no table-exists check
    /// here, and true only means the statement ran without throwing.
    /// </summary>
    public bool DeleteRuleById(int ruleId)
    {
        SqliteDatabase db = null;
        bool deleted = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            db.ExecuteNonQuery2(string.Format("delete from {0} where RuleID ={1}", cEnums.MainTab.AllowDisAllowConnection.ToString(), ruleId));

            deleted = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerSettings|DeleteRuleDetailss|", ex);
        }
        return deleted;
    }

    /// <summary>
    /// Compares RuleName exactly and case-sensitively against the quoted address. SaveRule
    /// lower-cases the address before calling, which matches how inserts store it.
    /// </summary>
    public bool DeleteRuleByAddress(string address)
    {
        SqliteDatabase db = null;
        bool deleted = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            db.ExecuteNonQuery2(string.Format("delete from {0} where RuleName = '{1}'", cEnums.MainTab.AllowDisAllowConnection.ToString(), EscapeSqlText(address)));

            deleted = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerSettings|DeleteRuleDetailss|", ex);
        }
        return deleted;
    }

    /// <summary>
    /// Replaces any rule for this address by deleting rows with the lower-cased address and then
    /// inserting. Returns true even if the insert was skipped or failed, because neither inner
    /// result is checked.
    /// </summary>
    public bool SaveRule(string address, bool isAllowed, string source)
    {
        bool saved = false;
        AddressRule rule = null;
        try
        {
            new SqliteDatabase(database.GetConnectionString());
            // Delete matches the address lower-cased, the same way inserts store it, so an
            // address in mixed case still removes its stored row.
            DeleteRuleByAddress(address == null ? null : address.ToLower());

            // The rule keeps the caller's casing here; InsertRuleDetails lower-cases it when
            // storing it and when checking for a match.
            rule = new AddressRule();
            rule.IsAllowed = isAllowed;
            rule.sAddress = address;

            // With a non-empty source, the duplicate check runs after the delete, so only other
            // rules that still match, not the removed row, can stop this insert.
            InsertRuleDetails(rule, source);

            saved = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cScannerSettings|DeleteRuleDetailss|", ex);
        }
        finally
        {
            rule = null;
        }
        return saved;
    }

    /// <summary>
    /// Returns the rules newest first (RuleID descending). A missing table gives an empty list, and
    /// an exception part-way through gives the rules read so far.
    /// </summary>
    internal List<AddressRule> GetAllRules()
    {
        DataSet data = null;
        AddressRule rule = null;
        bool check;
        SqliteDatabase db = null;
        List<AddressRule> rules = null;
        try
        {
            rules = new List<AddressRule>();
            db = new SqliteDatabase(database.GetConnectionString());
            check = db.DoesTableExist(cEnums.MainTab.AllowDisAllowConnection.ToString());
            if (check)
            {
                data = new DataSet();
                data = db.SelectData2("Select RuleID,RuleName,IsAllowed from " + cEnums.MainTab.AllowDisAllowConnection.ToString() + " order by RuleID DESC");
                check = data != null && data.Tables != null && data.Tables.Count != 0;
                if (!check)
                {
                    return rules;
                }
                for (int i = 0; i < data.Tables[0].Rows.Count; i++)
                {
                    rule = new AddressRule();
                    rule.sAddress = Convert.ToString(data.Tables[0].Rows[i]["RuleName"]);
                    // Convert.ToBoolean accepts a stored number, where any non-zero value is true,
                    // or the text True or False.
                    rule.IsAllowed = Convert.ToBoolean(data.Tables[0].Rows[i]["IsAllowed"]);
                    rule.nRuleID = Convert.ToInt32(data.Tables[0].Rows[i]["RuleID"]);
                    rules.Add(rule);
                    rule = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|GetAllRules|", ex);
        }
        finally
        {
            db = null;
            data = null;
        }
        return rules;
    }

    /// <summary>
    /// The table is cleared first so that it holds one row. If clearing fails, nothing is inserted.
    /// If the insert throws after the clear, the table stays empty and GetSettings then returns its
    /// built-in defaults.
    /// </summary>
    internal bool InsertSettings(ProtectionOptions settings)
    {
        SqliteDatabase db = null;
        bool inserted = false;
        try
        {
            bool cleared = ClearTable(cEnums.MainTab.Settings);
            if (cleared)
            {
                db = new SqliteDatabase(database.GetConnectionString());
                string table = cEnums.MainTab.Settings.ToString();
                string[] columns = new string[] { "AllowLogs", "AddNewProcess", "AllowHTTPS", "NotifyBlocked", "BlockURL" };
                byte[] columnTypes = new byte[] { 2, 2, 2, 2, 2 };
                // Each flag goes in as Convert.ToString(bool), "True" or "False", which
                // GetSettings reads back with Convert.ToBoolean.
                string[] values = new string[] { Convert.ToString(settings.IsAllowLog), Convert.ToString(settings.IsAddNewProcess), Convert.ToString(settings.IsAllowHTTPS), Convert.ToString(settings.IsNotifyBlocked), Convert.ToString(settings.IsBlockURL) };
                db.InsertData(table, columns, columnTypes, values);

                inserted = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|InsertSettigs|", ex);
        }
        finally
        {
            db = null;
        }
        return inserted;
    }

    /// <summary>
    /// Removes all rows but keeps the table. Returns false when the table is missing or the delete
    /// throws.
    /// </summary>
    internal bool ClearTable(cEnums.MainTab table)
    {
        SqliteDatabase db = null;
        bool cleared = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            bool tableExists = db.DoesTableExist(table.ToString());
            if (tableExists)
            {
                db.ExecuteNonQuery2("Delete from " + table.ToString());
                cleared = true;
            }
        }
        catch (Exception ex)
        {
            cleared = false;
            RegionCatalog.Logger.LogError("cScannerSettings|DeleteAllCounts|", ex);
        }
        finally
        {
            db = null;
        }
        return cleared;
    }

    internal ProtectionOptions GetSettings()
    {
        DataSet data = null;
        ProtectionOptions settings = null;
        SqliteDatabase db = null;
        bool check;
        try
        {
            settings = new ProtectionOptions();
            db = new SqliteDatabase(database.GetConnectionString());
            // The existence check is on ProcessDetails. When that table is missing, the object
            // comes back with ProtectionOptions' own initial values rather than the defaults set
            // below.
            check = db.DoesTableExist(cEnums.MainTab.ProcessDetails.ToString());
            if (check)
            {
                data = new DataSet();
                data = db.SelectData2("Select AllowLogs,AddNewProcess,AllowHTTPS,NotifyBlocked,BlockURL from " + cEnums.MainTab.Settings.ToString());
                check = data != null && data.Tables != null && data.Tables.Count != 0 && data.Tables[0] != null && data.Tables[0].Rows.Count != 0;
                if (!check)
                {
                    // With no stored row, everything is on except AllowHTTPS.
                    settings.IsAddNewProcess = true;
                    settings.IsAllowLog = true;
                    settings.IsAllowHTTPS = false;
                    settings.IsNotifyBlocked = true;
                    settings.IsBlockURL = true;
                    return settings;
                }
                // Only the first row is read. If a conversion throws, the flags set before it keep
                // their values and the partly filled object is returned.
                settings.IsAddNewProcess = Convert.ToBoolean(data.Tables[0].Rows[0]["AddNewProcess"]);

                settings.IsAllowLog = Convert.ToBoolean(data.Tables[0].Rows[0]["AllowLogs"]);

                settings.IsAllowHTTPS = Convert.ToBoolean(data.Tables[0].Rows[0]["AllowHTTPS"]);

                settings.IsNotifyBlocked = Convert.ToBoolean(data.Tables[0].Rows[0]["NotifyBlocked"]);

                settings.IsBlockURL = Convert.ToBoolean(data.Tables[0].Rows[0]["BlockURL"]);
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|GetSettings|", ex);
        }
        finally
        {
            db = null;
            data = null;
        }
        return settings;
    }

    /// <summary>
    /// No table-exists check is made; a failed insert is logged and gives false.
    /// </summary>
    internal bool InsertFirewallLog(string message, cEnums.FirewallOperation logType)
    {
        SqliteDatabase db = null;
        bool inserted = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());

            string table = cEnums.MainTab.FirewallLog.ToString();
            string[] columns = new string[] { "Message", "InsertDate", "Type" };
            byte[] columnTypes = new byte[] { 1, 1, 2 };
            // InsertDate is local time formatted with the current culture, and Type is the enum's
            // value as Int16.
            string[] values = new string[] { message, Convert.ToString(DateTime.Now), Convert.ToString(Convert.ToInt16(logType)) };
            db.InsertData(table, columns, columnTypes, values);

            inserted = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|InsertFirewallLog|", ex);
        }
        finally
        {
            db = null;
        }
        return inserted;
    }

    /// <summary>
    /// Returns entries oldest first (by ID). A missing table gives an empty list, and an exception
    /// gives whatever was read so far.
    /// </summary>
    internal List<FirewallLogEntry> GetFirewallLog(cEnums.FirewallOperation logType)
    {
        DataSet data = null;
        FirewallLogEntry entry = null;
        bool check;
        SqliteDatabase db = null;
        List<FirewallLogEntry> entries = null;
        string filter;
        try
        {
            entries = new List<FirewallLogEntry>();
            db = new SqliteDatabase(database.GetConnectionString());
            check = db.DoesTableExist(cEnums.MainTab.FirewallLog.ToString());
            if (check)
            {
                data = new DataSet();
                filter = string.Empty;
                // The same mapping is repeated in DeleteFirewallLog, so a change to one switch has
                // to be made in both. ALL, and any value with no case, adds no filter.
                switch (logType)
                {
                    case cEnums.FirewallOperation.ALL:
                        break;
                    case cEnums.FirewallOperation.ALLOW_CONNECTION:
                    case cEnums.FirewallOperation.DISALLOW_CONNECTION:
                        // Both connection operations select the same stored Type values, 1 and 6,
                        // whichever of the two is asked for.
                        filter = " where Type in (1,6)";
                        break;
                    case cEnums.FirewallOperation.BLOCK_APP:
                    case cEnums.FirewallOperation.APP_ATTACHED:
                        // These two filter only on their own numeric value.
                        filter = " where Type=" + Convert.ToInt16(logType) + " ";
                        break;
                    case cEnums.FirewallOperation.FIREWALL_ON_STATUS:
                    case cEnums.FirewallOperation.FIREWALL_OFF_STATUS:
                        filter = " where Type in (4,5) ";
                        break;
                }

                // InsertDate is cast to text in SQL and returned as that string, without being
                // parsed back into a date.
                data = db.SelectData2("Select Message,Type,Cast(InsertDate as VarChar) as InsertDate from " + cEnums.MainTab.FirewallLog.ToString() + " " + filter + " order by ID");
                check = data != null && data.Tables != null && data.Tables.Count != 0;
                if (!check)
                {
                    return entries;
                }
                for (int i = 0; i < data.Tables[0].Rows.Count; i++)
                {
                    entry = new FirewallLogEntry();
                    entry.Message = (Convert.ToString(data.Tables[0].Rows[i]["Message"]));
                    entry.InsertDate = (Convert.ToString(data.Tables[0].Rows[i]["InsertDate"]));
                    // The stored integer is cast back to the enum, and a value with no named
                    // member still casts without error.
                    entry.Type = (cEnums.FirewallOperation)Convert.ToInt16(data.Tables[0].Rows[i]["Type"]);
                    entries.Add(entry);
                    entry = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|GetFirewallLog|", ex);
        }
        finally
        {
            db = null;
            data = null;
        }
        return entries;
    }

    internal bool DeleteFirewallLog(cEnums.FirewallOperation logType)
    {
        SqliteDatabase db = null;
        string filter;
        bool check;
        bool deleted = false;
        try
        {
            db = new SqliteDatabase(database.GetConnectionString());
            check = db.DoesTableExist(cEnums.MainTab.FirewallLog.ToString());
            if (check)
            {
                filter = string.Empty;
                switch (logType)
                {
                    case cEnums.FirewallOperation.ALL:
                        break;
                    case cEnums.FirewallOperation.ALLOW_CONNECTION:
                    case cEnums.FirewallOperation.DISALLOW_CONNECTION:
                        filter = " where Type in (1,6)";
                        break;
                    case cEnums.FirewallOperation.BLOCK_APP:
                    case cEnums.FirewallOperation.APP_ATTACHED:
                        filter = " where Type=" + Convert.ToInt16(logType) + " ";
                        break;
                    case cEnums.FirewallOperation.FIREWALL_ON_STATUS:
                    case cEnums.FirewallOperation.FIREWALL_OFF_STATUS:
                        filter = " where Type in (4,5) ";
                        break;
                }

                // An empty filter, from ALL or an unmatched value, deletes every log row.
                check = !string.IsNullOrEmpty(filter);
                if (!check)
                {
                    db.ExecuteNonQuery2(string.Format("delete from {0}", cEnums.MainTab.FirewallLog.ToString()));
                }
                else
                {
                    db.ExecuteNonQuery2(string.Format("delete from {0} {1}", cEnums.MainTab.FirewallLog.ToString(), filter));
                }
                deleted = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|DeleteAllFirewallLog|", ex);
        }
        finally
        {
            db = null;
        }
        return deleted;
    }

    /// <summary>
    /// Works in two passes: first it keeps the rules whose address contains the filtered domain of
    /// the new address, then it checks whether the address's domain name contains a kept rule's
    /// domain name. The first such match returns true. Any exception is logged and returns false.
    /// </summary>
    private bool IsRuleAlreadyExists(string address, bool useFilter)
    {
        PathMatchContext context;
        bool exists = false;
        List<AddressRule> rules;
        bool check;
        try
        {
            context = new PathMatchContext();
            context.Owner = this;
            context.Path = scanUtils.GetDomainNameFilter(address, useFilter);

            rules = RegionCatalog.Settings.GetAllRules().Where(context.MatchesRule).ToList();

            foreach (AddressRule item in rules)
            {
                // Reset on every pass, but the value depends only on address, not on item.
                context.Path = scanUtils.GetDomainName(address);
                // Trailing directory separators and backslashes are trimmed from both sides first.
                // If the domains come out as mail.site.com for the address and site.com for the
                // rule, Contains is true and the address counts as already covered.
                check = context.Path.ToLower().Trim().TrimEnd(new char[] { Path.DirectorySeparatorChar, '\\' }).Contains(scanUtils.GetDomainName(item.sAddress.ToLower().Trim().TrimEnd(new char[] { Path.DirectorySeparatorChar, '\\' })));
                if (check)
                {
                    exists = true;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("cDataManager|isRuleAlreadyExists|", ex);
        }
        return exists;
    }

    private sealed partial class ProcessInfo
    {
        /// <summary>
        /// Set from the version info's file name before IsSameProcess is used as a filter.
        /// </summary>
        public string FileName;

        /// <summary>True when the listed program has this file name.</summary>
        public bool IsSameProcess(cProcessDetails details)
        {
            // sProcessName is stored lower-cased, so the comparison works for any casing of
            // FileName. A null FileName throws inside the caller's try.
            return details.sProcessName == FileName.ToLower();
        }
    }

    private sealed partial class PathMatchContext
    {
        /// <summary>
        /// Set by IsRuleAlreadyExists before the Where call that runs MatchesRule.
        /// </summary>
        public string Path;
        public DataManager Owner;

        /// <summary>True when the rule's address holds this address.</summary>
        public bool MatchesRule(AddressRule rule)
        {
            return rule.sAddress.ToLower().Trim().Contains(Path.ToLower().Trim());
        }
    }
}
