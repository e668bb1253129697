using System;
using System.Collections;
using System.IO;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// What the two Information Exchange transfers (its FTP interface and its web service) share:
	/// no acknowledgment box, the delivery-receipt request and the distribution lists that are
	/// sent right after the login, and the session's log.
	/// </summary>
	public abstract class IEFileTransfer : TMFileTransfer, IDistributionLists
	{
		#region Private Data Members

		private bool m_SendIEAcknowledgmentCommand = false;
		private ArrayList m_DistributionLists = null;

		#endregion Private Data Members

		#region Protected Data Members

		/// <summary>The logged-in mailbox.</summary>
		protected Mailbox m_Mailbox = null;

		/// <summary>The session's log, which takes lines of the transfer's own.</summary>
		protected StreamWriter m_SessionLog = null;

		#endregion Protected Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the transfer for a mailbox of the Information Exchange site.
		/// </summary>
		/// <param name="site">The mailbox's site.</param>
		protected IEFileTransfer(TMSite site) : base(site)
		{
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>
		/// Information Exchange has no acknowledgment box: a partner's receipt comes back as a
		/// message in the inbox when "site msgrcpts d" asked for it.
		/// </summary>
		public override bool AcksSupported
		{
			get { return false; }
		}

		/// <summary>
		/// True to ask Information Exchange ("site msgrcpts d") for delivery receipts of the files
		/// sent in this session.
		/// </summary>
		public bool SendIEAcknowledgmentCommand
		{
			set { m_SendIEAcknowledgmentCommand = value; }
		}

		#endregion Public Properties

		#region IDistributionLists Members

		/// <summary>
		/// Keeps the distribution lists (IEDistributionList items); each is defined right after
		/// the login.
		/// </summary>
		/// <param name="DistributionLists">The IEDistributionList items.</param>
		public void ApplyDistributionLists(ArrayList DistributionLists)
		{
			m_DistributionLists = DistributionLists;
		}

		#endregion IDistributionLists Members

		#region Protected Methods

		/// <summary>
		/// Information Exchange keeps no acknowledgment box.
		/// </summary>
		protected override TransferFile[] ListInAckBox()
		{
			return TMFileTransferInfoExchHelper.ListInAckBox();
		}

		/// <summary>
		/// Not supported: Information Exchange keeps no acknowledgment box (AcksSupported is false).
		/// </summary>
		protected override void MarkFileAsAcknowledged(TransferFile file)
		{
			throw new NotSupportedException("Information Exchange has no acknowledgment box.");
		}

		/// <summary>
		/// Sends a command whose refusal is only logged.
		/// </summary>
		/// <param name="command">The Information Exchange command.</param>
		/// <param name="what">What the command asks for, for the log.</param>
		protected abstract void SendOptionalCommand(string command, string what);

		/// <summary>
		/// Sends the session's commands after the login: the delivery-receipt request when it was
		/// asked for, then each distribution list's define command.
		/// </summary>
		protected void SendSessionCommands()
		{
			if (m_SendIEAcknowledgmentCommand)
			{
				SendOptionalCommand(TMFileTransferInfoExchHelper.SITE_IEACKNOWLEDGEMENTS, "The request for delivery receipts");
			}
			if (m_DistributionLists == null)
			{
				return;
			}
			foreach (IEDistributionList distributionList in m_DistributionLists)
			{
				SendOptionalCommand(distributionList.GetIEDefineCommand(), "The distribution list " + distributionList.Name);
			}
		}

		/// <summary>
		/// Writes a detail line of the transfer's own to the session's log.
		/// </summary>
		protected void WriteLog(string text)
		{
			if (m_SessionLog != null)
			{
				SessionLogHelper.AddDetailLog(m_SessionLog, text);
			}
		}

		#endregion Protected Methods
	}
}
