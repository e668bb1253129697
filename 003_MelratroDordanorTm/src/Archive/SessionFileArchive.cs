using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// The common part of SessionSendArchive, SessionReceiveArchive and SessionAckArchive: a row
	/// of a file that a session sent, received or acknowledged, known by its session and file ID.
	/// The session saves it through TMSessionArchiveManager.AddArchiveToSession when it is listed
	/// or queued and again after it is processed. Each class gives the statements of its table
	/// and binds the values of its own columns; this class binds the key and runs the list.
	/// </summary>
	public abstract class SessionFileArchive : ISessionArchive, ISessionArchiveParameters
	{
		#region Private member variables

		/// <summary>
		/// The statement that reads every row of a session (the class's SELECT_SESSION_ARCHIVES).
		/// </summary>
		private readonly string m_SelectSessionArchives;

		/// <summary>
		/// The statement that finds the row of an archive (the class's SELECT_ARCHIVE_KEY).
		/// </summary>
		private readonly string m_SelectArchiveKey;

		/// <summary>
		/// The statement that adds a row (the class's INSERT_ARCHIVE).
		/// </summary>
		private readonly string m_InsertArchive;

		/// <summary>
		/// The statement that updates the row of an archive (the class's UPDATE_ARCHIVE).
		/// </summary>
		private readonly string m_UpdateArchive;

		/// <summary>
		/// Represents the ID property and column.
		/// </summary>
		private string m_ID;

		/// <summary>
		/// Represents the SessionID property and column.
		/// </summary>
		private DateTime m_SessionID;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive of a table: a blank ID and an unset (DateTime.MinValue)
		/// session.
		/// </summary>
		/// <param name="selectSessionArchives">Selects every column of the rows of a session,
		/// whose bounds are its two marks.</param>
		/// <param name="selectArchiveKey">Selects the row of a session and ID: the session's
		/// bounds, then the ID.</param>
		/// <param name="insertArchive">Adds a row: ID, SessionID, then the values of
		/// AddValueParameters and AddInsertOnlyParameters.</param>
		/// <param name="updateArchive">Updates a row: the values of AddValueParameters, then
		/// the key as selectArchiveKey has it.</param>
		internal SessionFileArchive(string selectSessionArchives, string selectArchiveKey, string insertArchive, string updateArchive)
		{
			m_SelectSessionArchives = selectSessionArchives;
			m_SelectArchiveKey = selectArchiveKey;
			m_InsertArchive = insertArchive;
			m_UpdateArchive = updateArchive;
			m_ID = string.Empty;
			m_SessionID = DateTime.MinValue;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The file ID of the send, of the received file or of the acknowledged send, with
		/// SessionID the record key.
		/// </summary>
		public string ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}

		/// <summary>
		/// The start time of the session that queued or listed the file, stored to the whole
		/// second.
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

		#endregion Public Properties

		#region ISessionArchive Members

		/// <summary>
		/// Gets the statement that adds the row; TMSessionArchiveManager binds its values.
		/// </summary>
		public string GetAddSessionArchiveCommand()
		{
			return m_InsertArchive;
		}

		/// <summary>
		/// Gets the statement that reads every row of a session. The text is the same for any
		/// start time: its two marks take the bounds of the start time's second, which
		/// GetFullSessionArchiveList binds.
		/// </summary>
		/// <param name="startDateTime">The start time of the session.</param>
		public string GetSessionSearchCommand(DateTime startDateTime)
		{
			return m_SelectSessionArchives;
		}

		/// <summary>
		/// Gets the statement that finds the row of this archive (by session and ID);
		/// TMSessionArchiveManager binds its values.
		/// </summary>
		public string GetSessionArchiveSearchCommand()
		{
			return m_SelectArchiveKey;
		}

		/// <summary>
		/// Gets the statement that updates the row of this archive; TMSessionArchiveManager binds
		/// its values.
		/// </summary>
		public string GetUpdateSessionArchiveCommand()
		{
			return m_UpdateArchive;
		}

		/// <summary>
		/// Gets the key of the archive:
		/// TMSessionArchiveManager.CreateUniqueSessionArchiveID(ID, SessionID).
		/// </summary>
		public string GetSessionArchiveCombinationKey()
		{
			return TMSessionArchiveManager.CreateUniqueSessionArchiveID(m_ID, m_SessionID);
		}

		/// <summary>
		/// Reads every row of a session from the table of this archive.
		/// </summary>
		/// <param name="startDateTime">The start time of the session, matched to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The archives, of the same class as this one, keyed by
		/// GetSessionArchiveCombinationKey, in the order they were stored.</returns>
		public OrderedHashtable GetFullSessionArchiveList(DateTime startDateTime, OleDbConnection connection)
		{
			return TMSessionArchiveManager.ReadSessionArchives(GetSessionSearchCommand(startDateTime), startDateTime,
				connection, PopulateArchive);
		}

		#endregion ISessionArchive Members

		#region ISessionArchiveParameters Members

		void ISessionArchiveParameters.AddInsertParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(m_ID));
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(m_SessionID));
			AddValueParameters(command);
			AddInsertOnlyParameters(command);
		}

		void ISessionArchiveParameters.AddUpdateParameters(OleDbCommand command)
		{
			AddValueParameters(command);
			AddKeyParameters(command);
		}

		void ISessionArchiveParameters.AddSearchParameters(OleDbCommand command)
		{
			AddKeyParameters(command);
		}

		#endregion ISessionArchiveParameters Members

		#region Internal Methods

		/// <summary>
		/// Adds the parameters of the columns after the key, in the order of the SET list of the
		/// update statement and of the column list of the insert statement after its key.
		/// </summary>
		internal abstract void AddValueParameters(OleDbCommand command);

		/// <summary>
		/// Adds the parameters of the columns that only the insert statement has, after those of
		/// AddValueParameters. There are none unless the class adds them.
		/// </summary>
		internal virtual void AddInsertOnlyParameters(OleDbCommand command)
		{
		}

		/// <summary>
		/// Creates an archive of the same class as this one from a row of the statement that
		/// reads every row of a session.
		/// </summary>
		internal abstract SessionFileArchive PopulateArchive(OleDbDataReader reader);

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Adds the parameters of the key: the session's bounds, then the ID.
		/// </summary>
		private void AddKeyParameters(OleDbCommand command)
		{
			TMSessionArchiveManager.AddSessionBoundParameters(command, m_SessionID);
			command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(m_ID));
		}

		#endregion Private Methods
	}
}
