// STAND-IN: Jet / OLE DB (System.Data.OleDb) data reader, handing on to a Mono.Data.Sqlite
// reader. See OleDbConnection.cs. SQLite stores values loosely, so each value is returned by its
// column's DECLARED type, as Jet would type it:
//   Bit (YesNo, Boolean)                      -> bool
//   Long, Integer, Int, Counter               -> int (long only if it does not fit)
//   DateTime (Date, Time, Timestamp)          -> DateTime, from text such as
//                                                "yyyy-MM-dd HH:mm:ss", "yyyy/MM/dd HH:mm:ss" or
//                                                the current culture's form, or from an OLE date
//   Text(n), Memo, Text (and other text types)-> string
//   NULL                                      -> DBNull.Value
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

		/// <summary>Exact forms tried first for dates kept as text.</summary>
		private static readonly string[] s_DateFormats = new string[]
		{
			"yyyy-MM-dd HH:mm:ss", "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss",
			"yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy/MM/dd HH:mm", "yyyy-MM-dd", "yyyy/MM/dd"
		};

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

		/// <summary>Whether the reader has been closed.</summary>
		public bool IsClosed
		{
			get { return m_Closed; }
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
					return ToBoolean(stored);
				case ColumnKind.Integer:
					return ToInteger(stored);
				case ColumnKind.DateTime:
					return ToDateTime(stored);
				case ColumnKind.Text:
					return (stored as string) ?? Convert.ToString(stored, CultureInfo.InvariantCulture);
				default:
					return (stored is long) ? ToInteger(stored) : stored;
			}
		}

		/// <summary>A text column of the current row.</summary>
		public string GetString(int ordinal)
		{
			return (string)GetValue(ordinal);
		}

		/// <summary>A Bit column of the current row.</summary>
		public bool GetBoolean(int ordinal)
		{
			return (bool)GetValue(ordinal);
		}

		/// <summary>A Long column of the current row.</summary>
		public int GetInt32(int ordinal)
		{
			return (int)GetValue(ordinal);
		}

		/// <summary>A DateTime column of the current row.</summary>
		public DateTime GetDateTime(int ordinal)
		{
			return (DateTime)GetValue(ordinal);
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
				case "YESNO":
				case "BOOLEAN":
				case "LOGICAL":
					return ColumnKind.Bit;
				case "LONG":
				case "INTEGER":
				case "INT":
				case "COUNTER":
				case "AUTOINCREMENT":
					return ColumnKind.Integer;
				case "DATETIME":
				case "DATE":
				case "TIME":
				case "TIMESTAMP":
					return ColumnKind.DateTime;
				case "TEXT":
				case "MEMO":
				case "CHAR":
				case "VARCHAR":
				case "NCHAR":
				case "NVARCHAR":
				case "LONGTEXT":
				case "LONGCHAR":
				case "NOTE":
				case "STRING":
					return ColumnKind.Text;
				default:
					return ColumnKind.Other;
			}
		}

		/// <summary>
		/// The value as SQLite stores it (long, double, string or byte[]). Mono.Data.Sqlite
		/// converts by the declared type itself, and refuses some stored forms (e.g. a date
		/// text it does not know), so the stored form is asked for directly.
		/// </summary>
		private object GetStored(int ordinal, ColumnKind kind)
		{
			if (kind == ColumnKind.Other)
			{
				return m_Reader.GetValue(ordinal);
			}
			if (kind == ColumnKind.Bit || kind == ColumnKind.Integer)
			{
				try
				{
					return m_Reader.GetInt64(ordinal);
				}
				catch (InvalidCastException)
				{
				}
			}
			try
			{
				return m_Reader.GetString(ordinal);
			}
			catch (InvalidCastException)
			{
			}
			try
			{
				return m_Reader.GetInt64(ordinal);
			}
			catch (InvalidCastException)
			{
			}
			try
			{
				return m_Reader.GetDouble(ordinal);
			}
			catch (InvalidCastException)
			{
			}
			return m_Reader.GetValue(ordinal);
		}

		/// <summary>A stored value as a Bit: any non-zero number is true.</summary>
		private static object ToBoolean(object stored)
		{
			string text = stored as string;
			if (text == null)
			{
				return Convert.ToDouble(stored, CultureInfo.InvariantCulture) != 0;
			}

			text = text.Trim();
			double number;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number != 0;
			}
			if (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("yes", StringComparison.OrdinalIgnoreCase) ||
				text.Equals("on", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (text.Equals("false", StringComparison.OrdinalIgnoreCase) || text.Equals("no", StringComparison.OrdinalIgnoreCase) ||
				text.Equals("off", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			throw new FormatException("Not a Bit value: '" + text + "'.");
		}

		/// <summary>A stored value as a Long: an int, or a long when it does not fit.</summary>
		private static object ToInteger(object stored)
		{
			long number;
			string text = stored as string;
			if (text != null)
			{
				double parsed;
				if (!long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
					{
						throw new FormatException("Not a Long value: '" + text + "'.");
					}
					number = (long)Math.Round(parsed);
				}
			}
			else if (stored is double)
			{
				number = (long)Math.Round((double)stored);
			}
			else
			{
				number = Convert.ToInt64(stored, CultureInfo.InvariantCulture);
			}

			if (number >= int.MinValue && number <= int.MaxValue)
			{
				return (int)number;
			}
			return number;
		}

		/// <summary>
		/// A stored value as a DateTime: text in a known form (invariant first, then the current
		/// culture's), or a number taken as an OLE Automation date (Access's own storage).
		/// </summary>
		private static object ToDateTime(object stored)
		{
			string text = stored as string;
			if (text == null)
			{
				return DateTime.FromOADate(Convert.ToDouble(stored, CultureInfo.InvariantCulture));
			}

			text = text.Trim();
			DateTime result;
			if (DateTime.TryParseExact(text, s_DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ||
				DateTime.TryParseExact(text, s_DateFormats, CultureInfo.CurrentCulture, DateTimeStyles.None, out result) ||
				DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ||
				DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
			{
				return result;
			}
			throw new FormatException("Not a DateTime value: '" + text + "'.");
		}

		#endregion Private Methods
	}
}
