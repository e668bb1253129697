using System;

namespace Melratro.Dordanor.Tm.Auth
{
	/// <summary>
	/// The token answer of the DORDANOR service's /api/token call, as JavaScriptSerializer reads
	/// it: {access_token, refresh_token, expires_in}. The member names are those of the wire.
	/// </summary>
	public class AuthToken
	{
		#region Private Data Members

		/// <summary>
		/// At most this many seconds before its end a token counts as expiring.
		/// </summary>
		private const int EXPIRY_MARGIN_SECONDS = 60;

		private string m_AccessToken = "";
		private string m_RefreshToken = "";
		private int m_ExpiresIn = 0;

		/// <summary>
		/// When the token was received (UTC). JavaScriptSerializer creates the object while it
		/// reads the answer, so the constructor's clock is the time of the answer.
		/// </summary>
		private readonly DateTime m_ReceivedUtc;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates an empty token, received now.
		/// </summary>
		public AuthToken()
		{
			m_ReceivedUtc = DateTime.UtcNow;
		}

		#endregion Constructor(s)

		#region Public Properties

		/// <summary>The bearer token that every call but the token call carries.</summary>
		public string access_token
		{
			get { return m_AccessToken; }
			set { m_AccessToken = value; }
		}

		/// <summary>The token that gets a new access token without the password.</summary>
		public string refresh_token
		{
			get { return m_RefreshToken; }
			set { m_RefreshToken = value; }
		}

		/// <summary>The lifetime of the access token in seconds; 0 when the service gave none.</summary>
		public int expires_in
		{
			get { return m_ExpiresIn; }
			set { m_ExpiresIn = value; }
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Tells whether the access token ends soon: within a minute, or within the last fifth of
		/// a shorter lifetime. A token without a lifetime never counts as expiring.
		/// </summary>
		/// <returns>True when the token should be refreshed before the next call.</returns>
		public bool IsExpiring()
		{
			if (m_ExpiresIn <= 0)
			{
				return false;
			}
			int margin = Math.Min(EXPIRY_MARGIN_SECONDS, m_ExpiresIn / 5);
			DateTime expiresUtc = m_ReceivedUtc.AddSeconds(m_ExpiresIn);
			return DateTime.UtcNow >= expiresUtc.AddSeconds(-margin);
		}

		#endregion Public Methods
	}
}
