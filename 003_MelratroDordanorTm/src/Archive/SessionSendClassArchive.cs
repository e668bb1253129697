using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionSendClass] table: a send class a session queued. A row is known
	/// by its session and class code; saving the same class again keeps one row.
	/// </summary>
	public class SessionSendClassArchive : ISessionArchive, ISessionArchiveParameters
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateSessionSendClassArchive reads them.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [SessionID], [ClassCode], [Name] FROM [SessionSendClass] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [ClassCode] FROM [SessionSendClass] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ClassCode] = ?";

		/// <summary>
		/// The parameters are added by AddInsertParameters, in column order.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [SessionSendClass] ([SessionID], [ClassCode], [Name]) VALUES (?, ?, ?)";

		/// <summary>
		/// The parameters are added by AddUpdateParameters: Name, then the key.
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [SessionSendClass] SET [Name] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ClassCode] = ?";

		#endregion Private Constants

		#region Private member variables

		/// <summary>
		/// Represents the SessionSendClassArchive.SessionID property and column.
		/// </summary>
		private DateTime m_SessionID;

		/// <summary>
		/// Represents the SessionSendClassArchive.ClassCode property and column.
		/// </summary>
		private string m_ClassCode;

		/// <summary>
		/// Represents the SessionSendClassArchive.Name property and column.
		/// </summary>
		private string m_Name;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts and an unset (DateTime.MinValue) session.
		/// </summary>
		public SessionSendClassArchive()
		{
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
		/// The code of the send class.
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
		/// The name of the send class.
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
			return INSERT_ARCHIVE;
		}

		/// <summary>
		/// Gets the statement that reads every send class of a session. The text is the same for
		/// any start time: its two marks take the bounds of the start time's second, which
		/// GetFullSessionArchiveList binds.
		/// </summary>
		/// <param name="startDateTime">The start time of the session.</param>
		public string GetSessionSearchCommand(DateTime startDateTime)
		{
			return SELECT_SESSION_ARCHIVES;
		}

		/// <summary>
		/// Gets the statement that finds the row of this archive (by session and class code);
		/// TMSessionArchiveManager binds its values.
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
		/// Gets the key of the archive:
		/// TMSessionArchiveManager.CreateUniqueSessionArchiveID(ClassCode, SessionID).
		/// </summary>
		public string GetSessionArchiveCombinationKey()
		{
			return TMSessionArchiveManager.CreateUniqueSessionArchiveID(m_ClassCode, m_SessionID);
		}

		/// <summary>
		/// Reads every send class of a session.
		/// </summary>
		/// <param name="startDateTime">The start time of the session, matched to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The classes (SessionSendClassArchive) keyed by
		/// GetSessionArchiveCombinationKey, in the order they were stored.</returns>
		public OrderedHashtable GetFullSessionArchiveList(DateTime startDateTime, OleDbConnection connection)
		{
			OrderedHashtable archives = new OrderedHashtable();
			using (OleDbCommand command = new OleDbCommand(GetSessionSearchCommand(startDateTime), connection))
			{
				TMSessionArchiveManager.AddSessionBoundParameters(command, startDateTime);
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						SessionSendClassArchive archive = PopulateSessionSendClassArchive(reader);
						archives.Add(archive.GetSessionArchiveCombinationKey(), archive);
					}
				}
			}
			return archives;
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
		/// Creates a SessionSendClassArchive from a row of SELECT_SESSION_ARCHIVES.
		/// </summary>
		private static SessionSendClassArchive PopulateSessionSendClassArchive(OleDbDataReader reader)
		{
			SessionSendClassArchive archive = new SessionSendClassArchive();
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.ClassCode = TMSessionArchiveManager.ReadText(reader["ClassCode"]);
			archive.Name = TMSessionArchiveManager.ReadText(reader["Name"]);
			return archive;
		}

		#endregion Private Methods
	}
}
