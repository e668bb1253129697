/*
 * The main window of the transfer manager. It builds a menu bar whose Click handlers each open a
 * modal dialog or run one maintenance task: export or load configuration, load an Expedite
 * profile, clean send archives, compact databases or toggle support mode. Nearly every handler
 * follows one pattern: show the wait cursor, construct a dialog, call ShowDialog with this form as
 * owner, then Dispose it. Any exception is passed first to TMExceptionManager.Publish and then to
 * TMErrorDialog.DisplayExceptionUI with a task-specific message, and where a finally block exists
 * it restores the default cursor. Support mode lives in TMUserConfigManager.SupportMode, and
 * ConfirmSupportModeUIItems copies it into the window title and a menu check mark.
 * m_OpenFileDialog is shared by the two file-loading paths, so each path resets it before showing
 * it.
 */
#region Using

using System;
using System.Collections;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.Util;

#endregion

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Top-level form; its only state is the menu items, the shared file dialog and the designer
	/// container, and all real work is delegated to the dialog forms and helper classes it calls.
	/// </summary>
	public class frmMain : Form
	{
		#region Fields

		/// <summary>
		/// menuItem14, menuItem18, menuItem1, menuItem3 and menuItem2 all have Text "-", so Windows
		/// Forms draws them as separator lines; they have no Click handlers.
		/// </summary>
		private MenuItem menuItem14;
		private MenuItem menuItem18;
		private MenuItem m_SessionMenuItem;
		private MenuItem m_SetupNewMenuItem;
		private MenuItem m_ViewCompleteMenuItem;
		private MenuItem m_ArchiveMenuItem;
		private MenuItem m_ViewOutgoingLogsMenuItem;
		private MenuItem m_CleanLogMenuItem;
		private MenuItem m_ConfigMenuItem;
		private MenuItem m_SystemMenuItem;
		private MenuItem m_MailboxesMenuItem;
		private MenuItem m_TradingPartnerMenuItem;
		private MenuItem m_LoadConfigFileMenuItem;
		private MenuItem m_ExportConfigFileMenuItem;
		private MenuItem m_HelpMenuItem;
		private MenuItem m_AboutMenuItem;
		private MenuItem menuItem1;
		private MenuItem m_ExitMenuItem;
		private MainMenu m_MainMenu;
		private MenuItem m_SendClassMenuItem;
		private MenuItem m_RecvClassMenuItem;
		/// <summary>
		/// Used by both LoadConfigFile and LoadExpediteProfile; each sets Filter, Title and
		/// FileName itself, because the other call leaves its own values behind.
		/// </summary>
		private OpenFileDialog m_OpenFileDialog;
		private MenuItem menuItem3;
		private MenuItem m_LoadExpProfileMenuItem;
		private MenuItem m_CompactDatabaseMenuItem;
		private MenuItem m_SiteMenuItem;
		private MenuItem menuItem2;
		/// <summary>
		/// Its Checked state is not toggled by the menu itself; ConfirmSupportModeUIItems sets it
		/// from TMUserConfigManager.SupportMode after every change.
		/// </summary>
		private MenuItem m_SupportModeMenuItem;
		private MenuItem m_ProxyMenuItem;
		/// <summary>
		/// Designer component container; Dispose only disposes it when it is not null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructor/Dispose

		//=================================================================
		//
		public frmMain()
		{
			// Must run before InitMainForm, because ConfirmSupportModeUIItems writes to
			// m_SupportModeMenuItem, which is null until InitializeComponent creates it.
			InitializeComponent();

			InitMainForm();
		}
		//
		//=================================================================

		//=================================================================
		//
		protected override void Dispose( bool disposing )
		{
			// Managed resources are released only on an explicit Dispose, not when called from a
			// finalizer.
			if( disposing )
			{
				// The field starts as null, so this check avoids a NullReferenceException when no
				// designer components were added.
				if( components != null )
				{
					components.Dispose();
				}
			}

			// Always called so the Form base class can release its window handle and other
			// resources.
			base.Dispose( disposing );
		}
		//
		//=================================================================

		#endregion

		#region Generated Code

		//=================================================================
		//
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( frmMain ) );
			this.m_MainMenu = new System.Windows.Forms.MainMenu();
			this.m_SessionMenuItem = new System.Windows.Forms.MenuItem();
			this.m_SetupNewMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewCompleteMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.m_ExitMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ArchiveMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewOutgoingLogsMenuItem = new System.Windows.Forms.MenuItem();
			this.m_CleanLogMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ConfigMenuItem = new System.Windows.Forms.MenuItem();
			this.m_SystemMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ProxyMenuItem = new System.Windows.Forms.MenuItem();
			this.m_SiteMenuItem = new System.Windows.Forms.MenuItem();
			this.m_MailboxesMenuItem = new System.Windows.Forms.MenuItem();
			this.m_SendClassMenuItem = new System.Windows.Forms.MenuItem();
			this.m_RecvClassMenuItem = new System.Windows.Forms.MenuItem();
			this.m_TradingPartnerMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.m_LoadConfigFileMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ExportConfigFileMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.m_LoadExpProfileMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.m_CompactDatabaseMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.m_SupportModeMenuItem = new System.Windows.Forms.MenuItem();
			this.m_HelpMenuItem = new System.Windows.Forms.MenuItem();
			this.m_AboutMenuItem = new System.Windows.Forms.MenuItem();
			this.m_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			// 
			// m_MainMenu
			// 
			this.m_MainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.m_SessionMenuItem,
																					   this.m_ArchiveMenuItem,
																					   this.m_ConfigMenuItem,
																					   this.m_HelpMenuItem});
			// 
			// m_SessionMenuItem
			// 
			this.m_SessionMenuItem.Index = 0;
			this.m_SessionMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.m_SetupNewMenuItem,
																							  this.m_ViewCompleteMenuItem,
																							  this.menuItem1,
																							  this.m_ExitMenuItem});
			this.m_SessionMenuItem.Text = "&Session  ";
			// 
			// m_SetupNewMenuItem
			// 
			this.m_SetupNewMenuItem.Index = 0;
			this.m_SetupNewMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.m_SetupNewMenuItem.Text = "&New...";
			this.m_SetupNewMenuItem.Click += new System.EventHandler(this.mnuSetupNew_Click);
			// 
			// m_ViewCompleteMenuItem
			// 
			this.m_ViewCompleteMenuItem.Index = 1;
			this.m_ViewCompleteMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.m_ViewCompleteMenuItem.Text = "&Completed...";
			this.m_ViewCompleteMenuItem.Click += new System.EventHandler(this.m_ViewCompleteMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// m_ExitMenuItem
			// 
			this.m_ExitMenuItem.Index = 3;
			this.m_ExitMenuItem.Text = "E&xit";
			this.m_ExitMenuItem.Click += new System.EventHandler(this.m_ExitMenuItem_Click);
			// 
			// m_ArchiveMenuItem
			// 
			this.m_ArchiveMenuItem.Index = 1;
			this.m_ArchiveMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.m_ViewOutgoingLogsMenuItem,
																							  this.m_CleanLogMenuItem});
			this.m_ArchiveMenuItem.Text = "&Archive  ";
			// 
			// m_ViewOutgoingLogsMenuItem
			// 
			this.m_ViewOutgoingLogsMenuItem.Index = 0;
			this.m_ViewOutgoingLogsMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.m_ViewOutgoingLogsMenuItem.Text = "Send &Archives...";
			this.m_ViewOutgoingLogsMenuItem.Click += new System.EventHandler(this.mnuViewOutgoingLogs_Click);
			// 
			// m_CleanLogMenuItem
			// 
			this.m_CleanLogMenuItem.Index = 1;
			this.m_CleanLogMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.m_CleanLogMenuItem.Text = "&Clean Send Archives";
			this.m_CleanLogMenuItem.Click += new System.EventHandler(this.m_CleanLogMenuItem_Click);
			// 
			// m_ConfigMenuItem
			// 
			this.m_ConfigMenuItem.Index = 2;
			this.m_ConfigMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.m_SystemMenuItem,
																							 this.m_ProxyMenuItem,
																							 this.m_SiteMenuItem,
																							 this.m_MailboxesMenuItem,
																							 this.m_SendClassMenuItem,
																							 this.m_RecvClassMenuItem,
																							 this.m_TradingPartnerMenuItem,
																							 this.menuItem14,
																							 this.m_LoadConfigFileMenuItem,
																							 this.m_ExportConfigFileMenuItem,
																							 this.menuItem18,
																							 this.m_LoadExpProfileMenuItem,
																							 this.menuItem3,
																							 this.m_CompactDatabaseMenuItem,
																							 this.menuItem2,
																							 this.m_SupportModeMenuItem});
			this.m_ConfigMenuItem.Text = "&Configuration  ";
			// 
			// m_SystemMenuItem
			// 
			this.m_SystemMenuItem.Index = 0;
			this.m_SystemMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.m_SystemMenuItem.Text = "&System...";
			this.m_SystemMenuItem.Click += new System.EventHandler(this.m_SystemMenuItem_Click);
			// 
			// m_ProxyMenuItem
			// 
			this.m_ProxyMenuItem.Index = 1;
			this.m_ProxyMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.m_ProxyMenuItem.Text = "Pr&oxy Settings...";
			this.m_ProxyMenuItem.Click += new System.EventHandler(this.m_ProxyMenuItem_Click);
			// 
			// m_SiteMenuItem
			// 
			this.m_SiteMenuItem.Index = 2;
			this.m_SiteMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
			this.m_SiteMenuItem.Text = "S&ite Settings...";
			this.m_SiteMenuItem.Click += new System.EventHandler(this.m_SiteMenuItem_Click);
			// 
			// m_MailboxesMenuItem
			// 
			this.m_MailboxesMenuItem.Index = 3;
			this.m_MailboxesMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
			this.m_MailboxesMenuItem.Text = "Mail&boxes...";
			this.m_MailboxesMenuItem.Click += new System.EventHandler(this.mnuMailboxes_Click);
			// 
			// m_SendClassMenuItem
			// 
			this.m_SendClassMenuItem.Index = 4;
			this.m_SendClassMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.m_SendClassMenuItem.Text = "S&end Classes...";
			this.m_SendClassMenuItem.Click += new System.EventHandler(this.m_SendClassMenuItem_Click);
			// 
			// m_RecvClassMenuItem
			// 
			this.m_RecvClassMenuItem.Index = 5;
			this.m_RecvClassMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.m_RecvClassMenuItem.Text = "Recei&ve Classes...";
			this.m_RecvClassMenuItem.Click += new System.EventHandler(this.m_RecvClassMenuItem_Click);
			// 
			// m_TradingPartnerMenuItem
			// 
			this.m_TradingPartnerMenuItem.Index = 6;
			this.m_TradingPartnerMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlT;
			this.m_TradingPartnerMenuItem.Text = "DORDANOR &Trading Partners...";
			this.m_TradingPartnerMenuItem.Click += new System.EventHandler(this.mnuDORDANORDirectory_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 7;
			this.menuItem14.Text = "-";
			// 
			// m_LoadConfigFileMenuItem
			// 
			this.m_LoadConfigFileMenuItem.Index = 8;
			this.m_LoadConfigFileMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this.m_LoadConfigFileMenuItem.Text = "&Load Configuration File...";
			this.m_LoadConfigFileMenuItem.Click += new System.EventHandler(this.m_LoadConfigFileMenuItem_Click);
			// 
			// m_ExportConfigFileMenuItem
			// 
			this.m_ExportConfigFileMenuItem.Index = 9;
			this.m_ExportConfigFileMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.m_ExportConfigFileMenuItem.Text = "E&xport Configuration File...";
			this.m_ExportConfigFileMenuItem.Click += new System.EventHandler(this.m_ExportConfigFileMenuItem_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 10;
			this.menuItem18.Text = "-";
			// 
			// m_LoadExpProfileMenuItem
			// 
			this.m_LoadExpProfileMenuItem.Index = 11;
			this.m_LoadExpProfileMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.m_LoadExpProfileMenuItem.Text = "Load Expedite &Profile...";
			this.m_LoadExpProfileMenuItem.Click += new System.EventHandler(this.m_LoadExpProfileMenuItem_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 12;
			this.menuItem3.Text = "-";
			// 
			// m_CompactDatabaseMenuItem
			// 
			this.m_CompactDatabaseMenuItem.Index = 13;
			this.m_CompactDatabaseMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftC;
			this.m_CompactDatabaseMenuItem.Text = "&Compact Databases";
			this.m_CompactDatabaseMenuItem.Click += new System.EventHandler(this.m_CompactDatabaseMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 14;
			this.menuItem2.Text = "-";
			// 
			// m_SupportModeMenuItem
			// 
			this.m_SupportModeMenuItem.Index = 15;
			this.m_SupportModeMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
			this.m_SupportModeMenuItem.Text = "Support &Mode";
			this.m_SupportModeMenuItem.Click += new System.EventHandler(this.m_SupportModeMenuItem_Click);
			// 
			// m_HelpMenuItem
			// 
			this.m_HelpMenuItem.Index = 3;
			this.m_HelpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.m_AboutMenuItem});
			this.m_HelpMenuItem.Text = "&Help";
			// 
			// m_AboutMenuItem
			// 
			this.m_AboutMenuItem.Index = 0;
			this.m_AboutMenuItem.Text = "&About Transfer Manager";
			this.m_AboutMenuItem.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// m_OpenFileDialog
			// 
			this.m_OpenFileDialog.Filter = "Config Files | *.tmc";
			this.m_OpenFileDialog.RestoreDirectory = true;
			this.m_OpenFileDialog.Title = "Select Transfer Manager config file.";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(708, 474);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.m_MainMenu;
			this.MinimumSize = new System.Drawing.Size(600, 440);
			this.Name = "frmMain";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MELRATRO Transfer Manager";
			this.Load += new System.EventHandler(this.frmMain_Load);

		}
		//
		//=================================================================

		#endregion

		#region Init/Setup Methods

		//=================================================================
		//
		private void InitMainForm()
		{
			// Brings the title bar and the Support Mode check mark into line with the flag that
			// TMUserConfigManager holds when the form opens.
			ConfirmSupportModeUIItems();
		}
		//
		//=================================================================


		//=================================================================
		//
		private void DisplaySendFileArchiveForm()
		{
			// Set before the try so that the finally block always has a cursor to restore, even if
			// constructing frmArchive throws.
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				frmArchive dlg = new frmArchive();
				dlg.ShowDialog(this);
				// A form shown with ShowDialog is hidden, not disposed, when it closes, so it has
				// to be disposed explicitly.
				dlg.Dispose();
			}
			catch( Exception e )
			{
				// Logging comes first, then the user-facing error dialog, which carries a message
				// specific to this action.
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to display the send file archives." );
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void ExportTMCConfigFile()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// All configuration kinds are read through this one connection string.
				string connectionString = TMDatabaseHelper.GetConfigConnectionString();

				ArrayList configItems = new ArrayList();

				// One connection serves all eight reads, and the using block closes it even when a
				// read throws. It is already closed before SaveConfigItemsToTMC writes the file.
				using( OleDbConnection conn = new OleDbConnection( connectionString ) )
				{
					// Each GetFullConfigList call receives an empty instance of the wanted type
					// and the open connection, and returns an OrderedHashtable whose Values are
					// appended to configItems.
					conn.Open();

						// Mailboxes
						OrderedHashtable mailboxes = TMConfigManager.GetFullConfigList( new Mailbox(), conn );
						// The order of these reads fixes the order of sections in Backup.tmc:
						// mailboxes, send classes, receive classes, groups, sites, dial profiles,
						// post-processes and finally pre-processes.
						configItems.AddRange( mailboxes.Values );

						// Send Classes
						OrderedHashtable sendClasses = TMConfigManager.GetFullConfigList( new SendClass(), conn );
						configItems.AddRange( sendClasses.Values );

						// Receive Classes
						OrderedHashtable receiveClasses = TMConfigManager.GetFullConfigList( new ReceiveClass(), conn );
						configItems.AddRange( receiveClasses.Values );

						// Groups
						OrderedHashtable groups = TMConfigManager.GetFullConfigList( new Group(), conn );
 						configItems.AddRange( groups.Values );

						// Sites
						OrderedHashtable sites = TMConfigManager.GetFullConfigList( new TMSite(), conn );
						configItems.AddRange( sites.Values );

						// Dialers
						OrderedHashtable dialers = TMConfigManager.GetFullConfigList( new DialProfile(), conn );
						configItems.AddRange( dialers.Values );

						// PostProcesses
						OrderedHashtable postProcesses = TMConfigManager.GetFullConfigList( new PostProcess(), conn );
						configItems.AddRange( postProcesses.Values );

						//PreProcesses
						OrderedHashtable preProcesses = TMConfigManager.GetFullConfigList( new PreProcess(), conn );
						// If any read throws, nothing is written, and the catch below reports the
						// failure as an export error.
						configItems.AddRange( preProcesses.Values );
				}

				// Save the config to the backup.
				SaveConfigItemsToTMC( configItems );
			}
			catch( Exception e )
			{
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to export the configuration." );
			}
			finally
			{
				// Restores the cursor whether the export succeeded, found nothing or failed.
				Cursor.Current = Cursors.Default;
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void SaveConfigItemsToTMC( ArrayList configItems )
		{
			// With zero items, no file is created or touched and only an information box appears.
			// For example, if all eight lists come back empty, any earlier Backup.tmc stays as it
			// was.
			if( configItems.Count > 0 )
			{
				string buffer = "";
				// The backup always goes next to the running executable under the fixed name
				// Backup.tmc. File.Create overwrites an existing file of that name.
				string dir = Path.GetDirectoryName( Application.ExecutablePath );
				//Create the text file to hold the exported config values.
				using( FileStream fs = File.Create( dir + "\\Backup.tmc" ) )
				using( StreamWriter writer = new StreamWriter( fs ) )
				{
					// The foreach casts each element to IConfigurable; an element of another type
					// would raise InvalidCastException, which ExportTMCConfigFile's catch would
					// report.
					foreach( IConfigurable item in configItems )
					{
						// Add the headers and values to the tmc file and write to file system
						buffer = item.GetConfigTMC();
						
						// Each item's GetConfigTMC text is written exactly as returned, with
						// nothing added between items, so each item's text must end with its own
						// line breaks or separators.
						writer.Write( buffer );
					}
				}

				// Shown only after both using blocks have ended, so the writer has been flushed
				// and the file closed before success is reported.
				MessageBox.Show( this, "Success exporting the configuration to " + dir + "\\Backup.tmc",
					"Successful Configuration Export" , MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			else
			{
				// nothing in configitems to xport
				MessageBox.Show(this,"No configuration items are available for export.",
					"No Configuration Items Available.", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void LoadConfigFile()
		{
			// Reset here because LoadExpediteProfile changes the filter and title of the same
			// dialog.
			m_OpenFileDialog.Filter = "Config Files | *.tmc";
			m_OpenFileDialog.Title = "Load Configuration File";
			// Clearing FileName makes Cancel detectable. The DialogResult is ignored, so a
			// cancelled dialog leaves FileName empty and the Length check below skips the load.
			m_OpenFileDialog.FileName = "";
			m_OpenFileDialog.ShowDialog( this );

			string filename = m_OpenFileDialog.FileName;

			// An empty name means the user picked nothing, and the method returns without any
			// message.
			if( filename.Length > 0 )
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					// UpdateConfig takes an array of paths, so the single chosen file is wrapped
					// in a one-element array.
					string[] filenames = { filename };
					TMCFileParser parser = new TMCFileParser();
					parser.UpdateConfig( filenames );

					MessageBox.Show( this, "Configuration file was successfully loaded into Transfer Manager.",
						"Success Loading Config File", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
				catch( Exception e )
				{
					TMExceptionManager.Publish( e );
					TMErrorDialog.DisplayExceptionUI( e, "Unable to update the config with the selected config file." );
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void ToggleSupportMode()
		{
			// Any exception from reading or setting the flag, or from refreshing the UI, is caught
			// here rather than reaching the menu event.
			try
			{
				// Reads the current flag and switches to the opposite state. For example, true
				// leads to ToggleSupportModeOff, which stores false and then refreshes the UI.
				if( TMUserConfigManager.SupportMode )
				{
					ToggleSupportModeOff();
				}
				else
				{
					ToggleSupportModeOn();
				}
			}
			catch( Exception e )
			{
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to toggle support mode." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void ToggleSupportModeOff()
		{
			// The flag is stored first, so that ConfirmSupportModeUIItems reads the new value.
			TMUserConfigManager.SupportMode = false;
			ConfirmSupportModeUIItems();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void ToggleSupportModeOn()
		{
			// Same order as in ToggleSupportModeOff: store the flag, then refresh the title and
			// check mark from it.
			TMUserConfigManager.SupportMode = true;
			ConfirmSupportModeUIItems();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void ConfirmSupportModeUIItems()
		{
			// Title and check mark are always set together from the one flag, so the two cannot
			// disagree after any call.
			if( TMUserConfigManager.SupportMode )
			{
				this.Text = "MELRATRO Transfer Manager (SUPPORT)";
				m_SupportModeMenuItem.Checked = true;
			}
			else
			{
				this.Text = "MELRATRO Transfer Manager";
				m_SupportModeMenuItem.Checked = false;
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void LoadExpediteProfile()
		{
			// Switches the shared dialog to .pro files. This filter stays set until the next
			// LoadConfigFile call resets it.
			m_OpenFileDialog.Filter = "Expedite Profile Files | *.pro";
			m_OpenFileDialog.Title = "Load Expedite Profile";
			// Cleared for the same reason as in LoadConfigFile: a cancelled dialog leaves an empty
			// name, and nothing is loaded.
			m_OpenFileDialog.FileName = "";
			m_OpenFileDialog.ShowDialog( this );

			string filename = m_OpenFileDialog.FileName;

			if( filename.Length > 0 )
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					// The chosen path and false go straight to ExpediteSupportHelper, which
					// updates the configuration from the profile.
					ExpediteSupportHelper.UpdateProfileToConfig( filename, false );

					MessageBox.Show( this, "Expedite profile was successfully loaded into Transfer Manager.",
						"Success Loading Profile", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
				catch( Exception e )
				{
					TMExceptionManager.Publish( e );
					TMErrorDialog.DisplayExceptionUI( e, "Unable to load Expedite Profile." );
				}
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void RunArchiveCleaning()
		{
			try
			{
				// The delegate is bound to this worker's CleanExpiredSendFileArchives method, and
				// both the delegate and the worker are handed to frmGenericAsync, which runs the
				// cleaning while its dialog is shown.
				GenericAsyncWorker worker = new GenericAsyncWorker();
				GenericAsyncWorkerDelegate del = new GenericAsyncWorkerDelegate( worker.CleanExpiredSendFileArchives );

				frmGenericAsync dlg = new frmGenericAsync( del, worker );
				// ShowDialog blocks until the progress dialog closes, so the cleaning has ended,
				// or the dialog was closed, before Dispose runs.
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception e )
			{
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to run the archive cleaning." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void DisplaySavedSessionSelection()
		{
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// All archived sessions are loaded before deciding whether to show the selection
				// dialog.
				ArrayList savedSessions = TMSessionArchiveManager.GetAllArchivedSessions();

				// With zero saved sessions, the user gets an information box instead of an empty
				// selection dialog.
				if( savedSessions.Count > 0 )
				{
					frmSavedSessionSelect dlg = new frmSavedSessionSelect( savedSessions );
					dlg.ShowDialog( this );
					dlg.Dispose();
				}
				else
				{
					MessageBox.Show( this, "You do not have any saved sessions to display.", "No saved sessions",
						MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			catch (Exception e)
			{
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to display saved session dialog." );
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void ShowSiteConfigForm()
		{
			try
			{
				// Unlike the archive and session methods, the cursor is set inside the try here,
				// but the finally still restores it.
				Cursor.Current = Cursors.WaitCursor;
	
				frmSiteSettings dlg	= new frmSiteSettings();
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception e )
			{
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to display the site settings dialog." );
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void CompactDatabases()
		{
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// Compacts every Transfer Manager database in one call. The success box appears
				// only if that call returns without throwing.
				TMDatabaseHelper.RunAllDatabaseCompacts();

				MessageBox.Show( this, "The Transfer Manager databases were compacted successfully.",
					"Compact Successful", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			catch( Exception e )
			{
				TMExceptionManager.Publish( e );
				TMErrorDialog.DisplayExceptionUI( e, "Unable to compact Transfer Manager databases." );
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		//
		//=================================================================

		#endregion

		#region Events

		//=================================================================
		//
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// Re-centres the window on load, in addition to the CenterScreen start position set in
			// InitializeComponent.
			CenterToScreen();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void mnuSetupNew_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// The main window is hidden while the session dialog is open. The finally block
				// shows it again even when the dialog fails to open.
				this.Hide();
	
				frmSession dlg	= new frmSession();
				// Lets the session dialog be minimised while the main window is hidden.
				dlg.MinimizeBox = true;
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display new session dialog." );
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				// Runs on both success and failure, so the application never ends up with no
				// visible window after this handler.
				base.Show();
			}

		}
		//
		//=================================================================

		//=================================================================
		//
		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		//=================================================================
		//
		private void mnuViewOutgoingLogs_Click(object sender, System.EventArgs e)
		{
			// Delegates to DisplaySendFileArchiveForm, which owns the cursor and error handling.
			DisplaySendFileArchiveForm();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The About dialog is opened without a wait cursor, and it is disposed after it
				// closes.
				frmAbout dlg = new frmAbout();
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the About dialog." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void mnuMailboxes_Click(object sender, System.EventArgs e)
		{
			try
			{
				// frmConfig is one form for several configuration kinds; the ConfigType argument
				// decides what it edits, here mailboxes.
				frmConfig dlg = new frmConfig( ConfigType.Mailbox );
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the mailbox config." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_SendClassMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same frmConfig pattern as the mailbox handler, but for send classes.
				frmConfig dlg = new frmConfig( ConfigType.SendClass );
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the send class config." );
			}		
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_RecvClassMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same frmConfig pattern as the mailbox handler, but for receive classes.
				frmConfig dlg = new frmConfig( ConfigType.ReceiveClass );
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the receive class config." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void mnuDORDANORDirectory_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same frmConfig pattern as the mailbox handler, but for trading partners; this
				// handler is bound to the DORDANOR Trading Partners menu item.
				frmConfig dlg = new frmConfig( ConfigType.TradingPartner );
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the trading partner config." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void mnuDial_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same frmConfig pattern as the mailbox handler, but for dial profiles.
				frmConfig dlg = new frmConfig( ConfigType.DialProfile );
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the dial config." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_ViewCompleteMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to DisplaySavedSessionSelection, which handles the empty case and errors
			// itself.
			DisplaySavedSessionSelection();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_ExitMenuItem_Click(object sender, System.EventArgs e)
		{
			// Closing the main form ends the application's main window.
			Close();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_CleanLogMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to RunArchiveCleaning, which shows progress through frmGenericAsync.
			RunArchiveCleaning();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_LoadConfigFileMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to LoadConfigFile; choosing no file ends the action silently.
			LoadConfigFile();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_ExportConfigFileMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to ExportTMCConfigFile, which writes Backup.tmc next to the executable.
			ExportTMCConfigFile();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_SystemMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The system configuration dialog is opened with the same open, dispose and
				// report-on-error pattern as the other configuration handlers.
				frmSystemConfig dlg = new frmSystemConfig();
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the system configuration." );
			}
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_LoadExpProfileMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to LoadExpediteProfile; choosing no file ends the action silently.
			LoadExpediteProfile();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_CompactDatabaseMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to CompactDatabases, which reports success or failure in a message box.
			CompactDatabases();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_SiteMenuItem_Click(object sender, System.EventArgs e)
		{
			// Delegates to ShowSiteConfigForm, which manages the cursor and errors.
			ShowSiteConfigForm();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_SupportModeMenuItem_Click(object sender, System.EventArgs e)
		{
			// Each click flips the stored flag, and the check mark is then refreshed from that
			// flag.
			ToggleSupportMode();
		}
		//
		//=================================================================

		//=================================================================
		//
		private void m_ProxyMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The proxy settings dialog follows the same open, dispose and report-on-error
				// pattern, without a wait cursor.
				frmProxySettings dlg = new frmProxySettings();
				dlg.ShowDialog( this );
				dlg.Dispose();
			}
			catch( Exception ex )
			{
				TMExceptionManager.Publish( ex );
				TMErrorDialog.DisplayExceptionUI( ex, "Unable to display the proxy settings." );
			}
		}
		//
		//=================================================================
	}
}
