using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implementation of the IVendorLoggable interface that logs a Confirm event.
	 */
	public class VendorAckLog : IVendorLoggable
	{
		private const string LOG_TYPE = "C";
		private const int ACK_CODE_LEN = 5;//length after the padded code on the front
		private const int RESERVED_LEN = 20;
		private const int ACCOUNT_LEN = 30;
		private string m_AckCode;
		private string m_SenderAccount;
		private string m_ReceiverAccount;
		private string m_OriginalFileName;

		/*
		 * Constructor for this class. 
		 * Parameters:
		 * ackCode - Confirm result code.
		 * senderAccount - account of sender 
		 * receiverAccount - account of receiver
		 * originalFileName - name of the original file that was confirmed.
		 */
		public VendorAckLog(VendorAckResult ackCode, string senderAccount, 
			string receiverAccount, string originalFileName)
		{
			m_AckCode = ((int)ackCode).ToString();
			// Unlike the send and receive records, null values are kept here.
			m_SenderAccount = senderAccount;
			m_ReceiverAccount = receiverAccount;
			m_OriginalFileName = originalFileName;
		}//end constructor
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns a string with the type code (C in this case), the confirm number,
		 * the sender account, the receiver account, and the original file name.
		 */
		public string GetLogItemText()
		{
			m_AckCode = VendorLogHelper.CreateCode(ACK_CODE_LEN, m_AckCode);

			// Fixed layout: 21 characters of type and spaces, 5 for the code, 30 for the sender,
			// 30 for the receiver, then the file name with no fixed width.
			int totalLength = LOG_TYPE.Length + RESERVED_LEN;
			string reserved = LOG_TYPE.PadRight(totalLength);

			m_SenderAccount = (m_SenderAccount).PadRightMax(ACCOUNT_LEN);
			m_ReceiverAccount = (m_ReceiverAccount).PadRightMax(ACCOUNT_LEN);
			return reserved + m_AckCode + 
				m_SenderAccount + m_ReceiverAccount + m_OriginalFileName;
		}
		/*
		 * Implements the IVendorLoggable interface.
		 * Returns C for this class.
		 */
		public string GetRecordCode()
		{
			return LOG_TYPE;
		}
	}//end class VendorAckLog
}
