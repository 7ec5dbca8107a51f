// Stand-in for the Split-Online API (www.split-online.nl/api/dossiers): keeps the calculations that are sent to it
// (SIVI AFD Relatiebericht XML) under a new calculation number, answers with the address that opens one, and lists
// a case's calculations by the case number (AL_CPREF) the lookup names. Only known API keys are let in.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AccountingServices;

namespace WebServices
{
	public class SplitOnlineStandIn
	{
		public const string Prefix = "/split";

		private readonly string _serverUrl;

		public readonly HashSet<string> ApiKeys = new HashSet<string>();
		public readonly List<XDocument> Calculations = new List<XDocument>();

		public SplitOnlineStandIn(string serverUrl)
		{
			_serverUrl = serverUrl;
		}

		public static string Number(int index) => (100001 + index).ToString();

		internal Reply Handle(Request request)
		{
			string path = request.Path.Substring(Prefix.Length).ToLowerInvariant();
			if (path == "/personalias/open")
				return Open(request.Query["id"]);
			if (!ApiKeys.Contains(request.Query["token"] ?? ""))
				return new Reply { Status = 401, ContentType = "text/plain", Body = "Ongeldige token." };
			lock (Calculations)
			{
				if (path == "/api/dossiers" && request.Method == "GET")
					return new Reply { ContentType = "text/plain", Body = "OK" };
				if (path == "/api/dossiers" && request.Method == "POST")
				{
					Calculations.Add(XDocument.Parse(request.Body));
					return new Reply { Status = 201, ContentType = "text/plain", Location = _serverUrl + Prefix + "/personalias/open?id=" + Number(Calculations.Count - 1) };
				}
				if (path == "/api/dossiers/dossiernummers" && request.Method == "POST")
				{
					string caseNumber = Value(XDocument.Parse(request.Body), "AL_CPREF");
					var answer = new XElement("Relatiedocument", Calculations
						.Select((calculation, index) => (calculation, index))
						.Where(c => Value(c.calculation, "AL_CPREF") == caseNumber)
						.Select(c => new XElement("RC", new XElement("RC_NUMMER", Number(c.index)), new XElement("RC_ENTREF", Value(c.calculation, "AL_COREF")))));
					return new Reply { ContentType = "application/xml; charset=utf-8", Body = answer.ToString() };
				}
			}
			return new Reply { Status = 404, ContentType = "text/plain", Body = "Niet gevonden: " + request.Path };
		}

		private Reply Open(string number)
		{
			lock (Calculations)
			{
				int index = Calculations.Count - 1;
				while (index >= 0 && Number(index) != number)
					index--;
				if (index < 0)
					return new Reply { Status = 404, ContentType = "text/plain", Body = "Berekening niet gevonden." };
				return new Reply { ContentType = "text/html; charset=utf-8", Body = "<html><body>Berekening " + number + ": dossier " + Value(Calculations[index], "AL_COREF") + "</body></html>" };
			}
		}

		/// <summary>An element's text by local name (the sender leaves the children outside the SIVI namespace).</summary>
		private static string Value(XDocument document, string name) =>
			document.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
	}
}
