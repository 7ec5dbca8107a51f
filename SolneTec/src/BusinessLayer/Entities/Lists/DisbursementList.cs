/*
 * List of disbursements whose reads run through the disbursement CRUD set in the constructor.
 */
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class DisbursementList : GenericEntityList<Disbursement>
    {
        public DisbursementList()
        {
            SetCrud(DisbursementCrud.Instance);
        }
    }
}
