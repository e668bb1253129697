// STAND-IN: the InfoExchangeFileTransfer web service of Information Exchange: SOAP 1.1,
// document/literal wrapped, namespace http://infoexchange.melratro.example/WebServices, as the
// contract at the top of 003_MelratroDordanorTm/src/InfoExchangeFileTrans/InfoExchangeFileTransfer.cs
// gives it: Login, SiteCommand, ListInBox, ReceiveFile, MarkFileAsReceived, SendFile, Logout.
// The operation is the body's first element; a refusal is a soap:Fault with HTTP 500.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace InfoExchange
{
	/// <summary>
	/// Answers the web service's SOAP requests over the store.
	/// </summary>
	public class SoapService
	{
		#region Constants

		/// <summary>The namespace of every element of the service's messages.</summary>
		public const string SERVICE_NAMESPACE = "http://infoexchange.melratro.example/WebServices";

		private static readonly XNamespace m_Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		private static readonly XNamespace m_Service = SERVICE_NAMESPACE;

		#endregion Constants

		#region Private Data Members

		private readonly Store m_Store;
		private readonly ConcurrentDictionary<string, MailboxSession> m_Sessions = new ConcurrentDictionary<string, MailboxSession>();

		#endregion Private Data Members

		#region Constructor(s)

		public SoapService(Store store)
		{
			m_Store = store;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Answers one POST of a soap:Envelope.
		/// </summary>
		public async Task Handle(HttpContext context)
		{
			XElement answer;
			int status = 200;
			string operation = "?";
			try
			{
				XDocument request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
				XElement body = request.Root == null ? null : request.Root.Element(m_Soap + "Body");
				XElement call = body == null ? null : body.Elements().FirstOrDefault();
				if (call == null)
				{
					throw new StoreException("No SOAP body.");
				}
				operation = call.Name.LocalName;
				answer = Run(operation, call);
			}
			catch (Exception ex)
			{
				status = 500;
				answer = Fault(ex is StoreException || ex is XmlException || ex is FormatException ? "soap:Client" : "soap:Server", ex.Message);
			}
			Console.WriteLine("SOAP " + operation + ": " + (status == 200 ? "ok" : "fault"));

			XDocument envelope = new XDocument(new XDeclaration("1.0", "utf-8", null),
				new XElement(m_Soap + "Envelope",
					new XAttribute(XNamespace.Xmlns + "soap", m_Soap.NamespaceName),
					new XElement(m_Soap + "Body", answer)));
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			byte[] bytes = Encoding.UTF8.GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
			await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Runs an operation.
		/// </summary>
		/// <returns>The &lt;Operation&gt;Response element.</returns>
		private XElement Run(string operation, XElement call)
		{
			XElement response = new XElement(m_Service + (operation + "Response"));
			XName result = m_Service + (operation + "Result");
			switch (operation)
			{
				case "Login":
					string mailbox = m_Store.Login(Text(call, "account") + "." + Text(call, "userId"), Text(call, "password"));
					if (mailbox == null)
					{
						throw new StoreException("Login incorrect.");
					}
					string token = Guid.NewGuid().ToString("N");
					m_Sessions[token] = new MailboxSession(m_Store, mailbox);
					response.Add(new XElement(result, token));
					break;
				case "SiteCommand":
					response.Add(new XElement(result, Session(call).SiteCommand(Text(call, "command"))));
					break;
				case "ListInBox":
					XElement files = new XElement(result);
					foreach (MessageRecord record in m_Store.List(Session(call).Mailbox))
					{
						files.Add(ToElement(record));
					}
					response.Add(files);
					break;
				case "ReceiveFile":
					response.Add(new XElement(result, Convert.ToBase64String(m_Store.Read(Session(call).Mailbox, Text(call, "messageId")))));
					break;
				case "MarkFileAsReceived":
					m_Store.MarkReceived(Session(call).Mailbox, Text(call, "messageId"));
					break;
				case "SendFile":
					MailboxSession session = Session(call);
					XElement file = Child(call, "file");
					if (file == null)
					{
						throw new StoreException("SendFile without its file.");
					}
					MessageRecord message = FromElement(file);
					byte[] content = Convert.FromBase64String(Text(call, "content"));
					// The proxy sends "site edialiasonly on" in effect whenever it names an alias.
					List<string> ids = session.Send(message, content, message.EdiAlias.Length > 0);
					response.Add(new XElement(result, ids[0]));
					break;
				case "Logout":
					MailboxSession ended;
					m_Sessions.TryRemove(Text(call, "sessionToken"), out ended);
					break;
				default:
					throw new StoreException("Unknown operation " + operation + ".");
			}
			return response;
		}

		/// <summary>
		/// The session of the call's token.
		/// </summary>
		private MailboxSession Session(XElement call)
		{
			MailboxSession session;
			if (!m_Sessions.TryGetValue(Text(call, "sessionToken"), out session))
			{
				throw new StoreException("Not logged in: unknown session token.");
			}
			return session;
		}

		/// <summary>
		/// An InfoExchangeFile element, its children in the contract's order.
		/// </summary>
		private static XElement ToElement(MessageRecord record)
		{
			return new XElement(m_Service + "InfoExchangeFile",
				new XElement(m_Service + "MessageID", record.MessageID),
				new XElement(m_Service + "FileName", record.FileName),
				new XElement(m_Service + "SendAccount", record.SendAccount),
				new XElement(m_Service + "SendUserID", record.SendUserID),
				new XElement(m_Service + "ReceiveAccount", record.ReceiveAccount),
				new XElement(m_Service + "ReceiveUserID", record.ReceiveUserID),
				new XElement(m_Service + "ClassCode", record.ClassCode),
				new XElement(m_Service + "Edi", record.Edi ? "true" : "false"),
				new XElement(m_Service + "EdiAlias", record.EdiAlias),
				new XElement(m_Service + "Binary", record.Binary ? "true" : "false"),
				new XElement(m_Service + "FileSize", record.FileSize.ToString(CultureInfo.InvariantCulture)),
				new XElement(m_Service + "DateSent", XmlConvert.ToString(record.DateSent, XmlDateTimeSerializationMode.Utc)));
		}

		/// <summary>
		/// The record of a sent InfoExchangeFile; the store gives ID, sender, size and date.
		/// </summary>
		private static MessageRecord FromElement(XElement file)
		{
			MessageRecord record = new MessageRecord();
			record.FileName = Text(file, "FileName");
			record.ReceiveAccount = Text(file, "ReceiveAccount");
			record.ReceiveUserID = Text(file, "ReceiveUserID");
			record.ClassCode = Text(file, "ClassCode");
			record.Edi = Flag(file, "Edi");
			record.EdiAlias = Text(file, "EdiAlias");
			record.Binary = Flag(file, "Binary");
			return record;
		}

		/// <summary>
		/// A child element by its local name, in whatever namespace.
		/// </summary>
		private static XElement Child(XElement parent, string name)
		{
			return parent.Elements().FirstOrDefault(delegate(XElement e) { return e.Name.LocalName == name; });
		}

		/// <summary>
		/// A child's text; "" when absent.
		/// </summary>
		private static string Text(XElement parent, string name)
		{
			XElement child = Child(parent, name);
			return child == null ? "" : child.Value;
		}

		private static bool Flag(XElement parent, string name)
		{
			string text = Text(parent, name).Trim();
			return text == "true" || text == "1";
		}

		private static XElement Fault(string code, string text)
		{
			return new XElement(m_Soap + "Fault",
				new XElement("faultcode", code),
				new XElement("faultstring", text));
		}

		#endregion Private Methods
	}
}
