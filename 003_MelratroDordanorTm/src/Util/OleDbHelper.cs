using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// OleDbHelper runs the engine's SQL on an open OLE DB connection and answers questions about
	/// the schema, which the database upgrade at start-up asks.
	/// </summary>
	///     <threadsafety static="true" instance="true"/>
	public static class OleDbHelper
	{
		#region Public Methods

		/// <summary>
		/// Runs a query on the connection. The caller closes the reader.
		/// </summary>
		/// <param name="connection">An open connection.</param>
		/// <param name="sql">The query.</param>
		/// <returns>The reader positioned before the first row.</returns>
		public static OleDbDataReader ExecuteReader(OleDbConnection connection, string sql)
		{
			return ExecuteReader(connection, null, sql);
		}

		/// <summary>
		/// Runs a query inside a transaction. The caller closes the reader.
		/// </summary>
		/// <param name="connection">An open connection.</param>
		/// <param name="transaction">The transaction of the connection, or null.</param>
		/// <param name="sql">The query.</param>
		/// <returns>The reader positioned before the first row.</returns>
		public static OleDbDataReader ExecuteReader(OleDbConnection connection, OleDbTransaction transaction, string sql)
		{
			using (OleDbCommand command = CreateCommand(connection, transaction, sql))
			{
				return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Runs a statement inside a transaction.
		/// </summary>
		/// <param name="connection">An open connection.</param>
		/// <param name="transaction">The transaction of the connection.</param>
		/// <param name="sql">The statement.</param>
		/// <returns>The number of rows affected.</returns>
		public static int ExecuteNonQuery(OleDbConnection connection, OleDbTransaction transaction, string sql)
		{
			using (OleDbCommand command = CreateCommand(connection, transaction, sql))
			{
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Runs a statement in a transaction of its own: it is committed when it succeeds, and
		/// rolled back and the error rethrown when it fails.
		/// </summary>
		/// <param name="connection">An open connection.</param>
		/// <param name="sql">The statement.</param>
		public static void ProcessNonQueryTransaction(OleDbConnection connection, string sql)
		{
			OleDbTransaction transaction = connection.BeginTransaction();
			try
			{
				ExecuteNonQuery(connection, transaction, sql);
				transaction.Commit();
			}
			catch (Exception)
			{
				transaction.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Checks whether a table has a field.
		/// </summary>
		/// <param name="tableName">The table.</param>
		/// <param name="fieldName">The field, compared without case.</param>
		/// <param name="connection">An open connection.</param>
		/// <returns>True when the table has the field.</returns>
		public static bool DoesFieldExist(string tableName, string fieldName, OleDbConnection connection)
		{
			return GetFieldType(tableName, fieldName, connection) != null;
		}

		/// <summary>
		/// Checks whether the database has a table.
		/// </summary>
		/// <param name="tableName">The table, compared without case.</param>
		/// <param name="connection">An open connection.</param>
		/// <returns>True when the table exists.</returns>
		public static bool DoesTableExist(string tableName, OleDbConnection connection)
		{
			string sql = "SELECT [name] FROM [sqlite_master] WHERE [type]='table' AND [name]=? COLLATE NOCASE";
			using (OleDbCommand command = CreateCommand(connection, null, sql))
			{
				command.Parameters.AddWithValue("@name", tableName);
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					return reader.Read();
				}
			}
		}

		/// <summary>
		/// Gets the declared length of a text field, the n of its Text(n) type.
		/// </summary>
		/// <param name="tableName">The table.</param>
		/// <param name="fieldName">The field.</param>
		/// <param name="connection">An open connection.</param>
		/// <returns>The length, or -1 when the table has no such field or it has no length.</returns>
		public static int GetFieldLength(string tableName, string fieldName, OleDbConnection connection)
		{
			string fieldType = GetFieldType(tableName, fieldName, connection);
			int open = (fieldType == null) ? -1 : fieldType.IndexOf('(');
			int close = (fieldType == null) ? -1 : fieldType.IndexOf(')');
			int length;
			if ( (open < 0) || (close < open) || !int.TryParse(fieldType.Substring(open + 1, close - open - 1), out length) )
			{
				return -1;
			}
			return length;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Makes a command on the connection, inside the transaction if there is one.
		/// </summary>
		private static OleDbCommand CreateCommand(OleDbConnection connection, OleDbTransaction transaction, string sql)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			if ( (sql == null) || (sql.Length == 0) )
			{
				throw new ArgumentException("The parameter cannot be null or blank.", "sql");
			}
			OleDbCommand command = new OleDbCommand(sql, connection);
			command.Transaction = transaction;
			return command;
		}

		/// <summary>
		/// Gets the declared type of a field, e.g. "Text(255)", or null when the table has no
		/// such field. The databases are SQLite files, whose table_info lists the columns.
		/// </summary>
		private static string GetFieldType(string tableName, string fieldName, OleDbConnection connection)
		{
			string sql = string.Format("PRAGMA table_info([{0}])", tableName.Replace("]", "]]"));
			using (OleDbDataReader reader = ExecuteReader(connection, sql))
			{
				while (reader.Read())
				{
					if (string.Compare(Convert.ToString(reader["name"]), fieldName, true) == 0)
					{
						return Convert.ToString(reader["type"]);
					}
				}
			}
			return null;
		}

		#endregion Private Methods
	}
}
