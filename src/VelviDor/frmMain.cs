/*
 * Shows the program's main window, whose menu opens the connections list or the About box as modal
 * dialogs and whose exit item closes the window. One AppSettings object, taken in the constructor,
 * is handed unchanged to every dialog and is used on load for styling and the title.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VelviDor
{
    /// <summary>
    /// Main window: its menu opens the connections list and the About box, and ends the program.
    /// </summary>
    public class frmMain : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Settings from the constructor; each dialog opened from the menu receives this same
        /// instance.
        /// </summary>
        private AppSettings mclsAppSettings = null;

        private System.ComponentModel.IContainer components = null;
        private MenuStrip mnuMain;
        private ToolStripMenuItem mnuConnections;
        private ToolStripMenuItem mnuAbout;
        private ToolStripMenuItem mnuExit;

        public frmMain(AppSettings clsX)
        {
            // InitializeComponent runs first so the menu exists; the settings are read only later,
            // in the Load handler.
            this.InitializeComponent();
            this.mclsAppSettings = clsX;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            this.mclsAppSettings.SetupForm(this);
            this.Text = this.mclsAppSettings.AppName;
        }

        private void mnuConnections_Click(object sender, EventArgs e)
        {
            this.ShowForm(new frmConnections(this.mclsAppSettings));
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            this.ShowForm(new frmAbout(this.mclsAppSettings));
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the form modally with this window as owner and disposes it once ShowDialog
        /// returns, so each click builds and releases a fresh dialog.
        /// </summary>
        private void ShowForm(Form frmX)
        {
            using (frmX)
            {
                frmX.ShowDialog(this);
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
            this.mnuMain = new MenuStrip();
            this.mnuConnections = new ToolStripMenuItem();
            this.mnuAbout = new ToolStripMenuItem();
            this.mnuExit = new ToolStripMenuItem();
            this.mnuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new ToolStripItem[] { this.mnuConnections, this.mnuAbout, this.mnuExit });
            this.mnuMain.Location = new Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.TabIndex = 0;
            // 
            // mnuConnections
            // 
            this.mnuConnections.Name = "mnuConnections";
            this.mnuConnections.Text = "Verbindungen...";
            this.mnuConnections.Click += new EventHandler(this.mnuConnections_Click);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.Text = "Info...";
            this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
            // 
            // mnuExit
            // 
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.Text = "Beenden";
            this.mnuExit.Click += new EventHandler(this.mnuExit_Click);
            // 
            // frmMain
            // 
            this.ClientSize = new Size(640, 400);
            this.Controls.Add(this.mnuMain);
            this.MainMenuStrip = this.mnuMain;
            this.Name = "frmMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "VelviDor";
            this.Load += new EventHandler(this.frmMain_Load);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
