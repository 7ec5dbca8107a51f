/*
 * Keeps the retainer-invoice relationships of one invoice, read through
 * RetainerInvoiceRelationshipCrud with a RetainerInvoiceFilter on the invoice id. Entries can be
 * removed by retainer id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ConceptRetainers : GenericOneToMany<RetainerInvoiceRelationship>
    {
        private ConceptRetainers()
        {
        }

        public ConceptRetainers(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = RetainerInvoiceRelationshipCrud.Instance;

            _filter = new RetainerInvoiceFilter();
            ((RetainerInvoiceFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Finds the first relationship whose RetainerId matches and removes it through the base
        /// Remove. An unknown retainer id leaves the list unchanged, and only one entry is removed
        /// per call.
        /// </summary>
        public void RemoveByRetainerId(Guid retainerId)
        {
            InitializeDataList();

            RetainerInvoiceRelationship retainerInvoice = null;

            foreach (RetainerInvoiceRelationship x in _dataList.Values)
            {
                if (x.RetainerId.Value == retainerId)
                {
                    retainerInvoice = x;
                    break;
                }
            }

            if (retainerInvoice == null)
            {
                return;
            }

            Remove(retainerInvoice);
        }
    }
}
