using System;
using System.Collections;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.UI;
using Melratro.Dordanor.Tm.Util;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>
	/// Starts the DORDANOR and Information Exchange stand-ins with their run.sh, each on a fresh
	/// store, before the session tests, and stops them after. A stand-in that already runs from
	/// this tree (its server.pid alive) is used as it is, on its own store, and left running.
	/// </summary>
	public sealed class StandIns : IDisposable
	{
		public readonly string IEStore;
		private readonly string m_Stubs;
		private readonly ArrayList m_Started = new ArrayList();

		public StandIns()
		{
			string folder = Path.GetFullPath(SystemEnvironmentExtension.GetTMEngineAssemblyPath());
			while (!Directory.Exists(Path.Combine(folder, "stubs", "DordanorService")))
			{
				folder = Path.GetDirectoryName(folder);
			}
			m_Stubs = Path.Combine(folder, "stubs");
			string stores = TestFolder.Create();
			try
			{
				Start("DordanorService", Path.Combine(stores, "dordanor"));
				IEStore = Start("InfoExchange", Path.Combine(stores, "ie")) ? Path.Combine(stores, "ie") : Path.Combine(m_Stubs, "InfoExchange", "store");
			}
			catch
			{
				// xunit does not dispose a fixture whose constructor failed.
				Dispose();
				throw;
			}
		}

		private bool Start(string standIn, string store)
		{
			string pidFile = Path.Combine(m_Stubs, standIn, "server.pid");
			string pid = File.Exists(pidFile) ? File.ReadAllText(pidFile).Trim() : "";
			if (pid.Length > 0 && Directory.Exists("/proc/" + pid))
			{
				return false;
			}
			RunScript(standIn, "--store '" + store + "'");
			m_Started.Add(standIn);
			return true;
		}

		private void RunScript(string standIn, string arguments)
		{
			string output = Path.Combine(TestFolder.Create(), "run.log");
			ProcessStartInfo info = new ProcessStartInfo("bash", "-c \"'" + Path.Combine(m_Stubs, standIn, "run.sh") + "' " + arguments + " >'" + output + "' 2>&1\"");
			info.UseShellExecute = false;
			// No build node or compiler server of run.sh's build stays behind.
			info.EnvironmentVariables["MSBUILDDISABLENODEREUSE"] = "1";
			info.EnvironmentVariables["UseSharedCompilation"] = "false";
			using (Process script = Process.Start(info))
			{
				script.WaitForExit();
				Assert.True(script.ExitCode == 0, standIn + "/run.sh " + arguments + ": " + File.ReadAllText(output));
			}
		}

		public void Dispose()
		{
			foreach (string standIn in m_Started)
			{
				RunScript(standIn, "stop");
			}
		}
	}

	[CollectionDefinition("Sessions")]
	public class SessionCollection : ICollectionFixture<StandIns>
	{
	}

	/// <summary>
	/// Sessions (jobs 20-28) through the engine's Session as MainEntry.RunSession joins it for
	/// "/UI- /S:.. /R:..": the configuration of a .tmc that start-up imports, the classes queued,
	/// the online mailboxes, RunSession with no window; the other switches through the program.
	/// </summary>
	[Collection("Sessions")]
	public class SessionTests
	{
		private readonly StandIns m_StandIns;
		private readonly string m_Folder;

		public SessionTests(StandIns standIns)
		{
			m_StandIns = standIns;
			m_Folder = TestFolder.Create();
			TestDatabases.Reset();
		}

		private static string Mailbox(string account, string user, string site, string password)
		{
			return "[MAILBOX]\r\nAccount=" + account + "\r\nUserID=" + user + "\r\nSiteCode=" + site + "\r\nOnline=True\r\nPassword=" + new AES().Encrypt(password) + "\r\n\r\n";
		}

		private string SendClass(string code, string sendFrom, bool compression)
		{
			return "[SENDCLASS]\r\nClassCode=" + code + "\r\nName=Send " + code + "\r\nLocalPath=" + Path.Combine(m_Folder, "send-" + code) + "\r\nSendFrom=" + sendFrom
				+ "\r\nBatchMode=S\r\nArchiveDays=7\r\nSendBinary=True\r\nDefaultClass=False\r\nDeleteAfterSend=True\r\nCompression=" + compression + "\r\nCompressCRLF=False\r\n\r\n";
		}

		private string ReceiveClass(string code, string processCode)
		{
			return "[RECVCLASS]\r\nClassCode=" + code + "\r\nName=Receive " + code + "\r\nLocalPath=" + Path.Combine(m_Folder, "recv-" + code)
				+ "\r\nProcessCode=" + (processCode ?? "0") + "\r\nBatchMode=S\r\nSaveBehavior=O\r\nReceiveBinary=True\r\nDefaultIEClass=False\r\n\r\n";
		}

		/// <summary>
		/// The IE mailboxes, send class IEOUT from ACCT1.USER1, receive class IERCV. Registration
		/// mirrors the IE mailboxes on DORDANOR; the over site in the triggers ("@IE-FTP") keeps
		/// the files on IE whatever routes the mirrors have there.
		/// </summary>
		private string IEConfiguration(string processCode)
		{
			return Mailbox("ACCT1", "USER1", "IE-FTP", "pass1") + Mailbox("ACCT2", "USER2", "IE-FTP", "pass2") + SendClass("IEOUT", "ACCT1.USER1", false) + ReceiveClass("IERCV", processCode);
		}

		/// <summary>Start-up as MainEntry runs it, with the .tmc dropped in Data\Config.</summary>
		private static void Start(string tmc)
		{
			File.WriteAllText(Path.Combine(TMUserConfigManager.GetTMConfigDirectory(), "session.tmc"), tmc);
			foreach (string step in new string[] { "RunClientInit", "UpdateTMConfig" })
			{
				typeof(MainEntry).GetMethod(step, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			}
		}

		/// <summary>Data that compresses well and is new on every run.</summary>
		private static byte[] Data()
		{
			return Encoding.ASCII.GetBytes(Guid.NewGuid() + "\r\n" + string.Concat(Enumerable.Repeat("INVOICE LINE AMOUNT 100.00\r\n", 200)));
		}

		/// <summary>Writes the data file, and its .xfr trigger (recipient, data path) in the send class folder.</summary>
		private void Trigger(string sendClass, string name, string sendTo, byte[] data)
		{
			Directory.CreateDirectory(Path.Combine(m_Folder, "send-" + sendClass));
			string dataPath = Path.Combine(m_Folder, name);
			File.WriteAllBytes(dataPath, data);
			File.WriteAllText(Path.Combine(m_Folder, "send-" + sendClass, name + ".xfr"), sendTo + "\r\n" + dataPath + "\r\n");
		}

		/// <summary>
		/// A session as MainEntry.RunSession runs it: classes queued, flags (/S: and /R: turn
		/// AlwaysBatchOn off), RunSession, Close. Returns the session log.
		/// </summary>
		private static string RunSession(string[] sendClasses, string[] receiveClasses, Action<Session> flags = null)
		{
			// A session's archive is keyed by its start time, to the second.
			Thread.Sleep(1000);
			Session session = new Session();
			try
			{
				Array.ForEach(sendClasses, code => session.QueueSendClass(TMConfigSearcher.FindSendClass(code)));
				Array.ForEach(receiveClasses, code => session.QueueReceiveClass(TMConfigSearcher.FindReceiveClass(code)));
				session.AlwaysBatchOn = false;
				flags?.Invoke(session);
				session.RunSession();
			}
			finally
			{
				session.Close();
			}
			return File.ReadAllText(session.GetSessionLogPath().Replace('\\', '/'));
		}

		/// <summary>
		/// The program itself, "mono Melratro.Dordanor.Tm.UI.exe /UI- ..", on the tests'
		/// databases; returns its session log. Under Mono a web-service call made in a second
		/// AppDomain (xunit's) empties the application settings, so the IE-INT sessions run in
		/// the program's own process.
		/// </summary>
		private static string RunProgram(string switches)
		{
			Thread.Sleep(1000);
			string folder = SystemEnvironmentExtension.GetTMEngineAssemblyPath();
			File.Delete(Path.Combine(folder, "SUPPORT", "Session.log"));
			ProcessStartInfo info = new ProcessStartInfo("mono", "Melratro.Dordanor.Tm.UI.exe /UI- " + switches);
			info.WorkingDirectory = folder;
			info.UseShellExecute = false;
			using (Process program = Process.Start(info))
			{
				if (!program.WaitForExit(120000))
				{
					program.Kill();
				}
			}
			string log = Path.Combine(folder, "SUPPORT", "Session.log");
			return File.Exists(log) ? File.ReadAllText(log) : "";
		}

		private static SendFileArchive SentArchive()
		{
			using (OleDbConnection logging = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				logging.Open();
				return (SendFileArchive)Assert.Single(TMSendFileArchiveManager.GetSendFileArchives(logging).GetItemsInAddOrder());
			}
		}

		/// <summary>True when a file in the folder holds exactly the data.</summary>
		private static bool Holds(string folder, byte[] data)
		{
			return Directory.Exists(folder) && Directory.GetFiles(folder).Any(file => File.ReadAllBytes(file).SequenceEqual(data));
		}

		[Fact]
		public void RegistrationStoresTheMailboxRoutesAsTradingPartners()
		{
			Start(Mailbox("ACCT01", "USER01", "API-1", "secret01"));

			string log = RunSession(new string[0], new string[0]);

			DORDANORDirectory[] partners = TMConfigManager.GetFullConfigList(new DORDANORDirectory()).Values.Cast<DORDANORDirectory>().ToArray();
			Assert.All(partners, partner => Assert.True(partner.LocalMailboxAccount == "ACCT01" && partner.LocalMailboxUserID == "USER01" && partner.SiteCode == "API-1" && partner.Enabled, log));
			Assert.Equal(new string[] { "PART1.U1", "PART2.U2" }, partners.Select(partner => partner.DirectoryAccount + "." + partner.DirectoryUserID).OrderBy(name => name));
		}

		[Fact]
		public void CompressedSendIsReceivedDecompressedAndItsAcknowledgmentMarksTheArchive()
		{
			// On DORDANOR an over class that is not configured is cleared: the file keeps the
			// sender's class INVOICE, which the receiver's receive class matches.
			Start(Mailbox("ACCT01", "USER01", "API-1", "secret01") + Mailbox("PART1", "U1", "API-1", "secret11")
				+ SendClass("INVOICE", "ACCT01.USER01", true) + ReceiveClass("INVOICE", null));
			byte[] data = Data();
			Trigger("INVOICE", "inv1.dat", "PART1.U1/INVRCV", data);

			string log = RunSession(new string[] { "INVOICE" }, new string[0]);
			SendFileArchive sent = SentArchive();
			Assert.True(sent.Compressed && sent.CompressedFileSize < data.Length, log);
			Assert.Equal("ACCT01.USER01 PART1.U1 API-1", sent.SendAccount + "." + sent.SendUserID + " " + sent.ReceiveAccount + "." + sent.ReceiveUserID + " " + sent.SiteCode);
			Assert.Equal(DateTime.MinValue, sent.DateTimeReceived);

			log = RunSession(new string[0], new string[] { "INVOICE" });
			Assert.True(Holds(Path.Combine(m_Folder, "recv-INVOICE"), data), log);

			log = RunSession(new string[0], new string[] { "INVOICE" });
			Assert.True(SentArchive().DateTimeReceived != DateTime.MinValue, log);
		}

		/// <summary>Sends with one session and receives with the next.</summary>
		private string SendAndReceive(string sendTo, byte[] data)
		{
			Trigger("IEOUT", "ie1.dat", sendTo, data);
			return RunSession(new string[] { "IEOUT" }, new string[0]) + RunSession(new string[0], new string[] { "IERCV" });
		}

		/// <summary>
		/// Save behaviour I, as a receive hands its file on: with in.001 to in.999 taken in the
		/// receive folder and in its OverFlow1, the file goes to OverFlow2 beside OverFlow1, and
		/// the path given back is where it is.
		/// </summary>
		[Fact]
		public void IteratedReceiveOverflowsIntoTheNextFolderBesideTheLast()
		{
			string folder = Path.Combine(m_Folder, "recv");
			foreach (string taken in new string[] { folder, Path.Combine(folder, "OverFlow1") })
			{
				Directory.CreateDirectory(taken);
				for (int iteration = 1; iteration <= 999; iteration++)
				{
					File.WriteAllText(Path.Combine(taken, "in." + iteration.ToString("000")), "");
				}
			}
			string received = Path.Combine(m_Folder, "received.tmp");
			File.WriteAllText(received, "data");
			TransferFile file = new TransferFile();
			file.OriginalFileName = "in.dat";
			ReceiveClass receiveClass = new ReceiveClass();
			receiveClass.ClassCode = "IERCV";
			receiveClass.LocalPath = folder;
			receiveClass.SaveBehavior = "I";

			string saved = new ReceiveFileHandler().ProcessAndSaveRecvFile(file, received, receiveClass, "IE-FTP").Replace('\\', '/');

			Assert.Equal(Path.Combine(folder, "OverFlow2", "in.001"), saved);
			Assert.Equal("data", File.ReadAllText(saved));
		}

		[Fact]
		public void WebServiceSiteSendsAndReceives()
		{
			Start(IEConfiguration(null));
			// Site Settings: IE-INT becomes the one active IE site; the IE mailboxes move to it.
			TMSite[] ieSites = TMConfigManager.GetFullConfigList(new TMSite()).Values.Cast<TMSite>().Where(site => !site.DORDANOR).ToArray();
			foreach (TMSite site in ieSites)
			{
				site.Active = site.SiteCode == "IE-INT";
			}
			TMConfigManager.UpdateList(ieSites);
			Assert.NotNull(TMConfigSearcher.FindMailbox("ACCT2", "USER2", "IE-INT"));
			byte[] data = Data();
			Trigger("IEOUT", "ws1.dat", "ACCT2.USER2/IERCV@IE-INT", data);

			string log = RunProgram("/S:IEOUT") + RunProgram("/R:IERCV");

			Assert.True(Holds(Path.Combine(m_Folder, "recv-IERCV"), data), log);
			Assert.Equal("IE-INT", SentArchive().SiteCode);
		}

		[Fact]
		public void ExpediteBaseSwitchHandsTheSendToIebase()
		{
			Start(IEConfiguration(null));
			byte[] data = Data();
			Trigger("IEOUT", "eb1.dat", "ACCT2.USER2/IERCV@IE-FTP", data);
			string expedite = Path.Combine(m_Folder, "expedite");
			Directory.CreateDirectory(expedite);
			File.Copy(Path.Combine(SystemEnvironmentExtension.GetTMEngineAssemblyPath(), "iebase.exe"), Path.Combine(expedite, "iebase.exe"));
			File.WriteAllText(Path.Combine(expedite, "iebase.pro"), "IDENTIFY IEACCOUNT(ACCT1) IEUSERID(USER1) IEPASSWORD(pass1);\n");

			string log = RunProgram("\"/IE-:" + expedite + "\\IEBASE.EXE -x\" /S:IEOUT");

			// The session starts iebase and does not wait for it.
			string baseOut = Path.Combine(expedite, "BaseOut.msg");
			Assert.True(SpinWait.SpinUntil(() => File.Exists(baseOut) && File.ReadAllText(baseOut).StartsWith("RETURN(00000)"), 30000), log);
			Assert.True(Holds(Path.Combine(m_StandIns.IEStore, "ACCT2.USER2"), data), log);
		}

		[Fact]
		public void ModeIPostProcessRunsAfterTheReceive()
		{
			Start(IEConfiguration("PP1") + "[POSTPROC]\r\nProcessCode=PP1\r\nProcessPath=/bin\r\nCommand=sh\r\nParameters=-c \"echo received > post.marker\"\r\nWorkingDirectory=" + m_Folder
				+ "\r\nRunHidden=True\r\nProcessMode=I\r\nAsynchLaunch=False\r\nRequireFiles=True\r\n\r\n");
			byte[] data = Data();

			string log = SendAndReceive("ACCT2.USER2/IERCV@IE-FTP", data);

			SendFileArchive sent = SentArchive();
			Assert.Equal("ACCT1.USER1 IE-FTP", sent.SendAccount + "." + sent.SendUserID + " " + sent.SiteCode);
			Assert.True(Holds(Path.Combine(m_Folder, "recv-IERCV"), data), log);
			Assert.Equal("received", File.Exists(Path.Combine(m_Folder, "post.marker")) ? File.ReadAllText(Path.Combine(m_Folder, "post.marker")).Trim() : log);
		}

		/// <summary>The message records in a mailbox of the IE stand-in.</summary>
		private string[] Records(string mailbox)
		{
			string folder = Path.Combine(m_StandIns.IEStore, mailbox);
			return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.rec").Select(File.ReadAllText).ToArray() : new string[0];
		}

		[Fact]
		public void GroupSwitchQueuesItsClassesForTheOneMailboxOfXAndIAsksForReceipts()
		{
			Start(IEConfiguration(null).Replace("ClassCode=IEOUT\r\n", "ClassCode=IEOUT\r\nGroup=G1\r\n") + "[GROUP]\r\nGroup=G1\r\nName=Group one\r\n\r\n");
			byte[] data = Data();
			Trigger("IEOUT", "g1.dat", "ACCT2.USER2/IERCV@IE-FTP", data);

			string log = RunProgram("/G:G1 /X:ACCT1.USER1 /I");

			Assert.True(Holds(Path.Combine(m_StandIns.IEStore, "ACCT2.USER2"), data), log);
			Assert.Contains("account:ACCT1 userID:USER1", log);
			Assert.DoesNotContain("account:ACCT2", log);
			Assert.Contains(Records("ACCT2.USER2"), record => record.Contains("ReceiptWanted=Y"));
		}

		/// <summary>
		/// The file's sends, in order: a class that is not configured (it takes the default class
		/// DEF), a class whose folder is gone (not queued), and IEOUT, whose file name holds a
		/// space. The last keeps its own class and is queued without a failure.
		/// </summary>
		[Fact]
		public void BaseInSwitchQueuesTheSendsOfItsFile()
		{
			Start(IEConfiguration(null) + SendClass("DEF", "ACCT1.USER1", false).Replace("DefaultClass=False", "DefaultClass=True") + SendClass("GONE", "ACCT1.USER1", false));
			Directory.Delete(Path.Combine(m_Folder, "send-GONE"), true);
			byte[] data = Data();
			string dataPath = Path.Combine(m_Folder, "base in.dat");
			string sends = "";
			foreach (string sendClass in new string[] { "NOTDEF", "GONE", "IEOUT" })
			{
				string path = sendClass == "IEOUT" ? dataPath : Path.Combine(m_Folder, sendClass + ".dat");
				File.WriteAllBytes(path, sendClass == "IEOUT" ? data : Data());
				sends += "send fileid(" + path + ") account(ACCT2) userid(USER2) class(" + sendClass + ");\n";
			}
			File.WriteAllText(Path.Combine(TMUserConfigManager.GetTMSupportPath(), "NIGHTLY.MSG"), sends);

			string log = RunProgram("/E:NIGHTLY.MSG");

			Assert.True(Holds(Path.Combine(m_StandIns.IEStore, "ACCT2.USER2"), data), log);
			Assert.DoesNotContain("base in.dat for BASEIN was not added", log);
			using (OleDbConnection logging = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				logging.Open();
				SendFileArchive sent = TMSendFileArchiveManager.GetSendFileArchives(logging).Values.Cast<SendFileArchive>().Single(archive => archive.OriginalFilePath.Replace('\\', '/') == dataPath);
				Assert.Equal("IEOUT", sent.ClassCode + sent.OverClassCode);
			}
		}

		[Fact]
		public void ArchiveCleanSwitchRemovesOnlyExpiredSendArchives()
		{
			using (OleDbConnection logging = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				logging.Open();
				foreach (string id in new string[] { "EXPIRED", "KEPT" })
				{
					SendFileArchive archive = new SendFileArchive();
					archive.ID = id;
					archive.ClassCode = "IEOUT";
					archive.ArchiveDays = id == "KEPT" ? 5 : 2;
					archive.DateTimeSent = DateTime.Now.AddDays(-3);
					TMSendFileArchiveManager.AddSendFileArchive(archive, logging);
				}
			}

			RunProgram("/C*");

			Assert.Equal("KEPT", SentArchive().ID);

			// Archive > Clean Send Archives: Cancel asks the cleaning to stop, and its window
			// stays until the cleaning has ended. Enough archives keep the cleaning running
			// until the window is answered.
			using (OleDbConnection logging = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				logging.Open();
				for (int number = 0; number < 300; number++)
				{
					SendFileArchive archive = new SendFileArchive();
					archive.ID = "OLD" + number;
					archive.ArchiveDays = 2;
					archive.DateTimeSent = DateTime.Now.AddDays(-3);
					TMSendFileArchiveManager.AddSendFileArchive(archive, logging);
				}
			}
			frmMain main = new frmMain();
			ConfigScreenTests.Drive<frmGenericAsync>(() => ConfigScreenTests.Field<MenuItem>(main, "m_CleanLogMenuItem").PerformClick(), cleaning =>
			{
				ConfigScreenTests.Click(cleaning, "m_CancelButton");
				Assert.Equal(DialogResult.None, cleaning.DialogResult);
				while (cleaning.Visible)
				{
					Application.DoEvents();
				}
			});
			main.Close();
		}

		[Fact]
		public void NewSessionWindowRunsTheSessionAndCompletedAndSendArchivesShowIt()
		{
			// Session > New queues the always-batch classes (here the send class) and the online mailboxes.
			Start(IEConfiguration(null).Replace("BatchMode=S\r\nArchiveDays", "BatchMode=A\r\nArchiveDays"));
			byte[] data = Data();
			Trigger("IEOUT", "ui1.dat", "ACCT2.USER2/IERCV@IE-FTP", data);
			Thread.Sleep(1000);
			frmMain main = new frmMain();
			main.Show();
			Func<Form, string> sendRow = form =>
			{
				ListViewItem row = Assert.Single(ConfigScreenTests.Field<ListView>(form, "m_SendListView").Items.Cast<ListViewItem>());
				return row.Text + " " + row.SubItems[2].Text + " " + row.SubItems[6].Text;
			};
			ConfigScreenTests.Drive<frmSession>(() => ConfigScreenTests.Field<MenuItem>(main, "m_SetupNewMenuItem").PerformClick(), session =>
			{
				// The progress window closes itself when the session ends.
				ConfigScreenTests.Drive<frmSessionProg>(() => ConfigScreenTests.Click(session, "m_RunSessionButton"), progress =>
				{
					while (progress.Visible)
					{
						Application.DoEvents();
						Thread.Sleep(20);
					}
				});
				Assert.Equal("Complete ui1.dat ACCT2.USER2", sendRow(session));
				ConfigScreenTests.Click(session, "m_OKButton");
			});
			Assert.True(Holds(Path.Combine(m_StandIns.IEStore, "ACCT2.USER2"), data));

			ConfigScreenTests.Drive<frmSavedSessionSelect>(() => ConfigScreenTests.Field<MenuItem>(main, "m_ViewCompleteMenuItem").PerformClick(), select =>
			{
				ConfigScreenTests.Field<ListBox>(select, "m_SavedSessionListBox").SelectedIndex = 0;
				ConfigScreenTests.Drive<frmSession>(() => ConfigScreenTests.Click(select, "m_OKButton"), saved =>
				{
					Assert.Equal("Complete ui1.dat ACCT2.USER2", sendRow(saved));
					ConfigScreenTests.Click(saved, "m_OKButton");
				});
				ConfigScreenTests.Click(select, "m_CancelButton");
			});

			ConfigScreenTests.Drive<frmArchive>(() => ConfigScreenTests.Field<MenuItem>(main, "m_ViewOutgoingLogsMenuItem").PerformClick(), archives =>
			{
				Assert.Equal("ui1.dat", Assert.Single(ConfigScreenTests.Field<ListView>(archives, "m_ArchiveListView").Items.Cast<ListViewItem>()).SubItems[1].Text);
				ConfigScreenTests.Click(archives, "m_CloseButton");
			});
			main.Close();
		}
	}
}
