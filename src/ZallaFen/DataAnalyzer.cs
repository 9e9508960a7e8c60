/*
 * Starts the installed VelviDor executable from another program and hands it its settings through
 * a temporary text file. daExecuteAnalyzer finds the install folder in the current user's registry
 * and builds "Key=Value" lines with daGenerateConfigFileContent. It writes those lines to a
 * uniquely named file in the temp folder and launches the program with ConfigFile="path" as its
 * argument. The file is deleted here only when the launch fails; otherwise it is left in place.
 * Errors are raised as exceptions rather than shown.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace ZallaFen
{
	/// <summary>
	/// Public Class to Open VelviDor from external Tools
	/// </summary>
	public static class DataAnalyzer
	{
		// Constants for reading Registry
		private const string cdaAppName = "VelviDor";
		private const string cdaDefaultServerName = "";
		private const string cdaDefaultDataSource = "";
		private const bool cdaDefaultUseWindowsAuthentication = true;
		private const string cdaDefaultUserName = "";
		private const string cdaDefaultUserPassword = "";
		private const string cdaDefaultSqlPort = "";
		/// <summary>
		/// Database Connection Types
		/// </summary>
		public enum daConnectionType : int
		{
			/// <summary>
			/// The numbers match DbConnections.ConnectionType one for one, but the config file
			/// records the member name, for example "ConnectionType=AccessMdb", not the number.
			/// </summary>
			AccessMdb = 1,
			AccessAccdb = 2,
			MSSqlServer = 3,
			ExcelXls = 4,
			ExcelXlsx = 5,
			MySqlOrMariaDb = 6,
		}

        /// <summary>
        /// VelviDor headerless executable call
        /// </summary>
        /// <param name="eConType">on of the Connection Types Access Excel SqlServer MySql</param>
        /// <param name="sConnectionString">leave empty to use below settings </param>
        /// <param name="sServerName">SqlServername</param>
        /// <param name="sDataSource">Database name or full filepath</param>
        /// <param name="sUsername">user if not login with windows</param>
        /// <param name="sUserPassword">user password</param>
        /// <param name="bUseWindowsAuthentication">login Sql-Server with windows</param>
        /// <param name="bExcelHeader">Excelfile with header information</param>
        /// <param name="sSqlPort">Port for SqlServer</param>
        /// <param name="bUseTCPIP">Perform TCP/IP Check for SqlServer</param>
        /// <param name="sSqlQuery">Query to use at program start</param>
        /// <param name="sTableName">Tablename to create an automatic sql-select-query</param>
        /// <param name="sUsedSkin">currently unused</param>
        /// <param name="sXMLConfigFile">Automatically save the fields below this treeview node</param>
        /// <param name="bKeepConfigFile">For Debuging purposes</param>
		public static void daExecuteAnalyzer(  daConnectionType eConType,
												string sConnectionString = "",
                                                string sServerName = "",
												string sDataSource = "",
												string sUsername = "",
												string sUserPassword = "",
												Boolean bUseWindowsAuthentication=false,
												Boolean bExcelHeader=true,
												string sSqlPort = "",												
												bool bUseTCPIP = false,
												string sSqlQuery ="",
                                                string sTableName = "",
                                                string sUsedSkin = "Black",
                                                string sXMLConfigFile = "",
                                                bool bKeepConfigFile = false)
		{
			try
			{
				// An empty path means no AppPath is recorded, and the call stops with an exception
				// before anything is written.
				string sPath = daGetInstallationPath();
				//check if VelviDor was already installed once
				if (string.IsNullOrEmpty(sPath))
				{
					throw new Exception("Der Pfad zum VelviDor wurde nicht gefunden !" + Environment.NewLine +
						"Bitte starten Sie die Anwendung bevor Sie diese von extern verwenden.");
				}
				// For example, AppPath "D:\Apps\VelviDor" gives "D:\Apps\VelviDor\VelviDor.exe"; a
				// path already ending in a backslash gets no second one.
				sPath = daTrailingSlash(sPath) + "VelviDor.exe";

				string sContent = daGenerateConfigFileContent(eConType, 
						sConnectionString,
                        sServerName,
						sDataSource,
						sUsername,
						sUserPassword,
						bUseWindowsAuthentication,
						bExcelHeader,
						sSqlPort,
						bUseTCPIP,
						sSqlQuery,
                        sTableName,
                        sUsedSkin,
                        sXMLConfigFile,
                        bKeepConfigFile);

				string sFileName = daGenerateConfigFile(sContent);

				if (string.IsNullOrEmpty(sFileName))
				{
					return;
				}

				// The launch is not awaited, so success only means the process could be started.
				if (daExecProgram(sPath, "ConfigFile=\"" + sFileName + "\"", false) == false)
				{
					File.Delete(sFileName);
					throw new Exception("VelviDor konnte nicht gestartet werden: " + sPath);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
		}

        /// <summary>
        /// Builds the content of the config file
        /// </summary>
        /// <param name="eConType">on of the Connection Types Access Excel SqlServer MySql</param>
        /// <param name="sConnectionString">leave empty to use below settings </param>
        /// <param name="sServerName">SqlServername</param>
        /// <param name="sDataSource">Database name or full filepath</param>
        /// <param name="sUsername">user if not login with windows</param>
        /// <param name="sUserPassword">user password</param>
        /// <param name="bUseWindowsAuthentication">login Sql-Server with windows</param>
        /// <param name="bExcelHeader">Excelfile with header information</param>
        /// <param name="sSqlPort">Port for SqlServer</param>
        /// <param name="bUseTCPIP">Perform TCP/IP Check for SqlServer</param>
        /// <param name="sSqlQuery">Query to use at program start</param>
        /// <param name="sTableName">Tablename to create an automatic sql-select-query</param>
        /// <param name="sUsedSkin">currently unused</param>
        /// <param name="sXMLConfigFile">Automatically save the fields below this treeview node</param>
        /// <param name="bKeepConfigFile">For Debuging purposes</param>
		private static string daGenerateConfigFileContent(    daConnectionType eConType,
                                                string sConnectionString = "",
                                                string sServerName = "",
                                                string sDataSource = "",
                                                string sUsername = "",
                                                string sUserPassword = "",
                                                Boolean bUseWindowsAuthentication=false,
                                                Boolean bExcelHeader=true,
                                                string sSqlPort = "",												
                                                bool bUseTCPIP = false,
                                                string sSqlQuery ="",
                                                string sTableName = "",
                                                string sUsedSkin = "Black",
                                                string sXMLConfigFile = "",
                                                bool bKeepConfigFile=false)
		{
				//Header --
				string sTmp = "ConnectionType=" + eConType.ToString() + Environment.NewLine;
							
				//ConnectionString --
				if (!string.IsNullOrEmpty(sConnectionString))
				{
					// The explicit connection string is written as given, and the individual
					// settings are still added after it.
					sTmp = sTmp + "ConnectionString=" + sConnectionString + Environment.NewLine;
				}

				// Username --
				if (string.IsNullOrEmpty(sUsername))
				{
				    sUsername = "";
				}
				if (!string.IsNullOrEmpty(sUsername))
				{
					// User name and password lines are written only when non-empty; otherwise the
					// key is simply absent from the file.
					sTmp = sTmp + "UserName=" + sUsername + Environment.NewLine;
				}

				// UserPassWord --
				if (string.IsNullOrEmpty(sUserPassword))
				{
				    sUserPassword = "";
				}
				if (!string.IsNullOrEmpty(sUserPassword))
				{
					sTmp = sTmp + "UserPassword=" + sUserPassword + Environment.NewLine;
				}

				//Falls TableName angegeben, erzeug einen einfachen SQlQuery
                if (!string.IsNullOrEmpty(sTableName))
                {
                    sTmp = sTmp + "TableName=" + sTableName + Environment.NewLine;
                }
                // SqlQuery --
                if (string.IsNullOrEmpty(sSqlQuery) & !string.IsNullOrEmpty(sTableName))
                {
                    // For example, an empty query with table "Orders" gives "SQLQuery=Select *
                    // FROM Orders". With neither given, an empty "SQLQuery=" line is still
                    // written.
                    sSqlQuery = "Select * FROM " + sTableName;
                }
				sTmp = sTmp + "SQLQuery=" + sSqlQuery + Environment.NewLine;

                // Each connection kind writes only the keys it uses; a value matching no case
                // writes none of them.
                switch (eConType)
				{
					case daConnectionType.AccessMdb:
					case daConnectionType.AccessAccdb:
                        // DataSource, Path to DB File--
						if (string.IsNullOrEmpty(sDataSource))
						{
						    sDataSource = "";
						}
						// For Access the data source is the database file path, written even when
						// empty.
						sTmp = sTmp + "DataSource=" + sDataSource + Environment.NewLine;
						break;

					case daConnectionType.MSSqlServer:
					case daConnectionType.MySqlOrMariaDb:
						// SQL-ServerName, Hostname where the sql-Server can be found --
						if (string.IsNullOrEmpty(sServerName))
						{
						    sServerName = "";
						}
						// ServerName is always written for the two server kinds, even when empty.
						sTmp = sTmp + "ServerName=" + sServerName + Environment.NewLine;

						//Falls nicht Standard-Port, kann muss einer angegeben werden --
						if (string.IsNullOrEmpty(sSqlPort))
						{
						    sSqlPort = "";
						}
						if (!string.IsNullOrEmpty(sSqlPort))
						{
							sTmp = sTmp + "SQLPort=" + sSqlPort + Environment.NewLine;
						}

						//nur nötig bei MSSql --
						if (eConType == daConnectionType.MSSqlServer)
						{
							// MSSQL über Windows-Auth einloggen -- 
							if (bUseWindowsAuthentication & string.IsNullOrEmpty(sUsername))
							{
								// Windows authentication is requested only when no user name was
								// given, so a supplied user always means a database login.
								sTmp = sTmp + "UseWindowsAuthentication=True" + Environment.NewLine;
							}
						}

						//DataSource, Name the Database here --
						if (string.IsNullOrEmpty(sDataSource))
						{
						    sDataSource = "";
						}
						sTmp = sTmp + "DataSource=" + sDataSource + Environment.NewLine;

						//TCP/IP benutzen für MsSql --
						if (bUseTCPIP)
						{
							// Written for both MySQL and SQL Server whenever bUseTCPIP is set.
							sTmp = sTmp + "UseTCPIP=True" + Environment.NewLine;
						}
						break;

					case daConnectionType.ExcelXls:
					case daConnectionType.ExcelXlsx:
						// DSource, path to Excel-File
						if (string.IsNullOrEmpty(sDataSource))
						{
						    sDataSource = "";
						}
						sTmp = sTmp + "DataSource=" + sDataSource + Environment.NewLine;

                        // Does the excel-File has a headerline
						if (bExcelHeader)
						{
							// ExcelHeader is written explicitly either way for the Excel kinds.
							sTmp = sTmp + "ExcelHeader=True" + Environment.NewLine;
						}
						else
						{
							sTmp = sTmp + "ExcelHeader=False" + Environment.NewLine;
						}
						break;
				}

				// These trailing lines are common to all kinds. XMLConfigFile comes last with no
				// line break and is written even when empty.
				sTmp = sTmp + "Skin=" + sUsedSkin + Environment.NewLine;
                if (bKeepConfigFile)
                {
                    sTmp = sTmp + "KeepConfigFile=True" + Environment.NewLine;
                }

				sTmp = sTmp + "XMLConfigFile=" + sXMLConfigFile;

			return sTmp;
		}

		/// <summary>
		/// Create an ConfigFile in the TempPath
		/// </summary>
		/// <param name="sContent">Content for Config-File</param>
		/// <returns>Filename with fullpath within TempFolder</returns>
		private static string daGenerateConfigFile(string sContent)
		{
			string sRet = "";
			try
			{
				// Temp folder, then "daConfig", then a GUID in "N" format (32 hex digits, no
				// dashes), then ".txt". The GUID makes a clash with an existing file very
				// unlikely.
				string sFileName = daTrailingSlash(Path.GetTempPath()) + "daConfig" + Guid.NewGuid().ToString("N") + ".txt";
				//File löschen, falls vorhanden
				if (File.Exists(sFileName))
				{
					File.Delete(sFileName);
				}

				// The file is opened in append mode with UTF-8, which writes a byte-order mark at
				// the start of a new file. Closing at the end of the using block puts the text on
				// disk before the path is returned.
				using (StreamWriter fswDb = new StreamWriter(sFileName, true, System.Text.Encoding.UTF8))
				{
					//AutoFlush
					fswDb.AutoFlush = true;
					fswDb.Write(sContent);
				}
				sRet = sFileName;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return sRet;
		}

		/// <summary>
		/// Gibt mit trailing Slash
		/// </summary>
		/// <param name="Path">Pfad</param>
		/// <returns>Pfad mit ´abschließendem Slashforward</returns>
		private static string daTrailingSlash(string Path, bool useBackSlash = true)
		{
			// Uses a backslash by default. An empty path is returned unchanged instead of becoming
			// just a separator.
			string sep = useBackSlash ? "\\" : "/";

			if (Path.Length == 0 || Path.EndsWith(sep))
			{
				return Path;
			}
			else
			{
				return Path + sep;
			}

		}

		/// <summary>
		/// Executes the .exe, external file at path.
		/// </summary>
		/// <param name="Path">Pfad zum Programm</param>
		/// <param name="Arguments">Startupargumente</param>
		/// <param name="Wait">Warten bis Prozess beendet</param>
		/// <returns>Erfolg, wenn Prozessstart wenigstens möglich war</returns>
		private static bool daExecProgram(string Path, string Arguments, Boolean Wait)
		{
			try
			{
				using (Process myProcess = new Process())
				{
					//Key Data for Execution
					myProcess.StartInfo.FileName = Path;
					myProcess.StartInfo.Arguments = Arguments;
					// Lets the system show its own error dialog if the executable cannot be
					// started.
					myProcess.StartInfo.ErrorDialog = true;
					myProcess.Start();
					// This file only calls it with Wait false, so the caller returns as soon as
					// the process starts. Disposing the Process object does not end the started
					// program.
					if (Wait)
					{
						myProcess.WaitForExit();
					}
                }
				return true;
			}
			catch
			{
				// Any start failure becomes false; the caller then deletes the config file and
				// throws its own exception.
				return false;
			}
		}

		/// <summary>
		/// Get the installation path of the VelviDor
		/// </summary>
		/// <returns>Application-Path to the VelviDor</returns>
		private static string daGetInstallationPath()
		{
			string sTmp = "";
			try
			{
				// Reads HKEY_CURRENT_USER\Software\VelviDor, value AppPath. A missing VelviDor key
				// gives an empty string, which the caller treats as "not installed".
				RegistryKey skRegistryKey = Registry.CurrentUser.OpenSubKey("Software");
				RegistryKey sKey = skRegistryKey.OpenSubKey(cdaAppName);
				skRegistryKey.Close();
				if (sKey == null)
				{
					return "";
				}
				sTmp = DataHandler.CString(sKey.GetValue("AppPath"));
				sKey.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return sTmp;
		}
	}
}
