namespace Melratro.Dordanor.Tm
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Web.Services.Protocols;
    using System.Web.Services;

    using Melratro.Dordanor.Tm.Util;
    /// <summary>
    /// This class is used for AgencyManagementSystem maintenance.
    /// </summary>

    public class AgencyManagementSystem : IConfigurable
    {
        #region Private member variables

        /// <summary>
        /// Represents the AgencyManagementSystem.Company property and column.
        /// </summary>
        private string m_Company;

        /// <summary>
        /// Represents the AgencyManagementSystem.Product property and column.
        /// </summary>
        private string m_Product;

        /// <summary>
        /// Represents the AgencyManagementSystem.Version property and column.
        /// </summary>
        private string m_Version;

        /// <summary>
        /// Represents the AgencyManagementSystem.CustomerData property and column.
        /// </summary>
        private string m_CustomerData;      // allow nulls.

        /// <summary>
        /// Represents the AgencyManagementSystem.UpdateTimestamp property and column.
        /// </summary>
        private DateTime m_UpdateTimestamp;

        /// <summary>
        /// Represents the AgencyManagementSystem.Active property and column.
        /// </summary>
        private bool m_Active;
        #endregion


        #region Public Properties

        /// <summary>
        /// Company Column.
        /// </summary>
        public string Company
        {
            get { return m_Company; }
            set { m_Company = value; }
        }

        /// <summary>
        /// Product Column.
        /// </summary>
        public string Product
        {
            get { return m_Product; }
            set { m_Product = value; }
        }

        /// <summary>
        /// Version Column.
        /// </summary>
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        /// <summary>
        /// CustomerData Column.
        /// </summary>
        public string CustomerData
        {
            get { return m_CustomerData; }
            set
            {
                if (value != null)
                {
                    // CustomerData is cut to at most 255 characters; for example, a 300-character
                    // value keeps its first 255. A null value is stored as "", so the field is
                    // never null once set through the property.
                    m_CustomerData = value.Substring(0, Math.Min(value.Length, 255));
                }
                else
                {
                    m_CustomerData = "";
                }
            }
        }

        /// <summary>
        /// UpdateTimestamp Column.
        /// </summary>
        public DateTime UpdateTimestamp
        {
            get { return m_UpdateTimestamp; }
            set { m_UpdateTimestamp = value; }
        }

        /// <summary>
        /// Active Column.
        /// </summary>
        public bool Active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AgencyManagementSystem()
        {
            m_Company = "";
            m_Product = "";
            m_Version = "";
            m_CustomerData = "";
            // DateTime.MinValue marks a timestamp that was never set; saved without change, it is
            // written as "0001/01/01 00:00:00".
            m_UpdateTimestamp = DateTime.MinValue;
            m_Active = false;
        }

        /// <summary>
        /// Create an AgencyManagementSystem object from the given OleDbDataReader
        /// </summary>
        /// <param name="Reader">An OleDbDataReader containing the valid AgencyManagementSystem 
        /// table columns.</param>
        /// <returns>An initialized AgencyManagementSystem object.</returns>
        private AgencyManagementSystem PopulateAms(OleDbDataReader Reader)
        {

            AgencyManagementSystem ams = new AgencyManagementSystem();

            // Company, Product, Version and CustomerData may be DBNull and then keep their ""
            // defaults. Active and UpdateTimestamp are read without that check, and Convert maps
            // DBNull to false and DateTime.MinValue.
            if (!Reader.IsDBNull(Reader.GetOrdinal("Company")))
            {
                ams.Company = (string)Reader["Company"];
            }

            if (!Reader.IsDBNull(Reader.GetOrdinal("Product")))
            {
                ams.Product = (string)Reader["Product"];
            }

            if (!Reader.IsDBNull(Reader.GetOrdinal("Version")))
            {
                ams.Version = (string)Reader["Version"];
            }

            ams.Active = Convert.ToBoolean(Reader["Active"]);
            ams.UpdateTimestamp = Convert.ToDateTime(Reader["UpdateTimestamp"]);
            if (!Reader.IsDBNull(Reader.GetOrdinal("CustomerData")))
            {
                ams.CustomerData = (string)Reader["CustomerData"];
            }
            return ams;
        }

        /// <summary>
        /// IConfigurable.GetConfigTMC() method.  This class is not written to a TMC file.
        /// </summary>
        /// <returns>An empty string.</returns>
        public string GetConfigTMC()
        {
            return "";
        }

        #region IConfigurable Methods

        /// <summary>
        /// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string 
        /// to select all AgencyManagementSystem properties.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetFullListConfigSearchCommand()
        {
            string cmd = "SELECT * FROM [AgencyManagementSystem]";
            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new 
        /// record from the current AgencyManagementSystem object.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetAddConfigCommand()
        {
            string company = TMDatabaseHelper.TerminateLiteralItems(m_Company);
            string product = TMDatabaseHelper.TerminateLiteralItems(m_Product);
            string version = TMDatabaseHelper.TerminateLiteralItems(m_Version);

            // The timestamp is written as text with a fixed pattern, e.g. 2:05:09 PM on 3 March
            // 2021 becomes "2021/03/03 14:05:09", whatever the current culture's separators.
            string updateTimestamp = m_UpdateTimestamp.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            string customerData = TMDatabaseHelper.TerminateLiteralItems(m_CustomerData);

            // Active is placed unquoted as True or False, and every other value is quoted text.
            string cmd = string.Format("INSERT INTO [AgencyManagementSystem]([Company],[Product],[Version],[Active],[UpdateTimestamp],[CustomerData]) values('{0}','{1}','{2}',{3},'{4}','{5}')", 
                company, product, version, this.m_Active, updateTimestamp, customerData);
            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update 
        /// the current record from the current AgencyManagementSystem object.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetUpdateConfigCommand()
        {
            string company = TMDatabaseHelper.TerminateLiteralItems(m_Company);
            string product = TMDatabaseHelper.TerminateLiteralItems(m_Product);
            string version = TMDatabaseHelper.TerminateLiteralItems(m_Version);

            string updateTimestamp = m_UpdateTimestamp.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            string customerData = TMDatabaseHelper.TerminateLiteralItems(m_CustomerData);

            // Company is the key and appears only in the WHERE clause, so it cannot be changed by
            // an update.
            string cmd = string.Format("UPDATE [AgencyManagementSystem] SET [Product]='{0}',[Version]='{1}',[Active]={2},[UpdateTimestamp]='{3}',[CustomerData]='{4}' WHERE [Company]='{5}'", 
                product, version, m_Active, updateTimestamp, customerData, company);
            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete 
        /// the current record from the current AgencyManagementSystem object.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetDeleteConfigCommand()
        {
            string company = TMDatabaseHelper.TerminateLiteralItems(m_Company);
            string cmd = String.Format("DELETE FROM [AgencyManagementSystem] WHERE [Company]='{0}'", company);
            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find 
        /// the current record using the current AgencyManagementSystem object.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetSearchConfigCommand()
        {
            string company = TMDatabaseHelper.TerminateLiteralItems(m_Company);
            string cmd = String.Format("SELECT * FROM [AgencyManagementSystem] WHERE [Company]='{0}'", company);
            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the 
        /// current AgencyManagementSystem object.
        /// </summary>
        /// <returns>A string containing the key value.</returns>
        public string GetConfigCombinationKey()
        {
            string key = "";
            if (!String.IsNullOrEmpty(m_Company))
            {
                // The key here is the escaped Company value, unlike ReceiveClass, which uses the
                // raw code, so a company containing characters that TerminateLiteralItems changes
                // has a key that differs from the stored text.
                key = TMDatabaseHelper.TerminateLiteralItems(m_Company);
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
                        AgencyManagementSystem item = this.PopulateAms(reader);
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
            // An empty Company returns null without querying; if several rows match, the last one
            // read is returned.
            if (key.Length > 0)
            {
                string cmd = GetSearchConfigCommand();

                using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, cmd))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            matchingItem = PopulateAms(reader);
                        }
                    }
                }
            }
            return matchingItem;
        }

        #endregion
    }
}
