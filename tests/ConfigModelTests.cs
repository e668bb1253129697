/*
 * Checks the configuration model end to end, through the same entry points the main window and the
 * archive manager use. xUnit builds a new instance for every test, so the constructor resets the
 * upgraded databases and makes a fresh folder before each one. Tests write .tmc or profile text
 * into that folder and feed it to the parsers. They then read the result back through
 * TMConfigSearcher, TMConfigManager or TMSendFileArchiveManager. The round-trip test compares
 * configurations as sorted text snapshots built by reflection, and small helpers build the
 * partners and archives for the batch and expiry tests.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.UI;
using Melratro.Dordanor.Tm.Util;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>
	/// The configuration model: loading a .tmc (job 11), exporting it (job 12), an Expedite
	/// profile (job 13), the trading-partner batch and the send-file archive days.
	/// </summary>
	public class ConfigModelTests
	{
		private readonly string m_Folder;

		public ConfigModelTests()
		{
			TestDatabases.ResetUpgraded();
			m_Folder = TestFolder.Create();
		}

		/// <summary>
		/// The file goes into this test's own folder, and the full path that the parsers take is
		/// returned. File.WriteAllText overwrites a file of the same name.
		/// </summary>
		private string WriteFile(string name, string text)
		{
			string path = Path.Combine(m_Folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		private string ConfigurationTmc()
		{
			string sendPath = Path.Combine(m_Folder, "send");
			// Sections are separated by blank lines and every key ends in CRLF. The first
			// mailbox's password is written AES-encrypted, so the load must decrypt it back to
			// Secret=1, while the second mailbox has no password at all. The send class code is
			// written in lower case.
			return "[SITE]\r\nSiteCode=IE-TEST\r\nName=Test IE site\r\nServerAddress=localhost\r\nDORDANOR=False\r\nSSL=True\r\nPrivate=False\r\nDialRequired=False\r\nActive=True\r\n\r\n"
				+ "[MAILBOX]\r\nAccount=ACCT01\r\nUserID=USER01\r\nSiteCode=IE-TEST\r\nOnline=True\r\nPassword=" + new AES().Encrypt("Secret=1") + "\r\n\r\n"
				+ "[MAILBOX]\r\nAccount=ACCT02\r\nUserID=USER02\r\nSiteCode=IE-TEST\r\nOnline=False\r\n\r\n"
				+ "[GROUP]\r\nGroup=G1\r\nName=Group one\r\n\r\n"
				+ "[POSTPROC]\r\nProcessCode=PP1\r\nProcessPath=/bin\r\nCommand=true\r\nParameters=-x\r\nWorkingDirectory=/tmp\r\nRunHidden=True\r\nProcessMode=S\r\nAsynchLaunch=False\r\nRequireFiles=True\r\n\r\n"
				+ "[SENDCLASS]\r\nClassCode=invoice\r\nName=Outbound invoices\r\nLocalPath=" + sendPath + "\r\nSendFrom=ACCT01.USER01\r\nGroup=G1\r\nBatchMode=S\r\nArchiveDays=7\r\nSendBinary=True\r\nDefaultClass=False\r\nDeleteAfterSend=True\r\nCompression=False\r\nCompressCRLF=False\r\n\r\n"
				+ "[RECVCLASS]\r\nClassCode=INVRCV\r\nName=Inbound invoices\r\nLocalPath=" + Path.Combine(m_Folder, "recv") + "\r\nLocalFileName=INVRCV.DAT\r\nGroup=G1\r\nProcessCode=PP1\r\nBatchMode=S\r\nSaveBehavior=A\r\nReceiveBinary=True\r\nDefaultIEClass=True\r\n\r\n";
		}

		[Fact]
		public void TmcLoadsIntoTheDatabaseAndItsExportLoadsBackEqual()
		{
			// As the main window's Load Configuration does; start-up's folder import is StartupTests'.
			new TMCFileParser().UpdateConfig(new string[] { WriteFile("config.tmc", ConfigurationTmc()) });

			Mailbox first = TMConfigSearcher.FindMailbox("ACCT01", "USER01", "IE-TEST");
			Assert.Equal("Secret=1", first.Password);
			Assert.True(first.Online);
			Assert.False(TMConfigSearcher.FindMailbox("ACCT02", "USER02", "IE-TEST").Online);
			Assert.True(TMConfigSearcher.FindTMSite("IE-TEST").Active);
			// IE-FTP is not in the file, yet the test reads its Active flag. The test therefore
			// expects the loaded database to hold that site, inactive.
			Assert.False(TMConfigSearcher.FindTMSite("IE-FTP").Active);
			// The file gives the class code as invoice. Looking it up by INVOICE expects the case
			// not to matter.
			SendClass send = TMConfigSearcher.FindSendClass("INVOICE");
			Assert.Equal("G1", send.GroupCode);
			Assert.Equal(7, send.ArchiveDays);
			// The test never creates the send folder, so the load itself is expected to make it.
			Assert.True(Directory.Exists(send.LocalPath));
			ReceiveClass receive = TMConfigSearcher.FindReceiveClass("INVRCV");
			Assert.Equal("PP1", receive.ProcessCode);
			// The receive class is tied to the post-process by ProcessCode PP1. Its ProcessPath
			// /bin shows that the link resolves to the [POSTPROC] section.
			Assert.Equal("/bin", receive.GetModeSPostProcess().ProcessPath);
			Assert.Equal("Group one", TMConfigSearcher.FindGroup("G1").Name);

			// The main window's export writes Backup.tmc beside the program; it loads on a new database.
			object[] before = Configuration();
			frmMain main = new frmMain();
			main.Show();
			// The export's success is judged by the caption of the message box that the menu click
			// raises.
			Assert.Equal("Successful Configuration Export", ConfigScreenTests.MessageBoxCaption(() => ConfigScreenTests.Field<MenuItem>(main, "m_ExportConfigFileMenuItem").PerformClick()));
			main.Close();
			string backup = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Backup.tmc");
			// The reset comes before the reload, so the comparison shows what the export alone
			// carries and not what the first load left behind.
			TestDatabases.ResetUpgraded();
			new TMCFileParser().UpdateConfig(new string[] { backup });
			File.Delete(backup);

			// Assert.Equal on two object arrays compares element by element, so order matters.
			// Configuration sorts its items to take the hashtable order out of the comparison.
			Assert.Equal(before, Configuration());
		}

		/// <summary>
		/// Every item of the kinds that the export writes, each with all its public properties as
		/// text, sorted: the export writes each kind's items in hashtable order.
		/// </summary>
		private static object[] Configuration()
		{
			ArrayList items = new ArrayList();
			// There is one empty prototype per kind of configuration item. GetFullConfigList uses
			// it to choose which kind to list.
			foreach (IConfigurable prototype in new IConfigurable[] { new Mailbox(), new SendClass(), new ReceiveClass(), new Group(), new TMSite(), new DialProfile(), new PostProcess(), new PreProcess() })
			{
				foreach (IConfigurable item in TMConfigManager.GetFullConfigList(prototype).Values)
				{
					StringBuilder text = new StringBuilder(item.GetType().Name);
					foreach (System.Reflection.PropertyInfo property in item.GetType().GetProperties())
					{
						// Concatenating a null property value adds nothing, so a null and an empty
						// string give the same text in the snapshot.
						text.Append(" " + property.Name + "=" + property.GetValue(item, null));
					}
					items.Add(text.ToString());
				}
			}
			items.Sort();
			return items.ToArray();
		}

		[Fact]
		public void TmcActionCodeDeleteRemovesTheMailbox()
		{
			new TMCFileParser().UpdateConfig(new string[] { WriteFile("add.tmc", ConfigurationTmc()) });
			// ActionCode=D deletes the mailbox named by Account, UserID and SiteCode. ACCT01 is
			// checked too, to show that the delete touches no other mailbox.
			new TMCFileParser().UpdateConfig(new string[] { WriteFile("delete.tmc", "[MAILBOX]\r\nActionCode=D\r\nAccount=ACCT02\r\nUserID=USER02\r\nSiteCode=IE-TEST\r\n") });

			Assert.Null(TMConfigSearcher.FindMailbox("ACCT02", "USER02", "IE-TEST"));
			Assert.NotNull(TMConfigSearcher.FindMailbox("ACCT01", "USER01", "IE-TEST"));
		}

		[Fact]
		public void MailboxOnAnInactiveSiteMovesToTheActiveSiteOfItsKind()
		{
			// IE-OLD is declared inactive in the same file as its mailbox. The test expects that
			// mailbox to end up on IE-FTP, with none left on IE-OLD.
			new TMCFileParser().UpdateConfig(new string[] { WriteFile("old.tmc",
				"[SITE]\r\nSiteCode=IE-OLD\r\nName=Old IE\r\nServerAddress=localhost\r\nDORDANOR=False\r\nActive=False\r\n\r\n"
				+ "[MAILBOX]\r\nAccount=ACCT03\r\nUserID=USER03\r\nSiteCode=IE-OLD\r\nOnline=True\r\n") });

			Assert.Null(TMConfigSearcher.FindMailbox("ACCT03", "USER03", "IE-OLD"));
			Assert.NotNull(TMConfigSearcher.FindMailbox("ACCT03", "USER03", "IE-FTP"));
		}

		[Fact]
		public void ExpediteProfileAddsItsMailboxAndIsKept()
		{
			// The IDENTIFY line carries the account, user ID and password in parentheses. The
			// mailbox it yields is expected on site IE-FTP and online.
			string profile = WriteFile("base_in32.pro", "# Expedite profile\nIDENTIFY IEACCOUNT(ACCT09) IEUSERID(USER09) IEPASSWORD(pass9);\n");

			// As the main window's Load Expedite Profile does; start-up's import, which deletes
			// the profile, is StartupTests'.
			ExpediteSupportHelper.UpdateProfileToConfig(profile, false);

			Mailbox mailbox = TMConfigSearcher.FindMailbox("ACCT09", "USER09", "IE-FTP");
			Assert.Equal("pass9", mailbox.Password);
			Assert.True(mailbox.Online);
			// After this call, with false as its second argument, the profile file is expected to
			// still exist.
			Assert.True(File.Exists(profile));
		}

		/// <summary>
		/// Only the account varies between partners; every other field is fixed. The batch test
		/// looks up a disabled partner by the key of an enabled one, so it relies on
		/// GetConfigCombinationKey ignoring Enabled.
		/// </summary>
		internal static DORDANORDirectory Partner(string account, bool enabled)
		{
			DORDANORDirectory partner = new DORDANORDirectory();
			partner.DirectoryAccount = account;
			partner.DirectoryUserID = "U";
			partner.LocalMailboxAccount = "LOCAL";
			partner.LocalMailboxUserID = "ME";
			partner.SiteCode = "API-1";
			partner.Enabled = enabled;
			return partner;
		}

		/// <summary>
		/// Each partner is keyed by GetConfigCombinationKey, the same key that the stored list is
		/// read back by.
		/// </summary>
		internal static OrderedHashtable Partners(params DORDANORDirectory[] partners)
		{
			OrderedHashtable list = new OrderedHashtable();
			foreach (DORDANORDirectory partner in partners)
			{
				list.Add(partner.GetConfigCombinationKey(), partner);
			}
			return list;
		}

		[Fact]
		public void TradingPartnerBatchAddsUpdatesAndDeletes()
		{
			// The first call only adds three enabled partners and passes null for the update and
			// delete lists.
			TMConfigManager.AddUpdateDeleteTradingPartnerLists(Partners(Partner("P1", true), Partner("P2", true), Partner("P3", true)), null, null);
			// Here the add list holds P1, which already exists; the update list holds P2 and the
			// delete list holds P3. Two partners remain afterwards, both disabled, so adding an
			// existing partner is expected to overwrite it rather than fail.
			TMConfigManager.AddUpdateDeleteTradingPartnerLists(Partners(Partner("P1", false)), Partners(Partner("P2", false)), Partners(Partner("P3", true)));

			OrderedHashtable stored = TMConfigManager.GetFullConfigList(new DORDANORDirectory());
			Assert.Equal(2, stored.Count);
			Assert.False(((DORDANORDirectory)stored[Partner("P1", true).GetConfigCombinationKey()]).Enabled);
			Assert.False(((DORDANORDirectory)stored[Partner("P2", true).GetConfigCombinationKey()]).Enabled);

			// P1 is passed disabled but is still removed, so deletion matches by key alone. P2
			// stays, leaving one partner.
			TMConfigManager.DeleteTradingPartnerList(Partners(Partner("P1", false)));
			Assert.Single(TMConfigManager.GetFullConfigList(new DORDANORDirectory()));
		}

		private static SendFileArchive Archive(string id, string classCode, int days, DateTime sent)
		{
			SendFileArchive archive = new SendFileArchive();
			archive.ID = id;
			archive.ClassCode = classCode;
			archive.ArchiveDays = days;
			archive.DateTimeSent = sent;
			return archive;
		}

		[Fact]
		public void ArchiveDaysFollowTheSendClassAndOnlyPastArchivesExpire()
		{
			using (OleDbConnection logging = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				logging.Open();
				// Worked case: F1 was sent 3 days ago and is kept 5, so 2 days remain. F2 was sent
				// 3 days ago and is kept 2, so it is 1 day past. F3 has -1 and never expires, even
				// at 999 days. Only F2 is expired.
				TMSendFileArchiveManager.AddSendFileArchive(Archive("F1", "INVOICE", 5, DateTime.Now.AddDays(-3)), logging);
				TMSendFileArchiveManager.AddSendFileArchive(Archive("F2", "OTHER", 2, DateTime.Now.AddDays(-3)), logging);
				TMSendFileArchiveManager.AddSendFileArchive(Archive("F3", "OTHER", -1, DateTime.Now.AddDays(-999)), logging);
				Assert.Equal(new object[] { "F2" }, ExpiredIds(logging));

				// The new INVOICE send class keeps archives for 1 day. Adding it is expected to
				// rewrite F1's archive days, which makes F1, sent 3 days ago, expire.
				SendClass invoice = new SendClass();
				invoice.ClassCode = "INVOICE";
				invoice.LocalPath = Path.Combine(m_Folder, "invoice");
				invoice.ArchiveDays = 1;
				TMConfigManager.AddItem(invoice);

				// F1 is read back from the logging database right after AddItem returns, so the
				// change must already be stored with no further call.
				Assert.Equal(1, TMSendFileArchiveManager.GetSendFileArchive("F1", logging).ArchiveDays);
				Assert.Equal(new object[] { "F1", "F2" }, ExpiredIds(logging));
			}
		}

		private static object[] ExpiredIds(OleDbConnection logging)
		{
			ArrayList ids = new ArrayList();
			foreach (SendFileArchive archive in TMSendFileArchiveManager.GetExpiredSendFileArchives(logging).GetItemsInAddOrder())
			{
				ids.Add(archive.ID);
			}
			// The IDs are sorted so that the comparison does not depend on the order in which the
			// manager returns the expired archives.
			ids.Sort();
			return ids.ToArray();
		}
	}
}
