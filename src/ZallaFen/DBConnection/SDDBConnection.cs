/*
 * Static helpers that cover the OLE DB, ODBC, SqlClient, MySQL and OracleClient providers behind
 * IDbConnection and IDataAdapter. Callers build a connection string from per-provider key lists
 * holding placeholders, can check that the provider is installed, get an unopened connection, and
 * then ask for adapters, table schemas, index and key lists or routine metadata. Every dispatch
 * goes through DBConnectionType, worked out from the runtime type name of a connection or adapter,
 * and through SupportedDatabases, guessed from marker text in the connection string. Unknown types
 * mostly give null or empty results, while the routine and key queries throw for databases they do
 * not cover.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using System.Data.OracleClient;


namespace ZallaFen.DBConnection
{
    /// <summary>
    /// Has only static members and keeps no state between calls; the public methods form the API,
    /// and the private Get...Connection, Get...Adapter and Is...ProviderAvailable families are the
    /// per-provider branches they dispatch to.
    /// </summary>
    public class SDDBConnection
    {



        /// <summary>
        /// Parses with standard, non-ODBC rules; key lookups on the result ignore case, so a string
        /// written "Provider=..." satisfies ContainsKey("provider") in the checks below.
        /// </summary>
        private static DbConnectionStringBuilder GetConnectionStringBuilder(string ConnectionString)
        {
            return GetConnectionStringBuilder(ConnectionString, false);
        }

        /// <summary>
        /// Setting ConnectionString splits the text into key/value pairs; a malformed string raises
        /// ArgumentException here, before any provider check runs. With useOdbcRules true, ODBC
        /// brace quoting applies.
        /// </summary>
        private static DbConnectionStringBuilder GetConnectionStringBuilder(string ConnectionString, bool useOdbcRules)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder(useOdbcRules);

            b.ConnectionString = ConnectionString;
            return b;
        }

        /// <summary>
        /// The five factories below only construct the provider's connection object; none opens it,
        /// so callers open it, for example through EnsureOpen, and own its disposal.
        /// </summary>
        private static IDbConnection GetMsSqlConnection(string connection)
        {
            return new System.Data.SqlClient.SqlConnection(connection);
        }

        private static IDbConnection GetMySqlConnection(string connection)
        {
            return new MySqlConnection(connection);
        }

        private static IDbConnection GetOracleConnection(string connection)
        {
            return new System.Data.OracleClient.OracleConnection(connection);
        }

        private static IDbConnection GetOleDbConnection(string connection)
        {
            return new System.Data.OleDb.OleDbConnection(connection);
        }

        private static IDbConnection GetOdbcConnection(string connection)
        {
            return new System.Data.Odbc.OdbcConnection(connection);
        }

        /// <summary>
        /// Adapter over a connection string: the provider adapter creates its own connection from
        /// the text, sharing nothing the caller holds. ConnectionTypeNone and unlisted values
        /// return null, so callers must check before calling Fill.
        /// </summary>
        private static IDataAdapter GetAdapter(string connection, string selectcommand, DBConnectionType conType)
        {
            IDataAdapter adapt = null;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    adapt = GetOleDbAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    adapt = GetOdbcAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    adapt = GetMsSqlAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    adapt = GetMySqlAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    adapt =  GetOracleAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeNone:
                    break;
                default:
                    break;
            }
            
           
            return adapt;
        }


        /// <summary>
        /// Wraps an existing command, which must be the concrete type for conType, for example
        /// OdbcCommand for ConnectionTypeODBC; each branch casts, and a mismatch throws
        /// InvalidCastException.
        /// </summary>
        private static IDataAdapter GetAdapter(IDbCommand selectcommand, DBConnectionType conType)
        {
            IDataAdapter adapt = null;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    adapt = GetOleDbAdapter(selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    adapt = GetOdbcAdapter(selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    adapt = GetMsSqlAdapter(selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    adapt = GetMySqlAdapter(selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    adapt = GetOracleAdapter(selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeNone:
                    break;
                default:
                    break;
            }
            return adapt;
        }


        /// <summary>
        /// Adapter over a caller-owned connection. On Fill a closed connection is opened and closed
        /// again while an open one stays open, so this works inside an EnsureOpen scope without
        /// closing it.
        /// </summary>
        private static IDataAdapter GetAdapter(IDbConnection connection, string selectcommand, DBConnectionType conType)
        {

            IDataAdapter adapt = null;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    adapt = GetOleDbAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    adapt = GetOdbcAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    adapt = GetMsSqlAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    adapt = GetMySqlAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    adapt = GetOracleAdapter(connection, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeNone:
                    break;
                default:
                    break;
            }
            return adapt;
        }

        /// <summary>
        /// Transaction-aware dispatch behind the public GetAdapter overload and every metadata
        /// query; a null transaction makes each branch return a plain adapter.
        /// </summary>
        private static IDataAdapter GetAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand, DBConnectionType conType)
        {

            IDataAdapter adapt = null;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    adapt = GetOleDbAdapter(connection, transaction, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    adapt = GetOdbcAdapter(connection, transaction, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    adapt = GetMsSqlAdapter(connection, transaction, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    adapt = GetMySqlAdapter(connection, transaction, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    adapt = GetOracleAdapter(connection, transaction, selectcommand);
                    break;
                case DBConnectionType.ConnectionTypeNone:
                    break;
                default:
                    break;
            }
            return adapt;
        }

        /// <summary>
        /// The provider constructors take the command text first and the connection second, the
        /// reverse of this method's parameters.
        /// </summary>
        private static IDataAdapter GetMsSqlAdapter(string connection, string selectcommand)
        {
            return new System.Data.SqlClient.SqlDataAdapter(selectcommand, connection);
        }

        private static IDataAdapter GetMsSqlAdapter(string connection, IDbTransaction transaction, string selectcommand)
        {
            // A newly built adapter has only its SelectCommand; Delete, Insert and Update stay
            // null until set, so the null checks leave only the select bound to the transaction. A
            // transaction from another provider fails at the SqlTransaction cast.
            System.Data.SqlClient.SqlDataAdapter adapt = new System.Data.SqlClient.SqlDataAdapter(selectcommand, connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (SqlTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (SqlTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (SqlTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (SqlTransaction)transaction;
                }
            }
            return adapt;
        }

        /// <summary>
        /// Same as the string overload but on the caller's SqlConnection; SqlClient refuses to run
        /// a command on a connection with a pending transaction unless the command carries it,
        /// which is why it is attached before returning.
        /// </summary>
        private static IDataAdapter GetMsSqlAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand)
        {
            System.Data.SqlClient.SqlDataAdapter adapt = new System.Data.SqlClient.SqlDataAdapter(selectcommand, (System.Data.SqlClient.SqlConnection)connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (SqlTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (SqlTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (SqlTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (SqlTransaction)transaction;
                }
            }
            return adapt;
        }

        /// <summary>
        /// MySQL counterparts of the SqlClient builders; every command, connection and transaction
        /// passed in must be a MySql.Data object or the casts throw.
        /// </summary>
        private static IDataAdapter GetMySqlAdapter(string connection, string selectcommand)
        {
            return new MySqlDataAdapter(selectcommand, connection);
        }

        private static IDataAdapter GetMySqlAdapter(IDbCommand selectcommand)
        {
            return new MySqlDataAdapter((MySqlCommand)selectcommand);
        }

        private static IDataAdapter GetMySqlAdapter(string connection, IDbTransaction transaction, string selectcommand)
        {
            // As with SqlClient, only the select command exists on the new adapter and receives
            // the transaction.
            MySqlDataAdapter adapt = new MySqlDataAdapter(selectcommand, connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (MySqlTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (MySqlTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (MySqlTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (MySqlTransaction)transaction;
                }
            }
            return adapt;
        }


        private static IDataAdapter GetMySqlAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand)
        {
            // Reuses the caller's MySqlConnection, so Fill leaves it open if it already was.
            MySqlDataAdapter adapt = new MySqlDataAdapter(selectcommand, (MySqlConnection)connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (MySqlTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (MySqlTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (MySqlTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (MySqlTransaction)transaction;
                }
            }
            return adapt;
        }

        /// <summary>
        /// OracleClient builders follow the same pattern; every object passed in must come from
        /// System.Data.OracleClient.
        /// </summary>
        private static IDataAdapter GetOracleAdapter(string connection, string selectcommand)
        {
            return new OracleDataAdapter(selectcommand, connection);
        }

        private static IDataAdapter GetOracleAdapter(string connection, IDbTransaction transaction, string selectcommand)
        {
            OracleDataAdapter adapt = new OracleDataAdapter(selectcommand, connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (OracleTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (OracleTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (OracleTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (OracleTransaction)transaction;
                }
            }
            return adapt;
        }

        private static IDataAdapter GetOracleAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand)
        {
            // The transaction joins only the select command, the single command a new adapter
            // holds.
            OracleDataAdapter adapt = new OracleDataAdapter(selectcommand, (OracleConnection)connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (OracleTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (OracleTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (OracleTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (OracleTransaction)transaction;
                }
            }
            return adapt;
        }

        /// <summary>
        /// ODBC builders; OdbcConnection, OdbcCommand and OdbcTransaction are the only concrete
        /// types the casts accept.
        /// </summary>
        private static IDataAdapter GetOdbcAdapter(string connection, string selectcommand)
        {
            return new OdbcDataAdapter(selectcommand, connection);

        }

        private static IDataAdapter GetOdbcAdapter(string connection, IDbTransaction transaction, string selectcommand)
        {
            OdbcDataAdapter adapt = new OdbcDataAdapter(selectcommand, connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (OdbcTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (OdbcTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (OdbcTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (OdbcTransaction)transaction;
                }
            }
            return adapt;
        }

        private static IDataAdapter GetOdbcAdapter(IDbConnection connection, string selectcommand)
        {
            return new OdbcDataAdapter(selectcommand, (OdbcConnection)connection);
        }

        private static IDataAdapter GetOdbcAdapter(IDbCommand selectcommand)
        {
            // Wraps the caller's OdbcCommand, keeping its connection, parameters and any
            // transaction already set on it.
            return new OdbcDataAdapter((OdbcCommand)selectcommand);
        }

        private static IDataAdapter GetOdbcAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand)
        {
            // Caller's connection plus optional transaction, bound to the select command only.
            OdbcDataAdapter adapt = new OdbcDataAdapter(selectcommand, (OdbcConnection)connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (OdbcTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (OdbcTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (OdbcTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (OdbcTransaction)transaction;
                }
            }
            return adapt;
        }

        /// <summary>
        /// OLE DB builders mirror the others; the casts accept only System.Data.OleDb objects.
        /// </summary>
        private static IDataAdapter GetOleDbAdapter(string connection, string selectcommand)
        {
            return new System.Data.OleDb.OleDbDataAdapter(selectcommand, connection);
        }

        private static IDataAdapter GetOleDbAdapter(IDbConnection connection, string selectcommand)
        {
            return new System.Data.OleDb.OleDbDataAdapter(selectcommand, (System.Data.OleDb.OleDbConnection)connection);
        }

        private static IDataAdapter GetOleDbAdapter(IDbCommand selectcommand)
        {
            return new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)selectcommand);
        }

        private static IDataAdapter GetOleDbAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand)
        {
            // Used by GetAdapter for Access and other OLE DB connections; the transaction, when
            // given, is bound to the select command only.
            System.Data.OleDb.OleDbDataAdapter adapt = new System.Data.OleDb.OleDbDataAdapter(selectcommand, (System.Data.OleDb.OleDbConnection)connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
            }
            return adapt;
        }

        private static IDataAdapter GetOleDbAdapter(string connection, IDbTransaction transaction, string selectcommand)
        {
            System.Data.OleDb.OleDbDataAdapter adapt = new System.Data.OleDb.OleDbDataAdapter(selectcommand, connection);
            if (transaction != null)
            {
                if (adapt.DeleteCommand != null)
                {
                    adapt.DeleteCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
                if (adapt.InsertCommand != null)
                {
                    adapt.InsertCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
                if (adapt.SelectCommand != null)
                {
                    adapt.SelectCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
                if (adapt.UpdateCommand != null)
                {
                    adapt.UpdateCommand.Transaction = (System.Data.OleDb.OleDbTransaction)transaction;
                }
            }
            return adapt;
        }

        private static IDataAdapter GetOracleAdapter(IDbConnection connection, string selectcommand)
        {
            return new System.Data.OracleClient.OracleDataAdapter(selectcommand, (System.Data.OracleClient.OracleConnection)connection);
        }

        private static IDataAdapter GetOracleAdapter(IDbCommand selectcommand)
        {
            return new System.Data.OracleClient.OracleDataAdapter((System.Data.OracleClient.OracleCommand)selectcommand);
        }

        private static IDataAdapter GetMySqlAdapter(IDbConnection connection, string selectcommand)
        {
            return new MySql.Data.MySqlClient.MySqlDataAdapter(selectcommand, (MySql.Data.MySqlClient.MySqlConnection)connection);
        }


        private static IDataAdapter GetMsSqlAdapter(IDbConnection connection, string selectcommand)
        {
            return new System.Data.SqlClient.SqlDataAdapter(selectcommand, (System.Data.SqlClient.SqlConnection)connection);
        }

        private static IDataAdapter GetMsSqlAdapter(IDbCommand selectcommand)
        {
            return new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)selectcommand);
        }


        // For IsxxxProviderAvailable Functions we need only connectionstring instead of connection object (createable)
        private static bool IsOleProviderAvailable(string connection)
        {
            // Availability means the provider named by the Provider key appears, compared whole
            // and ignoring case, in the SOURCES_NAME column of the OLE DB providers registered on
            // this machine. Without a Provider key the name stays empty and matches only a row
            // whose SOURCES_NAME is empty.
            bool myRetVal = false;
            string m_prov = "";


            DbConnectionStringBuilder m_conbuilder = GetConnectionStringBuilder(connection);


            if (m_conbuilder.ContainsKey("provider"))
            {
                m_prov = m_conbuilder["provider"].ToString();
            }

            System.Data.OleDb.OleDbEnumerator oledbEnumerator = new System.Data.OleDb.OleDbEnumerator();


            // Returns at the first match; the list covers installed providers, so a true result
            // says nothing about whether the data source itself can be reached.
            foreach (DataRow row in oledbEnumerator.GetElements().Rows)
            {
                if (row["SOURCES_NAME"].ToString().ToLower() == m_prov.ToLower())
                {
                    return true;
                }
            }

            return myRetVal;
        }

        private static bool IsMySQLProviderAvailable(string connection)
        {
            bool myRetVal = false;
            // The name looked for is fixed at MySQL; parsing the string below still throws
            // ArgumentException for malformed input.
            string m_prov = "MySQL";

            DbConnectionStringBuilder m_conbuilder = GetConnectionStringBuilder(connection);


            MySqlClientFactory dbfac = new MySqlClientFactory();


            // When the factory offers an enumerator, a data source named MySQL in any case must be
            // listed, and a miss returns false without the fallback; only a factory without an
            // enumerator falls back to the registered-factories list.
            if (dbfac.CanCreateDataSourceEnumerator)
            {
                DbDataSourceEnumerator m_dbdata = dbfac.CreateDataSourceEnumerator();

                foreach (DataRow row in m_dbdata.GetDataSources().Rows)
                {
                    if (row["SOURCES_NAME"].ToString().ToLower() == m_prov.ToLower())
                    {
                        return true;
                    }
                }
            }
            else
            {
                myRetVal = IsDBProviderAvailable(m_prov);
            }

            return myRetVal;
        }

        private static bool IsOracleProviderAvailable(string connection)
        {
            bool myRetVal = false;
            // Same two-way check as for MySQL, except that the enumerator branch compares against
            // the Provider key of the connection string and the fallback searches the registered
            // factory names for OracleClient.
            string m_prov = "";


            DbConnectionStringBuilder m_conbuilder = GetConnectionStringBuilder(connection);


            if (m_conbuilder.ContainsKey("provider"))
            {
                m_prov = m_conbuilder["provider"].ToString();
            }




            System.Data.OracleClient.OracleClientFactory dbfac = System.Data.OracleClient.OracleClientFactory.Instance;


            if (dbfac.CanCreateDataSourceEnumerator)
            {
                DbDataSourceEnumerator dbdat = dbfac.CreateDataSourceEnumerator();

                foreach (DataRow row in dbdat.GetDataSources().Rows)
                {
                    if (row["SOURCES_NAME"].ToString().ToLower() == m_prov.ToLower())
                    {
                        return true;
                    }
                }
            }
            else
            {
                myRetVal = IsDBProviderAvailable("OracleClient");
            }
            return myRetVal;
        }

        private static bool IsSQLProviderAvailable(string connection)
        {
            bool myRetVal = false;
            // SqlClient availability is judged by the server: the Data Source key, or Server when
            // Data Source is absent, must contain one of the server names the SqlClient enumerator
            // reports.
            string m_prov = "";


            DbConnectionStringBuilder m_conbuilder = GetConnectionStringBuilder(connection);


            if (m_conbuilder.ContainsKey("data source"))
            {
                m_prov = m_conbuilder["data source"].ToString();
            }
            else if (m_conbuilder.ContainsKey("server"))
            {
                m_prov = m_conbuilder["server"].ToString();
            }

            System.Data.SqlClient.SqlClientFactory dbfac = System.Data.SqlClient.SqlClientFactory.Instance;


            if (dbfac.CanCreateDataSourceEnumerator)
            {
                DbDataSourceEnumerator dbdat = dbfac.CreateDataSourceEnumerator();

                foreach (DataRow row in dbdat.GetDataSources().Rows)
                {
                    // Containment, not equality, so a named instance still matches its host:
                    // "db01\SQLEXPRESS" contains "db01" and counts as available. Without an
                    // enumerator, or with no match, the result is false; there is no fallback
                    // here.
                    if (m_prov.ToLower().Contains(row["ServerName"].ToString().ToLower()))
                    {
                        return true;
                    }
                }
            }
            return myRetVal;
        }

        /// <summary>
        /// Searches the ADO.NET provider factories registered on the machine; a row counts when its
        /// Name contains the text, compared with case, so "MySQL" does not match a name spelled
        /// "MySql".
        /// </summary>
        private static bool IsDBProviderAvailable(string providername)
        {
            bool m_retval = false;

            DataTable myFullTable = System.Data.Common.DbProviderFactories.GetFactoryClasses();

            foreach (DataRow row in myFullTable.Rows)
            {
                if (row["Name"].ToString().Contains(providername))
                {
                    return true;
                }
            }

            return m_retval;
        }

        private static bool IsOdbcProviderAvailable(string connection)
        {
            bool myRetVal = false;
            // A Driver key takes priority over Provider. The name is then compared with the ODBC
            // enumerator, or, when the factory has none, with the driver list from ODBCManager.
            string m_prov = "";


            DbConnectionStringBuilder m_conbuilder = GetConnectionStringBuilder(connection);


            if (m_conbuilder.ContainsKey("provider"))
            {
                m_prov = m_conbuilder["provider"].ToString();
            }

            if (m_conbuilder.ContainsKey("driver"))
            {
                // Braces are stripped and the upper-case words ANSI and UNICODE removed before
                // trimming: "{Foo ANSI}" becomes "Foo". Lower-case variants stay, since Replace
                // compares with case.
                m_prov = m_conbuilder["driver"].ToString().Replace("{", "").Replace("}", "");
                m_prov = m_prov.Replace("ANSI", "").Replace("UNICODE", "").Trim();
            }

            System.Data.Odbc.OdbcFactory dbfac = System.Data.Odbc.OdbcFactory.Instance;


            if (dbfac.CanCreateDataSourceEnumerator)
            {
                DbDataSourceEnumerator dbdat = dbfac.CreateDataSourceEnumerator();

                foreach (DataRow row in dbdat.GetDataSources().Rows)
                {
                    // The enumerator branch needs an exact name match ignoring case; a miss
                    // returns false without consulting the driver list.
                    if (row["SOURCES_NAME"].ToString().ToLower() == m_prov.ToLower())
                    {
                        return true;
                    }
                }
            }
            else
            {
                ZallaFen.ODBCManager.ODBCDriver[] m_drivers = ZallaFen.ODBCManager.ODBCManager.GetODBCDrivers();
                if (m_drivers != null)
                {
                    foreach (ZallaFen.ODBCManager.ODBCDriver driver in m_drivers)
                    {
                        // Here a partial match is enough: the name only has to occur within an
                        // installed driver's name, ignoring case. An empty name occurs in every
                        // name, so any installed driver then satisfies it.
                        if (driver.GetODBCDriverName().ToLower().Contains(m_prov.ToLower()))
                        {
                            return true;
                        }
                    }
                }
            }

            return myRetVal;
        }


        /// <summary>
        /// Turns a catalog default expression into bare text for a DataColumn default: escaped
        /// quote pairs go first, then a leading '=', then all double quotes, parentheses and single
        /// quotes. Example: "('it''s')" becomes "('its')" after the first step and "its" at the
        /// end; "((5))" becomes "5".
        /// </summary>
        private static string StripValue(object value)
        {
            string strValue = DataHandler.CString(value).Replace("''", "");

            if (strValue.StartsWith("="))
            {
                strValue = strValue.TrimStart('=');
            }
            strValue = strValue.Replace("\"", "").Replace("(", "").Replace(")", "").Replace("'", "");




            return strValue;
        }

        /// <summary>
        /// Prepares text for a single-quoted SQL literal: each ' is doubled, and on MySQL
        /// connections each backslash is doubled first as well, so O'Brien becomes O''Brien. Null
        /// gives an empty string, so the query then compares against ''.
        /// </summary>
        private static string QuoteLiteral(IDbConnection connection, string value)
        {
            if (value == null)
            {
                return "";
            }
            if (GetDatabaseFromConnection(connection) == DataHandler.SupportedDatabases.MySQL)
            {
                value = value.Replace("\\", "\\\\");
            }
            return value.Replace("'", "''");
        }

        // Parameterabfrage Functions, Transactionable

        public static DataTable GetInParameters(IDbConnection connection, string FunctionOrProcedure, IDbTransaction transaction)
        {
            // Lists the IN parameters of a routine, with name and data type, from
            // information_schema.parameters; only the SQL Server kinds and MySQL are handled, and
            // any other database throws.
            DataTable myRetVal = new DataTable(FunctionOrProcedure);
            // specific_name must match exactly; MySQL gets the current database added as schema
            // filter below, while SQL Server matches the name in every schema.
            string strSQL = "select parameter_name, data_type from information_schema.parameters where specific_name='"
                + QuoteLiteral(connection, FunctionOrProcedure) + "' AND parameter_mode='IN'";

            try
            {
                switch (GetDatabaseFromConnection(connection))
                {

                    case DataHandler.SupportedDatabases.SQLServer:
                    case DataHandler.SupportedDatabases.SQLNativeServer:
                        using (DataSet set = new DataSet(FunctionOrProcedure))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            // Copy detaches the result from the DataSet the using block disposes;
                            // the returned table carries the name Fill gave it, not
                            // FunctionOrProcedure.
                            myRetVal = set.Tables[0].Copy();
                        }
                        break;
                    case DataHandler.SupportedDatabases.MySQL:
                        // connection.Database is the schema MySQL searches, so the connection must
                        // point at the database that owns the routine.
                        strSQL += " AND specific_schema='" + QuoteLiteral(connection, connection.Database) + "'";
                        using (DataSet set = new DataSet(FunctionOrProcedure))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            myRetVal = set.Tables[0].Copy();
                        }
                        break;
                    default:
                        throw new Exception("Diese Funktion kann nur für MSSQL und MySQL Datenbanken ausgeführt werden !");
                }
                return myRetVal;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// Returns routine names as plain strings. SQL Server lists only functions whose DATA_TYPE
        /// is TABLE; MySQL lists every function in the connection's current database, with no
        /// filter on the return type.
        /// </summary>
        public static List<string> GetTableFunctions(IDbConnection connection, IDbTransaction transaction)
        {
            List<string> myRetVal = new List<string>();

            string strSQL = "";

            try
            {
                switch (GetDatabaseFromConnection(connection))
                {

                    case DataHandler.SupportedDatabases.SQLServer:
                    case DataHandler.SupportedDatabases.SQLNativeServer:

                        strSQL = "select SPECIFIC_NAME from information_schema.routines where routine_type='function' AND DATA_TYPE = 'TABLE'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            for (int i = 0; i < set.Tables[0].Rows.Count; i++)
                            {
                                myRetVal.Add(set.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        break;
                    case DataHandler.SupportedDatabases.MySQL:
                        strSQL = "select SPECIFIC_NAME from information_schema.routines where routine_type='function' AND routine_schema='" + QuoteLiteral(connection, connection.Database) + "'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            for (int i = 0; i < set.Tables[0].Rows.Count; i++)
                            {
                                myRetVal.Add(set.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        break;
                    default:
                        throw new Exception("Diese Funktion kann nur für MSSQL und MySQL Datenbanken ausgeführt werden !");
                }
                return myRetVal;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Returns stored procedure names; MySQL is limited to the current database, while SQL
        /// Server lists every procedure the information_schema view returns.
        /// </summary>
        public static List<string> GetTableProcedures(IDbConnection connection, IDbTransaction transaction)
        {
            List<string> myRetVal = new List<string>();

            string strSQL = "";

            try
            {
                switch (GetDatabaseFromConnection(connection))
                {

                    case DataHandler.SupportedDatabases.MySQL:
                        strSQL = "select SPECIFIC_NAME from information_schema.routines where routine_type='PROCEDURE' AND routine_schema='" + QuoteLiteral(connection, connection.Database) + "'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            for (int i = 0; i < set.Tables[0].Rows.Count; i++)
                            {
                                myRetVal.Add(set.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        break;

                    case DataHandler.SupportedDatabases.SQLServer:
                    case DataHandler.SupportedDatabases.SQLNativeServer:
                        strSQL = "select SPECIFIC_NAME from information_schema.routines where routine_type='PROCEDURE'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            for (int i = 0; i < set.Tables[0].Rows.Count; i++)
                            {
                                myRetVal.Add(set.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        break;
                    default:
                        throw new Exception("Diese Funktion kann nur für MSSQL und MySQL Datenbanken ausgeführt werden !");
                }
                return myRetVal;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the names of foreign-key constraints the table itself holds, the keys by which
        /// it references others. MySQL also filters by the current database, SQL Server by table
        /// name only, and Access reads the OLE DB schema rowset instead of running SQL.
        /// </summary>
        public static List<string> GetTableForeignKeys(IDbConnection connection, IDbTransaction transaction, string Tablename)
        {
            List<string> myRetVal = new List<string>();

            string strSQL = "";

            try
            {
                DataHandler.SupportedDatabases myDB = GetDatabaseFromConnection(connection);

                switch (myDB)
                {

                    case DataHandler.SupportedDatabases.MySQL:
                        strSQL = "select CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where CONSTRAINT_TYPE='FOREIGN KEY' AND TABLE_NAME ='"
                            + QuoteLiteral(connection, Tablename) + "' AND CONSTRAINT_SCHEMA='" + QuoteLiteral(connection, connection.Database) + "'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            for (int i = 0; i < set.Tables[0].Rows.Count; i++)
                            {
                                myRetVal.Add(set.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        break;

                    case DataHandler.SupportedDatabases.SQLServer:
                    case DataHandler.SupportedDatabases.SQLNativeServer:
                        strSQL = "select CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where CONSTRAINT_TYPE='FOREIGN KEY' AND TABLE_NAME ='"
                            + QuoteLiteral(connection, Tablename) + "'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            for (int i = 0; i < set.Tables[0].Rows.Count; i++)
                            {
                                myRetVal.Add(set.Tables[0].Rows[i][0].ToString());
                            }
                        }
                        break;

                    case DataHandler.SupportedDatabases.MSAccess:
                        System.Data.OleDb.OleDbConnection con = (System.Data.OleDb.OleDbConnection)connection;
                        // The sixth restriction slot is the foreign-key table name, so only keys
                        // declared on this table come back; the cast requires an OleDbConnection.
                        DataTable tmpFKs = con.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Foreign_Keys, new object[] { null, null, null, null, null, Tablename });
                        for (int n = 0; n < tmpFKs.Rows.Count; n++)
                        {
                            myRetVal.Add(tmpFKs.Rows[n][16].ToString());
                        }
                        break;

                    default:
                        // Oracle and every other kind end here with an exception, which the catch
                        // passes on to the caller.
                        throw new Exception("Diese Funktion kann nur für MSSQL, MySQL und Access Datenbanken ausgeführt werden !");
                }
                return myRetVal;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>
        /// Returns rows of TABLE_NAME, INDEX_NAME and COLUMN_NAME, one per indexed column, so an
        /// index over two columns yields two rows sharing one INDEX_NAME.
        /// </summary>
        public static DataTable GetTableIndexes(IDbConnection connection, IDbTransaction transaction, string Tablename)
        {
            DataTable myRetVal = new DataTable();

            string strSQL = "";

            try
            {
                DataHandler.SupportedDatabases myDB = GetDatabaseFromConnection(connection);

                switch (myDB)
                {

                    case DataHandler.SupportedDatabases.MySQL:
                        // MySQL's STATISTICS view lists every index of the table, the primary key
                        // among them, limited to the current database.
                        strSQL = "SELECT TABLE_NAME, INDEX_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.STATISTICS WHERE TABLE_NAME = '"
                            + QuoteLiteral(connection, Tablename) + "' AND TABLE_SCHEMA = '" + QuoteLiteral(connection, connection.Database) + "'";
                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            myRetVal = set.Tables[0].Copy();
                        }
                        break;

                    case DataHandler.SupportedDatabases.SQLServer:
                    case DataHandler.SupportedDatabases.SQLNativeServer:

                        // SQL Server keeps only plain indexes, leaving out primary keys, unique
                        // indexes, unique constraints and system-shipped tables; ordering puts
                        // each index's key columns in key order, with included columns after them.
                        strSQL = "SELECT TABLE_NAME = t.name, INDEX_NAME = ind.name, COLUMN_NAME = col.name "
                        + "FROM sys.indexes ind "
                        + "INNER JOIN sys.index_columns ic ON  ind.object_id = ic.object_id and ind.index_id = ic.index_id "
                        + "INNER JOIN sys.columns col ON ic.object_id = col.object_id and ic.column_id = col.column_id "
                        + "INNER JOIN sys.tables t ON ind.object_id = t.object_id "
                        + "WHERE ind.is_primary_key = 0 AND ind.is_unique = 0 AND ind.is_unique_constraint = 0 AND t.is_ms_shipped = 0 AND t.name = '" + QuoteLiteral(connection, Tablename) + "' "
                        + "ORDER BY t.name, ind.name, ind.index_id, ic.is_included_column, ic.key_ordinal";

                        using (DataSet set = new DataSet("tmpSet"))
                        {
                            IDataAdapter adapt = GetAdapter(connection, transaction, strSQL);
                            adapt.Fill(set);
                            myRetVal = set.Tables[0].Copy();
                        }
                        break;
                    case DataHandler.SupportedDatabases.MSAccess:
                        System.Data.OleDb.OleDbConnection con = (System.Data.OleDb.OleDbConnection)connection;
                        // Access fetches all indexes without restriction, builds result columns to
                        // match the other branches, then filters in memory with DataTable.Select,
                        // whose filter syntax also escapes ' by doubling, as QuoteLiteral does for
                        // non-MySQL connections.
                        DataTable tmpFKs = con.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Indexes, new object[] {null, null, null});

                        myRetVal.Columns.Add("TABLE_NAME", typeof(string));
                        myRetVal.Columns.Add("INDEX_NAME", typeof(string));
                        myRetVal.Columns.Add("COLUMN_NAME", typeof(string));

                        DataRow[] FilterRows = tmpFKs.Select("TABLE_NAME='" + QuoteLiteral(connection, Tablename) + "'");

                        foreach (DataRow row in FilterRows)
                        {
                            myRetVal.Rows.Add(new object[] { row["TABLE_NAME"], row["INDEX_NAME"], row["COLUMN_NAME"] });    
                        }
                        break;

                    default:
                        throw new Exception("Diese Funktion kann nur für MSSQL, MySQL und Access Datenbanken ausgeführt werden !");
                }
                return myRetVal;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Overload without a transaction, so catalog defaults are read whenever
        /// assignDefaultValues is true.
        /// </summary>
        public static DataTable GetSchema(IDbConnection connection, string Tablename, bool assignDefaultValues)
        {
            return GetSchema(connection, Tablename, null, assignDefaultValues);
        }

        /// <summary>
        /// Builds an empty DataTable shaped like the table: FillSchema supplies columns, types and
        /// keys, and column defaults are then filled so new rows start with usable values.
        /// Tablename goes into the SQL text as given, so it must already be a valid table reference
        /// for the provider.
        /// </summary>
        public static DataTable GetSchema(IDbConnection connection, string Tablename, IDbTransaction transaction, bool assignDefaultValues)
        {
            IDbCommand com = null;
            try
            {
                // The condition is always false, so the server returns column metadata without any
                // rows.
                string strSQL = "SELECT * FROM " + Tablename + " WHERE 1=2";

                DataSet set = new DataSet(Tablename);

                DataTable retSchema = new DataTable(Tablename);

                DataTable mySchema = null;

                com = connection.CreateCommand();
                // A null transaction is allowed; a given one is attached to the command, which
                // SqlClient requires while the connection has a pending transaction.
                com.Transaction = transaction;
                com.CommandText = strSQL;

                DBConnectionType conType = GetConnectionType(connection);

                // ConnectionTypeNone or an unknown type matches no case and leaves retSchema an
                // empty table named after Tablename, which the default pass below then leaves as
                // it is.
                switch (conType)
                {
                    case DBConnectionType.ConnectionTypeOLEDB:
                        using (System.Data.OleDb.OleDbDataAdapter OleDbAdapt = new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)com))
                        {
                            OleDbAdapt.FillSchema(set, SchemaType.Source, Tablename);
                        }
                        retSchema = set.Tables[0];
                        break;
                    case DBConnectionType.ConnectionTypeODBC:
                        using (System.Data.Odbc.OdbcDataAdapter OdbcAdapt = new System.Data.Odbc.OdbcDataAdapter((System.Data.Odbc.OdbcCommand)com))
                        {
                            OdbcAdapt.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                            OdbcAdapt.FillSchema(set, SchemaType.Source, Tablename);
                        }
                        retSchema = set.Tables[0];
                        break;
                    case DBConnectionType.ConnectionTypeSQLNative:
                        using (System.Data.SqlClient.SqlDataAdapter SQLAdapt = new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)com))
                        {
                            SQLAdapt.FillSchema(set, SchemaType.Source, Tablename);
                        }
                        retSchema = set.Tables[0];
                        break;
                    case DBConnectionType.ConnectionTypeMySQL:
                        using (MySqlDataAdapter MySQLAdapt = new MySqlDataAdapter((MySqlCommand)com))
                        {
                            // ODBC and MySQL also set MissingSchemaAction.AddWithKey, and MySQL
                            // passes SchemaType.Mapped, which applies the adapter's table
                            // mappings; this adapter defines none.
                            MySQLAdapt.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                            MySQLAdapt.FillSchema(set, SchemaType.Mapped, Tablename);
                        }
                        retSchema = set.Tables[0];
                        break;
                    case DBConnectionType.ConnectionTypeOracle:
                        using (OracleDataAdapter OracleAdapt = new OracleDataAdapter((OracleCommand)com))
                        {
                            OracleAdapt.FillSchema(set, SchemaType.Source, Tablename);
                        }
                        retSchema = set.Tables[0];
                        break;

                }

                //Schema ergänzen
                if (assignDefaultValues && transaction == null)
                {
                    // Catalog defaults are read only when asked for and no transaction is active;
                    // otherwise mySchema stays null and the else branch just zeroes numeric
                    // defaults.
                    mySchema = GetTableSchema(connection, Tablename);
                }



                if (mySchema != null)
                {
                    for (int i = 0; i < mySchema.Rows.Count; i++)
                    {
                        string columnName = DataHandler.CString(mySchema.Rows[i]["COLUMN_NAME"]);
                        // Looking up a column by an unknown name returns null instead of throwing,
                        // which the check below relies on.
                        DataColumn currColumn = retSchema.Columns[columnName];
                        if (currColumn == null)
                        {
                            // a column of another table that the look-up returns too (same name elsewhere, or matching its pattern)
                            continue;
                        }
                        // Numeric and Boolean columns take the catalog default as a number: a
                        // default text "((5))" strips to "5" and gives 5.0, and whenever CDouble
                        // yields 0 the column gets the integer 0.
                        if (DataHandler.IsNumericType(currColumn.DataType) || currColumn.DataType == typeof(Boolean))
                        {
                            // Auto-increment columns are skipped; their values come from
                            // AutoIncrementSeed and AutoIncrementStep instead.
                            if (currColumn.AutoIncrement == false)
                            {
                                object colDefault = StripValue(mySchema.Rows[i]["COLUMN_DEFAULT"]);
                                if (DataHandler.CDouble(colDefault) != 0)
                                {
                                    currColumn.DefaultValue = DataHandler.CDouble(colDefault);
                                }
                                else
                                {
                                    currColumn.DefaultValue = 0;
                                }
                            }
                        }
                        else if (currColumn.DataType == typeof(string))
                        {
                            // Unique string columns get no default, since one shared default would
                            // repeat in every new row; the others take the stripped catalog text.
                            if (currColumn.Unique == false)
                            {
                                currColumn.DefaultValue = StripValue(mySchema.Rows[i]["COLUMN_DEFAULT"]);
                                // For MySQL, a column whose MaxLength is known, not -1, takes
                                // CHARACTER_MAXIMUM_LENGTH from the catalog in place of the value
                                // FillSchema set.
                                if (conType == DBConnectionType.ConnectionTypeMySQL && currColumn.MaxLength != -1)
                                {
                                    currColumn.MaxLength = DataHandler.CInt(mySchema.Rows[i]["CHARACTER_MAXIMUM_LENGTH"]);
                                }
                            }
                        }

                    }
                }
                else
                {
                    //Default auf 0 setzen
                    foreach (DataColumn currColumn in retSchema.Columns)
                    {
                        // Without catalog data every numeric and Boolean column that is not
                        // auto-increment defaults to 0, so new rows start with 0 instead of
                        // DBNull.
                        if (DataHandler.IsNumericType(currColumn.DataType) || currColumn.DataType == typeof(Boolean))
                        {
                            if (currColumn.AutoIncrement == false)
                            {
                                currColumn.DefaultValue = 0;
                            }
                        }
                    }
                }

                return retSchema;

            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                if (com != null)
                {
                    com.Dispose();
                }
            }

        }

        public static DataTable GetTableSchema(IDbConnection connection, string Tablename)
        {
            // Gets Schema Information for a given table
            DBConnectionType conType = GetConnectionType(connection);

            // Null for an unrecognised connection type, which GetSchema treats as no catalog data.
            DataTable myRetVal = null;
            // Only the third restriction slot is filled, with the table name; null slots mean no
            // filter, so a table of the same name elsewhere contributes its columns too.
            string[] currArray = new string[4];
            currArray[2] = Tablename;


            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    myRetVal = ((System.Data.OleDb.OleDbConnection)connection).GetSchema("Columns", currArray);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    myRetVal = ((System.Data.Odbc.OdbcConnection)connection).GetSchema("Columns", currArray);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    myRetVal = ((System.Data.SqlClient.SqlConnection)connection).GetSchema("Columns", currArray);
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    myRetVal = ((MySqlConnection)connection).GetSchema("Columns", currArray);
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    myRetVal = ((OracleConnection)connection).GetSchema("Columns", currArray);
                    break;
                default:
                    break;
            }
            return myRetVal;
        }

        /// <summary>
        /// Returns the provider's table list as delivered, so its column names differ by provider;
        /// an unrecognised connection type gives null.
        /// </summary>
        public static DataTable GetAllTables(IDbConnection connection)
        {
            DBConnectionType conType = GetConnectionType(connection);

            DataTable myRetVal = null;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    // Four null restrictions ask OLE DB for every entry of the tables rowset,
                    // views and system tables included, unlike GetAllViews below.
                    myRetVal = ((System.Data.OleDb.OleDbConnection)connection).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[4]);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    myRetVal = ((System.Data.Odbc.OdbcConnection)connection).GetSchema(System.Data.Odbc.OdbcMetaDataCollectionNames.Tables);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    myRetVal = ((System.Data.SqlClient.SqlConnection)connection).GetSchema("Tables");
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    myRetVal = ((MySqlConnection)connection).GetSchema("Tables");
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    myRetVal = ((OracleConnection)connection).GetSchema("Tables");
                    break;
                default:
                    break;
            }
            return myRetVal;
        }

        public static DataTable GetAllViews(IDbConnection connection)
        {
            DBConnectionType conType = GetConnectionType(connection);

            DataTable myRetVal = null;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:

                    // The fourth restriction is TABLE_TYPE, so only entries of type VIEW come
                    // back.
                    myRetVal = ((System.Data.OleDb.OleDbConnection)connection).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] {null, null, null, "VIEW"});
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    myRetVal = ((System.Data.Odbc.OdbcConnection)connection).GetSchema(System.Data.Odbc.OdbcMetaDataCollectionNames.Views);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    myRetVal = ((System.Data.SqlClient.SqlConnection)connection).GetSchema("Views");
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    myRetVal = ((MySqlConnection)connection).GetSchema("Views");
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    myRetVal = ((OracleConnection)connection).GetSchema("Views");
                    break;
                default:
                    break;
            }
            return myRetVal;
        }


        public static IDbConnection GetConnection(string connection, DBConnectionType conType)
        {
            // Builds the connection without checking that the provider is installed.
            return GetConnection(connection, conType, false);
        }

        public static IDbConnection GetConnection(string connection, DBConnectionType conType, bool checkAvailable)
        {
            // Returns an unopened connection, or null when the type is ConnectionTypeNone or
            // unknown, or when checkAvailable is set and the provider check fails; callers must
            // test for null before opening.
            IDbConnection retCon = null;
            bool m_provav = false;


            if (checkAvailable)
            {
                // The checks enumerate installed providers or visible servers and can take far
                // longer than building the object, so they run only on request.
                m_provav = IsProviderAvailable(connection, conType);
            }
            else
            {
                m_provav = true;
            }

            if (m_provav)
            {
                switch (conType)
                {

                    case DBConnectionType.ConnectionTypeNone:
                        break;
                    case DBConnectionType.ConnectionTypeOLEDB:
                        retCon = GetOleDbConnection(connection);
                        break;
                    case DBConnectionType.ConnectionTypeODBC:
                        retCon = GetOdbcConnection(connection);
                        break;
                    case DBConnectionType.ConnectionTypeSQLNative:
                        retCon = GetMsSqlConnection(connection);
                        break;
                    case DBConnectionType.ConnectionTypeMySQL:
                        retCon = GetMySqlConnection(connection);
                        break;
                    case DBConnectionType.ConnectionTypeOracle:
                        retCon = GetOracleConnection(connection);
                        break;
                    default:
                        break;
                }
            }

            return retCon;
        }



        public static void SetAdapterTimeout(IDataAdapter adapter, int timeout)
        {
            // Infers the provider from the adapter's type name; an adapter of an unrecognised type
            // is left unchanged.
            SetAdapterTimeout(adapter, timeout, GetConnectionType(adapter));
        }

        public static void SetAdapterTimeout(IDataAdapter adapter, int timeout, DBConnectionType conType)
        {
            // Only SelectCommand receives the timeout, in seconds; insert, update and delete
            // commands keep theirs. conType must match the adapter's real type, or the cast throws
            // InvalidCastException.
            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    System.Data.OleDb.OleDbDataAdapter oldbadapt = (System.Data.OleDb.OleDbDataAdapter)adapter;
                    if (oldbadapt.SelectCommand != null)
                    {
                        oldbadapt.SelectCommand.CommandTimeout = timeout;
                    }
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    System.Data.Odbc.OdbcDataAdapter odbcadapt = (System.Data.Odbc.OdbcDataAdapter)adapter;
                    if (odbcadapt.SelectCommand != null)
                    {
                        odbcadapt.SelectCommand.CommandTimeout = timeout;
                    }
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    System.Data.SqlClient.SqlDataAdapter sqladapt = (System.Data.SqlClient.SqlDataAdapter)adapter;
                    if (sqladapt.SelectCommand != null)
                    {
                        sqladapt.SelectCommand.CommandTimeout = timeout;
                    }
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    MySql.Data.MySqlClient.MySqlDataAdapter mysqladapt = (MySql.Data.MySqlClient.MySqlDataAdapter)adapter;
                    if (mysqladapt.SelectCommand != null)
                    {
                        mysqladapt.SelectCommand.CommandTimeout = timeout;
                    }
                    break;

                case DBConnectionType.ConnectionTypeOracle:
                    System.Data.OracleClient.OracleDataAdapter oracleadapt = (System.Data.OracleClient.OracleDataAdapter)adapter;
                    if (oracleadapt.SelectCommand != null)
                    {
                        oracleadapt.SelectCommand.CommandTimeout = timeout;
                    }
                    break;
            }

        }


        public static IDataAdapter GetAdapter(IDbConnection connection, IDbTransaction transaction, string selectcommand)
        {
            // Public entry points: the provider comes from the runtime type of the connection, or
            // of the command's Connection, and goes to the private dispatchers above; an unknown
            // type gives null.
            return GetAdapter(connection, transaction, selectcommand, GetConnectionType(connection));
        }
        public static IDataAdapter GetAdapter(IDbConnection connection, string selectcommand)
        {
            return GetAdapter(connection, selectcommand, GetConnectionType(connection));
        }
        public static IDataAdapter GetAdapter(IDbCommand selectcommand)
        {
            // A command with no Connection yields ConnectionTypeNone and therefore a null adapter.
            return GetAdapter(selectcommand, GetConnectionType(selectcommand.Connection));
        }

        public static void AddParameter(IDbCommand command, string name, DbType type, object value)
        {
            // The parameter is created through the command, so it has the provider's own parameter
            // type. OLE DB and ODBC bind parameters by position, so there the order of
            // AddParameter calls must follow the placeholders in the SQL text.
            IDbDataParameter param = command.CreateParameter();

            param.ParameterName = name;
            param.DbType = type;
            param.Value = value;

            command.Parameters.Add(param);
        }

        public static string GetServerName(IDbConnection connection)
        {
            // Returns the connection's DataSource for server databases; Access connections and
            // unrecognised types give "". For OLE DB and ODBC the database kind comes from
            // GetDatabaseFromConnection, so a string without a recognised marker counts as Access
            // and also yields "".
            string mySource = "";
            DBConnectionType conType = GetConnectionType(connection);
            DataHandler.SupportedDatabases database = GetDatabaseFromConnection(connection);

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    // MSOLEDB + Oracle
                    if (database == DataHandler.SupportedDatabases.SQLServer || database == DataHandler.SupportedDatabases.MySQL ||
                        database == DataHandler.SupportedDatabases.Oracle || database == DataHandler.SupportedDatabases.PostgreSQL)
                    {
                        mySource = ((System.Data.OleDb.OleDbConnection)connection).DataSource;
                    }
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    // Sqlclient-odbc + OraOdbc + MySqlODBC
                    if (database == DataHandler.SupportedDatabases.SQLServer || database == DataHandler.SupportedDatabases.MySQL ||
                        database == DataHandler.SupportedDatabases.SQLNativeServer || database == DataHandler.SupportedDatabases.Oracle || database == DataHandler.SupportedDatabases.PostgreSQL)
                    {
                        mySource = ((OdbcConnection)connection).DataSource;
                    }
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    // sqlclient-native
                    mySource = ((SqlConnection)connection).DataSource;
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    // MySQLProvider
                    mySource = ((MySqlConnection)connection).DataSource;
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    // Oracleprovider
                    mySource = ((OracleConnection)connection).DataSource;
                    break;
            }
            return mySource;
        }
        public static string GetAccessPath(IDbConnection connection)
        {
            // Counterpart to GetServerName: DataSource is returned only for OLE DB or ODBC
            // connections classed as MSAccess, which includes strings without any recognised
            // marker; every other connection gives "".
            string mySource = "";
            DBConnectionType conType = GetConnectionType(connection);
            DataHandler.SupportedDatabases database = GetDatabaseFromConnection(connection);

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    if (database == DataHandler.SupportedDatabases.MSAccess)
                    {
                        mySource = ((System.Data.OleDb.OleDbConnection)connection).DataSource;
                    }
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    if (database == DataHandler.SupportedDatabases.MSAccess)
                    {
                        mySource = ((OdbcConnection)connection).DataSource;
                    }
                    break;
            }
            return mySource;
        }
        public static bool IsProviderAvailable(string connection, DBConnectionType conType)
        {
            // Routes to the per-provider checks; ConnectionTypeNone and unknown types count as
            // unavailable. A malformed connection string throws ArgumentException while being
            // parsed instead of returning false.
            bool isAvailable = false;

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeOLEDB:
                    isAvailable = IsOleProviderAvailable(connection);
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    isAvailable = IsOdbcProviderAvailable(connection);
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    isAvailable = IsSQLProviderAvailable(connection);
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    isAvailable = IsMySQLProviderAvailable(connection);
                    break;
                case DBConnectionType.ConnectionTypeOracle:
                    isAvailable = IsOracleProviderAvailable(connection);
                    break;
                case DBConnectionType.ConnectionTypeNone:
                    break;
                default:
                    break;
            }

            return isAvailable;
        }

        public static List<string> GetConnectionStringKeys(DBConnectionType conType, DataHandler.SupportedDatabases database)
        {
            // Lists, in order, the connection-string keys used for a provider and database pair,
            // which GetDefaultConnectionStringBuilder turns into placeholders. Pairs not listed
            // give null, so callers must handle a null list.
            List<string> myRetVal = new List<string>();

            switch (conType)
            {
                case DBConnectionType.ConnectionTypeNone:
                    myRetVal = null;
                    break;
                case DBConnectionType.ConnectionTypeOLEDB:
                    switch (database)
                    {

                        case DataHandler.SupportedDatabases.MSAccess:
                            myRetVal.Add("Provider");
                            myRetVal.Add("Data Source");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            myRetVal.Add("Persist Security Info");
                            break;
                        case DataHandler.SupportedDatabases.SQLServer:
                            myRetVal.Add("Provider");
                            myRetVal.Add("Data Source");
                            myRetVal.Add("Initial Catalog");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            break;
                        case DataHandler.SupportedDatabases.MySQL:
                            myRetVal.Add("Provider");
                            myRetVal.Add("Location");
                            myRetVal.Add("Data Source");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            break;
                        case DataHandler.SupportedDatabases.Oracle:
                            myRetVal.Add("Provider");
                            myRetVal.Add("Data Source");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            myRetVal.Add("OLEDB.NET");
                            break;
                        case DataHandler.SupportedDatabases.PostgreSQL:
                            myRetVal.Add("Provider");
                            myRetVal.Add("Location");
                            myRetVal.Add("Data Source");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            break;
                        default:
                            myRetVal = null;
                            break;
                    }
                    break;
                case DBConnectionType.ConnectionTypeODBC:
                    switch (database)
                    {
                        case DataHandler.SupportedDatabases.MSAccess:
                            myRetVal.Add("Driver");
                            myRetVal.Add("Dbq");
                            myRetVal.Add("Uid");
                            myRetVal.Add("Pwd");
                            break;
                        case DataHandler.SupportedDatabases.SQLServer:
                        case DataHandler.SupportedDatabases.SQLNativeServer:
                            myRetVal.Add("Driver");
                            myRetVal.Add("Server");
                            myRetVal.Add("Database");
                            myRetVal.Add("Uid");
                            myRetVal.Add("Pwd");
                            break;
                        case DataHandler.SupportedDatabases.MySQL:
                            myRetVal.Add("Driver");
                            myRetVal.Add("Server");
                            myRetVal.Add("Database");
                            myRetVal.Add("Port");
                            myRetVal.Add("Uid");
                            myRetVal.Add("Pwd");
                            myRetVal.Add("Option");
                            break;
                        case DataHandler.SupportedDatabases.Oracle:
                            myRetVal.Add("Driver");
                            myRetVal.Add("Server");
                            myRetVal.Add("Dbq");
                            myRetVal.Add("Uid");
                            myRetVal.Add("Pwd");
                            break;
                        case DataHandler.SupportedDatabases.PostgreSQL:
                            myRetVal.Add("Driver");
                            myRetVal.Add("Server");
                            myRetVal.Add("Port");
                            myRetVal.Add("Database");
                            myRetVal.Add("Uid");
                            myRetVal.Add("Pwd");
                            break;
                        default:
                            myRetVal = null;
                            break;
                    }
                    break;
                case DBConnectionType.ConnectionTypeSQLNative:
                    switch (database)
                    {
                        case DataHandler.SupportedDatabases.SQLServer:
                            myRetVal.Add("Data Source");
                            myRetVal.Add("Initial Catalog");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            break;
                        case DataHandler.SupportedDatabases.SQLNativeServer:
                            myRetVal.Add("Server");
                            myRetVal.Add("Database");
                            myRetVal.Add("User Id");
                            myRetVal.Add("Password");
                            myRetVal.Add("Trusted_Connection");
                            myRetVal.Add("Encrypt");
                            myRetVal.Add("MultipleActiveResultSets");
                            break;
                        default:
                            myRetVal = null;
                            break;
                    }
                    break;
                case DBConnectionType.ConnectionTypeMySQL:
                    if (database == DataHandler.SupportedDatabases.MySQL)
                    {
                        myRetVal.Add("Server");
                        myRetVal.Add("Port");
                        myRetVal.Add("Database");
                        myRetVal.Add("Uid");
                        myRetVal.Add("Pwd");
                    }
                    else
                    {
                        myRetVal = null;
                    }
                    break;
                // The Oracle provider ignores the database argument and always gets these four
                // keys.
                case DBConnectionType.ConnectionTypeOracle:
                    myRetVal.Add("Data Source");
                    myRetVal.Add("User Id");
                    myRetVal.Add("Password");
                    myRetVal.Add("Integrated Security");
                    break;
                default:
                    myRetVal = null;
                    break;
            }

            return myRetVal;
        }

        public static DbConnectionStringBuilder GetDefaultConnectionStringBuilder(DBConnectionType conType, DataHandler.SupportedDatabases database)
        {
            // Returns a builder whose keys each hold the placeholder #key#, or null when
            // GetConnectionStringKeys has no list; ODBC uses ODBC quoting rules, the others the
            // standard ones.
            DbConnectionStringBuilder myRetVal = null;

            List<string> m_keys = GetConnectionStringKeys(conType, database);

            if (m_keys != null)
            {
                if (conType == DBConnectionType.ConnectionTypeODBC)
                {
                    myRetVal = new DbConnectionStringBuilder(true);
                }
                else
                {
                    myRetVal = new DbConnectionStringBuilder(false);
                }


                foreach (string key in m_keys)
                {
                    // Example: key "Server" gets the value "#Server#", which GetConnectionString
                    // later replaces by plain text substitution.
                    myRetVal.Add(key, "#" + key + "#");
                }
                return myRetVal;
            }
            return null;
        }

        public static string GetDefaultConnectionString(DBConnectionType conType, DataHandler.SupportedDatabases database)
        {
            // Holds each key with its #key# placeholder, ready to edit by hand; empty when the
            // pair is unsupported.
            string myRetVal = "";
            DbConnectionStringBuilder myBuilder = GetDefaultConnectionStringBuilder(conType, database);
            if (myBuilder != null)
            {
                myRetVal = myBuilder.ConnectionString;
            }
            return myRetVal;
        }

        public static string GetConnectionString(DBConnectionType conType, DataHandler.SupportedDatabases database, string sDataSource,
            string sDataBase = "", string sUser = "", string sPassword = "", string sPort = "", string sDriverOrProvider = "")
        {

            // sDataSource fills Data Source and Server, sDataBase fills Initial Catalog, Database
            // and Dbq, sDriverOrProvider fills Driver and Provider. An unsupported pair gives a
            // null builder and the calls below then throw NullReferenceException, so only pairs
            // with a key list may be passed.
            DbConnectionStringBuilder con = GetDefaultConnectionStringBuilder(conType, database);

            // With database SQLServer and no user name, User Id and Password give way to
            // Integrated Security=SSPI. Remove changes nothing for an absent key, so under ODBC,
            // whose list holds Uid and Pwd, those stay and are filled with the empty user and
            // password.
            if (database == DataHandler.SupportedDatabases.SQLServer && string.IsNullOrEmpty(sUser) == true)
            {
                // SQLClient-ODBC with SSPI
                con.Remove("User Id");
                con.Remove("Password");
                con.Add("Integrated Security", "SSPI");
            }

            string connectionString = con.ConnectionString;

            // An argument left at "" still leaves its key with an empty value, such as "Port=",
            // because only placeholders that no Replace touched are removed afterwards.
            connectionString = connectionString.Replace("#Data Source#", sDataSource);
            connectionString = connectionString.Replace("#Server#", sDataSource);
            connectionString = connectionString.Replace("#Initial Catalog#", sDataBase);
            connectionString = connectionString.Replace("#Database#", sDataBase);
            connectionString = connectionString.Replace("#Dbq#", sDataBase);
            connectionString = connectionString.Replace("#Uid#", sUser);
            connectionString = connectionString.Replace("#User Id#", sUser);
            connectionString = connectionString.Replace("#Pwd#", sPassword);
            connectionString = connectionString.Replace("#Password#", sPassword);
            connectionString = connectionString.Replace("#Port#", sPort);
            connectionString = connectionString.Replace("#Driver#", sDriverOrProvider);
            connectionString = connectionString.Replace("#Provider#", sDriverOrProvider);
            // keys that no argument fills (Trusted_Connection, Encrypt, Option, Location, ...) are left out
            connectionString = System.Text.RegularExpressions.Regex.Replace(connectionString, "(^|;)([^;=]+)=\"?#\\2#\"?", "").TrimStart(';');

            // The cleanup cuts each pair still of the form key=#key#, quoted or not, together with
            // its leading ';'. A pair at the very start has no ';' before it, so the one after it
            // survives and TrimStart drops it: "Location=#Location#;Data Source=srv" becomes
            // ";Data Source=srv", then "Data Source=srv".
            return connectionString;
        }

        public static DataHandler.SupportedDatabases GetDatabaseFromString(string sDatabase)
        {
       
            // Maps free text to a SupportedDatabases value by testing whether it contains each
            // enum name, ignoring case; no match gives MSAccess, and a null argument throws
            // NullReferenceException.
            DataHandler.SupportedDatabases retVal = DataHandler.SupportedDatabases.MSAccess;
            string[] servers = Enum.GetNames(typeof(DataHandler.SupportedDatabases));


            foreach (string driver in servers)
            {
                // Every name is tested and a later match overwrites an earlier one, so the last
                // match in the order Enum.GetNames returns wins. Example: "mysql 8" gives MySQL.
                if (sDatabase.ToLower().Contains(driver.ToLower()))
                {
                    retVal = (DataHandler.SupportedDatabases)Enum.Parse(typeof(DataHandler.SupportedDatabases), driver, true);
                }
            }

            return retVal;
        }

        public static DataHandler.SupportedDatabases GetDatabaseFromConnection(IDbConnection con)
        {
            // Classifies by runtime type name and, for OLE DB and ODBC, by marker text in the
            // connection string; tests run in sequence and a later match overrides an earlier one.
            // Null, unknown types and strings without a marker all yield MSAccess.
            DataHandler.SupportedDatabases connectiondb = DataHandler.SupportedDatabases.MSAccess;

            if (con != null)
            {
                switch (con.GetType().Name)
                {
                    case "OleDbConnection":
                        System.Data.OleDb.OleDbConnection oconn = (System.Data.OleDb.OleDbConnection)con;

                        // Markers are searched anywhere in the string, not only in the Provider
                        // key, so a server or database name containing one also changes the
                        // result.
                        if (oconn.ConnectionString.ToUpper().IndexOf("SQLOLEDB") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLServer;
                        }
                        if (oconn.ConnectionString.ToUpper().IndexOf("SQLNCLI10") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLServer;
                        }
                        if (oconn.ConnectionString.ToLower().IndexOf("msdaora") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.Oracle;
                        }
                        if (oconn.ConnectionString.ToUpper().IndexOf("ORAOLEDB") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.Oracle;
                        }
                        if (oconn.ConnectionString.ToUpper().IndexOf("MYSQLPROV") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.MySQL;
                        }
                        break;

                    case "OdbcConnection":
                        OdbcConnection odconn = (OdbcConnection)con;

                        // MYSQL is tested last, so a string containing both ORACLE and MYSQL is
                        // classed as MySQL; DATABASE.WINDOWS.NET yields SQLNativeServer unless
                        // ORACLE or MYSQL also occurs.
                        if (odconn.ConnectionString.ToUpper().IndexOf("SQL SERVER NATIVE CLIENT") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLServer;
                        }
                        if (odconn.ConnectionString.ToUpper().IndexOf("SQL NATIVE CLIENT") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLServer;

                        }
                        if (odconn.ConnectionString.ToUpper().IndexOf("DATABASE.WINDOWS.NET") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLNativeServer;
                        }
                        if (odconn.ConnectionString.ToUpper().IndexOf("ORACLE") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.Oracle;

                        }
                        if (odconn.ConnectionString.ToUpper().IndexOf("MYSQL") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.MySQL;

                        }
                        break;

                    case "SqlConnection":
                        System.Data.SqlClient.SqlConnection sqlconn = (System.Data.SqlClient.SqlConnection)con;
                        // SqlClient connections are SQLServer unless the string contains
                        // DATABASE.WINDOWS.NET, which marks SQLNativeServer and so switches the
                        // key list used by GetConnectionStringKeys.
                        if (sqlconn.ConnectionString.ToUpper().IndexOf("DATABASE.WINDOWS.NET") != -1)
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLNativeServer;
                        }
                        else
                        {
                            connectiondb = DataHandler.SupportedDatabases.SQLServer;
                        }
                        break;
                    case "MySqlConnection":
                        connectiondb = DataHandler.SupportedDatabases.MySQL;
                        break;

                    case "OracleConnection":
                        connectiondb = DataHandler.SupportedDatabases.Oracle;
                        break;

                    default:
                        // MsAccess
                        break;
                }
            }

            return connectiondb;
        }



        public static DBConnectionType GetConnectionType(IDbConnection con)
        {
            // Matches the simple type name without checking the namespace; null or any other type
            // gives ConnectionTypeNone, which most dispatchers here answer with null.
            DBConnectionType retVal = DBConnectionType.ConnectionTypeNone;

            if (con != null)
            {
                switch (con.GetType().Name)
                {
                    case "OleDbConnection":
                        retVal = DBConnectionType.ConnectionTypeOLEDB;
                        break;
                    case "OdbcConnection":
                        retVal = DBConnectionType.ConnectionTypeODBC;
                        break;
                    case "SqlConnection":
                        retVal = DBConnectionType.ConnectionTypeSQLNative;
                        break;
                    case "MySqlConnection":
                        retVal = DBConnectionType.ConnectionTypeMySQL;
                        break;

                    case "OracleConnection":
                        retVal = DBConnectionType.ConnectionTypeOracle;
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }
        public static DBConnectionType GetConnectionType(IDataAdapter adapter)
        {
            // Same mapping for adapter types, used by SetAdapterTimeout.
            DBConnectionType retVal = DBConnectionType.ConnectionTypeNone;

            if (adapter != null)
            {
                switch (adapter.GetType().Name)
                {
                    case "OleDbDataAdapter":
                        retVal = DBConnectionType.ConnectionTypeOLEDB;
                        break;
                    case "OdbcDataAdapter":
                        retVal = DBConnectionType.ConnectionTypeODBC;
                        break;
                    case "SqlDataAdapter":
                        retVal = DBConnectionType.ConnectionTypeSQLNative;
                        break;
                    case "MySqlDataAdapter":
                        retVal = DBConnectionType.ConnectionTypeMySQL;
                        break;

                    case "OracleDataAdapter":
                        retVal = DBConnectionType.ConnectionTypeOracle;
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }


        public static string GetUserName(IDbConnection con)
        {
            // Looks for "USER ID=" first, then "UID=", both case-insensitively through an
            // upper-cased copy, but cuts the value from the original string so its case survives.
            // Returns "" when neither key is present.
            string myRetVal = "";
            string connectionString = con.ConnectionString.ToUpper();
            int valueStart = 0;
            int valueEnd = 0;

            valueStart = connectionString.IndexOf("USER ID=");
            if (valueStart == -1)
            {
                if (connectionString.IndexOf("UID=") == -1)
                {
                    return myRetVal;
                }
                valueStart = connectionString.IndexOf("UID=") + 4;
                // The ';' search starts at the key itself, which holds no ';', so the first one
                // found ends the value. Example: "Server=x;User ID=bob;Password=p" finds USER ID=
                // at 9, the value starts at 17, and the ';' at 20 gives "bob".
                valueEnd = connectionString.IndexOf(";", valueStart - 4);
            }
            else
            {
                valueStart += 8;
                valueEnd = connectionString.IndexOf(";", valueStart - 8);
            }

            // A key that ends the string has no ';' after it, so the rest of the string is the
            // value.
            if (valueEnd == -1)
            {
                myRetVal = con.ConnectionString.Substring(valueStart);
            }
            else
            {
                myRetVal = con.ConnectionString.Substring(valueStart, valueEnd - valueStart);
            }

            return myRetVal;
        }
        public static string GetUserPassword(IDbConnection con)
        {
            // Same scheme for the password: PASSWORD= is preferred over PWD=, the value keeps its
            // original case and runs to the next ';' or the end, and with neither key the result
            // is "". Example: "Uid=a;Pwd=s3" gives "s3".
            string myRetVal = "";
            string connectionString = con.ConnectionString.ToUpper();
            int valueStart = 0;
            int valueEnd = 0;

            if (connectionString.IndexOf("PASSWORD=") > -1 || connectionString.IndexOf("PWD=") > -1)
            {
                valueStart = connectionString.IndexOf("PASSWORD=");
                if (valueStart == -1)
                {
                    valueStart = connectionString.IndexOf("PWD=") + 4;
                    valueEnd = connectionString.IndexOf(";", valueStart - 4);
                }
                else
                {
                    valueStart += 9;
                    valueEnd = connectionString.IndexOf(";", valueStart - 9);
                }

                if (valueEnd == -1)
                {
                    myRetVal = con.ConnectionString.Substring(valueStart);
                }
                else
                {
                    myRetVal = con.ConnectionString.Substring(valueStart, valueEnd - valueStart);
                }
            }

            return myRetVal;
        }

        public static string GetHostName(IDbConnection con)
        {
            // Reads only a SERVER= key, matched ignoring case; strings that name the host under
            // Data Source give "". The value ends at the next ';' or at the end, as in
            // GetUserName.
            string myRetVal = "";
            string connectionString = con.ConnectionString.ToUpper();
            int valueStart = 0;
            int valueEnd = 0;

            if (connectionString.IndexOf("SERVER=") > -1)
            {
                valueStart = connectionString.IndexOf("SERVER=") + 7;
                if (valueStart == -1)
                {
                    return myRetVal;
                }

                valueEnd = connectionString.IndexOf(";", valueStart - 7);

                if (valueEnd == -1)
                {
                    myRetVal = con.ConnectionString.Substring(valueStart);
                }
                else
                {
                    myRetVal = con.ConnectionString.Substring(valueStart, valueEnd - valueStart);
                }

            }
            return myRetVal;
        }

        public static void EnsureOpen(IDbConnection con)
        {

 
            // Opens only a Closed connection; an open one is left as it is, so calling this before
            // each use never reopens it, and a Broken connection is not reopened either.
            if (con.State == ConnectionState.Closed)
            {
                try
                {
                    con.Open();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } 

        }

     



        public static string GetDatabase(IDbConnection con)
        {
            // The provider's current database name; the MySQL queries in this class use the same
            // value as their schema filter.
            return con.Database;
        }

        public static string GetServerType(IDbConnection con)
        {
            // Asks the server for its version text with SELECT @@Version for every server kind,
            // while Access connections skip the query. The connection must already be open for
            // ExecuteScalar, and any exception from the query ends in an empty string.
            string myRetVal = "";
            try
            {
                DataHandler.SupportedDatabases tmpDatabase = GetDatabaseFromConnection(con);
                IDbCommand CurrCmd;

                switch (tmpDatabase)
                {
                    case DataHandler.SupportedDatabases.SQLServer:
                    case DataHandler.SupportedDatabases.MySQL:
                    case DataHandler.SupportedDatabases.Oracle:
                    case DataHandler.SupportedDatabases.PostgreSQL:
                    case DataHandler.SupportedDatabases.SQLNativeServer:
                        CurrCmd = con.CreateCommand();
                        CurrCmd.CommandText = "Select @@Version";
                        myRetVal = DataHandler.CString(CurrCmd.ExecuteScalar());
                        CurrCmd.Dispose();
                        break;
                }
            }

            catch (Exception)
            {
            }

            return myRetVal;
        }



        #region "Enum"

        /// <summary>
        /// Provider families the dispatchers handle; ConnectionTypeNone is the first value and so
        /// the enum's default, and it makes them return null.
        /// </summary>
        public enum DBConnectionType
        {
            ConnectionTypeNone,
            ConnectionTypeOLEDB,
            ConnectionTypeODBC,
            ConnectionTypeSQLNative,
            ConnectionTypeMySQL,
            ConnectionTypeOracle
        }

        /// <summary>
        /// Plain key/value pair whose two strings both start as empty text.
        /// </summary>
        public class ListItem
        {
            private string mlstKey = "";
            private string mlstValue = "";


            public ListItem()
            {
            }

            #region "Properties"

            public string Key
            {
                get
                {
                    return mlstKey;
                }
                set
                {
                    mlstKey = value;
                }
            }

            public string Value
            {
                get
                {
                    return mlstValue;
                }
                set
                {
                    mlstValue = value;
                }
            }
            #endregion
        }

        #endregion
    }
}
