/*
 * Holds the settings for one data source (Access, Excel, SQL Server or MySQL), builds a connection
 * string from them and runs queries that return DataTables. Settings arrive either from a
 * ParamString or through the constructors and setters, and the ParamString property writes them
 * back out under the same keys. The private Connection property opens a connection lazily, keeps
 * it in mcConnection and reopens it when it is found closed. Query and AllDataTables go through
 * that property, while TestConnection opens and then closes the same field. A non-empty
 * mConnectionString overrides every other setting when the string is built.
 */
using System;
using System.Data;
using ExceptionHandling;

namespace ZallaFen
{
	using SDDBConnection = DBConnection.SDDBConnection;

	public class DbConnections
	{

		/// <summary>
		/// Numbered from 1, and the first constructor casts the stored integer back to this enum.
		/// An integer outside 1..6 matches no case below: ConnectionString and SQLSelect then
		/// return empty and DbConnectionType stays ConnectionTypeNone.
		/// </summary>
		public enum ConnectionType
		{
			enuTypeAccess97To2003 = 1,
			enuTypeAccess2007,
			enuTypeMSSQLServer,
			enuTypeExcel97To2003,
			enuTypeExcel2007,
			enuTypeMySQL
		}

		#region "Class IVars"

		/// <summary>
		/// Stays null until a query, a table listing or a connection test first needs it.
		/// </summary>
		private IDbConnection mcConnection; 
		private ConnectionType mType;
		ExHandler clsExHandler = new ExHandler();

		/// <summary>
		/// Falls SQL-Db, können wir mit Windows-Authentifizierung oder
		/// mit DBuser-Login arbeiten. true bedeutet Windows-Auth.
		/// </summary>
		bool mbUseWindowsAuthentication; 

		/// <summary>
		/// Falls SQL-Db, können wir mit der IP-Erkennung in der Db-Config
		/// arbeiten oder diese überspringen. true bedeutet per IP laden.
		/// </summary>
		bool mbUseTCPIP;

		/// <summary>
		/// The meaning depends on mType: a file path for Access and Excel, a database name for SQL
		/// Server and MySQL.
		/// </summary>
		string mPath = "";

		/// <summary>
		/// Gegebener Connection-String, leer: aus den Einstellungen erzeugen
		/// </summary>
		string mConnectionString = "";

		/// <summary>
		/// Interne Tabellenvariable
		/// </summary>
		string mTable = "";
		
		/// <summary>
		/// Lokale Userkennung, Falls Access Admin, falls SQL im Auth-Type
		/// Datenbankuser auch Sql-User
		/// </summary>
		string mUser = "";

		/// <summary>
		/// Passwort zu den User-Daten
		/// </summary>
		string mPassword = "";

		/// <summary>
		/// Bei SQL, wo können wir denn den SQL-Server finden
		/// </summary>
		string mServerName = "";

		/// <summary>
		/// Bei SQL, auf welchem Port hören wir denn
		/// </summary>
		string mSQLPort = "";

		/// <summary>
		/// ausgeführter Query
		/// </summary>
		string mQuery = "";

		/// <summary>
		/// Bei Excel-Dbs, wollen wir die Header lesen?
		/// </summary>
		bool mbHeaders = true;
		#endregion "Class IVars"
 
		#region "Constructors"
		/// <summary>
		/// Reads every setting from the given ParamString. Unlike the other constructors it does
		/// not call InitValues, so an Access user or SQL Server name left blank stays blank.
		/// </summary>
		public DbConnections(ParamString ps)
		{
			mType = (ConnectionType) DataHandler.CInt(ps.GetValue("ConnectionType", ""));
			mPath = ps.GetValue("DataSource", "").ToString();
			mTable = ps.GetValue("TableName", "").ToString();
			mServerName = ps.GetValue("ServerName", "").ToString();
			mbUseWindowsAuthentication = DataHandler.CBoolean(ps.GetValue("UseWindowsAuthentication", ""));
			mbHeaders = DataHandler.CBoolean(ps.GetValue("ExcelHeader", ""));
			mUser = ps.GetValue("UserName", "").ToString();
			mPassword = ps.GetValue("UserPassword", "").ToString();
			mSQLPort = ps.GetValue("SQLPort", "").ToString();
			mQuery = ps.GetValue("SQLQuery", "").ToString();
			mbUseTCPIP = DataHandler.CBoolean(ps.GetValue("UseTCPIP", ""));
			mConnectionString = ps.GetValue("ConnectionString", "");
		}

