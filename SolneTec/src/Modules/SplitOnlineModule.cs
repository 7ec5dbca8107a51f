/*
 * Talks to the Split-Online web API over HTTP, using XML bodies and a base address and API token
 * read from the office configuration. XDocumentCreateNewCalculation turns a case, debtor, creditor
 * and children into a relation document in the SIVI namespace. If anonymizing is on, each person
 * is first replaced by an anonymized copy. SendXml posts that document and returns the address the
 * service gives back for opening the new calculation. GetCalculationsByCase posts a smaller
 * document holding only the case number and reads back calculation numbers and references. The
 * token and the anonymizing flag are cached in static fields shared by all callers, and every URL
 * is rebuilt from the current settings each time it is read.
 */
using Norlania.Library;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using HtmlAgilityPack;
using Internationalization;
using Ookii.Dialogs.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Modules
{
    public class SplitOnlineModule
    {
        /// <summary>
        /// Cached token. It is null until ApiKey is first read and is then kept for the life of the
        /// process unless the setter replaces it.
        /// </summary>
        static string _apiKey;
        /// <summary>
        /// Nullable so that "not loaded yet" is distinct from a stored false.
        /// </summary>
        static bool? _anonimizeClientData;

        public static string ServiceUrl
        {
            get
            {
                // The office setting SplitOnlineUrl may point at another Split-Online address.
                return Configuration.Instance.GetSettingAsString("SplitOnlineUrl", "https://www.split-online.nl").TrimEnd('/');
            }
        }

        public static string ApiUrlCreateNewCalculation
        {
            get
            {
                // The token travels as a query-string parameter. SendXml posts to this URL, and
                // TestApiKey sends a GET to the same URL to check the token.
                return ServiceUrl + "/api/dossiers?token=" + ApiKey;
            }
        }

        public static string ApiUrlGetCalculations
        {
            get
            {
                return ServiceUrl + "/api/dossiers/dossiernummers?token=" + ApiKey;
            }
        }

        public static string ApiUrlOpenCalculation(string id)
        {
            // Unlike the API URLs, this one carries no token, and id is appended exactly as given.
            return ServiceUrl + "/personalias/open?id=" + id;
        }

        public static string ApiKey
        {
            get
            {
                // The first read loads the setting and later reads return the cache, so a setting
                // changed elsewhere is not seen until the setter runs.
                if (_apiKey == null)
                {
                    _apiKey = Configuration.Instance.GetSettingAsString("SplitOnlineApiKey");
                }
                return _apiKey;
            }
            set
            {
                // The value is trimmed before comparing, so a value that differs only by
                // surrounding spaces counts as unchanged and causes no configuration write.
                var trimmedValue = value.Trim();
                if (trimmedValue == _apiKey)
                {
                    return;
                }

                _apiKey = trimmedValue;
                Configuration.Instance.SetOfficeSetting("SplitOnlineApiKey", _apiKey);
            }
        }

        public static bool AnonimizeClientData
        {
            get
            {
                if (!_anonimizeClientData.HasValue)
                {
                    // Defaults to true when the setting is absent, so client data is anonymized
                    // unless the office turns this off.
                    _anonimizeClientData = Configuration.Instance.GetSettingAsBoolean("SplitOnlineAnonimizing", true);
                }
                return _anonimizeClientData.Value;
            }
            set
            {
                // Cache and persisted setting are updated together so the getter never disagrees
                // with the stored value.
                _anonimizeClientData = value;
                Configuration.Instance.SetOfficeSetting("SplitOnlineAnonimizing", value);
            }
        }

        /// <summary>
        /// Only the case number is sent, as AL_CPREF, which is the same value the create request
        /// writes into AL_CPREF.
        /// </summary>
        public static XDocument XDocumentGetCalculationsByCaseNumberRequest(Case c)
        {
            var root = new XElement(XNamespace.Get("http://schemas.sivi.org/AFD/Relatiebericht/2014/7/1") + "Relatiedocument");

            var relatiemantel = new XElement("Relatiemantel");
            var al = new XElement("AL");
            var al_cpref = new XElement("AL_CPREF", c.Number);
            al.Add(al_cpref);
            relatiemantel.Add(al);
            root.Add(relatiemantel);

            return new XDocument(new XDeclaration("1.0","utf-8","yes"), root);
        }

        /// <summary>
        /// c may be null, and then no AL block is written; debtor and creditor are optional too.
        /// children must be a non-null list, because it is enumerated directly.
        /// </summary>
        public static XDocument XDocumentCreateNewCalculation(Case c, Client debtor, Client creditor, List<Client> children)
        {
            var root = new XElement(XNamespace.Get("http://schemas.sivi.org/AFD/Relatiebericht/2014/7/1") + "Relatiedocument");

            var relatiemantel = new XElement("Relatiemantel");
            if (c != null)
            {
                // AL_COREF holds the case number when anonymizing is on and the case name
                // otherwise, so the name is sent only when anonymizing is off. AL_CPREF is always
                // the number.
                relatiemantel.Add(new XElement("AL",
                                            new XElement("AL_COREF", AnonimizeClientData ? c.Number : c.Name),
                                            new XElement("AL_CPREF", c.Number),
                                            new XElement("AL_APPLNM", "Ixmemex"),
                                            new XElement("AL_APPLVS", GlobalVariables.AppVersion)
                                        )
                );
            }
            
            // Debtor and creditor each get sequence number 1, under their own codes VP and SP.
            if (debtor != null)
                relatiemantel.Add(CreateRelationElement("VP", 1, debtor));
            if (creditor != null)
                relatiemantel.Add(CreateRelationElement("SP", 1, creditor));
            // Children are numbered from 1 in list order: three children give KN elements with
            // KN_VOLGNUM 1, 2 and 3.
            int counter = 0;
            foreach (var child in children)
            {
                counter++;
                relatiemantel.Add(CreateRelationElement("KN", counter, child));
            }

            root.Add(relatiemantel);

            return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);
        }

        /// <summary>
        /// entity is both the element name and the prefix of every field name, so "SP" yields
        /// SP_ANAAM, SP_BSNR and so on. It is also written as the value of the _ENTITEI field.
        /// </summary>
        private static XElement CreateRelationElement(string entity, int counter, Client person)
        {
            // The anonymized copy replaces person before any field is read, so every value below
            // comes from that copy.
            if (AnonimizeClientData)
            {
                person = person.Anonimize();
            }

            // FirstName is split into the part TillFirstSpace returns and the trimmed remainder
            // after that part, which go to _EERSTVN and _TWEEVN.
            string firstName = StringTools.TillFirstSpace(person.FirstName);
            string secondName = StringTools.RemoveStart(person.FirstName, firstName).Trim();
            // Written as the constant 0 in every relation element.
            int vrwrkcd = 0;

            return new XElement(entity,
                                new XElement(entity + "_ENTITEI", entity),
                                new XElement(entity + "_VRWRKCD", vrwrkcd),
                                new XElement(entity + "_VOLGNUM", counter),
                                new XElement(entity + "_ANAAM", person.Surname),
                                new XElement(entity + "_RNAAM", person.CallName),
                                new XElement(entity + "_EERSTVN", firstName),
                                new XElement(entity + "_TWEEVN", secondName),
                                new XElement(entity + "_VOORV", person.LastNamePrefix),
                                new XElement(entity + "_VOORL", person.Initials),
                                new XElement(entity + "_BSNR", person.SocialSecurityNumber),
                                new XElement(entity + "_GEBDAT", GetValidDateString(person.BirthDate)),
                                new XElement(entity + "_STRAAT", person.StreetName),
                                new XElement(entity + "_HUISNR", person.HouseNumberWithoutSuffix),
                                new XElement(entity + "_TOEVOEG", person.HouseNumberSuffix),
                                new XElement(entity + "_PLAATS", person.City),
                                new XElement(entity + "_PCODE", person.PostalCode),
                                new XElement(entity + "_TELNUM", person.GetFirstPhoneOrMobileNumber()),
                                new XElement(entity + "_EMAIL", person.GetFirstEmailAddress()),
                                new XElement(entity + "_GESLACH", person.Gender.MV)
                            );
        }

        static string GetValidDateString(DateTime date)
        {
            // Birth dates go out as text in the compact yyyyMMdd pattern.
            return NorlaniaToStringConverter.DateToString(date, "yyyyMMdd");
        }

        /// <summary>
        /// Returns true only on HTTP 201 Created, with caseOpenUrl taken from the Location header.
        /// On false, errorMessage holds the status description or an exception message. Both out
        /// values start as empty strings.
        /// </summary>
        public static bool SendXml(XDocument doc, out string caseOpenUrl, out string errorMessage)
        {
            caseOpenUrl = String.Empty;
            errorMessage = String.Empty;

            var request = (HttpWebRequest)WebRequest.Create(ApiUrlCreateNewCalculation);
            request.ContentType = "application/xml";
            // ContentLength is set from the UTF-8 byte count, not the character count, and must be
            // set before the request stream is opened.
            byte[] postData = Encoding.UTF8.GetBytes(doc.ToString());

            request.Method = "POST";
            request.ContentLength = postData.Length;

            try
            {
                var stream = request.GetRequestStream();
                stream.Write(postData, 0, postData.Length);
                stream.Close();

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // HttpWebRequest throws WebException for error statuses, so only other success
                    // codes, such as 200, reach the failure path below.
                    if (response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var location = response.Headers["Location"];
                        caseOpenUrl = location;
                        return true;
                    }

                    errorMessage = response.StatusDescription;
                    return false;
                }
            }
            catch (WebException e) when (e.Status == WebExceptionStatus.NameResolutionFailure)
            {
                errorMessage = I.T("Om gebruik te maken van de koppeling met Split-Online is een internetverbinding noodzakelijk.");
                return false;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// One calculation found for a case: its number and the reference the service returns with
        /// it.
        /// </summary>
        public class Calculation
        {
            public string Number { get; set; }
            public string Reference { get; set; }
        }

        /// <summary>
        /// A WebException returns the list as it stands, which is normally empty. Other exceptions,
        /// such as an XmlException on a malformed response, reach the caller.
        /// </summary>
        public static IList<Calculation> GetCalculationsByCase(Case c)
        {
            var doc = XDocumentGetCalculationsByCaseNumberRequest(c);
            var request = (HttpWebRequest)WebRequest.Create(ApiUrlGetCalculations);
            request.ContentType = "application/xml";
            // Accept asks for XML because the response is loaded into an XmlDocument below.
            request.Accept = "application/xml";
            byte[] postData = Encoding.UTF8.GetBytes(doc.ToString());

            request.Method = "POST";
            request.ContentLength = postData.Length;

            List<Calculation> calculations = new List<Calculation>();

            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(postData, 0, postData.Length);
                    stream.Close();
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var xml = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities that
                    // the response refers to.
                    xml.XmlResolver = null;
                    xml.Load(reader);
                    // Matches RC elements by tag name at any depth in the response.
                    var nodeList = xml.GetElementsByTagName("RC");

                    if (nodeList == null)
                    {
                        return calculations;
                    }

                    foreach (XmlNode node in nodeList)
                    {
                        // An RC node is kept only if RC_NUMMER has text. Reference stays null when
                        // RC_ENTREF is missing.
                        var number = node["RC_NUMMER"]?.InnerText;
                        var reference = node["RC_ENTREF"]?.InnerText;

                        if (!string.IsNullOrEmpty(number))
                        {
                            calculations.Add(new Calculation()
                            {
                                Number = number,
                                Reference = reference
                            });
                        }
                    }
                }
            }
            catch (WebException)
            {
                return calculations;
            }

            return calculations;
        }

        /// <summary>
        /// Sends a GET with the current token to the create-dossier URL, and only a 200 response
        /// counts as a valid key. Exceptions other than WebException reach the caller.
        /// </summary>
        public static bool TestApiKey(out string errorMessage)
        {
            errorMessage = String.Empty;

            var request = (HttpWebRequest)WebRequest.Create(ApiUrlCreateNewCalculation);
            request.Method = "GET";

            try
            {
                // Error statuses arrive as a WebException and end in the catch block with its
                // message.
                var response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }

                errorMessage = response.StatusDescription;
                return false;
            }
            catch (WebException e)
            {
                errorMessage = e.Message;
                return false;
            }
        }
    }
}
