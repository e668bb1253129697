using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implementation of IVendorLoggable that returns an error message 
	 * with an integer error code and a string message.
	 */
	public class VendorErrorLog : IVendorLoggable
	{
		private const string LOG_TYPE = "E";
		private const int ERROR_CODE_LEN = 5;//length after the padded code on the front
		private const int RESERVED_LEN = 20;
		private string m_ErrorCode;
		private string m_ErrorMessage;

		/*
		 * Constructor that accepts an error code of known values and a string 
		 * with the error message the user wants to write to the log file.
		 */
		public VendorErrorLog(VendorErrorCode errorCode, string message)
		{
			// Newlines and tabs become spaces so the record stays on one line.
			m_ErrorCode = ((int)errorCode).ToString();
			// these values cause problems in session logs for property window and history window and possibly TF/ZS
			m_ErrorMessage = message.Replace("\n", " ");
			m_ErrorMessage = m_ErrorMessage.Replace("\t", " ");
			m_ErrorMessage = m_ErrorMessage.Replace("\r", " ");
		}
		/*
		 * Constructor that accepts an error code of unknown values and a string 
		 * with the error message the user wants to write to the log file.
		 */
		public VendorErrorLog(int customErrorCode, string message)
		{
			// Newlines and tabs become spaces here too; a code over five digits makes
			// GetLogItemText throw.
			m_ErrorCode = customErrorCode.ToString();
			m_ErrorMessage = message.Replace("\n", " ");
			m_ErrorMessage = m_ErrorMessage.Replace("\t", " ");
			m_ErrorMessage = m_ErrorMessage.Replace("\r", " ");
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns a string with the type code (E in this case), the error number,
		 * and the error message.
		 */
		public string GetLogItemText()
		{
			// The record is "E" padded to 21 characters, then the five-digit code, then the
			// message.
			m_ErrorCode = VendorLogHelper.CreateCode(ERROR_CODE_LEN, m_ErrorCode);

			int totalLength = LOG_TYPE.Length + RESERVED_LEN;
			string reserved = LOG_TYPE.PadRight(totalLength);

			return reserved + m_ErrorCode + m_ErrorMessage;
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns E for this class.
		 */
		public string GetRecordCode()
		{
			return LOG_TYPE;
		}
	}//end class VendorErrorLog
}
