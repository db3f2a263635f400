/*
 * Loads a string lookup from a database into RegionCatalog.resourceData, and builds
 * uppercase-keyed dictionaries from a ConfigSource. Refresh queries the strings database with a
 * bearer token appended and keeps one row per key. When asked, it overrides two entries with the
 * support phone number. BuildAllLookups merges every column and BuildLookup reads one column;
 * failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public sealed partial class CacheLoader
{
	/// <summary>
	/// Returns true only after the dictionary is replaced; any exception is logged and yields
	/// false.
	/// </summary>
	public bool Refresh(bool IsEdition)
	{
		DataSet pnlDS = null;

		try
		{
			// 기본 프로시져 세팅
			DatabaseClient bmDataModule = new DatabaseClient();
			bmDataModule.SetConfig(RegionCatalog.GetStringsDbPath(), true, true, true, string.Empty, string.Empty);

			if (RegionCatalog.Settings.GetAPIInfo() != null)
			{
				RegionCatalog.Settings.GetAPIInfo().SetBearerToken();
			}

			pnlDS = bmDataModule.OpenQueryString(StringTable.GetString2(1544449194) + RegionCatalog.Settings.GetAPIInfo().SetBearerToken());

			// Keeping the first row per key stops exact duplicates from making ToDictionary throw,
			// but keys that differ only in case still collide after ToUpper and end in the catch.
			var firstRows = pnlDS.Tables[0].AsEnumerable().GroupBy(r => r.Field<string>(StringTable.GetString2(1544449484))).Select(g => g.First());

			RegionCatalog.resourceData = firstRows.ToDictionary(c => c.Field<string>(StringTable.GetString2(1544449484)).ToUpper(), s => s.Field<string>(StringTable.GetString2(1544449498)));

			if (IsEdition == true)
			{
				string payNo = RegionCatalog.GetSupportPhoneNumber();

				if (!string.IsNullOrEmpty(payNo) && RegionCatalog.resourceData.ContainsKey(StringTable.GetString2(1544449213)))
				{
					RegionCatalog.resourceData[StringTable.GetString2(1544449213)] = payNo;
					RegionCatalog.resourceData[StringTable.GetString2(1544449238)] = StringTable.GetString2(1544449260) + payNo;
				}
			}

			return true;
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544449275), ex);
		}
		finally
		{
			if (pnlDS != null)
			{
				pnlDS.Dispose();
				pnlDS = null;
			}
		}

		return false;
	}

	/// <summary>
	/// Key,Value를 가져오는 함수
	/// </summary>
	/// <param name="reader">Data reader</param>
	/// <returns>Key, Value 형태의 Dictionary</returns>
	public static Dictionary<string, string> BuildAllLookups(ConfigSource reader)
	{
		Dictionary<string, string> Configuration = null;
		try
		{
			List<string> columnNames = reader.GetColumnNames();
			Configuration = new Dictionary<string, string>();

			foreach (string col in columnNames)
			{
				try
				{
					// Keys already merged are uppercase, so with {"A":"1"} and a column pair
					// ("a","2") the union keeps both pairs. ToDictionary then throws on the
					// repeated "A", and only that column is skipped.
					Configuration = Configuration
						.Union(reader.GetColumns(col).GroupBy(c => c.Key).Select(g => g.First()))
						.ToDictionary(c => c.Key.ToUpper(), s => s.Value);
				}
				catch(Exception ex)
				{
					RegionCatalog.Logger.LogError(StringTable.GetString2(1544449298) + col, ex);
				}
			}
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544449355), ex);
		}

		return Configuration;
	}

	public static Dictionary<string, string> BuildLookup(ConfigSource reader, string Columname)
	{
		Dictionary<string, string> Configuration = null;

		try
		{
			Configuration = new Dictionary<string, string>();	
			// If this throws, the empty dictionary assigned above is returned rather than null.
			Configuration = reader.GetColumns(Columname).GroupBy(c => c.Key).Select(g => g.First()).ToDictionary(c => c.Key.ToUpper(), s => s.Value);
		}
		catch(Exception ex)
		{
			RegionCatalog.Logger.LogError(StringTable.GetString2(1544449355), ex);
		}

		return Configuration;  
	}
}
