namespace Melratro.Dordanor.Tm
{
	using System.Data.OleDb;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for DORDANOR trading-partner list maintenance. Each item is one partner
	/// mailbox (the directory mailbox) that a local DORDANOR mailbox on a site may send to.
	/// </summary>
	public class DORDANORDirectory : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// Represents the DORDANORDirectory.DirectoryAccount property and the
		/// DORDANORMailboxAccount column.
		/// </summary>
		private string m_DirectoryAccount;

		/// <summary>
		/// Represents the DORDANORDirectory.DirectoryUserID property and the
		/// DORDANORMailboxUserID column.
		/// </summary>
		private string m_DirectoryUserID;

		/// <summary>
		/// Represents the DORDANORDirectory.LocalMailboxAccount property and column.
		/// </summary>
		private string m_LocalMailboxAccount;

		/// <summary>
		/// Represents the DORDANORDirectory.LocalMailboxUserID property and column.
		/// </summary>
		private string m_LocalMailboxUserID;

		/// <summary>
		/// Represents the DORDANORDirectory.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the DORDANORDirectory.DotNetClient property and column.
		/// </summary>
		private bool m_DotNetClient;

		/// <summary>
		/// Represents the DORDANORDirectory.Enabled property and column.
		/// </summary>
		private bool m_Enabled;

		#endregion


		#region Public Properties

		/// <summary>
		/// DORDANORMailboxAccount Column: the partner's account. Part of the key.
		/// </summary>
		public string DirectoryAccount
		{
			get { return m_DirectoryAccount; }
			set { m_DirectoryAccount = value; }
		}

		/// <summary>
		/// DORDANORMailboxUserID Column: the partner's user ID. Part of the key.
		/// </summary>
		public string DirectoryUserID
		{
			get { return m_DirectoryUserID; }
			set { m_DirectoryUserID = value; }
		}

		/// <summary>
		/// LocalMailboxAccount Column: the account of the local mailbox the partner belongs to.
		/// Part of the key.
		/// </summary>
		public string LocalMailboxAccount
		{
			get { return m_LocalMailboxAccount; }
			set { m_LocalMailboxAccount = value; }
		}

		/// <summary>
		/// LocalMailboxUserID Column: the user ID of the local mailbox. Part of the key.
		/// </summary>
		public string LocalMailboxUserID
		{
			get { return m_LocalMailboxUserID; }
			set { m_LocalMailboxUserID = value; }
		}

		/// <summary>
		/// SiteCode Column: the site of the local mailbox. Part of the key.
		/// </summary>
		public string SiteCode
		{
			get { return m_SiteCode; }
			set { m_SiteCode = value; }
		}

		/// <summary>
		/// DotNetClient Column: the partner uses the .NET client.
		/// </summary>
		public bool DotNetClient
		{
			get { return m_DotNetClient; }
			set { m_DotNetClient = value; }
		}

		/// <summary>
		/// Enabled Column: the local mailbox may send to this partner.
		/// </summary>
		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public DORDANORDirectory()
		{
			// Every string field starts as "" rather than null, so a new object can build SQL
			// without null checks and GetConfigCombinationKey returns "" until the key is set.
			m_DirectoryAccount = "";
			m_DirectoryUserID = "";
			m_LocalMailboxAccount = "";
			m_LocalMailboxUserID = "";
			m_SiteCode = "";
		}

