using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;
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
        private static readonly string AppPath = Path.GetDirectoryName(typeof(Configuration).Assembly.Location);
        private static readonly string InvoiceTemplate = Path.Combine(AppPath, "Templates", "Invoice", Configuration.INVOICE_DEFAULT_TEMPLATE_FILE);

        public DocumentTests(SolneTecDatabase db)
        {
            db.Connect();
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPattern", "[JJJJ]-[NNNN]");
            Configuration.Instance.SetOfficeSetting("InvoiceNumberPerPeriod", ((int)DateTools.PeriodEnumeration.Year).ToString());
        }

        private static PrintableDocument Generate(ITemplateBody body, string template)
        {
            return new DocumentGenerator { Template = new DocumentTemplate(template), TemplateBody = body }.GenerateDocument(null);
        }

        private static IEnumerable<string> Texts(IEnumerable<PrintableObject> objects)
        {
            foreach (PrintableObject printable in objects)
            {
                if (printable is PrintableText text)
                    yield return text.Text;
                else if (printable is PrintableTable table)
                    for (int row = 0; row < table.RowCount; row++)
                        foreach (PrintableTableCell cell in table.GetRow(row))
                            if (cell != null)
                                yield return cell.Text;
            }
        }

        private static FinalInvoice NewInvoice(string clientName, decimal hourRate, int minutes, decimal disbursement, DateTime date)
        {
            var client = new Client { CompanyName = clientName, Language = Language.Dutch };
            Case @case = Billing.NewCase(client, hourRate);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = date.AddDays(-20), Duration = minutes, Factor = 1, Description = "Bespreking" }.Save();
            new Disbursement { CaseId = @case.Id, Date = date.AddDays(-10), Amount = disbursement, VatPercentage = 0.21m, Description = "Deurwaarder" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = date };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, date.AddYears(-1), date, out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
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
            InvoiceBody specification = SpecificationBody.GetBody();
            specification.Invoice = invoice;
            var documents = new List<PrintableDocument> { Generate(body, InvoiceTemplate), Generate(specification, InvoiceTemplate) };

            string folder = Path.Combine(Path.GetTempPath(), "j14-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pdf = new PdfFacade { PrintableDocuments = documents, OutputFolder = folder, FileName = invoice.Number + ".pdf" };
                pdf.CreatePdfFile();
                Assert.Equal(2, PdfText.PageCount(pdf.OutputFile));
                Assert.Contains(invoice.Number, PdfText.Page(pdf.OutputFile, 0));
                Assert.Contains("Bespreking", PdfText.Page(pdf.OutputFile, 1));

                var printer = new DocumentPrinter { Documents = documents };
                Assert.Equal(2, printer.CreatePrintPreview(30).Count);
                string ps = Path.Combine(folder, "print.ps");
                printer.Print(new PrinterSettings { PrinterName = PdfFacade.PrinterName, PrintToFile = true, PrintFileName = ps });
                Assert.Contains("%%Pages: 2", File.ReadAllText(ps));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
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
            var client = new Client { CompanyName = "Drukkerij " + style, Language = Language.Dutch };
            Case @case = Billing.NewCase(client, 200.06m);
            new Activity { CaseId = @case.Id, EmployeeId = @case.EmployeeId, Date = new DateTime(2025, 6, 2), Duration = 30, Factor = 1, Description = "Bespreking" }.Save();
            new Disbursement { CaseId = @case.Id, Date = new DateTime(2025, 6, 3), Amount = 100.03m, VatPercentage = 0.21m, Description = "Deurwaarder" }.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2025, 6, 30) };
            concept.AddActivities(InvoiceLogic.GetBillableActivities(client, @case, Guid.Empty, Guid.Empty, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), out _));
            concept.AddDisbursements(InvoiceLogic.GetBillableDisbursements(client, @case, Guid.Empty, Guid.Empty));
            FinalInvoice invoice = Billing.Finalize(concept);

            InvoiceBody body = InvoiceBody.GetBody();
            body.Invoice = invoice;
            PrintableDocument document = Generate(body, InvoiceTemplate);

            Assert.Equal(decimal.Parse(total, System.Globalization.CultureInfo.InvariantCulture), invoice.TotalAmount);
            string pdf = Path.Combine(Path.GetTempPath(), "j14-" + style + ".pdf");
            new DocumentPdfGenerator { Documents = new[] { document }, OutputFile = pdf }.GeneratePdfFile();
            string text = PdfText.Page(pdf, 0);
            File.Delete(pdf);
            Assert.Contains(invoice.Number, text);
            Assert.Contains(NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount, Language.Dutch), text);
        }
    }
}
