/*
 * Gives a typed list of invoiced activities, bound to InvoicedActivityCrud, with no added members.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class InvoicedActivityList : GenericEntityList<InvoicedActivity>
    {
        public InvoicedActivityList()
        {
            SetCrud(InvoicedActivityCrud.Instance);
        }
    }
}
