using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Linq;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.Modules.Twinfield;
using SolneTec.Modules.Twinfield.Services.Browse.Data;

namespace SolneTec.BusinessLayer.Import.Payments
{
    /// <summary>
    /// Aligns the synchronized payments of one invoice with the open amount of its bookkeeping
    /// transaction. Only payments of type SynchronizedPayment that are not visible on the invoice
    /// are ever added, shortened or deleted here.
    /// </summary>
    public static class ImportPaymentsFromTwinfield
    {
        /// <summary>
        /// Verwerkt factuur en transaction.
        /// </summary>
        public static void ImportPayments(UploadedInvoice invoice,
            TransactionItem transaction,
            out string message)
        {
            message = string.Empty;

            // Differences under 0.05 count as equal, so rounding cents never create or remove
            // payments. Example: 100.00 against 100.04 is left alone.
            if (Math.Abs(invoice.AmountToPay - transaction.OpenAmount) < new decimal(0.05))
            {
                // de openstaande transactie komt overeen met het AmountToPay van de factuur. Niets doen.
                message = I.T("Factuur {0} is bij. Openstaand bedrag in Ixmemex en Twinfield komen overeen.", invoice.InvoiceNumber);
            }
            else
            {
                if (transaction.InvoiceTotalAmount != transaction.OpenAmount)
                {
                    // Er is iets betaald. Kijk of het openstaande bedrag te groot of te klein is.
                    if (transaction.OpenAmount < invoice.AmountToPay)
                    {
                        // Er is te veel betaald (of twee keer betaald). Voeg een nieuwe betaling toe aan de factuur.
                        var nieuweBetalingBedrag = invoice.AmountToPay - transaction.OpenAmount;
                        // Example: AmountToPay 300, OpenAmount 100 gives a new payment of 200, so
                        // the invoice's open amount drops to match.
                        var betaling = new Payment();
                        betaling.InvoiceId = invoice.Id;
                        // Dated yesterday and hidden from the invoice, so it stays distinguishable
                        // from payments entered by hand or imported from files.
                        betaling.Date = DateTools.Yesterday;
                        betaling.Amount = nieuweBetalingBedrag;
                        betaling.IsVisibleOnInvoice = false;
                        betaling.Memo = I.T("Ingelezen uit Twinfield op {0}.", DateTime.Now);
                        betaling.Type = PaymentType.SynchronizedPayment;
                        betaling.Save();

                        message = I.T("Factuur {0} bijgewerkt. Nieuwe betaling van {1} toegevoegd.",
                            invoice.InvoiceNumber,
                            NorlaniaToStringConverter.MoneyToPrintableString(nieuweBetalingBedrag));
                    }
                    else
                    {
                        // Er is te weinig betaald (transaction.OpenAmount > invoice.AmountToPay)
                        var aanpassing = transaction.OpenAmount - invoice.AmountToPay; // positief bedrag
                        // Newest payments are consumed first. ToArray materialises the list before
                        // any Delete runs inside the loop.
                        foreach (var betaling in GetPayments(invoice.Id).OrderByDescending(p => p.Date).ToArray())
                        {
                            // Stops once the surplus is used up, leaving older payments untouched.
                            // Example: surplus 150 with payments 100 (newest) and 80 deletes the
                            // 100 and lowers the 80 to 30.
                            if (aanpassing <= 0.00M) break;
                            if (aanpassing >= betaling.Amount)
                            {
                                // Verwijder de hele betaling en pas het nog te verwerken bedrag aan.
                                aanpassing -= betaling.Amount;
                                // Deleting a whole payment only happens when the remaining surplus
                                // covers it fully; otherwise the payment is shortened.
                                betaling.Delete();
                            }
                            else
                            {
                                // Verlaag het bedrag van de betaling met het bedrag van de aanpassing
                                betaling.Amount = betaling.Amount - aanpassing;
                                betaling.Memo = betaling.Memo + Environment.NewLine + I.T("Bijgewerkt vanuit Twinfield op {0}.", DateTime.Now);
                                betaling.Save();
                            }
                        }

                        // If the synchronized payments sum to less than the surplus, all of them
                        // are removed and the invoice can still differ from the transaction.
                        message = I.T("Factuur {0} bijgewerkt. Betalingen zijn aangepast of verwijderd. Openstaand bedrag in Twinfield: {1}. Openstaand bedrag in Ixmemex was: {2}.",
                            invoice.InvoiceNumber,
                            NorlaniaToStringConverter.MoneyToPrintableString(transaction.OpenAmount),
                            NorlaniaToStringConverter.MoneyToPrintableString(invoice.AmountToPay));
                    }
                }
                else
                {
                    // transaction.InvoiceTotal == transaction.OpenAmount, de openstaande transactie staat nog helemaal open, er is niet betaald
                    foreach(var betaling in GetPayments(invoice.Id))
                    {
                        // Nothing has been paid in the bookkeeping, so every synchronized payment
                        // of this invoice goes, while other payment types remain.
                        betaling.Delete();
                    }

                    message = I.T("Factuur {0} bijgewerkt. Betalingen zijn verwijderd.", invoice.InvoiceNumber);
                }
            }
        }

        /// <summary>
        /// Only hidden synchronized payments, the ones this class itself creates, are returned, so
        /// manual payments are never changed.
        /// </summary>
        private static PaymentList GetPayments(Guid invoiceId)
        {
            var list = new PaymentList();
            list.ReadList(new PaymentFilter() { InvoiceId = invoiceId, Type = PaymentType.SynchronizedPayment, IsVisibleOnInvoice = Trivalent.False }) ;
            return list;
        }
   

    }
}
