namespace SolneTec.YukiSales
{
	using System.Runtime.CompilerServices;
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.theyukicompany.com/", ConfigurationName="YukiSales.SalesSoap")]
	public interface SalesSoap
	{
		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/ProcessSalesInvoices", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		System.Xml.XmlNode ProcessSalesInvoices(string sessionId, string administrationId, System.Xml.XmlNode xmlDoc);

		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/ProcessSalesInvoices", ReplyAction="*")]
		System.Threading.Tasks.Task<System.Xml.XmlNode> ProcessSalesInvoicesAsync(string sessionId, string administrationId, System.Xml.XmlNode xmlDoc);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SalesInvoiceSchemaPath", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		string SalesInvoiceSchemaPath();

		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/SalesInvoiceSchemaPath", ReplyAction="*")]
		System.Threading.Tasks.Task<string> SalesInvoiceSchemaPathAsync();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetSalesItems", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		SalesItem[] GetSalesItems(string sessionID, string administrationID);

		[System.ServiceModel.OperationContractAttribute(Action="http://www.theyukicompany.com/GetSalesItems", ReplyAction="*")]
		System.Threading.Tasks.Task<SalesItem[]> GetSalesItemsAsync(string sessionID, string administrationID);
		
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
