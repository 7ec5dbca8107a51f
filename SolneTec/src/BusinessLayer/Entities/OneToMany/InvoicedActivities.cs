/*
 * Holds the invoiced-activity records of one invoice, read through InvoicedActivityCrud with an
 * InvoicedActivityFilter on the invoice id. It can also return the activity ids those records
 * point to.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class InvoicedActivities : GenericOneToMany<InvoicedActivityData>
    {
        private InvoicedActivities()
        {
        }

        public InvoicedActivities(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = InvoicedActivityCrud.Instance;

            _filter = new InvoicedActivityFilter();
            ((InvoicedActivityFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Returns a new list with the ActivityId of every entry in _dataList, in enumeration
        /// order. An activity referenced twice appears twice.
        /// </summary>
        public ICollection<Guid> GetActivityIds()
        {
            var ret = new List<Guid>();
            foreach (InvoicedActivityData invoicedActivityData in _dataList.Values)
            {
                ret.Add(invoicedActivityData.ActivityId.Value);
            }
            return ret;
        }
    }
}
