using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export;
using SolneTec.BusinessLayer.Export.Debtors;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.BusinessLayer;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace AccountingExportTests
{
    /// <summary>
    /// The rules the exports rest on: anonymising, credit invoices, zero-VAT lines and files of at most 100 invoices.
    /// </summary>
    [Collection(Books.Database)]
    public class RuleTests
    {
        private static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);
        private readonly Books _books;

        public RuleTests(Books books)
        {
            _books = books;
            books.Connect();
        }

        private static T Run<T>(T export, DateTime month) where T : ExportToAccountingSystem
        {
            export.StartDate = month;
            export.EndDate = month.AddMonths(1).AddDays(-1);
            export.FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "export.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(export.FileName));
            export.CreateExportFile();
            return export;
        }

        /// <summary>
        /// The fields (unquoted) of the lines of the March file of the debit (2026-0001) and of the credit invoice (2026-0002).
        /// </summary>
        private static (List<string[]> debit, List<string[]> credit) Lines(ExportToAccountingSystem export, char delimiter)
        {
            var field = new Regex(delimiter + "(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
            List<string[]> lines = File.ReadAllLines(Run(export, Books.March).FileName, Cp1252).Select(line => field.Split(line).Select(f => f.Trim('"')).ToArray()).ToList();
            return (lines.Where(l => l.Contains("2026-0001") || l.Contains("20260001")).ToList(), lines.Where(l => l.Contains("2026-0002") || l.Contains("20260002")).ToList());
        }

        [Fact]
        public void AnonymisedExportsHoldNoClientData()
        {
            var client = new Client { CompanyName = "Bakkerij Zuid", Number = "2002", StreetName = "Dorpsstraat", HouseNumber = "3", City = "Zwolle",
                                      Country = "NL", TradeRegisterNumber = "87654321", BillingEmailAddress = "info@bakkerijzuid.nl" };
            client.Save();
            DateTime may = new DateTime(2026, 5, 1);
            Books.NewInvoice(client, "2026-0501", may.AddDays(2), "Onze werkzaamheden voor Bakkerij Zuid.");
            string[] clientData = { "Bakkerij Zuid", "Dorpsstraat", "Zwolle", "87654321", "bakkerijzuid" };

            string yuki = File.ReadAllText(Run(new ExportInvoicesToYuki { AnonimizeData = true }, may).FileName);
            string debtors = File.ReadAllText(Run(new ExportDebtorsToSnelStart { AnonimizeData = true }, may).FileName, Cp1252);

            Assert.Contains("<FullName>B2002</FullName>", yuki);
            Assert.DoesNotContain("<Remarks>", yuki);
            Assert.Contains("2002;B2002;", debtors);
            Assert.All(clientData, data => Assert.DoesNotContain(data, yuki + debtors));
            // Not anonymised, the remark is there.
            Assert.Contains("<Remarks>Onze werkzaamheden voor Bakkerij Zuid.</Remarks>", File.ReadAllText(Run(new ExportInvoicesToYuki(), may).FileName));
        }

        /// <summary>
        /// A line of half a cent (10.005 at 21%) is exported as the invoice rounds it, half away from zero: 10.01, so
        /// that Yuki totals it 12.11 as the invoice does.
        /// </summary>
        [Fact]
        public void HalfACentIsExportedAsTheInvoiceRoundsIt()
        {
            DateTime july = new DateTime(2026, 7, 1);
            var concept = new DebetConceptInvoice { ClientId = _books.Client.Id, Date = july.AddDays(2) };
            concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Vast honorarium", 10.005m, 0.21m, 0m);
            FinalInvoice invoice = Books.Finalize(concept, "2026-0701");

            XElement line = XDocument.Load(Run(new ExportInvoicesToYuki(), july).FileName).Descendants().Single(e => e.Name.LocalName == "InvoiceLine");
            Assert.Equal(12.11m, invoice.TotalAmount);
            Assert.Equal("10.01", line.Descendants().Single(e => e.Name.LocalName == "SalesPrice").Value);
        }

        /// <summary>
        /// Exact Globe carries VAT in the columns of the revenue line and leaves out the VAT lines; the credit invoice
        /// gets the same lines as its debit invoice, negated.
        /// </summary>
        [Fact]
        public void ExactGlobeCsv_CreditInvoiceHasTheLinesOfItsDebitNegated()
        {
            (List<string[]> debit, List<string[]> credit) = Lines(new ExportInvoicesToExactGlobeCsv(), ',');

            Assert.Equal(3, credit.Count);
            Func<string, decimal> amount = text => decimal.Parse(text, CultureInfo.InvariantCulture);
            Assert.Equal(debit.Select(l => (l[8], -amount(l[12]), l[20], -amount(l[21]))).OrderBy(l => l.Item1),
                         credit.Select(l => (l[8], amount(l[12]), l[20], amount(l[21]))).OrderBy(l => l.Item1));
        }

        /// <summary>
        /// Fmuta writes the due date, the invoice date plus its payment term, on the header line of the invoice.
        /// </summary>
        [Fact]
        public void Fmuta_HeaderLineHasTheDueDate()
        {
            DateTime august = new DateTime(2026, 8, 1);
            var concept = new DebetConceptInvoice { ClientId = _books.Client.Id, Date = august.AddDays(2), PayWithinDays = 14 };
            concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Vast honorarium", 100m, 0.21m, 0m);
            Books.Finalize(concept, "2026-0801");

            string[] header = File.ReadAllLines(Run(new ExportInvoicesToFmuta(), august).FileName).First().Split(',');
            Assert.Equal("\"17082026\"", header[18]);
        }

        [Fact]
        public void VismaEAccounting_CreditLinesHaveTheVatCodesOfTheDebitLines()
        {
            (List<string[]> debit, List<string[]> credit) = Lines(new ExportInvoicesToVismaEAccounting(), ';');

            Assert.Equal(new[] { "8000 V21 21,00", "8010 V0 0,00" }, debit.Select(l => l[7] + " " + l[19] + " " + l[20]).OrderBy(l => l));
            Assert.Equal(new[] { "8000 V21 21,00", "8010 V0 0,00" }, credit.Select(l => l[7] + " " + l[19] + " " + l[20]).OrderBy(l => l));
        }

        /// <summary>
        /// A 0% rate gets a VAT record only in the formats that ask for zero-VAT lines (Unit4); the others book
        /// the 0% line without one.
        /// </summary>
        [Fact]
        public void ZeroVatRecordOnlyWhereTheFormatAsksForIt()
        {
            (List<string[]> unit4, _) = Lines(new ExportInvoicesToUnit4(), ';');
            (List<string[]> king, _) = Lines(new ExportInvoicesToKing(), ',');

            Assert.Equal(new[] { "1600 50,00 0,00", "1602 100,00 21,00" }, unit4.Where(l => l[3] == "B").Select(l => l[9] + " " + l[12] + " " + l[13]).OrderBy(l => l));
            Assert.Equal(new[] { "12001001", "1602", "8000", "8010" }, king.Select(l => l[0]).OrderBy(l => l));
        }

        /// <summary>
        /// Zoho Books gets the invoice lines as items without VAT, each with its tax, so it totals the invoice
        /// as it was sent: 100 at 21% and 50 at 0%.
        /// </summary>
        [Fact]
        public void ZohoBooks_ItemsAreTheInvoiceLinesWithoutVat()
        {
            (List<string[]> debit, _) = Lines(new ExportInvoicesToZohoBooks(), ',');

            Assert.Equal(new[] { "100.00 false 21", "50.00 false 0" }, debit.Select(l => l[8] + " " + l[9] + " " + l[12]).OrderBy(l => l));
        }

        /// <summary>
        /// With a company per lawyer, an export for one lawyer holds that lawyer's invoices, booked on the ledgers,
        /// journal and VAT codes set for that lawyer; an invoice made before, without a lawyer, does not fit the structure.
        /// </summary>
        [Fact]
        public void CompanyPerLawyer_LedgersAndCodesOfTheLawyer()
        {
            var lawyer = new Employee { FullName = "Mr. B. Jurist", ShortName = "BJ" };
            lawyer.Save();
            var client = new Client { CompanyName = "Notaris Oost", Number = "4004" };
            client.Save();
            DateTime june = new DateTime(2026, 6, 1);
            Books.NewInvoice(client, "2026-0602", june.AddDays(2));
            Configuration.Instance.SetOfficeSetting(Configuration.OFFICE_STRUCTURE, ((int)Configuration.CompanyStructure.CompanyPerLawyer).ToString());
            try
            {
                foreach (var setting in new[] { (AccountingBook.SalaryVatHigh, "8100"), (AccountingBook.DefaultCashCode, "VK2"), (AccountingBook.VatCodeHigh, "H2") })
                    Configuration.Instance.SetOfficeSetting(setting.Item1.ConfigurationKey + "_" + lawyer.Id, setting.Item2);
                var concept = new DebetConceptInvoice { ClientId = client.Id, EmployeeId = lawyer.Id, Date = june.AddDays(1) };
                concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Vast honorarium", 100m, 0.21m, 0m);
                concept.Save();
                FinalInvoice invoice = Invoice.CreateFinalInvoice(concept);
                invoice.Number = "2026-0601";
                invoice.Save();

                Assert.False(new ExportInvoicesToAFASProfit { StartDate = june, EndDate = june.AddDays(29) }.CheckInvoicesAgainstCompanyStructure());
                var export = Run(new ExportInvoicesToAFASProfit { EmployeeId = lawyer.Id }, june);

                string[][] lines = File.ReadAllLines(export.FileName).Select(line => line.Split('\t')).ToArray();
                Assert.All(lines, l => Assert.Equal(new[] { "VK2", "2026-0601" }, new[] { l[0], l[5] }));
                Assert.Contains(lines, l => l[1] == "8100" && l[9] == "-100.00" && l[10] == "H2");
            }
            finally
            {
                Configuration.Instance.SetOfficeSetting(Configuration.OFFICE_STRUCTURE, ((int)Configuration.CompanyStructure.OneCompany).ToString());
            }
        }

        /// <summary>
        /// With a company per lawyer, a debtor export of chosen invoices gives each lawyer's pass the clients of
        /// that lawyer's invoices only, so a client is exported once, on its lawyer's debtors ledger.
        /// </summary>
        [Fact]
        public void CompanyPerLawyer_DebtorsOfChosenInvoicesOnceOnTheLedgerOfTheLawyer()
        {
            var lawyers = new[] { new Employee { FullName = "Mr. C. Advocaat", ShortName = "CA" }, new Employee { FullName = "Mr. D. Raad", ShortName = "DR" } };
            var client = new Client { CompanyName = "Drukkerij Noord", Number = "5005" };
            client.Save();
            DateTime september = new DateTime(2026, 9, 1);
            Configuration.Instance.SetOfficeSetting(Configuration.OFFICE_STRUCTURE, ((int)Configuration.CompanyStructure.CompanyPerLawyer).ToString());
            try
            {
                foreach (var lawyer in lawyers)
                {
                    lawyer.Save();
                    Configuration.Instance.SetOfficeSetting(AccountingBook.Debtors.ConfigurationKey + "_" + lawyer.Id, lawyer.ShortName == "CA" ? "1310" : "1320");
                }
                var concept = new DebetConceptInvoice { ClientId = client.Id, EmployeeId = lawyers[0].Id, Date = september.AddDays(1) };
                concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Vast honorarium", 100m, 0.21m, 0m);
                FinalInvoice invoice = Books.Finalize(concept, "2026-0901");

                var export = Run(new ExportDebtorsToAccountView { InvoiceIds = new[] { invoice.Id } }, september);

                XElement debtor = Assert.Single(XDocument.Load(export.FileName).Root.Elements("debtor"));
                Assert.Equal("5005", debtor.Element("sub_nr").Value);
                Assert.Equal("1310", debtor.Element("acct_nr").Value);
            }
            finally
            {
                Configuration.Instance.SetOfficeSetting(Configuration.OFFICE_STRUCTURE, ((int)Configuration.CompanyStructure.OneCompany).ToString());
            }
        }

        private static readonly DateTime January2025 = new DateTime(2025, 1, 1);
        private static bool _hundredAndOneInvoices;

        public static IEnumerable<object[]> BatchExporters() => new[]
        {
            new object[] { nameof(ExportInvoicesToExactGlobeXml), "export01.xml", "export02.xml" },
            new object[] { nameof(ExportInvoicesToExactOnline), "export-01.xml", "export-02.xml" },
            new object[] { nameof(ExportInvoicesToYuki), "export-01.xml", "export-02.xml" },
            new object[] { nameof(ExportInvoicesToAccountView), "export01_dj_sale.xml", "export02_dj_sale.xml" },
        };

        /// <summary>
        /// 101 invoices give a file of 100 and one of 1, and GeneratedFiles names the files written.
        /// </summary>
        [Theory]
        [MemberData(nameof(BatchExporters))]
        public void MoreThan100InvoicesGoInFilesOf100(string exporter, string first, string second)
        {
            if (!_hundredAndOneInvoices)
            {
                var client = new Client { CompanyName = "Groothandel West", Number = "3003" };
                client.Save();
                for (int i = 1; i <= 101; i++)
                    Books.NewInvoice(client, "2025-" + i.ToString("0000"), January2025.AddDays(i % 28));
                _hundredAndOneInvoices = true;
            }
            var export = (ExportToAccountingSystem)Activator.CreateInstance(typeof(ExportToAccountingSystem).Assembly.GetTypes().Single(t => t.Name == exporter));

            List<string> files = Run(export, January2025).GeneratedFiles.ToList();

            Assert.Equal(new[] { first, second }, files.Select(Path.GetFileName));
            Assert.Equal(new[] { 100, 1 }, files.Select(file => XDocument.Load(file).Descendants()
                .Where(e => e.Name.LocalName == "GLTransaction" || e.Name.LocalName == "SalesInvoice" || e.Name.LocalName == "inv_nr")
                .Select(e => e.Attribute("entry")?.Value ?? (string)e.Elements().FirstOrDefault(c => c.Name.LocalName == "Reference") ?? e.Value).Distinct().Count()));
        }
    }
}
