/*
 * Declares the calls a session display receives: start time, mailbox, transfer and status text,
 * then completion with cancel flag and end time.
 */
using System;

namespace Melratro.Dordanor.Tm.SessionUIControl
{
	/// <summary>Interface used when controling a session UI</summary>
	public interface ISessionControllable
	{
    void StartTimeDisplay(DateTime dateStarted);
		void MailboxDisplay(string text);
		void FileTransferStatusDisplay(string text);
		void StatusDisplay(string text);
    void SetComplete(bool canceled, DateTime dateComplete);
  }      
} 
