using System;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SendFileArchive] table: a file that was sent, kept by its file ID across
	/// sessions until its send class's archive days run out. A later send of the same ID updates
	/// the row and counts one more send. TMSendFileArchiveManager reads and writes it.
	/// </summary>
	public class SendFileArchive
	{
		#region Private member variables

		/// <summary>
		/// Represents the SendFileArchive.ID property and column.
		/// </summary>
		private string m_ID;

		/// <summary>
		/// Represents the SendFileArchive.ArchiveDays property and column.
		/// </summary>
		private int m_ArchiveDays;

		/// <summary>
		/// Represents the SendFileArchive.ClassCode property and column.
		/// </summary>
		private string m_ClassCode;

		/// <summary>
		/// Represents the SendFileArchive.OverClassCode property and column.
		/// </summary>
		private string m_OverClassCode;

		/// <summary>
		/// Represents the SendFileArchive.Compressed property and column.
		/// </summary>
		private bool m_Compressed;

		/// <summary>
		/// Represents the SendFileArchive.CompressedFilePath property and column.
		/// </summary>
		private string m_CompressedFilePath;

		/// <summary>
		/// Represents the SendFileArchive.CompressedType property and column.
		/// </summary>
		private CompressionType m_CompressedType;

		/// <summary>
		/// Represents the SendFileArchive.DateTimeReceived property and column.
		/// </summary>
		private DateTime m_DateTimeReceived;

		/// <summary>
		/// Represents the SendFileArchive.DateTimeSent property and column.
		/// </summary>
		private DateTime m_DateTimeSent;

		/// <summary>
		/// Represents the SendFileArchive.NumberOfSends property and column.
		/// </summary>
		private int m_NumberOfSends;

		/// <summary>
		/// Represents the SendFileArchive.OriginalFilePath property and column.
		/// </summary>
		private string m_OriginalFilePath;

		/// <summary>
		/// Represents the SendFileArchive.OriginalFileSize property and column.
		/// </summary>
		private int m_OriginalFileSize;

		/// <summary>
		/// Represents the SendFileArchive.CompressedFileSize property and column.
		/// </summary>
		private int m_CompressedFileSize;

		/// <summary>
		/// Represents the SendFileArchive.ReceiveAccount property and column.
		/// </summary>
		private string m_ReceiveAccount;

		/// <summary>
		/// Represents the SendFileArchive.ReceiveUserID property and column.
		/// </summary>
		private string m_ReceiveUserID;

		/// <summary>
		/// Represents the SendFileArchive.SendAccount property and column.
		/// </summary>
		private string m_SendAccount;

		/// <summary>
		/// Represents the SendFileArchive.SendUserID property and column.
		/// </summary>
		private string m_SendUserID;

		/// <summary>
		/// Represents the SendFileArchive.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the SendFileArchive.EDI property and column.
		/// </summary>
		private bool m_EDI;

		/// <summary>
		/// Represents the SendFileArchive.EDIAlias property and column.
		/// </summary>
		private string m_EDIAlias;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts, no sends yet, no compression and unset
		/// (DateTime.MinValue) dates.
		/// </summary>
		public SendFileArchive()
		{
			m_ID = string.Empty;
			m_ArchiveDays = 0;
			m_ClassCode = string.Empty;
			m_OverClassCode = string.Empty;
			m_Compressed = false;
			m_CompressedFilePath = string.Empty;
			m_CompressedType = CompressionType.None;
			m_DateTimeReceived = DateTime.MinValue;
			m_DateTimeSent = DateTime.MinValue;
			m_NumberOfSends = 0;
			m_OriginalFilePath = string.Empty;
			m_OriginalFileSize = 0;
			m_CompressedFileSize = 0;
			m_ReceiveAccount = string.Empty;
			m_ReceiveUserID = string.Empty;
			m_SendAccount = string.Empty;
			m_SendUserID = string.Empty;
			m_SiteCode = string.Empty;
			m_EDI = false;
			m_EDIAlias = string.Empty;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The file ID of the send, the record key.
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
		/// The days the archive is kept after DateTimeSent: -1 keeps it for ever, 0 does not keep
		/// it (it is expired at once).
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
		/// True when the compressed file was sent.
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
		/// The path of the compressed copy that was sent, blank when there was none. The copy is a
		/// session temporary file; the archive only records its path.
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
		/// The compression used for the send.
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
		/// When the partner received the file (from its acknowledgment); DateTime.MinValue until
		/// then.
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
		/// When the file was last sent. ArchiveDays count from this time.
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
		/// How many times a file with this ID was sent.
		/// </summary>
		public int NumberOfSends
		{
			get
			{
				return m_NumberOfSends;
			}
			set
			{
				m_NumberOfSends = value;
			}
		}

		/// <summary>
		/// The path of the data file that was sent.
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
		/// The code of the site the file was sent through.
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
		/// True when the file was sent to an EDI alias rather than a mailbox.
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
		/// The EDI alias the file was sent to, blank when not EDI.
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

		#endregion Public Properties
	}
}
