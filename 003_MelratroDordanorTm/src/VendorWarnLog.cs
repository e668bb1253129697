using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implementation of IVendorLoggable that returns a warning message 
	 * with an integer warning code and a string message.
	 */
	public class VendorWarnLog : IVendorLoggable
	{
		private const string LOG_TYPE = "W";
		private const int WARN_CODE_LEN = 5;//length after the padded code on the front
		private const int RESERVED_LEN = 20;
		private string m_WarnCode;
		private string m_WarnMessage;

		/*
		 * Constructor that accepts a warning code of known values and a string 
		 * with the warning message the user wants to write to the log file.
		 */
		public VendorWarnLog(VendorWarningCode warnCode, string message)
		{
			// Newlines and tabs become spaces so the record stays on one line.
			m_WarnCode = ((int)warnCode).ToString();
			// these values cause problems in session logs for property window and history window and possibly TF/ZS
			m_WarnMessage = message.Replace("\n", " ");
			m_WarnMessage = m_WarnMessage.Replace("\t", " ");
			m_WarnMessage = m_WarnMessage.Replace("\r", " ");
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns a string with the type code (W in this case), the warning number,
		 * and the warning message.
		 */
		public string GetLogItemText()
		{
			// The record is "W" padded to 21 characters, then the five-digit code, then the
			// message.
			m_WarnCode = VendorLogHelper.CreateCode(WARN_CODE_LEN, m_WarnCode);

			int totalLength = LOG_TYPE.Length + RESERVED_LEN;
			string reserved = LOG_TYPE.PadRight(totalLength);

			return reserved + m_WarnCode + m_WarnMessage;
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns W for this class.
		 */
		public string GetRecordCode()
		{
			return LOG_TYPE;
		}
	}//end class VendorWarnLog
}
