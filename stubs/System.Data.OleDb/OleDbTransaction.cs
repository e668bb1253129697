// STAND-IN: Jet / OLE DB (System.Data.OleDb) transaction, handing on to a SQLite transaction
// through Mono.Data.Sqlite. See OleDbConnection.cs.
using System;

namespace System.Data.OleDb
{
	/// <summary>
	/// A transaction on an OleDbConnection (a SQLite "BEGIN IMMEDIATE" ... COMMIT/ROLLBACK).
	/// </summary>
	public sealed class OleDbTransaction : IDisposable
	{
		#region Members

		private OleDbConnection m_Connection;

		#endregion Members

		#region Constructor(s)

		/// <summary>
		/// Created by OleDbConnection.BeginTransaction once the transaction has started.
		/// </summary>
		internal OleDbTransaction(OleDbConnection connection)
		{
			m_Connection = connection;
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>
		/// The connection, or null once the transaction has been committed or rolled back.
		/// </summary>
		public OleDbConnection Connection
		{
			get { return m_Connection; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Commits the transaction.
		/// </summary>
		public void Commit()
		{
			End("COMMIT");
		}

		/// <summary>
		/// Rolls the transaction back.
		/// </summary>
		public void Rollback()
		{
			End("ROLLBACK");
		}

		/// <summary>
		/// Rolls the transaction back if it is still pending.
		/// </summary>
		public void Dispose()
		{
			if (m_Connection != null && m_Connection.SqliteConnection != null)
			{
				Rollback();
			}
			m_Connection = null;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Ends the transaction with COMMIT or ROLLBACK.
		/// </summary>
		private void End(string sql)
		{
			if (m_Connection == null)
			{
				throw new InvalidOperationException("This OleDbTransaction has completed; it is no longer usable.");
			}

			OleDbConnection connection = m_Connection;
			connection.EnsureOpen();
			if (sql == "COMMIT")
			{
				// A failed COMMIT (e.g. still locked after the wait) leaves the transaction
				// pending, so the caller can still roll it back, as with Jet.
				connection.ExecuteDirect(sql);
			}
			else
			{
				try
				{
					connection.ExecuteDirect(sql);
				}
				catch (Exception)
				{
					// ROLLBACK fails only when SQLite has already rolled the transaction back
					// itself (after some errors it does); either way none is pending now.
				}
			}
			m_Connection = null;
			connection.TransactionEnded(this);
		}

		#endregion Private Methods
	}
}
