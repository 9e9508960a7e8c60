/*
 * Keeps ini settings in memory as name/value items and loads and saves them through
 * AnsiFileHandler in a pipe-separated key=value line format. Read replaces the list and remembers
 * the path, which Write later overwrites, so Read must run before Write. GetValue and SetValue
 * match names without regard to case. SetValue adds unknown names and sets IsModified, and Write
 * clears it. Errors are swallowed or rethrown wrapped, as enuExHandling selects.
 */
using System;
using System.Collections;
using System.IO;

namespace ZallaFen
{
	public class IniFileHandler
	{
	#region Declarations
		private	ArrayList	marrIniValues = new ArrayList();
		private	string		msIniFilePath = null;
		private	bool		mbIsModified = false;
		public enum enuExHandling{ExIgnore=0, ExThrow=2}
		private class IniItem
		{
			private	string		msFieldname;
			private int			miTypeCode = 0;
			private object		mobjValue = "";
			private string		msComment = "";

			public IniItem()
			{
			}
			public string Fieldname
			{
				get{return this.msFieldname;}
				set{this.msFieldname = value;}
			}
			public int TypeCode
			{
				get{return this.miTypeCode;}
				set{this.miTypeCode = value;}
			}
			public object Value
			{
				get{return this.mobjValue;}
				set{this.mobjValue = value;}
			}
			public string Comment
			{
				get{return msComment;}
				set{msComment=value;}
			}
		}
	#endregion
	#region constructer
			public IniFileHandler()
			{
		}
	#endregion
	#region methods
		public object GetValue(string Fieldname, object DefaultValue)
		{
			return this.GetValue(Fieldname,DefaultValue,enuExHandling.ExIgnore);
		}
		public object GetValue(string Fieldname, object DefaultValue,enuExHandling iOnEx)
		{
			// A missing name is thrown into the local catch; in ExIgnore mode the default is
			// returned, while ExThrow surfaces it wrapped.
			object oRetVal = DefaultValue;
			try 
			{
				int iNo = GetItemIndex(Fieldname);
				if (iNo == -1) 
				{
					throw new Exception("Item " + Fieldname + " not found !");
				}
				IniItem clsX = this.marrIniValues[iNo] as IniItem;
				oRetVal = clsX.Value;
			}
			catch(Exception exc)
			{
				this.HandleException(exc, iOnEx);
			}
			return oRetVal;
		}
		public bool IsModified
		{
			get{return this.mbIsModified;}
			set{this.mbIsModified=value;}
		}
		public	void SetValue(string Fieldname, object Value)
		{
			try
			{
				int iNo = GetItemIndex(Fieldname);
				if (iNo == -1) 
				{
					IniItem clsX = new IniItem();
					clsX.Fieldname = Fieldname;
					clsX.Value = Value;
					this.marrIniValues.Add(clsX);
				}
				else
				{
					IniItem clsX = marrIniValues[iNo] as IniItem;
					clsX.Value = Value;
				}
				this.mbIsModified = true;
			}
			catch(Exception exc)
			{
				// SetValue always rethrows its errors wrapped.
				this.HandleException(exc, enuExHandling.ExThrow);
			}
		}


		private int GetItemIndex(string Fieldname)
		{
			for (int i=0;i<this.marrIniValues.Count;i++)
			{
				IniItem clsX = this.marrIniValues[i] as IniItem;
				// Linear search: "SaveBarLayout" matches "savebarlayout", and the first match
				// wins.
				if (clsX.Fieldname.ToLower() == Fieldname.ToLower())
				{
					return i;
				}
			}
			return  -1;
		}
		public void Read(string Path, enuExHandling iOnEx)
		{
			AnsiFileHandler.Reader reader = null;
			try
			{
				this.msIniFilePath = Path;
				// The old list is dropped first, so a failed read leaves only the items parsed
				// before the error.
				this.marrIniValues = new ArrayList();

				reader = new AnsiFileHandler.Reader(Path);
				// The first line is the header that Write emits. Blank lines and lines starting
				// with ";" are skipped, and only ParamId and Val are taken from each parsed line.
				string sRec = reader.ReadLine();  // Ersten Satz übergehen
				while ((sRec=reader.ReadLine()) != null)
				{
					if (sRec.Length > 0)
					{
						if (sRec.StartsWith(";") == false)
						{
							ParamString prmX = new ParamString(sRec);
							IniItem clsX = new IniItem();
							clsX.Fieldname = prmX.GetValue("ParamId").ToString();
							clsX.Value	= prmX.GetValue("Val");
							marrIniValues.Add(clsX);
						}
					}
				}
			}
			catch (Exception exc)
			{
				this.HandleException(exc,iOnEx);
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
			}
		}
		public void Write(enuExHandling iOnEx)
		{
			AnsiFileHandler.Writer writer = null;
			try
			{
				// Create mode overwrites the file from scratch with the current list.
				writer = new AnsiFileHandler.Writer(this.msIniFilePath);
				writer.WriteLine("FileType=INI|FileVersion=2.00");
				foreach (IniItem	clsX in this.marrIniValues)
				{
					// For example, SaveBarLayout set to true becomes
					// "ParamId=SaveBarLayout|Type=0|Val=True"; Type is 0 for every item because
					// nothing assigns TypeCode.
					string sVal = "ParamId=" + clsX.Fieldname + 
						"|Type=" + clsX.TypeCode.ToString() +
						"|Val=" + clsX.Value;
					writer.WriteLine(sVal);
				}
				this.mbIsModified = false;
			}
			catch (Exception exc)
			{
				this.HandleException(exc,iOnEx);
			}
			finally
			{
				if (writer != null)
				{
					writer.Dispose();
				}
			}
		}
		private void HandleException(Exception ex, enuExHandling iFct)
		{
			if (ex != null)
			{
				switch (iFct)
				{
					case enuExHandling.ExThrow:
						// ExThrow keeps the original as inner exception with the same message; any
						// other mode drops it.
						throw new Exception(ex.Message,ex);
					default: 
						// Ignoriere Exception
						ex=null;
						break;
				}
			}
		}
	#endregion
	}
}
