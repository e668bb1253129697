using System;

using Melratro.Dordanor.Tm.Auth;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The DORDANOR identity of a mailbox for the calls of one task: the mailbox name that the
	/// service knows (account and user ID) and the token that its calls carry.
	/// TMFileTransferWSEHelper.PrepareForFileTransfer fills it.
	/// </summary>
	public class DORDANORUser
	{
		#region Private Data Members

		private string m_Account = "";
		private string m_UserID = "";
		private AuthToken m_Token = null;

		#endregion Private Data Members

		#region Public Properties

		/// <summary>The account of the mailbox.</summary>
		public string Account
		{
			get { return m_Account; }
			set { m_Account = value; }
		}

		/// <summary>The user ID of the mailbox.</summary>
		public string UserID
		{
			get { return m_UserID; }
			set { m_UserID = value; }
		}

		/// <summary>
		/// The mailbox name in the service's paths and logins: ACCOUNT.USERID.
		/// </summary>
		public string MailboxName
		{
			get { return m_Account + "." + m_UserID; }
		}

		/// <summary>The token of the last login or refresh; null before the login.</summary>
		public AuthToken Token
		{
			get { return m_Token; }
			set { m_Token = value; }
		}

		#endregion Public Properties
	}
}
