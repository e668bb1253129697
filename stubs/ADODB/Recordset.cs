// STAND-IN: ADO (COM, the ADODB interop assembly) Recordset, Fields and Field, over the OLE DB
// stand-in. See Connection.cs. Opened on a table name, the recordset loads the whole table
// (with each row's hidden SQLite rowid) into memory, as ADO's client cursor does; whatever the
// cursor type asked for, it can move first, next and last. Field changes, AddNew and Delete are
// kept pending until UpdateBatch writes them, inside the connection's transaction when one is
// pending, finding each changed or deleted row by its rowid.
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;

namespace ADODB
{
	/// <summary>
	/// A set of rows in memory, as ADO's Recordset object with a client cursor and batch updates.
	/// </summary>
	public class Recordset
	{
		#region Members

		/// <summary>The name under which the hidden rowid is loaded.</summary>
		private const string RowIdColumn = "__AdoRowId";

		/// <summary>What UpdateBatch has to do for a row.</summary>
		private enum RowStatus
		{
			Unchanged,
			Modified,
			New,
			Deleted
		}

		/// <summary>One row of the recordset.</summary>
		private sealed class Row
		{
			public long RowId;
			public object[] Values;
			public bool[] Changed;
			public RowStatus Status;

			/// <summary>Deleted (pending or written): skipped when moving.</summary>
			public bool Hidden;
		}

		private Connection m_Connection;
		private string m_Table;
		private string[] m_Names = new string[0];
		private List<Row> m_Rows = new List<Row>();
		private int m_Position;
		private bool m_Open;
		private readonly Fields m_Fields;

		#endregion Members

		#region Constructor(s)

