// STAND-IN: the FTP interface of Information Exchange, as IEFTPFileTransfer speaks it (see the
// head of 003_MelratroDordanorTm/src/IEFTPFileTransfer.cs). Passive data connections only;
// explicit TLS (AUTH TLS, PBSZ 0, PROT P) when a certificate is given.
//     USER ACCOUNT.USERID, PASS                 login against the data file
//     SITE ...                                  MailboxSession.SiteCommand
//     TYPE A|I                                  the type a STOR records (Binary); bytes are kept
//                                               and returned as they travel, in either type
//     LIST / NLST                               "MSGID SENDACCT SENDUSER CLASS EDI SIZE
//                                               YYYYMMDDHHMMSS FILENAME" (CLASS "*" for none,
//                                               time UTC) / the message IDs
//     RETR MSGID, DELE MSGID                    get a message; DELE marks it received
//     STOR ACCOUNT.USERID.CLASS.FILENAME        send; "(list).NAME.CLASS.FILENAME" to a list;
//                                               in "edi" or "edi(ALIAS)" (CWD) STOR FILENAME
//                                               sends EDI. Ends "226 ... MSGID=<id>"
//     CWD edi | edi(ALIAS) | /, PWD, CDUP, NOOP, SYST, FEAT, OPTS, TYPE, MODE, STRU, SIZE, QUIT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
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
		private readonly X509Certificate2 m_Certificate;
		private TcpListener m_Listener;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the server over the store.
		/// </summary>
		/// <param name="store">The mailbox store.</param>
		/// <param name="certificate">The certificate for AUTH TLS; null to refuse it.</param>
		public FtpServer(Store store, X509Certificate2 certificate)
		{
			m_Store = store;
			m_Certificate = certificate;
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

		/// <summary>
		/// Stops listening.
		/// </summary>
		public void Stop()
		{
			m_Listener.Stop();
		}

		#endregion Public Methods

		#region Private Methods

		private async Task AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = await m_Listener.AcceptTcpClientAsync();
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (SocketException)
				{
					return;
				}
				FtpConnection connection = new FtpConnection(m_Store, m_Certificate, client);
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
		#region Constants

		private const int CONTROL_TIMEOUT = 600000;
		private const int DATA_TIMEOUT = 60000;
		private const int MAX_LINE = 65536;

		#endregion Constants

		#region Private Data Members

		private readonly Store m_Store;
		private readonly X509Certificate2 m_Certificate;
		private readonly TcpClient m_Client;
		private Stream m_Control;
		private string m_User = null;
		private MailboxSession m_Session = null;
		private bool m_Binary = false;
		private bool m_ProtectData = false;
		/// <summary>null at the root; the alias ("" for none) in the EDI directory.</summary>
		private string m_EdiAlias = null;
		private TcpListener m_Passive = null;

		#endregion Private Data Members

		#region Constructor(s)

		public FtpConnection(Store store, X509Certificate2 certificate, TcpClient client)
		{
			m_Store = store;
			m_Certificate = certificate;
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
				m_Control.ReadTimeout = CONTROL_TIMEOUT;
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
				case "AUTH":
					StartTls(argument);
					return true;
				case "PBSZ":
					Reply(200, "PBSZ=0");
					return true;
				case "PROT":
					m_ProtectData = argument.Trim().ToUpperInvariant() == "P";
					Reply(200, "Protection level " + (m_ProtectData ? "private." : "clear."));
					return true;
				case "QUIT":
					Reply(221, "Goodbye.");
					return false;
				case "NOOP":
				case "OPTS":
				case "MODE":
				case "STRU":
					Reply(200, verb + " ok.");
					return true;
				case "SYST":
					Reply(215, "UNIX Type: L8");
					return true;
				case "FEAT":
					WriteLine("211-Features:");
					WriteLine(" PASV");
					WriteLine(" SIZE");
					WriteLine(" UTF8");
					if (m_Certificate != null)
					{
						WriteLine(" AUTH TLS");
						WriteLine(" PBSZ");
						WriteLine(" PROT");
					}
					Reply(211, "End");
					return true;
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
					string type = argument.Trim().ToUpperInvariant();
					if (type.StartsWith("A", StringComparison.Ordinal) || type.StartsWith("I", StringComparison.Ordinal) || type.StartsWith("L", StringComparison.Ordinal))
					{
						m_Binary = !type.StartsWith("A", StringComparison.Ordinal);
						Reply(200, "Type set to " + (m_Binary ? "I." : "A."));
					}
					else
					{
						Reply(504, "Type " + argument + " not supported.");
					}
					break;
				case "PWD":
				case "XPWD":
					Reply(257, "\"" + CurrentDirectory() + "\" is the current directory.");
					break;
				case "CWD":
					ChangeDirectory(argument.Trim());
					break;
				case "CDUP":
					ChangeDirectory("/");
					break;
				case "PASV":
					OpenPassive();
					break;
				case "EPSV":
					ClosePassive();
					m_Passive = new TcpListener(LocalAddress(), 0);
					m_Passive.Start();
					Reply(229, "Entering Extended Passive Mode (|||" + ((IPEndPoint)m_Passive.LocalEndpoint).Port + "|)");
					break;
				case "LIST":
				case "NLST":
					SendList(verb == "NLST");
					break;
				case "SIZE":
					Reply(213, m_Store.Find(m_Session.Mailbox, argument.Trim()).FileSize.ToString(CultureInfo.InvariantCulture));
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
		/// Secures the control connection (AUTH TLS).
		/// </summary>
		private void StartTls(string argument)
		{
			string mechanism = argument.Trim().ToUpperInvariant();
			if (m_Certificate == null || (mechanism != "TLS" && mechanism != "SSL" && mechanism != "TLS-C"))
			{
				Reply(504, "AUTH " + argument + " not supported.");
				return;
			}
			Reply(234, "AUTH TLS ok, start the handshake.");
			SslStream secure = new SslStream(m_Control, false);
			secure.AuthenticateAsServer(m_Certificate, false, SslProtocols.None, false);
			secure.ReadTimeout = CONTROL_TIMEOUT;
			m_Control = secure;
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
		/// CWD: "/" (or "..") to the root, "edi" or "edi(ALIAS)" to send EDI.
		/// </summary>
		private void ChangeDirectory(string directory)
		{
			string target = directory.TrimStart('/');
			if (target.Length == 0 || target == "..")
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
		/// LIST in the "filename" style, or NLST.
		/// </summary>
		private void SendList(bool namesOnly)
		{
			StringBuilder listing = new StringBuilder();
			foreach (MessageRecord record in m_Store.List(m_Session.Mailbox))
			{
				if (namesOnly)
				{
					listing.Append(record.MessageID).Append("\r\n");
					continue;
				}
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
			IPAddress address = LocalAddress();
			if (address.AddressFamily != AddressFamily.InterNetwork)
			{
				Reply(522, "PASV needs IPv4; use EPSV.");
				return;
			}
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
				Task<TcpClient> accepting = passive.AcceptTcpClientAsync();
				if (!accepting.Wait(DATA_TIMEOUT))
				{
					Reply(425, "No data connection.");
					return false;
				}
				using (TcpClient data = accepting.Result)
				{
					Stream stream = data.GetStream();
					stream.ReadTimeout = DATA_TIMEOUT;
					stream.WriteTimeout = DATA_TIMEOUT;
					SslStream secure = null;
					if (m_ProtectData && m_Certificate != null)
					{
						secure = new SslStream(stream, false);
						secure.AuthenticateAsServer(m_Certificate, false, SslProtocols.None, false);
						stream = secure;
					}
					work(stream);
					stream.Flush();
					if (secure != null)
					{
						EndTls(secure);
					}
				}
			}
			catch (Exception ex) when (!(ex is StoreException))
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

		/// <summary>
		/// Ends TLS on a data connection: the close notification both ways.
		/// </summary>
		private static void EndTls(SslStream secure)
		{
			try
			{
				secure.ShutdownAsync().Wait(DATA_TIMEOUT);
				byte[] rest = new byte[4096];
				secure.ReadTimeout = 5000;
				while (secure.Read(rest, 0, rest.Length) > 0)
				{
				}
			}
			catch (Exception)
			{
				// The client closed first.
			}
		}

		private void ClosePassive()
		{
			if (m_Passive != null)
			{
				m_Passive.Stop();
				m_Passive = null;
			}
		}

		private IPAddress LocalAddress()
		{
			return ((IPEndPoint)m_Client.Client.LocalEndPoint).Address;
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
					return line.Length > 0 ? Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r') : null;
				}
				if (b == '\n')
				{
					return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
				}
				if (line.Length < MAX_LINE)
				{
					line.WriteByte((byte)b);
				}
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
