/*
 * A list of FixedTurnover entities whose data access is set to the FixedTurnoverCrud singleton in
 * its constructor.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class FixedTurnoverList : GenericEntityList<FixedTurnover>
    {
        public FixedTurnoverList()
        {
            SetCrud(FixedTurnoverCrud.Instance);
        }
    }
}
