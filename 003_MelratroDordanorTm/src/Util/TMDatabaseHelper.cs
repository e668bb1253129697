using System;
using System.IO;
using System.Configuration;
using Melratro.Interop.Jro;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// TMDatabaseHelper provides static methods for manipulating TransferManager databases.
	/// </summary>
	/// 	<threadsafety static="true" instance="true"/>
	public sealed class TMDatabaseHelper
	{
		#region Constructor(s)
		
		// Private constructor. Creating an instance is forbidden TMDatabaseHelper.
		// The member functions available are static.	
		private TMDatabaseHelper() 
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Converts a System minimum date to an Access minimum date.
		/// System.DateTime.MinValue = 1/1/0001,
		/// Min Access supported = 1/1/1900.
		/// </summary>
		/// <param name="dateToConvert">The datetime value to convert</param>
		/// <returns>The value that would be stored in the db given the user's input.</returns>
		public static DateTime ConvertSystemMinToAccessMinDate(DateTime dateToConvert)
		{            
			// If the datetime value is a system minimum value
			// set it to the min value that is supported by Access
			if (dateToConvert == DateTime.MinValue)
			{
				// Access cannot store dates before 1900, so DateTime.MinValue, used as "no date",
				// is stored as 1 January 1900 instead.
				return new DateTime(1900,1,1);
			}
			else  // else use the provided datetime value.
			{
				return dateToConvert;
			}
		}

		/// <summary>
		/// Convert an Access minimum date to a System minimum date.
		/// System.DateTime.MinValue = 1/1/1/00:00:00.
		/// Min Access supported = 1/1/1900.
		/// </summary>
		/// <param name="dateToConvert">The DateTime value to convert.</param>
		/// <returns></returns>
		public static DateTime ConvertAccessMinDateToSystemMinDate(DateTime dateToConvert)
		{
			// Only the stored stand-in for "no date", 1 January 1900, maps back to
			// DateTime.MinValue.
			if (dateToConvert == new DateTime(1900,1,1))
			{
				return DateTime.MinValue;
			}
			else
			{
				return dateToConvert;
			}
		}

		/// <summary>
		/// Terminate Literal Items replaces all single quote level 1 subquotes 
		/// with another quote as outlined in ISO SQL 89 Sectio 5.2, Syntax Rule 16.
		/// </summary>
		/// <param name="SQLVariable"></param>
		/// <returns>String with all results of level 1 subquote terminated with another quote.</returns>
        public static string TerminateLiteralItems(string SQLVariable)
        {
            // Null and empty input are returned unchanged.
            if ( (SQLVariable != null) && (SQLVariable.Length > 0) )
            {
                // Doubling each quote keeps the text inside a single-quoted SQL literal, e.g.
                // O'Neil becomes O''Neil.
                return SQLVariable.Replace("'", "''");
            }
            else
            {
                return SQLVariable;
            }
        }

				/// <summary>
		/// Compact and repairs all configuration and logging databases.
		/// </summary>
		public static void RunAllDatabaseCompacts()
		{
			// Config is compacted before logging. Either method rethrows on failure, so a failed
			// config compact skips the logging compact, and any failure skips the timestamp.
			CompactConfigDatabase();
			CompactLoggingDatabase();
            // Saved as a current-culture short date with no time part, which
            // IsDatabaseCompactNeeded parses back under the current culture.
            TMUserConfigManager.SetConfigValue("LastDatabaseCompact", System.DateTime.Now.ToShortDateString());
		}

		/// <summary>
		/// Determines if the database compaction is necessary, has it been X number
		/// of days since the last database compaction.
		/// </summary>
		/// <returns></returns>
		public static bool IsDatabaseCompactNeeded()
		{
			//Get the configured compact interval.
			string sCompactInterval = TMUserConfigManager.GetConfigValue("DatabaseCompactInterval");
 
			//Get the last time the user compated the database.
			string sLastCompactDate = TMUserConfigManager.GetConfigValue("LastDatabaseCompact");

			// Convert the time that the user compated the database to a System.DateTime.
			DateTime dtLastCompactDate = Convert.ToDateTime(sLastCompactDate);
			 
			//Calculate the time span between the current time and the last compaction time.
			TimeSpan timeElapsed = 
				new System.TimeSpan(System.DateTime.Now.Ticks - dtLastCompactDate.Ticks);


			// Convert the elapsed time minus 1 day to whole days and compare it with the interval.
			int iDays = Convert.ToInt32(timeElapsed.TotalDays - 1);
			// The saved date has no time, so elapsed time counts from that midnight. One day is
			// subtracted and Convert.ToInt32 rounds to the nearest, ties to even. With an interval
			// of 7 and the last compact 8.4 days ago, round(7.4) = 7, so a compact is due. A null
			// last date parses as DateTime.MinValue and a null interval as 0, and both make a
			// compact due.
			if (iDays >= Convert.ToInt32(sCompactInterval))
			{
				return true;
			}
			else
			{
				return false;
			}


		}

		/// <summary>
		/// Compacts the configuration database.
		/// </summary>
		public static void CompactConfigDatabase()
		{
			string sCurrentConfigFile = GetConfigFilePath();
			string sBackupConfigFile = Path.ChangeExtension(sCurrentConfigFile, ".bak");
			string sBackupTempFile = Path.ChangeExtension(sCurrentConfigFile, ".tmp");

			// Stale .bak and .tmp files go first, because neither File.Copy nor File.Move here
			// overwrites an existing target.
			FileIOExtension.Delete(sBackupConfigFile, true);
			FileIOExtension.Delete(sBackupTempFile, true);
			// The backup is taken before compaction so the catch block can restore the original.
			File.Copy(sCurrentConfigFile, sBackupConfigFile);

			// Compact and repair
			// First get the paths to the files.
			string sConnectionString = GetConfigConnectionString();
			// ChangeExtension only edits the trailing file name, so this is the same connection
			// string with its data source's extension set to .tmp.
			string sTempDb = Path.ChangeExtension(sConnectionString, ".tmp");

			JetEngine jet = new JetEngineClass();

			try
			{
				jet.CompactDatabase(sConnectionString, sTempDb);
				FileIOExtension.Delete(sCurrentConfigFile, true);
                // File.Move cannot replace an existing file, so the original is deleted first. The
                // moved .tmp is the compacted output only when the connection string's data source
                // resolves to the same path as GetConfigFilePath.
                System.IO.File.Move(sBackupTempFile, sCurrentConfigFile);
				FileIOExtension.Delete(sBackupConfigFile, true);
			}
			catch (Exception)
			{
				// Restores the backup over whatever remains of the current file, removes any
				// partial output, then rethrows.
				FileIOExtension.Delete(sCurrentConfigFile, true);
                File.Move(sBackupConfigFile, sCurrentConfigFile);
				FileIOExtension.Delete(sBackupTempFile, true);
				throw;
			}
		}

		/// <summary>
		/// Compacts the logging database.
		/// </summary>
		public static void CompactLoggingDatabase()
		{
			string sCurrentLoggingFile = GetLoggingFilePath();
			string sBackupLoggingFile = Path.ChangeExtension(sCurrentLoggingFile, ".bak");
			string sBackupTempFile = Path.ChangeExtension(sCurrentLoggingFile, ".tmp");

			FileIOExtension.Delete(sBackupLoggingFile, true);
			FileIOExtension.Delete(sBackupTempFile, true);
			File.Copy(sCurrentLoggingFile, sBackupLoggingFile);

			// Compact and repair
			// First get the paths to the files.
			string sConnectionString = GetLoggingConnectionString();
			string sTempDb = Path.ChangeExtension(sConnectionString, ".tmp");

			JetEngine jet = new JetEngineClass();

			try
			{
				// Same backup, swap and rollback sequence as CompactConfigDatabase.
				jet.CompactDatabase(sConnectionString, sTempDb);
				FileIOExtension.Delete(sCurrentLoggingFile, true);
                System.IO.File.Move(sBackupTempFile, sCurrentLoggingFile);
				FileIOExtension.Delete(sBackupLoggingFile, true);

			}
			catch (Exception)
			{
				FileIOExtension.Delete(sCurrentLoggingFile, true);
                System.IO.File.Move(sBackupLoggingFile, sCurrentLoggingFile);
				FileIOExtension.Delete(sBackupTempFile, true);
				throw;
			}

		}

		/// <summary>
		/// Gets the path to the physical db Logging file.
		/// </summary>
		/// <returns></returns>
		public static string GetLoggingFilePath()
		{
			string sConfigPath = TMUserConfigManager.GetConfigValue("ConfigPath");
			string sDynamicFile = sConfigPath + "\\TMLogging.mdb";
			DynamicPathParser dpp = new DynamicPathParser();
			return dpp.ParseDynamicPath(sDynamicFile);
		}

		/// <summary>
		/// Gets the path to the physical db Config file.
		/// </summary>
		/// <returns></returns>
		public static string GetConfigFilePath()
		{
			string sConfigPath = TMUserConfigManager.GetConfigValue("ConfigPath");
			string sDynamicFile = sConfigPath + "\\TMConfig.mdb";
			DynamicPathParser dpp = new DynamicPathParser();
			return dpp.ParseDynamicPath(sDynamicFile);
		}

		/// <summary>
		/// Gets the logging connection string.
		/// </summary>
		/// <returns></returns>
		public static string GetLoggingConnectionString()
		{
			AppSettingsReader appReader = new AppSettingsReader();
			// AppSettingsReader throws if the key is absent from appSettings.
			string sLoggingCnxString = (string)appReader.GetValue("LoggingConnection", typeof(System.String));
			return GetPhysicalConnectionString(sLoggingCnxString);
		}

		/// <summary>
		/// Gets the config connection string.
		/// </summary>
		/// <returns></returns>
		public static string GetConfigConnectionString()
		{
			AppSettingsReader appReader = new AppSettingsReader();
			string sConfigCnxString = (string)appReader.GetValue("ConfigConnection", typeof(System.String));
			return GetPhysicalConnectionString(sConfigCnxString);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Internal helper method that replaces !CONFIGPATH! in the connection strings.
		/// </summary>
		/// <param name="currentConnectString"></param>
		/// <returns>Physical connection string.</returns>
		private static string GetPhysicalConnectionString(string currentConnectString)
		{
			if ( (currentConnectString == null) || (currentConnectString.Length == 0) )
			{
				throw new ArgumentException("The parameter cannot be null or blank.", "currentConnectString");
			}

			// Everything after the last '=' is taken as the file path. The data source must
			// therefore be the last key, and its path must contain no '='. E.g. "...;Data
			// Source=!CONFIGPATH!\TMConfig.mdb" splits into "...;Data Source=" and the path.
			int iLastEqual = currentConnectString.LastIndexOf("=");
			
			// A string with no '=', or with its only '=' at position 0, is rejected.
			if (iLastEqual > 0)
			{
				string sConfigPath = TMUserConfigManager.GetConfigValue("ConfigPath");
				// iLastEqual was found before this replacement, so the split stays correct only
				// while !CONFIGPATH! appears after the last '='.
				currentConnectString = currentConnectString.Replace("!CONFIGPATH!", sConfigPath);

				string sOldFile = 
					currentConnectString.Substring(iLastEqual+1, currentConnectString.Length - (iLastEqual+1));

				string sPhysicalConnString = currentConnectString.Substring(0, iLastEqual+1);

				DynamicPathParser dpp = new DynamicPathParser();
				sOldFile = dpp.ParseDynamicPath(sOldFile);

				return sPhysicalConnString + sOldFile;
			}
			else
			{
				throw new TransferManagerException("Invalid connection string for a data source. Check the application configuration file.");
			}
		}

		#endregion Private Methods
	}
}
