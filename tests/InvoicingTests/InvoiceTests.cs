using System;
using System.Linq;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using BusinessLayerTests;
using Xunit;

namespace InvoicingTests
{
    /// <summary>
    /// Billable work of a case becomes a numbered final invoice, on MariaDB (IXMEMEX_TEST_MYSQL).
    /// </summary>
    [Collection(Billing.Database)]
    public class InvoiceTests
    {
        public InvoiceTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        [Fact]
        public void ActivitiesAndDisbursementsBecomeANumberedFinalInvoice()
        {
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPattern", "[JJJJ]-[NNNN]");
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPerPeriod", ((int)DateTools.PeriodEnumeration.Year).ToString());

            var client = new Client { CompanyName = "Bakkerij Noord", Number = "3001", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 200m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2026, 3, 2), Duration = 90, Factor = 1, Description = "Zitting" }.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2026, 3, 3), Amount = 100m, VatPercentage = 0.21m, Description = "Kopieën" }.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2026, 3, 4), Amount = 50m, VatPercentage = -1m, Description = "Griffierecht" }.Save();

            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2026, 3, 31) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            FinalInvoice saved = Billing.Finalize(concept);

            Assert.Equal("2026-0001", saved.Number);
            Assert.False(saved.IsConcept);
            // 1.5 h x 200 = 300 and 100 taxed at 21%, 50 untaxed: 300 + 100 + 84 VAT + 50.
            Assert.Equal(534m, saved.TotalAmount);
            Assert.Equal(new[] { 50m, 100m, 300m }, saved.GetAllLines().Select(line => line.Amount).OrderBy(amount => amount));
            Assert.Equal("2026-0002", NumberGenerator.Instance.GenerateNewInvoiceNumber(saved.Date, Guid.Empty, Guid.Empty));
            Assert.Empty(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), out _));
        }
    }
}
