// STAND-IN: ADO (COM, the ADODB interop assembly), which this machine does not have. Only what
// TMConfigManager's trading-partner batch calls: a Connection with one transaction at a time,
// and a Recordset loaded whole into memory (a client cursor) whose pending inserts, changes and
// deletes UpdateBatch writes back. It runs over the OLE DB stand-in (System.Data.OleDb here),
// so the same Jet connection string opens the same SQLite file.
using System.Data.OleDb;

namespace ADODB
{
	/// <summary>
	/// A connection to a database, as ADO's Connection object.
	/// </summary>
	public class Connection
	{
		#region Members

		private OleDbConnection m_Connection;
		private OleDbTransaction m_Transaction;

		#endregion Members

		#region Properties

		/// <summary>
		/// Where cursors live. Recordsets here are always client-side snapshots (adUseClient, the
		/// value the program sets), so the value is not kept.
		/// </summary>
		public CursorLocationEnum CursorLocation
		{
			set { }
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
		/// <param name="ConnectionString">A Jet connection string.</param>
		/// <param name="UserID">Not used (Jet databases here have no users).</param>
		/// <param name="Password">Not used.</param>
		/// <param name="Options">Not used (only synchronous opening).</param>
		public void Open(string ConnectionString, string UserID, string Password, int Options)
		{
			m_Connection = new OleDbConnection(ConnectionString);
			m_Connection.Open();
		}

		/// <summary>
		/// Closes the connection; a transaction still pending is rolled back.
		/// </summary>
		public void Close()
		{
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
			m_Transaction = m_Connection.BeginTransaction();
			return 1;
		}

		/// <summary>
		/// Commits the pending transaction.
		/// </summary>
		public void CommitTrans()
		{
			m_Transaction.Commit();
			m_Transaction = null;
		}

		/// <summary>
		/// Rolls the pending transaction back.
		/// </summary>
		public void RollbackTrans()
		{
			m_Transaction.Rollback();
			m_Transaction = null;
		}

		#endregion Public Methods
	}
}
