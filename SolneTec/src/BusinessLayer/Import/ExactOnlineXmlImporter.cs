/*
 * Reads invoice payments from an Exact Online XML export into PaymentRow objects.
 * GetPaymentTransactionLines keeps the lines booked on debtor ledger accounts and skips
 * transactions in cash journals. The constructor maps each line's date, description, account code
 * and name, invoice number and note. Amounts are parsed in en-US number format and their sign is
 * flipped. Lines without an amount are skipped, and any exception empties Rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using SolneTec.BusinessLayer.Export.Invoices;

namespace SolneTec.BusinessLayer.Import
{
    public sealed class ExactOnlineXmlImporter
    {
        private List<PaymentRow> _rows;

        public ExactOnlineXmlImporter(string path)
        {
            try
            {
                _rows = new List<PaymentRow>();
                // en-US format uses "." as the decimal separator, so "125.50" parses as 125.50.
                NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
                foreach (XmlNode lineElement in GetPaymentTransactionLines(path))
                {
                    var item = new PaymentRow();
                    // A line without a Date element throws here, and the catch then discards all
                    // rows, including those already read.
                    item.PaymentDate = System.DateTime.ParseExact(lineElement["Date"].InnerText, "yyyy-MM-dd",
                        CultureInfo.InvariantCulture);
                    item.PaymentMemo = lineElement["Description"]?.InnerText;
                    item.PaymentDebtorCode = lineElement["Account"]?.Attributes["code"]?.Value;
                    string amount = lineElement["Amount"]?.InnerText;
                    if (string.IsNullOrWhiteSpace(amount))
                        continue;
                    // The sign is flipped: "-125.50" on a debtor line becomes a payment of 125.50.
                    item.PaymentAmount = decimal.MinusOne * decimal.Parse(amount, provider);
                    item.PaymentInvoiceNumber = lineElement.SelectSingleNode("References/InvoiceNumber")?.InnerText;
                    item.PaymentAccount = lineElement.SelectSingleNode("Account/Name")?.InnerText;
                    item.PaymentBankNote = lineElement["Note"]?.InnerText;
                    _rows.Add(item);
                }
            }
            catch (System.Exception)
            {
                _rows.Clear();
            }
        }

        private IEnumerable<XmlNode> GetPaymentTransactionLines(string path)
        {
            // We are only interested in transaction lines for invoice payments:
            // - In the debtors bookkeeping offices
            // - NOT in the cash method bookkeeping offices
            IEnumerable<string> debtorBooks = GetDebtorBooks();
            IEnumerable<string> journalCodes = GetJournalCodes();

            var doc = new XmlDocument();
            doc.Load(path);
            // Transactions are first filtered on their Journal code attribute, then flattened to
            // their lines, which are filtered on the GLAccount code. A missing journal code gives
            // null, which is kept unless the cash list holds null. A missing account code is kept
            // only if the debtor list holds null.
            return doc.SelectNodes("/eExact/GLTransactions//GLTransaction")
                .Cast<XmlNode>()
                .Where(node =>
                {
                    var journal = node?.SelectSingleNode("Journal")?.Attributes?["code"]?.Value;
                    return !journalCodes.Contains(journal);
                })
                .SelectMany(node => node.SelectNodes("GLTransactionLine").Cast<XmlNode>())
                .Where(node =>
                {
                    var books = node?.SelectSingleNode("GLAccount")?.Attributes["code"]?.Value;
                    return debtorBooks.Contains(books);
                });
        }

        /// <summary>
        /// These are the book numbers for the default cash code book type, as strings to compare
        /// with the journal code attribute.
        /// </summary>
        private IEnumerable<string> GetJournalCodes()
        {
            return AccountingBookTools.Instance.GetAllBookNumbersAsString(AccountingBook.DefaultCashCode);
        }

        private IEnumerable<string> GetDebtorBooks()
        {
            // These are the debtor book numbers, as strings to compare with each line's GLAccount
            // code attribute.
            return AccountingBookTools.Instance.GetAllBookNumbersAsString(AccountingBook.Debtors);
        }

        public ReadOnlyCollection<PaymentRow> Rows => _rows.AsReadOnly();
    }
}
