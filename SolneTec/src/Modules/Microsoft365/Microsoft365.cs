/*
 * Keeps a Microsoft Graph OAuth session for file and site access on this computer. The constructor
 * loads stored tokens from the settings. LoginIfNeeded reloads them when they are missing or
 * expired, runs the interactive Login when nothing is stored, and refreshes an expired access
 * token. Login opens the authorize page in the browser with a random state and waits for a hub
 * service to deliver the tokens. RefreshAccessToken posts the refresh token to the token endpoint.
 * Login, Logout and RefreshAccessToken each write the session back to the local settings, so the
 * field and the stored values stay in step.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using SolneTec.BusinessLayer;
using SolneTec.Modules.OAuth;

namespace SolneTec.Modules.Microsoft365
{
    public class Microsoft365
    {
        private string _applicationId = "<APPLICATION_ID>";
        private string _applicationSecret = "<APPLICATION_SECRET>";
        /// <summary>
        /// The same redirect URL goes into both the authorize query and the refresh form.
        /// </summary>
        private string _redirectUrl = "https://hub.example/microsoft";
        // The office setting Microsoft365LoginUrl may point at another sign-in address.
        private static string LoginUrl => Configuration.Instance.GetSettingAsString("Microsoft365LoginUrl", "https://login.microsoftonline.com").TrimEnd('/');

        public readonly List<string> GraphPermissions = new List<string>()
        {
            "Files.Read",
            "Files.Read.All",
            "Files.ReadWrite",
            "Files.ReadWrite.All",
            "Sites.Read.All",
            "Sites.ReadWrite.All"
        };

        public Microsoft365()
        {
            ReadSessionFromDatabase();
        }

        public void LoginIfNeeded()
        {
            if (_session == null || _session.SessionIsExpired)
            {
                // Nog eens proberen misschien, waarschijnlijk kan het ophalen wel.
                ReadSessionFromDatabase();
            }
            // Login is run only when no stored access token exists; an expired but stored session
            // goes to the refresh step below instead.
            if (_session == null)
            {
                Login();
            }
            // After Login returns false the session can still be null here; callers then see
            // NotConnected through LoginSuccesfull.
            if (_session != null && _session.SessionIsExpired)
            {
                RefreshAccessToken();
            }
        }

        /// <summary>
        /// Opens a browser at the Azure login page and tries to connect to the MicrosoftHub.
        /// </summary>
        /// <returns>true on success, false otherwise.</returns>
        public bool Login()
        {
            // The random state goes into the authorize URL and is also the key the hub uses to
            // hand back this login's tokens.
            _oAuthState = StringTools.RandomAlfaNumericString();
            OpenMicrosoftLoginPage();
            // The server gets the tokens.
            IxmemexHubGetTokens getTokens = new IxmemexHubGetTokens("microsoft", _oAuthState);
            // Blocks for up to 15 minutes while the user signs in; on timeout or failure the
            // previous session is left as it was.
            bool didGetTokens = getTokens.TryGetTokens(out string accessToken, out string refreshToken, TimeSpan.FromMinutes(15.0));
            if (!didGetTokens)
                return false;
            _session = new Session
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken
            };

            // No expiry comes back with these tokens, so one hour (3600 seconds) from now is
            // assumed.
            int expiresInSeconds = (int)TimeSpan.FromHours(1).TotalSeconds;
            _session.SetExpiresAtBasedOnSeconds(expiresInSeconds);
            StoreSessionInDatabase();

            return true;
        }

        public void Logout()
        {
            _session = null;
            // Storing a null session writes empty strings, which ReadSessionFromDatabase later
            // reads as "no session".
            StoreSessionInDatabase();
        }

        private string _oAuthState;

        private Session _session;

        private void OpenMicrosoftLoginPage()
        {
            string url = new UriBuilder(LoginUrl + "/common/oauth2/v2.0/authorize")
            {
                Query = UriQueryForLogin()
            }.Uri.ToString();
            Process.Start(url);
        }

        private string UriQueryForLogin()
        {
            return HttpTools.CreateUriQueryString(new Dictionary<string, string>()
            {
                { "client_id", _applicationId },
                { "redirect_uri", _redirectUrl },
                { "response_type", "code" },
                { "response_mode", "query" },
                { "scope", GraphScopeString },
                { "state", _oAuthState }
            });
        }

        /// <summary>
        /// Geeft de permissions inclusief permissions die nodig zijn om problemen voor te komen.
        /// </summary>
        private string GraphScopeString
        {
            get
            {
                // offline_access asks for a refresh token, which RefreshAccessToken needs.
                return "openid offline_access " + GraphPermissionsScopeString;
            }
        }

        private string GraphPermissionsScopeString
        {
            get
            {
                return StringTools.JoinSkipEmpty(GraphPermissionsScope, " ");
            }
        }

        private IEnumerable<string> GraphPermissionsScope
        {
            get
            {
                return GraphPermissions.Select(permission => "https://graph.microsoft.com/" + permission.ToLower());
            }
        }

        public OAuthLoginState LoginSuccesfull
        {
            get
            {
                // Expired is reported from the stored expiry time only; no call to Microsoft is
                // made here.
                if (_session != null)
                {
                    // We need to check if the access token expired.
                    if (_session.SessionIsExpired)
                    {
                        return OAuthLoginState.Expired;
                    }
                    return OAuthLoginState.Connected;
                }
                return OAuthLoginState.NotConnected;
            }
        }

        /// <summary>
        /// Since each computer needs to log in, this stores the sessions in the local settings.
        /// </summary>
        private void StoreSessionInDatabase()
        {
            // Empty strings stand for a missing session, matching the blank check in
            // ReadSessionFromDatabase.
            Configuration.Instance.SetLocalSetting("Microsoft365AccessToken", _session?.AccessToken ?? string.Empty);
            Configuration.Instance.SetLocalSetting("Microsoft365AccessTokenExpiresAtUtc", _session != null ? DateTools.ToIso8601String(_session.AccessTokenExpiresAtUtc) : string.Empty);
            Configuration.Instance.SetLocalSetting("Microsoft365RefreshToken", _session?.RefreshToken ?? string.Empty);
        }

        public void ReadSessionFromDatabase()
        {
            string accessToken = Configuration.Instance.GetSettingAsString("Microsoft365AccessToken");
            // A blank access token means no session, whatever the expiry and refresh settings
            // hold.
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                _session = null;
                return;
            }
            DateTools.TryParseIso8601String(Configuration.Instance.GetSettingAsString("Microsoft365AccessTokenExpiresAtUtc"), out DateTime accessTokenExpiresAtUtc);
            string refreshToken = Configuration.Instance.GetSettingAsString("Microsoft365RefreshToken");
            _session = new Session
            {
                AccessToken = accessToken,
                AccessTokenExpiresAtUtc = accessTokenExpiresAtUtc,
                RefreshToken = refreshToken
            };
        }

        /// <summary>
        /// Returns the token as it is, without checking expiry, so callers should run LoginIfNeeded
        /// first.
        /// </summary>
        public string AccessToken => _session?.AccessToken;

        /// <summary>
        /// Gets a new acces token from Microsoft, using a refresh token. This new token is stored in the database for later use.
        /// </summary>
        private void RefreshAccessToken()
        {
            // Reached only through LoginIfNeeded, which calls this only when a session exists.
            if (_session == null)
            {
                throw new NullReferenceException("Microsoft365.RefreshAccessToken: _session should not be null.");
            }
            if (string.IsNullOrWhiteSpace(_session.RefreshToken))
            {
                throw new InvalidOperationException("Microsoft365.RefreshAccessToken: RefreshToken should be set.");
            }

            var httpClient = GlobalMethods.HttpClient;
            var request = HttpRequestForRefreshingTokens();
            // Waits synchronously on the shared HttpClient.
            var response = httpClient.SendAsync(request).Result;
            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch
            {
                // Logs the status, the URL and the response body, then rethrows the original
                // exception, so the session and the stored settings stay unchanged.
                LogLogic.LogError(LogLogic.Component.Sharepoint, string.Format("Onverwachte status code '{0}' ontvangen van Microsoft.", response.StatusCode) +
                    Environment.NewLine + "URL: " + request.RequestUri +
                    Environment.NewLine + "Antwoord: " + response.Content.ReadAsStringAsync().Result);
                throw;
            }
            var responseJson = response.Content.ReadAsStringAsync().Result;
            var parsedResponse = JObject.Parse(responseJson);
            // If a field is missing, GetValue returns null and ToString throws before anything is
            // stored. The refresh token is replaced too, because the response carries a new one.
            _session.AccessToken = parsedResponse.GetValue("access_token").ToString();
            _session.RefreshToken = parsedResponse.GetValue("refresh_token").ToString();
            // expires_in is in seconds; for example, 3600 sets the expiry one hour ahead.
            int expiresInSeconds = int.Parse(parsedResponse.GetValue("expires_in").ToString());
            _session.SetExpiresAtBasedOnSeconds(expiresInSeconds);
            StoreSessionInDatabase();
        }

        private HttpRequestMessage HttpRequestForRefreshingTokens()
        {
            return new HttpRequestMessage(HttpMethod.Post, LoginUrl + "/common/oauth2/v2.0/token")
            {
                Content = FormContentForRefreshingTokens
            };
        }

        private FormUrlEncodedContent FormContentForRefreshingTokens
        {
            get
            {
                // Uses the same client id, scope and redirect URL as the login request, plus the
                // client secret.
                return new FormUrlEncodedContent(new Dictionary<string, string>()
                    {
                        { "grant_type", "refresh_token" },
                        { "refresh_token", _session.RefreshToken },
                        { "client_id", _applicationId },
                        { "client_secret", _applicationSecret },
                        { "scope", GraphScopeString },
                        { "redirect_uri", _redirectUrl }
                    });
            }
        }
    }
}