		/// <summary>
		/// After the fields are set, InitValues fills in the Access default user or the local SQL
		/// Server instance when those are still empty.
		/// </summary>
		public DbConnections(ConnectionType cType, string sPathOrDataBase)
		{
			mType = cType;
			mPath = sPathOrDataBase;
			InitValues();
		}

		/// <summary>
		/// This form always uses Windows authentication. The server name passed in is kept unless
		/// it is empty, in which case InitValues supplies the local default.
		/// </summary>
		public DbConnections(ConnectionType cType, String sDataBase, String sSQLServerName)
		{
			mType = cType;
			mPath = sDataBase;
			mServerName = sSQLServerName;
			mbUseWindowsAuthentication = true;
			InitValues();
		}
		// Client-Server-Verbindung MS-Sql-Db
		public DbConnections(ConnectionType cType, String sDataBase, String sSQLServerName, bool boUseWindowsAuthentication)
		{
			mType = cType;
			mPath = sDataBase;
			mbUseWindowsAuthentication = boUseWindowsAuthentication;
			mServerName = sSQLServerName;
			InitValues();
		}
		#endregion "Constructors"

		#region "IProperties"

		/// <summary>
		/// Gibt den kompletten Connection-String zurück.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				string sRet ="";
				if (mConnectionString != "")
				{
					return mConnectionString;
				}
				switch (mType)
				{
					case ConnectionType.enuTypeAccess97To2003:
						sRet = "Provider=Microsoft.Jet.OLEDB.4.0;" +
							"Persist Security Info=False;" +
							"User ID=" + mUser + ";" +
							"Data Source=" + mPath;
						// The password part is appended even when mPassword is empty, which leaves
						// the password key with no value.
						sRet = sRet + ";Jet OLEDB:Database Password=" + mPassword;
						break;
					case ConnectionType.enuTypeAccess2007:
						sRet = "Provider=Microsoft.ACE.OLEDB.12.0;" +
							"Persist Security Info=False;" +
							"User ID=" + mUser + ";" +
							"Data Source=" + mPath;
						sRet = sRet + ";Jet OLEDB:Database Password=" + mPassword;
						break;
					case ConnectionType.enuTypeMSSQLServer:
						if (mbUseWindowsAuthentication)
						{
							// Server and port are joined with a comma. For example, server "db01"
							// with port "1433" becomes "db01,1433", and an empty port leaves just
							// "db01".
							sRet = SDDBConnection.GetConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeSQLNative, 
								DataHandler.SupportedDatabases.SQLServer, 
								(mSQLPort != "" ? mServerName + "," + mSQLPort : mServerName), 
								mPath);
						}
						else
						{
							sRet = SDDBConnection.GetConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeSQLNative, 
								DataHandler.SupportedDatabases.SQLServer, 
								(mSQLPort != "" ? mServerName + "," + mSQLPort : mServerName), 
								mPath,
								mUser,
								mPassword);
							// The network library option is only added on the user/password
							// branch; with Windows authentication mbUseTCPIP has no effect on the
							// string.
							if (mbUseTCPIP) //per IP lesen
							{
								sRet += ";Network Library=DBMSSOCN";
							}
						}
						break;
					case ConnectionType.enuTypeExcel97To2003:
						// HDR follows mbHeaders. For example, a path C:\a.xls with headers yields
						// "...Data Source=C:\a.xls;Mode=3;Extended Properties="Excel
						// 8.0;HDR=YES;IMEX=1"", with the quotes closed at the end.
						sRet = "Provider=Microsoft.Jet.OLEDB.4.0;" + 
							"Persist Security Info=True;" +
							"Data Source=" + mPath + ";" + 
							"Mode=3;" +
							"Extended Properties=\"Excel 8.0;HDR=";

