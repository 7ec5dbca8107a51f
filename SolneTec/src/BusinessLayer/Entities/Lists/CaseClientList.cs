/*
 * Gives a typed list of case-client links, loaded and saved through CaseClientRelationshipCrud,
 * with nothing added to the generic list.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class CaseClientList : GenericEntityList<CaseClient>
    {
        public CaseClientList()
        {
            SetCrud(CaseClientRelationshipCrud.Instance);
        }
    }
}
