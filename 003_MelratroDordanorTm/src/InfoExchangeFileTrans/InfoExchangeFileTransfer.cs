// The InfoExchangeFileTransfer web service: the contract this proxy speaks.
//
// SOAP 1.1, document/literal, wrapped. Every element of the messages is in the namespace
//     http://infoexchange.melratro.example/WebServices
// The URL is the application setting
// Melratro_Dordanor_Tm_InfoExchangeFileTrans1_InfoExchangeFileTransfer. Each request is an HTTP
// POST of a soap:Envelope with Content-Type "text/xml; charset=utf-8" and the header
//     SOAPAction: "http://infoexchange.melratro.example/WebServices/<Operation>"
// A body holds one element named after the operation, holding the parameters in this order; the
// answer's body holds <Operation>Response, holding <Operation>Result when the operation returns a
// value. A refusal is a soap:Fault (HTTP 500) whose faultstring the client shows.
//
// | operation          | request elements                                   | result
// |--------------------|----------------------------------------------------|------------------------------
// | Login              | account, userId, password (strings)                | LoginResult: string, the session token
// | SiteCommand        | sessionToken, command (string)                     | SiteCommandResult: string, the reply text
// | ListInBox          | sessionToken                                       | ListInBoxResult: InfoExchangeFile elements
// | ReceiveFile        | sessionToken, messageId                            | ReceiveFileResult: base64Binary, the file as stored
// | MarkFileAsReceived | sessionToken, messageId                            | (none) removes the file from the inbox
// | SendFile           | sessionToken, file (InfoExchangeFile), content (base64Binary) | SendFileResult: string, the message ID
// | Logout             | sessionToken                                       | (none)
//
// SiteCommand takes the Information Exchange command text as the FTP interface sends it after
// SITE: "site msgrcpts d" (delivery receipts for this session's sends) and
// "site passthru s SDILSTD '...'" (a distribution list definition, see IEDistributionList).
//
// InfoExchangeFile (complex type, elements in this order, strings may be absent):
//     MessageID (string)       the message's ID in Information Exchange; given by the service
//     FileName (string)        the file's name as its sender had it
//     SendAccount, SendUserID (strings)        the sender; given by the service
//     ReceiveAccount, ReceiveUserID (strings)  the receiver; empty in a send of EDI
//     ClassCode (string)       the class (at most 8 characters). For an EDI send, the EDI class:
//                              "*none*" for none, "" for an explicit blank, else the class
//     Edi (boolean)            the file is EDI, routed by its envelope
//     EdiAlias (string)        for an EDI send, the alias table to route by; empty for none
//     Binary (boolean)         false when the file is text
//     FileSize (int)           the size in bytes
//     DateSent (dateTime)      when the file was sent; given by the service

