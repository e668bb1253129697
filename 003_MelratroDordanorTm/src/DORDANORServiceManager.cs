/*
 * Registers a mailbox and keeps its locally stored trading-partner directories in step with the
 * server's routes list. The registration path and the update path both run the same sequence. Each
 * checks the mailbox, prepares a user with PrepareForFileTransfer, and fetches routes over HTTPS
 * with a bearer token in ListPartners. Each then reconciles the stored DORDANORDirectory entries
 * in UpdateLocalPartnerConfiguration and stamps the mailbox's last-update time. The Begin/End
 * pairs run the synchronous methods through async delegates, and every request shares one
 * CancellationTokenSource that AbortTransfer cancels and the next Begin call replaces. Reading the
 * current partners goes only to local configuration and never contacts the server.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Auth;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
    /// <summary>
    /// Contains methods used for communication between the TM.NET client API and WIse.
    /// </summary>
    /// <remarks>
    /// Makes use of the Microsoft WSE2.
    /// </remarks>
    public class DORDANORServiceManager
    {
        #region Fields
        /// <summary>
        /// Timeout in milliseconds (120000 ms, two minutes) handed to AuthService when an expiring
        /// token has to be refreshed before the routes request.
        /// </summary>
        private const int DORDANOR_GENERAL_TIMEOUT = 120000;

        // Async delegates.
        private delegate void ConfirmDORDANORRegistrationDelegate(Mailbox dordanorMailbox);
        private delegate void UpdateDORDANORTradingPartnersDelegate(Mailbox dordanorMailbox);
        /// <summary>
        /// Delegate instances are created lazily by the matching Begin method and then reused, so
        /// an End call must follow a Begin call on the same instance and receive the IAsyncResult
        /// that Begin returned.
        /// </summary>
        private ConfirmDORDANORRegistrationDelegate m_ConfirmRegistrationDel;
        private UpdateDORDANORTradingPartnersDelegate m_UpdateTradingPartnerDel;

        /// <summary>
        /// Shared by every request on this instance; ListPartners reads its token when the request
        /// starts, so AbortTransfer cancels whichever call is running, and a cancelled source stays
        /// cancelled until a Begin method swaps in a new one.
        /// </summary>
        private CancellationTokenSource m_CancelTokenSource;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public DORDANORServiceManager()
        {
            m_CancelTokenSource = new CancellationTokenSource();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Confirms a mailbox/WiseUser registration in DORDANOR and retrieves and saves off the
        /// list of trading partners.
        /// </summary>
        /// <param name="dordanorMailbox">The dordanorMailbox to register.</param>
        public void ConfirmDORDANORRegistration(Mailbox dordanorMailbox)
        {
            // Validation runs first so a bad mailbox raises an argument exception before any
            // server call or configuration change.
            CheckMailboxParameters(dordanorMailbox);

            // Confirming registration both adds the mailbox to configuration and replaces its
            // stored partner list with the server's.
            RegisterDORDANORMailbox(dordanorMailbox);
        }

        /// <summary>
        /// Begins an asynchronous method call to confirm a mailbox/WiseUser registration in DORDANOR.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to register.</param>
        /// <param name="callback">The AsyncCallback delegate.</param>
        /// <param name="State">An object containing state informaton for this asychronous call.</param>
        /// <returns>An IAsyncResult that references the asynchronous call.</returns>
        public IAsyncResult BeginConfirmDORDANORRegistration(Mailbox dordanorMailbox, AsyncCallback callback, Object State)
        {
            if (m_ConfirmRegistrationDel == null)
            {
                // Binding to the public synchronous method means the asynchronous path runs the
                // same parameter checks on the worker thread, where failures surface from
                // EndConfirmDORDANORRegistration.
                m_ConfirmRegistrationDel = new ConfirmDORDANORRegistrationDelegate(this.ConfirmDORDANORRegistration);
            }
            // A call after an abort gets a fresh cancellation source.
            if (m_CancelTokenSource.IsCancellationRequested)
            {
                m_CancelTokenSource = new CancellationTokenSource();
            }

            // BeginInvoke on a delegate is the .NET Framework asynchronous programming model; any
            // exception thrown by the worker is held and rethrown by EndInvoke.
            return m_ConfirmRegistrationDel.BeginInvoke(dordanorMailbox, callback, State);
        }

        /// <summary>
        /// Ends an asynchronous method call to confirm a mailbox/WiseUser registration in DORDANOR.
        /// </summary>
        /// <param name="aSynchResult">The IAsyncResult that references the asynchronous call.</param>
        public void EndConfirmDORDANORRegistration(IAsyncResult aSynchResult)
        {
            // Blocks until the call finishes and rethrows its exception, such as a failed HTTP
            // status, a missing active site or a cancelled request.
            m_ConfirmRegistrationDel.EndInvoke(aSynchResult);
        }

        /// <summary>
        /// Retrieves the current list of DORDANOR trading partners from the local config data.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to use to retrieve the list of trading partners.</param>
        /// <returns>An OrderedHashTable containing the DORDANOR trading partners.</returns>
        public OrderedHashtable GetCurrentDORDANORTradingPartners(Mailbox dordanorMailbox)
        {
            CheckMailboxParameters(dordanorMailbox);

            // Reads only local configuration; the returned table is keyed by each directory's
            // configuration combination key.
            return GetDORDANORTradingPartners(dordanorMailbox);
        }

        /// <summary>
        /// Retrieves and updates the local DORDANOR trading partners.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to use to connect to DORDANOR.</param>
        public void UpdateDORDANORTradingPartners(Mailbox dordanorMailbox)
        {
            CheckMailboxParameters(dordanorMailbox);

            // Contacts the server and rewrites the stored partner list, unlike
            // GetCurrentDORDANORTradingPartners, which only reads it.
            UpdateTradingPartners(dordanorMailbox);
        }

        /// <summary>
        /// Begins an asynchronous method call to retrieve and update the local trading partners.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to use to register with DORDANOR.</param>
        /// <param name="callback">The AsyncCallback delegate.</param>
        /// <param name="State">An object containing state informaton for this asychronous call.</param>
        /// <returns>An IAsyncResult that references the asynchronous call.</returns>
        public IAsyncResult BeginUpdateDORDANORTradingPartners(Mailbox dordanorMailbox, AsyncCallback callback, Object State)
        {
            if (m_UpdateTradingPartnerDel == null)
            {
                m_UpdateTradingPartnerDel = new UpdateDORDANORTradingPartnersDelegate(this.UpdateDORDANORTradingPartners);
            }
            // A call after an abort gets a fresh cancellation source.
            if (m_CancelTokenSource.IsCancellationRequested)
            {
                m_CancelTokenSource = new CancellationTokenSource();
            }

            return m_UpdateTradingPartnerDel.BeginInvoke(dordanorMailbox, callback, State);
        }

        /// <summary>
        /// Ends an asynchronous method call to retrieve and update the local trading partners.
        /// </summary>
        /// <param name="aSynchResult">The IAsyncResult that references the asynchronous call.</param>
        public void EndUpdateDORDANORTradingPartners(IAsyncResult aSynchResult)
        {
            m_UpdateTradingPartnerDel.EndInvoke(aSynchResult);
        }

        /// <summary>
        /// Aborts the current async update trading partners operation
        /// </summary>
        public void AbortTransfer()
        {
            if (m_CancelTokenSource != null)
            {
                // The synchronous methods never replace a cancelled source, so after an abort they
                // keep failing until a Begin method runs and creates a new one.
                m_CancelTokenSource.Cancel();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Retrieves and updates the local DORDANOR trading partners.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to use to connect to DORDANOR.</param>
        private void UpdateTradingPartners(Mailbox dordanorMailbox)
        {
            DORDANORUser user = new DORDANORUser();
            // The user passed here is the one whose Token ListPartners puts into the bearer
            // header, so this call must come before ListPartners.
            TMFileTransferWSEHelper.PrepareForFileTransfer(dordanorMailbox, user);

            // Get a set "now" time to store as the last trading partners update time for the dordanorMailbox.
            DateTime LastTPUpdate = dordanorMailbox.LastTradingPartnerUpdate;

            // Retrieve the trading partners.
            DORDANORMailbox[] sites = null;

            // Now retrieve updated trading partner list.
            sites = this.ListPartners(dordanorMailbox, user);

            // Store a set "now" time to use for updating the last trading partners update for the dordanorMailbox.
            LastTPUpdate = DateTime.Now;

            // The timestamp is taken after ListPartners returns, so a failed or cancelled fetch
            // throws before anything is saved and the mailbox keeps its previous update time.
            UpdateLocalPartnerConfiguration(sites, dordanorMailbox, LastTPUpdate);
        }

        //Retrieves all partners associated with the logged in mailbox account and userid.
        //Updated to match the logic in the C++ version of TransferManager.
        private DORDANORMailbox[] ListPartners(Mailbox dordanorMailbox, DORDANORUser user)
        {
            // The client is disposed in the finally block on every exit, including exceptions
            // thrown while building or sending the request.
            HttpClient client = TMFileTransferHelper.GetHttpClient();

            try
            {
                string json = string.Empty;
                System.Collections.Generic.IList<System.Collections.Generic.Dictionary<string, string>> routesList = null;
                string dordanorUrl = string.Empty;

                // The server address comes from the active site in configuration; with no active
                // site the call fails before any request is made.
                TMSite activeDordanor = TMConfigSearcher.FindActiveDORDANORSite();
                if (activeDordanor != null)
                {
                    dordanorUrl = activeDordanor.ServerAddress;
                }
                else
                {
                    throw new TransferManagerException("Failure initializing the File Transfer service.  Could not find the active DORDANOR site.");
                }
                var apiUrl = string.Format("{0}{1}/api/mailboxes/{2}.{3}/routes", "https://", dordanorUrl, dordanorMailbox.Account, dordanorMailbox.UserID);
                var apiUri = new Uri(apiUrl);
                // An expiring token is replaced through AuthService using its refresh token before
                // it is used; a null token skips this refresh.
                if (user.Token != null && user.Token.IsExpiring())
                {
                    var authService = new AuthService(DORDANOR_GENERAL_TIMEOUT, dordanorUrl);
                    user.Token = authService.RefreshAccessToken(user.Token.refresh_token);
                }
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", user.Token.access_token);
                var cancelToken = m_CancelTokenSource.Token;
                // Result blocks this thread until the whole body has been read; a cancelled or
                // failed request surfaces as an AggregateException from Result.
                HttpResponseMessage response = client.GetAsync(apiUri, HttpCompletionOption.ResponseContentRead, cancelToken).Result;
                if (response.IsSuccessStatusCode)
                {
                    json = response.Content.ReadAsStringAsync().Result;
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    routesList = serializer.Deserialize<System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>>(json);
                }
                else
                {
                    // Any non-success status stops the update with the reason phrase as the
                    // message, so local configuration is left unchanged.
                    throw new Exception(response.ReasonPhrase);
                }

                // The body is a JSON array of string-to-string objects, and each element becomes
                // one partner in the same order.
                DORDANORMailbox[] partners = new DORDANORMailbox[routesList.Count];
                int i = 0;
                foreach (System.Collections.Generic.Dictionary<string, string> routeDictionary in routesList)
                {
                    string routeName = "";
                    routeDictionary.TryGetValue("fileRoute", out routeName);
                    DORDANORMailbox mailbox = new DORDANORMailbox();
                    // The fileRoute value is split on '.', giving the first part to Account and
                    // the second to UserId; "AC2.U7" gives Account AC2 and UserId U7, and any
                    // further parts are ignored.
                    var accountAndMailbox = routeName.Split('.');
                    mailbox.Account = accountAndMailbox[0];
                    mailbox.UserId = accountAndMailbox[1];
                    mailbox.DotNetClient = true;
                    partners[i++] = mailbox;
                }
                return partners;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }

        }

        /// <summary>
        /// Retrieves a list of the current trading partners for a given mailbox.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to use to locate the trading partners.</param>
        /// <returns>An OrderedHashtable of the DORDANOR trading partners for the given mailbox.</returns>
        private OrderedHashtable GetDORDANORTradingPartners(Mailbox dordanorMailbox)
        {
            OrderedHashtable dordanorTradingPartners = new OrderedHashtable();
            // The foreach below casts every value of this table to DORDANORDirectory.
            OrderedHashtable activeSites = TMConfigManager.GetFullConfigList(new DORDANORDirectory());
            string compoundKey = "";

            //after retrieving the list of all trading partners, only concentrate on the DORDANOR type trading partners.
            //For each one found that matches on this mailbox.account and mailbox.userid and the site code of the mailbox,
            //we add it to the list.
            foreach (DORDANORDirectory dir in activeSites.Values)
            {
                // Account, user ID and site code are compared after ToUpper, so a mailbox with
                // account "ac1" matches directories stored for "AC1".
                if (dir.LocalMailboxAccount.ToUpper() == dordanorMailbox.Account.ToUpper() && 
					dir.LocalMailboxUserID.ToUpper() == dordanorMailbox.UserID.ToUpper() && 
					dir.SiteCode.ToUpper() == dordanorMailbox.SiteCode.ToUpper())
                {  
                    compoundKey = dir.GetConfigCombinationKey();
                    dordanorTradingPartners.Add(compoundKey, dir);
                }
            }
            
            return dordanorTradingPartners;
        }

        /// <summary>
        /// Registers the given mailbox with DORDANOR and retrieves and records the mailbox's trading partners.
        /// </summary>
        /// <param name="dordanorMailbox">The mailbox to use to register with DORDANOR.</param>
        private void RegisterDORDANORMailbox(Mailbox dordanorMailbox)
        {

            // Get a set "now" time to store as the last trading partners update time for the dordanorMailbox.
            DateTime LastTPUpdate = dordanorMailbox.LastTradingPartnerUpdate;

            // Retrieve the trading partners.
            DORDANORMailbox[] sites = null;

            DORDANORUser user = new DORDANORUser();
            TMFileTransferWSEHelper.PrepareForFileTransfer(dordanorMailbox, user);

            // Create the trading partner communication info.
            // and retrieves the trading partners.
            sites = this.ListPartners(dordanorMailbox, user);

            // Store a set "now" time to use for updating the last trading partners update for the dordanorMailbox.
            LastTPUpdate = DateTime.Now;

            // The mailbox is added to configuration only after the partner list has been fetched,
            // so a failed fetch registers nothing; UpdateLocalPartnerConfiguration then updates
            // this same mailbox with the new timestamp.
            TMConfigManager.AddItem(dordanorMailbox);

            UpdateLocalPartnerConfiguration(sites, dordanorMailbox, LastTPUpdate);
        }

        /// <summary>
        /// Updates the local trading partner configuration based on the list of passed DORDANOR trading partners(1st param).
        /// </summary>
        /// <param name="updatedPartners">An DORDANORTradingPartner array of trading partners.</param>
        /// <param name="dordanorMailbox">The mailbox to use for saving the updated list of trading partners.</param>
        /// <param name="lastUpdate">The time of the last update.</param>
        private void UpdateLocalPartnerConfiguration(DORDANORMailbox[] updatedPartners, Mailbox dordanorMailbox, DateTime lastUpdate)
        {
            string compoundKey = "";
            DORDANORDirectory dordanorTradingPartner = null;
            OrderedHashtable addTradingPartners = new OrderedHashtable();
            OrderedHashtable deleteTradingPartners = new OrderedHashtable();
            // Current entries are read once before any change, so the add list and the delete list
            // are both computed against the same snapshot.
            OrderedHashtable currentTradingPartners = GetDORDANORTradingPartners(dordanorMailbox);

            //if there are some partners, indicate that we got a successful retrieval 
            //and we want to update any configuration changes.            
            if (updatedPartners.Length > 0)
            {
                foreach (DORDANORMailbox mailbox in updatedPartners)
                {
                	//We do not need to prepend "[dordaNorIt]" to the mailbox.account and mailbox.userid portion of the compoundKey
                	//because that is prepended inside the GetConfigCombinationKey() method . 
                    compoundKey = mailbox.Account + "." + mailbox.UserId + "." + dordanorMailbox.Account + "." + dordanorMailbox.UserID + "." + dordanorMailbox.SiteCode; 
                    // The key is the partner's account and user followed by the local account,
                    // user and site code, for example "P1.PU.AC1.U1.S1"; an entry found under it
                    // is kept and refreshed, otherwise a new enabled directory is built.
                    dordanorTradingPartner = (DORDANORDirectory)currentTradingPartners[compoundKey];

                    if (dordanorTradingPartner != null)
                    {
                        // Duplicate routes in the server list are added once, and the first
                        // occurrence wins.
                        if (!addTradingPartners.ContainsKey(compoundKey))
                        {
                            //directory exists, update the client type for the directory
                            //as the client type may have changed.
                            dordanorTradingPartner.DotNetClient = mailbox.DotNetClient;
                            addTradingPartners.Add(compoundKey, dordanorTradingPartner);
                        }
                    }
                    else
                    {
                        //directory does not exist, add the trading partner to the trading partner
                        //collection
                        dordanorTradingPartner = new DORDANORDirectory();

                        dordanorTradingPartner.DirectoryAccount = mailbox.Account;
                        dordanorTradingPartner.DirectoryUserID = mailbox.UserId;
                        dordanorTradingPartner.LocalMailboxAccount = dordanorMailbox.Account;
                        dordanorTradingPartner.LocalMailboxUserID = dordanorMailbox.UserID;
                        dordanorTradingPartner.SiteCode = dordanorMailbox.SiteCode;
                        dordanorTradingPartner.DotNetClient = mailbox.DotNetClient;
                        dordanorTradingPartner.Enabled = true;

                        // The new entry is stored under the key GetConfigCombinationKey gives,
                        // which is the same key the delete pass below looks up.
                        compoundKey = dordanorTradingPartner.GetConfigCombinationKey();
                        
                        //We add the new directory to the Trading partner list only if it has not already been added.
                        //Otherwise, an "Index out of range exception" would occur if the new DORDANOR partner added was defined as
                        //both an DORDANOR trading partner and an Mailbox on Demand backup.
                        if (!addTradingPartners.ContainsKey(compoundKey))
                        {
                            addTradingPartners.Add(compoundKey, dordanorTradingPartner);
                        }
                    }
                }

                //after going through the list of new trading partners, go through the
                //list of existing partners and determine if a current partner is not
                //in the list of new partners.  If the current partner is not in
                //this list, then we need to either delete or change the status of
                //the partner.
                foreach (DORDANORDirectory currentTradingPartner in currentTradingPartners.Values)
                {
                    // Worked example: current partners A and B, server returns B and C; B is
                    // refreshed and C created in the add list, and A lands in the delete list
                    // because its key is absent from the add list.
                    compoundKey = currentTradingPartner.GetConfigCombinationKey();
                    if (!addTradingPartners.ContainsKey(compoundKey))
                    {
                        deleteTradingPartners.Add(compoundKey, currentTradingPartner);
                    }
                }

                //call the manager to add or delete the directory, whatever is
                //applicable.
                TMConfigManager.AddUpdateDeleteTradingPartnerLists(addTradingPartners, null, deleteTradingPartners);
            }
            else //else no partners, the call to dordanor wise returned no partners, lets delete the entire list of current partners
            {
                // An empty server list removes every stored partner for this mailbox.
                TMConfigManager.DeleteTradingPartnerList(currentTradingPartners);
            }

            // Both branches end by stamping the update time on the mailbox and saving it.
            dordanorMailbox.LastTradingPartnerUpdate = lastUpdate;
            TMConfigManager.UpdateItem(dordanorMailbox);
        }

        /// <summary>
        /// Performs simple checks on the passed Mailbox parameter to be sure the parameter
        /// is valid for the DORDANOR confirm registration and fetch trading partners functions.
        /// </summary>
        /// <param name="dordanorMailbox">The dordanorMailbox to be checked.</param>
        private void CheckMailboxParameters(Mailbox dordanorMailbox)
        {
            // Checks run in order and stop at the first failure, so a mailbox missing both Account
            // and UserID reports only Account; an empty string counts as missing, but a string of
            // spaces does not.
            if (dordanorMailbox == null)
            {
                throw new ArgumentNullException("dordanorMailbox", "The parameter cannot be null.");
            }

            if (dordanorMailbox.Account == null || dordanorMailbox.Account.Length == 0)
            {
                throw new ArgumentException("Account cannot be null or blank.", "Account");
            }

            if (dordanorMailbox.UserID == null || dordanorMailbox.UserID.Length == 0)
            {
                throw new ArgumentException("UserID cannot be null or blank.", "UserID");
            }

            if (dordanorMailbox.Password == null || dordanorMailbox.Password.Length == 0)
            {
                throw new ArgumentException("Password cannot be null or blank.", "Password");
            }

            if (dordanorMailbox.SiteCode == null || dordanorMailbox.SiteCode.Length == 0)
            {
                throw new ArgumentException("SiteCode cannot be null or blank.", "SiteCode");
            }
        }
        #endregion
    }
}
