/*
 * Builds Information Exchange site command strings for a file transfer from a TransferFile's EDI
 * flag, alias and class codes, and works out which class code applies. Each EDI command helper
 * returns an empty string for non-EDI files. Class codes prefer the override code and map the
 * marker "Z*BLK*Z" to an empty code. Codes over 8 characters are cut to 8, with a timestamped
 * warning written to the session log when one is given. The methods are static and share no state.
 */
using System;
using System.IO;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// This class provides the Information Exchange site commands and class codes used for file transfers.
	/// </summary>
	internal sealed class TMFileTransferInfoExchHelper
	{
		#region Constants

		public const string SITE_PROBE_ON	    = "site probe on";
		public const string SITE_PROBE_OFF      = "site probe off";
	
		public const string COMPRESS_ON		    = "site compress on";
		public const string COMPRESS_OFF	    = "site compress off";

		public const string SHORT_NAME_SITE_COMMAND = "site liststyle filename";

		public const string EDI_CHANGE_DIR	    = "edi";
		public const string NO_EDI_CLASS	    = "site ediclass *none*";
		/// <summary>
		/// Ends with a space because the class code is appended directly after it.
		/// </summary>
		public const string SPECIFIC_EDI_CLASS	= "site ediclass ";

		public const string SITE_ALIAS_ON = "site edialiasonly on";
		public const string SITE_ALIAS_OFF = "site edialiasonly off";

		public const string SITE_EDICRLF		    = "site edicrlf on";
		
		public const string SITE_IEACKNOWLEDGEMENTS = "site msgrcpts d";
		#endregion


		#region Constructors and Destructors

		/// <summary>
		/// The private constructor stops the class from being instantiated, since every member is
		/// static.
		/// </summary>
		private TMFileTransferInfoExchHelper()
		{
		}

		#endregion


		#region Public Static Methods

		// {{{ GetEdiClassCommand()

		public static string GetEdiClassCommand(TransferFile currentTransFile)
		{
			if (currentTransFile.EDI)
			{
				string ovClassCode = currentTransFile.OverClassCode;
				if (ovClassCode != null  &&  ovClassCode.Length > 0)
				{
					// The "Z*BLK*Z" marker produces the bare prefix with no class code after it,
					// which differs from NO_EDI_CLASS, the command returned when no override
					// exists.
					if (ovClassCode == "Z*BLK*Z")
					{
						ovClassCode = "";
					}

					return SPECIFIC_EDI_CLASS + ovClassCode;
				}
				else
				{
					return NO_EDI_CLASS;
				}
			}
			else
			{
				return "";
			}
		}

		// }}}

		// {{{ GetEdiChangeDirCommand()

		public static string GetEdiChangeDirCommand(TransferFile currentTransFile)
		{
			if (currentTransFile.EDI)
			{
				string ediAlias = currentTransFile.EDIAlias;
				if (ediAlias != null  &&  ediAlias.Length > 0)
				{
					// For alias "X1" this yields "edi(X1)".
					return EDI_CHANGE_DIR + "(" + ediAlias + ")";
				}
				else
				{
					return EDI_CHANGE_DIR;
				}
			}
			else
			{
				return "";
			}
		}

		// }}}

		// {{{ GetEdiSiteAliasCommand()
		public static string GetEdiSiteAliasCommand(TransferFile currentTransFile)
		{
			// Pairs with GetEdiChangeDirCommand: alias-only mode is switched on exactly when the
			// change-directory command carries an alias.
			if (currentTransFile.EDI)
			{
				string ediAlias = currentTransFile.EDIAlias;
				if (ediAlias != null  &&  ediAlias.Length > 0)
				{
					return SITE_ALIAS_ON;
				}
				else
				{
					return SITE_ALIAS_OFF;
				}
			}
			else
			{
				return "";
			}
		}

		public static string GetInfoExchActiveClassCode(string classCode, string overClassCode, string directionComment, StreamWriter sessionLog)
		{
			// The override wins whenever it is non-empty; otherwise the ordinary class code is
			// used.
			string activeClassCode = overClassCode;
			if (activeClassCode == null  ||  activeClassCode.Length == 0)
			{
				activeClassCode = classCode;
			}
			else if (activeClassCode == "Z*BLK*Z")
			{
				activeClassCode = "";
			}

			// Example: "ABCDEFGHIJ" becomes "ABCDEFGH". The log line quotes both the original and
			// truncated values, so it is written before activeClassCode is reassigned below.
			if (activeClassCode.Length > 8)
			{
				string truncatedClassCode = activeClassCode.Substring(0, 8);
				if (sessionLog != null)
				{
					string logLine;

					if (directionComment == null)
					{
						logLine = string.Format("   Warning: Information Exchange restricts class codes to 8 characters: truncating <{0}> to <{1}>.", activeClassCode, truncatedClassCode);
					}
					else
					{
						logLine = string.Format("   Warning: Information Exchange restricts {0} class codes to 8 characters: truncating <{1}> to <{2}>.", directionComment, activeClassCode, truncatedClassCode);
					}

					string timeStamp = '[' + DateTime.Now.ToLongTimeString() + ']';

					// Each log line starts with "1", then the local time in brackets, then the
					// warning text.
					string aLogLine = "1" + timeStamp + logLine;
					sessionLog.WriteLine(aLogLine);
				}

				activeClassCode = truncatedClassCode;
			}
			return activeClassCode;
		}

		public static void EnsureRecvClassCode(TransferFile transFile)
		{
			// A class code is filled in only when it is empty and the sender is "*ERRMSG*"; the
			// TransferFile is changed in place.
			if (transFile.ClassCode.Length == 0  &&  transFile.SendUserID == "*ERRMSG*")
			{
				transFile.ClassCode = "SYSERROR";
			}
		}

		public static TransferFile[] ListInAckBox()
		{
			// Returns a new empty array on every call.
			return new TransferFile[0];
		}

		#endregion
	}
}
