using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace SolneTec.EConnectService {
    using System.Xml.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public enum DeliveryMethod {
        
        /// <remarks/>
        ToInbox,
        
        /// <remarks/>
        ToPeppol,
        
        /// <remarks/>
        ToEmail,
        
        /// <remarks/>
        OutboxOnly,
        
        /// <remarks/>
        None,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://api.everbinding.nl/v3_1/", ConfigurationName="EConnectService.EConnectServiceSoap")]
    public interface EConnectServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/Login", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LoginResponse1 Login(LoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/Login", ReplyAction="*")]
        System.Threading.Tasks.Task<LoginResponse1> LoginAsync(LoginRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetInboxDocuments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetInboxDocumentsResponse1 GetInboxDocuments(GetInboxDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetInboxDocuments", ReplyAction="*")]
        System.Threading.Tasks.Task<GetInboxDocumentsResponse1> GetInboxDocumentsAsync(GetInboxDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetInboxDocument", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetInboxDocumentResponse1 GetInboxDocument(GetInboxDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetInboxDocument", ReplyAction="*")]
        System.Threading.Tasks.Task<GetInboxDocumentResponse1> GetInboxDocumentAsync(GetInboxDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/SetInboxDocumentStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetInboxDocumentStatusResponse1 SetInboxDocumentStatus(SetInboxDocumentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/SetInboxDocumentStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<SetInboxDocumentStatusResponse1> SetInboxDocumentStatusAsync(SetInboxDocumentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetInboxDocumentStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetInboxDocumentStatusResponse1 GetInboxDocumentStatus(GetInboxDocumentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetInboxDocumentStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<GetInboxDocumentStatusResponse1> GetInboxDocumentStatusAsync(GetInboxDocumentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetOutboxDocuments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOutboxDocumentsResponse1 GetOutboxDocuments(GetOutboxDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetOutboxDocuments", ReplyAction="*")]
        System.Threading.Tasks.Task<GetOutboxDocumentsResponse1> GetOutboxDocumentsAsync(GetOutboxDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetOutboxDocument", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOutboxDocumentResponse1 GetOutboxDocument(GetOutboxDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetOutboxDocument", ReplyAction="*")]
        System.Threading.Tasks.Task<GetOutboxDocumentResponse1> GetOutboxDocumentAsync(GetOutboxDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetOutboxDocumentStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOutboxDocumentStatusResponse1 GetOutboxDocumentStatus(GetOutboxDocumentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetOutboxDocumentStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<GetOutboxDocumentStatusResponse1> GetOutboxDocumentStatusAsync(GetOutboxDocumentStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetDocuments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDocumentsResponse1 GetDocuments(GetDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetDocuments", ReplyAction="*")]
        System.Threading.Tasks.Task<GetDocumentsResponse1> GetDocumentsAsync(GetDocumentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetDocument", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDocumentResponse1 GetDocument(GetDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetDocument", ReplyAction="*")]
        System.Threading.Tasks.Task<GetDocumentResponse1> GetDocumentAsync(GetDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/SendDocument", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SendDocumentResponse1 SendDocument(SendDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/SendDocument", ReplyAction="*")]
        System.Threading.Tasks.Task<SendDocumentResponse1> SendDocumentAsync(SendDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetDocumentPdf", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDocumentPdfResponse1 GetDocumentPdf(GetDocumentPdfRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetDocumentPdf", ReplyAction="*")]
        System.Threading.Tasks.Task<GetDocumentPdfResponse1> GetDocumentPdfAsync(GetDocumentPdfRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetParties", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPartiesResponse1 GetParties(GetPartiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetParties", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPartiesResponse1> GetPartiesAsync(GetPartiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetParty", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPartyResponse1 GetParty(GetPartyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetParty", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPartyResponse1> GetPartyAsync(GetPartyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetAccountDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAccountDetailsResponse1 GetAccountDetails(GetAccountDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetAccountDetails", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAccountDetailsResponse1> GetAccountDetailsAsync(GetAccountDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetAccountParties", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAccountPartiesResponse GetAccountParties(GetAccountPartiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetAccountParties", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAccountPartiesResponse> GetAccountPartiesAsync(GetAccountPartiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/RequestAppIntegration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestAppIntegrationResponse1 RequestAppIntegration(RequestAppIntegrationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/RequestAppIntegration", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestAppIntegrationResponse1> RequestAppIntegrationAsync(RequestAppIntegrationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/RequestAppIntegrationCredentials", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestAppIntegrationCredentialsResponse1 RequestAppIntegrationCredentials(RequestAppIntegrationCredentialsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/RequestAppIntegrationCredentials", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestAppIntegrationCredentialsResponse1> RequestAppIntegrationCredentialsAsync(RequestAppIntegrationCredentialsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetAdvisedInvoiceRecipientId", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAdvisedInvoiceRecipientIdResponse1 GetAdvisedInvoiceRecipientId(GetAdvisedInvoiceRecipientIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://api.everbinding.nl/v3_1/GetAdvisedInvoiceRecipientId", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAdvisedInvoiceRecipientIdResponse1> GetAdvisedInvoiceRecipientIdAsync(GetAdvisedInvoiceRecipientIdRequest request);
    }
}
