/*
 * Runs VelviDor end to end without a user. DataAnalyzer writes a config file and starts the exe as
 * an outside tool would; the test captures that file from the started process, ends the process,
 * and then drives Program.Main itself with scripted answers to each dialog. The connection test
 * then checks the remembered connections file and queries through the remembered entry. The last
 * test removes the registry key that ExecuteAnalyzer stores, which does not disturb the others
 * because ExecuteAnalyzer writes the key again on every call.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZallaFen;

namespace VelviDor.Tests
{
    public class HeadlessTests
    {
        /// <summary>
        /// Calls DataAnalyzer as an outside tool does, and returns the config file that the started VelviDor.exe was
        /// handed. That process waits at its licence greeting; it is ended here, and the test starts the program itself.
        /// </summary>
        static string ExecuteAnalyzer(string password, bool keep)
        {
            // DataAnalyzer finds the exe through the path stored in the registry; without this
            // step it throws, as the last test shows.
            AppSettings.AppPath = App.Dir;
            AppSettings.RegistryPath = "VelviDor";
            new AppSettings().StoreApplicationPathInRegistry();
            DataAnalyzer.daExecuteAnalyzer(DataAnalyzer.daConnectionType.MySqlOrMariaDb, sServerName: Db.Host, sDataSource: Db.Name,
                sUsername: Db.User, sUserPassword: password, sSqlPort: Db.Port, sTableName: "umsatz_sued", bKeepConfigFile: keep);
            // Polls the process table every 100 ms, up to 200 times, which gives the started exe
            // about 20 seconds to appear.
            for (int i = 0; i < 200; i++)
            {
                foreach (string proc in Directory.GetDirectories("/proc").Where(d => char.IsDigit(Path.GetFileName(d)[0])))
                {
                    string[] cmdline;
                    // A process can end between listing and reading its command line, so such a
                    // process is skipped.
                    try { cmdline = File.ReadAllText(Path.Combine(proc, "cmdline")).Split('\0'); }
                    catch (IOException) { continue; }
                    string arg = cmdline.FirstOrDefault(a => a.StartsWith("ConfigFile="));
                    if (arg != null && cmdline.Any(a => a.EndsWith("VelviDor.exe")))
                    {
                        Process started = Process.GetProcessById(int.Parse(Path.GetFileName(proc)));
                        started.Kill();
                        started.WaitForExit();
                        return arg.Substring("ConfigFile=".Length);
                    }
                }
                Thread.Sleep(100);
            }
            throw new Exception("VelviDor.exe was not started");
        }

        [Fact]
        public void ConfigFileOpensThePivotAloneAndRemembersTheConnection()
        {
            Db.CreateSales("umsatz_sued");
            // Deleting the file first makes the entry written by this run the only one, which
            // Single below requires.
            File.Delete(App.Connections);
            string config = ExecuteAnalyzer(Db.Password, false);
            Assert.Contains("ConnectionType=MySqlOrMariaDb", File.ReadAllText(config));
            string title = null;
            DataTable data = null;
            Guid id = Guid.Empty;
            // The first answer dismisses the greeting, and the form handler runs while the pivot
            // is open, recording what the asserts after Ui.Run need.
            Ui.Run(() => Program.Main(new[] { "ConfigFile=" + config }),
                Ui.Message("VelviDor", DialogResult.OK),
                Ui.Form<frmPivotGrid>(f =>
                {
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), x => x is frmMain);
                    title = f.Text;
                    data = Ui.Field<DataTable>(f, "dtData");
                    id = f.ConnectionID;
                    f.Close();
                }));
            Assert.EndsWith(" - umsatz_sued", title);
            Assert.Equal(new[] { "Sued", "Sued" }, data.Rows.Cast<DataRow>().Select(r => r["region"]));
            Assert.False(File.Exists(config));

            // An entry reads type#table#parameters#id; 6 is the number of enuTypeMySQL, and the
            // parameter part alone is enough to rebuild a working connection.
            string[] entry = App.ReadConnections().Single().Split('#');
            Assert.Equal(new[] { "6", "umsatz_sued", id.ToString() }, new[] { entry[0], entry[1], entry[3] });
            DbConnections remembered = new DbConnections(new ParamString(entry[2]));
            Assert.Equal(2, remembered.Query(remembered.SQLQuery, ExceptionHandling.ExHandler.enuExHandling.HandleDialog).Rows.Count);
        }

        [Fact]
        public void BadConnectionEndsWithTheMessageAndKeepsAKeptConfig()
        {
            string config = ExecuteAnalyzer("wrong", true);
            Ui.Run(() => Program.Main(new[] { "ConfigFile=" + config }),
                Ui.Message("VelviDor", DialogResult.OK),
                Ui.Message("Db Kommunikation", DialogResult.OK),
                Ui.Message("VelviDor", DialogResult.OK, m => Assert.Equal("Fehler beim Erstellen der Verbindung!", m)));
            Assert.True(File.Exists(config));
            File.Delete(config);
        }

        [Fact]
        public void DataAnalyzerRefusesWhenVelviDorNeverStarted()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\VelviDor", false);
            Exception ex = Assert.Throws<Exception>(() => DataAnalyzer.daExecuteAnalyzer(DataAnalyzer.daConnectionType.MySqlOrMariaDb, sTableName: "t"));
            Assert.StartsWith("Der Pfad zum VelviDor wurde nicht gefunden !", ex.Message);
        }
    }
}
