/*
 * Gives a typed list of deadlines, loaded and saved through DeadlineCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class DeadlineList : GenericEntityList<Deadline>
    {
        public DeadlineList()
        {
            SetCrud(DeadlineCrud.Instance);
        }
    }
}
