// STAND-IN: a logged-in Information Exchange session, the same for the FTP interface and the web
// service: the mailbox, and what the Information Exchange commands (SITE) set.
using System;
using System.Collections.Generic;

namespace InfoExchange
{
	/// <summary>
	/// The state of one mailbox's session and its Information Exchange commands.
	/// </summary>
	public class MailboxSession
	{
		#region Constants

		private const string PASSTHRU_SDILSTD = "passthru s sdilstd";

		#endregion Constants

		#region Private Data Members

		private readonly Store m_Store;
		private readonly string m_Mailbox;
		private bool m_WantsReceipts = false;
		private string m_EdiClass = Store.NO_EDI_CLASS;
		private bool m_EdiAliasOnly = false;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Starts the session of a mailbox that logged in.
		/// </summary>
		/// <param name="store">The store.</param>
		/// <param name="mailbox">ACCOUNT.USERID as the store gave it.</param>
		public MailboxSession(Store store, string mailbox)
		{
			m_Store = store;
			m_Mailbox = mailbox;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>The mailbox, ACCOUNT.USERID.</summary>
		public string Mailbox
		{
			get { return m_Mailbox; }
		}

		/// <summary>True after "site msgrcpts d": the session's sends ask for delivery receipts.</summary>
		public bool WantsReceipts
		{
			get { return m_WantsReceipts; }
		}

		/// <summary>The EDI class of "site ediclass": "*none*", "" or a class.</summary>
		public string EdiClass
		{
			get { return m_EdiClass; }
		}

		/// <summary>True after "site edialiasonly on".</summary>
		public bool EdiAliasOnly
		{
			get { return m_EdiAliasOnly; }
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Runs an Information Exchange command, with or without its leading "site".
		/// </summary>
		/// <returns>The reply text.</returns>
		/// <exception cref="StoreException">The command is refused.</exception>
		public string SiteCommand(string command)
		{
			string text = (command ?? "").TrimStart();
			if (text.StartsWith("site ", StringComparison.OrdinalIgnoreCase))
			{
				text = text.Substring(5).TrimStart();
			}
			string lower = text.ToLowerInvariant();

			if (lower.StartsWith(PASSTHRU_SDILSTD, StringComparison.Ordinal))
			{
				int open = text.IndexOf('\'');
				int close = text.LastIndexOf('\'');
				if (open < 0 || close <= open)
				{
					throw new StoreException("SDILSTD request without its quoted text.");
				}
				return m_Store.DefineList(m_Mailbox, text.Substring(open + 1, close - open - 1));
			}

			string[] words = lower.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string verb = words.Length > 0 ? words[0] : "";
			string argument = words.Length > 1 ? words[1] : "";
			switch (verb)
			{
				case "msgrcpts":
					m_WantsReceipts = argument == "d";
					return m_WantsReceipts ? "Delivery receipts will be requested." : "No delivery receipts.";
				case "ediclass":
					m_EdiClass = text.Length > verb.Length ? text.Substring(verb.Length).Trim() : "";
					return "EDI class " + (m_EdiClass.Length > 0 ? m_EdiClass : "(blank)") + ".";
				case "edialiasonly":
					m_EdiAliasOnly = argument == "on";
					return "EDI alias only " + argument + ".";
				case "edicrlf":
					// The bytes are kept as they came.
				case "liststyle":
					return verb + " " + argument + " accepted.";
				default:
					throw new StoreException("Unknown SITE command: " + text);
			}
		}

		/// <summary>
		/// Sends a file of this session's mailbox (see Store.Send); the session's receipt request
		/// is kept with each message.
		/// </summary>
		/// <returns>The message IDs, one per receiving mailbox.</returns>
		public List<string> Send(MessageRecord message, byte[] content, bool aliasOnly)
		{
			string[] names = m_Mailbox.Split('.');
			message.SendAccount = names[0];
			message.SendUserID = names[1];
			message.ReceiptWanted = m_WantsReceipts;
			return m_Store.Send(message, content, aliasOnly);
		}

		#endregion Public Methods
	}
}
