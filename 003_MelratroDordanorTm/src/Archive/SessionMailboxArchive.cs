using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionMailbox] table: a mailbox a session ran. The table has no site code,
	/// so a row is known by its session, Account, UserID and DORDANOR flag: a DORDANOR mailbox and
	/// the IE mailbox of the same name that its registration queues are two rows. Saving the same
	/// mailbox again keeps one row.
	/// </summary>
	public class SessionMailboxArchive : SessionArchive
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateSessionMailboxArchive reads them.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [SessionID], [Account], [UserID], [DORDANOR] FROM [SessionMailbox] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [Account] FROM [SessionMailbox] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [Account] = ? AND [UserID] = ? AND [DORDANOR] = ?";

		/// <summary>
		/// The parameters are added by AddInsertParameters, in column order.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [SessionMailbox] ([SessionID], [Account], [UserID], [DORDANOR]) VALUES (?, ?, ?, ?)";

		/// <summary>
		/// Every column is part of the key, which matches Account and UserID without case; the
		/// update stores the archive's own spelling of them. The parameters are added by
		/// AddUpdateParameters: Account and UserID, then the key.
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [SessionMailbox] SET [Account] = ?, [UserID] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [Account] = ? AND [UserID] = ? AND [DORDANOR] = ?";

		#endregion Private Constants

		#region Private member variables

		/// <summary>
		/// Represents the SessionMailboxArchive.Account property and column.
		/// </summary>
		private string m_Account;

		/// <summary>
		/// Represents the SessionMailboxArchive.UserID property and column.
		/// </summary>
		private string m_UserID;

		/// <summary>
		/// Represents the SessionMailboxArchive.DORDANOR property and column.
		/// </summary>
		private bool m_DORDANOR;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts, not DORDANOR, and an unset (DateTime.MinValue)
		/// session.
		/// </summary>
		public SessionMailboxArchive()
			: base(SELECT_SESSION_ARCHIVES, SELECT_ARCHIVE_KEY, INSERT_ARCHIVE, UPDATE_ARCHIVE)
		{
			m_Account = string.Empty;
			m_UserID = string.Empty;
			m_DORDANOR = false;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The account of the mailbox.
		/// </summary>
		public string Account
		{
			get
			{
				return m_Account;
			}
			set
			{
				m_Account = value;
			}
		}

		/// <summary>
		/// The user ID of the mailbox.
		/// </summary>
		public string UserID
		{
			get
			{
				return m_UserID;
			}
			set
			{
				m_UserID = value;
			}
		}

		/// <summary>
		/// True when the mailbox is on the DORDANOR site, false when it is on the IE site.
		/// </summary>
		public bool DORDANOR
		{
			get
			{
				return m_DORDANOR;
			}
			set
			{
				m_DORDANOR = value;
			}
		}

		#endregion Public Properties

		#region Internal Methods

		/// <summary>
		/// Account.UserID and the side (DORDANOR or IE), since a session queues both sides of a
		/// mirrored mailbox and the table keeps no site.
		/// </summary>
		internal override string ArchiveKey
		{
			get { return m_Account + "." + m_UserID + "." + (m_DORDANOR ? "DORDANOR" : "IE"); }
		}

		internal override void AddInsertValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(SessionID));
			command.Parameters.AddWithValue("@Account", TMSessionArchiveManager.ToDbText(m_Account));
			command.Parameters.AddWithValue("@UserID", TMSessionArchiveManager.ToDbText(m_UserID));
			command.Parameters.AddWithValue("@DORDANOR", m_DORDANOR);
		}

		internal override void AddUpdateValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@Account", TMSessionArchiveManager.ToDbText(m_Account));
			command.Parameters.AddWithValue("@UserID", TMSessionArchiveManager.ToDbText(m_UserID));
		}

		internal override void AddArchiveKeyParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@Account", TMSessionArchiveManager.ToDbText(m_Account));
			command.Parameters.AddWithValue("@UserID", TMSessionArchiveManager.ToDbText(m_UserID));
			command.Parameters.AddWithValue("@DORDANOR", m_DORDANOR);
		}

		internal override ISessionArchive PopulateArchive(OleDbDataReader reader)
		{
			SessionMailboxArchive archive = new SessionMailboxArchive();
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.Account = TMSessionArchiveManager.ReadText(reader["Account"]);
			archive.UserID = TMSessionArchiveManager.ReadText(reader["UserID"]);
			archive.DORDANOR = TMSessionArchiveManager.ReadBool(reader["DORDANOR"]);
			return archive;
		}

		#endregion Internal Methods
	}
}
