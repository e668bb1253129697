namespace Melratro.Dordanor.Tm
{
	using System.Data.OleDb;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for post-process maintenance. A post-process is an external program
	/// that a session runs for a receive class, either after each file (mode "I") or once after
	/// the session has received its files (mode "S"). Its columns beyond those of
	/// ExternalProcess are ProcessMode, AsynchLaunch and RequireFiles.
	/// </summary>
	public class PostProcess : ExternalProcess
	{
		#region Private member variables

		/// <summary>
		/// Represents the PostProcess.ProcessMode property and column.
		/// </summary>
		private string m_ProcessMode;

		/// <summary>
		/// Represents the PostProcess.AsynchLaunch property and column.
		/// </summary>
		private bool m_AsynchLaunch;

		/// <summary>
		/// Represents the PostProcess.RequireFiles property and column.
		/// </summary>
		private bool m_RequireFiles;

		#endregion


		#region Public Properties

		/// <summary>
		/// ProcessMode Column: "I" or "S". ReceiveClass compares it without case.
		/// </summary>
		public string ProcessMode
		{
			get { return m_ProcessMode; }
			set { m_ProcessMode = value; }
		}

		/// <summary>
		/// AsynchLaunch Column: start the program and go on without waiting for it.
		/// </summary>
		public bool AsynchLaunch
		{
			get { return m_AsynchLaunch; }
			set { m_AsynchLaunch = value; }
		}

		/// <summary>
		/// RequireFiles Column: run only if the session saved a file for the receive class.
		/// </summary>
		public bool RequireFiles
		{
			get { return m_RequireFiles; }
			set { m_RequireFiles = value; }
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// The [PostProcess] table.
		/// </summary>
		internal override string TableName
		{
			get { return "PostProcess"; }
		}

		/// <summary>
		/// The [POSTPROC] section.
		/// </summary>
		internal override string TMCSectionName
		{
			get { return "POSTPROC"; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public PostProcess()
		{
			// ProcessMode starts as "" like the strings of ExternalProcess, so
			// ProcessMode.ToUpper in ReceiveClass never meets a null.
			m_ProcessMode = "";
		}

		#region Public Methods

		/// <summary>
		/// Runs the post-process. With AsynchLaunch set it returns as soon as the program has
		/// started; otherwise it waits for the program to end.
		/// </summary>
		/// <returns>The exit code of the process, or 0 for an asynchronous launch.</returns>
		/// <exception cref="TransferManagerException">The process could not be started.</exception>
		public int Launch()
		{
			return LaunchProcess(m_AsynchLaunch);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Appends the lines of the [POSTPROC] section from ProcessMode on.
		/// </summary>
		/// <param name="sb">The section text so far.</param>
		internal override void AppendOwnConfigTMC(StringBuilder sb)
		{
			sb.Append("ProcessMode=");
			sb.Append(m_ProcessMode);
			sb.Append("\r\n");
			sb.Append("AsynchLaunch=");
			sb.Append(m_AsynchLaunch);
			sb.Append("\r\n");
			sb.Append("RunHidden=");
			sb.Append(RunHidden);
			sb.Append("\r\n");
			sb.Append("RequireFiles=");
			sb.Append(m_RequireFiles);
			sb.Append("\r\n");
		}

		/// <summary>
		/// Create a PostProcess object from the given OleDbDataReader
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid PostProcess
		/// table columns.</param>
		/// <returns>An initialized PostProcess object.</returns>
		internal override ExternalProcess PopulateProcess(OleDbDataReader Reader)
		{
			PostProcess process = new PostProcess();
			process.ReadCommonColumns(Reader);
			// Direct casts require every column to be non-null and of the exact type; the columns
			// are NOT NULL.
			process.ProcessMode = (string)Reader["ProcessMode"];
			process.AsynchLaunch = (bool)Reader["AsynchLaunch"];
			process.RequireFiles = (bool)Reader["RequireFiles"];
			return process;
		}

		#endregion

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current PostProcess object.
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
			string processMode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessMode);

			string cmd = string.Format("INSERT INTO [PostProcess]([ProcessCode],[ProcessPath],[Command],[Parameters],[WorkingDirectory],[ProcessMode],[AsynchLaunch],[RunHidden],[RequireFiles]) values('{0}','{1}','{2}','{3}','{4}','{5}',{6},{7},{8})",
				processCode, processPath, command, parameters, workingDirectory, processMode,
				m_AsynchLaunch, RunHidden, m_RequireFiles);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current PostProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public override string GetUpdateConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(ProcessCode);
			string processPath = TMDatabaseHelper.TerminateLiteralItems(ProcessPath);
			string command = TMDatabaseHelper.TerminateLiteralItems(Command);
			string parameters = TMDatabaseHelper.TerminateLiteralItems(Parameters);
			string workingDirectory = TMDatabaseHelper.TerminateLiteralItems(WorkingDirectory);
			string processMode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessMode);

			// ProcessCode appears only in the WHERE clause, so an update can never change the key.
			string cmd = string.Format("UPDATE [PostProcess] SET [ProcessPath]='{0}',[Command]='{1}',[Parameters]='{2}',[WorkingDirectory]='{3}',[ProcessMode]='{4}',[AsynchLaunch]={5},[RunHidden]={6},[RequireFiles]={7} WHERE [ProcessCode]='{8}'",
				processPath, command, parameters, workingDirectory, processMode,
				m_AsynchLaunch, RunHidden, m_RequireFiles, processCode);

			return cmd;
		}

		#endregion
	}
}
