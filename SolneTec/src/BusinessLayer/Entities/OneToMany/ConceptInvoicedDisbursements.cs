/*
 * Keeps the concept-invoiced-disbursement relationships of one invoice, read through
 * ConceptInvoicedDisbursementCrud with a filter on the invoice id. Entries can be removed by the
 * referenced invoiced disbursement id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ConceptInvoicedDisbursements : GenericOneToMany<ConceptInvoicedDisbursementRelationship>
    {
        private ConceptInvoicedDisbursements()
        {
        }

        public ConceptInvoicedDisbursements(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = ConceptInvoicedDisbursementCrud.Instance;

            _filter = new ConceptInvoicedDisbursementFilter();
            ((ConceptInvoicedDisbursementFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// InitializeDataList runs first, so the scan sees the loaded entries. The first
        /// relationship with a matching InvoicedDisbursementId goes to Remove. With no match the
        /// method returns without change, and any further matches stay in the list.
        /// </summary>
        public void RemoveByInvoicedDisbursementId(Guid invoicedDisbursementId)
        {
            InitializeDataList();

            ConceptInvoicedDisbursementRelationship invoicedDisbursement = null;

            foreach (ConceptInvoicedDisbursementRelationship x in _dataList.Values)
            {
                if (x.InvoicedDisbursementId.Value == invoicedDisbursementId)
                {
                    invoicedDisbursement = x;
                    break;
                }
            }

            if (invoicedDisbursement == null)
            {
                return;
            }

            Remove(invoicedDisbursement);
        }
    }
}
