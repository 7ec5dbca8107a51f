/*
 * Loads the CaseClientRelationship records of one case through CaseClientRelationshipCrud, using a
 * filter narrowed to that case id.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class CaseClientRelationships : GenericOneToMany<CaseClientRelationship>
    {
        /// <summary>
        /// Private, so every instance is created with a case id, a crud and a filter already set.
        /// </summary>
        private CaseClientRelationships()
        {
        }

        public CaseClientRelationships(Guid caseId)
        {
            _oneId = caseId;

            _crud = CaseClientRelationshipCrud.Instance;

            _filter = new CaseClientRelationshipFilter();
            ((CaseClientRelationshipFilter)_filter).CaseId = caseId;
        }
    }
}
