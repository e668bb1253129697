namespace Melratro.Dordanor.Tm
{
    using System;
    using System.Collections;
    using System.Data.OleDb;
    using System.Text;
    using System.Web.Services.Protocols;

    using Melratro.Dordanor.Tm.Util;

    /// <summary>
    /// This class is used for IE recieve class maintenance.
    /// </summary>	
    public class ReceiveClass : IConfigurable
    {        
        #region Private member variables

        /// <summary>
        /// Represents the ReceiveClass.ClassCode property and column.
        /// </summary>
        private string m_ClassCode;

        /// <summary>
        /// Represents the ReceiveClass.Name property and column.
        /// </summary>
        private string m_Name;

        /// <summary>
        /// Represents the ReceiveClass.LocalPath property and column.
        /// </summary>
        private string m_LocalPath;

        /// <summary>
        /// Represents the ReceiveClass.LocalFileName property and column.
        /// </summary>
        private string m_LocalFileName;

        /// <summary>
        /// Represents the ReceiveClass.GroupCode property and column.
        /// </summary>
        private string m_GroupCode;

        /// <summary>
        /// Represents the ReceiveClass.ProcessCode property and column.
        /// </summary>
        private string m_ProcessCode;

        /// <summary>
        /// Represents the ReceiveClass.BatchMode property and column.
        /// </summary>
        private string m_BatchMode;

        /// <summary>
        /// Represents the ReceiveClass.SaveBehavior property and column.
        /// </summary>
        private string m_SaveBehavior;

        /// <summary>
        /// Represents the ReceiveClass.ReceiveBinary property and column.
        /// </summary>
        private bool m_ReceiveBinary;

        /// <summary>
        /// Represents ReceiveClass.DefaultIEClass property and column.
        /// </summary>
        private bool m_DefaultIEClass;

        /// <summary>
        /// Represents ReceiveClass.DecompressFiles property.
        /// </summary>
        private bool m_DecompressFiles;

        #endregion


        #region Public Properties

        /// <summary>
        /// ClassCode is the record key. The setter trims and upper-cases every non-null value, so "
        /// ab " and "AB" give the same key and the same WHERE clause; a null is stored as given.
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

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// LocalPath Column.
        /// </summary>
        public string LocalPath
        {
            get { return m_LocalPath; }
            set { m_LocalPath = value; }
        }

        /// <summary>
        /// LocalFileName Column;
        /// </summary>
        public string LocalFileName
        {
            get { return m_LocalFileName; }
            set { m_LocalFileName = value; }
        }

        /// <summary>
        /// GroupCode Column.
        /// </summary>
        public string GroupCode
        {
            get { return m_GroupCode; }
            set { m_GroupCode = value; }
        }

        /// <summary>
        /// ProcessCode Colummn.
        /// </summary>
        public string ProcessCode
        {
            get { return m_ProcessCode; }
            set { m_ProcessCode = value; }
        }

        /// <summary>
        /// BatchMode Column.
        /// </summary>
        public string BatchMode
        {
		    // BatchMode and SaveBehavior are trimmed and upper-cased the same way as ClassCode, so
		    // any comparison against them should use upper-case literals.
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
        /// SaveBehavior Column.
        /// </summary>
        public string SaveBehavior
        {
            get { return m_SaveBehavior; }
            set 
            { 
                m_SaveBehavior = value;
                if (m_SaveBehavior != null)
                {
                    m_SaveBehavior = m_SaveBehavior.Trim();
                    m_SaveBehavior = m_SaveBehavior.ToUpper();
                }
            }
        }

        /// <summary>
        /// ReceiveBinary Column.
        /// </summary>
        public bool ReceiveBinary
        {
            get { return m_ReceiveBinary; }
            set { m_ReceiveBinary = value; }
        }

        /// <summary>
        /// DefaultIEClass Column;
        /// </summary>
        public bool DefaultIEClass
        {
            get { return m_DefaultIEClass; }
            set { m_DefaultIEClass = value; }
        }

        /// <summary>
        /// DecompressFiles setting.
        /// </summary>
        public bool DecompressFiles
        {
            get { return m_DecompressFiles; }
            set { m_DecompressFiles = value; }
        }
        #endregion
    
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public ReceiveClass()
        {
            // Every string field starts as "" rather than null, so a new object can build SQL and
            // TMC text without null checks and GetConfigCombinationKey returns "" until ClassCode
            // is set.
            m_ClassCode = "";
            m_Name = "";
            m_LocalPath = "";
            m_LocalFileName = "";
            m_GroupCode = "";
            m_ProcessCode = "";
            m_BatchMode = "";
            m_SaveBehavior = "";
            // DecompressFiles defaults to true and is neither read from nor written to the
            // database, nor included in the TMC section, so it keeps this default unless a caller
            // sets it.
            m_DecompressFiles = true;
        }

        /// <summary>
        /// Get Post Process Object.  Returns NULL if the post process mode is not 'I'.
        /// </summary>
        /// <returns>PostProcess</returns>
        public PostProcess GetModeIPostProcess()
        {
            PostProcess postProcess = null;
            // A ProcessCode of null, "" or "0" means no post process is assigned, and the lookup
            // is skipped; "0" is the value the add and update commands store for an empty code.
            if ((m_ProcessCode != null) && (m_ProcessCode != "0") && (m_ProcessCode.Length > 0))
            {
                PostProcess process = TMConfigSearcher.FindPostProcess(m_ProcessCode);
                // FindPostProcess is dereferenced without a null check, so a ProcessCode that
                // matches no post process throws here rather than returning null. The mode
                // comparison is case-insensitive through ToUpper.
                if (process.ProcessMode.ToUpper() == "I")
                {
                    postProcess = process;
                }
            }

            return postProcess;

        }

        /// <summary>
        /// Get Post Process Object.  Returns NULL if the post process mode is not 'S'.
        /// </summary>
        /// <returns>PostProcess</returns>
        public PostProcess GetModeSPostProcess()
        {
            PostProcess postProcess = null;
            // Same rule as GetModeIPostProcess, with only mode "S" accepted, so for any one code
            // at most one of the two getters returns an object.
            if ((m_ProcessCode != null) && (m_ProcessCode != "0") && (m_ProcessCode.Length > 0))
            {
                PostProcess process = TMConfigSearcher.FindPostProcess(m_ProcessCode);
                if (process.ProcessMode.ToUpper() == "S")
                {
                    postProcess = process;
                }
            }

            return postProcess;

        }

        /// <summary>
        /// Get Group Object Associated with this Class.
        /// </summary>
        /// <returns>Group</returns>
        public Group GetGroup()
        {
            MessageClassHelper helper = new MessageClassHelper();
            Group group = helper.GetGroup(m_GroupCode);

            return group;
        }


        /// <summary>
        /// Create a ReceiveClass object from the given OleDbDataReader
        /// </summary>
        /// <param name="Reader">An OleDbDataReader containing the valid ReceiveClass 
        /// table columns.</param>
        /// <returns>An initialized ReceiveClass object.</returns>
        private ReceiveClass PopulateReceiveClass(OleDbDataReader Reader)
        {
            ReceiveClass ie = new ReceiveClass();
		    // Direct casts require every column to be non-null and of the exact type; a DBNull
		    // value throws InvalidCastException. Passing the values through the setters reapplies
		    // the trim and upper-case rules. DecompressFiles is not read and keeps its default of
		    // true.
		    ie.ClassCode = (string)Reader["ClassCode"];
		    ie.Name = (string)Reader["Name"];
		    ie.LocalPath = (string)Reader["LocalPath"];
		    ie.LocalFileName = (string)Reader["LocalFileName"];
		    ie.GroupCode = (string)Reader["GroupCode"];
		    ie.ProcessCode = (string)Reader["ProcessCode"];
		    ie.BatchMode = (string)Reader["BatchMode"];
		    ie.SaveBehavior = (string)Reader["SaveBehavior"];
		    ie.ReceiveBinary = (bool)Reader["ReceiveBinary"];
		    ie.DefaultIEClass = (bool)Reader["DefaultIEClass"];
            return ie;
        }

        /// <summary>
        /// IConfigurable.GetConfigTMC() method.  Converts the class to a [RECVCLASS] section 
        /// of name=value lines used to write data to a TMC file.
        /// </summary>
        /// <returns>The section text.</returns>
        public string GetConfigTMC()
        {
		    StringBuilder sb = new StringBuilder();
		    // The section ends with a blank line so that sections written one after another stay
		    // separate. Booleans are appended through bool.ToString, giving "True" or "False". The
		    // group is written under the name "Group", not "GroupCode".
		    sb.Append("[RECVCLASS]\r\n");
		    sb.Append("ClassCode=");
		    sb.Append(m_ClassCode);
		    sb.Append("\r\n");
		    sb.Append("Name=");
		    sb.Append(m_Name);
		    sb.Append("\r\n");
		    sb.Append("LocalPath=");
		    sb.Append(m_LocalPath);
		    sb.Append("\r\n");
		    sb.Append("LocalFileName=");
		    sb.Append(m_LocalFileName);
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
		    sb.Append("SaveBehavior=");
		    sb.Append(m_SaveBehavior);
		    sb.Append("\r\n");
		    sb.Append("ReceiveBinary=");
		    sb.Append(m_ReceiveBinary);
		    sb.Append("\r\n");
		    sb.Append("DefaultIEClass=");
		    sb.Append(m_DefaultIEClass);
		    sb.Append("\r\n");
		    sb.Append("\r\n");
            return sb.ToString();
        }

        #region IConfigurable Methods

        /// <summary>
        /// IConfigurable.GetFullListConfigSearchCommand() method.  Creates a command string 
        /// to select all ReceiveClass properties.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetFullListConfigSearchCommand()
        {
            string cmd = "SELECT * FROM [ReceiveClass]";
            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetAddConfigCommand() method.  Creates a command string to add a new 
        /// record from the current ReceiveClass object.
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
            string localFileName = TMDatabaseHelper.TerminateLiteralItems(m_LocalFileName);
            string groupCode = TMDatabaseHelper.TerminateLiteralItems(m_GroupCode);
            string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);
            string batchMode = TMDatabaseHelper.TerminateLiteralItems(m_BatchMode);
            string saveBehavior = TMDatabaseHelper.TerminateLiteralItems(m_SaveBehavior);

            // The booleans are inserted unquoted through bool.ToString, so the SQL reads True or
            // False. The column list and the placeholder order differ, with ProcessCode last, so
            // the two lists must be changed together.
            string cmd = string.Format("INSERT INTO [ReceiveClass]([ClassCode],[Name],[LocalPath],[LocalFileName],[GroupCode],[BatchMode],[SaveBehavior],[ReceiveBinary],[DefaultIEClass],[ProcessCode]) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},{8},'{9}')", 
                classCode, name, localPath, localFileName, groupCode, batchMode, saveBehavior, m_ReceiveBinary, m_DefaultIEClass, processCode);

            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetUpdateConfigCommand() method.  Creates a command string to update 
        /// the current record from the current ReceiveClass object.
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
            string localFileName = TMDatabaseHelper.TerminateLiteralItems(m_LocalFileName);
            string groupCode = TMDatabaseHelper.TerminateLiteralItems(m_GroupCode);
            string processCode = TMDatabaseHelper.TerminateLiteralItems(m_ProcessCode);
            string batchMode = TMDatabaseHelper.TerminateLiteralItems(m_BatchMode);
            string saveBehavior = TMDatabaseHelper.TerminateLiteralItems(m_SaveBehavior);

            // ClassCode appears only in the WHERE clause, so an update can never change the key;
            // renaming a class needs a delete followed by an insert.
            string cmd = string.Format("UPDATE [ReceiveClass] SET [Name]='{0}',[LocalPath]='{1}',[LocalFileName]='{2}',[GroupCode]='{3}',[BatchMode]='{4}',[SaveBehavior]='{5}',[ReceiveBinary]={6},[DefaultIEClass]={7},[ProcessCode]='{8}' WHERE [ClassCode]='{9}'", 
                name, localPath, localFileName, groupCode, batchMode, saveBehavior, m_ReceiveBinary, m_DefaultIEClass, processCode, classCode);

            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetDeleteConfigCommand() method.  Creates a command string to delete 
        /// the current record from the current ReceiveClass object.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetDeleteConfigCommand()
        {
            string classCode = TMDatabaseHelper.TerminateLiteralItems(m_ClassCode);

            string cmd = String.Format("DELETE FROM [ReceiveClass] WHERE [ClassCode]='{0}'", classCode);

            return cmd;
        }

        /// <summary>
        /// IConfigurable.GetSearchConfigCommand() method.  Creates a command string to find 
        /// the current record using the current ReceiveClass object.
        /// </summary>
        /// <returns>A string SQL Query.</returns>
        public string GetSearchConfigCommand()
        {
            string classCode = TMDatabaseHelper.TerminateLiteralItems(m_ClassCode);

            string cmd = String.Format("SELECT * FROM [ReceiveClass] WHERE [ClassCode]='{0}'", classCode);
            return cmd; 
        }

        /// <summary>
        /// IConfigurable.GetConfigCombinationKey() method.  Returns the key value of the 
        /// current ReceiveClass object.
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
                        ReceiveClass item = this.PopulateReceiveClass(reader);
                        string key = item.GetConfigCombinationKey();
                        // The key is the normalized ClassCode, so two rows whose codes differ only
                        // in case or surrounding spaces collide in the table; whether Add then
                        // throws depends on OrderedHashtable.
                        codeList.Add(key,item);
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
            // An empty key returns null without querying, rather than matching rows whose code is
            // "".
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
                            matchingItem = PopulateReceiveClass(reader);
                        }
                    }
                }
            }
            return matchingItem;
        }
        #endregion
    }
}
