using System;
using System.Collections.Generic;

namespace ZallaFen
{
	/// <summary>
	/// Parameters in the form "Key=Value|Key=Value". A value runs to the next '|'; keys compare without case.
	/// </summary>
	public class ParamString
	{
		private List<KeyValuePair<string, string>> mlstParams = new List<KeyValuePair<string, string>>();

		public ParamString(string sParams)
		{
			foreach (string sPart in (sParams ?? "").Split('|'))
			{
				int iPos = sPart.IndexOf('=');
				if (iPos > 0)
					this.SetValue(sPart.Substring(0, iPos), sPart.Substring(iPos + 1));
			}
		}
		private int IndexOf(string sName)
		{
			return this.mlstParams.FindIndex(p => string.Equals(p.Key, sName, StringComparison.OrdinalIgnoreCase));
		}
		public string GetValue(string sName)
		{
			int iNo = this.IndexOf(sName);
			return iNo == -1 ? null : this.mlstParams[iNo].Value;
		}
		public string GetValue(string sName, string sDefault)
		{
			return this.GetValue(sName) ?? sDefault;
		}
		public void SetValue(string sName, object value)
		{
			int iNo = this.IndexOf(sName);
			if (iNo == -1)
				this.mlstParams.Add(new KeyValuePair<string, string>(sName, DataHandler.CString(value)));
			else
				this.mlstParams[iNo] = new KeyValuePair<string, string>(this.mlstParams[iNo].Key, DataHandler.CString(value));
		}
		public override string ToString()
		{
			return string.Join("|", this.mlstParams.ConvertAll(p => p.Key + "=" + p.Value));
		}
	}
}
