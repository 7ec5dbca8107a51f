using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BusinessLayerTests;
using DialogTests;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.BusinessLayer.Import.Payments;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules.BankImport;
using Xunit;

namespace PaymentImportTests
{
    /// <summary>
    /// One database for all tests: the data layer hands pool threads the first thread's connection.
    /// </summary>
    [CollectionDefinition(Database)]
    public class DatabaseCollection : ICollectionFixture<SolneTecDatabase>
    {
        public const string Database = "Database";
    }

    /// <summary>
    /// Payment files and a bank statement read into the payments of final invoices, on MariaDB (IXMEMEX_TEST_MYSQL).
    /// Each test names invoices of its own.
    /// </summary>
    [Collection(DatabaseCollection.Database)]
    public class PaymentImportTests
    {
        public PaymentImportTests(SolneTecDatabase db)
        {
            db.Connect();
        }

        private static string Data(string name) => Path.Combine(Path.GetDirectoryName(typeof(PaymentImportTests).Assembly.Location), "Data", name);

        /// <summary>
        /// A final invoice of a fixed fee plus 21% VAT, made from a concept as the invoicing does.
        /// </summary>
        private static FinalInvoice NewInvoice(string number, decimal fee, string clientNumber = null)
        {
            var client = new Client { CompanyName = "Cliënt " + number, Number = clientNumber };
            client.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, Date = new DateTime(2026, 1, 5) };
            concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Vast honorarium", fee, 0.21m, 0m);
            concept.Save();
            FinalInvoice invoice = Invoice.CreateFinalInvoice(concept);
            invoice.Number = number;
            invoice.Save();
            return invoice;
        }

        private static List<Payment> Payments(FinalInvoice invoice)
        {
            var payments = new PaymentList();
            payments.ReadList(new PaymentFilter { InvoiceId = invoice.Id });
            return payments.ToList();
        }

        /// <summary>
        /// Runs the import while message boxes are closed; gives their texts.
        /// </summary>
        private static List<string> Import(IImportPayments import, string file)
        {
            var texts = new List<string>();
            import.Filename = file;
            using (new Ui(() =>
                   {
                       Form box = Ui.OpenMessageBox();
                       if (box != null)
                       {
                           texts.Add(Ui.MessageBoxText(box));
                           box.Close();
                       }
                       return false;
                   }))
            {
                import.ImportPayments();
            }
            return texts;
        }

        [Fact]
        public void Auditfile_PaysTheInvoiceOnceInCents()
        {
            FinalInvoice invoice = NewInvoice("ADF-001", 100m);
            string file = Path.GetTempFileName();
            // Memo at 0, date at 165 (d-M-yyyy here), reference at 175 up to '/', amount in cents at 301.
            File.WriteAllText(file, "Betaling".PadRight(20) + "Drukkerij".PadRight(145) + "3-2-2026".PadRight(10)
                                    + "ADF-001/1".PadRight(126) + "12100".PadLeft(16, '0') + Environment.NewLine);
            var import = new ImportPaymentsFromAuditfile();

            Import(import, file);
            Assert.Equal(1, import.CountSuccesfulImportedPayments);
            Import(import, file);
            Assert.Equal(0, import.CountSuccesfulImportedPayments);

            Payment payment = Assert.Single(Payments(invoice));
            Assert.Equal(121.00m, payment.Amount);
            Assert.Equal(new DateTime(2026, 2, 3), payment.Date);
            Assert.Equal("Betaling,Drukkerij", payment.Memo);
            File.Delete(file);
        }

        /// <summary>
        /// Two adjacent credit lines both count; the debit (sales) line does not.
        /// </summary>
        [Fact]
        public void XmlAuditfile_PaysEachAdjacentCreditLine()
        {
            FinalInvoice first = NewInvoice("XAF-001", 500m);
            FinalInvoice second = NewInvoice("XAF-002", 100m);
            var import = new ImportPaymentsFromXmlAuditfile();

            Assert.Empty(Import(import, Data("auditfile.xaf")));
            Assert.Equal(2, import.CountSuccesfulImportedPayments);
            Import(import, Data("auditfile.xaf"));
            Assert.Equal(0, import.CountSuccesfulImportedPayments);

            Payment payment = Assert.Single(Payments(first));
            Assert.Equal(605.00m, payment.Amount);
            Assert.Equal(new DateTime(2026, 2, 2), payment.Date);
            Assert.Equal(100.50m, Assert.Single(Payments(second)).Amount);
        }

        /// <summary>
        /// Only the bank journal's debtor line counts (the sales journal is left out); it pays the open amount of
        /// the debtor's invoice named in its text, and the rest is reported.
        /// </summary>
        [Fact]
        public void ExactOnline_PaysTheOpenAmountOfTheDebtorsInvoice()
        {
            Configuration.Instance.SetOfficeSetting(AccountingBook.Debtors.ConfigurationKey, "1300");
            Configuration.Instance.SetOfficeSetting(AccountingBook.DefaultCashCode.ConfigurationKey, "VER");
            FinalInvoice invoice = NewInvoice("EXA-001", 500m, "E100");
            var import = new ImportPaymentsFromExactOnline();

            List<string> messages = Import(import, Data("exact.xml"));
            Assert.Equal(1, import.CountSuccesfulImportedPayments);
            Assert.Contains(messages, text => text.Contains("95,00"));
            Import(import, Data("exact.xml"));
            Assert.Equal(0, import.CountSuccesfulImportedPayments);

            Payment payment = Assert.Single(Payments(invoice));
            Assert.Equal(605.00m, payment.Amount);
            Assert.Equal(new DateTime(2026, 3, 20), payment.Date);
        }

