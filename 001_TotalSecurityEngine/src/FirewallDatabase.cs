/*
 * Persists firewall data in a SQLite file under the app-data directory and mirrors some of it in
 * shared in-memory lists. The constructor makes sure the file and four tables exist. After that,
 * each persistence method builds its own SqliteDatabase from the stored connection string and runs
 * its statements. Each one catches and logs any exception, then returns false, 0, an empty list or
 * a default object. Process rows feed RegionCatalog.ProcessList, address rules come back as
 * AddressRule lists, settings are kept as one row, and log rows are filtered by event type. Two
 * static locks serialize process registration and connection-rule saves across all instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Firewall;


public sealed partial class FirewallDatabase
{
    /// <summary>
    /// Used by the constructor to hold the file's connection string and to run the table checks;
    /// later methods read only its connection string from it.
    /// </summary>
    private SqliteDatabase objSQLiteStorage;
    /// <summary>
    /// Supplies the app-data directory for the database file and the host-resolving helpers used by
    /// IsAddressInRules.
    /// </summary>
    private ScanEnvironment objEnvironment;


    #region METHOD(S) USED TO PERSIST

    /// <summary>
    /// Any failure here is logged and swallowed, so the object can exist with its fields unset or
    /// with some tables not created. Later calls then fail inside their own try blocks and return
    /// their default results.
    /// </summary>
    public FirewallDatabase()
    {
        try
        {
            objSQLiteStorage = new SqliteDatabase();
            objEnvironment = new ScanEnvironment();

            // The file name comes from the string table and is joined to the app-data directory.
            string dbFilePath = Path.Combine(objEnvironment.GetAppDataDirectory(), StringTable.GetString2(1544476720));
            if (!File.Exists(dbFilePath))
            {
                // Creates an empty database file only on first run; an existing file is reused
                // unchanged.
                SQLiteConnection.CreateFile(dbFilePath);
            }

            objSQLiteStorage.SetFirewallConnString(dbFilePath);
            // GetSchema needs an open connection, so each table check is preceded by an
            // open-if-closed step and followed by a close.
            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Closed)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Open();
            }


            // Looks the table up in the schema's table list by TABLE_NAME. A zero-length result
            // means the table is absent, and only then is the CREATE TABLE text run, so repeated
            // construction leaves existing tables and their rows alone.
            if (objSQLiteStorage.GetFirewallConnectionObj().GetSchema("Tables")
                .Select("TABLE_NAME = '" + cEnums.TableName.ProcessDetails.ToString() + "'").Length == 0)
            {
                // The column definitions are appended from the string table after the enum-derived
                // table name.
                objSQLiteStorage.Insert("CREATE TABLE " + cEnums.TableName.ProcessDetails.ToString() + StringTable.GetString2(1544476807));
            }

            // Closing after each check and reopening before the next keeps each table check paired
            // with its own open and close, and the same pattern repeats for all four tables.
            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Open)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Close();
            }

            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Closed)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Open();
            }


            // Same absent-only creation as above, here for the connection-rule table.
            if (objSQLiteStorage.GetFirewallConnectionObj().GetSchema("Tables")
             .Select("TABLE_NAME = '" + cEnums.TableName.AllowDisAllowConnection.ToString() + "'").Length == 0)
            {
                objSQLiteStorage.Insert("CREATE TABLE " + cEnums.TableName.AllowDisAllowConnection.ToString() + StringTable.GetString2(1544477004));
            }

            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Open)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Close();
            }

            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Closed)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Open();
            }


            // Same absent-only creation for the Settings table that SaveSettings and LoadSettings
            // use.
            if (objSQLiteStorage.GetFirewallConnectionObj().GetSchema("Tables")
                 .Select("TABLE_NAME = '" + cEnums.TableName.Settings.ToString() + "'").Length == 0)
            {
                objSQLiteStorage.Insert("CREATE TABLE " + cEnums.TableName.Settings.ToString() + StringTable.GetString2(1544477108));
            }

            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Open)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Close();
            }

            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Closed)
            {
                objSQLiteStorage.GetFirewallConnectionObj().Open();
            }

            // Same absent-only creation for the log table read and written by InsertLog, GetLogs
            // and DeleteLogs.
            if (objSQLiteStorage.GetFirewallConnectionObj().GetSchema("Tables")
                 .Select("TABLE_NAME = '" + cEnums.TableName.FirewallLog.ToString() + "'").Length == 0)
            {
                objSQLiteStorage.Insert("CREATE TABLE " + cEnums.TableName.FirewallLog.ToString() + StringTable.GetString2(1544478259));
            }

            if (objSQLiteStorage.GetFirewallConnectionObj().State == ConnectionState.Open)
            {
                // The connection is left closed at the end of construction; the other methods do
                // not reuse it.
                objSQLiteStorage.GetFirewallConnectionObj().Close();
            }
        }
        catch (Exception ex)
        {
            // The log tag differs from the method name; it is kept as-is in the log output.
            RegionCatalog.Logger.LogError("[SetStorageBackup] Error", ex);
        }
    }

    /// <summary>
    /// Static, so it is shared by every FirewallDatabase instance. Here it guards only
    /// RegisterProcess, which serializes the duplicate check against ProcessList with the insert
    /// and the list add.
    /// </summary>
    public static readonly ReaderWriterLockSlim ProcessLock = new ReaderWriterLockSlim();
    /// <summary>
    /// Static as well. Here it guards only SaveConnectionRule, so the existence check and the
    /// insert of one rule are not interleaved with another save.
    /// </summary>
    public static readonly ReaderWriterLockSlim ConnectionLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
    /// O'Neil becomes O''Neil. A null input is returned as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    ///// <summary>
    ///// save data to database
    ///// </summary>
    internal bool RegisterProcess(string procpath, bool isAllowed)
    {
        // Returns true only when a new row was inserted and the in-memory entry was added. An
        // excluded name, an already listed name or any exception gives false.
        bool retVal = false;
        SqliteDatabase storage = null;

        try
        {
            // The write lock is held for the whole method, and the finally block releases it on
            // every exit path, including the early return for excluded names.
            ProcessLock.EnterWriteLock();


            // GetVersionInfo throws if the file does not exist. That exception lands in the catch
            // block, so a missing path is logged and the method returns false.
            FileVersionInfo objFileVersion = FileVersionInfo.GetVersionInfo(procpath);
            if (objFileVersion != null)
            {
                // For example, a path ending in Foo.EXE gives Foo.EXE here; it is lowercased to
                // foo.exe whenever it is compared or stored.
                string sprocName = Path.GetFileName(objFileVersion.FileName);

                // An empty or null product name is replaced by a fixed placeholder text so the
                // stored and displayed product name is never blank.
                string procName = string.IsNullOrEmpty(
                    Convert.ToString(objFileVersion.ProductName)) ?
                    "Product No info found" :
                    Convert.ToString(objFileVersion.ProductName);

                if (!string.IsNullOrEmpty(sprocName))
                {
                    // The lowercased, trimmed file name is searched for each excluded name as a
                    // substring. Any hit returns false without touching the database or the list.
                    if (sprocName.ToLower().Trim().IndexOf(
                            RegionCatalog.ExcludedProcessName1) !=
                            -1 ||
                        sprocName.ToLower().Trim().IndexOf(
                            RegionCatalog.ExcludedProcessName2) !=
                            -1 ||
                        sprocName.ToLower().Trim().IndexOf(
                            RegionCatalog.ExcludedProcessName3) !=
                            -1 ||
                        sprocName.ToLower().Trim().IndexOf(
                            RegionCatalog.ExcludedProcessName4) !=
                            -1 ||
                        sprocName.ToLower().Trim().IndexOf(
                            RegionCatalog.ExcludedProcessName5.ToLower()) !=
                            -1)
                    {
                        return retVal = false;
                    }
                }
                storage = new SqliteDatabase
                (objSQLiteStorage.GetFirewallConnectionStr());

                // The duplicate test runs against the in-memory ProcessList, not the table. A name
                // already loaded there is skipped, so each lowercased process name is inserted
                // only once while the list is kept in step with the table.
                int IscheckPresent = RegionCatalog.ProcessList.Where(prous =>
                    prous.sProcessName.Equals(sprocName.ToLower())).Count();

                //the process is inserted to firewall UI and to database based sprocName
                if (IscheckPresent == 0)
                {
                    // The column names, the per-column byte codes and the values are parallel
                    // arrays matched by position. The code 1 is used for the text columns and 2
                    // for the two flag columns. The path is stored lowercased, and isAllowed is
                    // written as the text of the bool, for example "True".
                    storage.InsertRecord(cEnums.TableName.ProcessDetails.ToString(),
                        new string[]
                        {
                            "sProcessName", "sFilePath", "sProductName", "sVersion", "sOEMName", "isAllowed",
                            "isAlloweedbyUser"
                        },
                        new byte[] { 1, 1, 1, 1, 1, 2, 2 },
                        new string[]
                        {
                            sprocName.ToLower(),
                            procpath.ToLower(),
                            procName,
                            objFileVersion.FileVersion,
                            objFileVersion.CompanyName,
                            Convert.ToString(isAllowed),
                            Convert.ToString(false)
                        });
                    //  after insert to database,fill in list to show in ui
                    cProcessDetails tchApps = new cProcessDetails();
                    // The new row's ProID is fetched right after the insert through QueryInt on
                    // the ProID column; if that call fails, QueryInt returns 0 and the entry gets
                    // id 0.
                    tchApps.nProcessID =
                        QueryInt(cEnums.TableName.ProcessDetails, "ProID");
                    tchApps.sFilePath = (procpath).ToLower();
                    // The icon is extracted from the lowercased path, matching what is stored in
                    // the table.
                    tchApps.sIcon = IconExtractor.ExtractIcon(tchApps.sFilePath);
                    tchApps.sProcessName = (sprocName).ToLower();
                    tchApps.sProductName = procName;
                    tchApps.IsAllowed = (isAllowed);
                    tchApps.IsAllowedbyUser = (false);
                    // Adding to the shared list after the insert lets later calls see the name as
                    // present through the duplicate check above.
                    RegionCatalog.ProcessList.Add(tchApps);
                    tchApps = null;
                    retVal = true;
                }

                objFileVersion = null;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[SaveDataInProcessTable] Catch Error", ex);
        }
        finally
        {
            storage = null;
            LockHelper.ReleaseWriteLock(ProcessLock);
        }

        return retVal;
    }

    /// <summary>
    /// Returns the value that SaveData yields for the given table and column, cast to int. Any
    /// exception, including a failed cast, is logged and returns 0, which callers cannot tell apart
    /// from a real 0.
    /// </summary>
    internal int QueryInt(cEnums.TableName TabName, string strColumnName)
    {
        int lastCount = 0;
        SqliteDatabase storage = null;
        try
        {
            storage = new SqliteDatabase
            (objSQLiteStorage.GetFirewallConnectionStr());
            lastCount = (int)storage.SaveData(TabName.ToString(),
                strColumnName);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[SaveDataInRuleTable] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return lastCount;
    }

    /// <summary>
    /// Sets both isAllowed and isAlloweedbyUser of the row whose ProID equals lastCount to the same
    /// value. Convert.ToInt32 turns the bool into 1 or 0, so true stores "1" for both columns.
    /// Returns false if the table is missing or the update throws.
    /// </summary>
    internal bool SaveProcessRule(bool isTrue, int lastCount)
    {
        SqliteDatabase storage = null;
        bool retVal = false;
        try
        {
            storage = new SqliteDatabase
            (objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.ProcessDetails.ToString()))
            {
                // The where text is a string-table prefix followed by lastCount, and the trailing
                // arrays pass ProID with code 2 and the same id as a separate value.
                storage.UpdateRecord(cEnums.TableName.ProcessDetails.ToString(),
                    new string[] { "isAllowed", "isAlloweedbyUser" },
                    new byte[] { 2, 2 },
                    new string[]
                    {
                        Convert.ToString(Convert.ToInt32(isTrue)),
                        Convert.ToString(Convert.ToInt32(isTrue))
                    },
                    StringTable.GetString2(1544478606) + lastCount,
                    new string[] { "ProID" },
                    new byte[] { 2 },
                    new string[] { Convert.ToString(lastCount) });
                retVal = true;
            }
        }
        catch (Exception ex)
        {
            retVal = false;
            RegionCatalog.Logger.LogError("[UpdateProcessDetails] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return retVal;
    }


    /// <summary>
    /// read the ProcessDetails table
    /// </summary>
    internal bool LoadProcesses()
    {
        // Rebuilds RegionCatalog.ProcessList entries from the table and prunes rows whose file has
        // disappeared from disk.
        SqliteDatabase storage = null;
        DataSet dsProc = null;
        bool retVal = false;
        try
        {
            storage = new SqliteDatabase(
                objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.ProcessDetails.ToString()))
            {
                dsProc = new DataSet();
                // The select text is a string-table prefix, the table name, and a condition that
                // leaves out rows whose isAllowed is '2'.
                dsProc = storage.SelectData(StringTable.GetString2(1544478657) +
                                            cEnums.TableName.ProcessDetails.ToString() + " AND isAllowed<>'2' ");

                // An empty or missing result set returns false before any entry is added.
                if (dsProc == null || dsProc.Tables == null ||
                    dsProc.Tables.Count == 0)
                {
                    return retVal;
                }

                for (int i = 0; i < dsProc.Tables[0].Rows.Count; i++)
                {
                    var tchApps = new cProcessDetails();
                    tchApps.nProcessID =
                        Convert.ToInt32(dsProc.Tables[0].Rows[i]["ProID"]);
                    tchApps.sFilePath =
                        Convert.ToString(dsProc.Tables[0].Rows[i]["sFilePath"]);
                    tchApps.sIcon = IconExtractor.ExtractIcon(tchApps.sFilePath);
                    tchApps.sProcessName =
                        Convert.ToString(dsProc.Tables[0].Rows[i]["sProcessName"]);
                    tchApps.sProductName =
                        Convert.ToString(dsProc.Tables[0].Rows[i]["sProductName"]);
                    // A flag counts as set only when the stored value converts to exactly 1; 0 or
                    // any other integer reads as false.
                    tchApps.IsAllowed = (Convert.ToInt32(
                                                 dsProc.Tables[0].Rows[i]["isAllowed"]) ==
                                         1);
                    tchApps.IsAllowedbyUser =
                        (Convert
                             .ToInt32(dsProc.Tables[0].Rows[i]["isAlloweedbyUser"]) ==
                         1);
                    // Only rows whose file still exists are added to the list. For any other row,
                    // RemoveProcess runs the removal statement with its stored path, so a file
                    // deleted from disk is dropped from the table on the next load.
                    if (File.Exists(tchApps.sFilePath))
                    {
                        RegionCatalog.ProcessList.Add(tchApps);
                    }
                    else
                    {
                        RemoveProcess(
                            Convert.ToString(dsProc.Tables[0].Rows[i]["sFilePath"]));
                    }

                    tchApps = null;
                }

                // True means the table existed and every row was processed; it does not mean any
                // entry was added.
                retVal = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[FillDetails] Catch Error", ex);
        }
        finally
        {
            storage = null;
            dsProc = null;
        }

        return retVal;
    }

    /// <summary>
    /// Builds its statement from a string-table template filled with the table name and the
    /// lowercased, quote-escaped path. It returns true once the statement runs, whether or not any
    /// row matched, and false if the table is missing or the call throws.
    /// </summary>
    internal bool RemoveProcess(string sFilepath)
    {
        bool retVal = false;
        SqliteDatabase storage = null;
        try
        {
            storage = new SqliteDatabase
            (objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.ProcessDetails.ToString()))
            {
                storage.Insert(string.Format(StringTable.GetString2(1544477781), cEnums.TableName.ProcessDetails.ToString(),
                    EscapeSql(sFilepath.ToLower())));
                retVal = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[DeleteAppFromList] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return retVal;
    }

    /// <summary>
    /// Works on ProcessDetails, not on the connection-rule table. It sets isAllowed to "1" or "0"
    /// on rows whose sProcessName equals procName. The name is compared as given, while
    /// RegisterProcess stores names lowercased.
    /// </summary>
    internal bool SaveAddressRule(bool isAllowed, string procName)
    {
        SqliteDatabase storage = null;
        bool retVal = false;
        try
        {
            storage = new SqliteDatabase
            (objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.ProcessDetails.ToString()))
            {
                // The where text embeds the quote-escaped name between a string-table prefix and a
                // closing quote. The trailing arrays also pass sProcessName with code 1 and the
                // unescaped name.
                storage.UpdateRecord(cEnums.TableName.ProcessDetails.ToString(),
                    new string[] { "isAllowed" },
                    new byte[] { 2 },
                    new string[] { Convert.ToString(Convert.ToInt32(isAllowed)) },
                    StringTable.GetString2(1544477864) + EscapeSql(procName) + "'",
                    new string[] { "sProcessName" },
                    new byte[] { 1 },
                    new string[] { Convert.ToString(procName) });
                retVal = true;
            }
        }
        catch (Exception ex)
        {
            retVal = false;
            RegionCatalog.Logger.LogError("[UpdateProcessDetails] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return retVal;
    }

    /// <summary>
    /// The contents of strSqlQuery are never used, only whether it is empty. A non-empty value
    /// makes the insert depend on the address not already matching an existing rule, while an empty
    /// value inserts unconditionally. Returns true only when a row was inserted.
    /// </summary>
    internal bool SaveConnectionRule(AddressRule objFWRule, string strSqlQuery)
    {
        SqliteDatabase storage;

        bool retVal = false;
        storage = null;
        try
        {
            ConnectionLock.EnterWriteLock();

            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            if (!string.IsNullOrEmpty(strSqlQuery))
            {
                // The lowercased address is checked through IsAddressInRules with isAllowed false.
                // When it already matches a rule, nothing is inserted and false is returned.
                if (!IsAddressInRules(objFWRule.sAddress.ToLower(), false))
                {
                    // The address is stored lowercased, and IsAllowed as the text of the bool,
                    // which GetConnectionRules later reads back with Convert.ToBoolean.
                    storage.InsertRecord(
                        cEnums.TableName.AllowDisAllowConnection.ToString(),
                        new string[] { "sAddress", "isAllowed" },
                        new byte[] { 1, 2 },
                        new string[] { objFWRule.sAddress.ToLower(), Convert.ToString(objFWRule.IsAllowed) });
                    retVal = true;
                }
            }
            else
            {
                storage.InsertRecord(
                    cEnums.TableName.AllowDisAllowConnection.ToString(),
                    new string[] { "sAddress", "isAllowed" },
                    new byte[] { 1, 2 },
                    new string[] { objFWRule.sAddress.ToLower(), Convert.ToString(objFWRule.IsAllowed) });
                retVal = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[UpdateIPPortDetails] Catch Error", ex);
        }
        finally
        {
            storage = null;
            // Released in finally so that an exception after entering the lock still leaves it
            // free for the next caller.
            LockHelper.ReleaseWriteLock(ConnectionLock);
        }

        return retVal;
    }

    #region FW methods to persist

    /// <summary>
    /// Formats a string-table template with the connection-rule table name and the integer
    /// argument, then runs it. It returns true whenever the call does not throw, and it takes no
    /// lock.
    /// </summary>
    public bool DeleteConnectionRule(int filesUsedForCompare)
    {
        SqliteDatabase storage = null;
        bool retVal = false;
        try
        {
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            storage.Insert(
                string.Format(StringTable.GetString2(1544477941),
                    cEnums.TableName.AllowDisAllowConnection.ToString(), filesUsedForCompare));
            retVal = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("removing rule error", ex);
        }

        return retVal;
    }

    /// <summary>
    /// Same pattern as DeleteConnectionRule, but the template is filled with the quote-escaped
    /// address string. The address is not lowercased here, while SaveConnectionRule stores
    /// addresses lowercased.
    /// </summary>
    public bool DeleteConnectionByAddress(string filesUsedForCompare)
    {
        SqliteDatabase storage = null;
        bool retVal = false;
        try
        {
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            storage.Insert(
                string.Format(StringTable.GetString2(1544478026),
                    cEnums.TableName.AllowDisAllowConnection.ToString(),
                    EscapeSql(filesUsedForCompare)));
            retVal = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("removing rule error", ex);
        }

        return retVal;
    }

    /// <summary>
    /// Replaces any rule for the address by removing it first and then saving a new one. It returns
    /// true when neither call throws, and the bool results of both calls are ignored, so a skipped
    /// insert still reports true.
    /// </summary>
    public bool AddConnectionRule(string ip, bool isAllowed, string strSqlQuery)
    {
        bool retVal = false;
        AddressRule rule = null;
        try
        {
            new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            // The removal runs before the save, so when strSqlQuery is non-empty the existence
            // check in SaveConnectionRule sees the table without the old row for this exact
            // address.
            DeleteConnectionByAddress(ip);
            rule = new AddressRule();
            rule.IsAllowed = isAllowed;
            rule.sAddress = ip;
            SaveConnectionRule(rule, strSqlQuery);
            retVal = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("removing rule error", ex);
        }
        finally
        {
            rule = null;
        }

        return retVal;
    }

    /// <summary>
    /// The list is created before anything else, so callers get an empty list rather than null when
    /// the table is missing, the select returns nothing, or an exception occurs. If a row fails to
    /// convert partway through, the entries read so far are kept.
    /// </summary>
    internal List<AddressRule> GetConnectionRules()
    {
        SqliteDatabase storage = null;
        DataSet dsProc = null;
        List<AddressRule> tchFilterRules = null;
        try
        {
            tchFilterRules = new List<AddressRule>();
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.AllowDisAllowConnection.ToString()))
            {
                dsProc = new DataSet();
                // The condition leaves out rows with an empty sAddress.
                dsProc = storage.SelectData(StringTable.GetString2(1544478069) +
                                            cEnums.TableName.AllowDisAllowConnection.ToString() +
                                            " where sAddress <>''");
                if (dsProc == null || dsProc.Tables == null ||
                    dsProc.Tables.Count == 0)
                {
                    return tchFilterRules;
                }

                for (int i = 0; i < dsProc.Tables[0].Rows.Count; i++)
                {
                    var tchApps = new AddressRule();
                    tchApps.sAddress =
                        Convert.ToString(dsProc.Tables[0].Rows[i]["sAddress"]);
                    // Convert.ToBoolean parses the stored text, so "True" and "False" written by
                    // SaveConnectionRule round-trip to the bool.
                    tchApps.IsAllowed =
                        Convert.ToBoolean(dsProc.Tables[0].Rows[i]["isAllowed"]);
                    tchApps.nRuleID =
                        Convert.ToInt32(dsProc.Tables[0].Rows[i]["RuleID"]);
                    tchFilterRules.Add(tchApps);
                    tchApps = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[FillIpAndPort] Catch Error", ex);
        }
        finally
        {
            storage = null;
            dsProc = null;
        }

        return tchFilterRules;
    }

    /// <summary>
    /// Keeps settings as a single row: the table is dropped first, and the row is inserted only
    /// when DropTable reports success. If the table does not exist, DropTable returns false and
    /// nothing is written.
    /// </summary>
    internal bool SaveSettings(FirewallRule settings)
    {
        SqliteDatabase storage;
        bool isSaved = false;
        storage = null;
        try
        {
            if (DropTable(cEnums.TableName.Settings))
            {
                storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
                // The five flags are written as bool text with code 2, in the same order as the
                // column names.
                storage.InsertRecord(cEnums.TableName.Settings.ToString(),
                    new string[] { "isfwStateOn", "isGameMode", "isLockedSettings", "isSilentMode", "isSaveMode" },
                    new byte[] { 2, 2, 2, 2, 2 },
                    new string[]
                    {
                        Convert.ToString(settings.GetIsFWEnabled()),
                        Convert.ToString(settings.GetIsGameMode()),
                        Convert.ToString(settings.GetIsUISettingsLocked()),
                        Convert.ToString(settings.GetIsSilentMode()),
                        Convert.ToString(settings.GetIsSaveMode())
                    });
                isSaved = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[SaveSettings] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return isSaved;
    }

    /// <summary>
    /// Returns true only when the table exists and the statement, built from a string-table prefix
    /// plus the table name, runs without throwing. A missing table gives false without running
    /// anything.
    /// </summary>
    internal bool DropTable(cEnums.TableName _tablename)
    {
        SqliteDatabase storage = null;
        bool isSaved = false;
        try
        {
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(((_tablename)).ToString()))
            {
                storage.Insert(StringTable.GetString2(1544479333) + _tablename.ToString());
                isSaved = true;
            }
        }
        catch (Exception ex)
        {
            isSaved = false;
            RegionCatalog.Logger.LogError("[BlockAllApp] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return isSaved;
    }

    /// <summary>
    /// Returns a FirewallRule in every case. If the ProcessDetails existence check fails, the
    /// object comes back with no setters called, and on an exception it keeps whatever was set
    /// before the failure.
    /// </summary>
    internal FirewallRule LoadSettings()
    {
        SqliteDatabase storage = null;
        DataSet dsProc = null;
        FirewallRule settings = null;
        try
        {
            settings = new FirewallRule();
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            // The existence check is on ProcessDetails, while the select below reads the Settings
            // table.
            if (storage.CheckTableExists(cEnums.TableName.ProcessDetails.ToString()))
            {
                dsProc = new DataSet();
                dsProc = storage.SelectData(StringTable.GetString2(1544479394) + cEnums.TableName.Settings.ToString());
                // With no result, no table or no row, defaults are applied: game mode, firewall
                // and silent and save modes on, and settings unlocked.
                if (dsProc == null || dsProc.Tables == null || dsProc.Tables.Count == 0 ||
                    dsProc.Tables[0] == null || dsProc.Tables[0].Rows.Count == 0)
                {
                    settings.SetisGameMode(true);
                    settings.SetisFWEnabled(true);
                    settings.SetisUISettingsLocked(false);
                    settings.SetisSilentMode(true);
                    settings.SetisSaveMode(true);
                    return settings;
                }

                // Only the first row is read, which matches SaveSettings writing a single row.
                settings.SetisGameMode(
                    Convert.ToBoolean(dsProc.Tables[0].Rows[0]["isGameMode"]));
                settings.SetisFWEnabled(
                    Convert.ToBoolean(dsProc.Tables[0].Rows[0]["isfwStateOn"]));
                settings.SetisUISettingsLocked(
                    Convert.ToBoolean(
                        dsProc.Tables[0].Rows[0]["isLockedSettings"]));
                settings.SetisSilentMode(
                    Convert.ToBoolean(
                        dsProc.Tables[0].Rows[0]["isSilentMode"]));
                settings.SetisSaveMode(
                    Convert.ToBoolean(dsProc.Tables[0].Rows[0]["isSaveMode"]));
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[FillSettings] Catch Error", ex);
        }
        finally
        {
            storage = null;
            dsProc = null;
        }

        return settings;
    }


    /// <summary>
    /// Appends one log row: the text as given, the current local time formatted with the current
    /// culture's default date and time format, and the event type's numeric value as a 16-bit
    /// integer. Returns false if the insert throws.
    /// </summary>
    internal bool InsertLog(string strData, cEnums.LogEventType fwLog)
    {
        SqliteDatabase storage;
        bool isSaved = false;
        storage = null;
        try
        {
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            storage.InsertRecord(cEnums.TableName.FirewallLog.ToString(),
                new string[] { "FWlogDetails", "FWlogDateTime", "FWApplLogCategory" },
                new byte[] { 1, 1, 2 },
                new string[]
                {
                    strData,
                    Convert.ToString(DateTime.Now),
                    Convert.ToString(Convert.ToInt16(fwLog))
                });
            isSaved = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[SaveFWdata] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return isSaved;
    }

    /// <summary>
    /// Returns entries of the log table filtered by event type. The list is never null; it is empty
    /// on any failure or when the table is missing.
    /// </summary>
    internal List<FirewallLogEntry> GetLogs(cEnums.LogEventType fwLog)
    {
        SqliteDatabase storage = null;
        DataSet dsProc = null;
        List<FirewallLogEntry> tchFWLogHistory = null;
        try
        {
            tchFWLogHistory = new List<FirewallLogEntry>();
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.FirewallLog.ToString()))
            {
                dsProc = new DataSet();

                string strData = string.Empty;

                // Each pair of related event types maps to one filter fragment from the string
                // table. ALL, and any value not listed, leaves the fragment empty, so no extra
                // condition is added.
                switch (fwLog)
                {
                    case cEnums.LogEventType.ALLOW_CONNECTION:
                    case cEnums.LogEventType.DISALLOW_CONNECTION:
                        strData = StringTable.GetString2(1544479581);
                        break;
                    case cEnums.LogEventType.BLOCK_APP:
                    case cEnums.LogEventType.APP_ATTACHED:
                        // For block and attach events, the fragment embeds the event's numeric
                        // value between two string-table pieces, so only rows with that exact
                        // category are selected.
                        strData = StringTable.GetString2(1544479610) + Convert.ToInt16(fwLog) +
                                  StringTable.GetString2(1544449940);
                        break;
                    case cEnums.LogEventType.FIREWALL_ON_STATUS:
                    case cEnums.LogEventType.FIREWALL_OFF_STATUS:
                        strData = StringTable.GetString2(1544479631);
                        break;
                    case cEnums.LogEventType.ALL:
                        break;
                }

                // The query is a string-table prefix, the table name, a fixed string-table piece,
                // the chosen fragment and a string-table suffix, joined in that order.
                dsProc = storage.SelectData(StringTable.GetString2(1544479659) +
                                            cEnums.TableName.FirewallLog.ToString() +
                                            StringTable.GetString2(1544449940) + strData +
                                            StringTable.GetString2(1544479729));
                if (dsProc == null || dsProc.Tables == null ||
                    dsProc.Tables.Count == 0)
                {
                    return tchFWLogHistory;
                }

                for (int i = 0; i < dsProc.Tables[0].Rows.Count; i++)
                {
                    var tchApps = new FirewallLogEntry();
                    tchApps.SetLogContent(
                        Convert.ToString(dsProc.Tables[0].Rows[i]["FWlogDetails"]));
                    tchApps.SetLogDateTime(
                        Convert.ToString(dsProc.Tables[0].Rows[i]["FWlogDateTime"]));
                    // The category is read back as Int16, matching how InsertLog wrote it.
                    tchApps.SetLogCategory(
                        Convert.ToInt16(dsProc.Tables[0].Rows[i]["FWApplLogCategory"]));
                    tchFWLogHistory.Add(tchApps);
                    tchApps = null;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[GetFWdata] Catch Error", ex);
        }
        finally
        {
            storage = null;
            dsProc = null;
        }

        return tchFWLogHistory;
    }

    /// <summary>
    /// Uses the same event-to-fragment mapping as GetLogs so that deletion and listing cover the
    /// same rows for a given event type.
    /// </summary>
    internal bool DeleteLogs(cEnums.LogEventType fwLog)
    {
        SqliteDatabase storage = null;
        bool retVal = false;
        try
        {
            storage = new SqliteDatabase(objSQLiteStorage.GetFirewallConnectionStr());
            if (storage.CheckTableExists(
                cEnums.TableName.FirewallLog.ToString()))
            {
                string strData = string.Empty;

                switch (fwLog)
                {
                    case cEnums.LogEventType.ALLOW_CONNECTION:
                    case cEnums.LogEventType.DISALLOW_CONNECTION:
                        strData = StringTable.GetString2(1544479581);
                        break;
                    case cEnums.LogEventType.BLOCK_APP:
                    case cEnums.LogEventType.APP_ATTACHED:
                        strData = StringTable.GetString2(1544479610) + Convert.ToInt16(fwLog) +
                                  StringTable.GetString2(1544449940);
                        break;
                    case cEnums.LogEventType.FIREWALL_ON_STATUS:
                    case cEnums.LogEventType.FIREWALL_OFF_STATUS:
                        strData = StringTable.GetString2(1544479631);
                        break;
                    case cEnums.LogEventType.ALL:
                        break;
                }

                // An empty fragment, from ALL or an unlisted value, selects the template that
                // takes only the table name. Any other fragment is placed into a second template
                // together with the table name.
                if (string.IsNullOrEmpty(strData))
                {
                    storage.Insert(string.Format(StringTable.GetString2(1544478763),
                        cEnums.TableName.FirewallLog.ToString()));
                }
                else
                {
                    storage.Insert(string.Format(StringTable.GetString2(1544478781),
                        cEnums.TableName.FirewallLog.ToString(), strData));
                }

                // True once the statement runs, however many rows it affected; false if the table
                // is missing or the call throws.
                retVal = true;
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("[DropFWdata] Catch Error", ex);
        }
        finally
        {
            storage = null;
        }

        return retVal;
    }

    /// <summary>
    /// Returns true when the host of the given address contains the host of any rule that passes
    /// the context's MatchesRule filter. Any exception is logged and reported as not found.
    /// </summary>
    private bool IsAddressInRules(string ip, bool isAllowed)
    {
        bool isFound = false;
        try
        {
            PathFilterContext context = new PathFilterContext();
            context.Owner = this;
            // The host resolved here, with isAllowed passed through, is what MatchesRule sees when
            // it filters the rules from RegionCatalog.Settings.
            context.ResolvedPath = objEnvironment.GetHostFromUrl(ip, isAllowed);
            List<AddressRule> rules = RegionCatalog.Settings.GetAddressRules()
                .Where(context.MatchesRule).ToList();
            foreach (AddressRule rule in rules)
            {
                // Inside the loop, ResolvedPath is replaced with GetUrlHost of the raw address, so
                // the comparison below uses that host rather than the one used for filtering.
                context.ResolvedPath = objEnvironment.GetUrlHost(ip);
                // A fixed trailing piece from the string table is removed when present; Replace
                // removes every occurrence, not only the trailing one.
                if (context.ResolvedPath.EndsWith(StringTable.GetString2(1544442990)))
                {
                    context.ResolvedPath = context.ResolvedPath.Replace(StringTable.GetString2(1544442990), string.Empty);
                }

                // Both sides are lowercased, trimmed and stripped of trailing directory separators
                // before the comparison, so case and a trailing slash do not affect the match.
                string host = context.ResolvedPath.ToLower().Trim()
                    .TrimEnd(Path.DirectorySeparatorChar, '\\');
                string ruleAddress = rule.sAddress.ToLower().Trim()
                    .TrimEnd(Path.DirectorySeparatorChar, '\\');
                // This is a substring test on the rule's resolved host. For example, a host of
                // mail.example.com matches a rule whose host is example.com, and the first match
                // ends the search.
                if (host.Contains(objEnvironment.GetUrlHost(ruleAddress)))
                {
                    isFound = true;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("IPt-20", ex);
        }

        return isFound;
    }

    private sealed partial class PathFilterContext
    {
        /// <summary>
        /// Set by IsAddressInRules before the MatchesRule filter runs, and overwritten inside the
        /// loop for each rule.
        /// </summary>
        public string ResolvedPath;
        /// <summary>
        /// Points back to the FirewallDatabase that created this context.
        /// </summary>
        public FirewallDatabase Owner;
    }

    #endregion

    #endregion METHOD(S) USED TO PERSIST
}
