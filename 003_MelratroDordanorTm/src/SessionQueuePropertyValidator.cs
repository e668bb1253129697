/*
 * Static guards that check a Group, Mailbox, ReceiveClass, SendClass or SendProfile before it is
 * used. Each method tests the object's required strings in a fixed order and throws at the first
 * one that is null or empty, so a single call reports one problem at most. The exception's
 * parameter name is always the object argument, and the message names the property. The class
 * holds no state.
 */
using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * This class checks the various types of queues for empty properties. If the a property is blank,
	 * an argument exception is thrown. If the object passed into one of these functions is null,
	 * an ArgumentNullException is thrown.
	 */
	internal sealed class SessionQueuePropertyValidator
	{
		/// <summary>
		/// Private constructor stops anyone creating an instance.
		/// </summary>
		private SessionQueuePropertyValidator()
		{
		}
		//--------------------- checks properties ------------------------
		public static void CheckGroupProperties(Group currentGroup)
		{
			if (currentGroup == null)
			{
				throw new ArgumentNullException("currentGroup", "The parameter cannot be null.");
			}
			string groupCode = currentGroup.GroupCode;
			// The test is only null or Length == 0. A code made of spaces passes these checks, so
			// any trimming has to happen before the call.
			if (groupCode == null || groupCode.Length == 0)
			{
				throw new ArgumentException("Group does not have a valid code.", "currentGroup");
			}
			return;
		}//end CheckGroupProperties
		public static void CheckMailboxProperties(Mailbox currentBox)
		{
			if (currentBox == null)
			{
				throw new ArgumentNullException("currentBox", "The parameter cannot be null.");
			}
			// Mailbox fields are checked in the order account, userID, password, site. When
			// several are empty, only the account is reported.
			string account = currentBox.Account;
			if (account == null || account.Length == 0)
			{
				throw new ArgumentException("Mailbox does not have a valid account.", "currentBox");
			}
			string userID = currentBox.UserID;
			if (userID == null || userID.Length == 0)
			{
				throw new ArgumentException("Mailbox does not have a valid userID.", "currentBox");
			}
			string password = currentBox.Password;
			if (password == null || password.Length == 0)
			{
				throw new ArgumentException("Mailbox does not have a valid password.", "currentBox");
			}
			string siteCode = currentBox.SiteCode;
			if (siteCode == null || siteCode.Length == 0)
			{
				throw new ArgumentException("Mailbox does not have a valid site.", "currentBox");
			}
			return;
		}//end CheckMailboxProperties
		public static void CheckRecvClassProperties(ReceiveClass currentRecvClass)
		{
			if (currentRecvClass == null)
			{
				throw new ArgumentNullException("currentRecvClass", "The parameter cannot be null.");
			}
			string classCode = currentRecvClass.ClassCode;
			if (classCode == null || classCode.Length == 0)
			{
				throw new ArgumentException("Receive Class does not have a valid class code.", "currentRecvClass");
			}
			// A receive class also needs a save behavior, which the send class check does not ask
			// for. Both classes need a local path, class code and batch mode.
			string localPath = currentRecvClass.LocalPath;
			if (localPath == null || localPath.Length == 0)
			{
				throw new ArgumentException("Receive Class does not have a valid local path.", "currentRecvClass");
			}
			string saveBehavior = currentRecvClass.SaveBehavior;
			if (saveBehavior == null || saveBehavior.Length == 0)
			{
				throw new ArgumentException("Receive Class does not have a valid save behavior.", "currentRecvClass");
			}
			string batchMode = currentRecvClass.BatchMode;
			if (batchMode == null || batchMode.Length == 0)
			{
				throw new ArgumentException("Receive Class does not have a valid batch mode.", "currentRecvClass");
			}
			return;
		}//end CheckRecvClassProperties
		public static void CheckSendClassProperties(SendClass currentSendClass)
		{
			if (currentSendClass == null)
			{
				throw new ArgumentNullException("currentSendClass", "The parameter cannot be null.");
			}
			string localPath = currentSendClass.LocalPath;
			if (localPath == null || localPath.Length == 0)
			{
				throw new ArgumentException("Send Class does not have a valid local path.", "currentSendClass");
			}
			string classCode = currentSendClass.ClassCode;
			if (classCode == null || classCode.Length == 0)
			{
				throw new ArgumentException("Send Class does not have a valid class code.", "currentSendClass");
			}
			string batchMode = currentSendClass.BatchMode;
			if (batchMode == null || batchMode.Length == 0)
			{
				throw new ArgumentException("Send Class does not have a valid batch mode.", "currentSendClass");
			}
			return;
		}//end CheckSendClassProperties
		/// <summary>
		/// A SendProfile built only with its constructor fails at the ID check, because the
		/// constructor sets every string to "". Profiles made by SendProfileCreator get a GUID or
		/// bracketed ID first.
		/// </summary>
		public static void CheckSendProfileProperties(SendProfile currentSendProfile)
		{
			if (currentSendProfile == null)
			{
				throw new ArgumentNullException("currentSendProfile", "The parameter cannot be null.");
			}
			string id = currentSendProfile.ID;
			if (id == null || id.Length == 0)
			{
				throw new ArgumentException("Send Profile does not have a valid ID.", "currentSendProfile");
			}
			// The ClassCode setter trims its value. A class code of "   " is stored as "" and is
			// rejected here.
			string classCode = currentSendProfile.ClassCode;
			if (classCode == null || classCode.Length == 0)
			{
				throw new ArgumentException("Send Profile does not have a valid class code.", "currentSendProfile");
			}
			string dataFilePath = currentSendProfile.DataFilePath;
			if (dataFilePath == null || dataFilePath.Length == 0)
			{
				throw new ArgumentException("Send Profile does not have a valid data file path.", "currentSendProfile");
			}
			// SendProfileCreator stores the base incoming file or the XFR file as the trigger
			// path.
			string triggerFilePath = currentSendProfile.TriggerFilePath;
			if (triggerFilePath == null || triggerFilePath.Length == 0)
			{
				throw new ArgumentException("Send Profile does not have a valid trigger file path.", "currentSendProfile");
			}
			// EDI profiles skip the receive account and userID checks. The EDI parse sets
			// ReceiveAccount to "edi" but leaves ReceiveUserID as "", which would otherwise fail
			// at 733.
			if (!currentSendProfile.EDI)
			{
				string account = currentSendProfile.ReceiveAccount;
				if (account == null || account.Length == 0)
				{
					throw new ArgumentException("Send Profile does not have a valid receive account.", "currentSendProfile");
				}
				string userID = currentSendProfile.ReceiveUserID;
				if (userID == null || userID.Length == 0)
				{
					throw new ArgumentException("Send Profile does not have a valid receive userID.", "currentSendProfile");
				}
			}//end if not EDI
			return;
		}//end CheckSendProfileProperties
	}
}
