/*
 * Builds a client, a case and its work in the shared database for each test, turns the work into a
 * concept invoice, finalizes it through Billing and checks totals, lines, VAT, numbering and what
 * stays billable. Invoice, case and archive numbers come from counters that all tests share. The
 * tests use different years and number kinds, and the numbers they assert rely on this. The
 * constructor runs before every test and sets invoice numbering back to the per-year pattern.
 */
using System;
using System.Linq;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Invoices;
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
            // xUnit makes a new instance for each test, so this resets the invoice number settings
            // before every test, whatever an earlier test set.
            Billing.Connect(db);
        }

        [Fact]
        public void ActivitiesAndDisbursementsBecomeANumberedFinalInvoice()
        {
            var client = new Client { CompanyName = "Bakkerij Noord", Number = "3001", Language = Language.Dutch };
            // 200 an hour, with office costs of 0.06, that is 6% of the fee.
            Case @case = Billing.NewCase(client, 200m, 0.06m);
            // Duration is in minutes: 90 minutes is 1.5 hours.
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2026, 3, 2), Duration = 90, Factor = 1, Description = "Zitting" }.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2026, 3, 3), Amount = 100m, VatPercentage = 0.21m, Description = "Kopieën" }.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2026, 3, 4), Amount = 50m, VatPercentage = 0m, Description = "Griffierecht" }.Save();

            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2026, 3, 31) };
            // The year range holds the activity's date; the set of case ids is not needed when a
            // case is named.
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            // Finalize saves the concept, claims the next number and reloads the invoice, so the
            // assertions read what was stored.
            FinalInvoice saved = Billing.Finalize(concept);

            Assert.Equal("2026-0001", saved.Number);
            Assert.False(saved.IsConcept);
            // 1.5 h x 200 = 300 with 6% office costs, 100 taxed at 21%, 50 untaxed: 418 + 87.78 VAT + 50.
            Assert.Equal(555.78m, saved.TotalAmount);
            // The office costs get their own line of 18, 6% of 300, next to the fee and the two
            // disbursements; VAT is not among these lines.
            Assert.Equal(new[] { 18m, 50m, 100m, 300m }, saved.GetAllLines().Select(line => line.Amount).OrderBy(amount => amount));
            // Claiming 2026-0001 moved the year's counter on, so the next number for the same date
            // is 2026-0002.
            Assert.Equal("2026-0002", NumberGenerator.Instance.GenerateNewInvoiceNumber(saved.Date, Guid.Empty, Guid.Empty));
            // The invoiced activity is no longer billable.
            Assert.Empty(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), out _));
        }

        [Fact]
        public void RetainerInvoiceIsDeductedFromTheNextInvoice()
        {
            var client = new Client { CompanyName = "Garage Oost", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 200m);
            var retainerConcept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2023, 2, 1) };
            // A retainer of 500 at 21% VAT gives 500 + 105 = 605.
            retainerConcept.AddFixedAmount(@case.Id, TurnoverType.Retainer, "Voorschot", 500m, 0.21m, 0m);
            FinalInvoice retainerInvoice = Billing.Finalize(retainerConcept);
            Assert.Equal(605m, retainerInvoice.TotalAmount);

            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2023, 3, 6), Duration = 180, Factor = 1, Description = "Dagvaarding" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2023, 3, 31), RetainerSettlement = RetainerSettlement.SettleToZero };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2023, 1, 1), new DateTime(2023, 12, 31), out _));
            // Picks the retainer invoiced above to settle against this invoice; with SettleToZero
            // it is deducted in full.
            concept.SetDefaultSettleableRetainers();
            FinalInvoice invoice = Billing.Finalize(concept);

            // 600 fee + 126 VAT, less the retainer of 500 + 105 VAT.
            Assert.Equal(121m, invoice.TotalAmount);
            // The fee line is 600, 180 minutes at 200, and the retainer comes back as -500; 726 -
            // 605 = 121.
            Assert.Equal(new[] { -500m, 600m }, invoice.GetAllLines().Select(line => line.Amount).OrderBy(amount => amount));
            // Once settled, the retainer is no longer offered.
            Assert.Empty(concept.GetAvailableRetainers());
        }

        /// <summary>
        /// A period invoice names no case: it bills the work of all the client's cases that are billed together.
        /// </summary>
        [Fact]
        public void PeriodInvoiceWithoutACaseBillsTheCasesBilledTogether()
        {
            var client = new Client { CompanyName = "Bloemist Zuid", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 100m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2022, 5, 9), Duration = 60, Factor = 1, Description = "Brief" }.Save();

            // No CaseId: the concept is for the client as a whole.
            var concept = new DebetConceptInvoice { ClientId = client.Id, Date = new DateTime(2022, 5, 31) };
            // With null for the case, GetBillableActivities looks across the client's cases and
            // returns in caseIds the cases it took work from.
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, null, Guid.Empty, Guid.Empty, new DateTime(2022, 5, 1), new DateTime(2022, 5, 31), out Set<Guid> caseIds));
            FinalInvoice invoice = Billing.Finalize(concept);

            Assert.Equal(new[] { @case.Id }, caseIds);
            // One hour at 100 plus 21% VAT gives 121.
            Assert.Equal(121m, invoice.TotalAmount);
        }

        /// <summary>
        /// The English codes of the pattern lists (LAW, YY, Q) count per lawyer and quarter like ADV, JJ and K.
        /// </summary>
        [Fact]
        public void NumberPatternWithLawyerAndQuarterCodesCountsPerLawyerAndQuarter()
        {
            Configuration.Instance.SetOfficeSetting("CaseNumberPerLawyer", "True");
            Configuration.Instance.SetOfficeSetting("CaseNumberPerPeriod", ((int)DateTools.PeriodEnumeration.Quarter).ToString());
            // For 3 May 2021 the pattern gives lawyer code AA, year 21, quarter 2 and a two-digit
            // counter: AA/212-01.
            Configuration.Instance.SetOfficeSetting("CaseNumberPattern", "[LAW]/[YY][Q]-[NN]");
            Case @case = Billing.NewCase(new Client { CompanyName = "Bakkerij Quarter" }, 100m);
            NumberGenerator generator = NumberGenerator.Instance;
            // Called after the settings change and before the first number is asked for.
            generator.Init();
            var may = new DateTime(2021, 5, 3);

            string first = generator.GenerateNewCaseNumber(may, Guid.Empty, @case.EmployeeId, Guid.Empty);
            Assert.Equal("AA/212-01", first);
            Assert.True(generator.ClaimCaseNumber(first, @case.Id));
            // 01 is claimed, so the next number in that quarter is 02.
            Assert.Equal("AA/212-02", generator.GenerateNewCaseNumber(may, Guid.Empty, @case.EmployeeId, Guid.Empty));
            // Three months on is August, quarter 3, whose counter starts again at 01.
            Assert.Equal("AA/213-01", generator.GenerateNewCaseNumber(may.AddMonths(3), Guid.Empty, @case.EmployeeId, Guid.Empty));
            // The counters rebuilt from the numbers in use give the same next number.
            generator.ResetRegisteredNumbers();
            // 02 and not 01 shows that the rebuilt counter saw the claimed AA/212-01.
            Assert.Equal("AA/212-02", generator.GenerateNewCaseNumber(may, Guid.Empty, @case.EmployeeId, Guid.Empty));
        }

        [Fact]
        public void CreditInvoicePaysOffTheDebitInvoiceAndFreesItsWork()
        {
            var client = new Client { CompanyName = "Fietsenmaker Oost", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 100m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2021, 3, 1), Duration = 120, Factor = 1, Description = "Overleg" }.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2021, 3, 2), Amount = 10m, VatPercentage = 0.21m, Description = "Porto" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2021, 3, 31) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31), out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            FinalInvoice debit = Billing.Finalize(concept);
            // 2 hours at 100 plus a disbursement of 10, both at 21%: 210 × 1.21 = 254.10.
            Assert.Equal(254.10m, debit.TotalAmount);

            // The credit concept mirrors the debit invoice; only its date is changed before it is
            // finalized.
            CreditConceptInvoice creditConcept = debit.CreateCreditConceptInvoice();
            creditConcept.Date = new DateTime(2021, 4, 15);
            FinalInvoice credit = Billing.Finalize(creditConcept);

            Assert.Equal(-254.10m, credit.TotalAmount);
            // The debit invoice is loaded again so AmountToPay reflects the credit.
            Assert.Equal(0m, new FinalInvoice(debit.Id).AmountToPay);
            // The credit hands the activity and the disbursement back, so each is billable again.
            Assert.Single(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31), out _));
            Assert.Single(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
        }

        /// <summary>
        /// VAT follows the date of the work: 19% before 1 October 2012, 21% from then on. Each rate gets its own
        /// fee line and VAT line; the debtor line carries the invoice total.
        /// </summary>
        [Fact]
        public void WorkAroundAVatChangeGetsALineAndAVatLinePerRate()
        {
            var client = new Client { CompanyName = "Bakkerij Btw", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 100m);
            // One hour before the rate change and one hour after it.
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2012, 9, 28), Duration = 60, Factor = 1, Description = "Oud" }.Save();
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2012, 10, 2), Duration = 60, Factor = 1, Description = "Nieuw" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2012, 10, 31) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2012, 1, 1), new DateTime(2012, 12, 31), out _));
            FinalInvoice invoice = Billing.Finalize(concept);

            // 100 at 19% plus 100 at 21%: 119 + 121 = 240.
            Assert.Equal(240m, invoice.TotalAmount);
            Assert.Equal(new[] { 0.19m, 0.21m }, invoice.GetAllLines().Select(line => line.VatPercentage).OrderBy(vat => vat));
            // The first accounting line is checked as the debtor booking; each VAT line is found
            // below by its book's configuration key.
            var lines = invoice.CreateAccountingLines(false, true, false);
            Assert.True(lines[0].IsDebet);
            Assert.Equal(AccountingBook.Debtors.ConfigurationKey, lines[0].Book.ConfigurationKey);
            Assert.Equal(invoice.TotalAmount, lines[0].Amount);
            // 19 is 19% of 100 on the old high-rate VAT book, and 21 on the current one.
            Assert.Equal(19m, lines.Single(line => line.Book.ConfigurationKey == AccountingBook.VatOldHighPayable.ConfigurationKey).Amount);
            Assert.Equal(21m, lines.Single(line => line.Book.ConfigurationKey == AccountingBook.VatHighPayable.ConfigurationKey).Amount);
        }

        /// <summary>
        /// A relative year code ([YY-2000]: years since 2000) keeps its counter when the counters are rebuilt.
        /// </summary>
        [Fact]
        public void RebuiltCountersKeepTheRelativeYearPattern()
        {
            // For 2021, [YY-2000] gives 21 and [NNN] a three-digit counter, so the first number is
            // A21-001.
            Configuration.Instance.SetOfficeSetting("ArchiveNumberPattern", "A[YY-2000]-[NNN]");
            Case @case = Billing.NewCase(new Client { CompanyName = "Archief Noord" }, 100m);
            NumberGenerator generator = NumberGenerator.Instance;
            var date = new DateTime(2021, 8, 2);

            string first = generator.GenerateNewArchiveNumber(date, Guid.Empty, Guid.Empty);
            Assert.Equal("A21-001", first);
            Assert.True(generator.ClaimArchiveNumber(first, @case.Id));
            generator.ResetRegisteredNumbers();
            // 002 shows that the counter rebuilt from the claimed A21-001 read its year back
            // through the relative year code.
            Assert.Equal("A21-002", generator.GenerateNewArchiveNumber(date, Guid.Empty, Guid.Empty));
        }
    }
}
