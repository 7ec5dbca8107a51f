/*
 * Runs the product's online connectors against the shared Services fixture, whose Server holds
 * TiqTime, SplitOnline, Mollie and TokenHub endpoints and the data they receive. Each test
 * registers credentials on that server and in the office settings, drives a product module, and
 * compares the module's result with what the server recorded. The TiqTime test follows a booking
 * from the server into an Activity and back as its ExternalId. The hub test creates the hub's
 * database on the MySQL server named by IXMEMEX_TEST_MYSQL and drops it in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using BusinessLayerTests;
using InvoicingTests;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;
using SolneTec.Modules;
using SolneTec.Modules.IdealContracts;
using SolneTec.Modules.OAuth;
using Xunit;

namespace WebModuleTests
{
    /// <summary>
    /// The Services fixture is shared through the "services" collection.
    /// </summary>
    [Collection("services")]
    public class OnlineModuleTests
    {
        private readonly Services _services;

        public OnlineModuleTests(Services services)
        {
            // The database is connected before anything else touches settings or entities.
            services.Database.Connect();
            _services = services;
        }

        [Fact]
        public void TiqTime_UsersAreLinkedCasesUploadedAndBookedHoursBecomeActivities()
        {
            var tiq = _services.Server.TiqTime;
            // The account is registered on the server, and the same pair is stored in the office
            // settings so that saving a case can sign in.
            tiq.Accounts["kantoor@tiq"] = "geheim";
            Configuration.Instance.SetOfficeSetting(Configuration.TIQTIME_USER, "kantoor@tiq");
            Configuration.Instance.SetOfficeSetting(Configuration.TIQTIME_PASSWORD, "geheim");
            // Saving the case uploads it as a project.
            Case @case = Billing.NewCase(new Client { CompanyName = "Tiq Bouw" }, 150m);
            // The case is loaded again to read the TiqTimeId assigned during the upload.
            long projectId = new Case(@case.Id).TiqTimeId;
            // The uploaded project carries the case's Guid as text in ExternalId.
            Assert.Equal(@case.Id.ToString(), (string)tiq.Projects.Single(p => (long)p["ProjectId"] == projectId)["ExternalId"]);

            var lawyer = new Employee(@case.EmployeeId) { Email = "a.advocaat@kantoor.example" };
            lawyer.Save();
            // The server user shares the lawyer's e-mail address. After SyncUsers, that user's
            // ExternalId holds the lawyer's id.
            long userId = tiq.AddUser("a.advocaat@kantoor.example", "A", "Advocaat");
            var connector = new TiqTime { UserName = "kantoor@tiq", Password = "geheim" };
            connector.SyncUsers();
            Assert.Equal(lawyer.Id.ToString(), (string)tiq.Users.Single()["ExternalId"]);

            // Books 1.25 hours on the uploaded project, dated yesterday.
            long bookingId = tiq.Book(userId, projectId, DateTime.Today.AddDays(-1), 1.25m, "Zitting voorbereid");
            // The first sync returns (true, 1, 0) and the second (true, 0, 0), so only the middle
            // count moves with the one booking.
            Assert.Equal((true, 1, 0), connector.SyncTimeEntries());

            string activityId = (string)tiq.Bookings.Single(b => (long)b["BookingId"] == bookingId)["ExternalId"];
            var activity = new Activity(Guid.Parse(activityId));
            // The 1.25 hours become a Duration of 75, since 1.25 × 60 = 75. Case, employee,
            // description and date carry over unchanged.
            Assert.Equal((@case.Id, lawyer.Id, 75, "Zitting voorbereid", DateTime.Today.AddDays(-1)),
                (activity.CaseId, activity.EmployeeId, activity.Duration, activity.Description, activity.Date));
            // Imported bookings are not imported again.
            Assert.Equal((true, 0, 0), connector.SyncTimeEntries());
        }

        [Fact]
        public void TiqTime_RefusedSignInIsLoggedAsTheDescriptionsThatCouldNotBeRead()
        {
            // This account is not registered on the server, so sign-in is refused.
            var connector = new TiqTime { UserName = "onbekend@tiq", Password = "fout" };

            // A refused sign-in gives an empty list rather than an exception.
            Assert.Empty(connector.GetActivityDescriptions());

            // Log rows are counted by component and by description prefix, using LIKE with a
            // trailing '%'.
            string sql = $"SELECT COUNT(*) FROM {_services.Database.Name}.Logs WHERE LogsComponent = 'TiqTime' AND LogsDescription LIKE @p0";
            Assert.Equal(1L, _services.Database.Raw(sql, "Kan lijst van TIQ Time tijdregelomschrijvingen niet ophalen.%"));
            // Only the failure to read descriptions is logged, with nothing about the users list.
            Assert.Equal(0L, _services.Database.Raw(sql, "Kan lijst van TIQ Time gebruikers%"));
        }

        [Fact]
        public void SplitOnline_CalculationIsSentAnonymisedAndListedForItsCase()
        {
            _services.Server.SplitOnline.ApiKeys.Add("split-sleutel");
            SplitOnlineModule.ApiKey = "split-sleutel";
            // TestApiKey checks the key against the server. Its error text is used as the
            // assertion message.
            Assert.True(SplitOnlineModule.TestApiKey(out string keyError), keyError);
            Case @case = Billing.NewCase(new Client { CompanyName = "Alimentatie" }, 150m);
            // The parties are never saved. Only their names and numbers go into the calculation
            // XML.
            var debtor = new Client { FirstName = "Jan Pieter", Surname = "Vermeulen", Number = "7001" };
            var creditor = new Client { FirstName = "Anna", Surname = "Vermeulen", Number = "7002" };
            var child = new Client { FirstName = "Sem", Surname = "Vermeulen", Number = "7003" };

            // SendXml returns the URL that opens the new calculation.
            Assert.True(SplitOnlineModule.SendXml(SplitOnlineModule.XDocumentCreateNewCalculation(@case, debtor, creditor, new List<Client> { child }),
                out string openUrl, out string error), error);

            // The calculation is listed for the case, with the case number as its Reference.
            SplitOnlineModule.Calculation calculation = Assert.Single(SplitOnlineModule.GetCalculationsByCase(@case));
            Assert.Equal(SplitOnlineModule.ApiUrlOpenCalculation(calculation.Number), openUrl);
            Assert.Equal(@case.Number, calculation.Reference);
            XDocument sent = _services.Server.SplitOnline.Calculations.Single();
            // There are three name elements ending in _ANAAM, one per person, yet the shared
            // surname appears nowhere in the sent document.
            Assert.Equal(3, sent.Descendants().Count(e => e.Name.LocalName.EndsWith("_ANAAM")));
            Assert.DoesNotContain("Vermeulen", sent.ToString());
        }

        [Fact]
        public void Mollie_InvoiceGetsAPayOnlineLinkForWhatIsToBePaid()
        {
            // The server accepts this key and links it to an office name.
            _services.Server.Mollie.ApiKeys["test_kantoor"] = "Advocatenkantoor Zuid";
            new MollieIdealContract { ApiKey = "test_kantoor", ContractOwnerId = Guid.Empty }.SaveContract();
            Billing.Connect(_services.Database);
            var client = new Client { CompanyName = "Betaal BV" };
            Case @case = Billing.NewCase(client, 200m);
            // An hour at factor 1 from two days ago falls inside the one-year window used for
            // billable activities on the next lines.
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = DateTime.Today.AddDays(-2), Duration = 60, Factor = 1, Description = "Advies" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = DateTime.Today };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, DateTime.Today.AddYears(-1), DateTime.Today, out _));
            FinalInvoice invoice = Billing.Finalize(concept);

            // Reading the variable creates the payment link on the server, which is why exactly
            // one link is found below.
            string url = new InvoiceVariables(invoice).GetValue("invoice.pay-online-url");

            JObject link = _services.Server.Mollie.PaymentLinks.Single();
            Assert.Equal(url, (string)link.SelectToken("_links.paymentLink.href"));
            Assert.Equal(invoice.Number, (string)link["description"]);
            // The amount is sent as an invariant-culture string with two decimals, for example 242
            // becomes "242.00".
            Assert.Equal(invoice.TotalAmount.ToString("0.00", CultureInfo.InvariantCulture), (string)link.SelectToken("amount.value"));
            // The page behind the link reports the invoice as not paid.
            Assert.Contains("niet betaald", new WebClient().DownloadString(url));
        }

        [Fact]
        public void IxmemexHub_SecretComesFromTheHubDatabaseAndTokensFromTheTokenHub()
        {
            // This connection string also provides the host that is stored as the hub server
            // below.
            string server = Environment.GetEnvironmentVariable("IXMEMEX_TEST_MYSQL");
            using (var connection = new MySqlConnection(server))
            {
                connection.Open();
                // The hub's database stand-in; its user's password is the one IxmemexHub derives from the key "AB-12".
                var script = new MySqlCommand(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(WebServices.WebServicesServer).Assembly.Location), "IxmemexHub.sql")), connection);
                // The script receives the password for the hub's database user through the
                // @password parameter.
                script.Parameters.AddWithValue("@password", "abx12");
                script.ExecuteNonQuery();
                // REPLACE overwrites the row on reruns instead of failing on a duplicate key.
                new MySqlCommand("REPLACE INTO solnetec.Secrets VALUES ('Ixmemex', 'hub-geheim-1')", connection).ExecuteNonQuery();
            }
            try
            {
                // Only the Server part of the connection string is stored as the hub's address.
                Configuration.Instance.SetOfficeSetting("IxmemexHubServer", new MySqlConnectionStringBuilder(server).Server);
                Configuration.Instance.SetOfficeSetting("IxmemexHubApiKey", "AB-12");
                Assert.Equal("hub-geheim-1", IxmemexHub.GetIxmemexSecret());
                // A different API key is refused.
                Assert.False(IxmemexHub.TestIxmemexHubApiKey("CD-34"));

                _services.Server.TokenHub.Put("staat-1", "toegang-1", "vernieuw-1");
                // TryGetTokens waits up to five seconds for the tokens stored under this state on
                // the token hub.
                Assert.True(new IxmemexHubGetTokens("microsoft", "staat-1").TryGetTokens(out string access, out string refresh, TimeSpan.FromSeconds(5)));
                Assert.Equal(("toegang-1", "vernieuw-1"), (access, refresh));
            }
            finally
            {
                // The hub database and its user are dropped even when an assertion failed.
                _services.Database.Raw("DROP DATABASE solnetec; DROP USER '<hub-database-user-id>'@'127.0.0.1'");
            }
        }
    }
}
