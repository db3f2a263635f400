/*
 * Keeps scan history, infected-item records, ignore lists and scan settings in a SQLite file in
 * the log directory, which the constructor creates if needed along with its tables. Most methods
 * open a fresh SqliteDatabase from the shared connection's connection string; others query the
 * shared m_tsDBCon_Setting object directly. Table names and SQL text come from
 * StringTable.GetString2 lookups, and values written into SQL text go through EscapeSql first. The
 * database methods catch exceptions, log them through RegionCatalog.Logger, and return a fallback
 * value instead of throwing. The settings flags at the top are held in memory only and never reach
 * the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.SQLite;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Text;

/// <summary>
/// Construct this before calling any other member, because the constructor is what creates the
/// database file and its tables.
/// </summary>
public sealed class ScanRepository
{
		#region "DB Settings"

		/// <summary>
		/// The fields from here to _maxLogEntries hold settings in memory only; their getters and
		/// setters do not touch the database.
		/// </summary>
		private bool _scanOnStartup;
		private bool _deleteInfected;
		private bool _notifyOnThreat;
		private bool _logVerbose;
		private bool _scheduledScan;
		private int _maxLogEntries;
		/// <summary>
		/// Shared database object, connected to the engine file by the constructor. Its connection
		/// string is also used to open a separate SqliteDatabase inside many methods.
		/// </summary>
		private SqliteDatabase m_tsDBCon_Setting = new SqliteDatabase();
		/// <summary>
		/// Supplies the log directory, which holds the database file and any scan log named without
		/// a backslash.
		/// </summary>
		private ScanUtils paths = new ScanUtils();

				public ScanRepository()
				{
						try {
								// The database file name comes from RegionCatalog and is placed
								// inside the log directory returned by ScanUtils.
								string DBloc = Path.Combine (paths.GetLogDirectory(), RegionCatalog.EngineDBName);
								// SQLiteConnection.CreateFile makes an empty database file, so
								// ConnectDatabaseFile below always has a file to open.
								if (System.IO.File.Exists (DBloc) == false) {
										SQLiteConnection.CreateFile (DBloc);
								}

								m_tsDBCon_Setting.ConnectDatabaseFile(DBloc);
                                // Each table check below follows the same cycle: open the
                                // connection if it is closed, read the TABLES schema, filter it by
                                // a table-name expression, run the create statement when no row
                                // matches, and close the connection again. Reopening before each
                                // check means every GetSchema call runs on an open connection.
                                if (m_tsDBCon_Setting.GetConnection().State == ConnectionState.Closed)
                                {
                                    m_tsDBCon_Setting.GetConnection().Open();

                                }


                                    // GetSchema("TABLES") returns a DataTable, and Select with a
                                    // filter expression returns the matching rows. A length of
                                    // zero means the table does not exist yet, so the create
                                    // statement that follows runs only on the first start or after
                                    // the table was dropped.
                                    if ((m_tsDBCon_Setting.GetConnection()).GetSchema("TABLES").Select(StringTable.GetString2(1544431057)).Length == 0)
                                    {
                                        m_tsDBCon_Setting.ExecuteNonQuery2(StringTable.GetString2(1544431088));

                                    }

                                    if (( m_tsDBCon_Setting.GetConnection()).State == ConnectionState.Open)
                                    {
                                        ( m_tsDBCon_Setting.GetConnection()).Close();
                                    }
                                    if (m_tsDBCon_Setting.GetConnection().State == ConnectionState.Closed)
                                    {
                                        m_tsDBCon_Setting.GetConnection().Open();

                                    }

                                    if ((m_tsDBCon_Setting.GetConnection()).GetSchema("TABLES").Select(StringTable.GetString2(1544432450)).Length == 0)
                                    {
                                        m_tsDBCon_Setting.ExecuteNonQuery2(StringTable.GetString2(1544432476));

                                    }

                                    if ((m_tsDBCon_Setting.GetConnection()).State == ConnectionState.Open)
                                    {
                                        (m_tsDBCon_Setting.GetConnection()).Close();
                                    }
                                    if (m_tsDBCon_Setting.GetConnection().State == ConnectionState.Closed)
                                    {
                                        m_tsDBCon_Setting.GetConnection().Open();

                                    }
                                    if ((m_tsDBCon_Setting.GetConnection()).GetSchema("TABLES").Select(StringTable.GetString2(1544432639)).Length == 0)
                                    {
                                        m_tsDBCon_Setting.ExecuteNonQuery2(StringTable.GetString2(1544431654));

                                    }

                                    if ((m_tsDBCon_Setting.GetConnection()).State == ConnectionState.Open)
                                    {
                                        (m_tsDBCon_Setting.GetConnection()).Close();
                                    }
                                    if (m_tsDBCon_Setting.GetConnection().State == ConnectionState.Closed)
                                    {
                                        m_tsDBCon_Setting.GetConnection().Open();

                                    }
                                    if ((m_tsDBCon_Setting.GetConnection()).GetSchema("TABLES").Select(StringTable.GetString2(1544431849)).Length == 0)
                                    {
                                        m_tsDBCon_Setting.ExecuteNonQuery2(StringTable.GetString2(1544431884));

                                    }

                                    if ((m_tsDBCon_Setting.GetConnection()).State == ConnectionState.Open)
                                    {
                                        (m_tsDBCon_Setting.GetConnection()).Close();
                                    }
                                    if (m_tsDBCon_Setting.GetConnection().State == ConnectionState.Closed)
                                    {
                                        m_tsDBCon_Setting.GetConnection().Open();

                                    }
                                    if (m_tsDBCon_Setting.GetConnection().State == ConnectionState.Closed)
                                    {
                                        m_tsDBCon_Setting.GetConnection().Open();

                                    }

                                    if ((m_tsDBCon_Setting.GetConnection()).GetSchema("TABLES").Select(StringTable.GetString2(1544432049)).Length == 0)
                                    {
                                        m_tsDBCon_Setting.ExecuteNonQuery2(StringTable.GetString2(1544432086));

                                    }

                                    if ((m_tsDBCon_Setting.GetConnection()).State == ConnectionState.Open)
                                    {
                                        (m_tsDBCon_Setting.GetConnection()).Close();
                                    }

                        
                } catch (Exception e) {
						
						// Any failure during setup is logged and swallowed, so the constructor
						// finishes even when the file or tables could not be created. Later calls
						// then fail and log their own errors.
						RegionCatalog.Logger.LogError ("Error - While initializing db controller", e);
				}
				 }

		public bool GetScanOnStartup()
		{
				return _scanOnStartup;
		}

		public void SetScanOnStartup(bool value)
		{
				_scanOnStartup = value;
		}

		public bool GetDeleteInfected()
		{
				return _deleteInfected;
		}

		public void SetDeleteInfected(bool value)
		{
				_deleteInfected = value;
		}

		public bool GetNotifyOnThreat()
		{
				return _notifyOnThreat;
		}

		public void SetNotifyOnThreat(bool value)
		{
				_notifyOnThreat = value;
		}

		public bool GetLogVerbose()
		{
				return _logVerbose;
		}

		public void SetLogVerbose(bool value)
		{
				_logVerbose = value;
		}

		public bool GetScheduledScan()
		{
				return _scheduledScan;
		}

		public void SetScheduledScan(bool value)
		{
				_scheduledScan = value;
		}

		public int GetMaxLogEntries()
		{
				return _maxLogEntries;
		}

		public void SetMaxLogEntries(int value)
		{
				_maxLogEntries = value;
		}

		#endregion
		#region "Public Member"


		/// <summary>
		/// Writes scanCount into the scan-history row with the highest CategoryID. Returns true
		/// only when the table exists, the maximum id is above zero and the update ran without an
		/// exception. It returns false for an empty table, a missing table or an error.
		/// </summary>
		public bool UpdateScanCount(string scanCount){
				bool result = false;
				SqliteDatabase Db = null;
				try {

						Db = new SqliteDatabase (m_tsDBCon_Setting.GetConnectionString());
						if (Db.DoesTableExist(StringTable.GetString2 (1544433500))) {
								// A maximum of 0 is treated as "no rows", so nothing is updated on
								// an empty table.
								uint lastId = Db.GetMax(StringTable.GetString2 (1544433500), "CategoryID");
								if (lastId > 0) {
										// The escaped count and the row id are placed into the SQL
										// text with string.Format. A null scanCount stays null
										// through Convert.ToString and EscapeSql, and
										// string.Format turns a null argument into empty text.
										Db.ExecuteNonQuery2(string.Format (StringTable.GetString2 (1544433533), EscapeSql (Convert.ToString (scanCount)), lastId));
										result = true;
								} else {
										result = false;
								}
						}
				} catch (Exception e) {
						result = false;
						RegionCatalog.Logger.LogError ("Error - While updating log path", e);
				} finally {
						Db = null;
				}
				return result;
		}

        /// <summary>
        /// Falls back to the current time when RegionCatalog.Settings cannot supply the last scan
        /// details, so callers always get a date.
        /// </summary>
        public DateTime GetLastScanDate()
        {
            DateTime currentDate = DateTime.Now;
            try
            {
                currentDate = RegionCatalog.Settings.GetLastScanDetails().ScanDate;
            }
            catch (Exception ex)
            {

                RegionCatalog.Logger.LogError("Error while getting the latest scan date", ex);
            }
            return currentDate;
        }

        /// <summary>
        /// Inserts or updates one scan-history row keyed by the lowercased log path, then trims the
        /// history to 20 rows. Trimming deletes both the database rows and the log files they name.
        /// Nothing is returned, and failures are only logged.
        /// </summary>
        public void SaveScanResult(string scanFilePath, int totalFileScanned, int totalFoundItem, bool isFoundItemSpecified, int totalTimeElapsedInms, string scanType, cEnums.eScanCategory scanCategory, int scanLevel, int scanStatus, bool isNewSplitTimeStamp)
		{
				SqliteDatabase Db = null;
				try {

						Db = new SqliteDatabase (m_tsDBCon_Setting.GetConnectionString());
						// The fixed format and the invariant culture give the same timestamp text
						// on every locale, for example 2023-01-05 14:03:09.120.
						string newTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                        if (isNewSplitTimeStamp == true)
                        {
                            // For a split scan, the row is stamped with the previous scan's date
                            // instead of the current time, so each part of the split shares one
                            // timestamp.
                            newTimeStamp = GetLastScanDate().ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                        }
                            string dPath = scanFilePath;
						// A value without a backslash is treated as a bare file name and placed in
						// the log directory. A missing extension then gets .fsd, so "scan1"
						// becomes the log directory plus "scan1.fsd".
						if (!dPath.Contains ("\\")) {
								dPath = Path.Combine (paths.GetLogDirectory(), string.Format ("{0}", dPath));
						}
						if (string.IsNullOrEmpty (Path.GetExtension (dPath)) == true) {
								dPath = dPath + ".fsd";
						}
					
						DataSet ds;
                        // Lookup by the lowercased, escaped path. The stored LogPath is lowercased
                        // the same way, so the comparison does not depend on the case the caller
                        // passed.
                        uint count = Db.GetScalarUInt(string.Format(StringTable.GetString2(1544432684), EscapeSql((dPath).ToLower())));
                        // Each column name pairs with the type code and the value in the same
                        // position. In this insert, code 1 goes with the text values and code 2
                        // with the numeric ones. The FoundItem column receives totalFileScanned
                        // and TotalFixedCount receives totalFoundItem.
                        if (count == 0) {//new item
								Db.InsertData(StringTable.GetString2 (1544433500), new string[] {
										"ScanDate",
										"FoundItem",
										"TotalFixedCount",
										"LogPath",
										"ScanTime",
										StringTable.GetString2 (1544432844),
										"ScanType",
										"ScanLevel",
										StringTable.GetString2 (1544432907)
								},
					new byte[] {
										1,
										2,
										2,
										1,
										2,
										1,
										1,
										2,
										2
								},
					new string[] {
										newTimeStamp,
										totalFileScanned.ToString (),
										totalFoundItem.ToString (),
										(dPath).ToLower (),
										totalTimeElapsedInms.ToString (),
										scanType,
										scanCategory.ToString(),
										scanLevel.ToString (),
										scanStatus.ToString ()
								});
						} else {//modify item

								// Update path, taken when the lookup returned a non-zero count,
								// which is also passed as a format argument. When
								// isFoundItemSpecified is false, the text TotalFixedCount is
								// passed in place of totalFoundItem.
								Db.ExecuteNonQuery2(string.Format(StringTable.GetString2(1544432923),
                                            totalFileScanned,
										newTimeStamp,
										count,
										isFoundItemSpecified == true ? totalFoundItem.ToString() : "TotalFixedCount",
										totalTimeElapsedInms,
										EscapeSql(scanType),
										scanCategory.ToString(),
										scanLevel.ToString(),
										scanStatus.ToString()
								));
							
						}
				
						//remove unnecessary log information if total log records great than 20;
						uint totalTSResultRecord;
						uint needtodeleteCount;
						// Trimming has its own try block, so a failure here is logged but does not
						// stop the completion log entry after it.
						try {
								totalTSResultRecord = Db.CountRecords(StringTable.GetString2 (1544433500), "CategoryID");
								if (totalTSResultRecord > 20) {
                                    // Number of oldest rows to drop. With 23 rows,
                                    // needtodeleteCount is 3, which leaves 20 after the delete.
                                    needtodeleteCount =( totalTSResultRecord-20);
									List<int> recordSplitTimeStampID = new List<int>();
									// The count is appended directly to the selection text to
									// choose how many rows to read.
									ds = Db.SelectData2(StringTable.GetString2(1544433138) + needtodeleteCount + "");
									for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
										string fileToDelete= ds.Tables[0].Rows[i]["LogPath"].ToString();
											// The id is collected before the file check, so a row
											// is deleted from the database even when its log file
											// is already gone.
											recordSplitTimeStampID.Add(Convert.ToInt32(ds.Tables[0].Rows[i]["CategoryID"]));
										if (System.IO.File.Exists(fileToDelete)) {
												System.IO.File.Delete (fileToDelete);
										}

									}
								if (recordSplitTimeStampID.Count > 0)
                                        {
                                    // Builds a comma-separated id list closed by ")". Ids 4, 5 and
                                    // 6 produce "4,5,6)" after the statement prefix. The guard
                                    // above skips this call when no rows were read, which would
                                    // otherwise leave an empty list.
                                    Db.ExecuteNonQuery2(StringTable.GetString2 (1544434228) + string.Join(",", recordSplitTimeStampID.Select(i => i.ToString()).ToArray()) + ")");
                                }
								recordSplitTimeStampID.Clear ();
								recordSplitTimeStampID = null;
							}

						} catch (Exception ex) {
								RegionCatalog.Logger.LogError (string.Format (StringTable.GetString2 (1544434276), this), ex);
						}
						RegionCatalog.Logger.LogError ("DB TS_Engine_DataBaseHandler- Result Save Successfully");
				} 
				catch (Exception e) {
						RegionCatalog.Logger.LogError ("Error - While saving TS result", e);
				}

				finally {
						Db = null;
				}
		}


		/// <summary>
		/// Reads every row the query returns into ScanRecord objects, using the shared connection.
		/// The mapping is taken as the code has it: ScanTime fills nTotalFileScanned and ScanLevel
		/// fills nTotalExclude.
		/// </summary>
		public List<ScanRecord> GetAllScanRecords()
		{
				List<ScanRecord> result = new List<ScanRecord> ();
				try {
						DataSet ds = m_tsDBCon_Setting.SelectData2(StringTable.GetString2 (1544434456));
						if (ds != null && ds.Tables.Count > 0) {
								// The list is built fully before it is assigned. If any row fails
								// to convert, the exception skips the assignment and the caller
								// gets an empty list, not a partial one.
								result = (from DataRow row in ds.Tables [0].Rows
								          select new ScanRecord {
										sLastScanDate = row ["ScanDate"].ToString (),
										nFoundItem = Convert.ToInt32 (row ["FoundItem"].ToString ()),
										nTotalFixedCount = Convert.ToInt32 (row ["TotalFixedCount"]),
										nTotalFileScanned	= Convert.ToInt32 (row ["ScanTime"]),
										sScanType =Convert.ToString( row["ScanType"]),
										sLogPath=Convert.ToString(row["LogPath"]),
                                        nTotalExclude = Convert.ToInt32 (row ["ScanLevel"]),
								}).ToList ();
						}
				} catch (Exception e) {
						RegionCatalog.Logger.LogError ("Error - While getting scan result", e);
				}
				return result;                 
		}

		/// <summary>
		/// Removes the database entries belonging to the log paths of the given scan records.
		/// </summary>
		/// <param name="lastScandate">Scan records to remove.</param>
		public bool RemoveScanRecords(List<ScanRecord> lastScandate)
		{
				bool result = false;
				try {
						foreach (ScanRecord ds in lastScandate) {
								if (!string.IsNullOrEmpty(ds.sLogPath.Trim()))
								{
										// The path is trimmed and escaped, then sent with the case
										// it already has.
										m_tsDBCon_Setting.ExecuteNonQuery2(string.Format (StringTable.GetString2 (1544433666), EscapeSql (ds.sLogPath.Trim())));
								}
								result = true;
						}
				} catch (Exception e) {
						RegionCatalog.Logger.LogError ("Error - While removing all record except last one", e);
				}
				return result;
		}

		/// <summary>
		/// Lowercases and trims the path to match the lowercased LogPath stored by SaveScanResult.
		/// Returns true when the statement ran, and false when it threw, including for a null
		/// logPath.
		/// </summary>
		public bool RemoveScanRecord(string logPath)
		{
				bool result = false;
				try {
						m_tsDBCon_Setting.ExecuteNonQuery2(string.Format (StringTable.GetString2 (1544433666), EscapeSql (logPath.ToLower ().Trim ())));
						result = true;
				} catch (Exception e) {
						RegionCatalog.Logger.LogError (StringTable.GetString2 (1544433757), e);
				}
				return result;
		}

		/// <summary>
		/// Gets the summary item.
		/// </summary>
		/// <returns>The summary Item.</returns>
		public ScanRecord GetLatestScanRecord()
		{
				// An empty date makes GetScanRecord use its default selection suffix instead of
				// matching a particular ScanDate.
				return GetScanRecord (string.Empty);
		}

		/// <summary>
		/// Each file has its own try, so one undeletable file is logged and the rest are still
		/// processed. The outer catch covers a null list.
		/// </summary>
		public void DeleteScanLogFiles(List<ScanRecord> scanRecords)
		{
				try {
						scanRecords.ForEach (delegate(ScanRecord ds) {
								try {
										if (File.Exists (ds.sLogPath)) {
												// Resetting attributes to Normal clears read-only,
												// which would otherwise make File.Delete throw.
												File.SetAttributes (ds.sLogPath, FileAttributes.Normal);
												File.Delete (ds.sLogPath);
										}
								} catch (Exception ex) {
										RegionCatalog.Logger.LogError (StringTable.GetString2 (1544437430) + ds.sLogPath, ex);
								}
						});
				} catch (Exception e) {
						RegionCatalog.Logger.LogError (StringTable.GetString2 (1544433804), e);
				}
		}

		/// <summary>
		/// The result is created before the query runs, so callers get a ScanRecord with default
		/// values when no row matches, and also when scanDateTime is null and ToLower throws.
		/// </summary>
		public ScanRecord GetScanSummary(string scanDateTime)
		{
				ScanRecord scanSummary = null;
				try {
						scanSummary = new ScanRecord ();
						DataSet ds = m_tsDBCon_Setting.SelectData2(StringTable.GetString2 (1544433846) + EscapeSql (scanDateTime.ToLower ()) + StringTable.GetString2 (1544452177));
						if (ds.Tables.Count > 0 && ds.Tables [0].Rows.Count > 0) {
								// Only three fields are filled here: elapsed time, the ScanTime
								// value into nTotalFileScanned, and the status column.
								scanSummary.sTimeElapsed = Convert.ToString (ds.Tables [0].Rows [0][StringTable.GetString2 (1544433933)]);
								scanSummary.nTotalFileScanned = Convert.ToInt32 (ds.Tables [0].Rows [0]["ScanTime"]);
								scanSummary.nScanStatus = Convert.ToInt32 (ds.Tables [0].Rows [0][StringTable.GetString2 (1544432907)]);
						}
						ds = null;
				} catch (Exception e) {
						RegionCatalog.Logger.LogError (StringTable.GetString2 (1544433955), e);
				}
				return scanSummary;
		}

		/// <summary>
		/// Gets the summary item.
		/// </summary>
		/// <returns>The summary item.</returns>
		/// <param name="scanDateTime">Scan date time.</param>
		public ScanRecord GetScanRecord(string scanDateTime)
		{
				ScanRecord scanSummary = null;
				try {
						scanSummary = new ScanRecord ();
						// Defaults set up front mean callers get a usable record with zero counts
						// and empty texts when the table is empty, nothing matches, or the query
						// fails.
						scanSummary.nFoundItem  = scanSummary.nLastScanState = 0;
						scanSummary.sLastScanDate = StringTable.GetString2 (1544433986);
						scanSummary.nTotalFixedCount = 0;
						scanSummary.nCurrentFixedCount = 0;
						scanSummary.sLogPath = string.Empty;
						scanSummary.nTotalFileScanned = 0;
						scanSummary.sTimeElapsed = string.Empty;
						string sLastScanDateTime = StringTable.GetString2 (1544433992);
						if (string.IsNullOrEmpty(scanDateTime) == false)
						{
								sLastScanDateTime = "'" + EscapeSql (scanDateTime.ToLower ()) + StringTable.GetString2 (1544452177);
						}

						// Counting rows first avoids running the selection when the scan table is
						// empty.
						if (m_tsDBCon_Setting.CountRecords(StringTable.GetString2 (1544433500), "FoundItem") > 0) {
								DataSet ds = m_tsDBCon_Setting.SelectData2(StringTable.GetString2 (1544434062) + sLastScanDateTime);
								if (ds.Tables.Count > 0 && ds.Tables [0].Rows.Count > 0) {
                                        scanSummary.nFoundItem = Convert.ToInt32(ds.Tables [0].Rows [0]["FoundItem"]);
										scanSummary.sLastScanDate = Convert.ToString (ds.Tables [0].Rows [0]["ScanDate"]);
										// nTotalFixedCount and nCurrentFixedCount are read from
										// the same TotalFixedCount column.
										scanSummary.nTotalFixedCount = Convert.ToInt32 (ds.Tables [0].Rows [0]["TotalFixedCount"]);
										scanSummary.nCurrentFixedCount = Convert.ToInt32 (ds.Tables [0].Rows [0]["TotalFixedCount"]);
										scanSummary.sLogPath = Convert.ToString (ds.Tables [0].Rows [0]["LogPath"]);
                                        scanSummary.nTotalFileScanned = Convert.ToInt32(ds.Tables[0].Rows[0][StringTable.GetString2 (1544435290)]);
										scanSummary.sTimeElapsed = Convert.ToString (ds.Tables [0].Rows [0][StringTable.GetString2 (1544433933)]);
										scanSummary.sScanType = Convert.ToString (ds.Tables [0].Rows [0]["ScanType"]);
                                        scanSummary.nScanStatus = Convert.ToInt32 (ds.Tables [0].Rows [0][StringTable.GetString2 (1544432907)]);
										// nLastScanState ends as 1 whenever nFoundItem is
										// positive, whichever inner branch runs. It is 2 when
										// nFoundItem is zero or negative, and stays 0 when no row
										// was found.
										if (scanSummary.nFoundItem > 0) {
												if (scanSummary.nFoundItem > scanSummary.nCurrentFixedCount) {
														scanSummary.nLastScanState = 1;
												}
                                                else
                                                {
                                                    scanSummary.nLastScanState = 1;
                                                }
                                        } else {
                                                scanSummary.nLastScanState = 2;
										}
								}
						}
				} catch (Exception e) {
						RegionCatalog.Logger.LogError ("Error - While getting scan summary item", e);
				}
				return scanSummary;
		}

		/// <summary>
		/// Runs one setup statement, then inserts one row per CSIDL value holding the enum name and
		/// the folder path NativeMethods resolves for it. Returns true even when an error was
		/// logged part way through.
		/// </summary>
		public bool SeedShellFolders()
		{
				SqliteDatabase Db = null;
				try {
						
						Db = new SqliteDatabase (m_tsDBCon_Setting.GetConnectionString());
						Db.ExecuteNonQuery2(StringTable.GetString2 (1544435359));
						foreach (cEnumsAll.CSIDL en in Enum.GetValues(typeof(cEnumsAll.CSIDL))) {
								string path = NativeMethods.GetFolderPath (en);
						
								Db.InsertData(StringTable.GetString2 (1544435380), new string[] { "Ignore_ListItem",
											"Ignore_ListValue"
										}, new byte[] { 1, 1 }, new string[] { en.ToString(), path });


						}
				} catch (Exception e) {
						RegionCatalog.Logger.LogError ("Error - Whiule adding pre defined paths", e);
				}
				return true;
		}



		/// <summary>
		/// Builds a name-to-value map from the Ignore_ListItem and Ignore_ListValue columns, the
		/// same column names SeedShellFolders writes. The dictionary is created before the query,
		/// so a non-null map is returned even on failure.
		/// </summary>
		public  Dictionary<string, string> GetSettingsMap()
		{
				DataSet ds;
				Dictionary<string, string> keyvalue=null;
				try {
                        keyvalue = new Dictionary<string, string>();
					ds = m_tsDBCon_Setting.SelectData2(StringTable.GetString2 (1544435478));
						if (ds.Tables.Count > 0 && ds.Tables [0].Rows.Count > 0) {
								foreach (DataRow dr in ds.Tables[0].Rows) {
										// Dictionary.Add throws on a duplicate key. The catch
										// below then returns the entries added so far, and the
										// DataSet is not disposed on that path.
										keyvalue.Add (Convert.ToString(dr["Ignore_ListItem"]), Convert.ToString(dr["Ignore_ListValue"]));
								}
						}
						ds.Dispose ();
						ds = null;

				} catch (Exception e) {
						RegionCatalog.Logger.LogError ("Error while getting custom ignore list data",e);
				}

				return keyvalue;
		}

		/// <summary>
		/// Saves the custom ignore list.
		/// </summary>
		/// <returns><c>true</c>, if custom ignore list was saved, <c>false</c> otherwise.</returns>
		/// <param name="path">Path.</param>
		public  bool AddIgnoreEntries ( string path,cEnums.eIgnoreListType ignoreType,bool validByScanType,out bool isExist)
		{
				int i;
              
                SqliteDatabase Db = null;
				isExist = false;
				try {
                        Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                        // This setup statement runs on a separate SqliteDatabase, while the
                        // lookups and inserts below use the shared connection.
                        Db.ExecuteNonQuery2(StringTable.GetString2(1544435569));
						// A trailing ';' yields an empty last entry. Under validation that entry
						// fails the existence check, and without validation it is looked up and
						// stored like any other.
						string[] pathArray = path.Split (';');
						for (i = 0; i < pathArray.Length; i++) {
								switch (ignoreType) {
								case cEnums.eIgnoreListType.Files:
											if (validByScanType) {
													if (File.Exists (pathArray [i]) == false)
													{
															return false;
													}
											}
										break;
								case cEnums.eIgnoreListType.Folder:
											if (validByScanType) {
													if (Directory.Exists (pathArray [i]) == false)
													{
															return false;
													}
											}
										break;
								default:
									 
										break;

								}

                                // The parameterized lookup compares the lowercased path together
                                // with the list type as an integer, so the same path can be stored
                                // once for each type.
                                DataSet dsExisting = m_tsDBCon_Setting.SelectDataWithParameters(StringTable.GetString2(1544435705), StringTable.GetString2(1544434718),
                                    new string[] { "Path", "ListType" },
                                    new byte[] { 1, 2 },
                                    new string[] { pathArray[i].ToLower(), ((int)ignoreType).ToString() });
                                if(dsExisting.Tables[0].Rows.Count ==0)
                                {
                                    m_tsDBCon_Setting.InsertData("TS_ScanCustomIgnoreList", new string[] { "Path", "ListType" },
                                        new byte[] { 1, 2, 1 },
                                        new string[] { pathArray[i].ToLower(), ((int)ignoreType).ToString() });

                                }
                                else
                                {

									isExist = true;
								}
                                dsExisting.Dispose();
						}
						return true;
				} catch (Exception e) {
						RegionCatalog.Logger.LogError (string.Format (StringTable.GetString2 (1544434790), path, ignoreType.ToString ()), e);
						return false;
				}
				finally
				{
                        Db = null;
				}
		}

		/// <summary>
		/// Runs a single statement and returns true whether or not it succeeded. Only the log shows
		/// a failure.
		/// </summary>
		public bool ClearScanData()
		{
				SqliteDatabase Db = null;
				try {
						Db = new SqliteDatabase (m_tsDBCon_Setting.GetConnectionString());
						Db.ExecuteNonQuery2(StringTable.GetString2 (1544434842));
				} catch (Exception e) {
						RegionCatalog.Logger.LogError (StringTable.GetString2 (1544434869), e);
				}
				return true;
		}

		/// <summary>
		/// Gets the custom ignore list.
		/// </summary>
		/// <returns>The custom ignore list.</returns>
		/// <param name="ignoreType">Ignore type.</param>
		public List<T> GetIgnoreList<T>(cEnums.eIgnoreListType ignoreType)
		{
                SqliteDatabase Db = null;
				List<T> list = new List<T>();
                string strwhere;
                Type typename = list.GetType().GetGenericArguments()[0];
                try
				{
                    Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                        strwhere = string.Empty;
                        if (ignoreType != cEnums.eIgnoreListType.ALL)
                        {
                            // eIgnoreListType.ALL leaves the filter empty so every list type is
                            // returned. For example, Folder becomes "where ListType=" followed by
                            // its integer value.
                            strwhere = "where ListType=" + (int)ignoreType;
                        }

                        if (Db.DoesTableExist("TS_ScanCustomIgnoreList"))
                        {
                            DataSet dsMain = Db.SelectData2(StringTable.GetString2(1544434938) + strwhere);
                            for (int i = 0; i < dsMain.Tables[0].Rows.Count; i++)
                            {
                                if (typename.Name.Equals("cIgnoredItemsEngine"))
                                {
                                    cIgnoredItemsEngine igitem = new cIgnoredItemsEngine();
                                    igitem.sLocation = dsMain.Tables[0].Rows[i]["Path"].ToString().ToLower();
                                    igitem.oScanItemType = (cEnums.eIgnoreListType)dsMain.Tables[0].Rows[i]["ListType"];
                                    // Convert.ChangeType returns the object itself when it already
                                    // has the requested type, so this only satisfies the (T) cast.
                                    list.Add((T)Convert.ChangeType(igitem, typeof(cIgnoredItemsEngine)));
                                    igitem = null;
                                }
                                else
                                {
                                    list.Add((T)Convert.ChangeType(dsMain.Tables[0].Rows[i]["Path"].ToString().ToLower(), typeof(string)));

                                }
                            }
                            dsMain.Dispose();
                        }
                       


                }
					catch(Exception exc) {
						RegionCatalog.Logger.LogError (string.Format ("Error while getting Custom Ignore list"), exc);
				}
				return list;
		}


        /// <summary>
        /// Returns the stored paths lowercased, each wrapped in single quotes, and joined as
        /// comma-separated text. An empty string comes back when there are no rows or the read
        /// failed.
        /// </summary>
        public string GetIgnoreListText()
        {
            SqliteDatabase Db = null;
            StringBuilder result = new StringBuilder();
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                if (Db.DoesTableExist("TS_ScanCustomIgnoreList"))
                {
                    DataSet Ds = Db.SelectData2("Select Path from TS_IgnoreListEngine");
                    for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                    {
                        result.Append(string.Format(" '{0}' , ", Ds.Tables[0].Rows[i]["Path"].ToString().ToLower()));
                    }
                    Ds.Dispose();
                }

            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError(string.Format("Error while getting Custom Ignore list"), exc);
            }
            // Trims the trailing " , " of the text built as " 'a' ,  'b' , ".
            if (result.Length > 2)
                result.Remove(result.Length - 3, 3);
            return result.ToString();
        }

        #endregion

        #region INFECTED_ITEM

        /// <summary>
        /// Inserts one row per item with no duplicate check, stamped with DateTime.Now formatted in
        /// the current culture. An exception stops the remaining items, rows already written stay,
        /// and the method returns true regardless.
        /// </summary>
        public bool SaveInfectedItems(List<cInfectedItemData> liInfectedItem)
        {
            SqliteDatabase Db = null;
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                foreach (var item in liInfectedItem)
                {
                    string path = item.FilePath;
                    string infectedby = item.Infectedby;
                    Db.InsertData("TS_ScanInfectedItem", new string[]{
                        
										StringTable.GetString2(1544435117),
										StringTable.GetString2(1544435134),
										StringTable.GetString2(1544435149)

								},
                                    new byte[] {
										1,1,1
								},
                                    new string[] {
										path.ToLower(),
										infectedby,
										DateTime.Now.ToString()
								}
                                       );
                }
              
            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError("Error while saving infected item",exc);
            }
            finally
            {
                Db = null;
            }
            return true;
        }

        /// <summary>
        /// Inserts the item, Message included, only when no row matches its lowercased, trimmed
        /// path. Calling it twice for the same file therefore stores one row. Returns true whether
        /// or not it inserted or failed.
        /// </summary>
        public bool SaveInfectedItem(cInfectedItemData takeinfeceditem)
        {
            SqliteDatabase Db = null;
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                if (Db.CountRecordsWhere("TS_ScanInfectedItem", StringTable.GetString2(1544435117), StringTable.GetString2(1544436228) + EscapeSql(takeinfeceditem.FilePath.ToLower().Trim()) + StringTable.GetString2(1544452177))==0)
                {
                    
                    string path = takeinfeceditem.FilePath;
                    string infectedby = takeinfeceditem.Infectedby;
                    Db.InsertData("TS_ScanInfectedItem", new string[]{
                        
										StringTable.GetString2(1544435117),
										StringTable.GetString2(1544435134),
										StringTable.GetString2(1544435149),
                                        StringTable.GetString2(1544436252)

								},
                                new byte[] {
										1,1,1,1
								},
                                new string[] {
										path.ToLower(),
										infectedby,
										DateTime.Now.ToString(),
                                        takeinfeceditem.Message
								}
                                       );
                }
              
            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError("Error while saving infected item",exc);
            }
            finally
            {
                Db = null;
            }
            return true;
        }

        /// <summary>
        /// Deletes by the escaped path exactly as given. Returns true even when the statement
        /// failed.
        /// </summary>
        public bool RemoveInfectedItem(string path)
        {
            SqliteDatabase Db = null;
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                Db.ExecuteNonQuery2(string.Format(StringTable.GetString2(1544436271), EscapeSql(path)));
              
            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544436332),exc);
            }
            return true;
        }
    
        /// <summary>
        /// The where text is empty, so every stored infected item is returned. FilePath and Message
        /// are lowercased on the way out. A missing table or an error gives an empty or partly
        /// filled list.
        /// </summary>
        public List<cInfectedItemData> GetInfectedItems()
        {
            DataSet ds;
            SqliteDatabase Db = null;
            List<cInfectedItemData> listInfected = new List<cInfectedItemData>();
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());

                string strwhere = string.Empty;
                if (Db.DoesTableExist("TS_ScanInfectedItem"))
                {
                    ds = Db.SelectData2(StringTable.GetString2(1544436386) + strwhere);

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        cInfectedItemData infeceteddata = new cInfectedItemData();
                        infeceteddata.FilePath = ds.Tables[0].Rows[i][StringTable.GetString2(1544435117)].ToString().ToLower();
                        infeceteddata.Message = ds.Tables[0].Rows[i][StringTable.GetString2(1544436252)].ToString().ToLower();
                        // Each item takes ScanDate from its own row.
                        infeceteddata.Infectedby = Convert.ToString(ds.Tables[0].Rows[i]["ScanDate"]);
                        listInfected.Add(infeceteddata);
                        infeceteddata = null;
                    }
                    ds.Dispose();

                }

            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544436478)), exc);
            }
            return listInfected;
        }

        /// <summary>
        /// Keeps a single settings row. If one exists, the highest id's row is updated. Otherwise a
        /// new row is inserted. Returns false when the table is missing or an exception occurs, and
        /// true after either write.
        /// </summary>
        public bool SaveScanSettings(bool isProductEnabled, bool isProcessScanning, bool isGuardEnabled, bool isAutoUpdate, bool isIgnoreMedia, int savScanningLevel)
        {
            SqliteDatabase Db = null;
            Boolean result = false;
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                if (Db.DoesTableExist("TS_ScanSetting"))
                {
                						uint a1 = Db.GetMax("TS_ScanSetting", StringTable.GetString2(1544436551));
                						if (a1 > 0)
                                        {
                                            // Convert.ToInt32 stores each flag as 1 for true and 0
                                            // for false, and the highest id goes in as the last
                                            // argument to select the row.
                                            Db.ExecuteNonQuery2(string.Format(StringTable.GetString2(1544436567),
                                                   Convert.ToInt32(isProductEnabled),
                                                   Convert.ToInt32(isProcessScanning),
                                                   Convert.ToInt32(isGuardEnabled),
                                                   Convert.ToInt32(isAutoUpdate),
                                                   Convert.ToInt32(isIgnoreMedia),
                                                   savScanningLevel,
                                                   a1));


                						} else {

                							Db.InsertData("TS_ScanSetting", new string[] { StringTable.GetString2(1544436721),
                										StringTable.GetString2(1544435714),
                										StringTable.GetString2(1544435729),
                										StringTable.GetString2(1544435744),
                										StringTable.GetString2(1544435775),
                										StringTable.GetString2(1544435789)

                								},
                											   new byte[]
                											   {
                																											   2,
                																											   2,
                																											   2,
                																											   2,
                																											   2,
                																											   2
                																											   ,
                																											   2
                											   },
                											   new string[] {
                												   isProductEnabled.ToString(),
                												   isProcessScanning.ToString(),
                												   isGuardEnabled.ToString (),
                												   isAutoUpdate.ToString (),
                												   isIgnoreMedia.ToString(),
                												   savScanningLevel.ToString ()});
                					
                								}
                									result = true;
                }
                								} catch (Exception e) {
                										result = false;
                										RegionCatalog.Logger.LogError ("Error - While updating user settings", e);
                								} finally {
                										Db = null;
                								}
                								return result;
                							}

        /// <summary>
        /// Single-item form of the ignore-list insert. The location and item type are both
        /// lowercased, looked up together with parameters, and inserted only when absent. Otherwise
        /// isExist is set. Returns false only when an exception occurs.
        /// </summary>
        public bool EnsureIgnoredItem(string location, string itemType, out bool isExist)
        {
            SqliteDatabase Db = null;
            isExist = false;
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                Db.ExecuteNonQuery2(StringTable.GetString2(1544435850));
                DataSet dsExisting = m_tsDBCon_Setting.SelectDataWithParameters(StringTable.GetString2(1544436005), StringTable.GetString2(1544436047),
                    new string[] { "Path", StringTable.GetString2(1544436090) },
                    new byte[] { 1, 1 },
                    new string[] { location.ToLower(), itemType.ToLower() });
                if (dsExisting.Tables[0].Rows.Count == 0)
                {
                    m_tsDBCon_Setting.InsertData(StringTable.GetString2(1544436105), new string[] { StringTable.GetString2(1544436125), StringTable.GetString2(1544436090) },
                        new byte[] { 1, 1, 1 },
                        new string[] { location.ToLower(), itemType.ToLower() });
                }
                else
                {
                    isExist = true;
                }
                dsExisting.Dispose();
                return true;
            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544436137), location, itemType), exc);
                return false;
            }
            finally
            {
                Db = null;
            }
        }

        /// <summary>
        /// Reads every stored ignored item, with the where text left empty. Location and item type
        /// come back lowercased in sLocation and sScanItemType, and an empty list is returned when
        /// the table is missing.
        /// </summary>
        public List<cIgnoredItemsEngine> GetIgnoredItems()
        {
            DataSet ds;
            SqliteDatabase Db = null;
            List<cIgnoredItemsEngine> listIgnored = new List<cIgnoredItemsEngine>();
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());

                string strwhere = string.Empty;
                if (Db.DoesTableExist(StringTable.GetString2(1544436105)))
                {
                    ds = Db.SelectData2(StringTable.GetString2(1544436197) + strwhere + StringTable.GetString2(1544437256));

                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        cIgnoredItemsEngine igitem = new cIgnoredItemsEngine();
                        igitem.sLocation = ds.Tables[0].Rows[i]["Path"].ToString().ToLower();
                        igitem.sScanItemType = ds.Tables[0].Rows[i][StringTable.GetString2(1544436090)].ToString().ToLower();
                        listIgnored.Add(igitem);
                        igitem = null;
                    }
                    ds.Dispose();
                }
            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544437298)), exc);
            }
            return listIgnored;
        }

        /// <summary>
        /// Runs a single reset statement and returns true even when it failed.
        /// </summary>
        public bool ResetScanState()
        {
            SqliteDatabase Db = null;
            try
            {
                Db = new SqliteDatabase(m_tsDBCon_Setting.GetConnectionString());
                Db.ExecuteNonQuery2(StringTable.GetString2(1544437345));
            }
            catch (Exception exc)
            {
                RegionCatalog.Logger.LogError(StringTable.GetString2(1544437377),exc);
            }
            return true;
        }

        #endregion
        #region "Privates Member"

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, turning it's
        /// into it''s. A null value stays null. The parameterized calls above do not go through it.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
}
