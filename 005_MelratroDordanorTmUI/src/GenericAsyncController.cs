using System;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// GenericAsyncController sits between a GenericAsyncWorker, whose work runs on a thread-pool
	/// thread, and the frmGenericAsync dialog that shows it. The worker reports its status text,
	/// its percentage and its end through the controller and asks it whether a cancel was
	/// requested; the dialog requests the cancel and reads the percentage.
	/// The status and the end are posted to the dialog's thread with BeginInvoke, so the worker
	/// never waits for the UI. SetComplete in particular must not wait: the dialog's SetComplete
	/// calls EndInvoke on the worker delegate, which waits for the very thread that reports it.
	/// </summary>
	/// 	<threadsafety static="true" instance="true"/>
	public class GenericAsyncController
	{
		#region Private Delegates

		/// <summary>
		/// The shape of frmGenericAsync.StatusDisplay.
		/// </summary>
		private delegate void StatusDisplayDelegate(string statusText);

		/// <summary>
		/// The shape of frmGenericAsync.SetComplete.
		/// </summary>
		private delegate void SetCompleteDelegate();

		#endregion Private Delegates

		#region Private Data Members

		/// <summary>
		/// The dialog the reports go to.
		/// </summary>
		private frmGenericAsync m_View;

		/// <summary>
		/// Set by Cancel on the UI thread, read by the worker on its thread.
		/// </summary>
		private volatile bool m_Canceled;

		/// <summary>
		/// Set by the worker, read by the dialog.
		/// </summary>
		private volatile int m_Perc;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the controller of one dialog.
		/// </summary>
		/// <param name="view">The dialog that shows the work.</param>
		public GenericAsyncController(frmGenericAsync view)
		{
			m_View = view;
			m_Canceled = false;
			m_Perc = 0;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Gets the percentage of the work done.
		/// </summary>
		/// <returns>A value from 0 to 100.</returns>
		public int GetPerc()
		{
			return m_Perc;
		}

		/// <summary>
		/// Keeps the percentage of the work done; the dialog shows it with the next status.
		/// </summary>
		/// <param name="perc">The percentage, from 0 to 100.</param>
		public void SetPerc(int perc)
		{
			m_Perc = perc;
		}

		/// <summary>
		/// Requests the work to stop; the worker stops at its next check.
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
		/// Shows a status text, with the percentage last set, on the dialog's thread. The call
		/// returns at once.
		/// </summary>
		/// <param name="statusText">The text to show.</param>
		public void StatusDisplay(string statusText)
		{
			PostToView(new StatusDisplayDelegate(m_View.StatusDisplay), new object[] {statusText});
		}

		/// <summary>
		/// Tells the dialog that the work has ended, on the dialog's thread; the dialog then
		/// shows any error of the work and closes. The call returns at once.
		/// </summary>
		public void SetComplete()
		{
			PostToView(new SetCompleteDelegate(m_View.SetComplete), null);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Posts one report to the dialog's thread without waiting for it. A dialog whose window
		/// is already gone takes no more reports, so the report is dropped rather than failing
		/// the worker.
		/// </summary>
		/// <param name="method">The dialog's method.</param>
		/// <param name="args">Its arguments, or null.</param>
		private void PostToView(Delegate method, object[] args)
		{
			try
			{
				m_View.BeginInvoke(method, args);
			}
			catch (InvalidOperationException)
			{
				// The window's handle is destroyed (or was never made): nothing can show it.
			}
		}

		#endregion Private Methods
	}
}
