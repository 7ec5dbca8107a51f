// The client and the data types of Yuki's AccountingInfo SOAP service that AccountingInfoSoap.cs names and
// Modules/YukiService.cs calls; written for this project from those callers (only the members they use).
namespace SolneTec.YukiAccountingInfo {

    /// <summary>
    /// Each method passes its arguments unchanged to the channel built from the AccountingInfoSoap
    /// contract and returns its result as is.
    /// </summary>
    public class AccountingInfoSoapClient : System.ServiceModel.ClientBase<AccountingInfoSoap> {

        /// <summary>
        /// Reads binding and address from the endpoint of this name in the application's
        /// configuration. A missing entry makes construction throw.
        /// </summary>
        public AccountingInfoSoapClient(string endpointConfigurationName) :
                base(endpointConfigurationName) {
        }

        /// <summary>
        /// Takes binding and address in code, so no configuration is read.
        /// </summary>
        public AccountingInfoSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public string Authenticate(string accessKey) => base.Channel.Authenticate(accessKey);

        public string AuthenticateByUserName(string userName, string password) => base.Channel.AuthenticateByUserName(userName, password);

        /// <summary>
        /// financialMode is passed on as a plain int. The reply comes back deserialized into an
        /// array of TransactionInfo.
        /// </summary>
        public TransactionInfo[] GetTransactionDetails(string sessionID, string administrationID, string GLAccountCode, System.DateTime StartDate, System.DateTime EndDate, int financialMode) =>
                base.Channel.GetTransactionDetails(sessionID, administrationID, GLAccountCode, StartDate, EndDate, financialMode);
    }

    /// <summary>
    /// XmlSerializer skips reply elements that have no member here, so every other field of a
    /// transaction is dropped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public class TransactionInfo {
        /// <summary>The invoice number of the transaction.</summary>
        public string documentReference { get; set; }
    }

    /// <summary>
    /// Has no members, so any content of such an element is dropped when it is read.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public class RGSEntry {
    }

    /// <summary>
    /// Empty, so anything inside such an element is dropped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public class AdministrationPeriod {
    }

    /// <summary>
    /// Empty, so any content of such an element is dropped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public class AccountStartBalance {
    }

    /// <summary>
    /// Empty, so any content of such an element is dropped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.theyukicompany.com/")]
    public class TransactionDocument {
    }

    /// <summary>
    /// A wrapped message with no body members: only the empty GetTransactions element is sent.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTransactions", WrapperNamespace="http://www.theyukicompany.com/", IsWrapped=true)]
    public class GetTransactionsRequest {
    }

    /// <summary>
    /// With no body members, nothing inside the reply's wrapper is read.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetTransactionsResponse", WrapperNamespace="http://www.theyukicompany.com/", IsWrapped=true)]
    public class GetTransactionsResponse {
    }
}
