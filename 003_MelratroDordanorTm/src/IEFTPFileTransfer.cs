using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The transfer of an Information Exchange mailbox through Information Exchange's FTP
	/// interface at the site's ServerAddress (host[:port], port 21 by default), over explicit TLS
	/// (AUTH TLS, PBSZ 0, PROT P) when the site has SSL set, else in plain text.
	/// <para>
	/// The dialogue, one control connection per mailbox session, data connections passive:
	/// <list type="bullet">
	/// <item>login: USER ACCOUNT.USERID, PASS password, then "site liststyle filename", then
	/// "site msgrcpts d" when SendIEAcknowledgmentCommand is set, then one
	/// "site passthru s SDILSTD '...'" per distribution list given to ApplyDistributionLists;</item>
	/// <item>list: TYPE A, PASV, LIST; each line of the listing is
	/// "MSGID SENDACCT SENDUSER CLASS EDI SIZE YYYYMMDDHHMMSS FILENAME" (CLASS "*" when the file
	/// has none, EDI "Y" or "N", the time in UTC, FILENAME the rest of the line);</item>
	/// <item>receive: TYPE I or A (the receive class's choice), PASV, RETR MSGID, then DELE MSGID
	/// to tell Information Exchange that the file was received;</item>
	/// <item>send: TYPE I or A, PASV, STOR ACCOUNT.USERID.CLASS.FILENAME (the receiver, the class,
	/// cut to 8 characters, may be empty); an EDI file goes instead into the "edi" or
	/// "edi(ALIAS)" directory (CWD) after "site ediclass ...", "site edialiasonly on|off" and,
	/// for text, "site edicrlf on", as STOR FILENAME, and CWD / follows; the message ID is read
	/// from "MSGID=id" in the reply that ends the STOR;</item>
	/// <item>logout: QUIT.</item>
	/// </list>
	/// Information Exchange keeps no acknowledgment box: receipts arrive as messages.
	/// </para>
	/// </summary>
	public class IEFTPFileTransfer : IEFileTransfer
	{
		#region Constants

		private const int DEFAULT_FTP_PORT = 21;
		private const int CONNECT_TIMEOUT = 60000;
		private const int IO_TIMEOUT = 300000;
		private const int LOGOUT_TIMEOUT = 10000;
		private const int BUFFER_SIZE = 65536;
		private const string ROOT_DIRECTORY = "/";
		private const string NO_CLASS = "*";

		private const SslProtocols TLS_PROTOCOLS = SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls;

		#endregion Constants

		#region Private Data Members

		private static readonly Regex m_ListLine = new Regex(@"^(\S+)\s+(\S+)\s+(\S+)\s+(\S+)\s+([YNyn])\s+(\d+)\s+(\d{14})\s(.+)$");
		private static readonly Regex m_PassiveReply = new Regex(@"(\d+),\s*(\d+),\s*(\d+),\s*(\d+),\s*(\d+),\s*(\d+)");
		private static readonly Regex m_MessageIDReply = new Regex(@"MSGID=(\S+)");

		private readonly object m_ConnectionLock = new object();
		private string m_Host = "";
		private int m_Port = DEFAULT_FTP_PORT;
		private IPAddress m_ServerAddress = null;
		private TcpClient m_ControlClient = null;
		private Stream m_ControlStream = null;
		private TcpClient m_DataClient = null;
		private bool m_InEdiDirectory = false;
		private bool m_EdiCrlfSent = false;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the transfer for a mailbox of the Information Exchange site.
		/// </summary>
		/// <param name="site">The mailbox's site; its ServerAddress is the FTP server.</param>
		public IEFTPFileTransfer(TMSite site) : base(site)
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Closes the connections, then releases the abort signal.
		/// </summary>
		public override void Dispose()
		{
			CloseConnection();
			base.Dispose();
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Connects, secures the connection when the site asks for SSL, logs in as
		/// ACCOUNT.USERID and sends the session's site commands.
		/// </summary>
		protected override void StartMailboxSession(Mailbox mailbox, StreamWriter sessionLog)
		{
			m_Mailbox = mailbox;
			m_SessionLog = sessionLog;
			RunOnConnection(delegate(CancellationToken token)
			{
				try
				{
					Connect(token);
					Login();
					Expect(TMFileTransferInfoExchHelper.SHORT_NAME_SITE_COMMAND);
					SendSessionCommands();
				}
				catch
				{
					CloseConnection();
					throw;
				}
				return true;
			});
		}

		/// <summary>
		/// Sends QUIT and closes the connection. A logout that fails, or finds the connection
		/// already gone (after an abort), only closes what is left: it never throws, since the
		/// session also calls it from its clean-up.
		/// </summary>
		protected override void Logout()
		{
			using (AbortToken.Register(CloseConnection))
			{
				try
				{
					Stream control = m_ControlStream;
					if (control != null)
					{
						control.ReadTimeout = LOGOUT_TIMEOUT;
						string replyText;
						SendCommand("QUIT", out replyText);
					}
				}
				catch (Exception ex)
				{
					WriteLog("Information Exchange logout incomplete: " + ex.Message);
				}
				finally
				{
					CloseConnection();
				}
			}
		}

		/// <summary>
		/// Lists the mailbox (LIST in the "filename" list style).
		/// </summary>
		protected override TransferFile[] ListInBox()
		{
			return RunOnConnection(delegate(CancellationToken token)
			{
				LeaveEdiDirectory();
				Expect("TYPE A");
				MemoryStream listing = new MemoryStream();
				TransferData("LIST", listing, null, false, token);

				ArrayList files = new ArrayList();
				string[] lines = Encoding.UTF8.GetString(listing.ToArray()).Split('\n');
				foreach (string rawLine in lines)
				{
					string line = rawLine.TrimEnd('\r');
					if (line.Trim().Length > 0)
					{
						TransferFile file = ParseListLine(line);
						if (file != null)
						{
							files.Add(file);
						}
						else
						{
							WriteLog("Information Exchange listing line not understood, skipped: " + line);
						}
					}
				}
				return (TransferFile[])files.ToArray(typeof(TransferFile));
			});
		}

		/// <summary>
		/// Retrieves the file (RETR) and saves it as a new .tmp file of the folder, then deletes it from the
		/// mailbox (DELE), which tells Information Exchange that it was received.
		/// </summary>
		/// <returns>The full path of the received file.</returns>
		protected override string ReceiveFile(TransferFile file, string destinationDirectory)
		{
			return RunOnConnection(delegate(CancellationToken token)
			{
				LeaveEdiDirectory();
				Expect(file.Binary ? "TYPE I" : "TYPE A");
				MemoryStream received = new MemoryStream();
				TransferData("RETR " + file.FileID, received, null, false, token);
				received.Position = 0;
				string localPath = new ReceiveFileHandler().SaveRecvStreamToTempFile(received, destinationDirectory).GetAwaiter().GetResult();
				Expect("DELE " + file.FileID);
				return localPath;
			});
		}

		/// <summary>
		/// Sends the file of the folder (CompressedFileName when Compressed, else
		/// OriginalFileName) to the receiving mailbox, or as EDI through the EDI directory.
		/// </summary>
		/// <returns>The message ID that Information Exchange gave the file.</returns>
		protected override string SendFile(TransferFile file, string sendingDirectory)
		{
			return RunOnConnection(delegate(CancellationToken token)
			{
				string localPath = GetSendFilePath(file, sendingDirectory);
				bool compressedCopy = file.Compressed && file.CompressedFileName != null && file.CompressedFileName.Length > 0;
				string localName = Path.GetFileName(localPath);
				string remoteName = (file.OriginalFileName != null && file.OriginalFileName.Length > 0) ? file.OriginalFileName : localName;
				// A compressed copy is binary whatever the send class says.
				bool binary = file.Binary || compressedCopy;

				LeaveEdiDirectory();
				string target;
				if (file.EDI)
				{
					Expect("CWD " + TMFileTransferInfoExchHelper.GetEdiChangeDirCommand(file));
					m_InEdiDirectory = true;
					Expect(TMFileTransferInfoExchHelper.GetEdiClassCommand(file));
					Expect(TMFileTransferInfoExchHelper.GetEdiSiteAliasCommand(file));
					if (!binary && !m_EdiCrlfSent)
					{
						Expect(TMFileTransferInfoExchHelper.SITE_EDICRLF);
						m_EdiCrlfSent = true;
					}
					target = remoteName;
				}
				else
				{
					string classCode = TMFileTransferInfoExchHelper.GetInfoExchActiveClassCode(file.ClassCode ?? "", file.OverClassCode, "send", m_SessionLog);
					target = file.ReceiveAccount + "." + file.ReceiveUserID + "." + classCode + "." + remoteName;
				}

				Expect(binary ? "TYPE I" : "TYPE A");
				string replyText;
				using (FileStream localFile = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					replyText = TransferData("STOR " + target, null, localFile, !binary, token);
				}
				LeaveEdiDirectory();

				Match messageID = m_MessageIDReply.Match(replyText);
				if (messageID.Success)
				{
					return messageID.Groups[1].Value;
				}
				return (file.FileID != null && file.FileID.Length > 0) ? file.FileID : remoteName;
			});
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Runs an operation on the control connection: an abort closes the connections, and the
		/// failure that follows surfaces as OperationCanceledException.
		/// </summary>
		private T RunOnConnection<T>(Func<CancellationToken, T> operation)
		{
			CancellationToken token = AbortToken;
			using (token.Register(CloseConnection))
			{
				try
				{
					token.ThrowIfCancellationRequested();
					return operation(token);
				}
				catch (Exception ex) when (token.IsCancellationRequested && !(ex is OperationCanceledException))
				{
					throw new OperationCanceledException("The Information Exchange transfer was aborted.", ex, token);
				}
			}
		}

		/// <summary>
		/// Opens the control connection and reads the greeting; with SSL, secures it (AUTH TLS)
		/// and asks for protected data connections.
		/// </summary>
		private void Connect(CancellationToken token)
		{
			ParseServerAddress(Site.ServerAddress);
			TcpClient client = OpenConnection(Dns.GetHostAddresses(m_Host), m_Port, token);
			lock (m_ConnectionLock)
			{
				m_ControlClient = client;
				m_ServerAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
				m_ControlStream = client.GetStream();
				m_ControlStream.ReadTimeout = IO_TIMEOUT;
				m_ControlStream.WriteTimeout = IO_TIMEOUT;
				m_InEdiDirectory = false;
				m_EdiCrlfSent = false;
			}
			if (token.IsCancellationRequested)
			{
				CloseConnection();
				token.ThrowIfCancellationRequested();
			}

			string replyText;
			int code = ReadReply(out replyText);
			if (code / 100 != 2)
			{
				throw new TransferManagerException("The Information Exchange FTP server at " + Site.ServerAddress + " refused the connection: " + replyText);
			}

			if (Site.SSL)
			{
				Expect("AUTH TLS");
				SslStream secureStream = new SslStream(m_ControlStream, false);
				secureStream.AuthenticateAsClient(m_Host, null, TLS_PROTOCOLS, false);
				secureStream.ReadTimeout = IO_TIMEOUT;
				secureStream.WriteTimeout = IO_TIMEOUT;
				lock (m_ConnectionLock)
				{
					m_ControlStream = secureStream;
				}
				Expect("PBSZ 0");
				Expect("PROT P");
			}
		}

		/// <summary>
		/// Logs in as ACCOUNT.USERID with the mailbox's password.
		/// </summary>
		private void Login()
		{
			string replyText;
			int code = SendCommand("USER " + m_Mailbox.Account + "." + m_Mailbox.UserID, out replyText);
			if (code == 331 || code == 332)
			{
				code = SendCommand("PASS " + (m_Mailbox.Password ?? ""), out replyText);
			}
			if (code / 100 != 2)
			{
				throw new TransferManagerException("Information Exchange refused the login of " + m_Mailbox.Account + "." + m_Mailbox.UserID + ": " + replyText);
			}
		}

		/// <summary>
		/// Sends a command whose refusal is only logged.
		/// </summary>
		protected override void SendOptionalCommand(string command, string what)
		{
			string replyText;
			int code = SendCommand(command, out replyText);
			if (code / 100 != 2)
			{
				WriteLog("Warning: " + what + " was refused by Information Exchange: " + replyText);
			}
		}

		/// <summary>
		/// Returns to the mailbox's root after an EDI send.
		/// </summary>
		private void LeaveEdiDirectory()
		{
			if (m_InEdiDirectory)
			{
				Expect("CWD " + ROOT_DIRECTORY);
				m_InEdiDirectory = false;
			}
		}

		/// <summary>
		/// Runs a data command over a passive data connection: the server's data goes to
		/// destination (LIST, RETR), or source goes to the server (STOR), in text mode with each
		/// line ended by CRLF.
		/// </summary>
		/// <returns>The reply that ends the transfer.</returns>
		private string TransferData(string command, Stream destination, Stream source, bool text, CancellationToken token)
		{
			string replyText;
			int code = SendCommand("PASV", out replyText);
			if (code != 227)
			{
				throw new TransferManagerException("Information Exchange refused the passive data connection: " + replyText);
			}
			Match address = m_PassiveReply.Match(replyText);
			if (!address.Success)
			{
				throw new TransferManagerException("Information Exchange gave no data port: " + replyText);
			}
			int port = int.Parse(address.Groups[5].Value, CultureInfo.InvariantCulture) * 256 + int.Parse(address.Groups[6].Value, CultureInfo.InvariantCulture);

			// The data connection goes to the control connection's server, whatever address the
			// reply names, so a server behind an address translation still works.
			TcpClient dataClient = OpenConnection(new IPAddress[] { m_ServerAddress }, port, token);
			lock (m_ConnectionLock)
			{
				m_DataClient = dataClient;
			}
			try
			{
				if (token.IsCancellationRequested)
				{
					throw new OperationCanceledException(token);
				}
				code = SendCommand(command, out replyText);
				if (code / 100 != 1)
				{
					throw new TransferManagerException("Information Exchange refused \"" + command + "\": " + replyText);
				}

				Stream dataStream = dataClient.GetStream();
				dataStream.ReadTimeout = IO_TIMEOUT;
				dataStream.WriteTimeout = IO_TIMEOUT;
				SslStream secureStream = null;
				if (Site.SSL)
				{
					secureStream = new SslStream(dataStream, false);
					secureStream.AuthenticateAsClient(m_Host, null, TLS_PROTOCOLS, false);
					dataStream = secureStream;
				}
				if (source != null)
				{
					if (text)
					{
						CopyAsText(source, dataStream);
					}
					else
					{
						CopyStream(source, dataStream);
					}
					dataStream.Flush();
				}
				else
				{
					CopyStream(dataStream, destination);
				}
				if (secureStream != null)
				{
					// TLS ends with its close notification, in both directions.
					secureStream.ShutdownAsync().Wait(IO_TIMEOUT);
				}
			}
			finally
			{
				lock (m_ConnectionLock)
				{
					m_DataClient = null;
				}
				dataClient.Close();
			}

			code = ReadReply(out replyText);
			if (code / 100 != 2)
			{
				throw new TransferManagerException("Information Exchange did not complete \"" + command + "\": " + replyText);
			}
			return replyText;
		}

		/// <summary>
		/// Connects to the first address that answers.
		/// </summary>
		private static TcpClient OpenConnection(IPAddress[] addresses, int port, CancellationToken token)
		{
			Exception lastError = null;
			foreach (IPAddress address in addresses)
			{
				TcpClient client = new TcpClient(address.AddressFamily);
				try
				{
					Task connecting = client.ConnectAsync(address, port);
					if (!connecting.Wait(CONNECT_TIMEOUT, token))
					{
						throw new TimeoutException("No answer from " + address + ":" + port + ".");
					}
					return client;
				}
				catch (OperationCanceledException)
				{
					client.Close();
					throw;
				}
				catch (Exception ex)
				{
					client.Close();
					lastError = (ex is AggregateException) ? ex.InnerException : ex;
				}
			}
			throw new TransferManagerException("Unable to connect to the Information Exchange FTP server on port " + port + ".", lastError);
		}

		/// <summary>
		/// Sends a command that must be accepted (a 2xx reply).
		/// </summary>
		private void Expect(string command)
		{
			string replyText;
			int code = SendCommand(command, out replyText);
			if (code / 100 != 2)
			{
				throw new TransferManagerException("Information Exchange refused \"" + command + "\": " + replyText);
			}
		}

		/// <summary>
		/// Sends one command line and reads its reply.
		/// </summary>
		/// <returns>The reply code.</returns>
		private int SendCommand(string command, out string replyText)
		{
			Stream control = m_ControlStream;
			if (control == null)
			{
				throw new TransferManagerException("Not connected to Information Exchange.");
			}
			byte[] line = Encoding.UTF8.GetBytes(command + "\r\n");
			control.Write(line, 0, line.Length);
			control.Flush();
			return ReadReply(out replyText);
		}

		/// <summary>
		/// Reads a reply, one line or several ("123-" ... "123 ").
		/// </summary>
		/// <returns>The reply code.</returns>
		private int ReadReply(out string replyText)
		{
			string line = ReadControlLine();
			int code;
			if (line.Length < 3 || !int.TryParse(line.Substring(0, 3), NumberStyles.None, CultureInfo.InvariantCulture, out code))
			{
				throw new TransferManagerException("Information Exchange sent a reply that is not FTP: " + line);
			}
			StringBuilder text = new StringBuilder(line);
			if (line.Length > 3 && line[3] == '-')
			{
				string last = line.Substring(0, 3) + " ";
				do
				{
					line = ReadControlLine();
					text.Append('\n').Append(line);
				}
				while (!line.StartsWith(last, StringComparison.Ordinal));
			}
			replyText = text.ToString();
			return code;
		}

		/// <summary>
		/// Reads one line of the control connection, without its line end.
		/// </summary>
		private string ReadControlLine()
		{
			Stream control = m_ControlStream;
			if (control == null)
			{
				throw new TransferManagerException("Not connected to Information Exchange.");
			}
			MemoryStream line = new MemoryStream();
			while (true)
			{
				int b = control.ReadByte();
				if (b < 0)
				{
					throw new IOException("Information Exchange closed the connection.");
				}
				if (b == '\n')
				{
					break;
				}
				line.WriteByte((byte)b);
			}
			return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
		}

		/// <summary>
		/// Closes the data and control connections; the abort calls it from the session's thread.
		/// </summary>
		private void CloseConnection()
		{
			lock (m_ConnectionLock)
			{
				if (m_DataClient != null)
				{
					m_DataClient.Close();
					m_DataClient = null;
				}
				if (m_ControlStream != null)
				{
					try
					{
						m_ControlStream.Close();
					}
					catch (Exception)
					{
						// The connection is being dropped anyway.
					}
					m_ControlStream = null;
				}
				if (m_ControlClient != null)
				{
					m_ControlClient.Close();
					m_ControlClient = null;
				}
				m_InEdiDirectory = false;
			}
		}

		/// <summary>
		/// Takes host and port from the site's ServerAddress: host, host:port or [v6 address]:port.
		/// </summary>
		private void ParseServerAddress(string serverAddress)
		{
			if (serverAddress == null || serverAddress.Trim().Length == 0)
			{
				throw new TransferManagerException("The site " + Site.SiteCode + " has no server address.");
			}
			string address = serverAddress.Trim();
			string portText = null;
			if (address.StartsWith("["))
			{
				int close = address.IndexOf(']');
				if (close > 0 && close + 1 < address.Length && address[close + 1] == ':')
				{
					portText = address.Substring(close + 2);
				}
				address = address.Substring(1, (close > 0 ? close : address.Length) - 1);
			}
			else if (address.IndexOf(':') > 0 && address.IndexOf(':') == address.LastIndexOf(':'))
			{
				portText = address.Substring(address.IndexOf(':') + 1);
				address = address.Substring(0, address.IndexOf(':'));
			}
			m_Host = address;
			m_Port = DEFAULT_FTP_PORT;
			if (portText != null && !int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out m_Port))
			{
				throw new TransferManagerException("The server address " + serverAddress + " of the site " + Site.SiteCode + " has no valid port.");
			}
		}

		/// <summary>
		/// Maps a line of the "filename" listing to a TransferFile:
		/// MSGID SENDACCT SENDUSER CLASS EDI SIZE YYYYMMDDHHMMSS FILENAME.
		/// </summary>
		/// <returns>The file, or null when the line is no file.</returns>
		private TransferFile ParseListLine(string line)
		{
			Match fields = m_ListLine.Match(line);
			if (!fields.Success)
			{
				return null;
			}
			TransferFile file = new TransferFile();
			file.FileID = fields.Groups[1].Value;
			file.RemoteName = fields.Groups[1].Value;
			file.SendAccount = fields.Groups[2].Value;
			file.SendUserID = fields.Groups[3].Value;
			file.ClassCode = (fields.Groups[4].Value == NO_CLASS) ? "" : fields.Groups[4].Value;
			file.EDI = string.Compare(fields.Groups[5].Value, "Y", true, CultureInfo.InvariantCulture) == 0;
			int size;
			int.TryParse(fields.Groups[6].Value, NumberStyles.None, CultureInfo.InvariantCulture, out size);
			file.FileSize = size;
			DateTime sent;
			if (DateTime.TryParseExact(fields.Groups[7].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out sent))
			{
				file.StatusDate = sent.ToLocalTime();
			}
			file.OriginalFileName = fields.Groups[8].Value;
			file.ReceiveAccount = m_Mailbox.Account;
			file.ReceiveUserID = m_Mailbox.UserID;
			TMFileTransferInfoExchHelper.EnsureRecvClassCode(file);
			return file;
		}

		/// <summary>
		/// Copies a stream as it is.
		/// </summary>
		private static void CopyStream(Stream source, Stream destination)
		{
			byte[] buffer = new byte[BUFFER_SIZE];
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.Write(buffer, 0, read);
			}
		}

		/// <summary>
		/// Copies text as FTP's ASCII type sends it: every line ends with CRLF, so a bare LF gets
		/// its CR.
		/// </summary>
		private static void CopyAsText(Stream source, Stream destination)
		{
			byte[] buffer = new byte[BUFFER_SIZE];
			byte[] converted = new byte[BUFFER_SIZE * 2];
			bool lastWasCR = false;
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				int length = 0;
				for (int i = 0; i < read; i++)
				{
					byte b = buffer[i];
					if (b == '\n' && !lastWasCR)
					{
						converted[length++] = (byte)'\r';
					}
					converted[length++] = b;
					lastWasCR = (b == '\r');
				}
				destination.Write(converted, 0, length);
			}
		}

		#endregion Private Methods
	}
}
