namespace Melratro.Dordanor.Tm
{
	using System.Data.OleDb;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for pre-process maintenance. A pre-process is an external program that
	/// a session runs, and waits for, before it sends the files of a send class. Its columns and
	/// most of its IConfigurable methods are those of ExternalProcess.
	/// </summary>
	public class PreProcess : ExternalProcess
	{
		#region Internal Properties

		/// <summary>
		/// The [PreProcess] table.
		/// </summary>
		internal override string TableName
		{
			get { return "PreProcess"; }
		}

		/// <summary>
		/// The [PREPROC] section.
		/// </summary>
		internal override string TMCSectionName
		{
			get { return "PREPROC"; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public PreProcess()
		{
		}

		#region Public Methods

		/// <summary>
		/// Runs the pre-process and waits for it to end, so that the files it makes are there
		/// before the send class's folder is read.
		/// </summary>
		/// <returns>The exit code of the process.</returns>
		/// <exception cref="TransferManagerException">The process could not be started.</exception>
		public int Launch()
		{
			return LaunchProcess(false);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Appends the RunHidden line, the last of the [PREPROC] section.
		/// </summary>
		/// <param name="sb">The section text so far.</param>
		internal override void AppendOwnConfigTMC(StringBuilder sb)
		{
			sb.Append("RunHidden=");
			sb.Append(RunHidden);
			sb.Append("\r\n");
		}

		/// <summary>
		/// Create a PreProcess object from the given OleDbDataReader
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid PreProcess
		/// table columns.</param>
		/// <returns>An initialized PreProcess object.</returns>
		internal override ExternalProcess PopulateProcess(OleDbDataReader Reader)
		{
			PreProcess process = new PreProcess();
			process.ReadCommonColumns(Reader);
			return process;
		}

		#endregion

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current PreProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public override string GetAddConfigCommand()
		{
			// Every string value goes through TerminateLiteralItems before it is placed inside
			// single quotes in the command text.
			string processCode = TMDatabaseHelper.TerminateLiteralItems(ProcessCode);
			string processPath = TMDatabaseHelper.TerminateLiteralItems(ProcessPath);
			string command = TMDatabaseHelper.TerminateLiteralItems(Command);
			string parameters = TMDatabaseHelper.TerminateLiteralItems(Parameters);
			string workingDirectory = TMDatabaseHelper.TerminateLiteralItems(WorkingDirectory);

			string cmd = string.Format("INSERT INTO [PreProcess]([ProcessCode],[ProcessPath],[Command],[Parameters],[WorkingDirectory],[RunHidden]) values('{0}','{1}','{2}','{3}','{4}',{5})",
				processCode, processPath, command, parameters, workingDirectory, RunHidden);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current PreProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public override string GetUpdateConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(ProcessCode);
			string processPath = TMDatabaseHelper.TerminateLiteralItems(ProcessPath);
			string command = TMDatabaseHelper.TerminateLiteralItems(Command);
			string parameters = TMDatabaseHelper.TerminateLiteralItems(Parameters);
			string workingDirectory = TMDatabaseHelper.TerminateLiteralItems(WorkingDirectory);

			// ProcessCode appears only in the WHERE clause, so an update can never change the key.
			string cmd = string.Format("UPDATE [PreProcess] SET [ProcessPath]='{0}',[Command]='{1}',[Parameters]='{2}',[WorkingDirectory]='{3}',[RunHidden]={4} WHERE [ProcessCode]='{5}'",
				processPath, command, parameters, workingDirectory, RunHidden, processCode);

			return cmd;
		}

		#endregion
	}
}
