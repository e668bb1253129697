namespace Melratro.Dordanor.Tm.DORDANORFileTrans {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DORDANORFileTransferSoap", Namespace="http://ecsint.melratro.example/WebServices")]
    public class DORDANORFileTransfer : Microsoft.Web.Services2.WebServicesClientProtocol {
        
        private AgencyManagementSystem m_AgencyManagementSystem;
        
        private string m_CustomerData;
        
        private System.Threading.SendOrPostCallback DoesMailboxExistOperationCompleted;
        
        private System.Threading.SendOrPostCallback FinishSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetConfigurationItemForMailboxOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsActiveUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListInAckBoxOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListInBoxOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListPartnersOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConfirmRegistrationOperationCompleted;
        
        private System.Threading.SendOrPostCallback MarkFileAsAcknowledgedOperationCompleted;
        
        private System.Threading.SendOrPostCallback MarkFileAsReceivedOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReceiveFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback StartSessionOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        public AgencyManagementSystem AgencyManagementSystem
        {
            get {
                return this.m_AgencyManagementSystem;
            }
            set {
                this.m_AgencyManagementSystem = value;
            }
        }

        public string CustomerData
        {
            get {
                return this.m_CustomerData;
            }
            set {
                this.m_CustomerData = value;
            }
        }

        protected override System.Net.WebRequest GetWebRequest(Uri uri) {
            System.Net.WebRequest request = base.GetWebRequest(uri);
            request.Headers["ASI-MELRATRO-ClientOperatingSystem"] = System.Environment.OSVersion.VersionString;

            if (m_AgencyManagementSystem != null)
            {
                request.Headers["ASI-MELRATRO-VendorCompany"] = m_AgencyManagementSystem.Company;
                request.Headers["ASI-MELRATRO-VendorProduct"] = m_AgencyManagementSystem.Product;
                request.Headers["ASI-MELRATRO-VendorVersion"] = m_AgencyManagementSystem.Version;
            }
            if (m_CustomerData != null)
            {
                request.Headers["ASI-MELRATRO-VendorCustomerData"] = m_CustomerData;
            }
            return request;
        }

        public DORDANORFileTransfer() {
            this.Url = global::Melratro.Dordanor.Tm.Properties.Settings.Default.Melratro_Dordanor_Tm_DORDANORFileTrans1_DORDANORFileTransfer;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        new public string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        new public bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event DoesMailboxExistCompletedEventHandler DoesMailboxExistCompleted;
        
        public event FinishSessionCompletedEventHandler FinishSessionCompleted;
        
        public event GetConfigurationItemForMailboxCompletedEventHandler GetConfigurationItemForMailboxCompleted;
        
        public event IsActiveUserCompletedEventHandler IsActiveUserCompleted;
        
        public event ListInAckBoxCompletedEventHandler ListInAckBoxCompleted;
        
        public event ListInBoxCompletedEventHandler ListInBoxCompleted;
        
        public event ListPartnersCompletedEventHandler ListPartnersCompleted;
        
        public event ConfirmRegistrationCompletedEventHandler ConfirmRegistrationCompleted;
        
        public event MarkFileAsAcknowledgedCompletedEventHandler MarkFileAsAcknowledgedCompleted;
        
        public event MarkFileAsReceivedCompletedEventHandler MarkFileAsReceivedCompleted;
        
        public event ReceiveFileCompletedEventHandler ReceiveFileCompleted;
        
        public event SendFileCompletedEventHandler SendFileCompleted;
        
        public event StartSessionCompletedEventHandler StartSessionCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/DoesMailboxExist", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DoesMailboxExist(DORDANORUser user) {
            object[] results = this.Invoke("DoesMailboxExist", new object[] {
                        user});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginDoesMailboxExist(DORDANORUser user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DoesMailboxExist", new object[] {
                        user}, callback, asyncState);
        }
        
        public bool EndDoesMailboxExist(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void DoesMailboxExistAsync(DORDANORUser user) {
            this.DoesMailboxExistAsync(user, null);
        }
        
        public void DoesMailboxExistAsync(DORDANORUser user, object userState) {
            if ((this.DoesMailboxExistOperationCompleted == null)) {
                this.DoesMailboxExistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDoesMailboxExistOperationCompleted);
            }
            this.InvokeAsync("DoesMailboxExist", new object[] {
                        user}, this.DoesMailboxExistOperationCompleted, userState);
        }
        
        private void OnDoesMailboxExistOperationCompleted(object arg) {
            if ((this.DoesMailboxExistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DoesMailboxExistCompleted(this, new DoesMailboxExistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/FinishSession", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void FinishSession(DORDANORUser user) {
            this.Invoke("FinishSession", new object[] {
                        user});
        }
        
        public System.IAsyncResult BeginFinishSession(DORDANORUser user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("FinishSession", new object[] {
                        user}, callback, asyncState);
        }
        
        public void EndFinishSession(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void FinishSessionAsync(DORDANORUser user) {
            this.FinishSessionAsync(user, null);
        }
        
        public void FinishSessionAsync(DORDANORUser user, object userState) {
            if ((this.FinishSessionOperationCompleted == null)) {
                this.FinishSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFinishSessionOperationCompleted);
            }
            this.InvokeAsync("FinishSession", new object[] {
                        user}, this.FinishSessionOperationCompleted, userState);
        }
        
        private void OnFinishSessionOperationCompleted(object arg) {
            if ((this.FinishSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FinishSessionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/GetConfigurationItemForMailbox", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetConfigurationItemForMailbox(DORDANORUser user, string itemName) {
            object[] results = this.Invoke("GetConfigurationItemForMailbox", new object[] {
                        user,
                        itemName});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetConfigurationItemForMailbox(DORDANORUser user, string itemName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetConfigurationItemForMailbox", new object[] {
                        user,
                        itemName}, callback, asyncState);
        }
        
        public string EndGetConfigurationItemForMailbox(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void GetConfigurationItemForMailboxAsync(DORDANORUser user, string itemName) {
            this.GetConfigurationItemForMailboxAsync(user, itemName, null);
        }
        
        public void GetConfigurationItemForMailboxAsync(DORDANORUser user, string itemName, object userState) {
            if ((this.GetConfigurationItemForMailboxOperationCompleted == null)) {
                this.GetConfigurationItemForMailboxOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetConfigurationItemForMailboxOperationCompleted);
            }
            this.InvokeAsync("GetConfigurationItemForMailbox", new object[] {
                        user,
                        itemName}, this.GetConfigurationItemForMailboxOperationCompleted, userState);
        }
        
        private void OnGetConfigurationItemForMailboxOperationCompleted(object arg) {
            if ((this.GetConfigurationItemForMailboxCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetConfigurationItemForMailboxCompleted(this, new GetConfigurationItemForMailboxCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/IsActiveUser", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsActiveUser(DORDANORUser user) {
            object[] results = this.Invoke("IsActiveUser", new object[] {
                        user});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginIsActiveUser(DORDANORUser user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsActiveUser", new object[] {
                        user}, callback, asyncState);
        }
        
        public bool EndIsActiveUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void IsActiveUserAsync(DORDANORUser user) {
            this.IsActiveUserAsync(user, null);
        }
        
        public void IsActiveUserAsync(DORDANORUser user, object userState) {
            if ((this.IsActiveUserOperationCompleted == null)) {
                this.IsActiveUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsActiveUserOperationCompleted);
            }
            this.InvokeAsync("IsActiveUser", new object[] {
                        user}, this.IsActiveUserOperationCompleted, userState);
        }
        
        private void OnIsActiveUserOperationCompleted(object arg) {
            if ((this.IsActiveUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsActiveUserCompleted(this, new IsActiveUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/ListInAckBox", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DORDANORFile[] ListInAckBox(DORDANORUser user) {
            object[] results = this.Invoke("ListInAckBox", new object[] {
                        user});
            return ((DORDANORFile[])(results[0]));
        }
        
        public System.IAsyncResult BeginListInAckBox(DORDANORUser user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListInAckBox", new object[] {
                        user}, callback, asyncState);
        }
        
        public DORDANORFile[] EndListInAckBox(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DORDANORFile[])(results[0]));
        }
        
        public void ListInAckBoxAsync(DORDANORUser user) {
            this.ListInAckBoxAsync(user, null);
        }
        
        public void ListInAckBoxAsync(DORDANORUser user, object userState) {
            if ((this.ListInAckBoxOperationCompleted == null)) {
                this.ListInAckBoxOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListInAckBoxOperationCompleted);
            }
            this.InvokeAsync("ListInAckBox", new object[] {
                        user}, this.ListInAckBoxOperationCompleted, userState);
        }
        
        private void OnListInAckBoxOperationCompleted(object arg) {
            if ((this.ListInAckBoxCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListInAckBoxCompleted(this, new ListInAckBoxCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/ListInBox", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DORDANORFile[] ListInBox(DORDANORUser user) {
            object[] results = this.Invoke("ListInBox", new object[] {
                        user});
            return ((DORDANORFile[])(results[0]));
        }
        
        public System.IAsyncResult BeginListInBox(DORDANORUser user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListInBox", new object[] {
                        user}, callback, asyncState);
        }
        
        public DORDANORFile[] EndListInBox(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DORDANORFile[])(results[0]));
        }
        
        public void ListInBoxAsync(DORDANORUser user) {
            this.ListInBoxAsync(user, null);
        }
        
        public void ListInBoxAsync(DORDANORUser user, object userState) {
            if ((this.ListInBoxOperationCompleted == null)) {
                this.ListInBoxOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListInBoxOperationCompleted);
            }
            this.InvokeAsync("ListInBox", new object[] {
                        user}, this.ListInBoxOperationCompleted, userState);
        }
        
        private void OnListInBoxOperationCompleted(object arg) {
            if ((this.ListInBoxCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListInBoxCompleted(this, new ListInBoxCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/ListPartners", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DORDANORMailbox[] ListPartners(DORDANORUser user, ref System.DateTime updateTimestamp) {
            object[] results = this.Invoke("ListPartners", new object[] {
                        user,
                        updateTimestamp});
            updateTimestamp = ((System.DateTime)(results[1]));
            return ((DORDANORMailbox[])(results[0]));
        }
        
        public System.IAsyncResult BeginListPartners(DORDANORUser user, System.DateTime updateTimestamp, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListPartners", new object[] {
                        user,
                        updateTimestamp}, callback, asyncState);
        }
        
        public DORDANORMailbox[] EndListPartners(System.IAsyncResult asyncResult, out System.DateTime updateTimestamp) {
            object[] results = this.EndInvoke(asyncResult);
            updateTimestamp = ((System.DateTime)(results[1]));
            return ((DORDANORMailbox[])(results[0]));
        }
        
        public void ListPartnersAsync(DORDANORUser user, System.DateTime updateTimestamp) {
            this.ListPartnersAsync(user, updateTimestamp, null);
        }
        
        public void ListPartnersAsync(DORDANORUser user, System.DateTime updateTimestamp, object userState) {
            if ((this.ListPartnersOperationCompleted == null)) {
                this.ListPartnersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListPartnersOperationCompleted);
            }
            this.InvokeAsync("ListPartners", new object[] {
                        user,
                        updateTimestamp}, this.ListPartnersOperationCompleted, userState);
        }
        
        private void OnListPartnersOperationCompleted(object arg) {
            if ((this.ListPartnersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListPartnersCompleted(this, new ListPartnersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/ConfirmRegistration", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DORDANORMailbox[] ConfirmRegistration(DORDANORUser user, ref System.DateTime updateTimestamp) {
            object[] results = this.Invoke("ConfirmRegistration", new object[] {
                        user,
                        updateTimestamp});
            updateTimestamp = ((System.DateTime)(results[1]));
            return ((DORDANORMailbox[])(results[0]));
        }
        
        public System.IAsyncResult BeginConfirmRegistration(DORDANORUser user, System.DateTime updateTimestamp, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ConfirmRegistration", new object[] {
                        user,
                        updateTimestamp}, callback, asyncState);
        }
        
        public DORDANORMailbox[] EndConfirmRegistration(System.IAsyncResult asyncResult, out System.DateTime updateTimestamp) {
            object[] results = this.EndInvoke(asyncResult);
            updateTimestamp = ((System.DateTime)(results[1]));
            return ((DORDANORMailbox[])(results[0]));
        }
        
        public void ConfirmRegistrationAsync(DORDANORUser user, System.DateTime updateTimestamp) {
            this.ConfirmRegistrationAsync(user, updateTimestamp, null);
        }
        
        public void ConfirmRegistrationAsync(DORDANORUser user, System.DateTime updateTimestamp, object userState) {
            if ((this.ConfirmRegistrationOperationCompleted == null)) {
                this.ConfirmRegistrationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConfirmRegistrationOperationCompleted);
            }
            this.InvokeAsync("ConfirmRegistration", new object[] {
                        user,
                        updateTimestamp}, this.ConfirmRegistrationOperationCompleted, userState);
        }
        
        private void OnConfirmRegistrationOperationCompleted(object arg) {
            if ((this.ConfirmRegistrationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConfirmRegistrationCompleted(this, new ConfirmRegistrationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/MarkFileAsAcknowledged", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void MarkFileAsAcknowledged(DORDANORUser user, string fileID) {
            this.Invoke("MarkFileAsAcknowledged", new object[] {
                        user,
                        fileID});
        }
        
        public System.IAsyncResult BeginMarkFileAsAcknowledged(DORDANORUser user, string fileID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("MarkFileAsAcknowledged", new object[] {
                        user,
                        fileID}, callback, asyncState);
        }
        
        public void EndMarkFileAsAcknowledged(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void MarkFileAsAcknowledgedAsync(DORDANORUser user, string fileID) {
            this.MarkFileAsAcknowledgedAsync(user, fileID, null);
        }
        
        public void MarkFileAsAcknowledgedAsync(DORDANORUser user, string fileID, object userState) {
            if ((this.MarkFileAsAcknowledgedOperationCompleted == null)) {
                this.MarkFileAsAcknowledgedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMarkFileAsAcknowledgedOperationCompleted);
            }
            this.InvokeAsync("MarkFileAsAcknowledged", new object[] {
                        user,
                        fileID}, this.MarkFileAsAcknowledgedOperationCompleted, userState);
        }
        
        private void OnMarkFileAsAcknowledgedOperationCompleted(object arg) {
            if ((this.MarkFileAsAcknowledgedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MarkFileAsAcknowledgedCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/MarkFileAsReceived", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void MarkFileAsReceived(DORDANORUser user, string fileID) {
            this.Invoke("MarkFileAsReceived", new object[] {
                        user,
                        fileID});
        }
        
        public System.IAsyncResult BeginMarkFileAsReceived(DORDANORUser user, string fileID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("MarkFileAsReceived", new object[] {
                        user,
                        fileID}, callback, asyncState);
        }
        
        public void EndMarkFileAsReceived(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void MarkFileAsReceivedAsync(DORDANORUser user, string fileID) {
            this.MarkFileAsReceivedAsync(user, fileID, null);
        }
        
        public void MarkFileAsReceivedAsync(DORDANORUser user, string fileID, object userState) {
            if ((this.MarkFileAsReceivedOperationCompleted == null)) {
                this.MarkFileAsReceivedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMarkFileAsReceivedOperationCompleted);
            }
            this.InvokeAsync("MarkFileAsReceived", new object[] {
                        user,
                        fileID}, this.MarkFileAsReceivedOperationCompleted, userState);
        }
        
        private void OnMarkFileAsReceivedOperationCompleted(object arg) {
            if ((this.MarkFileAsReceivedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MarkFileAsReceivedCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/ReceiveFile", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ReceiveFile(DORDANORUser user, string fileID) {
            this.Invoke("ReceiveFile", new object[] {
                        user,
                        fileID});
        }
        
        public System.IAsyncResult BeginReceiveFile(DORDANORUser user, string fileID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReceiveFile", new object[] {
                        user,
                        fileID}, callback, asyncState);
        }
        
        public void EndReceiveFile(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void ReceiveFileAsync(DORDANORUser user, string fileID) {
            this.ReceiveFileAsync(user, fileID, null);
        }
        
        public void ReceiveFileAsync(DORDANORUser user, string fileID, object userState) {
            if ((this.ReceiveFileOperationCompleted == null)) {
                this.ReceiveFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReceiveFileOperationCompleted);
            }
            this.InvokeAsync("ReceiveFile", new object[] {
                        user,
                        fileID}, this.ReceiveFileOperationCompleted, userState);
        }
        
        private void OnReceiveFileOperationCompleted(object arg) {
            if ((this.ReceiveFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReceiveFileCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/SendFile", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendFile(DORDANORUser user, [System.Xml.Serialization.XmlElementAttribute("sendFile")] ref DORDANORFile sendFile1) {
            object[] results = this.Invoke("SendFile", new object[] {
                        user,
                        sendFile1});
            sendFile1 = ((DORDANORFile)(results[0]));
        }
        
        public System.IAsyncResult BeginSendFile(DORDANORUser user, DORDANORFile sendFile1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendFile", new object[] {
                        user,
                        sendFile1}, callback, asyncState);
        }
        
        public void EndSendFile(System.IAsyncResult asyncResult, out DORDANORFile sendFile1) {
            object[] results = this.EndInvoke(asyncResult);
            sendFile1 = ((DORDANORFile)(results[0]));
        }
        
        public void SendFileAsync(DORDANORUser user, DORDANORFile sendFile1) {
            this.SendFileAsync(user, sendFile1, null);
        }
        
        public void SendFileAsync(DORDANORUser user, DORDANORFile sendFile1, object userState) {
            if ((this.SendFileOperationCompleted == null)) {
                this.SendFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendFileOperationCompleted);
            }
            this.InvokeAsync("SendFile", new object[] {
                        user,
                        sendFile1}, this.SendFileOperationCompleted, userState);
        }
        
        private void OnSendFileOperationCompleted(object arg) {
            if ((this.SendFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendFileCompleted(this, new SendFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ecsint.melratro.example/WebServices/StartSession", RequestNamespace="http://ecsint.melratro.example/WebServices", ResponseNamespace="http://ecsint.melratro.example/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartSession(ref DORDANORUser user) {
            object[] results = this.Invoke("StartSession", new object[] {
                        user});
            user = ((DORDANORUser)(results[0]));
        }
        
        public System.IAsyncResult BeginStartSession(DORDANORUser user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StartSession", new object[] {
                        user}, callback, asyncState);
        }
        
        public void EndStartSession(System.IAsyncResult asyncResult, out DORDANORUser user) {
            object[] results = this.EndInvoke(asyncResult);
            user = ((DORDANORUser)(results[0]));
        }
        
        public void StartSessionAsync(DORDANORUser user) {
            this.StartSessionAsync(user, null);
        }
        
        public void StartSessionAsync(DORDANORUser user, object userState) {
            if ((this.StartSessionOperationCompleted == null)) {
                this.StartSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStartSessionOperationCompleted);
            }
            this.InvokeAsync("StartSession", new object[] {
                        user}, this.StartSessionOperationCompleted, userState);
        }
        
        private void OnStartSessionOperationCompleted(object arg) {
            if ((this.StartSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StartSessionCompleted(this, new StartSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
