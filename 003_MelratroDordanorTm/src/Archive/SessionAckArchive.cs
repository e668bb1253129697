using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionAck] table: an acknowledgment (a partner received a file this
	/// client sent) that a session listed, with what became of it. The session saves it through
	/// TMSessionArchiveManager.AddArchiveToSession when it is listed (Pending) and again after it
	/// is marked; a row is known by its session and file ID, and the session finds the live
	/// archive by TMSessionArchiveManager.CreateUniqueSessionArchiveID, which
	/// GetSessionArchiveCombinationKey matches.
	/// </summary>
	public class SessionAckArchive : SessionFileArchive
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateArchive reads them.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [ID], [SessionID], [DateTimeReceived], [OriginalFileName], [ReceiveAccount], [ReceiveUserID], [SendAccount], [SendUserID], [SiteCode], [Status], [ErrorText] FROM [SessionAck] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [ID] FROM [SessionAck] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ID] = ?";

		/// <summary>
		/// The parameters are added by AddInsertParameters: ID, SessionID, then the values of
		/// AddValueParameters.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [SessionAck] ([ID], [SessionID], [DateTimeReceived], [OriginalFileName], [ReceiveAccount], [ReceiveUserID], [SendAccount], [SendUserID], [SiteCode], [Status], [ErrorText]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

		/// <summary>
		/// The parameters are added by AddUpdateParameters: the values of AddValueParameters, then
		/// the key.
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [SessionAck] SET [DateTimeReceived] = ?, [OriginalFileName] = ?, [ReceiveAccount] = ?, [ReceiveUserID] = ?, [SendAccount] = ?, [SendUserID] = ?, [SiteCode] = ?, [Status] = ?, [ErrorText] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ID] = ?";

		#endregion Private Constants

		#region Private member variables

		/// <summary>
		/// Represents the SessionAckArchive.DateTimeReceived property and column.
		/// </summary>
		private DateTime m_DateTimeReceived;

		/// <summary>
		/// Represents the SessionAckArchive.OriginalFileName property and column.
		/// </summary>
		private string m_OriginalFileName;

		/// <summary>
		/// Represents the SessionAckArchive.ReceiveAccount property and column.
		/// </summary>
		private string m_ReceiveAccount;

		/// <summary>
		/// Represents the SessionAckArchive.ReceiveUserID property and column.
		/// </summary>
		private string m_ReceiveUserID;

		/// <summary>
		/// Represents the SessionAckArchive.SendAccount property and column.
		/// </summary>
		private string m_SendAccount;

		/// <summary>
		/// Represents the SessionAckArchive.SendUserID property and column.
		/// </summary>
		private string m_SendUserID;

		/// <summary>
		/// Represents the SessionAckArchive.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the SessionAckArchive.Status property and column.
		/// </summary>
		private ArchiveStatus m_Status;

		/// <summary>
		/// Represents the SessionAckArchive.ErrorText property and column.
		/// </summary>
		private string m_ErrorText;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts, Pending, and unset (DateTime.MinValue) dates.
		/// </summary>
		public SessionAckArchive()
			: base(SELECT_SESSION_ARCHIVES, SELECT_ARCHIVE_KEY, INSERT_ARCHIVE, UPDATE_ARCHIVE)
		{
			m_DateTimeReceived = DateTime.MinValue;
			m_OriginalFileName = string.Empty;
			m_ReceiveAccount = string.Empty;
			m_ReceiveUserID = string.Empty;
			m_SendAccount = string.Empty;
			m_SendUserID = string.Empty;
			m_SiteCode = string.Empty;
			m_Status = ArchiveStatus.Pending;
			m_ErrorText = string.Empty;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// When the partner received the file (the server's status date).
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
		/// The name the file was sent with.
		/// </summary>
		public string OriginalFileName
		{
			get
			{
				return m_OriginalFileName;
			}
			set
			{
				m_OriginalFileName = value;
			}
		}

		/// <summary>
		/// The account of the mailbox that received the file.
		/// </summary>
		public string ReceiveAccount
		{
			get
			{
				return m_ReceiveAccount;
			}
			set
			{
				m_ReceiveAccount = value;
			}
		}

		/// <summary>
		/// The user ID of the mailbox that received the file.
		/// </summary>
		public string ReceiveUserID
		{
			get
			{
				return m_ReceiveUserID;
			}
			set
			{
				m_ReceiveUserID = value;
			}
		}

		/// <summary>
		/// The account of the mailbox that sent the file.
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
		/// The user ID of the mailbox that sent the file.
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
		/// The code of the site the acknowledgment was listed on.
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
		/// The state of the acknowledgment, stored as its int.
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
		/// Why the acknowledgment failed, blank otherwise.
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

		#endregion Public Properties

		#region Internal Methods

		/// <summary>
		/// Adds the parameters of the columns from DateTimeReceived to ErrorText, in the order of
		/// the SET list of UPDATE_ARCHIVE and of the column list of INSERT_ARCHIVE after its key.
		/// </summary>
		internal override void AddValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@DateTimeReceived", TMSessionArchiveManager.ToDbDate(m_DateTimeReceived));
			command.Parameters.AddWithValue("@OriginalFileName", TMSessionArchiveManager.ToDbText(m_OriginalFileName));
			command.Parameters.AddWithValue("@ReceiveAccount", TMSessionArchiveManager.ToDbText(m_ReceiveAccount));
			command.Parameters.AddWithValue("@ReceiveUserID", TMSessionArchiveManager.ToDbText(m_ReceiveUserID));
			command.Parameters.AddWithValue("@SendAccount", TMSessionArchiveManager.ToDbText(m_SendAccount));
			command.Parameters.AddWithValue("@SendUserID", TMSessionArchiveManager.ToDbText(m_SendUserID));
			command.Parameters.AddWithValue("@SiteCode", TMSessionArchiveManager.ToDbText(m_SiteCode));
			command.Parameters.AddWithValue("@Status", (int)m_Status);
			command.Parameters.AddWithValue("@ErrorText", TMSessionArchiveManager.ToDbText(m_ErrorText));
		}

		/// <summary>
		/// Creates a SessionAckArchive from a row of SELECT_SESSION_ARCHIVES.
		/// </summary>
		internal override ISessionArchive PopulateArchive(OleDbDataReader reader)
		{
			SessionAckArchive archive = new SessionAckArchive();
			archive.ID = TMSessionArchiveManager.ReadText(reader["ID"]);
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.DateTimeReceived = TMSessionArchiveManager.ReadDate(reader["DateTimeReceived"]);
			archive.OriginalFileName = TMSessionArchiveManager.ReadText(reader["OriginalFileName"]);
			archive.ReceiveAccount = TMSessionArchiveManager.ReadText(reader["ReceiveAccount"]);
			archive.ReceiveUserID = TMSessionArchiveManager.ReadText(reader["ReceiveUserID"]);
			archive.SendAccount = TMSessionArchiveManager.ReadText(reader["SendAccount"]);
			archive.SendUserID = TMSessionArchiveManager.ReadText(reader["SendUserID"]);
			archive.SiteCode = TMSessionArchiveManager.ReadText(reader["SiteCode"]);
			archive.Status = (ArchiveStatus)TMSessionArchiveManager.ReadInt(reader["Status"]);
			archive.ErrorText = TMSessionArchiveManager.ReadText(reader["ErrorText"]);
			return archive;
		}

		#endregion Internal Methods
	}
}
