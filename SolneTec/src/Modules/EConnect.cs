/*
 * Sends UBL invoices through an e-invoicing SOAP service and looks up recipient ids for clients. A
 * security token from Login is cached in SecurityToken and reused by each call that needs
 * authentication. Account settings are read lazily from office configuration. A recipient id is
 * built as "country:scheme:number" from a client's VAT, trade register or OIN number. The service
 * is first asked for an advised recipient, and direct party lookup by trade register number is the
 * fallback.
 */
using SolneTec.BusinessLayer;
using System;
using SolneTec.EConnectService;
using SolneTec.BusinessLayer.Entities;
using System.Xml;
using Norlania.Library.DataTypes;
using System.Collections.Generic;

namespace SolneTec.Modules
{
    /// <summary>
    /// Deze class wordt gebruikt voor integratie met eConnect.
    /// </summary>
    public class EConnect
    {
        #region account

        /// <summary>
        /// Met deze class worden instellingen voor eConnect bewaard.
        /// </summary>
        public class EConnectAccount
        {
            /// <summary>
            /// Each property caches its setting after the first read. A setting that reads as null
            /// is fetched again on every access.
            /// </summary>
            private string _key;

            public string ConsumerKey
            {
                get
                {
                    if (_key == null)
                    {
                        _key = Configuration.Instance.GetSettingAsString("EConnectConsumerKey");
                    }
                    return _key;
                }
                set
                {
                    // The value is written to office configuration first and then cached, so later
                    // reads in this instance skip the configuration.
                    Configuration.Instance.SetOfficeSetting("EConnectConsumerKey", value);
                    _key = value;
                }
            }

            private string _secret;

            public string ConsumerSecret
            {
                get
                {
                    if (_secret == null)
                    {
                        _secret = Configuration.Instance.GetSettingAsString("EConnectConsumerSecret");
                    }
                    return _secret;
                }
                set
                {
                    Configuration.Instance.SetOfficeSetting("EConnectConsumerSecret", value);
                    _secret = value;
                }
            }

            private string _email;

            public string LoginEmail
            {
                get
                {
                    if (_email == null)
                    {
                        _email = Configuration.Instance.GetSettingAsString("EConnectLoginEmail");
                    }
                    return _email;
                }
                set
                {
                    Configuration.Instance.SetOfficeSetting("EConnectLoginEmail", value);
                    _email = value;
                }
            }

            private string _sender;

            public string Sender
            {
                get
                {
                    // Is in econnect een string met referenceId + ' ' + GUID. We willen alleen de referenceId hebben. Is dus meestal 'BTW nummer'
                    if (_sender == null)
                    {
                        _sender = Configuration.Instance.GetSettingAsString("EConnectSender");
                    }
                    return _sender;
                }
                set
                {
                    Configuration.Instance.SetOfficeSetting("EConnectSender", value);
                    _sender = value;
                }
            }

            public string ReferenceId
            {
                get
                {
                    // Is in econnect een string met referenceId + ' ' + GUID. We willen alleen de referenceId hebben. Is dus meestal 'BTW nummer'
                    return Sender.TillFirstSpace();
                }
            }

        }
        #endregion
        #region eigenschappen

        /// <summary>
        /// The token in SecurityToken belongs to the session opened through this client.
        /// </summary>
        private EConnectServiceSoapClient _client = new EConnectServiceSoapClient();

        private EConnectAccount _account = new EConnectAccount();

        public string SecurityToken { get; set; }

        #endregion

        #region methoden

