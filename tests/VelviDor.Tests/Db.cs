/*
 * Supplies the shared MariaDB fixture for the tests: connection settings read once from
 * environment variables, a parameter set and an opened connection built through the program's own
 * DbConnections, and a sales table rebuilt from scratch on each call. Tests call CreateSales first
 * and then query through either the program classes or Open.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using ZallaFen;

namespace VelviDor.Tests
{
    /// <summary>The MariaDB that .ci/run starts; the settings come from the environment, defaulting to this machine.</summary>
    public static class Db
    {
        /// <summary>
        /// An unset variable falls back to the default, while a variable set to an empty string is
        /// used as it stands.
        /// </summary>
        static string Env(string name, string fallback) { return Environment.GetEnvironmentVariable(name) ?? fallback; }
        public static readonly string Host = Env("VELVIDOR_DB_HOST", "localhost");
        public static readonly string Port = Env("VELVIDOR_DB_PORT", "");
        public static readonly string Name = Env("VELVIDOR_DB_NAME", "velvidor_test");
        public static readonly string User = Env("VELVIDOR_DB_USER", "velvidor");
        public static readonly string Password = Env("VELVIDOR_DB_PASSWORD", "velvidor-pw");

        /// <summary>The parameters of a MySQL connection to the test database, as DbConnections reads them.</summary>
        public static ParamString Params(string table)
        {
            ParamString ps = new ParamString("");
            ps.SetValue("ConnectionType", (int)DbConnections.ConnectionType.enuTypeMySQL);
            ps.SetValue("ServerName", Host);
            ps.SetValue("DataSource", Name);
            ps.SetValue("UserName", User);
            ps.SetValue("UserPassword", Password);
            ps.SetValue("SQLPort", Port);
            ps.SetValue("TableName", table);
            return ps;
        }

        public static MySqlConnection Open()
        {
            // The connection string comes from DbConnections with no table name, so the tests
            // connect with the same string the program builds; the caller owns the opened
            // connection and disposes it.
            MySqlConnection con = new MySqlConnection(new DbConnections(Params("")).ConnectionString);
            con.Open();
            return con;
        }

        /// <summary>Creates the table umsatz (region, datum, betrag) with the given rows, and the named copy of it.</summary>
        public static void CreateSales(string copy = null)
        {
            using (MySqlConnection con = Open())
            {
                // posten is dropped before umsatz because LookUpsOnMariaDb gives it a foreign key
                // to umsatz, and the server refuses to drop a table that another table still
                // references.
                Execute(con, "DROP TABLE IF EXISTS posten");
                Execute(con, "DROP TABLE IF EXISTS umsatz");
                Execute(con, "CREATE TABLE umsatz (id INT AUTO_INCREMENT PRIMARY KEY, region VARCHAR(20), datum DATE, betrag DECIMAL(10,2))");
                object[][] rows =
                {
                    new object[] { "Nord", new DateTime(2023, 2, 10), 10m },
                    new object[] { "Nord", new DateTime(2023, 5, 3), 20m },
                    new object[] { "Sued", new DateTime(2023, 2, 20), 5m },
                    new object[] { "Sued", new DateTime(2024, 11, 1), 7.5m },
                    new object[] { "Nord", new DateTime(2024, 1, 15), 1m },
                };
                foreach (object[] row in rows)
                    Execute(con, "INSERT INTO umsatz (region, datum, betrag) VALUES (@r, @d, @b)", row);
                // The copy keeps only the Sued rows, so it holds two rows, with betrag 5 and 7.5.
                if (copy != null)
                {
                    Execute(con, "DROP TABLE IF EXISTS " + copy);
                    Execute(con, "CREATE TABLE " + copy + " AS SELECT * FROM umsatz WHERE region = @r", "Sued");
                }
            }
        }

        public static void Execute(MySqlConnection con, string sql, params object[] values)
        {
            using (MySqlCommand cmd = new MySqlCommand(sql, con))
            {
                // Values bind by position to @r, @d and @b, so a call passes at most three values,
                // in that order; the copy statement above reuses @r for its region.
                string[] names = { "@r", "@d", "@b" };
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue(names[i], values[i]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
