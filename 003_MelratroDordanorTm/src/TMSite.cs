namespace Melratro.Dordanor.Tm
{
	using System;
	using System.Data.OleDb;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for site maintenance: an Information Exchange or DORDANOR server that
	/// mailboxes connect to. The record key is SiteCode.
	/// </summary>
	public class TMSite : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// Represents the TMSite.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the TMSite.Name property and column.
		/// </summary>
		private string m_Name;

		/// <summary>
		/// Represents the TMSite.ServerAddress property and column.
		/// </summary>
		private string m_ServerAddress;

		/// <summary>
		/// Represents the TMSite.DialRequired property and column.
		/// </summary>
		private bool m_DialRequired;

		/// <summary>
		/// Represents the TMSite.DORDANOR property and column.
		/// </summary>
		private bool m_DORDANOR;

		/// <summary>
		/// Represents the TMSite.SSL property and column.
		/// </summary>
		private bool m_SSL;

		/// <summary>
		/// Represents the TMSite.Private property and column.
		/// </summary>
		private bool m_Private;

		/// <summary>
		/// Represents the TMSite.Active property and column.
		/// </summary>
		private bool m_Active;

		/// <summary>
		/// Represents the TMSite.Blacklisted property. It is not a column.
		/// </summary>
		private bool m_Blacklisted;

		#endregion

		#region Public Properties

		/// <summary>
		/// SiteCode Column, the record key. Stored as given (e.g. "IE-FTP", "API-1").
		/// </summary>
		public string SiteCode
		{
			get { return m_SiteCode; }
			set { m_SiteCode = value; }
		}

		/// <summary>
		/// Name Column, the name shown for the site.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// ServerAddress Column, the host (and port) of the site's server.
		/// </summary>
		public string ServerAddress
		{
			get { return m_ServerAddress; }
			set { m_ServerAddress = value; }
		}

		/// <summary>
		/// DialRequired Column: the site is reached through a dial-up connection.
		/// </summary>
		public bool DialRequired
		{
			get { return m_DialRequired; }
			set { m_DialRequired = value; }
		}

		/// <summary>
		/// DORDANOR Column: true for a DORDANOR exchange site, false for an Information Exchange site.
		/// </summary>
		public bool DORDANOR
		{
			get { return m_DORDANOR; }
			set { m_DORDANOR = value; }
		}

		/// <summary>
		/// SSL Column.
		/// </summary>
		public bool SSL
		{
			get { return m_SSL; }
			set { m_SSL = value; }
		}

		/// <summary>
		/// Private Column: the site is on a private network.
		/// </summary>
		public bool Private
		{
			get { return m_Private; }
			set { m_Private = value; }
		}

		/// <summary>
		/// Active Column: the one site of its kind (DORDANOR or IE) that mailboxes are kept on.
		/// </summary>
		public bool Active
		{
			get { return m_Active; }
			set { m_Active = value; }
		}

		/// <summary>
		/// True when ServerAddress is a retired address (see BlacklistedEndpoints). It is not
		/// stored: a site read from the database gets it from its address, and the TMC parser sets
		/// it the same way.
		/// </summary>
		public bool Blacklisted
		{
			get { return m_Blacklisted; }
			set { m_Blacklisted = value; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public TMSite()
		{
			// Every string field starts as "", so a new object can build SQL and TMC text without
			// null checks, and GetConfigCombinationKey returns "" until SiteCode is set.
			m_SiteCode = "";
			m_Name = "";
			m_ServerAddress = "";
		}

		/// <summary>
		/// Create a TMSite object from the given OleDbDataReader.
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the valid Site table columns.</param>
		/// <returns>An initialized TMSite object.</returns>
		private TMSite PopulateSite(OleDbDataReader Reader)
		{
			TMSite site = new TMSite();
			// The Site columns are all NOT NULL, so the direct casts hold; a DBNull would throw
			// InvalidCastException.
			site.SiteCode = (string)Reader["SiteCode"];
			site.Name = (string)Reader["Name"];
			site.ServerAddress = (string)Reader["ServerAddress"];
			site.DialRequired = (bool)Reader["DialRequired"];
			site.DORDANOR = (bool)Reader["DORDANOR"];
			site.SSL = (bool)Reader["SSL"];
			site.Private = (bool)Reader["Private"];
			site.Active = (bool)Reader["Active"];
			// Blacklisted is not stored; it follows the address each time the site is read.
			site.Blacklisted = new BlacklistedEndpoints().IsBlacklisted(site.ServerAddress);
			return site;
		}

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  Converts the class to a [SITE] section of
		/// name=value lines used to write data to a TMC file.
		/// </summary>
		/// <returns>The section text.</returns>
		public string GetConfigTMC()
		{
			StringBuilder sb = new StringBuilder();
			// The names are the ones TMCFileParser reads for a [SITE]; booleans are written as
			// True or False, and a blank line ends the section. Blacklisted is not written: the
			// parser derives it from ServerAddress.
			sb.Append("[SITE]\r\n");
			sb.Append("SiteCode=");
			sb.Append(m_SiteCode);
			sb.Append("\r\n");
			sb.Append("Name=");
			sb.Append(m_Name);
			sb.Append("\r\n");
			sb.Append("ServerAddress=");
			sb.Append(m_ServerAddress);
			sb.Append("\r\n");
			sb.Append("DialRequired=");
			sb.Append(m_DialRequired);
			sb.Append("\r\n");
			sb.Append("DORDANOR=");
			sb.Append(m_DORDANOR);
			sb.Append("\r\n");
			sb.Append("SSL=");
			sb.Append(m_SSL);
			sb.Append("\r\n");
			sb.Append("Private=");
			sb.Append(m_Private);
			sb.Append("\r\n");
			sb.Append("Active=");
			sb.Append(m_Active);
			sb.Append("\r\n");
			sb.Append("\r\n");
			return sb.ToString();
		}

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string
		/// to select all Site properties.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [Site]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current TMSite object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetAddConfigCommand()
		{
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);
			string name = TMDatabaseHelper.TerminateLiteralItems(m_Name);
			string serverAddress = TMDatabaseHelper.TerminateLiteralItems(m_ServerAddress);

			// The booleans are inserted unquoted through bool.ToString, so the SQL reads True or
			// False.
			string cmd = string.Format("INSERT INTO [Site]([SiteCode],[Name],[ServerAddress],[DialRequired],[DORDANOR],[SSL],[Private],[Active]) values('{0}','{1}','{2}',{3},{4},{5},{6},{7})",
				siteCode, name, serverAddress, m_DialRequired, m_DORDANOR, m_SSL, m_Private, m_Active);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current TMSite object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetUpdateConfigCommand()
		{
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);
			string name = TMDatabaseHelper.TerminateLiteralItems(m_Name);
			string serverAddress = TMDatabaseHelper.TerminateLiteralItems(m_ServerAddress);

			// SiteCode appears only in the WHERE clause, so an update never changes the key.
			string cmd = string.Format("UPDATE [Site] SET [Name]='{0}',[ServerAddress]='{1}',[DialRequired]={2},[DORDANOR]={3},[SSL]={4},[Private]={5},[Active]={6} WHERE [SiteCode]='{7}'",
				name, serverAddress, m_DialRequired, m_DORDANOR, m_SSL, m_Private, m_Active, siteCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current TMSite object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);

			string cmd = string.Format("DELETE FROM [Site] WHERE [SiteCode]='{0}'", siteCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current TMSite object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);

			string cmd = string.Format("SELECT * FROM [Site] WHERE [SiteCode]='{0}'", siteCode);
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current TMSite object: the SiteCode as stored, since callers index the site list by a
		/// mailbox's SiteCode.
		/// </summary>
		/// <returns>A string containing the key value, or "" without a SiteCode.</returns>
		public string GetConfigCombinationKey()
		{
			string key = "";
			if (m_SiteCode != null && m_SiteCode.Length > 0)
			{
				key = m_SiteCode;
			}
			return key;
		}

		/// <summary>
		/// IConfigurable.GetConfigFullItemList() method.  Returns a table of all Objects of
		/// this type found in the database.  The keys to the objects are the values returned by
		/// IConfigurable.GetConfigCombinationKey().
		/// </summary>
		/// <param name="connection">An OleDbConnection to the configuration database.
		/// This connection must be open.</param>
		/// <returns>A Hashtable contianing all Objects in the database.</returns>
		public OrderedHashtable GetConfigFullItemList(OleDbConnection connection)
		{
			// SiteCode is the table's key, compared without case, so keys do not collide in the
			// case-insensitive OrderedHashtable.
			return ConfigItemReader.ReadFullItemList(this, connection, PopulateSite);
		}

		/// <summary>
		/// IConfigurable.GetConfigItemByKey() method.  Returns a Object from the database
		/// using the key properties of the current Object.
		/// </summary>
		/// <param name="connection">An OleDbConnection to the configuration database.
		/// This connection must be open.</param>
		/// <returns>An Object if the current object's key is found, otherwise null.</returns>
		public IConfigurable GetConfigItemByKey(OleDbConnection connection)
		{
			return ConfigItemReader.ReadItemByKey(this, connection, PopulateSite);
		}

		#endregion
	}
}
