using System;
using System.Collections.Generic;
using System.Linq;
using AccountingServices;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules;
using Xunit;

namespace AccountingLinkTests
{
    [Collection("links")]
    public class YukiTests
    {
        private readonly StandInServer _services;

        public YukiTests(Links links)
        {
            links.Database.Connect();
            _services = links.Services;
            // xUnit builds a new instance for each test, so this assignment resets the key to
            // adm-1 alone, and the adm-2 that one test adds does not reach the others.
            _services.Yuki.AccessKeys["yuki-key"] = new List<(string, string)> { ("adm-1", "Kantoor") };
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "YukiApiAdminId", "adm-1");
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "YukiApiAccessKey", "yuki-key");
            Invoices.UseLink(Configuration.AccountingIntegrationType.Yuki);
        }

        /// <summary>
        /// Reads every payment stored for the invoice, whatever its type, so a test sees
        /// synchronized and hand-entered payments together.
        /// </summary>
        private static List<Payment> Payments(FinalInvoice invoice)
        {
            var payments = new PaymentList();
            payments.ReadList(new PaymentFilter { InvoiceId = invoice.Id });
            return payments.ToList();
        }

        [Fact]
        public void AnAdministrationTheKeyDoesNotHoldIsNamedWithTheValidOnes()
        {
            _services.Yuki.AccessKeys["yuki-key"].Add(("adm-2", "Kantoor Zuid"));
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "YukiApiAdminId", "adm-9");

            Assert.False(new YukiService(Guid.Empty).TestSettings(out string message));
            Assert.Equal(string.Join(Environment.NewLine, "Kan administraties id adm-9 voor toegangssleutel yuki-key niet vinden.", "Geldige administratie ids zijn:", "adm-1", "adm-2"), message);
        }

        [Fact]
        public void InvoiceIsUploaded_AndAPaymentBookedThereBecomesAPayment()
        {
            FinalInvoice invoice = Invoices.New(new Client { CompanyName = "Bakkerij Yuki", Number = "5001", City = "Utrecht", Country = "NL" });
            AbstractAccountingService link = AbstractAccountingService.GetAccountingService(invoice.SenderId);

            using (var windows = new Windows())
            {
                link.UploadInvoice(invoice);
                Assert.Empty(windows.Shown);
            }

            // Single fails both when the upload did not arrive and when the same reference arrived
            // twice.
            var sent = _services.Yuki.Invoices.Single(i => i.Reference == invoice.Number);
            Assert.Equal("adm-1", sent.AdministrationId);
            Assert.Equal(invoice.TotalAmount, sent.Amount);

            _services.Yuki.Pay(invoice.Number, 100m);
            link.DownloadPayments();

            Payment payment = Payments(invoice).Single();
            Assert.Equal(100m, payment.Amount);
            Assert.Equal(PaymentType.SynchronizedPayment, payment.Type);
        }

        /// <summary>
        /// When Yuki's list of booked invoices can't be read, an invoice already in Yuki is not sent a second time.
        /// </summary>
        [Fact]
        public void WhenTheBookedInvoicesCannotBeRead_NoInvoiceIsSentAgain()
        {
            FinalInvoice invoice = Invoices.New(new Client { CompanyName = "Bakkerij Dubbel", Number = "5003", City = "Utrecht", Country = "NL" });
            var link = (YukiService)AbstractAccountingService.GetAccountingService(invoice.SenderId);
            using (var windows = new Windows())
            {
                link.UploadInvoice(invoice);
                Links.PointEndpointsAt("http://127.0.0.1:" + StandInServer.FreePort(), "AccountingInfoSoap");
                try { link.UploadMissingInvoices(DateTime.Today.AddDays(-7)); }
                finally { Links.PointEndpointsAt(_services.Url, "AccountingInfoSoap"); }
            }

            Assert.Single(_services.Yuki.Invoices, i => i.Reference == invoice.Number);
        }

        /// <summary>
        /// A payment undone in Yuki (the invoice open in full again) takes the synchronized payment off; one entered
        /// by hand stays.
        /// </summary>
        [Fact]
        public void APaymentUndoneInYukiIsTakenOff_AHandEnteredOneStays()
        {
            FinalInvoice invoice = Invoices.New(new Client { CompanyName = "Bakkerij Terug", Number = "5002", City = "Utrecht", Country = "NL" });
            AbstractAccountingService link = AbstractAccountingService.GetAccountingService(invoice.SenderId);
            using (var windows = new Windows())
            {
                link.UploadInvoice(invoice);
                Assert.Empty(windows.Shown);
            }
            _services.Yuki.Pay(invoice.Number, 100m);
            link.DownloadPayments();
            new Payment { InvoiceId = invoice.Id, Date = DateTime.Today, Amount = 20m, Type = PaymentType.PaymentExactDate, IsVisibleOnInvoice = true }.Save();

            // Booking -100 cancels the earlier 100 and leaves the invoice open in full. The next
            // download then removes the synchronized payment but keeps the hand-entered 20 saved
            // above.
            _services.Yuki.Pay(invoice.Number, -100m);
            link.DownloadPayments();

            Payment left = Payments(invoice).Single();
            Assert.Equal(20m, left.Amount);
            Assert.Equal(PaymentType.PaymentExactDate, left.Type);
        }
    }
}
