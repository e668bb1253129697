// STAND-IN: the DORDANOR exchange service's mailboxes and file store (see Program.cs).
// The mailboxes, passwords and routes come from a JSON data file:
//   [ { "mailbox": "ACCT.USER", "password": "..", "routes": [ "ACCT.USER", .. ] }, .. ]
// Files are kept on disk, one folder per mailbox:
//   {store}/{ACCT.USER}/inbox/{FileID}.json   the record of a waiting file
//   {store}/{ACCT.USER}/inbox/{FileID}.dat    its bytes as sent
//   {store}/{ACCT.USER}/acks/{FileID}@{RECEIVER}.json   a sent file that its receiver took
// (FileID written with Uri.EscapeDataString, so any ID makes a valid file name.)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace DordanorService
{
	/// <summary>
	/// A file record as the client's DORDANORFile reads it (JavaScriptSerializer, property names
	/// as they are; StatusDate in ISO 8601 with its offset).
	/// </summary>
	public class FileRecord
	{
		public string OriginalName { get; set; }
		public string FileID { get; set; }
		public string RemoteName { get; set; }
		public DateTimeOffset StatusDate { get; set; }
		public int FileSize { get; set; }
		public bool IsCompressed { get; set; }
		public int CompressedSize { get; set; }
		public string CompressionType { get; set; }
		public string SendAccount { get; set; }
		public string SendUserID { get; set; }
		public string RecvAccount { get; set; }
		public string RecvUserID { get; set; }
		public string ClassCode { get; set; }
		public string EncryptKey { get; set; }
	}

	/// <summary>
	/// One mailbox of the data file.
	/// </summary>
	public class MailboxEntry
	{
		public string Mailbox { get; set; }
		public string Password { get; set; }
		public List<string> Routes { get; set; } = new List<string>();
	}

	/// <summary>
	/// The mailboxes of the data file and the files on disk. One lock guards every change.
	/// </summary>
	public class Store
	{
		#region Private Data Members

		private const string INBOX = "inbox";
		private const string ACKS = "acks";

		/// <summary>Names as they are (PascalCase), any letter case read, as JavaScriptSerializer.</summary>
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
		{
			PropertyNamingPolicy = null,
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true,
		};

		private readonly object m_Lock = new object();
		private readonly string m_Root;
		private readonly Dictionary<string, MailboxEntry> m_Mailboxes = new Dictionary<string, MailboxEntry>(StringComparer.OrdinalIgnoreCase);

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Reads the data file and makes the store's folder.
		/// </summary>
		/// <param name="dataFile">The mailboxes file.</param>
		/// <param name="root">The folder that keeps the files.</param>
		public Store(string dataFile, string root)
		{
			List<MailboxEntry> entries = JsonSerializer.Deserialize<List<MailboxEntry>>(File.ReadAllText(dataFile), JsonOptions);
			foreach (MailboxEntry entry in entries ?? new List<MailboxEntry>())
			{
				if (entry == null || string.IsNullOrWhiteSpace(entry.Mailbox) || entry.Mailbox.Split('.').Length != 2)
				{
					throw new InvalidDataException(dataFile + ": every entry needs a \"mailbox\" of the form ACCOUNT.USERID.");
				}
				entry.Mailbox = entry.Mailbox.Trim();
				entry.Routes = (entry.Routes ?? new List<string>()).Select(r => r.Trim()).ToList();
				m_Mailboxes[entry.Mailbox] = entry;
			}
			m_Root = root;
			Directory.CreateDirectory(m_Root);
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Finds a mailbox by name, in any letter case.
		/// </summary>
		public MailboxEntry Find(string mailbox)
		{
			MailboxEntry entry;
			return (mailbox != null && m_Mailboxes.TryGetValue(mailbox.Trim(), out entry)) ? entry : null;
		}

		/// <summary>
		/// Lists the records of a mailbox's inbox or ack box, oldest first.
		/// </summary>
		public List<FileRecord> List(MailboxEntry box, bool acks)
		{
			lock (m_Lock)
			{
				string folder = Folder(box.Mailbox, acks ? ACKS : INBOX);
				return Directory.GetFiles(folder, "*.json").Select(ReadRecord).Where(r => r != null)
					.OrderBy(r => r.StatusDate).ToList();
			}
		}

		/// <summary>
		/// Finds a waiting file of the inbox.
		/// </summary>
		/// <returns>The record and the path of its bytes, or null.</returns>
		public Tuple<FileRecord, string> FindInbox(MailboxEntry box, string fileId)
		{
			lock (m_Lock)
			{
				string path = Path.Combine(Folder(box.Mailbox, INBOX), Escape(fileId));
				FileRecord record = File.Exists(path + ".json") ? ReadRecord(path + ".json") : null;
				return (record == null || !File.Exists(path + ".dat")) ? null : Tuple.Create(record, path + ".dat");
			}
		}

		/// <summary>
		/// Puts a sent file in its receiver's inbox: the bytes from a finished temporary file.
		/// </summary>
		/// <param name="record">The record, its sender and receiver already checked.</param>
		/// <param name="receiver">The receiving mailbox.</param>
		/// <param name="tempPath">The bytes; moved into the store.</param>
		/// <returns>Null, or the reason the file cannot be stored.</returns>
		public string AddToInbox(FileRecord record, MailboxEntry receiver, string tempPath)
		{
			lock (m_Lock)
			{
				string path = Path.Combine(Folder(receiver.Mailbox, INBOX), Escape(record.FileID));
				FileRecord waiting = File.Exists(path + ".json") ? ReadRecord(path + ".json") : null;
				if (waiting != null && !(SameText(waiting.SendAccount, record.SendAccount) && SameText(waiting.SendUserID, record.SendUserID)))
				{
					return "A file with ID " + record.FileID + " from another sender is already waiting for " + receiver.Mailbox + ".";
				}
				File.Move(tempPath, path + ".dat", true);
				WriteRecord(path + ".json", record);
				return null;
			}
		}

		/// <summary>
		/// Takes a downloaded file out of the inbox and puts its record, dated now, in the sender's
		/// ack box.
		/// </summary>
		public void MoveToAcks(MailboxEntry box, string fileId)
		{
			lock (m_Lock)
			{
				string path = Path.Combine(Folder(box.Mailbox, INBOX), Escape(fileId));
				FileRecord record = File.Exists(path + ".json") ? ReadRecord(path + ".json") : null;
				if (record == null)
				{
					return;
				}
				record.StatusDate = DateTimeOffset.UtcNow;
				string sender = record.SendAccount + "." + record.SendUserID;
				MailboxEntry senderEntry = Find(sender);
				string acks = Folder(senderEntry != null ? senderEntry.Mailbox : sender, ACKS);
				WriteRecord(Path.Combine(acks, Escape(fileId) + "@" + box.Mailbox + ".json"), record);
				File.Delete(path + ".json");
				File.Delete(path + ".dat");
			}
		}

		/// <summary>
		/// Removes every record of the ack box with the file ID.
		/// </summary>
		/// <returns>How many were removed.</returns>
		public int RemoveAck(MailboxEntry box, string fileId)
		{
			lock (m_Lock)
			{
				int removed = 0;
				foreach (string path in Directory.GetFiles(Folder(box.Mailbox, ACKS), "*.json"))
				{
					FileRecord record = ReadRecord(path);
					if (record != null && record.FileID == fileId)
					{
						File.Delete(path);
						removed++;
					}
				}
				return removed;
			}
		}

		/// <summary>
		/// A new temporary file in the store's folder (same file system, so it moves in place).
		/// </summary>
		public string NewTempPath()
		{
			string folder = Path.Combine(m_Root, ".incoming");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
		}

		/// <summary>
		/// Compares two names without letter case, as the service does for mailboxes.
		/// </summary>
		public static bool SameText(string a, string b)
		{
			return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
		}

		#endregion Public Methods

		#region Private Methods

		private string Folder(string mailbox, string box)
		{
			string folder = Path.Combine(m_Root, Escape(mailbox.ToUpperInvariant()), box);
			Directory.CreateDirectory(folder);
			return folder;
		}

		private static string Escape(string name)
		{
			return Uri.EscapeDataString(name ?? "");
		}

		private static FileRecord ReadRecord(string path)
		{
			try
			{
				return JsonSerializer.Deserialize<FileRecord>(File.ReadAllText(path), JsonOptions);
			}
			catch (Exception ex) when (ex is IOException || ex is JsonException)
			{
				return null;
			}
		}

		private static void WriteRecord(string path, FileRecord record)
		{
			string temp = path + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(record, JsonOptions));
			File.Move(temp, path, true);
		}

		#endregion Private Methods
	}
}
