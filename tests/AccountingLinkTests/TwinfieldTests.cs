/*
 * Checks the Twinfield link end to end against _services. SignedIn writes a session into the
 * legal-entity settings and selects the link, and it runs before the link is fetched from the
 * invoice's sender. The test then uploads an invoice and its debtor. It books a payment on the
 * service side, downloads it, and checks the payment that results in the database.
 */
using System;
using System.Linq;
using AccountingServices;
using Norlania.Library.DataTypes;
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
    public class TwinfieldTests
    {
        private readonly StandInServer _services;

        public TwinfieldTests(Links links)
        {
            // Connects the database before any entity is saved or read in the tests below.
            links.Database.Connect();
            _services = links.Services;
        }

        /// <summary>
        /// The session a sign-in leaves in the settings, on the cluster the stand-in names.
        /// </summary>
        private void SignedIn()
        {
            // The office has to be known to _services before sign-in, and it matches the office
            // setting written further down.
            _services.Twinfield.Offices.Add("NLA001");
            var tokens = _services.Twinfield.SignIn();
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "TwinfieldApiAccessToken", tokens.AccessToken);
            // The expiry is set one hour ahead, written as ISO 8601 text, so the stored access
            // token has not run out while the test runs.
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "TwinfieldApiAccessTokenExpiresAtUtc", DateTools.ToIso8601String(DateTime.UtcNow.AddHours(1)));
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "TwinfieldApiRefreshToken", tokens.RefreshToken);
            // The cluster URL is _services.Url, so the link's calls go to _services.
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "TwinfieldApiClusterUrl", _services.Url);
            Configuration.Instance.SetLegalEntitySetting(Guid.Empty, "TwinfieldApiOffice", "NLA001");
            Invoices.UseLink(Configuration.AccountingIntegrationType.Twinfield);
        }

        [Fact]
        public void InvoiceAndDebtorAreUploaded_AndAPaymentBookedThereBecomesAPayment()
        {
            SignedIn();
            var client = new Client { CompanyName = "Bakkerij Twin", Number = "4001", City = "Utrecht", Country = "NL" };
            FinalInvoice invoice = Invoices.New(client);
            AbstractAccountingService link = AbstractAccountingService.GetAccountingService(invoice.SenderId);

            using (var windows = new Windows())
            {
                link.UploadInvoice(invoice);
                // The upload must complete without putting anything in windows.Shown.
                Assert.Empty(windows.Shown);
            }

            // The debtor is created on the service with the client's number as its dimension code.
            Assert.Equal("4001", (string)_services.Twinfield.Dimensions.Single().Element("code"));
            var transaction = _services.Twinfield.Transactions.Single();
            Assert.Equal(invoice.Number, transaction.InvoiceNumber);
            Assert.Matches("^[0-9]{4}-[0-9]{4}$", invoice.Number);
            Assert.Equal(invoice.TotalAmount, transaction.Value);
            // The invoice is read again from the database to show that the service's transaction
            // number was stored on it.
            Assert.Equal(transaction.Number, new FinalInvoice(invoice.Id).TwinfieldTransactionNumber);

            // The payment is booked against the invoice number, which is how it is matched to the
            // invoice on download.
            _services.Twinfield.Pay(invoice.Number, 100m);
            link.DownloadPayments();

            var payments = new PaymentList();
            payments.ReadList(new PaymentFilter { InvoiceId = invoice.Id });
            Payment payment = payments.Single();
            Assert.Equal(100m, payment.Amount);
            Assert.Equal(PaymentType.SynchronizedPayment, payment.Type);
            // For a total T, paying 100 leaves T − 100 to pay, and the payment is typed as
            // synchronized.
            Assert.Equal(invoice.TotalAmount - 100m, new FinalInvoice(invoice.Id).AmountToPay);
        }
    }
}
