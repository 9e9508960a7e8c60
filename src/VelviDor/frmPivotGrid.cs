/*
 * Displays a DataTable in a DevExpress pivot grid whose fields the user arranges freely. On load
 * every column becomes a field in the filter area, and DateTime columns can get year, quarter and
 * month copies. Only then is a saved layout file applied, so it is laid over the complete field
 * list. On closing the layout is written back to the same file. A context-menu item lets the user
 * join fields into groups.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraPivotGrid;

namespace VelviDor
{
    /// <summary>
    /// Shows a query result as a pivot: one field per column, and with the setting Datumsfelder_Intervalle
    /// three more per date column (year, quarter, month). A given layout file is restored on load and saved on closing.
    /// </summary>
    public class frmPivotGrid : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Settings from the caller; Load reads AppName and IniValues from it, and both error paths
        /// report through its ExHandler.
        /// </summary>
        private AppSettings mclsAppSettings = null;
        private string msCaption = "";
        /// <summary>
        /// Path of the layout XML; an empty string turns off both restoring on load and saving on
        /// close.
        /// </summary>
        private string msXMLConfigFile = "";
        private DataTable dtData = null;
        private Guid mConnectionID = Guid.Empty;

        private PivotGridControl pivotGridControl1;

        public frmPivotGrid(AppSettings clsX, string sCaption, string sXMLConfigFile, DataTable dtX)
        {
            this.InitializeComponent();
            this.mclsAppSettings = clsX;
            this.msCaption = sCaption;
            this.msXMLConfigFile = sXMLConfigFile;
            this.dtData = dtX;
        }

        public Guid ConnectionID
        {
            get { return this.mConnectionID; }
            set { this.mConnectionID = value; }
        }

        private void frmPivotGrid_Load(object sender, EventArgs e)
        {
            this.mclsAppSettings.SetupForm(this);
            // Title example: AppName "X" and caption "Sales" give "X - Sales"; an empty caption
            // gives just "X".
            this.Text = this.mclsAppSettings.AppName + (this.msCaption != "" ? " - " + this.msCaption : "");
            try
            {
                // BeginUpdate holds back redraws while fields are added; EndUpdate sits in the
                // finally block, so it also runs when adding or restoring throws.
                this.pivotGridControl1.BeginUpdate();
                this.pivotGridControl1.DataSource = this.dtData;
                foreach (DataColumn dc in this.dtData.Columns)
                {
                    // Every column gets a plain field; with the setting on, a DateTime column gets
                    // three more that bind the same column, four fields in all.
                    this.AddField(dc.ColumnName, dc.ColumnName, PivotGroupInterval.Default);
                    if (this.mclsAppSettings.IniValues.Datumsfelder_Intervalle && dc.DataType == typeof(DateTime))
                    {
                        this.AddField(dc.ColumnName, dc.ColumnName + " (Jahr)", PivotGroupInterval.DateYear);
                        this.AddField(dc.ColumnName, dc.ColumnName + " (Quartal)", PivotGroupInterval.DateQuarter);
                        this.AddField(dc.ColumnName, dc.ColumnName + " (Monat)", PivotGroupInterval.DateMonth);
                    }
                }
                // A missing file is skipped quietly; a file that exists but fails to load ends in
                // the catch block.
                if (this.msXMLConfigFile != "" && File.Exists(this.msXMLConfigFile))
                {
                    this.pivotGridControl1.RestoreLayoutFromXml(this.msXMLConfigFile);
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
            finally
            {
                this.pivotGridControl1.EndUpdate();
            }
        }

        private void AddField(string sFieldName, string sCaption, PivotGroupInterval interval)
        {
            // Every new field starts in the filter area; a restored layout may move it elsewhere.
            PivotGridField field = new PivotGridField(sFieldName, PivotArea.FilterArea);
            // Names must differ per interval: column "Date" yields "fieldDate" for Default and
            // "fieldDateDateYear", "fieldDateDateQuarter" and "fieldDateDateMonth" from the enum's
            // ToString for the others.
            field.Name = "field" + sFieldName + (interval == PivotGroupInterval.Default ? "" : interval.ToString());
            field.Caption = sCaption;
            field.GroupInterval = interval;
            this.pivotGridControl1.Fields.Add(field);
        }

        private void frmPivotGrid_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Saves whenever a path is set, creating the file on first close; a failure is
                // shown but closing goes on, since e.Cancel is never set.
                if (this.msXMLConfigFile != "")
                {
                    this.pivotGridControl1.SaveLayoutToXml(this.msXMLConfigFile);
                }
            }
            catch (Exception ex)
            {
                this.mclsAppSettings.ExHandler.ShowException(ex);
            }
        }

        private void pivotGridControl1_PopupMenuShowing(object sender, PivotPopupMenuEventArgs e)
        {
            // The item is added each time the menu opens, and the field under the pointer travels
            // in its Tag to mnuCombine_Click.
            ToolStripItem mnuCombine = e.Menu.Items.Add("Spalte kombinieren...", null, new EventHandler(this.mnuCombine_Click));
            mnuCombine.Tag = e.Field;
        }

        /// <summary>
        /// The chosen field joins the group of the field at hand (the item's Tag); no choice takes the field at hand
        /// out of its group.
        /// </summary>
        private void mnuCombine_Click(object sender, EventArgs e)
        {
            PivotGridField field = (PivotGridField)((ToolStripItem)sender).Tag;
            PivotGridField fieldChosen = null;
            using (frmChooseColumn frmX = new frmChooseColumn(this.mclsAppSettings, this.pivotGridControl1.Fields))
            {
                frmX.ShowDialog(this);
                // Read before the using block disposes the dialog; it stays null when the dialog
                // ends without a choice.
                fieldChosen = frmX.mfieldReturn;
            }
            if (fieldChosen == null)
            {
                if (field.Group != null)
                {
                    field.Group.Remove(field);
                }
            }
            else if (fieldChosen != field)
            {
                // Choosing the field itself changes nothing. A field outside any group starts a
                // new group with itself first and the chosen field second; a field already grouped
                // gets the chosen one appended.
                if (field.Group == null)
                {
                    this.pivotGridControl1.Groups.Add(field, fieldChosen);
                }
                else
                {
                    field.Group.Add(fieldChosen);
                }
            }
        }

        private void InitializeComponent()
        {
            this.pivotGridControl1 = new PivotGridControl();
            this.SuspendLayout();
            // 
            // pivotGridControl1
            // 
            this.pivotGridControl1.Dock = DockStyle.Fill;
            this.pivotGridControl1.Name = "pivotGridControl1";
            this.pivotGridControl1.PopupMenuShowing += new EventHandler<PivotPopupMenuEventArgs>(this.pivotGridControl1_PopupMenuShowing);
            // 
            // frmPivotGrid
            // 
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.pivotGridControl1);
            this.Name = "frmPivotGrid";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.frmPivotGrid_Load);
            this.FormClosing += new FormClosingEventHandler(this.frmPivotGrid_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
