/*
 * Gives a typed list of extra field definitions, bound to ExtraFieldCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ExtraFieldList : GenericEntityList<ExtraField>
    {
        public ExtraFieldList()
        {
            SetCrud(ExtraFieldCrud.Instance);
        }
    }
}
