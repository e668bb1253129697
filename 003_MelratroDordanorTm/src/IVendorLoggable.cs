namespace Melratro.Dordanor.Tm
{
	/// <summary>Interface used when writing a vendor log.</summary>
	public interface IVendorLoggable
	{
		/// <summary>
		/// Pairs the log text with a record code string for the vendor log.
		/// </summary>
		string GetLogItemText();
		string GetRecordCode();
	}
}
