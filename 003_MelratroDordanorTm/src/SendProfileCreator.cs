using System;
using System.IO;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Send profile objects can be created in three different ways.
	 * A) There is a constructor on the SendProfile class, but it does not set any properties.
	 * B) From a base incoming file. Ie: OUTBOX\xxx.snd
	 * C) From an XFR file
	 * This class only supports B and C because there are no other ways to create send profiles.
	 */
	public class SendProfileCreator
	{
		private const string INVALID_XFR_SEND_LINE = "Invalid send line in XFR file.";

		/*
		 * Setup constructor.
		 */
		public SendProfileCreator()
		{
		}
		/*
		 * This creates a send profile from information inside a base incoming file.
		 * Parameters:
		 * file - Data file to send. Without a folder, the support path is used.
		 * account - account the file is sent to
		 * userID - userID of the account the file is sent to
		 * classCode - send class code to apply to the file.
		 * baseInPath - path of the base incoming file, stored as the trigger file.
		 * Returns:
		 * Created send profile object.
		 */
		public SendProfile CreateSendProfileFromBaseIn(string file, string account, string userID, string classCode, string baseInPath)
		{
			// The base file gives no EDI alias, over class or over site, so these are left blank
			// and EDI stays false.
			SendProfile createdSendProfile = new SendProfile();

			createdSendProfile.ClassCode = classCode;
			createdSendProfile.EDIAlias = "";
			createdSendProfile.EDI = false;
			createdSendProfile.ID = System.Guid.NewGuid().ToString();
			createdSendProfile.OverClassCode = "";
			createdSendProfile.OverSiteCode = "";
			createdSendProfile.ReceiveAccount = account;
			createdSendProfile.ReceiveUserID = userID;
			createdSendProfile.TriggerFilePath = baseInPath;

			// A bare file name such as "a.txt" has an empty directory, so it is placed in the
			// support path.
			string path = Path.GetDirectoryName(file);
			if (path == null || path.Length == 0)
			{
				path = TMUserConfigManager.GetTMSupportPath();
			}
			string fileName = Path.GetFileName(file);
			// Adds the separator only when missing, so "C:\out" and "C:\out\" both give
			// "C:\out\a.txt".
			if (!path.EndsWith(@"\"))
				createdSendProfile.DataFilePath = path + @"\" + fileName;
			else
				createdSendProfile.DataFilePath = path + fileName;
			
			return createdSendProfile;
		}//end CreateSendProfileFromBaseIn

		/*
		 * This creates a send profile object given the send class code and the full path to the XFR file.
		 * It reads the appropriate lines of the XFR file and parses it. 
		 */
		public SendProfile CreateSendProfileFromXFR(string sendClassCode, string fullXFRPath)
		{
			if (sendClassCode == null)
			{
				throw new ArgumentNullException("sendClassCode", "The parameter cannot be null.");
			}
			if (fullXFRPath == null)
			{
				throw new ArgumentNullException("fullXFRPath", "The parameter cannot be null.");
			}
			if (sendClassCode.Length == 0)
			{
				throw new ArgumentException("The parameter cannot be blank.", "sendClassCode");
			}
			if (fullXFRPath.Length == 0)
			{
				throw new ArgumentException("The parameter cannot be blank.", "fullXFRPath");
			}

			SendProfile createdSendProfile = new SendProfile();
			createdSendProfile.ClassCode = sendClassCode;
			createdSendProfile.TriggerFilePath = fullXFRPath;

			if (File.Exists(fullXFRPath))
			{
				string sendTo = "";
				string dataFilePath = "";
				string moreSendTo = "";
				string id = "";
				// The XFR file is read as line one, the send-to line; line two, the data file
				// path; and line three, optionally holding an ID in square brackets. Any later
				// lines are ignored.
				using (StreamReader reader = new StreamReader(fullXFRPath))
				{
					sendTo = reader.ReadLine();
					dataFilePath = reader.ReadLine();
					moreSendTo = reader.ReadLine();
					if (moreSendTo != null)
					{
						// For "x [ 42 ] y" the ID becomes "42"; with no brackets the ID stays
						// empty and a new GUID is used.
						int indexOpenBracket = moreSendTo.IndexOf("[");
						if (indexOpenBracket > -1)
						{
							int indexClosedBracket = moreSendTo.IndexOf("]", indexOpenBracket);
							if (indexClosedBracket > -1)
							{
								id = moreSendTo.Substring(indexOpenBracket+1, indexClosedBracket - indexOpenBracket - 1);
								id = id.Trim();
							}
						}
					}
				}
				// Runs after the reader is closed; a missing line comes back as null and is
				// rejected here.
				ValidateAndCleanXFRLine(ref sendTo, dataFilePath, fullXFRPath);
				if (id != null && id.Length > 0)
				{
					createdSendProfile.ID = id.Trim();
				}
				else
				{
					createdSendProfile.ID = System.Guid.NewGuid().ToString();
				}

				//A relative data file path is taken from the folder of the XFR file.
				if (!Path.IsPathRooted(dataFilePath))
				{
					// For "C:\q\job.xfr" and "data.txt" the path becomes "C:\q\data.txt".
					string folderPath = Path.GetDirectoryName(fullXFRPath) + @"\";
					dataFilePath = folderPath + dataFilePath;
				}

				// parse the sendTo
				createdSendProfile = ParseSendTo(createdSendProfile, sendTo);

				// The data file is checked only after the send-to line has parsed, so a bad
				// send-to line is reported first.
				if (File.Exists(dataFilePath))
				{
					createdSendProfile.DataFilePath = dataFilePath;
				}
				else
				{
					throw new TransferManagerException("The data file " + dataFilePath + " does not exist for XFR file " + fullXFRPath + ".");
				}

			}
			else
			{
				throw new TransferManagerException("The XFR file " + fullXFRPath + " does not exist.");
			}
			return createdSendProfile;
		}//end CreateSendProfileFromXFR

		private void ValidateAndCleanXFRLine(ref string sendTo, string dataFilePath, string fullXFRPath)
		{
			string exceptionMessage = "XFR file " + fullXFRPath + " is invalid.";
			if (sendTo == null || sendTo.Length == 0)
			{
				throw new TransferManagerException(exceptionMessage);
			}
			if (dataFilePath == null || dataFilePath.Length == 0)
			{
				throw new TransferManagerException(exceptionMessage);	
			}
			sendTo = sendTo.Trim();
		}//end ValidateAndCleanXFRLine
		
		/// <summary>
		/// Send-to syntax is "account.user/overclass@oversite", or "edi(alias)" or "sendedi(alias)"
		/// in place of the account part. EDI is checked first because it decides whether account
		/// parsing runs.
		/// </summary>
		private SendProfile ParseSendTo(SendProfile currentSendProfile, string sendTo)
		{
			SendProfile parsedSendProfile = currentSendProfile;
			string sendToLine = sendTo;

			CheckSendToForEDI(sendToLine, ref parsedSendProfile);
			if (!parsedSendProfile.EDI)
			{
				CheckSendToForAccount(sendToLine, ref parsedSendProfile);
			}
			CheckSendToForOverClass(sendToLine, ref parsedSendProfile);
			CheckSendToForOverSite(sendToLine, ref parsedSendProfile);

			return parsedSendProfile;
		}//end ParseSendTo

		private void CheckSendToForOverSite(string sendTo, ref SendProfile currentProfile)
		{
			// The site runs from after the @ to the / if the / comes later, else to the end;
			// "a.b@S1/C" gives "S1".
			int indexOfAt = sendTo.IndexOf("@");
			int indexClassCode = sendTo.IndexOf("/");
			int indexOfLastChar = sendTo.Length;
			int endOfStringToCopy = 0;
			if (indexOfAt > -1)
			{
				// An @ as the last character has no site and is rejected.
				if ((indexOfLastChar - 1) > indexOfAt)
				{
					endOfStringToCopy = indexOfLastChar;
					if (indexClassCode > indexOfAt)
					{
						endOfStringToCopy = indexClassCode;
					}
					// The value is stored untrimmed and its case is kept.
					string overSiteCode = sendTo.Substring(indexOfAt + 1, (endOfStringToCopy - indexOfAt - 1));
					currentProfile.OverSiteCode = overSiteCode;
				}
				else
				{
					throw new TransferManagerException(INVALID_XFR_SEND_LINE + " Trigger File:" + currentProfile.TriggerFilePath + 
						" Reason:Over site syntax invalid.");
				}
			}//end if found @
			return;
		}//end CheckSendToForOverSite

		private void CheckSendToForOverClass(string sendTo, ref SendProfile currentProfile)
		{
			int indexOfAt = sendTo.IndexOf("@");
			int indexOfSendClass = sendTo.IndexOf("/");
			int indexOfLastChar = sendTo.Length;
			int endOfStringToCopy = 0;
			if (indexOfSendClass > -1)
			{
				// For "a.b/C1@S" the class is "C1"; the setter trims it and makes it upper case.
				if ((indexOfLastChar - 1) > indexOfSendClass)
				{
					endOfStringToCopy = indexOfLastChar;
					if (indexOfAt > indexOfSendClass)
					{
						endOfStringToCopy = indexOfAt;
					}
					string overClassCode = sendTo.Substring(indexOfSendClass+1, (endOfStringToCopy-indexOfSendClass-1));
					currentProfile.OverClassCode = overClassCode;
				}
				else// we are at the end of the line
				{
					// A trailing / with nothing after it stores this marker value instead of an
					// empty class.
					currentProfile.OverClassCode = "Z*BLK*Z";
				}
			}//end if found /
			return;
		}//end CheckSendToForOverClass

		private void CheckSendToForAccount(string sendTo, ref SendProfile currentProfile)
		{
			int indexOfDot = sendTo.IndexOf(".");
			int indexOfAt = sendTo.IndexOf("@");
			int indexOfSendClass = sendTo.IndexOf("/");
			int indexOfLastChar = sendTo.Length;
			int endOfStringToCopy = indexOfLastChar;
			
			// The account is everything before the first dot, so a line without a dot, or ending
			// in one, is rejected.
			if (indexOfDot > -1)
			{
				if ((indexOfLastChar - 1) > indexOfDot)
				{
					if (indexOfAt > -1)
					{
						// An @ before the dot would cut into the account, so it is rejected.
						if (indexOfAt > indexOfDot)
						{
							endOfStringToCopy = indexOfAt;
						}
						else
						{
							throw new TransferManagerException(INVALID_XFR_SEND_LINE + " Trigger File:" + currentProfile.TriggerFilePath + 
								" Reason:Account syntax invalid.");
						}// the @ was first
					}

					if (indexOfSendClass > -1)
					{
						if (indexOfSendClass > indexOfDot)
						{
							// The user ID ends at whichever of / and @ comes first;
							// "acct.user/C@S" gives "user".
							if (indexOfAt > -1)
							{
								if (indexOfSendClass < indexOfAt)
								{
									endOfStringToCopy = indexOfSendClass;
								}
							}
							else
							{
								endOfStringToCopy = indexOfSendClass;
							}
						}
						else
						{
							throw new TransferManagerException(INVALID_XFR_SEND_LINE + " Reason:Account syntax invalid.");
						}
					}
					// we need from the beginning of the string to the dot
					string sendToAccount = sendTo.Substring(0, indexOfDot);
					
					// we need the userID from here to the endOfStringToCopy
					// take all the stuff between the dot and the end of the string to copy
					string sendToUserID = sendTo.Substring(indexOfDot+1, (endOfStringToCopy-indexOfDot-1));

					// now assign them to the current profile
					currentProfile.ReceiveAccount = sendToAccount;
					currentProfile.ReceiveUserID = sendToUserID;
				}
				else // we found a dot, but its at the end of the string
				{
					throw new TransferManagerException(INVALID_XFR_SEND_LINE + " Reason:Account and UserID syntax invalid.");
				}
			}
			else // we didn't find a dot
			{
				throw new TransferManagerException(INVALID_XFR_SEND_LINE + " Reason:Account and UserID syntax invalid.");
			}
			return;
		}//end CheckSendToForAccount

		private void CheckSendToForEDI(string sendTo, ref SendProfile currentProfile)
		{
			// Matching ignores case, and only a keyword at position zero makes the profile EDI, so
			// "myedi" is not EDI.
			string sendToLower = sendTo.ToLower();
			int indexOfEDI = sendToLower.IndexOf("sendedi");
			int lengthOfEDIWord = 0;
			if (indexOfEDI == -1)
			{
				indexOfEDI = sendToLower.IndexOf("edi");
				// Each length is one less than its keyword, so the open parenthesis must sit right
				// after the word: "edi(x)" has ( at 3, and 3 - 2 = 1.
				lengthOfEDIWord = 2;
			}
			else
			{
				lengthOfEDIWord = 6;
			}

			if (indexOfEDI == 0)
			{
				currentProfile.EDI = true;
				// The account "edi" is set here while account parsing is skipped for EDI, so the
				// required-account check still has a value.
				currentProfile.ReceiveAccount = "edi";

				int indexOfOpenParen = sendToLower.IndexOf("(");
				int indexOfClosedParen = sendToLower.IndexOf(")");

				if ((indexOfOpenParen - lengthOfEDIWord) == 1)
				{
					if (indexOfClosedParen > indexOfOpenParen)
					{
						// The alias comes from the lower-cased line, so "EDI(ABC)" stores "abc".
						string ediAlias = sendToLower.Substring(indexOfOpenParen+1, (indexOfClosedParen - indexOfOpenParen - 1));
						currentProfile.EDIAlias = ediAlias;
					}
					else
					{
						throw new TransferManagerException(INVALID_XFR_SEND_LINE + " Reason:EDI alias syntax");
					}//end if invalid parenthesis order
				}//end if has an alias
			}//end if has sendedi command
			return;
		}//end CheckSendToForEDI
	}//end class SendProfileCreator
}
