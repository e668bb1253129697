using System;
using System.Collections;
using System.Data.OleDb;

using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// GenericAsyncWorker holds the long jobs that frmGenericAsync runs off the UI thread through a
	/// GenericAsyncWorkerDelegate. A job reports its status and percentage to the controllers
	/// registered with AddUIController, stops when one of them was canceled, and always tells
	/// them when it has ended, whatever happened, since the dialog can close no other way.
	/// A job's error is thrown on to the delegate's EndInvoke, where the dialog shows it.
	/// </summary>
	public class GenericAsyncWorker
	{
		#region Private Data Members

		/// <summary>
		/// The registered controllers (GenericAsyncController), added before the job starts.
		/// </summary>
		private ArrayList m_Controllers;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates a worker with no controller registered.
		/// </summary>
		public GenericAsyncWorker()
		{
			m_Controllers = new ArrayList();
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Registers a controller to report to. Register it before the job starts.
		/// </summary>
		/// <param name="controller">The controller of the dialog that shows the job.</param>
		public void AddUIController(GenericAsyncController controller)
		{
			m_Controllers.Add(controller);
		}

		/// <summary>
		/// Deletes the send-file archives whose archive days have run out, as a session does
		/// before it ends, on a logging connection of its own. A cancel stops after the current
		/// archive. An archive that cannot be deleted is published and the rest go on; the job
		/// then ends with an error that names how many failed.
		/// </summary>
		public void CleanExpiredSendFileArchives()
		{
			try
			{
				ReportStatus("Finding expired send file archives...", 0);

				OrderedHashtable expiredArchives;
				using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
				{
					connection.Open();
					expiredArchives = TMSendFileArchiveManager.GetExpiredSendFileArchives(connection);
				}

				int totalCount = expiredArchives.Count;
				int doneCount = 0;
				int failedCount = 0;

				foreach (SendFileArchive currentArchive in expiredArchives.GetItemsInAddOrder())
				{
					//stop the cleanup if canceled
					if (IsCanceled())
					{
						break;
					}

					ReportStatus("Deleting send file archive " + currentArchive.ID + " (" + (doneCount + 1).ToString() + " of " + totalCount.ToString() + ")...", (doneCount * 100) / totalCount);

					try
					{
						TMSendFileArchiveManager.DeleteSendFileArchive(currentArchive);
					}
					catch (Exception ex)
					{
						TMExceptionManager.Publish(ex);
						failedCount += 1;
					}

					doneCount += 1;
				}

				if (totalCount == 0)
				{
					ReportStatus("No expired send file archives were found.", 100);
				}
				else if (doneCount < totalCount)
				{
					ReportStatus("Cleaning canceled after " + doneCount.ToString() + " of " + totalCount.ToString() + " expired send file archives.", (doneCount * 100) / totalCount);
				}
				else
				{
					ReportStatus("Cleaned " + (doneCount - failedCount).ToString() + " of " + totalCount.ToString() + " expired send file archives.", 100);
				}

				if (failedCount > 0)
				{
					throw new TransferManagerException("Unable to delete " + failedCount.ToString() + " of " + totalCount.ToString() + " expired send file archives.");
				}
			}
			finally
			{
				//the dialog closes only on SetComplete
				SendCompleteToControllers();
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Tells whether any registered controller was canceled.
		/// </summary>
		private bool IsCanceled()
		{
			foreach (GenericAsyncController currentController in m_Controllers)
			{
				if (currentController.IsCanceled())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the percentage, then the status text, on every registered controller.
		/// </summary>
		private void ReportStatus(string statusText, int perc)
		{
			foreach (GenericAsyncController currentController in m_Controllers)
			{
				currentController.SetPerc(perc);
				currentController.StatusDisplay(statusText);
			}
		}

		/// <summary>
		/// Tells every registered controller that the job has ended.
		/// </summary>
		private void SendCompleteToControllers()
		{
			foreach (GenericAsyncController currentController in m_Controllers)
			{
				currentController.SetComplete();
			}
		}

		#endregion Private Methods
	}
}
