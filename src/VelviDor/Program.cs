using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using ExceptionHandling;
using ZallaFen;

namespace VelviDor
{
    public static class Program
    {
        /// <summary>
        /// Checks the licence, then opens the main window, or with ConfigFile="path" (as DataAnalyzer starts the
        /// program) the configured data source in the pivot window alone.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            Start(args);
        }

        /// <summary>
        /// Started through a path with backslashes (as DataAnalyzer starts it), Mono looks for the program's
        /// assemblies in the folder above the program's; they are loaded from the program's folder instead.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs e)
        {
            string sFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), new AssemblyName(e.Name).Name + ".dll");
            return File.Exists(sFile) ? Assembly.LoadFrom(sFile) : null;
        }

        private static void Start(string[] args)
        {
            AppSettings.AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            AppSettings.ConnectionsPath = AppSettings.AppPath + "\\Connections.dat";
            AppSettings.RegistryPath = "VelviDor";

            AppSettings clsSettings = new AppSettings();
            clsSettings.IniFileHandler.Read(AppSettings.AppPath + "\\VelviDor.ini", IniFileHandler.enuExHandling.ExIgnore);
            if (clsSettings.InstallLicense(AppSettings.AppPath + "\\VelviDor.lic") == false)
            {
                return;
            }
            clsSettings.StoreVersionInRegistry();
            clsSettings.StoreApplicationPathInRegistry();

            string sConfigFile = null;
            foreach (string sArg in args)
            {
                if (sArg.StartsWith("ConfigFile=", StringComparison.OrdinalIgnoreCase))
                {
                    sConfigFile = sArg.Substring("ConfigFile=".Length).Trim('"');
                }
            }
            Form frmStart = sConfigFile == null ? new frmMain(clsSettings) : OpenConfigFile(clsSettings, sConfigFile);
            if (frmStart != null)
            {
                Application.Run(frmStart);
            }

            clsSettings.ConnectionsFileHandler.Dispose();
            if (clsSettings.IniFileHandler.IsModified)
            {
                clsSettings.IniFileHandler.Write(IniFileHandler.enuExHandling.ExIgnore);
            }
        }

        /// <summary>
        /// Opens the data source of a config file as DataAnalyzer writes it (Key=Value lines) and remembers the
        /// connection in the connections file. Returns the pivot window, or null when the source can't be opened.
        /// </summary>
        private static Form OpenConfigFile(AppSettings clsSettings, string sConfigFile)
        {
            try
            {
                ParamString clsParams = new ParamString("");
                foreach (string sLine in File.ReadAllLines(sConfigFile))
                {
                    int iPos = sLine.IndexOf('=');
                    if (iPos > 0)
                    {
                        clsParams.SetValue(sLine.Substring(0, iPos), sLine.Substring(iPos + 1));
                    }
                }
                if (DataHandler.CBoolean(clsParams.GetValue("KeepConfigFile", "")) == false)
                {
                    File.Delete(sConfigFile);
                }
                // DataAnalyzer writes the name of its daConnectionType, whose numbers are DbConnections.ConnectionType's.
                clsParams.SetValue("ConnectionType", (int)Enum.Parse(typeof(DataAnalyzer.daConnectionType), clsParams.GetValue("ConnectionType", ""), true));

                DbConnections clsDB = new DbConnections(clsParams);
                if (clsDB.TestConnection() == false)
                {
                    clsSettings.DisplayMessage("Fehler beim Erstellen der Verbindung!", MessageBoxIcon.Exclamation);
                    return null;
                }
                DataTable tblData = clsDB.SQLQuery != "" ? clsDB.Query(clsDB.SQLQuery, ExHandler.enuExHandling.HandleDialog) : clsDB.Query(ExHandler.enuExHandling.HandleDialog);
                clsDB.CloseConnection();
                if (tblData == null)
                {
                    clsSettings.DisplayMessage("Fehler beim Erstellen der Daten!", MessageBoxIcon.Exclamation);
                    return null;
                }

                string sDescription = clsDB.TableName != "" ? clsDB.TableName : clsDB.DataSource;
                Guid objGUID = Guid.NewGuid();
                string sLineOut = DataHandler.CInt(clsDB.ConnectionKind) + "#" + sDescription + "#" + clsDB.ParamString.ToString() + "#" + objGUID.ToString();
                clsSettings.ConnectionsFileHandler.WriteLine(new SDEncryption().Encrypt(sLineOut));

                frmPivotGrid frmPivot = new frmPivotGrid(clsSettings, sDescription, clsParams.GetValue("XMLConfigFile", ""), tblData);
                frmPivot.ConnectionID = objGUID;
                return frmPivot;
            }
            catch (Exception ex)
            {
                clsSettings.ExHandler.ShowException(ex);
                return null;
            }
        }
    }
}
