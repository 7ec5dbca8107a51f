/*
 * Keeps the payment relationships of one reminder, read through ReminderPaymentRelationshipCrud
 * with a ReminderPaymentFilter on the reminder id. Entries can be removed by payment id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ReminderPayments : GenericOneToMany<ReminderPaymentRelationship>
    {
        private ReminderPayments()
        {
        }

        public ReminderPayments(Guid reminderId)
        {
            _oneId = reminderId;

            _crud = ReminderPaymentRelationshipCrud.Instance;

            _filter = new ReminderPaymentFilter();
            ((ReminderPaymentFilter)_filter).ReminderId = reminderId;
        }

        /// <summary>
        /// Scans the loaded relationships for the first PaymentId equal to the argument and removes
        /// that entry through Remove. With no match it returns without change, and later duplicates
        /// stay in the list.
        /// </summary>
        public void RemoveByPaymentId(Guid paymentId)
        {
            InitializeDataList();

            ReminderPaymentRelationship payment = null;

            foreach (ReminderPaymentRelationship x in _dataList.Values)
            {
                if (x.PaymentId.Value == paymentId)
                {
                    payment = x;
                    break;
                }
            }

            if (payment == null)
            {
                return;
            }

            Remove(payment);
        }
    }
}
