using System;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using Norlania.Library.DataTypes;
using Xunit;

namespace InvoicingTests
{
    /// <summary>
    /// All tests share one database: the product's data layer gives each thread (also the pool threads of its
    /// caches) the connection of the first thread, so a second database would not be seen by them.
    /// </summary>
    [CollectionDefinition(Billing.Database)]
    public class DatabaseCollection : ICollectionFixture<BusinessLayerTests.SolneTecDatabase>
    {
    }

    /// <summary>
    /// A client with a case billed on hours, and the step from concept to numbered final invoice as an
    /// invoicing user takes it.
    /// </summary>
    internal static class Billing
    {
        public const string Database = "Database";

        /// <summary>
        /// Connects this test's thread and numbers invoices per year, as "2026-0001".
        /// </summary>
        public static void Connect(BusinessLayerTests.SolneTecDatabase db)
        {
            db.Connect();
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPattern", "[JJJJ]-[NNNN]");
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPerPeriod", ((int)DateTools.PeriodEnumeration.Year).ToString());
        }

        public static Case NewCase(Client client, decimal hourRate, decimal officeCosts = 0m)
        {
            var lawyer = new Employee { FullName = "Mr. A. Advocaat", ShortName = "AA" };
            lawyer.Save();
            var policy = new FeePolicy { Name = "Uurtarief", Type = FeePolicyType.OneHourFee, BillActivities = true, CalculateOfficeCosts = officeCosts > 0 };
            policy.AddHourRate(Guid.Empty, new DateTime(2000, 1, 1), hourRate);
            policy.Save();
            if (officeCosts > 0)
                new OfficeCostsPercentage { FeePolicyId = policy.Id, StartDate = new DateTime(2000, 1, 1), Percentage = officeCosts }.Save();
            client.Save();
            var @case = new Case { Name = client.CompanyName + " / Zuid", Number = Guid.NewGuid().ToString("N").Substring(0, 8), FeePolicyId = policy.Id, EmployeeId = lawyer.Id };
            @case.AddParty(client.Id, client, 1m, Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            FeePolicyCache.Instance.RefreshCache();
            return @case;
        }

        public static FinalInvoice Finalize(ConceptInvoice concept)
        {
            concept.Save();
            FinalInvoice invoice = Invoice.CreateFinalInvoice(concept);
            string number = NumberGenerator.Instance.GenerateNewInvoiceNumber(invoice.Date, Guid.Empty, Guid.Empty);
            if (!NumberGenerator.Instance.ClaimInvoiceNumber(number, invoice.Id))
                throw new InvalidOperationException("Number " + number + " is taken.");
            invoice.Number = number;
            invoice.Save();
            return new FinalInvoice(invoice.Id);
        }
    }
}
