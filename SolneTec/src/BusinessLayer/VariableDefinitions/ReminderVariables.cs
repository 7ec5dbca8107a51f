/*
 * Answers "reminder." template variables for a payment reminder and formats amounts in the
 * reminder's language. Variable names are lower-cased before matching, so lookups ignore case. The
 * earlier-reminders variable runs a database query for the other non-concept reminders on the same
 * invoices and lists their dates, leaving the "[%t.and%]" text-variable placeholder as the
 * separator in its result.
 */
using Norlania.Library.Converters;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using Norlania.DataAccess.DataCommands;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.Modules.IdealContracts;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class ReminderVariables : IPrintingVariableDefinition
    {
        protected Reminder _reminder;

        #region Construction
        public ReminderVariables()
        {
        }

        public ReminderVariables(Reminder reminder)
        {
            _reminder = reminder;
        }
        #endregion

        public Reminder Reminder
        {
            get { return _reminder; }
            set { _reminder = value; }
        }

		public virtual string GetValue(string var)
        {
            // Without a reminder, every variable yields this error text rather than throwing.
            if (_reminder == null)
            {
                return "ERROR: Reminder not set";
            }

            switch (var.ToLower())
            {
                case "reminder.head":
                    return _reminder.Head;
                
                case "reminder.invoices":
                    return _reminder.InvoiceNumbers;

                case "reminder.invoicedates":
                    return _reminder.InvoiceDates;
                case "reminder.amount":
                    return NorlaniaToStringConverter.MoneyToPrintableString(_reminder.CurrentTotalAmount, _reminder.Language);

                case "reminder.earlierreminders":
                    return CreateReminderDates();

                case "reminder.collectioncost":
                    // Collection cost is computed from the outstanding balance, the invoices sum
                    // minus the payments sum; e.g. 1200 invoiced and 200 paid gives
                    // Tools.CollectionCost(1000).
                    return NorlaniaToStringConverter.MoneyToPrintableString(Tools.CollectionCost(_reminder.InvoicesSum - _reminder.PaymentsSum), _reminder.Language);

                case "reminder.pay-online-url":
                    // Any "[%t.and%]" placeholder in the invoice list is replaced with the literal
                    // "en" before the text goes into the pay-online link for the sender's
                    // contract.
                    return IdealContract.GetContract(_reminder.Sender.Id).GetPayOnlineUrl(_reminder.TotalAmount, _reminder.InvoiceNumbers.Replace("[%t.and%]", "en"));

                case "reminder.paymentterm":
                    // The payment term is the day count that InvoiceLogic derives from the
                    // reminder's closing sentence for its client, printed as a plain integer.
                    return InvoiceLogic.GetDaysFromClosingSentence(_reminder.GetClosingSentence(), _reminder.ClientId).ToString();

                default:
                    return "ERROR: Unknown variable name '" + var + "'.";
            }
        }
        
        public virtual string Prefix
        {
            get { return "reminder"; }
        }

        private string CreateReminderDates()
        {
            Set<string> dates = new Set<string>();

            ReminderFilter filter = new ReminderFilter();
            filter.InvoiceIds = _reminder.InvoiceIds;
            filter.IsConcept = false;
            filter.SortByDate = true;

            ReminderList reminders = new ReminderList();
            reminders.ReadList(filter);

            foreach (Reminder reminder in reminders)
            {
                // The current reminder is excluded by comparing dates, which also drops any other
                // reminder on that same date.
                if (_reminder.Date != reminder.Date)
                {
                    dates.Add(DateTools.ToLongDate(reminder.Date, _reminder.Language));
                }
            }

            return StringTools.CreateEnumerationText(dates, "[%t.and%]");
        }
    }
}
