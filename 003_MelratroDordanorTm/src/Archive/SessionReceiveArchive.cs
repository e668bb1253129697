using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionReceive] table: a file a session listed to receive, with what
	/// became of it. The session saves it through TMSessionArchiveManager.AddArchiveToSession when
	/// it is listed (Pending) and again after the receive; a row is known by its session and file
	/// ID, and the session finds the live archive by
	/// TMSessionArchiveManager.CreateUniqueSessionArchiveID, which GetSessionArchiveCombinationKey
	/// matches.
	/// </summary>
	public class SessionReceiveArchive : ISessionArchive, ISessionArchiveParameters
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateSessionReceiveArchive reads them.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [ID], [SessionID], [RemoteName], [OriginalName], [SendAccount], [SendUserID], [SiteCode], [ClassCode], [OverClassCode], [FileSize], [Status], [ErrorText], [DateTimeReceived], [SavedPath] FROM [SessionReceive] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [ID] FROM [SessionReceive] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ID] = ?";

		/// <summary>
		/// The parameters are added by AddInsertParameters: ID, SessionID, then the values of
		/// AddValueParameters.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [SessionReceive] ([ID], [SessionID], [RemoteName], [OriginalName], [SendAccount], [SendUserID], [SiteCode], [ClassCode], [OverClassCode], [FileSize], [Status], [ErrorText], [DateTimeReceived], [SavedPath]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

		/// <summary>
		/// The parameters are added by AddUpdateParameters: the values of AddValueParameters, then
		/// the key.
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [SessionReceive] SET [RemoteName] = ?, [OriginalName] = ?, [SendAccount] = ?, [SendUserID] = ?, [SiteCode] = ?, [ClassCode] = ?, [OverClassCode] = ?, [FileSize] = ?, [Status] = ?, [ErrorText] = ?, [DateTimeReceived] = ?, [SavedPath] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ID] = ?";

		#endregion Private Constants

		#region Private member variables

		/// <summary>
		/// Represents the SessionReceiveArchive.ID property and column.
		/// </summary>
		private string m_ID;

		/// <summary>
		/// Represents the SessionReceiveArchive.SessionID property and column.
		/// </summary>
		private DateTime m_SessionID;

		/// <summary>
		/// Represents the SessionReceiveArchive.RemoteName property and column.
		/// </summary>
		private string m_RemoteName;

		/// <summary>
		/// Represents the SessionReceiveArchive.OriginalName property and column.
		/// </summary>
		private string m_OriginalName;

		/// <summary>
		/// Represents the SessionReceiveArchive.SendAccount property and column.
		/// </summary>
		private string m_SendAccount;

		/// <summary>
		/// Represents the SessionReceiveArchive.SendUserID property and column.
		/// </summary>
		private string m_SendUserID;

		/// <summary>
		/// Represents the SessionReceiveArchive.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the SessionReceiveArchive.ClassCode property and column.
		/// </summary>
		private string m_ClassCode;

		/// <summary>
		/// Represents the SessionReceiveArchive.OverClassCode property and column.
		/// </summary>
		private string m_OverClassCode;

		/// <summary>
		/// Represents the SessionReceiveArchive.FileSize property and column.
		/// </summary>
		private int m_FileSize;

		/// <summary>
		/// Represents the SessionReceiveArchive.Status property and column.
		/// </summary>
		private ArchiveStatus m_Status;

		/// <summary>
		/// Represents the SessionReceiveArchive.ErrorText property and column.
		/// </summary>
		private string m_ErrorText;

		/// <summary>
		/// Represents the SessionReceiveArchive.DateTimeReceived property and column.
		/// </summary>
		private DateTime m_DateTimeReceived;

		/// <summary>
		/// Represents the SessionReceiveArchive.SavedPath property and column.
		/// </summary>
		private string m_SavedPath;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts, no size, Pending, and unset (DateTime.MinValue)
		/// dates.
		/// </summary>
		public SessionReceiveArchive()
		{
			m_ID = string.Empty;
			m_SessionID = DateTime.MinValue;
			m_RemoteName = string.Empty;
			m_OriginalName = string.Empty;
			m_SendAccount = string.Empty;
			m_SendUserID = string.Empty;
			m_SiteCode = string.Empty;
			m_ClassCode = string.Empty;
			m_OverClassCode = string.Empty;
			m_FileSize = 0;
			m_Status = ArchiveStatus.Pending;
			m_ErrorText = string.Empty;
			m_DateTimeReceived = DateTime.MinValue;
			m_SavedPath = string.Empty;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The file ID of the received file, with SessionID the record key.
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
		/// The start time of the session that listed the file, stored to the whole second.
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
		/// The name of the file on the server.
		/// </summary>
		public string RemoteName
		{
			get
			{
				return m_RemoteName;
			}
			set
			{
				m_RemoteName = value;
			}
		}

		/// <summary>
		/// The name the sender gave the file, blank when unknown.
		/// </summary>
		public string OriginalName
		{
			get
			{
				return m_OriginalName;
			}
			set
			{
				m_OriginalName = value;
			}
		}

		/// <summary>
		/// The account of the sending mailbox.
		/// </summary>
		public string SendAccount
		{
			get
			{
				return m_SendAccount;
			}
			set
			{
				m_SendAccount = value;
			}
		}

		/// <summary>
		/// The user ID of the sending mailbox.
		/// </summary>
		public string SendUserID
		{
			get
			{
				return m_SendUserID;
			}
			set
			{
				m_SendUserID = value;
			}
		}

		/// <summary>
		/// The code of the site the file was received from.
		/// </summary>
		public string SiteCode
		{
			get
			{
				return m_SiteCode;
			}
			set
			{
				m_SiteCode = value;
			}
		}

		/// <summary>
		/// The class code the file was sent with.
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
		/// The over class code the file was sent with, blank when there is none.
		/// </summary>
		public string OverClassCode
		{
			get
			{
				return m_OverClassCode;
			}
			set
			{
				m_OverClassCode = value;
			}
		}

		/// <summary>
		/// The size in bytes of the file as transferred.
		/// </summary>
		public int FileSize
		{
			get
			{
				return m_FileSize;
			}
			set
			{
				m_FileSize = value;
			}
		}

		/// <summary>
		/// The state of the receive, stored as its int.
		/// </summary>
		public ArchiveStatus Status
		{
			get
			{
				return m_Status;
			}
			set
			{
				m_Status = value;
			}
		}

		/// <summary>
		/// Why the receive failed, blank otherwise.
		/// </summary>
		public string ErrorText
		{
			get
			{
				return m_ErrorText;
			}
			set
			{
				m_ErrorText = value;
			}
		}

		/// <summary>
		/// When the file was received and saved; DateTime.MinValue until then.
		/// </summary>
		public DateTime DateTimeReceived
		{
			get
			{
				return m_DateTimeReceived;
			}
			set
			{
				m_DateTimeReceived = value;
			}
		}

		/// <summary>
		/// Where the received file was saved, blank until then.
		/// </summary>
		public string SavedPath
		{
			get
			{
				return m_SavedPath;
			}
			set
			{
				m_SavedPath = value;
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
		/// Gets the statement that reads every receive of a session. The text is the same for any
		/// start time: its two marks take the bounds of the start time's second, which
		/// GetFullSessionArchiveList binds.
		/// </summary>
		/// <param name="startDateTime">The start time of the session.</param>
		public string GetSessionSearchCommand(DateTime startDateTime)
		{
			return SELECT_SESSION_ARCHIVES;
		}

		/// <summary>
		/// Gets the statement that finds the row of this archive (by session and ID);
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
		/// Gets the key of the archive, in the live session and in saved sessions alike:
		/// TMSessionArchiveManager.CreateUniqueSessionArchiveID(ID, SessionID).
		/// </summary>
		public string GetSessionArchiveCombinationKey()
		{
			return TMSessionArchiveManager.CreateUniqueSessionArchiveID(m_ID, m_SessionID);
		}

		/// <summary>
		/// Reads every receive of a session.
		/// </summary>
		/// <param name="startDateTime">The start time of the session, matched to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The receives (SessionReceiveArchive) keyed by GetSessionArchiveCombinationKey,
		/// in the order they were stored.</returns>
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
						SessionReceiveArchive archive = PopulateSessionReceiveArchive(reader);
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
			command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(m_ID));
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(m_SessionID));
			AddValueParameters(command);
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

		#region Private Methods

		/// <summary>
		/// Adds the parameters of the key: the session's bounds, then the ID.
		/// </summary>
		private void AddKeyParameters(OleDbCommand command)
		{
			TMSessionArchiveManager.AddSessionBoundParameters(command, m_SessionID);
			command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(m_ID));
		}

		/// <summary>
		/// Adds the parameters of the columns from RemoteName to SavedPath, in the order of the
		/// SET list of UPDATE_ARCHIVE and of the column list of INSERT_ARCHIVE after its key.
		/// </summary>
		private void AddValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@RemoteName", TMSessionArchiveManager.ToDbText(m_RemoteName));
			command.Parameters.AddWithValue("@OriginalName", TMSessionArchiveManager.ToDbText(m_OriginalName));
			command.Parameters.AddWithValue("@SendAccount", TMSessionArchiveManager.ToDbText(m_SendAccount));
			command.Parameters.AddWithValue("@SendUserID", TMSessionArchiveManager.ToDbText(m_SendUserID));
			command.Parameters.AddWithValue("@SiteCode", TMSessionArchiveManager.ToDbText(m_SiteCode));
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(m_ClassCode));
			command.Parameters.AddWithValue("@OverClassCode", TMSessionArchiveManager.ToDbText(m_OverClassCode));
			command.Parameters.AddWithValue("@FileSize", m_FileSize);
			command.Parameters.AddWithValue("@Status", (int)m_Status);
			command.Parameters.AddWithValue("@ErrorText", TMSessionArchiveManager.ToDbText(m_ErrorText));
			command.Parameters.AddWithValue("@DateTimeReceived", TMSessionArchiveManager.ToDbDate(m_DateTimeReceived));
			command.Parameters.AddWithValue("@SavedPath", TMSessionArchiveManager.ToDbText(m_SavedPath));
		}

		/// <summary>
		/// Creates a SessionReceiveArchive from a row of SELECT_SESSION_ARCHIVES.
		/// </summary>
		private static SessionReceiveArchive PopulateSessionReceiveArchive(OleDbDataReader reader)
		{
			SessionReceiveArchive archive = new SessionReceiveArchive();
			archive.ID = TMSessionArchiveManager.ReadText(reader["ID"]);
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.RemoteName = TMSessionArchiveManager.ReadText(reader["RemoteName"]);
			archive.OriginalName = TMSessionArchiveManager.ReadText(reader["OriginalName"]);
			archive.SendAccount = TMSessionArchiveManager.ReadText(reader["SendAccount"]);
			archive.SendUserID = TMSessionArchiveManager.ReadText(reader["SendUserID"]);
			archive.SiteCode = TMSessionArchiveManager.ReadText(reader["SiteCode"]);
			archive.ClassCode = TMSessionArchiveManager.ReadText(reader["ClassCode"]);
			archive.OverClassCode = TMSessionArchiveManager.ReadText(reader["OverClassCode"]);
			archive.FileSize = TMSessionArchiveManager.ReadInt(reader["FileSize"]);
			archive.Status = (ArchiveStatus)TMSessionArchiveManager.ReadInt(reader["Status"]);
			archive.ErrorText = TMSessionArchiveManager.ReadText(reader["ErrorText"]);
			archive.DateTimeReceived = TMSessionArchiveManager.ReadDate(reader["DateTimeReceived"]);
			archive.SavedPath = TMSessionArchiveManager.ReadText(reader["SavedPath"]);
			return archive;
		}

		#endregion Private Methods
	}
}
