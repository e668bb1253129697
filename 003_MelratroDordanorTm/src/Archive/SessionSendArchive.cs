using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionSend] table: a file a session queued to send, with what became of
	/// it. The session saves it through TMSessionArchiveManager.AddArchiveToSession when it is
	/// queued (Pending, or Skipped when no mailbox can send it) and again after the send; a row
	/// is known by its session and file ID.
	/// DateTimeReceived is written when the row is added and later only by
	/// TMSessionArchiveManager.MarkSessionSendAsReceived, so saving the live archive again does not
	/// wipe a received time that an acknowledgment recorded.
	/// GetSessionArchiveCombinationKey is the key within saved sessions; a live session keys its
	/// sends by ID alone.
	/// </summary>
	public class SessionSendArchive : SessionFileArchive
	{
		#region Private Constants

		/// <summary>
		/// Every column of the table, in the order PopulateArchive reads them.
		/// </summary>
		private const string SELECT_SESSION_ARCHIVES = "SELECT [ID], [SessionID], [ClassCode], [OverClassCode], [OriginalFilePath], [TriggerFilePath], [ReceiveAccount], [ReceiveUserID], [ReceiveAccountDotNet], [SendAccount], [SendUserID], [SiteCode], [EDI], [EDIAlias], [OriginalFileSize], [CompressedFileSize], [Compressed], [CompressedFilePath], [CompressedType], [ArchiveDays], [SendBinary], [DORDANORDestination], [Status], [ErrorText], [DateTimeSent], [DateTimeReceived] FROM [SessionSend] WHERE " + TMSessionArchiveManager.SESSION_CONDITION;

		private const string SELECT_ARCHIVE_KEY = "SELECT [ID] FROM [SessionSend] WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ID] = ?";

		/// <summary>
		/// The parameters are added by AddInsertParameters: ID, SessionID, the values of
		/// AddValueParameters, then DateTimeReceived from AddInsertOnlyParameters.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [SessionSend] ([ID], [SessionID], [ClassCode], [OverClassCode], [OriginalFilePath], [TriggerFilePath], [ReceiveAccount], [ReceiveUserID], [ReceiveAccountDotNet], [SendAccount], [SendUserID], [SiteCode], [EDI], [EDIAlias], [OriginalFileSize], [CompressedFileSize], [Compressed], [CompressedFilePath], [CompressedType], [ArchiveDays], [SendBinary], [DORDANORDestination], [Status], [ErrorText], [DateTimeSent], [DateTimeReceived]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

		/// <summary>
		/// The parameters are added by AddUpdateParameters: the values of AddValueParameters, then
		/// the key. DateTimeReceived is left as stored (see the class remarks).
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [SessionSend] SET [ClassCode] = ?, [OverClassCode] = ?, [OriginalFilePath] = ?, [TriggerFilePath] = ?, [ReceiveAccount] = ?, [ReceiveUserID] = ?, [ReceiveAccountDotNet] = ?, [SendAccount] = ?, [SendUserID] = ?, [SiteCode] = ?, [EDI] = ?, [EDIAlias] = ?, [OriginalFileSize] = ?, [CompressedFileSize] = ?, [Compressed] = ?, [CompressedFilePath] = ?, [CompressedType] = ?, [ArchiveDays] = ?, [SendBinary] = ?, [DORDANORDestination] = ?, [Status] = ?, [ErrorText] = ?, [DateTimeSent] = ? WHERE " + TMSessionArchiveManager.SESSION_CONDITION + " AND [ID] = ?";

		#endregion Private Constants

		#region Private member variables

		/// <summary>
		/// Represents the SessionSendArchive.ClassCode property and column.
		/// </summary>
		private string m_ClassCode;

		/// <summary>
		/// Represents the SessionSendArchive.OverClassCode property and column.
		/// </summary>
		private string m_OverClassCode;

		/// <summary>
		/// Represents the SessionSendArchive.OriginalFilePath property and column.
		/// </summary>
		private string m_OriginalFilePath;

		/// <summary>
		/// Represents the SessionSendArchive.TriggerFilePath property and column.
		/// </summary>
		private string m_TriggerFilePath;

		/// <summary>
		/// Represents the SessionSendArchive.ReceiveAccount property and column.
		/// </summary>
		private string m_ReceiveAccount;

		/// <summary>
		/// Represents the SessionSendArchive.ReceiveUserID property and column.
		/// </summary>
		private string m_ReceiveUserID;

		/// <summary>
		/// Represents the SessionSendArchive.ReceiveAccountDotNet property and column.
		/// </summary>
		private bool m_ReceiveAccountDotNet;

		/// <summary>
		/// Represents the SessionSendArchive.SendAccount property and column.
		/// </summary>
		private string m_SendAccount;

		/// <summary>
		/// Represents the SessionSendArchive.SendUserID property and column.
		/// </summary>
		private string m_SendUserID;

		/// <summary>
		/// Represents the SessionSendArchive.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the SessionSendArchive.EDI property and column.
		/// </summary>
		private bool m_EDI;

		/// <summary>
		/// Represents the SessionSendArchive.EDIAlias property and column.
		/// </summary>
		private string m_EDIAlias;

		/// <summary>
		/// Represents the SessionSendArchive.OriginalFileSize property and column.
		/// </summary>
		private int m_OriginalFileSize;

		/// <summary>
		/// Represents the SessionSendArchive.CompressedFileSize property and column.
		/// </summary>
		private int m_CompressedFileSize;

		/// <summary>
		/// Represents the SessionSendArchive.Compressed property and column.
		/// </summary>
		private bool m_Compressed;

		/// <summary>
		/// Represents the SessionSendArchive.CompressedFilePath property and column.
		/// </summary>
		private string m_CompressedFilePath;

		/// <summary>
		/// Represents the SessionSendArchive.CompressedType property and column.
		/// </summary>
		private CompressionType m_CompressedType;

		/// <summary>
		/// Represents the SessionSendArchive.ArchiveDays property and column.
		/// </summary>
		private int m_ArchiveDays;

		/// <summary>
		/// Represents the SessionSendArchive.SendBinary property and column.
		/// </summary>
		private bool m_SendBinary;

		/// <summary>
		/// Represents the SessionSendArchive.DORDANORDestination property and column.
		/// </summary>
		private bool m_DORDANORDestination;

		/// <summary>
		/// Represents the SessionSendArchive.Status property and column.
		/// </summary>
		private ArchiveStatus m_Status;

		/// <summary>
		/// Represents the SessionSendArchive.ErrorText property and column.
		/// </summary>
		private string m_ErrorText;

		/// <summary>
		/// Represents the SessionSendArchive.DateTimeSent property and column.
		/// </summary>
		private DateTime m_DateTimeSent;

		/// <summary>
		/// Represents the SessionSendArchive.DateTimeReceived property and column.
		/// </summary>
		private DateTime m_DateTimeReceived;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts, no sizes, no compression, sent as binary (the
		/// column's default), Pending, and unset (DateTime.MinValue) dates.
		/// </summary>
		public SessionSendArchive()
			: base(SELECT_SESSION_ARCHIVES, SELECT_ARCHIVE_KEY, INSERT_ARCHIVE, UPDATE_ARCHIVE)
		{
			m_ClassCode = string.Empty;
			m_OverClassCode = string.Empty;
			m_OriginalFilePath = string.Empty;
			m_TriggerFilePath = string.Empty;
			m_ReceiveAccount = string.Empty;
			m_ReceiveUserID = string.Empty;
			m_ReceiveAccountDotNet = false;
			m_SendAccount = string.Empty;
			m_SendUserID = string.Empty;
			m_SiteCode = string.Empty;
			m_EDI = false;
			m_EDIAlias = string.Empty;
			m_OriginalFileSize = 0;
			m_CompressedFileSize = 0;
			m_Compressed = false;
			m_CompressedFilePath = string.Empty;
			m_CompressedType = CompressionType.None;
			m_ArchiveDays = 0;
			m_SendBinary = true;
			m_DORDANORDestination = false;
			m_Status = ArchiveStatus.Pending;
			m_ErrorText = string.Empty;
			m_DateTimeSent = DateTime.MinValue;
			m_DateTimeReceived = DateTime.MinValue;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The send class code the file was queued under.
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
		/// The over class code of the send, blank when there is none.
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
		/// The path of the data file to send.
		/// </summary>
		public string OriginalFilePath
		{
			get
			{
				return m_OriginalFilePath;
			}
			set
			{
				m_OriginalFilePath = value;
			}
		}

		/// <summary>
		/// The path of the trigger (.xfr) file that queued the send.
		/// </summary>
		public string TriggerFilePath
		{
			get
			{
				return m_TriggerFilePath;
			}
			set
			{
				m_TriggerFilePath = value;
			}
		}

		/// <summary>
		/// The account of the receiving mailbox.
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
		/// The user ID of the receiving mailbox.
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
		/// True when the DORDANOR trading partner receives with the .NET client.
		/// </summary>
		public bool ReceiveAccountDotNet
		{
			get
			{
				return m_ReceiveAccountDotNet;
			}
			set
			{
				m_ReceiveAccountDotNet = value;
			}
		}

		/// <summary>
		/// The account of the sending mailbox, blank when none was found.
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
		/// The user ID of the sending mailbox, blank when none was found.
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
		/// The code of the site the file is sent through ("NONE" when no mailbox was found).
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
		/// True when the file is sent to an EDI alias rather than a mailbox.
		/// </summary>
		public bool EDI
		{
			get
			{
				return m_EDI;
			}
			set
			{
				m_EDI = value;
			}
		}

		/// <summary>
		/// The EDI alias the file is sent to, blank when not EDI.
		/// </summary>
		public string EDIAlias
		{
			get
			{
				return m_EDIAlias;
			}
			set
			{
				m_EDIAlias = value;
			}
		}

		/// <summary>
		/// The size in bytes of the data file.
		/// </summary>
		public int OriginalFileSize
		{
			get
			{
				return m_OriginalFileSize;
			}
			set
			{
				m_OriginalFileSize = value;
			}
		}

		/// <summary>
		/// The size in bytes of the compressed copy (the original size when not compressed).
		/// </summary>
		public int CompressedFileSize
		{
			get
			{
				return m_CompressedFileSize;
			}
			set
			{
				m_CompressedFileSize = value;
			}
		}

		/// <summary>
		/// True when the compressed file is sent.
		/// </summary>
		public bool Compressed
		{
			get
			{
				return m_Compressed;
			}
			set
			{
				m_Compressed = value;
			}
		}

		/// <summary>
		/// The path of the compressed copy, blank when there is none.
		/// </summary>
		public string CompressedFilePath
		{
			get
			{
				return m_CompressedFilePath;
			}
			set
			{
				m_CompressedFilePath = value;
			}
		}

		/// <summary>
		/// The compression of the send, stored as its int.
		/// </summary>
		public CompressionType CompressedType
		{
			get
			{
				return m_CompressedType;
			}
			set
			{
				m_CompressedType = value;
			}
		}

		/// <summary>
		/// The send class's archive days: -1 keeps the send-file archive for ever, 0 does not
		/// keep it.
		/// </summary>
		public int ArchiveDays
		{
			get
			{
				return m_ArchiveDays;
			}
			set
			{
				m_ArchiveDays = value;
			}
		}

		/// <summary>
		/// True when the file is sent as binary (the send class's setting).
		/// </summary>
		public bool SendBinary
		{
			get
			{
				return m_SendBinary;
			}
			set
			{
				m_SendBinary = value;
			}
		}

		/// <summary>
		/// True when the receiver is a DORDANOR trading partner.
		/// </summary>
		public bool DORDANORDestination
		{
			get
			{
				return m_DORDANORDestination;
			}
			set
			{
				m_DORDANORDestination = value;
			}
		}

		/// <summary>
		/// The state of the send, stored as its int.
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
		/// Why the send failed or was skipped, blank otherwise.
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
		/// When the file was sent; DateTime.MinValue until then.
		/// </summary>
		public DateTime DateTimeSent
		{
			get
			{
				return m_DateTimeSent;
			}
			set
			{
				m_DateTimeSent = value;
			}
		}

		/// <summary>
		/// When the partner received the file. The database row gets it from
		/// TMSessionArchiveManager.MarkSessionSendAsReceived; DateTime.MinValue until then.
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

		#endregion Public Properties

		#region Internal Methods

		/// <summary>
		/// Adds the parameters of the columns from ClassCode to DateTimeSent, in the order of the
		/// SET list of UPDATE_ARCHIVE and of the column list of INSERT_ARCHIVE after its key.
		/// </summary>
		internal override void AddValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(m_ClassCode));
			command.Parameters.AddWithValue("@OverClassCode", TMSessionArchiveManager.ToDbText(m_OverClassCode));
			command.Parameters.AddWithValue("@OriginalFilePath", TMSessionArchiveManager.ToDbText(m_OriginalFilePath));
			command.Parameters.AddWithValue("@TriggerFilePath", TMSessionArchiveManager.ToDbText(m_TriggerFilePath));
			command.Parameters.AddWithValue("@ReceiveAccount", TMSessionArchiveManager.ToDbText(m_ReceiveAccount));
			command.Parameters.AddWithValue("@ReceiveUserID", TMSessionArchiveManager.ToDbText(m_ReceiveUserID));
			command.Parameters.AddWithValue("@ReceiveAccountDotNet", m_ReceiveAccountDotNet);
			command.Parameters.AddWithValue("@SendAccount", TMSessionArchiveManager.ToDbText(m_SendAccount));
			command.Parameters.AddWithValue("@SendUserID", TMSessionArchiveManager.ToDbText(m_SendUserID));
			command.Parameters.AddWithValue("@SiteCode", TMSessionArchiveManager.ToDbText(m_SiteCode));
			command.Parameters.AddWithValue("@EDI", m_EDI);
			command.Parameters.AddWithValue("@EDIAlias", TMSessionArchiveManager.ToDbText(m_EDIAlias));
			command.Parameters.AddWithValue("@OriginalFileSize", m_OriginalFileSize);
			command.Parameters.AddWithValue("@CompressedFileSize", m_CompressedFileSize);
			command.Parameters.AddWithValue("@Compressed", m_Compressed);
			command.Parameters.AddWithValue("@CompressedFilePath", TMSessionArchiveManager.ToDbText(m_CompressedFilePath));
			command.Parameters.AddWithValue("@CompressedType", (int)m_CompressedType);
			command.Parameters.AddWithValue("@ArchiveDays", m_ArchiveDays);
			command.Parameters.AddWithValue("@SendBinary", m_SendBinary);
			command.Parameters.AddWithValue("@DORDANORDestination", m_DORDANORDestination);
			command.Parameters.AddWithValue("@Status", (int)m_Status);
			command.Parameters.AddWithValue("@ErrorText", TMSessionArchiveManager.ToDbText(m_ErrorText));
			command.Parameters.AddWithValue("@DateTimeSent", TMSessionArchiveManager.ToDbDate(m_DateTimeSent));
		}

		/// <summary>
		/// Adds the parameter of DateTimeReceived, which only INSERT_ARCHIVE writes (see the class
		/// remarks).
		/// </summary>
		internal override void AddInsertOnlyParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@DateTimeReceived", TMSessionArchiveManager.ToDbDate(m_DateTimeReceived));
		}

		/// <summary>
		/// Creates a SessionSendArchive from a row of SELECT_SESSION_ARCHIVES.
		/// </summary>
		internal override ISessionArchive PopulateArchive(OleDbDataReader reader)
		{
			SessionSendArchive archive = new SessionSendArchive();
			archive.ID = TMSessionArchiveManager.ReadText(reader["ID"]);
			archive.SessionID = TMSessionArchiveManager.ReadDate(reader["SessionID"]);
			archive.ClassCode = TMSessionArchiveManager.ReadText(reader["ClassCode"]);
			archive.OverClassCode = TMSessionArchiveManager.ReadText(reader["OverClassCode"]);
			archive.OriginalFilePath = TMSessionArchiveManager.ReadText(reader["OriginalFilePath"]);
			archive.TriggerFilePath = TMSessionArchiveManager.ReadText(reader["TriggerFilePath"]);
			archive.ReceiveAccount = TMSessionArchiveManager.ReadText(reader["ReceiveAccount"]);
			archive.ReceiveUserID = TMSessionArchiveManager.ReadText(reader["ReceiveUserID"]);
			archive.ReceiveAccountDotNet = TMSessionArchiveManager.ReadBool(reader["ReceiveAccountDotNet"]);
			archive.SendAccount = TMSessionArchiveManager.ReadText(reader["SendAccount"]);
			archive.SendUserID = TMSessionArchiveManager.ReadText(reader["SendUserID"]);
			archive.SiteCode = TMSessionArchiveManager.ReadText(reader["SiteCode"]);
			archive.EDI = TMSessionArchiveManager.ReadBool(reader["EDI"]);
			archive.EDIAlias = TMSessionArchiveManager.ReadText(reader["EDIAlias"]);
			archive.OriginalFileSize = TMSessionArchiveManager.ReadInt(reader["OriginalFileSize"]);
			archive.CompressedFileSize = TMSessionArchiveManager.ReadInt(reader["CompressedFileSize"]);
			archive.Compressed = TMSessionArchiveManager.ReadBool(reader["Compressed"]);
			archive.CompressedFilePath = TMSessionArchiveManager.ReadText(reader["CompressedFilePath"]);
			archive.CompressedType = (CompressionType)TMSessionArchiveManager.ReadInt(reader["CompressedType"]);
			archive.ArchiveDays = TMSessionArchiveManager.ReadInt(reader["ArchiveDays"]);
			archive.SendBinary = TMSessionArchiveManager.ReadBool(reader["SendBinary"]);
			archive.DORDANORDestination = TMSessionArchiveManager.ReadBool(reader["DORDANORDestination"]);
			archive.Status = (ArchiveStatus)TMSessionArchiveManager.ReadInt(reader["Status"]);
			archive.ErrorText = TMSessionArchiveManager.ReadText(reader["ErrorText"]);
			archive.DateTimeSent = TMSessionArchiveManager.ReadDate(reader["DateTimeSent"]);
			archive.DateTimeReceived = TMSessionArchiveManager.ReadDate(reader["DateTimeReceived"]);
			return archive;
		}

		#endregion Internal Methods
	}
}
