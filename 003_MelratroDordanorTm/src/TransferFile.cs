using System;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// A file as a session sends, lists, receives or acknowledges it, whatever the remote service.
	/// Each transfer maps it to and from its service's own records.
	/// </summary>
	public class TransferFile
	{
		#region Private Data Members

		private string m_FileID = "";
		private DateTime m_StatusDate = DateTime.MinValue;
		private string m_OriginalFileName = "";
		private string m_RemoteName = "";
		private string m_SendAccount = "";
		private string m_SendUserID = "";
		private string m_ReceiveAccount = "";
		private string m_ReceiveUserID = "";
		private string m_ClassCode = "";
		private string m_OverClassCode = "";
		private int m_FileSize = 0;
		private int m_CompressedSize = 0;
		private bool m_Compressed = false;
		private CompressionType m_CompressedType = CompressionType.None;
		private string m_CompressedFileName = "";
		private bool m_Binary = true;
		private bool m_EDI = false;
		private string m_EDIAlias = "";
		private string m_EncryptKey = "";

		#endregion Private Data Members

		#region Public Properties

		/// <summary>The service's ID of the file.</summary>
		public string FileID
		{
			get { return m_FileID; }
			set { m_FileID = value; }
		}

		/// <summary>When the file reached its current state (sent, received, acknowledged).</summary>
		public DateTime StatusDate
		{
			get { return m_StatusDate; }
			set { m_StatusDate = value; }
		}

		/// <summary>The name of the file as its sender had it.</summary>
		public string OriginalFileName
		{
			get { return m_OriginalFileName; }
			set { m_OriginalFileName = value; }
		}

		/// <summary>The name of the file in the remote mailbox.</summary>
		public string RemoteName
		{
			get { return m_RemoteName; }
			set { m_RemoteName = value; }
		}

		public string SendAccount
		{
			get { return m_SendAccount; }
			set { m_SendAccount = value; }
		}

		public string SendUserID
		{
			get { return m_SendUserID; }
			set { m_SendUserID = value; }
		}

		public string ReceiveAccount
		{
			get { return m_ReceiveAccount; }
			set { m_ReceiveAccount = value; }
		}

		public string ReceiveUserID
		{
			get { return m_ReceiveUserID; }
			set { m_ReceiveUserID = value; }
		}

		public string ClassCode
		{
			get { return m_ClassCode; }
			set { m_ClassCode = value; }
		}

		/// <summary>The class that overrides the send class; "Z*BLK*Z" is an explicit blank.</summary>
		public string OverClassCode
		{
			get { return m_OverClassCode; }
			set { m_OverClassCode = value; }
		}

		public int FileSize
		{
			get { return m_FileSize; }
			set { m_FileSize = value; }
		}

		public int CompressedSize
		{
			get { return m_CompressedSize; }
			set { m_CompressedSize = value; }
		}

		public bool Compressed
		{
			get { return m_Compressed; }
			set { m_Compressed = value; }
		}

		public CompressionType CompressedType
		{
			get { return m_CompressedType; }
			set { m_CompressedType = value; }
		}

		/// <summary>The name of the compressed copy that is sent when Compressed is set.</summary>
		public string CompressedFileName
		{
			get { return m_CompressedFileName; }
			set { m_CompressedFileName = value; }
		}

		/// <summary>True to transfer the file as binary, false as text.</summary>
		public bool Binary
		{
			get { return m_Binary; }
			set { m_Binary = value; }
		}

		public bool EDI
		{
			get { return m_EDI; }
			set { m_EDI = value; }
		}

		public string EDIAlias
		{
			get { return m_EDIAlias; }
			set { m_EDIAlias = value; }
		}

		/// <summary>The key indicator that a COMMPRESS file was encrypted with.</summary>
		public string EncryptKey
		{
			get { return m_EncryptKey; }
			set { m_EncryptKey = value; }
		}

		#endregion Public Properties
	}
}
