namespace SolneTec.YukiAccounting {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AccountingSoapClient : System.ServiceModel.ClientBase<AccountingSoap>, AccountingSoap {
        
        /// <remarks/>
        public AccountingSoapClient() {
        }
        
        /// <remarks/>
        public AccountingSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public AccountingSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public AccountingSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public AccountingSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }


        public System.Xml.XmlNode GLAccountBalance(string sessionID, string administrationID, System.DateTime transactionDate) => 
                                                                                                                                this.Channel.GLAccountBalance(sessionID, administrationID, transactionDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountBalanceAsync(string sessionID, string administrationID, System.DateTime transactionDate) => 
                                                                                                                                                                               this.Channel.GLAccountBalanceAsync(sessionID, administrationID, transactionDate);

        public System.Xml.XmlNode GLAccountBalanceFiscal(string sessionID, string administrationID, System.DateTime transactionDate) => 
                                                                                                                                        this.Channel.GLAccountBalanceFiscal(sessionID, administrationID, transactionDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountBalanceFiscalAsync(string sessionID, string administrationID, System.DateTime transactionDate) => 
                                                                                                                                                                                      this.Channel.GLAccountBalanceFiscalAsync(sessionID, administrationID, transactionDate);

        public System.Xml.XmlNode GLAccountBalanceYearEnd(string sessionID, string administrationID, System.DateTime transactionDate) => 
                                                                                                                                            this.Channel.GLAccountBalanceYearEnd(sessionID, administrationID, transactionDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountBalanceYearEndAsync(string sessionID, string administrationID, System.DateTime transactionDate) => 
                                                                                                                                                                                   this.Channel.GLAccountBalanceYearEndAsync(sessionID, administrationID, transactionDate);

        public System.Xml.XmlNode GLAccountTransactions(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                     this.Channel.GLAccountTransactions(sessionID, administrationID, GLAccountCode, StartDate, EndDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountTransactionsAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                                                   this.Channel.GLAccountTransactionsAsync(sessionID, administrationID, GLAccountCode, StartDate, EndDate);

        public System.Xml.XmlNode GLAccountTransactionsAndContact(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                              this.Channel.GLAccountTransactionsAndContact(sessionID, administrationID, GLAccountCode, StartDate, EndDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountTransactionsAndContactAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                                                            this.Channel.GLAccountTransactionsAndContactAsync(sessionID, administrationID, GLAccountCode, StartDate, EndDate);

        public System.Xml.XmlNode GLAccountTransactionsFiscal(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                         this.Channel.GLAccountTransactionsFiscal(sessionID, administrationID, GLAccountCode, StartDate, EndDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountTransactionsFiscalAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                                                       this.Channel.GLAccountTransactionsFiscalAsync(sessionID, administrationID, GLAccountCode, StartDate, EndDate);

        public decimal NetRevenue(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                        this.Channel.NetRevenue(sessionID, administrationID, StartDate, EndDate);
        
        public System.Threading.Tasks.Task<decimal> NetRevenueAsync(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                                       this.Channel.NetRevenueAsync(sessionID, administrationID, StartDate, EndDate);

        public decimal NetRevenueFiscal(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                this.Channel.NetRevenueFiscal(sessionID, administrationID, StartDate, EndDate);
        
        public System.Threading.Tasks.Task<decimal> NetRevenueFiscalAsync(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate) => 
                                                                                                                                                                               this.Channel.NetRevenueFiscalAsync(sessionID, administrationID, StartDate, EndDate);

        public System.Xml.XmlNode OutstandingCreditorItems(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder) => 
                                                                                                                                                                                   this.Channel.OutstandingCreditorItems(sessionID, administrationID, includeBankTransactions, sortOrder);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingCreditorItemsAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder) => 
                                                                                                                                                                                                               this.Channel.OutstandingCreditorItemsAsync(sessionID, administrationID, includeBankTransactions, sortOrder);

        public System.Xml.XmlNode OutstandingCreditorItemsByDate(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate) => 
                                                                                                                                                                                                                     this.Channel.OutstandingCreditorItemsByDate(sessionID, administrationID, includeBankTransactions, sortOrder, startDate, endDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingCreditorItemsByDateAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate) => 
                                                                                                                                                                                                                                                  this.Channel.OutstandingCreditorItemsByDateAsync(sessionID, administrationID, includeBankTransactions, sortOrder, startDate, endDate);

        public System.Xml.XmlNode OutstandingDebtorItems(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder) => 
                                                                                                                                                                               this.Channel.OutstandingDebtorItems(sessionID, administrationID, includeBankTransactions, sortOrder);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingDebtorItemsAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder) => 
                                                                                                                                                                                                           this.Channel.OutstandingDebtorItemsAsync(sessionID, administrationID, includeBankTransactions, sortOrder);

        public System.Xml.XmlNode OutstandingDebtorItemsByDate(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate) => 
                                                                                                                                                                                                                 this.Channel.OutstandingDebtorItemsByDate(sessionID, administrationID, includeBankTransactions, sortOrder, startDate, endDate);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingDebtorItemsByDateAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate) => 
                                                                                                                                                                                                                                              this.Channel.OutstandingDebtorItemsByDateAsync(sessionID, administrationID, includeBankTransactions, sortOrder, startDate, endDate);

        public System.Xml.XmlNode CheckOutstandingItem(string sessionID, string Reference) => 
                                                                                                     this.Channel.CheckOutstandingItem(sessionID, Reference);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> CheckOutstandingItemAsync(string sessionID, string Reference) => 
                                                                                                                                           this.Channel.CheckOutstandingItemAsync(sessionID, Reference);

        public System.Xml.XmlNode CheckOutstandingItemAdmin(string sessionID, string administrationID, string Reference) => 
                                                                                                                                    this.Channel.CheckOutstandingItemAdmin(sessionID, administrationID, Reference);
        
        public System.Threading.Tasks.Task<System.Xml.XmlNode> CheckOutstandingItemAdminAsync(string sessionID, string administrationID, string Reference) => 
                                                                                                                                            this.Channel.CheckOutstandingItemAdminAsync(sessionID, administrationID, Reference);

        public string ProcessJournal(string sessionID, string administrationID, System.Xml.XmlNode xmlDoc) => 
                                                                                                                     this.Channel.ProcessJournal(sessionID, administrationID, xmlDoc);
        
        public System.Threading.Tasks.Task<string> ProcessJournalAsync(string sessionID, string administrationID, System.Xml.XmlNode xmlDoc) => 
                                                                                                                                     this.Channel.ProcessJournalAsync(sessionID, administrationID, xmlDoc);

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
