/*
 * Shows a fixed-size, screen-centred dialog with the application version and static contact
 * labels. The constructor builds the controls and keeps the settings object. The Load handler then
 * applies the form setup and writes the version text, so the settings must be passed in before the
 * form is shown. Clicking the blue email label hands a mailto URI to the shell.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace VelviDor
{
    /// <summary>
    /// About box showing the application version and fixed contact labels; the settings object
    /// supplies form setup and the version text.
    /// </summary>
    public class frmAbout : DevExpress.XtraEditors.XtraForm
    {
        private AppSettings mclsAppSettings = null;
        private DataTable dtRecords = null;

        private System.ComponentModel.IContainer components = null;
        private LabelControl labelControl1;
        private LabelControl txtVersion;
        private LabelControl labelControl3;
        private LabelControl txtContact;
        private LabelControl txtContact2;
        private LabelControl txtTelephone;
        private LabelControl txtEmail;

        ZallaFen.SDEncryption encrypt = new ZallaFen.SDEncryption();

        public frmAbout(AppSettings clsX)
        {
            this.InitializeComponent();
            // This is stored after InitializeComponent, and nothing reads it until Load. Passing
            // null makes Load throw.
            this.mclsAppSettings = clsX;
        }

        private void frmAbout_Load(object sender, EventArgs e)
        {
            this.mclsAppSettings.SetupForm(this);

            this.txtVersion.Text = this.mclsAppSettings.AppVersion.ToString();
        }

        /// <summary>
        /// Opens the default mail client through a mailto URI built from the label text. Any
        /// failure, such as no registered mail handler, is swallowed so a click never raises an
        /// error.
        /// </summary>
        private void txtEmail_Click(object sender, EventArgs e)
        {
            try
            {
                // The label text is appended unencoded, so the URI is exactly "mailto:" followed
                // by whatever the label shows.
                Process.Start("mailto:" + this.txtEmail.Text);
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new LabelControl();
            this.txtVersion = new LabelControl();
            this.labelControl3 = new LabelControl();
            this.txtContact = new LabelControl();
            this.txtContact2 = new LabelControl();
            this.txtTelephone = new LabelControl();
            this.txtEmail = new LabelControl();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new Point(16, 25);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(35, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Version";
            // 
            // txtVersion
            // 
            this.txtVersion.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtVersion.Location = new Point(110, 22);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new Size(0, 13);
            this.txtVersion.TabIndex = 0;
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new Point(16, 71);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new Size(37, 13);
            this.labelControl3.TabIndex = 2;
            this.labelControl3.Text = "Kontakt";
            // 
            // txtContact
            // 
            this.txtContact.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtContact.Location = new Point(110, 71);
            this.txtContact.Name = "txtContact";
            this.txtContact.Size = new Size(78, 13);
            this.txtContact.TabIndex = 3;
            this.txtContact.Text = "ZenlaVik Software";
            // 
            // txtContact2
            // 
            this.txtContact2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtContact2.Location = new Point(110, 97);
            this.txtContact2.Name = "txtContact2";
            this.txtContact2.Size = new Size(90, 13);
            this.txtContact2.TabIndex = 4;
            this.txtContact2.Text = "Max Beispiel BSc.";
            // 
            // txtTelephone
            // 
            this.txtTelephone.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtTelephone.Location = new Point(110, 123);
            this.txtTelephone.Name = "txtTelephone";
            this.txtTelephone.Size = new Size(97, 13);
            this.txtTelephone.TabIndex = 5;
            this.txtTelephone.Text = "+00 (0) 0000 00000";
            // 
            // txtEmail
            // 
            this.txtEmail.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtEmail.Appearance.ForeColor = Color.Blue;
            this.txtEmail.Appearance.Options.UseForeColor = true;
            this.txtEmail.Cursor = Cursors.Hand;
            this.txtEmail.Location = new Point(110, 149);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new Size(91, 13);
            this.txtEmail.TabIndex = 6;
            this.txtEmail.Text = "office@contact.example";
            this.txtEmail.Click += new EventHandler(this.txtEmail_Click);
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(296, 193);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.txtTelephone);
            this.Controls.Add(this.txtContact2);
            this.Controls.Add(this.txtContact);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "VelviDor";
            this.Load += new EventHandler(this.frmAbout_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
