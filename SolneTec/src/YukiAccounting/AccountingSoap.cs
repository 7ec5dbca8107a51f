// The service contract of Yuki's Accounting SOAP service (namespace http://www.theyukicompany.com/) that
// AccountingSoapClient forwards to; written for this project from that client's calls.
namespace SolneTec.YukiAccounting {

    /// <summary>
    /// Every operation has a synchronous form and a Task form with the same Action. Parameter names
    /// become the element names inside the request wrapper, so renaming a parameter, or changing
    /// its case, changes what Yuki receives. Most operations take a sessionID first. The
    /// Authenticate operations take none and return a string.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.theyukicompany.com/", ConfigurationName="YukiAccounting.AccountingSoap")]
    public interface AccountingSoap {

        /// <summary>
        /// XmlSerializerFormat serializes the parameters with XmlSerializer. It writes a DateTime
        /// as xs:dateTime following its Kind: Utc gets a Z, Local gets the machine's offset,
        /// Unspecified gets neither. The XmlNode result is the reply's XML, left for the caller to
        /// read.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountBalance", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GLAccountBalance(string sessionID, string administrationID, System.DateTime transactionDate);

        /// <summary>
        /// The awaitable form of GLAccountBalance, with the same Action and parameters. Its task
        /// completes when the reply has been read.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountBalance", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountBalanceAsync(string sessionID, string administrationID, System.DateTime transactionDate);

        /// <summary>
        /// Same parameters and result type as GLAccountBalance. Only the Action tells the service
        /// which of the two to run.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountBalanceFiscal", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GLAccountBalanceFiscal(string sessionID, string administrationID, System.DateTime transactionDate);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountBalanceFiscal", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountBalanceFiscalAsync(string sessionID, string administrationID, System.DateTime transactionDate);

        /// <summary>
        /// A third balance operation with the same signature, told apart by its Action alone.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountBalanceYearEnd", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GLAccountBalanceYearEnd(string sessionID, string administrationID, System.DateTime transactionDate);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountBalanceYearEnd", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountBalanceYearEndAsync(string sessionID, string administrationID, System.DateTime transactionDate);

