using System;
using System.Collections;
using System.Data.OleDb;
using ADODB;
using Melratro.Dordanor.Tm.Archive;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
    /// <summary>
    /// Provides support for management of TM configuration.
    /// </summary>
    public sealed class TMConfigManager
    {
        /// <summary>
        /// Prevents a default instance of the TMConfigManager class from being created.
        /// </summary>
        private TMConfigManager()
		{
		}

        /// <summary>
        /// Adds the specified item to the TradingManager.config file.
        /// </summary>
        /// <param name="configItem">The item to add.</param>
        public static void AddItem(IConfigurable configItem)
        {
            // A null item is ignored rather than rejected, as with update and delete below.
            if (configItem != null)
            {
                AddList(GetSingleItemList(configItem));
            }
        }

        /// <summary>
        /// Updates the specified item in the TradingManager.config file.
        /// </summary>
        /// <param name="configItem">The item to update.</param>
        public static void UpdateItem(IConfigurable configItem)
        {
            if (configItem != null)
            {
                UpdateList(GetSingleItemList(configItem));
            }
        }

        /// <summary>
        /// Deletes the specified item from the TradingManager.config file.
        /// </summary>
        /// <param name="configItem">The item to delete.</param>
        public static void DeleteItem(IConfigurable configItem)
        {
            if (configItem != null)
            {
                DeleteList(GetSingleItemList(configItem));
            }
        }

        /// <summary>
        /// Gets a list of sub items referenced by the specified item.
        /// </summary>
        /// <param name="configItem">The item containing the sub items.</param>
        /// <returns>A list containing sub items referenced by the configItem.</returns>
        public static OrderedHashtable GetFullConfigList(IConfigurable configItem)
        {
            if (configItem == null)
            {
                throw new ArgumentNullException("configItem", "The parameter cannot be null.");
            }

            // Get full item configuration with sub-items
            string connectString = TMDatabaseHelper.GetConfigConnectionString();
            using (OleDbConnection currentConnection = new OleDbConnection(connectString))
            {
                currentConnection.Open();
                // The connection stays open while the item reads its sub-items and is closed when
                // the using block ends, so the returned list must not rely on it.
                return configItem.GetConfigFullItemList(currentConnection);
            }
            
        }

        /// <summary>
        /// Gets a list of sub items referenced by the specified item.
        /// </summary>
        /// <param name="configItem">The item containing the sub items.</param>
        /// <param name="connection">The connection to be used in the operation.</param>
        /// <returns>A list containing sub items referenced by the configItem.</returns>
        public static OrderedHashtable GetFullConfigList(IConfigurable configItem, OleDbConnection connection)
        {
            // No null check here, unlike the overload above; the caller owns the connection and
            // must have opened it.
            return configItem.GetConfigFullItemList(connection);
        }

        /// <summary>
        /// Gets an item matching the unique key of the specified item.
        /// </summary>
        /// <param name="configItem">The item use to serach for the match.</param>
        /// <returns>An item matching the unique key of the search item.</returns>
        public static IConfigurable GetItemByKey(IConfigurable configItem)
        {
            if (configItem == null)
            {
                throw new ArgumentNullException("configItem", "The parameter cannot be null.");
            }
            
            // Get item by key
            IConfigurable retVal = null;
            string connectString = TMDatabaseHelper.GetConfigConnectionString();
            using (OleDbConnection currentConnection = new OleDbConnection(connectString))
            {
                currentConnection.Open();                
                retVal = configItem.GetConfigItemByKey(currentConnection);
            }

            return retVal;
        }

        /// <summary>
        /// Gets an item matching the unique key of the specified item.
        /// </summary>
        /// <param name="configItem">The item use to serach for the match.</param>
        /// <param name="connection">The connection to be used in the operation.</param>
        /// <returns>An item matching the unique key of the search item.</returns>
        public static IConfigurable GetItemByKey(IConfigurable configItem, OleDbConnection connection)
        {
            return configItem.GetConfigItemByKey(connection);
        }

        /// <summary>
        /// Generates a TM configuration string for the specified IConfigurable item.
        /// </summary>
        /// <param name="configItem">The item to create TM configuration for.</param>
        /// <returns>The string attributes using TM configuration format.</returns>
        public static string GetTMCConfiguration(IConfigurable configItem)
        {
            if (configItem == null)
            {
                throw new ArgumentNullException("configItem", "The parameter cannot be null.");
            }
            
            return configItem.GetConfigTMC();
        }

        /// <summary>
        /// Adds the list of items to the TradingManage.config file.
        /// </summary>
        /// <param name="configItems">The list of IConfigurable items to add.</param>
        public static void AddList(IList configItems)
        {
            // An empty or null list opens no connection and creates no folders.
            if (configItems != null && configItems.Count > 0)
            {
                string connectString = TMDatabaseHelper.GetConfigConnectionString();
                ArrayList foldersToClean = new ArrayList();
                using (OleDbConnection currentConnection = new OleDbConnection(connectString))
                {
                    OleDbTransaction trans = BeginConfigTransaction(currentConnection);
                    
                    try
                    {
                        ProcessAddTransaction(configItems, currentConnection, trans);
                        // Folders are created only after the database statements succeed; if the
                        // commit or a later step fails, the list returned here tells the catch
                        // block which new folders to delete.
                        foldersToClean = PerformClassFolderUpdates(configItems);

                        // Commit the changes
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback the changes
                        trans.Rollback();

                        // Delete any directory that were created
                        PerformConfigFolderClean(foldersToClean);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the list of items in the TradingManage.config file.
        /// </summary>
        /// <param name="configItems">The list of IConfigurable items to delete.</param>
        public static void DeleteList(IList configItems)
        {
            if (configItems != null && configItems.Count > 0)
            {            
                string connectString = TMDatabaseHelper.GetConfigConnectionString();
                using (OleDbConnection currentConnection = new OleDbConnection(connectString))
                {
                    OleDbTransaction trans = BeginConfigTransaction(currentConnection);

                    try
                    {
                        ProcessDeleteTransaction(configItems, currentConnection, trans);
                        
                        // Commit the changes
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback the changes
                        trans.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Adds, updates, and deletes the specified lists in the TradingManager.config file.
        /// </summary>
        /// <param name="addConfigItems">The list of items to add.</param>
        /// <param name="updateConfigItems">The list of items to update.</param>
        /// <param name="deleteConfigItems">The list of items to delete.</param>
        public static void AddUpdateDeleteLists(IList addConfigItems, IList updateConfigItems, IList deleteConfigItems)
        {
            string connectString = TMDatabaseHelper.GetConfigConnectionString();
            ArrayList addFoldersToClean = new ArrayList();
            ArrayList updateFoldersToClean = new ArrayList();
            using (OleDbConnection currentConnection = new OleDbConnection(connectString))
            {
                OleDbTransaction trans = BeginConfigTransaction(currentConnection);

                try
                {
                    if (addConfigItems != null && addConfigItems.Count > 0)
                    {
                        ProcessAddTransaction(addConfigItems, currentConnection, trans);
                        // Each list keeps its own folder record, so a failure after the add step
                        // still removes the folders made for added items.
                        addFoldersToClean = PerformClassFolderUpdates(addConfigItems);
                    }

                    if (updateConfigItems != null && updateConfigItems.Count > 0)
                    {
                        ProcessUpdateTransaction(updateConfigItems, currentConnection, trans);
                        updateFoldersToClean = PerformClassFolderUpdates(updateConfigItems);
                    }

                    // Deletes run last, after adds and updates, all inside one transaction.
                    if (deleteConfigItems != null && deleteConfigItems.Count > 0)
                    {
                        ProcessDeleteTransaction(deleteConfigItems, currentConnection, trans);
                    }

                    // Commit the changes
                    trans.Commit();
                }
                catch (Exception)
                {
                    // Rollback the changes
                    trans.Rollback();

                    // Delete any directory that were created
                    PerformConfigFolderClean(addFoldersToClean);
                    PerformConfigFolderClean(updateFoldersToClean);
                    throw;
                }
            }
        }

        /// <summary>
        /// Updates the list of items from the TradingManager.config file.
        /// </summary>
        /// <param name="configItems">The list of IConfigurable items to update.</param>
        public static void UpdateList(IList configItems)
        {
            if (configItems != null && configItems.Count > 0)
            {
                ArrayList foldersToClean = new ArrayList();

                string connectString = TMDatabaseHelper.GetConfigConnectionString();
                using (OleDbConnection currentConnection = new OleDbConnection(connectString))
                {
                    OleDbTransaction trans = BeginConfigTransaction(currentConnection);
                    
                    try
                    {
                        ProcessUpdateTransaction(configItems, currentConnection, trans);
                        foldersToClean = PerformClassFolderUpdates(configItems);

                        // Commit the changes
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback the changes
                        trans.Rollback();

                        // Delete any directory that were updated
                        PerformConfigFolderClean(foldersToClean);
                        throw;
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds the specified list of trading partners to the TM configuration.
        /// </summary>
        /// <param name="tradingPartners">The list of trading partners to add.</param>
        public static void AddTradingPartnerList(OrderedHashtable tradingPartners)
        {
            // An empty or null table opens no connection and starts no transaction.
            if (tradingPartners != null && tradingPartners.Count > 0)
            {
                // Open the ado connection and open the recordset for batch update
                Connection currentConnection = new ADODB.Connection();
                Recordset recordSet = new ADODB.Recordset();
                bool openTrans = false;
                try
                {
                    // The flag is set only after the connection, recordset and transaction are all
                    // open, so a failure while opening does not call RollbackTrans on a
                    // transaction that was never started.
                    BeginConfigADOTransaction(currentConnection, recordSet);
                    openTrans = true;
                    ProcessTradingPartnerAddTransaction(recordSet, tradingPartners);

                    // Commit the changes
                    currentConnection.CommitTrans();
                }
                catch (Exception)
                {
                    // Rollback the changes
                    if (openTrans)
                    {
                        currentConnection.RollbackTrans();
                    }
                    throw;
                }
                finally
                {
                    // Close the recordset and the connection
                    if (recordSet.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    {
                        recordSet.Close();
                    }

                    if (currentConnection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    {
                        currentConnection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the specified list of trading partners in the TM configuration.
        /// </summary>
        /// <param name="tradingPartners">The list of trading partners to update.</param>
        public static void UpdateTradingPartnerList(OrderedHashtable tradingPartners)
        {
            if (tradingPartners != null && tradingPartners.Count > 0)
            {
                // Open the ado connection and open the recordset for batch update
                Connection currentConnection = new ADODB.Connection();
                Recordset recordSet = new ADODB.Recordset();
                bool openTrans = false;
                try
                {
                    BeginConfigADOTransaction(currentConnection, recordSet);
                    openTrans = true;
                    ProcessTradingPartnerUpdateTransaction(recordSet, tradingPartners);

                    // Commit the changes
                    currentConnection.CommitTrans();
                }
                catch (Exception)
                {
                    // Rollback the changes
                    if (openTrans)
                    {
                        currentConnection.RollbackTrans();
                    }
                    throw;
                }
                finally
                {
                    // Close the recordset and the connection
                    if (recordSet.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    {
                        recordSet.Close();
                    } 
                   
                    if (currentConnection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    {
                        currentConnection.Close();
                    } 
                }
            }
        }

        /// <summary>
        /// Deletes the specified list of trading partners from the TM configuration.
        /// </summary>
        /// <param name="tradingPartners">The list of trading partners to delete.</param>
        public static void DeleteTradingPartnerList(OrderedHashtable tradingPartners)
        {
            if (tradingPartners != null && tradingPartners.Count > 0)
            {
                // Open the ado connection and open the recordset for batch update
                Connection currentConnection = new ADODB.Connection();
                Recordset recordSet = new ADODB.Recordset();
                bool openTrans = false;
                try
                {
                    BeginConfigADOTransaction(currentConnection, recordSet);
                    openTrans = true;
                    ProcessTradingPartnerDeleteTransaction(recordSet, tradingPartners);

                    // Commit the changes
                    currentConnection.CommitTrans();
                }
                catch (Exception)
                {
                    // Rollback the changes
                    if (openTrans)
                    {
                        currentConnection.RollbackTrans();
                    }
                    throw;
                }
                finally
                {
                    // Close the recordset and the connection
                    if (recordSet.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    {
                        recordSet.Close();
                    } 
                    
                    if (currentConnection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    {
                        currentConnection.Close();
                    } 
                }
            }
        }

        /// <summary>
        /// Creates the specified lists of trading partners in the TM configuration.
        /// </summary>
        /// <param name="addTradingPartners">The list of trading partners to add.</param>
        /// <param name="updateTradingPartners">The list of trading partner to update.</param>
        /// <param name="deleteTradingPartners">The list of trading partner to delete.</param>
        public static void AddUpdateDeleteTradingPartnerLists(OrderedHashtable addTradingPartners, OrderedHashtable updateTradingPartners, OrderedHashtable deleteTradingPartners)
        {
            // Open the ado connection and open the recordset for batch update and begin transaction
            Connection currentConnection = new ADODB.Connection();
            Recordset recordSet = new ADODB.Recordset();
            bool openTrans = false;
            try
            {
                BeginConfigADOTransaction(currentConnection, recordSet);
                openTrans = true;
                // All three steps share one recordset and one transaction, so a failure in any
                // step rolls back the others' batched changes too.
                if (addTradingPartners != null && addTradingPartners.Count > 0)
                {
                    ProcessTradingPartnerAddTransaction(recordSet, addTradingPartners);
                }

                // EOF and BOF both true means the directory recordset has no rows, even after any
                // additions, so the update and delete steps are skipped and the empty transaction
                // is committed.
                if (recordSet.EOF && recordSet.BOF)
                {
                    // No directory partners, don't do any changes and just commit the transaction
                    currentConnection.CommitTrans();
                }
                else
                {
                    if (updateTradingPartners != null && updateTradingPartners.Count > 0)
                    {
                        // Move back up top of recordset
                        recordSet.MoveFirst();
                        ProcessTradingPartnerUpdateTransaction(recordSet, updateTradingPartners);
                    }

                    if (deleteTradingPartners != null && deleteTradingPartners.Count > 0)
                    {
                        // Move back up top of recordset
                        recordSet.MoveFirst();

                        ProcessTradingPartnerDeleteTransaction(recordSet, deleteTradingPartners);
                    }

                    // Commit the changes
                    currentConnection.CommitTrans();
                }
            }
            catch (Exception)
            {
                // Rollback the changes
                if (openTrans)
                {
                    currentConnection.RollbackTrans();
                }
                throw;
            }
            finally
            {
                // Close the recordset and the connection
                if (recordSet.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    recordSet.Close();
                }
                
                if (currentConnection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    currentConnection.Close();
                } 
            }
        }

        /// <summary>
        /// Creates class configuration folders.
        /// </summary>
        /// <param name="currentRecvClass">The receive class to create information for.</param> 
        /// <returns>True if directory was created.</returns>
        public static bool CreateClassConfigurationFolder(ReceiveClass currentRecvClass)
        {
            if (currentRecvClass == null)
            {
                throw new ArgumentNullException("currentRecvClass", "The parameter cannot be null.");
            }

            bool retVal = false;
            string localRecvPath = currentRecvClass.LocalPath;

            // Check if the local path has to be created
            if (CreateClassDirectory(localRecvPath))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Creates class configuration folders.
        /// </summary>
        /// <param name="currentSendClass">The send class to create information for.</param> 
        /// <returns>True if directory was created.</returns>
        public static bool CreateClassConfigurationFolder(SendClass currentSendClass)
        {
             if (currentSendClass == null)
            {
                throw new ArgumentException("currentSendClass cannot be null.", "currentSendClass");
            }

            bool retVal = false;
            string localSendPath = currentSendClass.LocalPath;

            // Check if the local path has to be created
            if (CreateClassDirectory(localSendPath))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Cleans the agency management systems list for the specified active value.
        /// </summary>
        /// <param name="activeAms">The active management system.</param>
        public static void CleanAgencyManagementSystems(AgencyManagementSystem activeAms)
        {
            if (activeAms != null)
            {
                string connectString = TMDatabaseHelper.GetConfigConnectionString();
                using (OleDbConnection currentConnection = new OleDbConnection(connectString))
                {
                    OleDbTransaction trans = BeginConfigTransaction(currentConnection);

                    try
                    {
                        ProcessCleanAgencyManagementSystems(activeAms, currentConnection, trans);

                        // Commit the changes
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback the changes
                        trans.Rollback();
                        throw;
                    }
                }
            }
        }

        #region Private Helper Methods

        /// <summary>
        /// Escapes single quotes so that the value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value, or null if the value is null.</returns>
        private static string EscapeLiteral(string value)
        {
            // Doubling each single quote keeps a value like O'Brien inside the quoted literal: it
            // becomes O''Brien.
            return (value == null) ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Begins a database transaction against the specified connection.
        /// </summary>
        /// <param name="connection">The connection to the database.</param>
        /// <param name="recordSet">The directory record used for updates.</param>
        private static void BeginConfigADOTransaction(Connection connection, Recordset recordSet)
        {
            // Open the database connection
            string connectString = TMDatabaseHelper.GetConfigConnectionString();
            connection.Open(connectString, "", "", 0);
            // A client-side cursor is needed so that edits are kept in the recordset and sent
            // together by UpdateBatch under batch-optimistic locking.
            connection.CursorLocation = ADODB.CursorLocationEnum.adUseClient;

            // Open the recordset for batch updates
            recordSet.Open("DORDANORDirectory", connection,
                ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockBatchOptimistic, 0);

            // Move to the first record as the recordset is opened for batch updates
            if (!recordSet.EOF)
            {
                recordSet.MoveFirst();
            }

            // Start the transaction
            connection.BeginTrans();
        }

        /// <summary>
        /// Looks for a trading partner key in the hash table that matches the current DORDANOR Directory recordset.
        /// </summary>   
        /// <param name="recordSet">The recordset directory information.</param>
        /// <param name="tradingPartners">The hash table of trading partners to search through.</param>
        /// <returns>The DORDANOR directory item that matches the record set, or null if one is not found.</returns>
        private static DORDANORDirectory GetDORDANORDirRSMatchInHash(Recordset recordSet, OrderedHashtable tradingPartners)
        {
            // The key is the same set of columns as in DORDANORDirectory.GetConfigCombinationKey
            string dordanorAccount = (string)recordSet.Fields["DORDANORMailboxAccount"].Value;
            string dordanorUserID = (string)recordSet.Fields["DORDANORMailboxUserID"].Value;
            string localAccount = (string)recordSet.Fields["LocalMailboxAccount"].Value;
            string localUserID = (string)recordSet.Fields["LocalMailboxUserID"].Value;
            string siteCode = (string)recordSet.Fields["SiteCode"].Value;

            // The key joins the five column values with dots, matching
            // DORDANORDirectory.GetConfigCombinationKey.
            string key = dordanorAccount + "." + dordanorUserID + "." + localAccount + "." + localUserID + "." + siteCode;

            // Returns null when no partner in the hash has this key, which callers treat as "row
            // not part of this batch".
            return (DORDANORDirectory) tradingPartners[key];
        }

        /// <summary>
        /// Creates an ArrayList with 1 capacity and add the configItem to the list. Used in case of single item updates.
        /// </summary>
        /// <param name="configItem">The single item to add to the list.</param>
        /// <returns>The array list capable of holding 1 item with the single item added.</returns>
        private static ArrayList GetSingleItemList(IConfigurable configItem)
        {
            ArrayList itemArrayList = new ArrayList();
            // The capacity is set to one because the list always holds exactly the single item.
            itemArrayList.Capacity = 1;
            itemArrayList.Add(configItem);
            return itemArrayList;
        }

        /// <summary>
        /// Begins a database transaction against the specified connection.
        /// </summary>
        /// <param name="connection">The connection to the database.</param>
        /// <returns>The transaction object.</returns>
        private static OleDbTransaction BeginConfigTransaction(OleDbConnection connection)
        {
            // Open the connection and start the transaction
            connection.Open();
            return connection.BeginTransaction();
        }

        /// <summary>
        /// Creates a class directory.
        /// </summary>
        /// <param name="localPath">The path to create the directory check.</param>
        /// <returns>True if directory was created.</returns>
        private static bool CreateClassDirectory(string localPath)
        {
            bool retVal = false;   
            
            // Check if the local path has to be created
            if (PathIOExtension.IOExtIsPathValid(localPath))
            {
                // Path are case-insensitive
                if (!System.IO.Directory.Exists(localPath))
                {
                    System.IO.Directory.CreateDirectory(localPath);
                    // True only when this call created the folder; an existing folder or an
                    // invalid path both return false, so the caller does not delete it on
                    // rollback.
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Generats the SQL to reset the compress crlf value.
        /// </summary>
        /// <param name="currentSendClass">The send class to generate the update for.</param>
        /// <returns>The sql update command, or empty string if one does not exist.</returns>
        private static string GetCompressCRLFCommand(SendClass currentSendClass)
        {
            string retVal = "";
            string sendClassCode = currentSendClass.ClassCode;

            // Note that this upate only works for the internal schema direction
            if (!currentSendClass.Compression)
            {
                // When compression is off, CRLF compression is also turned off for the class.
                retVal = string.Format("UPDATE [SendClass] SET [CompressCRLF]={0} WHERE [ClassCode]='{1}'",
                        false, EscapeLiteral(sendClassCode));
            }

            return retVal;
        }

        /// <summary>
        /// Generats the SQL to reset the send binary value.
        /// </summary>
        /// <param name="currentSendClass">The send class to generate the update for.</param>
        /// <returns>The sql update command, or empty string if one does not exist.</returns>
        private static string GetCompressBinaryCommand(SendClass currentSendClass)
        {
            string retVal = "";
            string sendClassCode = currentSendClass.ClassCode;

            // Note that this upate only works for the internal schema direction
            if (currentSendClass.Compression)
            {
                // When compression is on, the class is also set to send binary.
                retVal = string.Format("UPDATE [SendClass] SET [SendBinary]={0} WHERE [ClassCode]='{1}'",
                        true, EscapeLiteral(sendClassCode));
            }

            return retVal;
        }

        /// <summary>
        /// Generats the SQL to reset the default resolve class.
        /// </summary>
        /// <param name="currentSendClass">The send class to generate the update for.</param>
        /// <returns>The sql update command, or empty string if one does not exist.</returns>
        private static string GetDefaultResolveCommand(SendClass currentSendClass)
        {
            string retVal = "";
            string sendClassCode = currentSendClass.ClassCode;

            // Note that this upate only works for the internal schema direction
            if (currentSendClass.DefaultClass)
            {
                // Marking one send class as default clears the flag on all others, so at most one
                // send class remains the default.
                retVal = string.Format("UPDATE [SendClass] SET [DefaultClass]={0} WHERE [ClassCode]<>'{1}'",
                        false, EscapeLiteral(sendClassCode));
            }

            return retVal;
        }

        /// <summary>
        /// Generats the SQL to reset the dial set active.
        /// </summary>
        /// <param name="currentProfile">The send class to generate the update for.</param>
        /// <returns>The sql update command, or empty string if one does not exist.</returns>
        private static string GetDialSetActiveCommand(DialProfile currentProfile)
        {
            string retVal = "";
            string dialProfileAccount = currentProfile.Account;
            string dialProfileUserID = currentProfile.UserID;

            // Note that this upate only works for the internal schema direction
            if (currentProfile.Active)
            {
                // The clause matches every profile that differs in account or in user id, so only
                // the profile matching both stays active.
                retVal = string.Format("UPDATE [DialProfile] SET [Active]={0} WHERE [DialProfileAccount]<>'{1}' or [DialProfileUserID]<>'{2}'",
                        false, EscapeLiteral(dialProfileAccount), EscapeLiteral(dialProfileUserID));
            }

            return retVal;
        }

        /// <summary>
        /// Generats the SQL to reset the default ie resolve class.
        /// </summary>
        /// <param name="currentReceiveClass">The send class to generate the update for.</param>
        /// <returns>The sql update command, or empty string if one does not exist.</returns>
        private static string GetDefaultIEResolveCommand(ReceiveClass currentReceiveClass)
        {
            string retVal = "";
            string receiveClassCode = currentReceiveClass.ClassCode;

            // Note that this upate only works for the internal schema direction
            if (currentReceiveClass.DefaultIEClass)
            {
                // Marking one receive class as the default IE class clears the flag on all others.
                retVal = string.Format("UPDATE [ReceiveClass] SET [DefaultIEClass]={0} WHERE [ClassCode]<>'{1}'",
                        false, EscapeLiteral(receiveClassCode));
            }

            return retVal;
        }

        /// <summary>
        /// Performs the update to the class folders for the specified list of IConfigurable items.
        /// </summary>
        /// <param name="configItems">The list of IConfigurable items to perform the update on.</param>
        /// <returns>The list of folders that were created in case they need to be cleaned. If
        /// creating a folder fails, the folders created before it are cleaned here.</returns>
        private static ArrayList PerformClassFolderUpdates(IList configItems)
        {
            ArrayList retArray = new ArrayList();
            string localPath = "";

            try
            {
                // Check for send class updates
                foreach (IConfigurable item in configItems)
                {
                    if (item is SendClass)
                    {
                        SendClass currentSendClass = (SendClass)item;
                        if (CreateClassConfigurationFolder(currentSendClass))
                        {
                            localPath = currentSendClass.LocalPath;
                        }
                    }

                    // localPath is not reset per item, so once one send class has created a folder,
                    // that path is added again for each later item; the clean step then finds the
                    // folder already gone and skips it.
                    if (localPath.Length > 0)
                    {
                        retArray.Add(localPath);
                    }
                }
            }
            catch (Exception)
            {
                PerformConfigFolderClean(retArray);
                throw;
            }

            return retArray;
        }

        /// <summary>
        /// Cleans the specifed class folders.
        /// </summary>
        /// <param name="folderPaths">The list of folder paths to clean.</param>
        private static void PerformConfigFolderClean(ArrayList folderPaths)
        {
            foreach (string folderPath in folderPaths)
            {
                if (System.IO.Directory.Exists(folderPath))
                {
                    // Deletes recursively, so any files placed in a created folder are removed
                    // with it.
                    System.IO.Directory.Delete(folderPath, true);
                }
            }            
        }

        /// <summary>
        /// Performs post updates after this class is updated.
        /// </summary>
        /// <param name="configItem">The configuration item that was updated</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void PerformPostUpdates(IConfigurable configItem, OleDbTransaction trans, OleDbConnection currentConnection)
        {
            if (configItem is SendClass)
            {
                // Check if there are post updates to process
                SendClass currentSendClass = (SendClass)configItem;

                string sql = GetDefaultResolveCommand(currentSendClass);
                if (sql.Length > 0)
                {
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }

                // The CRLF and binary commands are exclusive on Compression, so at most one of
                // them runs for a class.
                sql = GetCompressCRLFCommand(currentSendClass);
                if (sql.Length > 0)
                {
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }

                sql = GetCompressBinaryCommand(currentSendClass);
                if (sql.Length > 0)
                {
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }

                // Save or update the archive days information
                TMSendFileArchiveManager.UpdateArchiveDays(currentSendClass);
            }
            else
            {
                if (configItem is ReceiveClass)
                {
                    // Check if there are post updates to process
                    ReceiveClass currentRecvClass = (ReceiveClass)configItem;

                    string sql = GetDefaultIEResolveCommand(currentRecvClass);
                    if (sql.Length > 0)
                    {
                        OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                    }
                }
                else
                {
                    if (configItem is TMSite)
                    {
                        // Note that this needs to be processed in order to validate the site configuration
                        TMSite currentSite = (TMSite)configItem;
                        // The site's DORDANOR flag picks which group it belongs to; the one active site
                        // is kept separately for DORDANOR sites and for IE sites.
                        if (currentSite.DORDANOR)
                        {
                            SetActiveDORDANORSite(currentSite, trans, currentConnection);
                        }
                        else
                        {
                            SetActiveIESite(currentSite, trans, currentConnection);
                        }
                    }
                    else
                    {
                        if (configItem is Mailbox)
                        {
                            // Make sure that the mailbox is attached to the correct site (IE or DORDANOR)
                            Mailbox currentBox = (Mailbox)configItem;
                            // A mailbox saved against an inactive site is moved to the active site
                            // of the same network type.
                            SetBoxToDefaultSite(currentBox, trans, currentConnection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs pre deletes before this item is deleted.
        /// </summary>
        /// <param name="configItem">The configuration item that is being deleted</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void PerformPreDeletes(IConfigurable configItem, OleDbTransaction trans, OleDbConnection currentConnection)
        {           
            if (configItem is Group)
            {
                // Check if there are class updates to process
                DetachGroupFromClasses((Group)configItem, trans, currentConnection);
            }
            else
            {
                if (configItem is PreProcess) 
                {
                    // Check if there are send class updates to process
                    DetachProcessFromSendClasses((PreProcess)configItem, trans, currentConnection);
                }
                else
                {
                    if (configItem is PostProcess) 
                    {  
                        // Check if there are receive class updates to process
                        DetachProcessFromRecvClasses((PostProcess)configItem, trans, currentConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the specified TM site to be active within the set of DORDANOR sites.
        /// </summary>
        /// <param name="currentSite">The TM site information to update.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void SetActiveDORDANORSite(TMSite currentSite, OleDbTransaction trans, OleDbConnection currentConnection)
        {
            string activeSiteCode = "";
            string updateSite = "API-1";
            if (currentSite.DORDANOR)
            {
                if (!currentSite.Active)
                {
                    // Get the active site
                    activeSiteCode = GetActiveDORDANORSiteCode(trans, currentConnection);

                    // This should not happen ... but if it does, just make the API-1 site as active
                    if (activeSiteCode.Length == 0)
                    {
                        string sql = string.Format("UPDATE [Site] SET [Active]=True WHERE [SiteCode]='{0}'", updateSite);
                        int rowsChanged = OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                        if (rowsChanged > 0)
                        {
                            activeSiteCode = updateSite;
                        }
                    }
                }
                else
                {
                    // This site is the new active DORDANOR site
                    activeSiteCode = currentSite.SiteCode;

                    // Clear out the DORDANOR active state
                    string sql = string.Format("UPDATE [Site] SET [Active]=False WHERE [SiteCode]<>'{0}' and [DORDANOR]=True", EscapeLiteral(activeSiteCode));
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                    
                }
                
                // Make sure that all the DORDANOR mailboxes are assigned to the correct site
                if (activeSiteCode.Length > 0)
                {
                    // Moves every mailbox that sits on any DORDANOR site other than the active one onto
                    // the active site. A mailbox already present on the active site with the same
                    // account and user id is not checked for here.
                    string sql = string.Format("UPDATE [Site] INNER JOIN [Mailbox] ON [Site].[SiteCode] = [Mailbox].[SiteCode] SET [Mailbox].[SiteCode]='{0}' WHERE [Site].[DORDANOR]=True and [Mailbox].[SiteCode]<>'{1}'", EscapeLiteral(activeSiteCode), EscapeLiteral(activeSiteCode));
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }
            }
        }

        /// <summary>
        /// Gets the active DORDANOR site id.
        /// </summary>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        /// <returns>The active DORDANOR site id, or empty string if one does not exist.</returns>
        private static string GetActiveDORDANORSiteCode(OleDbTransaction trans, OleDbConnection currentConnection)
        {
            string activeSiteCode = "";
            string sql = string.Format("SELECT * FROM [Site] WHERE [Active]=True and [DORDANOR]={0}", true);
            using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(currentConnection, trans, sql))
            {
	            if (odbcReader.HasRows)
	            {
		            while (odbcReader.Read())
		            {
			            // Only the first active site is returned; if the table holds more than
			            // one, the rest are ignored.
			            activeSiteCode = (string)odbcReader["SiteCode"];
                        break;
		            }
	            }
            }

            return activeSiteCode;
        }

        /// <summary>
        /// Gets the active IE site id.
        /// </summary>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        /// <returns>The active IE site id, or empty string if one does not exist.</returns>
        private static string GetActiveIESiteCode(OleDbTransaction trans, OleDbConnection currentConnection)
        {
            string activeSiteCode = "";
            string sql = string.Format("SELECT * FROM [Site] WHERE [Active]=True and [DORDANOR]={0}", false);
            using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(currentConnection, trans, sql))
            {
	            if (odbcReader.HasRows)
	            {
		            while (odbcReader.Read())
		            {
			            activeSiteCode = (string)odbcReader["SiteCode"];
                        break;
		            }
	            }
            }

            return activeSiteCode;
        }

        /// <summary>
        /// Updates the specified TM site to be active within the set of IE sites.
        /// </summary>
        /// <param name="currentSite">The TM site information to update.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void SetActiveIESite(TMSite currentSite, OleDbTransaction trans, OleDbConnection currentConnection)
        {
            string activeSiteCode = "";
            string updateSite = "IE-FTP";
            if (!currentSite.DORDANOR)
            {
                if (!currentSite.Active)
                {
                    // Get the active site
                    activeSiteCode = GetActiveIESiteCode(trans, currentConnection);

                    // This should not happen ... but if it does, just make the IE-FTP site as active
                    if (activeSiteCode.Length == 0)
                    {
                        string sql = string.Format("UPDATE [Site] SET [Active]=True WHERE [SiteCode]='{0}'", updateSite);
                        int rowsChanged = OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                        if (rowsChanged > 0)
                        {
                            activeSiteCode = updateSite;
                        }
                    }
                }
                else
                {
                    // This site is the new active IE site
                    activeSiteCode = currentSite.SiteCode;

                    // Clear out the IE active state
                    string sql = string.Format("UPDATE [Site] SET [Active]=False WHERE [SiteCode]<>'{0}' and [DORDANOR]=False",
                        EscapeLiteral(activeSiteCode));
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);                
                }
                
                // Make sure that all the IE mailboxes are assigned to the correct site
                if (activeSiteCode.Length > 0)
                {
                    string sql = string.Format("UPDATE [Site] INNER JOIN [Mailbox] ON [Site].[SiteCode] = [Mailbox].[SiteCode] SET [Mailbox].[SiteCode]='{0}' WHERE [Site].[DORDANOR]=False and [Mailbox].[SiteCode]<>'{1}'", EscapeLiteral(activeSiteCode), EscapeLiteral(activeSiteCode));
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);

                }
            }

        }

        /// <summary>
        /// Determines if a mailbox exists for the specified account, userid and siteCode.
        /// </summary>
        /// <param name="account">A mailbox account.</param>
        /// <param name="userID">A mailbox userid.</param>
        /// <param name="siteCode">A mailbox site code.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static bool MailboxExists(string account, string userID, string siteCode, 
            OleDbTransaction trans, OleDbConnection currentConnection)
        {
            bool retVal = false;

            string sql = string.Format("SELECT * FROM [Mailbox] WHERE [Account]='{0}' and [UserID]='{1}' and [SiteCode]='{2}'",
                                        EscapeLiteral(account), EscapeLiteral(userID), EscapeLiteral(siteCode));
            using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(currentConnection, trans, sql))
            {
	            if (odbcReader.HasRows)
	            {
		            retVal = true;
	            }
            }

            return retVal;
        }

        /// <summary>
        /// Determines if the specified mailbox must be checked for a site assignment.
        /// </summary>
        /// <param name="currentBox">The mailbox information.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void SetBoxToDefaultSite(Mailbox currentBox, OleDbTransaction trans, OleDbConnection currentConnection)
        {
            string newSiteCode = "";
            string ieSiteCode = "";
            string dordanorSiteCode = "";
            string account = currentBox.Account;
            string userID = currentBox.UserID;
            string siteCode = currentBox.SiteCode;

            string sql = "";
            dordanorSiteCode = GetActiveDORDANORSiteCode(trans, currentConnection);
            ieSiteCode = GetActiveIESiteCode(trans, currentConnection);

            // A site code with no row in Site counts as non-DORDANOR, so such a mailbox is moved to the
            // IE site.
            bool currentSiteDORDANOR = IsSiteDORDANOR(siteCode, trans, currentConnection);


            // The MELRATRO2 site id is used as a replacement if the dordanor site does not exist yet
            if (dordanorSiteCode.Length == 0)
            {
                dordanorSiteCode = "MELRATRO2";
                sql = string.Format("UPDATE [Site] SET [Active]=True WHERE [SiteCode]='{0}'", dordanorSiteCode);
                OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
            }

            // The IE-FTP site id is used as a replacement if the ie site does not exist yet
            if (ieSiteCode.Length == 0)
            {
                ieSiteCode = "IE-FTP";
                sql = string.Format("UPDATE [Site] SET [Active]=True WHERE [SiteCode]='{0}'", ieSiteCode);
                OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
            }

            // Determine the appropriate site code
            if (currentSiteDORDANOR)
            {
                newSiteCode = dordanorSiteCode;
            }
            else
            {
                newSiteCode = ieSiteCode;
            }

            // Update the site and make sure that it does not already exist under that number
            if (newSiteCode != siteCode)
            {
                // Moving a mailbox onto a site where the same account and user id already exist
                // would make a duplicate, so in that case the copy on the old site is deleted
                // instead.
                if (!MailboxExists(account, userID, newSiteCode, trans, currentConnection))
                {
                    sql = string.Format("UPDATE [Mailbox] SET [SiteCode]='{0}' WHERE [Account]='{1}' and [UserID]='{2}' and [SiteCode]='{3}'",
                                         EscapeLiteral(newSiteCode), EscapeLiteral(account), EscapeLiteral(userID), EscapeLiteral(siteCode));
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }
                else
                {
                    // Remove any mailbox that does not have a site association
                    sql = string.Format("DELETE * FROM [Mailbox] WHERE [Account]='{0}' and [UserID]='{1}' and [SiteCode]='{2}'",
                                         EscapeLiteral(account), EscapeLiteral(userID), EscapeLiteral(siteCode));
                    OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }
            }
        }

        /// <summary>
        /// Checks if the site is dordanor.
        /// </summary>
        /// <param name="siteCode">The site code to search for.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        /// <returns>True if the site is dordanor, otherwise false.</returns>
        private static bool IsSiteDORDANOR(string siteCode, OleDbTransaction trans, OleDbConnection currentConnection)
        {
            bool currentSiteDORDANOR = false;
            string sql = string.Format("SELECT * FROM [Site] WHERE [SiteCode]='{0}'", EscapeLiteral(siteCode));
            using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(currentConnection, trans, sql))
            {
                if (odbcReader.HasRows)
                {
                    // If several rows match, the last one read decides the result.
                    while (odbcReader.Read())
                    {
                        currentSiteDORDANOR = (bool)odbcReader["DORDANOR"];
                    }
                }
            }

            return currentSiteDORDANOR;
        }

        /// <summary>
        /// Detaches process references from send clases in case a process is deleted.
        /// </summary>
        /// <param name="currentProcess">The process that is being deleted.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void DetachProcessFromSendClasses(PreProcess currentProcess, OleDbTransaction trans,
            OleDbConnection currentConnection)
        {
            // The string "0" is written in place of the removed process code, and classes then
            // refer to code "0".
            string noneCode = "0";
            string processCode = currentProcess.ProcessCode;

            // Update any send class that is using this process as standard none check
            string sql = string.Format("UPDATE [SendClass] SET [ProcessCode]='{0}' WHERE [ProcessCode]='{1}'", noneCode, 
                                        EscapeLiteral(processCode));
            OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
        }

        /// <summary>
        /// Detaches process references from receive clases in case a process is deleted.
        /// </summary>
        /// <param name="currentProcess">The process that is being deleted.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void DetachProcessFromRecvClasses(PostProcess currentProcess, OleDbTransaction trans,
            OleDbConnection currentConnection)
        {
            string noneCode = "0";
            string processCode = currentProcess.ProcessCode;

            // Update any receive class that is using this process as standard none check
            string sql = string.Format("UPDATE [ReceiveClass] SET [ProcessCode]='{0}' WHERE [ProcessCode]='{1}'", noneCode, 
                                        EscapeLiteral(processCode));
            OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
        }

        /// <summary>
        /// Detaches group references from classes in case a group is deleted.
        /// </summary>
        /// <param name="currentGroup">The group that is being deleted.</param>
        /// <param name="trans">The database transaction object.</param>
        /// <param name="currentConnection">The database connection object.</param>
        private static void DetachGroupFromClasses(Group currentGroup, OleDbTransaction trans,
            OleDbConnection currentConnection)
        {
            // Both send and receive classes may refer to a group, so both tables are cleared of
            // it.
            string noneCode = "0";
            string groupCode = currentGroup.GroupCode;

            // Update any send class that is using this group as standard none check
            string sql = string.Format("UPDATE [SendClass] SET [GroupCode]='{0}' WHERE [GroupCode]='{1}'", noneCode, 
                                        EscapeLiteral(groupCode));
            OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);

            // Update any receive class that is using this group as standard none check
            sql = string.Format("UPDATE [ReceiveClass] SET [GroupCode]='{0}' WHERE [GroupCode]='{1}'", noneCode, 
                                        EscapeLiteral(groupCode));
            OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
        }

        /// <summary>
        /// Processes the add transaction for the specified lost of configurable items.
        /// </summary>
        /// <param name="recordSet">The recordset object to generates sql off of.</param>
        /// <param name="tradingPartners">The list of trading partners to be processed.</param>
        private static void ProcessTradingPartnerAddTransaction(Recordset recordSet, OrderedHashtable tradingPartners)
        {
            string comboKey = "";
            DORDANORDirectory currentDirItem = null;
            int dirItemListCount = tradingPartners.Count;
            int updatesCount = 0;
            int modifiedRecs = 0;            
            // The recordset is walked once from its current row; each row's five key columns are
            // looked up in the hash, so a partner whose key matches no row is left in the hash and
            // is inserted after the walk. Matched keys are removed from the hash, which is why
            // only unmatched partners remain for the AddNew loop below.
            while (!recordSet.EOF)
            {
                // Stops the walk early once every partner passed in has been matched, so a large
                // directory is not scanned past the last match. The count is taken before any keys
                // are removed, so removal does not shorten this target.
                if (updatesCount == dirItemListCount)
                {
                    break;
                }

                currentDirItem = GetDORDANORDirRSMatchInHash(recordSet, tradingPartners);
                if (currentDirItem != null)
                {
                    recordSet.Fields["Enabled"].Value = currentDirItem.Enabled;
                    recordSet.Fields["DotNetClient"].Value = currentDirItem.DotNetClient;
                    
                    // Get the key from the item and make the following changes
                    // 1. Remove the key from the list (do not want duplicates going into the recordset)
                    comboKey = currentDirItem.GetConfigCombinationKey();
                    // Removing the key both keeps an already existing row from being inserted
                    // again below and shrinks the hash to the set of new partners. If two rows
                    // share the same key, only the first one matched is updated.
                    tradingPartners.Remove(comboKey);
                    
                    // Keep track of how many directory entries have been updated
                    updatesCount++;
                }

                // Flush to disk after 3000 records
                modifiedRecs++;
                
                // Pending batch changes are sent every 3000 rows walked, not every 3000 rows
                // changed, so the counter rises on unmatched rows too. For example, with 7000 rows
                // walked, flushes happen at 3000 and 6000 and the final flush after the loop sends
                // the last 1000.
                if (modifiedRecs >= 3000)
                {        
                    recordSet.UpdateBatch(AffectEnum.adAffectAll);
                    modifiedRecs = 0;
                }

                // Move to next record
                recordSet.MoveNext();
            }

            // Flush to disk
            recordSet.UpdateBatch(AffectEnum.adAffectAll);
            // The counter is reset so the insert loop below starts a fresh count of 3000 rows per
            // flush.
            modifiedRecs = 0;

            // Move to last record
            if (!recordSet.EOF)
            {
                // New rows are appended after moving to the last record; when the walk ended at
                // EOF this move is skipped and AddNew appends from there.
                recordSet.MoveLast();
            }

            // Handle all additions (i.e. directories not currently created) and update the recordset to prepare
            // for batch update
            if (updatesCount != dirItemListCount)
            {
                // The order of these names must match the order of the values filled into
                // fieldValues below, index for index.
                object[] fieldNames = new object[] {"DORDANORMailboxAccount", "DORDANORMailboxUserID", 
                                                    "LocalMailboxAccount", "LocalMailboxUserID", "SiteCode",
                                                    "DotNetClient", "Enabled"};
                // One array is reused for every row; each AddNew call is passed the values filled
                // for the current partner.
                object[] fieldValues = new object[7];
                foreach (DORDANORDirectory item in tradingPartners.Values)
                {
                    fieldValues[0] = item.DirectoryAccount;
                    fieldValues[1] = item.DirectoryUserID;
                    fieldValues[2] = item.LocalMailboxAccount;
                    fieldValues[3] = item.LocalMailboxUserID;
                    // The key columns written here are the same five read by
                    // GetDORDANORDirRSMatchInHash, so a row added now is matched by a later update or
                    // delete with the same partner.
                    fieldValues[4] = item.SiteCode;
                    fieldValues[5] = item.DotNetClient;
                    fieldValues[6] = item.Enabled;
                    recordSet.AddNew(fieldNames, fieldValues);

                    // Flush to disk after 3000 records
                    modifiedRecs++;
                    if (modifiedRecs >= 3000)
                    {        
                        recordSet.UpdateBatch(AffectEnum.adAffectAll);
                        modifiedRecs = 0;
                    }                    
                }

                // Flush to disk
                recordSet.UpdateBatch(AffectEnum.adAffectAll);
            }
        }

        /// <summary>
        /// Processes the update transaction for the specified lost of configurable items.
        /// </summary>
        /// <param name="recordSet">The recordset object to generates sql off of.</param>
        /// <param name="tradingPartners">The list of trading partners to be processed.</param>
        private static void ProcessTradingPartnerUpdateTransaction(Recordset recordSet, OrderedHashtable tradingPartners)
        {
            DORDANORDirectory currentDirItem = null;
            int dirItemListCount = tradingPartners.Count;
            int updatesCount = 0;
            int modifiedRecs = 0;
            
            while (!recordSet.EOF)
            {
                // Stops once every requested partner has been found; rows are never removed from
                // the hash here, so duplicates in the table are matched again until the count is
                // reached.
                if (updatesCount == dirItemListCount)
                {
                    break;
                }

                currentDirItem = GetDORDANORDirRSMatchInHash(recordSet, tradingPartners);
                if (currentDirItem != null)
                {
                    recordSet.Fields["Enabled"].Value = currentDirItem.Enabled;                    
                    recordSet.Fields["DotNetClient"].Value = currentDirItem.DotNetClient;

                    // Keep track of how many directory entries have been updated
                    updatesCount++;
                }

                // Flush to disk after 3000 records
                modifiedRecs++;
                
                // Counts rows walked, not rows changed, so a batch is flushed every 3000 rows
                // regardless of how many were edited.
                if (modifiedRecs >= 3000)
                {        
                    recordSet.UpdateBatch(AffectEnum.adAffectAll);
                    modifiedRecs = 0;
                }

                // Move to next record
                recordSet.MoveNext();
            }

            // Flush to disk
            recordSet.UpdateBatch(AffectEnum.adAffectAll);
        }

        /// <summary>
        /// Processes the delete transaction for the specified lost of configurable items.
        /// </summary>
        /// <param name="recordSet">The recordset object to generates sql off of.</param>
        /// <param name="tradingPartners">The list of trading partners to be processed.</param>
        private static void ProcessTradingPartnerDeleteTransaction(Recordset recordSet, OrderedHashtable tradingPartners)
        {
            DORDANORDirectory currentDirItem = null;
            int dirItemListCount = tradingPartners.Count;
            int updatesCount = 0;
            int modifiedRecs = 0;
            
            while (!recordSet.EOF)
            {
                if (updatesCount == dirItemListCount)
                {
                    break;
                }

                currentDirItem = GetDORDANORDirRSMatchInHash(recordSet, tradingPartners);
                if (currentDirItem != null)
                {
                    // The row is only marked for deletion; it is removed from the table when
                    // UpdateBatch runs, and the cursor still moves to the next row afterwards.
                    recordSet.Delete(AffectEnum.adAffectCurrent);
                    
                    // Keep track of how many directory entries have been updated
                    updatesCount++;
                }

                // Flush to disk after 3000 records
                modifiedRecs++;

                // Deletions are sent in batches of 3000 walked rows, with the last partial batch
                // sent after the loop.
                if (modifiedRecs >= 3000)
                {        
                    recordSet.UpdateBatch(AffectEnum.adAffectAll);
                    modifiedRecs = 0;
                }
                
                // Move to next record
                recordSet.MoveNext();
            }

            // Flush to disk
            recordSet.UpdateBatch(AffectEnum.adAffectAll);
        }

        /// <summary>
        /// Processes the update transaction for the specified lost of configurable items.
        /// </summary>
        /// <param name="configItems">The list of configuration items to be processed.</param>
        /// <param name="connection">The database connection.</param>
        /// <param name="trans">The database transaction.</param>
        private static void ProcessUpdateTransaction(IList configItems, OleDbConnection connection, OleDbTransaction trans)
        {
            string sql = "";
            string configCommand = "";
            IEnumerator itemEnumerator = configItems.GetEnumerator();
            while (itemEnumerator.MoveNext())
            {
                IConfigurable currentItem = (IConfigurable)itemEnumerator.Current;
                configCommand = currentItem.GetSearchConfigCommand();
                using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(connection, trans, configCommand))
                {
                    // An update is applied only when the search command finds the item; items not
                    // in the table are skipped silently rather than added.
                    if (odbcReader.HasRows)
                    {
                        // The reader must be closed before another command runs on the same
                        // connection and transaction, since the connection holds only one open
                        // reader.
                        odbcReader.Close();

                        // Update the item
                        sql = currentItem.GetUpdateConfigCommand();
                        OleDbHelper.ExecuteNonQuery(connection, trans, sql);
                        // Post updates run after the item's own update so they can reset the flags
                        // on the other rows against the value just saved.
                        PerformPostUpdates(currentItem, trans, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Processes the add transaction for the specified lost of configurable items.
        /// </summary>
        /// <param name="configItems">The list of configuration items to be processed.</param>
        /// <param name="connection">The database connection.</param>
        /// <param name="trans">The database transaction.</param>
        private static void ProcessAddTransaction(IList configItems, OleDbConnection connection, OleDbTransaction trans)
        {
            string sql = "";
            string configCommand = "";
            string updateCommand = "";
            IEnumerator itemEnumerator = configItems.GetEnumerator();
            while (itemEnumerator.MoveNext())
            {
                IConfigurable currentItem = (IConfigurable)itemEnumerator.Current;
                configCommand = currentItem.GetSearchConfigCommand();
                using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(connection, trans, configCommand))
                {
                    // Add acts as an upsert: an item already present is updated instead, so adding
                    // the same item twice does not create a duplicate row.
                    if (odbcReader.HasRows)
                    {
                        odbcReader.Close();

                        // Update the item
                        updateCommand = currentItem.GetUpdateConfigCommand();
                        OleDbHelper.ExecuteNonQuery(connection, trans, updateCommand);
                    }
                    else
                    {
                        odbcReader.Close();

                        // Add the item
                        sql = currentItem.GetAddConfigCommand();
                        OleDbHelper.ExecuteNonQuery(connection, trans, sql);
                    }

                    // Perform post updates unrelated to adds or updates
                    PerformPostUpdates(currentItem, trans, connection);
                }
            }
        }

        /// <summary>
        /// Processes the delete transaction for the specified lost of configurable items.
        /// </summary>
        /// <param name="configItems">The list of configuration items to be processed.</param>
        /// <param name="connection">The database connection.</param>
        /// <param name="trans">The database transaction.</param>
        private static void ProcessDeleteTransaction(IList configItems, OleDbConnection connection, OleDbTransaction trans)
        {
            string sql = "";
            string configCommand = "";
            IEnumerator itemEnumerator = configItems.GetEnumerator();
            while (itemEnumerator.MoveNext())
            {
                IConfigurable currentItem = (IConfigurable)itemEnumerator.Current;
                configCommand = currentItem.GetSearchConfigCommand();
                using (OleDbDataReader odbcReader = OleDbHelper.ExecuteReader(connection, trans, configCommand))
                {
                    // Items not found by the search command are skipped, so deleting an item that
                    // does not exist is not an error.
                    if (odbcReader.HasRows)
                    {
                        odbcReader.Close();

                        // Perform pre deletes unrelated to adds or updates
                        PerformPreDeletes(currentItem, trans, connection);
                        
                        // Delete the item
                        sql = currentItem.GetDeleteConfigCommand();
                        OleDbHelper.ExecuteNonQuery(connection, trans, sql);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the specified agency management system active and removes all others.
        /// </summary>
        /// <param name="activeAms">The active management system.</param>
        /// <param name="currentConnection">The database connection.</param>
        /// <param name="trans">The database transaction.</param>
        private static void ProcessCleanAgencyManagementSystems(AgencyManagementSystem activeAms, 
            OleDbConnection currentConnection, OleDbTransaction trans)
        {
            if (activeAms != null)
            {
                // The company name is passed through TerminateLiteralItems rather than
                // EscapeLiteral before being placed in the quoted literal.
                string company = (activeAms != null) ? TMDatabaseHelper.TerminateLiteralItems(activeAms.Company) : "";

                // First, make the specified item active
                string sql = string.Format("UPDATE [AgencyManagementSystem] SET [Active]=True WHERE [Company]='{0}'", company);
                int rowsUpdated = OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                // Other systems are deleted only if the requested company row existed and was made
                // active, so an unknown company leaves the table unchanged.
                if (rowsUpdated > 0)
                {
                    // Set the active flag on the item
                    activeAms.Active = true;

                    // Every row except the active company is removed, leaving one agency
                    // management system.
                    sql = string.Format("DELETE FROM [AgencyManagementSystem] WHERE [Company]<>'{0}'", company);
                    rowsUpdated = OleDbHelper.ExecuteNonQuery(currentConnection, trans, sql);
                }
            }
        }

        #endregion Private Helper Methods
    }
}
