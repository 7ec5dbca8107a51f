/*
 * Imports payments from an Exact Online XML export and reports the result in message boxes. Each
 * payment row with a positive amount is spread over the open invoices of the same debtor whose
 * number the row matches. GetOpenInvoices loads the open invoices once, and after each save
 * SavePayment lowers that invoice's OpenAmount in the shared list, so later rows only see what is
 * still open. Rows that cannot be placed, fully or in part, become PaymentWarning entries, which
 * are listed after the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.Converters;
using System.Windows.Forms;
using SolneTec.BusinessLayer.Entities;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.BusinessLayer.Entities.Lists;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataFilters;
using Internationalization;

namespace SolneTec.BusinessLayer.Import.Payments
{
    public class ImportPaymentsFromExactOnline : IImportPayments
    {
        public string Filename { get; set; }

        public int CountSuccesfulImportedPayments { get; private set; }

        public void ImportPayments()
        {
            var importer = new ExactOnlineXmlImporter(Filename);

            var warnings = new List<PaymentWarning>();

            // ToList fixes the set of invoices for the whole run. An invoice paid off during the
            // run stays in the list but is passed over by the OpenAmount > 0 check below.
            var openInvoices = GetOpenInvoices().ToList();
            CountSuccesfulImportedPayments = 0;

            // Rows with a zero or negative amount are skipped outright and raise no warning.
            foreach (var row in importer.Rows.Where(r => r.PaymentAmount > decimal.Zero))
            {
                decimal remainingRowAmount = row.PaymentAmount;

                foreach (var invoice in openInvoices.Where(invoice => invoice.DebtorCode == row.PaymentDebtorCode))
                {
                    // Worked example: a row of 150 meets matching invoices A (open 100) and B
                    // (open 80) of the same debtor. A gets Math.Min(100, 150) = 100, leaving 50,
                    // then B gets Math.Min(80, 50) = 50, leaving 0. Invoices are visited in the
                    // order GetOpenInvoices returned them.
                    if (remainingRowAmount > 0 && invoice.OpenAmount > 0 && row.MatchesInvoiceNumber(invoice.InvoiceNumber))
                    {
                        // A copy carries the placed part, so the original row keeps its full
                        // amount for the checks and warnings below.
                        var paymentRowCopy = new PaymentRow
                        {
                            PaymentAccount = row.PaymentAccount,
                            PaymentDate = row.PaymentDate,
                            PaymentAmount = Math.Min(invoice.OpenAmount, remainingRowAmount),
                            PaymentDebtorCode = row.PaymentDebtorCode,
                            PaymentInvoiceNumber = row.PaymentInvoiceNumber,
                            PaymentMemo = row.PaymentMemo
                        };

                        SavePayment(paymentRowCopy, invoice);

                        // Reduced even when SavePayment found an identical existing payment and
                        // saved nothing, so such a row counts as placed and raises no warning.
                        remainingRowAmount -= paymentRowCopy.PaymentAmount;
                    }
                }

                // An unchanged amount means no invoice took any of it: either no open invoice of
                // this debtor matched, or every match was already fully paid.
                if (remainingRowAmount == row.PaymentAmount)
                {
                    warnings.Add(new PaymentWarning
                    {
                        PaymentRow = row,
                        Message = I.T("De betreffende factuur is niet gevonden of reeds voldaan, de betaling is niet ingelezen in Ixmemex.")
                    });
                }
                else if (remainingRowAmount > 0)
                {
                    // Part of the row was placed and the rest was not; for example, 120 against
                    // one matching invoice open 100 leaves 20 to report.
                    warnings.Add(new PaymentWarning
                    {
                        PaymentRow = row,
                        Message = I.T("Van deze betaling is {0} nog over. Mogelijk heeft de cliënt te veel betaald.", remainingRowAmount.MoneyToPrintableString())
                    });
                }

            }


            string message = string.Empty;
            if (CountSuccesfulImportedPayments > 0) message = I.P("{0} betaling is ingevoerd.", "{0} betalingen zijn ingevoerd.", CountSuccesfulImportedPayments);
            if (warnings.Count > 0) message = StringTools.JoinSkipEmpty(Environment.NewLine, message, I.P("{0} betaling kon niet worden ingelezen. Het volgende scherm toont om welke betaling het gaat.", "{0} betalingen konden niet worden ingelezen. Het volgende scherm toont om welke betalingen het gaat.", warnings.Count));

            // Only when nothing was saved and nothing was warned about does the summary say no
            // payments were found. This also covers a file whose rows all have non-positive
            // amounts.
            if (CountSuccesfulImportedPayments == 0 && warnings.Count == 0)
            {
                message = I.T("Geen betalingen gevonden in bestand {0}", Filename);
            }

            MessageBox.Show(message, I.T("Exact Online"));

            if (warnings.Any())
                MessageBox.Show(I.T("De volgende betalingen konden niet worden ingelezen:") + Environment.NewLine + Environment.NewLine +
                    StringTools.JoinSkipEmpty(warnings.Select(w => w.ToString()), Environment.NewLine + Environment.NewLine)); 
        }

        /// <summary>
        /// Saves one payment for the placed part of a row unless the invoice already has a payment
        /// of that amount on that date. Only an actual save raises the count and lowers the
        /// invoice's OpenAmount, which the caller's loop then sees for later invoices and rows.
        /// </summary>
        private void SavePayment(PaymentRow row, OpenInvoice invoice)
        {
            var payment = new Payment();
            payment.Amount = row.PaymentAmount;
            payment.Date = row.PaymentDate;
            payment.Memo = row.PaymentMemo;
            payment.InvoiceId = invoice.InvoiceId;

            var filter = new PaymentFilter()
            {
                InvoiceId = invoice.InvoiceId,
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
                invoice.OpenAmount -= payment.Amount;
            }
        }

        /// <summary>
        /// Pairs the original full-amount row with the reason it was not fully placed. ToString
        /// puts the row's debtor, amount, date and memo on one line and the reason on the next.
        /// </summary>
        private class PaymentWarning
        {
            public PaymentRow PaymentRow { get; set; }
            public string Message { get; set; }

            public override string ToString()
            {
                return I.T("Importbestand bevat betaling voor debiteur {0} van {1} op {2} met omschrijving {3}.", 
                    this.PaymentRow.PaymentDebtorCode,
                    this.PaymentRow.PaymentAmount.MoneyToPrintableString(),
                    this.PaymentRow.PaymentDate.DateToString(),
                    this.PaymentRow.PaymentMemo)
                    + Environment.NewLine + Message;
            }
        }

        /// <summary>
        /// In-memory view of one invoice for the run. OpenAmount starts as the invoice total minus
        /// the amount already paid.
        /// </summary>
        private class OpenInvoice
        {
            public Guid InvoiceId { get; internal set; }
            public string InvoiceNumber { get; set; }
            public string DebtorCode { get; set; }
            public decimal OpenAmount { get; set; }
        }

        /// <summary>
        /// returns a list of all open invoices.
        /// </summary>
        private IEnumerable<OpenInvoice> GetOpenInvoices()
        {
            var openInvoices = new List<OpenInvoice>();

            // IsPaid PartialAndNo together with IsConcept false limits the query to final invoices
            // that are unpaid or partly paid.
            var filter = new InvoiceFilter() { IsPaid = NoPartialYes.PartialAndNo, IsConcept = false };

            using (Norlania.DataAccess.DataCommands.IDbSelectCommand command = Norlania.DataAccess.DataCommands.DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = "Invoices";
                // The inner join supplies ClientsNumber, which is compared with each row's debtor
                // code.
                command.AddInnerJoin("Clients", "InvoicesClientGUID", "ClientsGUID", false);
                filter.SetWhereClauses(command);
                command.Where.AddWhere("InvoicesIsDeleted", false);

                command.AddField("InvoicesGUID");
                command.AddField("InvoicesNumber");
                command.AddField("ClientsNumber");
                command.AddField("InvoicesTotal");
                command.AddField("InvoicesAmountPaid");
                
                command.Execute();

                while (command.Read())
                {
                    // For example, a total of 121.00 with 21.00 paid gives an OpenAmount of
                    // 100.00. An overpaid invoice gives a negative value and is dropped by the
                    // filter on return.
                    openInvoices.Add(new OpenInvoice
                    {
                        InvoiceId = command.GetGuid("InvoicesGUID"),
                        InvoiceNumber = command.GetString("InvoicesNumber"),
                        DebtorCode = command.GetString("ClientsNumber"),
                        OpenAmount = command.GetDecimal("InvoicesTotal") - (command.GetDecimal("InvoicesAmountPaid"))
                    });
                }
            }

            return openInvoices.Where(invoice => invoice.OpenAmount > 0); // filter on this list must be applied after all invoices have been retrieved because an open invoice must be fully loaded. 
        }
    }

}
