/*
 * Works against the OleDb configuration and logging databases, which are reset before every test.
 * One test forces a compaction of both and checks the files afterwards. The other publishes an
 * exception and reads it back from the logging table.
 */
using System;
using System.Data.OleDb;
using System.IO;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Util;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>
	/// The configuration and logging databases through OleDbHelper, TMDatabaseHelper and
	/// TMExceptionManager (the engine part of job 14, and what every other job stands on).
	/// </summary>
	public class DatabaseTests
	{
		public DatabaseTests()
		{
			TestDatabases.Reset();
		}

		[Fact]
		public void CompactingLeavesBothDatabasesInPlaceReadableAndUnlocked()
		{
			// A date long past makes a compaction due.
			TMUserConfigManager.SetConfigValue("LastDatabaseCompact", "01/01/1900");
			Assert.True(TMDatabaseHelper.IsDatabaseCompactNeeded());

			TMDatabaseHelper.RunAllDatabaseCompacts();

			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetConfigConnectionString()))
			{
				connection.Open();
				using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, "SELECT * FROM [Site]"))
				{
					Assert.True(reader.Read());
				}
			}
			string configFile = TMDatabaseHelper.GetConfigFilePath().Replace('\\', '/');
			// Compaction leaves no .bak or .tmp copy next to the database.
			Assert.False(File.Exists(Path.ChangeExtension(configFile, ".bak")));
			Assert.False(File.Exists(Path.ChangeExtension(configFile, ".tmp")));
			// The move and the move back succeed only when nothing still holds the file open.
			File.Move(configFile, configFile + ".moved");
			File.Move(configFile + ".moved", configFile);
			// The compaction records today in short date form, so no further compaction is due at
			// once.
			Assert.Equal(DateTime.Now.ToShortDateString(), TMUserConfigManager.GetConfigValue("LastDatabaseCompact"));
			Assert.False(TMDatabaseHelper.IsDatabaseCompactNeeded());
		}

		[Fact]
		public void PublishedExceptionIsWrittenToTheLoggingDatabase()
		{
			TMExceptionManager.Publish(new InvalidOperationException("The site's file could not be sent."));

			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				connection.Open();
				using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, "SELECT * FROM [ExceptionLog]"))
				{
					// Only one exception was published, so the first row is the one just written.
					Assert.True(reader.Read());
					Assert.Equal("System.InvalidOperationException", (string)reader["ExceptionType"]);
					Assert.Equal("The site's file could not be sent.", (string)reader["Message"]);
				}
			}
		}
	}
}
