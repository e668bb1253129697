using System.Diagnostics;
using System.IO;
using System.Reflection;
using Melratro.Dordanor.Tm.UI;
using Melratro.Dordanor.Tm.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TransferManager.Tests
{
	/// <summary>
	/// Makes the configuration and logging databases anew from the engine's scripts, in the folder
	/// that the engine's ConfigPath names, as the build does.
	/// </summary>
	internal static class TestDatabases
	{
		public static void Reset()
		{
			Create(TMDatabaseHelper.GetConfigFilePath(), "TMConfig.sql");
			Create(TMDatabaseHelper.GetLoggingFilePath(), "TMLogging.sql");
		}

		/// <summary>
		/// Makes the databases anew and upgrades them with start-up's own DatabaseCheck, for the
		/// engine tests that run without the rest of start-up.
		/// </summary>
		public static void ResetUpgraded()
		{
			Reset();
			typeof(MainEntry).GetMethod("DatabaseCheck", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		}

		private static void Create(string database, string script)
		{
			database = database.Replace('\\', '/');
			Directory.CreateDirectory(Path.GetDirectoryName(database));
			File.Delete(database);
			string scriptPath = Path.Combine(SystemEnvironmentExtension.GetTMEngineAssemblyPath(), "Data", "Schema", script);
			ProcessStartInfo info = new ProcessStartInfo("sqlite3", "\"" + database + "\" \".read '" + scriptPath + "'\"");
			info.UseShellExecute = false;
			using (Process sqlite = Process.Start(info))
			{
				sqlite.WaitForExit();
				Assert.Equal(0, sqlite.ExitCode);
			}
		}
	}
}
