using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Implements the ISessionLoggable interface.
	 * This object allows the caller to create a detail log to store on the SessionLogger.
	 */
	public class SessionDetailLog : ISessionLoggable
	{
		private string m_LogText;
		private string m_TypeNumber;

		public SessionDetailLog(string logText)
		{
			// these values cause problems in session logs for property window and history window and possibly TF/ZS
			m_LogText = logText.Replace("\n", " "); 
			m_LogText = m_LogText.Replace("\r", " ");
			m_LogText = m_LogText.Replace("\t", " ");

			// Detail text is indented by three spaces, which sets it apart from summary lines of
			// type 1.
			m_LogText = "   " + m_LogText;
			m_TypeNumber = "2";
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
