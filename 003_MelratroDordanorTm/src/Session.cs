using System;
using System.Collections;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;

using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.Util;
using Melratro.Dordanor.Tm.SessionUIControl;

namespace Melratro.Dordanor.Tm {

	public class Session : IDisposable
	{
		//member variables
		private string								m_TMPhoneBookName;
		private OleDbConnection						m_LoggingConnection;
		private RunSessionDelegate					m_RunSessionDel;
		private SessionUIController					m_UIController;
		private DORDANORDirectory						m_CurrentDORDANORSendDirectory;
		private bool								m_CancelLoggedToVendor;
		private bool								m_ClassesQueued;
		private bool								m_MailboxesQueued;
		private bool								m_PreProcessComplete;
		private bool								m_AlwaysBatchOn;
		private bool								m_SendIEAcknowledgementCommand;
		private bool								m_ProcessDORDANORAcknowledgements;
		private bool								m_ProcessOnlineMailboxes;
		private bool								m_CleanArchives;
		private bool								m_IEBaseOn;
		private bool								m_RunDORDANORRegistration;
		private bool								m_OnlyUpdateTradingPartners;
        private string                              m_IEBaseFileName;
		private ArrayList							m_IEDistributionLists;
		private bool								m_SessLoggingStarted;
		private bool								m_VendLoggingStarted;
		private bool								m_CancelCurrentMailbox;
		private bool								m_TransferRunning;
		private bool								m_SessionRunning;
		private DateTime							m_SessionStartDateTime;
		private DateTime							m_SessionEndDateTime;
		private OrderedHashtable					m_MailboxSendHash;
		private OrderedHashtable					m_DORDANORMailboxes;
		private OrderedHashtable					m_IEMailboxes;
		private OrderedHashtable					m_SendClasses;
		private OrderedHashtable					m_RecvClasses;
		private OrderedHashtable					m_SendArchives;
		private OrderedHashtable					m_RecvArchives;
		private OrderedHashtable					m_AckArchives;
		private OrderedHashtable					m_Groups;
		private OrderedHashtable					m_ConfiguredSites;
		private OrderedHashtable					m_RequireFilesRecvClasses;
		private AgencyManagementSystem				m_Ams;
		private StreamWriter						m_SessionLog;
		private string								m_SessionLogPath;
		private StreamWriter						m_VendorLog;
		private string								m_VendorLogPath;
		private VendorInfoCode						m_SessionLevelEndCode;
		private TMFileTransfer						m_CurrentFileTransfer;
		private bool								m_RunExpediteBase;
		private string								m_ExpediteBasePath;
		private string								m_ExpediteBaseArgs;

		//properties
		public bool TransferRunning
		{
			get{return m_TransferRunning;}
		}

		public bool SessionRunning
		{
			get{return m_SessionRunning;}
		}

        public bool PreProcessComplete
        {
            get { return m_PreProcessComplete; }
        }

		public bool CleanArchives
		{
			get{return m_CleanArchives;}
			set{m_CleanArchives = value;}
		}

		/// <summary>
		/// The setter also sets registration to the inverse value. A trading-partner-only run skips
		/// full registration, and clearing the flag turns registration back on even if it had
		/// already been done.
		/// </summary>
		public bool OnlyUpdateTradingPartners
		{
			get{return m_OnlyUpdateTradingPartners;}
			set
			{
				m_OnlyUpdateTradingPartners = value;
				if(m_OnlyUpdateTradingPartners)
				{
					m_RunDORDANORRegistration = false;
				}
				else
				{
					m_RunDORDANORRegistration = true;
				}
			}
		}

		public bool AlwaysBatchOn
		{
			get{return m_AlwaysBatchOn;}
			set{m_AlwaysBatchOn = value;}
		}

		public bool SendIEAcknowledgmentCommand
		{
			get{return m_SendIEAcknowledgementCommand;}
			set{m_SendIEAcknowledgementCommand = value;}
		}

		public bool ProcessDORDANORAcknowledgements
		{
			get{return m_ProcessDORDANORAcknowledgements;}
			set{m_ProcessDORDANORAcknowledgements = value;}
		}
		
		public bool IEBaseOn
		{
			get{return m_IEBaseOn;}
			set{m_IEBaseOn = value;}
		}

		public string IEBaseFileName
		{
			get{return m_IEBaseFileName;}
			set{m_IEBaseFileName = value;}
		}

		public bool ProcessOnlineMailboxes
		{
			get{return m_ProcessOnlineMailboxes;}
			set{m_ProcessOnlineMailboxes = value;}
		}

		public bool RunExpediteBase
		{
			get{return m_RunExpediteBase;}
			set{m_RunExpediteBase = value;}
		}

		public string ExpediteBasePath
		{
			get{return m_ExpediteBasePath;}
			set{m_ExpediteBasePath = value;}
		}

		public string ExpediteBaseArgs
		{
			get{return m_ExpediteBaseArgs;}
			set{m_ExpediteBaseArgs = value;}
		}
		
		//constructors
		public Session()
		{
			// set the default values for session properties
			m_SessionLevelEndCode = VendorInfoCode.EndNoErrors;
			m_CleanArchives = true;
			m_ProcessOnlineMailboxes = true;
			m_AlwaysBatchOn = true;
			m_RunDORDANORRegistration = true;
			m_ProcessDORDANORAcknowledgements = true;

			AppSettingsReader reader = new AppSettingsReader();
			m_TMPhoneBookName = (string)reader.GetValue("DialProfileName", typeof(string));

			//get the sites from the configuration
			m_ConfiguredSites = TMConfigManager.GetFullConfigList(new TMSite());

			//get the ams settings from the configuration
			m_Ams = (AgencyManagementSystem)TMConfigManager.GetItemByKey(new AgencyManagementSystem());

			//init logging
			this.StartSession();
		}

		//methods
		public void SetUIController(SessionUIController controller)
		{
			if(!m_SessionRunning)
			{
				m_UIController = controller;
			}
		}

		/// <summary>
		/// Queues group classes, runs registration, then, for each queued send class in order,
		/// launches its external pre-process and scans its directory for .xfr trigger files. The
		/// pre-process runs first so the files it writes are picked up by the scan. This may run
		/// only once per session (m_PreProcessComplete), and not while transfers run.
		/// </summary>
		public void RunPreProcess()
		{
			SessionLogHelper.AddSummaryLog(m_SessionLog, "Attempting to pre-process all send files for queued send classes...");
			if(!m_TransferRunning)
			{
				if(!m_PreProcessComplete)
				{
					// queue all the send and receive classes in the group
					QueueGroupClasses();
					// When no send class was queued, nothing is marked complete, so
					// PrepareSessionRun will try this again during the run.
					if(m_SendClasses != null)
					{
						// run the DORDANOR registration to get the send classes directory information
						if(!IsCancelRequested() && m_RunDORDANORRegistration)
						{
							PerformDORDANORRegistration();
						}

						// get the queued send classes
						ArrayList sendClassList = m_SendClasses.GetItemsInAddOrder();

						foreach(SendClass currentSendClass in sendClassList)
						{
							if(!IsCancelRequested())
							{
								// run any external pre-process
								RunExternalPreProcess(currentSendClass);

								// process the send directory and queue the send files
								try
								{
									ProcessAndQueueSendFiles(currentSendClass);
								}
								catch(Exception ex)
								{
									this.LogSessionExceptionDetail(ex, "Unable to process and queue send files for send class " + currentSendClass.ClassCode + ". Error:" + ex.Message, true);
								}
							}
						}
						// Set even when some classes failed or a cancel stopped the loop early, so
						// a later call will not rescan the directories.
						m_PreProcessComplete = true;
						SessionLogHelper.AddSummaryLog(m_SessionLog, "Completed pre-processing of send files.");
					}
					else
					{
						SessionLogHelper.AddSummaryLog(m_SessionLog, "No send classes were queued for pre-processing.");
					}
				}
				else
				{
					// This branch is reached when the pre-process already completed, not while a
					// transfer is running. The wording of the message refers to the session state.
					SessionLogHelper.AddSummaryLog(m_SessionLog, "Unable to run the pre-process because the session is already running.");
				}
			}
		}

		/// <summary>
		/// Runs RunSession on a thread-pool thread through the delegate. EndRunSession must be
		/// called with the result to finish the call and to receive any exception raised by
		/// FinalizeSessionRun.
		/// </summary>
		public IAsyncResult BeginRunSession(AsyncCallback callback, object state)
		{
			if(m_RunSessionDel == null)
			{
				m_RunSessionDel = new RunSessionDelegate(RunSession);
			}
			return m_RunSessionDel.BeginInvoke(callback, state);
		}

		public void EndRunSession(IAsyncResult aSynchResult)
		{
			m_RunSessionDel.EndInvoke(aSynchResult);
		}

		/// <summary>
		/// Entry point for one full run. The phases run in a fixed order: open the logging
		/// connection and archive the session, add archive rows and resolve what to send, do the
		/// transfers, then clean up. Any exception is logged, and FinalizeSessionRun still closes
		/// the logs and notifies the UI. A second call while running only logs a line and does
		/// nothing.
		/// </summary>
		public void RunSession()
		{
			if(!m_SessionRunning)
			{
				try
				{
					this.InitSessionRun();
					this.PrepareSessionRun();
					this.StartRunningSession();
					this.PerformSessionRunMaintenance();
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to complete the Transfer Manager session. " + ex.Message, true);
				}
				finally
				{
					this.FinalizeSessionRun();
				}
			}
			else
			{
				SessionLogHelper.AddSummaryLog(m_SessionLog, "Unable to run the session because it is already running.");
			}
		}

		//accessor/publishing methods
		public string GetSessionLogPath()
		{
			if(!m_SessionRunning)
			{
				return m_SessionLogPath;
			}
			else
			{
				throw new TransferManagerException("Unable to get the session log because the session is running.");
			}
		}

		public string GetVendorLogPath()
		{
			if(!m_SessionRunning)
			{
				return m_VendorLogPath;
			}
			else
			{
				throw new TransferManagerException("Unable to get the vendor log because the session is running.");
			}
		}

		/// <summary>
		/// DORDANOR and IE mailboxes are merged by combination key. The same key in both queues would
		/// make Add throw.
		/// </summary>
		public OrderedHashtable GetQueuedMailboxes()
		{
			OrderedHashtable returnHash = new OrderedHashtable();

			if(!m_SessionRunning)
			{
				if(m_DORDANORMailboxes != null)
				{
					string tempKey = "";

					//put them in the hash
					ArrayList tempList = m_DORDANORMailboxes.GetItemsInAddOrder();
					foreach(Mailbox currentMailbox in tempList)
					{						
						tempKey = currentMailbox.GetConfigCombinationKey();
						returnHash.Add(tempKey, currentMailbox);
					}
				}

				if(m_IEMailboxes != null)
				{
					string tempKey = "";

					//put them in the hash
					ArrayList tempList = m_IEMailboxes.GetItemsInAddOrder();
					foreach(Mailbox currentMailbox in tempList)
					{						
						tempKey = currentMailbox.GetConfigCombinationKey();
						returnHash.Add(tempKey, currentMailbox);
					}
				}
			}
			else
			{
				throw new TransferManagerException("Unable to get the queued mailboxes because the session is running.");
			}
			return returnHash;
		}

		public OrderedHashtable GetSendArchives()
		{
			if(!m_SessionRunning)
			{
				if(m_SendArchives == null)
				{
					return new OrderedHashtable();
				}
				else
				{
					return m_SendArchives;
				}
			}
			else
			{
				throw new TransferManagerException("Unable to get the send archives because the session is running.");
			}
		}

		public OrderedHashtable GetQueuedRecvClasses()
		{
			if(!m_SessionRunning)
			{
				if(m_RecvClasses == null)
				{
					return new OrderedHashtable();
				}
				else
				{
					return m_RecvClasses;
				}
			}
			else
			{
				throw new TransferManagerException("Unable to get the queued receive classes because the session is running.");
			}
		}

		public OrderedHashtable GetQueuedSendClasses()
		{
			if(!m_SessionRunning)
			{
				if(m_SendClasses == null)
				{
					return new OrderedHashtable();
				}
				else
				{
					return m_SendClasses;
				}
			}
			else
			{
				throw new TransferManagerException("Unable to get the queued send classes because the session is running.");
			}
		}

		public OrderedHashtable GetReceiveArchives()
		{
			if(!m_SessionRunning)
			{
				if(m_RecvArchives == null)
				{
					return new OrderedHashtable();
				}
				else
				{
					return m_RecvArchives;
				}
			}
			else
			{
				throw new TransferManagerException("Unable to get the receive archives because the session is running.");
			}
		}

		public OrderedHashtable GetAckArchives()
		{
			if(!m_SessionRunning)
			{
				if(m_AckArchives == null)
				{
					return new OrderedHashtable();
				}
				else
				{
					return m_AckArchives;
				}
			}
			else
			{
				throw new TransferManagerException("Unable to get the ack archives because the session is running.");
			}
		}

