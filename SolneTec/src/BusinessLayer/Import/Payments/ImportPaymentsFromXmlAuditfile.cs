/*
 * Reads payment rows from an XML audit file through ADFXmlImporter and finds every final invoice
 * whose number equals the row's invoice number. It saves one payment per matching invoice,
 * skipping any invoice that already has a payment of the same amount on the same date. The number
 * saved is kept in CountSuccesfulImportedPayments.
 */
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Import.Payments
{
    public class ImportPaymentsFromXmlAuditfile : IImportPayments
    {
        public string Filename { get; set; }
        public int CountSuccesfulImportedPayments { get; private set; }


        public void ImportPayments()
        {
            var importer = new ADFXmlImporter(Filename);

            // Reset so the count covers only this run.
            CountSuccesfulImportedPayments = 0;

            foreach (var row in importer.Rows)
            {
                var invoiceFilter = new InvoiceFilter()
                {
                    Number = row.PaymentInvoiceNumber
                };

                var invoices = new FinalInvoiceList();
                // A row whose number matches no invoice is passed over without notice, and several
                // invoices sharing the number each get the payment.
                invoices.ReadList(invoiceFilter);

                foreach (var invoice in invoices)
                {
                    var payment = new Payment();
                    payment.Amount = row.PaymentAmount;
                    payment.Date = row.PaymentDate;
                    payment.Memo = row.PaymentMemo;
                    payment.InvoiceId = invoice.Id;

                    // The one-day date range makes a rerun of the same file save nothing new. It
                    // also skips a second identical row within the same file.
                    var filter = new PaymentFilter()
                    {
                        InvoiceId = invoice.Id,
                        Amount = payment.Amount,
                        FromDate = payment.Date,
                        ToDate = payment.Date
                    };

                    var list = new PaymentList();
                    list.ReadList(filter);
                    if (list.Count == 0)
                    {
                        payment.Save(); // only save if there is not yet exactly te same payment.
                        CountSuccesfulImportedPayments++;
                    }
                }
            }
        }
    }
}
