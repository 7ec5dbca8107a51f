namespace SolneTec.YukiSales {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public class SalesItem : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idField;
        
        private string descriptionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
                this.RaisePropertyChanged("description");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.theyukicompany.com/", ConfigurationName="SolneTec.YukiSales.SalesSoap")]
    public interface SalesSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/ProcessSalesInvoices", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Xml.XmlNode ProcessSalesInvoices(string sessionId, string administrationId, System.Xml.XmlNode xmlDoc);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/ProcessSalesInvoices", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<System.Xml.XmlNode> ProcessSalesInvoicesAsync(string sessionId, string administrationId, System.Xml.XmlNode xmlDoc);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SalesInvoiceSchemaPath", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        string SalesInvoiceSchemaPath();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SalesInvoiceSchemaPath", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<string> SalesInvoiceSchemaPathAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetSalesItems", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("SalesItem", IsNullable=false)]
        SalesItem[] GetSalesItems(string sessionID, string administrationID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetSalesItems", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<SalesItem[]> GetSalesItemsAsync(string sessionID, string administrationID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Authenticate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        string Authenticate(string accessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Authenticate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<string> AuthenticateAsync(string accessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateClient", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        string AuthenticateClient(string clientID, string clientSecret, string accessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateClient", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<string> AuthenticateClientAsync(string clientID, string clientSecret, string accessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateByUserName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        string AuthenticateByUserName(string userName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateByUserName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<string> AuthenticateByUserNameAsync(string userName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Domains", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Xml.XmlNode Domains(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Domains", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<System.Xml.XmlNode> DomainsAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Companies", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Xml.XmlNode Companies(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Companies", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<System.Xml.XmlNode> CompaniesAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AdministrationID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        string AdministrationID(string sessionID, string administrationName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AdministrationID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<string> AdministrationIDAsync(string sessionID, string administrationName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Administrations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Xml.XmlNode Administrations(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Administrations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<System.Xml.XmlNode> AdministrationsAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetCurrentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Xml.XmlNode GetCurrentDomain(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetCurrentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GetCurrentDomainAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetCurrentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        void SetCurrentDomain(string sessionID, string domainID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetCurrentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task SetCurrentDomainAsync(string sessionID, string domainID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Language", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        string Language(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Language", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<string> LanguageAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SupportedLanguages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Xml.XmlNode SupportedLanguages(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SupportedLanguages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task<System.Xml.XmlNode> SupportedLanguagesAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetLanguage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        void SetLanguage(string sessionID, string language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetLanguage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=false)]
        System.Threading.Tasks.Task SetLanguageAsync(string sessionID, string language);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SalesSoapClient : System.ServiceModel.ClientBase<SalesSoap>, SalesSoap {
        
        /// <remarks/>
        public SalesSoapClient() {
        }
        
        /// <remarks/>
        public SalesSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public SalesSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public SalesSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public SalesSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public System.Xml.XmlNode ProcessSalesInvoices(string sessionId, string administrationId, System.Xml.XmlNode xmlDoc) {
            return base.Channel.ProcessSalesInvoices(sessionId, administrationId, xmlDoc);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Xml.XmlNode> ProcessSalesInvoicesAsync(string sessionId, string administrationId, System.Xml.XmlNode xmlDoc) {
            return base.Channel.ProcessSalesInvoicesAsync(sessionId, administrationId, xmlDoc);
        }

        public string SalesInvoiceSchemaPath() => base.Channel.SalesInvoiceSchemaPath();

        public System.Threading.Tasks.Task<string> SalesInvoiceSchemaPathAsync() => base.Channel.SalesInvoiceSchemaPathAsync();
        
        /// <remarks/>
        public SalesItem[] GetSalesItems(string sessionID, string administrationID) {
            return base.Channel.GetSalesItems(sessionID, administrationID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<SalesItem[]> GetSalesItemsAsync(string sessionID, string administrationID) {
            return base.Channel.GetSalesItemsAsync(sessionID, administrationID);
        }

        public string Authenticate(string accessKey) => base.Channel.Authenticate(accessKey);

        public System.Threading.Tasks.Task<string> AuthenticateAsync(string accessKey) => base.Channel.AuthenticateAsync(accessKey);

        public string AuthenticateClient(string clientID, string clientSecret, string accessKey) => base.Channel.AuthenticateClient(clientID, clientSecret, accessKey);

        public System.Threading.Tasks.Task<string> AuthenticateClientAsync(string clientID, string clientSecret, string accessKey) => base.Channel.AuthenticateClientAsync(clientID, clientSecret, accessKey);

        public string AuthenticateByUserName(string userName, string password) => base.Channel.AuthenticateByUserName(userName, password);

        public System.Threading.Tasks.Task<string> AuthenticateByUserNameAsync(string userName, string password) => base.Channel.AuthenticateByUserNameAsync(userName, password);
        
        /// <remarks/>
        public System.Xml.XmlNode Domains(string sessionID) {
            return base.Channel.Domains(sessionID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Xml.XmlNode> DomainsAsync(string sessionID) {
            return base.Channel.DomainsAsync(sessionID);
        }
        
        /// <remarks/>
        public System.Xml.XmlNode Companies(string sessionID) {
            return base.Channel.Companies(sessionID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Xml.XmlNode> CompaniesAsync(string sessionID) {
            return base.Channel.CompaniesAsync(sessionID);
        }

        public string AdministrationID(string sessionID, string administrationName) => base.Channel.AdministrationID(sessionID, administrationName);

        public System.Threading.Tasks.Task<string> AdministrationIDAsync(string sessionID, string administrationName) => base.Channel.AdministrationIDAsync(sessionID, administrationName);
        
        /// <remarks/>
        public System.Xml.XmlNode Administrations(string sessionID) {
            return base.Channel.Administrations(sessionID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Xml.XmlNode> AdministrationsAsync(string sessionID) {
            return base.Channel.AdministrationsAsync(sessionID);
        }
        
        /// <remarks/>
        public System.Xml.XmlNode GetCurrentDomain(string sessionID) {
            return base.Channel.GetCurrentDomain(sessionID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GetCurrentDomainAsync(string sessionID) {
            return base.Channel.GetCurrentDomainAsync(sessionID);
        }
        
        /// <remarks/>
        public void SetCurrentDomain(string sessionID, string domainID) {
            base.Channel.SetCurrentDomain(sessionID, domainID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task SetCurrentDomainAsync(string sessionID, string domainID) {
            return base.Channel.SetCurrentDomainAsync(sessionID, domainID);
        }

        public string Language(string sessionID) => base.Channel.Language(sessionID);

        public System.Threading.Tasks.Task<string> LanguageAsync(string sessionID) => base.Channel.LanguageAsync(sessionID);
        
        /// <remarks/>
        public System.Xml.XmlNode SupportedLanguages(string sessionID) {
            return base.Channel.SupportedLanguages(sessionID);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Xml.XmlNode> SupportedLanguagesAsync(string sessionID) {
            return base.Channel.SupportedLanguagesAsync(sessionID);
        }
        
        /// <remarks/>
        public void SetLanguage(string sessionID, string language) {
            base.Channel.SetLanguage(sessionID, language);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task SetLanguageAsync(string sessionID, string language) {
            return base.Channel.SetLanguageAsync(sessionID, language);
        }
    }
}
