using System;

namespace VelviDor
{
	public partial class frmChooseColumn: DevExpress.XtraEditors.XtraForm
	{
		#region Designer generated code

		private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.ComboBoxEdit cmbFields;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.LabelControl lblColumn;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.cmbFields = new DevExpress.XtraEditors.ComboBoxEdit();
			this.btnOk = new DevExpress.XtraEditors.SimpleButton();
			this.lblColumn = new DevExpress.XtraEditors.LabelControl();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.cmbFields.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// cmbFields
			// 
			this.cmbFields.Location = new System.Drawing.Point(12, 33);
			this.cmbFields.Name = "cmbFields";
			this.cmbFields.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbFields.Size = new System.Drawing.Size(155, 20);
			this.cmbFields.TabIndex = 0;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(92, 59);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "übernehmen";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// lblColumn
			// 
			this.lblColumn.Location = new System.Drawing.Point(12, 14);
			this.lblColumn.Name = "lblColumn";
			this.lblColumn.Size = new System.Drawing.Size(71, 13);
			this.lblColumn.TabIndex = 2;
			this.lblColumn.Text = "Spalte wählen:";
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(8, 59);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "abbrechen";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmChooseColumn
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(180, 92);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblColumn);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.cmbFields);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmChooseColumn";
			this.Text = "Spalte wählen";
			this.Load += new System.EventHandler(this.frmChooseColumn_Load);
			((System.ComponentModel.ISupportInitialize)(this.cmbFields.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
