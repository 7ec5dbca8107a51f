/*
 * List of activity abbreviations whose reads run through the CRUD singleton set in the
 * constructor.
 */
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ActivityAbbreviationList : GenericEntityList<ActivityAbbreviation>
    {
        public ActivityAbbreviationList()
        {
            SetCrud(ActivityAbbreviationCrud.Instance);
        }
    }
}
