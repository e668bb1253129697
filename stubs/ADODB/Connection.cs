// STAND-IN: ADO (COM, the ADODB interop assembly), which this machine does not have. Only what
// TMConfigManager's trading-partner batch calls: a Connection with one transaction at a time,
// and a Recordset loaded whole into memory (a client cursor) whose pending inserts, changes and
// deletes UpdateBatch writes back. It runs over the OLE DB stand-in (System.Data.OleDb here),
// so the same Jet connection string opens the same SQLite file.
using System;
using System.Data.OleDb;

namespace ADODB
{
	/// <summary>
	/// A connection to a database, as ADO's Connection object.
	/// </summary>
	public class Connection
	{
		#region Members

		private string m_ConnectionString = string.Empty;
		private CursorLocationEnum m_CursorLocation = CursorLocationEnum.adUseServer;
		private OleDbConnection m_Connection;
		private OleDbTransaction m_Transaction;

		#endregion Members

		#region Properties

		/// <summary>The connection string (a Jet "Provider=...;Data Source=..." string).</summary>
		public string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value ?? string.Empty; }
		}

		/// <summary>
		/// Where cursors live. Recordsets here are always client-side snapshots, so this is kept
		/// only to be read back.
		/// </summary>
		public CursorLocationEnum CursorLocation
		{
			get { return m_CursorLocation; }
			set { m_CursorLocation = value; }
		}

		/// <summary>adStateOpen (1) or adStateClosed (0).</summary>
		public int State
		{
			get { return (int)((m_Connection != null) ? ObjectStateEnum.adStateOpen : ObjectStateEnum.adStateClosed); }
		}

		/// <summary>The OLE DB connection underneath, or null while closed.</summary>
		internal OleDbConnection OleDbConnection
		{
			get { return m_Connection; }
		}

		/// <summary>The transaction started by BeginTrans, or null.</summary>
		internal OleDbTransaction Transaction
		{
			get { return m_Transaction; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Opens the connection.
		/// </summary>
		/// <param name="ConnectionString">A Jet connection string; empty to use the ConnectionString property.</param>
		/// <param name="UserID">Not used (Jet databases here have no users).</param>
		/// <param name="Password">Not used.</param>
		/// <param name="Options">Not used (only synchronous opening).</param>
		public void Open(string ConnectionString, string UserID, string Password, int Options)
		{
			if (m_Connection != null)
			{
				throw new InvalidOperationException("Operation is not allowed when the object is open.");
			}
			if (!string.IsNullOrEmpty(ConnectionString))
			{
				m_ConnectionString = ConnectionString;
			}

			OleDbConnection connection = new OleDbConnection(m_ConnectionString);
			connection.Open();
			m_Connection = connection;
		}

		/// <summary>
		/// Closes the connection; a transaction still pending is rolled back.
		/// </summary>
		public void Close()
		{
			if (m_Connection == null)
			{
				throw new InvalidOperationException("Operation is not allowed when the object is closed.");
			}
			m_Transaction = null;
			m_Connection.Close();
			m_Connection = null;
		}

		/// <summary>
		/// Starts a transaction.
		/// </summary>
		/// <returns>The nesting level, 1.</returns>
		public int BeginTrans()
		{
			EnsureOpen();
			if (m_Transaction != null)
			{
				throw new InvalidOperationException("A transaction is already pending on this connection.");
			}
			m_Transaction = m_Connection.BeginTransaction();
			return 1;
		}

		/// <summary>
		/// Commits the pending transaction.
		/// </summary>
		public void CommitTrans()
		{
			EnsureTransaction();
			m_Transaction.Commit();
			m_Transaction = null;
		}

		/// <summary>
		/// Rolls the pending transaction back.
		/// </summary>
		public void RollbackTrans()
		{
			EnsureTransaction();
			m_Transaction.Rollback();
			m_Transaction = null;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>Throws unless the connection is open.</summary>
		private void EnsureOpen()
		{
			if (m_Connection == null)
			{
				throw new InvalidOperationException("Operation is not allowed when the object is closed.");
			}
		}

		/// <summary>Throws unless a transaction is pending.</summary>
		private void EnsureTransaction()
		{
			EnsureOpen();
			if (m_Transaction == null)
			{
				throw new InvalidOperationException("No transaction is active.");
			}
		}

		#endregion Private Methods
	}
}
