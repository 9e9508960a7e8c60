/*
 * Central per-application settings object: it holds the app name, version, icon, image lists and
 * license expiry, and it creates the ini values view, the exception handler, the localized message
 * lookup and the connections log writer lazily on first use. The static paths AppPath,
 * ConnectionsPath and RegistryPath must be assigned before the members that use them.
 * ConnectionsFileHandler opens ConnectionsPath, and the registry methods write under a subkey of
 * HKCU\Software named by RegistryPath. InstallLicense reads or creates the license file, extends
 * AppName with a suffix and sets ValidUntil. Because AppName also titles every message box and the
 * exception dialog, that suffix shows up everywhere afterward.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using ZallaFen;
using ExceptionHandling;
using Microsoft.Win32;
using DevExpress.XtraEditors;

namespace VelviDor
{
	public class AppSettings
	{
		#region Konstanten
		public const string cSkinCaramel = "Caramel";
		public const string cSkinPumpkin = "Pumpkin";
		public const string cSkinMoneyTwins = "Money Twins";
		public const string cSkinLilian = "Lilian";
		public const string cSkinBlack = "Black";
		public const string cSkinBlue = "Blue";
		public const string cSkinOffice2007Blue = "Office 2007 Blue";
		public const string cSkinOffice2007Black = "Office 2007 Black";
		public const string cSkinOffice2007Green = "Office 2007 Green";
		public const string cSkinOffice2007Silver = "Office 2007 Silver";
		public const string cSkinOffice2007Pink = "Office 2007 Pink";
		public const string cSkinLiquidSky = "Liquid Sky";
		public const string cSkinStardust = "Stardust";
		public const string cSkinValentine = "Valentine";
		public const string cSkinSpringtime = "Springtime";
		public const string cSkinDarkSide = "Dark Side";
		public const string cSkinMcSkin = "McSkin";

		public const string csDatabaseTypeExcel		= "MS Excel";
		public const string csDatabaseTypeSQL			= "MS SQL Server";
		public const string csDatabaseTypeAccess		= "MS Access";
		public const string csDatabaseTypeMySQL		= "MySQL";
		#endregion
		#region Declarations
		private System.Windows.Forms.ImageList mImageList16;
		private System.Windows.Forms.ImageList mImageList32;
		/// <summary>
		/// The one IniFileHandler whose loaded values IniValues reads and writes; nothing is loaded
		/// until Read is called on it.
		/// </summary>
		private	IniFileHandler	mclsIniFileHandler = new IniFileHandler();
		private string	msAppName = "VelviDor";
		private bool	mbIsDemoVersion = true;
		/// <summary>
		/// Starts at yesterday, so ValidUntil already lies in the past until InstallLicense
		/// succeeds.
		/// </summary>
		private DateTime mdValidUntil = DateTime.Today.AddDays(-1);
		private	ExHandler		mclsExHandler = new ExHandler();
	
		private System.Resources.ResourceManager mResourceManager = null;
		private Icon	mAppIconSmall = null;
		private	IniValues mclsIniValues = null;

		private AnsiFileHandler.Writer clsConnectionsFileHandler = null;
		/// <summary>
		/// Not set here; ConnectionsPath and RegistryPath must be assigned before
		/// ConnectionsFileHandler or the registry methods are used.
		/// </summary>
		public static string AppPath = null;
		public static string BarLayoutPath = null;
		public static string ConnectionsPath = null;
		public static string RegistryPath;
		#endregion
		#region constructer
		public AppSettings()
		{
		}
		#endregion
		#region properties
		public string AppName
		{
			get{return this.msAppName;}
			set{this.msAppName=value;}
		}
		public IniFileHandler IniFileHandler
		{
			get{return this.mclsIniFileHandler;}
		}
		public System.Version AppVersion
		{
			get{return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;}
		}
		public System.Drawing.Icon AppIconSmall
		{
			get{
				// Loaded once from the embedded icon resource; if the stream is missing or invalid
				// the exception is ignored and the field stays null, so every later get tries
				// again and may return null.
				if (this.mAppIconSmall == null)
				{
					Icon icoX = null;
					try
					{
						using (Stream stmX = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("VelviDor.ZenlaVik.ico"))
						{
							icoX = new Icon(stmX);
						}
					}
					catch (Exception ) {} // Exception können hier ignoriert werden -> wir verwenden einfach den Std.-Icon
					
					if (icoX != null) 
					{
						this.mAppIconSmall = icoX;				
					}
				}
				return this.mAppIconSmall;
			}
			// Setting null makes the next get reload the embedded icon.
			set{this.mAppIconSmall = value;}
		}
		public ImageList ImageList16
		{
			get{return this.mImageList16;}
			set{this.mImageList16 = value;}
		}
		public ImageList ImageList32
		{
			get{return this.mImageList32;}
			set{this.mImageList32 = value;}
		}
		public DateTime ValidUntil
		{
			get{return this.mdValidUntil;}
			set{this.mdValidUntil=value;}
		}
		public IniValues IniValues
		{
			get{
				if (this.mclsIniValues == null)
				{
					// IniValues holds no copies; each of its properties goes straight to this
					// shared handler.
					this.mclsIniValues = new IniValues(this.mclsIniFileHandler);
				}
				return this.mclsIniValues;
			}
		}
		public ExHandler ExHandler
		{
			get
			{
				// Refreshed on every access so the dialog title follows the current AppName (e.g.
				// after the DEMO suffix) and the advanced-message flag follows the ini setting.
				this.mclsExHandler.DialogTitle = this.AppName;
				this.mclsExHandler.AdvancedErrorMessages = this.IniValues.Erweiterte_Fehlermeldungen;
				return this.mclsExHandler;
			}
		}
		private System.Resources.ResourceManager ResourceExMessages
		{
			get 
			{
				try 
				{
					// Cached after first creation; a missing resource set surfaces later from
					// GetString, which GetMessage catches.
					if (this.mResourceManager != null)
						return this.mResourceManager;
					this.mResourceManager = new System.Resources.ResourceManager(Routines.AppBaseName() + ".ExMessages", System.Reflection.Assembly.GetExecutingAssembly());
					return this.mResourceManager;
				}
				catch (Exception exc)
				{
					this.ExHandler.ShowException(exc);
					return null;
				}
			}
		}
		public AnsiFileHandler.Writer ConnectionsFileHandler
		{
			get
			{
				if (this.clsConnectionsFileHandler==null)
				{
					// Opened lazily in Append mode so earlier lines are kept; the writer is shared
					// for this object's life, and assigning null through the setter makes the next
					// get open a new one.
					this.clsConnectionsFileHandler = new AnsiFileHandler.Writer(ConnectionsPath,System.IO.FileMode.Append);
				}
				return this.clsConnectionsFileHandler;
			}
			set
			{
				this.clsConnectionsFileHandler = value;
			}
		}
		#endregion
		#region methods
		public string GetMessage(string ID)
		{
			// Empty strings make any $1/$2 placeholders disappear.
			return this.GetMessage(ID,"","");
		}
		public string GetMessage(string ID,object vParam1, object vParam2)
		{
			string sMessage = null;
			try
			{
				// Lookup then substitution: a resource text "Datei $1 fehlt|$2" with "a.ini" and
				// "x" becomes "Datei a.ini fehlt", a line break, then "x". An unknown ID comes
				// back unchanged.
				if (ResourceExMessages != null)
					sMessage = this.ResourceExMessages.GetString(ID);
				if (sMessage == null)
					sMessage = ID;
				else
				{
					sMessage = sMessage.Replace("$1", vParam1.ToString());
					sMessage = sMessage.Replace("$2", vParam2.ToString());
					sMessage = sMessage.Replace("|", "\n");
				}
			}
			catch (Exception exc)
			{
				// A failed lookup or a null parameter is ignored and the raw ID is returned
				// instead of an error.
				this.mclsExHandler.HandleException(exc, ExHandler.enuExHandling.ExIgnore);
				sMessage = ID;
			}
			return sMessage;
		}
		public void DisplayMessage(string msg)
		{
			// Captions default to AppName, including any suffix InstallLicense appended.
			XtraMessageBox.Show(msg, this.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		public void DisplayMessage(string msg, MessageBoxIcon icon)
		{
			XtraMessageBox.Show(msg, this.AppName, MessageBoxButtons.OK, icon); 
		}
		public void DisplayMessage(string msg, string caption)
		{
			XtraMessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information); 
		}
		public void DisplayMessage(string msg, string caption, MessageBoxIcon icon)
		{
			XtraMessageBox.Show(msg, caption, MessageBoxButtons.OK, icon); 
		}
		public void SetupForm(XtraForm frmX)
		{
			// The cast only routes to the Form overload.
			this.SetupForm((Form) frmX);
		}
		public void SetupForm(Form frmX)
		{
			try 
			{
				// The icon is applied only when one could be loaded; otherwise the form keeps its
				// default icon, and any error is ignored.
				if (this.AppIconSmall != null)
					frmX.Icon = this.AppIconSmall;
			}
			catch { }							
		}
		/// <summary>
		/// Prüft die Lizenz -> Einlesen der LizenzDatei
		/// </summary>
		public bool InstallLicense(string sicenceFile)
		{
			bool blnLicenseOk = false;
			try
			{
				SDEncryption	clsEncrypt = new SDEncryption();
				string	sLicense = "";
				string	sMsg	= "Willkommen in der DEMO zum DalbeNix ";

				//	Prüfen ob LicenseFile vorhanden
				if (System.IO.File.Exists(sicenceFile) == true)
				{	
					System.IO.StreamReader	rdrX		= new StreamReader(sicenceFile,System.Text.Encoding.Default);
					sLicense		= rdrX.ReadToEnd();
					rdrX.Close();

					String[]		strValue	= System.Text.RegularExpressions.Regex.Split(sLicense,"\r\n|\r|\n");
					// The file holds a plain label line, an encrypted code and an encrypted expiry
					// date; fewer than three lines leaves the result false and shows nothing.
					if (strValue.Length > 2)
					{
						string		sProg			= strValue[0]; 
						string		sCode			= clsEncrypt.Decrypt(strValue[1]);
						string		sValidUntil		= clsEncrypt.Decrypt(strValue[2]);

						// The label is appended to AppName even if the license then turns out to
						// be expired.
						this.msAppName = this.msAppName + " " + sProg;

						//	wenn Demokode dann Tagesdatum prüfen
						if (sCode == "999999")
						{
							// The code 999999, also written for a new demo file, takes the demo
							// branch. Only a date before today fails, so the expiry day itself
							// still passes.
							if (DataHandler.CDate(sValidUntil) < DateTime.Today)
							{
								sMsg = "Ihr DEMO Zeitraum ist abgelaufen !" + Environment.NewLine +
									"Wenn Sie die Anwendung weiterhin nutzen wollen, melden Sie sich bei uns: office@vendor.example" ;
							}
							else
							{
								blnLicenseOk = true;
								this.mdValidUntil = DataHandler.CDate(sValidUntil);
								// Warns within 14 days of expiry: with expiry 10 days away, expiry
								// minus 14 lies before today and the warning is added; at exactly
								// 14 days away it is not.
								if (DataHandler.CDate(sValidUntil).AddDays(-14) < DateTime.Today)
								{
									sMsg = sMsg + Environment.NewLine + "Achtung: " + Environment.NewLine +
										"Ihre Lizenz läuft nur noch bis zum " + sValidUntil;
								}
							}
							this.DisplayMessage(sMsg);
						}
						else if (DataHandler.CDate(sValidUntil) < DateTime.Today)
						{
							sMsg = "Ihre Lizenz ist abgelaufen !" + Environment.NewLine +
								"Bitte wenden Sie sich an: office@vendor.example";
						}					
						else
						{
							blnLicenseOk = true;
							this.mdValidUntil = DataHandler.CDate(sValidUntil);
							if (DataHandler.CDate(sValidUntil).AddDays(-14) < DateTime.Today)
							{
								sMsg = sMsg + Environment.NewLine + "Achtung: " + Environment.NewLine +
									"Ihre Lizenz läuft nur noch bis zum " + sValidUntil;
							}
						}
					}
				}
					// wenn nicht dann Datei erzeugen
				else
				{
					// No file: writes a new demo license valid for 30 days in the same three-line
					// layout, accepts it at once and shows the welcome text.
					sLicense = "*** DEMO ***" + Environment.NewLine +
						clsEncrypt.Encrypt("999999") + Environment.NewLine +
						clsEncrypt.Encrypt(DateTime.Today.AddDays(30).ToShortDateString());
					System.IO.StreamWriter wrtX = new StreamWriter(sicenceFile,false,System.Text.Encoding.Unicode);
					wrtX.Write(sLicense);
					wrtX.Close();

					this.msAppName = this.msAppName + " *** DEMO ***";
					this.mdValidUntil = DateTime.Today.AddDays(30);
					blnLicenseOk = true;
					this.DisplayMessage(sMsg);
				}
			}
			catch (Exception exc)
			{
				// Any exception, e.g. an unreadable file, a failing decryption or an unparsable
				// date, is shown to the user and makes the result false.
				this.DisplayMessage("Fehler bei der Lizenzabfrage !" + Environment.NewLine + exc.Message);
				blnLicenseOk = false;
			}
			return blnLicenseOk;
		}
		public void StoreVersionInRegistry()
		{
			try 
			{
				// Makes sure the RegistryPath subkey exists under HKCU\Software, then writes
				// Version only when the stored string differs from the assembly version; registry
				// errors are swallowed.
				RegistryKey RK = Registry.CurrentUser.OpenSubKey("Software", true);
				if (RK.GetValue(RegistryPath) == null)
					RK.CreateSubKey(RegistryPath).Close();

				RegistryKey	RKN = RK.OpenSubKey(RegistryPath, true);
				string sVersion = AppVersion.ToString();
				string sValue = DataHandler.CString(RKN.GetValue("Version"));  
				if (sValue != sVersion)
					RKN.SetValue("Version",AppVersion);
				RKN.Close();
				RK.Close();
			}
			catch {}
		}
		public void StoreApplicationPathInRegistry()
		{
			try 
			{
				RegistryKey RK = Registry.CurrentUser.OpenSubKey("Software", true);
				if (RK.GetValue(RegistryPath) == null)
					RK.CreateSubKey(RegistryPath).Close();

				RegistryKey	RKN = RK.OpenSubKey(RegistryPath, true);
				// Same pattern as StoreVersionInRegistry: AppPath is written only when it differs
				// from the stored value.
				string sValue = DataHandler.CString(RKN.GetValue("AppPath"));  
				if (sValue != AppPath)
					RKN.SetValue("AppPath",AppPath);
				RKN.Close();
				RK.Close();
			}
			catch {}
		}
		#endregion
	}
}
