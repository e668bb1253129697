/*
 * Starts the program: after a full-trust check it sets the working directory, adds default site
 * entries, ensures a client ID and upgrades the config database schema, then reads the command
 * line. With no arguments it opens the main window. With switches it fills static lists and flags
 * that RunSession later copies into a Session, or it runs an archive clean. Group, class and
 * mailbox names from the switches are resolved against the config database only in
 * QueuePreparedItems, where names with no match are dropped. An exception escaping these steps
 * reaches Main, which publishes it and shows an error dialog.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Security;
using System.Windows.Forms;
using Melratro.Dordanor.Tm.Util;
using Melratro.Dordanor.Tm.UI;

namespace Melratro.Dordanor.Tm.UI
{
	public class MainEntry
	{
		/// <summary>
		/// Mailbox selectors from /X, each written "account.user", matched case-insensitively
		/// against stored mailboxes when the session is queued.
		/// </summary>
		static ArrayList m_Mailboxes = new ArrayList();
		/// <summary>
		/// Send class names from /S and /M in command-line order; duplicates are kept.
		/// </summary>
		static ArrayList m_SendClasses = new ArrayList();
		/// <summary>
		/// Receive class names from /R, /M and /NODECOMP.
		/// </summary>
		static ArrayList m_ReceiveClasses = new ArrayList();
		/// <summary>
		/// Group names from /G; these are queued before classes and mailboxes.
		/// </summary>
		static ArrayList m_Groups = new ArrayList();
		/// <summary>
		/// Class codes from /NODECOMP, used as a lookup set: a queued receive class whose ClassCode
		/// is a key gets DecompressFiles turned off.
		/// </summary>
		static OrderedHashtable m_NoDecompReceiveClasses = new OrderedHashtable();
		/// <summary>
		/// Kept when /E is given with no value, e.g. "/E" or "/E:".
		/// </summary>
		static string m_IEBaseFileName = "BASEIN.MSG";
		static string m_ExpediteBasePath = "";
		static string m_ExpediteBaseArgs = "";
		static bool m_AutoRunSession = false;
		static bool m_CleanArchivesDuringSession = true;
		static bool m_CleanArchivesAndQuit = false;
		/// <summary>
		/// Cleared by /B, /R and /S; no switch sets it back to true.
		/// </summary>
		static bool m_AlwaysBatchOn = true;
		static bool m_ProcessOnlineMailboxes = true;
		static bool m_IEBaseOn = false;
		static bool m_SendIEAcknowledgementsCommand = false;
		static bool m_ProcessDORDANORAcknowledgements = true;
		static bool m_OnlyUpdateTradingPartners = false;
		static bool m_RunExpediteBase = false;
		/// <summary>
		/// Set by /UI-, which runs the session directly instead of inside the progress form.
		/// </summary>
		static bool m_SuppressSessionProgressUI = false;

		public MainEntry()
		{
		}

		[STAThread]
		private static void Main(string[] arguments)
		{
			// CheckForFullTrust shows its own dialog, so a false result just ends the program.
			if (CheckForFullTrust() == false)
			{
				return;
			}

			try
			{
				// Init must come first: it sets the current directory and upgrades the database
				// that QueuePreparedItems later reads.
				RunClientInit();
				ParseCommandLine(arguments);
				if (m_CleanArchivesAndQuit)
				{
					RunArchiveClean();	
				}
				else if (m_AutoRunSession)
				{
					// Reached only when a switch set m_AutoRunSession. With no arguments, the main
					// window has already run and closed inside ParseCommandLine, and /C* clears
					// the flag after its own clean.
					RunSession();
				}
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Transfer Manager was unable to start.");
			}
			finally
			{
				// The lists are released once the window or session has ended.
				m_Mailboxes = null;
				m_SendClasses = null;
				m_ReceiveClasses = null;
				m_Groups = null;
			}
			
		}
		/// <summary>
		/// Runs a check to ensure the application is running with unrestricted system privileges.
		/// </summary>
		/// <returns>True if the security model is met else False.</returns>
		static bool CheckForFullTrust()
		{
			bool hasPermissions = true;

			try
			{
				// Request full trust by demanding unrestricted permissions. Unrestricted permissions
				// indicates the broadest possible access, the full-trust level.
				System.Security.PermissionSet allAccess = new PermissionSet(System.Security.Permissions.PermissionState.Unrestricted); 
				// Demand throws SecurityException when any caller on the stack lacks the
				// unrestricted set, which sends control to the catch below.
				allAccess.Demand();
			}
			catch (SecurityException ex)
			{
				// Display a user interface that informs the user 
				// of the granular permissions required.
				TMErrorDialog.DisplayExceptionUI(ex, "Transfer Manager requires full-trust security permissions to run.  Please adjust the security permissions to allow Transfer Manager to run with full-trust.");

				hasPermissions = false;
			}

			return hasPermissions;
		}

		/// <summary>
		/// Merges config files from the user config directory, then loads an EXPEDITE.PRO profile
		/// from the support path when that file exists. It is called from ParseCommandLine before
		/// any switch is read. A failed profile load is rethrown as TransferManagerException naming
		/// the file, while errors from the directory parse propagate as thrown.
		/// </summary>
		static void UpdateTMConfig()
		{
			#region Load in new config setting files.

				// Check for a new configuration files.
				string pathString = TMUserConfigManager.GetTMConfigDirectory();
				TMCFileParser parser = new TMCFileParser();
				parser.UpdateConfigFromDirectory(pathString, true);
	
			#endregion

			#region Load Expedite profile if present.

				// Check if we have an expedite profile we should load.
				string tmsupport = TMUserConfigManager.GetTMSupportPath();
				// For example, a support path of C:\TM gives C:\TM\EXPEDITE.PRO.
				string filepath = tmsupport + @"\EXPEDITE.PRO";

				if (File.Exists(filepath))
				{
					// Attempt to update the profile to the configuration.
					try
					{
						ExpediteSupportHelper.UpdateProfileToConfig(filepath, true);
					}
					catch (Exception ex)
					{
						throw new TransferManagerException("Unable to load the Expedite profile " + filepath + ". Error : " + ex.Message, ex);
					}
				}
		
			#endregion

		}

		static void RunClientInit()
		{
			string pathString = TMUserConfigManager.GetTMExecutionPath();
			// Relative paths used afterwards resolve against the execution path.
			Directory.SetCurrentDirectory(pathString);

			InitRecognizedSites();

			// Make sure the client has a GUID for system identification.
			string clientGuid = TMUserConfigManager.GetConfigValue("ClientID");
			// A null or empty ClientID gets a new GUID, which is saved so that later starts reuse
			// it instead of generating another.
			if (clientGuid == null || clientGuid.Length == 0)
			{
				clientGuid = Guid.NewGuid().ToString();
				TMUserConfigManager.SetConfigValue("ClientID", clientGuid);
			}

			DatabaseCheck();
		}

		/// <summary>
		/// Adds the IE-INT site and an API site to the config when they are absent, judged from one
		/// site list read at the start.
		/// </summary>
		static void InitRecognizedSites()
		{
			OrderedHashtable siteList = TMConfigManager.GetFullConfigList( new TMSite() );
			bool bDialRequired = false;
		
			foreach(TMSite currentSite in siteList.Values)
			{
				if (currentSite.Private)
				{
					bDialRequired = currentSite.DialRequired;
					break;
				}
			}

			// Lookup is by site code key; e.g. a list with keys "API-2" and "X" gets an IE-INT
			// site but no new API site.
			if (siteList.ContainsKey("IE-INT") == false)
			{
				BuildIEINTSite();
			}

			// Check and see if any API sites exist
			bool apiSiteExists = false;

			foreach (String siteId in siteList.Keys)
			{
				// Any key starting with "API" in any case counts, e.g. "api-7". The "API-1" code
				// built below also matches, so that site is added only once.
				if (siteId.StartsWith("API", StringComparison.InvariantCultureIgnoreCase))
				{
					apiSiteExists = true;
					break;
				}
			}

			if (apiSiteExists == false)
			{
				BuildMelratroExchangeApiSite();
			}

		}//InitRecognizedSites

		/// <summary>
		/// Creates an inactive, non-private IE-INT site with SSL on. Its name and server address
		/// come from app settings, and AppSettingsReader.GetValue throws when a key is absent,
		/// which stops startup.
		/// </summary>
		static void BuildIEINTSite()
		{
			AppSettingsReader settingsReader = new AppSettingsReader();
			TMSite newSite = new TMSite();

			newSite.SiteCode = "IE-INT";
			newSite.Active = false;
			newSite.DORDANOR = false;
			newSite.DialRequired = false;
			newSite.SSL = true;
			newSite.Private = false;
			newSite.Name = (string)settingsReader.GetValue("IEINTSiteName", typeof(string));
			newSite.ServerAddress = (string)settingsReader.GetValue("IEInternetAddress", typeof(string));
			
			TMConfigManager.AddItem(newSite);

		}//BuildIEINTSite

		/// <summary>
		/// Built the same way as BuildIEINTSite, but with DORDANOR set and code "API-1", which
		/// satisfies the "API" prefix check on later starts.
		/// </summary>
		static void BuildMelratroExchangeApiSite()
		{
			AppSettingsReader settingsReader = new AppSettingsReader();
			TMSite newSite = new TMSite();

			newSite.SiteCode = "API" + "-1";
			newSite.Active = false;
			newSite.DORDANOR = true;
			newSite.DialRequired = false;
			newSite.SSL = true;
			newSite.Private = false;
			newSite.Name = (string)settingsReader.GetValue("ExchangeApiSiteName", typeof(string));
			newSite.ServerAddress = (string)settingsReader.GetValue("ExchangeApiInternetAddress", typeof(string));

			TMConfigManager.AddItem(newSite);

		}//BuildMelratroExchangeApiSite

		/// <summary>
		/// Upgrades the config database schema in place over one connection. Each ALTER or CREATE
		/// is guarded by an existence or length check, so repeat starts skip steps already applied.
		/// The two password UPDATE statements and the IE-INT name UPDATE have no guard and run on
		/// every call.
		/// </summary>
		static void DatabaseCheck()
		{
			String UpgradeAct;
			bool bNeedsMailClean = false;
			bool bNeedsDialClean = false;
			String connString = TMDatabaseHelper.GetConfigConnectionString();

			using (OleDbConnection conn = new OleDbConnection(connString))
			{
				conn.Open();
				AppSettingsReader settingsReader = new AppSettingsReader();

				#region Check and update the schema of the Config.mdb for Mailbox and DialProfile
			
				// Add the first authentication key field to the mailbox table
				if (OleDbHelper.DoesFieldExist("Mailbox", "AuthKey1", conn) == false)
				{
					UpgradeAct = "ALTER TABLE [Mailbox] ADD COLUMN [AuthKey1] Text(255)";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
				}

				// Add the second authentication key field to the mailbox table
				if (OleDbHelper.DoesFieldExist("Mailbox", "AuthKey2", conn) == false)
				{
					UpgradeAct = "ALTER TABLE [Mailbox] ADD COLUMN [AuthKey2] Text(255)";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
				}

				// Add the new encrypted password field to the mailbox and dial tables
				// Mark the tables to be cleaned once converted
				if (OleDbHelper.DoesFieldExist("Mailbox", "EncryptedPassword", conn) == false)
				{
					UpgradeAct = "ALTER TABLE [Mailbox] ADD COLUMN [EncryptedPassword] Text(255)";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
					// Set only when the column was just added, so the mailbox rewrite below
					// happens once per database.
					bNeedsMailClean = true;
				}

				if (OleDbHelper.DoesFieldExist("DialProfile", "EncryptedPassword", conn) == false)
				{
					UpgradeAct = "ALTER TABLE [DialProfile] ADD COLUMN [EncryptedPassword] Text(255)";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
					bNeedsDialClean = true;
				}

				if (bNeedsMailClean)
				{
					// Fix the mailboxes for the encrypted password field
					OrderedHashtable mailboxList = TMConfigManager.GetFullConfigList( new Mailbox() );
					ArrayList mailboxes = mailboxList.GetItemsInAddOrder();
					// Every stored mailbox is passed as the update list, and nothing as the add or
					// delete lists.
					TMConfigManager.AddUpdateDeleteLists(null,mailboxes,null);
				}

				if (bNeedsDialClean)
				{
					// Fix the dial profiles for the encrypted password field
					OrderedHashtable dialList = TMConfigManager.GetFullConfigList( new DialProfile() );
					ArrayList dialups = dialList.GetItemsInAddOrder();
					TMConfigManager.AddUpdateDeleteLists(null,dialups,null);
				}

				// Blank out either field, if they should contain anything other than the encrypted password
				UpgradeAct = "UPDATE [Mailbox] SET [Password] = 'BadPassword'";
				OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);

				UpgradeAct = "UPDATE [DialProfile] SET [Password] = 'BadPassword'";
				OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);

				#endregion

				// Widen the site server address field
				if (OleDbHelper.GetFieldLength("Site", "ServerAddress", conn) == 25)
				{
					UpgradeAct = "ALTER TABLE [Site] ALTER COLUMN [ServerAddress] Text(255)";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
				}
				// Add the agency management system table
				if (OleDbHelper.DoesTableExist("AgencyManagementSystem", conn) == false)
				{
					UpgradeAct = "CREATE TABLE [AgencyManagementSystem] ([Company] Text(30), [Product] Text(50), [Version] Text(50), [Active] Bit, [UpdateTimestamp] DateTime, [CustomerData] Text(255))";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
				}


				if (OleDbHelper.DoesFieldExist("Mailbox", "CustomerData", conn) == false)
				{
					UpgradeAct = "ALTER TABLE [Mailbox] ADD COLUMN [CustomerData] Text(255)";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
					// Existing rows get an empty string right after the column is added, instead
					// of staying null.
					UpgradeAct = "UPDATE [Mailbox] SET [CustomerData] = ''";
					OleDbHelper.ProcessNonQueryTransaction(conn, UpgradeAct);
				}

				// Update the IE Base address if it exists and hasn't been changed.
				string Query = "SELECT [ServerAddress] FROM [Site] WHERE [SiteCode] = 'IE-INT'";
				string ieServerAddress = "";

				using (OleDbDataReader dr = OleDbHelper.ExecuteReader(conn, Query)) 
				{
					// With no IE-INT row, ieServerAddress stays empty and the address is not updated.
					if (dr.Read())
					{ 
						ieServerAddress = dr.GetString(0); 
					}
				}

				// The address is replaced only when the stored value equals this literal, ignoring
				// case. Any other address, or the empty value left by a missing row, stays as it
				// is.
				if ("ie.ws.exchange-service.example".Equals(ieServerAddress, StringComparison.InvariantCultureIgnoreCase) == true)
				{
					string UpdateQuery = "UPDATE [Site] SET [ServerAddress] = ? WHERE [SiteCode] = 'IE-INT'";
					using (OleDbCommand updateCommand = new OleDbCommand(UpdateQuery, conn))
					{
						// OleDb binds "?" placeholders by position, so the parameter name is only
						// a label.
						updateCommand.Parameters.AddWithValue("@ServerAddress",
							Convert.ToString(settingsReader.GetValue("IEInternetAddress", typeof(string))));
						updateCommand.ExecuteNonQuery();
					}
				}

				// Update the IE name
				UpgradeAct = "UPDATE [Site] SET [Name] = ? WHERE [SiteCode] = 'IE-INT'";
				using (OleDbCommand nameCommand = new OleDbCommand(UpgradeAct, conn))
				{
					nameCommand.Parameters.AddWithValue("@Name",
						Convert.ToString(settingsReader.GetValue("IEINTSiteName", typeof(string))));
					nameCommand.ExecuteNonQuery();
				}
			}

		} //DatabaseCheck

		/// <summary>
		/// Updates the config first and stops if that fails, after showing the error. With no
		/// arguments it opens the main window and returns when the window closes. Otherwise each
		/// argument is split into a switch and a value and sets static flags and lists; the switch
		/// is compared upper-cased, while the value keeps its case.
		/// </summary>
		static void ParseCommandLine(string[] arguments)
		{
			string paramName = "";
			string paramValue = "";
			int qualifierPos = 0;
			bool archiveCleanSpecified = false;

			bool configUpdateSuccessful = true;
			try
			{
				// The wait cursor covers only the config update; the finally restores it even when
				// the update throws.
				Cursor.Current = Cursors.WaitCursor; 
				UpdateTMConfig();
			}
			catch (Exception ex)
			{
				configUpdateSuccessful = false;

				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to update the Transfer Manager configuration.");
			}
			finally
			{
				Cursor.Current = Cursors.Default; 
			}


			// A failed update has already shown its dialog, so neither the window nor a session
			// runs.
			if(configUpdateSuccessful == false)
			{
				return;
			}


			if(arguments.Length == 0)
			{
				Application.Run(new frmMain());
			}
			else
			{
				foreach(string argument in arguments)
				{
					// /C* ends parsing, so later arguments are not read. E.g. "/A /C*" only cleans
					// archives, because /C* clears m_AutoRunSession, and in "/C* /S:X" the /S
					// switch is never read.
					if (archiveCleanSpecified == true )
					{
						break;
					}

					// Splits at the first colon: "/X:ACC.USER" gives name "/X" and value
					// "ACC.USER", and "/G:" gives an empty value. A colon at position 0 leaves the
					// whole argument as the name, which then fails the switch match.
					qualifierPos = argument.IndexOf(":");
					if (qualifierPos > 0)
					{
						paramName = argument.Substring(0, qualifierPos );
						try
						{
							paramValue = argument.Substring(qualifierPos + 1, argument.Length - (qualifierPos + 1));
						}
						catch
						{
							throw new System.ArgumentException("Invalid command line parameter.  Missing qualifier.", paramName);
						}
					}
					else
					{
						paramName = argument;
						paramValue = "";
					}

					// "/b" and "/B" are the same switch. Switches can repeat and their lists
					// accumulate, e.g. "/S:A;B /S:C" queues A, B and C.
					switch(paramName.ToUpper())
					{
						case "/SUPPORT":
							m_AutoRunSession = true;
							TMUserConfigManager.SupportMode = true;
							break;
						case "/NOECSREG":
							m_AutoRunSession = true;
							m_OnlyUpdateTradingPartners = true;
							break;
						case "/NODECOMP":
							m_AutoRunSession = true;
							PrepareNoDecompRecvClasses(paramValue);
							break;
						case "/UI-":
							m_SuppressSessionProgressUI = true;
							m_AutoRunSession = true;
							break;
						case "/A":
							m_AutoRunSession = true;
							break;
						// This is the only switch besides /C* that does not start a session on its
						// own.
						case "/B":
							m_AlwaysBatchOn = false;
							break;
						case "/C":
							m_AutoRunSession = true;
							m_CleanArchivesDuringSession = true;
							break;
						case "/C-":
							m_AutoRunSession = true;
							m_CleanArchivesDuringSession = false;
							break;
						case "/E":
							m_AutoRunSession = true;
							m_IEBaseOn = true;
							SetIEBaseFileName(paramValue);
							break;
						case "/G":
							m_AutoRunSession = true;
							PrepareGroups(paramValue);
							break;
						case "/I":
							m_AutoRunSession = true;
							m_SendIEAcknowledgementsCommand = true;
							break;
						case "/K":
							m_AutoRunSession = true;
							m_ProcessDORDANORAcknowledgements = false;
							break;
						case "/M":
							m_AutoRunSession = true;
							PrepareMessageClasses(paramValue);
							break;
						case "/X":
							m_AutoRunSession = true;
							m_ProcessOnlineMailboxes = false;
							PrepareMailboxes(paramValue);
							break;
						case "/R":
							m_AutoRunSession = true;
							m_AlwaysBatchOn = false;
							PrepareRecvClasses(paramValue);
							break;
						case "/S":
							m_AutoRunSession = true;
							m_AlwaysBatchOn = false;
							PrepareSendClasses(paramValue);
							break;
						case "/C*":
							m_AutoRunSession = false;
							archiveCleanSpecified = true;
							RunArchiveClean();
							break;
						case "/IE-":
							m_AutoRunSession = true;
							SetExpediteBaseValues(paramValue);
							break;
						// Unknown switches throw, and Main catches the error, so no session runs
						// and flags set by earlier switches go unused.
						default:
							throw new System.ArgumentException("Invalid command line parameter. " + paramName + ".", "CommandLine");
							
					}
				}
			}
		}

		/// <summary>
		/// Splits a path around "IEBASE.EXE", found in any case. For example, "C:\X\IEBASE.EXE -q"
		/// gives path "C:\X\" as written, with the platform's folder separators, and args " -Q"
		/// upper-cased; the 10 is the length of "IEBASE.EXE".
		/// </summary>
		static void SetExpediteBaseValues(string ParamValue)
		{
			if (ParamValue.Length == 0)
			{
				throw new System.ArgumentException("Invalid Expedite Base Path.  Path is empty.");
			}

			int extensionPos = ParamValue.ToUpper().IndexOf("IEBASE.EXE");

			// This also rejects a value that starts with IEBASE.EXE, since the path part before it
			// must be non-empty.
			if (extensionPos <= 0)
			{
				throw new System.ArgumentException("Invalid Expedite Base Parameter.  IEBase.exe not included in path.");
			}
			else
			{
				m_ExpediteBasePath = ParamValue.Substring(0, extensionPos).Replace('\\', Path.DirectorySeparatorChar);
				m_ExpediteBaseArgs = ParamValue.Substring(extensionPos + 10).ToUpper();
			}
			
			// Reached only after both path and args are set; any invalid value throws before this
			// line.
			m_RunExpediteBase = true;
		}


		/// <summary>
		/// Builds a Session from the parsed switches, queues the named items, and runs it either
		/// silently or inside the progress form. Close runs in the finally whether or not the run
		/// throws.
		/// </summary>
		static void RunSession()
		{
			Session sesh = new Session();

			try
			{
				QueuePreparedItems(sesh);
				sesh.CleanArchives = m_CleanArchivesDuringSession;
				sesh.AlwaysBatchOn = m_AlwaysBatchOn;
				sesh.IEBaseOn = m_IEBaseOn;
				sesh.SendIEAcknowledgmentCommand = m_SendIEAcknowledgementsCommand;
				sesh.ProcessDORDANORAcknowledgements = m_ProcessDORDANORAcknowledgements;
				sesh.OnlyUpdateTradingPartners = m_OnlyUpdateTradingPartners;

				// The Expedite fields are copied only when /IE- succeeded; otherwise they are left
				// unset here.
				if (m_RunExpediteBase)
				{
					sesh.RunExpediteBase = m_RunExpediteBase;
					sesh.ExpediteBasePath = m_ExpediteBasePath;
					sesh.ExpediteBaseArgs = m_ExpediteBaseArgs;
				}
				// Without /E, m_IEBaseFileName is not passed to the session.
				if (m_IEBaseOn)
				{
					sesh.IEBaseFileName = m_IEBaseFileName;
				}

				sesh.ProcessOnlineMailboxes = m_ProcessOnlineMailboxes;

				if (m_SuppressSessionProgressUI == true)
				{
					// Run silently sans-UI.
					sesh.RunSession();
				}
				else
				{
					// Application.Run blocks until the progress form closes, so the Close below
					// waits for it.
					Application.Run(new frmSessionProg(sesh));
				}
			}
			finally
			{
				sesh.Close();
			}

		}//RunSession

		/// <summary>
		/// Reads all send classes, receive classes, mailboxes and groups over one connection, then
		/// matches the command-line names against them in memory. Names with no match are skipped
		/// without error.
		/// </summary>
		static void QueuePreparedItems(Session newSession)
		{
			String connString = TMDatabaseHelper.GetConfigConnectionString();
			OleDbConnection cn = null;
			OrderedHashtable sendClasses = null;
			OrderedHashtable recvClasses = null;
			OrderedHashtable mailboxes = null;
			OrderedHashtable groups = null;

			using (OleDbConnection conn = new OleDbConnection(connString))
			{
				conn.Open();
				// cn is handed to each GetFullConfigList call, so the four reads share this open
				// connection.
				cn = conn;

				sendClasses = TMConfigManager.GetFullConfigList(new SendClass(), cn);
				recvClasses = TMConfigManager.GetFullConfigList(new ReceiveClass(), cn);
				mailboxes = TMConfigManager.GetFullConfigList(new Mailbox(), cn);
				groups = TMConfigManager.GetFullConfigList(new Group(), cn);
			} // using() closes for us already...


			// Load the groups first so loose settings in the command line will overwrite the ones in the group
			foreach ( string cls in m_Groups )
			{
				Group testClass = (Group)(groups[cls]);

				if (testClass != null)
				{
					newSession.QueueGroup(testClass);
				}// if testclass != null
			}//foreach m_Groups

			// Load sending classes
			foreach ( string cls in m_SendClasses )
			{
				SendClass testClass = (SendClass)(sendClasses[cls]);

				if (testClass != null)
				{
					newSession.QueueSendClass(testClass);
				}// if testclass != null
			}//foreach m_SendClasses

			// Load receiving classes
			foreach ( string recClass in m_ReceiveClasses )
			{
				ReceiveClass testClass = (ReceiveClass)(recvClasses[recClass]);

				if (testClass != null)
				{
					string clsCode = testClass.ClassCode;

					// The no-decomp set is checked with the stored ClassCode, while the lookup
					// above uses the name as typed, so a /NODECOMP entry takes effect only when it
					// equals the stored code. The flag is changed on the loaded object before it
					// is queued.
					if ( m_NoDecompReceiveClasses.ContainsKey(clsCode) == true)
					{
						testClass.DecompressFiles = false;	
					}
					newSession.QueueReceiveClass(testClass);
				}// if testclass != null
			}//foreach m_ReceiveClasses

			// Load mailboxes
			foreach ( string mbox in m_Mailboxes )
			{
				// Splits at the first dot: "ABC.user.1" gives account "ABC" and user "user.1".
				// Entries such as ".x", "x." or "x" fail the check and are skipped.
				int dotPos = mbox.IndexOf(".");
				if (dotPos > 0 && mbox.Length > (dotPos + 1))
				{
					string accountTest = mbox.Substring(0, dotPos );
					string userTest = mbox.Substring(dotPos + 1, mbox.Length - (dotPos + 1));

					//	check the mailboxes
					foreach ( Mailbox testMbox in mailboxes.Values )
					{
						// Compared case-insensitively by upper-casing both sides. Every stored
						// mailbox that matches is queued, not only the first.
						if (testMbox.Account.ToUpper() == accountTest.ToUpper() && testMbox.UserID.ToUpper() == userTest.ToUpper())
						{
							newSession.QueueMailbox(testMbox);
						}
					}//foreach mailboxes.Values

				}//if dotPos > 0.....
			}//foreach m_Mailboxes

		}//QueuePreparedItems

		/// <summary>
		/// Runs the expired send-archive clean through frmGenericAsync, which receives both the
		/// delegate bound to the worker and the worker itself. Application.Run returns when the
		/// form closes.
		/// </summary>
		static void RunArchiveClean()
		{
			GenericAsyncWorker worker = new GenericAsyncWorker();
			GenericAsyncWorkerDelegate del = new GenericAsyncWorkerDelegate(worker.CleanExpiredSendFileArchives);

			Application.Run(new frmGenericAsync(del, worker));
		}

		static void SetIEBaseFileName(string paramValue)
		{
			// An empty value keeps the BASEIN.MSG default.
			if (paramValue.Length > 0)
			{
				m_IEBaseFileName = paramValue;
			}
		}

		/// <summary>
		/// Splitting on ";" keeps empty entries, so "A;;B" adds "A", "" and "B"; names that match
		/// no group are dropped later.
		/// </summary>
		static void PrepareGroups(string paramValue)
		{
			string delimiter = ";";
			char[] Delimiter = delimiter.ToCharArray();
			string[] values = paramValue.Split(Delimiter);
			foreach (string value in values)
			{
				m_Groups.Add(value);
			}
		}

		/// <summary>
		/// One name list feeds both send and receive, e.g. "/M:X" queues send class X and receive
		/// class X wherever a matching entry exists.
		/// </summary>
		static void PrepareMessageClasses(string paramValue)
		{
			string delimiter = ";";
			char[] Delimiter = delimiter.ToCharArray();
			string[] values = paramValue.Split(Delimiter);

			foreach (string value in values)
			{
				m_ReceiveClasses.Add(value);
				m_SendClasses.Add(value);
			}
		}

		static void PrepareRecvClasses(string paramValue)
		{
			string delimiter = ";";
			char[] Delimiter = delimiter.ToCharArray();
			string[] values = paramValue.Split(Delimiter);

			foreach (string value in values)
			{
				m_ReceiveClasses.Add(value);
			}
		}
		/// <summary>
		/// Each code goes into both the no-decomp set and the receive list, so "/NODECOMP:Y" on its
		/// own queues receive class Y with DecompressFiles off.
		/// </summary>
		static void PrepareNoDecompRecvClasses(string paramValue)
		{
			string delimiter = ";";
			char[] Delimiter = delimiter.ToCharArray();
			string[] values = paramValue.Split(Delimiter);

			foreach (string value in values)
			{
				m_NoDecompReceiveClasses.Add(value, value);
				m_ReceiveClasses.Add(value);
			}
		}
		static void PrepareSendClasses(string paramValue)
		{
			string delimiter = ";";
			char[] Delimiter = delimiter.ToCharArray();
			string[] values = paramValue.Split(Delimiter);

			foreach (string value in values)
			{
				m_SendClasses.Add(value);
			}
		}
		/// <summary>
		/// Entries are kept as typed; the account.user split happens in QueuePreparedItems.
		/// </summary>
		static void PrepareMailboxes(string paramValue)
		{
			string delimiter = ";";
			char[] Delimiter = delimiter.ToCharArray();
			string[] values = paramValue.Split(Delimiter);

			foreach (string value in values)
			{
				m_Mailboxes.Add(value);
			}
		}
	}
}
