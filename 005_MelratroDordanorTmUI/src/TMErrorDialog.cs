using System;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Singleton-pattern, static class for displaying a formatted error message UI to the user.
	/// </summary>
	public sealed class TMErrorDialog
	{
		/// <summary>
		/// Not implemented by design.  Use the static DisplayExceptionUI() method.
		/// </summary>
		private TMErrorDialog(){}

		/// <summary>
		/// Displays a formatted error message in a pop-up dialog.
		/// </summary>
		/// <param name="currentException">The exception associated with the error.</param>
		/// <param name="detailInfo">A message detailing the error.</param>
		public static void DisplayExceptionUI(Exception currentException, string detailInfo)
		{
			// Puts the caller's context message above the exception's own message.
			string displayMessage = "An error occurred in Transfer Manager.\n"
				+ "-------------------------------------------------\n\n"
				+ "MESSAGE : " + detailInfo + "\n\n"
				+ "DETAIL : " + currentException.Message;

			// Modal: blocks until the user clicks OK.
			System.Windows.Forms.MessageBox.Show(displayMessage, "Transfer Manager",	
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.Hand);

		}
	}
}