		#region Public Methods

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  There is no TMC section for trading partners:
		/// they come from the DORDANOR service, so this returns "".
		/// </summary>
		/// <returns>An empty string.</returns>
		public string GetConfigTMC()
		{
			return "";
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Create a DORDANORDirectory object from the given OleDbDataReader
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid DORDANORDirectory
		/// table columns.</param>
		/// <returns>An initialized DORDANORDirectory object.</returns>
		private DORDANORDirectory PopulateDORDANORDirectory(OleDbDataReader Reader)
		{
			DORDANORDirectory directory = new DORDANORDirectory();
			// Direct casts require every column to be non-null and of the exact type; the columns
			// are NOT NULL.
			directory.DirectoryAccount = (string)Reader["DORDANORMailboxAccount"];
			directory.DirectoryUserID = (string)Reader["DORDANORMailboxUserID"];
			directory.LocalMailboxAccount = (string)Reader["LocalMailboxAccount"];
			directory.LocalMailboxUserID = (string)Reader["LocalMailboxUserID"];
			directory.SiteCode = (string)Reader["SiteCode"];
			directory.DotNetClient = (bool)Reader["DotNetClient"];
			directory.Enabled = (bool)Reader["Enabled"];
			return directory;
		}

		/// <summary>
		/// Builds the WHERE clause on the five key columns, with every value escaped.
		/// </summary>
		/// <returns>The clause, starting with " WHERE ".</returns>
		private string GetKeyWhereClause()
		{
			string directoryAccount = TMDatabaseHelper.TerminateLiteralItems(m_DirectoryAccount);
			string directoryUserID = TMDatabaseHelper.TerminateLiteralItems(m_DirectoryUserID);
			string localMailboxAccount = TMDatabaseHelper.TerminateLiteralItems(m_LocalMailboxAccount);
			string localMailboxUserID = TMDatabaseHelper.TerminateLiteralItems(m_LocalMailboxUserID);
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);

			string clause = string.Format(" WHERE [DORDANORMailboxAccount]='{0}' and [DORDANORMailboxUserID]='{1}' and [LocalMailboxAccount]='{2}' and [LocalMailboxUserID]='{3}' and [SiteCode]='{4}'",
				directoryAccount, directoryUserID, localMailboxAccount, localMailboxUserID, siteCode);

			return clause;
		}

		#endregion

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string
		/// to select all DORDANORDirectory properties.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [DORDANORDirectory]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current DORDANORDirectory object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetAddConfigCommand()
		{
			// Every string value goes through TerminateLiteralItems before it is placed inside
			// single quotes in the command text.
			string directoryAccount = TMDatabaseHelper.TerminateLiteralItems(m_DirectoryAccount);
			string directoryUserID = TMDatabaseHelper.TerminateLiteralItems(m_DirectoryUserID);
			string localMailboxAccount = TMDatabaseHelper.TerminateLiteralItems(m_LocalMailboxAccount);
			string localMailboxUserID = TMDatabaseHelper.TerminateLiteralItems(m_LocalMailboxUserID);
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);

			// The column order is the one of the AddNew field list in TMConfigManager.
			string cmd = string.Format("INSERT INTO [DORDANORDirectory]([DORDANORMailboxAccount],[DORDANORMailboxUserID],[LocalMailboxAccount],[LocalMailboxUserID],[SiteCode],[DotNetClient],[Enabled]) values('{0}','{1}','{2}','{3}','{4}',{5},{6})",
				directoryAccount, directoryUserID, localMailboxAccount, localMailboxUserID, siteCode,
				m_DotNetClient, m_Enabled);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current DORDANORDirectory object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetUpdateConfigCommand()
		{
			// All five text columns form the key and appear only in the WHERE clause, so an
			// update changes only the two flags.
			string cmd = string.Format("UPDATE [DORDANORDirectory] SET [DotNetClient]={0},[Enabled]={1}",
				m_DotNetClient, m_Enabled) + GetKeyWhereClause();

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current DORDANORDirectory object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string cmd = "DELETE FROM [DORDANORDirectory]" + GetKeyWhereClause();

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current DORDANORDirectory object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string cmd = "SELECT * FROM [DORDANORDirectory]" + GetKeyWhereClause();

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current DORDANORDirectory object.
		/// </summary>
		/// <returns>A string containing the key value.</returns>
		public string GetConfigCombinationKey()
		{
			// The five key values joined with dots, in this order, so that no two partners share
			// a key: TMConfigManager.GetDORDANORDirRSMatchInHash and
			// DORDANORServiceManager.UpdateLocalPartnerConfiguration build the same key by hand
			// and look it up. A null part adds nothing.
			string key = m_DirectoryAccount + "." + m_DirectoryUserID + "." + m_LocalMailboxAccount + "." + m_LocalMailboxUserID + "." + m_SiteCode;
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
			return ConfigItemReader.ReadFullItemList(this, connection, PopulateDORDANORDirectory);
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
			return ConfigItemReader.ReadItemByKey(this, connection, PopulateDORDANORDirectory);
		}

		#endregion
	}
}
