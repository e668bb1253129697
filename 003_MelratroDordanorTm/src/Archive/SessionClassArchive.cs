using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionSendClass] or [SessionReceiveClass] table: a send or receive class a
	/// session queued. The two tables have the same columns, so SessionSendClassArchive and
	/// SessionReceiveClassArchive share this code and differ only in their table. A row is known
	/// by its session and class code; saving the same class again keeps one row.
	/// </summary>
	public abstract class SessionClassArchive : SessionArchive
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateArchive reads them. {0} is the table,
		/// here and in the other statements.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [SessionID], [ClassCode], [Name] FROM [{0}] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [ClassCode] FROM [{0}] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ClassCode] = ?";

		private const string INSERT_ARCHIVE = "INSERT INTO [{0}] ([SessionID], [ClassCode], [Name]) VALUES (?, ?, ?)";

		private const string UPDATE_ARCHIVE = "UPDATE [{0}] SET [Name] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ClassCode] = ?";

		#endregion Private Constants

		#region Private member variables

		private string m_ClassCode;

		private string m_Name;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive of the table: blank texts and an unset session.
		/// </summary>
		/// <param name="tableName">[SessionSendClass] or [SessionReceiveClass].</param>
		internal SessionClassArchive(string tableName)
			: base(string.Format(SELECT_SESSION_ARCHIVES, tableName), string.Format(SELECT_ARCHIVE_KEY, tableName),
				string.Format(INSERT_ARCHIVE, tableName), string.Format(UPDATE_ARCHIVE, tableName))
		{
			m_ClassCode = string.Empty;
			m_Name = string.Empty;
		}

		#endregion Constructor(s)

		#region Public Properties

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

		#region Internal Methods

		internal override string ArchiveKey
		{
			get { return m_ClassCode; }
		}

		internal override void AddInsertValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(SessionID));
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(m_ClassCode));
			command.Parameters.AddWithValue("@Name", TMSessionArchiveManager.ToDbText(m_Name));
		}

		internal override void AddUpdateValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@Name", TMSessionArchiveManager.ToDbText(m_Name));
		}

		internal override void AddArchiveKeyParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(m_ClassCode));
		}

		internal override ISessionArchive PopulateArchive(OleDbDataReader reader)
		{
			SessionClassArchive archive = CreateArchive();
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.ClassCode = TMSessionArchiveManager.ReadText(reader["ClassCode"]);
			archive.Name = TMSessionArchiveManager.ReadText(reader["Name"]);
			return archive;
		}

		/// <summary>
		/// Creates an empty archive of the same table, for a row the session's list reads.
		/// </summary>
		internal abstract SessionClassArchive CreateArchive();

		#endregion Internal Methods
	}
}
