/*
 * Links a legal entity's accounting to Exact Online by handing uploads and the settings check to
 * the static SolneTec.Modules.ExactOnlineService, and by naming its own configuration keys and log
 * component. DownloadPayments reads the receivables list and sums it per entry number. It then
 * reads the open Ixmemex invoices from the sync start date, and the sales entries Exact holds
 * since the earliest of those invoices. Each invoice found in Exact has its amount due matched to
 * Exact's open amount within 0.04, either by adding a synchronized payment or by removing the
 * payments and rebuilding them. A read failure logs an error and changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Internationalization;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.Modules.Exact
{
    /// <summary>
    /// The Exact Online link as an accounting service of a legal entity; the work is done by the
    /// static SolneTec.Modules.ExactOnlineService, whose settings are office-wide.
    /// </summary>
    public class ExactOnlineService : AbstractAccountingService
    {
        public ExactOnlineService(Guid legalEntityId)
        {
            LegalEntityId = legalEntityId;
        }

        public override string LastImportConfigurationKey => Configuration.EXACT_LAST_IMPORT_TIME;

        public override string ImportIsRunningConfigurationKey => Configuration.EXACT_IMPORT_IS_RUNNING;

        public override string DownloadPaymentsTimeConfigurationKey => Configuration.EXACT_READING_PAYMENTS_TIME;

        public override string DownloadPaymentsForInvoicesFromConfigurationKey => Configuration.EXACT_READING_PAYMENTS_INVOICES_FROM;

        public override LogLogic.Component LogLogicComponent => LogLogic.Component.ExactOnlineService;

        public override void UploadInvoice(FinalInvoice invoice)
        {
            SolneTec.Modules.ExactOnlineService.UploadInvoiceToExactOnline(invoice);
        }

        /// <summary>
        /// Compares the open invoices with the outstanding items of Exact Online. An invoice is found
        /// there by its entry number, the digits of its number (as the upload sends it); one that Exact
        /// Online holds but no longer lists as outstanding is paid there.
        /// </summary>
        public override void DownloadPayments()
        {
            // The start date is read even when the settings turn out incomplete; an invalid date
            // later means no invoices are filtered out.
            DateTime startDate = GetStartDateOfSynchronization();
            if (!ValidSettings())
            {
                LogLogic.LogError(LogLogicComponent, "Kan geen betalingen ophalen. De instellingen van Exact Online zijn niet compleet.");
                return;
            }

            Dictionary<int, decimal> openAmounts;
            HashSet<int> entriesInExact;
            List<IxmemexInvoice> invoices;
            try
            {
                // Several receivables can share an entry number, so their amounts are summed; a
                // cast fails if an item lacks EntryNumber or Amount, and the catch below logs it.
                openAmounts = SolneTec.Modules.ExactOnlineService.ReadList("read/financial/ReceivablesList?$select=EntryNumber,Amount")
                    .GroupBy(item => (int)item["EntryNumber"]).ToDictionary(items => items.Key, items => items.Sum(item => (decimal)item["Amount"]));

                invoices = GetOpenIxmemexInvoices();
                if (DateTools.ValidDate(startDate))
                {
                    invoices.RemoveAll(invoice => invoice.InvoiceDate < startDate);
                }
                // Returning here also keeps Min below from throwing on an empty list, and saves
                // the sales-entry call.
                if (!invoices.Any())
                {
                    return;
                }

                // Only entries dated on or after the earliest remaining invoice date are read,
                // with the date in the sortable yyyy-MM-ddTHH:mm:ss form.
                entriesInExact = new HashSet<int>(SolneTec.Modules.ExactOnlineService.ReadList($"salesentry/SalesEntries?$select=EntryNumber&$filter=EntryDate ge datetime'{invoices.Min(invoice => invoice.InvoiceDate):s}'")
                    .Select(entry => (int)entry["EntryNumber"]));
            }
            catch (Exception ex)
            {
                LogLogic.LogError(LogLogicComponent, "Kan openstaande postenlijst niet inlezen." + Environment.NewLine + ex.Message);
                return;
            }

            // Invoices Exact holds no entry for are skipped, so one that was never uploaded never
            // counts as paid.
            foreach (IxmemexInvoice invoice in invoices.Where(invoice => entriesInExact.Contains(invoice.InvoiceNumberDigitsOnly)))
            {
                // A missing key leaves openAmount at 0, so an entry that is no longer outstanding
                // counts as fully paid. With AmountDue 100.00 a payment of 100.00 is added; with
                // openAmount 60.00 the payment is 40.00; 99.97 is within tolerance and only
                // logged.
                openAmounts.TryGetValue(invoice.InvoiceNumberDigitsOnly, out decimal openAmount);
                if (Math.Abs(invoice.AmountDue - openAmount) < 0.04m)
                {
                    LogLogic.LogInfo(LogLogicComponent, "Factuur " + invoice.InvoiceNumber + " is bij. Staat in Ixmemex en Exact Online beide " + invoice.AmountDue.MoneyToPrintableString() + " open.");
                }
                else if (openAmount < invoice.AmountDue)
                {
                    AddPayment(invoice, invoice.AmountDue - openAmount);
                }
                else
                {
                    // More is open in Exact Online: a payment was undone there. The synchronized
                    // payments go, and what Exact Online still counts as paid comes back.
                    decimal amountDue = invoice.AmountDue + RemoveAllPayments(new FinalInvoice(invoice.InvoiceId));
                    // For example, AmountDue 50, openAmount 80 and 50 given back by the removal
                    // make amountDue 100, and a payment of 20 is added.
                    if (amountDue - openAmount > 0.04m)
                    {
                        AddPayment(invoice, amountDue - openAmount);
                    }
                    else if (openAmount - amountDue > 0.04m)
                    {
                        LogLogic.LogWarning(LogLogicComponent, I.T("Factuur {0}. Openstaand bedrag komt niet overeen.", invoice.InvoiceNumber) + Environment.NewLine + I.T("In Ixmemex: {0}", amountDue.MoneyToPrintableString()) + Environment.NewLine + I.T("In Exact Online: {0}", openAmount.MoneyToPrintableString()));
                    }
                }
            }
        }

        /// <summary>
        /// The payment is dated yesterday and hidden on the invoice, and its memo records when it
        /// was read in.
        /// </summary>
        private void AddPayment(IxmemexInvoice invoice, decimal amount)
        {
            new Payment
            {
                InvoiceId = invoice.InvoiceId,
                Date = DateTools.Yesterday,
                Amount = amount,
                IsVisibleOnInvoice = false,
                Memo = I.T("Ingelezen uit Exact Online op {0}.", DateTime.Now),
                Type = PaymentType.SynchronizedPayment
            }.Save();
            LogLogic.LogInfo(LogLogicComponent, I.T("Factuur {0} bijgewerkt. Nieuwe betaling van {1} toegevoegd.", invoice.InvoiceNumber, amount.MoneyToPrintableString()));
        }

        /// <summary>
        /// Checks only the office-wide settings, so the result is the same for every legal entity.
        /// </summary>
        public override bool ValidSettings()
        {
            return SolneTec.Modules.ExactOnlineService.ValidSettings();
        }
    }
}
