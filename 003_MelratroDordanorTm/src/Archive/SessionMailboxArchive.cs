using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionMailbox] table: a mailbox a session ran. The table has no site code,
	/// so a row is known by its session, Account, UserID and DORDANOR flag: a DORDANOR mailbox and
	/// the IE mailbox of the same name that its registration queues are two rows. Saving the same
	/// mailbox again keeps one row.
	/// </summary>
	public class SessionMailboxArchive : ISessionArchive, ISessionArchiveParameters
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
		/// Represents the SessionMailboxArchive.SessionID property and column.
		/// </summary>
		private DateTime m_SessionID;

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
		{
			m_SessionID = DateTime.MinValue;
			m_Account = string.Empty;
			m_UserID = string.Empty;
			m_DORDANOR = false;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The start time of the session that used the mailbox, stored to the whole second.
		/// </summary>
		public DateTime SessionID
		{
			get
			{
				return m_SessionID;
			}
			set
			{
				m_SessionID = value;
			}
		}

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

		#region ISessionArchive Members

		/// <summary>
		/// Gets the statement that adds the row; TMSessionArchiveManager binds its values.
		/// </summary>
		public string GetAddSessionArchiveCommand()
		{
			return INSERT_ARCHIVE;
		}

		/// <summary>
		/// Gets the statement that reads every mailbox of a session. The text is the same for any
		/// start time: its two marks take the bounds of the start time's second, which
		/// GetFullSessionArchiveList binds.
		/// </summary>
		/// <param name="startDateTime">The start time of the session.</param>
		public string GetSessionSearchCommand(DateTime startDateTime)
		{
			return SELECT_SESSION_ARCHIVES;
		}

		/// <summary>
		/// Gets the statement that finds the row of this archive (by session, Account, UserID and
		/// DORDANOR); TMSessionArchiveManager binds its values.
		/// </summary>
		public string GetSessionArchiveSearchCommand()
		{
			return SELECT_ARCHIVE_KEY;
		}

		/// <summary>
		/// Gets the statement that updates the row of this archive; TMSessionArchiveManager binds
		/// its values.
		/// </summary>
		public string GetUpdateSessionArchiveCommand()
		{
			return UPDATE_ARCHIVE;
		}

		/// <summary>
		/// Gets the key of the archive: TMSessionArchiveManager.CreateUniqueSessionArchiveID of
		/// "Account.UserID.DORDANOR" or "Account.UserID.IE" and the SessionID.
		/// </summary>
		public string GetSessionArchiveCombinationKey()
		{
			string mailboxKey = m_Account + "." + m_UserID + "." + (m_DORDANOR ? "DORDANOR" : "IE");
			return TMSessionArchiveManager.CreateUniqueSessionArchiveID(mailboxKey, m_SessionID);
		}

		/// <summary>
		/// Reads every mailbox of a session.
		/// </summary>
		/// <param name="startDateTime">The start time of the session, matched to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The mailboxes (SessionMailboxArchive) keyed by
		/// GetSessionArchiveCombinationKey, in the order they were stored.</returns>
		public OrderedHashtable GetFullSessionArchiveList(DateTime startDateTime, OleDbConnection connection)
		{
			return TMSessionArchiveManager.ReadSessionArchives(GetSessionSearchCommand(startDateTime), startDateTime,
				connection, PopulateSessionMailboxArchive);
		}

		#endregion ISessionArchive Members

		#region ISessionArchiveParameters Members

		void ISessionArchiveParameters.AddInsertParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(m_SessionID));
			command.Parameters.AddWithValue("@Account", TMSessionArchiveManager.ToDbText(m_Account));
			command.Parameters.AddWithValue("@UserID", TMSessionArchiveManager.ToDbText(m_UserID));
			command.Parameters.AddWithValue("@DORDANOR", m_DORDANOR);
		}

		void ISessionArchiveParameters.AddUpdateParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@Account", TMSessionArchiveManager.ToDbText(m_Account));
			command.Parameters.AddWithValue("@UserID", TMSessionArchiveManager.ToDbText(m_UserID));
			AddKeyParameters(command);
		}

		void ISessionArchiveParameters.AddSearchParameters(OleDbCommand command)
		{
			AddKeyParameters(command);
		}

		#endregion ISessionArchiveParameters Members

		#region Private Methods

		/// <summary>
		/// Adds the parameters of the key: the session's bounds, then Account, UserID and
		/// DORDANOR.
		/// </summary>
		private void AddKeyParameters(OleDbCommand command)
		{
			TMSessionArchiveManager.AddSessionBoundParameters(command, m_SessionID);
			command.Parameters.AddWithValue("@Account", TMSessionArchiveManager.ToDbText(m_Account));
			command.Parameters.AddWithValue("@UserID", TMSessionArchiveManager.ToDbText(m_UserID));
			command.Parameters.AddWithValue("@DORDANOR", m_DORDANOR);
		}

		/// <summary>
		/// Creates a SessionMailboxArchive from a row of SELECT_SESSION_ARCHIVES.
		/// </summary>
		private static SessionMailboxArchive PopulateSessionMailboxArchive(OleDbDataReader reader)
		{
			SessionMailboxArchive archive = new SessionMailboxArchive();
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.Account = TMSessionArchiveManager.ReadText(reader["Account"]);
			archive.UserID = TMSessionArchiveManager.ReadText(reader["UserID"]);
			archive.DORDANOR = TMSessionArchiveManager.ReadBool(reader["DORDANOR"]);
			return archive;
		}

		#endregion Private Methods
	}
}
