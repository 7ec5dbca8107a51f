/*
 * Keeps the concept-invoiced-activity relationships of one invoice through
 * ConceptInvoicedActivityCrud, filtered on the invoice id. Entries can be removed by the id of the
 * invoiced activity they reference.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ConceptInvoicedActivities : GenericOneToMany<ConceptInvoicedActivityRelationship>
    {
        private ConceptInvoicedActivities()
        {
        }

        public ConceptInvoicedActivities(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = ConceptInvoicedActivityCrud.Instance;

            _filter = new ConceptInvoicedActivityFilter();
            ((ConceptInvoicedActivityFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Looks for the first loaded relationship whose InvoicedActivityId matches and removes it
        /// through the base Remove. It returns without change when there is no match. Only one
        /// entry is removed even if more share the id.
        /// </summary>
        public void RemoveByInvoicedActivityId(Guid invoicedActivityId)
        {
            InitializeDataList();

            ConceptInvoicedActivityRelationship invoiceActivity = null;

            foreach (ConceptInvoicedActivityRelationship x in _dataList.Values)
            {
                if (x.InvoicedActivityId.Value == invoicedActivityId)
                {
                    invoiceActivity = x;
                    break;
                }
            }

            if (invoiceActivity == null)
            {
                return;
            }

            Remove(invoiceActivity);
        }
    }
}
