/*
 * Gives a typed list of reminders backed by ReminderCrud, with two process-wide caches: one groups
 * reminders by client, the other by invoice. Each cache is built lazily on its own first lookup
 * from its own full, date-sorted read through GetCashedReminders. The two can therefore be built
 * at different times and hold different snapshots. ClearCache resets both to null, and the next
 * lookup of each kind rebuilds it. GetRemindersForInvoice skips the caches and queries the
 * database directly.
 */
using System.Collections.Generic;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ReminderList : GenericEntityList<Reminder>
    {
        /// <summary>
        /// Null until the first GetCashedRemindersForClient call. It then maps each ClientId to
        /// that client's reminders in read order.
        /// </summary>
        private static Dictionary<System.Guid, List<Reminder>> _cashedRemindersForClient;
        /// <summary>
        /// Null until the first GetCashedRemindersForInvoice call. A reminder that covers several
        /// invoices appears in the list of each one.
        /// </summary>
        private static Dictionary<System.Guid, List<Reminder>> _cashedRemindersForInvoice;

        public ReminderList()
        {
            SetCrud(ReminderCrud.Instance);
        }

        /// <summary>
        /// Each call runs a fresh read of every reminder. Only SortByDate is set on the filter, and
        /// the result is copied into a new list.
        /// </summary>
        public static List<Reminder> GetCashedReminders()
        {
            List<Reminder> list = new List<Reminder>();

            ReminderFilter filter = new ReminderFilter();
            filter.SortByDate = true;

            ReminderList reminders = new ReminderList();
            reminders.ReadList(filter);

            IEnumerator<Reminder> remindersEnum = reminders.GetEnumerator();
            while (remindersEnum.MoveNext())
            {
                list.Add(remindersEnum.Current);
            }

            return list;
        }

        public static IEnumerator<Reminder> GetCashedRemindersForClient(System.Guid clientId)
        {
            List<Reminder> list = null;

            // On a cache hit, an unknown client id gets a new empty list, which is not stored, so
            // the dictionary holds only clients that have reminders.
            if (_cashedRemindersForClient != null)
            {
                if (!_cashedRemindersForClient.TryGetValue(clientId, out list))
                {
                    list = new List<Reminder>();
                }

                return list.GetEnumerator();
            }

            _cashedRemindersForClient = new Dictionary<System.Guid, List<Reminder>>();
            IEnumerator<Reminder> reminderEnum = GetCashedReminders().GetEnumerator();
            while (reminderEnum.MoveNext())
            {
                Reminder reminder = reminderEnum.Current;
                List<Reminder> reminderList = null;
                // Appending in read order keeps each client's reminders sorted by date.
                if (_cashedRemindersForClient.ContainsKey(reminder.ClientId))
                {
                    _cashedRemindersForClient.TryGetValue(reminder.ClientId, out reminderList);
                    reminderList.Add(reminder);
                }
                else
                {
                    reminderList = new List<Reminder>();
                    reminderList.Add(reminder);
                    _cashedRemindersForClient.Add(reminder.ClientId, reminderList);
                }
            }

            if (!_cashedRemindersForClient.TryGetValue(clientId, out list))
            {
                list = new List<Reminder>();
            }

            return list.GetEnumerator();
        }

        public static IEnumerator<Reminder> GetCashedRemindersForInvoice(System.Guid invoiceId)
        {
            List<Reminder> list = null;

            if (_cashedRemindersForInvoice != null)
            {
                // On a cache hit, an invoice without reminders gets an empty list, which is not
                // stored.
                if (!_cashedRemindersForInvoice.TryGetValue(invoiceId, out list))
                {
                    list = new List<Reminder>();
                }

                return list.GetEnumerator();
            }

            // This cache is built from its own read, separate from the client cache, even if that
            // one already exists.
            _cashedRemindersForInvoice = new Dictionary<System.Guid, List<Reminder>>();
            IEnumerator<Reminder> reminderEnum = GetCashedReminders().GetEnumerator();
            while (reminderEnum.MoveNext())
            {
                Reminder reminder = reminderEnum.Current;
                List<Reminder> reminderList = null;
                // A reminder is added once for each invoice id it lists. With InvoiceIds {A, B} it
                // lands in both A's and B's lists, and with no ids it lands in none.
                foreach (System.Guid id in reminder.InvoiceIds)
                {
                    if (_cashedRemindersForInvoice.ContainsKey(id))
                    {
                        _cashedRemindersForInvoice.TryGetValue(id, out reminderList);
                        reminderList.Add(reminder);
                    }
                    else
                    {
                        reminderList = new List<Reminder>();
                        reminderList.Add(reminder);
                        _cashedRemindersForInvoice.Add(id, reminderList);
                    }
                }
            }

            if (!_cashedRemindersForInvoice.TryGetValue(invoiceId, out list))
            {
                list = new List<Reminder>();
            }

            return list.GetEnumerator();
        }
        
        /// <summary>
        /// Uncached: each call reads from the database and keeps only non-concept reminders for the
        /// invoice, in date order. It therefore shows current data even while the caches are stale.
        /// </summary>
        public static IEnumerator<Reminder> GetRemindersForInvoice(System.Guid invoiceId)
        {
            ReminderFilter filter = new ReminderFilter();
            filter.InvoiceId = invoiceId;
            filter.IsConcept = false;
            filter.SortByDate = true;

            ReminderList reminders = new ReminderList();
            reminders.ReadList(filter);

            return reminders.GetEnumerator();
        }

        /// <summary>
        /// Clears both caches together. The next lookup of either kind rebuilds its dictionary with
        /// a new full read.
        /// </summary>
        public static void ClearCache()
        {
            if (_cashedRemindersForInvoice != null)
            {
                _cashedRemindersForInvoice.GetEnumerator().Dispose();
                _cashedRemindersForInvoice = null;
            }

            if (_cashedRemindersForClient != null)
            {
                _cashedRemindersForClient.GetEnumerator().Dispose();
                _cashedRemindersForClient = null;
            }
        }
    }
}
