using System;
using System.Net;
using System.Net.Http;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Makes the HTTP clients of the DORDANOR calls: the user's proxy settings (saved by the
	/// Proxy Settings screen in the user configuration) and the general timeout. The Information
	/// Exchange web service takes the same proxy.
	/// </summary>
	public sealed class TMFileTransferHelper
	{
		#region Constants

		/// <summary>
		/// The timeout of one DORDANOR call in milliseconds, as DORDANORServiceManager's
		/// DORDANOR_GENERAL_TIMEOUT.
		/// </summary>
		internal const int DORDANOR_GENERAL_TIMEOUT = 120000;

		#endregion Constants

		#region Constructor(s)

		private TMFileTransferHelper()
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Creates an HTTP client with the general timeout that goes through the proxy of the
		/// user configuration when UseProxyServer is "true", and straight to the server
		/// otherwise. With ProxyNTLM the proxy gets the logged-on user's credentials, else the
		/// ProxyUserID, ProxyPassword and ProxyDomain when a user ID is set. The caller disposes
		/// the client.
		/// </summary>
		/// <returns>A new HTTP client.</returns>
		public static HttpClient GetHttpClient()
		{
			HttpClientHandler handler = new HttpClientHandler();
			handler.Proxy = GetConfiguredProxy();
			handler.UseProxy = (handler.Proxy != null);

			HttpClient client = new HttpClient(handler, true);
			client.Timeout = TimeSpan.FromMilliseconds(DORDANOR_GENERAL_TIMEOUT);
			return client;
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Builds the proxy of the user configuration.
		/// </summary>
		/// <returns>The proxy, or null when no proxy is to be used.</returns>
		internal static IWebProxy GetConfiguredProxy()
		{
			if (TMUserConfigManager.GetConfigValue("UseProxyServer").Trim().ToLower() != "true")
			{
				return null;
			}

			WebProxy proxy = new WebProxy(TMUserConfigManager.GetConfigValue("ProxyAddress").Trim(), Convert.ToInt32(TMUserConfigManager.GetConfigValue("ProxyPort")));
			if (TMUserConfigManager.GetConfigValue("ProxyNTLM").Trim().ToLower() == "true")
			{
				proxy.UseDefaultCredentials = true;
			}
			else
			{
				string userID = TMUserConfigManager.GetConfigValue("ProxyUserID");
				if (userID.Length > 0)
				{
					proxy.Credentials = new NetworkCredential(userID, TMUserConfigManager.GetConfigValue("ProxyPassword"), TMUserConfigManager.GetConfigValue("ProxyDomain"));
				}
			}
			return proxy;
		}

		#endregion Internal Methods
	}
}
