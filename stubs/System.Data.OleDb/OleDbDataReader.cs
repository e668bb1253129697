// STAND-IN: Jet / OLE DB (System.Data.OleDb) data reader, handing on to a Mono.Data.Sqlite
// reader. See OleDbConnection.cs. SQLite stores values loosely, so each value is returned by its
// column's DECLARED type, as Jet would type it:
//   Bit                -> bool
//   Long, Integer      -> int (long only if it does not fit)
//   DateTime           -> DateTime, from the "yyyy-MM-dd HH:mm:ss" text that parameters store
//   Text(n), Memo      -> string
//   NULL               -> DBNull.Value
// A column with no declared type (an expression, a PRAGMA result) keeps SQLite's value, except
// that a whole number that fits is an int, since Jet has no 64-bit integer type.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	/// <summary>
	/// Reads the rows of a command forward only.
	/// </summary>
	public sealed class OleDbDataReader : IDisposable
	{
		#region Members

		/// <summary>How a column's values are typed.</summary>
		private enum ColumnKind
		{
			Other,
			Text,
			Bit,
			Integer,
			DateTime
		}

		private OleDbConnection m_Connection;
		private SqliteCommand m_Command;
		private SqliteDataReader m_Reader;
		private readonly string[] m_Names;
		private readonly ColumnKind[] m_Kinds;
		private bool m_OnRow;
		private bool m_Closed;

		#endregion Members

		#region Constructor(s)

		/// <summary>
		/// Wraps a SQLite reader; created by OleDbCommand.ExecuteReader. The reader owns the
		/// SQLite command and ends it when closed.
		/// </summary>
		internal OleDbDataReader(OleDbConnection connection, SqliteCommand command, SqliteDataReader reader)
		{
			m_Connection = connection;
			m_Command = command;
			m_Reader = reader;

			int count = reader.FieldCount;
			m_Names = new string[count];
			m_Kinds = new ColumnKind[count];
			for (int i = 0; i < count; i++)
			{
				m_Names[i] = reader.GetName(i);
				m_Kinds[i] = KindOf(reader.GetDataTypeName(i));
			}
			connection.ReaderOpened(this);
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>The number of columns.</summary>
		public int FieldCount
		{
			get { return m_Names.Length; }
		}

		/// <summary>Whether the result has at least one row.</summary>
		public bool HasRows
		{
			get
			{
				EnsureOpen();
				return m_Reader.HasRows;
			}
		}

		/// <summary>The value of a column of the current row, by position.</summary>
		public object this[int ordinal]
		{
			get { return GetValue(ordinal); }
		}

		/// <summary>The value of a column of the current row, by name.</summary>
		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Moves to the next row.
		/// </summary>
		/// <returns>False when there are no more rows.</returns>
		public bool Read()
		{
			EnsureOpen();
			m_OnRow = m_Reader.Read();
			return m_OnRow;
		}

		/// <summary>
		/// Closes the reader and ends its statement, so the connection's lock is released.
		/// </summary>
		public void Close()
		{
			if (m_Closed)
			{
				return;
			}
			m_Closed = true;
			m_OnRow = false;
			try
			{
				m_Reader.Close();
				m_Reader.Dispose();
				m_Command.Dispose();
			}
			finally
			{
				m_Connection.ReaderClosed(this);
			}
		}

		/// <summary>
		/// Closes the reader.
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		/// <summary>The name of a column.</summary>
		public string GetName(int ordinal)
		{
			return m_Names[ordinal];
		}

		/// <summary>
		/// The position of a named column: an exact match first, then one ignoring case.
		/// </summary>
		public int GetOrdinal(string name)
		{
			int index = Array.IndexOf(m_Names, name);
			if (index < 0)
			{
				for (int i = 0; i < m_Names.Length && index < 0; i++)
				{
					if (string.Equals(m_Names[i], name, StringComparison.OrdinalIgnoreCase))
					{
						index = i;
					}
				}
			}
			if (index < 0)
			{
				throw new IndexOutOfRangeException(name);
			}
			return index;
		}

		/// <summary>Whether a column of the current row is NULL.</summary>
		public bool IsDBNull(int ordinal)
		{
			EnsureRow();
			return m_Reader.IsDBNull(ordinal);
		}

		/// <summary>A column of the current row, typed by its declared type.</summary>
		public object GetValue(int ordinal)
		{
			EnsureRow();
			if (m_Reader.IsDBNull(ordinal))
			{
				return DBNull.Value;
			}

			ColumnKind kind = m_Kinds[ordinal];
			object stored = GetStored(ordinal, kind);
			switch (kind)
			{
				case ColumnKind.Bit:
					return (long)stored != 0;
				case ColumnKind.Integer:
					return ToInteger(stored);
				case ColumnKind.DateTime:
					return DateTime.ParseExact((string)stored, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				case ColumnKind.Text:
					return stored;
				default:
					return (stored is long) ? ToInteger(stored) : stored;
			}
		}

		/// <summary>A text column of the current row.</summary>
		public string GetString(int ordinal)
		{
			return (string)GetValue(ordinal);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>Throws if the reader is closed.</summary>
		private void EnsureOpen()
		{
			if (m_Closed)
			{
				throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
			}
		}

		/// <summary>Throws unless the reader is on a row.</summary>
		private void EnsureRow()
		{
			EnsureOpen();
			if (!m_OnRow)
			{
				throw new InvalidOperationException("No data exists for the row/column.");
			}
		}

		/// <summary>
		/// Maps a declared type such as "Text(50)", "Bit" or "Long" to how its values are typed.
		/// </summary>
		private static ColumnKind KindOf(string declaredType)
		{
			string name = (declaredType ?? string.Empty).Trim().ToUpperInvariant();
			int end = name.IndexOfAny(new char[] { '(', ' ' });
			if (end >= 0)
			{
				name = name.Substring(0, end);
			}

			switch (name)
			{
				case "BIT":
					return ColumnKind.Bit;
				case "LONG":
				case "INTEGER":
					return ColumnKind.Integer;
				case "DATETIME":
					return ColumnKind.DateTime;
				case "TEXT":
				case "MEMO":
					return ColumnKind.Text;
				default:
					return ColumnKind.Other;
			}
		}

		/// <summary>
		/// The value as SQLite stores it: a whole number for Bit and Long, text for Text and
		/// DateTime. Mono.Data.Sqlite would convert by the declared type itself and refuses the
		/// date text, so the stored form is asked for directly.
		/// </summary>
		private object GetStored(int ordinal, ColumnKind kind)
		{
			switch (kind)
			{
				case ColumnKind.Bit:
				case ColumnKind.Integer:
					return m_Reader.GetInt64(ordinal);
				case ColumnKind.Text:
				case ColumnKind.DateTime:
					return m_Reader.GetString(ordinal);
				default:
					return m_Reader.GetValue(ordinal);
			}
		}

		/// <summary>A whole number as an int, or a long when it does not fit.</summary>
		private static object ToInteger(object stored)
		{
			long number = (long)stored;
			if (number >= int.MinValue && number <= int.MaxValue)
			{
				return (int)number;
			}
			return number;
		}

		#endregion Private Methods
	}
}
