// STAND-IN: Jet / OLE DB (System.Data.OleDb) command and parameters, handing on to SQLite
// through Mono.Data.Sqlite. See OleDbConnection.cs. The SQL is rewritten where SQLite lacks
// Jet's (JetSql.cs); parameters are bound by position.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	/// <summary>
	/// A Jet SQL statement to run on an OleDbConnection.
	/// </summary>
	public sealed class OleDbCommand : IDisposable
	{
		#region Members

		private string m_CommandText;
		private OleDbConnection m_Connection;
		private OleDbTransaction m_Transaction;
		private readonly OleDbParameterCollection m_Parameters = new OleDbParameterCollection();

		#endregion Members

		#region Constructor(s)

		/// <summary>
		/// Creates a command with no text.
		/// </summary>
		public OleDbCommand()
			: this(string.Empty, null, null)
		{
		}

		/// <summary>
		/// Creates a command with the given text.
		/// </summary>
		public OleDbCommand(string cmdText)
			: this(cmdText, null, null)
		{
		}

		/// <summary>
		/// Creates a command with the given text on a connection.
		/// </summary>
		public OleDbCommand(string cmdText, OleDbConnection connection)
			: this(cmdText, connection, null)
		{
		}

		/// <summary>
		/// Creates a command with the given text on a connection, inside a transaction.
		/// </summary>
		public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
		{
			m_CommandText = cmdText ?? string.Empty;
			m_Connection = connection;
			m_Transaction = transaction;
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>The Jet SQL statement.</summary>
		public string CommandText
		{
			get { return m_CommandText; }
			set { m_CommandText = value ?? string.Empty; }
		}

		/// <summary>The connection it runs on.</summary>
		public OleDbConnection Connection
		{
			get { return m_Connection; }
			set { m_Connection = value; }
		}

		/// <summary>The transaction it runs in; required while the connection has one pending.</summary>
		public OleDbTransaction Transaction
		{
			get { return m_Transaction; }
			set { m_Transaction = value; }
		}

		/// <summary>The parameters, bound to the statement's "?" marks in order.</summary>
		public OleDbParameterCollection Parameters
		{
			get { return m_Parameters; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Runs the statement.
		/// </summary>
		/// <returns>The number of rows changed, or 0 for a statement that changes none.</returns>
		public int ExecuteNonQuery()
		{
			int parameterCount;
			string[] statements = Prepare("ExecuteNonQuery", out parameterCount);
			int rowsAffected = 0;
			foreach (string statement in statements)
			{
				using (SqliteCommand command = CreateSqliteCommand(statement, parameterCount))
				{
					int changed = command.ExecuteNonQuery();
					if (JetSql.ChangesRows(statement))
					{
						rowsAffected += changed;
					}
				}
			}
			return rowsAffected;
		}

		/// <summary>
		/// Runs the statement and returns a reader over its rows. Close the reader (a using block
		/// does) before the connection is used for anything that needs its lock.
		/// </summary>
		public OleDbDataReader ExecuteReader()
		{
			int parameterCount;
			string[] statements = Prepare("ExecuteReader", out parameterCount);
			for (int i = 0; i < statements.Length - 1; i++)
			{
				using (SqliteCommand command = CreateSqliteCommand(statements[i], parameterCount))
				{
					command.ExecuteNonQuery();
				}
			}

			SqliteCommand readerCommand = CreateSqliteCommand(statements[statements.Length - 1], parameterCount);
			try
			{
				return new OleDbDataReader(m_Connection, readerCommand, readerCommand.ExecuteReader());
			}
			catch
			{
				readerCommand.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Nothing to release: each run's SQLite command ends with the run (or with its reader).
		/// </summary>
		public void Dispose()
		{
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Checks the connection and transaction as OLE DB does and rewrites the SQL.
		/// </summary>
		private string[] Prepare(string method, out int parameterCount)
		{
			if (m_Connection == null)
			{
				throw new InvalidOperationException(method + ": Connection property has not been initialized.");
			}
			if (m_Connection.SqliteConnection == null)
			{
				throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
			}
			if (m_Connection.ActiveTransaction != null && m_Transaction != m_Connection.ActiveTransaction)
			{
				throw new InvalidOperationException(method + " requires the command to have a transaction when the connection assigned to the command is in a pending local transaction.  The Transaction property of the command has not been initialized.");
			}
			if (m_Transaction != null && m_Transaction.Connection != m_Connection)
			{
				throw new InvalidOperationException("The transaction is either not associated with the current connection or has been completed.");
			}
			if (m_CommandText.Trim().Length == 0)
			{
				throw new InvalidOperationException(method + ": CommandText property has not been initialized");
			}

			string[] statements = JetSql.Translate(m_CommandText, m_Connection.SqliteConnection, out parameterCount);
			if (parameterCount > m_Parameters.Count)
			{
				throw new InvalidOperationException("No value given for one or more required parameters.");
			}
			if (statements.Length > 1)
			{
				// Only ALTER COLUMN becomes several statements, and they take no parameters.
				parameterCount = 0;
			}
			return statements;
		}

		/// <summary>
		/// Makes the SQLite command for one rewritten statement, with the first parameters bound
		/// by position to "@p1", "@p2", ... (the names JetSql gives the statement's marks).
		/// Parameters beyond the statement's marks are not bound.
		/// </summary>
		private SqliteCommand CreateSqliteCommand(string statement, int parameterCount)
		{
			SqliteCommand command = new SqliteCommand(statement, m_Connection.SqliteConnection);
			for (int i = 0; i < parameterCount; i++)
			{
				string name = JetSql.ParameterPrefix + (i + 1).ToString(CultureInfo.InvariantCulture);
				command.Parameters.Add(new SqliteParameter(name, ToStoredValue(m_Parameters[i].Value)));
			}
			return command;
		}

		/// <summary>
		/// Turns a parameter value into what SQLite stores: bool as 1/0, DateTime as
		/// "yyyy-MM-dd HH:mm:ss" text, whole numbers as 64-bit integers.
		/// </summary>
		private static object ToStoredValue(object value)
		{
			if (value == null || value is DBNull)
			{
				return DBNull.Value;
			}
			if (value is bool)
			{
				return ((bool)value) ? 1L : 0L;
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
			if (value is Enum || value is byte || value is sbyte || value is short || value is ushort ||
				value is int || value is uint || value is long || value is ulong)
			{
				return Convert.ToInt64(value, CultureInfo.InvariantCulture);
			}
			if (value is float || value is double || value is decimal)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			if (value is Guid)
			{
				return ((Guid)value).ToString("B");
			}
			if (value is string || value is byte[])
			{
				return value;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		#endregion Private Methods
	}

	/// <summary>
	/// A value for one "?" of a command.
	/// </summary>
	public sealed class OleDbParameter
	{
		#region Members

		private string m_ParameterName;
		private object m_Value;

		#endregion Members

		#region Constructor(s)

		/// <summary>Creates a parameter with no name and no value.</summary>
		public OleDbParameter()
			: this(string.Empty, null)
		{
		}

		/// <summary>Creates a parameter with a name (not used for binding) and a value.</summary>
		public OleDbParameter(string name, object value)
		{
			m_ParameterName = name ?? string.Empty;
			m_Value = value;
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>The name; OLE DB binds by position, so it only labels the value.</summary>
		public string ParameterName
		{
			get { return m_ParameterName; }
			set { m_ParameterName = value ?? string.Empty; }
		}

		/// <summary>The value.</summary>
		public object Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		#endregion Properties
	}

	/// <summary>
	/// The parameters of a command, in the order of the statement's "?" marks.
	/// </summary>
	public sealed class OleDbParameterCollection
	{
		#region Members

		private readonly List<OleDbParameter> m_Items = new List<OleDbParameter>();

		#endregion Members

		#region Properties

		/// <summary>How many parameters there are.</summary>
		public int Count
		{
			get { return m_Items.Count; }
		}

		/// <summary>The parameter at a position.</summary>
		public OleDbParameter this[int index]
		{
			get { return m_Items[index]; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>Adds a parameter at the end.</summary>
		public OleDbParameter Add(OleDbParameter value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			m_Items.Add(value);
			return value;
		}

		/// <summary>Adds a parameter with a name and a value at the end.</summary>
		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			return Add(new OleDbParameter(parameterName, value));
		}

		#endregion Public Methods
	}
}
