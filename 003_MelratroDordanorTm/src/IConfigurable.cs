/*
 * Declares what a configuration class supplies: command strings to list, add, update, delete and
 * search records, a combination key, and two loaders reading from a caller-supplied OleDb
 * connection.
 */
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
    /// <summary>Defines the methods for classes that provide configurations.</summary>
    public interface IConfigurable
    {
        string GetConfigTMC();
        string GetFullListConfigSearchCommand();
        string GetAddConfigCommand();
        string GetUpdateConfigCommand();
        string GetDeleteConfigCommand();
        string GetSearchConfigCommand();
        string GetConfigCombinationKey();
        OrderedHashtable GetConfigFullItemList(OleDbConnection connection);
        /// <summary>
        /// Returns an IConfigurable, so the found item exposes these same calls.
        /// </summary>
        IConfigurable GetConfigItemByKey(OleDbConnection connection);
    }
}
