using System;
using System.ComponentModel;

namespace Melratro.Dordanor.Tm.SessionUIControl
{
	/// <summary>
	/// SessionUIController sits between a Session, which runs on a worker thread, and the view
	/// that shows its progress (an ISessionControllable form, frmSessionProg in the main program).
	/// The session reports through the controller and asks it whether a cancel was requested;
	/// the view starts and ends the session through it and requests the cancel.
	/// Every report is handed to the view's own thread with BeginInvoke, so the worker never waits
	/// for the UI. SetComplete in particular must not wait: the view's SetComplete calls
	/// EndSession, which waits for the worker thread that is still inside the session's call to
	/// SetComplete.
	/// </summary>
	/// 	<threadsafety static="true" instance="true"/>
	public class SessionUIController
	{
		#region Private Delegates

		/// <summary>
		/// The shape of the view's text displays.
		/// </summary>
		private delegate void TextDisplayDelegate(string text);

		/// <summary>
		/// The shape of the view's StartTimeDisplay.
		/// </summary>
		private delegate void DateTimeDisplayDelegate(DateTime dateTime);

		/// <summary>
		/// The shape of the view's SetComplete.
		/// </summary>
		private delegate void CompleteDelegate(bool canceled, DateTime dateComplete);

		#endregion Private Delegates

		#region Private member variables

		/// <summary>
		/// The view the reports go to.
		/// </summary>
		private ISessionControllable m_View;

		/// <summary>
		/// The session started by StartSession, ended by EndSession.
		/// </summary>
		private Session m_Session;

		/// <summary>
		/// Set by Cancel on the UI thread, read by the session on its worker thread.
		/// </summary>
		private volatile bool m_Canceled;

		/// <summary>
		/// Set by the session on its worker thread, read by the view on the UI thread.
		/// </summary>
		private volatile int m_MailboxPercent;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates the controller of one session run.
		/// </summary>
		/// <param name="view">The form that shows the session's progress.</param>
		public SessionUIController(ISessionControllable view)
		{
			m_View = view;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Attaches this controller to the session and starts the session's run on a thread-pool
		/// thread. The call returns at once.
		/// </summary>
		/// <param name="session">The session to run; it must not be running yet.</param>
		/// <returns>The result to pass to EndSession.</returns>
		public IAsyncResult StartSession(Session session)
		{
			m_Session = session;
			m_Session.SetUIController(this);
			return m_Session.BeginRunSession(null, null);
		}

		/// <summary>
		/// Waits for the session's run to finish and rethrows any error the run ended with.
		/// </summary>
		/// <param name="asyncResult">The result StartSession returned.</param>
		public void EndSession(IAsyncResult asyncResult)
		{
			m_Session.EndRunSession(asyncResult);
		}

		/// <summary>
		/// Requests the session to stop; the session stops at its next check and then reports
		/// SetComplete with canceled true.
		/// </summary>
		public void Cancel()
		{
			m_Canceled = true;
		}

		/// <summary>
		/// Tells whether a cancel was requested.
		/// </summary>
		/// <returns>True once Cancel was called.</returns>
		public bool IsCanceled()
		{
			return m_Canceled;
		}

		/// <summary>
		/// Keeps the current mailbox's progress (0 to 100) for the view's progress bar.
		/// </summary>
		/// <param name="percent">The percentage done.</param>
		public void SetMailboxPercent(int percent)
		{
			m_MailboxPercent = percent;
		}

		/// <summary>
		/// Gets the current mailbox's progress.
		/// </summary>
		/// <returns>The percentage done.</returns>
		public int GetMailboxPerc()
		{
			return m_MailboxPercent;
		}

		/// <summary>
		/// Shows when the session started.
		/// </summary>
		public void StartTimeDisplay(DateTime dateStarted)
		{
			PostToView(new DateTimeDisplayDelegate(m_View.StartTimeDisplay), dateStarted);
		}

		/// <summary>
		/// Shows the mailbox being processed.
		/// </summary>
		public void MailboxDisplay(string text)
		{
			PostToView(new TextDisplayDelegate(m_View.MailboxDisplay), text);
		}

		/// <summary>
		/// Shows the state of the current file transfer.
		/// </summary>
		public void FileTransferStatusDisplay(string text)
		{
			PostToView(new TextDisplayDelegate(m_View.FileTransferStatusDisplay), text);
		}

		/// <summary>
		/// Shows the session's state.
		/// </summary>
		public void StatusDisplay(string text)
		{
			PostToView(new TextDisplayDelegate(m_View.StatusDisplay), text);
		}

		/// <summary>
		/// Tells the view that the session ended, without waiting for it.
		/// </summary>
		public void SetComplete(bool canceled, DateTime dateComplete)
		{
			PostToView(new CompleteDelegate(m_View.SetComplete), canceled, dateComplete);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Posts a call to the view's thread and returns at once.
		/// </summary>
		private void PostToView(Delegate method, params object[] args)
		{
			((ISynchronizeInvoke)m_View).BeginInvoke(method, args);
		}

		#endregion Private Methods
	}
}
