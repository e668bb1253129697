// STAND-IN: Jet / OLE DB (System.Data.OleDb with the Microsoft.Jet.OLEDB.4.0 provider), which
// Mono does not implement (its OleDb throws "not implemented"). This assembly takes the
// framework's place (see Directory.Build.targets at the repo root) and hands on to SQLite
// through Mono.Data.Sqlite: the program's .mdb files are SQLite files.
//
// - The connection string is Jet's ("Provider=...;Data Source=PATH"); only Data Source is used.
//   A backslash in the path is read as a folder separator. A missing file is not created.
// - No pooling: Close and Dispose release the file at once (the JRO compact moves it next).
// - Each connection waits up to 10 s for a lock that another connection holds, since the
//   program keeps two connections on one file and writes through both.
// - The program's own Jet SQL runs as written, rewritten only where SQLite lacks it (JetSql.cs).
// - "?" parameters are bound by position; parameter names are not used for binding.
// - Values come back by each column's declared type (OleDbDataReader.cs).
// - Parameters are stored as SQLite keeps them: bool as 1/0, DateTime as "yyyy-MM-dd HH:mm:ss"
//   text (so dates compare in order when a column's dates are all written through parameters).
// - Jet compares text without case. SQLite has no connection-wide default collation, so this
//   holds where the schema declares a text column COLLATE NOCASE (the program's schema does so
//   for its key columns); elsewhere "=" and "<>" on text compare case-sensitively.
extern alias global_framework;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Mono.Data.Sqlite;
using ConnectionState = global_framework::System.Data.ConnectionState;

[assembly: InternalsVisibleTo("Melratro.Interop.Jro")]

namespace System.Data.OleDb
{
	/// <summary>
	/// An open connection to a Jet database, here a SQLite file.
	/// </summary>
	public sealed class OleDbConnection : IDisposable
	{
		#region Members

		/// <summary>How long a statement waits for another connection's lock, in milliseconds.</summary>
		private const int BusyTimeoutMilliseconds = 10000;

		private string m_ConnectionString;
		private SqliteConnection m_Connection;
		private OleDbTransaction m_Transaction;
		private readonly List<OleDbDataReader> m_OpenReaders = new List<OleDbDataReader>();

		#endregion Members

		#region Constructor(s)

		/// <summary>
		/// Creates a closed connection with no connection string.
		/// </summary>
		public OleDbConnection()
			: this(string.Empty)
		{
		}

		/// <summary>
		/// Creates a closed connection for the given Jet connection string.
		/// </summary>
		/// <param name="connectionString">A Jet connection string whose Data Source names the file.</param>
		public OleDbConnection(string connectionString)
		{
			m_ConnectionString = connectionString ?? string.Empty;
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>
		/// The Jet connection string. It can be changed only while the connection is closed.
		/// </summary>
		public string ConnectionString
		{
			get { return m_ConnectionString; }
			set
			{
				if (m_Connection != null)
				{
					throw new InvalidOperationException("The ConnectionString property cannot be changed while the connection is open.");
				}
				m_ConnectionString = value ?? string.Empty;
			}
		}

		/// <summary>
		/// Open or Closed: the framework's System.Data.ConnectionState, which a project using
		/// this stand-in names only through "extern alias global_framework" (its System.Data
		/// reference has that alias), or compares by ToString().
		/// </summary>
		public ConnectionState State
		{
			get { return (m_Connection != null) ? ConnectionState.Open : ConnectionState.Closed; }
		}

		/// <summary>The SQLite connection underneath, or null while closed.</summary>
		internal SqliteConnection SqliteConnection
		{
			get { return m_Connection; }
		}

		/// <summary>The transaction now pending on this connection, or null.</summary>
		internal OleDbTransaction ActiveTransaction
		{
			get { return m_Transaction; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Opens the database file named by the connection string's Data Source.
		/// </summary>
		public void Open()
		{
			if (m_Connection != null)
			{
				throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
			}

			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = GetFilePath(m_ConnectionString);
			builder.Pooling = false;
			builder.FailIfMissing = true;

			SqliteConnection connection = new SqliteConnection(builder.ToString());
			try
			{
				connection.Open();
				using (SqliteCommand pragma = new SqliteCommand("PRAGMA busy_timeout = " + BusyTimeoutMilliseconds, connection))
				{
					pragma.ExecuteNonQuery();
				}
			}
			catch
			{
				connection.Dispose();
				throw;
			}
			m_Connection = connection;
		}

		/// <summary>
		/// Closes the connection: open readers are closed, a pending transaction is rolled back
		/// and the file is released.
		/// </summary>
		public void Close()
		{
			if (m_Connection == null)
			{
				return;
			}

			foreach (OleDbDataReader reader in m_OpenReaders.ToArray())
			{
				reader.Close();
			}
			if (m_Transaction != null)
			{
				m_Transaction.Rollback();
			}

			SqliteConnection connection = m_Connection;
			m_Connection = null;
			connection.Close();
			connection.Dispose();
		}

		/// <summary>
		/// Starts a transaction. Jet allows one at a time on a connection.
		/// </summary>
		/// <returns>The new transaction.</returns>
		public OleDbTransaction BeginTransaction()
		{
			EnsureOpen();
			if (m_Transaction != null)
			{
				throw new InvalidOperationException("OleDbConnection does not support parallel transactions.");
			}

			// IMMEDIATE takes the write lock now (waiting for it if need be), so two connections
			// that both read and then write in a transaction cannot deadlock.
			ExecuteDirect("BEGIN IMMEDIATE");
			m_Transaction = new OleDbTransaction(this);
			return m_Transaction;
		}

		/// <summary>
		/// Creates a command on this connection.
		/// </summary>
		public OleDbCommand CreateCommand()
		{
			return new OleDbCommand(string.Empty, this);
		}

		/// <summary>
		/// Closes the connection.
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Throws unless the connection is open.
		/// </summary>
		internal void EnsureOpen()
		{
			if (m_Connection == null)
			{
				throw new InvalidOperationException("The connection is closed; call Open first.");
			}
		}

		/// <summary>
		/// Runs one statement on the SQLite connection, with no parameters.
		/// </summary>
		internal void ExecuteDirect(string sql)
		{
			using (SqliteCommand command = new SqliteCommand(sql, m_Connection))
			{
				command.ExecuteNonQuery();
			}
		}

		/// <summary>Called by the transaction when it commits or rolls back.</summary>
		internal void TransactionEnded(OleDbTransaction transaction)
		{
			if (m_Transaction == transaction)
			{
				m_Transaction = null;
			}
		}

		/// <summary>Called by a reader when it opens.</summary>
		internal void ReaderOpened(OleDbDataReader reader)
		{
			m_OpenReaders.Add(reader);
		}

		/// <summary>Called by a reader when it closes.</summary>
		internal void ReaderClosed(OleDbDataReader reader)
		{
			m_OpenReaders.Remove(reader);
		}

		/// <summary>
		/// The file a Jet connection string names: its Data Source, the last key the program
		/// writes, with backslashes read as folder separators.
		/// </summary>
		internal static string GetFilePath(string connectionString)
		{
			const string Key = "Data Source=";
			int start = connectionString.IndexOf(Key, StringComparison.OrdinalIgnoreCase) + Key.Length;
			return connectionString.Substring(start).Replace('\\', Path.DirectorySeparatorChar);
		}

		#endregion Internal Methods
	}
}
