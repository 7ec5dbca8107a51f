/*
 * Gives a typed list of retainers, loaded and saved through RetainerCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class RetainerList : GenericEntityList<Retainer>
    {
        public RetainerList()
        {
            SetCrud(RetainerCrud.Instance);
        }
    }
}
