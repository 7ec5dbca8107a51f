/*
 * Lists the ClientData rows linked to one case through ClientInCaseCrud, using the same case-id
 * filter type as CaseClientRelationships.
 */
using System;
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class CaseClients : GenericOneToMany<ClientData>
    {
        private CaseClients()
        {
        }

        public CaseClients(Guid caseId)
        {
            _oneId = caseId;

            _crud = ClientInCaseCrud.Instance;

            // Only the crud differs from CaseClientRelationships. The filter type and the CaseId
            // restriction are the same.
            _filter = new CaseClientRelationshipFilter();
            ((CaseClientRelationshipFilter)_filter).CaseId = caseId;
        }
    }
}
