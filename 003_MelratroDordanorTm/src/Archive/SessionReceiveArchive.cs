using System;
using System.Data.OleDb;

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
	public class SessionReceiveArchive : SessionFileArchive
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateArchive reads them.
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
			: base(SELECT_SESSION_ARCHIVES, SELECT_ARCHIVE_KEY, INSERT_ARCHIVE, UPDATE_ARCHIVE)
		{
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

		#region Internal Methods

		/// <summary>
		/// Adds the parameters of the columns from RemoteName to SavedPath, in the order of the
		/// SET list of UPDATE_ARCHIVE and of the column list of INSERT_ARCHIVE after its key.
		/// </summary>
		internal override void AddValueParameters(OleDbCommand command)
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
		internal override ISessionArchive PopulateArchive(OleDbDataReader reader)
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

		#endregion Internal Methods
	}
}
