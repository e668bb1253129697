// STAND-IN: the DORDANOR exchange service (HTTPS REST with tokens), which this machine cannot
// reach. It speaks the contract of shared/DESIGN.md ("DORDANOR REST contract") that the engine's
// DORDANORRestFileTransfer, AuthService and DORDANORServiceManager call:
//   POST   /api/token                          form grant_type=password|refresh_token -> token
//   GET    /api/mailboxes/{A}.{U}/routes       [{"fileRoute":"ACCT.USER"}]
//   POST   /api/mailboxes/{A}.{U}/session      start; 409 while another login holds the mailbox
//   DELETE /api/mailboxes/{A}.{U}/session      finish (204)
//   GET    /api/mailboxes/{A}.{U}/inbox        waiting file records
//   GET    /api/mailboxes/{A}.{U}/inbox/{id}   the bytes; the record then goes to the sender's acks
//   POST   /api/mailboxes/{A}.{U}/outbox       X-File-Record: record JSON, body: the bytes
//   GET    /api/mailboxes/{A}.{U}/acks         records of sent files that their receivers took
//   DELETE /api/mailboxes/{A}.{U}/acks/{id}    acknowledge (204)
// Every call but the token needs "Authorization: Bearer" with a token of that mailbox (else 401).
// Tokens and sessions live in memory; a session is held until its DELETE. Runs in its folder
// (run.sh): https://127.0.0.1:8443, mailboxes.json, cert/localhost.crt and .key; files in store/
// or --store DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace DordanorService
{
	/// <summary>
	/// The web app and its calls.
	/// </summary>
	public static class Program
	{
		#region Private Data Members

		private const string FILE_RECORD_HEADER = "X-File-Record";
		private const int TOKEN_SECONDS = 3600;

		/// <summary>A token: whose, which login (kept across refreshes) and until when.</summary>
		private class Grant
		{
			public string Mailbox;
			public string LoginId;
			public DateTime ExpiresUtc;
		}

		private static readonly object m_Lock = new object();
		private static readonly Dictionary<string, Grant> m_AccessTokens = new Dictionary<string, Grant>();
		private static readonly Dictionary<string, Grant> m_RefreshTokens = new Dictionary<string, Grant>();
		/// <summary>The login that holds each mailbox's session.</summary>
		private static readonly Dictionary<string, string> m_Sessions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private static Store m_Store;

		#endregion Private Data Members

		#region Main

		public static void Main(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			string home = builder.Environment.ContentRootPath;
			m_Store = new Store(Path.Combine(home, "mailboxes.json"), Path.GetFullPath(builder.Configuration["store"] ?? Path.Combine(home, "store")));
			X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(Path.Combine(home, "cert", "localhost.crt"), Path.Combine(home, "cert", "localhost.key"));
			builder.WebHost.UseUrls("https://127.0.0.1:8443");
			builder.WebHost.ConfigureKestrel(kestrel =>
			{
				kestrel.Limits.MaxRequestBodySize = null;
				kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate);
			});

			WebApplication app = builder.Build();
			MapCalls(app);
			app.Run();
		}

		#endregion Main

		#region Calls

		private static void MapCalls(WebApplication app)
		{
			app.MapPost("/api/token", async (HttpContext context) =>
			{
				IFormCollection form = await context.Request.ReadFormAsync();
				string grantType = form["grant_type"];
				if (grantType == "password")
				{
					MailboxEntry box = m_Store.Find(form["username"]);
					if (box == null || box.Password != (string)form["password"])
					{
						return Results.Json(new Dictionary<string, string> { { "error", "invalid_grant" } }, statusCode: StatusCodes.Status401Unauthorized);
					}
					return IssueToken(box.Mailbox, NewToken());
				}
				if (grantType == "refresh_token")
				{
					Grant grant;
					lock (m_Lock)
					{
						string refreshToken = form["refresh_token"];
						if (refreshToken == null || !m_RefreshTokens.Remove(refreshToken, out grant))
						{
							grant = null;
						}
					}
					if (grant == null)
					{
						return Results.Json(new Dictionary<string, string> { { "error", "invalid_grant" } }, statusCode: StatusCodes.Status401Unauthorized);
					}
					return IssueToken(grant.Mailbox, grant.LoginId);
				}
				return Fail(StatusCodes.Status400BadRequest, "grant_type must be password or refresh_token.");
			});

			app.MapGet("/api/mailboxes/{mailbox}/routes", (HttpContext context, string mailbox) =>
			{
				MailboxEntry box;
				Grant grant;
				IResult refused = Authorize(context, mailbox, false, out box, out grant);
				return refused ?? Json(box.Routes.Select(r => new Dictionary<string, string> { { "fileRoute", r } }).ToList());
			});

			app.MapPost("/api/mailboxes/{mailbox}/session", (HttpContext context, string mailbox) =>
			{
				MailboxEntry box;
				Grant grant;
				IResult refused = Authorize(context, mailbox, false, out box, out grant);
				if (refused != null)
				{
					return refused;
				}
				lock (m_Lock)
				{
					string holder;
					if (m_Sessions.TryGetValue(box.Mailbox, out holder) && holder != grant.LoginId)
					{
						return Fail(StatusCodes.Status409Conflict, "The mailbox " + box.Mailbox + " is held by another session.");
					}
					m_Sessions[box.Mailbox] = grant.LoginId;
				}
				return Results.NoContent();
			});

			app.MapDelete("/api/mailboxes/{mailbox}/session", (HttpContext context, string mailbox) =>
			{
				MailboxEntry box;
				Grant grant;
				IResult refused = Authorize(context, mailbox, false, out box, out grant);
				if (refused != null)
				{
					return refused;
				}
				lock (m_Lock)
				{
					string holder;
					if (m_Sessions.TryGetValue(box.Mailbox, out holder) && holder == grant.LoginId)
					{
						m_Sessions.Remove(box.Mailbox);
					}
				}
				return Results.NoContent();
			});

			app.MapGet("/api/mailboxes/{mailbox}/inbox", (HttpContext context, string mailbox) =>
			{
				MailboxEntry box;
				Grant grant;
				return Authorize(context, mailbox, true, out box, out grant) ?? Json(m_Store.List(box, false));
			});

			app.MapGet("/api/mailboxes/{mailbox}/inbox/{fileId}", async (HttpContext context, string mailbox, string fileId) =>
			{
				MailboxEntry box;
				Grant grant;
				IResult refused = Authorize(context, mailbox, true, out box, out grant);
				Tuple<FileRecord, string> found = refused == null ? m_Store.FindInbox(box, fileId) : null;
				if (refused != null || found == null)
				{
					await (refused ?? Fail(StatusCodes.Status404NotFound, "No file " + fileId + " waits for " + mailbox + ".")).ExecuteAsync(context);
					return;
				}
				using (FileStream bytes = new FileStream(found.Item2, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					context.Response.ContentType = "application/octet-stream";
					context.Response.ContentLength = bytes.Length;
					await bytes.CopyToAsync(context.Response.Body, context.RequestAborted);
				}
				await context.Response.CompleteAsync();
				m_Store.MoveToAcks(box, fileId);
			});

			app.MapPost("/api/mailboxes/{mailbox}/outbox", async (HttpContext context, string mailbox) =>
			{
				MailboxEntry box;
				Grant grant;
				IResult refused = Authorize(context, mailbox, true, out box, out grant);
				if (refused != null)
				{
					return refused;
				}
				FileRecord record;
				try
				{
					record = JsonSerializer.Deserialize<FileRecord>(context.Request.Headers[FILE_RECORD_HEADER].ToString(), Store.JsonOptions);
				}
				catch (JsonException ex)
				{
					return Fail(StatusCodes.Status400BadRequest, "The " + FILE_RECORD_HEADER + " header is no file record: " + ex.Message);
				}
				if (record == null)
				{
					return Fail(StatusCodes.Status400BadRequest, "The " + FILE_RECORD_HEADER + " header is missing.");
				}
				string receiverName = record.RecvAccount + "." + record.RecvUserID;
				MailboxEntry receiver = m_Store.Find(receiverName);
				if (receiver == null || !box.Routes.Any(r => Store.SameText(r, receiverName)))
				{
					return Fail(StatusCodes.Status403Forbidden, "The mailbox " + receiverName + " is no route of " + box.Mailbox + ".");
				}

				string temp = m_Store.NewTempPath();
				try
				{
					long length;
					using (FileStream output = new FileStream(temp, FileMode.CreateNew, FileAccess.Write))
					{
						await context.Request.Body.CopyToAsync(output, context.RequestAborted);
						length = output.Length;
					}
					string[] names = box.Mailbox.Split('.');
					string[] receiverNames = receiver.Mailbox.Split('.');
					record.SendAccount = names[0];
					record.SendUserID = names[1];
					record.RecvAccount = receiverNames[0];
					record.RecvUserID = receiverNames[1];
					record.FileID = string.IsNullOrWhiteSpace(record.FileID) ? Guid.NewGuid().ToString("N") : record.FileID;
					record.StatusDate = DateTimeOffset.UtcNow;
					if (record.IsCompressed)
					{
						record.CompressedSize = (int)Math.Min(length, int.MaxValue);
					}
					else
					{
						record.FileSize = (int)Math.Min(length, int.MaxValue);
					}
					string problem = m_Store.AddToInbox(record, receiver, temp);
					return problem == null ? Json(record) : Fail(StatusCodes.Status400BadRequest, problem);
				}
				finally
				{
					File.Delete(temp);
				}
			});

			app.MapGet("/api/mailboxes/{mailbox}/acks", (HttpContext context, string mailbox) =>
			{
				MailboxEntry box;
				Grant grant;
				return Authorize(context, mailbox, true, out box, out grant) ?? Json(m_Store.List(box, true));
			});

			app.MapDelete("/api/mailboxes/{mailbox}/acks/{fileId}", (HttpContext context, string mailbox, string fileId) =>
			{
				MailboxEntry box;
				Grant grant;
				IResult refused = Authorize(context, mailbox, true, out box, out grant);
				if (refused != null)
				{
					return refused;
				}
				return m_Store.RemoveAck(box, fileId) > 0 ? Results.NoContent() : Fail(StatusCodes.Status404NotFound, "No acknowledgment " + fileId + " for " + mailbox + ".");
			});
		}

		#endregion Calls

		#region Private Methods

		/// <summary>
		/// Checks the bearer token against the mailbox of the path, and for file calls that no other
		/// login holds the mailbox's session.
		/// </summary>
		/// <returns>Null when the call may go on, else the answer to give.</returns>
		private static IResult Authorize(HttpContext context, string mailbox, bool fileCall, out MailboxEntry box, out Grant grant)
		{
			box = m_Store.Find(mailbox);
			grant = null;
			string header = context.Request.Headers.Authorization.ToString();
			string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
			lock (m_Lock)
			{
				if (!m_AccessTokens.TryGetValue(token, out grant) || grant.ExpiresUtc < DateTime.UtcNow || box == null || !Store.SameText(grant.Mailbox, box.Mailbox))
				{
					grant = null;
					context.Response.Headers.WWWAuthenticate = "Bearer";
					return Fail(StatusCodes.Status401Unauthorized, "A valid token of mailbox " + mailbox + " is needed.");
				}
				string holder;
				if (fileCall && m_Sessions.TryGetValue(box.Mailbox, out holder) && holder != grant.LoginId)
				{
					return Fail(StatusCodes.Status409Conflict, "The mailbox " + box.Mailbox + " is held by another session.");
				}
			}
			return null;
		}

		/// <summary>
		/// Issues an access token and a refresh token for a login.
		/// </summary>
		private static IResult IssueToken(string mailbox, string loginId)
		{
			string access = NewToken();
			string refresh = NewToken();
			lock (m_Lock)
			{
				m_AccessTokens[access] = new Grant { Mailbox = mailbox, LoginId = loginId, ExpiresUtc = DateTime.UtcNow.AddSeconds(TOKEN_SECONDS) };
				m_RefreshTokens[refresh] = new Grant { Mailbox = mailbox, LoginId = loginId };
			}
			return Json(new Dictionary<string, object> { { "access_token", access }, { "refresh_token", refresh }, { "expires_in", TOKEN_SECONDS } });
		}

		private static string NewToken()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
		}

		private static IResult Fail(int status, string text)
		{
			return Results.Text(text, "text/plain", statusCode: status);
		}

		private static IResult Json(object value)
		{
			return Results.Json(value, Store.JsonOptions);
		}

		#endregion Private Methods
	}
}
