using System;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The exception that the DORDANOR transfer throws when the service answers 409 Conflict to a
	/// mailbox call: another session holds the mailbox. The session then stops working on this
	/// mailbox only and goes on with the next one.
	/// </summary>
	[Serializable]
	public class DORDANORConcurrentMailboxException : TransferManagerException
	{
		#region Constructor(s)

		/// <summary>
		/// Creates the exception with its message.
		/// </summary>
		/// <param name="message">The text of the error, naming the mailbox.</param>
		public DORDANORConcurrentMailboxException(string message) : base(message)
		{
		}

		#endregion Constructor(s)
	}
}
