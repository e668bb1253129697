namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// The configuration screens that frmConfig opens on; each value is the index of its tab.
	/// </summary>
	public sealed class ConfigType
	{
		#region Public Constants

		/// <summary>The Mailboxes tab.</summary>
		public const int Mailbox = 0;

		/// <summary>The Send Classes tab.</summary>
		public const int SendClass = 1;

		/// <summary>The Receive Classes tab.</summary>
		public const int ReceiveClass = 2;

		/// <summary>The DORDANOR Trading Partners tab.</summary>
		public const int TradingPartner = 3;

		/// <summary>The dial profiles, which have no tab of their own.</summary>
		public const int DialProfile = 4;

		#endregion Public Constants

		#region Constructor(s)

		private ConfigType()
		{
		}

		#endregion Constructor(s)
	}
}
