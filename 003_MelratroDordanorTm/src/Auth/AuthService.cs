using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Script.Serialization;

namespace Melratro.Dordanor.Tm.Auth
{
	/// <summary>
	/// Gets the tokens of the DORDANOR service: POST https://{server}/api/token with a form of
	/// grant_type=password (log in) or grant_type=refresh_token (refresh). The answer is
	/// {access_token, refresh_token, expires_in}; 401 means the credentials were refused.
	/// </summary>
	public class AuthService
	{
		#region Private Data Members

		private const string TOKEN_URL_FORMAT = "https://{0}/api/token";

		private readonly int m_TimeoutMs;
		private readonly string m_ServerAddress;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the service for a DORDANOR server.
		/// </summary>
		/// <param name="timeoutMs">The timeout of one token call in milliseconds.</param>
		/// <param name="serverAddress">The DORDANOR site's ServerAddress (host, or host:port).</param>
		public AuthService(int timeoutMs, string serverAddress)
		{
			m_TimeoutMs = timeoutMs;
			m_ServerAddress = serverAddress;
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Logs a mailbox in with its password.
		/// </summary>
		/// <param name="userName">The mailbox name, ACCOUNT.USERID.</param>
		/// <param name="password">The mailbox's password.</param>
		/// <param name="cancelToken">Ends the call; it then throws OperationCanceledException.</param>
		/// <returns>The new token.</returns>
		public AuthToken GetAccessToken(string userName, string password, CancellationToken cancelToken)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			form.Add("grant_type", "password");
			form.Add("username", userName);
			form.Add("password", password ?? "");
			return RequestToken(form, "log in as " + userName, cancelToken);
		}

		/// <summary>
		/// Gets a new access token for a refresh token.
		/// </summary>
		/// <param name="refreshToken">The refresh_token of the last token.</param>
		/// <returns>The new token.</returns>
		public AuthToken RefreshAccessToken(string refreshToken)
		{
			return RefreshAccessToken(refreshToken, CancellationToken.None);
		}

		/// <summary>
		/// Gets a new access token for a refresh token.
		/// </summary>
		/// <param name="refreshToken">The refresh_token of the last token.</param>
		/// <param name="cancelToken">Ends the call; it then throws OperationCanceledException.</param>
		/// <returns>The new token.</returns>
		public AuthToken RefreshAccessToken(string refreshToken, CancellationToken cancelToken)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			form.Add("grant_type", "refresh_token");
			form.Add("refresh_token", refreshToken);
			return RequestToken(form, "refresh the token", cancelToken);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Posts the form to the token URL and reads the token of the answer.
		/// </summary>
		/// <param name="form">The form fields.</param>
		/// <param name="action">What the call does, for the error messages.</param>
		/// <param name="cancelToken">Ends the call.</param>
		/// <returns>The token.</returns>
		private AuthToken RequestToken(Dictionary<string, string> form, string action, CancellationToken cancelToken)
		{
			Uri tokenUri = new Uri(string.Format(TOKEN_URL_FORMAT, m_ServerAddress));
			using (HttpClient client = TMFileTransferHelper.GetHttpClient())
			{
				client.Timeout = TimeSpan.FromMilliseconds(m_TimeoutMs);
				string json;
				using (FormUrlEncodedContent content = new FormUrlEncodedContent(form))
				using (HttpResponseMessage response = client.PostAsync(tokenUri, content, cancelToken).GetAwaiter().GetResult())
				{
					json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					if (response.StatusCode == HttpStatusCode.Unauthorized)
					{
						throw new TransferManagerException("The DORDANOR service at " + m_ServerAddress + " refused the credentials: unable to " + action + ".");
					}
					if (!response.IsSuccessStatusCode)
					{
						throw new TransferManagerException("Unable to " + action + " at the DORDANOR service " + m_ServerAddress + ": " + (int)response.StatusCode + " " + response.ReasonPhrase + ".");
					}
				}
				return new JavaScriptSerializer().Deserialize<AuthToken>(json);
			}
		}

		#endregion Private Methods
	}
}
