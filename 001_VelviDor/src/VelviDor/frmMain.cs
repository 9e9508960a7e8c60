using System;
using System.Windows.Forms;

namespace VelviDor
{
    /// <summary>
    /// Main window: its menu opens the connections list and the About box, and ends the program.
    /// </summary>
    public class frmMain : DevExpress.XtraEditors.XtraForm
    {
        private AppSettings mclsAppSettings = null;
        private MenuStrip mnuMain;

        public frmMain(AppSettings clsX)
        {
            this.mclsAppSettings = clsX;
            this.mnuMain = new MenuStrip();
            this.mnuMain.Items.Add("Verbindungen...", null, (s, e) => this.ShowForm(new frmConnections(this.mclsAppSettings)));
            this.mnuMain.Items.Add("Info...", null, (s, e) => this.ShowForm(new frmAbout(this.mclsAppSettings)));
            this.mnuMain.Items.Add("Beenden", null, (s, e) => this.Close());
            this.Controls.Add(this.mnuMain);
            this.MainMenuStrip = this.mnuMain;
            this.ClientSize = new System.Drawing.Size(640, 400);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = this.mclsAppSettings.AppName;
            this.mclsAppSettings.SetupForm(this);
        }

        private void ShowForm(Form frmX)
        {
            using (frmX)
            {
                frmX.ShowDialog(this);
            }
        }
    }
}
