/*
 * Runs MainEntry's two private start-up steps by reflection on reset databases. The databases are
 * seeded with a mailbox saved in the old layout, a dropped .tmc file and a profile file. The test
 * checks the upgrade, the added sites and the imports. It then runs start-up again and compares
 * every row of the touched tables, to show a second start changes nothing.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Text;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.UI;
using Melratro.Dordanor.Tm.Util;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>
	/// The main program's start-up (job 3) through MainEntry's own steps, as Main and
	/// ParseCommandLine run them before the main window opens.
	/// </summary>
	public class StartupTests
	{
		private static void Start()
		{
			// RunClientInit runs before UpdateTMConfig, the order in which Main runs them.
			foreach (string step in new string[] { "RunClientInit", "UpdateTMConfig" })
			{
				typeof(MainEntry).GetMethod(step, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			}
		}

		/// <summary>Every row of the tables that start-up touches, as text.</summary>
		private static string Rows(OleDbConnection connection)
		{
			// Dumps every row with its column names and values, so two dumps match only when no
			// value changed.
			StringBuilder text = new StringBuilder();
			foreach (string table in new string[] { "Site", "Mailbox", "DialProfile", "Group", "AgencyManagementSystem" })
			{
				using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, "SELECT * FROM [" + table + "]"))
				{
					while (reader.Read())
					{
						text.Append(table);
						for (int column = 0; column < reader.FieldCount; column++)
						{
							text.Append(" " + reader.GetName(column) + "=" + reader.GetValue(column));
						}
						text.AppendLine();
					}
				}
			}
			return text.ToString();
		}

		[Fact]
		public void FirstStartUpgradesAddsSitesAndImportsAndASecondStartChangesNothing()
		{
			TestDatabases.Reset();
			// A blank ClientID makes start-up generate one, which Guid.Parse below checks is a
			// GUID.
			TMUserConfigManager.SetConfigValue("ClientID", "");
			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetConfigConnectionString()))
			{
				connection.Open();
				// A mailbox saved by the version before the upgrade: its password is in [Password].
				OleDbHelper.ProcessNonQueryTransaction(connection, "INSERT INTO [Mailbox] ([Account],[UserID],[SiteCode],[Password],[Online]) VALUES ('OLD01','USER01','IE-FTP','Legacy=1',1)");
			}
			string tmc = Path.Combine(TMUserConfigManager.GetTMConfigDirectory(), "start.tmc");
			// A .tmc file left in the configuration folder is imported at start and then deleted.
			File.WriteAllText(tmc, "[GROUP]\r\nGroup=G9\r\nName=Dropped in\r\n");
			string profile = Path.Combine(TMUserConfigManager.GetTMSupportPath(), "EXPEDITE.PRO");
			// A profile file in the support folder becomes an IE-FTP mailbox and is then deleted.
			File.WriteAllText(profile, "IDENTIFY IEACCOUNT(ACCT08) IEUSERID(USER08) IEPASSWORD(pass8);\n");

			Start();

			TMSite ieInt = TMConfigSearcher.FindTMSite("IE-INT");
			Assert.Equal("Information Exchange Internet", ieInt.Name);
			// IE-INT is added as neither active nor DORDANOR.
			Assert.False(ieInt.Active || ieInt.DORDANOR);
			TMSite api = TMConfigSearcher.FindTMSite("API-1");
			Assert.True(api.DORDANOR);
			Assert.Equal("localhost:8443", api.ServerAddress);
			string clientId = TMUserConfigManager.GetConfigValue("ClientID");
			Guid.Parse(clientId);
			// The old-layout password is still read after the upgrade.
			Assert.Equal("Legacy=1", TMConfigSearcher.FindMailbox("OLD01", "USER01", "IE-FTP").Password);
			Assert.Equal("Dropped in", TMConfigSearcher.FindGroup("G9").Name);
			Assert.False(File.Exists(tmc));
			Assert.Equal("pass8", TMConfigSearcher.FindMailbox("ACCT08", "USER08", "IE-FTP").Password);
			Assert.False(File.Exists(profile));

			string rows;
			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetConfigConnectionString()))
			{
				connection.Open();
				// The upgrade adds the new mailbox and dial profile columns and the new table, and
				// widens ServerAddress to 255.
				foreach (string column in new string[] { "AuthKey1", "AuthKey2", "EncryptedPassword", "CustomerData" })
				{
					Assert.True(OleDbHelper.DoesFieldExist("Mailbox", column, connection), column);
				}
				Assert.True(OleDbHelper.DoesFieldExist("DialProfile", "EncryptedPassword", connection));
				Assert.True(OleDbHelper.DoesTableExist("AgencyManagementSystem", connection));
				Assert.Equal(255, OleDbHelper.GetFieldLength("Site", "ServerAddress", connection));
				rows = Rows(connection);

				// The second start runs while the connection is still open, and its rows must
				// match the first dump exactly.
				Start();

				Assert.Equal(rows, Rows(connection));
			}
			// The client ID stays the same on later starts.
			Assert.Equal(clientId, TMUserConfigManager.GetConfigValue("ClientID"));
			Assert.Equal("Legacy=1", TMConfigSearcher.FindMailbox("OLD01", "USER01", "IE-FTP").Password);
		}
	}
}
