/*
 * Reconciles one invoice's open amount with the open items that YUKI returns for it.
 * ImportPayments finds the invoice by number, picks the YUKI item whose date and original amount
 * match the invoice, and passes that item's open amount to ParseItemNode. ParseItemNode then adds,
 * trims or deletes hidden indicative payments so the invoice's open amount follows YUKI. Each
 * outcome after the invoice is found is written to LastYukiErrorMessage: null on success, the
 * message on failure. Amounts within a 0.04 tolerance count as equal.
 */
using System;
using System.Linq;
using System.Xml;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Import.Payments
{
    public class ImportPaymentsFromYuki
    {
        /// <summary>
        /// Returns true when the invoice agrees with YUKI or has been brought in line, and puts the
        /// reason in message either way.
        /// </summary>
        public bool ImportPayments(XmlNode node, string invoiceNumber, out string message)
        {
            var filter = new InvoiceFilter()
            {
                Number = invoiceNumber
            };
            var list = new FinalInvoiceList();
            list.ReadList(filter);
            // With no match or several matches there is no single invoice to write the error to,
            // so these cases only return a message.
            if (list.Count < 1)
            {
                message = "Factuur niet gevonden in Ixmemex.";
                return false;
            }
            if (list.Count > 1)
            {
                message = "Factuur komt meermalen voor in Ixmemex.";
                return false;
            }
            FinalInvoice invoice = list.First();

            // From here on every failure is also saved on the invoice, so the last YUKI problem
            // stays visible there.
            if (node == null)
            {
                message = "XmlNode is null. Geen antwoord van YUKI.";
                UpdateInvoiceLastYukiErrorMessage(invoice, message);
                return false;
            }
            if (!node.HasChildNodes)
            {
                message = "Factuur niet gevonden in YUKI.";
                UpdateInvoiceLastYukiErrorMessage(invoice, message);
                return false;
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Each child needs Date in yyyy-MM-dd format plus OriginalAmount and OpenAmount.
                // ParseExact throws on any other date layout.
                DateTime date = DateTime.ParseExact(childNode["Date"].InnerText, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                decimal originalAmount = NorlaniaTypeConverter.ToDecimal(childNode["OriginalAmount"].InnerText);
                decimal openAmount = NorlaniaTypeConverter.ToDecimal(childNode["OpenAmount"].InnerText);
                // The first child matching both the date and the total within 0.04 is used, and
                // later children are ignored. Example: a total of 121.00 matches 121.04 but not
                // 121.05.
                if (Math.Abs(originalAmount - invoice.TotalAmount) <= _faultTolerance && date == invoice.Date.Date)
                {
                    bool success = ParseItemNode(invoice, openAmount, out message);
                    // Success clears any earlier error by storing null.
                    UpdateInvoiceLastYukiErrorMessage(invoice, success ? null : message);
                    return success;
                }
            }
            message = "Geen openstaande post gevonden met zelfde datum " + NorlaniaToStringConverter.DateToString(invoice.Date) + " en oorspronkelijk bedrag " + NorlaniaToStringConverter.MoneyToPrintableString(invoice.TotalAmount) + ".";
            UpdateInvoiceLastYukiErrorMessage(invoice, message);
            return false;
        }
        /// <summary>
        /// Compares the invoice's AmountToPay with YUKI's open amount and changes hidden indicative
        /// payments until they agree.
        /// </summary>
        private bool ParseItemNode(FinalInvoice invoice, decimal openAmountInYuki, out string message)
        {
            // Any open amount below 0.04, negative ones included, counts as fully paid.
            if (openAmountInYuki < _faultTolerance)
            {
                openAmountInYuki = 0;
            }
            if (invoice.AmountToPay == openAmountInYuki)
            {
                if (openAmountInYuki == 0)
                {
                    message = "Factuur is bij. Staat in Ixmemex en YUKI op voldaan.";
                }
                else
                {
                    message = "Factuur is bij. Openstaand bedrag in Ixmemex en YUKI komen overeen.";
                }
                return true;
            }
            // A positive difference means YUKI shows more paid than Ixmemex. For example, 100.00
            // open here and 60.00 in YUKI adds a payment of 40.00.
            decimal difference = invoice.AmountToPay - openAmountInYuki;
            // Amounts that differ by less than 0.04 are accepted without changing any payment.
            if (Math.Abs(difference) < _faultTolerance)
            {
                message = "Factuur is bij. Openstaand bedrag in Ixmemex en YUKI komen overeen.";
                return true;
            }
            if (difference > 0)
            {
                // The new payment uses the same type and hidden flag that the filter below
                // selects, so a later run can find it and reduce or remove it.
                var payment = new Payment()
                {
                    InvoiceId = invoice.Id,
                    Date = DateTools.Yesterday,
                    Amount = difference,
                    IsVisibleOnInvoice = false,
                    Memo = string.Format("Ingelezen uit YUKI op {0}.", DateTime.Now),
                    Type = PaymentType.PaymentIndicativeDate
                };
                payment.Save();
                message = string.Format("Factuur bijgewerkt. Nieuwe betaling van {0:N2} toegevoegd.", difference);
                return true;
            }
            
            // Selects only hidden indicative-date payments on this invoice. Other payments are
            // never changed by this import.
            var filter = new PaymentFilter()
            {
                InvoiceId = invoice.Id,
                Type = PaymentType.PaymentIndicativeDate,
                IsVisibleOnInvoice = Norlania.Library.DataTypes.Trivalent.False
            };
            var list = new PaymentList();
            list.ReadList(filter);
            // If YUKI still shows the full total open, every hidden indicative payment is deleted.
            // With none to delete, the payment in Ixmemex was made some other way, which is reported
            // as a failure.
            if (Math.Abs(openAmountInYuki - invoice.TotalAmount) < _faultTolerance)
            {
                // The payment list read above holds the hidden indicative-date payments on this
                // invoice.
                if (list.Count == 0)
                {
                    message = "Factuur staat in YUKI open en is in Ixmemex gecrediteerd of handmatig op betaald gezet.";
                    return false;
                }
                foreach (Payment payment in list)
                {
                    payment.Delete();
                }
                message = "Factuur bijgewerkt. Betalingen zijn verwijderd.";
                return true;
            }
            else if (openAmountInYuki > invoice.AmountToPay)
            {
                // Removes payments from the newest date backwards until the excess is used up.
                // Example: AmountToPay 20 and YUKI open 50 leave 30 to remove. Payments of 25
                // (newest) and then 40 result in the 25 being deleted and the 40 being cut to 35.
                decimal toDelete = openAmountInYuki - invoice.AmountToPay;
                foreach (Payment payment in list.OrderByDescending(p => p.Date))
                {
                    if (toDelete <= 0)
                    {
                        break;
                    }
                    if (toDelete >= payment.Amount)
                    {
                        toDelete -= payment.Amount;
                        payment.Delete();
                    }
                    else
                    {
                        // The last payment touched is reduced by the remainder and kept, with a
                        // note added to its memo.
                        payment.Amount -= toDelete;
                        payment.Memo += Environment.NewLine + string.Format("Bijgewerkt vanuit YUKI op {0}.", DateTime.Now);
                        payment.Save();
                        toDelete = 0;
                    }
                }
                message = string.Format("Factuur bijgewerkt. Betalingen zijn aangepast of verwijderd. Openstaand bedrag in Yuki: {0:N2}. Openstaand bedrag in Ixmemex was: {1:N2}.", openAmountInYuki, invoice.AmountToPay);
                return true;
            }
            // Reached only when YUKI shows more open than Ixmemex but the amount is neither the full
            // total nor above AmountToPay, which the earlier branches already cover.
            message = "Unexpected end of function ParseItemNode.";
            return false;
        }
        /// <summary>
        /// Saves the invoice straight away, so every call writes to the database.
        /// </summary>
        private void UpdateInvoiceLastYukiErrorMessage(FinalInvoice invoice, string message)
        {
            invoice.LastYukiErrorMessage = message;
            invoice.Save();
        }
        /// <summary>
        /// Shared tolerance. Matching in ImportPayments uses &lt;=, while the checks in
        /// ParseItemNode use strict &lt;.
        /// </summary>
        private const decimal _faultTolerance = 0.04M;
    }
}
