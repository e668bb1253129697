using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// The common part of SessionSendArchive, SessionReceiveArchive and SessionAckArchive: a row
	/// of a file that a session sent, received or acknowledged, known by its session and file ID.
	/// The session saves it through TMSessionArchiveManager.AddArchiveToSession when it is listed
	/// or queued and again after it is processed. Each class gives the statements of its table
	/// and binds the values of its own columns; this class binds the key and runs the list.
	/// </summary>
	public abstract class SessionFileArchive : SessionArchive
	{
		#region Private member variables

		private string m_ID;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive of the kind whose statements are given.
		/// </summary>
		internal SessionFileArchive(string selectSessionArchives, string selectArchiveKey, string insertArchive, string updateArchive)
			: base(selectSessionArchives, selectArchiveKey, insertArchive, updateArchive)
		{
			m_ID = string.Empty;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The file's ID.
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

		#endregion Public Properties

		#region Internal Methods

		internal override string ArchiveKey
		{
			get { return m_ID; }
		}

		internal override void AddInsertValueParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(m_ID));
			command.Parameters.AddWithValue("@SessionID", TMSessionArchiveManager.ToSessionSecond(SessionID));
			AddValueParameters(command);
			AddInsertOnlyParameters(command);
		}

		internal override void AddUpdateValueParameters(OleDbCommand command)
		{
			AddValueParameters(command);
		}

		internal override void AddArchiveKeyParameters(OleDbCommand command)
		{
			command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(m_ID));
		}

		/// <summary>
		/// Adds the parameters of the columns after ID and SessionID, as insert and update share
		/// them.
		/// </summary>
		internal abstract void AddValueParameters(OleDbCommand command);

		/// <summary>
		/// Adds the insert's columns that the update leaves alone; none unless a kind has some.
		/// </summary>
		internal virtual void AddInsertOnlyParameters(OleDbCommand command)
		{
		}

		#endregion Internal Methods
	}
}
