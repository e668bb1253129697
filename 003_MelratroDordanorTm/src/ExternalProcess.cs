namespace Melratro.Dordanor.Tm
{
	using System.Data.OleDb;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// The common part of PreProcess and PostProcess: an external program that a session runs,
	/// kept under its ProcessCode in a table of its own ([PreProcess] or [PostProcess]). This
	/// class holds the columns both tables have and the IConfigurable methods that need no
	/// other; only PreProcess and PostProcess derive from it.
	/// </summary>
	public abstract class ExternalProcess : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// Represents the ProcessCode property and column.
		/// </summary>
		private string m_ProcessCode;

		/// <summary>
		/// Represents the ProcessPath property and column.
		/// </summary>
		private string m_ProcessPath;

		/// <summary>
		/// Represents the Command property and column.
		/// </summary>
		private string m_Command;

		/// <summary>
		/// Represents the Parameters property and column.
		/// </summary>
		private string m_Parameters;

		/// <summary>
		/// Represents the WorkingDirectory property and column.
		/// </summary>
		private string m_WorkingDirectory;

		/// <summary>
		/// Represents the RunHidden property and column.
		/// </summary>
		private bool m_RunHidden;

		#endregion


		#region Public Properties

		/// <summary>
		/// ProcessCode is the record key, kept exactly as given. Send classes refer to a
		/// pre-process through SendClass.ProcessCode, receive classes to a post-process through
		/// ReceiveClass.ProcessCode.
		/// </summary>
		public string ProcessCode
		{
			get { return m_ProcessCode; }
			set { m_ProcessCode = value; }
		}

		/// <summary>
		/// ProcessPath Column: the folder that holds the program, without a trailing separator.
		/// </summary>
		public string ProcessPath
		{
			get { return m_ProcessPath; }
			set { m_ProcessPath = value; }
		}

		/// <summary>
		/// Command Column: the program's file name inside ProcessPath.
		/// </summary>
		public string Command
		{
			get { return m_Command; }
			set { m_Command = value; }
		}

		/// <summary>
		/// Parameters Column: the command-line arguments.
		/// </summary>
		public string Parameters
		{
			get { return m_Parameters; }
			set { m_Parameters = value; }
		}

		/// <summary>
		/// WorkingDirectory Column.
		/// </summary>
		public string WorkingDirectory
		{
			get { return m_WorkingDirectory; }
			set { m_WorkingDirectory = value; }
		}

		/// <summary>
		/// RunHidden Column: start the program with a hidden window.
		/// </summary>
		public bool RunHidden
		{
			get { return m_RunHidden; }
			set { m_RunHidden = value; }
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// The table of the process, and the name its commands give it: "PreProcess" or
		/// "PostProcess".
		/// </summary>
		internal abstract string TableName
		{
			get;
		}

		/// <summary>
		/// The name of the process's TMC section, the one TMCFileParser reads: "PREPROC" or
		/// "POSTPROC".
		/// </summary>
		internal abstract string TMCSectionName
		{
			get;
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		internal ExternalProcess()
		{
			// Every string field starts as "" rather than null, so a new object can build SQL and
			// TMC text without null checks.
			m_ProcessCode = "";
			m_ProcessPath = "";
			m_Command = "";
			m_Parameters = "";
			m_WorkingDirectory = "";
		}

		#region Public Methods

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  Converts the process to a [PREPROC] or
		/// [POSTPROC] section of name=value lines used to write data to a TMC file.
		/// </summary>
		/// <returns>The section text.</returns>
		public string GetConfigTMC()
		{
			StringBuilder sb = new StringBuilder();
			// The names are the ones TMCFileParser reads for the section. Booleans are appended
			// through bool.ToString, giving "True" or "False", and the section ends with a blank
			// line.
			sb.Append("[" + TMCSectionName + "]\r\n");
			sb.Append("ProcessCode=");
			sb.Append(m_ProcessCode);
			sb.Append("\r\n");
			sb.Append("ProcessPath=");
			sb.Append(m_ProcessPath);
			sb.Append("\r\n");
			sb.Append("Command=");
			sb.Append(m_Command);
			sb.Append("\r\n");
			sb.Append("Parameters=");
			sb.Append(m_Parameters);
			sb.Append("\r\n");
			sb.Append("WorkingDirectory=");
			sb.Append(m_WorkingDirectory);
			sb.Append("\r\n");
			AppendOwnConfigTMC(sb);
			sb.Append("\r\n");
			return sb.ToString();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Appends the name=value lines that follow WorkingDirectory in the process's TMC
		/// section, RunHidden among them.
		/// </summary>
		/// <param name="sb">The section text so far.</param>
		internal abstract void AppendOwnConfigTMC(StringBuilder sb);

		/// <summary>
		/// Create an object of the process's own class from the given OleDbDataReader.
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid columns of the
		/// process's table.</param>
		/// <returns>An initialized object.</returns>
		internal abstract ExternalProcess PopulateProcess(OleDbDataReader Reader);

		/// <summary>
		/// Reads the columns that both process tables have from the current row into this
		/// object. Direct casts require every column to be non-null and of the exact type; the
		/// columns are NOT NULL.
		/// </summary>
		/// <param name="Reader">An OleDbDataReader positioned on a row.</param>
		internal void ReadCommonColumns(OleDbDataReader Reader)
		{
			m_ProcessCode = (string)Reader["ProcessCode"];
			m_ProcessPath = (string)Reader["ProcessPath"];
			m_Command = (string)Reader["Command"];
			m_Parameters = (string)Reader["Parameters"];
			m_WorkingDirectory = (string)Reader["WorkingDirectory"];
			m_RunHidden = (bool)Reader["RunHidden"];
		}

		/// <summary>
		/// Runs the program.
		/// </summary>
		/// <param name="asynchLaunch">True to return as soon as the program has started, false
		/// to wait for it to end.</param>
		/// <returns>The exit code of the process, or 0 for an asynchronous launch.</returns>
		/// <exception cref="TransferManagerException">The process could not be started.</exception>
		internal int LaunchProcess(bool asynchLaunch)
		{
			ProcessHelper helper = new ProcessHelper();
			return helper.LaunchProcess(m_ProcessPath, m_Command, m_Parameters, m_WorkingDirectory, m_RunHidden, asynchLaunch);
		}

		#endregion

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string
		/// to select all properties of the process's table.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [" + TableName + "]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public abstract string GetAddConfigCommand();

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public abstract string GetUpdateConfigCommand();

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);

			string cmd = string.Format("DELETE FROM [{0}] WHERE [ProcessCode]='{1}'", TableName, processCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);

			string cmd = string.Format("SELECT * FROM [{0}] WHERE [ProcessCode]='{1}'", TableName, processCode);
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current object: the ProcessCode as given.
		/// </summary>
		/// <returns>A string containing the key value.</returns>
		public string GetConfigCombinationKey()
		{
			// Returns "" instead of null for a missing ProcessCode, and GetConfigItemByKey uses
			// that "" to skip the query.
			string key = "";
			if (m_ProcessCode != null && m_ProcessCode.Length > 0)
			{
				key = m_ProcessCode;
			}
			return key;
		}

		/// <summary>
		/// IConfigurable.GetConfigFullItemList() method.  Returns a table of all Objects of
		/// this type found in the database.  The keys to the objects are the values returned by
		/// IConfigurable.GetConfigCombinationKey().
		/// </summary>
		/// <param name="connection">An OleDbConnection to the DORDANOR database.
		/// This connection must be open.</param>
		/// <returns>A Hashtable contianing all Objects in the database.</returns>
		public OrderedHashtable GetConfigFullItemList(OleDbConnection connection)
		{
			return ConfigItemReader.ReadFullItemList(this, connection, PopulateProcess);
		}

		/// <summary>
		/// IConfigurable.GetConfigItemByKey() method.  Returns a Object from the database
		/// using the key properties of the current Object.
		/// </summary>
		/// <param name="connection">An OleDbConnection to the DORDANOR database.
		/// This connection must be open.</param>
		/// <returns>An Object if the current object's key is found, otherwise null.</returns>
		public IConfigurable GetConfigItemByKey(OleDbConnection connection)
		{
			return ConfigItemReader.ReadItemByKey(this, connection, PopulateProcess);
		}

		#endregion
	}
}
