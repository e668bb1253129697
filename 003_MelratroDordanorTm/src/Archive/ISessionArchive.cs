/*
 * Declares the session archive contract: an implementer returns command strings to add, search,
 * update and key archive records, and loads the full archive list from a caller-supplied OleDb
 * connection starting at a given time.
 */
using System;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>Defines the availible session archive statuses.</summary>
	public enum ArchiveStatus
	{
		/// <summary>
		/// Explicit values tie each status to a fixed integer, so stored numbers keep their meaning
		/// even if members are reordered.
		/// </summary>
		Pending  = 0,
		Complete = 1,
		Canceled = 2,
		Error    = 3,
		Skipped  = 4,
	}

	/// <summary>The interface to be used by "archives"</summary>
	public interface ISessionArchive
	{
		string GetAddSessionArchiveCommand();
		string GetSessionSearchCommand(DateTime startDateTime);
		string GetSessionArchiveSearchCommand();
		string GetUpdateSessionArchiveCommand();
		string GetSessionArchiveCombinationKey();
		OrderedHashtable GetFullSessionArchiveList(DateTime startDateTime, OleDbConnection connection);
	}
}
