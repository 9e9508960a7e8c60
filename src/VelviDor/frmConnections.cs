/*
 * Shows the saved database connections as a grid, filtered by data-source kind, and opens a pivot
 * view of a chosen connection's data. On load, every non-empty line of the connections file is
 * decrypted and split on '#' into a row of dtRecords, whose Index column records the row's
 * position. Picking a kind in the combo filters that table into the grid. Delete marks a row
 * deleted and Enter or double-click queries the connection into frmPivotGrid. On closing, the file
 * is deleted and rewritten from the rows not marked deleted, each re-encrypted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

using ZallaFen;
using ExceptionHandling;

namespace VelviDor
{
    public class frmConnections : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Settings object supplied by the caller; it provides form setup, the exception handler,
        /// message display and the file handler used when saving.
        /// </summary>
        private AppSettings mclsAppSettings = null;
        /// <summary>
        /// Holds every connection read from the file, including rows marked deleted, so a row's
        /// position in Rows equals its Index value.
        /// </summary>
        private DataTable dtRecords = null;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraGrid.GridControl gridControlDatas;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private ComboBoxEdit cmbDataSource;
        private LabelControl labelControl1;

        /// <summary>
        /// One instance decrypts lines in LoadDataTable and encrypts them again in
        /// ReSaveConnections.
        /// </summary>
        SDEncryption encrypt = new SDEncryption();

        /// <summary>
        /// Controls are built here, but the table is only filled in the Load handler, where
        /// mclsAppSettings is first used.
        /// </summary>
        public frmConnections(AppSettings clsX)
        {
            this.InitializeComponent();
            this.mclsAppSettings = clsX;
        }

        /// <summary>
        /// Builds the filter for the combo's kind as a comparison on OleType with the enum's
        /// integer values; Access and Excel each match two file-format types. No selection or an
        /// unknown item gives an empty string.
        /// </summary>
        private string SQLWhere
        {
            get
            {
                string objReturn = "";
                object selectedItem = this.cmbDataSource.SelectedItem;
                if (selectedItem != null)
                {
                    switch (selectedItem.ToString())
                    {
                        case AppSettings.csDatabaseTypeAccess:
                            objReturn = "OleType=" + (int)DbConnections.ConnectionType.enuTypeAccess2007 + " OR OleType=" + (int)DbConnections.ConnectionType.enuTypeAccess97To2003;
                            break;
                        case AppSettings.csDatabaseTypeExcel:
                            objReturn = "OleType=" + (int)DbConnections.ConnectionType.enuTypeExcel2007 + " OR OleType=" + (int)DbConnections.ConnectionType.enuTypeExcel97To2003;
                            break;
                        case AppSettings.csDatabaseTypeSQL:
                            objReturn = "OleType=" + (int)DbConnections.ConnectionType.enuTypeMSSQLServer;
                            break;
                        case AppSettings.csDatabaseTypeMySQL:
                            objReturn = "OleType=" + (int)DbConnections.ConnectionType.enuTypeMySQL;
                            break;
                    }
                }
                return objReturn;
            }
        }

        /// <summary>
        /// Row handles the grid reports as selected.
        /// </summary>
        private int[] SelectedRows
        {
            get
            {
                return this.gridView1.GetSelectedRows();
            }
        }
        
        /// <summary>
        /// Handle of the first selected grid row, or -1 when nothing is selected and reading index
        /// 0 of the empty array throws.
        /// </summary>
        private int CurrentRowIndex
        {
            get
            {
                int ret = -1;
                try
                {
                    int[] selectedRows = this.gridView1.GetSelectedRows();
                    ret = selectedRows[ 0 ];
                }
                catch
                {
                    ret = -1;
                }
                return ret;
            }
        }

        /// <summary>
        /// Releases any existing connections file handler before reading the file, then builds and
        /// fills the table and offers the four kinds. Nothing is shown in the grid until a kind is
        /// picked.
        /// </summary>
        private void frmConnections_Load(object sender, EventArgs e)
        {
            this.mclsAppSettings.SetupForm(this);

            if (this.mclsAppSettings.ConnectionsFileHandler != null)
            {
                this.mclsAppSettings.ConnectionsFileHandler.Dispose();
                this.mclsAppSettings.ConnectionsFileHandler = null;
            }

            this.InitDataTable();
            this.LoadDataTable();
            this.FillComboDataSource();
        }

        /// <summary>
        /// Every close rewrites the file from the table, whether or not anything was deleted.
        /// </summary>
        private void frmConnections_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.ReSaveConnections();
        }
        
        /// <summary>
        /// Each new kind rebuilds the grid from a freshly filtered copy of dtRecords.
        /// </summary>
        private void cmbDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayValues();
        }

        private void gridControlDatas_DoubleClick(object sender, EventArgs e)
        {
            this.DisplayPivot(this.CurrentRowIndex);
        }

        /// <summary>
        /// Delete marks the focused connection deleted and refreshes the filtered view; Return
        /// opens it like a double-click. Handled stops the grid from acting on these keys itself.
        /// </summary>
        private void gridControlDatas_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Delete)
                {
                    this.DeleteRow(this.CurrentRowIndex);
                    this.DisplayValues();
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Return)
                {
                    this.DisplayPivot(this.CurrentRowIndex);
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Index and OleType are Int32 and the other three columns are strings. GUID stays DBNull
        /// for a line with only three fields.
        /// </summary>
        private void InitDataTable()
        {
            this.dtRecords = new DataTable("Connections");

            DataColumn dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Int32");
            dc.ColumnName = "Index";
            this.dtRecords.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Int32");
            dc.ColumnName = "OleType";
            this.dtRecords.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.String");
            dc.ColumnName = "Description";
            this.dtRecords.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.String");
            dc.ColumnName = "ParamString";
            this.dtRecords.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.String");
            dc.ColumnName = "GUID";
            this.dtRecords.Columns.Add(dc);
        }

        /// <summary>
        /// For a decrypted line such as "3#Sales#..." the row gets OleType 3 via CInt, Description
        /// "Sales" and ParamString from the third field, plus a GUID only when a fourth field
        /// exists. A line with fewer than three fields throws; the exception is shown, reading
        /// stops and rows added so far remain.
        /// </summary>
        private void LoadDataTable()
        {
            string line = null;
            string strSeparator = "#";
            StreamReader fh = null;

            try
            {
                int id = 0;
                if (File.Exists(AppSettings.ConnectionsPath))
                {
                    fh = new StreamReader(AppSettings.ConnectionsPath, Encoding.Default);

                    // Clearing first means a second load does not append duplicates.
                    this.dtRecords.Rows.Clear();

                    while ((line = fh.ReadLine()) != null)
                    {
                        // Blank lines are skipped without using up an id, so Index stays equal to
                        // the row's position.
                        if (line != "")
                        {
                            string decrypted = this.encrypt.Decrypt(line);
                            DataRow row = null;
                            string[] fields = decrypted.Split(strSeparator.ToCharArray());

                            row = this.dtRecords.NewRow();
                            row["Index"] = id;
                            row["OleType"] = DataHandler.CInt(fields[0]);
                            row["Description"] = fields[1];
                            row["ParamString"] = fields[2];
                            if (fields.Length > 3)
                            {
                                row["GUID"] = fields[3];
                            }
                            this.dtRecords.Rows.Add(row);
                            id += 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
            finally
            {
                // Accepted rows are only marked by Delete, so Index keeps addressing dtRecords.
                this.dtRecords.AcceptChanges();
                if (fh != null)
                {
                    fh.Close();
                }
            }
        }

        /// <summary>
        /// Items match the case labels used by SQLWhere, so each choice yields a filter.
        /// </summary>
        private void FillComboDataSource()
        {
            this.cmbDataSource.Properties.Items.Clear();
            this.cmbDataSource.Properties.Items.Add(AppSettings.csDatabaseTypeAccess);
            this.cmbDataSource.Properties.Items.Add(AppSettings.csDatabaseTypeExcel);
            this.cmbDataSource.Properties.Items.Add(AppSettings.csDatabaseTypeSQL);
            this.cmbDataSource.Properties.Items.Add(AppSettings.csDatabaseTypeMySQL);
        }

        /// <summary>
        /// The row argument only decides whether anything is selected; the row to delete comes from
        /// the Index value of the focused grid row, which addresses dtRecords directly.
        /// </summary>
        private void DeleteRow(int row)
        {
            int nRow = -1;
            try
            {
                if (row == -1)
                {
                    nRow = this.CurrentRowIndex;
                }
                else
                {
                    nRow = row;
                }
                if (nRow != -1)
                {
                    int id = DataHandler.CInt(this.gridView1.GetFocusedRowCellValue("Index"));
                    string desc = "\"" + DataHandler.CString(this.gridView1.GetFocusedRowCellValue("Description")) + "\"";
                    // Nothing changes unless the user answers Yes.
                    if (this.mclsAppSettings.ExHandler.DlgDeleteRecord(desc) == DialogResult.Yes)
                    {
                        // Delete only marks this accepted row, keeping it in Rows so later Index
                        // lookups still hit the right positions.
                        this.dtRecords.Rows[id].Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
        }

        /// <summary>
        /// Runs only once a kind is chosen. The grid is detached, bound to the filtered table and
        /// its columns regenerated, so the hiding, widths and captions below must be reapplied each
        /// time.
        /// </summary>
        private void DisplayValues()
        {
            try
            {
                if (this.cmbDataSource.SelectedItem != null)
                {
                    DataTable tblFiltered = SDTableHelper.Select(this.dtRecords, this.SQLWhere);

                    this.gridControlDatas.DataSource = null;

                    // BeginUpdate and EndUpdate keep the grid from repainting while columns are
                    // rebuilt and set up.
                    this.gridControlDatas.BeginUpdate();
                    this.gridControlDatas.DataSource = tblFiltered;

                    this.gridView1.PopulateColumns();

                    this.gridView1.Columns["ParamString"].Visible = false;
                    this.gridView1.Columns["Index"].Visible = false;
                    this.gridView1.Columns["GUID"].Visible = false;

                    this.gridView1.Columns["OleType"].Width = 30;
                    this.gridView1.Columns["OleType"].Caption = "Typ";
                    this.gridView1.Columns["OleType"].OptionsColumn.AllowEdit = false;
                    this.gridView1.Columns["Description"].Width = 120;
                    this.gridView1.Columns["Description"].Caption = "Beschreibung";
                    this.gridView1.Columns["Description"].OptionsColumn.AllowEdit = false;

                    this.gridControlDatas.EndUpdate();

                    // Selecting the first row gives CurrentRowIndex a value other than -1, so
                    // Enter works without a click.
                    if (tblFiltered.Rows.Count > 0)
                    {
                        this.gridControlDatas.Focus();
                        this.gridView1.SelectRow(0);
                    }
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
        }

        /// <summary>
        /// Like DeleteRow, it takes the record from the focused row's Index and uses the argument
        /// only to check that a row is selected.
        /// </summary>
        private void DisplayPivot(int row)
        {
            int nRow = -1;
            try
            {
                if (row == -1)
                {
                    nRow = this.CurrentRowIndex;
                }
                else
                {
                    nRow = row;
                }

                if (nRow != -1)
                {
                    int id = DataHandler.CInt(this.gridView1.GetFocusedRowCellValue("Index"));
                    string strParamString = this.dtRecords.Rows[id]["ParamString"].ToString();
                    string strGUID = this.dtRecords.Rows[id]["GUID"].ToString();
                    Guid objGUID;

                    // A connection without a stored GUID gets Guid.Empty; a malformed GUID string
                    // makes the Guid constructor throw, which is shown by the catch below.
                    if (String.IsNullOrEmpty(strGUID))
                    {
                        objGUID = Guid.Empty;
                    }
                    else
                    {
                        objGUID = new Guid(strGUID);
                    }

                    ParamString clsParams = new ParamString(strParamString);
                    // The row's OleType overrides any connection type in the stored parameters.
                    clsParams.SetValue("ConnectionType", DataHandler.CInt(this.dtRecords.Rows[id]["OleType"]));

                    DbConnections clsDB = new DbConnections(clsParams);

                    if (clsDB.TestConnection() == true)
                    {
                        DataTable tblData = null;

                        // A stored SQL query is used when present; otherwise the parameterless
                        // Query overload is called.
                        if (clsDB.SQLQuery != "")
                        {
                            tblData = clsDB.Query(clsDB.SQLQuery, ExHandler.enuExHandling.HandleDialog);
                        }
                        else
                        {
                            tblData = clsDB.Query(ExHandler.enuExHandling.HandleDialog);
                        }
                        // The connection is closed before the modal pivot form opens, so it is not
                        // held while the user works there.
                        clsDB.CloseConnection();

                        if (tblData != null)
                        {
                            frmPivotGrid objForm = new frmPivotGrid(this.mclsAppSettings, "", "", tblData);
                            objForm.ConnectionID = objGUID;
                            objForm.ShowDialog();
                            objForm.Dispose();
                        }
                        else
                        {
                            this.mclsAppSettings.DisplayMessage("Fehler beim Erstellen der Daten!", MessageBoxIcon.Exclamation);
                        }
                    }
                    else
                    {
                        // For the Access and Excel kinds a missing DataSource file gets its own
                        // message; an empty DataSource, an existing file and every other kind get
                        // the general one.
                        switch (clsDB.ConnectionKind)
                        {
                            case DbConnections.ConnectionType.enuTypeAccess97To2003:
                            case DbConnections.ConnectionType.enuTypeAccess2007:
                            case DbConnections.ConnectionType.enuTypeExcel97To2003:
                            case DbConnections.ConnectionType.enuTypeExcel2007:
                                if (clsDB.DataSource != "" && File.Exists(clsDB.DataSource) == false)
                                {
                                    this.mclsAppSettings.DisplayMessage("Fehler beim Erstellen der Verbindung!\r\nDatei existiert nicht!", MessageBoxIcon.Exclamation);
                                }
                                else
                                {
                                    this.mclsAppSettings.DisplayMessage("Fehler beim Erstellen der Verbindung!", MessageBoxIcon.Exclamation);
                                }
                                break;
                            default:
                                this.mclsAppSettings.DisplayMessage("Fehler beim Erstellen der Verbindung!", MessageBoxIcon.Exclamation);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
        }

        /// <summary>
        /// Does nothing when the file is absent. Otherwise the file is deleted and each remaining
        /// row is written as one encrypted line through the settings' file handler, in dtRecords
        /// order.
        /// </summary>
        private void ReSaveConnections()
        {
            try
            {
                if (File.Exists(AppSettings.ConnectionsPath))
                {
                    File.Delete(AppSettings.ConnectionsPath);

                    for (int i = 0; i < this.dtRecords.Rows.Count; i++)
                    {
                        // Reading fields of a deleted row throws, and skipping it is what removes
                        // the connection from the file.
                        if (this.dtRecords.Rows[ i ].RowState == DataRowState.Deleted)
                        {
                            continue;
                        }
                        // A GUID read from the file is carried into the rewritten line.
                        string strLine = this.dtRecords.Rows[ i ][ "OleType" ].ToString() + "#" + this.dtRecords.Rows[ i ][ "Description" ].ToString() + "#" + this.dtRecords.Rows[ i ][ "ParamString" ].ToString();
                        // A DBNull GUID converts to an empty string, so lines without one keep
                        // three fields, as LoadDataTable expects.
                        if (this.dtRecords.Rows[ i ][ "GUID" ].ToString() != "")
                        {
                            strLine = strLine + "#" + this.dtRecords.Rows[ i ][ "GUID" ].ToString();
                        }
                        this.mclsAppSettings.ConnectionsFileHandler.WriteLine(encrypt.Encrypt(strLine));
                    }
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
        }

        /// <summary>
        /// Releases designer-created components before the base form's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid, its view, the combo and its label, and wires the Load, FormClosing,
        /// combo and grid events that drive the rest of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridControlDatas = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.cmbDataSource = new ComboBoxEdit();
            this.labelControl1 = new LabelControl();
            ((ISupportInitialize)(this.gridControlDatas)).BeginInit();
            ((ISupportInitialize)(this.gridView1)).BeginInit();
            ((ISupportInitialize)(this.cmbDataSource.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControlDatas
            // 
            this.gridControlDatas.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.gridControlDatas.Location = new Point(3, 61);
            this.gridControlDatas.MainView = this.gridView1;
            this.gridControlDatas.Name = "gridControlDatas";
            this.gridControlDatas.Size = new Size(406, 265);
            this.gridControlDatas.TabIndex = 12;
            this.gridControlDatas.ViewCollection.AddRange(new BaseView[] { this.gridView1 });
            this.gridControlDatas.DoubleClick += new EventHandler(this.gridControlDatas_DoubleClick);
            this.gridControlDatas.KeyDown += new KeyEventHandler(this.gridControlDatas_KeyDown);
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridControlDatas;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // cmbDataSource
            // 
            this.cmbDataSource.Location = new Point(92, 22);
            this.cmbDataSource.Name = "cmbDataSource";
            this.cmbDataSource.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbDataSource.Size = new Size(143, 20);
            this.cmbDataSource.TabIndex = 1;
            this.cmbDataSource.SelectedIndexChanged += new EventHandler(this.cmbDataSource_SelectedIndexChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new Point(16, 25);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(57, 13);
            this.labelControl1.TabIndex = 13;
            this.labelControl1.Text = "Datenquelle";
            // 
            // frmConnections
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(412, 328);
            this.Controls.Add(this.cmbDataSource);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.gridControlDatas);
            this.Name = "frmConnections";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Verbindungen";
            this.Load += new EventHandler(this.frmConnections_Load);
            this.FormClosing += new FormClosingEventHandler(this.frmConnections_FormClosing);
            ((ISupportInitialize)(this.gridControlDatas)).EndInit();
            ((ISupportInitialize)(this.gridView1)).EndInit();
            ((ISupportInitialize)(this.cmbDataSource.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
