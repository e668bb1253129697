namespace Melratro.Dordanor.Tm
{
	using System;
	using System.Data.OleDb;
	using System.Globalization;
	using System.Text;

	using Melratro.Dordanor.Tm.Util;

	/// <summary>
	/// This class is used for dial profile maintenance: the dial-up account, phone numbers and
	/// modem used to reach a site that requires dialing. The record key is Account and UserID
	/// (columns DialProfileAccount and DialProfileUserID).
	/// </summary>
	public class DialProfile : IConfigurable
	{
		#region Private member variables

		/// <summary>
		/// The value written to the legacy [Password] column, which no longer holds a password.
		/// </summary>
		private const string LegacyPasswordMarker = "BadPassword";

		/// <summary>
		/// Represents the DialProfile.Account property and the DialProfileAccount column.
		/// </summary>
		private string m_Account;

		/// <summary>
		/// Represents the DialProfile.UserID property and the DialProfileUserID column.
		/// </summary>
		private string m_UserID;

		/// <summary>
		/// Represents the DialProfile.Password property and the EncryptedPassword column.
		/// </summary>
		private string m_Password;

		/// <summary>
		/// Represents the DialProfile.PrimaryPhoneNumber property and column.
		/// </summary>
		private string m_PrimaryPhoneNumber;

		/// <summary>
		/// Represents the DialProfile.SecondaryPhoneNumber property and column.
		/// </summary>
		private string m_SecondaryPhoneNumber;

		/// <summary>
		/// Represents the DialProfile.Modem property and column.
		/// </summary>
		private string m_Modem;

		/// <summary>
		/// Represents the DialProfile.PhoneRetry property and column.
		/// </summary>
		private int m_PhoneRetry;

		/// <summary>
		/// Represents the DialProfile.Active property and column.
		/// </summary>
		private bool m_Active;

		#endregion

		#region Public Properties

		/// <summary>
		/// DialProfileAccount Column, part of the record key.
		/// </summary>
		public string Account
		{
			get { return m_Account; }
			set { m_Account = value; }
		}

		/// <summary>
		/// DialProfileUserID Column, part of the record key.
		/// </summary>
		public string UserID
		{
			get { return m_UserID; }
			set { m_UserID = value; }
		}

		/// <summary>
		/// The dial-up password in its encrypted form, as a TMC file carries it; it is stored in
		/// the EncryptedPassword column as it is.
		/// </summary>
		public string Password
		{
			get { return m_Password; }
			set { m_Password = value; }
		}

		/// <summary>
		/// PrimaryPhoneNumber Column.
		/// </summary>
		public string PrimaryPhoneNumber
		{
			get { return m_PrimaryPhoneNumber; }
			set { m_PrimaryPhoneNumber = value; }
		}

		/// <summary>
		/// SecondaryPhoneNumber Column.
		/// </summary>
		public string SecondaryPhoneNumber
		{
			get { return m_SecondaryPhoneNumber; }
			set { m_SecondaryPhoneNumber = value; }
		}

		/// <summary>
		/// Modem Column, the name of the modem to dial with.
		/// </summary>
		public string Modem
		{
			get { return m_Modem; }
			set { m_Modem = value; }
		}

		/// <summary>
		/// PhoneRetry Column, the number of redials (the TMC parser keeps it within 0 to 3).
		/// </summary>
		public int PhoneRetry
		{
			get { return m_PhoneRetry; }
			set { m_PhoneRetry = value; }
		}

		/// <summary>
		/// Active Column: the profile used for dialing.
		/// </summary>
		public bool Active
		{
			get { return m_Active; }
			set { m_Active = value; }
		}

		#endregion

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public DialProfile()
		{
			// Every string field starts as "", so a new object can build SQL and TMC text without
			// null checks, and GetConfigCombinationKey returns "" until the key is set.
			m_Account = "";
			m_UserID = "";
			m_Password = "";
			m_PrimaryPhoneNumber = "";
			m_SecondaryPhoneNumber = "";
			m_Modem = "";
		}

		/// <summary>
		/// Create a DialProfile object from the given OleDbDataReader. The reader may come from a
		/// DialProfile table that the start-up upgrade has not yet given its EncryptedPassword
		/// column.
		/// </summary>
		/// <param name="Reader">An OleDbDataReader containing the DialProfile table columns.</param>
		/// <returns>An initialized DialProfile object.</returns>
		private DialProfile PopulateDialProfile(OleDbDataReader Reader)
		{
			DialProfile profile = new DialProfile();
			// The key, phone, modem, retry and active columns are NOT NULL.
			profile.Account = (string)Reader["DialProfileAccount"];
			profile.UserID = (string)Reader["DialProfileUserID"];
			profile.PrimaryPhoneNumber = (string)Reader["PrimaryPhoneNumber"];
			profile.SecondaryPhoneNumber = (string)Reader["SecondaryPhoneNumber"];
			profile.Modem = (string)Reader["Modem"];
			profile.PhoneRetry = Convert.ToInt32(Reader["PhoneRetry"], CultureInfo.InvariantCulture);
			profile.Active = (bool)Reader["Active"];

			// The password is kept (still encrypted) in EncryptedPassword. A row saved before that
			// column existed has it only in the legacy [Password] column, which the first upgrade
			// re-save moves over; the upgrade then sets [Password] to the marker value, which is
			// no password.
			string password = ReadText(Reader, "EncryptedPassword");
			if (password.Length == 0)
			{
				string legacyPassword = ReadText(Reader, "Password");
				if (legacyPassword != LegacyPasswordMarker)
				{
					password = legacyPassword;
				}
			}
			profile.Password = password;
			return profile;
		}

		/// <summary>
		/// Reads a text column of the current row; a missing column or a NULL gives "".
		/// </summary>
		/// <param name="Reader">The reader, positioned on a row.</param>
		/// <param name="columnName">The column name, compared without case.</param>
		/// <returns>The text, never null.</returns>
		private static string ReadText(OleDbDataReader Reader, string columnName)
		{
			string text = "";
			for (int i = 0; i < Reader.FieldCount; i++)
			{
				if (string.Compare(Reader.GetName(i), columnName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					object value = Reader[i];
					if (value != DBNull.Value)
					{
						text = Convert.ToString(value, CultureInfo.InvariantCulture);
					}
					break;
				}
			}
			return text;
		}

		/// <summary>
		/// IConfigurable.GetConfigTMC() method.  Converts the class to a [PROFILE] section of
		/// name=value lines used to write data to a TMC file.
		/// </summary>
		/// <returns>The section text.</returns>
		public string GetConfigTMC()
		{
			// The parser keeps a profile's Password encrypted, so it is written as held. A blank
			// line ends the section.
			StringBuilder sb = new StringBuilder();
			sb.Append("[PROFILE]\r\n");
			sb.Append("Account=");
			sb.Append(m_Account);
			sb.Append("\r\n");
			sb.Append("UserID=");
			sb.Append(m_UserID);
			sb.Append("\r\n");
			sb.Append("Password=");
			sb.Append(m_Password);
			sb.Append("\r\n");
			sb.Append("PrimaryPhoneNumber=");
			sb.Append(m_PrimaryPhoneNumber);
			sb.Append("\r\n");
			sb.Append("SecondaryPhoneNumber=");
			sb.Append(m_SecondaryPhoneNumber);
			sb.Append("\r\n");
			sb.Append("Modem=");
			sb.Append(m_Modem);
			sb.Append("\r\n");
			sb.Append("PhoneRetry=");
			sb.Append(m_PhoneRetry.ToString(CultureInfo.InvariantCulture));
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
		/// to select all DialProfile properties.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetFullListConfigSearchCommand()
		{
			string cmd = "SELECT * FROM [DialProfile]";
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new
		/// record from the current DialProfile object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetAddConfigCommand()
		{
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);
			string encryptedPassword = TMDatabaseHelper.TerminateLiteralItems(m_Password);
			string primaryPhoneNumber = TMDatabaseHelper.TerminateLiteralItems(m_PrimaryPhoneNumber);
			string secondaryPhoneNumber = TMDatabaseHelper.TerminateLiteralItems(m_SecondaryPhoneNumber);
			string modem = TMDatabaseHelper.TerminateLiteralItems(m_Modem);
			string phoneRetry = m_PhoneRetry.ToString(CultureInfo.InvariantCulture);

			// Password is already encrypted and goes into EncryptedPassword unchanged; [Password]
			// gets the marker value. Active is inserted unquoted as True or False.
			string cmd = string.Format("INSERT INTO [DialProfile]([DialProfileAccount],[DialProfileUserID],[Password],[EncryptedPassword],[PrimaryPhoneNumber],[SecondaryPhoneNumber],[Modem],[PhoneRetry],[Active]) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},{8})",
				account, userID, LegacyPasswordMarker, encryptedPassword, primaryPhoneNumber, secondaryPhoneNumber, modem, phoneRetry, m_Active);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update
		/// the current record from the current DialProfile object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetUpdateConfigCommand()
		{
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);
			string encryptedPassword = TMDatabaseHelper.TerminateLiteralItems(m_Password);
			string primaryPhoneNumber = TMDatabaseHelper.TerminateLiteralItems(m_PrimaryPhoneNumber);
			string secondaryPhoneNumber = TMDatabaseHelper.TerminateLiteralItems(m_SecondaryPhoneNumber);
			string modem = TMDatabaseHelper.TerminateLiteralItems(m_Modem);
			string phoneRetry = m_PhoneRetry.ToString(CultureInfo.InvariantCulture);

			// The key columns appear only in the WHERE clause, so an update never changes the key.
			string cmd = string.Format("UPDATE [DialProfile] SET [Password]='{0}',[EncryptedPassword]='{1}',[PrimaryPhoneNumber]='{2}',[SecondaryPhoneNumber]='{3}',[Modem]='{4}',[PhoneRetry]={5},[Active]={6} WHERE [DialProfileAccount]='{7}' and [DialProfileUserID]='{8}'",
				LegacyPasswordMarker, encryptedPassword, primaryPhoneNumber, secondaryPhoneNumber, modem, phoneRetry, m_Active, account, userID);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete
		/// the current record from the current DialProfile object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetDeleteConfigCommand()
		{
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);

			string cmd = string.Format("DELETE FROM [DialProfile] WHERE [DialProfileAccount]='{0}' and [DialProfileUserID]='{1}'",
				account, userID);

			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find
		/// the current record using the current DialProfile object.
		/// </summary>
		/// <returns>A string SQL Query.</returns>
		public string GetSearchConfigCommand()
		{
			string account = TMDatabaseHelper.TerminateLiteralItems(m_Account);
			string userID = TMDatabaseHelper.TerminateLiteralItems(m_UserID);

			string cmd = string.Format("SELECT * FROM [DialProfile] WHERE [DialProfileAccount]='{0}' and [DialProfileUserID]='{1}'",
				account, userID);
			return cmd;
		}

		/// <summary>
		/// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the
		/// current DialProfile object: Account.UserID.
		/// </summary>
		/// <returns>A string containing the key value, or "" when a key part is empty.</returns>
		public string GetConfigCombinationKey()
		{
			string key = "";
			if (m_Account != null && m_Account.Length > 0 &&
				m_UserID != null && m_UserID.Length > 0)
			{
				key = m_Account + "." + m_UserID;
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
			// Account and UserID are the table's primary key, compared without case, so keys do not
			// collide in the case-insensitive OrderedHashtable.
			return ConfigItemReader.ReadFullItemList(this, connection, PopulateDialProfile);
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
			return ConfigItemReader.ReadItemByKey(this, connection, PopulateDialProfile);
		}

		#endregion
	}
}
