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

		private static OleDbConnection OpenConfig()
		{
			OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetConfigConnectionString());
			connection.Open();
			return connection;
		}

		private static int Count(OleDbConnection connection, string sql)
		{
			using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, sql))
			{
				int rows = 0;
				while (reader.Read())
				{
					rows++;
				}
				return rows;
			}
		}

		[Fact]
		public void OleDbHelperAnswersTheUpgradeQuestionsOnANewDatabase()
		{
			using (OleDbConnection connection = OpenConfig())
			{
				Assert.True(OleDbHelper.DoesFieldExist("Mailbox", "account", connection));
				Assert.False(OleDbHelper.DoesFieldExist("Mailbox", "AuthKey1", connection));
				Assert.True(OleDbHelper.DoesTableExist("site", connection));
				Assert.False(OleDbHelper.DoesTableExist("AgencyManagementSystem", connection));
				Assert.Equal(25, OleDbHelper.GetFieldLength("Site", "ServerAddress", connection));

				OleDbHelper.ProcessNonQueryTransaction(connection, "ALTER TABLE [Mailbox] ADD COLUMN [AuthKey1] Text(255)");
				OleDbHelper.ProcessNonQueryTransaction(connection, "ALTER TABLE [Site] ALTER COLUMN [ServerAddress] Text(255)");
				Assert.True(OleDbHelper.DoesFieldExist("Mailbox", "AuthKey1", connection));
				Assert.Equal(255, OleDbHelper.GetFieldLength("Site", "ServerAddress", connection));
				Assert.Equal(1, Count(connection, "SELECT * FROM [Site] WHERE [SiteCode]='ie-ftp'"));
			}
		}

		[Fact]
		public void FailedNonQueryTransactionLeavesNothingBehind()
		{
			using (OleDbConnection connection = OpenConfig())
			{
				Assert.ThrowsAny<Exception>(() => OleDbHelper.ProcessNonQueryTransaction(connection,
					"INSERT INTO [Group] ([GroupCode], [Name]) SELECT 'G1', 'One' UNION ALL SELECT 'g1', 'Again'"));
				Assert.Equal(0, Count(connection, "SELECT * FROM [Group]"));
			}
		}

		[Fact]
		public void AccessStatementsOfTheEngineChangeExactlyTheRightRows()
		{
			using (OleDbConnection connection = OpenConfig())
			{
				OleDbTransaction trans = connection.BeginTransaction();
				OleDbHelper.ExecuteNonQuery(connection, trans, "INSERT INTO [Site] ([SiteCode], [DORDANOR], [Active]) VALUES ('IE-TWO', False, True)");
				OleDbHelper.ExecuteNonQuery(connection, trans, "INSERT INTO [Site] ([SiteCode], [DORDANOR], [Active]) VALUES ('API-1', True, True)");
				OleDbHelper.ExecuteNonQuery(connection, trans, "INSERT INTO [Mailbox] ([Account], [UserID], [SiteCode]) VALUES ('A1', 'U1', 'IE-TWO')");
				OleDbHelper.ExecuteNonQuery(connection, trans, "INSERT INTO [Mailbox] ([Account], [UserID], [SiteCode]) VALUES ('A2', 'U2', 'API-1')");
				OleDbHelper.ExecuteNonQuery(connection, trans, "INSERT INTO [Mailbox] ([Account], [UserID], [SiteCode]) VALUES ('A3', 'U3', 'IE-FTP')");

				Assert.Equal(1, OleDbHelper.ExecuteNonQuery(connection, trans, "UPDATE [Site] SET [Active]=False WHERE [SiteCode]<>'IE-TWO' and [DORDANOR]=False"));
				Assert.Equal(1, OleDbHelper.ExecuteNonQuery(connection, trans, "UPDATE [Site] INNER JOIN [Mailbox] ON [Site].[SiteCode] = [Mailbox].[SiteCode] SET [Mailbox].[SiteCode]='IE-TWO' WHERE [Site].[DORDANOR]=False and [Mailbox].[SiteCode]<>'IE-TWO'"));
				Assert.Equal(1, OleDbHelper.ExecuteNonQuery(connection, trans, "DELETE * FROM [Mailbox] WHERE [Account]='a1' and [UserID]='U1' and [SiteCode]='IE-TWO'"));
				trans.Commit();

				Assert.Equal(1, Count(connection, "SELECT * FROM [Mailbox] WHERE [SiteCode]='IE-TWO' and [Account]='A3'"));
				Assert.Equal(1, Count(connection, "SELECT * FROM [Mailbox] WHERE [SiteCode]='API-1'"));
				Assert.Equal(2, Count(connection, "SELECT * FROM [Mailbox]"));
				Assert.Equal(2, Count(connection, "SELECT * FROM [Site] WHERE [Active]=True"));

				using (OleDbCommand command = new OleDbCommand("UPDATE [Site] SET [Name] = ? WHERE [SiteCode] = ?", connection))
				{
					command.Parameters.AddWithValue("@Name", "Second IE");
					command.Parameters.AddWithValue("@Code", "IE-TWO");
					Assert.Equal(1, command.ExecuteNonQuery());
				}
				Assert.Equal(1, Count(connection, "SELECT * FROM [Site] WHERE [Name]='Second IE'"));
			}
		}

		[Fact]
		public void CompactingLeavesBothDatabasesInPlaceReadableAndUnlocked()
		{
			TMUserConfigManager.SetConfigValue("LastDatabaseCompact", "01/01/1900");
			Assert.True(TMDatabaseHelper.IsDatabaseCompactNeeded());

			TMDatabaseHelper.RunAllDatabaseCompacts();

			using (OleDbConnection connection = OpenConfig())
			{
				Assert.Equal(1, Count(connection, "SELECT * FROM [Site]"));
			}
			string configFile = TMDatabaseHelper.GetConfigFilePath().Replace('\\', '/');
			Assert.False(File.Exists(Path.ChangeExtension(configFile, ".bak")));
			Assert.False(File.Exists(Path.ChangeExtension(configFile, ".tmp")));
			File.Move(configFile, configFile + ".moved");
			File.Move(configFile + ".moved", configFile);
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
					Assert.True(reader.Read());
					Assert.Equal("System.InvalidOperationException", (string)reader["ExceptionType"]);
					Assert.Equal("The site's file could not be sent.", (string)reader["Message"]);
				}
			}
		}
	}
}
