/*
 * Custom formatter that turns any argument into its ToString text, with every underscore replaced
 * by a space.
 */
using System;

namespace VelviDor
{  
	/// <summary>
    /// Format the strings
	/// </summary>
	public class SettingsGridFormater: IFormatProvider, ICustomFormatter
	{
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
		    string str = arg.ToString();
		    str=str.Replace("_"," ");
		    return str;
		}

		public object GetFormat(Type formatType)
		{
		    return this;
		}
	}
}
