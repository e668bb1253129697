using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// ConfigItemReader reads configuration items for the IConfigurable classes: it runs a
	/// class's list or key search command on an open connection and makes an item of each row
	/// through the class's own populate method, so that GetConfigFullItemList and
	/// GetConfigItemByKey of those classes are one piece of code.
	/// </summary>
	///     <threadsafety static="true" instance="true"/>
	internal static class ConfigItemReader
	{
		#region Internal Methods

		/// <summary>
		/// IConfigurable.GetConfigFullItemList() for a configurable class: runs the item's
		/// GetFullListConfigSearchCommand and keys each item read by its GetConfigCombinationKey.
		/// </summary>
		/// <param name="item">The object whose command is run.</param>
		/// <param name="connection">An OleDbConnection to the configuration database.
		/// This connection must be open.</param>
		/// <param name="populate">Makes an object of the current row of the reader.</param>
		/// <returns>A Hashtable containing all Objects in the database, in the order read.</returns>
		internal static OrderedHashtable ReadFullItemList(IConfigurable item, OleDbConnection connection,
			Func<OleDbDataReader, IConfigurable> populate)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			OrderedHashtable codeList = new OrderedHashtable();
			string cmd = item.GetFullListConfigSearchCommand();

			using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, cmd))
			{
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						IConfigurable rowItem = populate(reader);
						codeList.Add(rowItem.GetConfigCombinationKey(), rowItem);
					}
				}
			}
			return codeList;
		}

		/// <summary>
		/// IConfigurable.GetConfigItemByKey() for a configurable class: runs the item's
		/// GetSearchConfigCommand, unless its GetConfigCombinationKey is "", in which case no
		/// query is made and null comes back.
		/// </summary>
		/// <param name="item">The object whose key is looked up.</param>
		/// <param name="connection">An OleDbConnection to the configuration database.
		/// This connection must be open.</param>
		/// <param name="populate">Makes an object of the current row of the reader.</param>
		/// <returns>An Object if the item's key is found, otherwise null. If several rows match,
		/// the last one read is the one returned.</returns>
		internal static IConfigurable ReadItemByKey(IConfigurable item, OleDbConnection connection,
			Func<OleDbDataReader, IConfigurable> populate)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
			IConfigurable matchingItem = null;
			string key = item.GetConfigCombinationKey();
			if (key.Length > 0)
			{
				string cmd = item.GetSearchConfigCommand();

				using (OleDbDataReader reader = OleDbHelper.ExecuteReader(connection, cmd))
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							matchingItem = populate(reader);
						}
					}
				}
			}
			return matchingItem;
		}

		#endregion Internal Methods
	}
}
