// The message and data contracts of the e-Connect (Everbinding) SOAP service that EConnectServiceSoapClient
// and EConnectServiceSoap name; written for this project from their callers, with only the members that
// Modules/EConnect.cs uses (the other operations' bodies carry no members).
namespace SolneTec.EConnectService {

    /// <summary>
    /// Only Name is read; any other child element the service puts inside this status is skipped by
    /// XmlSerializer, which raises no error for unknown elements by default.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class DocumentStatusDetails {
        /// <summary>
        /// XmlSerializer demands Order on every serialized member of a type once any member has it,
        /// so each property in this file carries one; elements are written in ascending Order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Name { get; set; }
    }

    /// <summary>
    /// Addressee written as the To element of SendDocument: ReferenceId first, then EmailAddress.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class Recipient {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ReferenceId { get; set; }
        /// <summary>
        /// A null EmailAddress produces no element at all, since XmlSerializer skips null strings
        /// unless IsNullable is set; every string member in this file behaves the same way.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Carries only a ReferenceId and is written as the Via element, the last child of
    /// SendDocument.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class SenderVia {
        /// <summary>
        /// A Via object whose ReferenceId is null is still written, as an empty Via element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ReferenceId { get; set; }
    }

    /// <summary>
    /// One item of GetAccountPartiesReponse.Results; inside that array each item element takes the
    /// default name PartyAccountDetails from this type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class PartyAccountDetails {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string EConnectPartyId { get; set; }
        /// <summary>
        /// Name follows EConnectPartyId; a reply lacking either element leaves that property null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name { get; set; }
    }

    /// <summary>
    /// Having no members, this type only tells a GetPartyResponse reader whether a Details element
    /// came back: Details is non-null when it did and null when it did not, and its content is
    /// dropped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class PartyDetails { }

    // The DataContract attributes give the same header where WCF (as Mono's) writes headers with the DataContractSerializer.
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class Authentication {
        /// <summary>
        /// DataMember without a Name keeps the property name, so both serializers emit an element
        /// called SecurityToken in the same namespace, matching the SecurityToken member of
        /// LoginResponse.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string SecurityToken { get; set; }
    }

    /// <summary>
    /// AnonymousType stops this class from becoming a named schema type, while XmlRoot lets it
    /// stand as a top-level element in the service namespace; the other body types below use the
    /// same pair.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class Login {
        /// <summary>
        /// ConsumerKey is written before ConsumerSecret; both travel in the body because this call
        /// carries no Authentication header.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ConsumerKey { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ConsumerSecret { get; set; }
    }

    /// <summary>
    /// Reply body to Login, read from the LoginResponse element held by LoginResponse1.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class LoginResponse {
        /// <summary>
        /// The token in this reply has the same element name as Authentication.SecurityToken, the
        /// header value that every later request except GetAdvisedInvoiceRecipientIdRequest
        /// carries.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SecurityToken { get; set; }
    }

    /// <summary>
    /// IsWrapped=false writes the Login element directly under the SOAP Body with no operation
    /// wrapper around it; every message contract in this file is set up this way.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoginRequest {
        /// <summary>
        /// No Name is given, so the body element takes the field name, Login, in the service
        /// namespace; renaming the field renames the element on the wire.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public Login Login;
    }

    /// <summary>
    /// The 1 suffix keeps this message class apart from the LoginResponse body type it wraps; each
    /// Response1 class below follows the same pattern.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoginResponse1 {
        /// <summary>
        /// The field name LoginResponse, in the service namespace, is the body element name the
        /// reply is read from, and SecurityToken is taken from inside it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public LoginResponse LoginResponse;
    }

    /// <summary>
    /// An empty class serializes as an empty element, so this request sends no parameters beyond
    /// the header.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetInboxDocuments { }

    /// <summary>
    /// With no members, whatever the service returns inside this element is discarded; the call
    /// only shows success or a SOAP fault.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetInboxDocumentsResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInboxDocumentsRequest {
        /// <summary>
        /// Sent as a SOAP header whose element name, Authentication, comes from the field name; the
        /// header content is the SecurityToken.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetInboxDocuments GetInboxDocuments;
    }

    /// <summary>
    /// Same wrapper shape as LoginResponse1: one body member named after the field, holding the
    /// memberless reply type.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInboxDocumentsResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetInboxDocumentsResponse GetInboxDocumentsResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetInboxDocument { }

    /// <summary>
    /// Each memberless reply type here, like this one, keeps the message shape valid while dropping
    /// the reply content.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetInboxDocumentResponse { }

    /// <summary>
    /// Like the other authenticated requests here, this pairs the Authentication header with one
    /// body element named after the operation class it holds.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInboxDocumentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetInboxDocument GetInboxDocument;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInboxDocumentResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetInboxDocumentResponse GetInboxDocumentResponse;
    }

    /// <summary>
    /// Has no members, so this request's body element is sent empty.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class SetInboxDocumentStatus { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class SetInboxDocumentStatusResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetInboxDocumentStatusRequest {
        /// <summary>
        /// Header and body are set apart: the token goes in the SOAP header, the status element in
        /// the body.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public SetInboxDocumentStatus SetInboxDocumentStatus;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetInboxDocumentStatusResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public SetInboxDocumentStatusResponse SetInboxDocumentStatusResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetInboxDocumentStatus { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetInboxDocumentStatusResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInboxDocumentStatusRequest {
        /// <summary>
        /// Status lookup for an inbox document; neither the request nor the reply type has members,
        /// so no status value comes back.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetInboxDocumentStatus GetInboxDocumentStatus;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInboxDocumentStatusResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetInboxDocumentStatusResponse GetInboxDocumentStatusResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetOutboxDocuments { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetOutboxDocumentsResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetOutboxDocumentsRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetOutboxDocuments GetOutboxDocuments;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetOutboxDocumentsResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetOutboxDocumentsResponse GetOutboxDocumentsResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetOutboxDocument { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetOutboxDocumentResponse { }

    /// <summary>
    /// Outbox document fetch with an empty body element, sent with only the Authentication header
    /// as content.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetOutboxDocumentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetOutboxDocument GetOutboxDocument;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetOutboxDocumentResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetOutboxDocumentResponse GetOutboxDocumentResponse;
    }

    /// <summary>
    /// Asks for the status of one sent document by ExternalId, the same field name and type that
    /// SendDocumentResponse returns, so a send's id can be passed straight in.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetOutboxDocumentStatus {
        /// <summary>
        /// A null ExternalId is omitted, so the service then receives an empty
        /// GetOutboxDocumentStatus element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ExternalId { get; set; }
    }

    /// <summary>
    /// Reply to GetOutboxDocumentStatus; its Details holds the status name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetOutboxDocumentStatusResponse {
        /// <summary>
        /// Details stays null when the reply lacks that element, so reading Details.Name without a
        /// null check throws NullReferenceException.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DocumentStatusDetails Details { get; set; }
    }

    /// <summary>
    /// Header plus body as in every authenticated request: the body element is named
    /// GetOutboxDocumentStatus after the field.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetOutboxDocumentStatusRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetOutboxDocumentStatus GetOutboxDocumentStatus;
    }

    /// <summary>
    /// Its single body member is named after the field, GetOutboxDocumentStatusResponse, the
    /// element the reply must contain for Details to be filled.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetOutboxDocumentStatusResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetOutboxDocumentStatusResponse GetOutboxDocumentStatusResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetDocuments { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetDocumentsResponse { }

    /// <summary>
    /// Same header-plus-empty-body shape as GetInboxDocumentsRequest.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentsRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetDocuments GetDocuments;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentsResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetDocumentsResponse GetDocumentsResponse;
    }

    /// <summary>
    /// GetDocument and GetDocumentResponse carry no members, like the other document fetches.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetDocument { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetDocumentResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetDocument GetDocument;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetDocumentResponse GetDocumentResponse;
    }

    /// <summary>
    /// Children are written in the order To, Subject, Payload, TemplateId, Via, from Order 0 to 4;
    /// a null member is omitted rather than written empty.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class SendDocument {
        /// <summary>
        /// To is the Recipient, holding the reference id and e-mail address that address the
        /// document.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Recipient To { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Subject { get; set; }
        /// <summary>
        /// The caller supplies the payload as a ready XML element, so its content is neither built
        /// nor checked by this class.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.Xml.XmlElement Payload { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string TemplateId { get; set; }
        /// <summary>
        /// Via closes the element at Order 4; leaving it null omits it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public SenderVia Via { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class SendDocumentResponse {
        /// <summary>
        /// The id the service gives the sent document; it shares name and type with
        /// GetOutboxDocumentStatus.ExternalId.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ExternalId { get; set; }
    }

    /// <summary>
    /// Authentication goes in the header and SendDocument, with the recipient and payload, in the
    /// body.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SendDocumentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public SendDocument SendDocument;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SendDocumentResponse1 {
        /// <summary>
        /// The field name SendDocumentResponse sets the body element name the reply is read from.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public SendDocumentResponse SendDocumentResponse;
    }

    /// <summary>
    /// GetDocumentPdf and its reply are memberless, so no PDF content is read back through them.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetDocumentPdf { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetDocumentPdfResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentPdfRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetDocumentPdf GetDocumentPdf;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentPdfResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetDocumentPdfResponse GetDocumentPdfResponse;
    }

    /// <summary>
    /// Memberless like GetInboxDocuments: the request sends only the header and an empty element,
    /// and the reply content is discarded.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetParties { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetPartiesResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPartiesRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetParties GetParties;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPartiesResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetPartiesResponse GetPartiesResponse;
    }

    /// <summary>
    /// Asks for one party by ReferenceId, the same kind of key that Recipient, SenderVia and
    /// GetAdvisedInvoiceRecipientIdResponse carry.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetParty {
        /// <summary>
        /// A null ReferenceId is omitted, sending an empty GetParty element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ReferenceId { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetPartyResponse {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PartyDetails Details { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPartyRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetParty GetParty;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPartyResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetPartyResponse GetPartyResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetAccountDetails { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetAccountDetailsResponse { }

    /// <summary>
    /// GetAccountDetailsRequest and its reply carry no data members, so the call returns nothing
    /// the caller can read.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAccountDetailsRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetAccountDetails GetAccountDetails;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAccountDetailsResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetAccountDetailsResponse GetAccountDetailsResponse;
    }

    /// <summary>
    /// Empty request body; the parties come back in GetAccountPartiesReponse.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetAccountParties { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetAccountPartiesReponse {
        /// <summary>
        /// XmlArray wraps the items in a Results element, each item named PartyAccountDetails; a
        /// reply without Results leaves the array null, so callers must check before iterating.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public PartyAccountDetails[] Results { get; set; }
    }

    /// <summary>
    /// The body element GetAccountParties is empty, so the request carries only the token header.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAccountPartiesRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetAccountParties GetAccountParties;
    }

    /// <summary>
    /// This message class needs no 1 suffix because its body type is named
    /// GetAccountPartiesReponse, so the two names do not clash.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAccountPartiesResponse {
        /// <summary>
        /// The body element name comes from this field's name, GetAccountPartiesReponse, exactly as
        /// spelled.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetAccountPartiesReponse GetAccountPartiesReponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class RequestAppIntegration { }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class RequestAppIntegrationResponse { }

    /// <summary>
    /// Like the other authenticated requests, with an empty body element named
    /// RequestAppIntegration.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RequestAppIntegrationRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public RequestAppIntegration RequestAppIntegration;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RequestAppIntegrationResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public RequestAppIntegrationResponse RequestAppIntegrationResponse;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class RequestAppIntegrationCredentials { }

    /// <summary>
    /// The credentials reply type has no members, so any credentials returned are discarded.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class RequestAppIntegrationCredentialsResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RequestAppIntegrationCredentialsRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
        public Authentication Authentication;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public RequestAppIntegrationCredentials RequestAppIntegrationCredentials;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RequestAppIntegrationCredentialsResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public RequestAppIntegrationCredentialsResponse RequestAppIntegrationCredentialsResponse;
    }

    /// <summary>
    /// Sends a set of reference ids and gets back one advised recipient id.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetAdvisedInvoiceRecipientId {
        /// <summary>
        /// XmlArrayItem names each entry ReferenceId, so two ids a and b become one ReferenceIdSet
        /// element holding two ReferenceId elements, a then b, in array order; a null array writes
        /// nothing.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ReferenceId")]
        public string[] ReferenceIdSet { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://api.everbinding.nl/v3_1/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://api.everbinding.nl/v3_1/")]
    public class GetAdvisedInvoiceRecipientIdResponse {
        /// <summary>
        /// A single id comes back, not a set; it is null when the reply has no ReferenceId element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ReferenceId { get; set; }
    }

    /// <summary>
    /// Besides LoginRequest, the only request here without an Authentication header, so it goes out
    /// with the body alone.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAdvisedInvoiceRecipientIdRequest {
        /// <summary>
        /// The body element is named GetAdvisedInvoiceRecipientId after the field, carrying the
        /// ReferenceIdSet array.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetAdvisedInvoiceRecipientId GetAdvisedInvoiceRecipientId;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetAdvisedInvoiceRecipientIdResponse1 {
        /// <summary>
        /// Wraps the reply the same way as the other Response1 classes; the field name gives the
        /// body element name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://api.everbinding.nl/v3_1/", Order=0)]
        public GetAdvisedInvoiceRecipientIdResponse GetAdvisedInvoiceRecipientIdResponse;
    }
}
