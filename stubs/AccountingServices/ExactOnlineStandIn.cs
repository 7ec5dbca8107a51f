// Stand-in for Exact Online (start.exactonline.nl): its OAuth sign-in (api/oauth2/auth, api/oauth2/token, JSON
// tokens), the XML API (docs/XMLDivisions.aspx, docs/XMLUpload.aspx?Topic=...&_Division_=...) and of the REST API
// (api/v1/{division}/...) the outstanding items (read/financial/ReceivablesList) and the sales entries
// (salesentry/SalesEntries). It keeps the entries uploaded per division with their open amounts (lowered by Pay)
// and answers only calls that carry a token it gave out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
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
		/// <summary>The entries (GLTransaction) kept from the uploads.</summary>
		public List<Entry> Entries { get; } = new List<Entry>();

		public class Entry
		{
			public string Division;
			public int Number;
			public DateTime Date;
			/// <summary>The amount on the debtors account, and what of it is still open.</summary>
			public decimal Amount, Open;
		}

		/// <summary>A payment received on an entry.</summary>
		public void Pay(int entryNumber, decimal amount)
		{
			lock (_lock)
				Entries.Single(e => e.Number == entryNumber).Open -= amount;
		}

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
						return Messages(Message("0", "Administratie " + division + " bestaat niet."));
					XElement document = XElement.Parse(request.Body);
					Uploads.Add((division, request.Query["Topic"], document));
					return Messages(document.Descendants("GLTransaction").Select(transaction => Keep(division, transaction)).ToArray());
				}
				if (path.StartsWith("/api/v1/"))
				{
					string division = request.Path.Split('/')[3];
					if (!Divisions.Any(d => d.Code == division))
						return new Reply { Status = 403, ContentType = "application/json", Body = "{\"error\":{\"message\":{\"value\":\"Geen toegang tot administratie " + division + ".\"}}}" };
					var entries = Entries.Where(e => e.Division == division);
					if (path.EndsWith("/read/financial/receivableslist"))
						return Results(entries.Where(e => e.Open != 0).Select(e => "{\"EntryNumber\":" + e.Number + ",\"Amount\":" + e.Open.ToString(CultureInfo.InvariantCulture) + "}"));
					if (path.EndsWith("/salesentry/salesentries"))
					{
						Match from = Regex.Match(request.Query["$filter"] ?? "", "EntryDate ge datetime'([^']+)'");
						return Results(entries.Where(e => !from.Success || e.Date >= DateTime.Parse(from.Groups[1].Value, CultureInfo.InvariantCulture))
							.Select(e => "{\"EntryNumber\":" + e.Number + "}"));
					}
				}
			}
			return new Reply { Status = 404, ContentType = "text/plain", Body = "Not found" };
		}

		/// <summary>Keeps an entry of an upload, with the amount of its lines on the debtors account (type 20).</summary>
		private XElement Keep(string division, XElement transaction)
		{
			int number = (int)transaction.Attribute("entry");
			if (Entries.Any(e => e.Division == division && e.Number == number))
				return Message("0", "Boeking " + number + " bestaat al.");
			decimal amount = transaction.Elements("GLTransactionLine").Where(line => (string)line.Element("GLAccount")?.Attribute("type") == "20")
				.Sum(line => decimal.Parse((string)line.Element("Amount").Element("Value"), CultureInfo.InvariantCulture));
			Entries.Add(new Entry { Division = division, Number = number, Date = DateTime.Parse((string)transaction.Element("Date"), CultureInfo.InvariantCulture), Amount = amount, Open = amount });
			return Message("2", "Boeking " + number + " aangemaakt.");
		}

		private static XElement Message(string type, string description)
		{
			return new XElement("Message", new XAttribute("type", type), new XElement("Description", description));
		}

		private static Reply Messages(params XElement[] messages)
		{
			return new Reply { Body = new XElement("eExact", new XElement("Messages", messages)).ToString() };
		}

		/// <summary>A list of the REST API (OData, JSON): its rows, with the fields the call selects, under d.results.</summary>
		private static Reply Results(IEnumerable<string> rows)
		{
			return new Reply { ContentType = "application/json", Body = "{\"d\":{\"results\":[" + string.Join(",", rows) + "]}}" };
		}
	}
}
