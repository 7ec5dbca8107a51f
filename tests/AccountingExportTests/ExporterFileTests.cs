/*
 * Runs each exporter in the Checks table over March 2026 against the shared Books database, then
 * checks the first record of the single file it writes; a second test runs the exporters that take
 * a client, a party or an invoice instead of a period. The theory gets each key of Checks by name,
 * creates the exporter by reflection, sets the period and a temp file name, calls CreateExportFile
 * and passes the generated file to that type's check. The checks share helpers that read one
 * delimited record, the first Excel data row, or the raw bytes that show the encoding. Their
 * expected values follow from Books: client 1001 Café Noord, ledger 1300, journal VER, and debit
 * invoice 2026-0001 of 2 March for 171.00.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ClosedXML.Excel;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export;
using SolneTec.BusinessLayer.Export.Debtors;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.Modules.Twinfield;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace AccountingExportTests
{
    /// <summary>
    /// Each exporter as its user runs it: the period of March 2026, CreateExportFile, then the file GeneratedFiles
    /// names. Each case checks the first record of its own format.
    /// </summary>
    [Collection(Books.Database)]
    public class ExporterFileTests
    {
        /// <summary>
        /// A single Windows-1252 encoding for reading files the exporters write in that code page,
        /// where é is one byte.
        /// </summary>
        private static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);
        private readonly Books _books;

        /// <summary>
        /// xUnit builds one Books for the whole collection and a new instance of this class for
        /// each test, so Connect runs before every test on the same database.
        /// </summary>
        public ExporterFileTests(Books books)
        {
            _books = books;
            books.Connect();
        }

        /// <summary>
        /// Each case carries the type's name, and the theory maps it back to the type with Single,
        /// so no two keys of Checks may share a Name.
        /// </summary>
        public static IEnumerable<object[]> Exporters() => Checks.Keys.Select(type => new object[] { type.Name });

        [Theory]
        [MemberData(nameof(Exporters))]
        public void WritesTheFirstRecordOfItsFormat(string exporter)
        {
            Type type = Checks.Keys.Single(t => t.Name == exporter);
            // Needs a public parameterless constructor on each key type and a type that derives
            // from ExportToAccountingSystem; otherwise the case fails here.
            var export = (ExportToAccountingSystem)Activator.CreateInstance(type);
            export.StartDate = Books.March;
            // 1 March plus one month is 1 April, minus one day is 31 March, so the period holds
            // the debit of 2 March and the credit of 5 March.
            export.EndDate = Books.March.AddMonths(1).AddDays(-1);
            // Exporters whose names end in Xls get an .xlsx name so that ClosedXML can open the
            // result; the others get .txt.
            export.FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (type.Name.EndsWith("Xls") ? ".xlsx" : ".txt"));

            export.CreateExportFile();

            // Fails on zero files or on more than one. The path comes from GeneratedFiles, not
            // FileName, because some exporters change the name, as the AccountView checks show
            // with _debtor.txt and _dj_sale.txt.
            string file = Assert.Single(export.GeneratedFiles);
            Checks[type](file);
        }

        /// <summary>
        /// The fields of the first line after <paramref name="skip"/> header lines.
        /// </summary>
        private static string[] Record(string file, Encoding encoding, char delimiter, int skip = 0)
        {
            // ReadAllLines drops the line ends, so splitting on '\n' gives the whole line as field
            // 0. First throws if no line is left after the skipped header lines. A split on ',' or
            // ';' ignores quotes, so a field count holds only while no quoted value contains the
            // delimiter, which is true of this data.
            return File.ReadAllLines(file, encoding).Skip(skip).First().Split(delimiter);
        }

        /// <summary>
        /// An empty file throws on index 0 instead of failing the assertion.
        /// </summary>
        private static void AssertNoBom(string file) => Assert.NotEqual(0xEF, File.ReadAllBytes(file)[0]);
        /// <summary>
        /// In UTF-8, é is written as two bytes, neither of them 0xE9, so this passes only when the
        /// file holds é as a single byte. It shows only that the byte occurs somewhere in the file.
        /// </summary>
        private static void AssertCp1252(string file) => Assert.Contains((byte)0xE9, File.ReadAllBytes(file)); // é

        /// <summary>
        /// Row 2 of the first sheet is the first row under the header row.
        /// </summary>
        private static IXLRow FirstRow(string file) => new XLWorkbook(file).Worksheets.First().Row(2);

        /// <summary>
        /// The keys are the exporters the theory runs, so adding an exporter means adding its check
        /// here. Each check is given the path of the one generated file.
        /// </summary>
        private static readonly Dictionary<Type, Action<string>> Checks = new Dictionary<Type, Action<string>>
        {
            [typeof(ExportDebtorsToAFASProfit)] = file =>
            {
                // Tab-separated UTF-8 with 21 fields. The filter keeps only the values longer than
                // one character, so empty fields and one-letter codes are left out of the ordered
                // comparison.
                AssertNoBom(file);
                string[] f = Record(file, Encoding.UTF8, '\t');
                Assert.Equal(21, f.Length);
                Assert.Equal(new[] { "1001", "NL001234567B01", "Café Noord", "Oudegracht", "12", "3511 AB", "Utrecht", "NL" }, f.Where(v => v.Length > 1));
            },
            [typeof(ExportDebtorsToAccountView)] = file =>
            {
                Assert.EndsWith("_debtor.txt", file);
                AssertCp1252(file);
                XElement debtor = XDocument.Load(file).Root.Element("debtor");
                Assert.Equal("1001", debtor.Element("sub_nr").Value);
                Assert.Equal("1300", debtor.Element("acct_nr").Value);
                Assert.Equal("Café Noord", debtor.Element("acct_name").Value);
            },
            [typeof(ExportDebtorsToBanana)] = file =>
            {
                // Unlike AFAS, this file must start with the UTF-8 byte order mark.
                Assert.Equal(0xEF, File.ReadAllBytes(file)[0]);
                // One header line is skipped. The first field joins the debtors ledger 1300 from
                // Books with client number 1001.
                string[] f = Record(file, Encoding.UTF8, '\t', 1);
                Assert.Equal(new[] { "1300.1001", "Klant: Café Noord", "1", "10", "Café Noord", "", "Oudegracht 12", "3511 AB", "Utrecht", "NL", "nl" }, f);
            },
            [typeof(ExportDebtorsToCashWin)] = file =>
            {
                AssertCp1252(file);
                // The whole first line is compared. Field 102 holds the name in upper case and
                // field 103 as typed.
                Assert.Equal("101|101=1001|102=CAFÉ NOORD|103=Café Noord|104=|105=Oudegracht 12|107=3511 AB UTRECHT|116=NL001234567B01", Record(file, Cp1252, '\n')[0]);
            },
            [typeof(ExportDebtorsToEBoekhoudenXls)] = file => Assert.Contains("Café Noord", FirstRow(file).Cells().Select(c => c.GetString())),
            [typeof(ExportDebtorsToExactGlobeCsv)] = file =>
            {
                AssertCp1252(file);
                string[] f = Record(file, Cp1252, ',');
                // Field 51 of 53 holds the VAT number.
                Assert.Equal(53, f.Length);
                Assert.Equal(new[] { "\"1001\"", "\"Café Noord\"", "\"Oudegracht 12\"" }, f.Take(3));
                Assert.Equal("\"NL001234567B01\"", f[51]);
            },
            [typeof(ExportDebtorsToFmuta)] = file =>
            {
                string[] f = Record(file, Encoding.UTF8, ',');
                Assert.Equal(53, f.Length);
                // Every field is quoted, empty ones included.
                Assert.All(f, v => Assert.Matches("^\".*\"$", v));
                Assert.Equal("\"Café Noord\"", f[1]);
            },
            [typeof(ExportDebtorsToImuis)] = file => Assert.Contains("5=" + Path.GetFileName(file) + ",DEB,Debiteuren", File.ReadAllText(Path.ChangeExtension(file, ".msk"), Cp1252)),
            [typeof(ExportDebtorsToKing)] = file =>
            {
                AssertCp1252(file);
                // The postal code loses its space here, whereas most other formats keep "3511 AB".
                Assert.Equal(new[] { "12001001", "\"CAFÉ NOORD\"", "\"Café Noord\"", "\"\"", "\"Oudegracht\"", "\"12\"", "\"3511AB\"", "\"Utrecht\"", "\"NL\"" }, Record(file, Cp1252, ',', 1));
            },
            [typeof(ExportDebtorsToReviso)] = file =>
            {
                AssertCp1252(file);
                string[] f = Record(file, Cp1252, ';', 1);
                Assert.Equal(14, f.Length);
                Assert.Equal(new[] { "1001", "", "Café Noord" }, f.Take(3));
            },
            [typeof(ExportDebtorsToSnelStart)] = file =>
            {
                AssertCp1252(file);
                Assert.Equal(new[] { "1001", "Café Noord", "", "Oudegracht 12", "3511 AB", "Utrecht", "NL", "NL001234567B01" }, Record(file, Cp1252, ';', 1));
            },
            [typeof(ExportDebtorsToTwinfieldXls)] = file => Assert.Contains("Café Noord", FirstRow(file).Cells().Select(c => c.GetString())),
            [typeof(ExportDebtorsToUnit4)] = file =>
            {
                string[] f = Record(file, Encoding.UTF8, ';', 1);
                Assert.Equal(13, f.Length);
                // The second field is the upper-cased name without its space, cut to 8 characters:
                // "CAFÉ NOORD" becomes "CAFÉNOORD", then "CAFÉNOOR". Field 8 holds the billing
                // e-mail address.
                Assert.Equal(new[] { "1001", "\"CAFÉNOOR\"", "\"Café Noord\"" }, f.Take(3));
                Assert.Equal("\"boekhouding@cafenoord.nl\"", f[8]);
            },
            [typeof(ExportDebtorsToVismaEAccounting)] = file =>
            {
                AssertCp1252(file);
                string[] f = Record(file, Cp1252, ';', 1);
                Assert.Equal(34, f.Length);
                // The flags appear as "True" and "False", the way a bool is turned into text in
                // .NET.
                Assert.Equal(new[] { "True", "1001", "Café Noord", "False" }, f.Take(4));
            },
            [typeof(ExportDebtorsToZohoBooks)] = file =>
            {
                AssertCp1252(file);
                string[] f = Record(file, Cp1252, ',', 1);
                Assert.Equal(11, f.Length);
                Assert.Equal("\"Café Noord\"", f[0]);
            },
            [typeof(ExportInvoicesToAFASProfit)] = file =>
            {
                string[] f = Record(file, Encoding.UTF8, '\t');
                Assert.Equal(19, f.Length);
                // These expectations hold only if the debit is written before the credit. The
                // amount is 100 plus 21% VAT (21) plus 50 at 0%, which gives 171.00, and both
                // dates are March.AddDays(1), 2 March.
                Assert.Equal(new[] { "VER", "1001", "02-03-2026", "02-03-2026", "", "2026-0001", "D", "1001", "2026-0001", "171.00" }, f.Take(10));
            },
            [typeof(ExportInvoicesToAccountView)] = file =>
            {
                Assert.EndsWith("_dj_sale.txt", file);
                XElement sale = XDocument.Load(file).Root.Element("dj_sale");
                Assert.Equal("2026-0001", sale.Element("inv_nr").Value);
                Assert.Equal("2026-03-02", sale.Element("trn_date").Value);
                // The first dj_sale may be either VAT line: V21 carries 21% of 100, which is
                // 21.00, and V0 carries 0.00.
                Assert.Equal(sale.Element("vat_code").Value == "V21" ? "21.00" : "0.00", sale.Element("vat_amt").Value);
            },
            [typeof(ExportInvoicesToAcumulus)] = file =>
            {
                string[] f = Record(file, Encoding.UTF8, ';', 1);
                Assert.Equal(19, f.Length);
                Assert.Equal(new[] { "02-03-2026", "Café Noord", "", "Oudegracht 12", "", "3511 AB", "Utrecht" }, f.Take(7));
                Assert.Equal("2026-0001", f[10]);
            },
            [typeof(ExportInvoicesToBanana)] = file =>
            {
                Assert.Equal(new[] { "2026-03-02", "2026-03-02", "2026-0001", "2026-0001", "1300.1001", "", "171.00", "" }, Record(file, Encoding.UTF8, '\t', 1));
            },
            [typeof(ExportInvoicesToCashWin)] = file =>
            {
                AssertCp1252(file);
                // 260302 is 2 March 2026 written as yyMMdd.
                Assert.StartsWith("301|302=260302|901=VER|", Record(file, Cp1252, '\n')[0]);
                // The amount is written in cents: 171.00 becomes 17100.
                Assert.EndsWith("|201=1300|307=17100|345=2026-0001|101=1001|306= Café Noord", Record(file, Cp1252, '\n')[0]);
            },
            [typeof(ExportInvoicesToEBoekhoudenXls)] = file => Assert.Contains("2026-0001", FirstRow(file).Cells().Select(c => c.GetString())),
            [typeof(ExportInvoicesToExactGlobeCsv)] = file =>
            {
                string[] f = Record(file, Cp1252, ',');
                Assert.Equal(40, f.Length);
                // The entry number is the invoice number without its dash. The date is ddMMyyyy,
                // and the year is "26" here, where the Fmuta check expects "2026".
                Assert.Equal(new[] { "0", "\"V\"", "\"VER\"", "\"3\"", "\"26\"", "\"20260001\"", "\"2026-0001\"", "02032026", "", "\"1001\"", "", "", "171.00", "\"N\"" }, f.Take(14));
            },
            [typeof(ExportInvoicesToExactGlobeXml)] = file =>
            {
                XElement transaction = XDocument.Load(file).Root.Element("GLTransactions").Element("GLTransaction");
                Assert.Equal("20260001", transaction.Attribute("entry").Value);
                Assert.Equal("VER", transaction.Element("Journal").Attribute("code").Value);
                XElement debtor = transaction.Element("GLTransactionLine");
                Assert.Equal("1300", debtor.Element("GLAccount").Attribute("code").Value);
                Assert.Equal("1001", debtor.Element("Account").Attribute("code").Value);
                Assert.Equal("Café Noord", debtor.Element("Account").Element("Name").Value);
            },
            [typeof(ExportInvoicesToExactOnline)] = file =>
            {
                AssertNoBom(file);
                XElement transaction = XDocument.Load(file).Root.Element("GLTransactions").Element("GLTransaction");
                Assert.Equal("VER", transaction.Element("Journal").Attribute("code").Value);
                XElement debtor = transaction.Element("GLTransactionLine");
                Assert.Equal("Café Noord", debtor.Element("Account").Element("Name").Value);
                Assert.Equal("171.00", debtor.Element("Amount").Element("Value").Value);
            },
            [typeof(ExportInvoicesToFmuta)] = file =>
            {
                string[] f = Record(file, Encoding.UTF8, ',');
                Assert.Equal(40, f.Length);
                Assert.Equal(new[] { "\"0\"", "\"V\"", "\"VER\"", "\"3\"", "\"2026\"", "\"20260001\"", "\"2026-0001\"", "\"02032026\"", "\"1300\"", "\"1001\"", "\"\"", "\"\"", "\"171.00\"" }, f.Take(13));
            },
            [typeof(ExportInvoicesToImuis)] = file =>
            {
                Assert.Equal(new[] { "2026", "3", "VER", "1001", "2026-0001", "171.00" }, Record(file, Cp1252, '\t').Take(6));
                Assert.True(File.Exists(Path.ChangeExtension(file, ".msk")));
            },
            [typeof(ExportInvoicesToKing)] = file =>
            {
                string[] lines = File.ReadAllLines(file, Cp1252);
                // lines[1] is the first record after the header line, with the date as ddMMyy. The
                // trailer must equal the line count minus the header and the trailer itself.
                Assert.Equal(new[] { "12001001", "\"20260001.0\"", "\"2026-0001\"", "\"2026-0001\"", "", "171.00", "D", "", "", "0", "020326" }, lines[1].Split(','));
                // The trailer counts the lines.
                Assert.Equal((lines.Length - 2).ToString(), lines.Last());
            },
            [typeof(ExportInvoicesToMinox)] = file =>
            {
                // Amounts here use a decimal comma. The last field is the invoice number without
                // its dash, where the SnelStart check expects "2026-0001".
                Assert.Equal(new[] { "1300", "1", "02-03-2026", "1300", "171,00", "0", "2026-0001", "1001", "20260001" }, Record(file, Cp1252, ';', 1));
            },
            [typeof(ExportInvoicesToReviso)] = file =>
            {
                string[] f = Record(file, Cp1252, ';', 1);
                Assert.Equal(14, f.Length);
                Assert.Equal(new[] { "1", "02-03-2026", "1001", "2026-0001", "", "", "", "2026-0001", "171,00" }, f.Take(9));
            },
            [typeof(ExportInvoicesToSnelStart)] = file =>
            {
                Assert.Equal(new[] { "1300", "1", "02-03-2026", "1300", "171,00", "0", "2026-0001", "1001", "2026-0001" }, Record(file, Cp1252, ';', 1));
            },
            [typeof(ExportInvoicesToTwinfieldXls)] = file =>
            {
                Assert.Equal("VER", FirstRow(file).Cell(1).GetString());
                Assert.Contains("2026-0001", FirstRow(file).Cells().Select(c => c.GetString()));
            },
            [typeof(ExportInvoicesToUnit4)] = file =>
            {
                // The date is yyyyMMdd, and the amount uses a decimal comma.
                Assert.Equal(new[] { "VER", "2026", "3", "F", "1001", "20260001", "2026-0001", "20260302", "171,00", "1300" }, Record(file, Cp1252, ';', 1).Take(10));
            },
            [typeof(ExportInvoicesToVismaEAccounting)] = file =>
            {
                AssertNoBom(file);
                string[] f = Record(file, Cp1252, ';', 1);
                Assert.Equal(21, f.Length);
                Assert.Equal(new[] { "1001", "2026-0001", "02-03-2026", "02-03-2026", "EUR", "Factuur 2026-0001" }, f.Take(6));
            },
            [typeof(ExportInvoicesToYuki)] = file =>
            {
                AssertNoBom(file);
                // Every element sits in this namespace, so looking it up by local name alone would
                // give null.
                XNamespace yuki = "urn:xmlns:http://www.theyukicompany.com:salesinvoices";
                XElement invoice = XDocument.Load(file).Root.Element(yuki + "SalesInvoice");
                Assert.Equal("2026-0001", invoice.Element(yuki + "Reference").Value);
                Assert.Equal("Café Noord", invoice.Element(yuki + "Contact").Element(yuki + "FullName").Value);
            },
            [typeof(ExportInvoicesToZohoBooks)] = file =>
            {
                AssertCp1252(file);
                // The header line has 15 fields. The first record follows it.
                Assert.Equal(15, Record(file, Cp1252, ',').Length);
                Assert.Equal(new[] { "\"2026-03-02\"", "\"2026-0001\"", "\"open\"", "\"Café Noord\"" }, Record(file, Cp1252, ',', 1).Take(4));
            },
        };

        /// <summary>
        /// The exporters that are not run over a period: per client, per invoice, or a document for a web service.
        /// </summary>
        [Fact]
        public void PerClientAndPerInvoiceExportsWriteTheirDocument()
        {
            // A new folder each run, because the file names below are fixed.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            var vcard = new ExportDebtorsToVCard(_books.Client, null) { FileName = Path.Combine(folder, "klant.vcf") };
            vcard.CreateExportFile();
            string[] card = File.ReadAllLines(vcard.FileName);
            Assert.Equal(new[] { "BEGIN:VCARD", "VERSION:2.1" }, card.Take(2));
            // Only the first two lines and one ORG line with the company name are checked.
            Assert.Contains(card, line => line.StartsWith("ORG") && line.Contains("Café Noord"));

            var person = new Client { Surname = "Vries", LastNamePrefix = "de", Initials = "J.", Gender = Gender.Male, BirthDate = new DateTime(1980, 4, 1),
                                      StreetName = "Kerkstraat", HouseNumber = "7a", PostalCode = "1017 GB", City = "Amsterdam", Country = "NL" };
            person.Save();
            // The case number is the first 8 hex digits of a new Guid, so it changes on every run
            // against the shared database.
            var @case = new Case { Name = "De Vries / toevoeging", Number = Guid.NewGuid().ToString("N").Substring(0, 8) };
            @case.AddParty(person.Id, person, 1m, Trivalent.False, Role.RoleNumberClient);
            // The case holds exactly one party, so Single fails if AddParty stored none or more
            // than one.
            var rvr = new ExportDebtorsToRvR(@case.GetAllPartyRelationships().Single(), LegalAidLawArea.Civilian) { FileName = Path.Combine(folder, "rvr.xml") };
            rvr.CreateExportFile();
            // A non-null ErrorMessage fails the test before the XML is read.
            Assert.Null(rvr.ErrorMessage);
            XElement request = XDocument.Load(rvr.FileName).Root.Element("AanvraagToevoegingCiviel");
            // Expected in this order: the gender as "Man", the ISO birth date, the surname, the
            // initials without their dot, and the prefix.
            Assert.Equal(new[] { "Man", "1980-04-01", "Vries", "J", "de" }, request.Element("client").Elements().Select(e => e.Value));
            // The postal code is written without its space, and the house number "7a" is split
            // into 7 and a.
            Assert.Equal(new[] { "NL", "1017GB", "7", "a" }, request.Element("postadres").Elements().Select(e => e.Value));

            // Only the XML that PrepareXmlDocument builds is checked; nothing here sends it. It is
            // re-parsed as an XDocument to read the first dimension.
            XElement debtor = XDocument.Parse(new ExportDebtorsToTwinfield(new Session()).PrepareXmlDocument(new[] { _books.Client }).OuterXml).Root.Element("dimension");
            Assert.Equal("DEB", debtor.Element("type").Value);
            Assert.Equal("1001", debtor.Element("code").Value);

            XElement transaction = XDocument.Parse(new ExportInvoicesToTwinfield(new Session()).PrepareXmlDocument(new[] { _books.Debit }).OuterXml).Root.Element("transaction");
            Assert.Equal("2026-0001", transaction.Element("header").Element("invoicenumber").Value);

            string pdf = Path.Combine(folder, "2026-0001.pdf");
            // The PDF handed to the exporter holds nothing but the PDF header line.
            File.WriteAllBytes(pdf, Encoding.ASCII.GetBytes("%PDF-1.4"));
            // CreateAndSaveExportFile reports success as a bool, which is asserted before the
            // written file is read.
            Assert.True(new ExportInvoicesToEConnect(_books.Debit, pdf).CreateAndSaveExportFile(Path.Combine(folder, "ubl.xml")));
            XElement ubl = XDocument.Load(Path.Combine(folder, "ubl.xml")).Root;
            XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
            XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
            Assert.Equal("2026-0001", ubl.Element(cbc + "ID").Value);
            // The payable amount is the same 171.00 as the debit's total.
            Assert.Equal("171.00", ubl.Element(cac + "LegalMonetaryTotal").Element(cbc + "PayableAmount").Value);
            // A copy loaded by id, so setting a bare numeric recipient leaves the shared
            // _books.Debit object unchanged. Only the return value of this second export is
            // checked.
            var bareRecipient = new FinalInvoice(_books.Debit.Id);
            bareRecipient.Client.EconnectRecipient = "12345678";
            Assert.True(new ExportInvoicesToEConnect(bareRecipient, pdf).CreateAndSaveExportFile(Path.Combine(folder, "ubl-bare.xml")));

            var ledes = new ExportInvoicesToLedes(_books.Debit, "1.0", Path.Combine(folder, "ledes.xml"));
            ledes.CreateExportFile();
            XNamespace ns = "http://www.ledes.org/ledes20.xsd";
            // Descendants looks at any depth, and only the first inv_id is compared.
            Assert.Equal("2026-0001", XDocument.Load(ledes.FileName).Descendants(ns + "inv_id").First().Value);
        }
    }
}