        /// <summary>
        /// GLAccountCode, StartDate and EndDate keep their capitals because they are sent as
        /// element names exactly as written.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountTransactions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GLAccountTransactions(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The Task form of GLAccountTransactions, sent with the same Action.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountTransactions", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountTransactionsAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The same parameters as GLAccountTransactions. The result is again raw XML, so any extra
        /// contact data has to be read from the node by the caller.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountTransactionsAndContact", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GLAccountTransactionsAndContact(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The Task form of GLAccountTransactionsAndContact.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountTransactionsAndContact", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountTransactionsAndContactAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// Differs from GLAccountTransactions only in its Action.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountTransactionsFiscal", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GLAccountTransactionsFiscal(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The Task form of GLAccountTransactionsFiscal.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GLAccountTransactionsFiscal", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GLAccountTransactionsFiscalAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The result is read as xs:decimal. A reply element that is not a number makes the call
        /// throw instead of returning.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/NetRevenue", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        decimal NetRevenue(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The Task form of NetRevenue. A bad number faults the task instead of throwing at the
        /// call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/NetRevenue", ReplyAction="*")]
        System.Threading.Tasks.Task<decimal> NetRevenueAsync(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// Same signature as NetRevenue, chosen by its Action.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/NetRevenueFiscal", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        decimal NetRevenueFiscal(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// The Task form of NetRevenueFiscal.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/NetRevenueFiscal", ReplyAction="*")]
        System.Threading.Tasks.Task<decimal> NetRevenueFiscalAsync(string sessionID, string administrationID, System.DateTime StartDate, System.DateTime EndDate);

        /// <summary>
        /// includeBankTransactions is written as xs:boolean, "true" or "false". sortOrder is
        /// written as the enum member's name, so DateAsc is the only value there is to send.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingCreditorItems", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode OutstandingCreditorItems(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder);

        /// <summary>
        /// The Task form of OutstandingCreditorItems.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingCreditorItems", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingCreditorItemsAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder);

        /// <summary>
        /// The date parameters here are lower-case startDate and endDate, unlike StartDate in the
        /// GL operations, and are sent under those names.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingCreditorItemsByDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode OutstandingCreditorItemsByDate(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate);

        /// <summary>
        /// The Task form of OutstandingCreditorItemsByDate.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingCreditorItemsByDate", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingCreditorItemsByDateAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate);

        /// <summary>
        /// The debtor counterpart of OutstandingCreditorItems, with the same parameters.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingDebtorItems", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode OutstandingDebtorItems(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder);

        /// <summary>
        /// The Task form of OutstandingDebtorItems.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingDebtorItems", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingDebtorItemsAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder);

        /// <summary>
        /// The debtor counterpart of OutstandingCreditorItemsByDate, with the same lower-case date
        /// parameters.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingDebtorItemsByDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode OutstandingDebtorItemsByDate(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate);

        /// <summary>
        /// The Task form of OutstandingDebtorItemsByDate.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/OutstandingDebtorItemsByDate", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> OutstandingDebtorItemsByDateAsync(string sessionID, string administrationID, bool includeBankTransactions, OutstandingItemsSortOrder sortOrder, System.DateTime startDate, System.DateTime endDate);

        /// <summary>
        /// Takes only the session and a Reference, with no administrationID. The Admin form below
        /// adds one.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/CheckOutstandingItem", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode CheckOutstandingItem(string sessionID, string Reference);

        /// <summary>
        /// The Task form of CheckOutstandingItem.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/CheckOutstandingItem", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> CheckOutstandingItemAsync(string sessionID, string Reference);

        /// <summary>
        /// Like CheckOutstandingItem, with the administration passed between session and Reference.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/CheckOutstandingItemAdmin", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode CheckOutstandingItemAdmin(string sessionID, string administrationID, string Reference);

        /// <summary>
        /// The Task form of CheckOutstandingItemAdmin.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/CheckOutstandingItemAdmin", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> CheckOutstandingItemAdminAsync(string sessionID, string administrationID, string Reference);

        /// <summary>
        /// xmlDoc is written into the request as XML, not as escaped text. The reply is a plain
        /// string, not a node.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/ProcessJournal", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string ProcessJournal(string sessionID, string administrationID, System.Xml.XmlNode xmlDoc);

        /// <summary>
        /// The Task form of ProcessJournal.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/ProcessJournal", ReplyAction="*")]
        System.Threading.Tasks.Task<string> ProcessJournalAsync(string sessionID, string administrationID, System.Xml.XmlNode xmlDoc);

        /// <summary>
        /// Takes only an access key and needs no session. The returned string is what the caller
        /// keeps.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Authenticate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string Authenticate(string accessKey);

        /// <summary>
        /// The Task form of Authenticate.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Authenticate", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AuthenticateAsync(string accessKey);

        /// <summary>
        /// Sends clientID, clientSecret and accessKey as elements of the request body. Any
        /// protection of them comes from the binding's transport.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateClient", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string AuthenticateClient(string clientID, string clientSecret, string accessKey);

        /// <summary>
        /// The Task form of AuthenticateClient.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateClient", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AuthenticateClientAsync(string clientID, string clientSecret, string accessKey);

        /// <summary>
        /// The password goes as plain element text in the body, so only the transport protects it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateByUserName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string AuthenticateByUserName(string userName, string password);

        /// <summary>
        /// The Task form of AuthenticateByUserName.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateByUserName", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AuthenticateByUserNameAsync(string userName, string password);

        /// <summary>
        /// Needs only the session and returns the list as raw XML.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Domains", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode Domains(string sessionID);

        /// <summary>
        /// The Task form of Domains.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Domains", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> DomainsAsync(string sessionID);

        /// <summary>
        /// Like Domains, a session-only call returning XML.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Companies", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode Companies(string sessionID);

        /// <summary>
        /// The Task form of Companies.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Companies", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> CompaniesAsync(string sessionID);

        /// <summary>
        /// Takes an administration name and returns a single string. Administrations, below,
        /// returns the whole list as XML instead.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AdministrationID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string AdministrationID(string sessionID, string administrationName);

        /// <summary>
        /// The Task form of AdministrationID.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AdministrationID", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AdministrationIDAsync(string sessionID, string administrationName);

        /// <summary>
        /// Session-only, returning XML.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Administrations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode Administrations(string sessionID);

        /// <summary>
        /// The Task form of Administrations.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Administrations", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> AdministrationsAsync(string sessionID);

        /// <summary>
        /// Returns the domain as XML. SetCurrentDomain below takes a domainID.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetCurrentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode GetCurrentDomain(string sessionID);

        /// <summary>
        /// The Task form of GetCurrentDomain.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetCurrentDomain", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GetCurrentDomainAsync(string sessionID);

        /// <summary>
        /// Returns void but is not one-way, so the call still waits for the reply and a fault is
        /// thrown.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetCurrentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetCurrentDomain(string sessionID, string domainID);

        /// <summary>
        /// A Task with no result. It completes, or faults, when the reply arrives.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetCurrentDomain", ReplyAction="*")]
        System.Threading.Tasks.Task SetCurrentDomainAsync(string sessionID, string domainID);

        /// <summary>
        /// Returns the language as a plain string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Language", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string Language(string sessionID);

        /// <summary>
        /// The Task form of Language.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Language", ReplyAction="*")]
        System.Threading.Tasks.Task<string> LanguageAsync(string sessionID);

        /// <summary>
        /// Returns the supported languages as XML.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SupportedLanguages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Xml.XmlNode SupportedLanguages(string sessionID);

        /// <summary>
        /// The Task form of SupportedLanguages.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SupportedLanguages", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> SupportedLanguagesAsync(string sessionID);

        /// <summary>
        /// Returns void but waits for the reply like SetCurrentDomain.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetLanguage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetLanguage(string sessionID, string language);

        /// <summary>
        /// The Task form of SetLanguage.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetLanguage", ReplyAction="*")]
        System.Threading.Tasks.Task SetLanguageAsync(string sessionID, string language);
    }

    /// <summary>
    /// XmlSerializer writes a member of this enum by its name in the Yuki namespace, so renaming a
    /// member changes what is sent.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public enum OutstandingItemsSortOrder {
        /// <summary>
        /// DateAsc is 0, the default, so a field of this type that is never set still sends
        /// DateAsc.
        /// </summary>
        DateAsc,
    }
}
