/*
 * Gives a typed list of Activity records that loads and saves through the ActivityCrud singleton.
 * It also offers a copy of its entries in a display order.
 */
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ActivityList : GenericEntityList<Activity>
    {
        public ActivityList()
        {
            SetCrud(ActivityCrud.Instance);
        }

        public ICollection<Activity> SortedByDate
        {
            get
            {
                // The sort works on a separate list built from this list's entries, so the list's
                // own order stays unchanged.
                List<Activity> sortedList = new List<Activity>(this);
                // Null entries come first. Non-null activities are grouped by CaseId, then ordered
                // by Date within a case, with DayOrder breaking ties on the same date. Example:
                // two activities of one case on one date with DayOrder 2 and 1 come out as 1, 2.
                // List.Sort is not stable, so entries with equal keys may swap places.
                sortedList.Sort(delegate (Activity a, Activity b)
                {
                    if (a == null && b == null)
                    {
                        return 0;
                    }
                    if (a == null)
                    {
                        return -1;
                    }
                    if (b == null)
                    {
                        return 1;
                    }

                    if (a.CaseId == b.CaseId)
                    {
                        int result = a.Date.CompareTo(b.Date);
                        if (result != 0)
                        {
                            return result;
                        }

                        return a.DayOrder.CompareTo(b.DayOrder);
                    }

                    return a.CaseId.CompareTo(b.CaseId);

                });

                return sortedList;
            }
        }
    }
}