using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Melratro.Dordanor.Tm.InfoExchangeFileTrans
{
	/// <summary>
	/// The client of the InfoExchangeFileTransfer web service, through which Information Exchange
	/// mailboxes send, list and receive files. The contract is described at the top of this file.
	/// </summary>
	[DesignerCategory("code")]
	[WebServiceBinding(Name = "InfoExchangeFileTransferSoap", Namespace = InfoExchangeFileTransfer.SERVICE_NAMESPACE)]
	public class InfoExchangeFileTransfer : SoapHttpClientProtocol
	{
		#region Constants

		/// <summary>The namespace of every element of the service's messages.</summary>
		public const string SERVICE_NAMESPACE = "http://infoexchange.melratro.example/WebServices";

		private const string ACTION_PREFIX = SERVICE_NAMESPACE + "/";

		#endregion Constants

		#region Constructor(s)

		/// <summary>
		/// Creates the client for the service at the URL of the application setting.
		/// </summary>
		public InfoExchangeFileTransfer()
		{
			this.Url = global::Melratro.Dordanor.Tm.Properties.Settings.Default.Melratro_Dordanor_Tm_InfoExchangeFileTrans1_InfoExchangeFileTransfer;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Logs in to a mailbox.
		/// </summary>
		/// <returns>The session token that the other operations take.</returns>
		[SoapDocumentMethod(ACTION_PREFIX + "Login", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Login(string account, string userId, string password)
		{
			object[] results = this.Invoke("Login", new object[] { account, userId, password });
			return (string)results[0];
		}

		/// <summary>
		/// Runs an Information Exchange command, written as the FTP interface sends it after SITE.
		/// </summary>
		/// <returns>The service's reply text.</returns>
		[SoapDocumentMethod(ACTION_PREFIX + "SiteCommand", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string SiteCommand(string sessionToken, string command)
		{
			object[] results = this.Invoke("SiteCommand", new object[] { sessionToken, command });
			return (string)results[0];
		}

		/// <summary>
		/// Lists the files waiting in the mailbox.
		/// </summary>
		[SoapDocumentMethod(ACTION_PREFIX + "ListInBox", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public InfoExchangeFile[] ListInBox(string sessionToken)
		{
			object[] results = this.Invoke("ListInBox", new object[] { sessionToken });
			return (InfoExchangeFile[])results[0];
		}

		/// <summary>
		/// Gets a waiting file; it stays in the mailbox until MarkFileAsReceived.
		/// </summary>
		/// <returns>The file's bytes as they were sent.</returns>
		[SoapDocumentMethod(ACTION_PREFIX + "ReceiveFile", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] ReceiveFile(string sessionToken, string messageId)
		{
			object[] results = this.Invoke("ReceiveFile", new object[] { sessionToken, messageId });
			return (byte[])results[0];
		}

		/// <summary>
		/// Tells the service that a file was received: it leaves the mailbox.
		/// </summary>
		[SoapDocumentMethod(ACTION_PREFIX + "MarkFileAsReceived", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void MarkFileAsReceived(string sessionToken, string messageId)
		{
			this.Invoke("MarkFileAsReceived", new object[] { sessionToken, messageId });
		}

		/// <summary>
		/// Sends a file to the receiver of its record, or as EDI.
		/// </summary>
		/// <returns>The message ID that the service gave the file.</returns>
		[SoapDocumentMethod(ACTION_PREFIX + "SendFile", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string SendFile(string sessionToken, InfoExchangeFile file, [XmlElement(DataType = "base64Binary")] byte[] content)
		{
			object[] results = this.Invoke("SendFile", new object[] { sessionToken, file, content });
			return (string)results[0];
		}

		/// <summary>
		/// Ends the session of the token.
		/// </summary>
		[SoapDocumentMethod(ACTION_PREFIX + "Logout", RequestNamespace = SERVICE_NAMESPACE, ResponseNamespace = SERVICE_NAMESPACE, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void Logout(string sessionToken)
		{
			this.Invoke("Logout", new object[] { sessionToken });
		}

		#endregion Public Methods
	}

	/// <summary>
	/// A file of the InfoExchangeFileTransfer service, as listed and as sent.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = InfoExchangeFileTransfer.SERVICE_NAMESPACE)]
	public class InfoExchangeFile
	{
		#region Private Data Members

		private string m_MessageID;
		private string m_FileName;
		private string m_SendAccount;
		private string m_SendUserID;
		private string m_ReceiveAccount;
		private string m_ReceiveUserID;
		private string m_ClassCode;
		private bool m_Edi;
		private string m_EdiAlias;
		private bool m_Binary;
		private int m_FileSize;
		private DateTime m_DateSent;

		#endregion Private Data Members

		#region Public Properties

		/// <summary>The message's ID in Information Exchange.</summary>
		public string MessageID
		{
			get { return m_MessageID; }
			set { m_MessageID = value; }
		}

		/// <summary>The file's name as its sender had it.</summary>
		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value; }
		}

		public string SendAccount
		{
			get { return m_SendAccount; }
			set { m_SendAccount = value; }
		}

		public string SendUserID
		{
			get { return m_SendUserID; }
			set { m_SendUserID = value; }
		}

		public string ReceiveAccount
		{
			get { return m_ReceiveAccount; }
			set { m_ReceiveAccount = value; }
		}

		public string ReceiveUserID
		{
			get { return m_ReceiveUserID; }
			set { m_ReceiveUserID = value; }
		}

		/// <summary>
		/// The class; for an EDI send the EDI class: "*none*" for none, "" for an explicit blank.
		/// </summary>
		public string ClassCode
		{
			get { return m_ClassCode; }
			set { m_ClassCode = value; }
		}

		/// <summary>True when the file is EDI, routed by its envelope.</summary>
		public bool Edi
		{
			get { return m_Edi; }
			set { m_Edi = value; }
		}

		/// <summary>For an EDI send, the alias table to route by; empty for none.</summary>
		public string EdiAlias
		{
			get { return m_EdiAlias; }
			set { m_EdiAlias = value; }
		}

		/// <summary>False when the file is text.</summary>
		public bool Binary
		{
			get { return m_Binary; }
			set { m_Binary = value; }
		}

		/// <summary>The size in bytes.</summary>
		public int FileSize
		{
			get { return m_FileSize; }
			set { m_FileSize = value; }
		}

		/// <summary>When the file was sent.</summary>
		public DateTime DateSent
		{
			get { return m_DateSent; }
			set { m_DateSent = value; }
		}

		#endregion Public Properties
	}
}
