namespace Melratro.Dordanor.Tm
{
	using System;
	using System.Data.OleDb;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for post-process maintenance. A post-process is an external program
	/// that a session runs for a receive class, either after each file (mode "I") or once after
	/// the session has received its files (mode "S").
	/// </summary>
	public class PostProcess : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// Represents the PostProcess.ProcessCode property and column.
		/// </summary>
		private string m_ProcessCode;

		/// <summary>
		/// Represents the PostProcess.ProcessPath property and column.
		/// </summary>
		private string m_ProcessPath;

		/// <summary>
		/// Represents the PostProcess.Command property and column.
		/// </summary>
		private string m_Command;

		/// <summary>
		/// Represents the PostProcess.Parameters property and column.
		/// </summary>
		private string m_Parameters;

		/// <summary>
		/// Represents the PostProcess.WorkingDirectory property and column.
		/// </summary>
		private string m_WorkingDirectory;

		/// <summary>
		/// Represents the PostProcess.ProcessMode property and column.
		/// </summary>
		private string m_ProcessMode;

		/// <summary>
		/// Represents the PostProcess.AsynchLaunch property and column.
		/// </summary>
		private bool m_AsynchLaunch;

		/// <summary>
		/// Represents the PostProcess.RunHidden property and column.
		/// </summary>
		private bool m_RunHidden;

		/// <summary>
		/// Represents the PostProcess.RequireFiles property and column.
		/// </summary>
		private bool m_RequireFiles;

		#endregion


		#region Public Properties

		/// <summary>
		/// ProcessCode is the record key, kept exactly as given. Receive classes refer to it
		/// through ReceiveClass.ProcessCode.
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
		/// RunHidden Column: start the program with a hidden window.
		/// </summary>
		public bool RunHidden
		{
			get { return m_RunHidden; }
			set { m_RunHidden = value; }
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

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public PostProcess()
		{
			// Every string field starts as "" rather than null, so a new object can build SQL and
			// TMC text without null checks, and ProcessMode.ToUpper in ReceiveClass never meets a
			// null.
			m_ProcessCode = "";
			m_ProcessPath = "";
			m_Command = "";
			m_Parameters = "";
			m_WorkingDirectory = "";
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
			ProcessHelper helper = new ProcessHelper();
			return helper.LaunchProcess(m_ProcessPath, m_Command, m_Parameters, m_WorkingDirectory, m_RunHidden, m_AsynchLaunch);
		}

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  Converts the process to a [POSTPROC] section
		/// of name=value lines used to write data to a TMC file.
		/// </summary>
		/// <returns>The section text.</returns>
		public string GetConfigTMC()
		{
			StringBuilder sb = new StringBuilder();
			// The names are the ones TMCFileParser reads for [POSTPROC]. Booleans are appended
			// through bool.ToString, giving "True" or "False", and the section ends with a blank
			// line.
			sb.Append("[POSTPROC]\r\n");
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
			sb.Append("ProcessMode=");
			sb.Append(m_ProcessMode);
			sb.Append("\r\n");
			sb.Append("AsynchLaunch=");
			sb.Append(m_AsynchLaunch);
			sb.Append("\r\n");
			sb.Append("RunHidden=");
			sb.Append(m_RunHidden);
			sb.Append("\r\n");
			sb.Append("RequireFiles=");
			sb.Append(m_RequireFiles);
			sb.Append("\r\n");
			sb.Append("\r\n");
			return sb.ToString();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Create a PostProcess object from the given OleDbDataReader
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid PostProcess
		/// table columns.</param>
		/// <returns>An initialized PostProcess object.</returns>
		private PostProcess PopulatePostProcess(OleDbDataReader Reader)
		{
			PostProcess process = new PostProcess();
			// Direct casts require every column to be non-null and of the exact type; the columns
			// are NOT NULL.
			process.ProcessCode = (string)Reader["ProcessCode"];
			process.ProcessPath = (string)Reader["ProcessPath"];
			process.Command = (string)Reader["Command"];
			process.Parameters = (string)Reader["Parameters"];
			process.WorkingDirectory = (string)Reader["WorkingDirectory"];
			process.ProcessMode = (string)Reader["ProcessMode"];
			process.AsynchLaunch = (bool)Reader["AsynchLaunch"];
			process.RunHidden = (bool)Reader["RunHidden"];
			process.RequireFiles = (bool)Reader["RequireFiles"];
			return process;
		}

		#endregion

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string
		/// to select all PostProcess properties.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [PostProcess]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current PostProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetAddConfigCommand()
		{
			// Every string value goes through TerminateLiteralItems before it is placed inside
			// single quotes in the command text.
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);
			string processPath = TMDatabaseHelper.TerminateLiteralItems(m_ProcessPath);
			string command = TMDatabaseHelper.TerminateLiteralItems(m_Command);
			string parameters = TMDatabaseHelper.TerminateLiteralItems(m_Parameters);
			string workingDirectory = TMDatabaseHelper.TerminateLiteralItems(m_WorkingDirectory);
			string processMode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessMode);

			string cmd = string.Format("INSERT INTO [PostProcess]([ProcessCode],[ProcessPath],[Command],[Parameters],[WorkingDirectory],[ProcessMode],[AsynchLaunch],[RunHidden],[RequireFiles]) values('{0}','{1}','{2}','{3}','{4}','{5}',{6},{7},{8})",
				processCode, processPath, command, parameters, workingDirectory, processMode,
				m_AsynchLaunch, m_RunHidden, m_RequireFiles);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current PostProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetUpdateConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);
			string processPath = TMDatabaseHelper.TerminateLiteralItems(m_ProcessPath);
			string command = TMDatabaseHelper.TerminateLiteralItems(m_Command);
			string parameters = TMDatabaseHelper.TerminateLiteralItems(m_Parameters);
			string workingDirectory = TMDatabaseHelper.TerminateLiteralItems(m_WorkingDirectory);
			string processMode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessMode);

			// ProcessCode appears only in the WHERE clause, so an update can never change the key.
			string cmd = string.Format("UPDATE [PostProcess] SET [ProcessPath]='{0}',[Command]='{1}',[Parameters]='{2}',[WorkingDirectory]='{3}',[ProcessMode]='{4}',[AsynchLaunch]={5},[RunHidden]={6},[RequireFiles]={7} WHERE [ProcessCode]='{8}'",
				processPath, command, parameters, workingDirectory, processMode,
				m_AsynchLaunch, m_RunHidden, m_RequireFiles, processCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current PostProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);

			string cmd = string.Format("DELETE FROM [PostProcess] WHERE [ProcessCode]='{0}'", processCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current PostProcess object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);

			string cmd = string.Format("SELECT * FROM [PostProcess] WHERE [ProcessCode]='{0}'", processCode);
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current PostProcess object: the ProcessCode as given.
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
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			OrderedHashtable codeList = new OrderedHashtable();
			string cmd = GetFullListConfigSearchCommand();

			using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, cmd))
			{
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						PostProcess item = this.PopulatePostProcess(reader);
						string key = item.GetConfigCombinationKey();
						codeList.Add(key, item);
					}
				}
			}
			return codeList;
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
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			IConfigurable matchingItem = null;
			string key = GetConfigCombinationKey();
			// An empty key returns null without querying.
			if (key.Length > 0)
			{
				string cmd = GetSearchConfigCommand();

				using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, cmd))
				{
					if (reader.HasRows)
					{
						// If several rows match, the last one read is the one returned.
						while (reader.Read())
						{
							PostProcess item = PopulatePostProcess(reader);
							matchingItem = item;
						}
					}
				}
			}
			return matchingItem;
		}

		#endregion
	}
}
