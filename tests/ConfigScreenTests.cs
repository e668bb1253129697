/*
 * Drives the configuration screens and the main window through their private controls, checking
 * that each OK first refuses a bad entry and then saves what the controls hold. Every test resets
 * the databases, runs the client's init step and loads a seed file of sites, mailboxes, a group
 * and two send and two receive classes, so a row index such as Items[1] picks the second seeded
 * entry. Modal screens are answered by Drive, which polls open forms on a timer from inside their
 * modal loop. Screens shown modelessly are clicked directly. Field, Click and Error find controls
 * by their private field names, so renaming a control breaks a test only at run time.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.UI;
using Melratro.Dordanor.Tm.Util;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>
	/// The configuration screens (jobs 4 to 10): each one's OK saves what its controls hold and
	/// refuses a mistake it checks; the main window's Support Mode (job 15) and About (job 16).
	/// The screens open as the program opens them, modally, and are answered from inside their
	/// message loop.
	/// </summary>
	public class ConfigScreenTests
	{
		/// <summary>
		/// Per-test folder. The seeded classes' local paths and the system test's archive path
		/// point inside it.
		/// </summary>
		private readonly string m_Folder;

		public ConfigScreenTests()
		{
			// The databases must be reset before the init step and the seed load, because both of
			// those write into them.
			TestDatabases.Reset();
			// RunClientInit is private and static, so it is invoked by reflection with no
			// arguments, as start-up runs it.
			typeof(MainEntry).GetMethod("RunClientInit", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			m_Folder = TestFolder.Create();
			string tmc = Path.Combine(m_Folder, "seed.tmc");
			// ORDERS carries 400 archive days, over the send-class screen's limit. IE-OLD is the
			// inactive site that the site settings test picks. IEBOX is the mailbox that the OK
			// test deletes.
			File.WriteAllText(tmc, "[SITE]\r\nSiteCode=API-1\r\nName=DORDANOR Exchange\r\nServerAddress=localhost:8443\r\nDORDANOR=True\r\nSSL=True\r\nActive=True\r\n\r\n"
				+ "[SITE]\r\nSiteCode=IE-OLD\r\nName=Retired IE\r\nServerAddress=ie.ws.exchange-service.example\r\nDORDANOR=False\r\nActive=False\r\n\r\n"
				+ "[MAILBOX]\r\nAccount=LOCAL\r\nUserID=ME\r\nSiteCode=API-1\r\nOnline=True\r\n\r\n"
				+ "[MAILBOX]\r\nAccount=IEBOX\r\nUserID=ME\r\nSiteCode=IE-FTP\r\nOnline=True\r\n\r\n"
				+ "[GROUP]\r\nGroup=G1\r\nName=Group one\r\n\r\n"
				+ "[SENDCLASS]\r\nClassCode=INVOICE\r\nName=Invoices\r\nLocalPath=" + Path.Combine(m_Folder, "invoice") + "\r\nSendFrom=LOCAL.ME\r\nBatchMode=S\r\nArchiveDays=7\r\nDefaultClass=True\r\n\r\n"
				+ "[SENDCLASS]\r\nClassCode=ORDERS\r\nName=Orders\r\nLocalPath=" + Path.Combine(m_Folder, "orders") + "\r\nSendFrom=LOCAL.ME\r\nBatchMode=S\r\nArchiveDays=400\r\nDefaultClass=False\r\n\r\n"
				+ "[RECVCLASS]\r\nClassCode=INVRCV\r\nName=Inbound\r\nLocalPath=" + Path.Combine(m_Folder, "recv") + "\r\nLocalFileName=IN.DAT\r\nBatchMode=S\r\nSaveBehavior=A\r\nDefaultIEClass=True\r\n\r\n"
				+ "[RECVCLASS]\r\nClassCode=ORDRCV\r\nName=Orders in\r\nLocalPath=" + Path.Combine(m_Folder, "ordrcv") + "\r\nLocalFileName=ORD.DAT\r\nBatchMode=S\r\nSaveBehavior=A\r\nDefaultIEClass=False\r\n");
			new TMCFileParser().UpdateConfig(new string[] { tmc });
		}

		/// <summary>
		/// Count of Drive calls now running. A timer acts only while its own depth is the
		/// innermost, so an outer Drive never answers or closes a nested Drive's forms.
		/// </summary>
		private static int s_DriveDepth = 0;

		/// <summary>
		/// Finds a private instance field declared on the form's own runtime type. A wrong name
		/// makes GetField return null, which fails the test with a NullReferenceException.
		/// </summary>
		internal static T Field<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		/// <summary>
		/// PerformClick raises the button's Click only when the button can be selected, which needs
		/// it visible and enabled on a shown form.
		/// </summary>
		internal static void Click(object form, string button)
		{
			Field<Button>(form, button).PerformClick();
		}

		/// <summary>
		/// Gives the text that the form's ErrorProvider holds for the control. An empty string
		/// means no error, which the NotEqual("") checks rely on.
		/// </summary>
		private static string Error(Form form, string control)
		{
			return Field<ErrorProvider>(form, "m_ErrorProvider").GetError(Field<Control>(form, control));
		}

		/// <summary>
		/// Runs <paramref name="open"/>, which shows a T modally as the program does, and answers
		/// the T from inside its message loop. Any other modal box (a message box) is closed and
		/// fails the test, so no test waits on one: the timer ticks on inside the answer too.
		/// MessageBoxCaption answers a message box as a T of Form. A Drive inside an answer takes
		/// over until it ends, and leaves the forms open before it alone.
		/// </summary>
		internal static void Drive<T>(Action open, Action<T> answer) where T : Form
		{
			// failure keeps the first exception raised. answered makes sure only one T gets the
			// answer.
			Exception failure = null;
			bool answered = false;
			// Forms already open before this Drive, such as the configuration window or an outer
			// modal screen, are left untouched.
			ArrayList earlier = new ArrayList(Application.OpenForms);
			int depth = ++s_DriveDepth;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				// The tick runs on the UI thread while the modal loop pumps messages. OpenForms is
				// copied first because closing a form changes the collection during the loop.
				timer.Tick += delegate
				{
					foreach (Form form in new ArrayList(Application.OpenForms))
					{
						// This form is skipped while a nested Drive is running or when the form
						// was already open before this Drive.
						if (depth != s_DriveDepth || earlier.Contains(form))
						{
						}
						else if (form is T && form.Modal && form.Visible && !answered)
						{
							answered = true;
							bool closed = false;
							// Records whether the answer closed the form itself, so that a
							// successful OK is not also counted as left open.
							form.FormClosed += delegate { closed = true; };
							try
							{
								answer((T)form);
							}
							catch (Exception e)
							{
								// An assertion that fails inside the tick is stored rather than
								// thrown. It is thrown again after open returns, so it fails the
								// test instead of the message loop.
								failure = e;
							}
							// If a refused OK left the form open with no result, Drive closes it
							// so that ShowDialog returns, and the test fails.
							if (!closed && form.DialogResult == DialogResult.None)
							{
								failure = failure ?? new Exception(typeof(T).Name + " stayed open.");
								form.Close();
							}
						}
						else if (form.Modal && !(form is T))
						{
							failure = failure ?? new Exception("A modal box opened: " + form.Text);
							form.Close();
						}
					}
				};
				// The timer starts before open because open blocks inside the modal loop until the
				// form closes.
				timer.Start();
				// A quit that an earlier window's Application.Exit left queued (AutoXfr's) would end
				// the next modal loop at once; DoEvents takes it off the queue.
				Application.DoEvents();
				try
				{
					open();
				}
				finally
				{
					// The depth is restored even when open throws, or else outer Drives' timers
					// would stay idle. Leaving the using block disposes of the timer before any
					// rethrow.
					s_DriveDepth--;
				}
			}
			if (failure != null)
			{
				// The original exception is kept as the inner exception, with its stack trace.
				throw new Exception(failure.Message, failure);
			}
			// Covers an open that returned without a T ever being shown.
			Assert.True(answered, typeof(T).Name + " did not open.");
		}

		/// <summary>Runs <paramref name="open"/>, which shows a message box, closes the box and gives its caption.</summary>
		internal static string MessageBoxCaption(Action open)
		{
			string caption = null;
			// Drive<Form> answers the first new modal form of any type, reads its title and closes
			// it.
			Drive<Form>(open, box =>
			{
				caption = box.Text;
				box.Close();
			});
			return caption;
		}

		/// <summary>The configuration window as the main window's menu opens it, on one tab.</summary>
		private static frmConfig OpenConfig(int tab)
		{
			// The ConfigType constants double as tab indexes, as SelectedIndex shows later. The
			// window is shown modelessly so tests can click its own buttons directly.
			frmConfig config = new frmConfig(tab);
			config.Show();
			return config;
		}

		[Fact]
		public void MailboxScreenRefusesBlankAccountAndUnconfirmedPasswordAndAddsAGoodMailbox()
		{
			// The first OK has a blank account and a confirmation that does not match. The screen
			// must stay open with errors on both boxes and no added mailbox.
			frmConfig config = OpenConfig(ConfigType.Mailbox);
			Drive<frmMailboxEdit>(() => Click(config, "m_AddBoxButton"), edit =>
			{
				Field<TextBox>(edit, "m_UserIDTextBox").Text = "NEWUSER";
				Field<TextBox>(edit, "m_PasswordTextBox").Text = "Secret=2";
				Field<TextBox>(edit, "m_ConfirmPasswordTextBox").Text = "Secret=3";
				Click(edit, "m_OKButton");
				Assert.Equal(DialogResult.None, edit.DialogResult);
				Assert.NotEqual("", Error(edit, "m_AccountTextBox"));
				Assert.NotEqual("", Error(edit, "m_ConfirmPasswordTextBox"));
				Assert.Null(edit.AddedMailbox);

				Field<TextBox>(edit, "m_AccountTextBox").Text = "NEWACCT";
				Field<TextBox>(edit, "m_ConfirmPasswordTextBox").Text = "Secret=2";
				Field<CheckBox>(edit, "m_OnlineCheckBox").Checked = false;
				Click(edit, "m_OKButton");
			});
			// The new mailbox is held by the configuration window and reaches the store only when
			// that window's OK is clicked.
			Assert.Null(TMConfigSearcher.FindMailbox("NEWACCT", "NEWUSER", "API-1"));
			Click(config, "m_OKButton");

			Mailbox added = TMConfigSearcher.FindMailbox("NEWACCT", "NEWUSER", "API-1");
			Assert.Equal("Secret=2", added.Password);
			Assert.False(added.Online);
		}

		[Fact]
		public void SendClassScreenRefusesABlankPathAndSavesTheClassAsTheOnlyDefault()
		{
			// Items[1] is ORDERS, seeded with 400 archive days, which the box clamps to 365.
			frmConfig config = OpenConfig(ConfigType.SendClass);
			string path = Path.Combine(m_Folder, "orders2");
			Drive<frmSendClassEdit>(() =>
			{
				Field<ListView>(config, "m_SendClassListView").Items[1].Selected = true;
				Click(config, "m_EditSendClassButton");
			}, edit =>
			{
				// The class came in with 400 archive days, over the box's 365.
				Assert.Equal(365, Field<NumericUpDown>(edit, "m_ArchiveDaysNumericUpDown").Value);
				Field<TextBox>(edit, "m_FilePathTextBox").Text = "";
				Click(edit, "m_OKButton");
				Assert.Equal(DialogResult.None, edit.DialogResult);
				Assert.NotEqual("", Error(edit, "m_FilePathTextBox"));

				Field<TextBox>(edit, "m_FilePathTextBox").Text = path;
				Field<TextBox>(edit, "m_NameTextBox").Text = "Orders out";
				// Index 0 of the batch mode list saves as "A". Index 0 of the group list is G1,
				// the only seeded group.
				Field<ComboBox>(edit, "m_BatchModeComboBox").SelectedIndex = 0;
				Field<ComboBox>(edit, "m_GroupComboBox").SelectedIndex = 0;
				Field<NumericUpDown>(edit, "m_ArchiveDaysNumericUpDown").Value = 30;
				Field<CheckBox>(edit, "m_CompressionCheckBox").Checked = true;
				Field<CheckBox>(edit, "m_DefaultCheckBox").Checked = true;
				Click(edit, "m_OKButton");
			});
			Click(config, "m_OKButton");

			SendClass orders = TMConfigSearcher.FindSendClass("ORDERS");
			Assert.Equal(new object[] { path, "Orders out", "A", "G1", 30, "LOCAL.ME", true, true, true },
				new object[] { orders.LocalPath, orders.Name, orders.BatchMode, orders.GroupCode, orders.ArchiveDays, orders.SendFrom, orders.Compression, orders.SendBinary, orders.DefaultClass });
			// Saving creates the class's folder when it does not exist.
			Assert.True(Directory.Exists(path));
			// Marking ORDERS as the default clears the default on INVOICE, so only one class keeps
			// it.
			Assert.False(TMConfigSearcher.FindSendClass("INVOICE").DefaultClass);
		}

		[Fact]
		public void ReceiveClassScreenRefusesABlankPathAndSavesTheClassAsTheOnlyIEDefault()
		{
			frmConfig config = OpenConfig(ConfigType.ReceiveClass);
			string path = Path.Combine(m_Folder, "ordrcv2");
			Drive<frmRecvClassEdit>(() =>
			{
				// Items[1] is ORDRCV. After saving, the IE default moves away from INVRCV.
				Field<ListView>(config, "m_ReceiveClassListView").Items[1].Selected = true;
				Click(config, "m_EditRecvClassButton");
			}, edit =>
			{
				Field<TextBox>(edit, "m_FilePathTextBox").Text = "";
				Click(edit, "m_OKButton");
				Assert.Equal(DialogResult.None, edit.DialogResult);
				Assert.NotEqual("", Error(edit, "m_FilePathTextBox"));

				Field<TextBox>(edit, "m_FilePathTextBox").Text = path;
				Field<TextBox>(edit, "m_FileNameTextBox").Text = "ORD-%DATE%.DAT";
				// Index 1 of the save behaviour list saves as "O", as the assertion below shows.
				Field<ComboBox>(edit, "m_SaveBehaveComboBox").SelectedIndex = 1;
				Field<ComboBox>(edit, "m_BatchModeComboBox").SelectedIndex = 0;
				Field<ComboBox>(edit, "m_GroupComboBox").SelectedIndex = 0;
				Field<CheckBox>(edit, "m_IEDefaultCheckBox").Checked = true;
				Click(edit, "m_OKButton");
			});
			Click(config, "m_OKButton");

			ReceiveClass orders = TMConfigSearcher.FindReceiveClass("ORDRCV");
			Assert.Equal(new object[] { path, "ORD-%DATE%.DAT", "O", "A", "G1", true },
				new object[] { orders.LocalPath, orders.LocalFileName, orders.SaveBehavior, orders.BatchMode, orders.GroupCode, orders.DefaultIEClass });
			Assert.False(TMConfigSearcher.FindReceiveClass("INVRCV").DefaultIEClass);
		}

		[Fact]
		public void ConfigOkSavesADeletedMailboxAndADisabledTradingPartner()
		{
			// Adds partner P1 through ConfigModelTests' helpers, so the trading partner tab has a
			// row to disable.
			TMConfigManager.AddUpdateDeleteTradingPartnerLists(ConfigModelTests.Partners(ConfigModelTests.Partner("P1", true)), null, null);

			frmConfig config = OpenConfig(ConfigType.TradingPartner);
			Field<ListView>(config, "m_TradingPartnerListView").Items[0].Selected = true;
			Click(config, "m_TPDisableButton");
			Field<TabControl>(config, "m_ConfigTabs").SelectedIndex = ConfigType.Mailbox;
			foreach (ListViewItem row in Field<ListView>(config, "m_BoxListView").Items)
			{
				row.Selected = row.Text == "IEBOX";
			}
			Click(config, "m_DeleteBoxButton");
			// The deletion, like the disable, is only held in the window until its OK is clicked.
			Assert.NotNull(TMConfigSearcher.FindMailbox("IEBOX", "ME", "IE-FTP"));
			Click(config, "m_OKButton");

			Assert.Null(TMConfigSearcher.FindMailbox("IEBOX", "ME", "IE-FTP"));
			// The mailbox that was not selected survives the deletion.
			Assert.NotNull(TMConfigSearcher.FindMailbox("LOCAL", "ME", "API-1"));
			Assert.False(TMConfigSearcher.FindDORDANORDirectory("P1", "U", "LOCAL", "ME", "API-1").Enabled);
		}

		[Fact]
		public void SiteSettingsRefuseARetiredSiteAndSaveTheChosenActiveSites()
		{
			// The site settings screen is shown with ShowDialog, so it is answered through Drive.
			Drive<frmSiteSettings>(() => new frmSiteSettings().ShowDialog(), sites =>
			{
				ComboBox ie = Field<ComboBox>(sites, "m_IESiteComboBox");
				ie.SelectedIndex = ie.Items.IndexOf("Retired IE");
				Click(sites, "m_OKButton");
				Assert.NotEqual("", Error(sites, "m_IESiteComboBox"));
				// The refused choice leaves the stored sites unchanged.
				Assert.True(TMConfigSearcher.FindTMSite("IE-FTP").Active);

				ie.SelectedIndex = ie.Items.IndexOf("Information Exchange Internet");
				Click(sites, "m_OKButton");
			});

			// Saving one IE site makes it active and the other IE sites inactive. API-1 keeps its
			// state.
			Assert.True(TMConfigSearcher.FindTMSite("IE-INT").Active);
			Assert.False(TMConfigSearcher.FindTMSite("IE-FTP").Active);
			Assert.False(TMConfigSearcher.FindTMSite("IE-OLD").Active);
			Assert.True(TMConfigSearcher.FindTMSite("API-1").Active);
		}

		[Fact]
		public void SystemScreenRefusesAMissingFolderAndSavesArchivePathAndSessionsKept()
		{
			try
			{
				// A count kept outside the box's 10 to 100 shows as the nearest it allows.
				TMUserConfigManager.SetConfigValue("MaxSessionLogs", "5");
				Drive<frmSystemConfig>(() => new frmSystemConfig().ShowDialog(), system =>
				{
					// The stored 5 is below the box's minimum, so the box shows 10.
					Assert.Equal(10, Field<NumericUpDown>(system, "m_SaveSessionNumericUpDown").Value);
					Field<TextBox>(system, "m_ArchiveDataPathTextBox").Text = Path.Combine(m_Folder, "missing");
					Click(system, "m_OKButton");
					Assert.NotEqual("", Error(system, "m_ArchiveDataPathTextBox"));
					// A folder that does not exist is refused and is not saved.
					Assert.NotEqual(Path.Combine(m_Folder, "missing"), TMUserConfigManager.GetConfigValue("ArchiveDataPath"));

					Field<TextBox>(system, "m_ArchiveDataPathTextBox").Text = m_Folder;
					Field<NumericUpDown>(system, "m_SaveSessionNumericUpDown").Value = 25;
					Click(system, "m_OKButton");
				});

				Assert.Equal(m_Folder, TMUserConfigManager.GetConfigValue("ArchiveDataPath"));
				Assert.Equal("25", TMUserConfigManager.GetConfigValue("MaxSessionLogs"));
				Assert.True(File.Exists(TMDatabaseHelper.GetConfigFilePath().Replace('\\', '/')));
			}
			finally
			{
				// The user configuration's defaults, for the tests that follow.
				TMUserConfigManager.SetConfigValue("ConfigPath", "!EXEPATH!\\Data\\Config");
				TMUserConfigManager.SetConfigValue("ArchiveDataPath", "!EXEPATH!\\Data");
				TMUserConfigManager.SetConfigValue("MaxSessionLogs", "10");
			}
		}

		[Fact]
		public void ProxyScreenRefusesAProxyWithoutAddressAndItsSettingsReachTheHttpClient()
		{
			// Port 0 lets the system pick a free loopback port. The listener receives what the
			// HTTP client sends through the proxy that was saved.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				Drive<frmProxySettings>(() => new frmProxySettings().ShowDialog(), proxy =>
				{
					Field<CheckBox>(proxy, "m_UseProxyServerCheckbox").Checked = true;
					Field<TextBox>(proxy, "m_ProxyAddressTextBox").Text = "";
					Click(proxy, "m_ProxyOKButton");
					Assert.NotEqual("", Error(proxy, "m_ProxyAddressTextBox"));
					// The refused proxy leaves UseProxyServer at its saved false.
					Assert.Equal("false", TMUserConfigManager.GetConfigValue("UseProxyServer"));

					Field<TextBox>(proxy, "m_ProxyAddressTextBox").Text = "127.0.0.1";
					Field<TextBox>(proxy, "m_PortTextBox").Text = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
					Click(proxy, "m_ProxyOKButton");
				});

				// The proxy answers the first request it gets and gives its request line.
				Task<string> request = Task.Run(() =>
				{
					// Reads the request line, skips the headers up to the blank line, and answers
					// 200 with an empty body.
					using (TcpClient client = listener.AcceptTcpClient())
					{
						StreamReader reader = new StreamReader(client.GetStream());
						string line = reader.ReadLine();
						while (reader.ReadLine().Length > 0)
						{
						}
						byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
						client.GetStream().Write(answer, 0, answer.Length);
						return line;
					}
				});
				// Waited for, not awaited: the screens' synchronization context, which an await
				// would come back to, runs only in their message loop.
#pragma warning disable xUnit1031
				using (HttpClient client = TMFileTransferHelper.GetHttpClient())
				{
					// A request sent through a proxy carries the absolute URI in its request line.
					// That is what the check on the listener's line proves.
					Assert.Equal(HttpStatusCode.OK, client.GetAsync("http://ie.example/").Result.StatusCode);
				}
				Assert.Equal("GET http://ie.example/ HTTP/1.1", request.Result);
#pragma warning restore xUnit1031
			}
			finally
			{
				// The proxy settings persist in the user configuration, so they are put back for
				// later tests.
				listener.Stop();
				TMUserConfigManager.SetConfigValue("UseProxyServer", "false");
				TMUserConfigManager.SetConfigValue("ProxyAddress", "");
				TMUserConfigManager.SetConfigValue("ProxyPort", "80");
			}
		}

		/// <summary>Whether the mailbox list's context menu offers Export, as it pops up on a mailbox.</summary>
		private static bool MailboxExportOffered()
		{
			// Each call opens a fresh configuration window, so its menu reflects the current
			// Support Mode.
			frmConfig config = OpenConfig(ConfigType.Mailbox);
			Field<ListView>(config, "m_BoxListView").Items[0].Selected = true;
			// OnPopup is protected, so it is invoked by reflection. This runs the Popup handler
			// that sets each item's visibility without showing the menu.
			typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<ContextMenu>(config, "m_MailboxConfigContextMenu"), new object[] { EventArgs.Empty });
			bool offered = Field<MenuItem>(config, "m_MailboxExportMenuItem").Visible;
			config.Close();
			return offered;
		}

		[Fact]
		public void SupportModeMenuShowsSupportInTheTitleAndTheMailboxExportAndTogglesBothOff()
		{
			// The main window is not shown. The menu item's PerformClick raises its Click
			// regardless.
			frmMain main = new frmMain();
			MenuItem support = Field<MenuItem>(main, "m_SupportModeMenuItem");
			try
			{
				// Clicks toggle the mode: the first turns it on and the second turns it off.
				support.PerformClick();
				Assert.Equal("MELRATRO Transfer Manager (SUPPORT)", main.Text);
				Assert.True(MailboxExportOffered());

				support.PerformClick();
				Assert.Equal("MELRATRO Transfer Manager", main.Text);
				Assert.False(MailboxExportOffered());
			}
			finally
			{
				// SupportMode is shared static state, so it is cleared even when an assertion
				// fails.
				TMUserConfigManager.SupportMode = false;
			}
		}

		[Fact]
		public void AboutShowsTheVersionAndTheClientID()
		{
			// The main window is shown because the About screen opens from its menu.
			frmMain main = new frmMain();
			main.Show();
			Drive<frmAbout>(() => Field<MenuItem>(main, "m_AboutMenuItem").PerformClick(), about =>
			{
				Assert.Equal("Version 5.0.0", Field<Label>(about, "m_VersionLabel").Text);
				Assert.Equal("Client ID: " + TMUserConfigManager.GetConfigValue("ClientID"), Field<Label>(about, "m_ClientIDLabel").Text);
				Click(about, "m_OKButton");
			});
			main.Close();
		}
	}
}
