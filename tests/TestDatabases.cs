using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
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
		/// Makes the databases anew and applies the schema upgrade that start-up's DatabaseCheck
		/// makes, for the engine tests that run without the main program.
		/// </summary>
		public static void ResetUpgraded()
		{
			Reset();
			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetConfigConnectionString()))
			{
				connection.Open();
				foreach (string upgrade in new string[] {
					"ALTER TABLE [Mailbox] ADD COLUMN [AuthKey1] Text(255)", "ALTER TABLE [Mailbox] ADD COLUMN [AuthKey2] Text(255)",
					"ALTER TABLE [Mailbox] ADD COLUMN [EncryptedPassword] Text(255)", "ALTER TABLE [DialProfile] ADD COLUMN [EncryptedPassword] Text(255)",
					"CREATE TABLE [AgencyManagementSystem] ([Company] Text(30), [Product] Text(50), [Version] Text(50), [Active] Bit, [UpdateTimestamp] DateTime, [CustomerData] Text(255))",
					"ALTER TABLE [Mailbox] ADD COLUMN [CustomerData] Text(255)" })
				{
					OleDbHelper.ProcessNonQueryTransaction(connection, upgrade);
				}
			}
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
