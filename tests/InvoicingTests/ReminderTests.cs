/*
 * Builds invoices and reminders through the business layer on the shared test database, then
 * checks the amounts the reminders carry and what the printed reminder shows. The private Interest
 * helper feeds each invoice of a reminder into an InterestCalculator, and the two calculator-only
 * facts check the capitalized and payment-split methods against fixed dates. The reminder test
 * runs in order: finalize an invoice, offer it for a first reminder, save that reminder, offer it
 * for a second reminder, add interest and collection costs, reload it, then render it to a PDF and
 * read the text back with PdfText.
 */
using System;
using System.IO;
using System.Linq;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.ValueTypes;
using SolneTec.Printing;
using Xunit;

namespace InvoicingTests
{
    /// <summary>
    /// First and second reminder of an unpaid invoice, with statutory interest and collection costs, on MariaDB.
    /// </summary>
    [Collection(Billing.Database)]
    public class ReminderTests
    {
        /// <summary>
        /// xUnit injects the shared database fixture for the collection, so these tests don't run
        /// in parallel with other tests on the same database; each test connects again before it
        /// creates data.
        /// </summary>
        public ReminderTests(BusinessLayerTests.SolneTecDatabase db)
        {
            Billing.Connect(db);
        }

        /// <summary>
        /// Statutory commercial interest on what the reminder's invoices still owe, from the day the code
        /// starts it (ReminderLegalInterestDays after the invoice date) to the reminder date.
        /// </summary>
        private static decimal Interest(Reminder reminder)
        {
            var calculator = new InterestCalculator { EndDate = reminder.Date, ConsumerOrTrading = ConsumerOrTrading.Trading, InterestMethod = InterestMethod.StatutoryEffectiveCompound };
            foreach (FinalInvoice invoice in reminder.GetInvoices())
                calculator.AddMutation(invoice.Date.AddDays(30), invoice.AmountToPay, invoice.Number, invoice.Id);
            return calculator.Calculate();
        }

        [Fact]
        public void CapitalizedInterestFromALeapDayRunsIntoTheNextYear()
        {
            var calculator = new InterestCalculator { EndDate = new DateTime(2025, 3, 31), ConsumerOrTrading = ConsumerOrTrading.Trading, InterestMethod = InterestMethod.StatutoryCapitalizedCompound };
            calculator.AddMutation(new DateTime(2024, 2, 29), 1000m, "F-1", Guid.NewGuid());
            // 12.5% on 1000 up to 27 February 2025, then on 1000 plus that interest from 28 February.
            Assert.Equal(137.04m, calculator.Calculate());
        }

        [Fact]
        public void SvenSauerCapitalizesAtAPaymentBeforeARateChange()
        {
            var calculator = new InterestCalculator { EndDate = new DateTime(2023, 8, 31), ConsumerOrTrading = ConsumerOrTrading.Trading, InterestMethod = InterestMethod.StatutorySvenSauerAndKluwer };
            Guid invoiceId = Guid.NewGuid();
            calculator.AddMutation(new DateTime(2023, 3, 1), 1000m, "F-1", invoiceId);
            // The negative amount is a payment, tied to the invoice by the same id, so it lowers
            // the sum that bears interest from 1 June on.
            calculator.AddMutation(new DateTime(2023, 6, 1), -200m, "Betaling", invoiceId);
            // The interest up to the payment joins the 800 left, also after the rate change of 1 July.
            Assert.Equal(50.44m, calculator.Calculate());
        }

        [Fact]
        public void UnpaidInvoiceGetsAFirstAndASecondReminderWithInterestAndCollectionCosts()
        {
            var client = new Client { CompanyName = "Kapsalon Noord", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 100m);
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2023, 5, 2) };
            // The fee of 1000 with 21% VAT gives the 1210 the later asserts expect as the amount
            // owed (1000 × 1.21).
            concept.AddFixedAmount(@case.Id, TurnoverType.FixedFee, "Vaste prijs", 1000m, 0.21m, 0m);
            FinalInvoice invoice = Billing.Finalize(concept);

            var firstDate = new DateTime(2023, 6, 20);
            // Before a reminder is built, the invoice has to appear among the invoices the logic
            // offers for a first reminder on that date.
            Assert.Contains(invoice.Id, new ReminderLogic(null, firstDate).GetInvoicesForFirstReminder().Select(i => i.Id));
            var first = new Reminder { ClientId = client.Id, Date = firstDate, Type = ReminderType.FirstReminder, IsConcept = false };
            first.AddInvoice(invoice.Id);
            first.InterestCosts = Interest(first);
            first.Save();
            // 1210 at 10.5% a year for the 20 days from 1 June.
            Assert.Equal(6.64m, first.InterestCosts);
            // The case reaches the invoice only through its fixed-fee line.
            Assert.Contains(@case.EmployeeId, first.GetCaseOwners().Select(owner => owner.Id));

            var secondDate = new DateTime(2023, 7, 20);
            // Once the first reminder is saved, the same invoice is no longer offered for a first
            // reminder, only for a second one.
            Assert.Empty(new ReminderLogic(null, secondDate).GetInvoicesForFirstReminder().Where(i => i.Id == invoice.Id));
            Assert.Contains(invoice.Id, new ReminderLogic(null, secondDate).GetInvoicesForSecondReminder().Select(i => i.Id));
            var second = new Reminder { ClientId = client.Id, Date = secondDate, Type = ReminderType.SecondReminder, IsConcept = false };
            second.AddInvoice(invoice.Id);
            second.InterestCosts = Interest(second);
            // Collection costs are taken from what is still open, invoices minus payments; with no
            // payments this is 1210, and the expected 181.50 equals 15% of it.
            second.CollectionCosts = Tools.CollectionCost(second.InvoicesSum - second.PaymentsSum);
            second.Save();
            // 30 days at 10.5% to the rate change of 1 July, then 20 days at 12%.
            Assert.Equal(17.57m, second.InterestCosts);
            Assert.Equal(181.50m, second.CollectionCosts);
            // The reminder is loaded again by id, so the total is checked against what Save
            // stored: 1210 + 17.57 + 181.50 = 1409.07.
            Assert.Equal(1210m + 17.57m + 181.50m, new Reminder(second.Id).TotalAmount);

            ReminderBody body = ReminderBody.GetBody();
            body.Reminder = second;
            // The default reminder template is looked up in Templates/Reminder beside the assembly
            // that holds Configuration.
            string template = Path.Combine(Path.GetDirectoryName(typeof(Configuration).Assembly.Location), "Templates", "Reminder", Configuration.REMINDER_DEFAULT_TEMPLATE_FILE);
            PrintableDocument document = new DocumentGenerator { Template = new DocumentTemplate(template), TemplateBody = body }.GenerateDocument(null);
            // Single also asserts that the reminder prints on exactly one page.
            string text = PdfText.Pages(document).Single();
            Assert.Contains(invoice.Number, text);
            // The amounts are formatted by the same converter the print uses, so the check doesn't
            // depend on how Dutch money is written.
            Assert.Contains(NorlaniaToStringConverter.MoneyToPrintableString(17.57m, Language.Dutch), text);
            Assert.Contains(NorlaniaToStringConverter.MoneyToPrintableString(181.50m, Language.Dutch), text);
        }
    }
}
