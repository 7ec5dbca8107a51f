/*
 * Selects the open invoices that are due for a first, second or last payment reminder relative to
 * a chosen reminder date. It builds data filters that combine an invoice filter (not concept,
 * debit, unpaid, optionally limited to the sending employee or company) with a payment/reminder
 * filter. Readers use these filters to load invoices, and GetSummary uses them to count invoices
 * and total the amount still due. Day offsets come from configuration settings that are read again
 * on every filter build.
 */
using Norlania.Library.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.Printing;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.ValueTypes;
using System;
using System.Collections.Generic;

namespace SolneTec.BusinessLayer
{
    public class ReminderLogic
    {
        private ILetterSender _sender;
        private DateTime _newReminderDate;

        /// <summary>
        /// The last payment must be at least this many days before the reminder date. With the
        /// reminder date on day 20, only payments before day 13 qualify.
        /// </summary>
        private const int _daysBetweenPaymentAndReminder = 7;

        /// <summary>
        /// Static, so it needs no sender or date. It fills the placeholders in source from a
        /// reminder body bound to the given reminder.
        /// </summary>
        public static string SubstituteVariables(Reminder reminder, string source)
        {
            var templateBody = ReminderBody.GetBody();
            templateBody.Reminder = reminder;

            return Norlania.Library.Printing.PrintableObject.SubstituteVariables(source, templateBody);
        }

        public ReminderLogic(ILetterSender invoiceSender, DateTime newReminderDate)
        {
            _sender = invoiceSender;
            // A date that fails ValidDate falls back to today, so the day offsets below always
            // start from a usable date.
            _newReminderDate = newReminderDate.ValidDate() ? newReminderDate : DateTime.Today;
        }

        /// <summary>
        /// doNotRemind is only passed on to the filter. A sender that is neither an Employee nor a
        /// Company adds no owner restriction, so invoices of all owners match.
        /// </summary>
        private InvoiceFilter GetInvoiceFilter(bool doNotRemind = false)
        {
            var periodAndInvoiceFilter = new InvoiceFilter();

            periodAndInvoiceFilter.DoNotRemind = doNotRemind;

            periodAndInvoiceFilter.IsConcept = false;
            periodAndInvoiceFilter.IsDebet = Trivalent.True;
            periodAndInvoiceFilter.IsPaid = NoPartialYes.No;

            if (_sender is Employee)
            {
                periodAndInvoiceFilter.EmployeeId = _sender.Id;
            }
            else if (_sender is Company)
            {
                periodAndInvoiceFilter.CompanyId = _sender.Id;
            }
            return periodAndInvoiceFilter;
        }

        /// <summary>
        /// Count and total of the invoices matched by a filter, with display strings for both.
        /// </summary>
        public class AmountToRemindSummary
        {
            public decimal TotalAmount;
            public int NumberOfInvoices;

            public string FormattedNumberOfInvoices
            {
                get
                {
                    // Chooses the singular or plural pattern from NumberOfInvoices and fills in
                    // the count.
                    return Internationalization.I.P("{0} declaratie", "{0} declaraties", NumberOfInvoices);
                }
            }

            public string FormattedTotalAmount
            {
                get
                {
                    return GlobalMethods.MoneyToPrintableStringWithCurrencySymbol(TotalAmount);
                }
            }
        }

        #region filters

        /// <summary>
        /// Passing false for firstReminder means the client's invoices are not limited to ones that
        /// were never reminded. The first-reminder date window still applies.
        /// </summary>
        public IDataFilter GetInvoiceFilterForClient(Guid clientId, bool doNotRemind = false)
        {
            return GetInvoiceFilterForFirstReminderOrClient(false, clientId, doNotRemind);
        }

