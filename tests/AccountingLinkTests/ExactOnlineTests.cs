using System.Linq;
using System.Xml.Linq;
using AccountingServices;
using Norlania.Library.Crypto;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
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
        /// The tokens of a refresh are kept (Exact answers in snake_case), the divisions come from Exact, and the
        /// invoice goes to the division the setting names ("code description", as the settings page stores it).
        /// </summary>
        [Fact]
        public void InvoiceIsUploadedToTheChosenDivision()
        {
            _services.ExactOnline.Divisions.Add(("123456", "Kantoor Noord"));
            _services.ExactOnline.Divisions.Add(("654321", "Kantoor Zuid"));
            Configuration.Instance.SetOfficeSetting("ExactOnlineUrl", _services.Url);
            Configuration.Instance.SetOfficeSetting("ExactOnlineClientId", "client-1");
            Configuration.Instance.SetOfficeSetting("ExactOnlineClientSecret", "secret-1");
            Configuration.Instance.SetOfficeSetting("ExactOnlineRedirectUri", "https://oauth-hub.example/exact/");
            // What an earlier sign-in left: the code and a refresh token.
            var encryption = new StringEncryption();
            Configuration.Instance.SetLocalSetting("ExactOnlineCode", encryption.Encrypt(_services.ExactOnline.SignIn()));
            Configuration.Instance.SetLocalSetting("ExactOnlineRefreshToken", encryption.Encrypt(_services.ExactOnline.IssueTokens().RefreshToken));
            Invoices.UseLink(Configuration.AccountingIntegrationType.ExactOnline);

            ExactOnlineService.RefreshToken();
            ExactOnlineService.GetDivision();
            Configuration.Instance.SetOfficeSetting("ExactOnlineDivision", ExactOnlineService.listExactOnlineDivision.Single(d => d.Code == "654321").ToString());

            FinalInvoice invoice = Invoices.New(new Client { CompanyName = "Bakkerij Exact", Number = "6001", City = "Utrecht", Country = "NL" });
            using (var windows = new Windows())
            {
                AbstractAccountingService.GetAccountingService(invoice.SenderId).UploadInvoice(invoice);
                Assert.Empty(windows.Shown);
            }

            var upload = _services.ExactOnline.Uploads.Single();
            Assert.Equal("654321", upload.Division);
            Assert.Equal("GLTransactions", upload.Topic);
            Assert.Contains(upload.Document.Descendants(), e => e.Value == invoice.Number);
        }
    }
}
