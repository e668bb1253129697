using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implementation of the IVendorLoggable interface that logs a receive event.
	 */
	public class VendorReceiveLog : IVendorLoggable
	{
		private const string LOG_TYPE = "R";
		private const int RECV_CODE_LEN = 5;//length after the padded code on the front
		private const int RESERVED_LEN = 20;
		private const int CLASS_LEN = 12;
		private const int SEND_FROM_ACCOUNT_LEN = 30;
		private string m_RecvCode;
		private string m_ClassCode;
		private string m_SendFromAccount;
		private string m_OverClass;
		private string m_SavePath;

		/*
		 * Constructor for this class. 
		 * Parameters:
		 * recvCode - Receive result code.
		 * classCode - receive class code that was used by the user on this receive. 
		 *				Refer to the vendor guide. There is a maximum length of 12.
		 * sendFromAccount - Account that sent the file. Can include user ID.
		 * overClass - Override receive class code. Done by using transfer classname @class 
		 *				in the transfer. There is a maximum length of 12.
		 * savePath - Drive, path and filename where the file was stored after receiving it. 
		 *				Drive:\path\filename.txt format.
		 */
		public VendorReceiveLog(VendorReceiveResult recvCode, string classCode, 
			string sendFromAccount, string overClass, string savePath)
		{
			// Null fields become empty so padding in GetLogItemText never meets a null; they are
			// padded to full width later.
			if (classCode == null)
			{
				classCode = "";
			}
			if (sendFromAccount == null)
			{
				sendFromAccount = "";
			}
			if (overClass == null)
			{
				overClass = "";
			}
			if (savePath == null)
			{
				savePath = "";
			}

			m_RecvCode = ((int)recvCode).ToString();
			m_ClassCode = classCode;
			m_SendFromAccount = sendFromAccount;
			m_OverClass = overClass;
			m_SavePath = savePath;
		}//end constructor
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns a string with the type code (R in this case), the recv class code,
		 * the over class, the recv number, the account the recv came from and the save path.
		 */
		public string GetLogItemText()
		{
			m_RecvCode = VendorLogHelper.CreateCode(RECV_CODE_LEN, m_RecvCode);
			
			// Fixed layout: 21 characters of type and spaces, 12 for class, 12 for over class, 5
			// for code, 30 for account, then the save path with no fixed width.
			int totalLength = LOG_TYPE.Length + RESERVED_LEN;
			string reserved = LOG_TYPE.PadRight(totalLength);

			//Need to make sure that CLASS_LEN characters are taken up.
			m_ClassCode = (m_ClassCode).PadRightMax(CLASS_LEN);
			m_OverClass = (m_OverClass).PadRightMax(CLASS_LEN);
			m_RecvCode = (m_RecvCode).PadRightMax(RECV_CODE_LEN);

			m_SendFromAccount = (m_SendFromAccount).PadRightMax(SEND_FROM_ACCOUNT_LEN);
			return reserved + m_ClassCode + m_OverClass + m_RecvCode + 
				m_SendFromAccount + m_SavePath;
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns R for this class.
		 */
		public string GetRecordCode()
		{
			return LOG_TYPE;
		}
	}//end class VendorReceiveLog
}
