/*
 * Reads payment rows from an audit file through ADFImporter and finds every final invoice whose
 * number equals the row's invoice number. It saves one payment per matching invoice unless that
 * invoice already has a payment of the same amount on the same date.
 * CountSuccesfulImportedPayments holds the number saved in this run.
 */
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Import.Payments
{
    public class ImportPaymentsFromAuditfile : IImportPayments
    {
        public string Filename { get; set; }
        public int CountSuccesfulImportedPayments { get; private set; }


        public void ImportPayments()
        {
            // Reset so the count covers only this run when the same instance imports again.
            CountSuccesfulImportedPayments = 0;

            var importer = new ADFImporter(Filename);

            foreach (var row in importer.Rows)
            {
                var invoiceFilter = new InvoiceFilter()
                {
                    Number = row.PaymentInvoiceNumber
                };

                var invoices = new FinalInvoiceList();
                // A row whose number matches no invoice is passed over without notice, and a
                // number shared by several invoices gives each of them the payment.
                invoices.ReadList(invoiceFilter);

                foreach (var invoice in invoices)
                {
                    var payment = new Payment();
                    payment.Amount = row.PaymentAmount;
                    payment.Date = row.PaymentDate;
                    payment.Memo = row.PaymentMemo;
                    payment.InvoiceId = invoice.Id;

                    // FromDate and ToDate both equal the payment date, which narrows the check to
                    // that one day. Importing the same file twice therefore saves nothing the
                    // second time.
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
