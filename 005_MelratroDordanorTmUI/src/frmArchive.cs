/*
 * Shows a read-only table of the send-file archives held in the logging database. The constructor
 * opens a connection and reads every archive through TMSendFileArchiveManager. It closes the
 * connection and then hands the ordered table to PutArchivesToForm, which turns each archive into
 * one row of thirteen cells and writes the count to the status bar. Clicking a column header
 * re-sorts the rows ascending through ListViewSortHelper, and the two date columns are compared as
 * dates rather than as text. Nothing here writes back to the database.
 */
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	#region Description
	/////////////////////////////////////////////////////////////////////
	// "Send Archives" dialog box class: lists every send-file archive
	// kept in the logging database.
	/////////////////////////////////////////////////////////////////////
	#endregion
	public class frmArchive : System.Windows.Forms.Form
	{
		#region Private Constants

		/// <summary>
		/// Index of the Date Sent column, which sorts as dates.
		/// </summary>
		private const int DATE_SENT_COLUMN = 9;

		/// <summary>
		/// Index of the Date Received column, which sorts as dates.
		/// </summary>
		private const int DATE_RECEIVED_COLUMN = 10;

		/// <summary>
		/// ArchiveDays value that keeps an archive for ever.
		/// </summary>
		private const int NO_ARCHIVE_LIMIT = -1;

		#endregion Private Constants

		#region Private Data Members

		private System.Windows.Forms.ListView m_ArchiveListView;
		/// <summary>
		/// The headers are added to the list in declaration order, which fixes the indexes that the
		/// constants rely on: File ID is 0, Date Sent 9, Date Received 10 and Archive Days 12.
		/// </summary>
		private System.Windows.Forms.ColumnHeader m_FileIDColumn;
		private System.Windows.Forms.ColumnHeader m_OriginalNameColumn;
		private System.Windows.Forms.ColumnHeader m_ClassColumn;
		private System.Windows.Forms.ColumnHeader m_OverClassColumn;
		private System.Windows.Forms.ColumnHeader m_SendMailboxColumn;
		private System.Windows.Forms.ColumnHeader m_ReceiveMailboxColumn;
		private System.Windows.Forms.ColumnHeader m_ServerColumn;
		private System.Windows.Forms.ColumnHeader m_SizeColumn;
		private System.Windows.Forms.ColumnHeader m_CompressionColumn;
		private System.Windows.Forms.ColumnHeader m_DateSentColumn;
		private System.Windows.Forms.ColumnHeader m_DateReceivedColumn;
		private System.Windows.Forms.ColumnHeader m_SendsColumn;
		private System.Windows.Forms.ColumnHeader m_ArchiveDaysColumn;
		private System.Windows.Forms.Button m_CloseButton;
		private System.Windows.Forms.StatusBar m_TotalStatusBar;
		private System.Windows.Forms.StatusBarPanel m_TotalStatusBarPanel;
		private System.ComponentModel.Container components = null;

		#endregion Private Data Members

		#region Description
		/////////////////////////////////////////////////////////////////////
		// Class constructor: reads the archives from the logging database.
		// A failure to read them is thrown to the caller, which reports it.
		/////////////////////////////////////////////////////////////////////
		#endregion
		public frmArchive()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			OrderedHashtable archives;
			// The connection stays open only while the archives are read. The using block closes
			// it even when GetSendFileArchives throws, and that exception then leaves the
			// constructor.
			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				connection.Open();
				archives = TMSendFileArchiveManager.GetSendFileArchives(connection);
			}

			PutArchivesToForm(archives);
		}

		#region Description
		/////////////////////////////////////////////////////////////////////
		// Clean up any resources being used.
		/////////////////////////////////////////////////////////////////////
		#endregion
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
		/////////////////////////////////////////////////////////////////////
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		/////////////////////////////////////////////////////////////////////
		private void InitializeComponent()
		{
			this.m_ArchiveListView = new System.Windows.Forms.ListView();
			this.m_FileIDColumn = new System.Windows.Forms.ColumnHeader();
			this.m_OriginalNameColumn = new System.Windows.Forms.ColumnHeader();
			this.m_ClassColumn = new System.Windows.Forms.ColumnHeader();
			this.m_OverClassColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendMailboxColumn = new System.Windows.Forms.ColumnHeader();
			this.m_ReceiveMailboxColumn = new System.Windows.Forms.ColumnHeader();
			this.m_ServerColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SizeColumn = new System.Windows.Forms.ColumnHeader();
			this.m_CompressionColumn = new System.Windows.Forms.ColumnHeader();
			this.m_DateSentColumn = new System.Windows.Forms.ColumnHeader();
			this.m_DateReceivedColumn = new System.Windows.Forms.ColumnHeader();
			this.m_SendsColumn = new System.Windows.Forms.ColumnHeader();
			this.m_ArchiveDaysColumn = new System.Windows.Forms.ColumnHeader();
			this.m_CloseButton = new System.Windows.Forms.Button();
			this.m_TotalStatusBar = new System.Windows.Forms.StatusBar();
			this.m_TotalStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.m_TotalStatusBarPanel)).BeginInit();
			this.SuspendLayout();
			// 
			// m_ArchiveListView
			// 
			this.m_ArchiveListView.AllowColumnReorder = true;
			this.m_ArchiveListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_ArchiveListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.m_FileIDColumn,
																								this.m_OriginalNameColumn,
																								this.m_ClassColumn,
																								this.m_OverClassColumn,
																								this.m_SendMailboxColumn,
																								this.m_ReceiveMailboxColumn,
																								this.m_ServerColumn,
																								this.m_SizeColumn,
																								this.m_CompressionColumn,
																								this.m_DateSentColumn,
																								this.m_DateReceivedColumn,
																								this.m_SendsColumn,
																								this.m_ArchiveDaysColumn});
			this.m_ArchiveListView.FullRowSelect = true;
			this.m_ArchiveListView.GridLines = true;
			this.m_ArchiveListView.HideSelection = false;
			this.m_ArchiveListView.Location = new System.Drawing.Point(10, 10);
			this.m_ArchiveListView.MultiSelect = false;
			this.m_ArchiveListView.Name = "m_ArchiveListView";
			this.m_ArchiveListView.Size = new System.Drawing.Size(760, 340);
			this.m_ArchiveListView.TabIndex = 0;
			this.m_ArchiveListView.UseCompatibleStateImageBehavior = false;
			this.m_ArchiveListView.View = System.Windows.Forms.View.Details;
			this.m_ArchiveListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_ArchiveListView_ColumnClick);
			// 
			// m_FileIDColumn
			// 
			this.m_FileIDColumn.Text = "File ID";
			this.m_FileIDColumn.Width = 110;
			// 
			// m_OriginalNameColumn
			// 
			this.m_OriginalNameColumn.Text = "Original Name";
			this.m_OriginalNameColumn.Width = 110;
			// 
			// m_ClassColumn
			// 
			this.m_ClassColumn.Text = "Class";
			this.m_ClassColumn.Width = 80;
			// 
			// m_OverClassColumn
			// 
			this.m_OverClassColumn.Text = "Over Class";
			this.m_OverClassColumn.Width = 80;
			// 
			// m_SendMailboxColumn
			// 
			this.m_SendMailboxColumn.Text = "Send Mailbox";
			this.m_SendMailboxColumn.Width = 100;
			// 
			// m_ReceiveMailboxColumn
			// 
			this.m_ReceiveMailboxColumn.Text = "Receive Mailbox";
			this.m_ReceiveMailboxColumn.Width = 110;
			// 
			// m_ServerColumn
			// 
			this.m_ServerColumn.Text = "Server";
			this.m_ServerColumn.Width = 70;
			// 
			// m_SizeColumn
			// 
			this.m_SizeColumn.Text = "Size (bytes)";
			this.m_SizeColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_SizeColumn.Width = 85;
			// 
			// m_CompressionColumn
			// 
			this.m_CompressionColumn.Text = "Compression";
			this.m_CompressionColumn.Width = 90;
			// 
			// m_DateSentColumn
			// 
			this.m_DateSentColumn.Text = "Date Sent";
			this.m_DateSentColumn.Width = 140;
			// 
			// m_DateReceivedColumn
			// 
			this.m_DateReceivedColumn.Text = "Date Received";
			this.m_DateReceivedColumn.Width = 140;
			// 
			// m_SendsColumn
			// 
			this.m_SendsColumn.Text = "Sends";
			this.m_SendsColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_SendsColumn.Width = 55;
			// 
			// m_ArchiveDaysColumn
			// 
			this.m_ArchiveDaysColumn.Text = "Archive Days";
			this.m_ArchiveDaysColumn.Width = 90;
			// 
			// m_CloseButton
			// 
			this.m_CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CloseButton.Location = new System.Drawing.Point(664, 358);
			this.m_CloseButton.Name = "m_CloseButton";
			this.m_CloseButton.Size = new System.Drawing.Size(106, 27);
			this.m_CloseButton.TabIndex = 1;
			this.m_CloseButton.Text = "Close";
			// 
			// m_TotalStatusBar
			// 
			this.m_TotalStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TotalStatusBar.Location = new System.Drawing.Point(0, 393);
			this.m_TotalStatusBar.Name = "m_TotalStatusBar";
			this.m_TotalStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																								this.m_TotalStatusBarPanel});
			this.m_TotalStatusBar.ShowPanels = true;
			this.m_TotalStatusBar.Size = new System.Drawing.Size(780, 22);
			this.m_TotalStatusBar.TabIndex = 2;
			// 
			// m_TotalStatusBarPanel
			// 
			this.m_TotalStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_TotalStatusBarPanel.Name = "m_TotalStatusBarPanel";
			this.m_TotalStatusBarPanel.Text = "Total Send Files :";
			this.m_TotalStatusBarPanel.Width = 763;
			// 
			// frmArchive
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CloseButton;
			this.ClientSize = new System.Drawing.Size(780, 415);
			this.Controls.Add(this.m_ArchiveListView);
			this.Controls.Add(this.m_CloseButton);
			this.Controls.Add(this.m_TotalStatusBar);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 250);
			this.Name = "frmArchive";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Send Archives";
			this.Activated += new System.EventHandler(this.frmArchive_Activated);
			((System.ComponentModel.ISupportInitialize)(this.m_TotalStatusBarPanel)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Description
		/////////////////////////////////////////////////////////////////////
		// Fills the list with one row per archive, in the order given, and
		// shows the total in the status bar.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void PutArchivesToForm(OrderedHashtable archives)
		{
			ListViewItem currItem = null;

			// BeginUpdate suppresses repainting during the bulk add; EndUpdate is reached on
			// every path.
			m_ArchiveListView.BeginUpdate();
			try
			{
				// Rows appear in the order the archive manager added the items. The list stays in
				// that order until a header is clicked.
				foreach (SendFileArchive archive in archives.GetItemsInAddOrder())
				{
					string receiveMailbox;
					// EDI sends have no receive mailbox: the literal "EDI" stands in, followed by
					// the EDI alias when there is one.
					if (archive.EDI)
					{
						receiveMailbox = "EDI";
						// A null alias and an empty alias both leave plain EDI. An alias X gives
						// "EDI (X)".
						if ( (archive.EDIAlias != null) && (archive.EDIAlias.Length > 0) )
						{
							receiveMailbox = receiveMailbox + " (" + archive.EDIAlias + ")";
						}
					}
					else
					{
						// A non-EDI receive mailbox shows as Account.UserID, for example
						// ACCT02.USER02, the same form as the send mailbox cell.
						receiveMailbox = archive.ReceiveAccount + "." + archive.ReceiveUserID;
					}

					// The size sent: the compressed size for a compressed file.
					string size;
					if (archive.Compressed)
					{
						size = archive.CompressedFileSize.ToString();
					}
					else
					{
						size = archive.OriginalFileSize.ToString();
					}

					// Only -1 becomes "Infinite". Any other value, including 0, shows as its
					// number.
					string archiveDays = archive.ArchiveDays.ToString();
					if (archive.ArchiveDays == NO_ARCHIVE_LIMIT)
					{
						archiveDays = "Infinite";
					}

					// Items.Add makes the ID the first cell, and each SubItems.Add below fills the
					// next column. Their order must therefore match the column order in
					// InitializeComponent, or cells land under the wrong headers and the date
					// constants point at the wrong cells.
					currItem = m_ArchiveListView.Items.Add(archive.ID);
					// The stored path holds backslashes, which Path.GetFileName does not split on Linux.
					string originalPath = archive.OriginalFilePath ?? string.Empty;
					// LastIndexOfAny returns -1 when the path has no separator, so +1 gives 0 and
					// the whole string is kept. For C:\send\inv.txt it cuts after the last
					// backslash and leaves inv.txt. A null path gives an empty cell.
					currItem.SubItems.Add(originalPath.Substring(originalPath.LastIndexOfAny(new char[] {'\\', '/'}) + 1));
					currItem.SubItems.Add(archive.ClassCode);
					currItem.SubItems.Add(archive.OverClassCode);
					currItem.SubItems.Add(archive.SendAccount + "." + archive.SendUserID);
					currItem.SubItems.Add(receiveMailbox);
					currItem.SubItems.Add(archive.SiteCode);
					currItem.SubItems.Add(size);
					currItem.SubItems.Add(archive.CompressedType.ToString());
					currItem.SubItems.Add(GetDateText(archive.DateTimeSent));
					currItem.SubItems.Add(GetDateText(archive.DateTimeReceived));
					currItem.SubItems.Add(archive.NumberOfSends.ToString());
					currItem.SubItems.Add(archiveDays);
				}
			}
			finally
			{
				m_ArchiveListView.EndUpdate();
			}

			// This is reached only when every row was added. An exception in the loop skips it,
			// after EndUpdate has run.
			m_TotalStatusBarPanel.Text = "Total Send Files : " + archives.Count.ToString();
		}

		#region Description
		/////////////////////////////////////////////////////////////////////
		// The text of a date cell: blank for an unset date (no acknowledgment
		// yet), otherwise the date in the current culture, the form that
		// ListViewSorter parses back.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private static string GetDateText(DateTime date)
		{
			// The date passes through ConvertAccessMinDateToSystemMinDate before the MinValue
			// test. A value that this call maps to DateTime.MinValue therefore also counts as
			// unset and gives an empty cell.
			if (TMDatabaseHelper.ConvertAccessMinDateToSystemMinDate(date) == DateTime.MinValue)
			{
				return string.Empty;
			}
			// The unconverted date is formatted. ToString with no format uses the current
			// culture's short date and long time patterns.
			return date.ToString();
		}

		#region Description
		/////////////////////////////////////////////////////////////////////
		// ColumnClick event of the archive list: sorts ascending by the
		// column, as the other lists do. The date columns sort as dates.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void m_ArchiveListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListViewSortDataType sortType = ListViewSortDataType.String;
			// e.Column is the index in Columns, which does not change when the user drags
			// columns around.
			if ( (e.Column == DATE_SENT_COLUMN) || (e.Column == DATE_RECEIVED_COLUMN) )
			{
				sortType = ListViewSortDataType.DateTime;
			}

			// The order passed is always Ascending, so this handler never asks for a descending
			// sort, not even on a second click of the same header.
			ListViewSortHelper.SortByColumn(m_ArchiveListView, e.Column, SortOrder.Ascending, sortType);
		}

		#region Description
		/////////////////////////////////////////////////////////////////////
		// Activated event of the dialog.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void frmArchive_Activated(object sender, System.EventArgs e)
		{
			// Focus goes to the list on every activation, so arrow keys move through the rows
			// straight away.
			m_ArchiveListView.Focus();
		}
	}
}
