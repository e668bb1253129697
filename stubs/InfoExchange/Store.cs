// STAND-IN: the mailbox store of Information Exchange, shared by this stand-in's FTP interface
// and its InfoExchangeFileTransfer web service.
//
// Data file (mailboxes.txt), one entry a line, "#" starts a comment:
//     mailbox ACCOUNT.USERID PASSWORD      a mailbox and its password (the rest of the line)
//     alias   NAME ACCOUNT.USERID          EDI routing: edi(NAME), or an envelope receiver NAME
// It is read again on every use, so an edit takes effect at once.
//
// Store folder:
//     <ACCOUNT.USERID>/<MSGID>.dat         the message's bytes, as they were sent
//     <ACCOUNT.USERID>/<MSGID>.rec         its record, "Name=value" lines (see MessageRecord)
//     lists/<ACCOUNT.USERID>.lst           that mailbox's distribution lists: "NAME MEMBER ..."
// A message is listed once its record exists (written last); receiving it deletes both files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace InfoExchange
{
	/// <summary>
	/// A refusal of the store; its message is the text that the client is shown.
	/// </summary>
	public class StoreException : Exception
	{
		/// <summary>
		/// Creates the refusal.
		/// </summary>
		/// <param name="message">The text for the client.</param>
		public StoreException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The record of one message: who sent it to whom, its class and name.
	/// </summary>
	public class MessageRecord
	{
		#region Public Fields

		/// <summary>The message's ID; given by the store.</summary>
		public string MessageID = "";
		public string SendAccount = "";
		public string SendUserID = "";
		/// <summary>The receiver; "(list)" with the list's name as user ID sends to a list.</summary>
		public string ReceiveAccount = "";
		public string ReceiveUserID = "";
		/// <summary>The class, at most 8 characters; "" for none.</summary>
		public string ClassCode = "";
		public bool Edi = false;
		/// <summary>The EDI alias the file was routed by; "" when routed by its envelope.</summary>
		public string EdiAlias = "";
		public bool Binary = true;
		public long FileSize = 0;
		/// <summary>When the message was stored (UTC).</summary>
		public DateTime DateSent = DateTime.MinValue;
		/// <summary>The file's name as its sender had it.</summary>
		public string FileName = "";
		/// <summary>True when the sender asked for a delivery receipt ("site msgrcpts d").</summary>
		public bool ReceiptWanted = false;

		#endregion Public Fields

		#region Public Properties

		/// <summary>The sender as ACCOUNT.USERID.</summary>
		public string Sender
		{
			get { return SendAccount + "." + SendUserID; }
		}

		/// <summary>The receiver as ACCOUNT.USERID.</summary>
		public string Receiver
		{
			get { return ReceiveAccount + "." + ReceiveUserID; }
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// A copy of the record, to be sent on.
		/// </summary>
		public MessageRecord Copy()
		{
			return (MessageRecord)MemberwiseClone();
		}

		/// <summary>
		/// The record as "Name=value" lines.
		/// </summary>
		public string ToText()
		{
			StringBuilder text = new StringBuilder();
			text.Append("MessageID=").Append(MessageID).Append('\n');
			text.Append("SendAccount=").Append(SendAccount).Append('\n');
			text.Append("SendUserID=").Append(SendUserID).Append('\n');
			text.Append("ReceiveAccount=").Append(ReceiveAccount).Append('\n');
			text.Append("ReceiveUserID=").Append(ReceiveUserID).Append('\n');
			text.Append("ClassCode=").Append(ClassCode).Append('\n');
			text.Append("Edi=").Append(Edi ? "Y" : "N").Append('\n');
			text.Append("EdiAlias=").Append(EdiAlias).Append('\n');
			text.Append("Binary=").Append(Binary ? "Y" : "N").Append('\n');
			text.Append("FileSize=").Append(FileSize.ToString(CultureInfo.InvariantCulture)).Append('\n');
			text.Append("DateSent=").Append(DateSent.ToString(Store.DATE_FORMAT, CultureInfo.InvariantCulture)).Append('\n');
			text.Append("FileName=").Append(FileName).Append('\n');
			text.Append("ReceiptWanted=").Append(ReceiptWanted ? "Y" : "N").Append('\n');
			return text.ToString();
		}

		/// <summary>
		/// Reads a record written by ToText.
		/// </summary>
		public static MessageRecord FromText(string text)
		{
			MessageRecord record = new MessageRecord();
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				int equals = line.IndexOf('=');
				if (equals <= 0)
				{
					continue;
				}
				string value = line.Substring(equals + 1);
				switch (line.Substring(0, equals))
				{
					case "MessageID": record.MessageID = value; break;
					case "SendAccount": record.SendAccount = value; break;
					case "SendUserID": record.SendUserID = value; break;
					case "ReceiveAccount": record.ReceiveAccount = value; break;
					case "ReceiveUserID": record.ReceiveUserID = value; break;
					case "ClassCode": record.ClassCode = value; break;
					case "Edi": record.Edi = value == "Y"; break;
					case "EdiAlias": record.EdiAlias = value; break;
					case "Binary": record.Binary = value == "Y"; break;
					case "FileSize": long.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out record.FileSize); break;
					case "DateSent":
						DateTime.TryParseExact(value, Store.DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out record.DateSent);
						break;
					case "FileName": record.FileName = value; break;
					case "ReceiptWanted": record.ReceiptWanted = value == "Y"; break;
				}
			}
			return record;
		}

		#endregion Public Methods
	}

	/// <summary>
	/// The mailboxes, their messages and distribution lists, kept in a folder.
	/// </summary>
	public class Store
	{
		#region Constants

		/// <summary>The format of the record's date and of the FTP listing's.</summary>
		public const string DATE_FORMAT = "yyyyMMddHHmmss";
		/// <summary>The receiver account that names a distribution list (as Expedite writes it).</summary>
		public const string LIST_ACCOUNT = "(list)";
		/// <summary>The account of system messages.</summary>
		public const string SYSTEM_ACCOUNT = "*SYSTEM*";
		/// <summary>The sender user ID of a system error message.</summary>
		public const string ERROR_USER = "*ERRMSG*";
		/// <summary>The sender user ID of a delivery receipt.</summary>
		public const string RECEIPT_USER = "*RCPT*";
		/// <summary>The class of a delivery receipt.</summary>
		public const string RECEIPT_CLASS = "RECEIPT";
		/// <summary>The EDI class that means none.</summary>
		public const string NO_EDI_CLASS = "*none*";

		private const int MAX_CLASS_LENGTH = 8;
		private const string DATA_EXTENSION = ".dat";
		private const string RECORD_EXTENSION = ".rec";
		private const string LISTS_FOLDER = "lists";
		private const string LIST_EXTENSION = ".lst";

		#endregion Constants

		#region Private Data Members

		private readonly string m_StoreDirectory;
		private readonly string m_DataFile;
		private readonly object m_Lock = new object();
		private readonly Random m_Random = new Random();
		private int m_Counter;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Opens the store.
		/// </summary>
		/// <param name="storeDirectory">The folder of the messages; made when absent.</param>
		/// <param name="dataFile">The data file of mailboxes and aliases.</param>
		public Store(string storeDirectory, string dataFile)
		{
			m_StoreDirectory = Path.GetFullPath(storeDirectory);
			m_DataFile = Path.GetFullPath(dataFile);
			Directory.CreateDirectory(m_StoreDirectory);
			m_Counter = m_Random.Next(1000);
		}

		#endregion Constructor(s)

		#region Public Methods: mailboxes

		/// <summary>
		/// Checks a mailbox's password.
		/// </summary>
		/// <param name="mailbox">ACCOUNT.USERID, in any case.</param>
		/// <returns>The mailbox as the data file writes it, or null when the login is refused.</returns>
		public string Login(string mailbox, string password)
		{
			string key = Normalize(mailbox);
			string known;
			if (ReadData().Mailboxes.TryGetValue(key, out known) && known == (password ?? ""))
			{
				return key;
			}
			return null;
		}

		/// <summary>
		/// Tells whether the mailbox exists.
		/// </summary>
		public bool MailboxExists(string mailbox)
		{
			return ReadData().Mailboxes.ContainsKey(Normalize(mailbox));
		}

		#endregion Public Methods: mailboxes

		#region Public Methods: messages

		/// <summary>
		/// The messages waiting in a mailbox, oldest first.
		/// </summary>
		public List<MessageRecord> List(string mailbox)
		{
			List<MessageRecord> records = new List<MessageRecord>();
			string folder = MailboxFolder(mailbox);
			if (Directory.Exists(folder))
			{
				foreach (string path in Directory.GetFiles(folder, "*" + RECORD_EXTENSION))
				{
					try
					{
						records.Add(MessageRecord.FromText(File.ReadAllText(path)));
					}
					catch (IOException)
					{
						// Received meanwhile.
					}
				}
			}
			records.Sort(delegate(MessageRecord a, MessageRecord b) { return string.CompareOrdinal(a.MessageID, b.MessageID); });
			return records;
		}

		/// <summary>
		/// The record of a waiting message.
		/// </summary>
		/// <exception cref="StoreException">No such message in the mailbox.</exception>
		public MessageRecord Find(string mailbox, string messageID)
		{
			string path = MessagePath(mailbox, messageID, RECORD_EXTENSION);
			if (path == null || !File.Exists(path))
			{
				throw new StoreException("No message " + messageID + " in the mailbox " + Normalize(mailbox) + ".");
			}
			return MessageRecord.FromText(File.ReadAllText(path));
		}

		/// <summary>
		/// The bytes of a waiting message, as they were sent.
		/// </summary>
		public byte[] Read(string mailbox, string messageID)
		{
			Find(mailbox, messageID);
			return File.ReadAllBytes(MessagePath(mailbox, messageID, DATA_EXTENSION));
		}

		/// <summary>
		/// Takes a received message out of the mailbox; when its sender asked for a receipt, a
		/// receipt goes to the sender's mailbox.
		/// </summary>
		public void MarkReceived(string mailbox, string messageID)
		{
			MessageRecord record;
			lock (m_Lock)
			{
				record = Find(mailbox, messageID);
				File.Delete(MessagePath(mailbox, messageID, RECORD_EXTENSION));
				File.Delete(MessagePath(mailbox, messageID, DATA_EXTENSION));
			}
			if (record.ReceiptWanted && MailboxExists(record.Sender))
			{
				SendReceipt(record, Normalize(mailbox));
			}
		}

		/// <summary>
		/// Sends a message: to its receiver; to each member of the sender's list when the receiver
		/// is "(list)".NAME; for EDI, to the mailbox that its alias or its envelope's receiver
		/// names. The store gives the ID, the size and the date.
		/// </summary>
		/// <param name="message">The sender, receiver, class, EDI flag and alias, name, type.</param>
		/// <param name="content">The bytes.</param>
		/// <param name="aliasOnly">For EDI: route by the alias alone, never by the envelope.</param>
		/// <returns>The IDs of the stored messages, one per receiving mailbox.</returns>
		/// <exception cref="StoreException">The message cannot be delivered.</exception>
		public List<string> Send(MessageRecord message, byte[] content, bool aliasOnly)
		{
			MessageRecord template = message.Copy();
			template.SendAccount = Upper(template.SendAccount);
			template.SendUserID = Upper(template.SendUserID);
			template.ClassCode = (template.ClassCode ?? "").Trim();
			template.FileName = CleanFileName(template.FileName);
			template.EdiAlias = (template.EdiAlias ?? "").Trim();

			List<string> receivers = new List<string>();
			if (template.Edi)
			{
				if (template.ClassCode == NO_EDI_CLASS)
				{
					template.ClassCode = "";
				}
				receivers.Add(RouteEdi(template.EdiAlias, content, aliasOnly));
			}
			else if (string.Compare(template.ReceiveAccount, LIST_ACCOUNT, StringComparison.OrdinalIgnoreCase) == 0)
			{
				string[] members = FindList(template.Sender, template.ReceiveUserID);
				if (members == null)
				{
					throw new StoreException("The mailbox " + template.Sender + " has no distribution list " + Upper(template.ReceiveUserID) + ".");
				}
				receivers.AddRange(members);
			}
			else
			{
				receivers.Add(template.Receiver);
			}
			CheckClass(template.ClassCode);

			List<string> unknown = new List<string>();
			List<string> sent = new List<string>();
			foreach (string receiver in receivers)
			{
				if (!MailboxExists(receiver))
				{
					unknown.Add(receiver);
					continue;
				}
				MessageRecord copy = template.Copy();
				string key = Normalize(receiver);
				copy.ReceiveAccount = key.Substring(0, key.IndexOf('.'));
				copy.ReceiveUserID = key.Substring(key.IndexOf('.') + 1);
				sent.Add(Put(copy, content));
			}
			if (sent.Count == 0)
			{
				throw new StoreException("No such receiving mailbox: " + string.Join(", ", unknown.ToArray()) + ".");
			}
			if (unknown.Count > 0 && MailboxExists(template.Sender))
			{
				SendError(template.Sender, "The message " + template.FileName + " to the list " + Upper(template.ReceiveUserID)
					+ " was not delivered to these unknown mailboxes: " + string.Join(", ", unknown.ToArray()) + ".");
			}
			return sent;
		}

		/// <summary>
		/// Puts a system error message ("*SYSTEM*" / "*ERRMSG*", no class) into a mailbox.
		/// </summary>
		public string SendError(string mailbox, string text)
		{
			MessageRecord record = new MessageRecord();
			record.SendAccount = SYSTEM_ACCOUNT;
			record.SendUserID = ERROR_USER;
			record.Binary = false;
			string key = Normalize(mailbox);
			record.ReceiveAccount = key.Substring(0, key.IndexOf('.'));
			record.ReceiveUserID = key.Substring(key.IndexOf('.') + 1);
			record.FileName = "ERRMSG.txt";
			return Put(record, Encoding.UTF8.GetBytes("ERRMSG\r\nTEXT=" + text + "\r\n"));
		}

		#endregion Public Methods: messages

		#region Public Methods: distribution lists

		/// <summary>
		/// Defines, appends to or deletes a distribution list of the mailbox from the text of an
		/// SDILSTD request: name (8), function (1: N define, A append, D delete), type (1), "1",
		/// count (4), then per member 4 blanks, account (8) and user ID (8).
		/// </summary>
		/// <returns>A reply text.</returns>
		public string DefineList(string owner, string request)
		{
			if (request.Length < 15)
			{
				throw new StoreException("SDILSTD request too short.");
			}
			string name = Upper(request.Substring(0, 8).Trim());
			char function = char.ToUpperInvariant(request[8]);
			int count;
			if (name.Length == 0 || !int.TryParse(request.Substring(11, 4), NumberStyles.None, CultureInfo.InvariantCulture, out count))
			{
				throw new StoreException("SDILSTD request without a list name or a count.");
			}
			List<string> members = new List<string>();
			for (int i = 0; i < count; i++)
			{
				int start = 15 + i * 20;
				if (request.Length < start + 20)
				{
					throw new StoreException("SDILSTD request holds fewer members than its count " + count + ".");
				}
				members.Add(Upper(request.Substring(start + 4, 8).Trim()) + "." + Upper(request.Substring(start + 12, 8).Trim()));
			}

			lock (m_Lock)
			{
				Dictionary<string, string[]> lists = ReadLists(owner);
				string[] existing;
				lists.TryGetValue(name, out existing);
				switch (function)
				{
					case 'N':
						lists[name] = members.ToArray();
						break;
					case 'A':
						List<string> all = new List<string>(existing ?? new string[0]);
						foreach (string member in members)
						{
							if (!all.Contains(member))
							{
								all.Add(member);
							}
						}
						lists[name] = all.ToArray();
						break;
					case 'D':
						lists.Remove(name);
						break;
					default:
						throw new StoreException("SDILSTD function " + function + " is not N, A or D.");
				}
				WriteLists(owner, lists);
				string[] now;
				return lists.TryGetValue(name, out now)
					? "Distribution list " + name + " holds " + string.Join(" ", now) + "."
					: "Distribution list " + name + " deleted.";
			}
		}

		/// <summary>
		/// The members of a mailbox's distribution list, or null when it has none of that name.
		/// </summary>
		public string[] FindList(string owner, string name)
		{
			string[] members;
			return ReadLists(owner).TryGetValue(Upper(name).Trim(), out members) ? members : null;
		}

		#endregion Public Methods: distribution lists

		#region Private Methods

		/// <summary>
		/// Stores one message for its receiver under a new ID: the bytes first, then the record.
		/// </summary>
		private string Put(MessageRecord record, byte[] content)
		{
			string folder = MailboxFolder(record.Receiver);
			Directory.CreateDirectory(folder);
			record.FileSize = content.Length;
			record.DateSent = DateTime.UtcNow;
			while (true)
			{
				record.MessageID = NewMessageID();
				string dataPath = Path.Combine(folder, record.MessageID + DATA_EXTENSION);
				FileStream data;
				try
				{
					data = new FileStream(dataPath, FileMode.CreateNew, FileAccess.Write);
				}
				catch (IOException)
				{
					if (File.Exists(dataPath))
					{
						continue;
					}
					throw;
				}
				using (data)
				{
					data.Write(content, 0, content.Length);
				}
				if (string.IsNullOrEmpty(record.FileName))
				{
					record.FileName = record.MessageID;
				}
				string recordPath = Path.Combine(folder, record.MessageID + RECORD_EXTENSION);
				File.WriteAllText(recordPath + ".tmp", record.ToText(), new UTF8Encoding(false));
				File.Move(recordPath + ".tmp", recordPath);
				return record.MessageID;
			}
		}

		/// <summary>
		/// Puts a delivery receipt of a received message into its sender's mailbox.
		/// </summary>
		private void SendReceipt(MessageRecord received, string receiver)
		{
			MessageRecord receipt = new MessageRecord();
			receipt.SendAccount = SYSTEM_ACCOUNT;
			receipt.SendUserID = RECEIPT_USER;
			receipt.ReceiveAccount = received.SendAccount;
			receipt.ReceiveUserID = received.SendUserID;
			receipt.ClassCode = RECEIPT_CLASS;
			receipt.Binary = false;
			receipt.FileName = "RECEIPT." + received.MessageID + ".txt";
			string text = "RECEIPT\r\n"
				+ "MSGID=" + received.MessageID + "\r\n"
				+ "FILENAME=" + received.FileName + "\r\n"
				+ "CLASS=" + received.ClassCode + "\r\n"
				+ "RECEIVER=" + receiver + "\r\n"
				+ "SENT=" + received.DateSent.ToString(DATE_FORMAT, CultureInfo.InvariantCulture) + "\r\n"
				+ "RECEIVED=" + DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture) + "\r\n";
			Put(receipt, Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// The mailbox an EDI file goes to: the alias's mailbox; else the mailbox that the
		/// interchange receiver of its envelope (X12 ISA08, EDIFACT UNB recipient) names, as an
		/// alias or as ACCOUNT.USERID.
		/// </summary>
		private string RouteEdi(string alias, byte[] content, bool aliasOnly)
		{
			Dictionary<string, string> aliases = ReadData().Aliases;
			string mailbox;
			if (alias.Length > 0)
			{
				if (aliases.TryGetValue(Upper(alias), out mailbox))
				{
					return mailbox;
				}
				if (aliasOnly)
				{
					throw new StoreException("No EDI alias " + alias + ".");
				}
			}
			string receiverID = EnvelopeReceiver(content);
			if (receiverID == null)
			{
				throw new StoreException("No EDI alias given and no ISA or UNB envelope found to route by.");
			}
			if (aliases.TryGetValue(Upper(receiverID), out mailbox))
			{
				return mailbox;
			}
			if (receiverID.IndexOf('.') > 0 && MailboxExists(receiverID))
			{
				return Normalize(receiverID);
			}
			throw new StoreException("No route for the EDI interchange receiver " + receiverID + ".");
		}

		/// <summary>
		/// The interchange receiver ID of an X12 or EDIFACT envelope, or null.
		/// </summary>
		private static string EnvelopeReceiver(byte[] content)
		{
			string text = Encoding.ASCII.GetString(content, 0, Math.Min(content.Length, 4096)).TrimStart();
			if (text.StartsWith("ISA", StringComparison.Ordinal) && text.Length > 4)
			{
				string[] elements = text.Split(text[3]);
				return elements.Length > 8 ? elements[8].Trim() : null;
			}
			int unb = text.IndexOf("UNB");
			if (unb >= 0 && text.Length > unb + 4)
			{
				char elementSeparator = '+';
				char componentSeparator = ':';
				if (text.StartsWith("UNA", StringComparison.Ordinal) && text.Length > 5)
				{
					componentSeparator = text[3];
					elementSeparator = text[4];
				}
				string[] elements = text.Substring(unb).Split(elementSeparator);
				return elements.Length > 3 ? elements[3].Split(componentSeparator)[0].Trim() : null;
			}
			return null;
		}

		/// <summary>
		/// Refuses a class of more than 8 characters or with a blank inside.
		/// </summary>
		private static void CheckClass(string classCode)
		{
			if (classCode.Length > MAX_CLASS_LENGTH)
			{
				throw new StoreException("The class " + classCode + " is longer than " + MAX_CLASS_LENGTH + " characters.");
			}
			if (classCode.IndexOf(' ') >= 0 || classCode.IndexOf('\t') >= 0)
			{
				throw new StoreException("The class " + classCode + " holds a blank.");
			}
		}

		/// <summary>
		/// The last part of a path, without line ends.
		/// </summary>
		private static string CleanFileName(string fileName)
		{
			string name = (fileName ?? "").Replace('\r', ' ').Replace('\n', ' ').Trim();
			int slash = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
			return slash >= 0 ? name.Substring(slash + 1) : name;
		}

		/// <summary>
		/// A new message ID: the UTC time to the millisecond and a counter.
		/// </summary>
		private string NewMessageID()
		{
			lock (m_Lock)
			{
				m_Counter = (m_Counter + 1) % 1000;
				return DateTime.UtcNow.ToString("yyMMddHHmmssfff", CultureInfo.InvariantCulture) + m_Counter.ToString("000", CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The path of a message's file, or null for an ID that is no file name.
		/// </summary>
		private string MessagePath(string mailbox, string messageID, string extension)
		{
			if (string.IsNullOrEmpty(messageID) || messageID.IndexOfAny(new char[] { '/', '\\', '.', ' ' }) >= 0)
			{
				return null;
			}
			return Path.Combine(MailboxFolder(mailbox), messageID + extension);
		}

		/// <summary>
		/// The folder of a mailbox's messages.
		/// </summary>
		private string MailboxFolder(string mailbox)
		{
			string key = Normalize(mailbox);
			if (key.IndexOfAny(new char[] { '/', '\\' }) >= 0 || key.StartsWith(".", StringComparison.Ordinal))
			{
				throw new StoreException("Not a mailbox: " + mailbox);
			}
			return Path.Combine(m_StoreDirectory, key);
		}

		/// <summary>
		/// ACCOUNT.USERID in upper case, without blanks.
		/// </summary>
		private static string Normalize(string mailbox)
		{
			return Upper(mailbox).Trim();
		}

		private static string Upper(string text)
		{
			return (text ?? "").ToUpperInvariant();
		}

		/// <summary>
		/// The distribution lists of a mailbox, by name.
		/// </summary>
		private Dictionary<string, string[]> ReadLists(string owner)
		{
			Dictionary<string, string[]> lists = new Dictionary<string, string[]>();
			string path = ListsPath(owner);
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length > 0)
					{
						string[] members = new string[words.Length - 1];
						Array.Copy(words, 1, members, 0, members.Length);
						lists[words[0]] = members;
					}
				}
			}
			return lists;
		}

		private void WriteLists(string owner, Dictionary<string, string[]> lists)
		{
			Directory.CreateDirectory(Path.Combine(m_StoreDirectory, LISTS_FOLDER));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string[]> list in lists)
			{
				lines.Add(list.Key + " " + string.Join(" ", list.Value));
			}
			File.WriteAllLines(ListsPath(owner), lines.ToArray());
		}

		private string ListsPath(string owner)
		{
			return Path.Combine(Path.Combine(m_StoreDirectory, LISTS_FOLDER), Path.GetFileName(MailboxFolder(owner)) + LIST_EXTENSION);
		}

		/// <summary>
		/// Reads the data file: the mailboxes with their passwords, the EDI aliases.
		/// </summary>
		private DataFile ReadData()
		{
			DataFile data = new DataFile();
			foreach (string rawLine in File.ReadAllLines(m_DataFile))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
				{
					continue;
				}
				string[] words = line.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 2)
				{
					continue;
				}
				string value = words.Length > 2 ? words[2].Trim() : "";
				if (string.Compare(words[0], "mailbox", StringComparison.OrdinalIgnoreCase) == 0 && words[1].IndexOf('.') > 0)
				{
					data.Mailboxes[Normalize(words[1])] = value;
				}
				else if (string.Compare(words[0], "alias", StringComparison.OrdinalIgnoreCase) == 0)
				{
					data.Aliases[Upper(words[1])] = Normalize(value);
				}
			}
			return data;
		}

		#endregion Private Methods

		#region Nested Types

		/// <summary>
		/// What the data file holds.
		/// </summary>
		private class DataFile
		{
			public readonly Dictionary<string, string> Mailboxes = new Dictionary<string, string>();
			public readonly Dictionary<string, string> Aliases = new Dictionary<string, string>();
		}

		#endregion Nested Types
	}
}
