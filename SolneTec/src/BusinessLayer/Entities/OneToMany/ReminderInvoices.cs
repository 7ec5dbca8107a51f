/*
 * Keeps the invoice relationships of one reminder, read through ReminderInvoiceRelationshipCrud
 * with a ReminderInvoiceFilter on the reminder id. Entries can be removed by invoice id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ReminderInvoices : GenericOneToMany<ReminderInvoiceRelationship>
    {
        private ReminderInvoices()
        {
        }

        public ReminderInvoices(Guid reminderId)
        {
            _oneId = reminderId;

            _crud = ReminderInvoiceRelationshipCrud.Instance;

            _filter = new ReminderInvoiceFilter();
            ((ReminderInvoiceFilter)_filter).ReminderId = reminderId;
        }

        /// <summary>
        /// Loads the list, finds the first relationship whose InvoiceId matches and passes it to
        /// the base Remove. An invoice that is not linked leaves the list as it was. Only the first
        /// of several matches is removed.
        /// </summary>
        public void RemoveByInvoiceId(Guid invoiceId)
        {
            InitializeDataList();

            ReminderInvoiceRelationship invoice = null;

            foreach (ReminderInvoiceRelationship x in _dataList.Values)
            {
                if (x.InvoiceId.Value == invoiceId)
                {
                    invoice = x;
                    break;
                }
            }

            if (invoice == null)
            {
                return;
            }

            Remove(invoice);
        }
    }
}
