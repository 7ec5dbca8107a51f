/*
 * Gives a typed list of extra field values, bound to ExtraFieldValueCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ExtraFieldValueList : GenericEntityList<ExtraFieldValue>
    {
        public ExtraFieldValueList()
        {
            SetCrud(ExtraFieldValueCrud.Instance);
        }
    }
}
