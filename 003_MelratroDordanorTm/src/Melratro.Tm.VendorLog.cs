namespace Melratro.Dordanor.Tm
{
	/// <summary>The information codes that can be sent when logging a vendor session.</summary>
	public enum VendorInfoCode
	{
		/// <summary>The vendor session has started.</summary>
		Start = 0,
    
		/// <summary>Sent when no errors occured.</summary>
		EndNoErrors = 100,

		/// <summary>Sent when another vendor session was alreay logged in.</summary>
		EndNoBaseIn = 415,

		/// <summary>Sent when no mailboxes could be found.</summary>
		EndRecvFail = 401,

		/// <summary>Sent when a list could not be found or accessed.</summary>
		EndSendFail = 402,
    
		///<summary>Sent when there was a general error during the vendor session.</summary>
		EndAckFail = 403,

		///<summary>Sent when the list file is not found</summary>
		EndListFail = 410,

		///<summary>Sent when the file transfer did not complete successfuly</summary>
		EndGeneralFail = 414,
	}


	/// <summary>A general error code that is sent with many of the vendor log codes.</summary>
	public enum VendorErrorCode
  {
		/// <summary>The modem did not respond correctly after sending the login string.</summary>
		NoBaseIn = 200,

		/// <summary>No mailboxes existed for the appropriate service class.</summary>
		NoMailboxes = 210,

		/// <summary>No new classes were found in the appropriate existing mailbox.</summary>
		NoClasses = 211,

		/// <summary>Unable to read/write to a mailbox.</summary>
		MailboxAccessFailed = 221,

		/// <summary>The modem could not find the appropriate dial profile.</summary>
		NoDialProfile = 300,

		/// <summary>The list file for a mailbox was not found.</summary>
		ListFail = 410,

		/// <summary>The file transfer did not complete successfuly</summary>
		GeneralError = 414,
	}

	/// <summary>Send with many of the vendor log codes if a warning is apropriate.</summary>
	public enum VendorWarningCode
	{
		/// <summary>The session was canceled.</summary>
		SessionCanceled = 610,
	}


	/// <summary>The result codes for a mailbox receive attempt.</summary>
	public enum VendorReceiveResult
	{
		/// <summary>The receive succeeded.</summary>
		RecvSucceeded = 5000,

		/// <summary>The receive was skipped.</summary>
		RecvSkipped = 6001,

		/// <summary>The receive failed.</summary>
		RecvFail = 6003,

		/// <summary>No receive was attempted.</summary>
		RecvNotAttempted = 6004,
   
		/// <summary>The receive was cancled.</summary>
		RecvCanceled = 6006,
	}
 
	/// <summary>The result codes for a mailbox send attempt.</summary>
	public enum VendorSendResult
	{
		/// <summary>The send succeeded.</summary>
		SendSucceeded = 3000,

		/// <summary>The send failed.</summary>
		SendFail = 4002,

		/// <summary>No send attempt was made.</summary>
		SendNotAttempted = 4004,

		/// <summary>The send was canceled.</summary>
		SendCanceled = 4005,
	}

	/// <summary>
	/// The result codes for an acknowledgement operation.  The QualifierString property of the 
	///	vendor log object will contain a string with the ack list number.
	/// </summary>
	public enum VendorAckResult
	{
		/// <summary>The ackknowledgement was successful.</summary>
		AckSucceeded = 7000,

		/// <summary>The ackknowledgement failed.</summary>
		AckFail = 8001,

		/// <summary>No acknowledgement attenpt was made.</summary>
		AckNotAttempted = 8002,
    
		/// <summary>The acknowledgement list file could not be sent.</summary>
		AckCanceled = 8003,
	}
}
