/*
 * Looks up configuration records through TMConfigManager, either by key or by filtering the full
 * list of one record type. Key finders reject null or empty arguments, fill only the key fields of
 * a blank record of the wanted type, pass it to GetItemByKey and cast the result back. List
 * finders pass a new empty instance to GetFullConfigList only to choose the record type. They then
 * either copy matches into a new OrderedHashtable keyed by GetConfigCombinationKey or stop at the
 * first match. FindDORDANORMirrorMailbox chains two of these: it finds the active DORDANOR site,
 * then looks up the same mailbox under that site's code.
 */
using System;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	public sealed class TMConfigSearcher
	{
		/// <summary>
		/// Every member is static, so the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private TMConfigSearcher()
		{
		}
		
		/// <summary>
		/// All five parameters are key fields and are checked in order, so the first bad one is
		/// named. For example, an empty directoryAccount together with a null siteCode reports
		/// directoryAccount. Only null and zero length are rejected, so a value of one space
		/// passes.
		/// </summary>
		public static DORDANORDirectory FindDORDANORDirectory(string directoryAccount, string directoryUserID, string localMailboxAccount, string localMailboxUserID, string siteCode)
		{
			if (directoryAccount == null || directoryAccount.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "directoryAccount");
			if (directoryUserID == null || directoryUserID.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "directoryUserID");			
			if (localMailboxAccount == null || localMailboxAccount.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "localMailboxAccount");
			if (localMailboxUserID == null || localMailboxUserID.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "localMailboxUserID");		
			if (siteCode == null || siteCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "siteCode");				
			DORDANORDirectory tmConfigValueSearchable = new DORDANORDirectory();
			tmConfigValueSearchable.DirectoryAccount = directoryAccount;
			tmConfigValueSearchable.DirectoryUserID = directoryUserID;
			tmConfigValueSearchable.LocalMailboxAccount = localMailboxAccount;
			tmConfigValueSearchable.LocalMailboxUserID = localMailboxUserID;		
			tmConfigValueSearchable.SiteCode = siteCode;							
			// The manager's result replaces the probe in the same variable, so the caller gets
			// that result and not the probe. The cast is direct, so a record of another type
			// throws InvalidCastException.
			tmConfigValueSearchable = (DORDANORDirectory) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}		
		
		/// <summary>
		/// Site code is part of the key, so one account and user ID under two site codes are two
		/// separate lookups; the mirror lookup depends on this.
		/// </summary>
		public static Mailbox FindMailbox(string account, string userID, string siteCode)
		{
			if (account == null || account.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "account");
			if (userID == null || userID.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "userID");
			if (siteCode == null || siteCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "siteCode");			
			Mailbox tmConfigValueSearchable = new Mailbox();
			tmConfigValueSearchable.Account = account;
			tmConfigValueSearchable.UserID = userID;		
			tmConfigValueSearchable.SiteCode = siteCode;	
			tmConfigValueSearchable = (Mailbox) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}

		/// <summary>
		/// Returns null when the mailbox is already on DORDANOR, or when no site is both DORDANOR and
		/// Active, so callers cannot treat null as "not found" alone.
		/// </summary>
		public static Mailbox FindDORDANORMirrorMailbox(Mailbox currentMailbox)
		{
			Mailbox tmConfigValue = null;		
			// currentMailbox is dereferenced without a check, so callers must not pass null.
			if (!currentMailbox.IsOnDORDANOR())
			{
				TMSite activeDORDANORSite = FindActiveDORDANORSite();
				string account = currentMailbox.Account;
				string userID = currentMailbox.UserID;
				// The mirror keeps the same account and user ID and only swaps the site code for
				// the active DORDANOR site's code.
				if (activeDORDANORSite != null)
				{
					string siteCode = activeDORDANORSite.SiteCode;
					// FindMailbox throws ArgumentException if the account, user ID or site code is
					// empty, so such a mailbox throws here instead of returning null.
					tmConfigValue = FindMailbox(account, userID, siteCode);
				}
			}
			return tmConfigValue;
		}
				
		public static OrderedHashtable FindOnlineMailboxes()
		{
			OrderedHashtable returnHashtable = new OrderedHashtable();
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new Mailbox());
			// Each value is cast to Mailbox by the foreach, so any value of another type throws
			// InvalidCastException.
			foreach (Mailbox currentObj in fullConfigList.Values)
			{
				if (currentObj.Online)
				{
					// The table is new on each call, but it holds the same Mailbox instances that
					// GetFullConfigList returned.
					returnHashtable.Add(currentObj.GetConfigCombinationKey(), currentObj);
				}
			}
			return returnHashtable;
		}

		/// <summary>
		/// Same filter-and-copy shape as FindOnlineMailboxes, but the test is IsOnDORDANOR instead
		/// of Online. A mailbox that passes both tests appears in both results.
		/// </summary>
		public static OrderedHashtable FindDORDANORMailboxes()
		{
			OrderedHashtable returnHashtable = new OrderedHashtable();
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new Mailbox());
			foreach (Mailbox currentObj in fullConfigList.Values)
			{
				if (currentObj.IsOnDORDANOR())
				{
					returnHashtable.Add(currentObj.GetConfigCombinationKey(), currentObj);
				}
			}
			return returnHashtable;
		}
		
		/// <summary>
		/// The site code is the only key field set on the probe.
		/// </summary>
		public static TMSite FindTMSite(string siteCode)
		{
			if (siteCode == null || siteCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "siteCode");	
			TMSite tmConfigValueSearchable = new TMSite();
			tmConfigValueSearchable.SiteCode = siteCode;	
			tmConfigValueSearchable = (TMSite) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		/// <summary>
		/// Takes the first site in list order with both DORDANOR and Active set; any later matches are
		/// ignored, and null means none.
		/// </summary>
		public static TMSite FindActiveDORDANORSite()
		{
			TMSite tmConfigValue = null;
			// An empty list leaves tmConfigValue null.
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new TMSite());
			foreach (TMSite currentObj in fullConfigList.Values)
			{
				if (currentObj.DORDANOR && currentObj.Active) 
				{
					tmConfigValue = currentObj;
					break;
				}
			}
			return tmConfigValue;
		}
		
		public static OrderedHashtable FindAlwaysBatchReceiveClasses()
		{
			OrderedHashtable returnHashtable = new OrderedHashtable();
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new ReceiveClass());
			foreach (ReceiveClass currentObj in fullConfigList.Values)
			{
				// C# string == is ordinal and case-sensitive, so "a" or "A " does not match and a
				// null BatchMode just fails the test.
				if (currentObj.BatchMode == "A") 
				{
					returnHashtable.Add(currentObj.GetConfigCombinationKey(), currentObj);
				}
			}
			return returnHashtable;
		}
		
		/// <summary>
		/// A class code alone is the key, and ReceiveClass is the probe type, so this asks only for
		/// receive classes.
		/// </summary>
		public static ReceiveClass FindReceiveClass(string classCode)
		{
			if (classCode == null || classCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "classCode");		
			ReceiveClass tmConfigValueSearchable = new ReceiveClass();
			tmConfigValueSearchable.ClassCode = classCode;
			tmConfigValueSearchable = (ReceiveClass) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		public static OrderedHashtable FindAlwaysBatchSendClasses()
		{
			OrderedHashtable returnHashtable = new OrderedHashtable();
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new SendClass());
			foreach (SendClass currentObj in fullConfigList.Values)
			{
				// Same exact "A" test as for receive classes, applied to SendClass records.
				if (currentObj.BatchMode == "A") 
				{
					returnHashtable.Add(currentObj.GetConfigCombinationKey(), currentObj);
				}		
			}
			return returnHashtable;
		}
		
		/// <summary>
		/// Mirrors FindReceiveClass but probes with SendClass, so the same class code is looked up
		/// as a send class.
		/// </summary>
		public static SendClass FindSendClass(string classCode)
		{
			if (classCode == null || classCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "classCode");		
			SendClass tmConfigValueSearchable = new SendClass();
			tmConfigValueSearchable.ClassCode = classCode;
			tmConfigValueSearchable = (SendClass) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		/// <summary>
		/// Only GroupCode is set on the probe before the lookup.
		/// </summary>
		public static Group FindGroup(string groupCode)
		{
			if (groupCode == null || groupCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "groupCode");		
			Group tmConfigValueSearchable = new Group();
			tmConfigValueSearchable.GroupCode = groupCode;
			tmConfigValueSearchable = (Group) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		/// <summary>
		/// The process code is the only key. PreProcess and PostProcess are separate probe types,
		/// so each lookup asks for its own type.
		/// </summary>
		public static PreProcess FindPreProcess(string processCode)
		{
			if (processCode == null || processCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "processCode");		
			PreProcess tmConfigValueSearchable = new PreProcess();
			tmConfigValueSearchable.ProcessCode = processCode;
			tmConfigValueSearchable = (PreProcess) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		public static PostProcess FindPostProcess(string processCode)
		{
			if (processCode == null || processCode.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "processCode");		
			PostProcess tmConfigValueSearchable = new PostProcess();
			tmConfigValueSearchable.ProcessCode = processCode;
			tmConfigValueSearchable = (PostProcess) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		/// <summary>
		/// Keyed by account and user ID only; unlike a Mailbox, no site code is part of this key.
		/// </summary>
		public static DialProfile FindDialProfile(string profileAccount, string profileUserID)
		{
			if (profileAccount == null || profileAccount.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "profileAccount");
			if (profileUserID == null || profileUserID.Length == 0)
				throw new System.ArgumentException("The parameter cannot be null or blank.", "profileUserID");		
			DialProfile tmConfigValueSearchable = new DialProfile();
			tmConfigValueSearchable.Account = profileAccount;
			tmConfigValueSearchable.UserID = profileUserID;
			tmConfigValueSearchable = (DialProfile) TMConfigManager.GetItemByKey(tmConfigValueSearchable);
			return tmConfigValueSearchable;
		}
		
		/// <summary>
		/// Returns the first profile in list order with Active set and ignores later active ones.
		/// It returns null if none is active or the list is empty.
		/// </summary>
		public static DialProfile FindActiveDialProfile()
		{
			DialProfile tmConfigValue = null;
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new DialProfile());
			foreach (DialProfile currentObj in fullConfigList.Values)
			{
				if (currentObj.Active) 
				{
					tmConfigValue = currentObj;					
					break;
				}
			}
			return tmConfigValue;
		}
		
		/// <summary>
		/// Same first-match rule as FindActiveDialProfile, applied to AgencyManagementSystem
		/// records.
		/// </summary>
		public static AgencyManagementSystem FindActiveAms()
		{
			AgencyManagementSystem tmConfigValue = null;
			OrderedHashtable fullConfigList = TMConfigManager.GetFullConfigList(new AgencyManagementSystem());
			foreach (AgencyManagementSystem currentObj in fullConfigList.Values)
			{
				if (currentObj.Active) 
				{
					tmConfigValue = currentObj;					
					break;
				}
			}
			return tmConfigValue;
		}
	}
}
