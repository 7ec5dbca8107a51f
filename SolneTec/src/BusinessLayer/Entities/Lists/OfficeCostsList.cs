/*
 * Gives a typed list of office cost percentages, bound to OfficeCostsCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class OfficeCostsList : GenericEntityList<OfficeCostsPercentage>
    {
        public OfficeCostsList()
        {
            SetCrud(OfficeCostsCrud.Instance);
        }
    }
}
