namespace Melratro.Dordanor.Tm
{
	using System;
	using System.Data.OleDb;
	using System.Globalization;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for mailbox maintenance: an account and user id on a site. The record
	/// key is Account, UserID and SiteCode together, so one account can hold one mailbox per site.
	/// </summary>
	public class Mailbox : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// The value written to the legacy [Password] column, which no longer holds a password.
		/// </summary>
		private const string LegacyPasswordMarker = "BadPassword";

		/// <summary>
		/// The form in which LastTradingPartnerUpdate is written into the SQL text.
		/// </summary>
		private const string DateColumnFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// Represents the Mailbox.Account property and column.
		/// </summary>
		private string m_Account;

		/// <summary>
		/// Represents the Mailbox.UserID property and column.
		/// </summary>
		private string m_UserID;

		/// <summary>
		/// Represents the Mailbox.SiteCode property and column.
		/// </summary>
		private string m_SiteCode;

		/// <summary>
		/// Represents the Mailbox.Password property, in plain text; stored encrypted in the
		/// EncryptedPassword column.
		/// </summary>
		private string m_Password;

		/// <summary>
		/// Represents the Mailbox.AuthKey1 property, in plain text; stored encrypted in the
		/// AuthKey1 column.
		/// </summary>
		private string m_AuthKey1;

		/// <summary>
		/// Represents the Mailbox.AuthKey2 property, in plain text; stored encrypted in the
		/// AuthKey2 column.
		/// </summary>
		private string m_AuthKey2;

		/// <summary>
		/// Represents the Mailbox.Online property and column.
		/// </summary>
		private bool m_Online;

		/// <summary>
		/// Represents the Mailbox.CustomerData property and column. Never null.
		/// </summary>
		private string m_CustomerData;

		/// <summary>
		/// Represents the Mailbox.LastTradingPartnerUpdate property and column.
		/// </summary>
		private DateTime m_LastTradingPartnerUpdate;

		/// <summary>
		/// False when this mailbox was read from a Mailbox table that has no CustomerData column
		/// yet; the add and update commands then leave that column out. The start-up upgrade
		/// re-saves the mailboxes before it adds CustomerData.
		/// </summary>
		private bool m_HasCustomerDataColumn;

		#endregion

		#region Public Properties

		/// <summary>
		/// Account Column, part of the record key.
		/// </summary>
		public string Account
		{
			get { return m_Account; }
			set { m_Account = value; }
		}

		/// <summary>
		/// UserID Column, part of the record key.
		/// </summary>
		public string UserID
		{
			get { return m_UserID; }
			set { m_UserID = value; }
		}

		/// <summary>
		/// SiteCode Column, part of the record key: the TMSite the mailbox is on.
		/// </summary>
		public string SiteCode
		{
			get { return m_SiteCode; }
			set { m_SiteCode = value; }
		}

		/// <summary>
		/// The mailbox password in plain text.
		/// </summary>
		public string Password
		{
			get { return m_Password; }
			set { m_Password = value; }
		}

		/// <summary>
		/// The first authentication key in plain text.
		/// </summary>
		public string AuthKey1
		{
			get { return m_AuthKey1; }
			set { m_AuthKey1 = value; }
		}

		/// <summary>
		/// The second authentication key in plain text.
		/// </summary>
		public string AuthKey2
		{
			get { return m_AuthKey2; }
			set { m_AuthKey2 = value; }
		}

		/// <summary>
		/// Online Column: the mailbox takes part in sessions that process online mailboxes.
		/// </summary>
		public bool Online
		{
			get { return m_Online; }
			set { m_Online = value; }
		}

		/// <summary>
		/// CustomerData Column: a per-mailbox override of the agency management system's customer
		/// data. A null value is stored as "", so the property is never null.
		/// </summary>
		public string CustomerData
		{
			get { return m_CustomerData; }
			set
			{
				if (value != null)
				{
					m_CustomerData = value;
				}
				else
				{
					m_CustomerData = "";
				}
			}
		}

