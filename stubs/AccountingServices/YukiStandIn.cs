// Stand-in for Yuki's SOAP web services (namespace http://www.theyukicompany.com/) under yuki/: Accounting
// (Authenticate, Administrations, OutstandingDebtorItems), AccountingInfo (Authenticate, GetTransactionDetails) and
// Sales (Authenticate, ProcessSalesInvoices). It keeps the sales invoices it is sent per administration, holds their
// open amounts (lowered by Pay), and answers from what it holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace AccountingServices
{
	public class YukiStandIn
	{
		private static readonly XNamespace Y = "http://www.theyukicompany.com/";
		private readonly object _lock = new object();
		private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();

		public class Invoice
		{
			public string AdministrationId, Reference, ContactCode;
			public DateTime Date;
			public decimal Amount, Open;
			public XElement Sent;
		}

		/// <summary>Access key -> the administrations (id, name) it may use.</summary>
		public Dictionary<string, List<(string Id, string Name)>> AccessKeys { get; } = new Dictionary<string, List<(string, string)>>();
		public List<Invoice> Invoices { get; } = new List<Invoice>();

		public void Pay(string reference, decimal amount)
		{
			lock (_lock)
				Invoices.Single(i => i.Reference == reference).Open -= amount;
		}

		internal Reply Handle(Request request)
		{
			XElement call = Soap.Body(request.Body);
			string Arg(string name) => (string)call.Element(Y + name);
			lock (_lock)
			{
				if (call.Name.LocalName == "Authenticate")
				{
					if (!AccessKeys.ContainsKey(Arg("accessKey") ?? ""))
						return Soap.Fault("Ongeldige toegangssleutel.");
					string session = Guid.NewGuid().ToString();
					_sessions[session] = Arg("accessKey");
					return Answer("Authenticate", session);
				}
				string sessionId = Arg("sessionID") ?? Arg("sessionId");
				if (!_sessions.TryGetValue(sessionId ?? "", out string accessKey))
					return Soap.Fault("Sessie is ongeldig.");
				List<(string Id, string Name)> administrations = AccessKeys[accessKey];
				string administrationId = Arg("administrationID") ?? Arg("administrationId");
				if (administrationId != null && !administrations.Any(a => a.Id == administrationId))
					return Soap.Fault("Geen toegang tot administratie " + administrationId + ".");
				switch (call.Name.LocalName)
				{
					case "Administrations":
						return Answer("Administrations", new XElement("Administrations", administrations.Select(a => new XElement("Administration", new XAttribute("ID", a.Id), new XElement("Name", a.Name)))));
					case "ProcessSalesInvoices":
						return Answer("ProcessSalesInvoices", Keep(administrationId, call.Element(Y + "xmlDoc").Elements().First()));
					case "OutstandingDebtorItems":
						return Answer("OutstandingDebtorItems", new XElement("OutstandingItems",
							Invoices.Where(i => i.AdministrationId == administrationId && i.Open != 0).OrderBy(i => i.Date).Select(i => new XElement("Item",
								new XElement("Date", i.Date.ToString("yyyy-MM-dd")), new XElement("OpenAmount", Amount(i.Open)), new XElement("OriginalAmount", Amount(i.Amount)),
								new XElement("Reference", i.Reference), new XElement("ContactCode", i.ContactCode)))));
					case "GetTransactionDetails":
						DateTime start = (DateTime)call.Element(Y + "StartDate"), end = (DateTime)call.Element(Y + "EndDate");
						return Answer("GetTransactionDetails", Invoices.Where(i => i.AdministrationId == administrationId && i.Date >= start.Date && i.Date <= end)
							.Select(i => new XElement(Y + "TransactionInfo", new XElement(Y + "documentReference", i.Reference))));
					default:
						return Soap.Fault("Onbekende operatie " + call.Name.LocalName + ".");
				}
			}
		}

		private XElement Keep(string administrationId, XElement salesInvoices)
		{
			var results = new List<XElement>();
			foreach (XElement sent in salesInvoices.Elements().Where(e => e.Name.LocalName == "SalesInvoice"))
			{
				XNamespace ns = sent.Name.Namespace;
				decimal amount = sent.Descendants(ns + "InvoiceLine").Sum(line =>
				{
					XElement product = line.Element(ns + "Product");
					decimal price = decimal.Parse((string)product.Element(ns + "SalesPrice"), CultureInfo.InvariantCulture) * decimal.Parse((string)line.Element(ns + "ProductQuantity"), CultureInfo.InvariantCulture);
					return Math.Round(price * (1 + decimal.Parse((string)product.Element(ns + "VATPercentage"), CultureInfo.InvariantCulture) / 100), 2, MidpointRounding.AwayFromZero);
				});
				var invoice = new Invoice
				{
					AdministrationId = administrationId,
					Reference = (string)sent.Element(ns + "Reference"),
					ContactCode = (string)sent.Element(ns + "Contact")?.Element(ns + "ContactCode"),
					Date = DateTime.ParseExact((string)sent.Element(ns + "Date"), "yyyy-MM-dd", CultureInfo.InvariantCulture),
					Amount = amount,
					Open = amount,
					Sent = new XElement(sent)
				};
				Invoices.Add(invoice);
				results.Add(new XElement("Invoice", new XElement("Reference", invoice.Reference), new XElement("Succeeded", "true"), new XElement("Message", "Factuur verwerkt.")));
			}
			// TotalFailed is always 0 and every invoice is kept. Yuki checks each invoice and
			// reports failures per invoice.
			return new XElement("SalesImport", new XElement("TotalSucceeded", results.Count), new XElement("TotalFailed", 0), results);
		}

		private static string Amount(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

		private static Reply Answer(string operation, object result)
		{
			return Soap.Answer(new XElement(Y + operation + "Response", new XElement(Y + operation + "Result", result)));
		}
	}
}
