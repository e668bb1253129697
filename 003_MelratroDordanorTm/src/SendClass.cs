namespace Melratro.Dordanor.Tm
{
	using System.Data.OleDb;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for IE send class maintenance. A send class names a local folder whose
	/// files a session sends, and how they are sent.
	/// </summary>
	public class SendClass : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// Represents the SendClass.ClassCode property and column.
		/// </summary>
		private string m_ClassCode;

		/// <summary>
		/// Represents the SendClass.Name property and column.
		/// </summary>
		private string m_Name;

		/// <summary>
		/// Represents the SendClass.LocalPath property and column.
		/// </summary>
		private string m_LocalPath;

		/// <summary>
		/// Represents the SendClass.SendFrom property and column.
		/// </summary>
		private string m_SendFrom;

		/// <summary>
		/// Represents the SendClass.GroupCode property and column.
		/// </summary>
		private string m_GroupCode;

		/// <summary>
		/// Represents the SendClass.ProcessCode property and column.
		/// </summary>
		private string m_ProcessCode;

		/// <summary>
		/// Represents the SendClass.BatchMode property and column.
		/// </summary>
		private string m_BatchMode;

		/// <summary>
		/// Represents the SendClass.ArchiveDays property and column.
		/// </summary>
		private int m_ArchiveDays;

		/// <summary>
		/// Represents the SendClass.SendBinary property and column.
		/// </summary>
		private bool m_SendBinary;

		/// <summary>
		/// Represents the SendClass.DefaultClass property and column.
		/// </summary>
		private bool m_DefaultClass;

		/// <summary>
		/// Represents the SendClass.DeleteAfterSend property and column.
		/// </summary>
		private bool m_DeleteAfterSend;

		/// <summary>
		/// Represents the SendClass.Compression property and column.
		/// </summary>
		private bool m_Compression;

		/// <summary>
		/// Represents the SendClass.CompressCRLF property and column.
		/// </summary>
		private bool m_CompressCRLF;

		#endregion


		#region Public Properties

		/// <summary>
		/// ClassCode is the record key. The setter trims and upper-cases every non-null value, so
		/// " ab " and "AB" give the same key and the same WHERE clause; a null is stored as given.
		/// </summary>
		public string ClassCode
		{
			get
			{
				return m_ClassCode;
			}
			set
			{
				m_ClassCode = value;
				if (m_ClassCode != null)
				{
					m_ClassCode = m_ClassCode.Trim();
					m_ClassCode = m_ClassCode.ToUpper();
				}
			}
		}

		/// <summary>
		/// Name Column.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// LocalPath Column: the folder whose files are sent.
		/// </summary>
		public string LocalPath
		{
			get { return m_LocalPath; }
			set { m_LocalPath = value; }
		}

		/// <summary>
		/// SendFrom Column: the mailbox to send from, as "Account.UserID", or "" for any.
		/// </summary>
		public string SendFrom
		{
			get { return m_SendFrom; }
			set { m_SendFrom = value; }
		}

		/// <summary>
		/// GroupCode Column. "0" means no group.
		/// </summary>
		public string GroupCode
		{
			get { return m_GroupCode; }
			set { m_GroupCode = value; }
		}

		/// <summary>
		/// ProcessCode Column: the code of the pre-process run before the send. "0" means none.
		/// </summary>
		public string ProcessCode
		{
			get { return m_ProcessCode; }
			set { m_ProcessCode = value; }
		}

		/// <summary>
		/// BatchMode Column: "A" (always) or "S" (select).
		/// </summary>
		public string BatchMode
		{
			// Trimmed and upper-cased the same way as ClassCode, so any comparison against it
			// should use upper-case literals.
			get { return m_BatchMode; }
			set
			{
				m_BatchMode = value;
				if (m_BatchMode != null)
				{
					m_BatchMode = m_BatchMode.Trim();
					m_BatchMode = m_BatchMode.ToUpper();
				}
			}
		}

		/// <summary>
		/// ArchiveDays Column: days to keep a sent file, -1 for no limit, 0 to keep none.
		/// </summary>
		public int ArchiveDays
		{
			get { return m_ArchiveDays; }
			set { m_ArchiveDays = value; }
		}

		/// <summary>
		/// SendBinary Column.
		/// </summary>
		public bool SendBinary
		{
			get { return m_SendBinary; }
			set { m_SendBinary = value; }
		}

		/// <summary>
		/// DefaultClass Column.
		/// </summary>
		public bool DefaultClass
		{
			get { return m_DefaultClass; }
			set { m_DefaultClass = value; }
		}

		/// <summary>
		/// DeleteAfterSend Column.
		/// </summary>
		public bool DeleteAfterSend
		{
			get { return m_DeleteAfterSend; }
			set { m_DeleteAfterSend = value; }
		}

		/// <summary>
		/// Compression Column.
		/// </summary>
		public bool Compression
		{
			get { return m_Compression; }
			set { m_Compression = value; }
		}

		/// <summary>
		/// CompressCRLF Column.
		/// </summary>
		public bool CompressCRLF
		{
			get { return m_CompressCRLF; }
			set { m_CompressCRLF = value; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public SendClass()
		{
			// Every string field starts as "" rather than null, so a new object can build SQL and
			// TMC text without null checks and GetConfigCombinationKey returns "" until ClassCode
			// is set.
			m_ClassCode = "";
			m_Name = "";
			m_LocalPath = "";
			m_SendFrom = "";
			m_GroupCode = "";
			m_ProcessCode = "";
			m_BatchMode = "";
		}

		#region Public Methods

		/// <summary>
		/// Get the Pre Process Object run before this class is sent.
		/// </summary>
		/// <returns>The PreProcess, or null if none is assigned or the code names no pre-process.</returns>
		public PreProcess GetPreProcess()
		{
			PreProcess preProcess = null;
			// A ProcessCode of null, "" or "0" means no pre-process is assigned, and the lookup is
			// skipped; "0" is the value the add and update commands store for an empty code.
			if ((m_ProcessCode != null) && (m_ProcessCode != "0") && (m_ProcessCode.Length > 0))
			{
				preProcess = TMConfigSearcher.FindPreProcess(m_ProcessCode);
			}

			return preProcess;
		}

		/// <summary>
		/// Get Group Object Associated with this Class.
		/// </summary>
		/// <returns>The Group, or null if none is assigned.</returns>
		public Group GetGroup()
		{
			MessageClassHelper helper = new MessageClassHelper();
			Group group = helper.GetGroup(m_GroupCode);

			return group;
		}

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  Converts the class to a [SENDCLASS] section
		/// of name=value lines used to write data to a TMC file.
		/// </summary>
		/// <returns>The section text.</returns>
		public string GetConfigTMC()
		{
			StringBuilder sb = new StringBuilder();
			// The names are the ones TMCFileParser reads for [SENDCLASS]; the group is written as
			// "Group", not "GroupCode". Booleans are appended through bool.ToString, giving "True"
			// or "False", and the section ends with a blank line.
			sb.Append("[SENDCLASS]\r\n");
			sb.Append("ClassCode=");
			sb.Append(m_ClassCode);
			sb.Append("\r\n");
			sb.Append("Name=");
			sb.Append(m_Name);
			sb.Append("\r\n");
			sb.Append("LocalPath=");
			sb.Append(m_LocalPath);
			sb.Append("\r\n");
			sb.Append("SendFrom=");
			sb.Append(m_SendFrom);
			sb.Append("\r\n");
			sb.Append("Group=");
			sb.Append(m_GroupCode);
			sb.Append("\r\n");
			sb.Append("ProcessCode=");
			sb.Append(m_ProcessCode);
			sb.Append("\r\n");
			sb.Append("BatchMode=");
			sb.Append(m_BatchMode);
			sb.Append("\r\n");
			sb.Append("ArchiveDays=");
			sb.Append(m_ArchiveDays);
			sb.Append("\r\n");
			sb.Append("SendBinary=");
			sb.Append(m_SendBinary);
			sb.Append("\r\n");
			sb.Append("DefaultClass=");
			sb.Append(m_DefaultClass);
			sb.Append("\r\n");
			sb.Append("DeleteAfterSend=");
			sb.Append(m_DeleteAfterSend);
			sb.Append("\r\n");
			sb.Append("Compression=");
			sb.Append(m_Compression);
			sb.Append("\r\n");
			sb.Append("CompressCRLF=");
			sb.Append(m_CompressCRLF);
			sb.Append("\r\n");
			sb.Append("\r\n");
			return sb.ToString();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Create a SendClass object from the given OleDbDataReader
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid SendClass
		/// table columns.</param>
		/// <returns>An initialized SendClass object.</returns>
		private SendClass PopulateSendClass(OleDbDataReader Reader)
		{
			SendClass send = new SendClass();
			// Direct casts require every column to be non-null and of the exact type; the columns
			// are NOT NULL. Passing the values through the setters reapplies the trim and
			// upper-case rules.
			send.ClassCode = (string)Reader["ClassCode"];
			send.Name = (string)Reader["Name"];
			send.LocalPath = (string)Reader["LocalPath"];
			send.SendFrom = (string)Reader["SendFrom"];
			send.GroupCode = (string)Reader["GroupCode"];
			send.ProcessCode = (string)Reader["ProcessCode"];
			send.BatchMode = (string)Reader["BatchMode"];
			send.ArchiveDays = (int)Reader["ArchiveDays"];
			send.SendBinary = (bool)Reader["SendBinary"];
			send.DefaultClass = (bool)Reader["DefaultClass"];
			send.DeleteAfterSend = (bool)Reader["DeleteAfterSend"];
			send.Compression = (bool)Reader["Compression"];
			send.CompressCRLF = (bool)Reader["CompressCRLF"];
			return send;
		}

		#endregion

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string
		/// to select all SendClass properties.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [SendClass]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current SendClass object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetAddConfigCommand()
		{
			// An empty or null group or process code is replaced by "0" in the field itself, so
			// this call also changes the object, and later calls to GetGroup or GetConfigTMC see
			// "0".
			if ((m_GroupCode == null) || (m_GroupCode.Length == 0))
			{
				m_GroupCode = "0";
			}

			if ((m_ProcessCode == null) || (m_ProcessCode.Length == 0))
			{
				m_ProcessCode = "0";
			}

			// Every string value goes through TerminateLiteralItems before it is placed inside
			// single quotes in the command text.
			string classCode = TMDatabaseHelper.TerminateLiteralItems(m_ClassCode);
			string name = TMDatabaseHelper.TerminateLiteralItems(m_Name);
			string localPath = TMDatabaseHelper.TerminateLiteralItems(m_LocalPath);
			string sendFrom = TMDatabaseHelper.TerminateLiteralItems(m_SendFrom);
			string groupCode = TMDatabaseHelper.TerminateLiteralItems(m_GroupCode);
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);
			string batchMode = TMDatabaseHelper.TerminateLiteralItems(m_BatchMode);

			// ArchiveDays is an integer and the booleans go in unquoted through bool.ToString, so
			// the SQL reads True or False.
			string cmd = string.Format("INSERT INTO [SendClass]([ClassCode],[Name],[LocalPath],[SendFrom],[GroupCode],[ProcessCode],[BatchMode],[ArchiveDays],[SendBinary],[DefaultClass],[DeleteAfterSend],[Compression],[CompressCRLF]) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},{8},{9},{10},{11},{12})",
				classCode, name, localPath, sendFrom, groupCode, processCode, batchMode, m_ArchiveDays,
				m_SendBinary, m_DefaultClass, m_DeleteAfterSend, m_Compression, m_CompressCRLF);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current SendClass object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetUpdateConfigCommand()
		{
			// The same "0" substitution as the insert, so both paths store the same value for an
			// empty code.
			if ((m_GroupCode == null) || (m_GroupCode.Length == 0))
			{
				m_GroupCode = "0";
			}

			if ((m_ProcessCode == null) || (m_ProcessCode.Length == 0))
			{
				m_ProcessCode = "0";
			}

			string classCode = TMDatabaseHelper.TerminateLiteralItems(m_ClassCode);
			string name = TMDatabaseHelper.TerminateLiteralItems(m_Name);
			string localPath = TMDatabaseHelper.TerminateLiteralItems(m_LocalPath);
			string sendFrom = TMDatabaseHelper.TerminateLiteralItems(m_SendFrom);
			string groupCode = TMDatabaseHelper.TerminateLiteralItems(m_GroupCode);
			string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);
			string batchMode = TMDatabaseHelper.TerminateLiteralItems(m_BatchMode);

			// ClassCode appears only in the WHERE clause, so an update can never change the key.
			string cmd = string.Format("UPDATE [SendClass] SET [Name]='{0}',[LocalPath]='{1}',[SendFrom]='{2}',[GroupCode]='{3}',[ProcessCode]='{4}',[BatchMode]='{5}',[ArchiveDays]={6},[SendBinary]={7},[DefaultClass]={8},[DeleteAfterSend]={9},[Compression]={10},[CompressCRLF]={11} WHERE [ClassCode]='{12}'",
				name, localPath, sendFrom, groupCode, processCode, batchMode, m_ArchiveDays,
				m_SendBinary, m_DefaultClass, m_DeleteAfterSend, m_Compression, m_CompressCRLF, classCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current SendClass object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string classCode = TMDatabaseHelper.TerminateLiteralItems(m_ClassCode);

			string cmd = string.Format("DELETE FROM [SendClass] WHERE [ClassCode]='{0}'", classCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current SendClass object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string classCode = TMDatabaseHelper.TerminateLiteralItems(m_ClassCode);

			string cmd = string.Format("SELECT * FROM [SendClass] WHERE [ClassCode]='{0}'", classCode);
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current SendClass object: the trimmed, upper-cased ClassCode.
		/// </summary>
		/// <returns>A string containing the key value.</returns>
		public string GetConfigCombinationKey()
		{
			// Returns "" instead of null for a missing ClassCode, and GetConfigItemByKey uses that
			// "" to skip the query.
			string key = "";
			if (m_ClassCode != null && m_ClassCode.Length > 0)
			{
				key = m_ClassCode;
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
			return ConfigItemReader.ReadFullItemList(this, connection, PopulateSendClass);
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
			return ConfigItemReader.ReadItemByKey(this, connection, PopulateSendClass);
		}

		#endregion
	}
}
