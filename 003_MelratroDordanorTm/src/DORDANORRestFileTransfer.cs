using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

using Melratro.Dordanor.Tm.Auth;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// The transfer of a DORDANOR mailbox over the DORDANOR REST service at
	/// https://{site's ServerAddress}. The mailbox logs in for a token, then holds a session on
	/// the mailbox (409 Conflict while another session holds it) for the list, receive, send
	/// and acknowledge calls under /api/mailboxes/{ACCOUNT}.{USERID}/. File records are the
	/// DORDANORFile wire records, read with JavaScriptSerializer; a received file moves on the
	/// service to its sender's ack box, so no separate "received" call is made.
	/// </summary>
	public class DORDANORRestFileTransfer : TMFileTransfer
	{
		#region Private Data Members

		/// <summary>The scheme of every DORDANOR call; the service is HTTPS only.</summary>
		private const string URL_SCHEME = "https://";

		/// <summary>The request header that carries a sent file's record as JSON.</summary>
		private const string FILE_RECORD_HEADER = "X-File-Record";

		/// <summary>The class that stands for an explicit blank over class.</summary>
		private const string BLANK_OVER_CLASS = "Z*BLK*Z";

		private HttpClient m_Client = null;
		private DORDANORUser m_User = null;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the transfer for a mailbox of a DORDANOR site.
		/// </summary>
		/// <param name="site">The mailbox's DORDANOR site.</param>
		public DORDANORRestFileTransfer(TMSite site) : base(site)
		{
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>The DORDANOR service lists the sent files that partners received.</summary>
		public override bool AcksSupported
		{
			get { return true; }
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Releases the HTTP client and the abort signal.
		/// </summary>
		public override void Dispose()
		{
			if (m_Client != null)
			{
				m_Client.Dispose();
				m_Client = null;
			}
			base.Dispose();
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Logs the mailbox in for a token (POST /api/token) and starts the mailbox session
		/// (POST .../session).
		/// </summary>
		/// <param name="mailbox">The mailbox, with its plain-text Password.</param>
		/// <param name="sessionLog">The session's log; may be null.</param>
		protected override void StartMailboxSession(Mailbox mailbox, StreamWriter sessionLog)
		{

			if (sessionLog != null)
			{
				SessionLogHelper.AddDetailLog(sessionLog, "   Connecting to the DORDANOR service at " + URL_SCHEME + Site.ServerAddress + " as mailbox " + mailbox.Account + "." + mailbox.UserID + "...");
			}

			if (m_Client == null)
			{
				m_Client = TMFileTransferHelper.GetHttpClient();
			}
			m_User = new DORDANORUser();
			TMFileTransferWSEHelper.PrepareForFileTransfer(mailbox, m_User, Site.ServerAddress, AbortToken);

			using (Send(HttpMethod.Post, "session", null, null, AbortToken))
			{
			}
		}

		/// <summary>
		/// Finishes the mailbox session (DELETE .../session). After an abort the abort signal is
		/// already set; the logout then runs without it (within the general timeout), so that the
		/// mailbox is not left held on the service.
		/// </summary>
		protected override void Logout()
		{
			if (m_User == null || m_User.Token == null)
			{
				return;
			}

			CancellationToken cancelToken = AbortToken;
			if (cancelToken.IsCancellationRequested)
			{
				cancelToken = CancellationToken.None;
			}
			using (Send(HttpMethod.Delete, "session", null, null, cancelToken))
			{
			}
			m_User = null;
		}

		/// <summary>
		/// Lists the sent files that partners received (GET .../acks).
		/// </summary>
		/// <returns>The files, with the FileID that this client gave each when it sent it.</returns>
		protected override TransferFile[] ListInAckBox()
		{
			return ListFiles("acks");
		}

		/// <summary>
		/// Acknowledges a file of the ack list (DELETE .../acks/{fileId}).
		/// </summary>
		/// <param name="file">The file of the ack list.</param>
		protected override void MarkFileAsAcknowledged(TransferFile file)
		{
			using (Send(HttpMethod.Delete, "acks/" + Uri.EscapeDataString(file.FileID ?? ""), null, null, AbortToken))
			{
			}
		}

		/// <summary>
		/// Lists the files waiting in the mailbox (GET .../inbox).
		/// </summary>
		/// <returns>The waiting files.</returns>
		protected override TransferFile[] ListInBox()
		{
			return ListFiles("inbox");
		}

		/// <summary>
		/// Downloads a file (GET .../inbox/{fileId}) into a new .tmp file of the folder. The
		/// service moves the file to its sender's ack box as it hands it out. The bytes are kept
		/// as sent whatever the file's Binary flag says.
		/// </summary>
		/// <param name="file">The file of the inbox list.</param>
		/// <param name="destinationDirectory">The folder to save the file in.</param>
		/// <returns>The full path of the saved file.</returns>
		protected override string ReceiveFile(TransferFile file, string destinationDirectory)
		{
			CancellationToken cancelToken = AbortToken;
			using (HttpResponseMessage response = Send(HttpMethod.Get, "inbox/" + Uri.EscapeDataString(file.FileID ?? ""), null, null, cancelToken, HttpCompletionOption.ResponseHeadersRead))
			{
				try
				{
					// Not every framework's body stream watches the abort signal in its reads;
					// closing the answer ends such a read as well.
					using (cancelToken.Register(response.Dispose))
					using (Stream body = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
					{
						return new ReceiveFileHandler().SaveRecvStreamToTempFile(body, destinationDirectory).GetAwaiter().GetResult();
					}
				}
				catch (Exception ex) when (cancelToken.IsCancellationRequested && !(ex is OperationCanceledException))
				{
					throw new OperationCanceledException("The download of file " + file.FileID + " was aborted.", ex, cancelToken);
				}
			}
		}

		/// <summary>
		/// Sends the file found in the folder (CompressedFileName when Compressed is set, else
		/// OriginalFileName) to its receiving mailbox: POST .../outbox with the file's record as
		/// JSON in the X-File-Record header and the bytes as the body.
		/// </summary>
		/// <param name="file">The file to send; its FileID is kept by the service.</param>
		/// <param name="sendingDirectory">The folder that holds the file.</param>
		/// <returns>The FileID of the stored record; "" when the answer had none.</returns>
		protected override string SendFile(TransferFile file, string sendingDirectory)
		{
			string sendPath = GetSendFilePath(file, sendingDirectory);
			long length = new FileInfo(sendPath).Length;
			if (length > int.MaxValue)
			{
				throw new TransferManagerException("The file " + sendPath + " is too large to send to DORDANOR.");
			}

			string record = SerializeFileRecord(CreateFileRecord(file, (int)length));
			using (HttpResponseMessage response = Send(HttpMethod.Post, "outbox", record, sendPath, AbortToken))
			{
				string json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (json == null || json.Trim().Length == 0)
				{
					return "";
				}
				DORDANORFile stored = CreateSerializer().Deserialize<DORDANORFile>(json);
				if (stored == null || stored.FileID == null)
				{
					return "";
				}
				return stored.FileID;
			}
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Reads a list of file records (the inbox or the ack box).
		/// </summary>
		/// <param name="box">"inbox" or "acks".</param>
		/// <returns>The files.</returns>
		private TransferFile[] ListFiles(string box)
		{
			string json;
			using (HttpResponseMessage response = Send(HttpMethod.Get, box, null, null, AbortToken))
			{
				json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
			}

			List<TransferFile> files = new List<TransferFile>();
			if (json != null && json.Trim().Length > 0)
			{
				List<DORDANORFile> records = CreateSerializer().Deserialize<List<DORDANORFile>>(json);
				if (records != null)
				{
					foreach (DORDANORFile record in records)
					{
						if (record != null)
						{
							files.Add(CreateTransferFile(record));
						}
					}
				}
			}
			return files.ToArray();
		}

		/// <summary>
		/// Sends one call on the mailbox with the current token, refreshed first when it is
		/// expiring; after a 401 the token is renewed and the call made once more.
		/// </summary>
		/// <param name="method">The HTTP method.</param>
		/// <param name="relativePath">The path below /api/mailboxes/{ACCOUNT}.{USERID}/, escaped.</param>
		/// <param name="fileRecord">The X-File-Record header's JSON, or null.</param>
		/// <param name="contentPath">The file sent as the body, or null.</param>
		/// <param name="cancelToken">Ends the call; it then throws OperationCanceledException.</param>
		/// <returns>The successful answer, which the caller disposes.</returns>
		private HttpResponseMessage Send(HttpMethod method, string relativePath, string fileRecord, string contentPath, CancellationToken cancelToken)
		{
			return Send(method, relativePath, fileRecord, contentPath, cancelToken, HttpCompletionOption.ResponseContentRead);
		}

		/// <summary>
		/// Sends one call on the mailbox; see the overload without completion.
		/// </summary>
		/// <param name="completion">When the answer counts as arrived: its headers or all of it.</param>
		private HttpResponseMessage Send(HttpMethod method, string relativePath, string fileRecord, string contentPath, CancellationToken cancelToken, HttpCompletionOption completion)
		{
			if (m_User.Token.IsExpiring())
			{
				AuthService authService = new AuthService(TMFileTransferHelper.DORDANOR_GENERAL_TIMEOUT, Site.ServerAddress);
				m_User.Token = authService.RefreshAccessToken(m_User.Token.refresh_token, cancelToken);
			}

			Uri uri = new Uri(URL_SCHEME + Site.ServerAddress + "/api/mailboxes/" + Uri.EscapeDataString(m_User.MailboxName) + "/" + relativePath);
			HttpResponseMessage response;
			using (HttpRequestMessage request = new HttpRequestMessage(method, uri))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", m_User.Token.access_token);
				if (fileRecord != null)
				{
					request.Headers.TryAddWithoutValidation(FILE_RECORD_HEADER, fileRecord);
				}
				if (contentPath != null)
				{
					StreamContent content = new StreamContent(new FileStream(contentPath, FileMode.Open, FileAccess.Read, FileShare.Read), 81920);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
					request.Content = content;
				}

				try
				{
					response = m_Client.SendAsync(request, completion, cancelToken).GetAwaiter().GetResult();
				}
				catch (Exception ex) when (cancelToken.IsCancellationRequested && !(ex is OperationCanceledException))
				{
					// An abort that closed the connection under the call.
					throw new OperationCanceledException(method + " " + uri.AbsolutePath + " was aborted.", ex, cancelToken);
				}
			}

			if (response.IsSuccessStatusCode)
			{
				return response;
			}
			response.Dispose();
			if (response.StatusCode == HttpStatusCode.Conflict)
			{
				throw new DORDANORConcurrentMailboxException("The mailbox " + m_User.MailboxName + " is in use by another session (the DORDANOR service answered 409 Conflict to " + method + " " + uri.AbsolutePath + ").");
			}
			throw new TransferManagerException("The DORDANOR service answered " + (int)response.StatusCode + " " + response.ReasonPhrase + " to " + method + " " + uri.AbsolutePath + ".");
		}

		/// <summary>
		/// Creates the serializer for the service's JSON, without the default 2 MB limit.
		/// </summary>
		/// <returns>The serializer.</returns>
		private static JavaScriptSerializer CreateSerializer()
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			serializer.MaxJsonLength = int.MaxValue;
			return serializer;
		}

		/// <summary>
		/// Maps a wire record of a list to the session's file.
		/// </summary>
		/// <param name="record">The wire record.</param>
		/// <returns>The file.</returns>
		private static TransferFile CreateTransferFile(DORDANORFile record)
		{
			TransferFile file = new TransferFile();
			file.FileID = record.FileID ?? "";
			file.StatusDate = record.StatusDate;
			file.OriginalFileName = record.OriginalName ?? "";
			file.RemoteName = record.RemoteName ?? "";
			file.SendAccount = record.SendAccount ?? "";
			file.SendUserID = record.SendUserID ?? "";
			file.ReceiveAccount = record.RecvAccount ?? "";
			file.ReceiveUserID = record.RecvUserID ?? "";
			file.ClassCode = record.ClassCode ?? "";
			file.FileSize = record.FileSize;
			file.Compressed = record.IsCompressed;
			file.CompressedSize = record.CompressedSize;
			file.CompressedType = ParseCompressionType(record.CompressionType);
			file.EncryptKey = record.EncryptKey ?? "";
			return file;
		}

		/// <summary>
		/// Maps a file to send to its wire record. DORDANORFile has no over class, so ClassCode
		/// carries the class the receiver files it under: the over class when one is set (not
		/// blank, not the explicit blank), else the class.
		/// </summary>
		/// <param name="file">The file to send.</param>
		/// <param name="length">The length of the bytes sent.</param>
		/// <returns>The record.</returns>
		private DORDANORFile CreateFileRecord(TransferFile file, int length)
		{
			string classCode = file.OverClassCode;
			if (classCode == null || classCode.Length == 0 || classCode == BLANK_OVER_CLASS)
			{
				classCode = file.ClassCode;
			}

			DORDANORFile record = new DORDANORFile();
			record.FileID = file.FileID;
			record.OriginalName = file.OriginalFileName;
			record.RemoteName = (file.RemoteName != null && file.RemoteName.Length > 0) ? file.RemoteName : file.OriginalFileName;
			record.StatusDate = DateTime.Now;
			record.IsCompressed = file.Compressed;
			record.FileSize = file.Compressed ? file.FileSize : length;
			record.CompressedSize = file.Compressed ? length : 0;
			record.CompressionType = file.Compressed ? file.CompressedType.ToString() : CompressionType.None.ToString();
			record.SendAccount = (file.SendAccount != null && file.SendAccount.Length > 0) ? file.SendAccount : m_User.Account;
			record.SendUserID = (file.SendUserID != null && file.SendUserID.Length > 0) ? file.SendUserID : m_User.UserID;
			record.RecvAccount = file.ReceiveAccount;
			record.RecvUserID = file.ReceiveUserID;
			record.ClassCode = classCode ?? "";
			record.EncryptKey = file.EncryptKey;
			return record;
		}

		/// <summary>
		/// Writes a record as one line of JSON for the X-File-Record header: dates in ISO 8601
		/// (which both JavaScriptSerializer and other JSON readers take), and every character
		/// beyond ASCII as a \u escape, since a header is ASCII.
		/// </summary>
		/// <param name="record">The record.</param>
		/// <returns>The JSON.</returns>
		private static string SerializeFileRecord(DORDANORFile record)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (PropertyInfo property in typeof(DORDANORFile).GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = property.GetValue(record, null);
				if (value is DateTime)
				{
					value = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
				}
				values.Add(property.Name, value);
			}
			string json = CreateSerializer().Serialize(values);

			StringBuilder ascii = new StringBuilder(json.Length);
			foreach (char c in json)
			{
				if (c < ' ' || c > '~')
				{
					ascii.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				}
				else
				{
					ascii.Append(c);
				}
			}
			return ascii.ToString();
		}

		/// <summary>
		/// Reads a record's CompressionType ("None", "COMMPRESS", "ZIP", in any letter case).
		/// </summary>
		/// <param name="value">The wire value; null or unknown reads as None.</param>
		/// <returns>The compression type.</returns>
		private static CompressionType ParseCompressionType(string value)
		{
			if (value != null)
			{
				foreach (CompressionType type in Enum.GetValues(typeof(CompressionType)))
				{
					if (string.Compare(type.ToString(), value.Trim(), true, CultureInfo.InvariantCulture) == 0)
					{
						return type;
					}
				}
			}
			return CompressionType.None;
		}

		#endregion Private Methods
	}
}
