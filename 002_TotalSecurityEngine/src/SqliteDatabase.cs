using System;
using System.Data;
using System.IO;

using System.Data.SQLite;

/// <summary>
/// Wraps one SQLiteConnection. Most methods open it, run one statement and close it again, so it is
/// left closed after each call. The shared cmd, _Sqliteda and ResultSet fields are overwritten on
/// every call, so one instance serves one caller at a time.
/// </summary>
public sealed class SqliteDatabase
{
	/// <summary>
	/// This variable is used to retrieve the data out from the DataAdapter
	/// </summary>
	public DataSet ResultSet;

	private string _sqlliteDefaultUser;
	private string _sqlliteDefaultpwd;
	private bool _CompressDB;
	private bool _CreateDB;

	private SQLiteConnection _SqliteConn = new SQLiteConnection();
	private SQLiteCommand cmd = new SQLiteCommand();
	private SQLiteCommand _cmd_old = new SQLiteCommand();

	private SQLiteDataAdapter _Sqliteda = new SQLiteDataAdapter();

	/// <summary>
	/// This is the lower bound applied by GetNextId to an existing maximum.
	/// </summary>
	public uint StartingId = 100000u;
	public SQLiteConnection Connection = new SQLiteConnection();
	public SQLiteCommand Command = null;
	public SQLiteCommandBuilder CommandBuilder = null;
	public SQLiteDataAdapter DataAdapter = null;
	public DataSet DataSet = null;
	private ScanUtils _scanUtils = new ScanUtils();

	public SqliteDatabase()
	{
		_sqlliteDefaultUser = "Admin";
		// No password: the SQLite library served here has no encryption, and opening with one fails.
		_sqlliteDefaultpwd = string.Empty;
		// New=True and Compress=True are the defaults used by ConnectDatabaseWithDefaults,
		// ConnectDatabaseFile and the matching Build methods.
		_CreateDB = true;
		_CompressDB = true;
		_SqliteConn = new SQLiteConnection("");
	}
	
