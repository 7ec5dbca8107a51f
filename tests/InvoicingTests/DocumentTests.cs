/*
 * Builds invoices and reminders through the Billing helpers, fills the invoice and reminder
 * templates found beside the product assembly through Generate, and checks the result as PDF text,
 * print preview, a PostScript print file or text extracted by Ghostscript. Office settings such as
 * InvoiceStyle, PdfGenerator and InvoiceDisbursementSpecification live in the shared Configuration
 * and persist between tests, so each test sets the ones it depends on before it builds anything.
 * NewInvoice makes the common invoice with one activity and one disbursement. Tests that need
 * office costs, reminders or output running over several pages set up their own cases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.ValueTypes;
using SolneTec.Printing;
using BusinessLayerTests;
using Xunit;

namespace InvoicingTests
{
    /// <summary>
    /// Invoice documents: a body fills the shipped template through DocumentGenerator, on MariaDB.
    /// </summary>
    [Collection(Billing.Database)]
    public class DocumentTests
    {
        /// <summary>
        /// Templates are looked up next to the assembly that holds Configuration, not next to the
        /// test assembly.
        /// </summary>
        private static readonly string AppPath = Path.GetDirectoryName(typeof(Configuration).Assembly.Location);
        private static readonly string InvoiceTemplate = Path.Combine(AppPath, "Templates", "Invoice", Configuration.INVOICE_DEFAULT_TEMPLATE_FILE);
        private static readonly string ReminderTemplate = Path.Combine(AppPath, "Templates", "Reminder", Configuration.REMINDER_DEFAULT_TEMPLATE_FILE);

        /// <summary>
        /// xUnit creates an instance per test, so the connection and the yearly invoice numbering
        /// are in place before every test.
        /// </summary>
        public DocumentTests(SolneTecDatabase db)
        {
            Billing.Connect(db);
        }

        /// <summary>
        /// Loads the template anew on every call and lets DocumentGenerator pair it with the body.
        /// The PrintableDocument it returns is what PdfText, PdfFacade and DocumentPrinter work on
        /// below.
        /// </summary>
        private static PrintableDocument Generate(ITemplateBody body, string template)
        {
            return new DocumentGenerator { Template = new DocumentTemplate(template), TemplateBody = body }.GenerateDocument(null);
        }

        /// <summary>
        /// The activity falls 20 days and the disbursement 10 days before the invoice date. The
        /// activity window runs from one year before the date up to the date itself, so the
        /// activity falls inside it; disbursements are fetched without any date range.
        /// </summary>
        private static FinalInvoice NewInvoice(string clientName, decimal hourRate, int minutes, decimal disbursement, DateTime date)
        {
            var client = new Client { CompanyName = clientName, Language = Language.Dutch };
            Case @case = Billing.NewCase(client, hourRate);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = date.AddDays(-20), Duration = minutes, Factor = 1, Description = "Bespreking" }.Save();
            new Disbursement { CaseId = @case.Id, Date = date.AddDays(-10), Amount = disbursement, VatPercentage = 0.21m, Description = "Deurwaarder" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = date };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, date.AddYears(-1), date, out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            // Returns the numbered final invoice as reloaded by Billing.Finalize.
            return Billing.Finalize(concept);
        }

        [Fact]
        public void InvoiceAndSpecificationBecomeAPdfAPreviewAndAPrint()
        {
            Assert.True(PdfFacade.IsPdfPrinterInstalled, "No printer: start stubs/StandInPrinter/start.sh and export CUPS_SERVER.");
            Configuration.Instance.SetOfficeSetting("PdfGenerator", "1");
            FinalInvoice invoice = NewInvoice("Slagerij West", 180m, 120, 40m, new DateTime(2024, 9, 30));
            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = invoice;
            // The same invoice goes to both the invoice body and the specification body.
            InvoiceBody specification = SpecificationBody.GetBody();
            specification.Invoice = invoice;
            var documents = new List<PrintableDocument> { Generate(body, InvoiceTemplate), Generate(specification, InvoiceTemplate) };

            // A unique temp folder per run. It is deleted, with its files, in finally, whether or
            // not an assert fails.
            string folder = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pdf = new PdfFacade { PrintableDocuments = documents, OutputFolder = folder, FileName = invoice.Number + ".pdf" };
                pdf.CreatePdfFile();
                // Two pages in all: page 0 must hold the invoice number and page 1 the activity's
                // description.
                Assert.Equal(2, PdfText.PageCount(pdf.OutputFile));
                Assert.Contains(invoice.Number, PdfText.Page(pdf.OutputFile, 0));
                Assert.Contains("Bespreking", PdfText.Page(pdf.OutputFile, 1));

                var printer = new DocumentPrinter { Documents = documents };
                // The preview is requested with 30 and must yield one entry per page of the two
                // documents.
                Assert.Equal(2, printer.CreatePrintPreview(30).Count);
                string ps = Path.Combine(folder, "print.ps");
                // Printing to file writes PostScript, and its %%Pages: 2 comment confirms that
                // both documents went out as two pages.
                printer.Print(new PrinterSettings { PrinterName = PdfFacade.PrinterName, PrintToFile = true, PrintFileName = ps });
                Assert.Contains("%%Pages: 2", File.ReadAllText(ps));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// With the default settings an invoice becomes a PDF through the PDF printer: the printer writes the job to
        /// the file that PdfFacade put in its registry key, and the file holds the invoice. Its specification has no
        /// background while the invoice has one, so the PDF is made without a background.
        /// </summary>
        [Fact]
        public void InvoiceBecomesAPdfThroughThePdfPrinter()
        {
            Configuration.Instance.SetOfficeSetting("PdfGenerator", "0");
            FinalInvoice invoice = NewInvoice("Bakkerij Zuid", 120m, 60, 25m, new DateTime(2024, 10, 31));
            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = invoice;
            InvoiceBody specification = SpecificationBody.GetBody();
            specification.Invoice = invoice;
            var documents = new[] { Generate(body, InvoiceTemplate), Generate(specification, InvoiceTemplate) };
            // Only the first document gets a background PDF, so the two documents differ in this
            // respect.
            documents[0].PdfBackground = Path.Combine(AppPath, "briefpapier.pdf");
            documents[1].PdfBackground = null;

            string folder = Path.Combine(Path.GetTempPath(), "ixmemex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pdf = new PdfFacade { PrintableDocuments = documents, OutputFolder = folder, FileName = invoice.Number + ".pdf" };
                pdf.CreatePdfFile();
                // CreatePdfFile must have produced the file by the time it returns.
                Assert.True(File.Exists(pdf.OutputFile), "The PDF printer wrote no file.");
                // Ghostscript's txtwrite device writes the PDF's text to standard output. The
                // output is read to the end before WaitForExit, because waiting first could block
                // on a full pipe.
                var gs = Process.Start(new ProcessStartInfo("gs", "-q -sDEVICE=txtwrite -o - \"" + pdf.OutputFile + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                string text = gs.StandardOutput.ReadToEnd();
                gs.WaitForExit();
                Assert.Contains(invoice.Number, text);
                // The total is looked for in its Dutch money format.
                Assert.Contains(NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount, Language.Dutch), text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Every text a document names stands in the language file: an invoice with office costs and a reminder over
        /// two invoices print no "ERROR" of an unknown variable.
        /// </summary>
        [Fact]
        public void InvoiceWithOfficeCostsAndReminderOverTwoInvoicesPrintEveryText()
        {
            var client = new Client { CompanyName = "Bloemist Oost", Language = Language.Dutch };
            // Passing 0.06 as officeCosts makes Billing.NewCase turn on office costs and add a 6%
            // office costs percentage to the fee policy.
            Case @case = Billing.NewCase(client, 150m, 0.06m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2025, 2, 3), Duration = 90, Factor = 1, Description = "Overleg" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2025, 2, 28) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2025, 1, 1), new DateTime(2025, 2, 28), out _));
            FinalInvoice first = Billing.Finalize(concept);
            // The concept variable is reused for the second invoice, in the same case, with a
            // fixed fee of 500 at 21% VAT.
            concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2025, 3, 31) };
            concept.AddFixedAmount(@case.Id, TurnoverType.FixedFee, "Vaste prijs", 500m, 0.21m, 0m);
            FinalInvoice second = Billing.Finalize(concept);
            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = first;
            // Concerning holds a variable that is expected to expand into both invoice numbers
            // joined by en, which is checked below.
            var reminder = new Reminder { ClientId = client.Id, Date = new DateTime(2025, 6, 2), Type = ReminderType.FirstReminder, IsConcept = false, Concerning = "Declaraties [%reminder.invoices%]" };
            reminder.AddInvoice(first.Id);
            reminder.AddInvoice(second.Id);
            // Saved only after both invoices have been added.
            reminder.Save();
            ReminderBody reminderBody = ReminderBody.GetBody();
            reminderBody.Reminder = reminder;

            // PdfText.Pages returns one text per page, and they are joined so the checks look
            // across all pages.
            string invoiceText = string.Concat(PdfText.Pages(Generate(body, InvoiceTemplate)));
            string reminderText = string.Concat(PdfText.Pages(Generate(reminderBody, ReminderTemplate)));
            Assert.Contains("Kantoorkosten", invoiceText);
            Assert.Contains(first.Number + " en " + second.Number, reminderText);
            Assert.DoesNotContain("ERROR", invoiceText + reminderText);
        }

        /// <summary>
        /// A fee and a taxed disbursement of 100.03 each: 21% VAT is 21.01 on each apart, 42.01 on both together,
        /// so the total depends on how the layout groups the VAT. The invoice's own total must be the one printed.
        /// </summary>
        [Theory]
        [InlineData(InvoiceLayoutEnumeration.TableLayout, "242.07")]
        [InlineData(InvoiceLayoutEnumeration.OneColumnLayout, "242.07")]
        [InlineData(InvoiceLayoutEnumeration.GroupLayout, "242.08")]
        public void InvoicePrintsItsOwnTotalInEachStyle(InvoiceLayoutEnumeration style, string total)
        {
            Configuration.Instance.SetOfficeSetting("InvoiceStyle", ((int)style).ToString());
            // 200.06 an hour for 30 minutes gives a fee of 100.03, matching the disbursement, so
            // the two sum to 200.06. 242.07 is that sum plus 42.01 VAT taken on both together, and
            // 242.08 is the sum plus 21.01 taken twice.
            FinalInvoice invoice = NewInvoice("Drukkerij " + style, 200.06m, 30, 100.03m, new DateTime(2025, 6, 30));

            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = invoice;
            PrintableDocument document = Generate(body, InvoiceTemplate);

            // The expected total is parsed with the invariant culture, so its dot is read as the
            // decimal separator. The stored total is checked before the printed one.
            Assert.Equal(decimal.Parse(total, System.Globalization.CultureInfo.InvariantCulture), invoice.TotalAmount);
            // Single requires the whole invoice to fit on one page.
            string text = PdfText.Pages(document).Single();
            Assert.Contains(invoice.Number, text);
            Assert.Contains(NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount, Language.Dutch), text);
        }

        /// <summary>
        /// A specification longer than a page goes on over the next pages without losing or repeating a line, and its
        /// disbursements follow its activities: text measured one way and drawn another would run lines into each other.
        /// </summary>
        [Fact]
        public void SpecificationRunsOverPagesWithEveryActivityOnce()
        {
            var client = new Client { CompanyName = "Timmerman Noord", Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 100m);
            // 60 activities of 6 minutes, one per day, with long descriptions so the specification
            // needs more than one page. The two-digit day keeps each label unique and in order.
            for (int day = 1; day <= 60; day++)
                new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2020, 1, 1).AddDays(day), Duration = 6, Factor = 1, Description = "Regel" + day.ToString("00") + " bespreking met de cliënt over de stand van zaken" }.Save();
            // Five disbursements of 10 at 21% VAT, all dated after every activity.
            for (int day = 1; day <= 5; day++)
                new Disbursement { CaseId = @case.Id, Date = new DateTime(2020, 3, 1).AddDays(day), Amount = 10m, VatPercentage = 0.21m, Description = "Kosten" + day.ToString("00") + " betekening van de dagvaarding" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2020, 3, 31) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            FinalInvoice invoice = Billing.Finalize(concept);
            InvoiceBody specification = SpecificationBody.GetBody();
            specification.Invoice = invoice;
            PrintableDocument document = Generate(specification, InvoiceTemplate);

            string[] pages = PdfText.Pages(document);
            string text = string.Concat(pages);
            Assert.True(pages.Length > 1);
            var lines = Enumerable.Range(1, 60).Select(day => "Regel" + day.ToString("00")).Append("Totaal").Concat(Enumerable.Range(1, 5).Select(day => "Kosten" + day.ToString("00"))).Append("Totaal");
            // Regex matches follow the order of the text across the joined pages. The sequence
            // must therefore run Regel01 to Regel60, then Totaal, then Kosten01 to Kosten05, then
            // Totaal; a line that is lost, repeated or out of place breaks it.
            Assert.Equal(lines, Regex.Matches(text, @"(Regel|Kosten)\d\d|Totaal").Cast<Match>().Select(match => match.Value));
        }

        [Theory]
        [InlineData(InvoiceLayoutEnumeration.TableLayout)]
        [InlineData(InvoiceLayoutEnumeration.OneColumnLayout)]
        [InlineData(InvoiceLayoutEnumeration.GroupLayout)]
        public void InvoiceLinesRunOverPages(InvoiceLayoutEnumeration style)
        {
            // The disbursement specification setting is True while the invoice is built and
            // finalized, and it is set back to False before the body is generated.
            Configuration.Instance.SetOfficeSetting("InvoiceStyle", ((int)style).ToString());
            Configuration.Instance.SetOfficeSetting("InvoiceDisbursementSpecification", "True");
            var client = new Client { CompanyName = "Schilder " + style, Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 100m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2019, 1, 2), Duration = 60, Factor = 1, Description = "Werk" }.Save();
            for (int day = 1; day <= 45; day++)
                new Disbursement { CaseId = @case.Id, Date = new DateTime(2019, 1, 1).AddDays(day), Amount = day, VatPercentage = day % 2 == 0 ? 0.21m : 0m, Description = "Kosten" + day.ToString("00") }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2019, 3, 31) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2019, 1, 1), new DateTime(2019, 12, 31), out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            FinalInvoice invoice = Billing.Finalize(concept);
            Configuration.Instance.SetOfficeSetting("InvoiceDisbursementSpecification", "False");
            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = invoice;
            PrintableDocument document = Generate(body, InvoiceTemplate);

            string[] pages = PdfText.Pages(document);
            string text = string.Concat(pages);
            Assert.True(pages.Length > 1);
            // Both sides are sorted, so this checks that each Kosten label appears exactly once
            // across the pages, but not their order.
            Assert.Equal(Enumerable.Range(1, 45).Select(day => "Kosten" + day.ToString("00")).OrderBy(x => x), Regex.Matches(text, @"Kosten\d\d").Cast<Match>().Select(match => match.Value).OrderBy(x => x));
            // The invoice's own total must appear somewhere in the document in Dutch money format.
            Assert.Contains(NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount, Language.Dutch), text);
        }
    }
}