		/// <summary>
		/// LastTradingPartnerUpdate Column: when the DORDANOR trading partners were last fetched.
		/// DateTime.MinValue means never.
		/// </summary>
		public DateTime LastTradingPartnerUpdate
		{
			get { return m_LastTradingPartnerUpdate; }
			set { m_LastTradingPartnerUpdate = value; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public Mailbox()
		{
			// Every string field starts as "", so a new object can build SQL and TMC text without
			// null checks, and GetConfigCombinationKey returns "" until the key is set.
			m_Account = "";
			m_UserID = "";
			m_SiteCode = "";
			m_Password = "";
			m_AuthKey1 = "";
			m_AuthKey2 = "";
			m_CustomerData = "";
			m_LastTradingPartnerUpdate = DateTime.MinValue;
			m_HasCustomerDataColumn = true;
		}

		/// <summary>
		/// Tells whether the mailbox is on a DORDANOR site. A mailbox without a SiteCode, or whose
		/// site is not in the configuration, is not.
		/// </summary>
		/// <returns>True when the mailbox's site is a DORDANOR site.</returns>
		public bool IsOnDORDANOR()
		{
			// FindTMSite rejects a blank code, so that case is answered here.
			if (m_SiteCode == null || m_SiteCode.Length == 0)
			{
				return false;
			}
			TMSite site = TMConfigSearcher.FindTMSite(m_SiteCode);
			return site != null && site.DORDANOR;
		}

		/// <summary>
		/// Create a Mailbox object from the given OleDbDataReader. The reader may come from a
		/// Mailbox table that the start-up upgrade has not yet given its AuthKey1, AuthKey2,
		/// EncryptedPassword and CustomerData columns; missing columns and NULLs read as "".
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the Mailbox table columns.</param>
		/// <returns>An initialized Mailbox object.</returns>
		private Mailbox PopulateMailbox(OleDbDataReader Reader)
		{
			Mailbox box = new Mailbox();
			AES aes = new AES();

			// The key columns and Online are NOT NULL.
			box.Account = (string)Reader["Account"];
			box.UserID = (string)Reader["UserID"];
			box.SiteCode = (string)Reader["SiteCode"];
			box.Online = (bool)Reader["Online"];

			// The password is kept encrypted in EncryptedPassword. A row saved before that column
			// existed has its password only in the legacy [Password] column, which the first
			// upgrade re-save moves over; the upgrade then sets [Password] to the marker value,
			// which is no password.
			string password = aes.Decrypt(ReadText(Reader, "EncryptedPassword"));
			if (password.Length == 0)
			{
				string legacyPassword = ReadText(Reader, "Password");
				if (legacyPassword != LegacyPasswordMarker)
				{
					password = legacyPassword;
				}
			}
			box.Password = password;

			box.AuthKey1 = aes.Decrypt(ReadText(Reader, "AuthKey1"));
			box.AuthKey2 = aes.Decrypt(ReadText(Reader, "AuthKey2"));

			box.m_HasCustomerDataColumn = HasColumn(Reader, "CustomerData");
			box.CustomerData = ReadText(Reader, "CustomerData");

			object lastUpdate = Reader["LastTradingPartnerUpdate"];
			if (lastUpdate == DBNull.Value)
			{
				box.LastTradingPartnerUpdate = DateTime.MinValue;
			}
			else
			{
				DateTime lastUpdateDate = Convert.ToDateTime(lastUpdate, CultureInfo.InvariantCulture);
				box.LastTradingPartnerUpdate = TMDatabaseHelper.ConvertAccessMinDateToSystemMinDate(lastUpdateDate);
			}
			return box;
		}

		/// <summary>
		/// Tells whether the reader has a column, compared without case.
		/// </summary>
		/// <param name="Reader">The reader.</param>
		/// <param name="columnName">The column name.</param>
		/// <returns>True when the column is among the reader's columns.</returns>
		private static bool HasColumn(OleDbDataReader Reader, string columnName)
		{
			for (int i = 0; i < Reader.FieldCount; i++)
			{
				if (string.Compare(Reader.GetName(i), columnName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads a text column of the current row; a missing column or a NULL gives "".
		/// </summary>
		/// <param name="Reader">The reader, positioned on a row.</param>
		/// <param name="columnName">The column name.</param>
		/// <returns>The text, never null.</returns>
		private static string ReadText(OleDbDataReader Reader, string columnName)
		{
			string text = "";
			if (HasColumn(Reader, columnName))
			{
				object value = Reader[columnName];
				if (value != DBNull.Value)
				{
					text = Convert.ToString(value, CultureInfo.InvariantCulture);
				}
			}
			return text;
		}

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  Converts the class to a [MAILBOX] section of
		/// name=value lines used to write data to a TMC file.
		/// </summary>
		/// <returns>The section text.</returns>
		public string GetConfigTMC()
		{
			// The parser passes Password, AuthKey1 and AuthKey2 through AES.Decrypt, so they are
			// written encrypted. A blank line ends the section.
			AES aes = new AES();
			StringBuilder sb = new StringBuilder();
			sb.Append("[MAILBOX]\r\n");
			sb.Append("Account=");
			sb.Append(m_Account);
			sb.Append("\r\n");
			sb.Append("UserID=");
			sb.Append(m_UserID);
			sb.Append("\r\n");
			sb.Append("SiteCode=");
			sb.Append(m_SiteCode);
			sb.Append("\r\n");
			sb.Append("Online=");
			sb.Append(m_Online);
			sb.Append("\r\n");
			sb.Append("Password=");
			sb.Append(aes.Encrypt(m_Password));
			sb.Append("\r\n");
			sb.Append("AuthKey1=");
			sb.Append(aes.Encrypt(m_AuthKey1));
			sb.Append("\r\n");
			sb.Append("AuthKey2=");
			sb.Append(aes.Encrypt(m_AuthKey2));
			sb.Append("\r\n");
			sb.Append("CustomerData=");
			sb.Append(m_CustomerData);
			sb.Append("\r\n");
			sb.Append("\r\n");
			return sb.ToString();
		}

		#region IConfigurable Methods

		/// <summary>
		/// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string
		/// to select all Mailbox properties.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [Mailbox]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current Mailbox object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetAddConfigCommand()
		{
			AES aes = new AES();
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);
			string encryptedPassword = TMDatabaseHelper.TerminateLiteralItems(aes.Encrypt(m_Password));
			string authKey1 = TMDatabaseHelper.TerminateLiteralItems(aes.Encrypt(m_AuthKey1));
			string authKey2 = TMDatabaseHelper.TerminateLiteralItems(aes.Encrypt(m_AuthKey2));
			string customerData = TMDatabaseHelper.TerminateLiteralItems(m_CustomerData);
			string lastUpdate = GetLastTradingPartnerUpdateText();

			// The password goes only into EncryptedPassword; [Password] gets the marker value.
			// Online is inserted unquoted through bool.ToString, so the SQL reads True or False.
			string cmd;
			if (m_HasCustomerDataColumn)
			{
				cmd = string.Format("INSERT INTO [Mailbox]([Account],[UserID],[SiteCode],[Password],[EncryptedPassword],[AuthKey1],[AuthKey2],[Online],[CustomerData],[LastTradingPartnerUpdate]) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},'{8}','{9}')",
					account, userID, siteCode, LegacyPasswordMarker, encryptedPassword, authKey1, authKey2, m_Online, customerData, lastUpdate);
			}
			else
			{
				cmd = string.Format("INSERT INTO [Mailbox]([Account],[UserID],[SiteCode],[Password],[EncryptedPassword],[AuthKey1],[AuthKey2],[Online],[LastTradingPartnerUpdate]) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},'{8}')",
					account, userID, siteCode, LegacyPasswordMarker, encryptedPassword, authKey1, authKey2, m_Online, lastUpdate);
			}

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current Mailbox object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetUpdateConfigCommand()
		{
			AES aes = new AES();
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);
			string encryptedPassword = TMDatabaseHelper.TerminateLiteralItems(aes.Encrypt(m_Password));
			string authKey1 = TMDatabaseHelper.TerminateLiteralItems(aes.Encrypt(m_AuthKey1));
			string authKey2 = TMDatabaseHelper.TerminateLiteralItems(aes.Encrypt(m_AuthKey2));
			string customerData = TMDatabaseHelper.TerminateLiteralItems(m_CustomerData);
			string lastUpdate = GetLastTradingPartnerUpdateText();

			// The three key columns appear only in the WHERE clause, so an update never changes
			// the key; moving a mailbox is a delete and an add.
			string cmd;
			if (m_HasCustomerDataColumn)
			{
				cmd = string.Format("UPDATE [Mailbox] SET [Password]='{0}',[EncryptedPassword]='{1}',[AuthKey1]='{2}',[AuthKey2]='{3}',[Online]={4},[CustomerData]='{5}',[LastTradingPartnerUpdate]='{6}' WHERE [Account]='{7}' and [UserID]='{8}' and [SiteCode]='{9}'",
					LegacyPasswordMarker, encryptedPassword, authKey1, authKey2, m_Online, customerData, lastUpdate, account, userID, siteCode);
			}
			else
			{
				cmd = string.Format("UPDATE [Mailbox] SET [Password]='{0}',[EncryptedPassword]='{1}',[AuthKey1]='{2}',[AuthKey2]='{3}',[Online]={4},[LastTradingPartnerUpdate]='{5}' WHERE [Account]='{6}' and [UserID]='{7}' and [SiteCode]='{8}'",
					LegacyPasswordMarker, encryptedPassword, authKey1, authKey2, m_Online, lastUpdate, account, userID, siteCode);
			}

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current Mailbox object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);

			string cmd = string.Format("DELETE FROM [Mailbox] WHERE [Account]='{0}' and [UserID]='{1}' and [SiteCode]='{2}'",
				account, userID, siteCode);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current Mailbox object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);
			string siteCode = TMDatabaseHelper.TerminateLiteralItems(m_SiteCode);

			string cmd = string.Format("SELECT * FROM [Mailbox] WHERE [Account]='{0}' and [UserID]='{1}' and [SiteCode]='{2}'",
				account, userID, siteCode);
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current Mailbox object: Account.UserID.SiteCode.
		/// </summary>
		/// <returns>A string containing the key value, or "" when a key part is empty.</returns>
		public string GetConfigCombinationKey()
		{
			string key = "";
			if (m_Account != null && m_Account.Length > 0 &&
				m_UserID != null && m_UserID.Length > 0 &&
				m_SiteCode != null && m_SiteCode.Length > 0)
			{
				key = m_Account + "." + m_UserID + "." + m_SiteCode;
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
			return ConfigItemReader.ReadFullItemList(this, connection, PopulateMailbox);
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
			return ConfigItemReader.ReadItemByKey(this, connection, PopulateMailbox);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// LastTradingPartnerUpdate as the SQL text of a date: DateTime.MinValue becomes the
		/// Access minimum date, written as yyyy-MM-dd HH:mm:ss in the invariant culture.
		/// </summary>
		/// <returns>The date text.</returns>
		private string GetLastTradingPartnerUpdateText()
		{
			DateTime lastUpdate = TMDatabaseHelper.ConvertSystemMinToAccessMinDate(m_LastTradingPartnerUpdate);
			return lastUpdate.ToString(DateColumnFormat, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