        /// <summary>
        /// A row that the first matching invoice uses up books nothing on the next one.
        /// </summary>
        [Fact]
        public void ExactOnline_UsedUpRowPaysNoFurtherInvoice()
        {
            Configuration.Instance.SetOfficeSetting(AccountingBook.Debtors.ConfigurationKey, "1300");
            Configuration.Instance.SetOfficeSetting(AccountingBook.DefaultCashCode.ConfigurationKey, "VER");
            FinalInvoice first = NewInvoice("EXA-002", 500m, "E200");
            FinalInvoice second = NewInvoice("EXA-003", 500m, "E200");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, File.ReadAllText(Data("exact.xml")).Replace("E100", "E200").Replace("EXA-001", "EXA-002 EXA-003").Replace("700.00", "605.00"));
            var import = new ImportPaymentsFromExactOnline();

            Import(import, file);
            Assert.Equal(1, import.CountSuccesfulImportedPayments);
            Assert.Single(Payments(first).Concat(Payments(second)));
            File.Delete(file);
        }

        [Fact]
        public void SnelStart_PaysTheCreditLineWithDutchAmountsAndDates()
        {
            FinalInvoice invoice = NewInvoice("SNL-001", 1000m);
            var import = new ImportPaymentsFromSnelStart();

            Assert.Empty(Import(import, Data("snelstart2019.csv")));
            Assert.Equal(1, import.CountSuccesfulImportedPayments);
            Import(import, Data("snelstart2019.csv"));
            Assert.Equal(0, import.CountSuccesfulImportedPayments);

            Payment payment = Assert.Single(Payments(invoice));
            Assert.Equal(1210.00m, payment.Amount);
            Assert.Equal(new DateTime(2026, 2, 3), payment.Date);
        }

        [Fact]
        public void SnelStart_UnknownHeaderIsRefusedWithItsReason()
        {
            FinalInvoice invoice = NewInvoice("SNL-002", 100m);
            var import = new ImportPaymentsFromSnelStart();

            string message = Assert.Single(Import(import, Data("snelstart-unknown.csv")));

            Assert.StartsWith("Onverwacht CSV-formaat", message);
            Assert.Equal(0, import.CountSuccesfulImportedPayments);
            Assert.Empty(Payments(invoice));
        }

        [Fact]
        public void BankImporter_SuggestsTheOpenInvoiceAnIncomingEntryNames()
        {
            FinalInvoice invoice = NewInvoice("BNK-001", 200m);
            // Of the same amount, but paid: no longer open.
            FinalInvoice paid = NewInvoice("BNK-002", 200m);
            new Payment { InvoiceId = paid.Id, Amount = 242m, Date = new DateTime(2026, 3, 1) }.Save();

            List<TransactionInvoiceLink> links = BankImporter.ReadCamt053FileAndGetSuggestedInvoices(Data("camt053.xml"));

            Assert.Equal(2, links.Count);
            Assert.Equal(new[] { invoice.Id }, links[0].SuggestedInvoiceIds);
            // The outgoing entry (a refund) suggests nothing.
            Assert.Empty(links[1].SuggestedInvoiceIds);
        }

        /// <summary>
        /// A final invoice keeps the numbers of the cases it bills; an entry that names only the case number finds it.
        /// </summary>
        [Fact]
        public void BankImporter_SuggestsTheInvoiceOfTheCaseAnEntryNames()
        {
            var client = new Client { CompanyName = "Hoveniersbedrijf De Wit" };
            client.Save();
            var @case = new Case { Name = "De Wit / Huur", Number = "2026-0418" };
            @case.AddParty(client.Id, client, 1m, Norlania.Library.DataTypes.Trivalent.False, Role.RoleNumberClient);
            @case.Save();
            var concept = new DebetConceptInvoice { ClientId = client.Id, CaseId = @case.Id, Date = new DateTime(2026, 4, 1) };
            concept.AddFixedAmount(@case.Id, TurnoverType.FixedFee, "Vast honorarium", 300m, 0.21m, 0m);
            concept.Save();
            FinalInvoice invoice = Invoice.CreateFinalInvoice(concept);
            invoice.Number = "BNK-003";
            invoice.Save();

            Assert.Equal("2026-0418", new FinalInvoice(invoice.Id).CaseNumbers);
            TransactionInvoiceLink link = Assert.Single(BankImporter.ReadCamt053FileAndGetSuggestedInvoices(Data("camt053-case.xml")));
            Assert.Equal(new[] { invoice.Id }, link.SuggestedInvoiceIds);
        }

        /// <summary>
        /// The separators side by side in "Gift, collecte" give no empty word, which would name an invoice that bills no case.
        /// </summary>
        [Fact]
        public void BankImporter_SeparatorsSideBySideSuggestNoInvoice()
        {
            FinalInvoice invoice = NewInvoice("BNK-004", 20m);
            Assert.True(string.IsNullOrEmpty(new FinalInvoice(invoice.Id).CaseNumbers));

            TransactionInvoiceLink link = Assert.Single(BankImporter.ReadCamt053FileAndGetSuggestedInvoices(Data("camt053-gift.xml")));
            Assert.Empty(link.SuggestedInvoiceIds);
        }
    }
}
