/*
 * Dialog that lets the user pick one pivot field from the collection passed in. On load it applies
 * the app settings to the form and fills the combo with an empty entry followed by one
 * SDComBoxItem per field. OK stores the chosen field in the public mfieldReturn and closes the
 * dialog; choosing the empty entry closes it with nothing stored.
 */
using System;
using System.Windows.Forms;
using ExceptionHandling;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraEditors;



namespace VelviDor
{
    /// <summary>
    /// User chooses the column to combine with
    /// </summary>
    public partial class frmChooseColumn : DevExpress.XtraEditors.XtraForm
    {
        #region Class Ivars
        AppSettings mclsAppSettings;
        /// <summary>
        /// The caller reads this after the form closes. It stays null when the blank entry was
        /// chosen or the dialog was cancelled.
        /// </summary>
        public PivotGridField mfieldReturn;
        PivotGridFieldCollection fieldCollection;
        #endregion
        public frmChooseColumn(AppSettings clsX, PivotGridFieldCollection fields)
        {
            InitializeComponent();
            mclsAppSettings = clsX; 
            fieldCollection = fields;
        }
        #region Control-Events
        private void frmChooseColumn_Load(object sender, EventArgs e)
        {
            mclsAppSettings.SetupForm(this);
            FillComboData();
        }
        #endregion
        #region Procedures

        /// <summary>
        /// Combo mit den entsprechenden Column-Werten füllen.
        /// </summary>
        private void FillComboData()
        {
            // BeginUpdate and EndUpdate batch the additions, so the list is refreshed once instead
            // of once per item.
            cmbFields.Properties.Items.BeginUpdate();

            // <Leer> ist wichtig, damit Spalten abgewählt werden können.
            cmbFields.Properties.Items.Add("");

            foreach (PivotGridField field in fieldCollection)
            {
                cmbFields.Properties.Items.Add(new SDComBoxItem(field));
            }


            cmbFields.Properties.Items.EndUpdate();

        }
        #endregion

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With nothing selected, OK does nothing and the dialog stays open.
            if (cmbFields.SelectedItem != null && cmbFields.SelectedItem is SDComBoxItem)
            {
                SDComBoxItem cBoxItem = (SDComBoxItem)cmbFields.SelectedItem;
                mfieldReturn = cBoxItem.PivotField;
                Close();
            }
            else if (cmbFields.SelectedItem != null)
            {
                // <Leer>: no field, which takes the field at hand out of its group.
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
