using System;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The exception that the Transfer Manager engine throws for its own errors, such as an
	/// invalid trigger file or a missing user configuration key.
	/// </summary>
	[Serializable]
	public class TransferManagerException : Exception
	{
		#region Constructor(s)

		/// <summary>
		/// Creates the exception with its message.
		/// </summary>
		/// <param name="message">The text of the error.</param>
		public TransferManagerException(string message) : base(message)
		{
		}

		/// <summary>
		/// Creates the exception with its message and the exception that caused it.
		/// </summary>
		/// <param name="message">The text of the error.</param>
		/// <param name="innerException">The exception that caused this one.</param>
		public TransferManagerException(string message, Exception innerException) : base(message, innerException)
		{
		}

		#endregion Constructor(s)
	}
}
