// STAND-IN: JRO (COM, Jet and Replication Objects: the JetEngine's CompactDatabase), which this
// machine does not have. The databases are SQLite files (see the OLE DB stand-in), so a compact
// is SQLite's "VACUUM INTO": the source is opened through the OLE DB stand-in (no pooling) and a
// compacted copy is written to the destination's Data Source. Every connection is closed before
// it returns, so the caller can delete or move both files at once.
using System.Data.OleDb;

namespace Melratro.Interop.Jro
{
	/// <summary>
	/// The Jet engine's maintenance calls, as JRO's JetEngine interface.
	/// </summary>
	public interface JetEngine
	{
		/// <summary>
		/// Writes a compacted copy of a database to a new file.
		/// </summary>
		/// <param name="SourceConnection">A Jet connection string whose Data Source is the database.</param>
		/// <param name="Destconnection">A Jet connection string whose Data Source is the new file; it must not exist.</param>
		void CompactDatabase(string SourceConnection, string Destconnection);
	}

	/// <summary>
	/// The Jet engine, as JRO's JetEngineClass.
	/// </summary>
	public class JetEngineClass : JetEngine
	{
		#region Public Methods

		/// <summary>
		/// Writes a compacted copy of the source database to the destination file.
		/// </summary>
		/// <param name="SourceConnection">A Jet connection string whose Data Source is the database.</param>
		/// <param name="Destconnection">A Jet connection string whose Data Source is the new file; it must not exist.</param>
		public void CompactDatabase(string SourceConnection, string Destconnection)
		{
			using (OleDbConnection source = new OleDbConnection(SourceConnection))
			{
				source.Open();
				using (OleDbCommand command = new OleDbCommand("VACUUM INTO ?", source))
				{
					command.Parameters.AddWithValue("@Destination", OleDbConnection.GetFilePath(Destconnection));
					command.ExecuteNonQuery();
				}
			}
		}

		#endregion Public Methods
	}
}
