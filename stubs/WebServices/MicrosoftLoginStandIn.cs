// Stand-in for Microsoft's sign-in (login.microsoftonline.com/common/oauth2/v2.0). Its authorize page signs the user in
// at once and leaves the tokens at the token hub under the sign-in's state, as the hub does after Microsoft's redirect;
// its token endpoint renews them for a refresh token it issued, when the application's id and secret are right.
using System;
using System.Collections.Generic;
using AccountingServices;
using Newtonsoft.Json.Linq;

namespace WebServices
{
	public class MicrosoftLoginStandIn
	{
		public const string Prefix = "/microsoftonline";

		private readonly TokenHubStandIn _hub;
		private readonly Dictionary<string, DateTime> _accessTokens = new Dictionary<string, DateTime>();
		private readonly HashSet<string> _refreshTokens = new HashSet<string>();

		/// <summary>The registered applications: client id and its secret.</summary>
		public readonly Dictionary<string, string> Applications = new Dictionary<string, string>();

		public TimeSpan Lifetime = TimeSpan.FromHours(1);

		public MicrosoftLoginStandIn(TokenHubStandIn hub)
		{
			_hub = hub;
		}

		/// <summary>A user signs in: new tokens.</summary>
		public (string AccessToken, string RefreshToken) SignIn()
		{
			lock (_refreshTokens)
			{
				string access = "ms-access-" + Guid.NewGuid().ToString("N"), refresh = "ms-refresh-" + Guid.NewGuid().ToString("N");
				_accessTokens[access] = DateTime.UtcNow.Add(Lifetime);
				_refreshTokens.Add(refresh);
				return (access, refresh);
			}
		}

		public bool IsValid(string accessToken)
		{
			lock (_refreshTokens)
				return accessToken != null && _accessTokens.TryGetValue(accessToken, out DateTime expires) && expires > DateTime.UtcNow;
		}

		internal Reply Handle(Request request)
		{
			string path = request.Path.Substring(Prefix.Length).ToLowerInvariant();
			if (path == "/common/oauth2/v2.0/authorize" && request.Method == "GET")
			{
				if (!Applications.ContainsKey(request.Query["client_id"] ?? ""))
					return Error("unauthorized_client", "Unknown application " + request.Query["client_id"]);
				var tokens = SignIn();
				_hub.Put(request.Query["state"], tokens.AccessToken, tokens.RefreshToken);
				return new Reply { ContentType = "text/html; charset=utf-8", Body = "<html><body>Aangemeld. U kunt dit venster sluiten.</body></html>" };
			}
			if (path == "/common/oauth2/v2.0/token" && request.Method == "POST")
			{
				var form = request.Form;
				if (!Applications.TryGetValue(form["client_id"] ?? "", out string secret) || secret != form["client_secret"])
					return Error("invalid_client", "The application's id or secret is not right.");
				if (form["grant_type"] != "refresh_token")
					return Error("unsupported_grant_type", form["grant_type"]);
				lock (_refreshTokens)
				{
					if (!_refreshTokens.Remove(form["refresh_token"] ?? ""))
						return Error("invalid_grant", "The refresh token is not known.");
				}
				var tokens = SignIn();
				return new Reply
				{
					ContentType = "application/json",
					Body = new JObject { ["token_type"] = "Bearer", ["access_token"] = tokens.AccessToken, ["refresh_token"] = tokens.RefreshToken,
						["expires_in"] = (int)Lifetime.TotalSeconds, ["scope"] = form["scope"] }.ToString()
				};
			}
			return Error("invalid_request", request.Method + " " + request.Path);
		}

		private static Reply Error(string code, string description) =>
			new Reply { Status = 400, ContentType = "application/json", Body = new JObject { ["error"] = code, ["error_description"] = description }.ToString() };
	}
}
