using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implements the ISessionLoggable interface.
	 * This object allows the caller to create a summary log to store on the SessionLogger.
	 */
	public class SessionSummaryLog : ISessionLoggable
	{
		private string m_LogText;
		private string m_TypeNumber;

		public SessionSummaryLog(string logText)
		{
			// Summary lines are not indented, unlike detail lines.
			m_LogText = logText.Replace("\n", " ");
			m_LogText = m_LogText.Replace("\r", " ");
			m_LogText = m_LogText.Replace("\t", " ");
			m_TypeNumber = "1";
		}
		/*
		 * Implements the ISessionLoggable interface.
		 */
		public string GetLogItemText()
		{
			return m_LogText;
		}
		/*
		 * Implements the ISessionLoggable interface.
		 */
		public string GetTypeNumber()
		{
			return m_TypeNumber;
		}
	}
}
