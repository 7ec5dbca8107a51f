// Stand-in for Twinfield: its ProcessXml web service (webservices/processxml.asmx, SOAP, namespace
// http://www.twinfield.com/) and its sign-in (auth/authentication/connect/authorize, token, accesstokenvalidation).
// It keeps the debtors (dimensions) and sales transactions it is sent, numbers the transactions, holds their open
// amounts (lowered by Pay), and answers browse "100" (sales transactions) from what it holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace AccountingServices
{
	/// <summary>
	/// Answers the sign-in calls and ProcessXml from a few in-memory lists under one lock, and it
	/// departs from Twinfield in several ways. The authorize endpoint redirects nowhere, and the
	/// token endpoint accepts only the refresh_token grant and checks no client credentials. Access
	/// tokens stay valid for as long as this object lives, even though the reply gives expires_in
	/// 3600. Every transaction and dimension it is sent is accepted with result 1, with no checks
	/// of balance or codes. Browse 100 filters only on the office and the modified column, and
	/// criteria on any other column are ignored.
	/// </summary>
	public class TwinfieldStandIn
	{
		private static readonly XNamespace Tw = "http://www.twinfield.com/";
		private readonly string _url;
		private readonly TokenHubStandIn _hub;
		private readonly object _lock = new object();
		private readonly HashSet<string> _accessTokens = new HashSet<string>();
		private readonly HashSet<string> _refreshTokens = new HashSet<string>();
		private int _lastNumber = 202600000;

		public TwinfieldStandIn(string url, TokenHubStandIn hub)
		{
			_url = url;
			_hub = hub;
		}

		public class Transaction
		{
			public string Office, Number, InvoiceNumber, DebtorCode;
			public decimal Value, Open;
			public DateTime Modified;
			public XElement Sent;
		}

		public List<string> Offices { get; } = new List<string>();
		public List<XElement> Dimensions { get; } = new List<XElement>();
		public List<Transaction> Transactions { get; } = new List<Transaction>();

		/// <summary>Tokens of a user who signed in (as the sign-in page gives them).</summary>
		public (string AccessToken, string RefreshToken) SignIn()
		{
			lock (_lock)
			{
				var tokens = ("tw-a-" + Guid.NewGuid().ToString("N"), "tw-r-" + Guid.NewGuid().ToString("N"));
				_accessTokens.Add(tokens.Item1);
				_refreshTokens.Add(tokens.Item2);
				return tokens;
			}
		}

		/// <summary>A payment booked on the transaction of an invoice.</summary>
		public void Pay(string invoiceNumber, decimal amount)
		{
			lock (_lock)
			{
				Transaction transaction = Transactions.Single(t => t.InvoiceNumber == invoiceNumber);
				transaction.Open -= amount;
				transaction.Modified = DateTime.Now;
			}
		}

		internal Reply Handle(Request request)
		{
			string path = request.Path.ToLowerInvariant();
			if (path.EndsWith("/connect/authorize"))
			{
				// The user signs in at once; the tokens go to the hub under the state, as the redirect would bring them.
				var tokens = SignIn();
				_hub.Put(request.Query["state"], tokens.AccessToken, tokens.RefreshToken);
				return new Reply { ContentType = "text/html", Body = "<html><body>Aangemeld.</body></html>" };
			}
			if (path.EndsWith("/connect/accesstokenvalidation"))
			{
				if (!_accessTokens.Contains(request.Query["token"] ?? ""))
					return new Reply { Status = 400, ContentType = "application/json", Body = "{\"error\":\"invalid_token\"}" };
				return new Reply { ContentType = "application/json", Body = "{\"twf.clusterUrl\":\"" + _url + "\"}" };
			}
			if (path.EndsWith("/connect/token"))
			{
				var form = request.Form;
				lock (_lock)
				{
					if (form["grant_type"] != "refresh_token" || !_refreshTokens.Remove(form["refresh_token"] ?? ""))
						return new Reply { Status = 400, ContentType = "application/json", Body = "{\"error\":\"invalid_grant\"}" };
				}
				var tokens = SignIn();
				return new Reply { ContentType = "application/json", Body = "{\"access_token\":\"" + tokens.AccessToken + "\",\"refresh_token\":\"" + tokens.RefreshToken + "\",\"expires_in\":3600}" };
			}
			return ProcessXml(request.Body);
		}

		private Reply ProcessXml(string envelope)
		{
			XElement header = Soap.Header(envelope, Tw + "Header");
			if (header == null || !_accessTokens.Contains((string)header.Element(Tw + "AccessToken") ?? ""))
				return Soap.Fault("Access denied.");
			string office = (string)header.Element(Tw + "CompanyCode");
			XElement call = Soap.Body(envelope);
			XElement input = call.Element(Tw + "xmlRequest").Elements().First();
			XElement output;
			lock (_lock)
			{
				switch (input.Name.LocalName)
				{
					case "transactions": output = Book(input); break;
					case "dimensions": output = Keep(input); break;
					case "read": output = BrowseDefinition(input); break;
					case "columns": output = Browse(input, office); break;
					case "list": output = new XElement("offices", new XAttribute("result", "1"), Offices.Select(o => new XElement("office", o))); break;
					default: output = new XElement(input.Name, new XAttribute("result", "0"), new XAttribute("msg", "Onbekend verzoek " + input.Name.LocalName + ".")); break;
				}
			}
			return Soap.Answer(new XElement(Tw + "ProcessXmlDocumentResponse", new XElement(Tw + "ProcessXmlDocumentResult", output)));
		}

		private XElement Book(XElement transactions)
		{
			var answer = new XElement(transactions);
			answer.SetAttributeValue("result", "1");
			foreach (XElement transaction in answer.Elements("transaction"))
			{
				XElement header = transaction.Element("header");
				XElement total = transaction.Element("lines").Elements("line").First(l => (string)l.Attribute("type") == "total");
				var kept = new Transaction
				{
					Office = (string)header.Element("office"),
					Number = (++_lastNumber).ToString(),
					InvoiceNumber = (string)header.Element("invoicenumber"),
					DebtorCode = (string)total.Element("dim2"),
					Value = decimal.Parse((string)total.Element("value"), CultureInfo.InvariantCulture),
					Modified = DateTime.Now,
					Sent = new XElement(transaction)
				};
				kept.Open = kept.Value;
				Transactions.Add(kept);
				header.SetElementValue("number", kept.Number);
				transaction.SetAttributeValue("result", "1");
			}
			return answer;
		}

		private XElement Keep(XElement dimensions)
		{
			foreach (XElement dimension in dimensions.Elements("dimension"))
			{
				Dimensions.RemoveAll(d => (string)d.Element("office") == (string)dimension.Element("office") && (string)d.Element("code") == (string)dimension.Element("code"));
				Dimensions.Add(new XElement(dimension));
			}
			var answer = new XElement(dimensions);
			answer.SetAttributeValue("result", "1");
			foreach (XElement dimension in answer.Elements("dimension"))
				dimension.SetAttributeValue("result", "1");
			return answer;
		}

		// The browse "100" this stand-in offers: the sales transaction lines, by period and by last change.
		private static readonly string[][] BrowseColumns =
		{
			new[] { "fin.trs.head.yearperiod", "Periode", "true" },
			new[] { "fin.trs.head.code", "Dagboek", "false" },
			new[] { "fin.trs.head.number", "Boekingsnummer", "false" },
			new[] { "fin.trs.line.dim2", "Debiteur", "false" },
			new[] { "fin.trs.line.valuesigned", "Bedrag", "false" },
			new[] { "fin.trs.line.openbasevaluesigned", "Openstaand", "false" },
			new[] { "fin.trs.line.modified", "Gewijzigd", "true" },
			new[] { "fin.trs.line.matchstatus", "Status", "false" },
		};

		private static XElement BrowseDefinition(XElement read)
		{
			if ((string)read.Element("type") != "browse" || (string)read.Element("code") != "100")
				return new XElement(read.Name, new XAttribute("result", "0"), new XAttribute("msg", "Browse niet gevonden."));
			return new XElement("browse", new XAttribute("result", "1"),
				new XElement("office", (string)read.Element("office")), new XElement("code", "100"), new XElement("name", "Verkooptransacties"),
				new XElement("columns", BrowseColumns.Select(c => new XElement("column",
					new XElement("field", c[0]), new XElement("label", c[1]), new XElement("visible", "true"), new XElement("ask", c[2]),
					new XElement("operator", "between"), new XElement("from"), new XElement("to")))));
		}

		private XElement Browse(XElement query, string office)
		{
			List<XElement> columns = query.Elements("column").Where(c => (string)c.Element("visible") == "true").ToList();
			XElement modified = query.Elements("column").FirstOrDefault(c => (string)c.Element("field") == "fin.trs.line.modified");
			DateTime from = ParseDateTime((string)modified?.Element("from"), DateTime.MinValue);
			DateTime to = ParseDateTime((string)modified?.Element("to"), DateTime.MaxValue);
			List<Transaction> rows = Transactions.Where(t => t.Office == office && t.Modified >= from && t.Modified < to).ToList();
			return new XElement("browse", new XAttribute("result", "1"), new XAttribute("first", 1), new XAttribute("last", rows.Count), new XAttribute("total", rows.Count),
				new XElement("th", columns.Select(c => new XElement("td", new XAttribute("label", (string)c.Element("label")), (string)c.Element("field")))),
				rows.Select(t => new XElement("tr", columns.Select(c => new XElement("td", Cell(t, (string)c.Element("field")))))));
		}

		private static string Cell(Transaction t, string field)
		{
			switch (field)
			{
				case "fin.trs.head.number": return t.Number;
				case "fin.trs.head.code": return (string)t.Sent.Element("header").Element("code");
				case "fin.trs.line.dim2": return t.DebtorCode;
				case "fin.trs.line.valuesigned": return t.Value.ToString("0.00", CultureInfo.InvariantCulture);
				case "fin.trs.line.openbasevaluesigned": return t.Open.ToString("0.00", CultureInfo.InvariantCulture);
				case "fin.trs.line.modified": return t.Modified.ToString("yyyyMMddHHmmss");
				case "fin.trs.line.matchstatus": return t.Open == 0 ? "matched" : "available";
				default: return "";
			}
		}

		private static DateTime ParseDateTime(string text, DateTime empty)
		{
			return string.IsNullOrEmpty(text) ? empty : DateTime.ParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}
	}
}
