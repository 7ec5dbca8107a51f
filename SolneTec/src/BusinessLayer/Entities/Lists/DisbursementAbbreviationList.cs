/*
 * List of disbursement abbreviations whose reads run through the CRUD singleton set in the
 * constructor.
 */
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class DisbursementAbbreviationList : GenericEntityList<DisbursementAbbreviation>
    {
        public DisbursementAbbreviationList()
        {
            SetCrud(DisbursementAbbreviationCrud.Instance);
        }
    }
}
