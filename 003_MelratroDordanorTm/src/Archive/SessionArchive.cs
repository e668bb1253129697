using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// What every session archive shares: the session it belongs to, its four statements (the
	/// session's list, the key search, the insert and the update, each with "?" parameters), its
	/// key, the list of a session's archives and the binding of the key's parameters. Each kind
	/// gives its own statements, key columns and values.
	/// </summary>
	public abstract class SessionArchive : ISessionArchive, ISessionArchiveParameters
	{
		#region Private member variables

		/// <summary>
		/// The statement that lists the archives of a session.
		/// </summary>
		private readonly string m_SelectSessionArchives;

		/// <summary>
		/// The statement that finds this archive by its key.
		/// </summary>
		private readonly string m_SelectArchiveKey;

		/// <summary>
		/// The statement that adds this archive.
		/// </summary>
		private readonly string m_InsertArchive;

		/// <summary>
		/// The statement that updates this archive.
		/// </summary>
		private readonly string m_UpdateArchive;

		/// <summary>
		/// The start time of the session the archive belongs to.
		/// </summary>
		private DateTime m_SessionID;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates an archive of the kind whose statements are given.
		/// </summary>
		internal SessionArchive(string selectSessionArchives, string selectArchiveKey, string insertArchive, string updateArchive)
		{
			m_SelectSessionArchives = selectSessionArchives;
			m_SelectArchiveKey = selectArchiveKey;
			m_InsertArchive = insertArchive;
			m_UpdateArchive = updateArchive;
			m_SessionID = DateTime.MinValue;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// The start time of the session the archive belongs to.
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

		#endregion Public Properties

		#region ISessionArchive Members

		public string GetAddSessionArchiveCommand()
		{
			return m_InsertArchive;
		}

		public string GetSessionSearchCommand(DateTime startDateTime)
		{
			return m_SelectSessionArchives;
		}

		public string GetSessionArchiveSearchCommand()
		{
			return m_SelectArchiveKey;
		}

		public string GetUpdateSessionArchiveCommand()
		{
			return m_UpdateArchive;
		}

		/// <summary>
		/// The archive's key within all sessions: its own key and the session's second.
		/// </summary>
		public string GetSessionArchiveCombinationKey()
		{
			return TMSessionArchiveManager.CreateUniqueSessionArchiveID(ArchiveKey, m_SessionID);
		}

		/// <summary>
		/// Reads the archives of this kind that belong to the session.
		/// </summary>
		public OrderedHashtable GetFullSessionArchiveList(DateTime startDateTime, OleDbConnection connection)
		{
			return TMSessionArchiveManager.ReadSessionArchives(m_SelectSessionArchives, startDateTime, connection, PopulateArchive);
		}

		#endregion ISessionArchive Members

		#region ISessionArchiveParameters Members

		void ISessionArchiveParameters.AddInsertParameters(OleDbCommand command)
		{
			AddInsertValueParameters(command);
		}

		void ISessionArchiveParameters.AddUpdateParameters(OleDbCommand command)
		{
			AddUpdateValueParameters(command);
			AddKeyParameters(command);
		}

		void ISessionArchiveParameters.AddSearchParameters(OleDbCommand command)
		{
			AddKeyParameters(command);
		}

		#endregion ISessionArchiveParameters Members

		#region Internal Methods

		/// <summary>
		/// The archive's own key within its session.
		/// </summary>
		internal abstract string ArchiveKey
		{
			get;
		}

		/// <summary>
		/// Adds the insert's parameters, one for each column in its order.
		/// </summary>
		internal abstract void AddInsertValueParameters(OleDbCommand command);

		/// <summary>
		/// Adds the update's SET parameters, in their order.
		/// </summary>
		internal abstract void AddUpdateValueParameters(OleDbCommand command);

		/// <summary>
		/// Adds the parameters of the key columns after the session's bounds.
		/// </summary>
		internal abstract void AddArchiveKeyParameters(OleDbCommand command);

		/// <summary>
		/// Creates an archive of this kind from a row of the session's list.
		/// </summary>
		internal abstract ISessionArchive PopulateArchive(OleDbDataReader reader);

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Adds the session's bounds and the key columns, as the key search and the update's WHERE
		/// take them.
		/// </summary>
		private void AddKeyParameters(OleDbCommand command)
		{
			TMSessionArchiveManager.AddSessionBoundParameters(command, m_SessionID);
			AddArchiveKeyParameters(command);
		}

		#endregion Private Methods
	}
}
