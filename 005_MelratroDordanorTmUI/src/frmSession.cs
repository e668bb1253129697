/*
 * Shows a Transfer Manager session in a tabbed dialog: either a completed session read back from
 * the logging database and its log files, or a new session that the user can pre-process and run.
 * Both constructors call InitializeComponent and then InitMembers before filling the form, and
 * both fill paths end in the same Put*ToForm helpers. These helpers write mailboxes, class codes,
 * send/receive/ack rows and per-status totals. The send, receive and ack tables are kept in
 * fields, and each list row stores its table key in Tag so the Status Detail buttons can find the
 * archive record and show its error text. Session log lines are split once into summary and detail
 * arrays, and the radio buttons swap between them without rereading the file.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data.OleDb;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.IO;

using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Util;
using Melratro.Dordanor.Tm.Archive;

namespace Melratro.Dordanor.Tm.UI
{
	public class frmSession : System.Windows.Forms.Form
	{
		//Controls
		private System.Windows.Forms.ListView m_SendListView;
		private System.Windows.Forms.ColumnHeader m_RecvMsgClass;
		private System.Windows.Forms.GroupBox m_SessionLogGroupBox;
		private System.Windows.Forms.Button m_RunSessionButton;
		private System.Windows.Forms.RadioButton m_DetailRadioButton;
		private System.Windows.Forms.RadioButton m_SummaryRadioButton;
		private System.Windows.Forms.Label m_RecvClassLabel;
		private System.Windows.Forms.Label m_SendClassLabel;
		private System.Windows.Forms.ListBox m_RecvClassListBox;
		private System.Windows.Forms.ListBox m_SendClassListBox;
		/// <summary>
		/// Shown only for a new session when TMUserConfigManager.SupportMode is set; a saved
		/// session always hides it.
		/// </summary>
		private System.Windows.Forms.Button m_PreProcessButton;
		private System.Windows.Forms.TabControl m_SessionTabControl;
		private System.Windows.Forms.TabPage m_GeneralTab;
		private System.Windows.Forms.TabPage m_SendsTab;
		private System.Windows.Forms.TabPage m_RecvsTab;
		private System.Windows.Forms.TabPage m_AckTab;
		private System.Windows.Forms.ListView m_RecvListView;
		private System.Windows.Forms.ListView m_AckListView;
		private System.Windows.Forms.Label m_DORDANORMailboxLabel;
		private System.Windows.Forms.ListBox m_DORDANORMailboxListBox;
		private System.Windows.Forms.ListBox m_IEMailboxListBox;
		private System.Windows.Forms.Label m_IEMailboxLabel;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.TabPage m_VendorTeb;
		private System.Windows.Forms.GroupBox m_VendorLogGroupBox;
		/// <summary>
		/// Shows the session start time for a saved session and is hidden for a new one.
		/// </summary>
		private System.Windows.Forms.Label m_SavedStartTime;
		private System.Windows.Forms.ColumnHeader m_SendStatusColumn;
		private System.Windows.Forms.ColumnHeader m_SendAddressFileColumn;
		private System.Windows.Forms.ColumnHeader m_SendOriginalNameColumn;
		private System.Windows.Forms.ColumnHeader m_SendMsgClassColumn;
		private System.Windows.Forms.ColumnHeader m_SendRecipientColumn;
		private System.Windows.Forms.ColumnHeader m_SendCompressionPercentageColumn;
		private System.Windows.Forms.ColumnHeader m_SendSizeColumn;
		private System.Windows.Forms.ColumnHeader m_SendServerColumn;
		private System.Windows.Forms.ColumnHeader m_RecvStatusColumn;
		private System.Windows.Forms.ColumnHeader m_RecvFileNameColumn;
		private System.Windows.Forms.ColumnHeader m_RecvFileSizeColumn;
		private System.Windows.Forms.ColumnHeader m_RecvSentFromColumn;
		private System.Windows.Forms.ColumnHeader m_RecvServerColumn;
		private System.Windows.Forms.ColumnHeader m_RecvSavedPathColumn;
		private System.Windows.Forms.ColumnHeader m_AckStatusColumn;
		private System.Windows.Forms.ColumnHeader m_FileIDColumn;
		private System.Windows.Forms.ColumnHeader m_AckOriginalNameColumn;
		private System.Windows.Forms.ColumnHeader m_AckRecipientColumn;
		private System.Windows.Forms.ColumnHeader m_AckDateReceivedColumn;
		private System.Windows.Forms.ColumnHeader m_SendMailboxColumn;
		private System.Windows.Forms.ColumnHeader m_ServerColumn;
		private System.Windows.Forms.Button m_AckStatusDetailButton;
		private System.Windows.Forms.Button m_RecvStatusDetailButton;
		private System.Windows.Forms.Button m_SendStatusDetailButton;
		private System.Windows.Forms.RichTextBox m_SessionLogTextBox;
		private System.Windows.Forms.RichTextBox m_VendorLogTextBox;
		private System.Windows.Forms.StatusBar m_SendTotalStatusBar;
		private System.Windows.Forms.StatusBarPanel m_SendTotalStatusBarPanel;
		private System.Windows.Forms.StatusBar m_ReceiveTotalStatusBar;
		private System.Windows.Forms.StatusBarPanel m_ReceiveTotalStatusBarPanel;
		private System.Windows.Forms.StatusBar m_AcksTotalStatusBar;
		private System.Windows.Forms.StatusBarPanel m_AcksTotalStatusBarPanel;
		private System.Windows.Forms.ColumnHeader m_OverClassColumn;
		/// <summary>
		/// Session log lines whose prefix was "1", with the prefix removed; filled by
		/// ParseSessionLog and shown when Summary is checked.
		/// </summary>
		private string[] m_SessionLogSummaryList;
		/// <summary>
		/// The session this form creates, either by Pre-Process or by Run Session; it is closed
		/// after a run and again when the form closes if it is still set.
		/// </summary>
		private Session m_NewSession = null;
		/// <summary>
		/// Every session log line whose prefix was "1" or "2", with the prefix removed, in file
		/// order; shown when Detail is checked.
		/// </summary>
		private string [] m_SessionLogDetailList;
		/// <summary>
		/// The send table behind m_SendListView; each row's Tag is a key into this table, so the
		/// list and this field must be refilled together or the Status Detail lookup will miss.
		/// </summary>
		private OrderedHashtable m_SendItems;
		/// <summary>
		/// The receive table behind m_RecvListView, looked up by the row Tag in the same way as the
		/// send table.
		/// </summary>
		private OrderedHashtable m_RecvItems;
		/// <summary>
		/// The ack table behind m_AckListView, looked up by the row Tag in the same way as the send
		/// table.
		/// </summary>
		private OrderedHashtable m_AckItems;
		/// <summary>
		/// Site configuration keyed by site code, loaded on first need by PutSessionMailboxesToForm
		/// and reused afterwards.
		/// </summary>
		private OrderedHashtable m_ConfiguredSites;
		private System.Windows.Forms.GroupBox m_SendStatsGroupBox;
		/// <summary>
		/// Each totals label keeps its caption, such as "Skipped: ", in Tag; the Put*ItemsToForm
		/// methods rebuild Text as Tag plus the count, so the caption is not repeated on each
		/// refresh.
		/// </summary>
		private System.Windows.Forms.Label m_SendTotalSkippedLabel;
		private System.Windows.Forms.Label m_SendTotalCancelledLabel;
		private System.Windows.Forms.Label m_SendTotalCompletedLabel;
		private System.Windows.Forms.Label m_SendTotalPendingLabel;
		private System.Windows.Forms.Label m_SendTotalErrorsLabel;
		private System.Windows.Forms.GroupBox m_RecvStatsGroupBox;
		private System.Windows.Forms.Label m_RecvTotalSkippedLabel;
		private System.Windows.Forms.Label m_RecvTotalCancelledLabel;
		private System.Windows.Forms.Label m_RecvTotalCompletedLabel;
		private System.Windows.Forms.Label m_RecvTotalPendingLabel;
		private System.Windows.Forms.Label m_RecvTotalErrorsLabel;
		private System.Windows.Forms.GroupBox m_AckStatsGroupBox;
		private System.Windows.Forms.Label m_AckTotalSkippedLabel;
		private System.Windows.Forms.Label m_AckTotalCancelledLabel;
		private System.Windows.Forms.Label m_AckTotalCompletedLabel;
		private System.Windows.Forms.Label m_AckTotalPendingLabel;
		private System.Windows.Forms.Label m_AckTotalErrorsLabel;
		private System.Windows.Forms.ColumnHeader m_SendSenderColumn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Opens a completed session. sessionID is the session start time, and it is used both as
		/// the database key and for the log file paths.
		/// </summary>
		public frmSession (DateTime sessionID)
		{
			InitializeComponent();
			InitMembers();
			InitSavedSessionForm(sessionID);
		}

		/// <summary>
		/// Opens a new, not-yet-run session built from the current configuration.
		/// </summary>
		public frmSession()
		{
			InitializeComponent();
			InitMembers();
			InitNewSessionForm();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSession));
			this.m_SessionTabControl = new System.Windows.Forms.TabControl();
			this.m_GeneralTab = new System.Windows.Forms.TabPage();
			this.m_IEMailboxLabel = new System.Windows.Forms.Label();
			this.m_IEMailboxListBox = new System.Windows.Forms.ListBox();
			this.m_SessionLogGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SessionLogTextBox = new System.Windows.Forms.RichTextBox();
			this.m_DetailRadioButton = new System.Windows.Forms.RadioButton();
			this.m_SummaryRadioButton = new System.Windows.Forms.RadioButton();
			this.m_DORDANORMailboxLabel = new System.Windows.Forms.Label();
			this.m_RecvClassLabel = new System.Windows.Forms.Label();
			this.m_SendClassLabel = new System.Windows.Forms.Label();
			this.m_DORDANORMailboxListBox = new System.Windows.Forms.ListBox();
			this.m_RecvClassListBox = new System.Windows.Forms.ListBox();
			this.m_SendClassListBox = new System.Windows.Forms.ListBox();
			this.m_SendsTab = new System.Windows.Forms.TabPage();
			this.m_SendStatsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SendTotalSkippedLabel = new System.Windows.Forms.Label();
			this.m_SendTotalCancelledLabel = new System.Windows.Forms.Label();
			this.m_SendTotalCompletedLabel = new System.Windows.Forms.Label();
			this.m_SendTotalPendingLabel = new System.Windows.Forms.Label();
			this.m_SendTotalErrorsLabel = new System.Windows.Forms.Label();
			this.m_SendTotalStatusBar = new System.Windows.Forms.StatusBar();
			this.m_SendTotalStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			this.m_SendStatusDetailButton = new System.Windows.Forms.Button();
			this.m_SendListView = new System.Windows.Forms.ListView();
			this.m_SendStatusColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendAddressFileColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendOriginalNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendMsgClassColumn = new System.Windows.Forms.ColumnHeader();
			this.m_OverClassColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendSenderColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendRecipientColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendCompressionPercentageColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendSizeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendServerColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvsTab = new System.Windows.Forms.TabPage();
			this.m_RecvStatsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_RecvTotalSkippedLabel = new System.Windows.Forms.Label();
			this.m_RecvTotalCancelledLabel = new System.Windows.Forms.Label();
			this.m_RecvTotalCompletedLabel = new System.Windows.Forms.Label();
			this.m_RecvTotalPendingLabel = new System.Windows.Forms.Label();
			this.m_RecvTotalErrorsLabel = new System.Windows.Forms.Label();
			this.m_ReceiveTotalStatusBar = new System.Windows.Forms.StatusBar();
			this.m_ReceiveTotalStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			this.m_RecvStatusDetailButton = new System.Windows.Forms.Button();
			this.m_RecvListView = new System.Windows.Forms.ListView();
			this.m_RecvStatusColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvMsgClass = new System.Windows.Forms.ColumnHeader();
			this.m_RecvFileNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvFileSizeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvSentFromColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvServerColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvSavedPathColumn = new System.Windows.Forms.ColumnHeader();
			this.m_AckTab = new System.Windows.Forms.TabPage();
			this.m_AckStatsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_AckTotalSkippedLabel = new System.Windows.Forms.Label();
			this.m_AckTotalCancelledLabel = new System.Windows.Forms.Label();
			this.m_AckTotalCompletedLabel = new System.Windows.Forms.Label();
			this.m_AckTotalPendingLabel = new System.Windows.Forms.Label();
			this.m_AckTotalErrorsLabel = new System.Windows.Forms.Label();
			this.m_AcksTotalStatusBar = new System.Windows.Forms.StatusBar();
			this.m_AcksTotalStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			this.m_AckStatusDetailButton = new System.Windows.Forms.Button();
			this.m_AckListView = new System.Windows.Forms.ListView();
			this.m_AckStatusColumn = new System.Windows.Forms.ColumnHeader();
			this.m_FileIDColumn = new System.Windows.Forms.ColumnHeader();
			this.m_AckOriginalNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_AckRecipientColumn = new System.Windows.Forms.ColumnHeader();
			this.m_AckDateReceivedColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendMailboxColumn = new System.Windows.Forms.ColumnHeader();
			this.m_ServerColumn = new System.Windows.Forms.ColumnHeader();
			this.m_VendorTeb = new System.Windows.Forms.TabPage();
			this.m_VendorLogGroupBox = new System.Windows.Forms.GroupBox();
			this.m_VendorLogTextBox = new System.Windows.Forms.RichTextBox();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_RunSessionButton = new System.Windows.Forms.Button();
			this.m_PreProcessButton = new System.Windows.Forms.Button();
			this.m_SavedStartTime = new System.Windows.Forms.Label();
			this.m_SessionTabControl.SuspendLayout();
			this.m_GeneralTab.SuspendLayout();
			this.m_SessionLogGroupBox.SuspendLayout();
			this.m_SendsTab.SuspendLayout();
			this.m_SendStatsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_SendTotalStatusBarPanel)).BeginInit();
			this.m_RecvsTab.SuspendLayout();
			this.m_RecvStatsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ReceiveTotalStatusBarPanel)).BeginInit();
			this.m_AckTab.SuspendLayout();
			this.m_AckStatsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_AcksTotalStatusBarPanel)).BeginInit();
			this.m_VendorTeb.SuspendLayout();
			this.m_VendorLogGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_SessionTabControl
			// 
			this.m_SessionTabControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.m_SessionTabControl.Controls.Add(this.m_GeneralTab);
			this.m_SessionTabControl.Controls.Add(this.m_SendsTab);
			this.m_SessionTabControl.Controls.Add(this.m_RecvsTab);
			this.m_SessionTabControl.Controls.Add(this.m_AckTab);
			this.m_SessionTabControl.Controls.Add(this.m_VendorTeb);
			this.m_SessionTabControl.Location = new System.Drawing.Point(0, 32);
			this.m_SessionTabControl.Name = "m_SessionTabControl";
			this.m_SessionTabControl.SelectedIndex = 0;
			this.m_SessionTabControl.Size = new System.Drawing.Size(780, 430);
			this.m_SessionTabControl.TabIndex = 0;
			this.m_SessionTabControl.TabStop = false;
			this.m_SessionTabControl.SelectedIndexChanged += new System.EventHandler(this.m_SessionTabControl_SelectedIndexChanged);
			// 
			// m_GeneralTab
			// 
			this.m_GeneralTab.Controls.Add(this.m_IEMailboxLabel);
			this.m_GeneralTab.Controls.Add(this.m_IEMailboxListBox);
			this.m_GeneralTab.Controls.Add(this.m_SessionLogGroupBox);
			this.m_GeneralTab.Controls.Add(this.m_DORDANORMailboxLabel);
			this.m_GeneralTab.Controls.Add(this.m_RecvClassLabel);
			this.m_GeneralTab.Controls.Add(this.m_SendClassLabel);
			this.m_GeneralTab.Controls.Add(this.m_DORDANORMailboxListBox);
			this.m_GeneralTab.Controls.Add(this.m_RecvClassListBox);
			this.m_GeneralTab.Controls.Add(this.m_SendClassListBox);
			this.m_GeneralTab.Location = new System.Drawing.Point(4, 25);
			this.m_GeneralTab.Name = "m_GeneralTab";
			this.m_GeneralTab.Size = new System.Drawing.Size(772, 401);
			this.m_GeneralTab.TabIndex = 0;
			this.m_GeneralTab.Text = "General";
			// 
			// m_IEMailboxLabel
			// 
			this.m_IEMailboxLabel.Location = new System.Drawing.Point(163, 224);
			this.m_IEMailboxLabel.Name = "m_IEMailboxLabel";
			this.m_IEMailboxLabel.Size = new System.Drawing.Size(143, 17);
			this.m_IEMailboxLabel.TabIndex = 10;
			this.m_IEMailboxLabel.Text = "IE Mailboxes";
			// 
			// m_IEMailboxListBox
			// 
			this.m_IEMailboxListBox.HorizontalScrollbar = true;
			this.m_IEMailboxListBox.ItemHeight = 16;
			this.m_IEMailboxListBox.Location = new System.Drawing.Point(163, 242);
			this.m_IEMailboxListBox.Name = "m_IEMailboxListBox";
			this.m_IEMailboxListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.m_IEMailboxListBox.Size = new System.Drawing.Size(144, 148);
			this.m_IEMailboxListBox.TabIndex = 9;
			this.m_IEMailboxListBox.TabStop = false;
			// 
			// m_SessionLogGroupBox
			// 
			this.m_SessionLogGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_SessionLogGroupBox.Controls.Add(this.m_SessionLogTextBox);
			this.m_SessionLogGroupBox.Controls.Add(this.m_DetailRadioButton);
			this.m_SessionLogGroupBox.Controls.Add(this.m_SummaryRadioButton);
			this.m_SessionLogGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_SessionLogGroupBox.Location = new System.Drawing.Point(320, 8);
			this.m_SessionLogGroupBox.Name = "m_SessionLogGroupBox";
			this.m_SessionLogGroupBox.Size = new System.Drawing.Size(440, 384);
			this.m_SessionLogGroupBox.TabIndex = 8;
			this.m_SessionLogGroupBox.TabStop = false;
			this.m_SessionLogGroupBox.Text = "Session Log";
			// 
			// m_SessionLogTextBox
			// 
			this.m_SessionLogTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_SessionLogTextBox.AutoSize = true;
			this.m_SessionLogTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_SessionLogTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.m_SessionLogTextBox.Location = new System.Drawing.Point(16, 48);
			this.m_SessionLogTextBox.Name = "m_SessionLogTextBox";
			this.m_SessionLogTextBox.ReadOnly = true;
			this.m_SessionLogTextBox.Size = new System.Drawing.Size(408, 320);
			this.m_SessionLogTextBox.TabIndex = 2;
			this.m_SessionLogTextBox.Text = "";
			this.m_SessionLogTextBox.WordWrap = false;
			// 
			// m_DetailRadioButton
			// 
			this.m_DetailRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.m_DetailRadioButton.Location = new System.Drawing.Point(322, 24);
			this.m_DetailRadioButton.Name = "m_DetailRadioButton";
			this.m_DetailRadioButton.Size = new System.Drawing.Size(66, 24);
			this.m_DetailRadioButton.TabIndex = 1;
			this.m_DetailRadioButton.TabStop = true;
			this.m_DetailRadioButton.Text = "Detail";
			this.m_DetailRadioButton.Click += new System.EventHandler(this.m_DetailRadioButton_Click);
			// 
			// m_SummaryRadioButton
			// 
			this.m_SummaryRadioButton.Location = new System.Drawing.Point(41, 24);
			this.m_SummaryRadioButton.Name = "m_SummaryRadioButton";
			this.m_SummaryRadioButton.Size = new System.Drawing.Size(85, 24);
			this.m_SummaryRadioButton.TabIndex = 0;
			this.m_SummaryRadioButton.TabStop = true;
			this.m_SummaryRadioButton.Text = "Summary";
			this.m_SummaryRadioButton.Click += new System.EventHandler(this.m_SummaryRadioButton_Click);
			// 
			// m_DORDANORMailboxLabel
			// 
			this.m_DORDANORMailboxLabel.Location = new System.Drawing.Point(11, 223);
			this.m_DORDANORMailboxLabel.Name = "m_DORDANORMailboxLabel";
			this.m_DORDANORMailboxLabel.Size = new System.Drawing.Size(143, 17);
			this.m_DORDANORMailboxLabel.TabIndex = 6;
			this.m_DORDANORMailboxLabel.Text = "DORDANOR Mailboxes";
			// 
			// m_RecvClassLabel
			// 
			this.m_RecvClassLabel.Location = new System.Drawing.Point(161, 16);
			this.m_RecvClassLabel.Name = "m_RecvClassLabel";
			this.m_RecvClassLabel.Size = new System.Drawing.Size(127, 19);
			this.m_RecvClassLabel.TabIndex = 5;
			this.m_RecvClassLabel.Text = "Receive Classes";
			// 
			// m_SendClassLabel
			// 
			this.m_SendClassLabel.Location = new System.Drawing.Point(8, 16);
			this.m_SendClassLabel.Name = "m_SendClassLabel";
			this.m_SendClassLabel.Size = new System.Drawing.Size(98, 17);
			this.m_SendClassLabel.TabIndex = 4;
			this.m_SendClassLabel.Text = "Send Classes";
			// 
			// m_DORDANORMailboxListBox
			// 
			this.m_DORDANORMailboxListBox.HorizontalScrollbar = true;
			this.m_DORDANORMailboxListBox.ItemHeight = 16;
			this.m_DORDANORMailboxListBox.Location = new System.Drawing.Point(10, 241);
			this.m_DORDANORMailboxListBox.Name = "m_DORDANORMailboxListBox";
			this.m_DORDANORMailboxListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.m_DORDANORMailboxListBox.Size = new System.Drawing.Size(144, 148);
			this.m_DORDANORMailboxListBox.TabIndex = 2;
			this.m_DORDANORMailboxListBox.TabStop = false;
			// 
			// m_RecvClassListBox
			// 
			this.m_RecvClassListBox.HorizontalScrollbar = true;
			this.m_RecvClassListBox.ItemHeight = 16;
			this.m_RecvClassListBox.Location = new System.Drawing.Point(163, 37);
			this.m_RecvClassListBox.Name = "m_RecvClassListBox";
			this.m_RecvClassListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.m_RecvClassListBox.Size = new System.Drawing.Size(144, 148);
			this.m_RecvClassListBox.TabIndex = 1;
			this.m_RecvClassListBox.TabStop = false;
			// 
			// m_SendClassListBox
			// 
			this.m_SendClassListBox.HorizontalScrollbar = true;
			this.m_SendClassListBox.ItemHeight = 16;
			this.m_SendClassListBox.Location = new System.Drawing.Point(10, 37);
			this.m_SendClassListBox.Name = "m_SendClassListBox";
			this.m_SendClassListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.m_SendClassListBox.Size = new System.Drawing.Size(144, 148);
			this.m_SendClassListBox.TabIndex = 0;
			this.m_SendClassListBox.TabStop = false;
			// 
			// m_SendsTab
			// 
			this.m_SendsTab.Controls.Add(this.m_SendStatsGroupBox);
			this.m_SendsTab.Controls.Add(this.m_SendTotalStatusBar);
			this.m_SendsTab.Controls.Add(this.m_SendStatusDetailButton);
			this.m_SendsTab.Controls.Add(this.m_SendListView);
			this.m_SendsTab.Location = new System.Drawing.Point(4, 25);
			this.m_SendsTab.Name = "m_SendsTab";
			this.m_SendsTab.Size = new System.Drawing.Size(772, 401);
			this.m_SendsTab.TabIndex = 1;
			this.m_SendsTab.Text = "Sends";
			// 
			// m_SendStatsGroupBox
			// 
			this.m_SendStatsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_SendStatsGroupBox.Controls.Add(this.m_SendTotalSkippedLabel);
			this.m_SendStatsGroupBox.Controls.Add(this.m_SendTotalCancelledLabel);
			this.m_SendStatsGroupBox.Controls.Add(this.m_SendTotalCompletedLabel);
			this.m_SendStatsGroupBox.Controls.Add(this.m_SendTotalPendingLabel);
			this.m_SendStatsGroupBox.Controls.Add(this.m_SendTotalErrorsLabel);
			this.m_SendStatsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SendStatsGroupBox.Location = new System.Drawing.Point(600, 48);
			this.m_SendStatsGroupBox.Name = "m_SendStatsGroupBox";
			this.m_SendStatsGroupBox.Size = new System.Drawing.Size(163, 167);
			this.m_SendStatsGroupBox.TabIndex = 8;
			this.m_SendStatsGroupBox.TabStop = false;
			this.m_SendStatsGroupBox.Text = "Totals";
			// 
			// m_SendTotalSkippedLabel
			// 
			this.m_SendTotalSkippedLabel.Location = new System.Drawing.Point(10, 138);
			this.m_SendTotalSkippedLabel.Name = "m_SendTotalSkippedLabel";
			this.m_SendTotalSkippedLabel.Size = new System.Drawing.Size(144, 19);
			this.m_SendTotalSkippedLabel.TabIndex = 4;
			this.m_SendTotalSkippedLabel.Tag = "Skipped: ";
			this.m_SendTotalSkippedLabel.Text = "Skipped: ";
			// 
			// m_SendTotalCancelledLabel
			// 
			this.m_SendTotalCancelledLabel.Location = new System.Drawing.Point(10, 111);
			this.m_SendTotalCancelledLabel.Name = "m_SendTotalCancelledLabel";
			this.m_SendTotalCancelledLabel.Size = new System.Drawing.Size(144, 18);
			this.m_SendTotalCancelledLabel.TabIndex = 3;
			this.m_SendTotalCancelledLabel.Tag = "Cancelled: ";
			this.m_SendTotalCancelledLabel.Text = "Cancelled: ";
			// 
			// m_SendTotalCompletedLabel
			// 
			this.m_SendTotalCompletedLabel.Location = new System.Drawing.Point(10, 83);
			this.m_SendTotalCompletedLabel.Name = "m_SendTotalCompletedLabel";
			this.m_SendTotalCompletedLabel.Size = new System.Drawing.Size(144, 19);
			this.m_SendTotalCompletedLabel.TabIndex = 2;
			this.m_SendTotalCompletedLabel.Tag = "Completed: ";
			this.m_SendTotalCompletedLabel.Text = "Completed: ";
			// 
			// m_SendTotalPendingLabel
			// 
			this.m_SendTotalPendingLabel.Location = new System.Drawing.Point(10, 55);
			this.m_SendTotalPendingLabel.Name = "m_SendTotalPendingLabel";
			this.m_SendTotalPendingLabel.Size = new System.Drawing.Size(144, 19);
			this.m_SendTotalPendingLabel.TabIndex = 1;
			this.m_SendTotalPendingLabel.Tag = "Pending: ";
			this.m_SendTotalPendingLabel.Text = "Pending: ";
			// 
			// m_SendTotalErrorsLabel
			// 
			this.m_SendTotalErrorsLabel.Location = new System.Drawing.Point(10, 28);
			this.m_SendTotalErrorsLabel.Name = "m_SendTotalErrorsLabel";
			this.m_SendTotalErrorsLabel.Size = new System.Drawing.Size(144, 18);
			this.m_SendTotalErrorsLabel.TabIndex = 0;
			this.m_SendTotalErrorsLabel.Tag = "Errors: ";
			this.m_SendTotalErrorsLabel.Text = "Errors: ";
			// 
			// m_SendTotalStatusBar
			// 
			this.m_SendTotalStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SendTotalStatusBar.Location = new System.Drawing.Point(0, 379);
			this.m_SendTotalStatusBar.Name = "m_SendTotalStatusBar";
			this.m_SendTotalStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																									 this.m_SendTotalStatusBarPanel});
			this.m_SendTotalStatusBar.ShowPanels = true;
			this.m_SendTotalStatusBar.Size = new System.Drawing.Size(772, 22);
			this.m_SendTotalStatusBar.TabIndex = 6;
			this.m_SendTotalStatusBar.Text = "statusBar1";
			// 
			// m_SendTotalStatusBarPanel
			// 
			this.m_SendTotalStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_SendTotalStatusBarPanel.Name = "m_SendTotalStatusBarPanel";
			this.m_SendTotalStatusBarPanel.Text = "Total Send Files :";
			this.m_SendTotalStatusBarPanel.Width = 751;
			// 
			// m_SendStatusDetailButton
			// 
			this.m_SendStatusDetailButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_SendStatusDetailButton.Location = new System.Drawing.Point(632, 8);
			this.m_SendStatusDetailButton.Name = "m_SendStatusDetailButton";
			this.m_SendStatusDetailButton.Size = new System.Drawing.Size(105, 28);
			this.m_SendStatusDetailButton.TabIndex = 1;
			this.m_SendStatusDetailButton.Text = "Status &Detail";
			this.m_SendStatusDetailButton.Click += new System.EventHandler(this.m_SendStatusDetail_Click);
			// 
			// m_SendListView
			// 
			this.m_SendListView.AllowColumnReorder = true;
			this.m_SendListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_SendListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.m_SendStatusColumn,
																							 this.m_SendAddressFileColumn,
																							 this.m_SendOriginalNameColumn,
																							 this.m_SendMsgClassColumn,
																							 this.m_OverClassColumn,
																							 this.m_SendSenderColumn,
																							 this.m_SendRecipientColumn,
																							 this.m_SendCompressionPercentageColumn,
																							 this.m_SendSizeColumn,
																							 this.m_SendServerColumn});
			this.m_SendListView.FullRowSelect = true;
			this.m_SendListView.GridLines = true;
			this.m_SendListView.HideSelection = false;
			this.m_SendListView.Location = new System.Drawing.Point(8, 9);
			this.m_SendListView.MultiSelect = false;
			this.m_SendListView.Name = "m_SendListView";
			this.m_SendListView.Size = new System.Drawing.Size(584, 367);
			this.m_SendListView.TabIndex = 0;
			this.m_SendListView.UseCompatibleStateImageBehavior = false;
			this.m_SendListView.View = System.Windows.Forms.View.Details;
			this.m_SendListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_SendListView_ColumnClick);
			this.m_SendListView.SelectedIndexChanged += new System.EventHandler(this.m_SendListView_SelectedIndexChanged);
			// 
			// m_SendStatusColumn
			// 
			this.m_SendStatusColumn.Text = "Status";
			this.m_SendStatusColumn.Width = 100;
			// 
			// m_SendAddressFileColumn
			// 
			this.m_SendAddressFileColumn.Text = "Address File";
			this.m_SendAddressFileColumn.Width = 100;
			// 
			// m_SendOriginalNameColumn
			// 
			this.m_SendOriginalNameColumn.Text = "Original Name";
			this.m_SendOriginalNameColumn.Width = 107;
			// 
			// m_SendMsgClassColumn
			// 
			this.m_SendMsgClassColumn.Text = "Class";
			this.m_SendMsgClassColumn.Width = 100;
			// 
			// m_OverClassColumn
			// 
			this.m_OverClassColumn.Text = "Over Class";
			this.m_OverClassColumn.Width = 100;
			// 
			// m_SendSenderColumn
			// 
			this.m_SendSenderColumn.Text = "Send Mailbox";
			this.m_SendSenderColumn.Width = 100;
			// 
			// m_SendRecipientColumn
			// 
			this.m_SendRecipientColumn.Text = "Receive Mailbox";
			this.m_SendRecipientColumn.Width = 116;
			// 
			// m_SendCompressionPercentageColumn
			// 
			this.m_SendCompressionPercentageColumn.Text = "Compression %";
			this.m_SendCompressionPercentageColumn.Width = 147;
			// 
			// m_SendSizeColumn
			// 
			this.m_SendSizeColumn.Text = "Send Size (bytes)";
			this.m_SendSizeColumn.Width = 120;
			// 
			// m_SendServerColumn
			// 
			this.m_SendServerColumn.Text = "Server";
			this.m_SendServerColumn.Width = 100;
			// 
			// m_RecvsTab
			// 
			this.m_RecvsTab.Controls.Add(this.m_RecvStatsGroupBox);
			this.m_RecvsTab.Controls.Add(this.m_ReceiveTotalStatusBar);
			this.m_RecvsTab.Controls.Add(this.m_RecvStatusDetailButton);
			this.m_RecvsTab.Controls.Add(this.m_RecvListView);
			this.m_RecvsTab.Location = new System.Drawing.Point(4, 25);
			this.m_RecvsTab.Name = "m_RecvsTab";
			this.m_RecvsTab.Size = new System.Drawing.Size(772, 401);
			this.m_RecvsTab.TabIndex = 2;
			this.m_RecvsTab.Text = "Receives";
			// 
			// m_RecvStatsGroupBox
			// 
			this.m_RecvStatsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_RecvStatsGroupBox.Controls.Add(this.m_RecvTotalSkippedLabel);
			this.m_RecvStatsGroupBox.Controls.Add(this.m_RecvTotalCancelledLabel);
			this.m_RecvStatsGroupBox.Controls.Add(this.m_RecvTotalCompletedLabel);
			this.m_RecvStatsGroupBox.Controls.Add(this.m_RecvTotalPendingLabel);
			this.m_RecvStatsGroupBox.Controls.Add(this.m_RecvTotalErrorsLabel);
			this.m_RecvStatsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_RecvStatsGroupBox.Location = new System.Drawing.Point(600, 48);
			this.m_RecvStatsGroupBox.Name = "m_RecvStatsGroupBox";
			this.m_RecvStatsGroupBox.Size = new System.Drawing.Size(163, 167);
			this.m_RecvStatsGroupBox.TabIndex = 7;
			this.m_RecvStatsGroupBox.TabStop = false;
			this.m_RecvStatsGroupBox.Text = "Totals";
			// 
			// m_RecvTotalSkippedLabel
			// 
			this.m_RecvTotalSkippedLabel.Location = new System.Drawing.Point(10, 138);
			this.m_RecvTotalSkippedLabel.Name = "m_RecvTotalSkippedLabel";
			this.m_RecvTotalSkippedLabel.Size = new System.Drawing.Size(144, 19);
			this.m_RecvTotalSkippedLabel.TabIndex = 4;
			this.m_RecvTotalSkippedLabel.Tag = "Skipped: ";
			this.m_RecvTotalSkippedLabel.Text = "Skipped: ";
			// 
			// m_RecvTotalCancelledLabel
			// 
			this.m_RecvTotalCancelledLabel.Location = new System.Drawing.Point(10, 111);
			this.m_RecvTotalCancelledLabel.Name = "m_RecvTotalCancelledLabel";
			this.m_RecvTotalCancelledLabel.Size = new System.Drawing.Size(144, 18);
			this.m_RecvTotalCancelledLabel.TabIndex = 3;
			this.m_RecvTotalCancelledLabel.Tag = "Cancelled: ";
			this.m_RecvTotalCancelledLabel.Text = "Cancelled: ";
			// 
			// m_RecvTotalCompletedLabel
			// 
			this.m_RecvTotalCompletedLabel.Location = new System.Drawing.Point(10, 83);
			this.m_RecvTotalCompletedLabel.Name = "m_RecvTotalCompletedLabel";
			this.m_RecvTotalCompletedLabel.Size = new System.Drawing.Size(144, 19);
			this.m_RecvTotalCompletedLabel.TabIndex = 2;
			this.m_RecvTotalCompletedLabel.Tag = "Completed: ";
			this.m_RecvTotalCompletedLabel.Text = "Completed: ";
			// 
			// m_RecvTotalPendingLabel
			// 
			this.m_RecvTotalPendingLabel.Location = new System.Drawing.Point(10, 55);
			this.m_RecvTotalPendingLabel.Name = "m_RecvTotalPendingLabel";
			this.m_RecvTotalPendingLabel.Size = new System.Drawing.Size(144, 19);
			this.m_RecvTotalPendingLabel.TabIndex = 1;
			this.m_RecvTotalPendingLabel.Tag = "Pending: ";
			this.m_RecvTotalPendingLabel.Text = "Pending: ";
			// 
			// m_RecvTotalErrorsLabel
			// 
			this.m_RecvTotalErrorsLabel.Location = new System.Drawing.Point(10, 28);
			this.m_RecvTotalErrorsLabel.Name = "m_RecvTotalErrorsLabel";
			this.m_RecvTotalErrorsLabel.Size = new System.Drawing.Size(144, 18);
			this.m_RecvTotalErrorsLabel.TabIndex = 0;
			this.m_RecvTotalErrorsLabel.Tag = "Errors: ";
			this.m_RecvTotalErrorsLabel.Text = "Errors: ";
			// 
			// m_ReceiveTotalStatusBar
			// 
			this.m_ReceiveTotalStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ReceiveTotalStatusBar.Location = new System.Drawing.Point(0, 379);
			this.m_ReceiveTotalStatusBar.Name = "m_ReceiveTotalStatusBar";
			this.m_ReceiveTotalStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																										this.m_ReceiveTotalStatusBarPanel});
			this.m_ReceiveTotalStatusBar.ShowPanels = true;
			this.m_ReceiveTotalStatusBar.Size = new System.Drawing.Size(772, 22);
			this.m_ReceiveTotalStatusBar.TabIndex = 5;
			this.m_ReceiveTotalStatusBar.Text = "statusBar1";
			// 
			// m_ReceiveTotalStatusBarPanel
			// 
			this.m_ReceiveTotalStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_ReceiveTotalStatusBarPanel.Name = "m_ReceiveTotalStatusBarPanel";
			this.m_ReceiveTotalStatusBarPanel.Text = "Total Receive Files :";
			this.m_ReceiveTotalStatusBarPanel.Width = 751;
			// 
			// m_RecvStatusDetailButton
			// 
			this.m_RecvStatusDetailButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_RecvStatusDetailButton.Location = new System.Drawing.Point(632, 8);
			this.m_RecvStatusDetailButton.Name = "m_RecvStatusDetailButton";
			this.m_RecvStatusDetailButton.Size = new System.Drawing.Size(105, 28);
			this.m_RecvStatusDetailButton.TabIndex = 1;
			this.m_RecvStatusDetailButton.Text = "Status &Detail";
			this.m_RecvStatusDetailButton.Click += new System.EventHandler(this.m_RecvStatusDetail_Click);
			// 
			// m_RecvListView
			// 
			this.m_RecvListView.AllowColumnReorder = true;
			this.m_RecvListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_RecvListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.m_RecvStatusColumn,
																							 this.m_RecvMsgClass,
																							 this.m_RecvFileNameColumn,
																							 this.m_RecvFileSizeColumn,
																							 this.m_RecvSentFromColumn,
																							 this.m_RecvServerColumn,
																							 this.m_RecvSavedPathColumn});
			this.m_RecvListView.FullRowSelect = true;
			this.m_RecvListView.GridLines = true;
			this.m_RecvListView.Location = new System.Drawing.Point(8, 8);
			this.m_RecvListView.Name = "m_RecvListView";
			this.m_RecvListView.Size = new System.Drawing.Size(584, 368);
			this.m_RecvListView.TabIndex = 0;
			this.m_RecvListView.UseCompatibleStateImageBehavior = false;
			this.m_RecvListView.View = System.Windows.Forms.View.Details;
			this.m_RecvListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_RecvListView_ColumnClick);
			this.m_RecvListView.SelectedIndexChanged += new System.EventHandler(this.m_RecvListView_SelectedIndexChanged);
			// 
			// m_RecvStatusColumn
			// 
			this.m_RecvStatusColumn.Text = "Status";
			this.m_RecvStatusColumn.Width = 100;
			// 
			// m_RecvMsgClass
			// 
			this.m_RecvMsgClass.Text = "Msg Class";
			this.m_RecvMsgClass.Width = 100;
			// 
			// m_RecvFileNameColumn
			// 
			this.m_RecvFileNameColumn.Text = "File Name";
			this.m_RecvFileNameColumn.Width = 100;
			// 
			// m_RecvFileSizeColumn
			// 
			this.m_RecvFileSizeColumn.Text = "File Size (bytes)";
			this.m_RecvFileSizeColumn.Width = 120;
			// 
			// m_RecvSentFromColumn
			// 
			this.m_RecvSentFromColumn.Text = "Send Mailbox";
			this.m_RecvSentFromColumn.Width = 100;
			// 
			// m_RecvServerColumn
			// 
			this.m_RecvServerColumn.Text = "Server";
			this.m_RecvServerColumn.Width = 100;
			// 
			// m_RecvSavedPathColumn
			// 
			this.m_RecvSavedPathColumn.Text = "Saved Path";
			this.m_RecvSavedPathColumn.Width = 100;
			// 
			// m_AckTab
			// 
			this.m_AckTab.Controls.Add(this.m_AckStatsGroupBox);
			this.m_AckTab.Controls.Add(this.m_AcksTotalStatusBar);
			this.m_AckTab.Controls.Add(this.m_AckStatusDetailButton);
			this.m_AckTab.Controls.Add(this.m_AckListView);
			this.m_AckTab.Location = new System.Drawing.Point(4, 25);
			this.m_AckTab.Name = "m_AckTab";
			this.m_AckTab.Size = new System.Drawing.Size(772, 401);
			this.m_AckTab.TabIndex = 3;
			this.m_AckTab.Text = "Acknowledgments";
			// 
			// m_AckStatsGroupBox
			// 
			this.m_AckStatsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_AckStatsGroupBox.Controls.Add(this.m_AckTotalSkippedLabel);
			this.m_AckStatsGroupBox.Controls.Add(this.m_AckTotalCancelledLabel);
			this.m_AckStatsGroupBox.Controls.Add(this.m_AckTotalCompletedLabel);
			this.m_AckStatsGroupBox.Controls.Add(this.m_AckTotalPendingLabel);
			this.m_AckStatsGroupBox.Controls.Add(this.m_AckTotalErrorsLabel);
			this.m_AckStatsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_AckStatsGroupBox.Location = new System.Drawing.Point(600, 48);
			this.m_AckStatsGroupBox.Name = "m_AckStatsGroupBox";
			this.m_AckStatsGroupBox.Size = new System.Drawing.Size(163, 167);
			this.m_AckStatsGroupBox.TabIndex = 8;
			this.m_AckStatsGroupBox.TabStop = false;
			this.m_AckStatsGroupBox.Text = "Totals";
			// 
			// m_AckTotalSkippedLabel
			// 
			this.m_AckTotalSkippedLabel.Location = new System.Drawing.Point(10, 138);
			this.m_AckTotalSkippedLabel.Name = "m_AckTotalSkippedLabel";
			this.m_AckTotalSkippedLabel.Size = new System.Drawing.Size(144, 19);
			this.m_AckTotalSkippedLabel.TabIndex = 4;
			this.m_AckTotalSkippedLabel.Tag = "Skipped: ";
			this.m_AckTotalSkippedLabel.Text = "Skipped: ";
			// 
			// m_AckTotalCancelledLabel
			// 
			this.m_AckTotalCancelledLabel.Location = new System.Drawing.Point(10, 111);
			this.m_AckTotalCancelledLabel.Name = "m_AckTotalCancelledLabel";
			this.m_AckTotalCancelledLabel.Size = new System.Drawing.Size(144, 18);
			this.m_AckTotalCancelledLabel.TabIndex = 3;
			this.m_AckTotalCancelledLabel.Tag = "Cancelled: ";
			this.m_AckTotalCancelledLabel.Text = "Cancelled: ";
			// 
			// m_AckTotalCompletedLabel
			// 
			this.m_AckTotalCompletedLabel.Location = new System.Drawing.Point(10, 83);
			this.m_AckTotalCompletedLabel.Name = "m_AckTotalCompletedLabel";
			this.m_AckTotalCompletedLabel.Size = new System.Drawing.Size(144, 19);
			this.m_AckTotalCompletedLabel.TabIndex = 2;
			this.m_AckTotalCompletedLabel.Tag = "Completed: ";
			this.m_AckTotalCompletedLabel.Text = "Completed: ";
			// 
			// m_AckTotalPendingLabel
			// 
			this.m_AckTotalPendingLabel.Location = new System.Drawing.Point(10, 55);
			this.m_AckTotalPendingLabel.Name = "m_AckTotalPendingLabel";
			this.m_AckTotalPendingLabel.Size = new System.Drawing.Size(144, 19);
			this.m_AckTotalPendingLabel.TabIndex = 1;
			this.m_AckTotalPendingLabel.Tag = "Pending: ";
			this.m_AckTotalPendingLabel.Text = "Pending: ";
			// 
			// m_AckTotalErrorsLabel
			// 
			this.m_AckTotalErrorsLabel.Location = new System.Drawing.Point(10, 28);
			this.m_AckTotalErrorsLabel.Name = "m_AckTotalErrorsLabel";
			this.m_AckTotalErrorsLabel.Size = new System.Drawing.Size(144, 18);
			this.m_AckTotalErrorsLabel.TabIndex = 0;
			this.m_AckTotalErrorsLabel.Tag = "Errors: ";
			this.m_AckTotalErrorsLabel.Text = "Errors: ";
			// 
			// m_AcksTotalStatusBar
			// 
			this.m_AcksTotalStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_AcksTotalStatusBar.Location = new System.Drawing.Point(0, 379);
			this.m_AcksTotalStatusBar.Name = "m_AcksTotalStatusBar";
			this.m_AcksTotalStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																									this.m_AcksTotalStatusBarPanel});
			this.m_AcksTotalStatusBar.ShowPanels = true;
			this.m_AcksTotalStatusBar.Size = new System.Drawing.Size(772, 22);
			this.m_AcksTotalStatusBar.TabIndex = 4;
			// 
			// m_AcksTotalStatusBarPanel
			// 
			this.m_AcksTotalStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_AcksTotalStatusBarPanel.Name = "m_AcksTotalStatusBarPanel";
			this.m_AcksTotalStatusBarPanel.Text = "Total Acknowledgments :";
			this.m_AcksTotalStatusBarPanel.Width = 751;
			// 
			// m_AckStatusDetailButton
			// 
			this.m_AckStatusDetailButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_AckStatusDetailButton.Location = new System.Drawing.Point(632, 8);
			this.m_AckStatusDetailButton.Name = "m_AckStatusDetailButton";
			this.m_AckStatusDetailButton.Size = new System.Drawing.Size(105, 28);
			this.m_AckStatusDetailButton.TabIndex = 1;
			this.m_AckStatusDetailButton.Text = "Status &Detail";
			this.m_AckStatusDetailButton.Click += new System.EventHandler(this.m_AckStatusDetailButton_Click);
			// 
			// m_AckListView
			// 
			this.m_AckListView.AllowColumnReorder = true;
			this.m_AckListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_AckListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.m_AckStatusColumn,
																							 this.m_FileIDColumn,
																							 this.m_AckOriginalNameColumn,
																							 this.m_AckRecipientColumn,
																							 this.m_AckDateReceivedColumn,
																							 this.m_SendMailboxColumn,
																							 this.m_ServerColumn});
			this.m_AckListView.FullRowSelect = true;
			this.m_AckListView.GridLines = true;
			this.m_AckListView.Location = new System.Drawing.Point(8, 9);
			this.m_AckListView.Name = "m_AckListView";
			this.m_AckListView.Size = new System.Drawing.Size(584, 367);
			this.m_AckListView.TabIndex = 0;
			this.m_AckListView.UseCompatibleStateImageBehavior = false;
			this.m_AckListView.View = System.Windows.Forms.View.Details;
			this.m_AckListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_AckListView_ColumnClick);
			this.m_AckListView.SelectedIndexChanged += new System.EventHandler(this.m_AckListView_SelectedIndexChanged);
			// 
			// m_AckStatusColumn
			// 
			this.m_AckStatusColumn.Text = "Status";
			this.m_AckStatusColumn.Width = 100;
			// 
			// m_FileIDColumn
			// 
			this.m_FileIDColumn.Text = "File ID";
			this.m_FileIDColumn.Width = 100;
			// 
			// m_AckOriginalNameColumn
			// 
			this.m_AckOriginalNameColumn.Text = "Original Name";
			this.m_AckOriginalNameColumn.Width = 100;
			// 
			// m_AckRecipientColumn
			// 
			this.m_AckRecipientColumn.Text = "Receive Mailbox";
			this.m_AckRecipientColumn.Width = 116;
			// 
			// m_AckDateReceivedColumn
			// 
			this.m_AckDateReceivedColumn.Text = "Date Received";
			this.m_AckDateReceivedColumn.Width = 120;
			// 
			// m_SendMailboxColumn
			// 
			this.m_SendMailboxColumn.Text = "Send Mailbox";
			this.m_SendMailboxColumn.Width = 107;
			// 
			// m_ServerColumn
			// 
			this.m_ServerColumn.Text = "Server";
			this.m_ServerColumn.Width = 100;
			// 
			// m_VendorTeb
			// 
			this.m_VendorTeb.Controls.Add(this.m_VendorLogGroupBox);
			this.m_VendorTeb.Location = new System.Drawing.Point(4, 25);
			this.m_VendorTeb.Name = "m_VendorTeb";
			this.m_VendorTeb.Size = new System.Drawing.Size(772, 401);
			this.m_VendorTeb.TabIndex = 4;
			this.m_VendorTeb.Text = "Vendor Info";
			// 
			// m_VendorLogGroupBox
			// 
			this.m_VendorLogGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_VendorLogGroupBox.Controls.Add(this.m_VendorLogTextBox);
			this.m_VendorLogGroupBox.Location = new System.Drawing.Point(29, 18);
			this.m_VendorLogGroupBox.Name = "m_VendorLogGroupBox";
			this.m_VendorLogGroupBox.Size = new System.Drawing.Size(721, 352);
			this.m_VendorLogGroupBox.TabIndex = 2;
			this.m_VendorLogGroupBox.TabStop = false;
			this.m_VendorLogGroupBox.Text = "Vendor Log";
			// 
			// m_VendorLogTextBox
			// 
			this.m_VendorLogTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_VendorLogTextBox.AutoSize = true;
			this.m_VendorLogTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_VendorLogTextBox.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_VendorLogTextBox.Location = new System.Drawing.Point(24, 32);
			this.m_VendorLogTextBox.Name = "m_VendorLogTextBox";
			this.m_VendorLogTextBox.ReadOnly = true;
			this.m_VendorLogTextBox.Size = new System.Drawing.Size(672, 296);
			this.m_VendorLogTextBox.TabIndex = 0;
			this.m_VendorLogTextBox.TabStop = false;
			this.m_VendorLogTextBox.Text = "";
			this.m_VendorLogTextBox.WordWrap = false;
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_OKButton.Location = new System.Drawing.Point(666, 473);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(107, 27);
			this.m_OKButton.TabIndex = 1;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_RunSessionButton
			// 
			this.m_RunSessionButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.m_RunSessionButton.Location = new System.Drawing.Point(8, 472);
			this.m_RunSessionButton.Name = "m_RunSessionButton";
			this.m_RunSessionButton.Size = new System.Drawing.Size(105, 27);
			this.m_RunSessionButton.TabIndex = 2;
			this.m_RunSessionButton.TabStop = false;
			this.m_RunSessionButton.Text = "&Run Session";
			this.m_RunSessionButton.Click += new System.EventHandler(this.m_RunSessionButton_Click);
			// 
			// m_PreProcessButton
			// 
			this.m_PreProcessButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.m_PreProcessButton.Location = new System.Drawing.Point(120, 472);
			this.m_PreProcessButton.Name = "m_PreProcessButton";
			this.m_PreProcessButton.Size = new System.Drawing.Size(105, 27);
			this.m_PreProcessButton.TabIndex = 3;
			this.m_PreProcessButton.TabStop = false;
			this.m_PreProcessButton.Text = "&Pre-Process";
			this.m_PreProcessButton.Visible = false;
			this.m_PreProcessButton.Click += new System.EventHandler(this.m_PreProcessButton_Click);
			// 
			// m_SavedStartTime
			// 
			this.m_SavedStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SavedStartTime.Location = new System.Drawing.Point(10, 9);
			this.m_SavedStartTime.Name = "m_SavedStartTime";
			this.m_SavedStartTime.Size = new System.Drawing.Size(384, 19);
			this.m_SavedStartTime.TabIndex = 4;
			this.m_SavedStartTime.Text = "StartTime:";
			// 
			// frmSession
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(782, 513);
			this.Controls.Add(this.m_SavedStartTime);
			this.Controls.Add(this.m_PreProcessButton);
			this.Controls.Add(this.m_RunSessionButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_SessionTabControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(680, 536);
			this.Name = "frmSession";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Session";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmSession_Closing);
			this.m_SessionTabControl.ResumeLayout(false);
			this.m_GeneralTab.ResumeLayout(false);
			this.m_SessionLogGroupBox.ResumeLayout(false);
			this.m_SessionLogGroupBox.PerformLayout();
			this.m_SendsTab.ResumeLayout(false);
			this.m_SendStatsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_SendTotalStatusBarPanel)).EndInit();
			this.m_RecvsTab.ResumeLayout(false);
			this.m_RecvStatsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ReceiveTotalStatusBarPanel)).EndInit();
			this.m_AckTab.ResumeLayout(false);
			this.m_AckStatsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_AcksTotalStatusBarPanel)).EndInit();
			this.m_VendorTeb.ResumeLayout(false);
			this.m_VendorLogGroupBox.ResumeLayout(false);
			this.m_VendorLogGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gives the four tables empty instances so that tab initialisation and lookups work before
		/// any session data is loaded; the fill paths later replace the three item tables.
		/// </summary>
		private void InitMembers()
		{
			m_SendItems = new OrderedHashtable();
			m_RecvItems = new OrderedHashtable();
			m_AckItems = new OrderedHashtable();
			m_ConfiguredSites = new OrderedHashtable();
 
		}

		/// <summary>
		/// Loads a completed session. One OleDb connection is opened and shared by all six archive
		/// queries, and it is disposed when the using block ends. The send, receive and ack results
		/// are stored in fields because the Status Detail lookups need them later. The mailbox and
		/// class results are used only for display. The log paths are derived from the session ID,
		/// and a missing file is reported inside the log box rather than raised.
		/// </summary>
		private void InitSavedSessionForm(DateTime sessionID)
		{
			this.Text = "Completed Session";
			m_SummaryRadioButton.Checked = true;
			m_SavedStartTime.Visible = true;
			m_SavedStartTime.Text = "Start Time:" + sessionID.ToString();
			string connString = TMDatabaseHelper.GetLoggingConnectionString();
			using (OleDbConnection connection = new OleDbConnection(connString))
			{
				connection.Open();
				OrderedHashtable mailboxes = TMSessionArchiveManager.GetArchivesFromSession(new SessionMailboxArchive(), sessionID, connection);
				OrderedHashtable sendClasses = TMSessionArchiveManager.GetArchivesFromSession(new SessionSendClassArchive(), sessionID, connection);
				OrderedHashtable recvClasses = TMSessionArchiveManager.GetArchivesFromSession(new SessionReceiveClassArchive(), sessionID, connection);
				m_SendItems = TMSessionArchiveManager.GetArchivesFromSession(new SessionSendArchive(), sessionID, connection);
				m_RecvItems = TMSessionArchiveManager.GetArchivesFromSession(new SessionReceiveArchive(), sessionID, connection);
				m_AckItems = TMSessionArchiveManager.GetArchivesFromSession(new SessionAckArchive(), sessionID, connection);
				string sessionLogPath = TMSessionArchiveManager.GetSessionLogPath(sessionID);
				string vendorLogPath = TMSessionArchiveManager.GetVendorLogPath(sessionID);
				PrepareSavedSessionForm(mailboxes, sendClasses, recvClasses, m_SendItems, m_RecvItems, m_AckItems, sessionLogPath, vendorLogPath);
			}
		}

		/// <summary>
		/// Builds the class lists for a new session. It starts from the always-batch send and
		/// receive classes, collects the distinct groups those classes belong to, and then adds
		/// every class of those groups that is not already listed. For example, if always-batch
		/// send class A is in group G and G also holds send class B, B is added. Classes are
		/// compared by their configuration combination key, so a class reached through two groups
		/// is listed once.
		/// </summary>
		private void InitNewSessionForm()
		{
			this.Text = "New Session";
			ShowInTaskbar = true;
			m_SummaryRadioButton.Checked = true;
			m_SavedStartTime.Visible = false;
			OrderedHashtable mailboxes = TMConfigSearcher.FindOnlineMailboxes();
			OrderedHashtable sendClasses = TMConfigSearcher.FindAlwaysBatchSendClasses();
			OrderedHashtable recvClasses = TMConfigSearcher.FindAlwaysBatchReceiveClasses();
			//Grab any missing classes in groups
			OrderedHashtable groups = new OrderedHashtable();
			Group currGroup = null;
			string currKey = "";
			// Groups are deduplicated by their combination key, so two classes in the same group
			// add that group only once.
			foreach (SendClass sendClass in sendClasses.Values)
			{
				currGroup = sendClass.GetGroup();
				if (currGroup != null)
				{
					currKey = currGroup.GetConfigCombinationKey();
					if (!groups.ContainsKey(currKey))
					{
						groups.Add(currKey, currGroup);
					}
				}
			}
			foreach(ReceiveClass recvClass in recvClasses.Values)
			{
				currGroup = recvClass.GetGroup();
				if (currGroup != null)
				{
					currKey = currGroup.GetConfigCombinationKey();
					if (!groups.ContainsKey(currKey))
					{
						groups.Add(currKey, currGroup);
					}
				}
			}
			OrderedHashtable currSendClasses = new OrderedHashtable();
			OrderedHashtable currRecvClasses = new OrderedHashtable();
			// New classes are appended after the always-batch ones, so GetItemsInAddOrder later
			// lists the configured classes first and the group-derived ones after them.
			foreach (Group group in groups.Values)
			{
				//Get all the sendClasses for the group
				currSendClasses = group.GetSendClasses();
				foreach (SendClass sendClass in currSendClasses.Values)
				{
					currKey = sendClass.GetConfigCombinationKey();
					if (!sendClasses.ContainsKey(currKey))
					{
						sendClasses.Add(currKey, sendClass);
					}
				}
				//Get all the receiveClasses for the group
				currRecvClasses = group.GetReceiveClasses();
				foreach (ReceiveClass recvClass in currRecvClasses.Values)
				{
					currKey = recvClass.GetConfigCombinationKey();
					if (!recvClasses.ContainsKey(currKey))
					{
						recvClasses.Add(currKey, recvClass);
					}
				}
			}
			PrepareNewSessionForm(mailboxes, sendClasses, recvClasses);
		}

		/// <summary>
		/// Only the mailbox and class lists are filled here; the item tabs stay empty until
		/// Pre-Process or Run Session fills them.
		/// </summary>
		private void PrepareNewSessionForm(OrderedHashtable mailboxes, OrderedHashtable sendClasses, OrderedHashtable recvClasses)
		{
			if (TMUserConfigManager.SupportMode)
			{
				m_PreProcessButton.Visible = true;
			}
			else
			{
				m_PreProcessButton.Visible = false;
			}
			m_RunSessionButton.Visible = true;
			PutSessionMailboxesToForm(mailboxes);
			PutSessionSendClassesToForm(sendClasses);
			PutSessionRecvClassesToForm(recvClasses);
		}

		/// <summary>
		/// Fills every part of the form from archived data, with both action buttons hidden because
		/// a saved session cannot be rerun. The session log starts in summary view, which matches
		/// the Summary radio button checked in InitSavedSessionForm.
		/// </summary>
		private void PrepareSavedSessionForm(OrderedHashtable mailboxes, OrderedHashtable sendClasses, OrderedHashtable recvClasses, OrderedHashtable sendItems, OrderedHashtable recvItems, OrderedHashtable ackItems, string sessionLogPath, string vendorLogPath)
		{
			m_PreProcessButton.Visible = false;
			m_RunSessionButton.Visible = false;
			PutSavedMailboxesToForm(mailboxes);
			PutSavedSendClassesToForm(sendClasses);
			PutSavedRecvClassesToForm(recvClasses);
			PutSendItemsToForm(sendItems, true);
			PutRecvItemsToForm(recvItems);
			PutAckItemsToForm(ackItems);
			ParseSessionLog(sessionLogPath);
			PutSessionLogToForm(m_SessionLogSummaryList);
			string[] vendorLogLines = ParseVendorLog(vendorLogPath);
			PutVendorLogToForm(vendorLogLines);
		}

		private void PutVendorLogToForm(string [] vendorLogLines)
		{
			// Assigning Lines replaces the whole text, so repeated calls do not append.
			m_VendorLogTextBox.Lines = vendorLogLines;
		}

		private void PutSessionLogToForm(string [] sessionLogLines)
		{
			m_SessionLogTextBox.Lines = sessionLogLines;
		}

		/// <summary>
		/// Reads the vendor log line by line into an array. If the file is absent, a one-line
		/// message naming the path is returned instead, so the caller always gets at least one
		/// line. The file is opened with FileShare.None, and any I/O exception propagates because
		/// no catch is present.
		/// </summary>
		private string [] ParseVendorLog(string logPath)
		{
			ArrayList logList = new ArrayList();
			if (File.Exists(logPath))
			{
				using (FileStream fs = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.None))
				{
					using (StreamReader sr = new StreamReader(fs, Encoding.Default))
					{
						string currLine = "";
						while (currLine != null)
						{
							currLine = sr.ReadLine();
							if (currLine != null)
							{
								logList.Add(currLine);
							}
						}
					}
				}
			}
			else
			{
				string notFoundMsg = "The vendor log " + logPath + " does not exist and cannot be displayed.";
				logList.Add(notFoundMsg);
			}
			string[] logLines = new string[logList.Count];
			logList.CopyTo(logLines);
			return logLines;
		}

		/// <summary>
		/// Parses the session log file specified by logPath.
		/// </summary>
		/// <param name="logPath">The file path of the log file to parse.</param>
		private void ParseSessionLog(string logPath)
		{
			// Lines starting with "1" go to both lists and lines starting with "2" go to the
			// detail list only. The first character is stripped in both cases, and empty lines or
			// other prefixes are dropped. For example, "1Session started" becomes "Session
			// started" in both lists, while "2Connecting" appears only in the detail list as
			// "Connecting". The result is stored in the two fields, not returned.
			ArrayList summaryLogList = new ArrayList();
			ArrayList detailLogList = new ArrayList();
			if (File.Exists(logPath))
			{
				using (FileStream fs = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.None))
				{
					using (StreamReader sr = new StreamReader(fs, Encoding.Default))
					{
						string currLine = "";
						while (currLine != null)
						{
							currLine = sr.ReadLine();
							// The length check keeps Substring(0, 1) from throwing on an empty
							// line.
							if (currLine != null && currLine.Length > 0)
							{
								//Summary lines start with a 1
								if (currLine.Substring(0, 1) == "1")
								{
									currLine = currLine.Substring(1);
									summaryLogList.Add(currLine);
									detailLogList.Add(currLine);
								}
								//Detail lines start with a 2
								else if (currLine.Substring(0, 1) == "2")
								{
									currLine = currLine.Substring(1);
									detailLogList.Add(currLine);
								}
							}
						}
					}
				}
			}
			else
			{
				// A missing file puts the same message into both arrays, so either view shows it.
				string notFoundMsg = "The session log " + logPath + " does not exist and cannot be displayed.";
				summaryLogList.Add(notFoundMsg);
				detailLogList.Add(notFoundMsg);
			}
			//Store it as an array for faster retrieval
			m_SessionLogSummaryList = new string[summaryLogList.Count];
			summaryLogList.CopyTo(m_SessionLogSummaryList);
			m_SessionLogDetailList = new string[detailLogList.Count];
			detailLogList.CopyTo(m_SessionLogDetailList);
		}

		private void PutSavedMailboxesToForm(OrderedHashtable mailboxes)
		{
			// One Mailbox instance is reused for every row. This works because PutMailboxToForm
			// copies its account and user ID into a string before the next iteration overwrites
			// them.
			Mailbox currBox = new Mailbox();
			bool DORDANOR = false;
			ArrayList mboxList = mailboxes.GetItemsInAddOrder();
			foreach (SessionMailboxArchive mailbox in mboxList)
			{
				currBox.Account = mailbox.Account;
				currBox.UserID = mailbox.UserID;
				// For a saved session, the DORDANOR flag comes from the archive record rather than from
				// current site configuration.
				DORDANOR = mailbox.DORDANOR;
				PutMailboxToForm(currBox, DORDANOR);
			}
		}

		/// <summary>
		/// Clears both mailbox lists and refills them, so it can be called again after
		/// pre-processing or a run. Each mailbox's SiteCode must be a key in m_ConfiguredSites,
		/// because the looked-up site is dereferenced directly to read its DORDANOR flag.
		/// </summary>
		private void PutSessionMailboxesToForm(OrderedHashtable mailboxes)
		{
			if (m_IEMailboxListBox.Items.Count > 0)
			{
				m_IEMailboxListBox.Items.Clear();
			}
			if (m_DORDANORMailboxListBox.Items.Count > 0)
			{
				m_DORDANORMailboxListBox.Items.Clear();
			}
			bool DORDANOR = false;
			ArrayList mboxList = mailboxes.GetItemsInAddOrder();
			// The site list is fetched only while the table is empty. Later calls reuse it, so
			// site changes made while the form is open are not picked up.
			if (m_ConfiguredSites.Count == 0)
			{
				m_ConfiguredSites = TMConfigManager.GetFullConfigList(new TMSite());
			}
			string siteCode = string.Empty;
			TMSite currSite = null;
			foreach (Mailbox mailbox in mboxList)
			{
				siteCode = mailbox.SiteCode;
				currSite = (TMSite) m_ConfiguredSites[siteCode];
				DORDANOR = currSite.DORDANOR;
				PutMailboxToForm(mailbox, DORDANOR);
			}
		}

		/// <summary>
		/// Mailboxes are listed as "account.userID", for example "ACCT.USER1", and placed in the
		/// DORDANOR or IE list according to the flag.
		/// </summary>
		private void PutMailboxToForm(Mailbox currentBox, bool DORDANOR)
		{
			string account = currentBox.Account;
			string userID = currentBox.UserID;
			if (DORDANOR)
			{
				// Mailboxes are listed as "account.userID" and split into the DORDANOR or IE list by
				// the flag.
				m_DORDANORMailboxListBox.Items.Add(account + "." + userID);
			}
			else
			{
				m_IEMailboxListBox.Items.Add(account + "." + userID);
			}
		}

		/// <summary>
		/// Does not clear the list first; the saved-session path fills it exactly once.
		/// </summary>
		private void PutSavedSendClassesToForm(OrderedHashtable sendClasses)
		{
			string classCode = "";
			ArrayList classList = sendClasses.GetItemsInAddOrder();
			foreach (SessionSendClassArchive sendClassArchive in classList)
			{
				classCode = sendClassArchive.ClassCode;
				m_SendClassListBox.Items.Add(classCode);
			}
		}

		/// <summary>
		/// Clears the list first because a new session refills it after a run.
		/// </summary>
		private void PutSessionSendClassesToForm(OrderedHashtable sendClasses)
		{
			string classCode = "";
			if (m_SendClassListBox.Items.Count > 0)
			{
				m_SendClassListBox.Items.Clear();
			}

			ArrayList classList = sendClasses.GetItemsInAddOrder();
			foreach (SendClass sendClass in classList)
			{
				classCode = sendClass.ClassCode;
				m_SendClassListBox.Items.Add(classCode);
			}
		}

		/// <summary>
		/// Same as the send variant, but for receive classes: clears, then lists class codes in add
		/// order.
		/// </summary>
		private void PutSessionRecvClassesToForm(OrderedHashtable recvClasses)
		{
			string classCode = "";
			if (m_RecvClassListBox.Items.Count > 0)
			{
				m_RecvClassListBox.Items.Clear();
			}
			ArrayList classList = recvClasses.GetItemsInAddOrder();
			foreach (ReceiveClass recvClass in classList)
			{
				classCode = recvClass.ClassCode;
				m_RecvClassListBox.Items.Add(classCode);
			}

		}

		/// <summary>
		/// Does not clear the list, like its send counterpart, because it runs once for a saved
		/// session.
		/// </summary>
		private void PutSavedRecvClassesToForm(OrderedHashtable recvClasses)
		{
			string classCode = "";
			ArrayList classList = recvClasses.GetItemsInAddOrder();
			foreach (SessionReceiveClassArchive recvClassArchive in classList)
			{
				classCode = recvClassArchive.ClassCode;
				m_RecvClassListBox.Items.Add(classCode);
			}
		}

		/// <summary>
		/// Adds each send queue item to the send list view form.
		/// </summary>
		/// <param name="sendItems">An ordered hashtable of the send items to put in the form.</param>
		private void PutSendItemsToForm(OrderedHashtable sendItems, bool fromSessionArchive)
		{
			// fromSessionArchive chooses the row key. Archived items use their session archive
			// combination key, and live session items use their ID. The key must match how the
			// table stored in m_SendItems is keyed, or GetSelectedSessionSendItem returns null.
			string combinationKey = "";
			string status = "";
			string address = "";
			string originalName = "";
			string msgClass = "";
			string overClass = "";
			string recipient = "";
			string sender = "";
			string compPercent = "";
			string size = "";
			string server = "";
			ListViewItem currItem = null;

			//Disable sorting on the listview
			m_SendListView.ListViewItemSorter = null;
			m_SendListView.BeginUpdate();
			if (m_SendListView.Items.Count > 0)
			{
				m_SendListView.Items.Clear();
			}
			ArrayList itemsList = sendItems.GetItemsInAddOrder();
			// Holds a counter for each ArchiveStatus name. The counter is incremented once per
			// item under the item's status name and read back for five statuses after the loop.
			ExtendedEnum statEnum = new ExtendedEnum(typeof(ArchiveStatus));
			foreach (SessionSendArchive sendItem in itemsList)
			{
				if (fromSessionArchive)
				{
					combinationKey = sendItem.GetSessionArchiveCombinationKey();
				}
				else
				{
					combinationKey = sendItem.ID;
				}

				status = sendItem.Status.ToString();
				statEnum[status] = ((int) statEnum[status]) + 1;
				address = Path.GetFileName(sendItem.TriggerFilePath);
				originalName = Path.GetFileName(sendItem.OriginalFilePath);
				msgClass = sendItem.ClassCode;
				overClass = sendItem.OverClassCode;
				if (sendItem.EDI)
				{
					recipient = "EDI";
				}
				else
				{
					recipient = sendItem.ReceiveAccount + "." + sendItem.ReceiveUserID;
				}
				sender = sendItem.SendAccount + "." + sendItem.SendUserID;
				float origSize = sendItem.OriginalFileSize;
				float compSize = sendItem.CompressedFileSize;
				// Equal sizes, or no original size, skip the division and show 0. An item that was
				// not compressed normally lands here.
				if (origSize != compSize && origSize != 0)
				{
					try
					{
						compPercent = ((int) (((origSize - compSize) / origSize) * 100)).ToString();
					}
					catch (Exception ex)
					{
						TMExceptionManager.Publish(ex);
						compPercent = "0";
					}
				}
				else
				{
					compPercent = "0";
				}
				// The size column shows the compressed size only when the item is marked
				// compressed; otherwise it shows the original size.
				if(!sendItem.Compressed)
				{
					size = sendItem.OriginalFileSize.ToString();
				}
				else
				{
					size = sendItem.CompressedFileSize.ToString();
				}
				server = sendItem.SiteCode;
				// Sub-items must be added in the column order set in InitializeComponent: Status,
				// Address File, Original Name, Class, Over Class, Send Mailbox, Receive Mailbox,
				// Compression %, Send Size, Server.
				currItem = m_SendListView.Items.Add(status);
				currItem.Tag = combinationKey;
				currItem.SubItems.Add(address);
				currItem.SubItems.Add(originalName);
				currItem.SubItems.Add(msgClass);
				currItem.SubItems.Add(overClass);
				currItem.SubItems.Add(sender);
				currItem.SubItems.Add(recipient);
				currItem.SubItems.Add(compPercent);
				currItem.SubItems.Add(size);
				currItem.SubItems.Add(server);
			}
			m_SendListView.EndUpdate();
			// The total is the table's count, so it includes statuses outside the five shown in
			// the totals box.
			m_SendTotalStatusBar.Panels[0].Text = "Total Send Files : " + sendItems.Count.ToString();
			m_SendTotalCancelledLabel.Text = m_SendTotalCancelledLabel.Tag + ((int) statEnum[ArchiveStatus.Canceled.ToString()]).ToString();
			m_SendTotalCompletedLabel.Text = m_SendTotalCompletedLabel.Tag + ((int) statEnum[ArchiveStatus.Complete.ToString()]).ToString();
			m_SendTotalErrorsLabel.Text = m_SendTotalErrorsLabel.Tag + ((int) statEnum[ArchiveStatus.Error.ToString()]).ToString();
			m_SendTotalPendingLabel.Text = m_SendTotalPendingLabel.Tag + ((int) statEnum[ArchiveStatus.Pending.ToString()]).ToString();
			m_SendTotalSkippedLabel.Text = m_SendTotalSkippedLabel.Tag + ((int) statEnum[ArchiveStatus.Skipped.ToString()]).ToString();
		}

		/// <summary>
		/// Adds each recieve queue item to the recieve list view form.
		/// </summary>
		/// <param name="recvItems">An ordered hashtable of the receive items to put in the form.</param>
		private void PutRecvItemsToForm(OrderedHashtable recvItems)
		{
			// Fills the receive tab like the send tab, but always keys rows by the session archive
			// combination key, whatever source the table came from.
			string combinationKey = "";
			string status = "";
			string msgClass = "";
			string origName = "";
			string fileSize = "";
			string sentFrom = "";
			string server = "";
			string savedPath = "";
			ListViewItem currItem = null;
			//Disable sorting on the listview
			m_RecvListView.ListViewItemSorter = null;
			m_RecvListView.BeginUpdate();
			if (m_RecvListView.Items.Count > 0)
			{
				m_RecvListView.Items.Clear();
			}

			ArrayList itemsList = recvItems.GetItemsInAddOrder();
			ExtendedEnum statEnum = new ExtendedEnum(typeof(ArchiveStatus));
			foreach (SessionReceiveArchive recvItem in itemsList)
			{
				combinationKey = recvItem.GetSessionArchiveCombinationKey();
				status = recvItem.Status.ToString();
				statEnum[status] = ((int) statEnum[status]) + 1;
				msgClass = recvItem.ClassCode;
				// Falls back to the remote name when no original name was recorded, so the File
				// Name column is never left blank for that reason.
				if (recvItem.OriginalName == null || recvItem.OriginalName.Length == 0)
				{
					origName = recvItem.RemoteName;
				}
				else
				{
					origName = recvItem.OriginalName;
				}
				fileSize = recvItem.FileSize.ToString();
				sentFrom = recvItem.SendAccount + "." + recvItem.SendUserID;
				server = recvItem.SiteCode;
				savedPath = recvItem.SavedPath;
				// Sub-item order must match the receive columns: Status, Msg Class, File Name,
				// File Size, Send Mailbox, Server, Saved Path.
				currItem = m_RecvListView.Items.Add(status);
				currItem.Tag = combinationKey;
				currItem.SubItems.Add(msgClass);
				currItem.SubItems.Add(origName);
				currItem.SubItems.Add(fileSize);
				currItem.SubItems.Add(sentFrom);
				currItem.SubItems.Add(server);
				currItem.SubItems.Add(savedPath);
			}
			m_RecvListView.EndUpdate();
			m_ReceiveTotalStatusBar.Panels[0].Text = "Total Receive Files : " + recvItems.Count.ToString();
			m_RecvTotalCancelledLabel.Text = m_RecvTotalCancelledLabel.Tag + ((int) statEnum[ArchiveStatus.Canceled.ToString()]).ToString();
			m_RecvTotalCompletedLabel.Text = m_RecvTotalCompletedLabel.Tag + ((int) statEnum[ArchiveStatus.Complete.ToString()]).ToString();
			m_RecvTotalErrorsLabel.Text = m_RecvTotalErrorsLabel.Tag + ((int) statEnum[ArchiveStatus.Error.ToString()]).ToString();
			m_RecvTotalPendingLabel.Text = m_RecvTotalPendingLabel.Tag + ((int) statEnum[ArchiveStatus.Pending.ToString()]).ToString();
			m_RecvTotalSkippedLabel.Text = m_RecvTotalSkippedLabel.Tag + ((int) statEnum[ArchiveStatus.Skipped.ToString()]).ToString();
		}

		/// <summary>
		/// Adds each ack queue item to the ack list view form.
		/// </summary>
		/// <param name="ackItems">An ordered hashtable of the ack items to put in the form.</param>
		private void PutAckItemsToForm(OrderedHashtable ackItems)
		{
			// Fills the ack tab with rows keyed by the session archive combination key and totals
			// counted per status, in the same way as the send and receive tabs.
			string combinationKey = "";
			string status = "";
			string id = "";
			string originalName = "";
			string recipient = "";
			string dateReceived = "";
			string sender = "";
			string server = "";
			ListViewItem currItem = null;
			//Disable sorting on the listview
			m_AckListView.ListViewItemSorter = null;
			m_AckListView.BeginUpdate();
			if (m_AckListView.Items.Count > 0)
			{
				m_AckListView.Items.Clear();
			}
			ArrayList itemsList = ackItems.GetItemsInAddOrder();
			ExtendedEnum statEnum = new ExtendedEnum(typeof(ArchiveStatus));
			foreach (SessionAckArchive ackItem in itemsList)
			{
				combinationKey = ackItem.GetSessionArchiveCombinationKey();
				status = ackItem.Status.ToString();
				statEnum[status] = ((int) statEnum[status]) + 1;
				id = ackItem.ID;
				originalName = ackItem.OriginalFileName;
				recipient = ackItem.ReceiveAccount + "." + ackItem.ReceiveUserID;
				// The date is written with the default ToString format. The ack column click sorts
				// column 4 as DateTime, which relies on this text parsing back as a date.
				dateReceived = ackItem.DateTimeReceived.ToString();
				sender = ackItem.SendAccount + "." + ackItem.SendUserID;
				server = ackItem.SiteCode;
				// Sub-item order must match the ack columns: Status, File ID, Original Name,
				// Receive Mailbox, Date Received, Send Mailbox, Server.
				currItem = m_AckListView.Items.Add(status);
				currItem.Tag = combinationKey;
				currItem.SubItems.Add(id);
				currItem.SubItems.Add(originalName);
				currItem.SubItems.Add(recipient);
				currItem.SubItems.Add(dateReceived);
				currItem.SubItems.Add(sender);
				currItem.SubItems.Add(server);
			}
			m_AckListView.EndUpdate();
			m_AcksTotalStatusBar.Panels[0].Text = "Total Acknowledgments : " + ackItems.Count.ToString();
			m_AckTotalCancelledLabel.Text = m_AckTotalCancelledLabel.Tag + ((int) statEnum[ArchiveStatus.Canceled.ToString()]).ToString();
			m_AckTotalCompletedLabel.Text = m_AckTotalCompletedLabel.Tag + ((int) statEnum[ArchiveStatus.Complete.ToString()]).ToString();
			m_AckTotalErrorsLabel.Text = m_AckTotalErrorsLabel.Tag + ((int) statEnum[ArchiveStatus.Error.ToString()]).ToString();
			m_AckTotalPendingLabel.Text = m_AckTotalPendingLabel.Tag + ((int) statEnum[ArchiveStatus.Pending.ToString()]).ToString();
			m_AckTotalSkippedLabel.Text = m_AckTotalSkippedLabel.Tag + ((int) statEnum[ArchiveStatus.Skipped.ToString()]).ToString();
		}

		/// <summary>
		/// Shows the selected ack's error text in the detail dialog and returns focus to the list
		/// afterwards. It does nothing when no row is selected or the key is not found.
		/// </summary>
		private void DisplaySelectedAckItemStatus()
		{
			SessionAckArchive currItem = GetSelectedSessionAckItem();
			if (currItem != null)
			{
				string statusDetail = currItem.ErrorText;
				ShowFileStatusDetailForm(statusDetail);
				m_AckListView.Focus();
			}
		}

		/// <summary>
		/// Maps the first selected row back to its archive record through the key stored in Tag. It
		/// returns null when nothing is selected or the key is absent from m_AckItems.
		/// </summary>
		private SessionAckArchive GetSelectedSessionAckItem()
		{
			SessionAckArchive item = null;
			if (m_AckListView.SelectedItems.Count  > 0)
			{
				string combinationKey = (string) m_AckListView.SelectedItems[0].Tag;
				item = (SessionAckArchive) m_AckItems[combinationKey];
			}
			return item;
		}

		/// <summary>
		/// Same as the ack version, but for the selected receive item.
		/// </summary>
		private void DisplaySelectedRecvItemStatus()
		{
			SessionReceiveArchive currItem = GetSelectedSessionRecvItem();
			if (currItem != null)
			{
				string statusDetail = currItem.ErrorText;
				ShowFileStatusDetailForm(statusDetail);
				m_RecvListView.Focus();
			}
		}

		/// <summary>
		/// Looks up the first selected receive row's Tag key in m_RecvItems and returns null if
		/// there is no selection or no match.
		/// </summary>
		private SessionReceiveArchive GetSelectedSessionRecvItem()
		{
			SessionReceiveArchive item = null;
			if (m_RecvListView.SelectedItems.Count  > 0)
			{
				string combinationKey = (string) m_RecvListView.SelectedItems[0].Tag;
				item = (SessionReceiveArchive) m_RecvItems[combinationKey];
			}
			return item;
		}

		/// <summary>
		/// Same as the ack version, but for the selected send item.
		/// </summary>
		private void DisplaySelectedSendItemStatus()
		{
			SessionSendArchive currItem = GetSelectedSessionSendItem();
			if (currItem != null)
			{
				string statusDetail = currItem.ErrorText;
				ShowFileStatusDetailForm(statusDetail);
				m_SendListView.Focus();
			}
		}

		/// <summary>
		/// Looks up the selected send row's Tag key in m_SendItems and returns null if there is no
		/// selection or no match.
		/// </summary>
		private SessionSendArchive GetSelectedSessionSendItem()
		{
			SessionSendArchive item = null;
			if (m_SendListView.SelectedItems.Count  > 0)
			{
				string combinationKey = (string) m_SendListView.SelectedItems[0].Tag;
				item = (SessionSendArchive) m_SendItems[combinationKey];
			}
			return item;
		}

		private void ShowFileStatusDetailForm(string detailText)
		{
			frmFileStatusDetail statusDetailForm = new frmFileStatusDetail(detailText);
			// Modal with this form as owner, so the session form is blocked until the detail
			// dialog closes.
			statusDetailForm.ShowDialog(this);
		}

		/// <summary>
		/// Queues every always-batch send and receive class and every online mailbox on the given
		/// session. It then turns off AlwaysBatchOn and ProcessOnlineMailboxes, because those items
		/// are already queued explicitly. The pre-process runs only if at least one mailbox was
		/// queued. Afterwards the mailbox list and send tab are refilled from the session and the
		/// Sends tab is selected. Classes are queued even when no mailbox is found, and the user is
		/// then told nothing ran.
		/// </summary>
		private void RunPreProcess(Session session)
		{
			bool found = false;
			OrderedHashtable sendClasses = TMConfigSearcher.FindAlwaysBatchSendClasses();
			OrderedHashtable recvClasses = TMConfigSearcher.FindAlwaysBatchReceiveClasses();
			OrderedHashtable dordanorMailboxes = TMConfigSearcher.FindOnlineMailboxes();
			//Add all the sendClasses for the session
			foreach (SendClass sendClass in sendClasses.Values)
			{
				session.QueueSendClass(sendClass);
			}
			//Add all the recvClasses for the session
			foreach (ReceiveClass recvClass in recvClasses.Values)
			{
				session.QueueReceiveClass(recvClass);
			}
			//Add all the DORDANOR mailboxes
			foreach (Mailbox dordanorMailbox in dordanorMailboxes.Values)
			{
				session.QueueMailbox(dordanorMailbox);
				found = true;
			}
			session.AlwaysBatchOn = false;
			session.ProcessOnlineMailboxes = false;
			if (found)
			{
			  session.RunPreProcess();
				m_SendItems = session.GetSendArchives();
				OrderedHashtable queuedMailboxes = session.GetQueuedMailboxes();
				PutSessionMailboxesToForm(queuedMailboxes);
				PutSendItemsToForm(m_SendItems, false);
				// Index 1 is the Sends tab. InitSelectedTab is called explicitly so the first row
				// gets selected and the detail button state is set straight away.
				m_SessionTabControl.SelectedIndex = 1;
				InitSelectedTab();
			}
			else
			{
				string msg = "Pre-processing will not run because there are no mailboxes queued for the session.";
				MessageBox.Show(msg, "Pre-Processing", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Only applied when Run Session creates the session itself. A session created by
		/// Pre-Process keeps the false flags set in RunPreProcess.
		/// </summary>
		private void InitSessionToDefault(Session session)
		{
			session.CleanArchives = true;
			session.AlwaysBatchOn = true;
			session.ProcessOnlineMailboxes = true;
		}

		/// <summary>
		/// Runs the session through a modal progress dialog, then refills the form from the
		/// session's results. The outer finally closes the session whether the run or the refresh
		/// succeeded. Errors from the refresh are reported here; errors before it propagate to the
		/// button handler. Both action buttons are left disabled afterwards, so a form runs at most
		/// one session.
		/// </summary>
		private void RunSession()
		{
			try
			{
				// Reuses the session created by Pre-Process, if any, so the pre-processed queue is
				// what gets run.
				if (m_NewSession == null)
				{
					m_NewSession = new Session();
					InitSessionToDefault(m_NewSession);
				}
				frmSessionProg sessProg = new frmSessionProg(m_NewSession);
				m_PreProcessButton.Enabled = false;
				m_RunSessionButton.Enabled = false;
				//By hiding this form, we can get it to re-paint itself
				Hide();
				sessProg.ShowDialog(this);
				//Show the form again and flush the events on it
				this.Show();
				// Processes pending messages so the re-shown form repaints before the possibly
				// slow UI refresh starts.
				Application.DoEvents();
				try
				{
				  Cursor.Current = Cursors.WaitCursor;
					UpdateUISessionResults(m_NewSession);
				}
				catch (Exception ex)
				{
					TMExceptionManager.Publish(ex);
					TMErrorDialog.DisplayExceptionUI(ex, "Unable to refresh UI with session status.");
				}
			}
			finally
			{
				if (m_NewSession != null)
				{
					m_NewSession.Close();
				}
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Runs when the Sends tab becomes active. If there are items, it selects the first row
		/// when nothing is selected and sets the detail button from the selected item. With no
		/// items, the button is disabled. This assumes the list view has rows whenever m_SendItems
		/// is non-empty, since Items[0] is indexed directly.
		/// </summary>
		private void InitSendTabItems()
		{
			if (m_SendItems.Count > 0)
			{
				if (m_SendListView.SelectedItems.Count == 0)
				{
					m_SendListView.Items[0].Selected = true;
				}
				CheckSendStatusButtonEnable();
				m_SendListView.Focus();
			}
			else
			{
				m_SendStatusDetailButton.Enabled = false;
			}
		}

		/// <summary>
		/// Receive-tab counterpart of InitSendTabItems, with the same precondition that the list
		/// view has rows whenever m_RecvItems is non-empty.
		/// </summary>
		private void InitRecvTabItems()
		{
			if (m_RecvItems.Count > 0)
			{
				if (m_RecvListView.SelectedItems.Count == 0)
				{
					m_RecvListView.Items[0].Selected = true;
				}
				CheckRecvStatusButtonEnable();
				m_RecvListView.Focus();
			}
			else
			{
				m_RecvStatusDetailButton.Enabled = false;
			}
		}

		/// <summary>
		/// Ack-tab counterpart of InitSendTabItems, with the same precondition that the list view
		/// has rows whenever m_AckItems is non-empty.
		/// </summary>
		private void InitAckTabItems()
		{
			if (m_AckItems.Count > 0)
			{
				if (m_AckListView.SelectedItems.Count == 0)
				{
					m_AckListView.Items[0].Selected = true;
				}
				CheckAckStatusButtonEnable();
				m_AckListView.Focus();
			}
			else
			{
				m_AckStatusDetailButton.Enabled = false;
			}
		}

		/// <summary>
		/// Enables Status Detail only when the selected item has non-empty error text. If the
		/// selection does not resolve to an item, the button keeps its current state.
		/// </summary>
		private void CheckRecvStatusButtonEnable()
		{
			SessionReceiveArchive currItem = GetSelectedSessionRecvItem();
			if (currItem != null)
			{
				string statusDetail = currItem.ErrorText;
				if (statusDetail != null && statusDetail.Length > 0)
				{
					m_RecvStatusDetailButton.Enabled = true;
				}
				else
				{
					m_RecvStatusDetailButton.Enabled = false;
				}
			}
		}//CheckRecvStatusButtonEnable

		/// <summary>
		/// Send-list version of the same rule: enabled only for a non-empty ErrorText, and
		/// unchanged if no item resolves.
		/// </summary>
		private void CheckSendStatusButtonEnable()
		{
			SessionSendArchive currItem = GetSelectedSessionSendItem();
			if (currItem != null)
			{
				string statusDetail = currItem.ErrorText;
				if (statusDetail != null && statusDetail.Length > 0)
				{
					m_SendStatusDetailButton.Enabled = true;
				}
				else
				{
					m_SendStatusDetailButton.Enabled = false;
				}
			}
		}//CheckSendStatusButtonEnable

		/// <summary>
		/// Ack-list version of the same rule: enabled only for a non-empty ErrorText, and unchanged
		/// if no item resolves.
		/// </summary>
		private void CheckAckStatusButtonEnable()
		{
			SessionAckArchive currItem = GetSelectedSessionAckItem();
			if (currItem != null)
			{
				string statusDetail = currItem.ErrorText;
				if (statusDetail != null && statusDetail.Length > 0)
				{
					m_AckStatusDetailButton.Enabled = true;
				}
				else
				{
					m_AckStatusDetailButton.Enabled = false;
				}
			}
		}//CheckAckStatusButtonEnable

		/// <summary>
		/// Tab indexes follow the order the pages were added in InitializeComponent: 0 General, 1
		/// Sends, 2 Receives, 3 Acknowledgments, 4 Vendor Info. Only the three item tabs need
		/// set-up, so reordering the pages requires changing these numbers.
		/// </summary>
		private void InitSelectedTab()
		{
			//Send Tab
			if (m_SessionTabControl.SelectedIndex == 1)
			{
				InitSendTabItems();
			}
			//Receive Tab
			else if (m_SessionTabControl.SelectedIndex == 2)
			{
				InitRecvTabItems();
			}
			//Ack Tab
			else if (m_SessionTabControl.SelectedIndex == 3)
			{
				InitAckTabItems();
			}
		}

		/// <summary>
		/// Replaces the three item tables with the session's archives, then refills every tab and
		/// list from the session. The item tables are assigned before the Put calls so that row
		/// keys and lookups refer to the same data. The session log is reparsed only when the
		/// session reports a path, and it is shown in whichever view the radio buttons currently
		/// select.
		/// </summary>
		private void UpdateUISessionResults(Session session)
		{
			m_SendItems = session.GetSendArchives();
			m_RecvItems = session.GetReceiveArchives();
			m_AckItems = session.GetAckArchives();
			OrderedHashtable sendClasses = session.GetQueuedSendClasses();
			OrderedHashtable mailboxes = session.GetQueuedMailboxes();
			OrderedHashtable recvClasses = session.GetQueuedRecvClasses();
			PutSendItemsToForm(m_SendItems, false);
			PutRecvItemsToForm(m_RecvItems);
			PutAckItemsToForm(m_AckItems);
			PutSessionSendClassesToForm(sendClasses);
			PutSessionRecvClassesToForm(recvClasses);
			PutSessionMailboxesToForm(mailboxes);
			string sessionLogPath = session.GetSessionLogPath();
			if (sessionLogPath != null)
			{
				ParseSessionLog(sessionLogPath);
				if (m_SummaryRadioButton.Checked)
				{
					PutSessionLogToForm(m_SessionLogSummaryList);
				}
				else
				{
					PutSessionLogToForm(m_SessionLogDetailList);
				}
			}
			string vendorLogPath = session.GetVendorLogPath();
			string[] vendorLogLines = ParseVendorLog(vendorLogPath);
			PutVendorLogToForm(vendorLogLines);
			InitSelectedTab();
		}
		#region Event Handlers
		/// <summary>
		/// Swaps in the cached summary array; the log file is not read again.
		/// </summary>
		private void m_SummaryRadioButton_Click(object sender, System.EventArgs e)
		{
				Cursor.Current = Cursors.WaitCursor;
			try
			{    
				PutSessionLogToForm(m_SessionLogSummaryList);
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to refresh the summary session log.");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Swaps in the cached detail array; the log file is not read again.
		/// </summary>
		private void m_DetailRadioButton_Click(object sender, System.EventArgs e)
		{
				Cursor.Current = Cursors.WaitCursor;
			try
			{    
				PutSessionLogToForm(m_SessionLogDetailList);
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to refresh the summary session log.");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}		
		}

		private void m_RunSessionButton_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{ 
				RunSession();
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to run Transfer Manager session.");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}		
		}

		/// <summary>
		/// A fresh Session is created on each click and kept in m_NewSession for Run Session to
		/// reuse. The finally block re-enables Run Session and OK but leaves Pre-Process disabled,
		/// and OK is disabled while the pre-process runs.
		/// </summary>
		private void m_PreProcessButton_Click(object sender, System.EventArgs e)
		{
			m_NewSession = new Session();
			try
			{   
				m_PreProcessButton.Enabled = false;
				m_RunSessionButton.Enabled = false;
				m_OKButton.Enabled = false;
				Cursor.Current = Cursors.WaitCursor;
				RunPreProcess(m_NewSession);
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to pre-process the session.");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				m_RunSessionButton.Enabled = true;
				m_OKButton.Enabled = true;
			}		
		}

		private void m_SendListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Every click sorts ascending as text, so clicking the same column again does not
			// reverse the order, and the numeric size columns sort as strings, for example "900"
			// after "1000".
			ListViewSortHelper.SortByColumn(m_SendListView, 
				e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		private void m_RecvListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortHelper.SortByColumn(m_RecvListView, 
				e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		private void m_AckListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortDataType sortType = ListViewSortDataType.String;
			// Column 4 is Date Received, so it is sorted as a date; all other ack columns sort as
			// text.
			if (e.Column == 4)
			{
				sortType = ListViewSortDataType.DateTime;
			}
			ListViewSortHelper.SortByColumn(m_AckListView, e.Column, 
				SortOrder.Ascending, sortType);
		}

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Closes any session still held by this form. It then empties the lists and log boxes
		/// while the wait cursor shows, because clearing large lists can take time.
		/// </summary>
		private void frmSession_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				if (m_NewSession != null)
				{
					m_NewSession.Close();
				}
				m_RecvListView.Items.Clear();
				m_SendListView.Items.Clear();
				m_AckListView.Items.Clear();
				m_VendorLogTextBox.Clear();
				m_SessionLogTextBox.Clear();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void frmSession_Load(object sender, System.EventArgs e)
		{
			Application.DoEvents();
		}

		private void m_SendStatusDetail_Click(object sender, System.EventArgs e)
		{
			try
			{
				DisplaySelectedSendItemStatus();		
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to display send item status detail.");
			}
		}

		private void m_RecvStatusDetail_Click(object sender, System.EventArgs e)
		{
			try
			{
				DisplaySelectedRecvItemStatus();		
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to display receive item status detail.");
			}		
		}

		private void m_AckStatusDetailButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				DisplaySelectedAckItemStatus();		
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to display ack item status detail.");
			}
		}

		/// <summary>
		/// Disables the detail button when the selection is cleared; otherwise it lets the selected
		/// item's error text decide.
		/// </summary>
		private void m_SendListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_SendListView.SelectedItems.Count > 0)
			{
				CheckSendStatusButtonEnable();
			}
			else
			{
				m_SendStatusDetailButton.Enabled = false;
			}
		}

		/// <summary>
		/// Same selection rule for the receive list.
		/// </summary>
		private void m_RecvListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_RecvListView.SelectedItems.Count > 0)
			{
				CheckRecvStatusButtonEnable();
			}
			else
			{
				m_RecvStatusDetailButton.Enabled = false;
			}
		}

		/// <summary>
		/// Same selection rule for the ack list.
		/// </summary>
		private void m_AckListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_AckListView.SelectedItems.Count > 0)
			{
				CheckAckStatusButtonEnable();
			}
			else
			{
				m_AckStatusDetailButton.Enabled = false;
			}
		}

		private void m_SessionTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Each tab switch selects the first row, if needed, and updates that tab's detail
			// button.
			InitSelectedTab();		
		}

		#endregion Event Handlers

	}// end of frmSession
}