		/// <summary>
		/// Creates a closed recordset.
		/// </summary>
		public Recordset()
		{
			m_Fields = new Fields(this);
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>adStateOpen (1) or adStateClosed (0).</summary>
		public int State
		{
			get { return (int)(m_Open ? ObjectStateEnum.adStateOpen : ObjectStateEnum.adStateClosed); }
		}

		/// <summary>The columns, whose values are those of the current row.</summary>
		public Fields Fields
		{
			get { return m_Fields; }
		}

		/// <summary>True after the last row, or when there are no rows.</summary>
		public bool EOF
		{
			get
			{
				EnsureOpen();
				return m_Position >= m_Rows.Count || FirstVisible() < 0;
			}
		}

		/// <summary>True before the first row, or when there are no rows.</summary>
		public bool BOF
		{
			get
			{
				EnsureOpen();
				return m_Position < 0 || FirstVisible() < 0;
			}
		}

		/// <summary>The column names, in order.</summary>
		internal string[] Names
		{
			get { return m_Names; }
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Loads a table into memory and moves to its first row.
		/// </summary>
		/// <param name="Source">A table name. (Other SQL text loads rows that cannot be updated.)</param>
		/// <param name="ActiveConnection">An open ADODB.Connection.</param>
		/// <param name="CursorType">Not used: the rows are always a snapshot in memory.</param>
		/// <param name="LockType">Not used: changes are always kept for UpdateBatch.</param>
		/// <param name="Options">Not used.</param>
		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
		{
			if (m_Open)
			{
				throw new InvalidOperationException("Operation is not allowed when the object is open.");
			}
			Connection connection = ActiveConnection as Connection;
			if (connection == null || connection.OleDbConnection == null)
			{
				throw new ArgumentException("The connection cannot be used to perform this operation. It is either closed or invalid in this context.", "ActiveConnection");
			}
			string source = Convert.ToString(Source).Trim();
			if (source.Length == 0)
			{
				throw new ArgumentException("The Source of the recordset is empty.", "Source");
			}

			// A plain table name is loaded with the rowid that finds each row again later.
			bool isTable = source.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' }) < 0 || (source.StartsWith("[") && source.EndsWith("]"));
			string table = source.Trim('[', ']');
			string sql = isTable ? "SELECT _rowid_ AS [" + RowIdColumn + "], * FROM [" + table + "]" : source;

			List<Row> rows = new List<Row>();
			string[] names;
			using (OleDbCommand command = new OleDbCommand(sql, connection.OleDbConnection, connection.Transaction))
			using (OleDbDataReader reader = command.ExecuteReader())
			{
				int first = isTable ? 1 : 0;
				names = new string[reader.FieldCount - first];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = reader.GetName(i + first);
				}
				while (reader.Read())
				{
					Row row = NewRow(names.Length, RowStatus.Unchanged);
					if (isTable)
					{
						row.RowId = Convert.ToInt64(reader.GetValue(0));
					}
					for (int i = 0; i < names.Length; i++)
					{
						row.Values[i] = reader.GetValue(i + first);
					}
					rows.Add(row);
				}
			}

			m_Connection = connection;
			m_Table = isTable ? table : null;
			m_Names = names;
			m_Rows = rows;
			m_Open = true;
			m_Position = NextVisible(0);
		}

		/// <summary>
		/// Closes the recordset; changes not yet written by UpdateBatch are dropped.
		/// </summary>
		public void Close()
		{
			EnsureOpen();
			m_Open = false;
			m_Rows = new List<Row>();
			m_Names = new string[0];
			m_Connection = null;
			m_Table = null;
		}

		/// <summary>Moves to the first row (deleted rows are skipped).</summary>
		public void MoveFirst()
		{
			EnsureOpen();
			m_Position = NextVisible(0);
		}

		/// <summary>Moves to the next row (deleted rows are skipped).</summary>
		public void MoveNext()
		{
			if (EOF)
			{
				throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.");
			}
			m_Position = NextVisible(m_Position + 1);
		}

		/// <summary>Moves to the last row (deleted rows are skipped).</summary>
		public void MoveLast()
		{
			EnsureOpen();
			int position = m_Rows.Count - 1;
			while (position >= 0 && m_Rows[position].Hidden)
			{
				position--;
			}
			m_Position = (position >= 0) ? position : m_Rows.Count;
		}

		/// <summary>
		/// Adds a new row at the end and makes it the current row; it is inserted by UpdateBatch.
		/// </summary>
		/// <param name="FieldList">A column name, or an array of names; may be missing.</param>
		/// <param name="Values">A value, or an array of values in the order of the names.</param>
		public void AddNew(object FieldList, object Values)
		{
			EnsureOpen();
			EnsureUpdatable();
			Row row = NewRow(m_Names.Length, RowStatus.New);
			m_Rows.Add(row);
			m_Position = m_Rows.Count - 1;

			if (FieldList == null || FieldList is Missing)
			{
				return;
			}
			Array names = FieldList as Array;
			if (names == null)
			{
				SetValue(m_Fields.OrdinalOf(FieldList), Values);
				return;
			}
			Array values = Values as Array;
			if (values == null || values.Length != names.Length)
			{
				throw new ArgumentException("The values do not match the field names.", "Values");
			}
			for (int i = 0; i < names.Length; i++)
			{
				SetValue(m_Fields.OrdinalOf(names.GetValue(i)), values.GetValue(i));
			}
		}

		/// <summary>
		/// Marks the current row deleted; it is deleted by UpdateBatch. Only adAffectCurrent is done.
		/// </summary>
		public void Delete(AffectEnum AffectRecords)
		{
			EnsureUpdatable();
			if (AffectRecords != AffectEnum.adAffectCurrent)
			{
				throw new NotSupportedException("Only the current record can be deleted here.");
			}
			Row row = CurrentRow();
			row.Status = (row.Status == RowStatus.New) ? RowStatus.Unchanged : RowStatus.Deleted;
			row.Hidden = true;
		}

		/// <summary>
		/// Writes the pending inserts, changes and deletes (of all rows, or of the current row for
		/// adAffectCurrent), inside the connection's transaction if one is pending.
		/// </summary>
		public void UpdateBatch(AffectEnum AffectRecords)
		{
			EnsureOpen();
			List<Row> rows = new List<Row>();
			if (AffectRecords == AffectEnum.adAffectCurrent)
			{
				if (m_Position >= 0 && m_Position < m_Rows.Count)
				{
					rows.Add(m_Rows[m_Position]);
				}
			}
			else
			{
				rows.AddRange(m_Rows);
			}
			rows.RemoveAll(delegate(Row row) { return row.Status == RowStatus.Unchanged; });
			if (rows.Count == 0)
			{
				return;
			}
			EnsureUpdatable();

			OleDbConnection connection = m_Connection.OleDbConnection;
			if (connection == null)
			{
				throw new InvalidOperationException("Operation is not allowed when the object is closed.");
			}
			OleDbTransaction transaction = m_Connection.Transaction;
			bool ownTransaction = (transaction == null);
			if (ownTransaction)
			{
				transaction = connection.BeginTransaction();
			}

			// The rows in memory change only once everything is written.
			List<KeyValuePair<Row, Row>> written = new List<KeyValuePair<Row, Row>>();
			try
			{
				foreach (Row row in rows)
				{
					written.Add(new KeyValuePair<Row, Row>(row, WriteRow(row, connection, transaction)));
				}
				if (ownTransaction)
				{
					transaction.Commit();
				}
			}
			catch
			{
				if (ownTransaction)
				{
					transaction.Rollback();
				}
				throw;
			}

			foreach (KeyValuePair<Row, Row> pair in written)
			{
				if (pair.Value != null)
				{
					pair.Key.RowId = pair.Value.RowId;
					pair.Key.Values = pair.Value.Values;
				}
				pair.Key.Changed = new bool[m_Names.Length];
				pair.Key.Status = RowStatus.Unchanged;
			}
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>A column of the current row.</summary>
		internal object GetValue(int ordinal)
		{
			return CurrentRow().Values[ordinal];
		}

		/// <summary>Sets a column of the current row and marks the row changed.</summary>
		internal void SetValue(int ordinal, object value)
		{
			Row row = CurrentRow();
			row.Values[ordinal] = value ?? DBNull.Value;
			row.Changed[ordinal] = true;
			if (row.Status == RowStatus.Unchanged)
			{
				row.Status = RowStatus.Modified;
			}
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>Throws unless the recordset is open.</summary>
		private void EnsureOpen()
		{
			if (!m_Open)
			{
				throw new InvalidOperationException("Operation is not allowed when the object is closed.");
			}
		}

		/// <summary>Throws unless the recordset was loaded from a table (so rows can be found again).</summary>
		private void EnsureUpdatable()
		{
			EnsureOpen();
			if (m_Table == null)
			{
				throw new NotSupportedException("This recordset was not opened on a table, so it cannot be updated.");
			}
		}

		/// <summary>The current row; throws at BOF, at EOF or on a deleted row.</summary>
		private Row CurrentRow()
		{
			EnsureOpen();
			if (m_Position < 0 || m_Position >= m_Rows.Count || m_Rows[m_Position].Hidden)
			{
				throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.");
			}
			return m_Rows[m_Position];
		}

		/// <summary>The first row from a position on that is not deleted, or the row count.</summary>
		private int NextVisible(int position)
		{
			while (position < m_Rows.Count && m_Rows[position].Hidden)
			{
				position++;
			}
			return position;
		}

		/// <summary>The first row that is not deleted, or -1.</summary>
		private int FirstVisible()
		{
			int position = NextVisible(0);
			return (position < m_Rows.Count) ? position : -1;
		}

		/// <summary>A row with every column NULL and unchanged.</summary>
		private static Row NewRow(int columns, RowStatus status)
		{
			Row row = new Row();
			row.Values = new object[columns];
			row.Changed = new bool[columns];
			row.Status = status;
			for (int i = 0; i < columns; i++)
			{
				row.Values[i] = DBNull.Value;
			}
			return row;
		}

		/// <summary>
		/// Writes one pending row with parameterised SQL.
		/// </summary>
		/// <returns>For an insert, the row as now stored (with its rowid and defaults); else null.</returns>
		private Row WriteRow(Row row, OleDbConnection connection, OleDbTransaction transaction)
		{
			string table = "[" + m_Table + "]";
			using (OleDbCommand command = new OleDbCommand(string.Empty, connection, transaction))
			{
				List<string> columns = new List<string>();
				for (int i = 0; i < m_Names.Length; i++)
				{
					if (row.Changed[i])
					{
						columns.Add("[" + m_Names[i] + "]");
						command.Parameters.AddWithValue("@" + m_Names[i], row.Values[i]);
					}
				}

				switch (row.Status)
				{
					case RowStatus.New:
						string[] marks = new string[columns.Count];
						for (int i = 0; i < marks.Length; i++)
						{
							marks[i] = "?";
						}
						command.CommandText = (columns.Count == 0)
							? "INSERT INTO " + table + " DEFAULT VALUES"
							: "INSERT INTO " + table + " (" + string.Join(", ", columns.ToArray()) + ") VALUES (" + string.Join(", ", marks) + ")";
						command.ExecuteNonQuery();
						return ReadBack(connection, transaction, table);

					case RowStatus.Modified:
						if (columns.Count == 0)
						{
							return null;
						}
						command.CommandText = "UPDATE " + table + " SET " + string.Join(" = ?, ", columns.ToArray()) + " = ? WHERE _rowid_ = ?";
						command.Parameters.AddWithValue("@RowId", row.RowId);
						break;

					default:
						command.CommandText = "DELETE FROM " + table + " WHERE _rowid_ = ?";
						command.Parameters.Clear();
						command.Parameters.AddWithValue("@RowId", row.RowId);
						break;
				}

				if (command.ExecuteNonQuery() != 1)
				{
					throw new InvalidOperationException("Row cannot be located for updating. Some values may have been changed since it was last read.");
				}
				return null;
			}
		}

		/// <summary>
		/// Reads back the row just inserted, so its rowid and the table's defaults are known.
		/// </summary>
		private Row ReadBack(OleDbConnection connection, OleDbTransaction transaction, string table)
		{
			using (OleDbCommand command = new OleDbCommand(
				"SELECT _rowid_ AS [" + RowIdColumn + "], * FROM " + table + " WHERE _rowid_ = last_insert_rowid()", connection, transaction))
			using (OleDbDataReader reader = command.ExecuteReader())
			{
				reader.Read();
				Row stored = NewRow(m_Names.Length, RowStatus.Unchanged);
				stored.RowId = Convert.ToInt64(reader.GetValue(0));
				for (int i = 0; i < m_Names.Length; i++)
				{
					stored.Values[i] = reader.GetValue(i + 1);
				}
				return stored;
			}
		}

		#endregion Private Methods
	}

	/// <summary>
	/// The columns of a recordset, as ADO's Fields collection.
	/// </summary>
	public class Fields
	{
		#region Members

		private readonly Recordset m_Recordset;

		#endregion Members

		#region Constructor(s)

		/// <summary>Created by the recordset.</summary>
		internal Fields(Recordset recordset)
		{
			m_Recordset = recordset;
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>The number of columns.</summary>
		public int Count
		{
			get { return m_Recordset.Names.Length; }
		}

		/// <summary>A column by name (ignoring case) or by position.</summary>
		public Field this[object Index]
		{
			get
			{
				int ordinal = OrdinalOf(Index);
				return new Field(m_Recordset, ordinal, m_Recordset.Names[ordinal]);
			}
		}

		#endregion Properties

		#region Internal Methods

		/// <summary>The position of a column given by name or by number.</summary>
		internal int OrdinalOf(object index)
		{
			string[] names = m_Recordset.Names;
			string name = index as string;
			if (name == null)
			{
				int ordinal = Convert.ToInt32(index);
				if (ordinal < 0 || ordinal >= names.Length)
				{
					throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
				}
				return ordinal;
			}
			for (int i = 0; i < names.Length; i++)
			{
				if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
		}

		#endregion Internal Methods
	}

	/// <summary>
	/// One column of the current row, as ADO's Field object.
	/// </summary>
	public class Field
	{
		#region Members

		private readonly Recordset m_Recordset;
		private readonly int m_Ordinal;
		private readonly string m_Name;

		#endregion Members

		#region Constructor(s)

		/// <summary>Created by Fields.</summary>
		internal Field(Recordset recordset, int ordinal, string name)
		{
			m_Recordset = recordset;
			m_Ordinal = ordinal;
			m_Name = name;
		}

		#endregion Constructor(s)

		#region Properties

		/// <summary>The column name.</summary>
		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>
		/// The value in the current row; setting it marks the row changed for UpdateBatch.
		/// </summary>
		public object Value
		{
			get { return m_Recordset.GetValue(m_Ordinal); }
			set { m_Recordset.SetValue(m_Ordinal, value); }
		}

		#endregion Properties
	}
}
