using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AccountingServices;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.Modules;
using Xunit;

namespace AccountingLinkTests
{
    [Collection("links")]
    public class EConnectTests
    {
        private readonly StandInServer _services;

        public EConnectTests(Links links)
        {
            links.Database.Connect();
            _services = links.Services;
        }

        [Fact]
        public void InvoiceIsSentAsUblToTheAdvisedRecipient()
        {
            _services.EConnect.ConsumerKey = "ec-key";
            _services.EConnect.ConsumerSecret = "ec-secret";
            _services.EConnect.AccountParties.Add(("NL:VAT:NL001234567B01", "Advocatenkantoor"));
            _services.EConnect.Parties.Add("NL:KVK:12345678");
            Configuration.Instance.SetOfficeSetting("EConnectConsumerKey", "ec-key");
            Configuration.Instance.SetOfficeSetting("EConnectConsumerSecret", "ec-secret");
            var sender = new EConnect().GetAccountIds().Single();
            Configuration.Instance.SetOfficeSetting("EConnectSender", sender.ReferenceId + " " + Guid.NewGuid());

            var client = new Client { CompanyName = "Bakkerij Ubl", Number = "7001", City = "Utrecht", Country = "NL", TradeRegisterNumber = "12345678" };
            var econnect = new EConnect();
            client.EconnectRecipient = econnect.GetRecipientId(client);
            FinalInvoice invoice = Invoices.New(client);
            string pdf = Path.GetTempFileName();
            // A minimal PDF header is written to a temp file that is handed to the export and
            // deleted at the end.
            File.WriteAllText(pdf, "%PDF-1.4");
            var export = new ExportInvoicesToEConnect(invoice, pdf);
            export.CreateExportFile();

            // The returned external id is how the asserts find the sent document and its status.
            string externalId = econnect.SendInvoice(invoice, export.XmlString);

            var sent = _services.EConnect.Documents.Single(d => d.ExternalId == externalId);
            Assert.Equal("NL:KVK:12345678", sent.To);
            Assert.Equal("NL:VAT:NL001234567B01", sent.Via);
            Assert.Equal("Declaratie " + invoice.Number, sent.Subject);
            Assert.Equal("Invoice", sent.Payload.Name.LocalName);
            Assert.Equal(invoice.Number, sent.Payload.Elements().Single(e => e.Name.LocalName == "ID").Value);
            Assert.Equal("Afgeleverd", econnect.GetOutboxDocumentStatus(externalId));
            File.Delete(pdf);
        }
    }
}