        public IEnumerable<Invoice> GetInvoicesForClient(Guid clientId)
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForClient(clientId, false));
        }

        public IEnumerable<Invoice> GetNotRemindedInvoicesForClient(Guid clientId)
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForClient(clientId, true));
        }

        public ReminderLogic.AmountToRemindSummary GetSummaryForClient(Guid clientId)
        {
            return GetSummary(GetInvoiceFilterForClient(clientId));
        }

        #region first reminder

        public IDataFilter GetInvoiceFilterForFirstReminder(bool doNotRemind = false)
        {
            return GetInvoiceFilterForFirstReminderOrClient(true, Guid.Empty, doNotRemind);
        }

        /// <summary>
        /// Guid.Empty means all clients. The date window is chosen by ReminderIsInvoiceDays
        /// (default true). When true, only invoices dated at least ReminderInvoiceDays (default 45)
        /// before the reminder date match: with the reminder date on day 50, that is invoices up to
        /// day 5. When false, the filter gets the pair (ReminderDaysAfterInvoiceDue, default 2;
        /// reminder date) to measure days after the due date.
        /// </summary>
        public IDataFilter GetInvoiceFilterForFirstReminderOrClient(bool firstReminder, Guid clientId, bool doNotRemind = false)
        {
            var paymentFilter = new InvoicesWithClientAndPaymentFilter();
            var invoiceFilter = GetInvoiceFilter(doNotRemind);

            if (firstReminder)
            {
                paymentFilter.InvoiceReminded = Trivalent.False;
            }

            if (clientId != Guid.Empty)
            {
                invoiceFilter.ClientId = clientId;
            }

            paymentFilter.LastPaymentBefore = _newReminderDate.AddDays(-1 * _daysBetweenPaymentAndReminder);

            var reminderIsInvoiceDays = Configuration.Instance.GetSettingAsBoolean("ReminderIsInvoiceDays", true);
            var reminderIsDaysAfterInvoiceDue = !reminderIsInvoiceDays;

            if (reminderIsInvoiceDays)
            {
                // invoices will first be reminded x days after invoicedate

                var days = Configuration.Instance.GetSettingAsInteger("ReminderInvoiceDays", 45);
                invoiceFilter.ToDate = _newReminderDate.AddDays(-1 * days);
            }
            else if (reminderIsDaysAfterInvoiceDue)
            {
                // invoices will first be reminded x days after invoice due giving the total days as criterium

                var days = Configuration.Instance.GetSettingAsInteger("ReminderDaysAfterInvoiceDue", 2);
                invoiceFilter.DaysAfterInvoiceDue = new Tuple<int, DateTime>(days, _newReminderDate);
            }

            // Both filters go into one collection, so each condition applies to the query it sets
            // up.
            FilterCollection filterCollection = new FilterCollection();
            filterCollection.AddFilter(paymentFilter);
            filterCollection.AddFilter(invoiceFilter);
            return filterCollection;
        }

        public IEnumerable<Invoice> GetInvoicesForFirstReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForFirstReminder());
        }

        public IEnumerable<Invoice> GetNotRemindedInvoicesForFirstReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForFirstReminder(true));
        }

        public ReminderLogic.AmountToRemindSummary GetSummaryForFirstReminder()
        {
            return GetSummary(GetInvoiceFilterForFirstReminder());
        }

        #endregion first reminder

        #region second reminder

        /// <summary>
        /// Matches invoices whose last reminder was a first reminder sent at least
        /// ReminderFirstReminderDays (default 14) before the reminder date. They must also have had
        /// no payment in the last seven days.
        /// </summary>
        public IDataFilter GetInvoiceFilterForSecondReminder(bool doNotRemind = false)
        {
            var paymentFilter = new InvoicesWithClientAndPaymentFilter();
            var invoiceFilter = GetInvoiceFilter(doNotRemind);

            var firstReminderDays = Configuration.Instance.GetSettingAsInteger("ReminderFirstReminderDays", 14);

            paymentFilter.LastReminderType = ReminderType.FirstReminder;
            paymentFilter.LastReminderBefore = _newReminderDate.AddDays(-1 * firstReminderDays);
            paymentFilter.LastPaymentBefore = _newReminderDate.AddDays(-1 * _daysBetweenPaymentAndReminder);

            FilterCollection filterCollection = new FilterCollection();
            filterCollection.AddFilter(paymentFilter);
            filterCollection.AddFilter(invoiceFilter);
            return filterCollection;
        }

        public IEnumerable<Invoice> GetInvoicesForSecondReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForSecondReminder());
        }

        public IEnumerable<Invoice> GetNotRemindedInvoicesForSecondReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForSecondReminder(true));
        }

        public ReminderLogic.AmountToRemindSummary GetSummaryForSecondReminder()
        {
            return GetSummary(GetInvoiceFilterForSecondReminder());
        }

        #endregion second reminder

        #region last reminder

        /// <summary>
        /// Uses HasReminderOfType rather than LastReminderType, with a gap of
        /// ReminderSecondReminderDays (default 7) after the last reminder. The same seven-day
        /// payment rule applies.
        /// </summary>
        public IDataFilter GetInvoiceFilterForLastReminder(bool doNotRemind = false)
        {
            var paymentFilter = new InvoicesWithClientAndPaymentFilter();
            var invoiceFilter = GetInvoiceFilter(doNotRemind);

            var secondReminderDays = Configuration.Instance.GetSettingAsInteger("ReminderSecondReminderDays", 7);

            paymentFilter.HasReminderOfType = ReminderType.SecondReminder;
            paymentFilter.LastReminderBefore = _newReminderDate.AddDays(-1 * secondReminderDays);
            paymentFilter.LastPaymentBefore = _newReminderDate.AddDays(-1 * _daysBetweenPaymentAndReminder);

            FilterCollection filterCollection = new FilterCollection();
            filterCollection.AddFilter(paymentFilter);
            filterCollection.AddFilter(invoiceFilter);
            return filterCollection;
        }

        public IEnumerable<Invoice> GetInvoicesForLastReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForLastReminder());
        }

        public IEnumerable<Invoice> GetNotRemindedInvoicesForLastReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilterForLastReminder(true));
        }

        public ReminderLogic.AmountToRemindSummary GetSummaryForLastReminder()
        {
            return GetSummary(GetInvoiceFilterForLastReminder());
        }

        #endregion last reminder

        #region reminder

        /// <summary>
        /// Uses only the base invoice filter: every open debit invoice of the sender, with no date
        /// or reminder-stage condition.
        /// </summary>
        public IEnumerable<Invoice> GetInvoicesForReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilter());
        }

        public IEnumerable<Invoice> GetNotRemindedInvoicesForReminder()
        {
            return InvoiceWithClientReader.ReadQuery(GetInvoiceFilter(true));
        }

        #endregion reminder

        /// <summary>
        /// Runs one aggregate query on Invoices, counting rows and summing InvoicesTotal minus
        /// InvoicesAmountPaid. A null filter aggregates the whole table.
        /// </summary>
        public ReminderLogic.AmountToRemindSummary GetSummary(IDataFilter filter)
        {
            using (var command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = "Invoices";
                command.AddCount("InvoicesGUID");
                command.AddSumAs("InvoicesTotal - InvoicesAmountPaid", "SumOfInvoicesAmountDue");
                if (filter != null)
                {
                    filter.SetWhereClauses(command);
                }

                command.Execute();
                var result = new AmountToRemindSummary();
                // If no row comes back, the summary keeps zero invoices and a zero amount.
                if (command.Read())
                {
                    // The count is read back as CountOfInvoicesGUID, which must match the column
                    // name that AddCount produces for InvoicesGUID.
                    result.NumberOfInvoices = command.GetInteger("CountOfInvoicesGUID");
                    result.TotalAmount = command.GetDecimal("SumOfInvoicesAmountDue");
                }
                return result;
            }
        }
        #endregion filters
    }
}
