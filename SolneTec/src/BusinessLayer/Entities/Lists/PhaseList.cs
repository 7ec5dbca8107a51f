/*
 * Gives a typed list of phases, loaded and saved through PhaseCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class PhaseList : GenericEntityList<Phase>
    {
        public PhaseList()
        {
            SetCrud(PhaseCrud.Instance);
        }
    }
}
