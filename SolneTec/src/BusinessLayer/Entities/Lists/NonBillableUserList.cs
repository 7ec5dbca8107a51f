/*
 * Gives a typed list of non-billable users backed by NonBillableUserCrud. It adds a read that a
 * NonBillableUserFilter limits to active users.
 */
using Norlania.BusinessLogic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class NonBillableUserList : GenericEntityList<NonBillableUser>
    {
        public NonBillableUserList()
        {
            SetCrud(NonBillableUserCrud.Instance);
        }

        public void ReadActiveNonBillableUsers()
        {
            NonBillableUserFilter filter = new NonBillableUserFilter();
            // Only IsActive is set, so any other filter criteria keep the filter's defaults.
            filter.IsActive = true;
            ReadList(filter);
        }
    }
}
