// Stand-in for e-Connect (Everbinding) e-invoicing, its SOAP service under econnect (namespace
// http://api.everbinding.nl/v3_1/): Login, SendDocument, GetOutboxDocumentStatus, GetAccountParties, GetParty and
// GetAdvisedInvoiceRecipientId. It keeps the documents it is sent and delivers them at once to the parties it knows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AccountingServices
{
	public class EConnectStandIn
	{
		private static readonly XNamespace E = "http://api.everbinding.nl/v3_1/";
		private readonly object _lock = new object();
		private readonly HashSet<string> _tokens = new HashSet<string>();

		public class Document
		{
			public string ExternalId, To, EmailAddress, Subject, TemplateId, Via, Status;
			public XElement Payload;
		}

		public string ConsumerKey { get; set; }
		public string ConsumerSecret { get; set; }
		/// <summary>The account's own parties (reference id, name): the senders it may send for.</summary>
		public List<(string ReferenceId, string Name)> AccountParties { get; } = new List<(string, string)>();
		/// <summary>Reference ids of the parties reachable through the network.</summary>
		public List<string> Parties { get; } = new List<string>();
		public List<Document> Documents { get; } = new List<Document>();

		internal Reply Handle(Request request)
		{
			XElement call = Soap.Body(request.Body);
			lock (_lock)
			{
				switch (call.Name.LocalName)
				{
					case "Login":
						if ((string)call.Element(E + "ConsumerKey") != ConsumerKey || (string)call.Element(E + "ConsumerSecret") != ConsumerSecret)
							return Soap.Fault("Onbekende consumer key of secret.");
						string token = Guid.NewGuid().ToString("N");
						_tokens.Add(token);
						return Soap.Answer(new XElement(E + "LoginResponse", new XElement(E + "SecurityToken", token)));
					case "GetAdvisedInvoiceRecipientId":
						string advised = call.Element(E + "ReferenceIdSet")?.Elements().Select(e => e.Value).FirstOrDefault(Parties.Contains);
						return Soap.Answer(new XElement(E + "GetAdvisedInvoiceRecipientIdResponse", new XElement(E + "ReferenceId", advised)));
				}
				XElement authentication = Soap.Header(request.Body, E + "Authentication");
				if (!_tokens.Contains((string)authentication?.Element(E + "SecurityToken") ?? ""))
					return Soap.Fault("Niet aangemeld.");
				switch (call.Name.LocalName)
				{
					case "SendDocument":
						var document = new Document
						{
							ExternalId = Guid.NewGuid().ToString("N"),
							To = (string)call.Element(E + "To")?.Element(E + "ReferenceId"),
							EmailAddress = (string)call.Element(E + "To")?.Element(E + "EmailAddress"),
							Subject = (string)call.Element(E + "Subject"),
							TemplateId = (string)call.Element(E + "TemplateId"),
							Via = (string)call.Element(E + "Via")?.Element(E + "ReferenceId"),
							Payload = call.Element(E + "Payload")?.Elements().FirstOrDefault()
						};
						if (!AccountParties.Any(p => p.ReferenceId == document.Via))
							return Soap.Fault("Onbekende afzender " + document.Via + ".");
						document.Status = Parties.Contains(document.To) ? "Delivered" : "Processing";
						Documents.Add(document);
						return Soap.Answer(new XElement(E + "SendDocumentResponse", new XElement(E + "ExternalId", document.ExternalId)));
					case "GetOutboxDocumentStatus":
						Document sent = Documents.FirstOrDefault(d => d.ExternalId == (string)call.Element(E + "ExternalId"));
						if (sent == null)
							return Soap.Fault("Document niet gevonden.");
						return Soap.Answer(new XElement(E + "GetOutboxDocumentStatusResponse", new XElement(E + "Details", new XElement(E + "Name", sent.Status))));
					case "GetAccountParties":
						return Soap.Answer(new XElement(E + "GetAccountPartiesReponse", new XElement(E + "Results",
							AccountParties.Select(p => new XElement(E + "PartyAccountDetails", new XElement(E + "EConnectPartyId", p.ReferenceId), new XElement(E + "Name", p.Name))))));
					case "GetParty":
						if (!Parties.Contains((string)call.Element(E + "ReferenceId")))
							return Soap.Fault("Partij niet gevonden.");
						return Soap.Answer(new XElement(E + "GetPartyResponse", new XElement(E + "Details")));
					default:
						return Soap.Fault("Onbekende operatie " + call.Name.LocalName + ".");
				}
			}
		}
	}
}