						if (mbHeaders)
						{
							sRet += "YES";
						}
						else
						{
							sRet += "NO";
						}

						sRet += ";IMEX=1\"";
						break;
					// Same layout as the .xls case, with Excel 12.0 in the extended properties and
					// the 12.0 provider.
					case ConnectionType.enuTypeExcel2007:
						sRet = "Provider=Microsoft.ACE.OLEDB.12.0;" + 
							"Persist Security Info=True;" +
							"Data Source=" + mPath + ";" + 
							"Mode=3;" +
							"Extended Properties=\"Excel 12.0;HDR=";

						if (mbHeaders)
						{
							sRet += "YES";
						}
						else
						{
							sRet += "NO";
						}

						sRet += ";IMEX=1\"";
						break;
					case ConnectionType.enuTypeMySQL:
						// The port is passed separately here, rather than joined to the server
						// name as in the SQL Server case.
						sRet = SDDBConnection.GetConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeMySQL, 
							DataHandler.SupportedDatabases.MySQL, mServerName,
							mPath, mUser, mPassword, mSQLPort);
						break;
				}
				return sRet;
			}
		}

		/// <summary>
		/// Gibt den Verbindungsstatus zurück
		/// </summary>
		public ConnectionState ConnectionStatus
		{
			get
			{
				// A connection that was never created counts as Closed, so callers never get a
				// null state.
				ConnectionState cRet = ConnectionState.Closed;

				if (mcConnection != null)
				{
					cRet = mcConnection.State;
				}

				return cRet;
			}
				
		}

		/// <summary>
		/// Gibt den Verbindungstyp zurück
		/// </summary>
		public ConnectionType ConnectionKind
		{
			get
			{
				return mType;
			}
		}

		/// <summary>
		/// Gibt den DBConnectionType zurück
		/// </summary>
		public SDDBConnection.DBConnectionType DbConnectionType
		{

			get
			{
				// Maps the six source kinds onto three driver families: OLE DB for Access and
				// Excel, native SQL for SQL Server, and MySQL for MySQL.
				SDDBConnection.DBConnectionType conRet = SDDBConnection.DBConnectionType.ConnectionTypeNone;
				switch (mType)
				{
					case ConnectionType.enuTypeAccess97To2003:
					case ConnectionType.enuTypeAccess2007:
					case ConnectionType.enuTypeExcel97To2003:
					case ConnectionType.enuTypeExcel2007:
						conRet = SDDBConnection.DBConnectionType.ConnectionTypeOLEDB;
						break;
					case ConnectionType.enuTypeMSSQLServer:
						conRet = SDDBConnection.DBConnectionType.ConnectionTypeSQLNative;
						break;
					case ConnectionType.enuTypeMySQL:
						conRet = SDDBConnection.DBConnectionType.ConnectionTypeMySQL;
						break;
				}
				return conRet;
			}
		}

		/// <summary>
		/// Gibt den SQL-String für den verbundenen Datenbanktyp
		/// </summary>
		public string SQLSelect
		{
			get
			{
				string sRet = "";
				switch(mType)
				{
					case ConnectionType.enuTypeAccess97To2003:
					case ConnectionType.enuTypeAccess2007:
					case ConnectionType.enuTypeMSSQLServer:
					case ConnectionType.enuTypeMySQL:
						// The table name is not quoted. Excel sheets instead take the "[name$]"
						// form, so table "Sheet1" becomes " SELECT * FROM [Sheet1$]".
						sRet = " SELECT * FROM " + mTable;
						break;
					case ConnectionType.enuTypeExcel97To2003:
					case ConnectionType.enuTypeExcel2007:
						sRet = " SELECT * FROM [" + mTable + "$]";
						break;
				}
				return sRet;
			}
		}

		/// <summary>
		/// Gibt die ParamString-Connection zurück
		/// </summary>
		public ParamString ParamString
		{
			get
			{
				// Uses the same keys the ParamString constructor reads. Because the built
				// ConnectionString is stored too, an object rebuilt from this returns that string
				// verbatim instead of regenerating it from the other settings.
				ParamString psRet = new ParamString("");
				psRet.SetValue( "ConnectionType", DataHandler.CInt(mType));
				psRet.SetValue("ConnectionString", ConnectionString);
				psRet.SetValue("TableName", mTable);
				psRet.SetValue("DataSource", mPath);
				psRet.SetValue("ServerName", mServerName);
				psRet.SetValue("UseWindowsAuthentication", mbUseWindowsAuthentication);
				psRet.SetValue("ExcelHeader", mbHeaders);
				psRet.SetValue("UserName", mUser);
				psRet.SetValue("UserPassword", mPassword);
				psRet.SetValue("SQLPort", mSQLPort);
				psRet.SetValue("SQLQuery", mQuery);
				psRet.SetValue("UseTCPIP", mbUseTCPIP);
				return psRet;
			}
		}

		/// <summary>
		/// Lokaler Tabellenname, wenn Access, SQL oder Excel
		/// </summary>
		public string TableName
		{
			get
			{
				return mTable;
			}
			set
			{
				mTable = value;
			}
		}

		/// <summary>
		/// Der zuletzt ausgeführte Query
		/// </summary>
		public string SQLQuery
		{
			get
			{
				return mQuery;
			}
			set
			{
				mQuery = value;
			}
		}

		/// <summary>
		/// Pfad zur Datei oder Datenbankname,
		/// bei Excel: Pfad, bei SQL: Database
		/// </summary>
		public string DataSource
		{
			get
			{
				return mPath;
			}
			set
			{
				mPath = value;
			}
		}

		/// <summary>
		/// Bei SQL: Name des SQL-Servers
		/// </summary>
		public string ServerName
		{
			get
			{
				return mServerName;
			}
			set
			{
				mServerName = value;
			}
		}

		/// <summary>
		/// Bei SQL: ggf auf welchem Port
		/// </summary>
		public string SQLPort
		{
			get
			{
				return mSQLPort;
			}
			set
			{
				mSQLPort = value;
			}
		}

		/// <summary>
		/// Bei SQL: Authentifizieren mit Windows-Authentifizierung
		/// oder via Sql-Datenbankuser
		/// </summary>
		public bool UseWindowsAuthentication
		{
			get
			{
				return mbUseWindowsAuthentication;
			}
			set
			{
				mbUseWindowsAuthentication = value;
			}
		}

		/// <summary>
		/// Bei SQL: Mit oder ohne TCP/IP Konfig-Eintrag auf dem 
		/// SQL-Server? Default_Value = false
		/// </summary>
		public bool UseTCPIP
		{
			get
			{
				return mbUseTCPIP;
			}
			set
			{
				mbUseTCPIP = value;
			}
		}

		/// <summary>
		/// Bei Excel: Header in der Tabelle?
		/// </summary>
		public bool ExcelHeader
		{
			get
			{
				return mbHeaders;
			}
			set
			{
				mbHeaders = value;
			}
		}

		/// <summary>
		/// Bei Access und SQL: DB-User
		/// </summary>
		public string UserName
		{
			get
			{
				return mUser;
			}
			set
			{
				mUser = value;
			}
		}

		/// <summary>
		/// Bei Access und SQL: Passwort zum DB-User
		/// </summary>
		public string UserPassword
		{
			get
			{
				return mPassword;
			}
			set
			{
				mPassword = value;
			}
		}
		/// <summary>
		/// The dialog title and message mode are reset on every access, so each handler call made
		/// through this property uses these settings.
		/// </summary>
		private ExHandler ExHandler
		{
			get
			{
				clsExHandler.DialogTitle = "Db Kommunikation";
				clsExHandler.AdvancedErrorMessages = false;
				return clsExHandler;
			}
		}
		private IDbConnection Connection
		{
			get
			{
				try
				{
					// Only a null or Closed connection triggers a new one. A connection in any
					// other state, such as Open or Broken, is returned as it is.
					if (mcConnection==null || mcConnection.State == ConnectionState.Closed)
					{
						mcConnection = SDDBConnection.GetConnection(ConnectionString, DbConnectionType);
						mcConnection.Open();
					}

					return mcConnection;
				}
				catch (System.Data.Common.DbException exDB)
				{
					ExHandler.HandleException(exDB);
					return mcConnection;
				}
				catch (Exception ex)
				{
					ExHandler.HandleException(ex);
					return mcConnection;
				}
			}
		}
		#endregion "IProperties"

		#region "IMethods"

		/// <summary>
		///  Testet die Verbindung, gibt bei Öffnen True zurück
		///  sonst false
		/// </summary>
		public bool TestConnection()
		{
			bool bRet = false;
			try
			{
				// The connection is created and opened on first use; an existing closed one is
				// reopened instead.
				if (mcConnection==null)
				{
					mcConnection = SDDBConnection.GetConnection(ConnectionString, DbConnectionType);
					mcConnection.Open();
				}
				if (mcConnection.State == ConnectionState.Closed)
				{
					mcConnection.Open();
				}
				// On success the connection is closed again. This leaves mcConnection Closed, so
				// the next access through Connection builds a fresh object.
				if (mcConnection.State == ConnectionState.Open)
				{
					bRet = true;
					CloseConnection();
				}
			}
			catch (System.Data.Common.DbException exDB)
			{
				ExHandler.HandleException(exDB);
			}
			catch (Exception ex)
			{
				ExHandler.HandleException(ex);
			}
			return bRet;
		}
		/// <summary>
		/// Does nothing when no connection exists, and any error from Close is swallowed.
		/// </summary>
		public void CloseConnection()
		{
			try
			{
				if (mcConnection==null)
					return;
				mcConnection.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Initialwerte für Access und Sql, wenn nicht gesetzt
		/// </summary>
		private void InitValues()
		{
			// Only fills blanks: Access gets the user "Admin" and SQL Server the local SQLEXPRESS
			// instance; other kinds are untouched.
			switch(mType)
			{
				case ConnectionType.enuTypeAccess97To2003:
				case ConnectionType.enuTypeAccess2007:
					if (mUser=="")
						mUser="Admin";
					break;
				case ConnectionType.enuTypeMSSQLServer:
					if (mServerName=="")
						mServerName="(local)\\SQLEXPRESS";
					break;
			}
		}

		/// <summary>
		/// Gibt für den verbundenen Typ das select * from ... als DataTable zurück
		/// </summary>
		public DataTable Query(ExHandler.enuExHandling OnEx)
		{
			// Runs the table-based SELECT from SQLSelect, so TableName must be set first.
			return Query(SQLSelect, OnEx);
		}

		/// <summary>
		/// Gibt für den sSQlQuery den jweiligen Recordset als Datatable zurück
		/// </summary>
		/// <param name="sQuery">Der anzuwendende SQlQuery</param>
		/// <param name="OnEx">On Exception kann angegeben werden, was passiert, wenn eine Ausnahme-Situation eintritt</param>
		public DataTable Query(string sQuery, ExHandler.enuExHandling OnEx)
		{
			// Recorded before running, so SQLQuery and ParamString report the query even if it
			// fails.
			mQuery = sQuery;
			
			try
			{
				IDataAdapter da = SDDBConnection.GetAdapter(Connection, sQuery);
				DataSet dtSet = new DataSet("Daten");
				da.Fill(dtSet);
				if (dtSet.Tables.Count == 0)
				{
					da.Fill(dtSet);
				}
				// Returns a copy of the first table, detached from the DataSet built here.
				return dtSet.Tables[0].Copy();
			}
				
			catch (System.Data.Common.DbException exDB)
			{
				// Errors go to the handler with the handling the caller chose, and the method
				// returns null instead of a table.
				ExHandler.HandleException(exDB, OnEx);
				return null;
			}
			catch (Exception ex)
			{
				ExHandler.HandleException(ex, OnEx);
				return null;
			}
		}

		/// <summary>
		/// gibt alle dataTables zurück
		/// </summary>
		public DataTable AllDataTables()
		{
			// Goes through Connection, so it opens the connection if needed and leaves it open.
			return SDDBConnection.GetAllTables(Connection);
		}

		#endregion "IMethods"
	}
}
