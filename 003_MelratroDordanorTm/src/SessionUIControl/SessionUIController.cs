using System;
using System.ComponentModel;
using System.Threading;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.SessionUIControl
{
	/// <summary>
	/// SessionUIController sits between a Session, which runs on a worker thread, and the view
	/// that shows its progress (an ISessionControllable, frmSessionProg in the main program).
	/// The session reports through the controller and asks it whether a cancel was requested;
	/// the view starts and ends the session through it and requests the cancel.
	/// Every report is handed to the view on the view's own thread with BeginInvoke when the view
	/// is a control (ISynchronizeInvoke), so the worker never waits for the UI. SetComplete in
	/// particular must not wait: the view's SetComplete calls EndSession, which waits for the
	/// worker thread that is still inside the session's call to SetComplete.
	/// A view that is no control is called on the reporting thread (SetComplete excepted, see
	/// there). With no view, the reports are dropped and only the cancel flag and the percentage
	/// are kept.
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
		/// The lowest mailbox percentage the view's progress bar takes.
		/// </summary>
		private const int MIN_PERCENT = 0;

		/// <summary>
		/// The highest mailbox percentage the view's progress bar takes.
		/// </summary>
		private const int MAX_PERCENT = 100;

		/// <summary>
		/// The view the reports go to; null when the session runs without one.
		/// </summary>
		private ISessionControllable m_View;

		/// <summary>
		/// The view as a control, whose thread the reports are posted to; null when the view is
		/// no control (or there is no view).
		/// </summary>
		private ISynchronizeInvoke m_ViewInvoker;

		/// <summary>
		/// The session started by StartSession, ended by EndSession.
		/// </summary>
		private Session m_Session;

		/// <summary>
		/// Set by Cancel on the UI thread, read by the session on its worker thread.
		/// </summary>
		private volatile bool m_Canceled;

		/// <summary>
		/// Set by the session on its worker thread, read by the view on the UI thread. Always
		/// within MIN_PERCENT..MAX_PERCENT.
		/// </summary>
		private volatile int m_MailboxPercent;

		#endregion Private member variables

		#region Constructor(s)

		/// <summary>
		/// Creates the controller of one session run.
		/// </summary>
		/// <param name="view">The view that shows the session's progress; usually a form, whose
		/// thread the reports are posted to. Null runs the session with no view.</param>
		public SessionUIController(ISessionControllable view)
		{
			m_View = view;
			m_ViewInvoker = view as ISynchronizeInvoke;
			m_Canceled = false;
			m_MailboxPercent = MIN_PERCENT;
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
			if (session == null)
			{
				throw new ArgumentNullException("session", "The parameter cannot be null.");
			}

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
			if (m_Session == null)
			{
				throw new InvalidOperationException("No session was started by this controller.");
			}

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
		/// Keeps the percentage of the current mailbox's files handled. A value outside 0 to 100
		/// is brought to the nearest end, since the view's progress bar takes no other.
		/// </summary>
		/// <param name="percent">The percentage.</param>
		public void SetMailboxPercent(int percent)
		{
			if (percent < MIN_PERCENT)
			{
				percent = MIN_PERCENT;
			}
			else if (percent > MAX_PERCENT)
			{
				percent = MAX_PERCENT;
			}
			m_MailboxPercent = percent;
		}

		/// <summary>
		/// Gets the percentage of the current mailbox's files handled.
		/// </summary>
		/// <returns>A value from 0 to 100.</returns>
		public int GetMailboxPerc()
		{
			return m_MailboxPercent;
		}

		/// <summary>
		/// Shows when the session started.
		/// </summary>
		/// <param name="dateStarted">The session's start time.</param>
		public void StartTimeDisplay(DateTime dateStarted)
		{
			if (m_ViewInvoker != null)
			{
				PostToView(new DateTimeDisplayDelegate(m_View.StartTimeDisplay), new object[] {dateStarted});
			}
			else if (m_View != null)
			{
				m_View.StartTimeDisplay(dateStarted);
			}
		}

		/// <summary>
		/// Shows the mailbox being processed and its state.
		/// </summary>
		/// <param name="text">The text to show.</param>
		public void MailboxDisplay(string text)
		{
			if (m_ViewInvoker != null)
			{
				PostToView(new TextDisplayDelegate(m_View.MailboxDisplay), new object[] {text});
			}
			else if (m_View != null)
			{
				m_View.MailboxDisplay(text);
			}
		}

		/// <summary>
		/// Shows the state of the file being transferred.
		/// </summary>
		/// <param name="text">The text to show.</param>
		public void FileTransferStatusDisplay(string text)
		{
			if (m_ViewInvoker != null)
			{
				PostToView(new TextDisplayDelegate(m_View.FileTransferStatusDisplay), new object[] {text});
			}
			else if (m_View != null)
			{
				m_View.FileTransferStatusDisplay(text);
			}
		}

		/// <summary>
		/// Shows the session's state; the view reads the mailbox percentage with it.
		/// </summary>
		/// <param name="text">The text to show.</param>
		public void StatusDisplay(string text)
		{
			if (m_ViewInvoker != null)
			{
				PostToView(new TextDisplayDelegate(m_View.StatusDisplay), new object[] {text});
			}
			else if (m_View != null)
			{
				m_View.StatusDisplay(text);
			}
		}

		/// <summary>
		/// Tells the view that the session's run has ended. The call never waits for the view:
		/// it is posted to the view's thread, or, for a view that is no control, handed to a
		/// thread-pool thread, because the view's SetComplete waits (through EndSession) for the
		/// very thread that makes this call.
		/// </summary>
		/// <param name="canceled">Whether the run ended by a cancel.</param>
		/// <param name="dateComplete">When the run ended.</param>
		public void SetComplete(bool canceled, DateTime dateComplete)
		{
			if (m_View == null)
			{
				return;
			}

			if (m_ViewInvoker != null)
			{
				PostToView(new CompleteDelegate(m_View.SetComplete), new object[] {canceled, dateComplete});
			}
			else
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(RunCompleteOnPoolThread), new object[] {canceled, dateComplete});
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Posts one report to the view's thread and returns without waiting for it. A view whose
		/// window is already gone takes no more reports, so the report is dropped rather than
		/// failing the session's worker thread.
		/// </summary>
		/// <param name="method">The view's method.</param>
		/// <param name="args">Its arguments.</param>
		private void PostToView(Delegate method, object[] args)
		{
			try
			{
				m_ViewInvoker.BeginInvoke(method, args);
			}
			catch (InvalidOperationException)
			{
				// The window's handle is destroyed (or was never made): nothing can show it.
			}
		}

		/// <summary>
		/// Runs the view's SetComplete on a thread-pool thread, for a view that is no control. An
		/// error there would end the process, so it is published instead.
		/// </summary>
		/// <param name="state">The canceled flag and the completion time.</param>
		private void RunCompleteOnPoolThread(object state)
		{
			object[] args = (object[])state;
			try
			{
				m_View.SetComplete((bool)args[0], (DateTime)args[1]);
			}
			catch (Exception ex)
			{
				try
				{
					TMExceptionManager.Publish(ex);
				}
				catch (Exception)
				{
					// Nothing is left to report the error to.
				}
			}
		}

		#endregion Private Methods
	}
}
