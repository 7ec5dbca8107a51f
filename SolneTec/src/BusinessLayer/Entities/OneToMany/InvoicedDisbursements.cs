/*
 * Holds the invoiced-disbursement records of one invoice, read through InvoicedDisbursementCrud
 * with a filter on the invoice id. It can also return the disbursement ids they reference.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class InvoicedDisbursements : GenericOneToMany<InvoicedDisbursementData>
    {
        private InvoicedDisbursements()
        {
        }

        public InvoicedDisbursements(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = InvoicedDisbursementCrud.Instance;

            _filter = new InvoicedDisbursementFilter();
            ((InvoicedDisbursementFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Copies the DisbursementId of every entry in _dataList into a new list without removing
        /// duplicates. An empty _dataList gives an empty list.
        /// </summary>
        public ICollection<Guid> GetDisbursementsIds()
        {
            var ret = new List<Guid>();
            foreach (InvoicedDisbursementData invoicedDisbursementData in _dataList.Values)
            {
                ret.Add(invoicedDisbursementData.DisbursementId.Value);
            }

            return ret;
        }
    }
}
