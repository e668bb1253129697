using System;
using System.Collections;
using System.Data.OleDb;
using System.IO;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// TMSendFileArchiveManager keeps the [SendFileArchive] table of the logging database: one
	/// row per sent file ID, added or updated after each successful send, marked received by its
	/// acknowledgment, re-stamped when its send class's archive days change and deleted once its
	/// days have run out.
	/// The archive holds records only. The files it names stay where the send left them: the
	/// data file is the user's (deleted only by the send class's DeleteAfterSend), and the
	/// compressed copy is a send hold temporary that the session removes after the send. Deleting
	/// an archive therefore deletes its row and no file.
	/// </summary>
	/// 	<threadsafety static="true" instance="true"/>
	public sealed class TMSendFileArchiveManager
	{
		#region Private Constants

		/// <summary>
		/// ArchiveDays value that keeps an archive for ever.
		/// </summary>
		private const int NO_ARCHIVE_LIMIT = -1;

		/// <summary>
		/// The folder below the send hold folder that takes the temporary copies made when a user
		/// views an archived file.
		/// </summary>
		private const string VIEW_TEMP_FOLDER = "ArchiveView";

		/// <summary>
		/// Every column of the table, in the order PopulateSendFileArchive reads them.
		/// </summary>
		private const string SELECT_COLUMNS = "SELECT [ID], [ArchiveDays], [ClassCode], [OverClassCode], [Compressed], [CompressedFilePath], [CompressedType], [DateTimeReceived], [DateTimeSent], [NumberOfSends], [OriginalFilePath], [OriginalFileSize], [CompressedFileSize], [ReceiveAccount], [ReceiveUserID], [SendAccount], [SendUserID], [SiteCode], [EDI], [EDIAlias] FROM [SendFileArchive]";

		private const string SELECT_BY_ID = SELECT_COLUMNS + " WHERE [ID] = ?";

		private const string SELECT_ALL = SELECT_COLUMNS + " ORDER BY [DateTimeSent] DESC";

		private const string SELECT_EXPIRY_CANDIDATES = SELECT_COLUMNS + " WHERE [ArchiveDays] <> ? ORDER BY [DateTimeSent]";

		private const string SELECT_ID_EXISTS = "SELECT [ID] FROM [SendFileArchive] WHERE [ID] = ?";

		/// <summary>
		/// The parameters are added by AddArchiveValueParameters, ID first.
		/// </summary>
		private const string INSERT_ARCHIVE = "INSERT INTO [SendFileArchive] ([ID], [ArchiveDays], [ClassCode], [OverClassCode], [Compressed], [CompressedFilePath], [CompressedType], [DateTimeReceived], [DateTimeSent], [NumberOfSends], [OriginalFilePath], [OriginalFileSize], [CompressedFileSize], [ReceiveAccount], [ReceiveUserID], [SendAccount], [SendUserID], [SiteCode], [EDI], [EDIAlias]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

		/// <summary>
		/// The parameters are added by AddArchiveValueParameters, with the ID last for the WHERE.
		/// </summary>
		private const string UPDATE_ARCHIVE = "UPDATE [SendFileArchive] SET [ArchiveDays] = ?, [ClassCode] = ?, [OverClassCode] = ?, [Compressed] = ?, [CompressedFilePath] = ?, [CompressedType] = ?, [DateTimeReceived] = ?, [DateTimeSent] = ?, [NumberOfSends] = ?, [OriginalFilePath] = ?, [OriginalFileSize] = ?, [CompressedFileSize] = ?, [ReceiveAccount] = ?, [ReceiveUserID] = ?, [SendAccount] = ?, [SendUserID] = ?, [SiteCode] = ?, [EDI] = ?, [EDIAlias] = ? WHERE [ID] = ?";

		private const string UPDATE_RECEIVED = "UPDATE [SendFileArchive] SET [DateTimeReceived] = ? WHERE [ID] = ?";

		private const string UPDATE_ARCHIVE_DAYS = "UPDATE [SendFileArchive] SET [ArchiveDays] = ? WHERE [ClassCode] = ?";

		private const string DELETE_ARCHIVE = "DELETE FROM [SendFileArchive] WHERE [ID] = ?";

		#endregion Private Constants

		#region Constructor(s)

		// Private constructor. Creating an instance is forbidden TMSendFileArchiveManager.
		// The member functions available are static.
		private TMSendFileArchiveManager()
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Gets every archive, the latest send first (the Archive > Send Archives list).
		/// </summary>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The archives (SendFileArchive), keyed by ID, in the order read.</returns>
		public static OrderedHashtable GetSendFileArchives(OleDbConnection connection)
		{
			TMSessionArchiveManager.CheckConnection(connection);

			OrderedHashtable archives = new OrderedHashtable();
			using (OleDbCommand command = new OleDbCommand(SELECT_ALL, connection))
			{
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						SendFileArchive archive = PopulateSendFileArchive(reader);
						archives.Add(archive.ID, archive);
					}
				}
			}
			return archives;
		}

		/// <summary>
		/// Gets the archive of a file ID.
		/// </summary>
		/// <param name="id">The file ID, compared without case.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The archive, or null when there is none for the ID.</returns>
		public static SendFileArchive GetSendFileArchive(string id, OleDbConnection connection)
		{
			TMSessionArchiveManager.CheckConnection(connection);

			SendFileArchive archive = null;
			using (OleDbCommand command = new OleDbCommand(SELECT_BY_ID, connection))
			{
				command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(id));
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						archive = PopulateSendFileArchive(reader);
					}
				}
			}
			return archive;
		}

		/// <summary>
		/// Saves an archive: the row of its ID is updated when there is one, otherwise a row is
		/// added. Every column is written from the archive as given, so the caller sets
		/// NumberOfSends.
		/// </summary>
		/// <param name="archive">The archive to save.</param>
		/// <param name="connection">An open logging database connection.</param>
		public static void AddSendFileArchive(SendFileArchive archive, OleDbConnection connection)
		{
			if (archive == null)
			{
				throw new ArgumentNullException("archive", "The parameter cannot be null.");
			}
			if ( (archive.ID == null) || (archive.ID.Length == 0) )
			{
				throw new ArgumentException("The archive ID cannot be null or blank.", "archive");
			}
			TMSessionArchiveManager.CheckConnection(connection);

			if (DoesSendFileArchiveExist(archive.ID, connection))
			{
				using (OleDbCommand command = new OleDbCommand(UPDATE_ARCHIVE, connection))
				{
					AddArchiveValueParameters(command, archive);
					command.Parameters.AddWithValue("@ID", archive.ID);
					command.ExecuteNonQuery();
				}
			}
			else
			{
				using (OleDbCommand command = new OleDbCommand(INSERT_ARCHIVE, connection))
				{
					command.Parameters.AddWithValue("@ID", archive.ID);
					AddArchiveValueParameters(command, archive);
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Records when the partner received a file. An ID with no archive changes nothing.
		/// </summary>
		/// <param name="fileId">The file ID of the send.</param>
		/// <param name="dateTimeReceived">When the file was received.</param>
		/// <param name="connection">An open logging database connection.</param>
		public static void MarkSendFileArchiveAsReceived(string fileId, DateTime dateTimeReceived, OleDbConnection connection)
		{
			TMSessionArchiveManager.CheckConnection(connection);

			using (OleDbCommand command = new OleDbCommand(UPDATE_RECEIVED, connection))
			{
				command.Parameters.AddWithValue("@DateTimeReceived", TMSessionArchiveManager.ToDbDate(dateTimeReceived));
				command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(fileId));
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Gets the archives whose days have run out: an archive of 0 days (do not keep) at once,
		/// any other when DateTimeSent plus its ArchiveDays lies before now. An archive of -1 days
		/// never expires.
		/// </summary>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The expired archives (SendFileArchive), keyed by ID. The reader is closed
		/// before the method returns, so the archives can be deleted at once.</returns>
		public static OrderedHashtable GetExpiredSendFileArchives(OleDbConnection connection)
		{
			TMSessionArchiveManager.CheckConnection(connection);

			OrderedHashtable expiredArchives = new OrderedHashtable();
			DateTime now = DateTime.Now;

			using (OleDbCommand command = new OleDbCommand(SELECT_EXPIRY_CANDIDATES, connection))
			{
				command.Parameters.AddWithValue("@ArchiveDays", NO_ARCHIVE_LIMIT);
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						SendFileArchive archive = PopulateSendFileArchive(reader);
						if (IsArchiveExpired(archive, now))
						{
							expiredArchives.Add(archive.ID, archive);
						}
					}
				}
			}
			return expiredArchives;
		}

		/// <summary>
		/// Deletes the row of an archive, on a logging connection of its own. No file is deleted:
		/// the archive owns none (see the class remarks).
		/// </summary>
		/// <param name="archive">The archive to delete.</param>
		public static void DeleteSendFileArchive(SendFileArchive archive)
		{
			if (archive == null)
			{
				throw new ArgumentNullException("archive", "The parameter cannot be null.");
			}

			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				connection.Open();
				using (OleDbCommand command = new OleDbCommand(DELETE_ARCHIVE, connection))
				{
					command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(archive.ID));
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Gives every archive of a send class the class's current archive days, on a logging
		/// connection of its own. Archives are matched on their ClassCode, without case.
		/// </summary>
		/// <param name="sendClass">The saved send class.</param>
		public static void UpdateArchiveDays(SendClass sendClass)
		{
			if (sendClass == null)
			{
				throw new ArgumentNullException("sendClass", "The parameter cannot be null.");
			}

			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				connection.Open();
				using (OleDbCommand command = new OleDbCommand(UPDATE_ARCHIVE_DAYS, connection))
				{
					command.Parameters.AddWithValue("@ArchiveDays", sendClass.ArchiveDays);
					command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(sendClass.ClassCode));
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Deletes the temporary copies made when a user views an archived file, kept in the
		/// ArchiveView folder below the send hold folder. With no such folder it does nothing. A
		/// copy that cannot be deleted (still open in a viewer) is left for the next clean.
		/// </summary>
		public static void CleanViewTempFiles()
		{
			string viewTempDir = GetViewTempPath();
			if (!Directory.Exists(viewTempDir))
			{
				return;
			}

			string[] tempFileList = Directory.GetFiles(viewTempDir);
			foreach (string currentFile in tempFileList)
			{
				try
				{
					FileIOExtension.Delete(currentFile, true);
				}
				catch (IOException)
				{
					// In use: the next clean takes it.
				}
				catch (UnauthorizedAccessException)
				{
					// Not ours to delete now: the next clean tries again.
				}
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Checks whether the table has a row for the ID.
		/// </summary>
		private static bool DoesSendFileArchiveExist(string id, OleDbConnection connection)
		{
			using (OleDbCommand command = new OleDbCommand(SELECT_ID_EXISTS, connection))
			{
				command.Parameters.AddWithValue("@ID", TMSessionArchiveManager.ToDbText(id));
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					return reader.Read();
				}
			}
		}

		/// <summary>
		/// Decides whether an archive has run out of days at the given time. 0 days means do not
		/// keep, so it is expired at once; -1 means no limit. An unset send time counts as long
		/// ago, and days that reach past the last date a DateTime holds never run out.
		/// </summary>
		private static bool IsArchiveExpired(SendFileArchive archive, DateTime now)
		{
			int archiveDays = archive.ArchiveDays;
			if (archiveDays == NO_ARCHIVE_LIMIT)
			{
				return false;
			}
			if (archiveDays == 0)
			{
				return true;
			}

			DateTime sent = archive.DateTimeSent;
			if (archiveDays > (DateTime.MaxValue - sent).TotalDays)
			{
				return false;
			}
			return sent.AddDays(archiveDays) < now;
		}

		/// <summary>
		/// Adds the parameters of every column but the ID, in the order of the column lists of
		/// INSERT_ARCHIVE (after its ID) and UPDATE_ARCHIVE (before its WHERE).
		/// </summary>
		private static void AddArchiveValueParameters(OleDbCommand command, SendFileArchive archive)
		{
			command.Parameters.AddWithValue("@ArchiveDays", archive.ArchiveDays);
			command.Parameters.AddWithValue("@ClassCode", TMSessionArchiveManager.ToDbText(archive.ClassCode));
			command.Parameters.AddWithValue("@OverClassCode", TMSessionArchiveManager.ToDbText(archive.OverClassCode));
			command.Parameters.AddWithValue("@Compressed", archive.Compressed);
			command.Parameters.AddWithValue("@CompressedFilePath", TMSessionArchiveManager.ToDbText(archive.CompressedFilePath));
			command.Parameters.AddWithValue("@CompressedType", (int)archive.CompressedType);
			command.Parameters.AddWithValue("@DateTimeReceived", TMSessionArchiveManager.ToDbDate(archive.DateTimeReceived));
			command.Parameters.AddWithValue("@DateTimeSent", TMSessionArchiveManager.ToDbDate(archive.DateTimeSent));
			command.Parameters.AddWithValue("@NumberOfSends", archive.NumberOfSends);
			command.Parameters.AddWithValue("@OriginalFilePath", TMSessionArchiveManager.ToDbText(archive.OriginalFilePath));
			command.Parameters.AddWithValue("@OriginalFileSize", archive.OriginalFileSize);
			command.Parameters.AddWithValue("@CompressedFileSize", archive.CompressedFileSize);
			command.Parameters.AddWithValue("@ReceiveAccount", TMSessionArchiveManager.ToDbText(archive.ReceiveAccount));
			command.Parameters.AddWithValue("@ReceiveUserID", TMSessionArchiveManager.ToDbText(archive.ReceiveUserID));
			command.Parameters.AddWithValue("@SendAccount", TMSessionArchiveManager.ToDbText(archive.SendAccount));
			command.Parameters.AddWithValue("@SendUserID", TMSessionArchiveManager.ToDbText(archive.SendUserID));
			command.Parameters.AddWithValue("@SiteCode", TMSessionArchiveManager.ToDbText(archive.SiteCode));
			command.Parameters.AddWithValue("@EDI", archive.EDI);
			command.Parameters.AddWithValue("@EDIAlias", TMSessionArchiveManager.ToDbText(archive.EDIAlias));
		}

		/// <summary>
		/// Create a SendFileArchive object from the given OleDbDataReader.
		/// </summary>
		/// <param name="reader">A reader on a row of the SendFileArchive columns.</param>
		/// <returns>An initialized SendFileArchive object.</returns>
		private static SendFileArchive PopulateSendFileArchive(OleDbDataReader reader)
		{
			SendFileArchive archive = new SendFileArchive();
			archive.ID = TMSessionArchiveManager.ReadText(reader["ID"]);
			archive.ArchiveDays = TMSessionArchiveManager.ReadInt(reader["ArchiveDays"]);
			archive.ClassCode = TMSessionArchiveManager.ReadText(reader["ClassCode"]);
			archive.OverClassCode = TMSessionArchiveManager.ReadText(reader["OverClassCode"]);
			archive.Compressed = TMSessionArchiveManager.ReadBool(reader["Compressed"]);
			archive.CompressedFilePath = TMSessionArchiveManager.ReadText(reader["CompressedFilePath"]);
			archive.CompressedType = (CompressionType)TMSessionArchiveManager.ReadInt(reader["CompressedType"]);
			archive.DateTimeReceived = TMSessionArchiveManager.ReadDate(reader["DateTimeReceived"]);
			archive.DateTimeSent = TMSessionArchiveManager.ReadDate(reader["DateTimeSent"]);
			archive.NumberOfSends = TMSessionArchiveManager.ReadInt(reader["NumberOfSends"]);
			archive.OriginalFilePath = TMSessionArchiveManager.ReadText(reader["OriginalFilePath"]);
			archive.OriginalFileSize = TMSessionArchiveManager.ReadInt(reader["OriginalFileSize"]);
			archive.CompressedFileSize = TMSessionArchiveManager.ReadInt(reader["CompressedFileSize"]);
			archive.ReceiveAccount = TMSessionArchiveManager.ReadText(reader["ReceiveAccount"]);
			archive.ReceiveUserID = TMSessionArchiveManager.ReadText(reader["ReceiveUserID"]);
			archive.SendAccount = TMSessionArchiveManager.ReadText(reader["SendAccount"]);
			archive.SendUserID = TMSessionArchiveManager.ReadText(reader["SendUserID"]);
			archive.SiteCode = TMSessionArchiveManager.ReadText(reader["SiteCode"]);
			archive.EDI = TMSessionArchiveManager.ReadBool(reader["EDI"]);
			archive.EDIAlias = TMSessionArchiveManager.ReadText(reader["EDIAlias"]);
			return archive;
		}

		/// <summary>
		/// Gets the folder of the temporary view copies, below the send hold folder (which
		/// CleanHoldFolders empties only at its own level, so it leaves this folder to
		/// CleanViewTempFiles). The folder is not created here.
		/// </summary>
		private static string GetViewTempPath()
		{
			return TMUserConfigManager.GetTMSendHoldPath() + "\\" + VIEW_TEMP_FOLDER;
		}

		#endregion Private Methods
	}
}
