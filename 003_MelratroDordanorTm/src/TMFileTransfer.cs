using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The transfer of one mailbox's files with its remote service. A session logs in, lists,
	/// receives, sends and acknowledges through the Begin/End pairs, polling each for completion;
	/// every operation runs on a task of its own, so AbortTransfer can end it from the session's
	/// thread. An End call rethrows the operation's own exception (OperationCanceledException
	/// after an abort).
	/// </summary>
	public abstract class TMFileTransfer : IDisposable
	{
		#region Private Data Members

		private readonly TMSite m_Site;
		private CancellationTokenSource m_Abort = new CancellationTokenSource();
		private bool m_SessionStarted = false;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the transfer for a mailbox of the site.
		/// </summary>
		/// <param name="site">The mailbox's site.</param>
		protected TMFileTransfer(TMSite site)
		{
			m_Site = site;
		}

		#endregion Constructor(s)

		#region Factory

		/// <summary>
		/// Creates the transfer that the mailbox's site speaks: the DORDANOR exchange for a
		/// DORDANOR site, the Information Exchange web service for IE-INT, and Information
		/// Exchange's FTP interface for every other IE site.
		/// </summary>
		/// <param name="mailbox">The mailbox to transfer.</param>
		/// <returns>The transfer, not yet logged in.</returns>
		public static TMFileTransfer CreateTMFileTransfer(Mailbox mailbox)
		{
			TMSite site = TMConfigSearcher.FindTMSite(mailbox.SiteCode);
			if (site == null)
			{
				throw new TransferManagerException("The site " + mailbox.SiteCode + " of the mailbox " + mailbox.Account + "." + mailbox.UserID + " does not exist.");
			}
			if (site.DORDANOR)
			{
				return new DORDANORRestFileTransfer(site);
			}
			if (string.Compare(site.SiteCode, "IE-INT", true) == 0)
			{
				return new IEPROXYWSFileTransfer(site);
			}
			return new IEFTPFileTransfer(site);
		}

		#endregion Factory

		#region Public Properties

		/// <summary>The code of the mailbox's site.</summary>
		public string SiteCode
		{
			get { return m_Site.SiteCode; }
		}

		/// <summary>True from a successful login until the logout.</summary>
		public bool SessionStarted
		{
			get { return m_SessionStarted; }
		}

		/// <summary>True when the service reports which sent files their partners received.</summary>
		public abstract bool AcksSupported
		{
			get;
		}

		#endregion Public Properties

		#region Protected Properties

		/// <summary>The mailbox's site.</summary>
		protected TMSite Site
		{
			get { return m_Site; }
		}

		/// <summary>Signalled by AbortTransfer; operations pass it to their waits.</summary>
		protected CancellationToken AbortToken
		{
			get { return m_Abort.Token; }
		}

		#endregion Protected Properties

		#region Public Methods

		public IAsyncResult BeginStartMailboxSession(Mailbox mailbox, StreamWriter sessionLog, AsyncCallback callback, object state)
		{
			return Run(delegate { StartMailboxSession(mailbox, sessionLog); m_SessionStarted = true; return true; }, callback);
		}

		public void EndStartMailboxSession(IAsyncResult asyncResult)
		{
			End<bool>(asyncResult);
		}

		public IAsyncResult BeginStopMailboxSession(AsyncCallback callback, object state)
		{
			return Run(delegate { StopMailboxSession(); return true; }, callback);
		}

		public void EndStopMailboxSession(IAsyncResult asyncResult)
		{
			End<bool>(asyncResult);
		}

		/// <summary>
		/// Logs out of the mailbox at once.
		/// </summary>
		public void StopMailboxSession()
		{
			try
			{
				Logout();
			}
			finally
			{
				m_SessionStarted = false;
			}
		}

		public IAsyncResult BeginListInAckBox(AsyncCallback callback, object state)
		{
			return Run(delegate { return ListInAckBox(); }, callback);
		}

		public TransferFile[] EndListInAckBox(IAsyncResult asyncResult)
		{
			return End<TransferFile[]>(asyncResult);
		}

		public IAsyncResult BeginMarkFileAsAcknowledged(TransferFile file, AsyncCallback callback, object state)
		{
			return Run(delegate { MarkFileAsAcknowledged(file); return true; }, callback);
		}

		public void EndMarkFileAsAcknowledged(IAsyncResult asyncResult)
		{
			End<bool>(asyncResult);
		}

		public IAsyncResult BeginListInBox(AsyncCallback callback, object state)
		{
			return Run(delegate { return ListInBox(); }, callback);
		}

		public TransferFile[] EndListInBox(IAsyncResult asyncResult)
		{
			return End<TransferFile[]>(asyncResult);
		}

		public IAsyncResult BeginReceiveFile(TransferFile file, string destinationDirectory, AsyncCallback callback, object state)
		{
			return Run(delegate { return ReceiveFile(file, destinationDirectory); }, callback);
		}

		/// <returns>The full path of the received file; null or "" when there was none.</returns>
		public string EndReceiveFile(IAsyncResult asyncResult)
		{
			return End<string>(asyncResult);
		}

		public IAsyncResult BeginSendFile(TransferFile file, string sendingDirectory, AsyncCallback callback, object state)
		{
			return Run(delegate { return SendFile(file, sendingDirectory) ?? string.Empty; }, callback);
		}

		/// <returns>The service's ID of the sent file; "" when the send failed.</returns>
		public string EndSendFile(IAsyncResult asyncResult)
		{
			return End<string>(asyncResult);
		}

		/// <summary>
		/// Ends the operation that is running; it may be called more than once.
		/// </summary>
		public void AbortTransfer()
		{
			m_Abort.Cancel();
		}

		public virtual void Dispose()
		{
			m_Abort.Dispose();
		}

		#endregion Public Methods

		#region Protected Abstract Methods

		/// <summary>Logs in to the mailbox; the session's log may take lines of the transfer's own.</summary>
		protected abstract void StartMailboxSession(Mailbox mailbox, StreamWriter sessionLog);

		/// <summary>Logs out of the mailbox.</summary>
		protected abstract void Logout();

		/// <summary>Lists the sent files that partners received.</summary>
		protected abstract TransferFile[] ListInAckBox();

		/// <summary>Acknowledges a file of the ack list.</summary>
		protected abstract void MarkFileAsAcknowledged(TransferFile file);

		/// <summary>Lists the files waiting in the mailbox.</summary>
		protected abstract TransferFile[] ListInBox();

		/// <summary>Receives a file into the folder and tells the service that it was received.</summary>
		protected abstract string ReceiveFile(TransferFile file, string destinationDirectory);

		/// <summary>
		/// Sends the file found in the folder: CompressedFileName when Compressed is set, else
		/// OriginalFileName.
		/// </summary>
		protected abstract string SendFile(TransferFile file, string sendingDirectory);

		#endregion Protected Abstract Methods

		#region Protected Methods

		/// <summary>
		/// Gets the path of the file to send in the folder: the compressed copy
		/// (CompressedFileName) when the file is Compressed and has one, else OriginalFileName.
		/// </summary>
		/// <param name="file">The file to send.</param>
		/// <param name="sendingDirectory">The folder that holds it.</param>
		/// <returns>The full path; FileNotFoundException when the file is not there.</returns>
		protected static string GetSendFilePath(TransferFile file, string sendingDirectory)
		{
			bool compressedCopy = file.Compressed && file.CompressedFileName != null && file.CompressedFileName.Length > 0;
			string sendPath = Path.Combine(sendingDirectory, compressedCopy ? file.CompressedFileName : file.OriginalFileName);
			if (!File.Exists(sendPath))
			{
				throw new FileNotFoundException("The file to send does not exist.", sendPath);
			}
			return sendPath;
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Starts an operation on a task of its own, after a fresh abort signal if the last one was
		/// used.
		/// </summary>
		private IAsyncResult Run<T>(Func<T> operation, AsyncCallback callback)
		{
			if (m_Abort.IsCancellationRequested)
			{
				m_Abort.Dispose();
				m_Abort = new CancellationTokenSource();
			}
			CancellationToken token = m_Abort.Token;
			Task<T> task = Task.Run(delegate
			{
				token.ThrowIfCancellationRequested();
				return operation();
			}, token);
			if (callback != null)
			{
				task.ContinueWith(delegate(Task<T> done) { callback(done); });
			}
			return task;
		}

		/// <summary>
		/// Waits for an operation and rethrows its own exception.
		/// </summary>
		private static T End<T>(IAsyncResult asyncResult)
		{
			return ((Task<T>)asyncResult).GetAwaiter().GetResult();
		}

		#endregion Private Methods
	}
}
