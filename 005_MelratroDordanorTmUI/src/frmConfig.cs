/*
 * Edits the transfer manager's setup in a tabbed dialog: mailboxes, send classes, receive classes,
 * and the trading partners of each mailbox on a DORDANOR site. The constructor loads every list
 * from the configuration database over one OleDb connection into OrderedHashtable fields. Each
 * list view row keeps in its Tag the key back into those tables. Adds, edits, deletes and enable
 * toggles change only the in-memory objects and side tables, such as the pending-delete mailboxes
 * and the modified trading partners. Nothing is written until OK, which hands all tables to
 * TMConfigManager in one pass; Cancel closes without saving.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Modal setup form. Every tab works on the same in-memory tables, so a change on one tab (for
	/// example a mailbox's site dial setting) shows on the others without a reload.
	/// </summary>
	public class frmConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.ColumnHeader m_UserIDColumn;
		private System.Windows.Forms.ColumnHeader m_ConnectionColumn;
		private System.Windows.Forms.ColumnHeader m_OnlineColumn;
		private System.Windows.Forms.ColumnHeader m_LocationColumn;
		private System.Windows.Forms.GroupBox m_MailboxBoxGroupBox;
		private System.Windows.Forms.GroupBox m_SendClassGroupBox;
		private System.Windows.Forms.ListView m_SendClassListView;
		private System.Windows.Forms.ColumnHeader m_SendClassCodeColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassNameColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassBatchModeColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassGroupColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassArchiveDaysColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassSendFromColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassCompressionColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassBinaryColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassCRLFColumn;
		private System.Windows.Forms.ColumnHeader m_SendClassDeleteColumn;
		private System.Windows.Forms.GroupBox m_TradingPartnerGroupBox;
		private System.Windows.Forms.TabPage m_MailboxesTab;
		private System.Windows.Forms.TabPage m_TradingPartnersTab;
		private System.Windows.Forms.TabPage m_DialTab;
		/// <summary>
		/// Set while the constructor picks the starting tab, so m_ConfigTabs_SelectedIndexChanged
		/// does not rebuild the trading partner lists or move focus during construction.
		/// </summary>
		private bool m_SuppressTabIndexChanged = false;
		private System.Windows.Forms.Button m_DeleteBoxButton;
		private System.Windows.Forms.Button m_EditBoxButton;
		private System.Windows.Forms.Button m_AddBoxButton;
		private System.Windows.Forms.ListView m_BoxListView;
		private System.Windows.Forms.Button m_EditSendClassButton;
		private System.Windows.Forms.ColumnHeader m_SendClassFilePathColumn;
		private System.Windows.Forms.TabControl m_ConfigTabs;
		private System.Windows.Forms.TabPage m_SendClassesTab;
		private System.Windows.Forms.TabPage m_RecvClassesTab;
		private System.Windows.Forms.GroupBox m_RecvClassGroupBox;
		private System.Windows.Forms.Button m_EditRecvClassButton;
		private System.Windows.Forms.ListView m_ReceiveClassListView;
		private System.Windows.Forms.ColumnHeader m_RecvClassCodeColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassNameColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassFilePathColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassBatchModeColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassGroupColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassFileNameColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassSaveBehaviorColumn;
		private System.Windows.Forms.ColumnHeader m_RecvClassIEDefault;
		private System.Windows.Forms.GroupBox m_DialProfileGroupBox;
		private System.Windows.Forms.Button m_TPEnableButton;
		private System.Windows.Forms.Button m_TPDisableButton;
		private System.Windows.Forms.ColumnHeader m_AccounColumn;
		private System.Windows.Forms.GroupBox m_TPGroupBox;
		private System.Windows.Forms.ListView m_TradingPartnerListView;
		private System.Windows.Forms.ColumnHeader m_TPAccountColumn;
		private System.Windows.Forms.ColumnHeader m_TPUserIDColumn;
		private System.Windows.Forms.ColumnHeader m_TPEnabledColumn;
		private System.Windows.Forms.ListBox m_TPLocalMailboxListBox;
		private System.Windows.Forms.Splitter m_TPSplitter;
		private System.Windows.Forms.ColumnHeader m_DefaultColumn;
		private System.Windows.Forms.StatusBar m_TradingPartnerStatusBar;
		private System.Windows.Forms.StatusBarPanel m_TotalPartnersStatusBarPanel;
		private System.Windows.Forms.StatusBarPanel m_EnabledPartnersStatusBarPanel;
		private System.Windows.Forms.ContextMenu m_MailboxConfigContextMenu;
		private System.Windows.Forms.MenuItem m_MailboxOnlineMenuItem;

		/// <summary>
		/// Trading partners whose Enabled flag was toggled, keyed by their combination key. This is
		/// the only partner data that PersistConfigItems sends back.
		/// </summary>
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ModifiedTradingPartners;
		/// <summary>
		/// DORDANOR-site mailboxes in the same order as the rows of m_TPLocalMailboxListBox, so the
		/// list box's SelectedIndex doubles as an index into this list. InitConfigTradingPartners
		/// and SetItem both rely on that alignment.
		/// </summary>
		private System.Collections.ArrayList m_ECSTPMailboxes;
		/// <summary>
		/// Every trading partner directory entry from the database. Enable and disable toggles
		/// update these objects as well, so switching local mailboxes shows the toggled state.
		/// </summary>
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_TotalTradingPartners;
		/// <summary>
		/// Mailboxes shown on the Mailboxes tab, looked up by the key stored in each row's Tag.
		/// Boxes loaded from the database and boxes added in this session use different kinds of
		/// keys; see m_AddBoxButton_Click.
		/// </summary>
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_Mailboxes;
		/// <summary>
		/// Mailboxes to delete on save, keyed by their combination key. A box is added here when it
		/// is deleted, or when an edit changes its account, user ID or site. It is removed again
		/// when a box with the same key is added or edited back.
		/// </summary>
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_DeletedMailboxes;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_Groups;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_SendClasses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_RecvClasses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_Sites;		
		/// <summary>
		/// Partner counts for the local mailbox selected on the trading partner tab, shown by
		/// UpdatePartnerStatusBar. SetItem adjusts the enabled count on each real change, so the
		/// bar needs no full recount.
		/// </summary>
		private int m_TotalCurrentPartners;
		private int m_EnabledCurrentPartners;
		private System.Windows.Forms.MenuItem m_MailboxExportMenuItem;

		private System.ComponentModel.Container components = null;
		
		#region [ frmConfig ]
		/// <summary>
		/// Opens on the first tab. InitializeComponent must run before InitConfigItems, because
		/// loading fills the list views it creates.
		/// </summary>
		public frmConfig()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitConfigItems();
		}

		/// <summary>
		/// Opens on the tab whose index is initialTab, compared against the ConfigType values.
		/// </summary>
		public frmConfig(int initialTab)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitConfigItems();
			// initial tab is 3, trading partner
			if (initialTab == ConfigType.TradingPartner) 
			{
				// The tab-change handler is suppressed below, so the trading partner lists are
				// built here directly; otherwise the tab would open empty.
				InitConfigTPMailboxes();
			}
			// Suppression keeps the handler from rebuilding the trading partner lists a second
			// time and from calling SetFocusToSelectedListView during construction.
			m_SuppressTabIndexChanged = true;
			m_ConfigTabs.SelectedIndex = initialTab;
			m_SuppressTabIndexChanged = false;
		}
		#endregion

		#region [ Dispose ]
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds designer-created components only; the list views and other controls
			// are disposed by base.Dispose through the control tree.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region [ Component Designer generated code ]
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfig));
			this.m_ConfigTabs = new System.Windows.Forms.TabControl();
			this.m_MailboxesTab = new System.Windows.Forms.TabPage();
			this.m_MailboxBoxGroupBox = new System.Windows.Forms.GroupBox();
			this.m_DeleteBoxButton = new System.Windows.Forms.Button();
			this.m_EditBoxButton = new System.Windows.Forms.Button();
			this.m_AddBoxButton = new System.Windows.Forms.Button();
			this.m_BoxListView = new System.Windows.Forms.ListView();
			this.m_AccounColumn = new System.Windows.Forms.ColumnHeader();
			this.m_UserIDColumn = new System.Windows.Forms.ColumnHeader();
			this.m_ConnectionColumn = new System.Windows.Forms.ColumnHeader();
			this.m_OnlineColumn = new System.Windows.Forms.ColumnHeader();
			this.m_LocationColumn = new System.Windows.Forms.ColumnHeader();
			this.m_MailboxConfigContextMenu = new System.Windows.Forms.ContextMenu();
			this.m_MailboxOnlineMenuItem = new System.Windows.Forms.MenuItem();
			this.m_MailboxExportMenuItem = new System.Windows.Forms.MenuItem();
			this.m_SendClassesTab = new System.Windows.Forms.TabPage();
			this.m_SendClassGroupBox = new System.Windows.Forms.GroupBox();
			this.m_EditSendClassButton = new System.Windows.Forms.Button();
			this.m_SendClassListView = new System.Windows.Forms.ListView();
			this.m_SendClassCodeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassFilePathColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassBatchModeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassGroupColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassArchiveDaysColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassSendFromColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassCompressionColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassBinaryColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassCRLFColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendClassDeleteColumn = new System.Windows.Forms.ColumnHeader();
			this.m_DefaultColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassesTab = new System.Windows.Forms.TabPage();
			this.m_RecvClassGroupBox = new System.Windows.Forms.GroupBox();
			this.m_ReceiveClassListView = new System.Windows.Forms.ListView();
			this.m_RecvClassCodeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassFilePathColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassBatchModeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassGroupColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassFileNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassSaveBehaviorColumn = new System.Windows.Forms.ColumnHeader();
			this.m_RecvClassIEDefault = new System.Windows.Forms.ColumnHeader();
			this.m_EditRecvClassButton = new System.Windows.Forms.Button();
			this.m_TradingPartnersTab = new System.Windows.Forms.TabPage();
			this.m_TradingPartnerGroupBox = new System.Windows.Forms.GroupBox();
			this.m_TradingPartnerStatusBar = new System.Windows.Forms.StatusBar();
			this.m_TotalPartnersStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			this.m_EnabledPartnersStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			this.m_TPGroupBox = new System.Windows.Forms.GroupBox();
			this.m_TradingPartnerListView = new System.Windows.Forms.ListView();
			this.m_TPAccountColumn = new System.Windows.Forms.ColumnHeader();
			this.m_TPUserIDColumn = new System.Windows.Forms.ColumnHeader();
			this.m_TPEnabledColumn = new System.Windows.Forms.ColumnHeader();
			this.m_TPSplitter = new System.Windows.Forms.Splitter();
			this.m_TPLocalMailboxListBox = new System.Windows.Forms.ListBox();
			this.m_TPEnableButton = new System.Windows.Forms.Button();
			this.m_TPDisableButton = new System.Windows.Forms.Button();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_ConfigTabs.SuspendLayout();
			this.m_MailboxesTab.SuspendLayout();
			this.m_MailboxBoxGroupBox.SuspendLayout();
			this.m_SendClassesTab.SuspendLayout();
			this.m_SendClassGroupBox.SuspendLayout();
			this.m_RecvClassesTab.SuspendLayout();
			this.m_RecvClassGroupBox.SuspendLayout();
			this.m_TradingPartnersTab.SuspendLayout();
			this.m_TradingPartnerGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_TotalPartnersStatusBarPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_EnabledPartnersStatusBarPanel)).BeginInit();
			this.m_TPGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ConfigTabs
			// 
			this.m_ConfigTabs.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_ConfigTabs.Controls.Add(this.m_MailboxesTab);
			this.m_ConfigTabs.Controls.Add(this.m_SendClassesTab);
			this.m_ConfigTabs.Controls.Add(this.m_RecvClassesTab);
			this.m_ConfigTabs.Controls.Add(this.m_TradingPartnersTab);
			this.m_ConfigTabs.Location = new System.Drawing.Point(8, 8);
			this.m_ConfigTabs.Name = "m_ConfigTabs";
			this.m_ConfigTabs.SelectedIndex = 0;
			this.m_ConfigTabs.Size = new System.Drawing.Size(682, 406);
			this.m_ConfigTabs.TabIndex = 0;
			this.m_ConfigTabs.TabStop = false;
			this.m_ConfigTabs.SelectedIndexChanged += new System.EventHandler(this.m_ConfigTabs_SelectedIndexChanged);
			// 
			// m_MailboxesTab
			// 
			this.m_MailboxesTab.Controls.Add(this.m_MailboxBoxGroupBox);
			this.m_MailboxesTab.Location = new System.Drawing.Point(4, 25);
			this.m_MailboxesTab.Name = "m_MailboxesTab";
			this.m_MailboxesTab.Size = new System.Drawing.Size(674, 377);
			this.m_MailboxesTab.TabIndex = 1;
			this.m_MailboxesTab.Text = "Mailboxes";
			// 
			// m_MailboxBoxGroupBox
			// 
			this.m_MailboxBoxGroupBox.Controls.Add(this.m_DeleteBoxButton);
			this.m_MailboxBoxGroupBox.Controls.Add(this.m_EditBoxButton);
			this.m_MailboxBoxGroupBox.Controls.Add(this.m_AddBoxButton);
			this.m_MailboxBoxGroupBox.Controls.Add(this.m_BoxListView);
			this.m_MailboxBoxGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_MailboxBoxGroupBox.Location = new System.Drawing.Point(0, 0);
			this.m_MailboxBoxGroupBox.Name = "m_MailboxBoxGroupBox";
			this.m_MailboxBoxGroupBox.Size = new System.Drawing.Size(674, 377);
			this.m_MailboxBoxGroupBox.TabIndex = 11;
			this.m_MailboxBoxGroupBox.TabStop = false;
			// 
			// m_DeleteBoxButton
			// 
			this.m_DeleteBoxButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_DeleteBoxButton.Location = new System.Drawing.Point(560, 106);
			this.m_DeleteBoxButton.Name = "m_DeleteBoxButton";
			this.m_DeleteBoxButton.Size = new System.Drawing.Size(107, 28);
			this.m_DeleteBoxButton.TabIndex = 3;
			this.m_DeleteBoxButton.Text = "&Delete";
			this.m_DeleteBoxButton.Click += new System.EventHandler(this.m_DeleteBoxButton_Click);
			// 
			// m_EditBoxButton
			// 
			this.m_EditBoxButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_EditBoxButton.Location = new System.Drawing.Point(560, 67);
			this.m_EditBoxButton.Name = "m_EditBoxButton";
			this.m_EditBoxButton.Size = new System.Drawing.Size(107, 28);
			this.m_EditBoxButton.TabIndex = 2;
			this.m_EditBoxButton.Text = "&Edit...";
			this.m_EditBoxButton.Click += new System.EventHandler(this.m_EditBoxButton_Click);
			// 
			// m_AddBoxButton
			// 
			this.m_AddBoxButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_AddBoxButton.Location = new System.Drawing.Point(560, 28);
			this.m_AddBoxButton.Name = "m_AddBoxButton";
			this.m_AddBoxButton.Size = new System.Drawing.Size(107, 27);
			this.m_AddBoxButton.TabIndex = 1;
			this.m_AddBoxButton.Text = "&Add...";
			this.m_AddBoxButton.Click += new System.EventHandler(this.m_AddBoxButton_Click);
			// 
			// m_BoxListView
			// 
			this.m_BoxListView.AllowColumnReorder = true;
			this.m_BoxListView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_BoxListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.m_AccounColumn,
																						 this.m_UserIDColumn,
																						 this.m_ConnectionColumn,
																						 this.m_OnlineColumn,
																						 this.m_LocationColumn});
			this.m_BoxListView.ContextMenu = this.m_MailboxConfigContextMenu;
			this.m_BoxListView.FullRowSelect = true;
			this.m_BoxListView.GridLines = true;
			this.m_BoxListView.Location = new System.Drawing.Point(16, 32);
			this.m_BoxListView.MultiSelect = false;
			this.m_BoxListView.Name = "m_BoxListView";
			this.m_BoxListView.Size = new System.Drawing.Size(525, 318);
			this.m_BoxListView.TabIndex = 0;
			this.m_BoxListView.UseCompatibleStateImageBehavior = false;
			this.m_BoxListView.View = System.Windows.Forms.View.Details;
			this.m_BoxListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_BoxListView_ColumnClick);
			this.m_BoxListView.SelectedIndexChanged += new System.EventHandler(this.m_BoxListView_SelectedIndexChanged);
			this.m_BoxListView.DoubleClick += new System.EventHandler(this.m_BoxListView_DoubleClick);
			// 
			// m_AccounColumn
			// 
			this.m_AccounColumn.Text = "Account";
			this.m_AccounColumn.Width = 100;
			// 
			// m_UserIDColumn
			// 
			this.m_UserIDColumn.Text = "User ID";
			this.m_UserIDColumn.Width = 100;
			// 
			// m_ConnectionColumn
			// 
			this.m_ConnectionColumn.Text = "Connection";
			this.m_ConnectionColumn.Width = 100;
			// 
			// m_OnlineColumn
			// 
			this.m_OnlineColumn.Text = "Online";
			this.m_OnlineColumn.Width = 100;
			// 
			// m_LocationColumn
			// 
			this.m_LocationColumn.Text = "Location";
			this.m_LocationColumn.Width = 126;
			// 
			// m_MailboxConfigContextMenu
			// 
			this.m_MailboxConfigContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																										this.m_MailboxOnlineMenuItem,
																										this.m_MailboxExportMenuItem});
			this.m_MailboxConfigContextMenu.Popup += new System.EventHandler(this.m_MailboxConfigContextMenu_Popup);
			// 
			// m_MailboxOnlineMenuItem
			// 
			this.m_MailboxOnlineMenuItem.Index = 0;
			this.m_MailboxOnlineMenuItem.Text = "Online";
			this.m_MailboxOnlineMenuItem.Click += new System.EventHandler(this.m_MailboxOnlineMenuItem_Click);
			// 
			// m_MailboxExportMenuItem
			// 
			this.m_MailboxExportMenuItem.Index = 1;
			this.m_MailboxExportMenuItem.Text = "Export";
			this.m_MailboxExportMenuItem.Click += new System.EventHandler(this.m_MailboxExportMenuItem_Click);
			// 
			// m_SendClassesTab
			// 
			this.m_SendClassesTab.Controls.Add(this.m_SendClassGroupBox);
			this.m_SendClassesTab.Location = new System.Drawing.Point(4, 25);
			this.m_SendClassesTab.Name = "m_SendClassesTab";
			this.m_SendClassesTab.Size = new System.Drawing.Size(682, 391);
			this.m_SendClassesTab.TabIndex = 2;
			this.m_SendClassesTab.Text = "Send Classes";
			// 
			// m_SendClassGroupBox
			// 
			this.m_SendClassGroupBox.Controls.Add(this.m_EditSendClassButton);
			this.m_SendClassGroupBox.Controls.Add(this.m_SendClassListView);
			this.m_SendClassGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_SendClassGroupBox.Location = new System.Drawing.Point(0, 0);
			this.m_SendClassGroupBox.Name = "m_SendClassGroupBox";
			this.m_SendClassGroupBox.Size = new System.Drawing.Size(682, 391);
			this.m_SendClassGroupBox.TabIndex = 12;
			this.m_SendClassGroupBox.TabStop = false;
			// 
			// m_EditSendClassButton
			// 
			this.m_EditSendClassButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_EditSendClassButton.Location = new System.Drawing.Point(567, 37);
			this.m_EditSendClassButton.Name = "m_EditSendClassButton";
			this.m_EditSendClassButton.Size = new System.Drawing.Size(105, 28);
			this.m_EditSendClassButton.TabIndex = 1;
			this.m_EditSendClassButton.Text = "&Edit...";
			this.m_EditSendClassButton.Click += new System.EventHandler(this.m_EditSendClassButton_Click);
			// 
			// m_SendClassListView
			// 
			this.m_SendClassListView.AllowColumnReorder = true;
			this.m_SendClassListView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_SendClassListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								   this.m_SendClassCodeColumn,
																								   this.m_SendClassNameColumn,
																								   this.m_SendClassFilePathColumn,
																								   this.m_SendClassBatchModeColumn,
																								   this.m_SendClassGroupColumn,
																								   this.m_SendClassArchiveDaysColumn,
																								   this.m_SendClassSendFromColumn,
																								   this.m_SendClassCompressionColumn,
																								   this.m_SendClassBinaryColumn,
																								   this.m_SendClassCRLFColumn,
																								   this.m_SendClassDeleteColumn,
																								   this.m_DefaultColumn});
			this.m_SendClassListView.FullRowSelect = true;
			this.m_SendClassListView.GridLines = true;
			this.m_SendClassListView.Location = new System.Drawing.Point(16, 33);
			this.m_SendClassListView.MultiSelect = false;
			this.m_SendClassListView.Name = "m_SendClassListView";
			this.m_SendClassListView.Size = new System.Drawing.Size(538, 337);
			this.m_SendClassListView.TabIndex = 0;
			this.m_SendClassListView.UseCompatibleStateImageBehavior = false;
			this.m_SendClassListView.View = System.Windows.Forms.View.Details;
			this.m_SendClassListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_SendClassListView_ColumnClick);
			this.m_SendClassListView.SelectedIndexChanged += new System.EventHandler(this.m_SendClassListView_SelectedIndexChanged);
			this.m_SendClassListView.DoubleClick += new System.EventHandler(this.m_SendClassListView_DoubleClick);
			// 
			// m_SendClassCodeColumn
			// 
			this.m_SendClassCodeColumn.Text = "Code";
			this.m_SendClassCodeColumn.Width = 100;
			// 
			// m_SendClassNameColumn
			// 
			this.m_SendClassNameColumn.Text = "Name";
			this.m_SendClassNameColumn.Width = 100;
			// 
			// m_SendClassFilePathColumn
			// 
			this.m_SendClassFilePathColumn.Text = "File Path";
			this.m_SendClassFilePathColumn.Width = 100;
			// 
			// m_SendClassBatchModeColumn
			// 
			this.m_SendClassBatchModeColumn.Text = "Batch Mode";
			this.m_SendClassBatchModeColumn.Width = 100;
			// 
			// m_SendClassGroupColumn
			// 
			this.m_SendClassGroupColumn.Text = "Group";
			this.m_SendClassGroupColumn.Width = 100;
			// 
			// m_SendClassArchiveDaysColumn
			// 
			this.m_SendClassArchiveDaysColumn.Text = "Archive Days";
			this.m_SendClassArchiveDaysColumn.Width = 100;
			// 
			// m_SendClassSendFromColumn
			// 
			this.m_SendClassSendFromColumn.Text = "Send From";
			this.m_SendClassSendFromColumn.Width = 100;
			// 
			// m_SendClassCompressionColumn
			// 
			this.m_SendClassCompressionColumn.Text = "Compression";
			this.m_SendClassCompressionColumn.Width = 100;
			// 
			// m_SendClassBinaryColumn
			// 
			this.m_SendClassBinaryColumn.Text = "Binary";
			this.m_SendClassBinaryColumn.Width = 100;
			// 
			// m_SendClassCRLFColumn
			// 
			this.m_SendClassCRLFColumn.Text = "CRLF Flag";
			this.m_SendClassCRLFColumn.Width = 100;
			// 
			// m_SendClassDeleteColumn
			// 
			this.m_SendClassDeleteColumn.Text = "Delete After Send";
			this.m_SendClassDeleteColumn.Width = 120;
			// 
			// m_DefaultColumn
			// 
			this.m_DefaultColumn.Text = "Default";
			this.m_DefaultColumn.Width = 100;
			// 
			// m_RecvClassesTab
			// 
			this.m_RecvClassesTab.Controls.Add(this.m_RecvClassGroupBox);
			this.m_RecvClassesTab.Location = new System.Drawing.Point(4, 25);
			this.m_RecvClassesTab.Name = "m_RecvClassesTab";
			this.m_RecvClassesTab.Size = new System.Drawing.Size(682, 391);
			this.m_RecvClassesTab.TabIndex = 5;
			this.m_RecvClassesTab.Text = "Receive Classes";
			// 
			// m_RecvClassGroupBox
			// 
			this.m_RecvClassGroupBox.Controls.Add(this.m_ReceiveClassListView);
			this.m_RecvClassGroupBox.Controls.Add(this.m_EditRecvClassButton);
			this.m_RecvClassGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_RecvClassGroupBox.Location = new System.Drawing.Point(0, 0);
			this.m_RecvClassGroupBox.Name = "m_RecvClassGroupBox";
			this.m_RecvClassGroupBox.Size = new System.Drawing.Size(682, 391);
			this.m_RecvClassGroupBox.TabIndex = 14;
			this.m_RecvClassGroupBox.TabStop = false;
			// 
			// m_ReceiveClassListView
			// 
			this.m_ReceiveClassListView.AllowColumnReorder = true;
			this.m_ReceiveClassListView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_ReceiveClassListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									  this.m_RecvClassCodeColumn,
																									  this.m_RecvClassNameColumn,
																									  this.m_RecvClassFilePathColumn,
																									  this.m_RecvClassBatchModeColumn,
																									  this.m_RecvClassGroupColumn,
																									  this.m_RecvClassFileNameColumn,
																									  this.m_RecvClassSaveBehaviorColumn,
																									  this.m_RecvClassIEDefault});
			this.m_ReceiveClassListView.FullRowSelect = true;
			this.m_ReceiveClassListView.GridLines = true;
			this.m_ReceiveClassListView.Location = new System.Drawing.Point(16, 33);
			this.m_ReceiveClassListView.MultiSelect = false;
			this.m_ReceiveClassListView.Name = "m_ReceiveClassListView";
			this.m_ReceiveClassListView.Size = new System.Drawing.Size(538, 338);
			this.m_ReceiveClassListView.TabIndex = 0;
			this.m_ReceiveClassListView.UseCompatibleStateImageBehavior = false;
			this.m_ReceiveClassListView.View = System.Windows.Forms.View.Details;
			this.m_ReceiveClassListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_ReceiveClassListView_ColumnClick);
			this.m_ReceiveClassListView.SelectedIndexChanged += new System.EventHandler(this.m_ReceiveClassListView_SelectedIndexChanged);
			this.m_ReceiveClassListView.DoubleClick += new System.EventHandler(this.m_ReceiveClassListView_DoubleClick);
			// 
			// m_RecvClassCodeColumn
			// 
			this.m_RecvClassCodeColumn.Text = "Code";
			this.m_RecvClassCodeColumn.Width = 100;
			// 
			// m_RecvClassNameColumn
			// 
			this.m_RecvClassNameColumn.Text = "Name";
			this.m_RecvClassNameColumn.Width = 100;
			// 
			// m_RecvClassFilePathColumn
			// 
			this.m_RecvClassFilePathColumn.Text = "File Path";
			this.m_RecvClassFilePathColumn.Width = 100;
			// 
			// m_RecvClassBatchModeColumn
			// 
			this.m_RecvClassBatchModeColumn.Text = "Batch Mode";
			this.m_RecvClassBatchModeColumn.Width = 100;
			// 
			// m_RecvClassGroupColumn
			// 
			this.m_RecvClassGroupColumn.Text = "Group";
			this.m_RecvClassGroupColumn.Width = 100;
			// 
			// m_RecvClassFileNameColumn
			// 
			this.m_RecvClassFileNameColumn.Text = "File Name";
			this.m_RecvClassFileNameColumn.Width = 100;
			// 
			// m_RecvClassSaveBehaviorColumn
			// 
			this.m_RecvClassSaveBehaviorColumn.Text = "Save Behavior";
			this.m_RecvClassSaveBehaviorColumn.Width = 120;
			// 
			// m_RecvClassIEDefault
			// 
			this.m_RecvClassIEDefault.Text = "IE Default";
			this.m_RecvClassIEDefault.Width = 100;
			// 
			// m_EditRecvClassButton
			// 
			this.m_EditRecvClassButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_EditRecvClassButton.Location = new System.Drawing.Point(568, 35);
			this.m_EditRecvClassButton.Name = "m_EditRecvClassButton";
			this.m_EditRecvClassButton.Size = new System.Drawing.Size(106, 27);
			this.m_EditRecvClassButton.TabIndex = 1;
			this.m_EditRecvClassButton.Text = "&Edit...";
			this.m_EditRecvClassButton.Click += new System.EventHandler(this.m_EditRecvClassButton_Click);
			// 
			// m_TradingPartnersTab
			// 
			this.m_TradingPartnersTab.Controls.Add(this.m_TradingPartnerGroupBox);
			this.m_TradingPartnersTab.Location = new System.Drawing.Point(4, 25);
			this.m_TradingPartnersTab.Name = "m_TradingPartnersTab";
			this.m_TradingPartnersTab.Size = new System.Drawing.Size(682, 391);
			this.m_TradingPartnersTab.TabIndex = 3;
			this.m_TradingPartnersTab.Text = "DORDANOR Trading Partners";
			// 
			// m_TradingPartnerGroupBox
			// 
			this.m_TradingPartnerGroupBox.Controls.Add(this.m_TradingPartnerStatusBar);
			this.m_TradingPartnerGroupBox.Controls.Add(this.m_TPGroupBox);
			this.m_TradingPartnerGroupBox.Controls.Add(this.m_TPEnableButton);
			this.m_TradingPartnerGroupBox.Controls.Add(this.m_TPDisableButton);
			this.m_TradingPartnerGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TradingPartnerGroupBox.Location = new System.Drawing.Point(0, 0);
			this.m_TradingPartnerGroupBox.Name = "m_TradingPartnerGroupBox";
			this.m_TradingPartnerGroupBox.Size = new System.Drawing.Size(682, 391);
			this.m_TradingPartnerGroupBox.TabIndex = 3;
			this.m_TradingPartnerGroupBox.TabStop = false;
			// 
			// m_TradingPartnerStatusBar
			// 
			this.m_TradingPartnerStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TradingPartnerStatusBar.Location = new System.Drawing.Point(3, 366);
			this.m_TradingPartnerStatusBar.Name = "m_TradingPartnerStatusBar";
			this.m_TradingPartnerStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																										  this.m_TotalPartnersStatusBarPanel,
																										  this.m_EnabledPartnersStatusBarPanel});
			this.m_TradingPartnerStatusBar.ShowPanels = true;
			this.m_TradingPartnerStatusBar.Size = new System.Drawing.Size(676, 22);
			this.m_TradingPartnerStatusBar.TabIndex = 20;
			// 
			// m_TotalPartnersStatusBarPanel
			// 
			this.m_TotalPartnersStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_TotalPartnersStatusBarPanel.Name = "m_TotalPartnersStatusBarPanel";
			this.m_TotalPartnersStatusBarPanel.Text = "Total Partners :";
			this.m_TotalPartnersStatusBarPanel.Width = 327;
			// 
			// m_EnabledPartnersStatusBarPanel
			// 
			this.m_EnabledPartnersStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_EnabledPartnersStatusBarPanel.Name = "m_EnabledPartnersStatusBarPanel";
			this.m_EnabledPartnersStatusBarPanel.Text = "Enabled Partners :";
			this.m_EnabledPartnersStatusBarPanel.Width = 327;
			// 
			// m_TPGroupBox
			// 
			this.m_TPGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_TPGroupBox.Controls.Add(this.m_TradingPartnerListView);
			this.m_TPGroupBox.Controls.Add(this.m_TPSplitter);
			this.m_TPGroupBox.Controls.Add(this.m_TPLocalMailboxListBox);
			this.m_TPGroupBox.Location = new System.Drawing.Point(8, 16);
			this.m_TPGroupBox.Name = "m_TPGroupBox";
			this.m_TPGroupBox.Size = new System.Drawing.Size(546, 353);
			this.m_TPGroupBox.TabIndex = 19;
			this.m_TPGroupBox.TabStop = false;
			this.m_TPGroupBox.Text = "DORDANOR Trading Partners";
			// 
			// m_TradingPartnerListView
			// 
			this.m_TradingPartnerListView.AllowColumnReorder = true;
			this.m_TradingPartnerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																										this.m_TPAccountColumn,
																										this.m_TPUserIDColumn,
																										this.m_TPEnabledColumn});
			this.m_TradingPartnerListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TradingPartnerListView.FullRowSelect = true;
			this.m_TradingPartnerListView.GridLines = true;
			this.m_TradingPartnerListView.Location = new System.Drawing.Point(111, 18);
			this.m_TradingPartnerListView.Name = "m_TradingPartnerListView";
			this.m_TradingPartnerListView.Size = new System.Drawing.Size(432, 332);
			this.m_TradingPartnerListView.TabIndex = 1;
			this.m_TradingPartnerListView.UseCompatibleStateImageBehavior = false;
			this.m_TradingPartnerListView.View = System.Windows.Forms.View.Details;
			this.m_TradingPartnerListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_TradingPartnerListView_ColumnClick_1);
			this.m_TradingPartnerListView.SelectedIndexChanged += new System.EventHandler(this.m_TradingPartnerListView_SelectedIndexChanged);
			// 
			// m_TPAccountColumn
			// 
			this.m_TPAccountColumn.Text = "Account";
			this.m_TPAccountColumn.Width = 107;
			// 
			// m_TPUserIDColumn
			// 
			this.m_TPUserIDColumn.Text = "User ID";
			this.m_TPUserIDColumn.Width = 117;
			// 
			// m_TPEnabledColumn
			// 
			this.m_TPEnabledColumn.Text = "Enabled";
			this.m_TPEnabledColumn.Width = 135;
			// 
			// m_TPSplitter
			// 
			this.m_TPSplitter.Location = new System.Drawing.Point(105, 18);
			this.m_TPSplitter.Name = "m_TPSplitter";
			this.m_TPSplitter.Size = new System.Drawing.Size(6, 332);
			this.m_TPSplitter.TabIndex = 22;
			this.m_TPSplitter.TabStop = false;
			// 
			// m_TPLocalMailboxListBox
			// 
			this.m_TPLocalMailboxListBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.m_TPLocalMailboxListBox.HorizontalScrollbar = true;
			this.m_TPLocalMailboxListBox.ItemHeight = 16;
			this.m_TPLocalMailboxListBox.Location = new System.Drawing.Point(3, 18);
			this.m_TPLocalMailboxListBox.Name = "m_TPLocalMailboxListBox";
			this.m_TPLocalMailboxListBox.Size = new System.Drawing.Size(102, 332);
			this.m_TPLocalMailboxListBox.TabIndex = 0;
			this.m_TPLocalMailboxListBox.SelectedIndexChanged += new System.EventHandler(this.m_TPLocalMailboxListBox_SelectedIndexChanged);
			// 
			// m_TPEnableButton
			// 
			this.m_TPEnableButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_TPEnableButton.Location = new System.Drawing.Point(564, 24);
			this.m_TPEnableButton.Name = "m_TPEnableButton";
			this.m_TPEnableButton.Size = new System.Drawing.Size(106, 27);
			this.m_TPEnableButton.TabIndex = 2;
			this.m_TPEnableButton.Text = "&Enable";
			this.m_TPEnableButton.Click += new System.EventHandler(this.m_TPEnableButton_Click);
			// 
			// m_TPDisableButton
			// 
			this.m_TPDisableButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_TPDisableButton.Location = new System.Drawing.Point(562, 61);
			this.m_TPDisableButton.Name = "m_TPDisableButton";
			this.m_TPDisableButton.Size = new System.Drawing.Size(107, 27);
			this.m_TPDisableButton.TabIndex = 3;
			this.m_TPDisableButton.Text = "&Disable";
			this.m_TPDisableButton.Click += new System.EventHandler(this.m_TPDisableButton_Click);
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_OKButton.Location = new System.Drawing.Point(468, 423);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(105, 27);
			this.m_OKButton.TabIndex = 7;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.m_CancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(582, 423);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(106, 27);
			this.m_CancelButton.TabIndex = 8;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// frmConfig
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(702, 463);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_ConfigTabs);
			this.Controls.Add(this.m_OKButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(720, 508);
			this.Name = "frmConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "MELRATRO Transfer Manager Setup";
			this.Activated += new System.EventHandler(this.frmConfig_Activated);
			this.m_ConfigTabs.ResumeLayout(false);
			this.m_MailboxesTab.ResumeLayout(false);
			this.m_MailboxBoxGroupBox.ResumeLayout(false);
			this.m_SendClassesTab.ResumeLayout(false);
			this.m_SendClassGroupBox.ResumeLayout(false);
			this.m_RecvClassesTab.ResumeLayout(false);
			this.m_RecvClassGroupBox.ResumeLayout(false);
			this.m_TradingPartnersTab.ResumeLayout(false);
			this.m_TradingPartnerGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_TotalPartnersStatusBarPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_EnabledPartnersStatusBarPanel)).EndInit();
			this.m_TPGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region [ Persist Config Items ]
		/// <summary>
		/// Runs only from OK. Objects are saved in two steps, and only the second step has its own
		/// error handling.
		/// </summary>
		private void PersistConfigItems()
		{
			// build up list of objects to update
			System.Collections.ArrayList updateArray = new System.Collections.ArrayList();
			// Every site, mailbox, send class and receive class is passed as an update, changed or
			// not. Sites come first, so the list follows the order in which the tables were
			// loaded.
			updateArray.AddRange(m_Sites.Values);			
			updateArray.AddRange(m_Mailboxes.Values);
			updateArray.AddRange(m_SendClasses.Values);
			updateArray.AddRange(m_RecvClasses.Values);

			// build up list of objects to delete
			System.Collections.ArrayList deleteArray = new System.Collections.ArrayList();			
			// Only mailboxes can be deleted on this form, so they make up the whole delete list.
			// The middle argument to AddUpdateDeleteLists is passed as null.
			deleteArray.AddRange(m_DeletedMailboxes.Values);

			// Any exception from this call propagates directly to m_OKButton_Click, and the
			// trading partner update below is not attempted.
			TMConfigManager.AddUpdateDeleteLists(updateArray, null, deleteArray);
			
			try
			{
				// Runs after the first batch has already been applied, so a failure here means a
				// partial save. That is why the exception is published and then rethrown with a
				// message saying that the other items were updated. The rethrow keeps the form
				// open, because m_OKButton_Click skips Close.
				TMConfigManager.UpdateTradingPartnerList(m_ModifiedTradingPartners);
			}
			catch (Exception e)
			{
				TMExceptionManager.Publish(e);
				throw new Exception("Unable to update the modified trading partners. All other " +
					"configuration items were updated. " + e.Message, e);
			}
		}
		#endregion
		#region [ Init Config Items ]
		/// <summary>
		/// Loads every table once per form instance. Exceptions are not caught here; they reach
		/// whoever constructs the form, and the finally block still restores the cursor.
		/// </summary>
		private void InitConfigItems()
		{
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				// Resets the working state so that the tab code has empty collections rather than
				// nulls before the first load.
				m_TotalCurrentPartners = 0;
				m_ECSTPMailboxes = new ArrayList();
				m_DeletedMailboxes = new OrderedHashtable();
				m_TotalTradingPartners = new OrderedHashtable();
				m_ModifiedTradingPartners = new OrderedHashtable();

				string connString = TMDatabaseHelper.GetConfigConnectionString();
				// One connection serves every load below and is closed by the using block even if
				// a load throws.
				using (OleDbConnection connection = new OleDbConnection(connString))
				{
					connection.Open();
					// Trading partners are loaded first but are only displayed later, when a local
					// mailbox is selected on the trading partner tab.
					m_TotalTradingPartners = TMConfigManager.GetFullConfigList(new DORDANORDirectory(), 
						connection);
					// Sites must be loaded before mailboxes, because PutMailboxToForm looks up
					// each box's site in m_Sites to fill the Connection and Location columns.
					InitConfigSites(connection);
					InitConfigMailboxes(connection);
					InitConfigGroups(connection);
					InitConfigSendClasses(connection);
					InitConfigRecvClasses(connection);
				}
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Fills the Mailboxes tab. When no mailboxes are loaded, Edit and Delete start disabled,
		/// because no row can be selected.
		/// </summary>
		private void InitConfigMailboxes(OleDbConnection connection)
		{
			m_Mailboxes = TMConfigManager.GetFullConfigList(new Mailbox(), connection);
			if(m_Mailboxes.Count > 0)
			{			
				PutMailboxesToForm(m_Mailboxes);
			}
			else
			{
				DisableMailboxButtons();
			}
		}

		/// <summary>
		/// Rebuilt every time the trading partner tab is selected, so adds, edits and deletes from
		/// the Mailboxes tab show up. Only boxes on DORDANOR sites that are not on the delete list are
		/// listed.
		/// </summary>
		private void InitConfigTPMailboxes()
		{
			string key = "";
			string siteCode = null;
			TMSite currentSite = null;
			bool DORDANORSite = false;

			try
			{
				m_ECSTPMailboxes.Clear();
				m_TPLocalMailboxListBox.BeginUpdate();
				m_TPLocalMailboxListBox.Items.Clear();
			
				// Walks m_Mailboxes rather than the list view, so any add, edit or delete made on
				// the Mailboxes tab is already reflected.
				foreach(Mailbox currentBox in m_Mailboxes.Values)
				{
					siteCode = currentBox.SiteCode;
					// Every mailbox's SiteCode must exist in m_Sites. A missing site makes the DORDANOR
					// read below throw.
					currentSite = (TMSite)m_Sites[siteCode];
					DORDANORSite = currentSite.DORDANOR;
					if (DORDANORSite)
					{
						key = currentBox.GetConfigCombinationKey();
						// A box marked for deletion can still be in m_Mailboxes, for example the
						// pre-edit key of a box whose account was changed, so the delete list is
						// checked too.
						if (!m_DeletedMailboxes.ContainsKey(key))
						{
							m_ECSTPMailboxes.Add(currentBox);	
						}						
					}				
				}
			
				if(m_ECSTPMailboxes.Count > 0)
				{
					// Selecting index 0 inside this call fires the list box event, which loads the
					// first mailbox's trading partners.
					PutECSTPMailboxesToForm(m_ECSTPMailboxes);
				}
				else
				{
					// With no DORDANOR mailbox no selection event fires, so the counts, list and status
					// bar are reset here.
					m_TotalCurrentPartners = 0;
					m_EnabledCurrentPartners = 0;			
					m_TradingPartnerListView.Items.Clear();				
					DisableTradingPartnerButtons();
					UpdatePartnerStatusBar();
				}
				// The list box, rather than the partner list, gets focus so that the user can move
				// between local mailboxes with the keyboard.
				m_TPLocalMailboxListBox.Focus();
			}
			finally
			{
				m_TPLocalMailboxListBox.EndUpdate();
			}
		}

		private void InitConfigSites(OleDbConnection connection)
		{
			// Sites have no tab of their own; they serve as the lookup for connection type,
			// location, DORDANOR status and network type.
			m_Sites = TMConfigManager.GetFullConfigList(new TMSite(), connection);
		}

		private void InitConfigGroups(OleDbConnection connection)
		{
			// Groups are never shown directly; the table is handed to the send and receive class
			// edit dialogs.
			m_Groups = TMConfigManager.GetFullConfigList(new Group(), connection);
		}
	
		/// <summary>
		/// Same pattern as InitConfigMailboxes: fill the list if there is anything to show,
		/// otherwise disable Edit.
		/// </summary>
		private void InitConfigSendClasses(OleDbConnection connection)
		{
			m_SendClasses = TMConfigManager.GetFullConfigList(new SendClass(), connection);
			if(m_SendClasses.Count > 0)
			{			
				PutSendClassesToForm(m_SendClasses);
			}
			else
			{
				DisableSendClassButtons();
			}
		}

		private void InitConfigRecvClasses(OleDbConnection connection)
		{
			m_RecvClasses = TMConfigManager.GetFullConfigList(new ReceiveClass(), connection);
			if(m_RecvClasses.Count > 0)
			{			
				PutRecvClassesToForm(m_RecvClasses);
			}
			else
			{
				DisableRecvClassButtons();
			}
		}

		
		/// <summary>
		/// Rebuilds the partner list for the local mailbox selected in m_TPLocalMailboxListBox. The
		/// buttons start disabled until a partner row is selected.
		/// </summary>
		private void InitConfigTradingPartners()
		{
			Mailbox currentDORDANORBox = null;

			m_TradingPartnerListView.Items.Clear();				
			DisableTradingPartnerButtons();
			
			// The list box index maps straight into m_ECSTPMailboxes; an index of -1 (no
			// selection) leaves the partner list empty.
			if(m_TPLocalMailboxListBox.Items.Count > 0)
			{
				int currentIndex = m_TPLocalMailboxListBox.SelectedIndex;
				if( currentIndex >= 0)
				{			
					currentDORDANORBox = (Mailbox)m_ECSTPMailboxes[currentIndex];
				}
			}
		
			if(currentDORDANORBox != null)
			{
				OrderedHashtable displayDORDANORTradingPartners = GetTradingPartners(currentDORDANORBox);
				if (displayDORDANORTradingPartners.Count > 0)
				{
					PutTradingPartnersToForm(displayDORDANORTradingPartners);
					// Do initial sort
					ListViewSortHelper.SortByColumn(
						m_TradingPartnerListView, 0, SortOrder.Ascending, ListViewSortDataType.String);
				}
				else
				{
					// The mailbox has no partners, so the counts from the previously shown mailbox
					// are cleared and not carried over.
					m_TotalCurrentPartners = 0;
					m_EnabledCurrentPartners = 0;
					UpdatePartnerStatusBar();
				}
			}		
		}
		#endregion
		#region [ Update / Init / Set Methods ]
		/// <summary>
		/// Panel 0 shows the total and panel 1 the enabled count, for example "Total Partners : 5"
		/// and "Enabled Partners : 3".
		/// </summary>
		private void UpdatePartnerStatusBar()
		{
			m_TradingPartnerStatusBar.Panels[0].Text = "Total Partners : " + m_TotalCurrentPartners.ToString();
			m_TradingPartnerStatusBar.Panels[1].Text = "Enabled Partners : " + m_EnabledCurrentPartners.ToString();
		}

		/// <summary>
		/// Rewrites every row from its object instead of patching one row. A dial change on one
		/// site can change the Connection column of every mailbox on a site of the same network
		/// type.
		/// </summary>
		private void UpdateMailboxListView()
		{
			string key = "";
			foreach (ListViewItem currentMailboxItem in m_BoxListView.Items)
			{		
				key = (string)currentMailboxItem.Tag;
				Mailbox currentBox = (Mailbox)m_Mailboxes[key];
				currentMailboxItem.SubItems[0].Text = currentBox.Account;
				currentMailboxItem.SubItems[1].Text = currentBox.UserID;
				string siteCode = currentBox.SiteCode;
				TMSite currentSite = (TMSite)m_Sites[siteCode];
				// set the method of connection
				string connection = "";
				// Only two connection labels exist: any site with DialRequired shows "Dial", and
				// every other site shows "Direct".
				if (currentSite.DialRequired)
				{
					connection = "Dial";
				}
				else
				{
					connection = "Direct";
				}
				currentMailboxItem.SubItems[2].Text = connection;
				currentMailboxItem.SubItems[3].Text = currentBox.Online.ToString();

				currentMailboxItem.SubItems[4].Text = currentSite.Name;				
			}
		}

		/// <summary>
		/// Refreshes every receive class row in place, keeping its position, with sub-item indexes
		/// 0 to 7 in the same column order that PutRecvClassToForm builds.
		/// </summary>
		private void UpdateRecvClassListView()
		{
			string key = "";
	
			foreach (ListViewItem currentRecvClassItem in m_ReceiveClassListView.Items)
			{		
				key = (string)currentRecvClassItem.Tag;
				ReceiveClass currentRecv = (ReceiveClass)m_RecvClasses[key];
				currentRecvClassItem.SubItems[0].Text = currentRecv.ClassCode;
				currentRecvClassItem.SubItems[1].Text = currentRecv.Name;
				currentRecvClassItem.SubItems[2].Text = currentRecv.LocalPath;
				currentRecvClassItem.SubItems[3].Text = currentRecv.BatchMode;
				// A GroupCode of "0" stands for no group and shows as an empty cell; any other
				// code is shown as is.
				if (currentRecv.GroupCode != "0")
				{
					currentRecvClassItem.SubItems[4].Text = currentRecv.GroupCode;
				}
				else
				{
					currentRecvClassItem.SubItems[4].Text = "";
				}
				currentRecvClassItem.SubItems[5].Text = currentRecv.LocalFileName;
				currentRecvClassItem.SubItems[6].Text = currentRecv.SaveBehavior;
				currentRecvClassItem.SubItems[7].Text = currentRecv.DefaultIEClass.ToString();
			}				
		}

		/// <summary>
		/// Only the trading partner tab needs rebuilding on selection, because the other tabs' list
		/// views are kept current as edits happen.
		/// </summary>
		private void InitSelectedTabControls()
		{
			// if Trading Partner Tab
			if (m_ConfigTabs.SelectedIndex == ConfigType.TradingPartner)
			{
				InitConfigTPMailboxes();
			}
		}

		/// <summary>
		/// Selecting the first row when nothing is selected fires the list's SelectedIndexChanged,
		/// which turns the tab's Edit button on. The trading partner tab is not handled here;
		/// InitConfigTPMailboxes focuses that tab's list box itself.
		/// </summary>
		private void SetFocusToSelectedListView()
		{
			if (m_ConfigTabs.SelectedIndex == ConfigType.Mailbox)
			{
				if (m_BoxListView.Items.Count > 0 && 
					m_BoxListView.SelectedItems.Count == 0)
				{
					m_BoxListView.Items[0].Selected = true;
				}
				m_BoxListView.Focus();
			}
			else if (m_ConfigTabs.SelectedIndex == ConfigType.SendClass)
			{
				if (m_SendClassListView.Items.Count > 0 && 
					m_SendClassListView.SelectedItems.Count == 0)
				{
					m_SendClassListView.Items[0].Selected = true;
				}
				m_SendClassListView.Focus();
			}
			else if (m_ConfigTabs.SelectedIndex == ConfigType.ReceiveClass)
			{
				if (m_ReceiveClassListView.Items.Count > 0 && 
					m_ReceiveClassListView.SelectedItems.Count == 0)
				{
					m_ReceiveClassListView.Items[0].Selected = true;
				}
				m_ReceiveClassListView.Focus();
			}
		}
	
		/// <summary>
		/// Rewrites all twelve cells of every send class row from its object, in the column order
		/// PutSendClassToForm uses.
		/// </summary>
		private void UpdateSendClassListView()
		{
			string key = "";
			foreach (ListViewItem currentSendClassItem in m_SendClassListView.Items)
			{		
				key = (string)currentSendClassItem.Tag;
				SendClass currentSend = (SendClass)m_SendClasses[key];
				currentSendClassItem.SubItems[0].Text = currentSend.ClassCode;
				currentSendClassItem.SubItems[1].Text = currentSend.Name;
				currentSendClassItem.SubItems[2].Text = currentSend.LocalPath;
				currentSendClassItem.SubItems[3].Text = currentSend.BatchMode;
				if (currentSend.GroupCode != "0")
				{
					currentSendClassItem.SubItems[4].Text = currentSend.GroupCode;
				}
				else
				{
					currentSendClassItem.SubItems[4].Text = "";
				}
				// Any value of -1 or below shows as "Infinite"; for example 30 shows "30" and -1
				// shows "Infinite".
				if (currentSend.ArchiveDays > -1)
				{
					currentSendClassItem.SubItems[5].Text = currentSend.ArchiveDays.ToString();
				}
				else
				{
					currentSendClassItem.SubItems[5].Text = "Infinite";
				}					
				currentSendClassItem.SubItems[6].Text = currentSend.SendFrom;		
				currentSendClassItem.SubItems[7].Text = currentSend.Compression.ToString();
				currentSendClassItem.SubItems[8].Text = currentSend.SendBinary.ToString();
				currentSendClassItem.SubItems[9].Text = currentSend.CompressCRLF.ToString();
				currentSendClassItem.SubItems[10].Text = currentSend.DeleteAfterSend.ToString();
				currentSendClassItem.SubItems[11].Text = currentSend.DefaultClass.ToString();
			}
		}

		/// <summary>
		/// Dial settings are shared per network type. The dial flag of this box's site is copied to
		/// every site with the same Private value. For example, if the box sits on a private site
		/// with DialRequired true, every private site becomes dial and public sites are left alone.
		/// </summary>
		public void SyncExistingMailboxes(Mailbox currentBox)
		{
			string siteCode = currentBox.SiteCode;
			TMSite currentSite = (TMSite)m_Sites[siteCode];
			bool privateNetwork = currentSite.Private;
			bool settingValue = currentSite.DialRequired;
			// loop over all sites of the same network type and set their dial value to the current box's site setting.

			foreach (TMSite site in m_Sites.Values)
			{
				if (site.Private == privateNetwork)
				{
					site.DialRequired = settingValue;
				}
			}
		}

		/// <summary>
		/// Call this after the edit dialog has changed editedBox; originalBox must be the copy
		/// taken before the edit.
		/// </summary>
		private void SyncEditedBoxData(Mailbox originalBox, Mailbox editedBox)
		{
			string key = "";

			// The key parts are compared without regard to case, so changing only the letter case
			// of an account does not queue the old key for deletion.
			if (originalBox.Account.ToLower() != editedBox.Account.ToLower() ||
				originalBox.UserID.ToLower() != editedBox.UserID.ToLower() ||
				originalBox.SiteCode.ToLower() != editedBox.SiteCode.ToLower())
			{
				key = originalBox.GetConfigCombinationKey();
				m_DeletedMailboxes.Add(key, originalBox);
			}		
			
			// If the edit turns this box back into a key that was queued for deletion, that delete
			// is cancelled so the saved row is not removed.
			key = editedBox.GetConfigCombinationKey();
			if (m_DeletedMailboxes.ContainsKey(key))
			{
				m_DeletedMailboxes.Remove(key);	
			}
		}
		#endregion
		#region [ Put To / Get From Form Methods ]
		/// <summary>
		/// Each row shows "Account.UserID". The rows are added in the same order as the list, to
		/// keep the index alignment with m_ECSTPMailboxes.
		/// </summary>
		private void PutECSTPMailboxesToForm(System.Collections.ArrayList dordanorMailboxes)
		{
			string displayText = "";
		
			foreach(Mailbox mailboxItem in dordanorMailboxes)
			{
				displayText = mailboxItem.Account + "." + mailboxItem.UserID;
				m_TPLocalMailboxListBox.Items.Add(displayText);
			}
			if (m_TPLocalMailboxListBox.Items.Count > 0)
			{
				// Setting the index fires m_TPLocalMailboxListBox_SelectedIndexChanged, which is
				// what loads the first mailbox's partners.
				m_TPLocalMailboxListBox.SelectedIndex = 0;
			}
		}

		private void PutMailboxesToForm(OrderedHashtable mailBoxes)
		{
			string key = "";

			// Rows appear in the order the boxes were added to the table, not in hash order.
			ArrayList inOrderMailboxes = mailBoxes.GetItemsInAddOrder();
			foreach(Mailbox mailboxItem in inOrderMailboxes)
			{			
				key = mailboxItem.GetConfigCombinationKey();
				PutMailboxToForm(mailboxItem, key);			
			}
		}

		/// <summary>
		/// Appends one row. Its five cells follow the column order Account, User ID, Connection,
		/// Online, Location, which UpdateMailboxListView also assumes by index.
		/// </summary>
		private void PutMailboxToForm(Mailbox currentBox, string key)
		{
			string account = currentBox.Account;
			string userID = currentBox.UserID;
			// UI only needs to show either "Dial" or "Direct" connection
			string connection = "";
			ListViewItem item = null;
			string siteCode = currentBox.SiteCode;
			TMSite currentSite = (TMSite)m_Sites[siteCode];
			if (currentSite.DialRequired)
			{
				connection = "Dial";
			}
			else
			{
				connection = "Direct";
			}
			string location = currentSite.Name;
			string online = currentBox.Online.ToString();        

			item = m_BoxListView.Items.Add(account);
			item.SubItems.Add(userID);
			item.SubItems.Add(connection);        
			item.SubItems.Add(online);            
			item.SubItems.Add(location);
			// The Tag is the only link from a row back to its Mailbox; GetSelectedMailbox and the
			// refresh methods read it as the key into m_Mailboxes.
			item.Tag = key;
		}

		private void PutSendClassesToForm(OrderedHashtable sendClasses)
		{
			string key = "";

			ArrayList sendArray = sendClasses.GetItemsInAddOrder();
			foreach(SendClass sendItem in sendArray)
			{			
				key = sendItem.GetConfigCombinationKey();
				PutSendClassToForm(sendItem, key);			
			}
		}


		/// <summary>
		/// Appends one row with twelve cells, matching the twelve columns. The cell indexes must
		/// stay in step with UpdateSendClassListView.
		/// </summary>
		private void PutSendClassToForm(SendClass currentSend, string key)
		{
			string classCode = currentSend.ClassCode;
			string name = currentSend.Name;
			string filePath = currentSend.LocalPath;
			string groupCode = "";
			string archiveDays = "";
			ListViewItem item = null;
			string batchMode = currentSend.BatchMode;
			// The group cell stays empty when the class has no group object.
			Group group = currentSend.GetGroup();
			if (group != null)
			{
				groupCode = group.GroupCode;	
			}

			// column indicates days to archive files after send.
			// if -1 then it is shown as infinite.
			archiveDays = currentSend.ArchiveDays.ToString();
			// Only exactly -1 becomes "Infinite" here; for example 7 shows "7".
			if (archiveDays == "-1")
			{
				archiveDays = "Infinite";
			}		
			string sendFrom = currentSend.SendFrom;
			string compression = currentSend.Compression.ToString();
			string binary = currentSend.SendBinary.ToString();
			string crlf = currentSend.CompressCRLF.ToString();
			string delete = currentSend.DeleteAfterSend.ToString();
			string defaultSendClass = currentSend.DefaultClass.ToString();

			item = m_SendClassListView.Items.Add(classCode);
			item.SubItems.Add(name);
			item.SubItems.Add(filePath);
			item.SubItems.Add(batchMode);
			item.SubItems.Add(groupCode);			
			item.SubItems.Add(archiveDays);
			item.SubItems.Add(sendFrom);
			item.SubItems.Add(compression);
			item.SubItems.Add(binary);
			item.SubItems.Add(crlf);
			item.SubItems.Add(delete);
			item.SubItems.Add(defaultSendClass);			
			item.Tag = key;
		}

		private void PutRecvClassesToForm(OrderedHashtable recvClasses)
		{
			string key = "";

			ArrayList recvArray = recvClasses.GetItemsInAddOrder();
			foreach(ReceiveClass recvItem in recvArray)
			{			
				key = recvItem.GetConfigCombinationKey();
				PutRecvClassToForm(recvItem, key);			
			}
		}

		/// <summary>
		/// Appends one row with eight cells in the column order of the receive class list view. The
		/// group cell is left empty when the class has no group object.
		/// </summary>
		private void PutRecvClassToForm(ReceiveClass recv, string key)
		{
			string classCode = recv.ClassCode;
			string name = recv.Name;
			string filePath = recv.LocalPath;
			string batchMode = recv.BatchMode;
			string groupCode = "";
			ListViewItem item = null;
			Group group = recv.GetGroup();
			if (group != null)
			{
				groupCode = group.GroupCode;	
			}
			string localFileName = recv.LocalFileName;
			string saveBehavior = recv.SaveBehavior;		
			string defaultIEClass = recv.DefaultIEClass.ToString();

			item = m_ReceiveClassListView.Items.Add(classCode);
			item.SubItems.Add(name);
			item.SubItems.Add(filePath);
			item.SubItems.Add(batchMode);
			item.SubItems.Add(groupCode);
			item.SubItems.Add(localFileName);
			item.SubItems.Add(saveBehavior);	
			item.SubItems.Add(defaultIEClass);
			item.Tag = key;
		}

		/// <summary>
		/// Fills the partner list and counts the partners in one pass. For example, five entries
		/// with three enabled set the totals to 5 and 3.
		/// </summary>
		private void PutTradingPartnersToForm(OrderedHashtable tradingPartners)
		{
			string key = "";
			int totalCurrentPartners = 0;
			int enabledCurrentPartners = 0;
			ArrayList inOrderTPs = tradingPartners.GetItemsInAddOrder();

			// BeginUpdate and EndUpdate suspend redrawing while rows are added. The finally block
			// makes sure the list repaints even if adding a row throws.
			m_TradingPartnerListView.BeginUpdate();
			try
			{
				foreach(DORDANORDirectory dordanorDir in inOrderTPs)
				{
					totalCurrentPartners += 1;
					if (dordanorDir.Enabled)
					{
						enabledCurrentPartners += 1;
					}
					key = dordanorDir.GetConfigCombinationKey();
					PutTradingPartnerToForm(dordanorDir, key);							
				}	
				m_TotalCurrentPartners = totalCurrentPartners;
				m_EnabledCurrentPartners = enabledCurrentPartners;
				UpdatePartnerStatusBar(); 
			}
			finally
			{
				m_TradingPartnerListView.EndUpdate();
			}
		}

		/// <summary>
		/// Returns a new table of the directory entries from m_TotalTradingPartners whose local
		/// mailbox account, user ID and site code equal the box's values exactly, case included. An
		/// empty table means the box has no partners.
		/// </summary>
		private OrderedHashtable GetTradingPartners(Mailbox currentDORDANORBox)
		{
			OrderedHashtable tpForSelectedMailbox = new OrderedHashtable();
			string key = "";

			foreach(DORDANORDirectory dordanorDir in m_TotalTradingPartners.Values)
			{
				if (currentDORDANORBox.Account == dordanorDir.LocalMailboxAccount &&
					currentDORDANORBox.UserID == dordanorDir.LocalMailboxUserID &&
					currentDORDANORBox.SiteCode == dordanorDir.SiteCode)
				{
					key = dordanorDir.GetConfigCombinationKey();
					tpForSelectedMailbox.Add(key, dordanorDir);										
				}
			}
			return tpForSelectedMailbox;
		}

		private void PutTradingPartnerToForm(DORDANORDirectory dir, string key)
		{
			string account = dir.DirectoryAccount;
			string userID = dir.DirectoryUserID;
			string enabled = dir.Enabled.ToString();
			ListViewItem item = null;    

			item = m_TradingPartnerListView.Items.Add(account);
			item.SubItems.Add(userID);
			item.SubItems.Add(enabled);   
			item.Tag = key;
		}
		#endregion
		#region [ Mailbox Button Methods ]
		private void DisableMailboxButtons()
		{
			m_EditBoxButton.Enabled = false;			
			m_DeleteBoxButton.Enabled = false;
		}

		private void EnableMailboxButtons()
		{
			m_EditBoxButton.Enabled = true;			
			m_DeleteBoxButton.Enabled = true;
		}
		#endregion
		#region [ Send / Receive Class Button Methods ]
		private void DisableSendClassButtons()
		{
			m_EditSendClassButton.Enabled = false;			
		}

		private void EnableSendClassButtons()
		{
			m_EditSendClassButton.Enabled = true;			
		}

		private void DisableRecvClassButtons()
		{
			m_EditRecvClassButton.Enabled = false;			
		}

		private void EnableRecvClassButtons()
		{
			m_EditRecvClassButton.Enabled = true;
		}
		#endregion
		#region [ Trading Partners Button Methods ]

		/// <summary>
		/// Both buttons stay off until m_TradingPartnerListView_SelectedIndexChanged decides which
		/// of them applies.
		/// </summary>
		private void DisableTradingPartnerButtons()
		{
			m_TPDisableButton.Enabled = false;	
			m_TPEnableButton.Enabled = false; 
		}
		#endregion
		#region [ Selected Class Methods ]
		/// <summary>
		/// Returns null when no row is selected. The list allows single selection only, so
		/// SelectedItems[0] is the one selected row.
		/// </summary>
		private SendClass GetSelectedSendClass()
		{
			SendClass sendClass = null;
			if (m_SendClassListView.SelectedItems.Count > 0)
			{
				string key = (string)m_SendClassListView.SelectedItems[0].Tag;	
				sendClass = (SendClass)m_SendClasses[key];             
			}
			return sendClass;
		}

		private ReceiveClass GetSelectedRecvClass()
		{
			ReceiveClass recvClass = null;
			if (m_ReceiveClassListView.SelectedItems.Count > 0)
			{
				string key = (string)m_ReceiveClassListView.SelectedItems[0].Tag;
				recvClass = (ReceiveClass)m_RecvClasses[key];             
			}
			return recvClass;
		}

		private Mailbox GetSelectedMailbox()
		{
			Mailbox currentBox = null;
			if (m_BoxListView.SelectedItems.Count > 0)
			{
				string key = (string)m_BoxListView.SelectedItems[0].Tag;
				currentBox = (Mailbox)m_Mailboxes[key];             
			}
			return currentBox;
		}

		/// <summary>
		/// Removes the box from the table and the list right away and queues it under its
		/// combination key for deletion at save. The selection moves up one row; for example,
		/// deleting row 3 selects row 2, and deleting row 0 selects the new row 0.
		/// </summary>
		private void DeleteSelectedMailbox()
		{
			Mailbox currentBox = GetSelectedMailbox();
			if (currentBox != null)
			{
				ListViewItem currentMailboxItem = m_BoxListView.SelectedItems[0];			
				int currentIndex = currentMailboxItem.Index;
				string key = (string)currentMailboxItem.Tag;
				// The table is keyed by the row's Tag, which for added boxes is a GUID and not the
				// combination key queued below.
				m_Mailboxes.Remove(key);				
				currentMailboxItem.Remove();
				if (currentIndex != 0)
				{
					currentIndex -= 1;
				}
				if (m_BoxListView.Items.Count == 0)
				{
					DisableMailboxButtons();
				}
				else
				{
					m_BoxListView.Items[currentIndex].Selected = true;
				}

				key = currentBox.GetConfigCombinationKey();
				m_DeletedMailboxes.Add(key, currentBox);				
				m_BoxListView.Focus();	
			}			
		}

		/// <summary>
		/// Cancels a pending delete for a box with the same combination key, so re-adding a box
		/// deleted earlier in the session does not delete it on save.
		/// </summary>
		private void RemoveBoxFromDeleteList(Mailbox box)
		{
			string key = "";

			key = box.GetConfigCombinationKey();
			Mailbox cBox = (Mailbox)m_DeletedMailboxes[key];
			if (cBox != null)
			{
				m_DeletedMailboxes.Remove(key);	
			}
		}
		#endregion
		#region [ TP Enabled Disabled Methods ]
		/// <summary>
		/// Marks every selected partner enabled. The buttons flip only when a single partner is
		/// selected; with several selected, both stay enabled because the selection may still hold
		/// mixed states.
		/// </summary>
		private void EnableSelectedTradingPartners()
		{
			ListViewItem [] items = GetSelectedTPListViewItems();
			foreach (ListViewItem item in items)
			{
				SetItem(item, true);
			}
			if (items.Length == 1)
			{
				m_TPEnableButton.Enabled = false;
				m_TPDisableButton.Enabled = true;
			}
		}

		private void DisableSelectedTradingPartners()
		{
			ListViewItem [] items = GetSelectedTPListViewItems();
			foreach (ListViewItem item in items)
			{
				SetItem(item, false);
			}		
			if (items.Length == 1)
			{
				m_TPEnableButton.Enabled = true;
				m_TPDisableButton.Enabled = false;
			}
		}

		/// <summary>
		/// Applies one toggle to the row, to m_ModifiedTradingPartners and to the master object in
		/// m_TotalTradingPartners. The directory key is rebuilt from the row text and the selected
		/// local mailbox.
		/// </summary>
		private void SetItem(ListViewItem item, bool enabled)
		{
			// Writes "True" or "False"; the selection handler compares against bool.FalseString,
			// so this text must stay in bool.ToString form.
			item.SubItems[2].Text = enabled.ToString();

			int currentIndex = m_TPLocalMailboxListBox.SelectedIndex;
			Mailbox currentDORDANORBox = (Mailbox)m_ECSTPMailboxes[currentIndex];
			string directoryAccount = item.SubItems[0].Text;			
			string directoryUserID = item.SubItems[1].Text;
			string localMailboxAccount = currentDORDANORBox.Account;			
			string localMailboxUserID = currentDORDANORBox.UserID;
			string siteCode = currentDORDANORBox.SiteCode;

			// Go find the matching object in trading partner list
			DORDANORDirectory currentDirectory = new DORDANORDirectory();
			currentDirectory.DirectoryAccount = directoryAccount;
			currentDirectory.DirectoryUserID = directoryUserID;
			currentDirectory.LocalMailboxAccount = localMailboxAccount;
			currentDirectory.LocalMailboxUserID = localMailboxUserID;
			currentDirectory.SiteCode = siteCode;
			currentDirectory.Enabled = enabled;
			string key = currentDirectory.GetConfigCombinationKey();
			// The new directory object is built from the row text alone, so DotNetClient is copied
			// from the loaded entry to keep that setting when it is saved.
			currentDirectory.DotNetClient = ((DORDANORDirectory)m_TotalTradingPartners[key]).DotNetClient;

			// Toggling the same partner twice reuses one entry instead of adding a duplicate key;
			// only the last state is kept.
			DORDANORDirectory directory = (DORDANORDirectory)m_ModifiedTradingPartners[key];
			if (directory != null)
			{
				directory.Enabled = enabled;
			}
			else
			{
				m_ModifiedTradingPartners.Add(key, currentDirectory);
			}

			// update total trading partners object corresponding with configuration item
			directory = (DORDANORDirectory)m_TotalTradingPartners[key];			
			// only update count if setting has truly changed.
			if (directory.Enabled != enabled)
			{
				directory.Enabled = enabled;
				if (enabled)
				{
					m_EnabledCurrentPartners += 1;
				}
				else
				{
					m_EnabledCurrentPartners -= 1;
				}				
			}			
		}

		/// <summary>
		/// Copies the selection into an array, so the caller loops over a fixed snapshot even if
		/// the selection changes.
		/// </summary>
		private ListViewItem [] GetSelectedTPListViewItems()
		{
			int cnt = m_TradingPartnerListView.SelectedItems.Count;
			ListViewItem [] allItems = new ListViewItem[cnt];
			m_TradingPartnerListView.SelectedItems.CopyTo(allItems, 0);		
			return allItems;
		}
		#endregion
		#region [ Validation Methods ]
		/// <summary>
		/// Keeps at most one default send class. If the edited class is now the default, every
		/// other class is cleared by reference comparison. If it is not the default, nothing
		/// changes, which can leave no default at all.
		/// </summary>
		private void ValidateSingleDefaultSendClass(SendClass currentSendClass)
		{
			if (currentSendClass.DefaultClass)
			{
				foreach (SendClass sendClass in m_SendClasses.Values)
				{
					if (sendClass != currentSendClass)
					{
						sendClass.DefaultClass = false;
					}
				}
			}
		}

		/// <summary>
		/// Same rule for receive classes, applied through the DefaultIEClass flag.
		/// </summary>
		private void ValidateSingleDefaultRecvClass(ReceiveClass currentRecvClass)
		{
			if (currentRecvClass.DefaultIEClass)
			{
				foreach (ReceiveClass recvClass in m_RecvClasses.Values)
				{
					if (recvClass != currentRecvClass)
					{
						recvClass.DefaultIEClass = false;
					}
				}
			}
		}
		#endregion
		#region [ Add / Edit Methods ]
		private void EditSelectedReceiveClass()
		{
			try
			{
				ReceiveClass recvClass = GetSelectedRecvClass();
				if (recvClass != null)
				{
					// The dialog gets the shared group and receive class tables and the selected
					// object. After OK, the list is refreshed from the objects in m_RecvClasses.
					frmRecvClassEdit editMenu = new frmRecvClassEdit(m_Groups, m_RecvClasses, recvClass);
					editMenu.ShowDialog(this);
					if (editMenu.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						// DoEvents lets the form repaint where the dialog was before the wait
						// cursor is shown and the list is rewritten.
						System.Windows.Forms.Application.DoEvents();
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

						// The default rule must run before the refresh, so the cleared flags of
						// other classes appear in their rows.
						ValidateSingleDefaultRecvClass(recvClass);
						UpdateRecvClassListView();
					}
				}
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to perform edit receive class.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				m_ReceiveClassListView.Focus();
			}
		}

		private void EditSelectedSendClass()
		{
			try
			{
				SendClass sendClass = GetSelectedSendClass();
				if (sendClass != null)
				{
					// The send class dialog also receives the mailbox table, alongside the groups
					// and the send classes.
					frmSendClassEdit editMenu = new frmSendClassEdit(m_SendClasses, m_Mailboxes, 
						m_Groups, sendClass);
					editMenu.ShowDialog(this);
					if (editMenu.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

						ValidateSingleDefaultSendClass(sendClass);
						UpdateSendClassListView();
					}
				}
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to perform send class edit.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				m_SendClassListView.Focus();
			}
		}

		private void EditSelectedMailbox()
		{
			try
			{
				Mailbox currentBox = GetSelectedMailbox();
				if (currentBox != null)
				{
					// we need to hold the pre-edit original box in order to cross check with
					// deleted list - in case they changed key components like MELRATRO ID
					// or account name.
					Mailbox origBox = new Mailbox();
					// Only these five fields are copied; they are all that SyncEditedBoxData needs
					// to rebuild the pre-edit key.
					origBox.Account = currentBox.Account;
					origBox.UserID = currentBox.UserID;
					origBox.Password = currentBox.Password;
					origBox.SiteCode = currentBox.SiteCode;
					origBox.Online = currentBox.Online;

					// m_Sites is passed by reference, so the dialog can replace the whole site
					// table as well as change sites inside it.
					frmMailboxEdit editMenu = new frmMailboxEdit(m_Mailboxes, ref m_Sites, currentBox);
					editMenu.ShowDialog(this);
					if (editMenu.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
						// The order matters: dial settings are spread to the other sites before
						// the refresh, so every row's Connection cell is current. The delete list
						// is reconciled last, using the pre-edit copy.
						SyncExistingMailboxes(currentBox);
						UpdateMailboxListView();
						SyncEditedBoxData(origBox, currentBox);
					}				
				}
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to perform edit mailbox.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				m_BoxListView.Focus();
			}
		}
		#endregion
		#region [ Mailbox Config Context Menu Methods ]
		/// <summary>
		/// Runs on each popup, so the menu always reflects the currently selected mailbox. With no
		/// selection every item is hidden, so an empty menu appears.
		/// </summary>
		private void InitMailboxConfigContextMenu()
		{
			try
			{
				Mailbox currentBox = GetSelectedMailbox();

				if (currentBox == null)
				{
					foreach (MenuItem item in m_MailboxConfigContextMenu.MenuItems)
					{
						item.Visible = false;								
					}				
				}
				else
				{
					foreach (MenuItem item in m_MailboxConfigContextMenu.MenuItems)
					{
						// for all menu items we need to make sure they are visible
						item.Visible = true;					
						// Item 0 is the Online item, and its check mark mirrors the box's Online
						// flag.
						if (item.Index == 0)
						{
							if (currentBox.Online == true)
							{
								item.Checked = true;
							}
							else
							{
								item.Checked = false;
							}				
						}
						else if ((item.Index == 1) && (item != m_MailboxExportMenuItem))
						{
							// Site says whether It's public or private mailbox. We don't need to show
							// menu otherwise.
							TMSite currentSite = (TMSite)m_Sites[currentBox.SiteCode];
							if (currentSite != null)
							{
								if (currentSite.Private)
								{
									item.Visible = true;
									if (currentSite.DialRequired)
									{                       
										item.Checked = true;
									}
									else
									{
										item.Checked = false;
									}
								}
								else
								{
									item.Visible = false;
								}
							}
						}
						else if ((item == m_MailboxExportMenuItem) && (TMUserConfigManager.SupportMode == false))
						{
							// export should only work if support mode is on.
							// set false in all other non-support mode cases
							item.Visible = false;
						}
					}
				}
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to initialize the mailbox context menu.");
			}
		}

		/// <summary>
		/// Flips the box's Online flag based on the menu check mark, which the popup set from that
		/// same flag a moment before. The check mark is flipped too, so both stay in step.
		/// </summary>
		private void ToggleMailboxOnlineProperty()
		{
			Mailbox currentBox = GetSelectedMailbox();
			if (currentBox != null)
			{
				if (m_MailboxOnlineMenuItem.Checked)
				{
					currentBox.Online = false;
					m_MailboxOnlineMenuItem.Checked = false;
				}
				else
				{
					currentBox.Online = true;
					m_MailboxOnlineMenuItem.Checked = true;
				}				
			}			
		}

		/// <summary>
		/// Copies the selected box's site dial setting to every site of the same network type.
		/// </summary>
		private void ToggleMailboxDialProperty()
		{
			Mailbox currentBox = GetSelectedMailbox();
			if (currentBox != null)
			{
				SyncExistingMailboxes(currentBox);				
			}			
		}
		#endregion 
		#region [ UI Events ]
		/// <summary>
		/// After OK, the new box is stored under a fresh GUID key and not under its combination
		/// key. It is then taken off the pending-delete list by combination key, and its site's
		/// dial setting is spread to sites of the same type.
		/// </summary>
		private void m_AddBoxButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				frmMailboxEdit addMenu = new frmMailboxEdit(m_Mailboxes, ref m_Sites);
				addMenu.ShowDialog(this);
				if (addMenu.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;					
					Mailbox addedMailbox = addMenu.AddedMailbox;
					string key = Guid.NewGuid().ToString();
					m_Mailboxes.Add(key, addedMailbox);
					RemoveBoxFromDeleteList(addedMailbox);
					SyncExistingMailboxes(addedMailbox);
					// The new row is appended, and then every row is refreshed, because spreading
					// the dial setting may have changed the Connection cell of existing rows.
					PutMailboxToForm(addedMailbox, key);
					UpdateMailboxListView();
					if (m_BoxListView.SelectedItems.Count == 0)
					{
						// Selecting the first row when nothing is selected keeps the Edit and
						// Delete buttons meaningful. The buttons are also enabled explicitly
						// below, in case the list was empty before this add.
						m_BoxListView.Items[0].Selected = true;
					}
					m_EditBoxButton.Enabled = true;			
					m_DeleteBoxButton.Enabled = true;
				}
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to perform the add mailbox.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				m_BoxListView.Focus();	
			}
		}

		private void m_EditBoxButton_Click(object sender, System.EventArgs e)
		{
			EditSelectedMailbox();
		}

		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			// Nothing has been written yet, so closing drops every in-memory change. The button's
			// DialogResult is also set to Cancel.
			this.Close();
		}

		private void m_EditSendClassButton_Click(object sender, System.EventArgs e)
		{
			EditSelectedSendClass();
		}

		private void m_EditRecvClassButton_Click(object sender, System.EventArgs e)
		{
			EditSelectedReceiveClass();
		}

		private void m_DeleteBoxButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				DeleteSelectedMailbox();
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to perform delete mailbox.");
			}
		}
		
		private void m_TPEnableButton_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				EnableSelectedTradingPartners();
				UpdatePartnerStatusBar();
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to enable trading partners.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				m_TradingPartnerListView.Focus();				
			}		
		}

		private void m_TPDisableButton_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			try
			{
				DisableSelectedTradingPartners();
				UpdatePartnerStatusBar();
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to disable trading partners.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				m_TradingPartnerListView.Focus();				
			}		
		}

		/// <summary>
		/// With several rows selected, both buttons are enabled because the rows may be in mixed
		/// states. With one row, only the button that would change its state is enabled, chosen by
		/// the text in the Enabled cell.
		/// </summary>
		private void m_TradingPartnerListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_TradingPartnerListView.SelectedItems.Count > 0)
			{
				if (m_TradingPartnerListView.SelectedItems.Count > 1)
				{
					m_TPEnableButton.Enabled = true;
					m_TPDisableButton.Enabled = true;	
				}
				else
				{
					ListViewItem item = m_TradingPartnerListView.SelectedItems[0];
					if (item.SubItems[2].Text == bool.FalseString)
					{
						m_TPEnableButton.Enabled = true;
						m_TPDisableButton.Enabled = false;
					}
					else
					{
						m_TPEnableButton.Enabled = false;
						m_TPDisableButton.Enabled = true;
					}			
				}
			}
			else
			{
				DisableTradingPartnerButtons();
			}					
		}

		private void m_ConfigTabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{	
				// The flag is set only by the constructor; user tab switches always rebuild and
				// refocus.
				if (!m_SuppressTabIndexChanged)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					// DoEvents lets the new tab paint before the trading partner lists are
					// rebuilt.
					System.Windows.Forms.Application.DoEvents();
					InitSelectedTabControls();
					SetFocusToSelectedListView();
				}
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to display tab selection.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Runs on every activation, including returning from an edit dialog, so a list on the
		/// current tab has focus and a selection whenever it has rows.
		/// </summary>
		private void frmConfig_Activated(object sender, System.EventArgs e)
		{
			SetFocusToSelectedListView();
		}

		private void m_BoxListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_BoxListView.SelectedItems.Count == 0)
			{
				DisableMailboxButtons();
			}
			else
			{
				EnableMailboxButtons();
			}			
		}

		private void m_SendClassListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_SendClassListView.SelectedItems.Count == 0)
			{
				DisableSendClassButtons();
			}
			else
			{
				EnableSendClassButtons();
			}	
		}

		private void m_ReceiveClassListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_ReceiveClassListView.SelectedItems.Count == 0)
			{
				DisableRecvClassButtons();
			}
			else
			{
				EnableRecvClassButtons();
			}	
		}

		/// <summary>
		/// Close runs only if PersistConfigItems returns normally. On any failure the error is
		/// shown and the form stays open with the user's edits intact, so OK can be tried again.
		/// </summary>
		private void m_OKButton_Click(object sender, System.EventArgs e)
		{		
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				PersistConfigItems();	
				this.Close();
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to save configuration items.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Every column click sorts ascending with string comparison, so numeric text sorts by
		/// characters; for example "10" sorts before "9".
		/// </summary>
		private void m_BoxListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortHelper.SortByColumn(m_BoxListView, e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		private void m_SendClassListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortHelper.SortByColumn(m_SendClassListView, e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		private void m_ReceiveClassListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortHelper.SortByColumn(m_ReceiveClassListView, e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		private void m_TradingPartnerListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortHelper.SortByColumn(m_TradingPartnerListView, e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		/// <summary>
		/// Fires whenever the selected local mailbox changes, including when
		/// PutECSTPMailboxesToForm selects index 0, and reloads that mailbox's partners.
		/// </summary>
		private void m_TPLocalMailboxListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				InitConfigTradingPartners();
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to display trading partners.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// This is the handler wired to the trading partner list's ColumnClick in
		/// InitializeComponent.
		/// </summary>
		private void m_TradingPartnerListView_ColumnClick_1(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortHelper.SortByColumn(m_TradingPartnerListView, e.Column, SortOrder.Ascending, ListViewSortDataType.String);
		}

		private void m_BoxListView_DoubleClick(object sender, System.EventArgs e)
		{
			EditSelectedMailbox();
		}

		private void m_SendClassListView_DoubleClick(object sender, System.EventArgs e)
		{
			EditSelectedSendClass();
		}

		private void m_ReceiveClassListView_DoubleClick(object sender, System.EventArgs e)
		{
			EditSelectedReceiveClass();
		}

		/// <summary>
		/// The menu content depends on the current selection, so it is rebuilt just before each
		/// showing.
		/// </summary>
		private void m_MailboxConfigContextMenu_Popup(object sender, System.EventArgs e)
		{				
			InitMailboxConfigContextMenu();
		}

		/// <summary>
		/// After the toggle, all rows are refreshed so the Online column of the selected box shows
		/// the new value.
		/// </summary>
		private void m_MailboxOnlineMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				ToggleMailboxOnlineProperty();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				UpdateMailboxListView();
			}
			catch (Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to toggle the online mailbox property.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}		
		}

		/// <summary>
		/// Writes the selected box's configuration text to a file in the executable's folder, named
		/// Account.UserID-SiteCode.tmc; for example, account ABC, user U1 and site S1 give
		/// ABC.U1-S1.tmc.
		/// </summary>
		private void m_MailboxExportMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				Mailbox currentBox = GetSelectedMailbox();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				string configText = currentBox.GetConfigTMC();

				// get current exec directory
				string currentDir = Path.GetDirectoryName
					(System.Windows.Forms.Application.ExecutablePath);
				string configTmc = currentDir + "\\" + currentBox.Account + "." 
					+ currentBox.UserID + "-" + currentBox.SiteCode +  ".tmc";
				// allows users to export the configuration options of the mailbox to a file
				using (FileStream stream = File.Create(configTmc))
				{
					using (StreamWriter writer = new StreamWriter(stream))
					{
						writer.Write(configText);
					}
				}		
				MessageBox.Show(
					this, 
					"Success exporting the mailbox information to " + configTmc,
					"Successful Configuration Export",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Information);
			}                
			catch(Exception exc)
			{
				TMExceptionManager.Publish(exc);
				TMErrorDialog.DisplayExceptionUI(exc, 
					"Unable to export the mailbox information.");
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}        
		}
		#endregion
	}
}
