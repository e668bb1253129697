using System;
using System.Collections;
using System.Data.OleDb;
using System.Globalization;
using System.IO;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// Binds the values of a session archive to the "?" marks of the SQL texts its ISessionArchive
	/// methods return, so that no value is ever written into SQL text. Every session archive of
	/// this library implements it; TMSessionArchiveManager runs the statements.
	/// </summary>
	internal interface ISessionArchiveParameters
	{
		/// <summary>
		/// The start time of the session the archive belongs to.
		/// </summary>
		DateTime SessionID
		{
			get;
		}

		/// <summary>
		/// Adds the parameters of GetAddSessionArchiveCommand, one for each column in its order.
		/// </summary>
		void AddInsertParameters(OleDbCommand command);

		/// <summary>
		/// Adds the parameters of GetUpdateSessionArchiveCommand: its SET values, then its key.
		/// </summary>
		void AddUpdateParameters(OleDbCommand command);

		/// <summary>
		/// Adds the parameters of GetSessionArchiveSearchCommand: the session bounds, then the
		/// archive's own key columns.
		/// </summary>
		void AddSearchParameters(OleDbCommand command);
	}

	/// <summary>
	/// TMSessionArchiveManager keeps the session archive of the logging database: one [Session]
	/// row for each run, keyed by its start time, and the rows of the run's mailboxes, classes,
	/// sends, receives and acknowledgments below it ([SessionMailbox], [SessionSendClass],
	/// [SessionReceiveClass], [SessionSend], [SessionReceive], [SessionAck]). It also keeps the
	/// copies of each run's session and vendor logs in the SessionLogs folder below the user
	/// setting ArchiveDataPath, as many sessions as the setting MaxSessionLogs (the "Number of
	/// Saved Sessions" of the system configuration).
	/// A session is identified by its start time to the whole second: that is what is stored, and
	/// a start time given with a fraction of a second matches the row of its whole second (the
	/// saved-session list hands back start times rebuilt from text, which have no fraction).
	/// </summary>
	/// 	<threadsafety static="true" instance="true"/>
	public sealed class TMSessionArchiveManager
	{
		#region Private Constants

		/// <summary>
		/// The folder below ArchiveDataPath that takes the archived session and vendor logs.
		/// </summary>
		private const string SESSION_LOG_FOLDER = "SessionLogs";

		private const string SESSION_LOG_PREFIX = "Session_";

		private const string VENDOR_LOG_PREFIX = "Vendor_";

		private const string LOG_EXTENSION = ".log";

		/// <summary>
		/// The start time as it appears in archive keys and archived log file names.
		/// </summary>
		private const string SESSION_STAMP_FORMAT = "yyyyMMddHHmmss";

		/// <summary>
		/// Separates the item part of an archive key from its session stamp.
		/// </summary>
		private const string KEY_SEPARATOR = "|";

		private const string INSERT_SESSION = "INSERT INTO [Session] ([SessionID]) VALUES (?)";

		private const string SELECT_ALL_SESSIONS = "SELECT [SessionID] FROM [Session] ORDER BY [SessionID] DESC";

		/// <summary>
		/// Only sends that went out are marked; the same file ID may also stand on a failed or
		/// pending row of another session.
		/// </summary>
		private const string UPDATE_SEND_RECEIVED = "UPDATE [SessionSend] SET [DateTimeReceived] = ? WHERE [ID] = ? AND [Status] = ?";

		#endregion Private Constants

		#region Internal Constants

		/// <summary>
		/// The condition that matches the rows of one session; AddSessionBoundParameters binds its
		/// two marks.
		/// </summary>
		internal const string SESSION_CONDITION = "[SessionID] >= ? AND [SessionID] < ?";

		#endregion Internal Constants

		#region Constructor(s)

		// Private constructor. Creating an instance is forbidden TMSessionArchiveManager.
		// The member functions available are static.
		private TMSessionArchiveManager()
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Adds the [Session] row of a run, the parent of every other archive row of the run. A
		/// second row for the same second fails as a duplicate key.
		/// </summary>
		/// <param name="sessionStart">The start time of the session, stored to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		public static void AddSessionArchive(DateTime sessionStart, OleDbConnection connection)
		{
			CheckConnection(connection);

			using (OleDbCommand command = new OleDbCommand(INSERT_SESSION, connection))
			{
				command.Parameters.AddWithValue("@SessionID", ToSessionSecond(sessionStart));
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Saves an archive of a session: its row is updated when the archive's search finds one
		/// (the same archive is saved when it is queued and again after it is processed),
		/// otherwise a row is added.
		/// </summary>
		/// <param name="archive">One of the Session*Archive classes of this namespace, with its
		/// SessionID set.</param>
		/// <param name="connection">An open logging database connection.</param>
		public static void AddArchiveToSession(ISessionArchive archive, OleDbConnection connection)
		{
			if (archive == null)
			{
				throw new ArgumentNullException("archive", "The parameter cannot be null.");
			}
			CheckConnection(connection);

			ISessionArchiveParameters archiveParameters = archive as ISessionArchiveParameters;
			if (archiveParameters == null)
			{
				throw new ArgumentException("The archive type " + archive.GetType().FullName + " is not a session archive of the Transfer Manager.", "archive");
			}
			if (archiveParameters.SessionID == DateTime.MinValue)
			{
				throw new ArgumentException("The archive has no session start time (SessionID).", "archive");
			}

			bool archiveExists = false;
			using (OleDbCommand command = new OleDbCommand(archive.GetSessionArchiveSearchCommand(), connection))
			{
				archiveParameters.AddSearchParameters(command);
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					archiveExists = reader.Read();
				}
			}

			if (archiveExists)
			{
				using (OleDbCommand command = new OleDbCommand(archive.GetUpdateSessionArchiveCommand(), connection))
				{
					archiveParameters.AddUpdateParameters(command);
					command.ExecuteNonQuery();
				}
			}
			else
			{
				using (OleDbCommand command = new OleDbCommand(archive.GetAddSessionArchiveCommand(), connection))
				{
					archiveParameters.AddInsertParameters(command);
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Builds the key of a receive or acknowledgment archive (and the key form of the other
		/// session archives): the item ID and the session start time to the whole second. It is
		/// the string their GetSessionArchiveCombinationKey returns.
		/// </summary>
		/// <param name="fileID">The file ID (null counts as blank).</param>
		/// <param name="sessionStart">The start time of the session.</param>
		/// <returns>The key, for example "FILE01|20240102101530".</returns>
		public static string CreateUniqueSessionArchiveID(string fileID, DateTime sessionStart)
		{
			return ToDbText(fileID) + KEY_SEPARATOR + GetSessionStamp(sessionStart);
		}

		/// <summary>
		/// Records when the partner received a sent file (from its acknowledgment) on every
		/// completed send of the file ID, whatever session sent it. Rows of sends that failed or
		/// never went out are left alone; an ID with no completed send changes nothing.
		/// </summary>
		/// <param name="fileId">The file ID of the send.</param>
		/// <param name="dateTimeReceived">When the file was received.</param>
		/// <param name="connection">An open logging database connection.</param>
		public static void MarkSessionSendAsReceived(string fileId, DateTime dateTimeReceived, OleDbConnection connection)
		{
			CheckConnection(connection);

			using (OleDbCommand command = new OleDbCommand(UPDATE_SEND_RECEIVED, connection))
			{
				command.Parameters.AddWithValue("@DateTimeReceived", ToDbDate(dateTimeReceived));
				command.Parameters.AddWithValue("@ID", ToDbText(fileId));
				command.Parameters.AddWithValue("@Status", (int)ArchiveStatus.Complete);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Copies the session log and the vendor log of a finished run into the SessionLogs folder
		/// below ArchiveDataPath (created when missing), as GetSessionLogPath and GetVendorLogPath
		/// name them, replacing the copies of an earlier run in the same second. The copies of the
		/// oldest sessions are then deleted so that MaxSessionLogs sessions remain.
		/// </summary>
		/// <param name="sessionLogPath">The session log of the run (closed).</param>
		/// <param name="vendorLogPath">The vendor log of the run (closed).</param>
		/// <param name="sessionStart">The start time of the session.</param>
		public static void CopySessionLogsToArchive(string sessionLogPath, string vendorLogPath, DateTime sessionStart)
		{
			if ( (sessionLogPath == null) || (sessionLogPath.Length == 0) )
			{
				throw new ArgumentException("The parameter cannot be null or blank.", "sessionLogPath");
			}
			if ( (vendorLogPath == null) || (vendorLogPath.Length == 0) )
			{
				throw new ArgumentException("The parameter cannot be null or blank.", "vendorLogPath");
			}

			string archiveDir = GetSessionLogArchivePath();
			if (!Directory.Exists(archiveDir))
			{
				Directory.CreateDirectory(archiveDir);
			}

			File.Copy(sessionLogPath, GetSessionLogPath(sessionStart), true);
			File.Copy(vendorLogPath, GetVendorLogPath(sessionStart), true);

			PruneArchivedSessionLogs(archiveDir);
		}

		/// <summary>
		/// Gets the start times of every archived session, on a logging connection of its own.
		/// </summary>
		/// <returns>The start times (DateTime, whole seconds), newest first.</returns>
		public static ArrayList GetAllArchivedSessions()
		{
			ArrayList sessions = new ArrayList();
			using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
			{
				connection.Open();
				using (OleDbCommand command = new OleDbCommand(SELECT_ALL_SESSIONS, connection))
				{
					using (OleDbDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							object sessionID = reader["SessionID"];
							if ( (sessionID != null) && !(sessionID is DBNull) )
							{
								sessions.Add((DateTime)sessionID);
							}
						}
					}
				}
			}
			return sessions;
		}

		/// <summary>
		/// Gets the archives of one kind that belong to a session.
		/// </summary>
		/// <param name="prototype">An archive of the kind wanted, for example a new
		/// SessionSendArchive.</param>
		/// <param name="sessionID">The start time of the session.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <returns>The archives, keyed by GetSessionArchiveCombinationKey, in the order they
		/// were stored.</returns>
		public static OrderedHashtable GetArchivesFromSession(ISessionArchive prototype, DateTime sessionID, OleDbConnection connection)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype", "The parameter cannot be null.");
			}
			CheckConnection(connection);

			return prototype.GetFullSessionArchiveList(sessionID, connection);
		}

		/// <summary>
		/// Gets the path of the archived copy of a session's session log. The file may be missing
		/// (never copied, or pruned).
		/// </summary>
		/// <param name="sessionID">The start time of the session.</param>
		public static string GetSessionLogPath(DateTime sessionID)
		{
			return GetSessionLogArchivePath() + "\\" + SESSION_LOG_PREFIX + GetSessionStamp(sessionID) + LOG_EXTENSION;
		}

		/// <summary>
		/// Gets the path of the archived copy of a session's vendor log. The file may be missing
		/// (never copied, or pruned).
		/// </summary>
		/// <param name="sessionID">The start time of the session.</param>
		public static string GetVendorLogPath(DateTime sessionID)
		{
			return GetSessionLogArchivePath() + "\\" + VENDOR_LOG_PREFIX + GetSessionStamp(sessionID) + LOG_EXTENSION;
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Throws unless the connection is given.
		/// </summary>
		internal static void CheckConnection(OleDbConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection", "The parameter cannot be null.");
			}
		}

		/// <summary>
		/// Reads the archives of one kind that belong to a session, for the
		/// GetFullSessionArchiveList of every session archive of this namespace: runs the kind's
		/// session search command with the bounds of the start time's second bound to its two
		/// marks, and keys each archive read by its GetSessionArchiveCombinationKey.
		/// </summary>
		/// <param name="sessionSearchCommand">The GetSessionSearchCommand of the kind.</param>
		/// <param name="startDateTime">The start time of the session, matched to the whole
		/// second.</param>
		/// <param name="connection">An open logging database connection.</param>
		/// <param name="populate">Makes an archive of the current row of the reader.</param>
		/// <returns>The archives keyed by GetSessionArchiveCombinationKey, in the order they were
		/// stored.</returns>
		internal static OrderedHashtable ReadSessionArchives(string sessionSearchCommand, DateTime startDateTime,
			OleDbConnection connection, Func<OleDbDataReader, ISessionArchive> populate)
		{
			OrderedHashtable archives = new OrderedHashtable();
			using (OleDbCommand command = new OleDbCommand(sessionSearchCommand, connection))
			{
				AddSessionBoundParameters(command, startDateTime);
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						ISessionArchive archive = populate(reader);
						archives.Add(archive.GetSessionArchiveCombinationKey(), archive);
					}
				}
			}
			return archives;
		}

		/// <summary>
		/// Binds the two marks of SESSION_CONDITION: the start time's whole second and the next
		/// second.
		/// </summary>
		internal static void AddSessionBoundParameters(OleDbCommand command, DateTime sessionID)
		{
			DateTime sessionSecond = ToSessionSecond(sessionID);
			command.Parameters.AddWithValue("@SessionStart", sessionSecond);
			command.Parameters.AddWithValue("@SessionEnd", sessionSecond.AddSeconds(1));
		}

		/// <summary>
		/// The start time to the whole second, the form in which a session is stored.
		/// </summary>
		internal static DateTime ToSessionSecond(DateTime sessionID)
		{
			return new DateTime(sessionID.Ticks - (sessionID.Ticks % TimeSpan.TicksPerSecond), sessionID.Kind);
		}

		/// <summary>
		/// The value to store for a text: the text columns are NOT NULL, so null becomes blank.
		/// </summary>
		internal static string ToDbText(string value)
		{
			return (value == null) ? string.Empty : value;
		}

		/// <summary>
		/// The value to store for a date: DateTime.MinValue (unset) becomes NULL. Others are kept
		/// to the whole second, the precision a Jet date holds.
		/// </summary>
		internal static object ToDbDate(DateTime value)
		{
			if (value == DateTime.MinValue)
			{
				return DBNull.Value;
			}
			return ToSessionSecond(value);
		}

		/// <summary>
		/// Reads a text column; NULL reads as blank.
		/// </summary>
		internal static string ReadText(object value)
		{
			return (value == null || value is DBNull) ? string.Empty : (string)value;
		}

		/// <summary>
		/// Reads a Long column; NULL reads as 0.
		/// </summary>
		internal static int ReadInt(object value)
		{
			return (value == null || value is DBNull) ? 0 : Convert.ToInt32(value);
		}

		/// <summary>
		/// Reads a Bit column; NULL reads as false.
		/// </summary>
		internal static bool ReadBool(object value)
		{
			return (value == null || value is DBNull) ? false : Convert.ToBoolean(value);
		}

		/// <summary>
		/// Reads a DateTime column; NULL reads as DateTime.MinValue (unset).
		/// </summary>
		internal static DateTime ReadDate(object value)
		{
			return (value == null || value is DBNull) ? DateTime.MinValue : (DateTime)value;
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// The start time to the whole second as yyyyMMddHHmmss, the same in every culture.
		/// </summary>
		private static string GetSessionStamp(DateTime sessionID)
		{
			return sessionID.ToString(SESSION_STAMP_FORMAT, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the folder of the archived logs, below the user setting ArchiveDataPath. The
		/// folder is not created here.
		/// </summary>
		private static string GetSessionLogArchivePath()
		{
			return TMUserConfigManager.GetConfigValue("ArchiveDataPath") + "\\" + SESSION_LOG_FOLDER;
		}

		/// <summary>
		/// Deletes the archived logs of the oldest sessions, keeping the newest MaxSessionLogs
		/// sessions (a session counts once for its session and vendor log). A setting below 1
		/// keeps every log. Only files named as GetSessionLogPath and GetVendorLogPath name them
		/// are counted. A log that cannot be deleted (open in a viewer) is left for the next run.
		/// </summary>
		private static void PruneArchivedSessionLogs(string archiveDir)
		{
			int maxSessionLogs = Convert.ToInt32(TMUserConfigManager.GetConfigValue("MaxSessionLogs"), CultureInfo.InvariantCulture);
			if (maxSessionLogs < 1)
			{
				return;
			}

			ArrayList sessionStamps = new ArrayList();
			string[] logFiles = Directory.GetFiles(archiveDir, "*" + LOG_EXTENSION);
			foreach (string logFile in logFiles)
			{
				string stamp = GetArchivedLogStamp(Path.GetFileName(logFile));
				if ( (stamp != null) && !sessionStamps.Contains(stamp) )
				{
					sessionStamps.Add(stamp);
				}
			}

			// The stamps have one fixed length, so ordinal order is time order; newest first.
			sessionStamps.Sort(StringComparer.Ordinal);
			sessionStamps.Reverse();

			for (int i = maxSessionLogs; i < sessionStamps.Count; i++)
			{
				string stamp = (string)sessionStamps[i];
				DeleteArchivedLog(archiveDir + "\\" + SESSION_LOG_PREFIX + stamp + LOG_EXTENSION);
				DeleteArchivedLog(archiveDir + "\\" + VENDOR_LOG_PREFIX + stamp + LOG_EXTENSION);
			}
		}

		/// <summary>
		/// Gets the session stamp of an archived log's file name, or null when the name is not
		/// one of an archived session or vendor log.
		/// </summary>
		private static string GetArchivedLogStamp(string fileName)
		{
			string stamp = null;
			if (fileName.StartsWith(SESSION_LOG_PREFIX, StringComparison.OrdinalIgnoreCase))
			{
				stamp = fileName.Substring(SESSION_LOG_PREFIX.Length);
			}
			else if (fileName.StartsWith(VENDOR_LOG_PREFIX, StringComparison.OrdinalIgnoreCase))
			{
				stamp = fileName.Substring(VENDOR_LOG_PREFIX.Length);
			}
			if (stamp == null || !stamp.EndsWith(LOG_EXTENSION, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			stamp = stamp.Substring(0, stamp.Length - LOG_EXTENSION.Length);
			DateTime parsed;
			if (!DateTime.TryParseExact(stamp, SESSION_STAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
			{
				return null;
			}
			return stamp;
		}

		/// <summary>
		/// Deletes one archived log; a missing log is no error, and one in use stays.
		/// </summary>
		private static void DeleteArchivedLog(string path)
		{
			try
			{
				FileIOExtension.Delete(path, true);
			}
			catch (IOException)
			{
				// In use: the next run's prune takes it.
			}
			catch (UnauthorizedAccessException)
			{
				// Not ours to delete now: the next run's prune tries again.
			}
		}

		#endregion Private Methods
	}
}
