// The client, contract, messages and SOAP header of Twinfield's ProcessXml web service
// (webservices/processxml.asmx, namespace http://www.twinfield.com/) that ClientFactory and
// IProcessXmlSoapClient name; written for this project from those callers.
using SolneTec.Modules.Twinfield.Services;

namespace SolneTec.TwinfieldProcessXmlService {

    // The DataContract attributes give the same header where WCF (as Mono's) writes headers with the DataContractSerializer.
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.twinfield.com/")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.twinfield.com/")]
    public class Header {
        /// <summary>
        /// The header is sent as AccessToken then CompanyCode, in the order of these Order values
        /// under both serializers. With XmlSerializer, once one member has an Order every
        /// serialized member needs one, so a new header field needs an Order in both attributes.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string AccessToken { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public string CompanyCode { get; set; }
    }

    /// <summary>
    /// ConfigurationName is the contract name an endpoint in configuration would refer to. The
    /// client below gets its binding and address in code instead.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.twinfield.com/", ConfigurationName="TwinfieldProcessXmlService.ProcessXmlSoap")]
    public interface ProcessXmlSoap {

        /// <summary>
        /// Action is the SOAPAction the request carries, and ReplyAction "*" accepts a reply with
        /// any action. XmlSerializerFormat puts the header and body through XmlSerializer, so the
        /// XmlElement attributes on Header apply. SupportFaults lets SOAP faults be read the same
        /// way.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.twinfield.com/ProcessXmlString", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProcessXmlStringResponse ProcessXmlString(ProcessXmlStringRequest request);

        /// <summary>
        /// The same call as ProcessXmlString, but the XML goes out and comes back as an XmlNode
        /// instead of a string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.twinfield.com/ProcessXmlDocument", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProcessXmlDocumentResponse ProcessXmlDocument(ProcessXmlDocumentRequest request);

        /// <summary>
        /// The payload travels as bytes. This contract neither compresses nor decompresses them.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.twinfield.com/ProcessXmlCompressed", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProcessXmlCompressedResponse ProcessXmlCompressed(ProcessXmlCompressedRequest request);
    }

    /// <summary>
    /// IsWrapped with WrapperName puts the body members inside an element named after the
    /// operation, in the Twinfield namespace. Renaming the wrapper changes what the service
    /// receives.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessXmlString", WrapperNamespace="http://www.twinfield.com/", IsWrapped=true)]
    public class ProcessXmlStringRequest {
        /// <summary>
        /// The member name becomes the element name in the SOAP header, so renaming this field
        /// renames the Header element on the wire.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.twinfield.com/")]
        public Header Header;
        /// <summary>
        /// The field name xmlRequest is the element name inside the wrapper, so it has to stay as
        /// it is.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.twinfield.com/", Order=0)]
        public string xmlRequest;
    }

    /// <summary>
    /// The reply is read by matching its wrapper element against this name and namespace.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessXmlStringResponse", WrapperNamespace="http://www.twinfield.com/", IsWrapped=true)]
    public class ProcessXmlStringResponse {
        /// <summary>
        /// The client returns only this field, the reply as a string.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.twinfield.com/", Order=0)]
        public string ProcessXmlStringResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessXmlDocument", WrapperNamespace="http://www.twinfield.com/", IsWrapped=true)]
    public class ProcessXmlDocumentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.twinfield.com/")]
        public Header Header;
        /// <summary>
        /// The node's own XML is written inside the xmlRequest element, not escaped as text.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.twinfield.com/", Order=0)]
        public System.Xml.XmlNode xmlRequest;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessXmlDocumentResponse", WrapperNamespace="http://www.twinfield.com/", IsWrapped=true)]
    public class ProcessXmlDocumentResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.twinfield.com/", Order=0)]
        public System.Xml.XmlNode ProcessXmlDocumentResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessXmlCompressed", WrapperNamespace="http://www.twinfield.com/", IsWrapped=true)]
    public class ProcessXmlCompressedRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.twinfield.com/")]
        public Header Header;
        /// <summary>
        /// DataType base64Binary makes XmlSerializer write the bytes as base64 text.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.twinfield.com/", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] xmlRequest;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessXmlCompressedResponse", WrapperNamespace="http://www.twinfield.com/", IsWrapped=true)]
    public class ProcessXmlCompressedResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.twinfield.com/", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ProcessXmlCompressedResult;
    }

    /// <summary>
    /// Each method builds the request message with the given header, sends it through the channel
    /// that ClientBase creates, and returns the one result field of the reply. Callers can depend
    /// on IProcessXmlSoapClient instead of this class.
    /// </summary>
    public class ProcessXmlSoapClient : System.ServiceModel.ClientBase<ProcessXmlSoap>, IProcessXmlSoapClient {

        /// <summary>
        /// The channel is built from this binding and address. No configuration entry is read.
        /// </summary>
        public ProcessXmlSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// A SOAP fault from the service arrives as an exception from this call, not as a null
        /// result.
        /// </summary>
        public string ProcessXmlString(Header Header, string xmlRequest) =>
                base.Channel.ProcessXmlString(new ProcessXmlStringRequest { Header = Header, xmlRequest = xmlRequest }).ProcessXmlStringResult;

        public System.Xml.XmlNode ProcessXmlDocument(Header Header, System.Xml.XmlNode xmlRequest) =>
                base.Channel.ProcessXmlDocument(new ProcessXmlDocumentRequest { Header = Header, xmlRequest = xmlRequest }).ProcessXmlDocumentResult;

        /// <summary>
        /// The bytes are returned as the reply carried them, with no decompression here.
        /// </summary>
        public byte[] ProcessXmlCompressed(Header Header, byte[] xmlRequest) =>
                base.Channel.ProcessXmlCompressed(new ProcessXmlCompressedRequest { Header = Header, xmlRequest = xmlRequest }).ProcessXmlCompressedResult;
    }
}
