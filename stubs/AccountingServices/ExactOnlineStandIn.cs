// Stand-in for Exact Online (start.exactonline.nl): its OAuth sign-in (api/oauth2/auth, api/oauth2/token, JSON
// tokens) and the XML API (docs/XMLDivisions.aspx, docs/XMLUpload.aspx?Topic=...&_Division_=...). It keeps the
// documents uploaded per division and answers only calls that carry a token it gave out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AccountingServices
{
	public class ExactOnlineStandIn
	{
		private readonly object _lock = new object();
		private readonly HashSet<string> _codes = new HashSet<string>();
		private readonly HashSet<string> _accessTokens = new HashSet<string>();
		private readonly HashSet<string> _refreshTokens = new HashSet<string>();

		public List<(string Code, string Description)> Divisions { get; } = new List<(string, string)>();
		/// <summary>(division, topic, document) in the order they came.</summary>
		public List<(string Division, string Topic, XElement Document)> Uploads { get; } = new List<(string, string, XElement)>();

		/// <summary>The code the sign-in page hands to the redirect address.</summary>
		public string SignIn()
		{
			lock (_lock)
			{
				string code = Guid.NewGuid().ToString("N");
				_codes.Add(code);
				return code;
			}
		}

		/// <summary>A token pair, as the token call gives it for the signed-in user.</summary>
		public (string AccessToken, string RefreshToken) IssueTokens()
		{
			lock (_lock)
			{
				var tokens = ("ex-a-" + Guid.NewGuid().ToString("N"), "ex-r-" + Guid.NewGuid().ToString("N"));
				_accessTokens.Add(tokens.Item1);
				_refreshTokens.Add(tokens.Item2);
				return tokens;
			}
		}

		internal Reply Handle(Request request)
		{
			string path = request.Path.ToLowerInvariant();
			if (path.EndsWith("/api/oauth2/auth"))
				return new Reply { Status = 302, ContentType = "text/html", Location = request.Query["redirect_uri"] + "?code=" + Uri.EscapeDataString(SignIn()) };
			if (path.EndsWith("/api/oauth2/token"))
			{
				var form = request.Form;
				bool granted;
				lock (_lock)
					granted = form["grant_type"] == "refresh_token" ? _refreshTokens.Remove(form["refresh_token"] ?? "")
						: form["grant_type"] == "authorization_code" && _codes.Remove(form["code"] ?? "");
				if (!granted)
					return new Reply { Status = 400, ContentType = "application/json", Body = "{\"error\":\"invalid_grant\"}" };
				var tokens = IssueTokens();
				return new Reply { ContentType = "application/json", Body = "{\"access_token\":\"" + tokens.AccessToken + "\",\"token_type\":\"bearer\",\"expires_in\":\"600\",\"refresh_token\":\"" + tokens.RefreshToken + "\"}" };
			}
			string authorization = request.Headers["Authorization"] ?? "";
			lock (_lock)
			{
				if (!authorization.StartsWith("Bearer ") || !_accessTokens.Contains(authorization.Substring(7)))
					return new Reply { Status = 401, ContentType = "text/plain", Body = "Unauthorized" };
				if (path.EndsWith("/docs/xmldivisions.aspx"))
					return new Reply { Body = new XElement("Divisions", Divisions.Select(d => new XElement("Division", new XAttribute("Code", d.Code), new XElement("Description", d.Description)))).ToString() };
				if (path.EndsWith("/docs/xmlupload.aspx"))
				{
					string division = request.Query["_Division_"];
					if (!Divisions.Any(d => d.Code == division))
						return Messages("0", "Administratie " + division + " bestaat niet.");
					Uploads.Add((division, request.Query["Topic"], XElement.Parse(request.Body)));
					return Messages("2", "Geïmporteerd.");
				}
			}
			return new Reply { Status = 404, ContentType = "text/plain", Body = "Not found" };
		}

		private static Reply Messages(string type, string description)
		{
			return new Reply { Body = new XElement("eExact", new XElement("Messages", new XElement("Message", new XAttribute("type", type), new XElement("Description", description)))).ToString() };
		}
	}
}
