using System;
using BusinessLayerTests;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Export.Invoices;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace AccountingExportTests
{
    [CollectionDefinition(Books.Database)]
    public class DatabaseCollection : ICollectionFixture<Books>
    {
    }

    /// <summary>
    /// One database (IXMEMEX_TEST_MYSQL) with the ledger and VAT settings the exporters read, and the invoices of
    /// March 2026: a debit invoice of a client with a fee at 21% and one at 0%, and its credit invoice.
    /// </summary>
    public class Books : SolneTecDatabase
    {
        public const string Database = "Database";
        public static readonly DateTime March = new DateTime(2026, 3, 1);
        public readonly Client Client;
        public readonly FinalInvoice Debit;
        public readonly FinalInvoice Credit;

        public Books()
        {
            foreach (var setting in new[] { (AccountingBook.Debtors, "1300"), (AccountingBook.VatHighPayable, "1602"), (AccountingBook.VatZeroPayable, "1600"),
                                            (AccountingBook.SalaryVatHigh, "8000"), (AccountingBook.SalaryVatShiftedInsideEU, "8010"), (AccountingBook.DefaultCashCode, "VER"),
                                            (AccountingBook.VatCodeHigh, "V21"), (AccountingBook.VatCodeZero, "V0") })
                Configuration.Instance.SetOfficeSetting(setting.Item1.ConfigurationKey, setting.Item2);
            Client = new Client { CompanyName = "Café Noord", Number = "1001", StreetName = "Oudegracht", HouseNumber = "12", PostalCode = "3511 AB",
                                  City = "Utrecht", Country = "NL", VatNumber = "NL001234567B01", BillingEmailAddress = "boekhouding@cafenoord.nl" };
            Client.Save();
            Debit = NewInvoice(Client, "2026-0001", March.AddDays(1));
            CreditConceptInvoice concept = Debit.CreateCreditConceptInvoice();
            concept.Date = March.AddDays(4);
            Credit = Finalize(concept, "2026-0002");
        }

        /// <summary>
        /// A final invoice made from a concept as the invoicing does: a fee of 100 at 21% VAT and one of 50 at 0%.
        /// </summary>
        public static FinalInvoice NewInvoice(Client client, string number, DateTime date, string introduction = "")
        {
            var concept = new DebetConceptInvoice { ClientId = client.Id, Date = date, IntroducingSentence = introduction };
            concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Vast honorarium", 100m, 0.21m, 0m);
            concept.AddFixedAmount(Guid.Empty, TurnoverType.FixedFee, "Advies buitenland", 50m, 0m, 0m);
            return Finalize(concept, number);
        }

        public static FinalInvoice Finalize(ConceptInvoice concept, string number)
        {
            concept.Save();
            FinalInvoice invoice = Invoice.CreateFinalInvoice(concept);
            invoice.Number = number;
            invoice.Save();
            return new FinalInvoice(invoice.Id);
        }
    }
}