        /// <summary>
        /// Inloggen om toegang te krijgen tot diensten, zie onderstaande link:
        /// https://www.apitesting.dev.e-connect.eu/Doc/EConnectService/Login
        /// </summary>
        /// <returns>Succes</returns>
        public bool Login(out string error)
        {
            // Service exceptions are caught and their message returned in error. A response
            // without a token gives false with error null.
            try
            {
                // Zie consumer key en secret, als vastgelegd op Configuratiepagina.

                Login login = new Login()
                {
                    ConsumerKey = _account.ConsumerKey,
                    ConsumerSecret = _account.ConsumerSecret
                };
                LoginResponse resp = _client.Login(login);

                SecurityToken = resp.SecurityToken;
                error = null;
                return SecurityToken != null;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Logs in only while no token is cached. After a success the same token is reused for the
        /// lifetime of this instance.
        /// </summary>
        private bool LoginIfNeeded()
        {
            if (SecurityToken == null)
            {
                return Login(out _);
            }

            return SecurityToken != null;
        }

        /// <summary>
        /// Returns null when login fails; the caller passes that result straight to the service
        /// call.
        /// </summary>
        private Authentication GetAuthentication()
        {
            if (!LoginIfNeeded())
            {
                return null;
            }

            return new Authentication { SecurityToken = SecurityToken };
        }

        public string GetOutboxDocumentStatus(string externalId)
        {
            GetOutboxDocumentStatus param = new GetOutboxDocumentStatus
            {
                ExternalId = externalId
            };
            GetOutboxDocumentStatusResponse getOutboxDocumentResponse = _client.GetOutboxDocumentStatus(GetAuthentication(), param);
            // Four known status names map to Dutch labels; any other name is returned unchanged.
            switch (getOutboxDocumentResponse.Details.Name)
            {
                case "Delivered":
                    return "Afgeleverd";
                case "Read":
                    return "Gelezen";
                case "Processing":
                    return "Verwerken";
                case "Validated":
                    return "Goedgekeurd";
                default:
                    return getOutboxDocumentResponse.Details.Name;
            }
        }

        public string SendInvoice(FinalInvoice invoice, string ublString)
        {
            XmlDocument xmlInvoice = new XmlDocument();
            // LoadXml throws on malformed UBL before anything is sent.
            xmlInvoice.LoadXml(ublString);
            return SendInvoice(invoice, xmlInvoice.DocumentElement);
        }

        /// <summary>
        /// Factuur bestand (UBL) versturen via eConnect.
        /// </summary>
        public string SendInvoice(FinalInvoice invoice, XmlElement ubl)
        {
            SendDocument param = new SendDocument();
            // Adres (postadres)
            param.To = new Recipient()
            {
                // BTW nr of KvK nr voorzien van landcode
                ReferenceId = invoice.Client.EconnectRecipient,
                EmailAddress = invoice.Client.BillingEmailAddress
            };
            param.Subject = $"Declaratie {invoice.Number}"; //Hoeft geen schadeclaimnummer te zijn
            param.Payload = ubl;
            // A debit invoice and a credit invoice each use their own fixed document template id.
            param.TemplateId = invoice.IsDebet ?
                "GLDT9223370666504283001RA000000006DTP2000001" :
                "GLDT9223370666504292719RA000000006DTP1000001";

            param.Via = new SenderVia();
            param.Via.ReferenceId = _account.ReferenceId;
            SendDocumentResponse resp = _client.SendDocument(GetAuthentication(), param);
            // The returned ExternalId is the value GetOutboxDocumentStatus later takes to track
            // delivery.
            return resp.ExternalId;
        }


        public List<(string ReferenceId, string Name)> GetAccountIds()
        {
            List<(string ReferenceId, string Name)> returnValue = new List<(string ReferenceId, string Name)>();

            // Gebruik eerst de server
            if (!Login(out string error))
            {
                ThrowException(error);
            }

            GetAccountParties values = new GetAccountParties();

            GetAccountPartiesReponse result = _client.GetAccountParties(GetAuthentication(), values);

            foreach (PartyAccountDetails party in result.Results)
            {
                returnValue.Add((party.EConnectPartyId, party.Name));
            }
            return returnValue;
        }
        public bool IsRecipientIdValid(string recipientId)
        {
            // Requires a colon and no spaces: "NL:KVK:12345678" passes, while "NL 12345678" and
            // empty input fail.
            return string.IsNullOrWhiteSpace(recipientId) ? false :
                recipientId.Contains(":") && !recipientId.Contains(" ");
        }

        private PartyDetails GetPartyDetailsByRecipientId(string recipientId)
        {
            GetParty values = new GetParty();
            values.ReferenceId = recipientId;

            var result = _client.GetParty(GetAuthentication(), values);

            return result.Details;
        }

        /// <summary>
        /// Tries the advised recipient first and the trade register lookup second, then returns
        /// null. It can still throw, because the advised lookup throws when login fails.
        /// </summary>
        public string GetRecipientId(Client client)
        {
            if (TryGetRecipientIdWithGetAdvisedInvoiceRecipientId(client, out string recipientId))
            {
                return recipientId;
            }

            if (TryGetRecipientIdWithGetPartyByKvkNr(client, out recipientId))
            {
                return recipientId;
            }

            return null;
        }

        private bool TryGetRecipientIdWithGetPartyByKvkNr(Client client, out string recipientId)
        {
            recipientId = null;
            try
            {
                // This uses the country code as stored, with no "NL" default, so a client without
                // a country code yields no id here and the method returns false.
                recipientId = CreateRecipientIdFromKvkNr(client.CountryClass.Code, client.TradeRegisterNumber);
                if (string.IsNullOrWhiteSpace(recipientId))
                {
                    return false;
                }
                return GetPartyDetailsByRecipientId(recipientId) != null;
            }
            catch
            {
            }
            return false;
        }

        private bool TryGetRecipientIdWithGetAdvisedInvoiceRecipientId(Client client, out string recipientId)
        {
            // Gebruik eerst de server
            if (!Login(out string error))
            {
                ThrowException(error);
            }

            recipientId = null;

            try
            {
                string countryCode = client.CountryClass.Code;
                string vatNumber = client.VatNumber;
                string tradeRegisterNumber = client.TradeRegisterNumber;
                string oinNumber = client.OinNumber;

                if (string.IsNullOrWhiteSpace(countryCode))
                {
                    // An empty country code defaults to "NL", which also enables the trade
                    // register and OIN identifiers.
                    countryCode = "NL";
                }

                List<string> recipientIdSet = new List<string>();

                // Each identifier that can be built is added, so the set holds from zero to three
                // candidates for the service to choose from.
                CollectionTools<string>.AddIfNotNull(recipientIdSet, CreateRecipientIdFromVatId(countryCode, vatNumber));
                CollectionTools<string>.AddIfNotNull(recipientIdSet, CreateRecipientIdFromKvkNr(countryCode, tradeRegisterNumber));
                CollectionTools<string>.AddIfNotNull(recipientIdSet, CreateRecipientIdFromOin(countryCode, oinNumber));

                if (recipientIdSet.Count == 0)
                {
                    return false;
                }

                var values = new GetAdvisedInvoiceRecipientId() { ReferenceIdSet = recipientIdSet.ToArray() };

                GetAdvisedInvoiceRecipientIdResponse result = _client.GetAdvisedInvoiceRecipientId(values);

                recipientId = result.ReferenceId;

                return !string.IsNullOrWhiteSpace(recipientId);

            }
            catch
            {
            }

            return false;
        }

        private string CreateRecipientIdFromVatId(string countryCode, string vatId)
        {
            if (string.IsNullOrWhiteSpace(vatId))
            {
                return null;
            }

            // For example, country "NL" with VAT number "NL 1234.56.789.B01" is stripped to
            // "NL123456789B01" and gives "NL:VAT:NL123456789B01".
            vatId = vatId.StripAllNonAlphanumericChars();

            return countryCode + ":VAT:" + vatId;
        }

        private string CreateRecipientIdFromKvkNr(string countryCode, string kvkNr)
        {
            if (string.IsNullOrWhiteSpace(kvkNr))
            {
                return null;
            }

            kvkNr = kvkNr.StripAllNonAlphanumericChars();

            // A trade register id is built only for "NL"; other countries get null.
            if (countryCode == "NL")
            {
                return countryCode + ":KVK:" + kvkNr;
            }

            return null;
        }

        private string CreateRecipientIdFromOin(string countryCode, string oin)
        {
            if (string.IsNullOrWhiteSpace(oin))
            {
                return null;
            }

            // Nationale overheid.
            if (countryCode != "NL")
            {
                return null;
            }

            oin = oin.StripAllNonAlphanumericChars();

            // Zie: https://nl.wikipedia.org/wiki/Overheidsidentificatienummer.
            return "NL:OINO:" + oin;
        }

        private void ThrowException(string error)
        {
            throw new InvalidOperationException(error);
        }

        #endregion
    }
}
