namespace SolneTec.YukiAccountingInfo
{
	using System.Runtime.CompilerServices;
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
	public enum ProjectSearchOption
	{
		All,
		
		Company,
		
		Code,
		
		Description,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
	public enum TransactionSearchOption
	{
		AmountGreaterThanEqual,
		
		AmountLessThanEqual,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.theyukicompany.com/", ConfigurationName="YukiAccountingInfo.AccountingInfoSoap")]
    public interface AccountingInfoSoap
    {
		
		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetGLAccountScheme", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		GlAccount[] GetGLAccountScheme(string sessionID, string administrationID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetGLAccountScheme", ReplyAction="*")]
        System.Threading.Tasks.Task<GlAccount[]> GetGLAccountSchemeAsync(string sessionID, string administrationID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetRGSScheme", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RGSEntry[] GetRGSScheme(string sessionID, string administrationID, string rgsVersion);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetRGSScheme", ReplyAction="*")]
        System.Threading.Tasks.Task<RGSEntry[]> GetRGSSchemeAsync(string sessionID, string administrationID, string rgsVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetPeriodDateTable", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AdministrationPeriod GetPeriodDateTable(string sessionID, string administrationID, int yearID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetPeriodDateTable", ReplyAction="*")]
        System.Threading.Tasks.Task<AdministrationPeriod> GetPeriodDateTableAsync(string sessionID, string administrationID, int yearID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetFinancialYearModifiedDate", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.DateTime GetFinancialYearModifiedDate(string sessionID, string administrationID, int yearID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetFinancialYearModifiedDate", ReplyAction="*")]
        System.Threading.Tasks.Task<System.DateTime> GetFinancialYearModifiedDateAsync(string sessionID, string administrationID, int yearID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetStartBalanceByGlAccount", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AccountStartBalance[] GetStartBalanceByGlAccount(string sessionID, string administrationID, int bookyear, int financialMode);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetStartBalanceByGlAccount", ReplyAction="*")]
        System.Threading.Tasks.Task<AccountStartBalance[]> GetStartBalanceByGlAccountAsync(string sessionID, string administrationID, int bookyear, int financialMode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetTransactionDetails", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionInfo[] GetTransactionDetails(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate, int financialMode);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetTransactionDetails", ReplyAction="*")]
        System.Threading.Tasks.Task<TransactionInfo[]> GetTransactionDetailsAsync(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate, int financialMode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetTransactionDocument", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransactionDocument GetTransactionDocument(string sessionID, string administrationID, string transactionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetTransactionDocument", ReplyAction="*")]
        System.Threading.Tasks.Task<TransactionDocument> GetTransactionDocumentAsync(string sessionID, string administrationID, string transactionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetTransactions", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetTransactionsResponse GetTransactions(GetTransactionsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetTransactions", ReplyAction="*")]
        System.Threading.Tasks.Task<GetTransactionsResponse> GetTransactionsAsync(GetTransactionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetProjectBalance", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProjectBalance[] GetProjectBalance(string sessionID, string administrationID, string GLAccountCode, string projectCode, System.DateTime StartDate, System.DateTime EndDate);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetProjectBalance", ReplyAction="*")]
        System.Threading.Tasks.Task<ProjectBalance[]> GetProjectBalanceAsync(string sessionID, string administrationID, string GLAccountCode, string projectCode, System.DateTime StartDate, System.DateTime EndDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetProjects", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Project[] GetProjects(string sessionID, string administrationID, ProjectSearchOption searchOption, string searchValue);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetProjects", ReplyAction="*")]
        System.Threading.Tasks.Task<Project[]> GetProjectsAsync(string sessionID, string administrationID, ProjectSearchOption searchOption, string searchValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetProjectsAndID", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        Project[] GetProjectsAndID(string sessionID, string administrationID, ProjectSearchOption searchOption, string searchValue);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetProjectsAndID", ReplyAction="*")]
        System.Threading.Tasks.Task<Project[]> GetProjectsAndIDAsync(string sessionID, string administrationID, ProjectSearchOption searchOption, string searchValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Authenticate", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string Authenticate(string accessKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Authenticate", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AuthenticateAsync(string accessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateClient", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string AuthenticateClient(string clientID, string clientSecret, string accessKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateClient", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AuthenticateClientAsync(string clientID, string clientSecret, string accessKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateByUserName", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string AuthenticateByUserName(string userName, string password);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AuthenticateByUserName", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AuthenticateByUserNameAsync(string userName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Domains", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode Domains(string sessionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Domains", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> DomainsAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Companies", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode Companies(string sessionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Companies", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> CompaniesAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AdministrationID", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string AdministrationID(string sessionID, string administrationName);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/AdministrationID", ReplyAction="*")]
        System.Threading.Tasks.Task<string> AdministrationIDAsync(string sessionID, string administrationName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Administrations", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode Administrations(string sessionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Administrations", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> AdministrationsAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetCurrentDomain", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode GetCurrentDomain(string sessionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetCurrentDomain", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> GetCurrentDomainAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetCurrentDomain", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SetCurrentDomain(string sessionID, string domainID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetCurrentDomain", ReplyAction="*")]
        System.Threading.Tasks.Task SetCurrentDomainAsync(string sessionID, string domainID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Language", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string Language(string sessionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/Language", ReplyAction="*")]
        System.Threading.Tasks.Task<string> LanguageAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SupportedLanguages", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode SupportedLanguages(string sessionID);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SupportedLanguages", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Xml.XmlNode> SupportedLanguagesAsync(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetLanguage", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void SetLanguage(string sessionID, string language);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SetLanguage", ReplyAction="*")]
        System.Threading.Tasks.Task SetLanguageAsync(string sessionID, string language);
    }
}
