/*
 * Drives VelviDor's windows end to end: each test writes the files, registry keys or data it
 * needs, starts Program.Main or a form's ShowDialog, handles each window in the callbacks passed
 * beside it, and checks what the program wrote or showed. App fixes the program folder, sets the
 * static AppSettings paths and writes the ini and connections files the program reads, so its
 * setup must run before a form is built. The licence file and the HKCU key are deleted or
 * rewritten by several tests, so each test first writes the state it depends on. The pivot tests
 * compare the cross table as text rows joined with " | ".
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraPivotGrid;
using ExceptionHandling;
using Microsoft.Win32;
using Xunit;
using ZallaFen;

namespace VelviDor.Tests
{
    /// <summary>The program's files, in the folder of VelviDor.exe as Program.Main sets them.</summary>
    public static class App
    {
        /// <summary>
        /// Dir is the folder the AppSettings assembly was loaded from, so the licence, connections,
        /// ini and layout files all land next to the built program.
        /// </summary>
        public static readonly string Dir = Path.GetDirectoryName(typeof(AppSettings).Assembly.Location);
        public static readonly string Licence = Path.Combine(Dir, "VelviDor.lic");
        public static readonly string Connections = Path.Combine(Dir, "Connections.dat");

        /// <summary>Settings as the program makes them, with the ini lines given.</summary>
        public static AppSettings Settings(params string[] iniLines)
        {
            // These AppSettings members are static, so every call sets them again before
            // constructing settings, and any later AppSettings in the process sees the same
            // values.
            AppSettings.AppPath = Dir;
            AppSettings.ConnectionsPath = Connections;
            AppSettings.RegistryPath = "VelviDor";
            string ini = Path.Combine(Dir, "test.ini");
            // The header line comes first, then the given lines joined with CRLF;
            // Settings("ParamId=ShowAdvancedErrorMessages|Type=0|Val=True") writes two lines. The
            // same test.ini is overwritten on each call, so settings must be read before the next
            // call.
            File.WriteAllText(ini, string.Join("\r\n", new[] { "FileType=INI|FileVersion=2.00" }.Concat(iniLines)));
            AppSettings settings = new AppSettings();
            settings.IniFileHandler.Read(ini, IniFileHandler.enuExHandling.ExThrow);
            return settings;
        }

        public static void WriteConnections(params string[] lines)
        {
            // Each entry is encrypted on its own, giving one encrypted line per connection in the
            // order given.
            SDEncryption enc = new SDEncryption();
            File.WriteAllLines(Connections, lines.Select(enc.Encrypt));
        }

        public static string[] ReadConnections()
        {
            SDEncryption enc = new SDEncryption();
            // Blank lines are dropped before decryption, so a trailing empty line yields no entry.
            return File.ReadAllLines(Connections).Where(l => l != "").Select(enc.Decrypt).ToArray();
        }
    }

    public class StartTests
    {
        [Fact]
        public void FirstStartWritesDemoLicenceAndOpensMainWindow()
        {
            // Deleting the licence and the key (false: no error if the key is missing) gives the
            // state of a first start.
            File.Delete(App.Licence);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\VelviDor", false);
            // Captured inside the form callback and asserted once Main has returned.
            string title = null;
            Ui.Run(() => Program.Main(new string[0]),
                Ui.Message("VelviDor", DialogResult.OK, m => Assert.StartsWith("Willkommen in der DEMO", m)),
                Ui.Form<frmMain>(f =>
                {
                    title = f.Text;
                    Assert.Equal(new[] { "Verbindungen...", "Info...", "Beenden" }, f.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    // Index 2 is "Beenden", the third of the menu texts checked just above.
                    f.MainMenuStrip.Items[2].PerformClick();
                }));
            Assert.Equal("VelviDor *** DEMO ***", title);
            // The first start must have created the licence deleted at the top and written AppPath
            // and the assembly version under HKCU\Software\VelviDor.
            Assert.True(File.Exists(App.Licence));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\VelviDor"))
            {
                Assert.Equal(App.Dir, key.GetValue("AppPath"));
                Assert.Equal(typeof(AppSettings).Assembly.GetName().Version.ToString(), key.GetValue("Version").ToString());
            }
        }

        [Fact]
        public void ExpiredOrUnreadableLicenceRefusesTheStart()
        {
            SDEncryption enc = new SDEncryption();
            // Three lines: a header and two encrypted values, the last being yesterday in the
            // current culture's short date format, so the expected message reports an expired demo
            // period.
            File.WriteAllText(App.Licence, "*** DEMO ***\r\n" + enc.Encrypt("999999") + "\r\n" + enc.Encrypt(DateTime.Today.AddDays(-1).ToShortDateString()));
            Ui.Run(() => Program.Main(new string[0]),
                Ui.Message("VelviDor", DialogResult.OK, m => Assert.StartsWith("Ihr DEMO Zeitraum ist abgelaufen", m)));
            // Lines that cannot be decrypted; this run lists no window or message at all.
            File.WriteAllText(App.Licence, "VelviDor\r\nkaputt\r\nkaputt");
            Ui.Run(() => Program.Main(new string[0]));
            // Removes the licence again so later starts do not read this broken one.
            File.Delete(App.Licence);
        }
    }

    public class ConnectionsListTests
    {
        [Fact]
        public void FilterDeleteOpenAndResave()
        {
            Db.CreateSales("umsatz_sued");
            File.Delete(App.Licence);
            // One entry with type 1 and two with type 6, the last carrying a GUID as a fourth
            // field; with "MySQL" chosen the grid is expected to show only the two type-6 entries.
            App.WriteConnections(
                "1#Access-Datei#ConnectionType=1|DataSource=C:\\daten.mdb",
                "6#Alle#" + Db.Params("umsatz"),
                "6#Sued#" + Db.Params("umsatz_sued") + "#0f8fad5b-d9cb-469f-a165-70867728950e");
            // Set inside the callbacks and asserted after Run, so a failing count is reported once
            // the program has ended.
            int shownRows = -1, rowsAfterDelete = -1;
            DataTable opened = null;
            Ui.Run(() => Program.Main(new string[0]),
                Ui.Message("VelviDor", DialogResult.OK),
                Ui.Form<frmMain>(f =>
                {
                    f.MainMenuStrip.Items[0].PerformClick();
                    f.Close();
                }),
                Ui.Form<frmConnections>(f =>
                {
                    GridControl grid = Ui.Field<GridControl>(f, "gridControlDatas");
                    Ui.Field<ComboBoxEdit>(f, "cmbDataSource").SelectedItem = "MySQL";
                    shownRows = grid.Rows.Count;
                    // Delete is expected to ask about "Alle" (answered Yes below) and leave one
                    // row; Return then opens the remaining "Sued" entry.
                    Ui.Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                    rowsAfterDelete = grid.Rows.Count;
                    Ui.Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Return));
                    f.Close();
                }),
                Ui.Message("VelviDor", DialogResult.Yes, m => Assert.Contains("\"Alle\"", m)),
                Ui.Form<frmPivotGrid>(f =>
                {
                    opened = Ui.Field<DataTable>(f, "dtData");
                    // The GUID written with the Sued entry must reach the opened pivot window.
                    Assert.Equal(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), f.ConnectionID);
                    f.Close();
                }));
            // Two rows before the delete and one after; the opened table has two rows, all of
            // region Sued, so the second connection was the one opened.
            Assert.Equal(2, shownRows);
            Assert.Equal(1, rowsAfterDelete);
            Assert.Equal(2, opened.Rows.Count);
            Assert.All(opened.Rows.Cast<DataRow>(), r => Assert.Equal("Sued", r["region"]));
            // the remaining entries are written back, with their GUID
            Assert.Equal(new[] { "1#Access-Datei#ConnectionType=1|DataSource=C:\\daten.mdb", "6#Sued#" + Db.Params("umsatz_sued") + "#0f8fad5b-d9cb-469f-a165-70867728950e" }, App.ReadConnections());
        }
    }

    public class PivotTests
    {
        static DataTable Sales()
        {
            Db.CreateSales();
            return new DbConnections(Db.Params("umsatz")).Query(ExHandler.enuExHandling.HandleDialog);
        }

        /// <summary>Picks an entry of a field's header menu, as a right-click on the header shows it.</summary>
        static void Menu(PivotGridControl pivot, string field, string entry)
        {
            // Finds the header by its caption, so the captions used here must be unique among the
            // pivot's buttons.
            Button header = Ui.Find<Button>(pivot, b => b.Text == field);
            // Showing the menu raises Opening, which rebuilds its entries, both the area moves and
            // those the form adds through PopupMenuShowing; closing it before the click leaves no
            // menu open.
            header.ContextMenuStrip.Show(header, System.Drawing.Point.Empty);
            ToolStripItem item = header.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == entry);
            header.ContextMenuStrip.Close();
            item.PerformClick();
        }

        static string[] Table(PivotGridControl pivot)
        {
            // The header captions form the first string, then each row's cell values through
            // Convert.ToString, so null cells become empty text.
            DataGridView grid = Ui.Find<DataGridView>(pivot);
            return new[] { string.Join(" | ", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)) }
                .Concat(grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" | ", r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value))))).ToArray();
        }

        [Fact]
        public void MovedFieldsGiveTheSumsWithDateIntervals()
        {
            // Turns on date intervals; the caption list below expects three extra fields after
            // datum for year, quarter and month.
            AppSettings settings = App.Settings("ParamId=ShowDateTimeFieldsInIntervalls|Type=0|Val=True");
            frmPivotGrid form = new frmPivotGrid(settings, "umsatz", "", Sales());
            Ui.Run(() => form.ShowDialog(), Ui.Form<frmPivotGrid>(f =>
            {
                PivotGridControl pivot = Ui.Field<PivotGridControl>(f, "pivotGridControl1");
                Assert.Equal("VelviDor - umsatz", f.Text);
                Assert.Equal(new[] { "id", "region", "datum", "datum (Jahr)", "datum (Quartal)", "datum (Monat)", "betrag" }, pivot.Fields.Select(x => x.Caption));
                Menu(pivot, "region", "Zeilenbereich");
                Menu(pivot, "datum (Jahr)", "Spaltenbereich");
                Menu(pivot, "betrag", "Datenbereich");
                // Nord has 30.00 in 2023 and 1.00 in 2024, summing to 31.00; Sued has 5.00 + 7.50
                // = 12.50; the year columns total 35.00 and 8.50, and 43.50 overall.
                Assert.Equal(new[] { "region | 2023 | 2024 | Gesamtsumme", "Nord | 30.00 | 1.00 | 31.00", "Sued | 5.00 | 7.50 | 12.50", "Gesamtsumme | 35.00 | 8.50 | 43.50" }, Table(pivot));
                Menu(pivot, "datum (Jahr)", "Filterbereich");
                Menu(pivot, "datum (Monat)", "Zeilenbereich");
                Menu(pivot, "region", "Datenbereich");
                // Fields in the filter area do not restrict the rows, so all rows still count.
                // region is text, so in the data area it is counted rather than summed: months 1,
                // 2, 5 and 11 give 1 + 2 + 1 + 1 = 5 rows, and betrag gives 1.00 + 15.00 + 20.00 +
                // 7.50 = 43.50.
                Assert.Equal(new[] { "datum (Monat) | betrag | region", "1 | 1.00 | 1", "2 | 15.00 | 2", "5 | 20.00 | 1", "11 | 7.50 | 1", "Gesamtsumme | 43.50 | 5" }, Table(pivot));
                f.Close();
            }));
        }

        [Fact]
        public void CombineColumnGroupsAndCancelUngroups()
        {
            frmPivotGrid form = new frmPivotGrid(App.Settings(), "", "", Sales());
            PivotGridControl pivot = null;
            Ui.Run(() => form.ShowDialog(),
                Ui.Form<frmPivotGrid>(f =>
                {
                    pivot = Ui.Field<PivotGridControl>(f, "pivotGridControl1");
                    Menu(pivot, "region", "Zeilenbereich");
                    Menu(pivot, "betrag", "Datenbereich");
                    // This entry opens frmChooseColumn; the first chooser callback picks "datum",
                    // so region and datum are grouped, and the next move takes both into the
                    // column area with region first.
                    Menu(pivot, "region", "Spalte kombinieren...");
                    Menu(pivot, "region", "Spaltenbereich");
                    Assert.Equal(PivotArea.ColumnArea, pivot.Fields["fielddatum"].Area);
                    Assert.Equal(new[] { "region", "datum" }, pivot.Fields.Where(x => x.Area == PivotArea.ColumnArea).OrderBy(x => x.AreaIndex).Select(x => x.Caption));
                    // The second chooser is cancelled; the checks after Run expect this to
                    // dissolve the group, so region moves back to rows alone and no group remains.
                    Menu(pivot, "datum", "Spalte kombinieren...");
                    Menu(pivot, "region", "Zeilenbereich");
                    f.Close();
                }),
                Ui.Form<frmChooseColumn>(f =>
                {
                    ComboBoxEdit fields = Ui.Field<ComboBoxEdit>(f, "cmbFields");
                    // The chooser's first item is an empty entry, so the list cannot be assumed to
                    // start with a field.
                    Assert.Equal("", fields.Items[0]);
                    fields.SelectedItem = fields.Items.Cast<object>().First(i => i.ToString() == "datum");
                    Ui.Field<SimpleButton>(f, "btnOk").PerformClick();
                }),
                Ui.Form<frmChooseColumn>(f => Ui.Field<SimpleButton>(f, "btnCancel").PerformClick()));
            Assert.Equal(PivotArea.RowArea, pivot.Fields["fieldregion"].Area);
            Assert.Equal(PivotArea.ColumnArea, pivot.Fields["fielddatum"].Area);
            Assert.Empty(pivot.Groups);
        }

        [Fact]
        public void LayoutFileIsSavedOnClosingAndRestored()
        {
            // The file is deleted first, so its existence after the first run shows that closing
            // the form wrote it.
            string layout = Path.Combine(App.Dir, "layout.xml");
            File.Delete(layout);
            DataTable data = Sales();
            Ui.Run(() => new frmPivotGrid(App.Settings(), "", layout, data).ShowDialog(), Ui.Form<frmPivotGrid>(f =>
            {
                PivotGridControl pivot = Ui.Field<PivotGridControl>(f, "pivotGridControl1");
                Menu(pivot, "region", "Spaltenbereich");
                Menu(pivot, "betrag", "Datenbereich");
                f.Close();
            }));
            Assert.True(File.Exists(layout));
            string[] restored = null;
            Ui.Run(() => new frmPivotGrid(App.Settings(), "", layout, data).ShowDialog(), Ui.Form<frmPivotGrid>(f =>
            {
                restored = Table(Ui.Field<PivotGridControl>(f, "pivotGridControl1"));
                f.Close();
            }));
            // region is in the columns and betrag is the data, with no row field, so the header
            // column is blank and the only row is the grand total: Nord 31.00 + Sued 12.50 =
            // 43.50.
            Assert.Equal(new[] { " | Nord | Sued | Gesamtsumme", "Gesamtsumme | 31.00 | 12.50 | 43.50" }, restored);
        }
    }

    public class AboutAndErrorTests
    {
        [Fact]
        public void AboutShowsVersionAndMailClickNeverFails()
        {
            AppSettings settings = App.Settings();
            string version = null;
            Ui.Run(() => new frmAbout(settings).ShowDialog(), Ui.Form<frmAbout>(f =>
            {
                // Read inside the callback; clicking txtEmail must not raise an error out of the
                // dialog.
                version = Ui.Field<LabelControl>(f, "txtVersion").Text;
                Ui.Raise(Ui.Field<LabelControl>(f, "txtEmail"), "OnClick", EventArgs.Empty);
                f.Close();
            }));
            Assert.Equal(settings.AppVersion.ToString(), version);
        }

        [Fact]
        public void ErrorDialogsFollowTheSettings()
        {
            AppSettings plain = App.Settings();
            AppSettings advanced = App.Settings("ParamId=ShowAdvancedErrorMessages|Type=0|Val=True");
            DialogResult yes = DialogResult.None;
            Ui.Run(() =>
            {
                // Only three messages are expected: the ExIgnore and Continue calls show none,
                // ShowException shows the bare message "kaputt", the advanced settings show text
                // naming the exception type, and the delete dialog for "A" is answered Yes.
                plain.ExHandler.HandleException(new InvalidOperationException("ignoriert"), ExHandler.enuExHandling.ExIgnore);
                plain.ExHandler.HandleException(new InvalidOperationException("weiter"), ExHandler.enuExHandling.Continue);
                plain.ExHandler.ShowException(new InvalidOperationException("kaputt"));
                advanced.ExHandler.HandleException(new InvalidOperationException("kaputt"));
                yes = plain.ExHandler.DlgDeleteRecord("\"A\"");
            },
                Ui.Message("VelviDor", DialogResult.OK, m => Assert.Equal("kaputt", m)),
                Ui.Message("VelviDor", DialogResult.OK, m => Assert.Contains("System.InvalidOperationException", m)),
                Ui.Message("VelviDor", DialogResult.Yes, m => Assert.Contains("\"A\"", m)));
            // DlgDeleteRecord must return the button chosen on its dialog.
            Assert.Equal(DialogResult.Yes, yes);
        }
    }
}
