using System;
using System.Collections;
using System.IO;
using System.Threading;

using Melratro.Dordanor.Tm.InfoExchangeFileTrans;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The transfer of an Information Exchange mailbox through the InfoExchangeFileTransfer web
	/// service (the URL of the application setting; its contract is described in
	/// InfoExchangeFileTrans/InfoExchangeFileTransfer.cs). The login gives a session token; the
	/// acknowledgment option and the distribution lists go to the service as the Information
	/// Exchange commands that the FTP interface sends (SiteCommand). Information Exchange keeps no
	/// acknowledgment box: receipts arrive as messages.
	/// </summary>
	public class IEPROXYWSFileTransfer : IEFileTransfer
	{
		#region Constants

		private const int SERVICE_TIMEOUT = 600000;
		private const string SITE_EDI_CLASS = "site ediclass ";

		#endregion Constants

		#region Private Data Members

		private InfoExchangeFileTransfer m_Service = null;
		private string m_SessionToken = null;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the transfer for a mailbox of the Information Exchange site.
		/// </summary>
		/// <param name="site">The mailbox's site.</param>
		public IEPROXYWSFileTransfer(TMSite site) : base(site)
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Releases the service client, then the abort signal.
		/// </summary>
		public override void Dispose()
		{
			if (m_Service != null)
			{
				m_Service.Dispose();
				m_Service = null;
			}
			base.Dispose();
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Logs in with the mailbox's account, user ID and password, then sends the session's
		/// Information Exchange commands.
		/// </summary>
		protected override void StartMailboxSession(Mailbox mailbox, StreamWriter sessionLog)
		{
			m_Mailbox = mailbox;
			m_SessionLog = sessionLog;
			if (m_Service == null)
			{
				m_Service = new InfoExchangeFileTransfer();
				m_Service.Timeout = SERVICE_TIMEOUT;
				m_Service.Proxy = TMFileTransferHelper.GetConfiguredProxy();
			}
			CallService(delegate
			{
				m_SessionToken = m_Service.Login(mailbox.Account, mailbox.UserID, mailbox.Password ?? "");
				SendSessionCommands();
				return true;
			});
		}

		/// <summary>
		/// Ends the service session. A logout that fails is only logged: the session also calls
		/// it from its clean-up.
		/// </summary>
		protected override void Logout()
		{
			string token = m_SessionToken;
			m_SessionToken = null;
			if (token == null || m_Service == null)
			{
				return;
			}
			try
			{
				m_Service.Logout(token);
			}
			catch (Exception ex)
			{
				WriteLog("Information Exchange logout incomplete: " + ex.Message);
			}
		}

		/// <summary>
		/// Lists the files waiting in the mailbox.
		/// </summary>
		protected override TransferFile[] ListInBox()
		{
			InfoExchangeFile[] listed = CallService(delegate { return m_Service.ListInBox(RequireToken()); });
			if (listed == null)
			{
				return new TransferFile[0];
			}
			TransferFile[] files = new TransferFile[listed.Length];
			for (int i = 0; i < listed.Length; i++)
			{
				files[i] = ToTransferFile(listed[i]);
			}
			return files;
		}

		/// <summary>
		/// Gets the file into a new .tmp file of the folder, then tells the service that it was
		/// received.
		/// </summary>
		/// <returns>The full path of the received file.</returns>
		protected override string ReceiveFile(TransferFile file, string destinationDirectory)
		{
			byte[] content = CallService(delegate { return m_Service.ReceiveFile(RequireToken(), file.FileID); });
			string localPath = new ReceiveFileHandler().SaveRecvStreamToTempFile(new MemoryStream(content ?? new byte[0]), destinationDirectory).GetAwaiter().GetResult();
			CallService(delegate { m_Service.MarkFileAsReceived(RequireToken(), file.FileID); return true; });
			return localPath;
		}

		/// <summary>
		/// Sends the file of the folder (CompressedFileName when Compressed, else
		/// OriginalFileName) to the receiving mailbox, or as EDI.
		/// </summary>
		/// <returns>The message ID that the service gave the file.</returns>
		protected override string SendFile(TransferFile file, string sendingDirectory)
		{
			string localPath = GetSendFilePath(file, sendingDirectory);
			bool compressedCopy = file.Compressed && file.CompressedFileName != null && file.CompressedFileName.Length > 0;
			string localName = Path.GetFileName(localPath);
			byte[] content = File.ReadAllBytes(localPath);

			InfoExchangeFile record = new InfoExchangeFile();
			record.FileName = (file.OriginalFileName != null && file.OriginalFileName.Length > 0) ? file.OriginalFileName : localName;
			record.SendAccount = m_Mailbox.Account;
			record.SendUserID = m_Mailbox.UserID;
			record.Edi = file.EDI;
			record.Binary = file.Binary || compressedCopy;
			record.FileSize = content.Length;
			record.DateSent = DateTime.Now;
			if (file.EDI)
			{
				// The EDI class as the FTP interface gives it: "*none*", "" or the over class.
				record.ClassCode = TMFileTransferInfoExchHelper.GetEdiClassCommand(file).Substring(SITE_EDI_CLASS.Length);
				record.EdiAlias = file.EDIAlias ?? "";
				record.ReceiveAccount = file.ReceiveAccount ?? "";
				record.ReceiveUserID = file.ReceiveUserID ?? "";
			}
			else
			{
				record.ClassCode = TMFileTransferInfoExchHelper.GetInfoExchActiveClassCode(file.ClassCode ?? "", file.OverClassCode, "send", m_SessionLog);
				record.EdiAlias = "";
				record.ReceiveAccount = file.ReceiveAccount;
				record.ReceiveUserID = file.ReceiveUserID;
			}

			string messageID = CallService(delegate { return m_Service.SendFile(RequireToken(), record, content); });
			if (messageID == null || messageID.Length == 0)
			{
				return "";
			}
			return messageID;
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Calls the service; an abort cancels the request, and its failure surfaces as
		/// OperationCanceledException.
		/// </summary>
		private T CallService<T>(Func<T> call)
		{
			CancellationToken token = AbortToken;
			InfoExchangeFileTransfer service = m_Service;
			using (token.Register(delegate
			{
				if (service != null)
				{
					service.Abort();
				}
			}))
			{
				try
				{
					token.ThrowIfCancellationRequested();
					return call();
				}
				catch (Exception ex) when (token.IsCancellationRequested && !(ex is OperationCanceledException))
				{
					throw new OperationCanceledException("The Information Exchange transfer was aborted.", ex, token);
				}
			}
		}

		/// <summary>
		/// The session token of the login.
		/// </summary>
		private string RequireToken()
		{
			if (m_SessionToken == null || m_Service == null)
			{
				throw new TransferManagerException("Not logged in to Information Exchange.");
			}
			return m_SessionToken;
		}

		/// <summary>
		/// Runs a command whose refusal (a SOAP fault) is only logged.
		/// </summary>
		protected override void SendOptionalCommand(string command, string what)
		{
			try
			{
				m_Service.SiteCommand(RequireToken(), command);
			}
			catch (System.Web.Services.Protocols.SoapException ex)
			{
				WriteLog("Warning: " + what + " was refused by Information Exchange: " + ex.Message);
			}
		}

		/// <summary>
		/// Maps a listed file of the service to a TransferFile.
		/// </summary>
		private TransferFile ToTransferFile(InfoExchangeFile listed)
		{
			TransferFile file = new TransferFile();
			file.FileID = listed.MessageID ?? "";
			file.RemoteName = listed.MessageID ?? "";
			// A file without a name is saved under its message ID.
			file.OriginalFileName = (listed.FileName != null && listed.FileName.Length > 0) ? listed.FileName : file.FileID;
			file.SendAccount = listed.SendAccount ?? "";
			file.SendUserID = listed.SendUserID ?? "";
			file.ReceiveAccount = (listed.ReceiveAccount != null && listed.ReceiveAccount.Length > 0) ? listed.ReceiveAccount : m_Mailbox.Account;
			file.ReceiveUserID = (listed.ReceiveUserID != null && listed.ReceiveUserID.Length > 0) ? listed.ReceiveUserID : m_Mailbox.UserID;
			file.ClassCode = listed.ClassCode ?? "";
			file.EDI = listed.Edi;
			file.EDIAlias = listed.EdiAlias ?? "";
			file.Binary = listed.Binary;
			file.FileSize = listed.FileSize;
			file.StatusDate = listed.DateSent;
			TMFileTransferInfoExchHelper.EnsureRecvClassCode(file);
			return file;
		}

		#endregion Private Methods
	}
}
