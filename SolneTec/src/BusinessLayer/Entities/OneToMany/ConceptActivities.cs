/*
 * Keeps the concept-activity relationships of one invoice, read through ConceptActivityCrud with a
 * filter on that invoice id. It also lets a caller remove a relationship by activity id rather
 * than by the relationship object.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ConceptActivities : GenericOneToMany<ConceptActivityRelationship>
    {
        private ConceptActivities()
        {
        }

        public ConceptActivities(Guid invoiceId)
        {
            _oneId = invoiceId;
            _crud = ConceptActivityCrud.Instance;

            _filter = new ConceptActivityFilter();
            ((ConceptActivityFilter)_filter).InvoiceId = invoiceId;
        }

        /// <summary>
        /// Loads the list, then scans for the first relationship whose ActivityId matches and hands
        /// it to the base Remove. If none matches, nothing happens. If several match, only the
        /// first one found is removed.
        /// </summary>
        public void RemoveByActivityId(Guid activityId)
        {
            InitializeDataList();

            ConceptActivityRelationship conceptActivity = null;

            foreach (ConceptActivityRelationship x in _dataList.Values)
            {
                if (x.ActivityId.Value == activityId)
                {
                    conceptActivity = x;
                    break;
                }
            }

            if (conceptActivity == null)
            {
                return;
            }

            Remove(conceptActivity);
        }
    }
}