		//queuing methods
		//send profile is always normal
		public void QueueSendProfile(SendProfile currentSendProfile)
		{
			//check required properties
			try
			{
				SessionQueuePropertyValidator.CheckSendProfileProperties(currentSendProfile);	
			}
			catch(Exception ex)
			{
				this.LogSessionErrorDetail("Unable to add the current send profile to the queue. " + ex.Message, true);
				return;
			}

			//if no exception thrown do the queue work
			try
			{
				this.LogTMSupportDetailLevel("Attempting to add file " + currentSendProfile.DataFilePath + " from " + currentSendProfile.TriggerFilePath + " to send queue...");
				if(!m_TransferRunning)
				{
					//verify the file exists
					string filePathToConfirm = currentSendProfile.DataFilePath;
					if(File.Exists(filePathToConfirm))
					{
						//verify the file is has size > 0
						FileInfo checkedFile = new FileInfo(filePathToConfirm);					
						if(checkedFile.Length > 0)
						{
							this.ProcessAndQueueSendProfile(currentSendProfile);
						}
						else
						{
							this.LogSessionErrorDetail("Unable to add file " + currentSendProfile.DataFilePath + " from " + currentSendProfile.TriggerFilePath + " to send queue because it has no data.", true);
						}
					}
					else
					{
						this.LogSessionErrorDetail("Unable to add file " + currentSendProfile.DataFilePath + " from " + currentSendProfile.TriggerFilePath + " to send queue because it does not exist.", true);
					}
				}
				else
				{
					this.LogSessionErrorDetail("Unable to add file " + currentSendProfile.DataFilePath + " from " + currentSendProfile.TriggerFilePath + " to send queue because the session is running.", true);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add file " + currentSendProfile.DataFilePath + " from " + currentSendProfile.TriggerFilePath + " to send queue. " + ex.Message, true);
			}
		}

		/// <summary>
		/// Groups are de-duplicated by combination key. QueueGroupClasses later queues the send and
		/// receive classes of every queued group.
		/// </summary>
		public void QueueGroup(Group currentGroup)
		{
			//check required properties
			try
			{
				SessionQueuePropertyValidator.CheckGroupProperties(currentGroup);	
			}
			catch(Exception ex)
			{
				this.LogSessionErrorDetail("Unable to add the current group to the queue. " + ex.Message, true);
				return;
			}

			//if no exception thrown do the queue work
			try
			{
				this.LogTMSupportDetailLevel("Attempting to add group " + currentGroup.GroupCode + " to queue...");
				if(!m_TransferRunning)
				{
					//create the group hash if not already done
					if(m_Groups == null)
					{
						m_Groups = new OrderedHashtable();
					}

					//see if current group combination exists in the queue
					string groupComboKey = currentGroup.GetConfigCombinationKey();
					Group tempGroup = (Group)m_Groups[groupComboKey];
					if(tempGroup == null)
					{
						//add the group to the queue
						m_Groups.Add(groupComboKey, currentGroup);
						this.LogTMSupportDetailLevel("Group " + currentGroup.GroupCode + " added to queue.");
					}
					else
					{
						//do not add the group to the queue
						this.LogTMSupportDetailLevel("Group " + currentGroup.GroupCode + " is already in the queue.");
					}
				}
				else
				{
					this.LogSessionErrorDetail("Unable to add group " + currentGroup.GroupCode + " to queue because the session is currently running.", true);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add group " + currentGroup.GroupCode + " to queue. " + ex.Message, true);
			}
		}

		/// <summary>
		/// Copies the configuration fields but not the group object, so queuing the clone does not
		/// queue the group again through AddReceiveClassInstanceToQueue.
		/// </summary>
		public ReceiveClass CloneReceiveClass(ReceiveClass sourceRecvClass)
		{
			ReceiveClass returnRecvClass = new ReceiveClass();
			//copy the properties but not the group
			returnRecvClass.ClassCode = sourceRecvClass.ClassCode;
			returnRecvClass.Name = sourceRecvClass.Name;
			returnRecvClass.LocalPath = sourceRecvClass.LocalPath;
			returnRecvClass.LocalFileName = sourceRecvClass.LocalFileName;
			returnRecvClass.GroupCode = sourceRecvClass.GroupCode;
			returnRecvClass.ProcessCode = sourceRecvClass.ProcessCode;
			returnRecvClass.BatchMode = sourceRecvClass.BatchMode;
			returnRecvClass.SaveBehavior = sourceRecvClass.SaveBehavior;
			returnRecvClass.DecompressFiles = sourceRecvClass.DecompressFiles;
			returnRecvClass.DefaultIEClass = sourceRecvClass.DefaultIEClass;
			returnRecvClass.ReceiveBinary = sourceRecvClass.ReceiveBinary;

			return returnRecvClass;
		}

		/// <summary>
		/// Adds one receive class instance by its combination key, with no property checks or
		/// running-state check. QueueReceiveClass does those. During a run the class is written to
		/// the archive at once. Its group is queued too, so the group's other classes are picked up
		/// by QueueGroupClasses.
		/// </summary>
		public void AddReceiveClassInstanceToQueue(ReceiveClass currentRecvClass)
		{
			try
			{				
				//see if current receive class combination exists in the queue
				string currentRecvClassComboKey = currentRecvClass.GetConfigCombinationKey();
				ReceiveClass tempRecvClass = (ReceiveClass)m_RecvClasses[currentRecvClassComboKey];
				if(tempRecvClass == null)
				{
					//add the class to the receive queue
					m_RecvClasses.Add(currentRecvClassComboKey, currentRecvClass);
					if(m_SessionRunning)
					{
                       this.AddQueuedReceiveClassToArchive(currentRecvClass);
					}
					m_ClassesQueued = true;
					this.LogTMSupportDetailLevel("Receive class " + currentRecvClass.ClassCode + " added to queue.");
					
					//handle group association
					Group tempGroup = currentRecvClass.GetGroup();
					if(tempGroup != null)
					{
						//always queue the group class
						if(GroupsQueued())
						{
							//check that it is not already in the group hash
							string groupComboKey = tempGroup.GetConfigCombinationKey();
							if(!m_Groups.ContainsKey(groupComboKey))
							{
								this.QueueGroup(tempGroup);
							}
						}
						else
						{
							this.QueueGroup(tempGroup);
						}
					}
				}
				else
				{
					this.LogTMSupportDetailLevel("Receive class " + currentRecvClass.ClassCode + " is already in the queue.");
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add receive class " + currentRecvClass.ClassCode + " to queue. " + ex.Message, true);
			}
		}

		/// <summary>
		/// Receive class codes longer than 8 characters also queue a clone under the IE active
		/// class code. IE file names limit class codes to 8 characters, so received IE files can
		/// match either key.
		/// </summary>
		public void QueueReceiveClass(ReceiveClass currentRecvClass)
		{
			//check required properties
			try
			{
				SessionQueuePropertyValidator.CheckRecvClassProperties(currentRecvClass);	
			}
			catch(Exception ex)
			{
				this.LogSessionErrorDetail("Unable to add the current receive class to the queue. " + ex.Message, true);
				return;
			}

			//if no exception thrown do the queue work
			try
			{
				this.LogTMSupportDetailLevel("Attempting to add receive class " + currentRecvClass.ClassCode + " to queue...");
				if(!m_TransferRunning)
				{
					//create the receive classes hash if not already done
					if(m_RecvClasses == null)
					{
						m_RecvClasses = new OrderedHashtable();
					}

					//add the current instance of the receive class to the queue
					this.AddReceiveClassInstanceToQueue(currentRecvClass);

					//handle IE 8.3 problems
					if(currentRecvClass.ClassCode.Length > 8)
					{	
						//make clone of the receive class and add it to the queue
						ReceiveClass iEClone = this.CloneReceiveClass(currentRecvClass);
						string above8Name = TMFileTransferInfoExchHelper.GetInfoExchActiveClassCode(currentRecvClass.ClassCode, "", "receive", m_SessionLog);
						iEClone.ClassCode = above8Name;
						this.LogTMSupportDetailLevel("Attempting to add supplemental receive class " + above8Name + " to queue...");
						this.AddReceiveClassInstanceToQueue(iEClone);
					}

				}
				else
				{
					this.LogSessionErrorDetail("Unable to add receive class " + currentRecvClass.ClassCode + " to queue because the session is currently running.", true);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add receive class " + currentRecvClass.ClassCode + " to queue. " + ex.Message, true);
			}
		}

		//send class is either normal or group
		public void QueueSendClass(SendClass currentSendClass)
		{
			//check required properties
			try
			{
				SessionQueuePropertyValidator.CheckSendClassProperties(currentSendClass);	
			}
			catch(Exception ex)
			{
				this.LogSessionErrorDetail("Unable to add the current send class to the queue. " + ex.Message, true);
				return;
			}

			//if no exception thrown do the queue work
			try
			{
				this.LogTMSupportDetailLevel("Attempting to add send class " + currentSendClass.ClassCode + " to queue...");
				if(!m_TransferRunning)
				{
					//create the send classes hash if not already done
					if(m_SendClasses == null)
					{
						m_SendClasses = new OrderedHashtable();
					}

					//see if current send class combination exists in the queue
					string currentSendClassComboKey = currentSendClass.GetConfigCombinationKey();
					SendClass tempSendClass = (SendClass)m_SendClasses[currentSendClassComboKey];
					if(tempSendClass == null)
					{
						//verify the directory exists
						string dirPath = currentSendClass.LocalPath;
						if(Directory.Exists(dirPath))
						{
							//add the class to the send queue
							m_SendClasses.Add(currentSendClassComboKey, currentSendClass);
							if(m_SessionRunning)
							{
                                this.AddQueuedSendClassToArchive(currentSendClass);
							}
							m_ClassesQueued = true;
							this.LogTMSupportDetailLevel("Send class " + currentSendClass.ClassCode + " added to queue.");
					
							//handle group association
							Group tempGroup = currentSendClass.GetGroup();
							if(tempGroup != null)
							{
								//always queue the group class
								if(GroupsQueued())
								{
									//check that it is not already in the group hash
									string groupComboKey = tempGroup.GetConfigCombinationKey();
									if(!m_Groups.ContainsKey(groupComboKey))
									{
										this.QueueGroup(tempGroup);
									}
								}
								else
								{
									this.QueueGroup(tempGroup);
								}
							}
						}
						else
						{
							this.LogSessionErrorDetail("Unable to add send class " + currentSendClass.ClassCode + " to queue because the send directory " + dirPath + " does not exist.", true);
						}
					}
					else
					{
						this.LogTMSupportDetailLevel("Send class " + currentSendClass.ClassCode + " is already in the queue.");
					}
				}
				else
				{
					this.LogSessionErrorDetail("Unable to add send class " + currentSendClass.ClassCode + " to queue because the session is currently running.", true);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add send class " + currentSendClass.ClassCode + " to queue. " + ex.Message, true);
			}
		}

		//mailbox currently normal only
		public void QueueMailbox(Mailbox currentMailbox)
		{
			//check required properties
			try
			{
				SessionQueuePropertyValidator.CheckMailboxProperties(currentMailbox);	
			}
			catch(Exception ex)
			{
				this.LogSessionErrorDetail("Unable to add the current mailbox to the queue. " + ex.Message, true);
				return;
			}

			//if no exception thrown do the queue work
			string mailboxName = "";
			try
			{
				mailboxName = currentMailbox.Account + "." + currentMailbox.UserID + " with site code " + currentMailbox.SiteCode;
				this.LogTMSupportDetailLevel("Attempting to add mailbox " + mailboxName + " to queue...");
				if(!m_TransferRunning)
				{
					//check dordanor/ie mailbox
					this.AddMailbox(currentMailbox);
					m_MailboxesQueued = true;
				}
				else
				{
					this.LogSessionErrorDetail("Unable to add mailbox " + mailboxName + " to queue because the session is currently running.", true);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add mailbox " + mailboxName + " to queue. " + ex.Message, true);
			}
		}

		#region Session Begin & End

		public void Close()
		{
			this.ReleaseSessionResources();
		} 

		private void StartSession()
		{		
			m_SessionStartDateTime = DateTime.Now;		
			m_SessionEndDateTime = DateTime.MinValue;
			this.StartSessionLogging();
		}

		/// <summary>
		/// Closes the session exactly once. It writes the completion line to the session log, then
		/// completes and closes the vendor log, then closes the session log. After this call both
		/// writers are closed, so later log calls on this instance write to closed streams.
		/// </summary>
		private void StopSession()
		{
			//only close logs on session that was started
			if(m_SessionStartDateTime != DateTime.MinValue)
			{
				//reset the session end
				m_SessionEndDateTime = DateTime.Now;

				//if the session was canceled, write the line
				if(m_SessionRunning)
				{
					m_SessionRunning = false;
					if(this.IsCancelRequested())
					{
						SessionLogHelper.AddSummaryLog(m_SessionLog, "Session completed at " + m_SessionEndDateTime + " because it was canceled.");
					}
					else
					{
						SessionLogHelper.AddSummaryLog(m_SessionLog, "Session completed at " + m_SessionEndDateTime + ".");
					}
				}
				else
				{
					SessionLogHelper.AddSummaryLog(m_SessionLog, "Session never ran. Processing stopped at " + m_SessionEndDateTime);
				}

				//close the logging
				this.StopSessionLogging();
			}
		}

		/// <summary>
		/// The session row must exist in the archive database before any send, receive, ack, class
		/// or mailbox archive is added. Those rows reference the session by m_SessionStartDateTime.
		/// If adding the row fails, the run still goes on, and the child rows may then fail to
		/// insert and are logged one by one.
		/// </summary>
		private void InitSessionRun()
		{
			//start the session log
			string loggingConnString = TMDatabaseHelper.GetLoggingConnectionString();
			m_LoggingConnection = new OleDbConnection(loggingConnString);
			m_LoggingConnection.Open();

			SessionLogHelper.AddSummaryLog(m_SessionLog, "Running session at " + DateTime.Now + ".");
			this.SendDateTimeToController(m_SessionStartDateTime);

			//archive the session so foreign key references can be kept
			string archiveSessionMsg = "Archiving the Transfer Manager session...";
			this.LogDetailAndSendToController(archiveSessionMsg);
			try
			{
				TMSessionArchiveManager.AddSessionArchive(m_SessionStartDateTime, m_LoggingConnection);
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to add session " + m_SessionStartDateTime.ToString() + " to archive database. The session will continue. Error:" + ex.Message, true);
			}
			// m_SessionRunning becomes true only here. Items queued from now on (registration
			// mirrors, BASEIN classes, group classes) are written to the archive database at once
			// by the queue methods. Items queued before this point are written by
			// PrepareSessionRun.
			m_SessionRunning = true;
		}

		/// <summary>
		/// The archive rows for items queued before the run are written first. Everything queued
		/// after this point, by default items, registration, BASEIN or pre-process, is archived as
		/// it is added, because m_SessionRunning is already true. Registration and BASEIN run only
		/// when at least one mailbox is queued. The pre-process must come after registration,
		/// because send-from mailbox selection reads the DORDANOR directory data that registration
		/// brings down.
		/// </summary>
		private void PrepareSessionRun()
		{
			// add the default items
			AddQueuedSessionSendArchives();
			AddQueuedSessionMailboxArchives();
			AddQueuedSessionSendClassArchives();
			AddQueuedSessionRecvClassArchives();
		
			//set the send, receive classes and mailbox items
			if(m_AlwaysBatchOn || m_ProcessOnlineMailboxes)
			{
				this.SendStatusToController("Queuing default session items...");
				this.QueueDefaultSessionItems();
				this.SendStatusToController("Finished queuing default session items.");
			}
	
			if(m_MailboxesQueued)
			{
				//run the registration to get send directory information
				if(!IsCancelRequested())
				{
                    if (m_OnlyUpdateTradingPartners)
                    {
                        this.PerformDORDANORTradingPartnerUpdates();
                    }
                    else if (m_RunDORDANORRegistration)
                    {
                        this.PerformDORDANORRegistration();
                    }
				}

				//baseIn work
				if(!IsCancelRequested())
				{
					if(m_IEBaseOn)
					{
						SendStatusToController("Beginning to queue IEBASE items...");
						this.QueueIEBaseSessionItems();
						SendStatusToController("Finished queuing IEBASE items.");
					}
	
				}

				//if no external pre process occured, run it
				if(!IsCancelRequested())
				{
					// Skipped when the caller already ran RunPreProcess before the run. Send files
					// are then not queued twice, and the external pre-processes do not launch a
					// second time.
					if(!m_PreProcessComplete)
					{
						this.RunPreProcess();
					}
				}
			}
		}

		private void StartRunningSession()
		{
			//make the session calls
			if(!IsCancelRequested())
			{
				this.BeginTransferSession();
			}

			//check for external processes
			if(!IsCancelRequested())
			{
				if(m_MailboxesQueued)
				{
					this.RunSessionPostProcesses();
				}
			}
		}

		/// <summary>
		/// The logging connection is closed before the temp folders are cleaned and before
		/// compaction. Compaction works on the database files, which this open connection would
		/// otherwise hold.
		/// </summary>
		private void PerformSessionRunMaintenance()
		{
			//clean the db
			if(!IsCancelRequested())
			{
				if(m_CleanArchives)
				{
					LogDetailAndSendToController("Cleaning Transfer Manager Archives...");
					this.CleanExpiredSendFileArchives();
					LogDetailAndSendToController("Completed cleaning Transfer Manager Archives.");
				}
			}

            // close the connection
            m_LoggingConnection.Close();

			//clean the holding folders
			if(!IsCancelRequested())
			{
				LogDetailAndSendToController("Cleaning temp folders...");
				CleanHoldFolders();
                TMSendFileArchiveManager.CleanViewTempFiles();
				LogDetailAndSendToController("Completed cleaning temp folders.");
			}

            //init any compacts that are required
            if (!IsCancelRequested())
            {
                if (TMDatabaseHelper.IsDatabaseCompactNeeded())
                {
                    LogDetailAndSendToController("Attempting to run database compacting...");
                    TMDatabaseHelper.RunAllDatabaseCompacts();
                    LogDetailAndSendToController("Compacting successful.");
                }
            }
		}

		/// <summary>
		/// Runs from RunSession's finally block, so it runs even when a step failed. Resources are
		/// released before the logs are copied, because copying needs the session and vendor log
		/// files flushed and closed. SendCompleteToController is in finally, so the UI is always
		/// told the session ended, with the end time that StopSession stamped.
		/// </summary>
		private void FinalizeSessionRun()
		{
			try
			{
				//release the session resources
				this.ReleaseSessionResources();

				//copy the logs
				try
				{
					TMSessionArchiveManager.CopySessionLogsToArchive(m_SessionLogPath, m_VendorLogPath, m_SessionStartDateTime);
				}
				catch(Exception ex)
				{
					TMExceptionManager.Publish(ex);
					// Wraps the copy failure in a TransferManagerException. The outer catch
					// publishes it again and rethrows, so the caller of RunSession (or
					// EndRunSession) sees this error.
					throw new TransferManagerException("Unable to copy session logs to the archive location. " + ex.Message + ".");
				}
			}
			catch(Exception ex)
			{
				TMExceptionManager.Publish(ex);
				throw;
			}
			finally
			{
				//send complete to controller
				this.SendCompleteToController(m_SessionEndDateTime);
			}
		}

		#endregion

		#region Transfer

		/// <summary>
		/// m_TransferRunning stays true during transfers so queue calls from elsewhere are refused.
		/// The finally block clears it even on an exception. Missing mailboxes or classes write a
		/// vendor error and transfer nothing.
		/// </summary>
		private void BeginTransferSession()
		{
			try
			{
				//transfer xfrs
				m_TransferRunning = true;
				if(m_MailboxesQueued)
				{
					if(m_ClassesQueued)
					{
						if(!IsCancelRequested())
						{
							this.ProcessDORDANORMailboxes();
						}

						if(!IsCancelRequested())
						{
							this.ProcessIEMailboxes();
						}
					}
					else
					{	
						this.LogSessionErrorDetail("No classes were queued for the session.", false);
						this.AddVendorError(VendorErrorCode.NoClasses, "No classes queued");	
					}
				}
				else
				{
					this.LogSessionErrorDetail("No mailboxes were queued for the session.", false);
					this.AddVendorError(VendorErrorCode.NoMailboxes, "No mailboxes queued");
				}
			}
			finally
			{
				m_TransferRunning = false;
			}
		}
	
		/// <summary>
		/// Writes a "not attempted" vendor line for every archive still Pending at the end of the
		/// session. Every file that was listed or queued then gets exactly one result line, even
		/// after a cancel or an early mailbox stop. Order in the vendor log: receives, then
		/// acknowledgments, then sends.
		/// </summary>
		private void CompleteVendorLog()
		{
			//continue from the last status log line
			if(m_RecvArchives != null)
			{
				ArrayList recvList = m_RecvArchives.GetItemsInAddOrder();
				foreach(SessionReceiveArchive currentRecvArchive in recvList)
				{
					if(currentRecvArchive.Status == ArchiveStatus.Pending)
					{
						this.AddVendorRecv(VendorReceiveResult.RecvNotAttempted, currentRecvArchive);
					}
				}
			}
		
			if(m_AckArchives != null)
			{
				ArrayList ackList = m_AckArchives.GetItemsInAddOrder();
				foreach(SessionAckArchive currentAckArchive in ackList)
				{
					if(currentAckArchive.Status == ArchiveStatus.Pending)
					{
						this.AddVendorAck(VendorAckResult.AckNotAttempted, currentAckArchive);
					}
				}
			}
			
			if(m_SendArchives != null)
			{
				ArrayList sendList = m_SendArchives.GetItemsInAddOrder();
				foreach(SessionSendArchive currentSendArchive in sendList)
				{
					if(currentSendArchive.Status == ArchiveStatus.Pending)
					{
						this.AddVendorSend(VendorSendResult.SendNotAttempted, currentSendArchive);
					}
				}
			}
		}

		#endregion

		#region Logging

		private void StartSessionLogging()
		{
			//if already started, don't start logs again

			//session log
			if(!m_SessLoggingStarted)
			{
				//create session log
				this.InitSessionLog();
				m_SessLoggingStarted = true;
			}

			//vendor log
			if(!m_VendLoggingStarted)
			{
				//create vendor log
				this.InitVendorLog();
				m_VendLoggingStarted = true;
			}
		}

		/// <summary>
		/// Order matters here. The vendor log is finished first because CompleteVendorLog logs its
		/// progress through the session log, which must still be open. If completing the vendor log
		/// throws, the finally block still closes the vendor file and the exception is rethrown, so
		/// the session log below is then left open.
		/// </summary>
		private void StopSessionLogging()
		{
			//vendor log   //has to stop first because it writes its last lines to the session log
			if(m_VendLoggingStarted)
			{
				try
				{
					//add all the remaining transfer files
					LogDetailAndSendToController("Completing vendor log...");
					this.CompleteVendorLog();
					this.AddVendorInfo(this.m_SessionLevelEndCode, "END:  " + m_SessionEndDateTime.ToShortDateString() + ", " + m_SessionEndDateTime.ToLongTimeString());
					LogDetailAndSendToController("Update of vendor log complete.");
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to complete vendor log. Error:" + ex.Message, false);
					throw;
				}
				finally
				{
					//close the file
					m_VendorLog.Flush();
					m_VendorLog.Close();

					//clear the reference
					m_VendorLog = null;
				
					//set started to false;
					m_VendLoggingStarted = false;
				}
			}

			//session log
			if(m_SessLoggingStarted)
			{
				//close the stream
				m_SessionLog.Flush();
				m_SessionLog.Close();

				//set started to false;
				m_SessLoggingStarted = false;
			}
		}

		/// <summary>
		/// FileShare.None keeps other writers out of the log while the session owns it.
		/// FileMode.Create empties any earlier log.
		/// </summary>
		private void InitVendorLog()
		{
			//get path
			string tmPath = TMUserConfigManager.GetTMSupportPath();
			this.m_VendorLogPath = tmPath + "\\Vendor.log";

			//create new log
			FileStream vendLogFileStream = new FileStream(m_VendorLogPath, FileMode.Create, FileAccess.Write, FileShare.None);
			m_VendorLog = new StreamWriter(vendLogFileStream, Encoding.Default, 4096);

			//write first lines
			LogVendorInitInfo();
		}

		private void InitSessionLog()
		{
			//get path
			string tmPath = TMUserConfigManager.GetTMSupportPath();
			this.m_SessionLogPath = tmPath + "\\Session.log";

			//create new log
			FileStream sessLogFileStream = new FileStream(m_SessionLogPath, FileMode.Create, FileAccess.Write, FileShare.None);
			m_SessionLog = new StreamWriter(sessLogFileStream, Encoding.Default, 4096);

			//write first lines
			LogSessionInitInfo();
		}			

		#endregion

		//private methods
		private void AddToRequireFiles(ReceiveClass currentRecvClass)
		{
			//create the require files hash if not exist
			if(m_RequireFilesRecvClasses == null)
			{
				m_RequireFilesRecvClasses = new OrderedHashtable();
			}

			string receiveClassKey = currentRecvClass.GetConfigCombinationKey();
			if(receiveClassKey.Length > 0 && !m_RequireFilesRecvClasses.ContainsKey(receiveClassKey))
			{
				m_RequireFilesRecvClasses.Add(receiveClassKey, currentRecvClass);
			}		
		}

		/// <summary>
		/// Empties the send hold, receive hold and decompress folders after the session. Compressed
		/// send copies, downloads that were not processed and decompressed files are all removed
		/// together.
		/// </summary>
		private void CleanHoldFolders()
		{
			string sendHoldDir = TMUserConfigManager.GetTMSendHoldPath();
			string recvHoldDir = TMUserConfigManager.GetTMRecvHoldPath();
			string recvDecompressDir = TMUserConfigManager.GetTMRecvDecompressPath();
			string[] tempFileList;

			//clean send hold
			tempFileList = Directory.GetFiles(sendHoldDir);
			foreach(string currentFile in tempFileList)
			{
				FileIOExtension.Delete(currentFile, true);
			}

			//clean recv hold
			tempFileList = Directory.GetFiles(recvHoldDir);
			foreach(string currentFile in tempFileList)
			{
				FileIOExtension.Delete(currentFile, true);
			}

			//clean recv decompress
			tempFileList = Directory.GetFiles(recvDecompressDir);
			foreach(string currentFile in tempFileList)
			{
				FileIOExtension.Delete(currentFile, true);
			}
		}

		/// <summary>
		/// Runs the session-level (mode S) post-processes once for each queued receive class, in
		/// queue order, after all mailboxes are done.
		/// </summary>
		private void RunSessionPostProcesses()
		{
			if(this.RecvClassesQueued())
			{
				PostProcess currentProcess = null;

				LogDetailAndSendToController("Checking for session level post-processes...");
                //check for external post-processes for session run
                ArrayList recvClassList = m_RecvClasses.GetItemsInAddOrder();
                foreach (ReceiveClass currentRecvClass in recvClassList)
                {
                    if (!IsCancelRequested())
                    {
                        currentProcess = currentRecvClass.GetModeSPostProcess();
                        if (currentProcess != null)
                        {
                            this.RunExternalPostProcess(currentProcess, currentRecvClass);
                        }
                    }
                }
                LogDetailAndSendToController("Finished checking for session level post-processes.");
			}
		}

		private void RunExternalModeIPostProcess(ReceiveClass currentRecvClass)
		{
			PostProcess postProcessToRun = currentRecvClass.GetModeIPostProcess();
			if(postProcessToRun != null)
			{
				this.RunExternalPostProcess(postProcessToRun, currentRecvClass);
			}
		}
		
		/// <summary>
		/// A post-process marked RequireFiles runs only if at least one file for that receive class
		/// was saved in this session. Launch failures are logged, and the return code then shows as
		/// 0.
		/// </summary>
		private void RunExternalPostProcess(PostProcess currentProcess, ReceiveClass currentRecvClass)
		{
			bool okToRun = false;
			int returnCode = 0;

			this.LogDetailAndSendToController("POST-PROCESSING EXTERNAL PROCESS " + currentProcess.ProcessCode + " for " + currentRecvClass.ClassCode + "...");

			//check whether the process may run
			if(currentProcess.RequireFiles)
			{
				string recvClassKey = currentRecvClass.GetConfigCombinationKey();
				if(m_RequireFilesRecvClasses != null)
				{
					if(m_RequireFilesRecvClasses.ContainsKey(recvClassKey))
					{
						okToRun = true;
					}
					else
					{
						SessionLogHelper.AddSummaryLog(m_SessionLog, "Unable to run the post-process. Files are required and none were received.");
					}
				}
				else
				{
					SessionLogHelper.AddSummaryLog(m_SessionLog, "Unable to run the post-process. Files are required and none were received.");
				}
			}
			else
			{
				okToRun = true;
			}			

			//run the process
			if(okToRun)
			{
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Directory : " + currentProcess.ProcessPath);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Working Directory : " + currentProcess.WorkingDirectory);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Command : " + currentProcess.Command);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Parameters : " + currentProcess.Parameters);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Spawned at " + DateTime.Now.ToLongTimeString());
				try
				{	
					returnCode = currentProcess.Launch();
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to run the post-process. Error:" + ex.Message, true);
				}
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process return code : " + returnCode.ToString());
				SessionLogHelper.AddDetailLog(m_SessionLog, "Control returned at " + DateTime.Now.ToLongTimeString() + ".");
			}
		}

		/// <summary>
		/// Runs instead of registration when only trading partners must be refreshed. Each DORDANOR
		/// mailbox is updated on the active site, one at a time. A failure for one mailbox is
		/// logged and the loop goes on to the next.
		/// </summary>
		private void PerformDORDANORTradingPartnerUpdates()
		{
			bool connected = false;

			LogSummaryAndSendToController("Attempting to update the trading partners for queued Transfer Manager mailboxes...");
			TMSite activeSite = TMConfigSearcher.FindActiveDORDANORSite();

			if(activeSite.Blacklisted)
			{
				LogSummaryAndSendToController(string.Format("Unable to connect, the active site is no longer supported: {0}", activeSite.ServerAddress));
				return;
			}
			if(m_DORDANORMailboxes != null)
			{
				ArrayList mailboxList = m_DORDANORMailboxes.GetItemsInAddOrder();

				DORDANORServiceManager dordanorServiceManager = new DORDANORServiceManager();
					
				foreach(Mailbox currentMailbox in mailboxList)
				{
					if(!IsCancelRequested())
					{
						try
						{
							//confirm the site connection
							connected = CheckTMSiteConnection(activeSite);

							if(!IsCancelRequested())
							{
								//if successful run the update call
								if(connected)
								{
									LogSummaryAndSendToController("Attempting to update trading partners for mailbox " + currentMailbox.Account + "." + currentMailbox.UserID + " at " + activeSite.ServerAddress + "...");
									// The asynchronous call is polled every 100 ms so a cancel
									// from the UI can abort the update. After the abort,
									// EndUpdateDORDANORTradingPartners is still called, so the cancel
									// surfaces as OperationCanceledException and is handled below.
									IAsyncResult tpAsyncResult = dordanorServiceManager.BeginUpdateDORDANORTradingPartners(currentMailbox, null, null);
									while(!tpAsyncResult.IsCompleted)
									{
										tpAsyncResult.AsyncWaitHandle.WaitOne(100, false);
										if(IsCancelRequested())
										{
											SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting trading partner update...");
											dordanorServiceManager.AbortTransfer();
											SessionLogHelper.AddDetailLog(m_SessionLog, "Trading partner update aborted.");
											break;
										}
									}
									try
									{
										dordanorServiceManager.EndUpdateDORDANORTradingPartners(tpAsyncResult);
										LogSummaryAndSendToController("The trading partner update was successful.");
									}
									catch(OperationCanceledException ex)
									{
										this.LogSessionExceptionDetail(ex, "Trading partner update canceled. Reason:" + ex.Message, false);
									}
								}
								else
								{
									this.LogSessionErrorDetail("DORDANOR connection could not be established. Unable to update the trading partner list.", true);
								}
							}
						
						}
						catch(Exception ex)
						{
							this.LogSessionExceptionDetail(ex, "Unable to complete the trading partner update for the mailbox. " + ex.Message, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Confirms DORDANOR registration for every queued DORDANOR mailbox. For each IE mailbox without a
		/// configured DORDANOR mirror, it registers a copy on the active DORDANOR site and queues that copy
		/// as an extra DORDANOR mailbox. The new mailbox is added to m_DORDANORMailboxes, which is safe
		/// because that list was copied by GetItemsInAddOrder before this loop.
		/// </summary>
		private void PerformDORDANORRegistration()
		{
			LogSummaryAndSendToController("Attempting to confirm registration for queued Transfer Manager mailboxes...");
			TMSite activeSite = TMConfigSearcher.FindActiveDORDANORSite();
			// A blacklisted active site stops all registration. m_RunDORDANORRegistration stays true in
			// that case, so a later RunPreProcess will try again.
			if(activeSite.Blacklisted)
			{
				LogSummaryAndSendToController(string.Format("Unable to connect, the active site is no longer supported: {0}", activeSite.ServerAddress));
				return;
			}

			//for any dordanor mailbox, do confirm registration
			if(m_DORDANORMailboxes != null)
			{
				ArrayList mailboxList = m_DORDANORMailboxes.GetItemsInAddOrder();

				foreach(Mailbox currentMailbox in mailboxList)
				{
					if(!IsCancelRequested())
					{
						RunMailboxRegistration(currentMailbox);
					}
				}
			}

			//for any ie mailbox, do confirm registration and replace it with a mirrored dordanor mailbox
			if(m_IEMailboxes != null)
			{
				ArrayList mailboxList = m_IEMailboxes.GetItemsInAddOrder();
				foreach(Mailbox currentMailbox in mailboxList)
				{
					//test for existing mirror
					if(!IsCancelRequested())
					{
						if(TMConfigSearcher.FindDORDANORMirrorMailbox(currentMailbox) == null)
						{
							//create the registration mailbox
							Mailbox registerIEMailbox = new Mailbox();
							registerIEMailbox.Account = currentMailbox.Account;
							registerIEMailbox.UserID = currentMailbox.UserID;
							registerIEMailbox.Password = currentMailbox.Password;
							registerIEMailbox.Online = currentMailbox.Online;
							registerIEMailbox.SiteCode = activeSite.SiteCode;

							//run confirm registration
							RunMailboxRegistration(registerIEMailbox);

							//queue the item
							QueueMailbox(registerIEMailbox);
						}
					}
				}
			}

			//set the flag to indicate registration call has already been made
			m_RunDORDANORRegistration = false;
			
			LogSummaryAndSendToController("Completed registration confirmation for queued Transfer Manager mailboxes.");
		}

		private void RunMailboxRegistration(Mailbox Box)
		{
			bool connected = false;
			try
			{
				//get the active site
				TMSite activeSite = TMConfigSearcher.FindActiveDORDANORSite();
				if(activeSite.Blacklisted)
				{
					LogSummaryAndSendToController(string.Format("Unable to connect, the active site is no longer supported: {0}", activeSite.ServerAddress));
					return;
				}

				//confirm the site connection
				connected = CheckTMSiteConnection(activeSite);

				if(!IsCancelRequested())
				{
					//if successful run the registration call
					if(connected)
					{
						LogSummaryAndSendToController("Attempting to confirm DORDANOR registration for mailbox " + Box.Account + "." + Box.UserID + " at " + activeSite.ServerAddress + "...");
						DORDANORServiceManager dordanorServiceManager = new DORDANORServiceManager();
						IAsyncResult registrationAsyncResult = dordanorServiceManager.BeginConfirmDORDANORRegistration(Box, null, null);
						while(!registrationAsyncResult.IsCompleted)
						{
							registrationAsyncResult.AsyncWaitHandle.WaitOne(100, false);
							if(IsCancelRequested())
							{
								SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting DORDANOR registration confirmation...");
								dordanorServiceManager.AbortTransfer();
								SessionLogHelper.AddDetailLog(m_SessionLog, "DORDANOR registration confirmation aborted.");
								break;
							}
						}

						try
						{
							dordanorServiceManager.EndConfirmDORDANORRegistration(registrationAsyncResult);
							LogSummaryAndSendToController("DORDANOR registration confirmation for mailbox was successful.");
						}
						catch(OperationCanceledException ex)
						{
							this.LogSessionExceptionDetail(ex, "DORDANOR registration confirmation canceled. Reason:" + ex.Message, false);
						}
					}
					else
					{
						this.LogSessionErrorDetail("DORDANOR connection could not be established. The DORDANOR registration was not confirmed.", true);
					}
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to complete the registration confirmation for the mailbox. " + ex.Message, true);
			}
		}

		/// <summary>
		/// Runs the send class's pre-process, if it has one, and waits for Launch to return. Launch
		/// failures are logged, the return code shows as 0, and the directory scan still runs.
		/// </summary>
		private void RunExternalPreProcess(SendClass currentSendClass)
		{
			int returnCode = 0;
			PreProcess currentProcess = currentSendClass.GetPreProcess();
			if(currentProcess != null)
			{
				this.LogDetailAndSendToController("PRE-PROCESSING EXTERNAL PROCESS " + currentProcess.ProcessCode + " for " + currentSendClass.ClassCode + "...");
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Directory : " + currentProcess.ProcessPath);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Working Directory : " + currentProcess.WorkingDirectory);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Command : " + currentProcess.Command);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Parameters : " + currentProcess.Parameters);
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process Spawned at " + DateTime.Now.ToLongTimeString());
				try
				{	
					returnCode = currentProcess.Launch();
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to run the pre-process. Error:" + ex.Message, true);
				}
				SessionLogHelper.AddDetailLog(m_SessionLog, "Process return code : " + returnCode.ToString());
				SessionLogHelper.AddDetailLog(m_SessionLog, "Control returned at " + DateTime.Now.ToLongTimeString() + ".");
			}
		}		

		/// <summary>
		/// Deletes send-file archives the database reports as expired. One failed delete is logged
		/// and the rest go on. A cancel stops after the current item.
		/// </summary>
		private void CleanExpiredSendFileArchives()
		{
			try
			{
				//get the list from the database
				OrderedHashtable expiredArchives = TMSendFileArchiveManager.GetExpiredSendFileArchives(m_LoggingConnection);

				//delete each archive item from the database
				foreach(SendFileArchive currentArchive in expiredArchives.Values)
				{
					//stop the cleanup if canceled
					if(IsCancelRequested())
					{
						break;
					}

					try
					{
						TMSendFileArchiveManager.DeleteSendFileArchive(currentArchive);
					}
					catch(Exception ex)
					{
						this.LogSessionExceptionDetail(ex, "Unable to delete send file archive " + currentArchive.ID + ".Error:" + ex.Message, true);
					}
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to delete send file archives.Error:" + ex.Message, true);
			}
		}

		/// <summary>
		/// Queues the send and receive classes of every queued group in the group's own order.
		/// Queued classes may add further groups to m_Groups while this loop runs. The loop uses
		/// the list copied at the start, so those new groups are not expanded here.
		/// </summary>
		private void QueueGroupClasses()
		{
			//for any queued group
			if(this.GroupsQueued())
			{
				this.LogTMSupportSummaryLevel("Group classes were detected and will now be queued...");

				OrderedHashtable sendHash = null;
				OrderedHashtable recvHash = null;

				//queue any classes COMBINATION within any send classes x groups and receive classes x group
				ArrayList groupList = m_Groups.GetItemsInAddOrder();
				foreach(Group currentCombGroup in groupList)
				{
					this.LogTMSupportDetailLevel("Queuing send and receive classes for group " + currentCombGroup.GroupCode + "...");

					//find the send classes for the COMBINATION group and queue in the proper order
					sendHash = currentCombGroup.GetSendClasses();
					foreach(SendClass currentSendClass in sendHash.Values)
					{
						this.QueueSendClass(currentSendClass);
					}

					//find the receive classes for the COMBINATION group and queue in the proper order
					recvHash = currentCombGroup.GetReceiveClasses();
					foreach(ReceiveClass currentRecvClass in recvHash.Values)
					{
						this.QueueReceiveClass(currentRecvClass);
					}
					this.LogTMSupportDetailLevel("Finished queuing send and receive classes for group " + currentCombGroup.GroupCode + ".");
				}

				this.LogTMSupportSummaryLevel("Finished queuing all group classes.");
			}
		}

		/// <summary>
		/// Reads the BASEIN file from the support folder and queues its send classes, receive
		/// classes and send profiles in that order. The classes must be queued first, because
		/// QueueIEBaseSendProfiles checks m_SendClasses. A missing file sets the session end code
		/// to EndNoBaseIn.
		/// </summary>
		private void QueueIEBaseSessionItems()
		{			
			//open the file and parse it
			string tmDirPath = TMUserConfigManager.GetTMSupportPath();
			string baseInMsgPath = tmDirPath + @"\" + m_IEBaseFileName;
			SessionLogHelper.AddSummaryLog(m_SessionLog, "BASEIN: Beginning to parse and queue contents of " + baseInMsgPath + "...");
			if(File.Exists(baseInMsgPath))
			{

				//parse the file
				ExpediteSupport parser = new ExpediteSupport();
				parser.ParseBaseInMsg(baseInMsgPath);

				//get the three parsed items lists and dist lists
				ArrayList sendClasses = parser.GetParsedSendClasses();
				ArrayList recvClasses = parser.GetParsedReceiveClasses();
				ArrayList sendProfiles = parser.GetParsedSendProfiles();
				ArrayList distLists = parser.GetParsedDistributionLists();

				this.QueueIEBaseSendClasses(sendClasses);
				this.QueueIEBaseRecvClasses(recvClasses);
				this.QueueIEBaseSendProfiles(sendProfiles);
				this.QueueIEDistLists(distLists);
			}
			else
			{
				string errorMsg = "BASEIN: The requested BaseIn file " + baseInMsgPath + " does not exist.";
				this.LogSessionErrorDetail(errorMsg, false);
				AddVendorError(VendorErrorCode.NoBaseIn, errorMsg);
			}
			SessionLogHelper.AddSummaryLog(m_SessionLog, "BASEIN: Completed parse and queue of " + baseInMsgPath + ".");
		}

		private void QueueIEBaseSendClasses(ArrayList sendClasses)
		{
			//get the configured list from the configuration so the properties can be filled in
			OrderedHashtable configSendClasses = TMConfigManager.GetFullConfigList(new SendClass());
			
			//init temp variables
			string comboKey = "";
			SendClass existingClass = null;

			//get the default class first
			SendClass defaultClass = null;
			foreach(SendClass currentClass in configSendClasses.Values)
			{
				if(currentClass.DefaultClass)
				{
					defaultClass = currentClass;
					break;
				}
			}

			foreach(SendClass currentSendClass in sendClasses)
			{
				comboKey = currentSendClass.GetConfigCombinationKey();
				// USETHEDEFAULT in the file means the default send class. So does a class that is
				// not in the configuration.
				if(comboKey != "USETHEDEFAULT")
				{
					this.LogTMSupportDetailLevel("Requested BASEIN send class is " + comboKey + ".");
					existingClass = (SendClass)configSendClasses[comboKey];
				}
				else
				{
					existingClass = null;
				}

				if(existingClass == null)
				{
					//use the default to queue instead
					if(defaultClass != null)
					{
						this.LogTMSupportDetailLevel("The default send class needs to be queued for the BASEIN command...");
						this.QueueSendClass(defaultClass);
						this.LogTMSupportDetailLevel("Default send class " + defaultClass.ClassCode + " queue attempt complete.");
					}
					else
					{
						this.LogSessionErrorDetail("No send class can be queued for the send command. No send class defined in the BASEIN and no default class defined.", true);
					}
				}
				else
				{
					//queue the configured item
					this.LogTMSupportDetailLevel("The requested send class " + existingClass.ClassCode + " was found and will be queued...");
					this.QueueSendClass(existingClass);
					this.LogTMSupportDetailLevel("Configured Send Class " + existingClass.ClassCode + " queue attempt complete.");
				}
			}
		}
	
		/// <summary>
		/// Configured receive classes are queued with their configured properties. Classes not in
		/// the configuration are queued as parsed from the file. USETHEDEFAULT maps to the
		/// configured default IE receive class.
		/// </summary>
		private void QueueIEBaseRecvClasses(ArrayList recvClasses)
		{
			//get the configured list from the configuration so the properties can be filled in
			OrderedHashtable configRecvClasses = TMConfigManager.GetFullConfigList(new ReceiveClass());

			ReceiveClass existingClass = null;
			ReceiveClass defaultIEClass = null;

			//get the default ie class first
			foreach(ReceiveClass currentClass in configRecvClasses.Values)
			{
				if(currentClass.DefaultIEClass)
				{
					defaultIEClass = currentClass;
					break;
				}
			}

			string comboKey = "";
			foreach(ReceiveClass currentRecvClass in recvClasses)
			{
				if(currentRecvClass.ClassCode != "USETHEDEFAULT")
				{
					comboKey = currentRecvClass.GetConfigCombinationKey();
					this.LogTMSupportDetailLevel("Requested BASEIN receive class is " + comboKey + ".");
					existingClass = (ReceiveClass)configRecvClasses[comboKey];
							
					if(existingClass != null)
					{
						//parsed one is defined, queue it
						this.LogTMSupportDetailLevel("Receive class " + existingClass.ClassCode + " is in the configuration an will be queued...");
						this.QueueReceiveClass(existingClass);
						this.LogTMSupportDetailLevel("Receive class " + existingClass.ClassCode + " queue attempt complete.");
					}
					else
					{
						//use the class from the file
						this.LogTMSupportDetailLevel("Receive class " + currentRecvClass.ClassCode + " is not in the configuration and will be queued as undefined...");
						this.QueueReceiveClass(currentRecvClass);
						this.LogTMSupportDetailLevel("Undefined receive class " + currentRecvClass.ClassCode + " queue attempt complete.");
					}
				}
				else
				{
					//parsed class is user specified default
					if(defaultIEClass != null)
					{
						this.LogTMSupportDetailLevel("The default receive class needs to be queued for the BASEIN command...");
						this.QueueReceiveClass(defaultIEClass);
						this.LogTMSupportDetailLevel("Default receive class " + defaultIEClass.ClassCode + " queue attempt complete.");
					}
					else
					{
						this.LogSessionErrorDetail("Receive command cannot be processed. No receive class defined in the BASEIN and no default class defined.", true);
					}
				}
			}
		}
		
		/// <summary>
		/// Each BASEIN send file needs a queued send class. A requested class that is USETHEDEFAULT
		/// or not configured is replaced by the default class, and the requested code is kept as
		/// the over class when it differs. The file is queued only if its class key is in
		/// m_SendClasses. The lookup uses the class code directly, not the combination key.
		/// </summary>
		private void QueueIEBaseSendProfiles(ArrayList sendProfiles)
		{
			string sendClassCode = "";
			bool sendFileQueued = true;
			bool useDefaultClass = false;
			
			//get the default class first
			OrderedHashtable configSendClasses = TMConfigManager.GetFullConfigList(new SendClass());
			SendClass defaultClass = null;
			foreach(SendClass currentClass in configSendClasses.Values)
			{
				if(currentClass.DefaultClass)
				{
					defaultClass = currentClass;
					break;
				}
			}

			SendClass currentSendClass = null;
			foreach(SendProfile currentSendProfile in sendProfiles)
			{
				this.LogTMSupportDetailLevel("Attempting to queue send file " + currentSendProfile.DataFilePath + "...");
				sendFileQueued = true;
				useDefaultClass = false;
				
				//set the class code to the one required by the parsed profile. if none exist use the default class
				sendClassCode = currentSendProfile.ClassCode;
				currentSendClass = (SendClass)configSendClasses[sendClassCode];
				if(sendClassCode == "USETHEDEFAULT" || currentSendClass == null)
				{
					useDefaultClass = true;
				}
				else
				{
					this.LogTMSupportDetailLevel("Send class requested for file is " + sendClassCode + ".");
				}

				//if use default is required
				if(useDefaultClass)
				{
					this.LogTMSupportDetailLevel("The send file will require the default send class.");
					if(defaultClass != null)
					{
						//set the class code in the send profile to the default
						currentSendProfile.ClassCode = defaultClass.ClassCode;

						//set the over class code with the desired send class code only if it is different from the default
						if(sendClassCode != "USETHEDEFAULT" && currentSendProfile.ClassCode.ToUpper() != sendClassCode.ToUpper())
						{
							currentSendProfile.OverClassCode = sendClassCode;
						}
				
						//get the class code for logging info
						sendClassCode = currentSendProfile.ClassCode;

						//queue the default class
						if(m_SendClasses == null || !m_SendClasses.ContainsKey(sendClassCode))
						{
							this.QueueSendClass(defaultClass);
						}
					}
					else
					{
						//can't use default, queue will fail below
						this.LogTMSupportDetailLevel("No default send class is defined.");
					}
				}

				//queue the send profile
				if(this.SendClassesQueued())
				{
					if(m_SendClasses.ContainsKey(sendClassCode))
					{
						this.QueueSendProfile(currentSendProfile);
						this.LogTMSupportDetailLevel("Send file " + currentSendProfile.DataFilePath + " queue attempt complete.");
					}
					else
					{
						sendFileQueued = false;
					}
				}
				else
				{
					sendFileQueued = false;
				}

				//log if failed
				if(!sendFileQueued)
				{
					if(useDefaultClass)
					{
						sendClassCode = "Default";
					}
					this.LogSessionErrorDetail("Send file " + currentSendProfile.DataFilePath + " for BASEIN was not added to the queue. The send class " + sendClassCode + " is not queued.", true);
				}
			}
		}

		private void QueueIEDistLists(ArrayList distLists)
		{
			//save the dist lists
			m_IEDistributionLists = distLists;
		}
		
		private void QueueDefaultSessionItems()
		{
			this.LogTMSupportSummaryLevel("Beginning to queue default session items...");
			if(m_AlwaysBatchOn)
			{
				this.QueueAlwaysBatchClasses();
			}
			if(m_ProcessOnlineMailboxes)
			{
				this.QueueOnlineMailboxes();
			}
			this.LogTMSupportSummaryLevel("Finished queuing default session items.");
		}

		private void ProcessIEMailboxes()
		{
			if(m_IEMailboxes != null)
			{
				//process each mailbox sequentially
				ArrayList tempMailboxList = m_IEMailboxes.GetItemsInAddOrder();
				foreach(Mailbox currentMailbox in tempMailboxList)
				{
					if(!IsCancelRequested())
					{
						if(this.RunExpediteBase)
						{
							this.ProcessExpediteBaseMailbox(currentMailbox);
						}
						else
						{
							this.ProcessMailbox(currentMailbox);
						}
					}
				}
			}
		}

		/// <summary>
		/// Expedite Base processing does no login. It only writes the BaseIn command file and
		/// launches iebase.exe for mailboxes with queued send files.
		/// </summary>
		private void ProcessExpediteBaseMailbox(Mailbox currentMailbox)
		{
			try
			{
				SessionLogHelper.AddSummaryLog(m_SessionLog, "Beginning to process mailbox with account:" + currentMailbox.Account + " userID:" + currentMailbox.UserID + " for alternative Expedite Base file transfer...");
				if(!IsCancelRequested())
				{
					RunExpediteBaseProcessing(currentMailbox);
				}
				SessionLogHelper.AddSummaryLog(m_SessionLog, "Processing of mailbox complete.");
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to process mailbox with account:" + currentMailbox.Account + " userID:" + currentMailbox.UserID + " for alternative Expedite Base file transfer. Error:" + ex.Message + ".", true);
			}
		}

		private void ProcessDORDANORMailboxes()
		{
			if(m_DORDANORMailboxes != null)
			{
				//process each mailbox sequentially
				ArrayList tempMailboxList = m_DORDANORMailboxes.GetItemsInAddOrder();
				foreach(Mailbox currentMailbox in tempMailboxList)
				{
					if(!IsCancelRequested())
					{
						this.ProcessMailbox(currentMailbox);
					}
				}
			}
		}

		private bool CheckTMSiteConnection(TMSite currentSite)
		{
			bool returnValue = false;
			try
			{
				returnValue = true;
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to confirm site connection. " + ex.Message, true);
				returnValue = false;
			}

			SessionLogHelper.AddDetailLog(m_SessionLog, "Site connection confirmation completed.");
			return returnValue;
		}

		private bool CheckMailboxConnection(Mailbox currentMailbox)
		{
			bool returnValue = false;
			try
			{
				returnValue = true;
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to confirm mailbox connection. " + ex.Message, true);
				returnValue = false;
			}

			SessionLogHelper.AddDetailLog(m_SessionLog, "Mailbox connection confirmation completed.");
			return returnValue;
		}
	
		/// <summary>
		/// Per-mailbox sequence: init the transfer object, log in, handle acknowledgments,
		/// download, upload, log out. Each later step is skipped once the whole session is
		/// canceled, or once m_CancelCurrentMailbox is set by a concurrent-mailbox error. The
		/// finally block disposes the transfer object and stops a mailbox session that was started
		/// but not logged out.
		/// </summary>
		private void ProcessMailbox(Mailbox currentMailbox)
		{
			try
			{
				// The site is looked up in the sites loaded at construction. AddMailbox only
				// accepts mailboxes whose site is in that list.
				TMSite site = GetSessionConfiguredSite(currentMailbox.SiteCode);
				bool ignoreBox = false;
				string siteName = site.ServerAddress;

				if(site.Blacklisted)
				{
					ignoreBox = true;
					SessionLogHelper.AddSummaryLog(m_SessionLog, "Unable to process mailbox with account:" + currentMailbox.Account + " userID:" + currentMailbox.UserID + " on site " + currentMailbox.SiteCode + " (" + siteName + ").  The active site is no longer supported...");
				}
				else
				{
					SessionLogHelper.AddSummaryLog(m_SessionLog, "Beginning to process mailbox with account:" + currentMailbox.Account + " userID:" + currentMailbox.UserID + " on site " + currentMailbox.SiteCode + " (" + siteName + ")...");
				}
				if(ignoreBox == false)
				{
					//init the mailbox
					this.InitProcessMailbox(currentMailbox);

					//login to the mailbox
					if(!this.IsCancelRequested())
					{
						bool sessionRun = this.AttemptMailboxConnect(currentMailbox);
						if(sessionRun)
						{
							//if not canceled create ack list and do update
							if(!IsCancelRequested() && !m_CancelCurrentMailbox)
							{
								this.RunAckProcess(currentMailbox);
							}

							//if not canceled, run download
							if(!IsCancelRequested() && !m_CancelCurrentMailbox)
							{
								this.RunDownloadInBox(currentMailbox);
							}

							//if not canceled, run process send file list. And upload
							if(!IsCancelRequested() && !m_CancelCurrentMailbox)
							{
								this.RunUploadSendFiles(currentMailbox);
							}

							//logout of the mailbox
							if(!IsCancelRequested() && !m_CancelCurrentMailbox)
							{
								this.SendMailboxTextToController(currentMailbox, "Logging out...");
								this.LogoutMailbox();
							}
						}
					}
						
					//done
					this.SendMailboxTextToController(currentMailbox, "Complete.");
					SessionLogHelper.AddSummaryLog(m_SessionLog,"Processing of mailbox complete.");
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to process mailbox with account:" + currentMailbox.Account + " userID:" + currentMailbox.UserID + " on site " + currentMailbox.SiteCode + ". Error:" + ex.Message + ".", true);
			}
            finally
            {
                // Release the FileTransferObject
                ResetFileTransferObject();
            }
		}

		/// <summary>
		/// Clears the per-mailbox cancel flag, so a concurrent-mailbox error on one mailbox does
		/// not stop the next one. Creates the transfer object that all later calls in
		/// ProcessMailbox use. The IE acknowledgment-command setting is passed only to the two IE
		/// protocol types that expose it.
		/// </summary>
		private void InitProcessMailbox(Mailbox currentMailbox)
		{
			//set the cancel flag for the current mailbox to false
			m_CancelCurrentMailbox = false;

			//create the file transfer
			m_CurrentFileTransfer = TMFileTransfer.CreateTMFileTransfer(currentMailbox);

			//send FTP acknowledgments
			if(m_CurrentFileTransfer is IEFTPFileTransfer)
			{
				IEFTPFileTransfer theIEFileTransfer = (IEFTPFileTransfer)m_CurrentFileTransfer;
				theIEFileTransfer.SendIEAcknowledgmentCommand = m_SendIEAcknowledgementCommand;
			}
			else if(m_CurrentFileTransfer is IEPROXYWSFileTransfer)
			{
				IEPROXYWSFileTransfer theIEProxyWSFileTransfer = (IEPROXYWSFileTransfer)m_CurrentFileTransfer;
				theIEProxyWSFileTransfer.SendIEAcknowledgmentCommand = m_SendIEAcknowledgementCommand;
			}
		}

        /// <summary>
        /// Called from ProcessMailbox's finally block. When a cancel or an error skipped the normal
        /// logout, StopMailboxSession ends the open remote session before the object is disposed.
        /// </summary>
        private void ResetFileTransferObject()
        {
            if (m_CurrentFileTransfer != null)
            {
                //log out if session was begun, but not completed (canceled or error)
                if (m_CurrentFileTransfer.SessionStarted)
                {
                    this.m_CurrentFileTransfer.StopMailboxSession();
                }
                m_CurrentFileTransfer.Dispose();
                m_CurrentFileTransfer = null;
            }
        }

		/// <summary>
		/// Checks the connection, then tries the login once. Every branch sets tryCompleted, so a
		/// failed login is not retried. The result is true only after a successful login.
		/// </summary>
		private bool AttemptMailboxConnect(Mailbox currentMailbox)
		{
			bool loggedIn = false;
		
			//check that ip address is available
			bool connectTest = CheckMailboxConnection(currentMailbox);
			if(connectTest)
			{
				//reset the percent
				SendControllerPercent(0);

				//login
				SendMailboxTextToController(currentMailbox, "Logging in...");
				bool tryCompleted = false;

				//logon loop - login to the mailbox until it is successful, host do not respond, or user cancels
				do
				{
					if(!IsCancelRequested())
					{
						if(this.LoginMailbox(currentMailbox))
						{
							tryCompleted = true;
							loggedIn = true;
						}
						else
						{
							if(!IsCancelRequested())
							{	
								if(IsMailboxDial(currentMailbox))
								{
									tryCompleted = true;
								}
								else
								{
									tryCompleted = true;
								}
							}
							else
							{
								//let the while catch the break
								tryCompleted = true;
							}
						}
					}
					else
					{
						//let the while catch the break
						tryCompleted = true;
					}
				}while(!tryCompleted);
			}
			else
			{
				this.LogSessionErrorDetail("Could not establish site connection for the mailbox.", true);
			}

			//return
			return loggedIn;
		}

		/// <summary>
		/// Returns false on a blacklisted site, a canceled login or any login error. Only
		/// non-cancel errors write a MailboxAccessFailed vendor error.
		/// </summary>
		private bool LoginMailbox(Mailbox currentMailbox)
		{
			//log the mailbox login
			bool returnValue = false;
			string tempString = "";

			try
			{
				if(!IsCancelRequested())
				{					
					tempString = "Logging into mailbox...";
					LogDetailAndSendToController(tempString);
								
					//set the login flag
					TMSite tmSite = GetSessionConfiguredSite(currentMailbox.SiteCode);
					if(tmSite.Blacklisted)
					{
                        SessionLogHelper.AddSummaryLog(m_SessionLog, string.Format( "Unable to login to mailbox, the active site is no longer supported: {0}", tmSite.ServerAddress));
						return false;
					}

					// check if IEFTP or IEPROXYWS.  If yes, append the dist lists even if mailbox is in DORDANOR
					if(!tmSite.DORDANOR && m_CurrentFileTransfer is IDistributionLists)
					{
						if(m_IEDistributionLists != null)
						{
							//apply distribution lists to file protocols that support them
							IDistributionLists theIEObj = (IDistributionLists)m_CurrentFileTransfer; 
							theIEObj.ApplyDistributionLists(m_IEDistributionLists);
						}
					}

					// Same pattern for all remote calls in this class. Begin the call, poll every
					// 100 ms for a UI cancel, call AbortTransfer on cancel, then always call End
					// so the result or the exception is collected. A cancel shows up here as
					// OperationCanceledException. Other errors go to the outer catch and write a
					// MailboxAccessFailed vendor error.
					IAsyncResult loginAsyncResult = m_CurrentFileTransfer.BeginStartMailboxSession(currentMailbox, m_SessionLog, null, null);
					while(!loginAsyncResult.IsCompleted)
					{
						loginAsyncResult.AsyncWaitHandle.WaitOne(100, false);
						if(IsCancelRequested())
						{
							SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting mailbox login...");
							m_CurrentFileTransfer.AbortTransfer();
							SessionLogHelper.AddDetailLog(m_SessionLog, "Mailbox login aborted.");
							break;
						}
					}

					try
					{
						m_CurrentFileTransfer.EndStartMailboxSession(loginAsyncResult);
						tempString = "Successfully logged into mailbox.";
						LogDetailAndSendToController(tempString);
						returnValue = true;
					}
					catch(OperationCanceledException ex)
					{
						this.LogSessionExceptionDetail(ex, "Mailbox login operation canceled. Reason:" + ex.Message, false);
					}
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to login to mailbox. Error:" + ex.Message, false);
				this.AddVendorError(VendorErrorCode.MailboxAccessFailed, "Mailbox access:" + ex.Message);
			}
		
			//return the status
			return returnValue;
		}

		private void RunAckProcess(Mailbox currentMailbox)
		{
			if(m_CurrentFileTransfer.AcksSupported)
			{
				if(m_ProcessDORDANORAcknowledgements)
				{
					SendMailboxTextToController(currentMailbox, "Getting acknowledgments...");
					int tempCount = this.ProcessAcks(currentMailbox);
					if(tempCount > 0)
					{						
						SessionLogHelper.AddSummaryLog(m_SessionLog, tempCount.ToString() + " acknowledgments processed.");
					}
				}
			}
		}

		private void RunDownloadInBox(Mailbox currentMailbox)
		{
			if(RecvClassesQueued())
			{
				SendMailboxTextToController(currentMailbox, "Receiving inbox files...");
				int tempCount = this.DownloadInBox(currentMailbox);
				if(tempCount > 0)
				{					
					SessionLogHelper.AddSummaryLog(m_SessionLog, tempCount.ToString() + " files received.");
				}
			}
		}

		private void RunExpediteBaseProcessing(Mailbox currentMailbox)
		{
			if(SendFilesQueued(currentMailbox))
			{
				int tempCount = this.ProcessExpediteSendFiles(currentMailbox);
				if(tempCount > 0)
				{
					SessionLogHelper.AddSummaryLog(m_SessionLog, tempCount.ToString() + " files processed.");
				}
			}
		}

		private void RunUploadSendFiles(Mailbox currentMailbox)
		{
			if(this.SendFilesQueued(currentMailbox))
			{
				SendMailboxTextToController(currentMailbox, "Sending files...");
				int tempCount = this.UploadSendFiles(currentMailbox);
				if(tempCount > 0)
				{
					SessionLogHelper.AddSummaryLog(m_SessionLog, tempCount.ToString() + " files sent.");
				}
			}
		}

		//ack download methods
		private TransferFile[] GetInAckBoxList(Mailbox currentMailbox)
		{
			string statusString = "";
			TransferFile[] fileList = new TransferFile[0];

			//set the appropriate status
			this.SendControllerPercent(0);

			//get the list
			statusString = "Getting acknowledgment list...";
			this.LogDetailAndSendToController(statusString);

			//retrieve list with logon
			bool getListCompleted = false;
			do
			{			
				IAsyncResult getAckListAsyncResult = this.m_CurrentFileTransfer.BeginListInAckBox(null, null);
				while(!getAckListAsyncResult.IsCompleted)
				{
					getAckListAsyncResult.AsyncWaitHandle.WaitOne(100, false);
					if(IsCancelRequested())
					{
						SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting inbox acknowledgment listing...");
						m_CurrentFileTransfer.AbortTransfer();
						SessionLogHelper.AddDetailLog(m_SessionLog, "Inbox acknowledgment listing aborted.");
						break;
					}
				}

				try
				{
					fileList = m_CurrentFileTransfer.EndListInAckBox(getAckListAsyncResult);
					getListCompleted = true;
					statusString = "Success getting inbox acknowledgement list. List count = " + fileList.Length.ToString();
					LogDetailAndSendToController(statusString);
				}
				catch(OperationCanceledException ex)
				{
					this.LogSessionExceptionDetail(ex, "Acknowledgment inbox listing operation canceled. Reason:" + ex.Message, false);
					getListCompleted = true;
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to retrieve acknowledgment list. Error:" + ex.Message, false);
					this.AddVendorError(VendorErrorCode.ListFail, "List Fail: " + ex.Message);
					// Only the concurrent-mailbox error stops further work on this mailbox. Other
					// list errors leave an empty list, so the next steps still run.
					if(ex is DORDANORConcurrentMailboxException)
					{
						this.SetCurrentMailboxCancel();
					}
					getListCompleted = true;
				}
			}while(!getListCompleted);

			return fileList;
		}

		/// <summary>
		/// Returns how many acknowledgments were processed. Archive rows are created for the whole
		/// list first, each as Pending. Rows the loop never reaches after a cancel stay Pending,
		/// and CompleteVendorLog reports them as not attempted.
		/// </summary>
		private int ProcessAcks(Mailbox currentMailbox)
		{
			string actionString = "";
			int actualCount = 0;
			TransferFile[] ackList = new TransferFile[0];

			//display status
			try
			{
				this.SendControllerPercent(0);
				this.SendFileTransferStatusToController("");

				//get list from dordanor
				ackList = this.GetInAckBoxList(currentMailbox);
				if(ackList.Length > 0)
				{
					float fileCount = ackList.Length;
					float currentCount = 0;
					int percentComplete = 0;

					//display status
					actionString = "Beginning to process acknowledgments...";
					this.LogDetailAndSendToController(actionString);
			
					//create the archives
					this.CreateAckArchives(ackList);

					//process each acknowledgment from the list
					string sessionArchiveID = "";
					SessionAckArchive sessionAckArchive = null;
					foreach(TransferFile currentFile in ackList)
					{
						//if cancel or error encountered
						if(IsCancelRequested() || m_CancelCurrentMailbox)
						{
							break;
						}
						else
						{
							//process current file
							int fileNumber = (int)currentCount;
							fileNumber = fileNumber + 1;
							int totalFiles = (int)fileCount;
							string fileText = "Processing acknowledgment " + fileNumber.ToString() + " of " + totalFiles.ToString() + "...";
							SendFileTransferStatusToController(fileText);
							if(this.AttemptProcessAck(currentMailbox, currentFile))
							{
								actualCount += 1;
							}

							//update archive database with acknowledgment received
							sessionArchiveID = TMSessionArchiveManager.CreateUniqueSessionArchiveID(currentFile.FileID, this.m_SessionStartDateTime);
							sessionAckArchive = (SessionAckArchive)this.m_AckArchives[sessionArchiveID];
							try
							{
								TMSessionArchiveManager.AddArchiveToSession(sessionAckArchive, this.m_LoggingConnection);
							}
							catch(Exception ex)
							{
								this.LogSessionExceptionDetail(ex, "Unable to add ack archive " + sessionAckArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
							}

							currentCount += 1;
							// Progress is a percent of files handled, counting failures. Example:
							// after 3 of 8 files, (3 / 8) * 100 = 37.5, which the int cast
							// truncates to 37.
							percentComplete = (int)((currentCount / fileCount) * 100);
							this.SendControllerPercent(percentComplete);
						}
					}
				}

				//display status
				actionString = "Finished processing acknowledgments.";
				this.LogDetailAndSendToController(actionString);
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to process acknowledgment list. Error:" + ex.Message, true);
			}
			finally
			{
				// The short pause keeps the final progress visible before the bar and file text
				// are reset for the next step.
				Thread.Sleep(250);
				this.SendControllerPercent(0);
				this.SendFileTransferStatusToController("");
			}
	
			return actualCount;
		}

		private bool AttemptProcessAck(Mailbox currentMailbox, TransferFile currentFile)
		{
			bool tryCompleted = false;
			bool processed = false;

			try
			{
				//process for acknowledgments
				do
				{
					if(this.ProcessAck(currentFile))
					{
						processed = true;
						tryCompleted = true;
					}
					else
					{
						tryCompleted = true;
					}
				}while(!tryCompleted);
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to process acknowledgment attempt. Error:" + ex.Message, true);
			}
	
			return processed;
		}

		/// <summary>
		/// Sets the flag that every step of ProcessMailbox and every per-file loop checks.
		/// Processing of only this mailbox stops, and the next mailbox starts fresh in
		/// InitProcessMailbox.
		/// </summary>
		private void SetCurrentMailboxCancel()
		{
			this.m_CancelCurrentMailbox = true;
			this.LogSessionErrorDetail("Connection issues occurred with the current mailbox. Further processing of the mailbox will be canceled.", false);
		}

		/// <summary>
		/// One Pending archive per listed acknowledgment, keyed by GetSessionArchiveCombinationKey
		/// and written to the database at once. A duplicate key makes Add throw. That item is then
		/// logged and skipped, and the earlier archive is kept.
		/// </summary>
		private void CreateAckArchives(TransferFile[] transFiles)
		{
			//create the hash for the Ack Archives if it hasn't been created yet.
			if(m_AckArchives == null)
			{
				m_AckArchives = new OrderedHashtable();
			}

			foreach(TransferFile currentTransFile in transFiles)
			{
				try
				{
					//create the archive item
					SessionAckArchive newAckArchive = new SessionAckArchive();
					newAckArchive.ID = currentTransFile.FileID;
					newAckArchive.DateTimeReceived = currentTransFile.StatusDate;
					newAckArchive.OriginalFileName = currentTransFile.OriginalFileName;
					newAckArchive.ReceiveAccount = currentTransFile.ReceiveAccount;
					newAckArchive.ReceiveUserID = currentTransFile.ReceiveUserID;
					newAckArchive.SendAccount = currentTransFile.SendAccount;
					newAckArchive.SendUserID = currentTransFile.SendUserID;
					newAckArchive.SessionID = this.m_SessionStartDateTime;
					newAckArchive.SiteCode = m_CurrentFileTransfer.SiteCode;
					newAckArchive.Status = ArchiveStatus.Pending;

					//add it to the main session hash
					string archiveComboKey = newAckArchive.GetSessionArchiveCombinationKey();
					m_AckArchives.Add(archiveComboKey, newAckArchive);

                    //add it to the database
                    try
                    {
                        TMSessionArchiveManager.AddArchiveToSession(newAckArchive, this.m_LoggingConnection);
                    }
                    catch (Exception ex)
                    {
                        this.LogSessionExceptionDetail(ex, "Unable to add ack archive " + newAckArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
                    }
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to init acknowledgment archive with ID:" + currentTransFile.FileID + ". Error:" + ex.Message, true);
				}
			}
		}

		/// <summary>
		/// Marks one acknowledgment on the server, then records the original send as received in
		/// both the session archive and the send-file archive, with the server status date. Success
		/// sets Complete. A cancel sets Canceled. Any other error sets Error with the message. Each
		/// outcome writes exactly one vendor ack line.
		/// </summary>
		private bool ProcessAck(TransferFile currentFile)
		{
			//display status
			string actionString = "";

			//create the return success
			bool processSuccess = false;

			//get the current archive item (for updating)
			string sessionArchiveID = TMSessionArchiveManager.CreateUniqueSessionArchiveID(currentFile.FileID, this.m_SessionStartDateTime);
			SessionAckArchive currentArchive = (SessionAckArchive)this.m_AckArchives[sessionArchiveID];

			try
			{
				//if not canceled
				if(!IsCancelRequested())
				{
					//display status
					actionString = "Processing acknowledgment ID: " + currentFile.FileID + "\nOriginal Name: " + currentFile.OriginalFileName + "...";
					this.LogDetailAndSendToController(actionString);

					//set the file as acknowledged
					IAsyncResult markFileAsyncResult = m_CurrentFileTransfer.BeginMarkFileAsAcknowledged(currentFile, null, null);
					while(!markFileAsyncResult.IsCompleted)
					{
						markFileAsyncResult.AsyncWaitHandle.WaitOne(100, false);
						// Unlike the other polling loops, this one has no break after abort. It
						// keeps waiting until the aborted call completes, and AbortTransfer may
						// run again on each pass.
						if(IsCancelRequested())
						{
							SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting acknowledgment processing...");
							m_CurrentFileTransfer.AbortTransfer();
							SessionLogHelper.AddDetailLog(m_SessionLog, "Acknowledgment processing aborted.");
						}
					}

					try
					{
						m_CurrentFileTransfer.EndMarkFileAsAcknowledged(markFileAsyncResult);
                        string fileId = currentFile.FileID;
                        // The server's status date is stored as the time received, not the local
                        // clock, so it matches what the server reports.
                        DateTime markedAsReceivedTime = currentFile.StatusDate;
						TMSessionArchiveManager.MarkSessionSendAsReceived(fileId, markedAsReceivedTime, this.m_LoggingConnection);
						TMSendFileArchiveManager.MarkSendFileArchiveAsReceived(fileId, markedAsReceivedTime, this.m_LoggingConnection);


                        currentArchive.Status = ArchiveStatus.Complete;
                        processSuccess = true;
                        this.AddVendorAck(VendorAckResult.AckSucceeded, currentArchive);
						
						actionString = "Acknowledgment processed.";
						this.LogDetailAndSendToController(actionString);
					}
					catch(OperationCanceledException ex)
					{
						this.LogSessionExceptionDetail(ex, "Mark acknowledgement operation canceled. Reason:" + ex.Message, false);
						currentArchive.Status = ArchiveStatus.Canceled;
						this.AddVendorAck(VendorAckResult.AckCanceled, currentArchive);
					}
				}
			}
			catch(Exception ex)
			{
				actionString = "Unable to process acknowledgment for file ID:" + currentFile.FileID + ". Error:" + ex.Message;
				this.LogSessionExceptionDetail(ex, actionString, false);
				currentArchive.Status = ArchiveStatus.Error;
				currentArchive.ErrorText = actionString;
				this.AddVendorAck(VendorAckResult.AckFail, currentArchive);
				if(ex is DORDANORConcurrentMailboxException)
				{
					this.SetCurrentMailboxCancel();
				}
			}

			return processSuccess;
		}

		//recv process methods
		private TransferFile[] GetInBoxList(Mailbox currentMailbox)
		{
			string statusString = "";
			TransferFile[] fileList = new TransferFile[0];

			//set the appropriate status
			this.SendControllerPercent(0);

			//get the list
			if(!IsCancelRequested())
			{	
				//retrieve list with logon
				bool getListCompleted = false;
				do
				{			
					try
					{
						IAsyncResult getListAsyncResult = m_CurrentFileTransfer.BeginListInBox(null, null);
						while(!getListAsyncResult.IsCompleted)
						{
							getListAsyncResult.AsyncWaitHandle.WaitOne(100, false);
							if(IsCancelRequested())
							{
								SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting inbox listing...");
								m_CurrentFileTransfer.AbortTransfer();
								SessionLogHelper.AddDetailLog(m_SessionLog, "Inbox listing aborted.");
								break;
							}
						}

						try
						{
							fileList = m_CurrentFileTransfer.EndListInBox(getListAsyncResult);
							getListCompleted = true;
							statusString = "Success getting inbox list. List count = " + fileList.Length.ToString();
							LogDetailAndSendToController(statusString);
						}
						catch(OperationCanceledException ex)
						{
							this.LogSessionExceptionDetail(ex, "List inbox operation canceled. Reason:" + ex.Message, false);
							getListCompleted = true;
						}
					}
					catch(Exception ex)
					{
						this.LogSessionExceptionDetail(ex, "Unable to retrieve inbox list. Error:" + ex.Message, false);
						this.AddVendorError(VendorErrorCode.ListFail, "List Fail: " + ex.Message);
						if(ex is DORDANORConcurrentMailboxException)
						{
							getListCompleted = true;
							this.SetCurrentMailboxCancel();
						}
						else
						{
							getListCompleted = true;
						}
					}
				}while(!getListCompleted);
			}

			return fileList;
		}

		/// <summary>
		/// Lists the inbox, creates a Pending receive archive for every listed file, then receives
		/// them in list order until the session or this mailbox is canceled. Returns the number of
		/// files fully saved, not the number attempted.
		/// </summary>
		private int DownloadInBox(Mailbox currentMailbox)
		{
			//display status
			string actionString = "";
			int actualCount = 0;
		
			//get list from dordanor
			try
			{
				actionString = "Attempting to retrieve inbox list from server...";
				this.LogDetailAndSendToController(actionString);

				//reset percent for download
				this.SendControllerPercent(0);
				this.SendFileTransferStatusToController("");

				TransferFile[] downloadList = this.GetInBoxList(currentMailbox);
				actionString = "Finished attempting inbox retrieval.";
				this.LogDetailAndSendToController(actionString);

				//download each file
				if(downloadList.Length > 0)
				{
					float fileCount = downloadList.Length;
					float currentCount = 0;
					int percentComplete = 0;

					//display status
					actionString = "Beginning to process receive files...";
					this.LogDetailAndSendToController(actionString);
			
					//create the archives
					this.CreateRecvArchives(downloadList);

					//download each file from the download list
					string sessionArchiveID = "";
					SessionReceiveArchive sessionRecvArchive = null;
					foreach(TransferFile currentFile in downloadList)
					{
						//if cancel or error encountered
						if(IsCancelRequested() || m_CancelCurrentMailbox)
						{
							break;
						}
						else
						{
							//download current file
							int fileNumber = (int)currentCount;
							fileNumber = fileNumber + 1;
							int totalFiles = (int)fileCount;
							string fileText = "Receiving file " + fileNumber.ToString() + " of " + totalFiles.ToString() + "...";
							SendFileTransferStatusToController(fileText);
							if(this.AttemptReceiveFile(currentMailbox, currentFile))
							{
								actualCount += 1;
							}

							//update archive database with file received
							sessionArchiveID = TMSessionArchiveManager.CreateUniqueSessionArchiveID(currentFile.FileID, this.m_SessionStartDateTime);
							sessionRecvArchive = (SessionReceiveArchive)this.m_RecvArchives[sessionArchiveID];
							try
							{
								TMSessionArchiveManager.AddArchiveToSession(sessionRecvArchive, this.m_LoggingConnection);
							}
							catch(Exception ex)
							{
								this.LogSessionExceptionDetail(ex, "Unable to add receive archive " + sessionRecvArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
							}

							//inc the control percent
							currentCount += 1;
							percentComplete = (int)((currentCount / fileCount) * 100);
							this.SendControllerPercent(percentComplete);
						}
					}

					//display status
					actionString = "Finished processing receive files.";
					this.LogDetailAndSendToController(actionString);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to process inbox list. Error:" + ex.Message, true);
			}
			finally
			{
				Thread.Sleep(250);
				this.SendControllerPercent(0);
				this.SendFileTransferStatusToController("");
			}
	
			return actualCount;
		}

		private bool AttemptReceiveFile(Mailbox currentMailbox, TransferFile currentFile)
		{
			bool tryCompleted = false;
			bool receiveSucceeded = false;
	
			try
			{
				//receive the file
				do
				{
					if(this.ReceiveFile(currentFile))
					{
						tryCompleted = true;
						receiveSucceeded = true;
					}
					else
					{
						tryCompleted = true;
					}
				}while(!tryCompleted);
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to process receive file attempt. Error:" + ex.Message, true);
			}
	
			return receiveSucceeded;
		}

		private void CreateRecvArchives(TransferFile[] recvFiles)
		{
			//create the hash for the Recv Archives if it hasn't been created yet.
			if(m_RecvArchives == null)
			{
				m_RecvArchives = new OrderedHashtable();
			}

			string tempArchiveComboKey = "";
			foreach(TransferFile currentTransFile in recvFiles)
			{
				try
				{
					//create the archive item
					SessionReceiveArchive newRecvArchive = new SessionReceiveArchive();
					newRecvArchive.ID = currentTransFile.FileID;
					newRecvArchive.RemoteName = currentTransFile.RemoteName;
					newRecvArchive.OriginalName = currentTransFile.OriginalFileName;
					newRecvArchive.SendAccount = currentTransFile.SendAccount;
					newRecvArchive.SendUserID = currentTransFile.SendUserID;
					newRecvArchive.SessionID = this.m_SessionStartDateTime;
					newRecvArchive.SiteCode = this.m_CurrentFileTransfer.SiteCode;
					newRecvArchive.Status = ArchiveStatus.Pending;
					newRecvArchive.ClassCode = currentTransFile.ClassCode;
					newRecvArchive.OverClassCode = currentTransFile.OverClassCode;
                    // The archived size is the compressed size only when the file is compressed,
                    // the compressed size is known (not 0) and it is smaller than the full size.
                    // Example: FileSize 10000 and CompressedSize 4000 store 4000. CompressedSize 0
                    // or 12000 stores 10000.
                    if (currentTransFile.Compressed)
                    {
                        if (currentTransFile.CompressedSize != 0)
                        {
                            if (currentTransFile.CompressedSize < currentTransFile.FileSize)
                            {
                                newRecvArchive.FileSize = currentTransFile.CompressedSize;
                            }
                            else
                            {
                                newRecvArchive.FileSize = currentTransFile.FileSize;
                            }
                        }
                        else
                        {
                            newRecvArchive.FileSize = currentTransFile.FileSize;
                        }
                    }
                    else
                    {
                        newRecvArchive.FileSize = currentTransFile.FileSize;
                    }

					//add it to the main session hash
					tempArchiveComboKey = newRecvArchive.GetSessionArchiveCombinationKey();
					m_RecvArchives.Add(tempArchiveComboKey, newRecvArchive);

                    //add it to the database
                    try
                    {
                        TMSessionArchiveManager.AddArchiveToSession(newRecvArchive, this.m_LoggingConnection);
                    }
                    catch (Exception ex)
                    {
                        this.LogSessionExceptionDetail(ex, "Unable to add receive file archive " + newRecvArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
                    }
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to init receive archive with ID:" + currentTransFile.FileID + ". Error:" + ex.Message, true);
				}
			}
		}

		/// <summary>
		/// Receives one file into the receive hold folder and then hands it to ProcessReceiveFile.
		/// That method sets the archive status, so success is read from the status being Complete.
		/// Files whose class is not queued are marked Skipped and never downloaded.
		/// </summary>
		private bool ReceiveFile(TransferFile currentFile)
		{
			//display status
			string actionString = "";
			bool receiveSuccess = false;

			//get the current archive item (for updating)
			string sessionArchiveID = TMSessionArchiveManager.CreateUniqueSessionArchiveID(currentFile.FileID, this.m_SessionStartDateTime);
			SessionReceiveArchive currentArchive = (SessionReceiveArchive)this.m_RecvArchives[sessionArchiveID];

			try
			{
				//if not canceled
				if(!IsCancelRequested())
				{
					//display status
					actionString = "Downloading file Remote Name: " + currentFile.RemoteName + "\nOriginal Name: " + currentFile.OriginalFileName + "...";
					this.LogDetailAndSendToController(actionString);

					//check the over class and normal class for queued versions
					string requiredClassCode = GetPrimaryClassCode(currentFile);
					this.LogTMSupportDetailLevel("File requires receive class '" + requiredClassCode + "'.");
					
					//check that required class code is queued
					this.LogTMSupportDetailLevel("Checking if required receive class is queued...");
					ReceiveClass requiredRecvClass = GetRequiredRecvClass(requiredClassCode);
					if(requiredRecvClass != null)
					{
						//set class code info on file
						this.LogTMSupportDetailLevel("Receive Class to be used for file is " + requiredRecvClass.ClassCode + ".");
						currentArchive.ClassCode = requiredRecvClass.ClassCode;
						// The receive class decides binary or text mode for the download, so it
						// must be set before BeginReceiveFile.
						currentFile.Binary = requiredRecvClass.ReceiveBinary;
						this.LogTMSupportDetailLevel("Receive binary:" + currentFile.Binary.ToString());
						string destPath = TMUserConfigManager.GetTMRecvHoldPath();
						this.LogTMSupportDetailLevel("Destination path:" + destPath);

						//download the current file to the recv hold
						IAsyncResult recvFileAsyncResult = this.m_CurrentFileTransfer.BeginReceiveFile(currentFile, destPath, null, null);
						while(!recvFileAsyncResult.IsCompleted)
						{
							recvFileAsyncResult.AsyncWaitHandle.WaitOne(100, false);
							if(IsCancelRequested())
							{
								SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting receive...");
                                m_CurrentFileTransfer.AbortTransfer();
								SessionLogHelper.AddDetailLog(m_SessionLog, "Receive aborted.");
								break;
							}
						}
						try
						{
                            string path = m_CurrentFileTransfer.EndReceiveFile(recvFileAsyncResult);
							// A null or empty path from the transfer means no file to process: the
							// archive is marked in error and a RecvFail vendor line is written.
							if( path != null && path.Length > 0 )
							{
								actionString = "File " + path + " was downloaded and will now be processed.";
								SessionLogHelper.AddDetailLog(m_SessionLog, actionString);

								//process the file using the receive file handler
								this.ProcessReceiveFile(path, currentFile, requiredRecvClass);

                                if (currentArchive.Status == ArchiveStatus.Complete)
								{
									receiveSuccess = true;
								}
								actionString = "Finished processing file " + path + ".";
								this.LogDetailAndSendToController(actionString);
							}
							else
							{
                                this.AddVendorRecv(VendorReceiveResult.RecvFail, currentArchive);
                                actionString = "Unable to determine the download path for the receive file. File not received.";
								currentArchive.ErrorText = actionString;
								currentArchive.Status = ArchiveStatus.Error;
								this.LogSummaryAndSendToController(actionString);
							}
						}
						catch(OperationCanceledException ex)
						{
							this.LogSessionExceptionDetail(ex, "Receive operation canceled. Reason:" + ex.Message, false);
							currentArchive.Status = ArchiveStatus.Canceled;
							AddVendorRecv(VendorReceiveResult.RecvCanceled, currentArchive);
						}
					}
					else
					{
                        this.AddVendorRecv(VendorReceiveResult.RecvSkipped, currentArchive);
                        actionString = "Required receive class not queued. File was not received.";
						currentArchive.ErrorText = actionString;
						currentArchive.Status = ArchiveStatus.Skipped;
						this.LogSummaryAndSendToController(actionString);
					}

					actionString = "Receive attempt of " + currentFile.RemoteName + " complete.";
					this.LogDetailAndSendToController(actionString);
				}
			}
			catch(Exception ex)
			{
				actionString = "Unable to process receive file - ID:" + currentFile.FileID + " Original Name:" + currentFile.OriginalFileName + ". Error:" + ex.Message;
				this.LogSessionExceptionDetail(ex, actionString, false);
				currentArchive.ErrorText = actionString;
				currentArchive.Status = ArchiveStatus.Error;
				AddVendorRecv(VendorReceiveResult.RecvFail, currentArchive);
				if(ex is DORDANORConcurrentMailboxException)
				{
					this.SetCurrentMailboxCancel();
				}
			}
			return receiveSuccess;
		}

		/// <summary>
		/// Class lookup is by the class code key. For the two IE protocols a class that is not
		/// queued falls back to the first queued class flagged DefaultIEClass. This covers
		/// shortened IE class codes and classes that are not defined. DORDANOR transfers get null, and
		/// the file is skipped.
		/// </summary>
		private ReceiveClass GetRequiredRecvClass(string classCode)
		{
			ReceiveClass requiredRecvClass = (ReceiveClass)this.m_RecvClasses[classCode];
			if(requiredRecvClass == null)
			{
				//handle IE 8.3 and undefined queued classes
				if(this.m_CurrentFileTransfer is IEFTPFileTransfer || this.m_CurrentFileTransfer is IEPROXYWSFileTransfer)
				{
					SessionLogHelper.AddDetailLog(this.m_SessionLog, "Required receive class not queued. Searching for IE default...");
					foreach(ReceiveClass currentClass in this.m_RecvClasses.Values)
					{
						if(currentClass.DefaultIEClass)
						{
							requiredRecvClass = currentClass;
							SessionLogHelper.AddDetailLog(this.m_SessionLog, "IE Default receive class is " + requiredRecvClass.ClassCode + ".");							
							break;
						}
					}
				}
			}
			return requiredRecvClass;
		}

		private void ProcessReceiveFile(string recvFilePath, TransferFile currentFile, ReceiveClass currentRecvClass)
		{
			//display status
			string actionString = "";

			//reference to the current archive item (for updating)
			string sessionArchiveID = TMSessionArchiveManager.CreateUniqueSessionArchiveID(currentFile.FileID, this.m_SessionStartDateTime);
			SessionReceiveArchive currentArchive = (SessionReceiveArchive)this.m_RecvArchives[sessionArchiveID];

			//verify the file exists
			if(File.Exists(recvFilePath))
			{
				//process the recv file
				ReceiveFileHandler recvProcessor = new ReceiveFileHandler();
				try
				{
					//create the new file
					string siteCode = m_CurrentFileTransfer.SiteCode;
					string saveDir = recvProcessor.ProcessAndSaveRecvFile(currentFile, recvFilePath, currentRecvClass, siteCode);
					SessionLogHelper.AddDetailLog(m_SessionLog, "Processed receive file saved as " + saveDir + ".");

					//update the archive file
					currentArchive.Status = ArchiveStatus.Complete;
					currentArchive.DateTimeReceived = DateTime.Now;
					currentArchive.SavedPath = saveDir;
					AddVendorRecv(VendorReceiveResult.RecvSucceeded, currentArchive);

					//set require files flag for post process check
					this.AddToRequireFiles(currentRecvClass);

					//run the external post-process mode I if it exists
					try
					{
						this.RunExternalModeIPostProcess(currentRecvClass);
					}
					catch(Exception ex)
					{
						this.LogSessionExceptionDetail(ex, "Unable to run the post-process. Error:" + ex.Message + ".", true);
					}
				}
				catch(Exception ex)
				{
					actionString = "Unable to save the received file " + recvFilePath + " in its specified format. Error:" + ex.Message;
					this.LogSessionExceptionDetail(ex, actionString, false);

					//copy it to the no destination folder
					this.SendRecvToNoDest(recvFilePath, currentRecvClass, currentFile);

					//update info from the archive file
					currentArchive.Status = ArchiveStatus.Error;
					currentArchive.ErrorText = actionString;
					AddVendorRecv(VendorReceiveResult.RecvFail, currentArchive);
				}
			}
			else
			{
				//file missing
				actionString = "Unable to process file " + recvFilePath + " because it no longer exists.";
				this.LogSessionErrorDetail(actionString, false);

				//update info from the archive file
				currentArchive.Status = ArchiveStatus.Error;
				currentArchive.ErrorText = actionString;
				AddVendorRecv(VendorReceiveResult.RecvFail, currentArchive);
			}
		}

		/// <summary>
		/// Keeps a received file that could not be saved. The file is copied to the no-destination
		/// folder with a .txt file beside it that holds the transfer details. File.Copy without
		/// overwrite throws when a file with the same name already exists. That case is logged as a
		/// possible loss.
		/// </summary>
		private void SendRecvToNoDest(string recvFilePath, ReceiveClass currentRecvClass, TransferFile currentFile)
		{
			string noDestPath = "";
			string fileName = "";
			string noDestPathFile = "";
			string noDestPathTxt = "";
			try
			{
				//get the hold path
				noDestPath = TMUserConfigManager.GetTMNoDestinationDirectory();

				//init the hold file paths
				fileName = Path.GetFileName(recvFilePath);
				noDestPathFile = noDestPath + "\\" + fileName;
				noDestPathTxt = noDestPath + "\\" + Path.GetFileNameWithoutExtension(recvFilePath) + ".txt";

				//copy the received file to the no dest folder
				File.Copy(recvFilePath, noDestPathFile);

				//write the txt file
				using(FileStream statusFile = new FileStream(noDestPathTxt, FileMode.Create, FileAccess.Write))
				{
					using(StreamWriter statusWriter = new StreamWriter(statusFile, Encoding.Default,4096))
					{
						statusWriter.WriteLine("File ID : " + currentFile.FileID);
						statusWriter.WriteLine("Original Name : " + currentFile.OriginalFileName);
						statusWriter.WriteLine("Remote Name : " + currentFile.RemoteName);
						statusWriter.WriteLine("Send Account : " + currentFile.SendAccount);
						statusWriter.WriteLine("Send User ID : " + currentFile.SendUserID);
						statusWriter.WriteLine("Receive Account : " + currentFile.ReceiveAccount);
						statusWriter.WriteLine("Receive User ID : " + currentFile.ReceiveUserID);
						statusWriter.WriteLine("Class Code : " + currentFile.ClassCode);
						statusWriter.WriteLine("Class Code Path : " + currentRecvClass.LocalPath);
						statusWriter.WriteLine("Site Code : " + this.m_CurrentFileTransfer.SiteCode);
					}
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to copy the file to " + noDestPathFile + " File could be lost. Error: " + ex.Message, true);
			}
		}

		/// <summary>
		/// Expedite Base path: instead of uploading, each queued file is copied into the Expedite
		/// send folder and one command line per file is written to BaseIn.msg in
		/// m_ExpediteBasePath. After that, iebase.exe is started without waiting for it to finish.
		/// The path is joined by plain string concatenation, so it must end with a separator.
		/// </summary>
		private int ProcessExpediteSendFiles(Mailbox currentMailbox)
		{
			//display status
			string actionString = "";
			ArrayList sendArchiveList = null;
			int actualCount = 0;

			try
			{
				//create the list to use
				if(!IsCancelRequested())
				{					
					//display status
					string boxKey = currentMailbox.GetConfigCombinationKey();
					sendArchiveList = (ArrayList)this.m_MailboxSendHash[boxKey];
					if(sendArchiveList.Count > 0)
					{
						float fileCount = sendArchiveList.Count;
						
						//the queue stores the items in reverse order, so we have to reprocess it in added order
						//store the file id of each file processed so we can track the files we want to delete
						sendArchiveList.Reverse();

						// A new BaseIn.msg is written for each IE mailbox, and it replaces the
						// file from the previous mailbox.
						using(StreamWriter baseInWriter = new StreamWriter(m_ExpediteBasePath + "BaseIn.msg"))
						{
							for(int i = sendArchiveList.Count - 1; i >= 0; i--)
							{
								string sendArchiveIDKey = (string)sendArchiveList[i];
								SessionSendArchive currentSendArchive = (SessionSendArchive)m_SendArchives[sendArchiveIDKey];

								if(!IsCancelRequested())
								{
									try
									{
										actionString = "Preparing send command for sending file " + currentSendArchive.OriginalFilePath + " to mailbox " + currentSendArchive.ReceiveAccount + "." + currentSendArchive.ReceiveUserID +  ".";							
										LogDetailAndSendToController(actionString);

										this.ProcessExpediteSendFile(baseInWriter, currentSendArchive);

										actionString = "File successfully processed.";
										SessionLogHelper.AddDetailLog(m_SessionLog, actionString);
										AddVendorSend(VendorSendResult.SendSucceeded, currentSendArchive);
										actualCount++;
										currentSendArchive.Status = ArchiveStatus.Complete;
									}
									catch(Exception ex)
									{
										actionString = "File did not finish processing.";
										currentSendArchive.Status = ArchiveStatus.Error;
										AddVendorSend(VendorSendResult.SendFail, currentSendArchive);
										LogSessionExceptionDetail(ex, actionString, false);
									}

									if(currentSendArchive.Status == ArchiveStatus.Complete)
									{
										ProcessFileAfterSend(currentSendArchive);
									}								

									//remove the item from the current list
									sendArchiveList.RemoveAt(i);
								}
								else
								{
									currentSendArchive.Status = ArchiveStatus.Canceled;
									AddVendorSend(VendorSendResult.SendCanceled, currentSendArchive);
								}

								//add to the db
								try
								{
									TMSessionArchiveManager.AddArchiveToSession(currentSendArchive, m_LoggingConnection);

									//quit looping if canceled
									if(currentSendArchive.Status == ArchiveStatus.Canceled)
									{
										break;
									}
								}
								catch(Exception ex)
								{
									this.LogSessionExceptionDetail(ex, "Unable to add send archive " + currentSendArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
								}

							}
						}
						
						if(!IsCancelRequested())
						{
							if(File.Exists(m_ExpediteBasePath + "iebase.exe"))
							{
								actionString = "Launching IEBase.exe...";
								SessionLogHelper.AddDetailLog(m_SessionLog, actionString);

								try
								{
									Process iebase = new Process();
									iebase.StartInfo.FileName = m_ExpediteBasePath + "iebase.exe";
									iebase.StartInfo.Arguments = m_ExpediteBaseArgs;
									iebase.StartInfo.WorkingDirectory = m_ExpediteBasePath;
									// The process is started and not awaited. Its exit code and
									// result are not seen by this session.
									iebase.Start();

									actionString = "IEBase.exe successfully launched.";
									SessionLogHelper.AddDetailLog(m_SessionLog, actionString);
								}
								catch(Exception ex)
								{
									LogSessionExceptionDetail(ex, "Unable to launch IEBase.exe", true);
								}
							}
							else
							{
								LogSessionErrorDetail("File IEBase.exe does not exist. Unable to launch IEBase.exe", true);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to fully process send list. Error:" + ex.Message, true);
			}


			return actualCount;
		}

		private void ProcessExpediteSendFile(StreamWriter baseInWriter, SessionSendArchive currentSendArchive)
		{ 
			// update the class code with the info exch class
			string classCode = TMFileTransferInfoExchHelper.GetInfoExchActiveClassCode(currentSendArchive.ClassCode, currentSendArchive.OverClassCode, "send", m_SessionLog);

			//prepare the file for send
			string compressedPath = currentSendArchive.CompressedFilePath;
			string originalPath = currentSendArchive.OriginalFilePath;
			string expediteSendPath = TMUserConfigManager.GetTMExpediteSendPath();
			// The target keeps the original file name, even when the compressed copy is sent.
			// Example: C:\out\pol.dat becomes <expedite send path>\pol.dat.
			string expediteFile = expediteSendPath + @"\" + Path.GetFileName(originalPath);
			if(compressedPath != null && compressedPath.Length > 0)
			{
				//copy the file to the expedite dir
				try
				{
					LogTMSupportDetailLevel("Copying compressed file " + compressedPath + " to " + expediteFile + ".");
					File.Copy(compressedPath, expediteFile, true);
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to copy the compressed data file " + compressedPath + " to " + expediteFile + ". Error:" + ex.Message, true);
				}
			}
			else
			{
				if(File.Exists(originalPath))
				{
					try
					{
						LogTMSupportDetailLevel("Copying original file " + originalPath + " to " + expediteFile + ".");
						File.Copy(originalPath, expediteFile, true);
					}
					catch(Exception ex)
					{
						this.LogSessionExceptionDetail(ex, "Unable to copy the original data file " + originalPath + " to " + expediteFile + ". Error:" + ex.Message, true);
					}					
				}
			}

			//add the line to the baseIn.msg file
			string baseInCommand = GetBaseInCommand(expediteFile, classCode, currentSendArchive);
			LogTMSupportDetailLevel("BaseIn.msg file command added = <" + baseInCommand + ">");
			baseInWriter.WriteLine(baseInCommand);
		}

		/// <summary>
		/// Builds one BaseIn.msg line. EDI files use sendedi with an optional class from the EDI
		/// alias. Other files use send with the receiving account and user ID and an optional
		/// class. Example: send fileid(X:\pol.dat) account(ACCT) userid(USER) class(CLS); where the
		/// class part appears only when classCode is not empty.
		/// </summary>
		private string GetBaseInCommand(string expediteFile, string classCode, SessionSendArchive currentSendArchive)
		{
			StringBuilder baseInCommand = new StringBuilder();

			if(currentSendArchive.EDI)
			{
				baseInCommand.Append("sendedi fileid(");
				baseInCommand.Append(expediteFile);
				if(currentSendArchive.EDIAlias.Length > 0)
				{
					baseInCommand.Append(") class(");
					baseInCommand.Append(currentSendArchive.EDIAlias);
				}
			}
			else
			{
				baseInCommand.Append("send fileid(");
				baseInCommand.Append(expediteFile);
				baseInCommand.Append(") account(");
				baseInCommand.Append(currentSendArchive.ReceiveAccount);
				baseInCommand.Append(") userid(");
				baseInCommand.Append(currentSendArchive.ReceiveUserID);
				if(classCode.Length > 0)
				{
					baseInCommand.Append(") class(");
					baseInCommand.Append(classCode);
				}
			}

			baseInCommand.Append(");");

			return baseInCommand.ToString();
		}			

		/// <summary>
		/// Sends the files queued for this mailbox. The per-mailbox list holds archive IDs. It is
		/// reversed and then walked from the last index down, so files go out in the order they
		/// were queued. Walking downward allows RemoveAt(i) without moving the items still to be
		/// sent. A sent or failed item leaves the list. Items left after a cancel stay in the list
		/// and stay Pending.
		/// </summary>
		private int UploadSendFiles(Mailbox currentMailbox)
		{
			//display status
			string actionString = "";
			ArrayList sendArchiveList = null;
			int actualCount = 0;

			try
			{
				//create the list to use
				this.SendControllerPercent(0);
				this.SendFileTransferStatusToController("");
				if(!this.IsCancelRequested())
				{					
					//display status
					string boxKey = currentMailbox.GetConfigCombinationKey();
					sendArchiveList = (ArrayList)this.m_MailboxSendHash[boxKey];
					if(sendArchiveList.Count > 0)
					{
						//display status
						actionString = "Beginning to send files...";
						this.LogDetailAndSendToController(actionString);
						float fileCount = sendArchiveList.Count;
						float currentCount = 0;
						int percentComplete = 0;
						
						//the queue stores the items in reverse order, so we have to reprocess it in added order
						//store the file id of each file processed so we can track the files we want to delete
						sendArchiveList.Reverse();

						for(int i = sendArchiveList.Count - 1; i >= 0; i--)
						{
							//if cancel or error encountered
							if(IsCancelRequested() || m_CancelCurrentMailbox)
							{
								break;
							}
							else
							{
								//process current file
								int fileNumber = (int)currentCount;
								fileNumber = fileNumber + 1;
								int totalFiles = (int)fileCount;
								string fileText = "Sending file " + fileNumber.ToString() + " of " + totalFiles.ToString() + "...";
								SendFileTransferStatusToController(fileText);
								string sendArchiveIDKey = (string)sendArchiveList[i];
								SessionSendArchive currentSendArchive = (SessionSendArchive)this.m_SendArchives[sendArchiveIDKey];
								string tempSendId = this.AttemptUploadSendFile(currentMailbox, currentSendArchive);

								//remove the item from the current list
								sendArchiveList.RemoveAt(i);

								//log the data for the vendor
								if(tempSendId.Length > 0)
								{
									actualCount += 1;
									actionString = "File successfully sent.";
									LogDetailAndSendToController(actionString);
									
									
									//update the send file archive list
									this.AddToSendFileArchive(currentSendArchive);
									
									//delete any created temporary files	
									this.ProcessFileAfterSend(currentSendArchive);
								}
								else
								{						
									//set up vendor info
									actionString = "File did not finish sending.";									
									LogSummaryAndSendToController(actionString);
								}

								//update the session archive list
								try
								{
									TMSessionArchiveManager.AddArchiveToSession(currentSendArchive, this.m_LoggingConnection);
								}
								catch(Exception ex)
								{
									this.LogSessionExceptionDetail(ex, "Unable to add send archive " + currentSendArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
								}

								//inc the control percent
								currentCount += 1;
								percentComplete = (int)((currentCount / fileCount) * 100);
								this.SendControllerPercent(percentComplete);
							}
						}

						//display status
						actionString = "Finished sending files.";
						this.LogDetailAndSendToController(actionString);
					}
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to fully process send list. Error:" + ex.Message, true);
			}
			finally
			{
				Thread.Sleep(250);
				this.SendControllerPercent(0);
				this.SendFileTransferStatusToController("");
			}


			return actualCount;
		}

		/// <summary>
		/// Returns the server file ID, or "" on any failure. UploadSendFile has already written the
		/// vendor line and set the archive status.
		/// </summary>
		private string AttemptUploadSendFile(Mailbox currentMailbox, SessionSendArchive sendArchive)
		{
			//declare and init variables
			bool tryCompleted = false;
			string returnSendId = "";

			try
			{
				do
				{
					returnSendId = this.UploadSendFile(sendArchive);
					if(sendArchive.Status == ArchiveStatus.Error)
					{
						tryCompleted = true;
					}
					else
					{
						tryCompleted = true;
					}
				}while(!tryCompleted);
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to complete file upload attempt. Error:" + ex.Message, true);
				returnSendId = "";
			}

			return returnSendId;
		}

		private string UploadSendFile(SessionSendArchive currentArchive)
		{
            //declare and init variables
            string actionString = "";
            string uploadedFileID = "";

            try
            {
                //create the transfer file
                TransferFile currentFile = CreateTransferFile(currentArchive);

                //get the directory and file name
                string tempPath = "";
                // The compressed file is sent only when the archive is marked compressed and a
                // compressed path exists. In every other case the original file is sent. Only the
                // directory is passed, and the transfer object takes the file name from the
                // TransferFile.
                if (currentArchive.Compressed)
                {
                    if (currentArchive.CompressedFilePath != null && currentArchive.CompressedFilePath.Length > 0)
                    {
                        tempPath = currentArchive.CompressedFilePath;
                    }
                    else
                    {
                        tempPath = currentArchive.OriginalFilePath;
                    }
                }
                else
                {
                    tempPath = currentArchive.OriginalFilePath;
                }
                string sendingDir = Path.GetDirectoryName(tempPath);

                actionString = "Sending file " + currentArchive.OriginalFilePath + " to mailbox " + currentArchive.ReceiveAccount + "." + currentArchive.ReceiveUserID + ".";
                this.LogDetailAndSendToController(actionString);

                //send the file
                IAsyncResult sendFileAsyncResult = this.m_CurrentFileTransfer.BeginSendFile(currentFile, sendingDir, null, null);
                while (!sendFileAsyncResult.IsCompleted)
                {
                    sendFileAsyncResult.AsyncWaitHandle.WaitOne(100, false);
                    if (IsCancelRequested())
                    {
                        SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting send...");
                        m_CurrentFileTransfer.AbortTransfer();
                        SessionLogHelper.AddDetailLog(m_SessionLog, "Send aborted.");
                        break;
                    }
                }

                try
                {
                    uploadedFileID = m_CurrentFileTransfer.EndSendFile(sendFileAsyncResult);
                    // An empty ID with no exception counts as a failure with an unknown error.
                    if (uploadedFileID.Length > 0)
                    {
                        DateTime sendDateTime = DateTime.Now;

                        // set file send time right after send file completes
                        currentArchive.DateTimeSent = sendDateTime;
                        currentArchive.Status = ArchiveStatus.Complete;
                        AddVendorSend(VendorSendResult.SendSucceeded, currentArchive);
                    }
                    else
                    {
                        AddVendorSend(VendorSendResult.SendFail, currentArchive);
                        actionString = "Unable to send the file. Error: Unknown error.";
                        currentArchive.Status = ArchiveStatus.Error;
                        currentArchive.ErrorText = actionString;
                        this.LogSummaryAndSendToController(actionString);
                    }
                }
                catch (OperationCanceledException ex)
                {
                    this.LogSessionExceptionDetail(ex, "Send operation canceled. Reason:" + ex.Message, false);
                    currentArchive.Status = ArchiveStatus.Canceled;
                    AddVendorSend(VendorSendResult.SendCanceled, currentArchive);
                }
            }
            catch (Exception ex)
            {
                actionString = "Unable to send the file. Error:" + ex.Message;
                this.LogSessionExceptionDetail(ex, actionString, false);
                AddVendorSend(VendorSendResult.SendFail, currentArchive);
                currentArchive.Status = ArchiveStatus.Error;
                currentArchive.ErrorText = actionString;
                if (ex is DORDANORConcurrentMailboxException)
                {
                    this.SetCurrentMailboxCancel();
                }
            }

            return uploadedFileID;
		}

		/// <summary>
		/// Send-file archives keep files for later reference and clean-up. ArchiveDays of 0 means
		/// do not keep. -1 is also kept, as the compressed re-use case. An existing row with the
		/// same ID is updated and its send count goes up by one. If there is no row, a new one
		/// starts at one send.
		/// </summary>
		private void AddToSendFileArchive(SessionSendArchive currentSendArchive)
		{
			//only add if should be kept (not zero) or uses compressed re-use path
			if(currentSendArchive.ArchiveDays > 0 || currentSendArchive.ArchiveDays == -1)
			{
				//get the existing archive item
				SendFileArchive currentArchiveItem = null;

				try
				{
					currentArchiveItem = TMSendFileArchiveManager.GetSendFileArchive(currentSendArchive.ID, this.m_LoggingConnection); 
					if(currentArchiveItem == null)
					{
						currentArchiveItem = new SendFileArchive();
					}
					currentArchiveItem.ArchiveDays = currentSendArchive.ArchiveDays;
					currentArchiveItem.ClassCode = currentSendArchive.ClassCode;
					currentArchiveItem.Compressed = currentSendArchive.Compressed;
					currentArchiveItem.CompressedFilePath = currentSendArchive.CompressedFilePath;
					currentArchiveItem.CompressedType = currentSendArchive.CompressedType;
					currentArchiveItem.DateTimeReceived = currentSendArchive.DateTimeReceived;
					currentArchiveItem.DateTimeSent = currentSendArchive.DateTimeSent;
					currentArchiveItem.ID = currentSendArchive.ID;
					currentArchiveItem.NumberOfSends += 1;
					currentArchiveItem.OriginalFilePath = currentSendArchive.OriginalFilePath;
					currentArchiveItem.OriginalFileSize = currentSendArchive.OriginalFileSize;
                    currentArchiveItem.CompressedFileSize = currentSendArchive.CompressedFileSize;
					currentArchiveItem.OverClassCode = currentSendArchive.OverClassCode;
					currentArchiveItem.ReceiveAccount = currentSendArchive.ReceiveAccount;
					currentArchiveItem.ReceiveUserID = currentSendArchive.ReceiveUserID;
					currentArchiveItem.SendAccount = currentSendArchive.SendAccount;
					currentArchiveItem.SendUserID = currentSendArchive.SendUserID;
					currentArchiveItem.SiteCode = currentSendArchive.SiteCode;
					currentArchiveItem.EDI = currentSendArchive.EDI;
					currentArchiveItem.EDIAlias = currentSendArchive.EDIAlias;

					//add the item to the database
					TMSendFileArchiveManager.AddSendFileArchive(currentArchiveItem, this.m_LoggingConnection);
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to add send file archive " + currentSendArchive.ID + ". Error:" + ex.Message + ".", true);
				}
			}			
		}

		/// <summary>
		/// After a successful send: an .xfr trigger file is always deleted, whatever the case of
		/// its extension. The data file is deleted only when the active send class asks for it. The
		/// temporary compressed file is deleted only when the class uses compression. Delete
		/// failures are logged and do not change the send result.
		/// </summary>
		private void ProcessFileAfterSend(SessionSendArchive currentSendArchive)
		{
			//delete xfr when complete
			string triggerFilePath = currentSendArchive.TriggerFilePath;
			string xfrExt = ".xfr";
			string currentFileExt = Path.GetExtension(triggerFilePath);
			if(currentFileExt.ToLower() == xfrExt.ToLower())
			{
				try
				{
					//delete the xfr file
					SessionLogHelper.AddDetailLog(m_SessionLog, "Deleting transfer file " + triggerFilePath + ".");
					FileIOExtension.Delete(triggerFilePath, true);
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to delete the transfer file " + triggerFilePath + ". Error:" + ex.Message, true);
				}
			}

			//if required delete the data file
			string sendClassCode = currentSendArchive.ClassCode;
			string sendOverClassCode = currentSendArchive.OverClassCode;
			// Resolved the same way as when the file was queued, so the over class (when queued or
			// configured) decides deletion and compression.
			SendClass activeSendClass = GetActiveSendClass(sendClassCode, sendOverClassCode);

			if(activeSendClass.DeleteAfterSend)
			{
				string originalPath = currentSendArchive.OriginalFilePath;
				try
				{
					//remove the original data file
					SessionLogHelper.AddDetailLog(m_SessionLog, "Deleting original file " + originalPath + ".");
					FileIOExtension.Delete(originalPath, true);
				}
				catch(Exception ex)
				{
					this.LogSessionExceptionDetail(ex, "Unable to delete the original data file " + originalPath + ". Error:" + ex.Message, true);
				}
			}

			//check compression
			if(activeSendClass.Compression)
			{
				string compressedPath = currentSendArchive.CompressedFilePath;
				//remove the compress file
				if(compressedPath != null && compressedPath.Length > 0)
				{
					try
					{
						FileIOExtension.Delete(compressedPath, true);
					}
					catch(Exception ex)
					{
						this.LogSessionExceptionDetail(ex, "Unable to delete the compressed data file " + compressedPath + ". Error:" + ex.Message, true);
					}
				}
			}
		}
	
		private TransferFile CreateTransferFile(SessionSendArchive currentArchive)
		{
			TransferFile newTransferFile = new TransferFile();
			newTransferFile.FileID = currentArchive.ID;
			newTransferFile.FileSize = currentArchive.OriginalFileSize;
			newTransferFile.ClassCode = currentArchive.ClassCode;
			newTransferFile.OverClassCode = currentArchive.OverClassCode;
			newTransferFile.OriginalFileName = Path.GetFileName(currentArchive.OriginalFilePath);
			newTransferFile.CompressedFileName = Path.GetFileName(currentArchive.CompressedFilePath);
			newTransferFile.ReceiveAccount = currentArchive.ReceiveAccount;
			newTransferFile.ReceiveUserID = currentArchive.ReceiveUserID;
			newTransferFile.SendAccount = currentArchive.SendAccount;
			newTransferFile.SendUserID = currentArchive.SendUserID;
			newTransferFile.Binary = currentArchive.SendBinary;
			newTransferFile.Compressed = currentArchive.Compressed;
			newTransferFile.CompressedSize = currentArchive.CompressedFileSize;
			newTransferFile.CompressedType = currentArchive.CompressedType;
			newTransferFile.RemoteName = Path.GetFileName(currentArchive.OriginalFilePath);
			newTransferFile.EDI = currentArchive.EDI;
			newTransferFile.EDIAlias = currentArchive.EDIAlias;
			return newTransferFile;
		}

		private void LogoutMailbox()
		{
			try
			{
				string actionString = "Logging out of mailbox...";
				this.LogDetailAndSendToController(actionString);
				IAsyncResult stopMailboxSessionAsyncResult = this.m_CurrentFileTransfer.BeginStopMailboxSession(null, null);	
				while(!stopMailboxSessionAsyncResult.IsCompleted)
				{
					stopMailboxSessionAsyncResult.AsyncWaitHandle.WaitOne(100, false);
					if(IsCancelRequested())
					{
						SessionLogHelper.AddDetailLog(m_SessionLog, "Cancel requested. Aborting logout...");
						m_CurrentFileTransfer.AbortTransfer();
						SessionLogHelper.AddDetailLog(m_SessionLog, "Logout aborted.");
						break;
					}
				}

				try
				{
					this.m_CurrentFileTransfer.EndStopMailboxSession(stopMailboxSessionAsyncResult);
					actionString = "Successfully logged out of mailbox.";
					this.LogDetailAndSendToController(actionString);
				}
				catch(OperationCanceledException ex)
				{
					this.LogSessionExceptionDetail(ex, "Logout operation canceled. Reason:" + ex.Message, false);
				}
			}
			catch(Exception ex)
			{
				this.LogSessionExceptionDetail(ex, "Unable to complete mailbox logout. Error:" + ex.Message, true);
			}
		}

		/// <summary>
		/// Z*BLK*Z is treated as "no over class" in the same way as an empty value.
		/// </summary>
		private string GetPrimaryClassCode(TransferFile currentFile)
		{
			string primaryCode = currentFile.OverClassCode;
			if(primaryCode == null || primaryCode.Length == 0 || primaryCode == "Z*BLK*Z")
			{
				primaryCode = currentFile.ClassCode;
			}

			return primaryCode;
		}

		private void LogSessionExceptionDetail(Exception ex, string additionalText, bool logGeneralVendorError)
		{
			TMExceptionManager.Publish(ex);
			this.LogSessionErrorDetail(additionalText, logGeneralVendorError);
		}

		private void LogSessionErrorDetail(string errorText, bool logGeneralVendorError)
		{
			SessionLogHelper.AddSummaryLog(m_SessionLog, errorText);
			if(logGeneralVendorError)
			{
				AddVendorError(VendorErrorCode.GeneralError, errorText);
			}
		}

		private void LogSummaryAndSendToController(string statusText)
		{
			SessionLogHelper.AddSummaryLog(m_SessionLog, statusText);
			SendStatusToController(statusText);
		}

		private void LogDetailAndSendToController(string statusText)
		{
			SessionLogHelper.AddDetailLog(m_SessionLog, statusText);
			SendStatusToController(statusText);
		}

		private void LogTMSupportSummaryLevel(string summaryText)
		{
			//only log if support mode is on
			if(TMUserConfigManager.SupportMode)
			{
				SessionLogHelper.AddSummaryLog(m_SessionLog, summaryText);
			}
		}

		private void LogTMSupportDetailLevel(string detailText)
		{
			//only log if support mode is on
			if(TMUserConfigManager.SupportMode)
			{
				SessionLogHelper.AddDetailLog(m_SessionLog, detailText);
			}
		}

		private void AddQueuedSessionSendArchives()
		{
			//add any send files that are queued
			if(m_SendArchives != null)
			{
				this.SendStatusToController("Adding send items to session log database...");

				//get all the send items
				ArrayList sendArchives = m_SendArchives.GetItemsInAddOrder();
				foreach(SessionSendArchive currentSendArchive in sendArchives)
				{
					//if canceled dont' add to db;
					if(IsCancelRequested())
					{
						break;
					}

					//set the session id
					currentSendArchive.SessionID = m_SessionStartDateTime;

    				this.AddQueuedSendToArchive(currentSendArchive);
				}
			}
		}

		private void AddQueuedSessionSendClassArchives()
		{
			//add any send classes that are queued
			if(m_SendClasses != null)
			{
				ArrayList sendClasses = m_SendClasses.GetItemsInAddOrder();
				foreach(SendClass currentSend in sendClasses)
				{
					this.AddQueuedSendClassToArchive(currentSend);
				}
			}	
		}

		private void AddQueuedSessionRecvClassArchives()
		{
			//add any receive classes that are queued
			if(m_RecvClasses != null)
			{
				ArrayList recvClasses = m_RecvClasses.GetItemsInAddOrder();
				foreach(ReceiveClass currentRecv in recvClasses)
				{
					this.AddQueuedReceiveClassToArchive(currentRecv);
				}
			}
		}

		private void AddQueuedSessionMailboxArchives()
		{
			//add any IE mailboxes that are queued
			this.AddQueuedSessionIEMailboxes();

			//add any DORDANOR mailboxes that are queued
			this.AddQueuedSessionDORDANORMailboxes();
		}

		private void AddQueuedSessionIEMailboxes()
		{
			//check for queued mailboxes
			if(m_IEMailboxes != null)
			{
				ArrayList sessionMailboxList = m_IEMailboxes.GetItemsInAddOrder();				
				foreach(Mailbox currentMailbox in sessionMailboxList)
				{
					this.AddQueuedMailboxToArchive(currentMailbox);
				}
			}
		}

		private void AddQueuedSessionDORDANORMailboxes()
		{
			//check for queued mailboxes
			if(m_DORDANORMailboxes != null)
			{
				ArrayList sessionMailboxList = m_DORDANORMailboxes.GetItemsInAddOrder();				
				foreach(Mailbox currentMailbox in sessionMailboxList)
				{
					//if canceled quit adding to db
					if(IsCancelRequested())
					{
						break;
					}

					this.AddQueuedMailboxToArchive(currentMailbox);
				}
			}
		}

		private void AddQueuedSendToArchive(SessionSendArchive sendArchive)
		{
			//add to the send file archive of the session
			try
			{
				TMSessionArchiveManager.AddArchiveToSession(sendArchive, this.m_LoggingConnection);
			}
			catch(Exception ex)
			{
				LogSessionExceptionDetail(ex, "Unable to add send archive " + sendArchive.ID + " to archive database. The session will continue. Error:" + ex.Message, true);
			}
		}

		private void AddQueuedMailboxToArchive(Mailbox Box)
		{
			//create the new mailbox archive
			SessionMailboxArchive newMailboxArchive = CreateMailboxArchive(Box);

			try
			{
				//add to the session mailbox archives
				TMSessionArchiveManager.AddArchiveToSession(newMailboxArchive, this.m_LoggingConnection);
			}
			catch(Exception ex)
			{
				LogSessionExceptionDetail(ex, "Unable to add mailbox archive " + newMailboxArchive.Account + " to archive database. The session will continue. Error:" + ex.Message, true);
			}
		}

		private void AddQueuedReceiveClassToArchive(ReceiveClass recvClass)
		{
			//create the new recv class archive
			SessionReceiveClassArchive newRecvClassArchive = CreateReceiveClassArchive(recvClass);

			try
			{
				//add to the archives
				TMSessionArchiveManager.AddArchiveToSession(newRecvClassArchive, this.m_LoggingConnection);
			}
			catch(Exception ex)
			{
				LogSessionExceptionDetail(ex, "Unable to add receive class archive " + newRecvClassArchive.ClassCode + " to archive database. The session will continue. Error:" + ex.Message, true);
			}
		}

        private void AddQueuedSendClassToArchive(SendClass sendClass)
		{
			//create the new send class archive
			SessionSendClassArchive newSendClassArchive = CreateSendClassArchive(sendClass);

			try
			{
				//add to the archives
				TMSessionArchiveManager.AddArchiveToSession(newSendClassArchive, this.m_LoggingConnection);
			}
			catch(Exception ex)
			{
				LogSessionExceptionDetail(ex, "Unable to add send class archive " + newSendClassArchive.ClassCode + " to archive database. The session will continue. Error:" + ex.Message, true);
			}
		}

		private SessionSendClassArchive CreateSendClassArchive(SendClass send)
		{
			SessionSendClassArchive newArchive = new SessionSendClassArchive();
			newArchive.ClassCode = send.ClassCode;
			newArchive.Name = send.Name;
			newArchive.SessionID = m_SessionStartDateTime;

			return newArchive;
		}

		private SessionReceiveClassArchive CreateReceiveClassArchive(ReceiveClass recv)
		{
			SessionReceiveClassArchive newArchive = new SessionReceiveClassArchive();
			newArchive.ClassCode = recv.ClassCode;
			newArchive.Name = recv.Name;
			newArchive.SessionID = m_SessionStartDateTime;

			return newArchive;
		}

		private SessionMailboxArchive CreateMailboxArchive(Mailbox box)
		{
			SessionMailboxArchive newArchive = new SessionMailboxArchive();
			newArchive.Account = box.Account;
			newArchive.UserID = box.UserID;
			newArchive.SessionID = this.m_SessionStartDateTime;
			TMSite site = GetSessionConfiguredSite(box.SiteCode);
			newArchive.DORDANOR = site.DORDANOR;

			return newArchive;
		}

		private void SendControllerPercent(int percent)
		{
			if(m_UIController != null)
			{
				this.m_UIController.SetMailboxPercent(percent);
			}
		}

		private void SendMailboxTextToController(Mailbox currentMailbox, string additionalText)
		{
			if(m_UIController != null)
			{
				string mailboxPassStatus = "Mailbox : " + currentMailbox.Account + "." + currentMailbox.UserID + "\n\nSite : " + currentMailbox.SiteCode + "\n\nStatus : " + additionalText;
				m_UIController.MailboxDisplay(mailboxPassStatus);
			}
		}

		private void SendFileTransferStatusToController(string text)
		{
			if(m_UIController != null)
			{
				m_UIController.FileTransferStatusDisplay(text);
			}
		}

		private void SendStatusToController(string statusText)
		{
			if(m_UIController != null)
			{
				m_UIController.StatusDisplay(statusText);
			}
		}

		/// <summary>
		/// Cancel is owned by the UI controller. The first time a cancel is seen, one
		/// SessionCanceled warning goes to the vendor log. With no controller this is always false,
		/// so a session without a UI cannot be canceled.
		/// </summary>
		private bool IsCancelRequested()
		{
			if(m_UIController != null)
			{
				if(m_UIController.IsCanceled() && !m_CancelLoggedToVendor)
				{
					AddVendorWarn(VendorWarningCode.SessionCanceled, "Cancel requested");
					m_CancelLoggedToVendor = true;
				}
				return m_UIController.IsCanceled();
			}
			
			return false;			
		}

		private void SendCompleteToController(DateTime dateComplete)
		{
			if(m_UIController != null)
			{
				bool canceled = false;
				if(m_UIController.IsCanceled())
				{
					canceled = true;
				}

				//send the complete datetime
				m_UIController.SetComplete(canceled, dateComplete);
			}
		}

		private void SendDateTimeToController(DateTime startDateTime)
		{
			if(m_UIController != null)
			{
				//send the start time
				m_UIController.StartTimeDisplay(startDateTime);
			}
		}
		
		/// <summary>
		/// Returns null for a site code not loaded at construction. Most callers read properties at
		/// once. IsMailboxDial is the only caller that checks for null.
		/// </summary>
		private TMSite GetSessionConfiguredSite(string siteCode)
		{
			return(TMSite)m_ConfiguredSites[siteCode];
		}

		//helper methods
		private bool SendFilesQueued(Mailbox currentMailbox)
		{
			//get the list of queued send files
			string boxKey = currentMailbox.GetConfigCombinationKey();
			if(m_MailboxSendHash != null)
			{
				ArrayList sendArchiveList = (ArrayList)m_MailboxSendHash[boxKey];
				if(sendArchiveList != null)
				{
					if(sendArchiveList.Count > 0)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		private bool SendClassesQueued()
		{
			if(m_SendClasses != null)
			{
				if(m_SendClasses.Count > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		private bool GroupsQueued()
		{
			if(m_Groups != null)
			{
				if(m_Groups.Count > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		private bool RecvClassesQueued()
		{
			if(m_RecvClasses != null)
			{
				if(m_RecvClasses.Count > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		//methods to automatically queue checked items

		/// <summary>
		/// If the client is not in support mode this function will not log the found items
		/// </summary>
		private void QueueOnlineMailboxes()
		{
			LogTMSupportSummaryLevel("Beginning to queue online mailboxes...");

			//set the list of mailboxes
			OrderedHashtable currentMailboxList = TMConfigSearcher.FindOnlineMailboxes();

			//queue Mailboxes in the order they appear in the mailboxlist
			ArrayList MailboxListInOrder = currentMailboxList.GetItemsInAddOrder();
			foreach(Mailbox currentMailbox in MailboxListInOrder)
			{
				QueueMailbox(currentMailbox);
			}

			LogTMSupportSummaryLevel("Finished queuing online mailboxes.");
		}

		/// <summary>
		/// If the client is not in support mode this function will not log the found items
		/// </summary>
		private void QueueAlwaysBatchClasses()
		{
			LogTMSupportSummaryLevel("Beginning to queue always batch send and receive classes...");

			//set the lists of classes
			OrderedHashtable currentSendClassHash = TMConfigSearcher.FindAlwaysBatchSendClasses();
			OrderedHashtable currentRecvClassHash = TMConfigSearcher.FindAlwaysBatchReceiveClasses();
		
			//queue send classes in the order they appear in the sendClassList
			ArrayList sendClassListInOrder = currentSendClassHash.GetItemsInAddOrder();
			foreach(SendClass currentSendClass in sendClassListInOrder)
			{
				QueueSendClass(currentSendClass);
			}

			//queue receive classes in the order they appear in the receiveClassList
			ArrayList receiveClassListInOrder = currentRecvClassHash.GetItemsInAddOrder();
			foreach(ReceiveClass currentRecvClass in receiveClassListInOrder)
			{
				QueueReceiveClass(currentRecvClass);
			}

			LogTMSupportSummaryLevel("Finished queuing always batch send and receive classes.");
		}

		/// <summary>
		/// Add Mailbox to proper hash
		/// </summary>
		/// <param name="currentMailbox">Mailbox to queue</param>
		private void AddMailbox(Mailbox currentMailbox)
		{
			//the mailbox to be added
			string mailboxName = currentMailbox.Account + "." + currentMailbox.UserID + " with site code " + currentMailbox.SiteCode;
			string mailboxComboKey = currentMailbox.GetConfigCombinationKey();
			OrderedHashtable targetHash = null;
			TMSite site = GetSessionConfiguredSite(currentMailbox.SiteCode);
			
			//check if the site is blacklisted
			if(site.Blacklisted)
			{
				SessionLogHelper.AddSummaryLog(m_SessionLog, string.Format("Unable to add mailbox, the active site is no longer supported: {0}", site.ServerAddress));
				return;
			}

			//set the correct hash
			if(site.DORDANOR)
			{
				if(m_DORDANORMailboxes == null)
				{
					m_DORDANORMailboxes = new OrderedHashtable();
				}
				targetHash = m_DORDANORMailboxes;
			}
			else
			{
				if(m_IEMailboxes == null)
				{
					m_IEMailboxes = new OrderedHashtable();
				}
				targetHash = m_IEMailboxes;
			}

			//see if current mailbox combination exists in the queue
			Mailbox tempMailbox = (Mailbox)targetHash[mailboxComboKey];
			if(tempMailbox == null)
			{
				//add the mailbox to the proper queue
				targetHash.Add(mailboxComboKey, currentMailbox);
				if(this.m_SessionRunning)
				{
					//also add to the archives
					AddQueuedMailboxToArchive(currentMailbox);
				}
				this.LogTMSupportDetailLevel("Mailbox " + mailboxName + " added to queue.");
			}
			else
			{
				this.LogTMSupportDetailLevel("Mailbox " + mailboxName + " is already in the queue.");
			}
		}

		private bool IsMailboxDial(Mailbox currentMailbox)
		{
			//get the site for dial indicator from the default file
			TMSite mailboxSite = GetSessionConfiguredSite(currentMailbox.SiteCode);
			if(mailboxSite != null)
			{
				return mailboxSite.DialRequired;
			}
			else
			{
				throw new TransferManagerException("The dial requirement for mailbox " + currentMailbox.Account + "." + currentMailbox.UserID + " with site code " + currentMailbox.SiteCode + " could not be determined because the site is not in the configuration.");
			}
		}

		/// <summary>
		/// Send initial data to session log
		/// </summary>
		private void LogSessionInitInfo()
		{
			//init local variables
			string writeString = "";

			//write line
			writeString = "Session started at " + m_SessionStartDateTime + ".";
			SessionLogHelper.AddSummaryLog(m_SessionLog, writeString);
			
			//get the client version from config
			AppSettingsReader configReader = new AppSettingsReader();
			string clientVersion = (string)configReader.GetValue("ClientVersion", typeof(string));
			writeString = "Transfer Manager version is " + clientVersion + ".";
			SessionLogHelper.AddSummaryLog(m_SessionLog, writeString);

			//get support mode info
			if(TMUserConfigManager.SupportMode)
			{
				writeString = "Support Mode is on.";
				SessionLogHelper.AddSummaryLog(m_SessionLog, writeString);
			}

			//get the OS version
			writeString = "Operating System is " + SystemEnvironmentExtension.GetReadableWindowsVersion() + ".";
			SessionLogHelper.AddDetailLog(m_SessionLog, writeString);

			//get the current working directory
			writeString = "Working Directory is " + Directory.GetCurrentDirectory() + ".";
			SessionLogHelper.AddDetailLog(m_SessionLog, writeString);

			//add new line
			writeString = "Log stored as " + m_SessionLogPath;
			SessionLogHelper.AddDetailLog(m_SessionLog, writeString);
		}

		/// <summary>
		/// The vendor log always starts with the version and start lines. StopSessionLogging adds
		/// the matching END line with the session-level end code.
		/// </summary>
		private void LogVendorInitInfo()
		{
			//get the client version from config
			AppSettingsReader configReader = new AppSettingsReader();
			string clientVersion = (string)configReader.GetValue("ClientVersion", typeof(string));
			this.AddVendorInfo(VendorInfoCode.Start, "MELRATRO Transfer Manager v " + clientVersion);
			this.AddVendorInfo(VendorInfoCode.Start, "START:  " + m_SessionStartDateTime.ToShortDateString() + ", " + m_SessionStartDateTime.ToLongTimeString());
		}

		private void AddVendorInfo(VendorInfoCode code, string message)
		{
			VendorInfoLog infoLog = new VendorInfoLog(code, message);
			this.AddVendorLogItem(infoLog);
		}

		private void AddVendorWarn(VendorWarningCode code, string message)
		{
			VendorWarnLog warnLog = new VendorWarnLog(code, message);
			this.AddVendorLogItem(warnLog);
		}

		/// <summary>
		/// Every vendor error overrides the session end code. Whichever error comes last decides
		/// the END line, and every code other than NoBaseIn and ListFail maps to EndGeneralFail.
		/// </summary>
		private void AddVendorError(VendorErrorCode code, string message)
		{
			VendorErrorLog errorLog = new VendorErrorLog(code, message);
			this.AddVendorLogItem(errorLog);

			//set a flag so that the session end code is can be set
			if(code == VendorErrorCode.NoBaseIn)
			{
				this.m_SessionLevelEndCode = VendorInfoCode.EndNoBaseIn;
			}
			else if(code == VendorErrorCode.ListFail)
			{
				this.m_SessionLevelEndCode = VendorInfoCode.EndListFail;
			}
			else
			{
				this.m_SessionLevelEndCode = VendorInfoCode.EndGeneralFail;
			}
		}

		private void AddVendorError(int code, string message)
		{
			VendorErrorLog errorLog = new VendorErrorLog(code, message);
			this.AddVendorLogItem(errorLog);

			//set a flag so that the session end code is can be set
			this.m_SessionLevelEndCode = VendorInfoCode.EndGeneralFail;
		}

		/// <summary>
		/// Only SendFail changes the end code. Canceled, skipped and not-attempted sends leave it
		/// as it was.
		/// </summary>
		private void AddVendorSend(VendorSendResult code, SessionSendArchive currentSendArchive)
		{
			//add the vendor file send result
			string classCode = currentSendArchive.ClassCode;
			string receiveBox = currentSendArchive.ReceiveAccount + "." + currentSendArchive.ReceiveUserID;
			string overClassCode = currentSendArchive.OverClassCode;
			string originalName = currentSendArchive.OriginalFilePath;
			VendorSendLog sendResult = new VendorSendLog(code, classCode, receiveBox, overClassCode, originalName);
			this.AddVendorLogItem(sendResult);

			//set a flag so that the session end code is can be set
			if(code == VendorSendResult.SendFail)
			{
				this.m_SessionLevelEndCode = VendorInfoCode.EndSendFail;
			}
		}

		private void AddVendorRecv(VendorReceiveResult code, SessionReceiveArchive currentRecvArchive)
		{
			//add the recv file result
			string classCode = currentRecvArchive.ClassCode;
			string sendBox = currentRecvArchive.SendAccount + "." + currentRecvArchive.SendUserID;
			string overClassCode = currentRecvArchive.OverClassCode;
			string savedPath = currentRecvArchive.SavedPath;
			VendorReceiveLog recvResult = new VendorReceiveLog(code, classCode, sendBox, overClassCode, savedPath);
			this.AddVendorLogItem(recvResult);

			//set a flag so that the session end code is can be set
			if(code == VendorReceiveResult.RecvFail)
			{
				this.m_SessionLevelEndCode = VendorInfoCode.EndRecvFail;
			}
		}

		/// <summary>
		/// From the acknowledgment's point of view the boxes are swapped. The ack's send box is
		/// shown as the receiver and its receive box as the sender.
		/// </summary>
		private void AddVendorAck(VendorAckResult code, SessionAckArchive currentAckArchive)
		{
			//add the ack file result
			string receiveBox = currentAckArchive.SendAccount + "." + currentAckArchive.SendUserID;
			string sendBox = currentAckArchive.ReceiveAccount + "." + currentAckArchive.ReceiveUserID;
			string originalName = currentAckArchive.OriginalFileName;
			VendorAckLog ackResult = new VendorAckLog(code, receiveBox, sendBox, originalName);
			this.AddVendorLogItem(ackResult);

			//set a flag so that the session end code is can be set
			if(code == VendorAckResult.AckFail)
			{
				this.m_SessionLevelEndCode = VendorInfoCode.EndAckFail;
			}
		}

		/// <summary>
		/// Writes go straight to the vendor writer with no check. Any vendor call after
		/// StopSessionLogging runs with a null writer and throws.
		/// </summary>
		private void AddVendorLogItem(IVendorLoggable logItem)
		{
			string toLog = logItem.GetLogItemText();
			this.m_VendorLog.WriteLine(toLog);
		}

		/// <summary>
		/// Chooses the queued mailbox a send file will leave from, and sets
		/// m_CurrentDORDANORSendDirectory as a side effect. InitNewSendArchive reads that field straight
		/// after to decide whether the destination is DORDANOR. The two calls must stay paired with
		/// nothing between them. EDI files, and files with an over site that is not DORDANOR, may use
		/// only IE mailboxes. Other files try DORDANOR first and fall back to IE.
		/// </summary>
		private Mailbox GetSendFromMailbox(SendProfile currentSendProfile)
		{
			Mailbox sendFromMailbox = null;
			// Cleared first so a directory found for an earlier file cannot mark this file as an
			// DORDANOR destination.
			this.m_CurrentDORDANORSendDirectory = null;

			this.LogTMSupportDetailLevel("Attempting to determine which queued mailbox the send file will be sent from...");

			//determine the send class
			string sendItemClassCode = currentSendProfile.ClassCode;
			string overClassCode = currentSendProfile.OverClassCode;
			SendClass currentSendClass = GetActiveSendClass(sendItemClassCode, overClassCode);

			//determine if there is a forced mailbox
			string forcedSendFrom = currentSendClass.SendFrom;
			
			//determine if the send can only be sent to IE, do the send from lookup for IE first
			bool ieOnly = false;
			if(currentSendProfile.EDI)
			{
				this.LogTMSupportDetailLevel("Send file is EDI and will only be sent to IE.");
				ieOnly = true;
			}
			else
			{
				//use the oversite to determine if this should be IE only
				string overSiteCode = currentSendProfile.OverSiteCode;
				if(overSiteCode != null && overSiteCode.Length > 0)
				{
                    //check oversite validity - send file will not be added to queue if the site code is invalid
                    TMSite site = TMConfigSearcher.FindTMSite(overSiteCode);
					if(site != null)
					{
						if(site.Blacklisted)
						{
							throw new TransferManagerException(string.Format("The site is no longer supported: {0}", site.ServerAddress));
						}

						if(!site.DORDANOR)
						{
							this.LogTMSupportDetailLevel("Send file can only be sent to IE due to the oversite of " + overSiteCode + ".");
							ieOnly = true;
						}
					}
					else
					{
						throw new TransferManagerException("The site " + overSiteCode + " does not exist in the Transfer Manager configuration.");
					}
				}
			}

			//get ie mailbox if configured accordingly
			if(ieOnly)
			{
				sendFromMailbox = GetIESendFromMailbox(forcedSendFrom);
			}
			else
			{
				//normal DORDANOR and ie case get the dordanor mailbox first
				sendFromMailbox = GetDORDANORSendFromMailbox(currentSendProfile, forcedSendFrom);
				if(sendFromMailbox == null)
				{
					//if no dordanor mailbox exists, get the ie mailbox
					sendFromMailbox = GetIESendFromMailbox(forcedSendFrom);
				}
			}

			return sendFromMailbox;
		}

		/// <summary>
		/// With no forced mailbox, the first queued IE mailbox is used. With a forced one, only the
		/// IE mailbox whose ACCOUNT.USER matches, case-insensitive, is used. Otherwise this returns
		/// null.
		/// </summary>
		private Mailbox GetIESendFromMailbox(string forcedSendFrom)
		{
			Mailbox sendFromMailbox = null;

			//any ie mailbox can be used
			string tempCombinedKey = "";
			if(m_IEMailboxes != null)
			{
				ArrayList ieBoxList = m_IEMailboxes.GetItemsInAddOrder();
				foreach(Mailbox currentBox in ieBoxList)
				{
					if(forcedSendFrom != null && forcedSendFrom.Length > 0)
					{
						tempCombinedKey = currentBox.Account + "." + currentBox.UserID;
						if(tempCombinedKey.ToUpper() == forcedSendFrom.ToUpper())
						{
							sendFromMailbox = currentBox;
							break;
						}
					}
					else
					{
						//just grab the first one
						sendFromMailbox = currentBox;
						break;
					}
				}
			}
			return sendFromMailbox;
		}

		/// <summary>
		/// Returns the first queued DORDANOR mailbox, in queue order, that has an enabled DORDANOR directory
		/// entry to the receiving mailbox. When a send-from mailbox is forced, only the mailbox
		/// whose ACCOUNT.USER matches it, case-insensitive, is checked.
		/// </summary>
		private Mailbox GetDORDANORSendFromMailbox(SendProfile currentSendProfile, string forcedSendFrom)
		{
			Mailbox sendFromMailbox = null;

			//loop to find a mailbox that can send to the destination
			if(m_DORDANORMailboxes != null)
			{
				//set up	
				DORDANORDirectory tempSendDir = null;
				string tempCombinedKey = "";
				string receiveAccount = currentSendProfile.ReceiveAccount;
				string receiveUser = currentSendProfile.ReceiveUserID;
				string sendFromAccount = "";
				string sendFromUser = "";
				string sendFromSiteCode = "";

				//for each mailbox, check the IE/DORDANOR send directory
				ArrayList dordanorBoxList = m_DORDANORMailboxes.GetItemsInAddOrder();
				foreach(Mailbox currentBox in dordanorBoxList)
				{
					sendFromAccount = currentBox.Account;
					sendFromUser = currentBox.UserID;
					sendFromSiteCode = currentBox.SiteCode;

					//check for a forced mailbox
					if(forcedSendFrom != null && forcedSendFrom.Length > 0)
					{
						//use forced mailbox to check for IE send directory	
						tempCombinedKey = currentBox.Account + "." + currentBox.UserID;
						if(tempCombinedKey.ToUpper() == forcedSendFrom.ToUpper())
						{
							tempSendDir = TMConfigSearcher.FindDORDANORDirectory(receiveAccount, receiveUser, sendFromAccount, sendFromUser, sendFromSiteCode);
						}
					}
					else
					{
						//use the open access
						tempSendDir = TMConfigSearcher.FindDORDANORDirectory(receiveAccount, receiveUser, sendFromAccount, sendFromUser, sendFromSiteCode);
					}

					//check if mailbox can send
					if(tempSendDir != null && tempSendDir.Enabled)
					{
						sendFromMailbox = currentBox;
						this.m_CurrentDORDANORSendDirectory = tempSendDir;
						break;
					}
				}
			}
			return sendFromMailbox;
		}

		/// <summary>
		/// Every .xfr file in the class directory becomes a send profile for this class. Failures
		/// are logged per file so one bad trigger does not stop the others.
		/// </summary>
		private void ProcessAndQueueSendFiles(SendClass currentSendClass)
		{
			//process the send files for the queued send class
			string triggerDir = currentSendClass.LocalPath;
			string currentTriggerFilePath = "";

			SessionLogHelper.AddDetailLog(m_SessionLog, "Beginning to queue all send files for send class " + currentSendClass.ClassCode + " in directory " + currentSendClass.LocalPath + ".");
			
			//get the list of files to process
			ArrayList triggerDirListing = DirectoryIOExtension.GetFilesByExtension(triggerDir, "xfr");
			int triggerDirListingCount = triggerDirListing.Count;
			SessionLogHelper.AddDetailLog(m_SessionLog, "Send files to be queued - " + triggerDirListingCount + ".");

			if(triggerDirListingCount > 0)
			{
				//set up the send class info
				string currentSendClassCode = currentSendClass.ClassCode;

				//process each file in the dir
				foreach(string currentTransferFilePath in triggerDirListing)
				{
					if(!IsCancelRequested())
					{
						//process the current send file
						try
						{
							//set the status
							currentTriggerFilePath = currentTransferFilePath;
							LogDetailAndSendToController("Processing transfer file " + currentTriggerFilePath +  "...");
						
							//create a send profile
							SendProfileCreator tempSendProfileCreator = new SendProfileCreator();
							SendProfile tempSendProfile = tempSendProfileCreator.CreateSendProfileFromXFR(currentSendClassCode, currentTriggerFilePath);
							QueueSendProfile(tempSendProfile);

							//set the status
							LogDetailAndSendToController("Completed processing trigger file " + currentTriggerFilePath + ".");
						}
						catch(Exception ex)
						{
							LogSessionExceptionDetail(ex, "Unable to process trigger file  " + currentTriggerFilePath + ".Error:" + ex.Message, true);
						}
					}
				}
			}
			else
			{
				SessionLogHelper.AddDetailLog(m_SessionLog, "No send files were queued for send class " + currentSendClass.ClassCode + ".");
			}
		}

		/// <summary>
		/// A file with no usable send-from mailbox is still queued in m_SendArchives as Skipped
		/// with an error text, so it shows in the archive and the vendor log. It is not added to
		/// any mailbox send list, so it is never sent.
		/// </summary>
		private void ProcessAndQueueSendProfile(SendProfile currentSendProfile)
		{
			//determine the mailbox the file will use when sent
			Mailbox sendFromMailbox = GetSendFromMailbox(currentSendProfile);
			if(sendFromMailbox != null)
			{
				string mailboxName = sendFromMailbox.Account + "." + sendFromMailbox.UserID + " on site " + sendFromMailbox.SiteCode;
				this.LogTMSupportDetailLevel("The send-from mailbox for the send file is " + mailboxName + ".");
			}
			else
			{
				string error = "Unable to add file " + currentSendProfile.DataFilePath + " from " + currentSendProfile.TriggerFilePath + " to send queue because a valid trading partnership does not exist between the sending and receiving mailboxes.";
				LogSessionErrorDetail(error, true);
			}

			//init the send archive from the send profile with all set properties except the calculated ones
			SessionSendArchive initSessionSendArchive = InitNewSendArchive(currentSendProfile, sendFromMailbox);

			//queue the send archive, archive data is already in the archive
			QueueSendArchive(initSessionSendArchive, sendFromMailbox);
		}

		/// <summary>
		/// Builds the session send archive from the profile. Sizes start as the data file length
		/// and change only if compression makes the file smaller. The cast to int limits sizes to
		/// int range. Status is Pending when a mailbox was found and Skipped otherwise. Compression
		/// runs only for files that will be sent.
		/// </summary>
		private SessionSendArchive InitNewSendArchive(SendProfile currentSendProfile, Mailbox sendFromMailbox)
		{
			SessionSendArchive sendArchive = new SessionSendArchive();
			bool dordanorDestination = false;

			if(m_CurrentDORDANORSendDirectory != null)
			{
				sendArchive.ReceiveAccountDotNet = m_CurrentDORDANORSendDirectory.DotNetClient;
				dordanorDestination = true;
			}
			sendArchive.ID = currentSendProfile.ID;
			sendArchive.SessionID = m_SessionStartDateTime;
			sendArchive.ClassCode = currentSendProfile.ClassCode;
			sendArchive.OverClassCode = currentSendProfile.OverClassCode;
			sendArchive.OriginalFilePath = currentSendProfile.DataFilePath;
			sendArchive.ReceiveAccount = currentSendProfile.ReceiveAccount;
			sendArchive.ReceiveUserID = currentSendProfile.ReceiveUserID;
			sendArchive.TriggerFilePath = currentSendProfile.TriggerFilePath;
			sendArchive.EDI = currentSendProfile.EDI;
			sendArchive.EDIAlias = currentSendProfile.EDIAlias;
			FileInfo sendDataFile = new FileInfo(currentSendProfile.DataFilePath);
			sendArchive.OriginalFileSize = (int)sendDataFile.Length;
			sendArchive.CompressedFileSize = (int)sendDataFile.Length;

			if(sendFromMailbox != null)
			{
				sendArchive.SiteCode = sendFromMailbox.SiteCode;
				sendArchive.SendAccount = sendFromMailbox.Account;
				sendArchive.SendUserID = sendFromMailbox.UserID;
			}
			else
			{
				sendArchive.SiteCode = "NONE";
				sendArchive.ErrorText = "A send-from mailbox and destination server could not be determined for the file.";
			}

			//get the send class and check for over class code use
			string sendClassCode = sendArchive.ClassCode;
			string sendOverClassCode = sendArchive.OverClassCode;
			SendClass activeSendClass = GetActiveSendClass(sendClassCode, sendOverClassCode);
 
			//check the over class code against the send class, disable if they are the same
			if(sendFromMailbox != null && sendOverClassCode.Length > 0)
			{
				if(sendOverClassCode != "Z*BLK*Z")
				{
					this.LogTMSupportDetailLevel("Send item " + currentSendProfile.TriggerFilePath + " has an over class code of " + sendOverClassCode + ".");
					if(activeSendClass.ClassCode.ToUpper() != sendOverClassCode.ToUpper())
					{
						//turn off the use if an DORDANOR destination
						if(dordanorDestination)
						{
							sendArchive.OverClassCode = "";
							this.LogTMSupportDetailLevel("The destination is DORDANOR. The over class " + sendOverClassCode + " is not configured. Class " + sendClassCode + " will be used.");
						}
						else
						{							
							//notify of properties used
							this.LogTMSupportDetailLevel("The destination is IE. The over class " + sendOverClassCode + " is not configured, but will be used with the properties of class " + sendClassCode + ".");
						}

					}
					else
					{
						//notify use of over class
						this.LogTMSupportDetailLevel("Send item " + currentSendProfile.TriggerFilePath + " will use over class " + sendOverClassCode + ".");
					}
				}
				else if(dordanorDestination)
				{
					//mailboxes can send, but DORDANOR destination so remove class code
					sendArchive.OverClassCode = "";
				}
			}			

			//set misc properties
			sendArchive.ArchiveDays = activeSendClass.ArchiveDays;
			sendArchive.SendBinary = activeSendClass.SendBinary;

			if(sendFromMailbox != null)
			{
				sendArchive.Status = ArchiveStatus.Pending;
			}
			else
			{
				sendArchive.Status = ArchiveStatus.Skipped;
			}
			sendArchive.DORDANORDestination = dordanorDestination;

			//handle the compress
			if(sendFromMailbox != null)
			{
				this.LogTMSupportDetailLevel("Preparing send file " + sendArchive.OriginalFilePath + ".");
				sendArchive = ApplySendArchiveCompress(sendArchive, activeSendClass);
			}

			return sendArchive;
		}

		/// <summary>
		/// m_SendArchives holds every queued file, keyed by profile ID. m_MailboxSendHash maps a
		/// mailbox key to the list of archive IDs to send from it. A duplicate ID is ignored and
		/// logged, so each file is queued and sent at most once per session.
		/// </summary>
		private void QueueSendArchive(SessionSendArchive currentSendArchive, Mailbox sendFromMailbox)
		{
			//get the correct send mailbox hash to queue the send archive to
			ArrayList mailboxSendList = null;

			//create the send archive hash if it hasn't been created yet.
			if(m_SendArchives == null)
			{
				m_SendArchives = new OrderedHashtable();
			}

			//create the mailbox send hash if it hasn't been created yet
			if(m_MailboxSendHash == null)
			{
				m_MailboxSendHash = new OrderedHashtable();
			}

			//get the correct hash - may not be found if no mailbox could be found
			if(sendFromMailbox != null)
			{
				//add a send list is one does not exist for the current mailbox key
				string boxKey = sendFromMailbox.GetConfigCombinationKey();
				if(!m_MailboxSendHash.ContainsKey(boxKey))
				{
					m_MailboxSendHash.Add(boxKey, new ArrayList());
				}
				mailboxSendList = (ArrayList)m_MailboxSendHash[boxKey];
			}

			//see if the send archive exists, if not add it to the appropriate mailbox hash - may not add if no mailbox could be found
			string archiveComboKey = currentSendArchive.ID;
			SessionSendArchive tempSendArchive = (SessionSendArchive)m_SendArchives[archiveComboKey];
			if(tempSendArchive == null)
			{
				//add to the files to send archives
				m_SendArchives.Add(archiveComboKey, currentSendArchive);

				if(sendFromMailbox != null)
				{
					//add to the actual queue
					mailboxSendList.Add(currentSendArchive.ID);

					//notify of the queuing
					this.LogTMSupportDetailLevel("File " + currentSendArchive.OriginalFilePath + " from " + currentSendArchive.TriggerFilePath + " has been added to the send queue.");					
				}
				
				// During a run the archive row is written at once, because PrepareSessionRun has
				// already written rows for the earlier items.
				if(m_SessionRunning)
				{
					//send files do not need to have a reference back, add the archive now
					currentSendArchive.SessionID = m_SessionStartDateTime;
					AddQueuedSendToArchive(currentSendArchive);		
				}
			}
			else
			{
				this.LogTMSupportDetailLevel("File " + currentSendArchive.OriginalFilePath + " from " + currentSendArchive.TriggerFilePath + " is already in the send queue.");
			}
		}

		/// <summary>
		/// Compresses the data file into the send hold folder under a new GUID name with a .cmp
		/// extension. This happens only when the file is not already compressed and the send class
		/// requires compression. The compressed copy is kept only if it is strictly smaller.
		/// Example: 10000 bytes to 4000 keeps the copy, 10000 to 10000 deletes it and sends the
		/// original. On an error the compression fields are reset and the exception is rethrown to
		/// the caller.
		/// </summary>
		private SessionSendArchive ApplySendArchiveCompress(SessionSendArchive currentSendArchive, SendClass activeSendClass)
		{
			//get the file and send class info
			SessionSendArchive returnSessionSendArchive = currentSendArchive;
			string fileToProcess = returnSessionSendArchive.OriginalFilePath;

			//do not compress if the file is already compressed
			TMFileCompression fileCompression = TMCompressionFactory.CreateCompressionClass(returnSessionSendArchive);
			// A null factory result is treated as "already compressed in a known format". The
			// Compressed flag is expected to already be set then, so the block below is skipped.
			if(fileCompression == null)
			{
				this.LogTMSupportDetailLevel("The file is already compressed with a recognized format.");
			}

			//compress if the send is not already compressed, and the class requires it
			if(returnSessionSendArchive.Compressed == false && activeSendClass.Compression)
			{
				try
				{
					this.LogTMSupportDetailLevel("File is not compressed and compression is required from the send class.");

					//get the file name
					string compressedFileName = Guid.NewGuid().ToString() + ".cmp";
					string compressedDir = TMUserConfigManager.GetTMSendHoldPath();
					string compressPath = compressedDir + "\\" + compressedFileName;
					this.LogTMSupportDetailLevel("Compressed file path will be " + compressPath + ".");

					//determine the compression type
					if(fileCompression is COMMPRESSCompression)
					{
						returnSessionSendArchive.CompressedType = CompressionType.COMMPRESS;
						if(activeSendClass.CompressCRLF)
						{
							COMMPRESSCompression currentCompress = (COMMPRESSCompression)fileCompression;
							currentCompress.CRLFFlag = true;
						}
					}
					else if(fileCompression is ZIPCompression)
					{
						returnSessionSendArchive.CompressedType = CompressionType.ZIP;
					}

					//run the compress
					this.LogTMSupportDetailLevel("Compressing file " + fileToProcess + " to " + compressPath + "...");
					fileCompression.RunCompress(fileToProcess, compressPath);
					this.LogTMSupportDetailLevel("File compressed successfully.");

					//get the file size of the compressed file
					FileInfo compressedFileInfo = new FileInfo(compressPath);
					int currentSize = returnSessionSendArchive.OriginalFileSize;
					
					//if smaller than the original file then use it
					if(currentSize > compressedFileInfo.Length)
					{
						returnSessionSendArchive.Compressed = true;
						returnSessionSendArchive.CompressedFilePath = compressPath;
						returnSessionSendArchive.CompressedFileSize = (int)compressedFileInfo.Length;
					}
					else
					{
						returnSessionSendArchive.Compressed = false;
						returnSessionSendArchive.CompressedType = CompressionType.None;
						this.LogTMSupportDetailLevel("File did not compress to a smaller size. Original file will be sent.");
						FileIOExtension.Delete(compressPath, true);
					}
				}
				catch(Exception)
				{
					returnSessionSendArchive.Compressed = false;
					returnSessionSendArchive.CompressedType = CompressionType.None;
					returnSessionSendArchive.CompressedFilePath = string.Empty;
					returnSessionSendArchive.CompressedFileSize = returnSessionSendArchive.OriginalFileSize;
					throw;
				}
			}

			//return the newly updated session send archive
			return returnSessionSendArchive;
		}

		/// <summary>
		/// An over class that is set and not the blank marker wins. It is taken from the queued
		/// classes, then from the configuration, and finally the normal queued class is used. The
		/// result can be null when neither class is queued. Callers read its properties directly.
		/// </summary>
		private SendClass GetActiveSendClass(string classCode, string overClassCode)
		{
			SendClass activeSendClass = null;

			//check and use over class
			if(overClassCode.Length > 0 && overClassCode != "Z*BLK*Z")
			{ 		
				activeSendClass = (SendClass)m_SendClasses[overClassCode];
				if(activeSendClass == null)
				{
					//class was not queued, search for it and use it
					activeSendClass = TMConfigSearcher.FindSendClass(overClassCode);
					if(activeSendClass == null)
					{
						//use the normal class since the over class wasn't found anywhere
						activeSendClass = (SendClass)m_SendClasses[classCode];
					}
				}
			}
			else
			{
				//use the normal class
				activeSendClass = (SendClass)m_SendClasses[classCode];
			}

			//return
			return activeSendClass;
		}

		/// <summary>
		/// Runs from Close, Dispose and FinalizeSessionRun, so every step must tolerate a second
		/// call. The connection Close can repeat. StopSession runs only while the end time is still
		/// DateTime.MinValue, because StopSession stamps the end time. The file transfer is set to
		/// null after Dispose, so it is not disposed twice.
		/// </summary>
		private void ReleaseSessionResources()
		{
			//close the connection
			if(m_LoggingConnection != null)
			{
				m_LoggingConnection.Close();
			}

			//close the session
			if(m_SessionEndDateTime == DateTime.MinValue)
			{
				StopSession();
			}

			//close the file transfer instance
			if(m_CurrentFileTransfer != null)
			{
				m_CurrentFileTransfer.Dispose();
				m_CurrentFileTransfer = null;
			}
		}

		/// <summary>
		/// implement the dispose function - already implements in close
		/// </summary>
		public void Dispose()
		{
			this.ReleaseSessionResources();
		}


		//delegates
		private delegate void RunSessionDelegate();
	}
}
