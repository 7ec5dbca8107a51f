/*
 * Keeps the concept-disbursement relationships of one invoice, read through
 * ConceptDisbursementCrud with a ConceptDisbursementFilter on that invoice id. Relationships can
 * be removed by disbursement id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ConceptDisbursements : GenericOneToMany<ConceptDisbursementRelationship>
    {
        private ConceptDisbursements()
        {
        }

        public ConceptDisbursements(Guid invoiceId)
        {
            _oneId = invoiceId;

            _crud = ConceptDisbursementCrud.Instance;

            _filter = new ConceptDisbursementFilter();
            ((ConceptDisbursementFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Scans the loaded relationships for the first one whose DisbursementId equals the
        /// argument and passes it to Remove. Calling it with an id that is not linked is a silent
        /// no-op, and later matches stay in the list.
        /// </summary>
        public void RemoveByDisbursementId(Guid disbursementId)
        {
            InitializeDataList();

            ConceptDisbursementRelationship conceptDisbursement = null;

            foreach (ConceptDisbursementRelationship x in _dataList.Values)
            {
                if (x.DisbursementId.Value == disbursementId)
                {
                    conceptDisbursement = x;
                    break;
                }
            }

            if (conceptDisbursement == null)
            {
                return;
            }

            Remove(conceptDisbursement);
        }
    }
}
