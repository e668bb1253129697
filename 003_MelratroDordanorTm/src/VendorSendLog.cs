using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implementation of the IVendorLoggable interface that logs a send event.
	 */
	public class VendorSendLog : IVendorLoggable
	{
		private const string LOG_TYPE = "S";
		private const int SEND_CODE_LEN = 5;//length after the padded code on the front
		private const int RESERVED_LEN = 20;
		private const int CLASS_LEN = 12;
		private const int SEND_TO_ACCOUNT_LEN = 30;
		private string m_SendCode;
		private string m_ClassCode;
		private string m_SendToAccount;
		private string m_OverClass;
		private string m_SavePath;
		/*
		 * Constructor for this class. 
		 * Parameters:
		 * sendCode - Send result code.
		 * classCode - send class code that was used by the user on this send. 
		 *				Refer to the vendor guide. There is a maximum length of 12.
		 * sendToAccount - Account the file was sent to. Can include user ID.
		 * overClass - Override send class code. Done by using transfer classname @class 
		 *				in the transfer. There is a maximum length of 12.
		 * savePath - Drive, path and filename where the file was stored after sending. 
		 *				Drive:\path\filename.txt format.
		 */
		public VendorSendLog(VendorSendResult sendCode, string classCode, 
			string sendToAccount, string overClass, string savePath)
		{
			m_SendCode = ((int)sendCode).ToString();
			// Null fields become empty so the padding calls in GetLogItemText never meet a null.
			if (classCode == null)
			{
				classCode = "";
			}
			if (sendToAccount == null)
			{
				sendToAccount = "";
			}
			if (overClass == null)
			{
				overClass = "";
			}
			if (savePath == null)
			{
				savePath = "";
			}
			m_ClassCode = classCode;
			m_SendToAccount = sendToAccount;
			m_OverClass = overClass;
			m_SavePath = savePath;
		}//end constructor
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns a string with the type code (S in this case), the send class code,
		 * the over class, the send number, the account the file was sent to, and 
		 * the full path to where the send file is backed up to.
		 */
		public string GetLogItemText()
		{
			m_SendCode = VendorLogHelper.CreateCode(SEND_CODE_LEN, m_SendCode);

			// Fixed layout: 21 characters of type and spaces, 12 for class, 12 for over class, 5
			// for code, 30 for account, then the save path with no fixed width.
			int totalLength = LOG_TYPE.Length + RESERVED_LEN;
			string reserved = LOG_TYPE.PadRight(totalLength);

			//Need to make sure that CLASS_LEN characters are taken up.
			m_ClassCode = (m_ClassCode).PadRightMax(CLASS_LEN);
			m_OverClass = (m_OverClass).PadRightMax(CLASS_LEN);
			m_SendCode = (m_SendCode).PadRightMax(SEND_CODE_LEN);
			m_SendToAccount = (m_SendToAccount).PadRightMax(SEND_TO_ACCOUNT_LEN);
			return reserved + m_ClassCode + m_OverClass + m_SendCode 
				+ m_SendToAccount + m_SavePath;
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns S for this class.
		 */
		public string GetRecordCode()
		{
			return LOG_TYPE;
		}
	}//end class VendorSendLog
}
