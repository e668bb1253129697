using System;
using System.Threading;

using Melratro.Dordanor.Tm.Auth;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Prepares a DORDANORUser for the DORDANOR calls of a mailbox: logs the mailbox in through
	/// AuthService and keeps the token. (The name is from the WSE2 era; the calls are REST now.)
	/// </summary>
	public sealed class TMFileTransferWSEHelper
	{
		#region Constructor(s)

		private TMFileTransferWSEHelper()
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Logs the mailbox in at the active DORDANOR site (the site that DORDANORServiceManager
		/// asks for the routes) and sets the user's Account, UserID and Token.
		/// </summary>
		/// <param name="mailbox">The mailbox, with its Account, UserID and plain-text Password.</param>
		/// <param name="user">The user to fill.</param>
		public static void PrepareForFileTransfer(Mailbox mailbox, DORDANORUser user)
		{
			TMSite activeSite = TMConfigSearcher.FindActiveDORDANORSite();
			if (activeSite == null)
			{
				throw new TransferManagerException("Failure initializing the File Transfer service.  Could not find the active DORDANOR site.");
			}
			PrepareForFileTransfer(mailbox, user, activeSite.ServerAddress, CancellationToken.None);
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Logs the mailbox in at a DORDANOR server and sets the user's Account, UserID and Token.
		/// </summary>
		/// <param name="mailbox">The mailbox, with its Account, UserID and plain-text Password.</param>
		/// <param name="user">The user to fill.</param>
		/// <param name="serverAddress">The DORDANOR site's ServerAddress.</param>
		/// <param name="cancelToken">Ends the login; it then throws OperationCanceledException.</param>
		internal static void PrepareForFileTransfer(Mailbox mailbox, DORDANORUser user, string serverAddress, CancellationToken cancelToken)
		{
			user.Account = mailbox.Account;
			user.UserID = mailbox.UserID;
			AuthService authService = new AuthService(TMFileTransferHelper.DORDANOR_GENERAL_TIMEOUT, serverAddress);
			user.Token = authService.GetAccessToken(user.MailboxName, mailbox.Password, cancelToken);
		}

		#endregion Internal Methods
	}
}
