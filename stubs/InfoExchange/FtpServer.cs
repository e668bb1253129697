// STAND-IN: the FTP interface of Information Exchange, as IEFTPFileTransfer speaks it (see the
// head of 003_MelratroDordanorTm/src/IEFTPFileTransfer.cs) and stubs/iebase. Plain text (the IE-FTP
// site has no SSL), passive data connections only.
//     USER ACCOUNT.USERID, PASS                 login against the data file
//     SITE ...                                  MailboxSession.SiteCommand
//     TYPE A|I                                  the type a STOR records (Binary); bytes are kept
//                                               and returned as they travel, in either type
//     PASV                                      the next data connection
//     LIST                                      "MSGID SENDACCT SENDUSER CLASS EDI SIZE
//                                               YYYYMMDDHHMMSS FILENAME" (CLASS "*" for none,
//                                               time UTC)
//     RETR MSGID, DELE MSGID                    get a message; DELE marks it received
//     STOR ACCOUNT.USERID.CLASS.FILENAME        send; "(list).NAME.CLASS.FILENAME" to a list;
//                                               in "edi" or "edi(ALIAS)" (CWD) STOR FILENAME
//                                               sends EDI. Ends "226 ... MSGID=<id>"
//     CWD edi | edi(ALIAS) | /, QUIT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace InfoExchange
{
	/// <summary>
	/// Accepts FTP control connections and serves each on a task of its own.
	/// </summary>
	public class FtpServer
	{
		#region Private Data Members

		private readonly Store m_Store;
		private TcpListener m_Listener;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the server over the store.
		/// </summary>
		public FtpServer(Store store)
		{
			m_Store = store;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Listens on the address and port, and serves every connection.
		/// </summary>
		public void Start(IPAddress address, int port)
		{
			m_Listener = new TcpListener(address, port);
			m_Listener.Start();
			Task.Run(AcceptLoop);
		}

		#endregion Public Methods

		#region Private Methods

		private async Task AcceptLoop()
		{
			while (true)
			{
				TcpClient client = await m_Listener.AcceptTcpClientAsync();
				FtpConnection connection = new FtpConnection(m_Store, client);
				_ = Task.Run(connection.Run);
			}
		}

		#endregion Private Methods
	}

	/// <summary>
	/// One FTP control connection: its commands and its passive data connections.
	/// </summary>
	internal class FtpConnection
	{
		#region Private Data Members

		private readonly Store m_Store;
		private readonly TcpClient m_Client;
		private Stream m_Control;
		private string m_User = null;
		private MailboxSession m_Session = null;
		private bool m_Binary = false;
		/// <summary>null at the root; the alias ("" for none) in the EDI directory.</summary>
		private string m_EdiAlias = null;
		private TcpListener m_Passive = null;

		#endregion Private Data Members

		#region Constructor(s)

		public FtpConnection(Store store, TcpClient client)
		{
			m_Store = store;
			m_Client = client;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Serves the connection until QUIT or its end.
		/// </summary>
		public void Run()
		{
			try
			{
				m_Control = m_Client.GetStream();
				Reply(220, "Information Exchange stand-in FTP interface ready.");
				string line;
				while ((line = ReadLine()) != null)
				{
					if (!Handle(line))
					{
						break;
					}
				}
			}
			catch (Exception ex)
			{
				if (!(ex is IOException) && !(ex is ObjectDisposedException))
				{
					Log("connection ended: " + ex.Message);
				}
			}
			finally
			{
				ClosePassive();
				m_Client.Close();
			}
		}

		#endregion Public Methods

		#region Private Methods: commands

		/// <summary>
		/// Runs one command line.
		/// </summary>
		/// <returns>False after QUIT.</returns>
		private bool Handle(string line)
		{
			int space = line.IndexOf(' ');
			string verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
			string argument = space < 0 ? "" : line.Substring(space + 1);
			Log(verb == "PASS" ? "PASS ****" : line);

			switch (verb)
			{
				case "USER":
					m_User = argument.Trim();
					m_Session = null;
					Reply(331, "Password required for " + m_User + ".");
					return true;
				case "PASS":
					string mailbox = m_User == null ? null : m_Store.Login(m_User, argument);
					if (mailbox == null)
					{
						Reply(530, "Login incorrect.");
					}
					else
					{
						m_Session = new MailboxSession(m_Store, mailbox);
						Reply(230, "User " + mailbox + " logged in.");
					}
					return true;
				case "QUIT":
					Reply(221, "Goodbye.");
					return false;
			}

			if (m_Session == null)
			{
				Reply(530, "Not logged in.");
				return true;
			}
			try
			{
				HandleLoggedIn(verb, argument);
			}
			catch (StoreException ex)
			{
				Reply(550, ex.Message);
			}
			return true;
		}

		/// <summary>
		/// Runs a command of a logged-in session.
		/// </summary>
		private void HandleLoggedIn(string verb, string argument)
		{
			switch (verb)
			{
				case "SITE":
					try
					{
						Reply(200, m_Session.SiteCommand(argument));
					}
					catch (StoreException ex)
					{
						Reply(501, ex.Message);
					}
					break;
				case "TYPE":
					m_Binary = argument.Trim().ToUpperInvariant() != "A";
					Reply(200, "Type set to " + (m_Binary ? "I." : "A."));
					break;
				case "CWD":
					ChangeDirectory(argument.Trim());
					break;
				case "PASV":
					OpenPassive();
					break;
				case "LIST":
					SendList();
					break;
				case "RETR":
					Retrieve(argument.Trim());
					break;
				case "DELE":
					m_Store.MarkReceived(m_Session.Mailbox, argument.Trim());
					Reply(250, "Message " + argument.Trim() + " received.");
					break;
				case "STOR":
					StoreFile(argument);
					break;
				default:
					Reply(502, "Command " + verb + " not implemented.");
					break;
			}
		}

		/// <summary>
		/// The mailbox root "/" or the EDI directory.
		/// </summary>
		private string CurrentDirectory()
		{
			if (m_EdiAlias == null)
			{
				return "/";
			}
			return m_EdiAlias.Length == 0 ? "/edi" : "/edi(" + m_EdiAlias + ")";
		}

		/// <summary>
		/// CWD: "/" to the root, "edi" or "edi(ALIAS)" to send EDI.
		/// </summary>
		private void ChangeDirectory(string directory)
		{
			string target = directory.TrimStart('/');
			if (target.Length == 0)
			{
				m_EdiAlias = null;
			}
			else if (string.Compare(target, "edi", StringComparison.OrdinalIgnoreCase) == 0)
			{
				m_EdiAlias = "";
			}
			else if (target.StartsWith("edi(", StringComparison.OrdinalIgnoreCase) && target.EndsWith(")", StringComparison.Ordinal) && target.Length > 5)
			{
				m_EdiAlias = target.Substring(4, target.Length - 5).Trim();
			}
			else
			{
				Reply(550, "No directory " + directory + ": use /, edi or edi(ALIAS).");
				return;
			}
			Reply(250, "Directory is now " + CurrentDirectory() + ".");
		}

		/// <summary>
		/// LIST in the "filename" style.
		/// </summary>
		private void SendList()
		{
			StringBuilder listing = new StringBuilder();
			foreach (MessageRecord record in m_Store.List(m_Session.Mailbox))
			{
				listing.Append(record.MessageID).Append(' ')
					.Append(Word(record.SendAccount)).Append(' ')
					.Append(Word(record.SendUserID)).Append(' ')
					.Append(Word(record.ClassCode)).Append(' ')
					.Append(record.Edi ? 'Y' : 'N').Append(' ')
					.Append(record.FileSize.ToString(CultureInfo.InvariantCulture)).Append(' ')
					.Append(record.DateSent.ToString(Store.DATE_FORMAT, CultureInfo.InvariantCulture)).Append(' ')
					.Append(record.FileName).Append("\r\n");
			}
			byte[] data = Encoding.UTF8.GetBytes(listing.ToString());
			Transfer("Listing of " + m_Session.Mailbox, delegate(Stream stream) { stream.Write(data, 0, data.Length); }, false);
		}

		/// <summary>
		/// RETR: the message's bytes as they were sent.
		/// </summary>
		private void Retrieve(string messageID)
		{
			byte[] data = m_Store.Read(m_Session.Mailbox, messageID);
			Transfer("Sending " + messageID + " (" + data.Length + " bytes)", delegate(Stream stream) { stream.Write(data, 0, data.Length); }, false);
		}

		/// <summary>
		/// STOR: a send to ACCOUNT.USERID.CLASS.FILENAME, or EDI in the EDI directory.
		/// </summary>
		private void StoreFile(string argument)
		{
			MessageRecord record = new MessageRecord();
			record.Binary = m_Binary;
			bool aliasOnly = false;
			if (m_EdiAlias != null)
			{
				record.Edi = true;
				record.EdiAlias = m_EdiAlias;
				record.ClassCode = m_Session.EdiClass;
				record.FileName = argument;
				aliasOnly = m_Session.EdiAliasOnly;
			}
			else
			{
				string[] parts = argument.Split(new char[] { '.' }, 4);
				if (parts.Length < 4 || parts[0].Trim().Length == 0 || parts[1].Trim().Length == 0)
				{
					Reply(553, "STOR takes ACCOUNT.USERID.CLASS.FILENAME (CLASS may be empty).");
					return;
				}
				record.ReceiveAccount = parts[0].Trim();
				record.ReceiveUserID = parts[1].Trim();
				record.ClassCode = parts[2];
				record.FileName = parts[3];
			}

			MemoryStream content = new MemoryStream();
			if (!Transfer("Ready to receive " + argument, delegate(Stream stream) { stream.CopyTo(content); }, true))
			{
				return;
			}
			List<string> ids;
			try
			{
				ids = m_Session.Send(record, content.ToArray(), aliasOnly);
			}
			catch (StoreException ex)
			{
				Reply(553, ex.Message);
				return;
			}
			string copies = ids.Count > 1 ? " (" + ids.Count + " copies: " + string.Join(" ", ids) + ")" : "";
			Reply(226, "Transfer complete, MSGID=" + ids[0] + copies);
		}

		#endregion Private Methods: commands

		#region Private Methods: data connections

		/// <summary>
		/// PASV: listens for the next data connection.
		/// </summary>
		private void OpenPassive()
		{
			ClosePassive();
			IPAddress address = ((IPEndPoint)m_Client.Client.LocalEndPoint).Address;
			m_Passive = new TcpListener(address, 0);
			m_Passive.Start();
			int port = ((IPEndPoint)m_Passive.LocalEndpoint).Port;
			byte[] bytes = address.GetAddressBytes();
			Reply(227, string.Format(CultureInfo.InvariantCulture, "Entering Passive Mode ({0},{1},{2},{3},{4},{5}).", bytes[0], bytes[1], bytes[2], bytes[3], port / 256, port % 256));
		}

		/// <summary>
		/// Runs a data transfer on the passive connection: 150, the work, then 226, or for an
		/// upload the caller's own reply.
		/// </summary>
		/// <returns>True when the data went through.</returns>
		private bool Transfer(string what, Action<Stream> work, bool upload)
		{
			if (m_Passive == null)
			{
				Reply(425, "Use PASV first.");
				return false;
			}
			TcpListener passive = m_Passive;
			m_Passive = null;
			Reply(150, what + ".");
			try
			{
				using (TcpClient data = passive.AcceptTcpClient())
				{
					work(data.GetStream());
				}
			}
			catch (IOException ex)
			{
				Reply(426, "Data connection failed: " + ex.Message);
				return false;
			}
			finally
			{
				passive.Stop();
			}
			if (!upload)
			{
				Reply(226, "Transfer complete.");
			}
			return true;
		}

		private void ClosePassive()
		{
			if (m_Passive != null)
			{
				m_Passive.Stop();
				m_Passive = null;
			}
		}

		#endregion Private Methods: data connections

		#region Private Methods: control connection

		/// <summary>
		/// Reads a command line, without its line end; null at the connection's end.
		/// </summary>
		private string ReadLine()
		{
			MemoryStream line = new MemoryStream();
			while (true)
			{
				int b = m_Control.ReadByte();
				if (b < 0)
				{
					return null;
				}
				if (b == '\n')
				{
					return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
				}
				line.WriteByte((byte)b);
			}
		}

		private void Reply(int code, string text)
		{
			WriteLine(code.ToString(CultureInfo.InvariantCulture) + " " + text.Replace("\r", " ").Replace("\n", " "));
		}

		private void WriteLine(string line)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
			m_Control.Write(bytes, 0, bytes.Length);
			m_Control.Flush();
		}

		/// <summary>
		/// A listing field: "*" when empty.
		/// </summary>
		private static string Word(string text)
		{
			return string.IsNullOrEmpty(text) ? "*" : text;
		}

		private void Log(string text)
		{
			Console.WriteLine("FTP " + (m_Session != null ? m_Session.Mailbox : m_User ?? "-") + ": " + text);
		}

		#endregion Private Methods: control connection
	}
}
