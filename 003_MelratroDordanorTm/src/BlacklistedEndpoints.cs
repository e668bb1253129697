namespace Melratro.Dordanor.Tm
{
	using System;
	using System.Collections;
	using System.Configuration;

	/// <summary>
	/// The list of retired server addresses. TMSite marks a site whose ServerAddress is on the list
	/// (TMSite.Blacklisted): a session does not connect to it and logs that the site is no longer
	/// supported, and the site settings and the mailbox screen refuse it. The list is the
	/// appSettings key "BlacklistedEndpoints", its addresses separated by ';' or ','. A missing key
	/// means an empty list.
	/// </summary>
	///     <threadsafety static="true" instance="false"/>
	public class BlacklistedEndpoints
	{
		#region Private member variables

		/// <summary>
		/// The appSettings key that holds the retired addresses.
		/// </summary>
		private const string BlacklistedEndpointsKey = "BlacklistedEndpoints";

		/// <summary>
		/// The characters that separate the addresses in the setting.
		/// </summary>
		private static readonly char[] m_Separators = new char[] { ';', ',' };

		/// <summary>
		/// The retired addresses, trimmed, without empty entries.
		/// </summary>
		private ArrayList m_Endpoints;

		#endregion

		#region Constructor

		/// <summary>
		/// Reads the list from the application configuration.
		/// </summary>
		public BlacklistedEndpoints()
		{
			m_Endpoints = ReadEndpoints();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Tells whether a server address is a retired one. The address and the entries are
		/// compared trimmed and without case; a null or blank address is never retired.
		/// </summary>
		/// <param name="serverAddress">The server address of a site.</param>
		/// <returns>True when the address is on the list.</returns>
		public bool IsBlacklisted(string serverAddress)
		{
			if (serverAddress == null)
			{
				return false;
			}

			string address = serverAddress.Trim();
			if (address.Length == 0)
			{
				return false;
			}

			foreach (string endpoint in m_Endpoints)
			{
				if (string.Compare(endpoint, address, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Reads and splits the setting. AppSettingsReader throws InvalidOperationException for a
		/// key that is not there; that, and an empty value, give an empty list.
		/// </summary>
		/// <returns>The trimmed, non-empty entries.</returns>
		private static ArrayList ReadEndpoints()
		{
			ArrayList endpoints = new ArrayList();
			string setting = null;

			try
			{
				AppSettingsReader settingsReader = new AppSettingsReader();
				setting = (string)settingsReader.GetValue(BlacklistedEndpointsKey, typeof(string));
			}
			catch (InvalidOperationException)
			{
				setting = null;
			}

			if (setting != null)
			{
				foreach (string entry in setting.Split(m_Separators))
				{
					string endpoint = entry.Trim();
					if (endpoint.Length > 0)
					{
						endpoints.Add(endpoint);
					}
				}
			}
			return endpoints;
		}

		#endregion
	}
}
