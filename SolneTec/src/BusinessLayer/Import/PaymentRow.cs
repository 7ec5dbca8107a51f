/*
 * One imported payment as filled by the importers, plus a test of whether it belongs to a given
 * invoice number.
 */
using System;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Import
{
    public sealed class PaymentRow
    {
        public DateTime PaymentDate {get; set; }
        public decimal PaymentAmount { get; set; }
        public string PaymentInvoiceNumber { get; set; }
        public string PaymentMemo { get; set; }
        public string PaymentAccount { get; set; }
        public string PaymentDebtorCode { get; set; }
        public string PaymentBankNote{ get; set; }

        /// <summary>
        /// Returns true when the memo or the bank note contains the invoice number, either as given
        /// or with non-alphanumeric characters stripped. It also returns true when
        /// PaymentInvoiceNumber equals the invoice number's digits. Example: a memo of "payment
        /// 2041 received" matches invoice "2041" through the first Contains check.
        /// </summary>
        public bool MatchesInvoiceNumber(string invoiceNumber)
        {
            if (PaymentMemo != null)
            {
                if (PaymentMemo.Contains(invoiceNumber))
                {
                    return true;
                }

                if (PaymentMemo.Contains(invoiceNumber.StripAllNonAlphanumericChars()))
                {
                    return true;
                }
            }

            if (PaymentBankNote != null)
            {
                if (PaymentBankNote.Contains(invoiceNumber))
                {
                    return true;
                }

                if (PaymentBankNote.Contains(invoiceNumber.StripAllNonAlphanumericChars()))
                {
                    return true;
                }
            }

            // This last check is an exact equality, not a Contains, and is false when
            // PaymentInvoiceNumber is null.
            return (PaymentInvoiceNumber != null && PaymentInvoiceNumber.Equals(invoiceNumber.StripAllNonDigits()));
        }
    }
}
