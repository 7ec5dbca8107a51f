/*
 * Connects the program to Exact Online over OAuth, then uses that connection to list divisions,
 * upload final invoices as XML and read paged REST lists. The client settings, the authorization
 * code and both tokens live in static fields that ReadConfigurationSettings reloads from
 * configuration, decrypting the code and tokens. Each new code or token is therefore written back
 * encrypted with SetLocalSetting before anything rereads the settings. InitExactOnline chains the
 * token steps together. GetDivision and UploadInvoiceToExactOnline fall back on it when the
 * current credentials fail, while ReadList falls back on RefreshToken. Most failures are caught
 * and turned into cleared credentials, a false result, a log entry or an error dialog, but
 * ReadList lets its errors propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Norlania.Library.Crypto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Modules
{
    public static class ExactOnlineService
    {
        #region Variables

        /// <summary>
        /// Client settings that ReadConfigurationSettings reads from configuration unencrypted.
        /// </summary>
        private static string _clientId;
        private static string _redirectUri;
        private static string _clientSecret;

        /// <summary>
        /// These credentials are shared by every method. ReadConfigurationSettings overwrites them
        /// from the stored, encrypted settings, so a value set only in memory is lost at the next
        /// reread.
        /// </summary>
        private static string _refreshToken;
        private static string _accessToken;
        private static string _code;

        #endregion

        #region Constants

        // The office setting ExactOnlineUrl may point at another Exact Online address.
        private static string ExactOnlineUri => Configuration.Instance.GetSettingAsString("ExactOnlineUrl", "https://start.exactonline.nl").TrimEnd('/');
        /// <summary>
        /// Paths appended to ExactOnlineUri. The OAuth pair serves the login dialog and both token
        /// grants.
        /// </summary>
        private const string AuthenticationRequestUri = "/api/oauth2/auth";
        private const string TokenRequestUri = "/api/oauth2/token";
        private const string DivisionListUri = "/docs/XMLDivisions.aspx";
        private const string UploadUri = "/docs/XMLUpload.aspx";
        private const string RestApiUri = "/api/v1/";
        /// <summary>
        /// Used by UploadInvoicesToExactOnlineApi. In each Messages element it takes the first
        /// Message, whose type attribute must equal "2" or the upload counts as failed; the text of
        /// that Message's Description becomes the reason.
        /// </summary>
        private const string SuccessResultRequery = "2";
        private const string NameAttributeResultRequery = "type";
        private const string NameElementResultRequery = "Messages";
        private const string NameNodeResultRequery = "Message";
        private const string AttributeDescriptionResultRequery = "Description";

        #endregion

        /// <summary>
        /// Filled by LoadDivisionFromExactService, which replaces it with a new list on every call.
        /// After a failed load it holds only the divisions parsed before the failure.
        /// </summary>
        public static List<Exact.ExactOnlineDivision> listExactOnlineDivision;

        /// <summary>
        /// This single instance decrypts the code and tokens when settings are read and encrypts
        /// them before they are stored.
        /// </summary>
        private static readonly StringEncryption StringEncryption = new StringEncryption();

        #region Private Functions

        /// <summary>
        /// Reloads all six fields. The code and both tokens are decrypted, while the client id,
        /// redirect URI and secret are used as stored.
        /// </summary>
        private static void ReadConfigurationSettings()
        {
            // Parameters
            _clientId = Configuration.Instance.GetSettingAsString("ExactOnlineClientId");
            _redirectUri = Configuration.Instance.GetSettingAsString("ExactOnlineRedirectUri");
            _clientSecret = Configuration.Instance.GetSettingAsString("ExactOnlineClientSecret");

            _code = StringEncryption.Decrypt(Configuration.Instance.GetSettingAsString("ExactOnlineCode"));
            _refreshToken = StringEncryption.Decrypt(Configuration.Instance.GetSettingAsString("ExactOnlineRefreshToken"));
            _accessToken = StringEncryption.Decrypt(Configuration.Instance.GetSettingAsString("ExactOnlineAccessToken"));
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// RefreshToken runs first, so an existing code only gets new tokens. A refused refresh
        /// leaves the code without tokens, and TokenRequest then exchanges that code. The login
        /// dialog and code exchange run only when no code is stored, for example after
        /// ClearFields(true) because Exact refused the code as well.
        /// </summary>
        public static void InitExactOnline()
        {
            ReadConfigurationSettings();
            RefreshToken();
            TokenRequest();

            // The code is checked only after both token steps, because TokenRequest clears it when
            // its exchange ends in a WebException.
            if (string.IsNullOrEmpty(_code))
            {
                AuthenticationRequest();
                TokenRequest();
            }
        }

        /// <summary>
        /// Opens the login dialog only when no code is known. The code arrives through
        /// OnGetExactOnlineCode, not as a return value.
        /// </summary>
        private static void AuthenticationRequest()
        {
            try
            {
                if (string.IsNullOrEmpty(_code))
                {
                    // The client id and redirect URI go into the query string as stored, without
                    // escaping.
                    var uri = $"?client_id={_clientId}&redirect_uri={_redirectUri}&response_type=code&force_login=0";

                    var form = new ExactOnlineLoginForm(ExactOnlineUri + AuthenticationRequestUri + uri);
                    form.GetCodeExactOnline += OnGetExactOnlineCode;

                    // ShowDialog blocks until the form closes, so whatever the form reported
                    // through the event by then has already been stored.
                    form.ShowDialog();
                }
            }
            catch (WebException)
            {
                // A WebException here also erases the stored code and tokens.
                ClearFields(true);
            }
        }

        private static void OnGetExactOnlineCode(string code)
        {
            // The code is stored encrypted as well as kept in memory; otherwise the next
            // ReadConfigurationSettings would overwrite _code with the old setting.
            _code = code;
            Configuration.Instance.SetLocalSetting("ExactOnlineCode", StringEncryption.Encrypt(_code));
        }

        /// <summary>
        /// With fullClear the stored code is erased too, so the next InitExactOnline opens the
        /// login dialog. Without it only the tokens are cleared, and TokenRequest can exchange the
        /// kept code again.
        /// </summary>
        public static void ClearFields(bool fullClear)
        {
            if (fullClear)
            {
                _code = string.Empty;
                Configuration.Instance.SetLocalSetting("ExactOnlineCode", _code);
            }
            _refreshToken = string.Empty;
            _accessToken = string.Empty;

            Configuration.Instance.SetLocalSetting("ExactOnlineRefreshToken", _refreshToken);
            Configuration.Instance.SetLocalSetting("ExactOnlineAccessToken", _accessToken);

            // Rereads the settings so the fields match what was just stored.
            ReadConfigurationSettings();
        }

        /// <summary>
        /// Exchanges the authorization code for tokens only when both tokens are empty, so after a
        /// successful RefreshToken it sends nothing.
        /// </summary>
        private static void TokenRequest()
        {
            ReadConfigurationSettings();

            if (string.IsNullOrEmpty(_code))
            {
                return;
            }

            try
            {
                if (string.IsNullOrEmpty(_accessToken) && string.IsNullOrEmpty(_refreshToken))
                {
                    var request = WebRequest.Create(ExactOnlineUri + TokenRequestUri);

                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";

                    // The stored code is unescaped first, so a code saved as "a%2Fb" is sent as
                    // "a/b"; the other values are inserted as they stand.
                    var body = $"code={Uri.UnescapeDataString(_code)}&redirect_uri={_redirectUri}&grant_type=authorization_code&client_id={_clientId}&client_secret={_clientSecret}";

                    byte[] byteArray = Encoding.UTF8.GetBytes(body);

                    // Set the ContentLength property of the WebRequest.
                    request.ContentLength = byteArray.Length;

                    // Write the request stream.
                    using (var dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                        dataStream.Close();
                    }

                    // GetResponse throws a WebException for an error status, which ends in the
                    // catch below. A non-error status other than OK or Accepted leaves the tokens
                    // unchanged.
                    var response = (HttpWebResponse)request.GetResponse();
                    if (response.StatusCode == HttpStatusCode.OK ||
                        response.StatusCode == HttpStatusCode.Accepted)
                    {
                        var dataStream = response.GetResponseStream();
                        var reader = new StreamReader(dataStream);
                        var responseString = reader.ReadToEnd();

                        var exactOnlineRefreshToken = JsonConvert.DeserializeObject<ExactOnlineRefreshToken>(responseString);

                        // Both tokens are kept in memory and also written back encrypted, so later
                        // rereads of the settings return them.
                        _refreshToken = exactOnlineRefreshToken.RefreshToken;
                        _accessToken = exactOnlineRefreshToken.AccessToken;

                        Configuration.Instance.SetLocalSetting("ExactOnlineRefreshToken", StringEncryption.Encrypt(_refreshToken));
                        Configuration.Instance.SetLocalSetting("ExactOnlineAccessToken", StringEncryption.Encrypt(_accessToken));

                        reader.Close();
                        dataStream.Close();
                    }
                    response.Close();
                }
            }
            catch (WebException)
            {
                // Any WebException, whether a refused code or a network failure, erases the stored
                // code and forces a new login on the next InitExactOnline.
                ClearFields(true);
            }
        }

        /// <summary>
        /// Uses the refresh-token grant. Without a stored code it does nothing, so it cannot
        /// restore a fully cleared session.
        /// </summary>
        public static void RefreshToken()
        {
            ReadConfigurationSettings();

            if (string.IsNullOrEmpty(_code))
            {
                return;
            }

            try
            {
                var request = WebRequest.Create(ExactOnlineUri + TokenRequestUri);

                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // When no refresh token is stored, the body carries an empty refresh_token value
                // and is still sent.
                var body = $"refresh_token={_refreshToken}&grant_type=refresh_token&client_id={_clientId}&client_secret={_clientSecret}";

                byte[] byteArray = Encoding.UTF8.GetBytes(body);

                // Set the ContentLength property of the WebRequest.
                request.ContentLength = byteArray.Length;

                // Write the request stream.
                using (var dataStream = request.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Close();
                }

                var response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK ||
                    response.StatusCode == HttpStatusCode.Accepted)
                {
                    using (var dataStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(dataStream))
                        {
                            var responseString = reader.ReadToEnd();

                            var exactOnlineRefreshToken = JsonConvert.DeserializeObject<ExactOnlineRefreshToken>(responseString);

                            // The refresh token and the access token from the response both
                            // replace the stored pair.
                            _refreshToken = exactOnlineRefreshToken.RefreshToken;
                            _accessToken = exactOnlineRefreshToken.AccessToken;

                            Configuration.Instance.SetLocalSetting("ExactOnlineRefreshToken", StringEncryption.Encrypt(_refreshToken));
                            Configuration.Instance.SetLocalSetting("ExactOnlineAccessToken", StringEncryption.Encrypt(_accessToken));

                            reader.Close();
                        }
                        dataStream.Close();
                    }
                }
            }
            catch (WebException)
            {
                // A failed refresh clears only the tokens and keeps the code, which lets the
                // following TokenRequest in InitExactOnline exchange that code.
                ClearFields(false);
            }
        }

        /// <summary>
        /// Tries once with the current token. Only when the access token is blank afterwards, for
        /// example after the load's fallback refresh failed and cleared it, does it run the full
        /// InitExactOnline and load again.
        /// </summary>
        public static void GetDivision()
        {
            LoadDivisionFromExactService();

            if (string.IsNullOrWhiteSpace(_accessToken))
            {
                InitExactOnline();
                LoadDivisionFromExactService();
            }
        }

        /// <summary>
        /// Checks only that the four settings are present, not that Exact accepts them or that a
        /// code or token exists.
        /// </summary>
        public static bool ValidSettings()
        {
            return (!string.IsNullOrWhiteSpace(Configuration.Instance.GetSettingAsString("ExactOnlineClientId")) &&
                    !string.IsNullOrWhiteSpace(Configuration.Instance.GetSettingAsString("ExactOnlineClientSecret")) &&
                    !string.IsNullOrWhiteSpace(Configuration.Instance.GetSettingAsString("ExactOnlineRedirectUri")) &&
                    !string.IsNullOrWhiteSpace(Configuration.Instance.GetSettingAsString("ExactOnlineDivision")));
        }

        private static void LoadDivisionFromExactService()
        {
            // The list is replaced before anything else, so callers see an empty or partial list,
            // never the previous one, when no code exists or the load fails.
            listExactOnlineDivision = new List<Exact.ExactOnlineDivision>();

            ReadConfigurationSettings();

            if (string.IsNullOrWhiteSpace(_code))
            {
                return;
            }

            try
            {
                var request = WebRequest.Create(ExactOnlineUri + DivisionListUri);

                request.Method = "GET";
                // The access token is sent as it is, so an empty one still produces a request.
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + _accessToken);

                var response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The using block ensures the stream is automatically
                    // closed.
                    using (var dataStream = response.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (var reader = new StreamReader(dataStream))
                        {
                            // Read the content.
                            var responseFination = reader.ReadToEnd();
                            var xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(responseFination);

                            var xmlRoot = xmlDocument.DocumentElement;
                            // Each child of the root becomes one division, built from its Code
                            // attribute and the text of its first child node. If there are three
                            // children and the second lacks Code, the first is added, the missing
                            // attribute throws, and the list keeps one entry.
                            foreach (XmlNode childXml in xmlRoot.ChildNodes)
                            {
                                var exactOnlineDivision = new Exact.ExactOnlineDivision();
                                exactOnlineDivision.Code = childXml.Attributes["Code"].Value;
                                exactOnlineDivision.Description = childXml.ChildNodes[0].InnerText;
                                listExactOnlineDivision.Add(exactOnlineDivision);
                            }

                            reader.Close();
                        }
                        dataStream.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, parsing included, triggers a token refresh but no second load;
                // GetDivision performs the retry.
                RefreshToken();
            }
        }

        /// <summary>
        /// Uses the in-memory access token without rereading settings. It returns true only for
        /// status 200, and any exception, such as a refused token, gives false.
        /// </summary>
        private static bool TestConnection()
        {
            try
            {
                var request = WebRequest.Create(ExactOnlineUri + DivisionListUri);
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + _accessToken);
                request.Method = "GET";
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        public static void UploadInvoiceToExactOnline(FinalInvoice invoice)
        {
            ReadConfigurationSettings();
            // Without the four required settings the invoice is skipped, with no log entry or
            // message.
            if (ValidSettings())
            {
                // A missing code or a failed connection test triggers the full token flow, which
                // may open the login dialog.
                if (string.IsNullOrWhiteSpace(_code) || !TestConnection())
                {
                    InitExactOnline();
                }
                string message;
                bool versionOfExsistingInvoice = false;

                // Checked again after InitExactOnline, because that flow may have cleared the code
                // or the user may not have logged in.
                if (string.IsNullOrWhiteSpace(_code))
                {
                    message = $"Kan declaratie {invoice.Number} niet uploaden naar Exact Online.{Environment.NewLine}Codes zijn niet correct en is niet bekend bij Exact Online.";

                    LogLogic.LogError(LogLogic.Component.ExactOnlineService, message);
                    // Marks that the error dialog below must be shown; every failure path below
                    // sets this flag.
                    versionOfExsistingInvoice = true;
                }
                else
                {
                    try
                    {
                        // An invoice without lines is left out silently, with no upload, log entry
                        // or dialog.
                        if (!invoice.GetAllLines().Any())
                        {
                            return;
                        }

                        var exportClass = new ExportInvoicesToExactOnline();
                        var listInvoice = new List<FinalInvoice> { invoice };

                        // The export class turns the one-invoice list into the XML document that
                        // is posted.
                        var doc = exportClass.PrepareXmlDocument(listInvoice);

                        if (UploadInvoicesToExactOnlineApi(doc, out message))
                        {
                            LogLogic.LogInfo(LogLogic.Component.ExactOnlineService, $"Declaratie {invoice.Number} verstuurd naar Exact Online.");
                        }
                        else
                        {
                            message = $"Kan declaratie {invoice.Number} niet uploaden naar Exact Online.{Environment.NewLine}{message}";

                            LogLogic.LogError(LogLogic.Component.ExactOnlineService, message);
                            versionOfExsistingInvoice = true;
                        }
                    }
                    catch (Exception exception)
                    {
                        LogLogic.LogError(LogLogic.Component.ExactOnlineService, string.Join(Environment.NewLine, $"Kan declaratie {invoice.Number} niet uploaden naar Exact Online.", $"Foutmelding: {exception.Message}"));
                        versionOfExsistingInvoice = true;
                    }
                }

                if (versionOfExsistingInvoice)
                {
                    // A single dialog covers every kind of failure; the details appear only in the
                    // log.
                    MessageBox.Show(
                        $"Kan declaratie {invoice.Number} niet uploaden naar Exact Online.{Environment.NewLine}Zie het logboek in het instellingenscherm voor meer details.",
                        "Kan declaratie niet uploaden naar Exact Online.",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Posts the document to the XML upload endpoint as GLTransactions for the chosen division.
        /// The outcome comes back through the return value and message, and any exception becomes
        /// false with the exception's message.
        /// </summary>
        private static bool UploadInvoicesToExactOnlineApi(XmlDocument document, out string message)
        {
            try
            {
                string division = Configuration.Instance.GetSettingAsString("ExactOnlineDivision");

                if (string.IsNullOrWhiteSpace(division))
                {
                    message = "Niet geselecteerd division code.";
                    return false;
                }

                // The division setting is expected to start with the code followed by a space, so
                // "123456 Main office" gives "123456". With no space, IndexOf returns -1,
                // Substring throws, and the catch returns false with that exception's message.
                int indexOfFirstWhitespace = division.IndexOf(" ");

                ReadConfigurationSettings();

                var request = WebRequest.Create(ExactOnlineUri + UploadUri + $"?Topic=GLTransactions&_Division_={division.Substring(0, indexOfFirstWhitespace)}");
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + _accessToken);
                request.Method = "POST";

                // The XML text is encoded with Encoding.Default, and ContentLength is set from the
                // byte count rather than the character count.
                byte[] byteArray = Encoding.Default.GetBytes(document.OuterXml);
                request.ContentLength = byteArray.Length;

                using (var dataStream = request.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                    dataStream.Close();
                }

                var response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK ||
                    response.StatusCode == HttpStatusCode.Accepted)
                {
                    // The using block ensures the stream is automatically
                    // closed.
                    using (var dataStream = response.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (var reader = new StreamReader(dataStream))
                        {
                            // Read the content.
                            var responseFromExactOnline = reader.ReadToEnd();
                            var xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(responseFromExactOnline);

                            var xmlRoot = xmlDocument.DocumentElement;
                            // Only the first Message in each Messages element is examined. Its
                            // Description is read before the type check, so a Message without one
                            // throws and the upload counts as failed.
                            var messages = xmlRoot.SelectNodes(NameElementResultRequery);
                            foreach (XmlNode childNode in messages)
                            {
                                var childXmlNode = childNode.SelectNodes(NameNodeResultRequery)[0].Attributes;
                                var resultMessage = childNode.SelectNodes(NameNodeResultRequery)[0].SelectNodes(AttributeDescriptionResultRequery)[0].FirstChild.Value;

                                foreach (XmlAttribute attrib in childXmlNode)
                                {
                                    if (attrib.Name == NameAttributeResultRequery && attrib.Value != SuccessResultRequery)
                                    {
                                        message = resultMessage;
                                        return false;
                                    }
                                }
                            }

                            reader.Close();
                        }
                        dataStream.Close();
                    }
                }
                // Reaching this point means no examined message had a type other than "2"; an
                // empty message goes with success.
                message = string.Empty;
                return true;
            }
            catch (Exception exception)
            {
                message = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads a list of the REST API of the chosen division, for example
        /// "read/financial/ReceivablesList?$select=EntryNumber,Amount". Exact Online answers a page at a
        /// time and names the next page in __next.
        /// </summary>
        public static List<JToken> ReadList(string resource)
        {
            ReadConfigurationSettings();
            // A failed test only triggers a token refresh, not the login flow, and the connection
            // is not tested again.
            if (!TestConnection())
            {
                RefreshToken();
            }

            string division = Configuration.Instance.GetSettingAsString("ExactOnlineDivision");
            // Takes the division code before the first space, as the upload does. A setting
            // without a space makes Substring throw, and nothing here catches that exception.
            string uri = ExactOnlineUri + RestApiUri + division.Substring(0, division.IndexOf(" ")) + "/" + resource;
            var rows = new List<JToken>();
            // Follows pages until one has no __next. Indexing a missing key gives null, and the
            // cast turns it into a null string, which ends the loop.
            while (!string.IsNullOrEmpty(uri))
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + _accessToken);
                request.Accept = "application/json";

                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // The rows sit under d.results. Network and parse errors propagate to the
                    // caller.
                    JToken data = JObject.Parse(reader.ReadToEnd())["d"];
                    rows.AddRange(data["results"]);
                    uri = (string)data["__next"];
                }
            }
            return rows;
        }

        #endregion
    }
}
