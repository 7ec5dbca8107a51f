/*
 * Lays out printing bodies page by page against a short reminder template in the test output's
 * Data folder, and checks where totals, VAT rows and payment rows land once a document outgrows
 * its first page. Most tests grow a reminder or invoice by one item per round, build a new body
 * each round, and stop at the first size that spills onto a second page, so every size up to the
 * break is checked as well. CreatePageBodies is the single path into the layout, and the
 * constructor connects the shared database fixture before each test.
 */
using BusinessLayerTests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.VariableDefinitions;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Printing;
using Xunit;

// The product's caches (CountryLogic, Configuration) are filled by one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExportPrintingTests
{
    /// <summary>
    /// Printing bodies on MariaDB (IXMEMEX_TEST_MYSQL), through DocumentGenerator and a short template.
    /// </summary>
    public class PrintingTests : IClassFixture<SolneTecDatabase>
    {
        /// <summary>
        /// Resolved beside the test assembly, so the template must be copied into the build
        /// output's Data folder.
        /// </summary>
        private static readonly string Template = Path.Combine(Path.GetDirectoryName(typeof(PrintingTests).Assembly.Location), "Data", "reminder.xml");

        /// <summary>
        /// xUnit builds a new instance for every test, so Connect runs before each one against the
        /// single class fixture.
        /// </summary>
        public PrintingTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        /// <summary>
        /// The pages of a body as DocumentGenerator lays them out, before heads and foots are added.
        /// </summary>
        private static List<ICollection<PrintableObject>> CreatePageBodies(ITemplateBody body)
        {
            // No generator is involved here, so the body gets the template's head and foot
            // positions and its styles directly, and it gets them before BeforePrint.
            var template = new DocumentTemplate(Template);
            body.CmyReportHeadHeight = template.CmyReportHeadHeight;
            body.CmyReportFootTop = template.CmyReportFootTop;
            body.CmyPageHeadHeight = template.CmyPageHeadHeight;
            body.CmyPageFootTop = template.CmyPageFootTop;
            body.Styles = template.Styles;
            body.BeforePrint(template.BodyProperties);
            var pages = new List<ICollection<PrintableObject>>();
            bool morePages = true;
            // CreatePageContent returns whether another page follows. The page from the call that
            // returns false is still added, so the list ends with the last page and always holds
            // at least one.
            while (morePages)
            {
                morePages = body.CreatePageContent(out ICollection<PrintableObject> page);
                pages.Add(page);
            }
            body.AfterPrint();
            return pages;
        }

        [Fact]
        public void Reminder_TotalIsPrintedOnceWhenTheInvoicesFillThePage()
        {
            var client = new Client { CompanyName = "Bakkerij Noord", Number = "2002", Language = Language.Dutch };
            client.Save();
            var reminder = new Reminder { ClientId = client.Id, Date = new DateTime(2026, 4, 1) };
            // The Dutch text of the total label, compared as plain text against every cell below.
            string total = TemplateTextVariables.GetInstance(Language.Dutch).GetValue("t.+total");

            // One invoice more each round, up to the first one that needs a second page.
            int pages = 1;
            // Stops at the first number of invoices that needs two pages, or after 39 invoices.
            // The assert after the loop fails in that second case, and also if the layout jumps
            // straight to three pages.
            for (int n = 1; pages == 1 && n < 40; n++)
            {
                var invoice = new FinalInvoice { ClientId = client.Id, Date = new DateTime(2026, 3, 1), Number = "2026" + n.ToString("000") };
                invoice.Save();
                reminder.AddInvoice(invoice.Id);

                // The body is fetched anew each round and given the reminder, which now holds n
                // invoices.
                ReminderBody body = ReminderBody.GetBody();
                body.Reminder = reminder;
                List<ICollection<PrintableObject>> pageBodies = CreatePageBodies(body);

                pages = pageBodies.Count;
                // Counts rows, across every table on every page, that have any cell equal to the
                // total label; cells can be null, hence the ?. Exactly one such row is required at
                // every size, so a total that is repeated on the new page, or dropped, fails.
                int totals = pageBodies.SelectMany(page => page).OfType<PrintableTable>()
                    .Sum(table => Enumerable.Range(0, table.RowCount).Count(row => table.GetRow(row).Any(cell => cell?.Text == total)));
                Assert.Equal(1, totals);
            }
            Assert.Equal(2, pages);
        }

        /// <summary>
        /// GetAllLines returns this in-memory list, so a test can grow an invoice line by line
        /// without saving any lines.
        /// </summary>
        private class InvoiceWithLines : FinalInvoice
        {
            public readonly List<InvoiceLine> Lines = new List<InvoiceLine>();
            public override IEnumerable<InvoiceLine> GetAllLines() => Lines;
        }

        [Fact]
        public void InvoiceAsTable_RowsThatGoToTheNextPageStayAboveTheFootAndAreCountedOnce()
        {
            var client = new Client { CompanyName = "Glaszetterij Zuid", Number = "2004", Language = Language.Dutch };
            client.Save();
            var invoice = new InvoiceWithLines { ClientId = client.Id, Date = new DateTime(2026, 2, 1), Number = "20260201" };
            invoice.Save();
            var template = new DocumentTemplate(Template);

            // One line more each round, up to the first round whose 21% row opens the second page and the first one
            // whose new line is printed there.
            bool vatRowMoved = false, lineMoved = false;
            // The flags only ever turn true (|=), so the loop ends at the first round by which
            // both moves have been seen, or after 39 lines.
            for (int n = 1; !(vatRowMoved && lineMoved) && n < 40; n++)
            {
                invoice.Lines.Add(new FinalInvoice.InvoiceLine { Description = "Regel " + n, Amount = 100m, VatPercentage = 0.21m });
                var body = new InvoiceBodyAsTable { Invoice = invoice };
                // Single requires each page to hold exactly one table. The rows list then joins
                // every page's rows in page order.
                List<PrintableTable> tables = CreatePageBodies(body).Select(page => page.OfType<PrintableTable>().Single()).ToList();
                List<PrintableTableCell[]> rows = tables.SelectMany(table => Enumerable.Range(0, table.RowCount).Select(row => table.GetRow(row))).ToList();

                // The VAT row counts as moved when row 1 of the second page's table starts with
                // 21%. The line counts as moved when this round's newest line is in that table.
                vatRowMoved |= tables.Count > 1 && tables[1].RowCount > 1 && tables[1].GetRow(1)[0].Text.StartsWith("21%");
                lineMoved |= tables.Count > 1 && Enumerable.Range(0, tables[1].RowCount).Any(row => tables[1].GetRow(row)[0]?.Text == "Regel " + n);
                // Every page's table must end (top plus measured height) at or above the
                // template's page foot, at every size and not only at the break.
                Assert.All(tables, table => Assert.True(table.CmyTop + table.CmyCalculateHeight(template.Styles, body) <= template.CmyPageFootTop, "page past the foot with " + n + " lines"));
                Assert.All(Enumerable.Range(1, n), i => Assert.Single(rows, row => row[0]?.Text == "Regel " + i));
                // Each line is 100 at 21% VAT, so the total is 121 per line. With 3 lines, the
                // third cell of the total row must read 363 in Dutch money format.
                Assert.Equal(NorlaniaToStringConverter.MoneyToPrintableString(121m * n, Language.Dutch), rows.Single(row => row[0]?.Text == "[%t.+total%]")[2].Text);
            }
            Assert.True(vatRowMoved);
            Assert.True(lineMoved);
        }

        /// <summary>
        /// With noVat, the "VAT shifted" note after the total row must also stay above the page foot.
        /// </summary>
        [Theory]
        [InlineData(typeof(InvoiceBodyAsTable), false)]
        [InlineData(typeof(InvoiceBodyAsColumn), false)]
        [InlineData(typeof(InvoiceBodyAsTable), true)]
        [InlineData(typeof(InvoiceBodyAsColumn), true)]
        public void Invoice_TotalRowGoesToTheNextPageWhenItDoesNotFit(Type layout, bool noVat)
        {
            var client = new Client { CompanyName = "Smederij West", Number = "2005", Language = Language.Dutch };
            client.Save();
            // NoVat is set before the invoice is saved. The lines are added later, in memory only.
            var invoice = new InvoiceWithLines { ClientId = client.Id, Date = new DateTime(2026, 2, 1), Number = "20260202", NoVat = noVat };
            invoice.Save();
            var template = new DocumentTemplate(Template);

            // One line more each round, up to the first one whose total row is on the second page.
            int totalPage = 0;
            // Ends at the first size whose total row is not on the first page. A size with no
            // total row at all makes FindIndex return -1, and tables[-1] then throws.
            for (int n = 1; totalPage == 0 && n < 40; n++)
            {
                invoice.Lines.Add(new FinalInvoice.InvoiceLine { Description = "Regel " + n, Amount = 100m, VatPercentage = 0.21m });
                // Each InlineData layout type is built through its parameterless constructor and
                // used through the InvoiceBody base.
                var body = (InvoiceBody)Activator.CreateInstance(layout);
                body.Invoice = invoice;
                List<PrintableTable> tables = CreatePageBodies(body).Select(page => page.OfType<PrintableTable>().Single()).ToList();

                // The total is found by either label, the plain total or the total due, whichever
                // one the layout prints.
                totalPage = tables.FindIndex(table => Enumerable.Range(0, table.RowCount).Any(row => table.GetRow(row).Any(cell => cell?.Text == "[%t.+total%]" || cell?.Text == "[%t.+totaldue%]")));
                Assert.True(tables[totalPage].CmyTop + tables[totalPage].CmyCalculateHeight(template.Styles, body) <= template.CmyPageFootTop, "the total's page past the foot with " + n + " lines");
            }
            // The value must be exactly 1: the total has to move to the second page, not skip past
            // it.
            Assert.Equal(1, totalPage);
        }

        [Fact]
        public void Invoice_PaymentRowsGoOnTheNextPageWhenTheyFillThePage()
        {
            var client = new Client { CompanyName = "Drukkerij Oost", Number = "2003", Language = Language.Dutch };
            client.Save();
            var invoice = new FinalInvoice { ClientId = client.Id, Date = new DateTime(2026, 2, 1), Number = "20260101" };
            invoice.Save();
            // Twenty payments with amounts 1 to 20, one per day, all marked as visible on the
            // invoice.
            for (int n = 1; n <= 20; n++)
                new Payment { InvoiceId = invoice.Id, Amount = n, Type = PaymentType.PaymentIndicativeDate, Date = new DateTime(2026, 2, n), IsVisibleOnInvoice = true }.Save();
            // Initialised only after all twenty payments are saved.
            InvoiceLogic.InitializeVisiblePaymentsByInvoiceIdCache();

            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = invoice;
            List<ICollection<PrintableObject>> pageBodies = CreatePageBodies(body);

            // Every payment row must be printed exactly once across the pages. That means 20 rows
            // in all, with none lost or repeated at the break.
            Assert.True(pageBodies.Count > 1);
            int paymentRows = pageBodies.SelectMany(page => page).OfType<PrintableTable>()
                .Sum(table => Enumerable.Range(0, table.RowCount).Count(row => table.GetRow(row)[0]?.Text == "[%t.+alreadypaidbyyou%]"));
            Assert.Equal(20, paymentRows);
        }
    }
}
