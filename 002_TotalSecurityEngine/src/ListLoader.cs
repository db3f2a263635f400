/*
 * Reads rule lists and version information from a SQLite rules database kept in the scan log
 * directory. The constructor resolves the file path once. Each query method then connects to that
 * file, opens the connection if it is closed, runs its query and closes the connection again.
 * Errors are logged and swallowed, so callers get fallback values: null or a partial list for
 * rules, 0 for the version, and the current time for the date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.IO;
using TotalSecurityEngine.Base;

// The UI's database update check reads the version through the internal members below.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TotalSecurity")]

public sealed class ListLoader
{
    SqliteDatabase _objDataBase = null;
    ScanUtils _objScanUtils = null;
    /// <summary>
    /// Full path of the rules database, combined from the log directory and RulesDbFileName; it
    /// stays empty if construction fails.
    /// </summary>
    string strDBFrom = string.Empty;

    //default constructor
    public ListLoader()
    {
        // If construction fails, the exception is logged and the fields stay null or empty. Later
        // queries then fail inside their own try blocks and return their fallback values.
        try
        {
            _objDataBase = new SqliteDatabase();
            _objScanUtils = new ScanUtils();
            strDBFrom = Path.Combine(_objScanUtils.GetLogDirectory(), RegionCatalog.RulesDbFileName);

        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", this.GetType().Name, MethodBase.GetCurrentMethod().Name), Ex);
        }

    }

    //Used To Get Data From A Table Using SpecifiedTable Name
    internal List<string> GetRules(cEnums.WhitelistEntryType entryType)
    {
        List<string> lstList = null;
        DataSet dsSet = null;
        try
        {
            _objDataBase.ConnectDatabaseFile(strDBFrom);
            // The table name comes from the enum's description. If no such table exists, the
            // method returns null rather than an empty list.
            if (_objDataBase.DoesTableExist(EnumHelper.GetDescription(entryType)))
            {
                if (ConnectionState.Closed == _objDataBase.GetConnection().State)
                { _objDataBase.GetConnection().Open(); }
                lstList = new List<string>();
                string strQuery = string.Empty;
                // Reads only enabled rows, in ID order, and the table name is concatenated into
                // the SQL text.
                strQuery = "select ID,Rules  from " + EnumHelper.GetDescription(entryType) + " where isEnable=1  order by ID ";
                dsSet = _objDataBase.SelectData2(strQuery);
                if (null != dsSet)
                {
                    if (dsSet.Tables.Count > 0)
                    {
                        foreach (DataRow dr in dsSet.Tables[0].Rows)
                        {
                            // WhiteListDS entries are returned as read, while every other entry
                            // type passes through ShiftCharacters first.
                            if (cEnums.WhitelistEntryType.WhiteListDS == entryType)
                            {
                                lstList.Add(Convert.ToString(dr["Rules"]));
                            }
                            else
                            {
                                lstList.Add(_objScanUtils.ShiftCharacters(Convert.ToString(dr["Rules"])));
                            }
                        }
                    }
                }
            }
            if (ConnectionState.Open == _objDataBase.GetConnection().State)
            { _objDataBase.GetConnection().Close(); }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", this.GetType().Name, MethodBase.GetCurrentMethod().Name), Ex);
        }
        return lstList;
    }

    //Used To Get Database Version From [DatabaseDetail] Table
    internal int GetDatabaseVersion()
    {
        int iVersion = 0;
        try
        {
            _objDataBase.ConnectDatabaseFile(strDBFrom);
            if (ConnectionState.Closed == _objDataBase.GetConnection().State)
            { _objDataBase.GetConnection().Open(); }
            // Uses the enum name DatabaseDetail as the table name, not its description as GetRules
            // does, and takes the highest Version value.
            iVersion = Convert.ToInt32(_objDataBase.GetMax(Convert.ToString(cEnums.WhitelistEntryType.DatabaseDetail), "Version"));
            if (ConnectionState.Open == _objDataBase.GetConnection().State)
            { _objDataBase.GetConnection().Close(); }
        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", this.GetType().Name, MethodBase.GetCurrentMethod().Name), Ex);
        }
        // A result of 0 means the version could not be read.
        return iVersion;
    }

    //Used To Get Database Date From [DatabaseDetail] Table
    internal DateTime GetDatabaseDate(int iVersion)
    {
        DataSet dsSet;
        // This value is returned when no row is found or any step fails.
        DateTime dtDateTime = DateTime.Now;
        string strDBVersion;
        try
        {
            _objDataBase.ConnectDatabaseFile(strDBFrom);
            if (ConnectionState.Closed == _objDataBase.GetConnection().State)
            { _objDataBase.GetConnection().Open(); }

            // MAX without GROUP BY yields one row even when no row matches the version. Its NULL
            // becomes an empty string through Convert.ToString before it reaches the parser.
            dsSet = _objDataBase.SelectData2(string.Format("SELECT CAST(MAX(DatabaseDate) AS VARCHAR) AS  DatabaseDate " +
                  "FROM {0} WHERE Version ={1} ", Convert.ToString(cEnums.WhitelistEntryType.DatabaseDetail), iVersion.ToString()));
            // If SelectData2 returned null, this access throws and the catch leaves the
            // current-time default in place.
            if (dsSet.Tables.Count > 0)
            {
                if (dsSet.Tables[0].Rows.Count > 0)
                {
                    strDBVersion = Convert.ToString(dsSet.Tables[0].Rows[0]["DatabaseDate"]);
                    dtDateTime = BinarySerializer.GetPaserDateFromDB(strDBVersion);
                }
            }
            if (ConnectionState.Open == _objDataBase.GetConnection().State)
            { _objDataBase.GetConnection().Close(); }
            dsSet.Dispose();
            dsSet = null;

        }
        catch (Exception Ex)
        {
            RegionCatalog.Logger.LogError(string.Format("{0}|{1}|", this.GetType().Name, MethodBase.GetCurrentMethod().Name), Ex);
        }
        return dtDateTime;
    }

}
