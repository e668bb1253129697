using System;
using System.IO;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Use this to add log lines to the session log. This class also strings new lines, carriage returns and tabs.
	 */
	internal sealed class SessionLogHelper
	{
		private SessionLogHelper()
		{
		}
		/*
		 * Adds a log item to the session log. This constructs the log line from a SessionLoggable object.
		 * The class constructs the entire line. Use this function when you don't want to use one of the 
		 * other functions.
		 */
		public static void AddSessionLogItem(StreamWriter sessionLog, ISessionLoggable logItem)
		{
			// The line is the type number, then the bracketed local long time, then the text, with
			// no separators; detail text arrives already indented by three spaces.
			string typeNum = logItem.GetTypeNumber();
			string text = logItem.GetLogItemText();
			// The timestamp uses the current culture's long time format, so its width varies with
			// the machine's settings.
			string timeStamp = "[" + System.DateTime.Now.ToLongTimeString() + "]";
			string logLine = typeNum + timeStamp + text;
			sessionLog.WriteLine(logLine);
		}
		/*
		 * Enters the text for a detail log record. 
		 */
		public static void AddDetailLog(StreamWriter sessionLog, string text)
		{
			// Newlines, carriage returns and tabs are replaced with spaces here, so each call
			// writes exactly one line.
			SessionDetailLog detailLog = new SessionDetailLog(text);
			AddSessionLogItem(sessionLog, detailLog);
		}
		/*
		 * Enters the text for a summary log record.
		 */
		public static void AddSummaryLog(StreamWriter sessionLog, string text)
		{
			SessionSummaryLog summaryLog = new SessionSummaryLog(text);
			AddSessionLogItem(sessionLog, summaryLog);
		}
	}
}
