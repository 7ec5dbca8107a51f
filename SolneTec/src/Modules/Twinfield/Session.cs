/*
 * Keeps the Twinfield cluster address and an optional company code alongside the inherited session
 * tokens, and builds from them a client factory and a SOAP header carrying the access token.
 */
using SolneTec.Modules.OAuth;
using SolneTec.Modules.Twinfield.Services;
using SolneTec.TwinfieldProcessXmlService;

namespace SolneTec.Modules.Twinfield {
    public class Session : SessionTokens {
        public const string DefaultClusterUrl = "https://api.accounting.twinfield.com";

        public string ClusterUrl { get; set; } = DefaultClusterUrl;
        public string CompanyCode { get; set; }
        public bool HasCompanyCode => !string.IsNullOrWhiteSpace(CompanyCode);

        public ClientFactory CreateClientFactory() {
            return new ClientFactory(ClusterUrl);
        }

        public Header CreateSoapHeader() {
            Header header = new Header {
                AccessToken = AccessToken
            };
            // A null, empty or whitespace-only company code is left off the header rather than
            // sent blank.
            if (HasCompanyCode) header.CompanyCode = CompanyCode;
            return header;
        }
    }
}
