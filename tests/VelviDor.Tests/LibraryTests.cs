/*
 * Exercises the ZallaFen library classes directly, without starting the program. It covers
 * DbConnections for building connection strings and querying; SDDBConnection for provider
 * factories, connection-string parsing and schema look-ups; and the file, encryption and
 * conversion helpers. Tests that need a server rebuild the sales tables through Db and work on the
 * live MariaDB, while the rest run on literal strings, temp files and in-memory tables. Tests that
 * change process or machine state, such as the current culture or registry values, restore it in a
 * finally block so that later tests see the state they expect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ExceptionHandling;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Xunit;
using ZallaFen;
using ZallaFen.DBConnection;

namespace VelviDor.Tests
{
    /// <summary>
    /// Checks how DbConnections turns a parameter set into a connection string for each connection
    /// type, and how it queries and reports errors.
    /// </summary>
    public class DbConnectionsTests
    {
        static DbConnections Connection(DbConnections.ConnectionType type, string extra)
        {
            // Every type gets the same DataSource and ServerName; for the server types the
            // DataSource ends up as the database name, as the expected strings show, and extra
            // appends the type's own keys.
            ParamString ps = new ParamString("ConnectionType=" + (int)type + "|DataSource=C:\\data\\db.mdb|ServerName=srv|" + extra);
            return new DbConnections(ps);
        }

        [Fact]
        public void ConnectionStringOfEachType()
        {
            // For Access 97 to 2003 the user name goes into User ID and the password into the Jet
            // database password rather than into a login.
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;User ID=Admin;Data Source=C:\\data\\db.mdb;Jet OLEDB:Database Password=pw",
                Connection(DbConnections.ConnectionType.enuTypeAccess97To2003, "UserName=Admin|UserPassword=pw").ConnectionString);
            Assert.StartsWith("Provider=Microsoft.ACE.OLEDB.12.0;", Connection(DbConnections.ConnectionType.enuTypeAccess2007, "").ConnectionString);
            // ExcelHeader=True becomes HDR=YES and False becomes HDR=NO; the older Excel type maps
            // to Excel 8.0 and the newer to Excel 12.0.
            Assert.EndsWith("Extended Properties=\"Excel 8.0;HDR=YES;IMEX=1\"", Connection(DbConnections.ConnectionType.enuTypeExcel97To2003, "ExcelHeader=True").ConnectionString);
            Assert.EndsWith("Extended Properties=\"Excel 12.0;HDR=NO;IMEX=1\"", Connection(DbConnections.ConnectionType.enuTypeExcel2007, "ExcelHeader=False").ConnectionString);
            // The SQL port is joined to the server with a comma and both are quoted together;
            // Windows authentication replaces user and password with Integrated Security=SSPI.
            Assert.Equal("Data Source=\"srv,1433\";Initial Catalog=\"C:\\data\\db.mdb\";Integrated Security=SSPI",
                Connection(DbConnections.ConnectionType.enuTypeMSSQLServer, "UseWindowsAuthentication=True|SQLPort=1433").ConnectionString);
            // UseTCPIP adds the Network Library setting, and the user name is quoted while the
            // password is written bare.
            Assert.Equal("Data Source=\"srv,1433\";Initial Catalog=\"C:\\data\\db.mdb\";User Id=\"sa\";Password=pw;Network Library=DBMSSOCN",
                Connection(DbConnections.ConnectionType.enuTypeMSSQLServer, "UserName=sa|UserPassword=pw|SQLPort=1433|UseTCPIP=True").ConnectionString);
            // MySQL takes the port as its own Port key rather than appending it to the server.
            Assert.Equal("Server=srv;Port=3307;Database=C:\\data\\db.mdb;Uid=u;Pwd=p",
                Connection(DbConnections.ConnectionType.enuTypeMySQL, "UserName=u|UserPassword=p|SQLPort=3307").ConnectionString);
            // no built-in account: a user login given no user logs in as the Windows user
            Assert.Equal("Data Source=\"srv\";Initial Catalog=\"db\";Integrated Security=SSPI",
                new DbConnections(DbConnections.ConnectionType.enuTypeMSSQLServer, "db", "srv", false).ConnectionString);
            // the port belongs to the server
            Assert.Equal("srv,1433", new SqlConnection(Connection(DbConnections.ConnectionType.enuTypeMSSQLServer, "UseWindowsAuthentication=True|SQLPort=1433").ConnectionString).DataSource);
        }

        [Fact]
        public void GivenConnectionStringAndParamStringRoundTrip()
        {
            // A ConnectionString key is used verbatim instead of being built from the parts, and
            // ParamString carries it back out, so a second instance rebuilds the same connection;
            // SQLSelect is derived from TableName and starts with a space.
            DbConnections db = new DbConnections(new ParamString("ConnectionType=6|ConnectionString=Server=x;Database=y|TableName=t"));
            Assert.Equal("Server=x;Database=y", db.ConnectionString);
            DbConnections again = new DbConnections(db.ParamString);
            Assert.Equal(DbConnections.ConnectionType.enuTypeMySQL, again.ConnectionKind);
            Assert.Equal("Server=x;Database=y", again.ConnectionString);
            Assert.Equal(" SELECT * FROM t", again.SQLSelect);
        }

        [Fact]
        public void QueriesMariaDb()
        {
            Db.CreateSales();
            DbConnections db = new DbConnections(Db.Params("umsatz"));
            // TestConnection opens and closes again, leaving the state Closed, while Query opens
            // the connection and keeps it open until CloseConnection; the parameterless Query
            // selects the whole table named in TableName, giving all five rows.
            Assert.True(db.TestConnection());
            Assert.Equal(ConnectionState.Closed, db.ConnectionStatus);
            DataTable all = db.Query(ExHandler.enuExHandling.HandleDialog);
            Assert.Equal(5, all.Rows.Count);
            Assert.Equal(ConnectionState.Open, db.ConnectionStatus);
            DataTable sued = db.Query("SELECT betrag FROM umsatz WHERE region = 'Sued' ORDER BY betrag", ExHandler.enuExHandling.HandleDialog);
            Assert.Equal(new[] { 5m, 7.5m }, sued.Rows.Cast<DataRow>().Select(r => (decimal)r[0]));
            // Query with SQL text remembers that text in SQLQuery, which the headless test relies
            // on to replay a remembered connection.
            Assert.Equal("SELECT betrag FROM umsatz WHERE region = 'Sued' ORDER BY betrag", db.SQLQuery);
            Assert.Contains(db.AllDataTables().Rows.Cast<DataRow>(), r => (string)r["TABLE_NAME"] == "umsatz");
            db.CloseConnection();
            Assert.Equal(ConnectionState.Closed, db.ConnectionStatus);
        }

        [Fact]
        public void FailuresAreReportedNotThrown()
        {
            DbConnections db = Connection(DbConnections.ConnectionType.enuTypeMySQL, "UserName=nobody|UserPassword=wrong|ServerName=" + Db.Host);
            DbConnections sql = Connection(DbConnections.ConnectionType.enuTypeMSSQLServer, "UserName=sa|UserPassword=pw|SQLPort=1|ServerName=" + Db.Host);
            // result starts as a table and both flags start as true, so the asserts prove that
            // each call actually returned null or false.
            DataTable result = new DataTable();
            bool mysqlOk = true, sqlOk = true;
            // Each of the two failed connection tests raises one dialog, and the dialogs are
            // answered in order; the MySQL message names the rejected user.
            Ui.Run(() =>
            {
                mysqlOk = db.TestConnection();
                sqlOk = sql.TestConnection();
                // ExIgnore suppresses the dialog for the missing table, and Query returns null
                // instead of throwing.
                result = new DbConnections(Db.Params("missing_table")).Query(ExHandler.enuExHandling.ExIgnore);
            }, Ui.Message("Db Kommunikation", DialogResult.OK, m => Assert.Contains("nobody", m)),
               Ui.Message("Db Kommunikation", DialogResult.OK));
            Assert.False(mysqlOk);
            Assert.False(sqlOk);
            Assert.Null(result);
        }
    }

    /// <summary>
    /// Checks SDDBConnection: picking the provider class for a connection type, reading a database
    /// kind and credentials back out of connection strings, filling connection-string templates,
    /// and schema look-ups on the live server.
    /// </summary>
    public class SDDBConnectionTests
    {
        const string MySqlString = "Server=dbhost;Port=3306;Database=shop;Uid=joe;Pwd=secret";

        [Fact]
        public void FactoriesAndDetection()
        {
            Assert.IsType<MySqlConnection>(SDDBConnection.GetConnection(MySqlString, SDDBConnection.DBConnectionType.ConnectionTypeMySQL));
            Assert.IsType<SqlConnection>(SDDBConnection.GetConnection("Data Source=srv", SDDBConnection.DBConnectionType.ConnectionTypeSQLNative));
            // ConnectionTypeNone has no provider and yields null rather than throwing.
            Assert.Null(SDDBConnection.GetConnection("x=y", SDDBConnection.DBConnectionType.ConnectionTypeNone));
            IDbConnection odbc = SDDBConnection.GetConnection("Driver={MySQL ODBC 8.0 Driver};Server=h", SDDBConnection.DBConnectionType.ConnectionTypeODBC);
            // The database kind of an ODBC connection is taken from its driver name, here a MySQL
            // driver; a SqlConnection is told apart by its host name alone, and a null connection
            // counts as MSAccess.
            Assert.Equal(SDDBConnection.DBConnectionType.ConnectionTypeODBC, SDDBConnection.GetConnectionType(odbc));
            Assert.Equal(DataHandler.SupportedDatabases.MySQL, SDDBConnection.GetDatabaseFromConnection(odbc));
            Assert.Equal(DataHandler.SupportedDatabases.SQLNativeServer, SDDBConnection.GetDatabaseFromConnection(new SqlConnection("Data Source=x.database.windows.net")));
            Assert.Equal(DataHandler.SupportedDatabases.SQLServer, SDDBConnection.GetDatabaseFromConnection(new SqlConnection("Data Source=srv")));
            Assert.Equal(DataHandler.SupportedDatabases.MSAccess, SDDBConnection.GetDatabaseFromConnection(null));
            Assert.Equal(DataHandler.SupportedDatabases.PostgreSQL, SDDBConnection.GetDatabaseFromString("PostgreSQL Unicode"));
            Assert.Equal(DataHandler.SupportedDatabases.MSAccess, SDDBConnection.GetDatabaseFromString("Microsoft Access Driver"));
            // GetAdapter picks the adapter class from the connection, and SetAdapterTimeout
            // reaches through to the timeout of the select command.
            IDataAdapter adapter = SDDBConnection.GetAdapter(new MySqlConnection(MySqlString), "SELECT 1");
            Assert.Equal(SDDBConnection.DBConnectionType.ConnectionTypeMySQL, SDDBConnection.GetConnectionType(adapter));
            SDDBConnection.SetAdapterTimeout(adapter, 77);
            Assert.Equal(77, ((MySqlDataAdapter)adapter).SelectCommand.CommandTimeout);
        }

        [Fact]
        public void ConnectionStringKeysDefaultsAndFilling()
        {
            // A connection type paired with a database it does not serve, such as MySQL with
            // Oracle, has no key list and yields null.
            Assert.Equal(new[] { "Server", "Port", "Database", "Uid", "Pwd" },
                SDDBConnection.GetConnectionStringKeys(SDDBConnection.DBConnectionType.ConnectionTypeMySQL, DataHandler.SupportedDatabases.MySQL));
            Assert.Null(SDDBConnection.GetConnectionStringKeys(SDDBConnection.DBConnectionType.ConnectionTypeMySQL, DataHandler.SupportedDatabases.Oracle));
            Assert.Equal("", SDDBConnection.GetDefaultConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeNone, DataHandler.SupportedDatabases.MySQL));
            // The default string is a template whose values are #Key# placeholders;
            // GetConnectionString fills them, puts the driver name inside the braces and leaves an
            // empty password as an empty value.
            Assert.Equal("Driver={#Driver#};Dbq=#Dbq#;Uid=#Uid#;Pwd=#Pwd#",
                SDDBConnection.GetDefaultConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeODBC, DataHandler.SupportedDatabases.MSAccess));
            Assert.Equal("Driver={Microsoft Access Driver (*.mdb)};Dbq=C:\\a.mdb;Uid=admin;Pwd=",
                SDDBConnection.GetConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeODBC, DataHandler.SupportedDatabases.MSAccess, "", "C:\\a.mdb", "admin", "", "", "Microsoft Access Driver (*.mdb)"));
            // For SQL Native the user is quoted and the password is written bare, the same rule as
            // in DbConnections.
            Assert.Equal("Server=srv;Database=db;User Id=\"u\";Password=p",
                SDDBConnection.GetConnectionString(SDDBConnection.DBConnectionType.ConnectionTypeSQLNative, DataHandler.SupportedDatabases.SQLNativeServer, "srv", "db", "u", "p"));
        }

        [Fact]
        public void UserPasswordAndHostOfAConnection()
        {
            // User and password are read from the connection string whatever its key order, for
            // SQL Server, MySQL and ODBC alike.
            IDbConnection sql = new SqlConnection("Data Source=srv;User ID=joe;Password=secret;Initial Catalog=db");
            Assert.Equal("joe", SDDBConnection.GetUserName(sql));
            Assert.Equal("secret", SDDBConnection.GetUserPassword(sql));
            Assert.Equal("secret", SDDBConnection.GetUserPassword(new SqlConnection("Password=secret;Data Source=srv")));
            IDbConnection mysql = new MySqlConnection(MySqlString);
            Assert.Equal("joe", SDDBConnection.GetUserName(mysql));
            IDbConnection odbc = new OdbcConnection("Driver={MySQL ODBC 8.0 Driver};Server=dbhost;Uid=joe;Pwd=secret");
            Assert.Equal("secret", SDDBConnection.GetUserPassword(odbc));
            // A Windows login carries no user or password, so both come back as empty strings
            // rather than null.
            IDbConnection windowsLogin = new SqlConnection(new DbConnections(DbConnections.ConnectionType.enuTypeMSSQLServer, "db", "srv").ConnectionString);
            Assert.Equal("", SDDBConnection.GetUserName(windowsLogin));
            Assert.Equal("", SDDBConnection.GetUserPassword(windowsLogin));
            Assert.Equal("dbhost", SDDBConnection.GetHostName(mysql));
            // For this SqlConnection the host name comes back empty even though Data Source is
            // set, while the MySQL connection yields its Server value.
            Assert.Equal("", SDDBConnection.GetHostName(sql));
            Assert.Equal("shop", SDDBConnection.GetDatabase(mysql));
        }

        [Fact]
        public void LookUpsOnMariaDb()
        {
            // CreateSales rebuilds umsatz, and every object below is dropped before it is created,
            // so the test can run again on a database left over from an earlier run.
            Db.CreateSales();
            using (MySqlConnection con = Db.Open())
            {
                Db.Execute(con, "DROP VIEW IF EXISTS v_nord");
                Db.Execute(con, "DROP TABLE IF EXISTS posten");
                Db.Execute(con, "DROP FUNCTION IF EXISTS f_doppelt");
                Db.Execute(con, "DROP PROCEDURE IF EXISTS p_region");
                // lager11 differs from lager_1 only where lager_1 has its underscore; the column
                // check at the end of the schema block depends on this pair.
                Db.Execute(con, "DROP TABLE IF EXISTS lager_1, lager11");
                Db.Execute(con, "CREATE TABLE lager_1 (id INT, menge INT)");
                Db.Execute(con, "CREATE TABLE lager11 (id INT, ort VARCHAR(20))");
                // posten gives the look-ups one of each thing to find: a foreign key to umsatz, a
                // named index, and columns with numeric and text defaults.
                Db.Execute(con, "CREATE TABLE posten (id INT PRIMARY KEY, umsatz_id INT, menge INT DEFAULT 3, preis DECIMAL(10,2) DEFAULT 2.50, text VARCHAR(30) DEFAULT 'leer', INDEX ix_menge (menge), "
                    + "CONSTRAINT fk_umsatz FOREIGN KEY (umsatz_id) REFERENCES umsatz(id))");
                Db.Execute(con, "CREATE VIEW v_nord AS SELECT * FROM umsatz WHERE region = 'Nord'");
                Db.Execute(con, "CREATE FUNCTION f_doppelt(x INT) RETURNS INT DETERMINISTIC RETURN x * 2");
                Db.Execute(con, "CREATE PROCEDURE p_region(IN r VARCHAR(20), OUT n INT) SELECT COUNT(*) INTO n FROM umsatz WHERE region = r");

                Assert.Contains("MariaDB", SDDBConnection.GetServerType(con));
                Assert.Contains(SDDBConnection.GetAllViews(con).Rows.Cast<DataRow>(), r => (string)r["TABLE_NAME"] == "v_nord");
                Assert.Equal(new[] { "fk_umsatz" }, SDDBConnection.GetTableForeignKeys(con, null, "posten"));
                Assert.Contains(SDDBConnection.GetTableIndexes(con, null, "posten").Rows.Cast<DataRow>(), r => (string)r["INDEX_NAME"] == "ix_menge");
                // A name that carries a quote and an OR clause must match no index, so the table
                // name cannot widen the look-up to other tables.
                Assert.Empty(SDDBConnection.GetTableIndexes(con, null, "posten' OR '1'='1").Rows);
                Assert.Contains("f_doppelt", SDDBConnection.GetTableFunctions(con, null));
                Assert.Contains("p_region", SDDBConnection.GetTableProcedures(con, null));
                // Only the IN parameter r is listed; the OUT parameter n is left out.
                DataTable inParams = SDDBConnection.GetInParameters(con, "p_region", null);
                Assert.Equal(new[] { "r" }, inParams.Rows.Cast<DataRow>().Select(r => (string)r["parameter_name"]));

                // Under de-DE the comma is the decimal separator, so reading the default 2.50 with
                // the current culture would not give 2.5; the culture is restored in finally
                // whatever GetSchema does.
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                DataTable schema;
                try
                {
                    schema = SDDBConnection.GetSchema(con, "posten", true);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // Each default comes back as the DataColumn default of its column, and MaxLength
                // follows the declared VARCHAR(30).
                Assert.Equal(3.0, Convert.ToDouble(schema.Columns["menge"].DefaultValue));
                Assert.Equal(2.5, Convert.ToDouble(schema.Columns["preis"].DefaultValue));
                Assert.Equal("leer", schema.Columns["text"].DefaultValue);
                Assert.Equal(30, schema.Columns["text"].MaxLength);
                // the column look-up also finds lager11, whose column lager_1 lacks
                Assert.Equal(new[] { "id", "menge" }, SDDBConnection.GetSchema(con, "lager_1", true).Columns.Cast<DataColumn>().Select(c => c.ColumnName));

                IDbCommand cmd = con.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM umsatz WHERE region = @region";
                SDDBConnection.AddParameter(cmd, "@region", DbType.String, "Nord");
                // Three of the five rows are Nord (betrag 10, 20 and 1), so the bound parameter
                // must yield a count of 3.
                Assert.Equal(3L, Convert.ToInt64(cmd.ExecuteScalar()));
            }
            // Look-ups that only MSSQL and MySQL know refuse other connections
            Exception ex = Assert.Throws<Exception>(() => SDDBConnection.GetTableFunctions(new OdbcConnection("Driver={Firebird}"), null));
            Assert.Contains("nur für MSSQL und MySQL", ex.Message);
        }

        [Fact]
        public void OdbcProviderAvailabilityFollowsTheInstalledDrivers()
        {
            string key = @"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers";
            // CreateSubKey opens the driver list or creates it, and the finally block removes the
            // added value so the machine keeps its own driver list.
            RegistryKey drivers = Registry.LocalMachine.CreateSubKey(key);
            drivers.SetValue("SQL Server", "Installed");
            try
            {
                // Availability is decided by the name inside Driver={...}: SQL Server is listed as
                // installed and the other driver is not, and with the check switched on
                // GetConnection returns null for a missing driver.
                Assert.True(SDDBConnection.IsProviderAvailable("Driver={SQL Server};Server=srv", SDDBConnection.DBConnectionType.ConnectionTypeODBC));
                Assert.False(SDDBConnection.IsProviderAvailable("Driver={Firebird};Server=srv", SDDBConnection.DBConnectionType.ConnectionTypeODBC));
                Assert.Null(SDDBConnection.GetConnection("Driver={Firebird}", SDDBConnection.DBConnectionType.ConnectionTypeODBC, true));
            }
            finally
            {
                drivers.DeleteValue("SQL Server");
                drivers.Dispose();
            }
        }
    }

    /// <summary>
    /// Checks the INI file format, the codepage-aware text files and the string encryption, each on
    /// a temp file or a fixed string.
    /// </summary>
    public class FileTests
    {
        [Fact]
        public void IniFileWritesAndReadsParamStrings()
        {
            string path = Path.GetTempFileName();
            IniFileHandler ini = new IniFileHandler();
            // GetTempFileName leaves an empty file, so reading it yields no values and GetValue
            // returns the fallback.
            ini.Read(path, IniFileHandler.enuExHandling.ExThrow);
            Assert.Equal("fallback", ini.GetValue("Connection", "fallback"));
            ini.SetValue("Connection", "Server=a;Pwd=b=c");
            ini.SetValue("ShowAdvancedErrorMessages", true);
            Assert.True(ini.IsModified);
            ini.Write(IniFileHandler.enuExHandling.ExThrow);
            Assert.False(ini.IsModified);
            // The file starts with a header line, and each value takes one line of ParamId, Type
            // and Val; a value containing = is written and read back whole.
            Assert.Equal(new[] { "FileType=INI|FileVersion=2.00", "ParamId=Connection|Type=0|Val=Server=a;Pwd=b=c", "ParamId=ShowAdvancedErrorMessages|Type=0|Val=True" },
                File.ReadAllLines(path));

            IniFileHandler again = new IniFileHandler();
            again.Read(path, IniFileHandler.enuExHandling.ExThrow);
            // Keys are matched without regard to case, and a bool stored as True reads back
            // through CBoolean.
            Assert.Equal("Server=a;Pwd=b=c", again.GetValue("connection", ""));
            Assert.True(DataHandler.CBoolean(again.GetValue("ShowAdvancedErrorMessages", false)));
            Assert.Throws<Exception>(() => again.GetValue("Missing", null, IniFileHandler.enuExHandling.ExThrow));
            File.Delete(path);
        }

        [Fact]
        public void AnsiFilesInBothCodePages()
        {
            string path = Path.GetTempFileName();
            // The writer switches codepage between lines; the expected bytes fix how each line is
            // encoded in the codepage active when it was written, and the reader must switch at
            // the same line to get the text back.
            AnsiFileHandler.Writer writer = new AnsiFileHandler.Writer(path);
            writer.WriteLine("Größe 5€");
            writer.Codepage = AnsiFileHandler.enuCodepages.german_437;
            writer.WriteLine("ä");
            writer.Dispose();
            Assert.Equal(new byte[] { 0x47, 0x72, 0xF6, 0xDF, 0x65, 0x20, 0x35, 0x80, 13, 10, 0x84, 13, 10 }, File.ReadAllBytes(path));

            AnsiFileHandler.Writer append = new AnsiFileHandler.Writer(path, FileMode.Append);
            // Append mode keeps the earlier lines, and a line of 5000 characters must come back
            // whole from ReadLine.
            append.WriteLine(new string('x', 5000));
            append.WriteLine("Ende");
            append.Dispose();
            AnsiFileHandler.Reader reader = new AnsiFileHandler.Reader(path);
            Assert.Equal("Größe 5€", reader.ReadLine());
            reader.Codepage = AnsiFileHandler.enuCodepages.german_437;
            Assert.Equal("ä", reader.ReadLine());
            Assert.Equal(new string('x', 5000), reader.ReadLine());
            Assert.Equal("Ende", reader.ReadLine());
            // After the last line ReadLine returns null.
            Assert.Null(reader.ReadLine());
            reader.Dispose();
            File.Delete(path);
        }

        [Fact]
        public void EncryptionMatchesTheWindowsKeyAndRoundTrips()
        {
            SDEncryption enc = new SDEncryption();
            // written with CryptoAPI's key for this password: AES-128-CBC, zero IV
            Assert.Equal("6#Ümsatz#Server=db;Pwd=x", enc.Decrypt("953XQs74aJiMB6fselwNW9Gr/iYdvCWpShQ0ggCQVfY="));
            // Encrypting the same text again yields exactly the stored cipher text, and a text of
            // 1000 characters round-trips across many cipher blocks.
            Assert.Equal("953XQs74aJiMB6fselwNW9Gr/iYdvCWpShQ0ggCQVfY=", enc.Encrypt("6#Ümsatz#Server=db;Pwd=x"));
            string longText = new string('x', 1000);
            Assert.Equal(longText, enc.Decrypt(enc.Encrypt(longText)));
            // Input that is not Base64 decrypts to an empty string instead of throwing.
            Assert.Equal("", enc.Decrypt("not base64!"));
        }
    }

    /// <summary>
    /// Checks the small helpers: data reader extensions, ParamString parsing, the lenient
    /// DataHandler conversions and two UI helpers.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void DataReaderExtensions()
        {
            DataTable table = new DataTable();
            table.Columns.Add("a", typeof(int));
            table.Columns.Add("b", typeof(string));
            // A null cell is stored as DBNull, which IsDBNull finds by column name; ContainsColumn
            // accepts a name or an ordinal, and ordinal 2 lies past the two columns.
            table.Rows.Add(1, null);
            IDataReader reader = table.CreateDataReader();
            Assert.True(reader.Read());
            Assert.True(IDataReaderExtensions.ContainsColumn(reader, "b"));
            Assert.False(IDataReaderExtensions.ContainsColumn(reader, "c"));
            Assert.True(IDataReaderExtensions.ContainsColumn(reader, 1));
            Assert.False(IDataReaderExtensions.ContainsColumn(reader, 2));
            Assert.True(IDataReaderExtensions.IsDBNull(reader, "b"));
            Assert.False(IDataReaderExtensions.IsDBNull(reader, "a"));
            DataTable copy = IDataReaderExtensions.ToDataTable(table.CreateDataReader());
            Assert.Equal(1, copy.Rows[0]["a"]);
        }

        [Fact]
        public void ParamStringRules()
        {
            // Keys match without regard to case and a value may contain = and ;, while the empty
            // segment and the segment without = are dropped, as ToString shows.
            ParamString ps = new ParamString("ConnectionString=Server=a;Uid=b|TableName=t||broken");
            Assert.Equal("Server=a;Uid=b", ps.GetValue("connectionstring"));
            Assert.Null(ps.GetValue("Missing"));
            Assert.Equal("d", ps.GetValue("Missing", "d"));
            // Setting an existing key keeps its original spelling and place, and a new key is
            // appended at the end.
            ps.SetValue("TABLENAME", "u");
            ps.SetValue("Flag", true);
            Assert.Equal("ConnectionString=Server=a;Uid=b|TableName=u|Flag=True", ps.ToString());
        }

        [Fact]
        public void DataHandlerConversions()
        {
            // Each conversion returns a default on input it cannot read (empty string, false, 0,
            // DateTime.MinValue) instead of throwing.
            Assert.Equal("", DataHandler.CString(DBNull.Value));
            Assert.False(DataHandler.CBoolean("kaputt"));
            Assert.True(DataHandler.CBoolean("True"));
            Assert.Equal(0, DataHandler.CInt(null));
            Assert.Equal(6, DataHandler.CInt("6"));
            Assert.Equal(0, DataHandler.CDouble("x"));
            Assert.Equal(DateTime.MinValue, DataHandler.CDate(""));
            // The date is written in the short format of the current culture, so CDate must read
            // it back in that same culture.
            Assert.Equal(new DateTime(2027, 1, 13), DataHandler.CDate(new DateTime(2027, 1, 13).ToShortDateString()));
            Assert.True(DataHandler.IsNumericType(typeof(decimal)));
            Assert.False(DataHandler.IsNumericType(typeof(string)));
        }

        [Fact]
        public void SettingsGridFormaterAndComboItem()
        {
            // The formatter turns underscores into spaces for display.
            Assert.Equal("Erweiterte Fehlermeldungen", string.Format(new SettingsGridFormater(), "{0}", "Erweiterte_Fehlermeldungen"));
            DevExpress.XtraPivotGrid.PivotGridField field = new DevExpress.XtraPivotGrid.PivotGridField("betrag", DevExpress.XtraPivotGrid.PivotArea.DataArea) { Caption = "Betrag" };
            // The combo item shows the caption of the field but keeps its field name and the very
            // same field instance.
            SDComBoxItem item = new SDComBoxItem(field);
            Assert.Equal("Betrag", item.ToString());
            Assert.Equal("betrag", item.Fieldname);
            Assert.Same(field, item.PivotField);
        }
    }
}
