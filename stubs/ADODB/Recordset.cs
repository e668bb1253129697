// STAND-IN: ADO (COM, the ADODB interop assembly) Recordset, Fields and Field, over the OLE DB
// stand-in. See Connection.cs. Opened on a table name, the recordset loads the whole table
// (with each row's hidden SQLite rowid) into memory, as ADO's client cursor does; whatever the
// cursor type asked for, it can move first, next and last. Field changes, AddNew and Delete are
// kept pending until UpdateBatch writes them inside the connection's transaction (the program
// begins one before any change), finding each changed or deleted row by its rowid.
using System;
using System.Collections.Generic;
using System.Data.OleDb;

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
			get { return m_Position >= m_Rows.Count; }
		}

		/// <summary>True when there are no rows (the recordset never moves before its first row).</summary>
		public bool BOF
		{
			get { return NextVisible(0) >= m_Rows.Count; }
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
		/// <param name="Source">A table name.</param>
		/// <param name="ActiveConnection">An open ADODB.Connection.</param>
		/// <param name="CursorType">Not used: the rows are always a snapshot in memory.</param>
		/// <param name="LockType">Not used: changes are always kept for UpdateBatch.</param>
		/// <param name="Options">Not used.</param>
		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
		{
			Connection connection = (Connection)ActiveConnection;
			string table = (string)Source;
			List<Row> rows = new List<Row>();
			string[] names;
			using (OleDbCommand command = new OleDbCommand(
				"SELECT _rowid_ AS [" + RowIdColumn + "], * FROM [" + table + "]", connection.OleDbConnection, connection.Transaction))
			using (OleDbDataReader reader = command.ExecuteReader())
			{
				names = new string[reader.FieldCount - 1];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = reader.GetName(i + 1);
				}
				while (reader.Read())
				{
					rows.Add(ReadRow(reader, names.Length));
				}
			}

			m_Connection = connection;
			m_Table = table;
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
			m_Open = false;
			m_Rows = new List<Row>();
			m_Connection = null;
		}

		/// <summary>Moves to the first row (deleted rows are skipped).</summary>
		public void MoveFirst()
		{
			m_Position = NextVisible(0);
		}

		/// <summary>Moves to the next row (deleted rows are skipped).</summary>
		public void MoveNext()
		{
			m_Position = NextVisible(m_Position + 1);
		}

		/// <summary>Moves to the last row (deleted rows are skipped).</summary>
		public void MoveLast()
		{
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
		/// <param name="FieldList">An array of column names.</param>
		/// <param name="Values">An array of values in the order of the names.</param>
		public void AddNew(object FieldList, object Values)
		{
			m_Rows.Add(NewRow(m_Names.Length, RowStatus.New));
			m_Position = m_Rows.Count - 1;
			object[] names = (object[])FieldList;
			object[] values = (object[])Values;
			for (int i = 0; i < names.Length; i++)
			{
				SetValue(m_Fields.OrdinalOf((string)names[i]), values[i]);
			}
		}

		/// <summary>
		/// Marks the current row deleted; it is deleted by UpdateBatch. (The program deletes
		/// adAffectCurrent only.)
		/// </summary>
		public void Delete(AffectEnum AffectRecords)
		{
			Row row = CurrentRow();
			row.Status = (row.Status == RowStatus.New) ? RowStatus.Unchanged : RowStatus.Deleted;
			row.Hidden = true;
		}

		/// <summary>
		/// Writes the pending inserts, changes and deletes of all rows (the program asks for
		/// adAffectAll only), inside the connection's transaction.
		/// </summary>
		public void UpdateBatch(AffectEnum AffectRecords)
		{
			OleDbConnection connection = m_Connection.OleDbConnection;
			OleDbTransaction transaction = m_Connection.Transaction;
			foreach (Row row in m_Rows)
			{
				if (row.Status != RowStatus.Unchanged)
				{
					WriteRow(row, connection, transaction);
					row.Changed = new bool[m_Names.Length];
					row.Status = RowStatus.Unchanged;
				}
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

		/// <summary>The current row; throws at BOF, at EOF or on a deleted row.</summary>
		private Row CurrentRow()
		{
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

		/// <summary>A row as read from a SELECT of the rowid and then every column.</summary>
		private static Row ReadRow(OleDbDataReader reader, int columns)
		{
			Row row = NewRow(columns, RowStatus.Unchanged);
			row.RowId = Convert.ToInt64(reader.GetValue(0));
			for (int i = 0; i < columns; i++)
			{
				row.Values[i] = reader.GetValue(i + 1);
			}
			return row;
		}

		/// <summary>
		/// Writes one pending row with parameterised SQL; an inserted row gets its new rowid.
		/// </summary>
		private void WriteRow(Row row, OleDbConnection connection, OleDbTransaction transaction)
		{
			string table = "[" + m_Table + "]";
			using (OleDbCommand command = new OleDbCommand(string.Empty, connection, transaction))
			{
				List<string> columns = new List<string>();
				for (int i = 0; i < m_Names.Length && row.Status != RowStatus.Deleted; i++)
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
						command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", columns.ToArray()) + ") VALUES ("
							+ string.Join(", ", columns.ConvertAll(delegate(string column) { return "?"; }).ToArray()) + ")";
						command.ExecuteNonQuery();
						command.CommandText = "SELECT last_insert_rowid()";
						using (OleDbDataReader reader = command.ExecuteReader())
						{
							reader.Read();
							row.RowId = Convert.ToInt64(reader.GetValue(0));
						}
						return;

					case RowStatus.Modified:
						command.CommandText = "UPDATE " + table + " SET " + string.Join(" = ?, ", columns.ToArray()) + " = ? WHERE _rowid_ = ?";
						break;

					default:
						command.CommandText = "DELETE FROM " + table + " WHERE _rowid_ = ?";
						break;
				}
				command.Parameters.AddWithValue("@RowId", row.RowId);
				command.ExecuteNonQuery();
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

		/// <summary>A column by name (ignoring case) or by position.</summary>
		public Field this[object Index]
		{
			get
			{
				return new Field(m_Recordset, OrdinalOf((string)Index));
			}
		}

		#endregion Properties

		#region Internal Methods

		/// <summary>The position of a named column (ignoring case).</summary>
		internal int OrdinalOf(string name)
		{
			string[] names = m_Recordset.Names;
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

		#endregion Members

		#region Constructor(s)

		/// <summary>Created by Fields.</summary>
		internal Field(Recordset recordset, int ordinal)
		{
			m_Recordset = recordset;
			m_Ordinal = ordinal;
		}

		#endregion Constructor(s)

		#region Properties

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
