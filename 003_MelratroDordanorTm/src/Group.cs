/*
 * Maps a group row (code and name) between an OLE DB table named Group, SQL command text and a
 * bracketed text section. Its command builders pass each field through
 * TMDatabaseHelper.TerminateLiteralItems and put the result inside single-quoted literals. The
 * connection-based loaders run those commands and build new Group objects from the reader rows.
 * Send and receive classes are linked to a group by comparing their GroupCode, ignoring case,
 * against this group's code.
 */
using System;
using System.Data.OleDb;
using System.Text;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	public class Group : IConfigurable
	{
		public string GroupCode
		{
			get
			{
				return  this.m_GroupCode;
			}
			set
			{
				 this.m_GroupCode = value;
			}
		}
		
		public string Name
		{
			get
			{
				return  this.m_Name;
			}
			set
			{
				 this.m_Name = value;
			}
		}
		
		/// <summary>
		/// Starting from empty strings gives an empty combination key, so GetConfigItemByKey
		/// returns null without querying until GroupCode is set.
		/// </summary>
		public Group()
		{
			 this.m_GroupCode = "";
			 this.m_Name = "";
		}
		
		public OrderedHashtable GetSendClasses()
		{
			OrderedHashtable orderedHashtable = new OrderedHashtable();
			OrderedHashtable configFullList = TMConfigManager.GetFullConfigList(new SendClass());
			string key = "";
			// Walks every configured send class and keeps those whose GroupCode matches this one,
			// ignoring case, keyed by each item's own combination key.
			foreach (SendClass sendClass in configFullList.Values)
			{
				if (string.Compare(sendClass.GroupCode, this.m_GroupCode, true) == 0)
				{
					key = sendClass.GetConfigCombinationKey();
					orderedHashtable.Add(key, sendClass);
				}
			}
			return orderedHashtable;
		}
		
		public OrderedHashtable GetReceiveClasses()
		{
			OrderedHashtable orderedHashtable = new OrderedHashtable();
			OrderedHashtable configFullList = TMConfigManager.GetFullConfigList(new ReceiveClass());
			string key = "";
			foreach (ReceiveClass receiveClass in configFullList.Values)
			{
				if (string.Compare(receiveClass.GroupCode, this.m_GroupCode, true) == 0)
				{
					key = receiveClass.GetConfigCombinationKey();
					orderedHashtable.Add(key, receiveClass);
				}
			}
			return orderedHashtable;
		}
		
		private Group PopulateGroup(OleDbDataReader Reader)
		{
			Group group = new Group();
			group.GroupCode = (string)Reader["GroupCode"];
			group.Name = (string)Reader["Name"];
			return group;
		}
		
		/// <summary>
		/// For GroupCode "A" and Name "B" this yields "[GROUP]\r\nGroup=A\r\nName=B\r\n\r\n"; the
		/// final blank line ends the section.
		/// </summary>
		public string GetConfigTMC()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[GROUP]\r\n");
			stringBuilder.Append("Group=");
			stringBuilder.Append(this.m_GroupCode);
			stringBuilder.Append("\r\n");
			stringBuilder.Append("Name=");
			stringBuilder.Append(this.m_Name);
			stringBuilder.Append("\r\n");
			stringBuilder.Append("\r\n");
			return stringBuilder.ToString();
		}
		
		public string GetFullListConfigSearchCommand()
		{
			string result = "SELECT * FROM [Group]";
			return result;
		}
		
		public string GetAddConfigCommand()
		{
			string groupCode = TMDatabaseHelper.TerminateLiteralItems(this.m_GroupCode);
			string name = TMDatabaseHelper.TerminateLiteralItems(this.m_Name);
			string result = string.Format("INSERT INTO [Group]([GroupCode],[Name]) values('{0}','{1}')", groupCode, name);
			return result;
		}
		
		public string GetUpdateConfigCommand()
		{
			string groupCode = TMDatabaseHelper.TerminateLiteralItems(this.m_GroupCode);
			string name = TMDatabaseHelper.TerminateLiteralItems(this.m_Name);
			// Arguments are given name first so that {0} fills the SET value and {1} the WHERE
			// match on GroupCode.
			string result = string.Format("UPDATE [Group] SET [Name]='{0}' WHERE [GroupCode]='{1}'", name, groupCode);
			return result;
		}
		
		public string GetDeleteConfigCommand()
		{
			string groupCode = TMDatabaseHelper.TerminateLiteralItems(this.m_GroupCode);
			string result = string.Format("DELETE FROM [Group] WHERE [GroupCode]='{0}'", groupCode);
			return result;
		}
		
		public string GetSearchConfigCommand()
		{
			string groupCode = TMDatabaseHelper.TerminateLiteralItems(this.m_GroupCode);
			string result = string.Format("SELECT * FROM [Group] WHERE [GroupCode]='{0}'", groupCode);
			return result;
		}
		
		public string GetConfigCombinationKey()
		{
			string key = "";
			// A null or empty code both give "", which callers treat as having no key.
			if (this.m_GroupCode != null && this.m_GroupCode.Length > 0)
			{
				key = this.GroupCode;
			}
			return key;
		}
		
		public OrderedHashtable GetConfigFullItemList(OleDbConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			OrderedHashtable orderedHashtable = new OrderedHashtable();
			string fullListConfigSearchCommand = this.GetFullListConfigSearchCommand();
			using (OleDbDataReader oleDbDataReader = OleDbHelper.ExecuteReader(connection, fullListConfigSearchCommand))
			{
				if (oleDbDataReader.HasRows)
				{
					while (oleDbDataReader.Read())
					{
						Group group = this.PopulateGroup(oleDbDataReader);
						// Rows whose GroupCode is the string "0" are left out of the returned
						// list.
						if (group.GroupCode != "0")
						{
							string configCombinationKey = group.GetConfigCombinationKey();
							orderedHashtable.Add(configCombinationKey, group);
						}
					}
				}
			}
			return orderedHashtable;
		}
		
		public IConfigurable GetConfigItemByKey(OleDbConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			IConfigurable result = null;
			string configCombinationKey = this.GetConfigCombinationKey();
			// With no key set, the method returns null without running a query.
			if (configCombinationKey.Length > 0)
			{
				string searchConfigCommand = this.GetSearchConfigCommand();
				using (OleDbDataReader oleDbDataReader = OleDbHelper.ExecuteReader(connection, searchConfigCommand))
				{
					if (oleDbDataReader.HasRows)
					{
						// If several rows match, each one overwrites the result, so the last row
						// read is returned.
						while (oleDbDataReader.Read())
						{
							result = this.PopulateGroup(oleDbDataReader);
						}
					}
				}
			}
			return result;
		}
		
		private string m_GroupCode;
		
		private string m_Name;
	}
}
