/*
 * Typed view over the shared IniFileHandler for a property grid. Each getter reads its key,
 * converts it through DataHandler and falls back to a default when the key is absent. Each setter
 * stores the value under the same key and marks the handler modified. Nothing reaches disk until
 * the handler's Write runs. Browsable(false) hides the skin name from the grid.
 */
using ZallaFen;
using System.ComponentModel;

namespace VelviDor
{
	public class IniValues
	{
		#region declarations
		private	IniFileHandler	mclsIniFileHandler;
		#endregion
		#region constructer
		public IniValues(IniFileHandler clsX)
		{
			this.mclsIniFileHandler = clsX;
		}
		#endregion
		#region properties
		[Category("Skin")]
		[Browsable(false)]
		[Description("Eingestellte Skin Name")]
		public string CurrentSkinName
		{
			// McSkin is used when the ini has no entry.
			get{return DataHandler.CString(this.mclsIniFileHandler.GetValue("CurrentSkinName", AppSettings.cSkinMcSkin));}
			set{this.mclsIniFileHandler.SetValue("CurrentSkinName", value);}
		}
		[Category("Menü")]
		[Description("Laden der Layout Einstellungen")]
		public bool Bar_Layout_speichern
		{
			get{return DataHandler.CBoolean(this.mclsIniFileHandler.GetValue("SaveBarLayout", true));}
			set{this.mclsIniFileHandler.SetValue("SaveBarLayout", value);}
		}
		[Description("Erweiterte Fehlermeldungen")]
		[Category("Fehlermeldungen")]
		public bool Erweiterte_Fehlermeldungen
		{
			get{return DataHandler.CBoolean(this.mclsIniFileHandler.GetValue("ShowAdvancedErrorMessages", false));}
			set{this.mclsIniFileHandler.SetValue("ShowAdvancedErrorMessages", value);}
		}
		[Category("Pivotfelder")]
		[Description("Datumsfelder in Intervallen anzeigen")]
		public bool Datumsfelder_Intervalle
		{
			get{return DataHandler.CBoolean(this.mclsIniFileHandler.GetValue("ShowDateTimeFieldsInIntervalls", false));}
			set{this.mclsIniFileHandler.SetValue("ShowDateTimeFieldsInIntervalls", value);}
		}
		#endregion
	}
}
