using System.Collections.Generic;
using Microsoft.Win32;

namespace ZallaFen.ODBCManager
{
	/// <summary>
	/// An installed ODBC driver
	/// </summary>
	public class ODBCDriver
	{
		private string msDriverName;

		public ODBCDriver(string sDriverName)
		{
			this.msDriverName = sDriverName;
		}
		public string GetODBCDriverName()
		{
			return this.msDriverName;
		}
	}

	public class ODBCManager
	{
		private const string cODBCDriversKey = @"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers";

		/// <summary>
		/// The installed ODBC drivers as Windows lists them, null when the registry has no list
		/// </summary>
		public static ODBCDriver[] GetODBCDrivers()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(cODBCDriversKey))
			{
				if (key == null)
					return null;
				List<ODBCDriver> drivers = new List<ODBCDriver>();
				foreach (string sName in key.GetValueNames())
				{
					drivers.Add(new ODBCDriver(sName));
				}
				return drivers.ToArray();
			}
		}
	}
}
