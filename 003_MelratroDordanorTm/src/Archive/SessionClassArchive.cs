using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionSendClass] or [SessionReceiveClass] table: a send or receive class a
	/// session queued. The two tables have the same columns, so SessionSendClassArchive and
	/// SessionReceiveClassArchive share this code and differ only in their table. A row is known
	/// by its session and class code; saving the same class again keeps one row.
	/// </summary>
	public abstract class SessionClassArchive : ISessionArchive, ISessionArchiveParameters
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateSessionClassArchive reads them. {0} is
		/// the table, here and in the other statements.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [SessionID], [ClassCode], [Name] FROM [{0}] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [ClassCode] FROM [{0}] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ClassCode] = ?";

		/// <summary>
		/// The parameters are added by AddInsertParameters, in column order.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [{0}] ([SessionID], [ClassCode], [Name]) VALUES (?, ?, ?)";

		/// <summary>
		/// The parameters are added by AddUpdateParameters: Name, then the key.
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [{0}] SET [Name] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ClassCode] = ?";

		#endregion Private Constants

		#region Private member variables

		/// <summary>
		/// SELECT_SESSION_ARCHIVES for the table of the archive.
		/// </summary>
		private readonly string m_SelectSessionArchives;

		/// <summary>
		/// SELECT_ARCHIVE_KEY for the table of the archive.
		/// </summary>
		private readonly string m_SelectArchiveKey;

		/// <summary>
		/// INSERT_ARCHIVE for the table of the archive.
		/// </summary>
		private readonly string m_InsertArchive;

		/// <summary>
		/// UPDATE_ARCHIVE for the table of the archive.
		/// </summary>
		private readonly string m_UpdateArchive;

		/// <summary>
		/// Represents the SessionID property and column.
		/// </summary>
		private DateTime m_SessionID;

		/// <summary>
		/// Represents the ClassCode property and column.
		/// </summary>
		private string m_ClassCode;

		/// <summary>
		/// Represents the Name property and column.
		/// </summary>
		private string m_Name;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive of a table: blank texts and an unset (DateTime.MinValue)
		/// session.
		/// </summary>
		/// <param name="tableName">The table: SessionSendClass or SessionReceiveClass.</param>
		internal SessionClassArchive(string tableName)
		{
			m_SelectSessionArchives = string.Format(SELECT_SESSION_ARCHIVES, tableName);
			m_SelectArchiveKey = string.Format(SELECT_ARCHIVE_KEY, tableName);
			m_InsertArchive = string.Format(INSERT_ARCHIVE, tableName);
			m_UpdateArchive = string.Format(UPDATE_ARCHIVE, tableName);
			m_SessionID = DateTime.MinValue;
			m_ClassCode = string.Empty;
			m_Name = string.Empty;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The start time of the session that queued the class, stored to the whole second.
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
		/// The code of the send or receive class.
		/// </summary>
		public string ClassCode
		{
			get
			{
				return m_ClassCode;
			}
			set
			{
				m_ClassCode = value;
			}
		}

		/// <summary>
		/// The name of the send or receive class.
		/// </summary>
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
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
		/// Gets the statement that reads every send or receive class of a session. The text is the
		/// same for any start time: its two marks take the bounds of the start time's second,
		/// which GetFullSessionArchiveList binds.
		/// </summary>
		/// <param name="startDateTime">The start time of the session.</param>
		public string GetSessionSearchCommand(DateTime startDateTime)
		{
			return m_SelectSessionArchives;
		}

		/// <summary>
		/// Gets the statement that finds the row of this archive (by session and class code);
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
		/// TMSessionArchiveManager.CreateUniqueSessionArchiveID(ClassCode, SessionID).
		/// </summary>
		public string GetSessionArchiveCombinationKey()
		{
			return TMSessionArchiveManager.CreateUniqueSessionArchiveID(m_ClassCode, m_SessionID);
		}

		/// <summary>
		/// Reads every send or receive class of a session, from the table of this archive.
		/// </summary>
		/// <param name="startDateTime">The start time of the session, matched to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The classes, archives of the same class as this one, keyed by
		/// GetSessionArchiveCombinationKey, in the order they were stored.</returns>
		public OrderedHashtable GetFullSessionArchiveList(DateTime startDateTime, OleDbConnection connection)
		{
			return TMSessionArchiveManager.ReadSessionArchives(GetSessionSearchCommand(startDateTime), startDateTime,
				connection, PopulateSessionClassArchive);
		}

		#endregion ISessionArchive Members

		#region ISessionArchiveParameters Members

		void ISessionArchiveParameters.AddInsertParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(m_SessionID));
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(m_ClassCode));
			command.Parameters.AddWithValue("@Name", TMSessionArchiveManager.ToDbText(m_Name));
		}

		void ISessionArchiveParameters.AddUpdateParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@Name", TMSessionArchiveManager.ToDbText(m_Name));
			AddKeyParameters(command);
		}

		void ISessionArchiveParameters.AddSearchParameters(OleDbCommand command)
		{
			AddKeyParameters(command);
		}

		#endregion ISessionArchiveParameters Members

		#region Internal Methods

		/// <summary>
		/// Creates an empty archive of the same class as this one, for a row that
		/// GetFullSessionArchiveList reads.
		/// </summary>
		internal abstract SessionClassArchive CreateArchive();

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Adds the parameters of the key: the session's bounds, then the class code.
		/// </summary>
		private void AddKeyParameters(OleDbCommand command)
		{
			TMSessionArchiveManager.AddSessionBoundParameters(command, m_SessionID);
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(m_ClassCode));
		}

		/// <summary>
		/// Creates an archive of the same class as this one from a row of
		/// SELECT_SESSION_ARCHIVES.
		/// </summary>
		private SessionClassArchive PopulateSessionClassArchive(OleDbDataReader reader)
		{
			SessionClassArchive archive = CreateArchive();
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.ClassCode = TMSessionArchiveManager.ReadText(reader["ClassCode"]);
			archive.Name = TMSessionArchiveManager.ReadText(reader["Name"]);
			return archive;
		}

		#endregion Private Methods
	}
}