	/// <summary>
	/// This constructor takes the connection string as a parameter
	/// </summary>
	/// <param name="conString"></param>
	public SqliteDatabase(string conString)
	{
		// This constructor leaves the defaults unset: _CreateDB and _CompressDB are false and the
		// user is null. The *WithDefaults and *FromFile methods will use those values.
		_SqliteConn = new SQLiteConnection(conString);			
	}
	#region DBproperties
	public string GetConnectionString()
	{
		string lcon = _SqliteConn.ConnectionString;
		return lcon;
	}
	public void SetConnectionString(string aCon)
	{
		_SqliteConn.ConnectionString = aCon;
	}
	public SQLiteConnection GetConnection()
	{
		SQLiteConnection lCon = _SqliteConn;
		return lCon;
	}
	public void SetConnection(SQLiteConnection Conn)
	{
		_SqliteConn = Conn;
	}
	public bool GetCompressDatabase()
	{
		bool ret = _CompressDB;
		return ret;
	}
	public void SetCompressDatabase(bool CompressDB)
	{
		_CompressDB = CompressDB;
	}
	public bool GetCreateNew()
	{
		bool ret = _CreateDB;
		return ret;
	}
	public void SetCreateNew(Boolean CreateDB)
	{
		_CreateDB = CreateDB;
	}
	#endregion DBproperties
	public void ConnectDatabase(string ADB, string dbname, bool CompressDB, bool CreateDB)
	{
		ApplyConnection(ADB, dbname, CompressDB, CreateDB, _sqlliteDefaultUser, _sqlliteDefaultpwd);
	}
	public void ConnectDatabaseWithDefaults(string ADB, string dbname)
	{
		ApplyConnection(ADB, dbname, _CompressDB, _CreateDB, _sqlliteDefaultUser, _sqlliteDefaultpwd);
	}
	public void ConnectDatabaseFile(string fullPath)
	{
		string ADB, dbname;
		ADB = dbname = string.Empty;
		// Only a backslash splits the path. A path without one, including one that uses forward
		// slashes, leaves both parts empty.
		if(fullPath.Contains("\\"))
		{
			ADB = fullPath.Substring(0, fullPath.LastIndexOf("\\"));
			dbname = fullPath.Substring(fullPath.LastIndexOf("\\") + 1);
		}
		ApplyConnection(ADB, dbname, _CompressDB, _CreateDB, _sqlliteDefaultUser, _sqlliteDefaultpwd);
	}
	/// <summary>
	/// This method contains the procedure to reset (i.e. Re-initialise) the Connection String
	/// </summary>
	public void ApplyConnection(string ADB , string dbname, bool CompressDB, bool CreateDB, string sqlliteDefaultUser, string sqlliteDefaultpwd)
	{
		string ConnString = string.Format(@"Data Source={0};Version=3;New={1};Compress={2};synchronous=ON;username={3};password={4}",
			Path.Combine(ADB, dbname).Replace('\\', Path.DirectorySeparatorChar), CreateDB, CompressDB, sqlliteDefaultUser, sqlliteDefaultpwd);
		// An empty password is left out: given at all, the library tries to set it and fails.
		if (string.IsNullOrEmpty(sqlliteDefaultpwd))
		{
			// This cuts from the last ";password=" to the end, so the username part stays. For
			// example "...;username=Admin;password=" becomes "...;username=Admin".
			ConnString = ConnString.Substring(0, ConnString.LastIndexOf(";password="));
		}
		if (_SqliteConn == null)
		{
			_SqliteConn = new SQLiteConnection(ConnString);
		}
		else
		{
			// An open connection is closed first, because its ConnectionString cannot be changed
			// while it is open.
			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}
			_SqliteConn.ConnectionString = ConnString;
		}
	}
	public string BuildConnectionString(string ADB, string dbname, bool CompressDB, bool CreateDB)
	{
		string ConnString = BuildConnectionStringCore(ADB, dbname, CompressDB, CreateDB, _sqlliteDefaultUser, _sqlliteDefaultpwd);
		return ConnString;
	}
	public string BuildConnectionStringWithDefaults(string ADB, string dbname)
	{
		string ConnString = BuildConnectionStringCore(ADB, dbname, _CompressDB, _CreateDB, _sqlliteDefaultUser, _sqlliteDefaultpwd);
		return ConnString;
	}
	public string BuildConnectionStringFromFile(string fullPath)
	{
		string ADB, dbname;
		ADB = dbname = string.Empty;
		string ConnString;
		if (fullPath.Contains("\\"))
		{
			ADB = fullPath.Substring(0, fullPath.LastIndexOf("\\"));
			dbname = fullPath.Substring(fullPath.LastIndexOf("\\") + 1);
		}
		ConnString = BuildConnectionStringCore(ADB, dbname, _CompressDB, _CreateDB, _sqlliteDefaultUser, _sqlliteDefaultpwd);
		return ConnString;
	}
	
	/// <summary>
	/// This method returns a Connection string consisting of the parameter passed into it.
	/// </summary>

	public string BuildConnectionStringCore(string ADB, string dbname, bool CompressDB, bool CreateDB, string sqlliteDefaultUser, string sqlliteDefaultpwd)
	{
		// Unlike ApplyConnection, this string uses synchronous=OFF and never carries a username or
		// password, whatever is passed in.
		string ConnString = string.Format("Data Source={0};Version=3;New={1};Compress={2};synchronous=OFF;",Path.Combine(ADB, dbname).Replace('\\', Path.DirectorySeparatorChar),CreateDB,CompressDB);
		
		return ConnString;
	}
	public void FillDataSet(string SQLQry)
	{
		try
		{
			this.DataSet = new DataSet();
			Command = new SQLiteCommand(SQLQry, Connection);
			DataAdapter = new SQLiteDataAdapter(Command);
			// The builder supplies the insert, update and delete commands that DataAdapter.Update
			// needs. That requires a single-table query that includes a key column.
			CommandBuilder = new SQLiteCommandBuilder(DataAdapter);
			DataAdapter.Fill(this.DataSet);
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cSQliteFunction|FillBlankDataSet|", ex);
		}
		


	}
	public bool UpdateDataSet()
	{
		bool ret = false;
		
		
		try
		{
			if (this.DataSet == null) 
			{return false;}
			// Rows is never empty when this is reached after a successful FillDataSet. A DataSet
			// with no tables throws here and is reported as false.
			if (this.DataSet.Tables[0].Rows.Count == 0)
			{ 
				return false;
			}
			// This works on the public Connection and DataAdapter set up by FillDataSet, not on
			// _SqliteConn. FillDataSet must run first, and only the first table is written back.
			Connection.Open();
			using (System.Data.SQLite.SQLiteTransaction my_Tran = Connection.BeginTransaction())
			{
				DataAdapter.Update(this.DataSet.Tables[0]);

				my_Tran.Commit();
				this.DataSet.Dispose();
				ret = true;
			};
			Connection.Close();
		}

		
	  
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError("cSqLiteFunction|UpdateViaDataSet()|exception:",ex);
		}
		return ret;
	}

	 
	
	/// <summary>
	/// This method returns the dataset
	/// </summary>
	/// <param name="SQLQry">Takes a string as an argument containing the query in its clear-text form</param>
	/// <returns>Returns a dataset of the query result</returns>
	public DataSet SelectData2(string SQLQry)
	{
		
		// Each call replaces the shared ResultSet. On failure the set returned may hold no tables.
		ResultSet = new DataSet();
		try {
			ResultSet.Clear();
			SQLiteDataAdapter _Sqliteda = new SQLiteDataAdapter();
			cmd = new SQLiteCommand(SQLQry, _SqliteConn);
			_Sqliteda = new SQLiteDataAdapter(cmd);
			_Sqliteda.Fill(ResultSet);
			cmd.Dispose();
			return ResultSet;
		}
		catch(Exception ex)
		{
			RegionCatalog.Logger.LogError(String.Format("cSqliteFunction|SelectData({0})",SQLQry),ex);
			return ResultSet;
		}
	}
	/// <summary>
	/// Runs a statement that returns no rows and gives the number of rows it changed.
	/// </summary>
	public int ExecuteNonQuery(string SQLQry)
	{
		// Unlike ExecuteNonQuery2, this leaves the connection open afterwards.
		if (_SqliteConn.State != ConnectionState.Open)
		{
			_SqliteConn.Open();
		}
		using (SQLiteCommand command = new SQLiteCommand(SQLQry, _SqliteConn))
		{
			return command.ExecuteNonQuery();
		}
	}
	public System.Data.SQLite.SQLiteDataReader SelectDataReader2(string SQLQry)
	{
		System.Data.SQLite.SQLiteDataReader dr = null;
		try
		{
			cmd = new SQLiteCommand(SQLQry, _SqliteConn);
			if (_SqliteConn.State == ConnectionState.Closed)
			{
				_SqliteConn.Open();
			}
			// The reader holds the open connection, and the caller must dispose it. On failure the
			// result is null.
			dr = cmd.ExecuteReader();
			return dr;
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(String.Format("cSqliteFunction|SelectDataReader({0})", SQLQry), ex);
			return dr;
		}
		
	}

	/// <summary>
	/// This method returns a dataset
	/// </summary>
	/// <param name="SQLQry">Takes a string argument containing the query in its clear-text form</param>
	/// <param name="fieldName">Takes a string argument containing the condition which will be in the WHERE clause</param>
	/// <param name="parName">Takes an array of string argument containing the parameter names used in the WHERE clause</param>
	/// <param name="parType">Takes an array of byte argument containing the parameter types, '1' for string, '2' for numeric and '3' for date</param>
	/// <param name="parVal">Takes an array of string argument containing the different parameter values which will be used in the WHERE clause</param>
	/// <returns>Returns a dataset of the query result</returns>
	public DataSet SelectDataWithParameters(string SQLQry, string fieldName , string[]  parName ,  byte[] parType ,  string[] parVal){
		ResultSet = new DataSet();
		ResultSet.Clear();
		try
		{						
			//check if the number of data for parameter,types and values has the same length
			if ((parName.Length == parType.Length) && (parType.Length== parVal.Length))
			{
				string query="";
				//construct the query
				query = SQLQry + " where " + fieldName;

				cmd = new SQLiteCommand(query,_SqliteConn);
				//build the sql parameters from the supplied parameters
				for (byte i = 0;i< parVal.Length;i++)
				{
					// Type codes: 1 string, 2 number, 3 date. Any other code adds no parameter,
					// which leaves its @name unbound.
					if (parType[i] == 1)
					{							
						cmd.Parameters.Add(("@" + parName[i]) ,DbType.AnsiStringFixedLength,4000).Value = Convert.ToString(parVal[i]);
					}
					else
					{
						if(parType[i] == 2)
						{			
							cmd.Parameters.Add(("@" + parName[i]), DbType.Double).Value = Convert.ToDouble(parVal[i]);
						}
						else
						{
							if (parType[i] == 3)
							{ 
								cmd.Parameters.Add(("@" + parName[i]) ,DbType.DateTime).Value = Convert.ToDateTime(parVal[i]);
							}
						}
					}
				}

				
				
				
				_Sqliteda = new SQLiteDataAdapter(cmd);	
			
				_Sqliteda.Fill(ResultSet);
				return ResultSet;
			}
			else
				return ResultSet;
		}
		catch(Exception ex)
		{
			RegionCatalog.Logger.LogError(String.Format("cSqliteFunction|SelectData({0},{1})",SQLQry,fieldName),ex);
			return ResultSet;
		}
	}

	/// <summary>
	/// This method returns the count of the variable passed
	/// </summary>
	/// <param name="tblName">Takes in a string variable containing the table name </param>
	/// <param name="fieldName">Takes in a string variable containing the field name from the table tblName</param>
	/// <returns>Returns an unsigned 32-bit variable</returns>
	public uint CountRecords(string tblName, string fieldName)
	{
		ResultSet = new DataSet();
		
		string qry = "";
		uint ret = 0;
		qry = "SELECT Count("+fieldName+") as Cnt from " + tblName;
		
		SQLiteCommand countCmd = new SQLiteCommand(qry,_SqliteConn);					
		SQLiteDataAdapter countAdapter = new SQLiteDataAdapter(countCmd);	
		countAdapter.Fill(ResultSet);	
		// Fill opens and closes a closed connection by itself, so no explicit Open is needed here.
		if (ResultSet.Tables[0].Rows.Count > 0)
		{ret = Convert.ToUInt32(ResultSet.Tables[0].Rows[0]["Cnt"]);}
		//clean up
		ResultSet.Clear();
		return ret;



	}
	/// <summary>
	/// This method returns the count of the variable passed
	/// </summary>
	/// <param name="tblName">Takes in a string variable containing the table name</param>
	/// <param name="field">Takes in a string variable containing the field name</param>
	/// <param name="where">Takes in a string variable containing the where clause</param>
	/// <returns>Returns an unsigned 32-bit variable</returns>
	public uint CountRecordsWhere(string tblName, string field, string where)
	{
					
		string qry = "";
		uint ret = 0;
		qry = "SELECT Count("+field+") as Cnt from " + tblName;
		// An empty where gives a count over the whole table.
		if (where != string.Empty)
		{ qry = qry + " where " + where; }
		cmd = new System.Data.SQLite.SQLiteCommand(qry, _SqliteConn);

		if (_SqliteConn.State == ConnectionState.Open)
		{
			_SqliteConn.Close();
		}
		_SqliteConn.Open();
		ret = Convert.ToUInt32(cmd.ExecuteScalar());			
		_SqliteConn.Close();
			
		return ret;
	}
	/// <summary>
	/// This method returns the scalar value of a query
	/// </summary>
	/// <param name="qry">Takes in a string variable</param>
	/// <returns>Returns an unsigned 32-bit variable containing the result</returns>
	public uint GetScalarUInt(string qry)
	{
		
		uint res = 0;
		try
		{
			cmd = new System.Data.SQLite.SQLiteCommand(qry, _SqliteConn);

			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}

			_SqliteConn.Open();
			// Convert.ToUInt32 turns a null result into 0. DBNull or a negative value throws and
			// ends in the catch, which returns 0.
			res = Convert.ToUInt32(cmd.ExecuteScalar());
			_SqliteConn.Close();
			cmd.Dispose();
			return res;
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(String.Format("getScalar({0})", qry), ex);
			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}
			return res;

		}
		
		
	}
	public string GetScalarString(string qry)
	{

		string res = string.Empty;
		try
		{
			cmd = new System.Data.SQLite.SQLiteCommand(qry, _SqliteConn);

			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}

			_SqliteConn.Open();
			// A null or DBNull result becomes an empty string.
			res = Convert.ToString(cmd.ExecuteScalar());
			_SqliteConn.Close();
			cmd.Dispose();
			return res;
		}
		catch (Exception ex)
		{
			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}
			RegionCatalog.Logger.LogError(String.Format("getScalar({0})", qry), ex);
			return res;

		}
	}
	


	/// <summary>
	/// This method returns the highest value of field passed in from the table tblName
	/// </summary>
	/// <param name="tblName">Takes in a string variable containing the table name</param>
	/// <param name="field">Takes in a string variable containing the field name from the table tblName</param>
	/// <returns>Returns an unsigned 32-bit variable</returns>
	public uint GetMax(string tblName, string field)
	{
		uint ret = 0;
		try {
			// IFNULL makes an empty table give 0 instead of NULL, so the conversion below does not
			// fail.
			string qry = "SELECT IFNULL(Max(" + field + ") ,0) as Mx from " + tblName;

			cmd = new System.Data.SQLite.SQLiteCommand(qry, _SqliteConn);

			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}

			_SqliteConn.Open();
			ret = Convert.ToUInt32(cmd.ExecuteScalar());
			_SqliteConn.Close();
			return ret;
		}
		catch (Exception ex)
		{
			if (_SqliteConn.State == ConnectionState.Open)
			{
				_SqliteConn.Close();
			}

			RegionCatalog.Logger.LogError(String.Format("getMax({0})",tblName), ex);
			return ret;

		}
	}
	/// <summary>
	/// This method returns the highest value of field passed in from the table tblName
	/// and setting a where clause using the where string
	/// </summary>
	/// <param name="tblName">Takes in a string variable containing the table name </param>
	/// <param name="field">Takes in a string variable containing the field name from the table tblName</param>
	/// <param name="where">Takes in a string variable containing the where clause</param>
	/// <returns>Returns an unsigned 32-bit variable</returns>
	public uint GetMaxWhere(string tblName, string field, string where)
	{
					
		string qry;
		qry = "SELECT IFNULL(Max(" + field + "),0) as Mx from " + tblName;
		if (where != "")
		{ qry = qry + " where " + where; }
		cmd = new System.Data.SQLite.SQLiteCommand(qry, _SqliteConn);

		if (_SqliteConn.State == ConnectionState.Open)
		{
			_SqliteConn.Close();
		}

		_SqliteConn.Open();
		uint ret = Convert.ToUInt32(cmd.ExecuteScalar());
		_SqliteConn.Close();

		return ret;
	}
	/// <summary>
	/// This method returns the highest value of field passed in from the tableName
	/// </summary>
	/// <param name="tableName">Takes in a string object containing the name of the table</param>
	/// <param name="fieldVal">Takes in a string object containing the field name from which to retrieve the value</param>
	/// <returns>Returns an unsigned 32-bit variable</returns>
	public uint GetNextId(string tableName, string fieldVal)
	{
		ResultSet = new DataSet();
		string qry = "";
		uint mx = 0;
		qry = "SELECT Max(" + fieldVal + ") as Mx from " + tableName;
		cmd = new SQLiteCommand(qry,_SqliteConn);					
		_Sqliteda = new SQLiteDataAdapter(cmd);	
		_Sqliteda.Fill(ResultSet);	
		// Max over an empty table or column yields NULL, and that case returns 200000 rather than
		// StartingId. Otherwise the result is raised to at least StartingId: a maximum of 42 gives
		// 100000, and 150000 gives 150000. The current maximum is returned, not the next free
		// value.
		if(ResultSet.Tables[0].Rows[0]["Mx"] != DBNull.Value)
		{
			mx = Convert.ToUInt32(ResultSet.Tables[0].Rows[0]["Mx"]);
			//if the current highest value is less than the starting id then use that instead 
			if (mx < StartingId)
			{ mx = StartingId; }
		}
		else
		{mx = 200000;}

		ResultSet.Clear();
		return mx;
	}
	/// <summary>
	/// This method is used to insert data into the db
	/// </summary>
	/// <param name="TableName">Takes a string object containing the tablename where the value is to be inserted into</param>
	/// <param name="fieldName">Takes an array of strings containing the field names, i.e. the fields where the values will be inserted into</param>
	/// <param name="fieldType">Takes an array of bytes containing the type of variable in each field</param>
	/// <param name="fieldDatas">Takes an array of the strings consisting of the field values</param>
	/// <returns>Returns an integer value containing the rows affected</returns>
	public uint InsertData(string TableName, string[] fieldName ,byte[] fieldType, string[] fieldDatas)
	{

		try {
			string buf = "";
			//build the query string
			string par = "";
			string flds = "";
			// fieldName and fieldType are indexed by the length of fieldDatas, so they must be at
			// least as long.
			for (int i = 0; i < fieldDatas.Length; i++)
			{
				if (i != fieldDatas.Length - 1)
				{
					flds = flds + Convert.ToString(fieldName[i]) + ",";
					par = par + "@" + Convert.ToString(fieldName[i]) + ",";
				}
				else
				{
					flds = flds + Convert.ToString(fieldName[i]);
					par = par + "@" + Convert.ToString(fieldName[i]);
				}
			}
			// No values means no column list; the method then returns 0 without touching the
			// database.
			if (par != "" && par != null && TableName != "")
			{
				buf = "insert into " + TableName + " (" + flds + ") values (" + par + ")";

				cmd = _SqliteConn.CreateCommand();
				cmd.CommandText = buf;
				for (int i = 0; i < fieldDatas.Length; i++)
				{

					if (Convert.ToString(fieldType[i]) == "1")
					{
						// String values are bound as fixed-length ANSI parameters of size 5000.
						cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.AnsiStringFixedLength, 5000).Value = Convert.ToString(fieldDatas[i]);
					}
					else
					{
						if (Convert.ToString(fieldType[i]) == "2")
						{
							// For type 2, an empty string is stored as NULL. "true" and "false" in
							// any case become 1 and 0, and anything else must parse as a double.
							if (fieldDatas[i].ToString() != string.Empty)
							{
								if (fieldDatas[i].ToString().ToLower() == "true")
								{
									cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = 1;
								}
								else
								{
									if (fieldDatas[i].ToString().ToLower() == "false")
									{
										cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = 0;
									}
									else
									{
										cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = Convert.ToDouble(fieldDatas[i]);
									}
								}
							}
							else
							{
										cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = System.DBNull.Value;
							}
						}
						else
						{
							if (Convert.ToString(fieldType[i]) == "3")
							{
								cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.DateTime).Value = Convert.ToDateTime(fieldDatas[i]);
							}
						}
					}
				}

				if (_SqliteConn.State == ConnectionState.Open)
				{
					_SqliteConn.Close();
				}

				_SqliteConn.Open();
				int nret = 0;
				nret = cmd.ExecuteNonQuery();
				_SqliteConn.Close();
				cmd.Dispose();

				// The affected-row count from ExecuteNonQuery is returned as uint.
				return (uint)nret;

			}
			else { return 0; }
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(String.Format("insertData({0})|error:", TableName), ex);
			_SqliteConn.Close();
			if (this.cmd != null)
			{
				cmd.Dispose();
			}
			return 0;
		}



	}
	public bool DoesTableExist(string tableName)
	{
		bool ret = false;
		try
		{
			string conString = _SqliteConn.ConnectionString;

			//Check 1
			if (conString.IndexOf("data source=", StringComparison.OrdinalIgnoreCase) != -1)
			{
				// 12 is the length of "data source=". The value is cut at the next ";", so the
				// connection string must have a ";" after the data source; otherwise Substring
				// throws and the catch returns false.
				conString = conString.Substring(conString.IndexOf("data source=", StringComparison.OrdinalIgnoreCase)+12);
				conString = conString.Substring(0, conString.IndexOf(";"));
				// A missing file answers false before Open, since SQLite would otherwise create an
				// empty file at that path.
				if (File.Exists(conString) == false)
				{
					return false;
				}
			}
			


			using (SQLiteCommand CMD = new SQLiteCommand(_SqliteConn))
			{
				if (_SqliteConn.State == ConnectionState.Open)
				{
					_SqliteConn.Close();
				}
				_SqliteConn.Open();
				// Names are compared in lower case, so the match is case-insensitive.
				// sqlite_master also lists indexes, views and triggers, so any object with that
				// name gives true.
				CMD.CommandText = "SELECT name FROM sqlite_master WHERE lower(name)=@tableName";
				CMD.Parameters.AddWithValue("@tableName", tableName.ToLower());
				SQLiteDataReader reader = CMD.ExecuteReader();

				if(reader.HasRows)
				{
					ret = true;
				}
				else
				{
					ret = false;
				}
				reader.Dispose();
				_SqliteConn.Close();
			};
		}
		catch (Exception ex)
		{
			RegionCatalog.Logger.LogError(String.Format("doesTableExist({0})|error:",tableName),ex);
			ret = false;
		}

		return ret;
	}
	/// <summary>
	/// This method is used to write data into the db
	/// </summary>
	/// <param name="TableName">Takes a string object containing the tablename where the value is to be written into</param>
	/// <param name="fieldName">Takes an array of strings containing the field names, i.e. the fields where the values will be written into</param>
	/// <param name="fieldType">Takes an array of bytes containing the type of variable in each field</param>
	/// <param name="fieldDatas">Takes an array of the strings consisting of the field values</param>
	/// <param name="wFieldName">Takes a string containing the condition under which the write must occur</param>
	/// <returns>Returns an unsigned 32-bit integer value containing the rows affected</returns>
	public uint UpdateData(string TableName, string[] fieldName, byte[] fieldType, string[] fieldDatas, string wFieldName, string[] wFieldNames, byte[] wFieldType, string[] wFieldValue)
	{

		string query = "";
		string buf = "";


		for (byte i = 0; i < fieldDatas.Length; i++)
		{
			if (i != fieldDatas.Length - 1)
			{
				buf = buf + fieldName[i] + " = @" + fieldName[i] + ",";
			}
			else
			{
				buf = buf + fieldName[i] + " = @" + fieldName[i];
			}
		}
		// wFieldName is inserted as the raw WHERE text. Its @names must match wFieldNames.
		query = "UPDATE " + TableName + " set " + buf + " where " + wFieldName;

		cmd = _SqliteConn.CreateCommand();
		cmd.CommandText = query;
		for (byte i = 0; i < fieldDatas.Length; i++)
		{
			if (fieldType[i] == 1)
			{
				cmd.Parameters.Add(("@" + fieldName[i]), DbType.AnsiStringFixedLength).Value = Convert.ToString(fieldDatas[i]);
			}
			
			else
			{
				if (fieldType[i] == 2)
				{
					if (fieldDatas[i].ToString().ToLower() == "true")
					{
						cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = 1;
					}
					else
					{
						if (fieldDatas[i].ToString().ToLower() == "false")
						{
							cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = 0;
						}
						else
						{
							cmd.Parameters.Add(("@" + Convert.ToString(fieldName[i])), DbType.Double).Value = Convert.ToDouble(fieldDatas[i]);
						}
					}
				}
				else
				{
					if (fieldType[i] == 3)
					{
						cmd.Parameters.Add(("@" + fieldName[i]), DbType.DateTime).Value = Convert.ToDateTime(fieldDatas[i]);
					}
				}
			}
		}


		// WHERE values are bound as the raw strings, with only the DbType set; they are not
		// converted the way the SET values are.
		for (byte i = 0; i < wFieldValue.Length; i++)
		{
			if (wFieldType[i] == 1)
			{
				cmd.Parameters.Add(("@" + wFieldNames[i]), DbType.AnsiStringFixedLength).Value = wFieldValue[i];
			}
			else
			{
				if (wFieldType[i] == 2)
				{
					cmd.Parameters.Add(("@" + wFieldNames[i]), DbType.Double).Value = wFieldValue[i];
				}
				else
				{
					if (wFieldType[i] == 3)
					{
						cmd.Parameters.Add(("@" + wFieldNames[i]), DbType.DateTime).Value = wFieldValue[i];
					}
				}
			}
		}
		// An empty table name returns 0 only after the command has been built, and nothing is run.
		if (TableName != "")
		{

			if (_SqliteConn.State != ConnectionState.Closed)
			{
				_SqliteConn.Close();
			}
			_SqliteConn.Open();
			int nret = 0;
			nret = cmd.ExecuteNonQuery();
			_SqliteConn.Close();

			return (uint)nret;

		}
		else { return 0; }
	}





	/// <summary>
	/// This method is used to delete data pertaining to the field 
	/// </summary>
	/// <param name="TableName">Takes a string object containing the tablename from where the value is to be deleted from</param>
	/// <param name="Condition">Takes a string containing the condition under which the deletion must occur</param>
	/// <param name="paraName">Takes an array of strings containing the parameter names</param>
	/// <param name="parType">Takes an array of bytes containing the type of each parameter</param>
	/// <param name="parVals">Takes an array of the strings consisting of the parameter values</param>
	/// <returns>Returns an unsigned 32-bit integer value containing the rows affected</returns>
	public uint DeleteData(string TableName, string Condition, string[] paraName, byte[] parType, string[] parVals)
	{
		string query = "";
		// Condition is the raw WHERE text and must use the @names given in paraName.
		query = "DELETE from " + TableName + " where " + Condition;


		cmd = _SqliteConn.CreateCommand();
		cmd.CommandText = query;
		for (byte i = 0; i < parVals.Length; i++)
		{
			if (parType[i] == 1)
			{
				cmd.Parameters.Add(("@" + Convert.ToString(paraName[i])), DbType.AnsiStringFixedLength, 4000).Value = Convert.ToString(parVals[i]);
			}
			else
			{
				if (parType[i] == 2)
				{
					cmd.Parameters.Add(("@" + Convert.ToString(paraName[i])), DbType.Double).Value = Convert.ToDouble(parVals[i]);
				}
				else
				{
					if (parType[i] == 3)
					{
						cmd.Parameters.Add(("@" + Convert.ToString(paraName[i])), DbType.DateTime).Value = Convert.ToDateTime(parVals[i]);
					}
				}
			}
		}
		if (TableName != "")
		{

			if (_SqliteConn.State != ConnectionState.Closed)
			{
				_SqliteConn.Close();
			}
			_SqliteConn.Open();
			int nret = 0;
			nret = cmd.ExecuteNonQuery();
			_SqliteConn.Close();

			return (uint)nret;

		}
		else { return 0; }
	}


	/// <summary>
	/// This method is used to execute an 'Update' query on the backend database connected via the connection string.
	/// </summary>
	/// <param name="qry">Takes in a string object containing the query in its complete form,i.e. including the WHERE clause and property list syntax</param>
	/// <returns>Returns a 32-bit unsigned variable containing the number of rows affected by the query execution.</returns>
	public uint ExecuteNonQuery2(string qry)
	{
		// An empty query returns 0 without opening the connection.
		if (qry != "")
		{

			cmd = _SqliteConn.CreateCommand();
			cmd.CommandText = qry;


			if (_SqliteConn.State != ConnectionState.Closed)
			{
				_SqliteConn.Close();
			}
			_SqliteConn.Open();
			int nret = 0;
			nret = cmd.ExecuteNonQuery();
			_SqliteConn.Close();
			cmd.Dispose();
			return (uint)nret;

		}
		else { return 0; }
	}
	/// <summary>
	/// This method returns the database's current timestamp
	/// </summary>
	/// <returns>Returns a Datetime object containing the timestamp</returns>
	public DateTime GetServerDate()
	{
		this.ResultSet = this.SelectData2("SELECT Convert(varchar,getdate(), 120) As Date");
		DateTime Datum = Convert.ToDateTime(ResultSet.Tables[0].Rows[0]["Date"]);
		return Datum;

	}
	/// <summary>
	/// This method is used to get the Db timestamp with the format passed in.
	/// </summary>
	/// <param name="Format">Takes in a 8bit unsigned variable</param>
	/// <returns>Returns a DateTime object in its complete format</returns>
	public DateTime GetServerDateWithStyle(byte Format)
	{
		try
		{
			this.ResultSet = this.SelectData2("SELECT Convert(varchar,getdate(), " + Format + ") As Date");
			DateTime Datum = Convert.ToDateTime(ResultSet.Tables[0].Rows[0]["Date"]);
			return Datum;
		}
		catch (System.Data.SQLite.SQLiteException)
		{
			return DateTime.Now;
		}

	}
}
