using System.Linq;
using AccountingServices;
using Norlania.Library.Crypto;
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
    public class ExactOnlineTests
    {
        private readonly StandInServer _services;

        public ExactOnlineTests(Links links)
        {
            links.Database.Connect();
            _services = links.Services;
        }

        /// <summary>
        /// What an earlier sign-in left (the code and a refresh token), with the division chosen from the ones Exact
        /// lists ("code description", as the settings page stores it). The tokens of a refresh are kept (Exact answers
        /// in snake_case).
        /// </summary>
        private void SignedIn()
        {
            if (!_services.ExactOnline.Divisions.Any())
            {
                _services.ExactOnline.Divisions.Add(("123456", "Kantoor Noord"));
                _services.ExactOnline.Divisions.Add(("654321", "Kantoor Zuid"));
            }
            Configuration.Instance.SetOfficeSetting("ExactOnlineUrl", _services.Url);
            Configuration.Instance.SetOfficeSetting("ExactOnlineClientId", "client-1");
            Configuration.Instance.SetOfficeSetting("ExactOnlineClientSecret", "secret-1");
            Configuration.Instance.SetOfficeSetting("ExactOnlineRedirectUri", "https://oauth-hub.example/exact/");
            var encryption = new StringEncryption();
            Configuration.Instance.SetLocalSetting("ExactOnlineCode", encryption.Encrypt(_services.ExactOnline.SignIn()));
            Configuration.Instance.SetLocalSetting("ExactOnlineRefreshToken", encryption.Encrypt(_services.ExactOnline.IssueTokens().RefreshToken));
            Invoices.UseLink(Configuration.AccountingIntegrationType.ExactOnline);

            ExactOnlineService.RefreshToken();
            ExactOnlineService.GetDivision();
            Configuration.Instance.SetOfficeSetting("ExactOnlineDivision", ExactOnlineService.listExactOnlineDivision.Single(d => d.Code == "654321").ToString());
        }

        private static void Upload(FinalInvoice invoice)
        {
            using (var windows = new Windows())
            {
                AbstractAccountingService.GetAccountingService(invoice.SenderId).UploadInvoice(invoice);
                Assert.Empty(windows.Shown);
            }
        }

        /// <summary>
        /// Two invoices in a row go to the division the setting names, each as an entry numbered by the digits of the
        /// invoice number.
        /// </summary>
        [Fact]
        public void InvoicesAreUploadedToTheChosenDivision()
        {
            SignedIn();
            FinalInvoice first = Invoices.New(new Client { CompanyName = "Bakkerij Exact", Number = "6001", City = "Utrecht", Country = "NL" });
            FinalInvoice second = Invoices.New(new Client { CompanyName = "Bakkerij Exact Twee", Number = "6002", City = "Utrecht", Country = "NL" });

            Upload(first);
            Upload(second);

            foreach (FinalInvoice invoice in new[] { first, second })
            {
                var entry = _services.ExactOnline.Entries.Single(e => e.Number == int.Parse(invoice.Number.Replace("-", "")));
                Assert.Equal("654321", entry.Division);
                Assert.Equal(invoice.TotalAmount, entry.Amount);
            }
            Assert.All(_services.ExactOnline.Uploads, upload => Assert.Equal("GLTransactions", upload.Topic));
        }

        /// <summary>
        /// Exact refuses a refresh once: the tokens are dropped and the code is kept, and the next upload gets new tokens
        /// with that code and goes through.
        /// </summary>
        [Fact]
        public void AfterARefusedRefreshTheStoredCodeGetsNewTokens()
        {
            SignedIn();
            Configuration.Instance.SetLocalSetting("ExactOnlineRefreshToken", new StringEncryption().Encrypt("ex-r-verlopen"));
            ExactOnlineService.RefreshToken();
            FinalInvoice invoice = Invoices.New(new Client { CompanyName = "Bakkerij Ververst", Number = "6004", City = "Utrecht", Country = "NL" });

            Upload(invoice);

            Assert.Contains(_services.ExactOnline.Entries, e => e.Number == int.Parse(invoice.Number.Replace("-", "")));
        }

        [Fact]
        public void APaymentBookedInExactOnlineBecomesAPayment()
        {
            SignedIn();
            FinalInvoice invoice = Invoices.New(new Client { CompanyName = "Bakkerij Betaalt", Number = "6003", City = "Utrecht", Country = "NL" });
            Upload(invoice);

            _services.ExactOnline.Pay(int.Parse(invoice.Number.Replace("-", "")), 100m);
            AbstractAccountingService.GetAccountingService(invoice.SenderId).DownloadPayments();

            var payments = new PaymentList();
            payments.ReadList(new PaymentFilter { InvoiceId = invoice.Id });
            Payment payment = payments.Single();
            Assert.Equal(100m, payment.Amount);
            Assert.Equal(PaymentType.SynchronizedPayment, payment.Type);
        }
    }
}
