using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * An implementation of IVendorLoggable that returns informational messages to the caller.
	 */
	public class VendorInfoLog : IVendorLoggable
	{
		private const string LOG_TYPE = "I";
		private const int INFO_CODE_LEN = 5;//length after the padded code on the front
		private const int RESERVED_LEN = 20;
		private string m_InfoCode;
		private string m_InfoMessage;

		public VendorInfoLog(VendorInfoCode infoCode, string message)
		{
			int enumValue = 0;

			// EndNoErrors is always written as code 0, whatever its enum value.
			if (infoCode != VendorInfoCode.EndNoErrors)
			{
				enumValue = (int)infoCode;
			}

			m_InfoCode = enumValue.ToString();
			// these values cause problems in session logs for property window and history window and possibly TF/ZS
			m_InfoMessage = message.Replace("\n", " ");
			m_InfoMessage = m_InfoMessage.Replace("\t", " ");
			m_InfoMessage = m_InfoMessage.Replace("\r", " ");
		}
		/*
		 * Implements the IVendorLoggable interface.
		 */
		public string GetLogItemText()
		{
			// The record is "I" padded with spaces to 21 characters, then the five-digit code,
			// then the message. Padding again on a later call leaves the code unchanged.
			m_InfoCode = VendorLogHelper.CreateCode(INFO_CODE_LEN, m_InfoCode);
			int totalResLength = LOG_TYPE.Length + RESERVED_LEN;
			string reserved = LOG_TYPE.PadRight(totalResLength);
			return reserved + m_InfoCode + m_InfoMessage;
		}
		/*
		 * Implements the IVendorLoggable interface.
		 */
		public string GetRecordCode()
		{
			return LOG_TYPE;
		}
	}//end class VendorInfoLog
}
