/*
 * Builds and reads the shared string table in RegionCatalog.resourceData. LoadStringsFromDb fills
 * it from a SQLite table keyed by upper-cased ids and can overwrite the telephone entries.
 * GetString reads from it, so a load has to run first, and it expands placeholder tokens inside
 * each value. The two INI helpers build the same kind of upper-cased dictionary from IniFile
 * sections but return it to the caller instead of storing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using static TotalSecurityEngine.Base.cEnumsAll;

public sealed class StringResources
{
    public StringResources()
    {
    }

    /// <summary>
    /// Method to fetch and cache the strings from the DB to be used across modules
    /// </summary>
    /// <param name="replacePhoneNumber"></param>
    /// <returns></returns>
    public bool LoadStringsFromDb(bool replacePhoneNumber)
    {
        // Becomes true only when the query and the dictionary build finish. Any exception is
        // logged and the method returns false; resourceData keeps its old content when the failure
        // comes before the assignment.
        bool result = false;
        System.Data.DataSet avrDSet = null;
        string subscribedPhoneNo;
        try
        {
            SqliteDatabase dbModule = new SqliteDatabase();
            dbModule.ConnectDatabaseFile(RegionCatalog.GetStringsDbPath());
            if (RegionCatalog.Settings.CurrentLanguage != null)
            {
                RegionCatalog.Settings.CurrentLanguage.GetVersion();
            }
            string tableName = RegionCatalog.Settings.CurrentLanguage.GetVersion();
            // The table is named by the current language's GetVersion value. Embedded double
            // quotes are doubled so the name stays inside the quoted identifier, and a null name
            // becomes an empty one.
            avrDSet = dbModule.SelectData2("select * from \"" + (tableName ?? string.Empty).Replace("\"", "\"\"") + "\"");

            // Grouping by the raw sId keeps only the first row for each id, so repeated ids do not
            // make ToDictionary throw. Ids that differ only in case still collide after ToUpper;
            // that throws, and the method returns false.
            RegionCatalog.resourceData = avrDSet.Tables[0].AsEnumerable()
                                    .GroupBy(tRow => tRow.Field<string>("sId")).Select(grp => grp.First())
                                    .ToDictionary(dRow => dRow.Field<string>("sId").ToUpper(), dRow => dRow.Field<string>("sVal"));
            if (replacePhoneNumber)
            {
                subscribedPhoneNo = RegionCatalog.GetSupportPhoneNumber();
                if (string.IsNullOrEmpty(subscribedPhoneNo) == false)
                {
                    if (RegionCatalog.resourceData.ContainsKey("IDS_TELEPHONE_NO"))
                    {
                        // Both phone entries are overwritten only when IDS_TELEPHONE_NO already
                        // exists. The international entry is the same number with +1 in front.
                        RegionCatalog.resourceData["IDS_TELEPHONE_NO"] = subscribedPhoneNo;
                        RegionCatalog.resourceData["IDS_LIVE_INTL_PHONE"] = "+1" + subscribedPhoneNo;
                    }
                }
            }

            result = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("GetStringsFromDb()", ex);
        }
        finally
        {
            if (avrDSet != null)
            {
                avrDSet.Dispose();
                avrDSet = null;
            }
        }
        return result;
    }

    /// <summary>
    /// Merges every section into one dictionary with upper-cased keys. Union drops pairs that match
    /// in both key and value: for sections A {Title=x} and B {TITLE=x} the result is {TITLE=x}. If
    /// B held TITLE=y, ToDictionary throws, B is logged and skipped, and A's entries are kept.
    /// Returns null only when reading the section names fails.
    /// </summary>
    public static Dictionary<string, string> LoadIniSections(IniFile ctrl)
    {
        Dictionary<string, string> mydicTem = null;
        try
        {
            List<string> sectionNames = ctrl.GetSectionNames();
            mydicTem = new Dictionary<string, string>();
            foreach (string s in sectionNames)
            {
                try
                {
                    mydicTem = mydicTem.Union(ctrl.GetSectionValues(s)
                            .GroupBy(kvp => kvp.Key).Select(grp => grp.First())).ToDictionary(kvp => kvp.Key.ToUpper(), kvp => kvp.Value);
                }
                catch (Exception ex)
                {
                    RegionCatalog.Logger.LogError("FetchStringsFromINIOther()|inner ex : section : " + s, ex);
                }
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("FetchStringsFromINIOther()", ex);
        }


        return mydicTem;
    }

    /// <summary>
    /// Returns an empty dictionary rather than null when reading the section fails, because the
    /// dictionary is created before the read.
    /// </summary>
    public static Dictionary<string, string> LoadIniSection(IniFile ctrl, string sectionName)
    {
        Dictionary<string, string> mydicTem = null;
        try
        {
            mydicTem = new Dictionary<string, string>();
            mydicTem =
                mydicTem.Union(ctrl.GetSectionValues(sectionName)
                    .GroupBy(kvp => kvp.Key).Select(grp => grp.First())).ToDictionary(kvp => kvp.Key.ToUpper(), kvp => kvp.Value);
        }
        catch (Exception e)
        {
            RegionCatalog.Logger.LogError("FetchStringsFromINIOther()", e);
        }
        return mydicTem;
    }

    /// <summary>
    /// method to fetch the string identified by the given sID
    /// </summary>
    /// <param name="sId"></param>
    /// <returns></returns>
    public static string GetString(string sId)
    {
        string str, result;
        if (sId == "IDS_APPNAME")
        {
            result = RegionCatalog.GetProductName();
        }
        else
        {
            // LoadStringsFromDb stores its keys in upper case and looks them up with the default
            // comparer, so sId must be given in upper case. An unknown id returns N-A.
            if (RegionCatalog.resourceData.ContainsKey(sId))
            {
                str = RegionCatalog.resourceData[sId];
                // Each token is replaced only when present, in this order. Both mail tokens become
                // the support email, and the final Trim removes surrounding whitespace.
                if (str.Contains("IDS_TELEPHONE_NO"))
                {
                    str = str.Replace("IDS_TELEPHONE_NO", RegionCatalog.GetSupportPhoneNumber());
                }
                if (str.Contains("IDS_APPNAME"))
                {
                    str = str.Replace("IDS_APPNAME", RegionCatalog.GetProductName());
                }
                if (str.Contains("IDS_SUPPORT_MAIL"))
                {
                    str = str.Replace("IDS_SUPPORT_MAIL", RegionCatalog.GetSupportEmail());
                }
                if (str.Contains("IDS_SUPPORT_EMAILTO"))
                {
                    str = str.Replace("IDS_SUPPORT_EMAILTO", RegionCatalog.GetSupportEmail());
                }
                result = str.Trim();
            }
            else
            {
                result = "N-A";
            }
        }
        return result;
    }
}
