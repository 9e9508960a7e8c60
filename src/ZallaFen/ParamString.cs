/*
 * Parses a pipe-separated list of Key=Value pairs into an ordered list, lets callers read, add or
 * replace values by case-insensitive key, and writes the list back in the same format.
 */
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
			foreach (string sPart in sParams.Split('|'))
			{
				int iPos = sPart.IndexOf('=');
				// Parts without '=' or with an empty key are dropped, and the value keeps any
				// later '=', so "x=a=b" stores a=b under x.
				if (iPos > 0)
					this.SetValue(sPart.Substring(0, iPos), sPart.Substring(iPos + 1));
			}
		}
		private int IndexOf(string sName)
		{
			for (int i = 0; i < this.mlstParams.Count; i++)
			{
				if (string.Equals(this.mlstParams[i].Key, sName, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}
		public string GetValue(string sName)
		{
			int iNo = this.IndexOf(sName);
			return iNo == -1 ? null : this.mlstParams[iNo].Value;
		}
		public string GetValue(string sName, string sDefault)
		{
			string sValue = this.GetValue(sName);
			if (sValue == null)
				return sDefault;
			return sValue;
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
			string sRet = "";
			for (int i = 0; i < this.mlstParams.Count; i++)
			{
				if (i > 0)
					sRet += "|";
				sRet += this.mlstParams[i].Key + "=" + this.mlstParams[i].Value;
			}
			return sRet;
		}
	}
}
