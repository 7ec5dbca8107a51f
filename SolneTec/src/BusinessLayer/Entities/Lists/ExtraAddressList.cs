/*
 * Gives a typed list of extra addresses backed by ExtraAddressCrud. It also offers a copy of its
 * entries ordered with mailing addresses first.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using static SolneTec.BusinessLayer.Entities.Client;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ExtraAddressList : GenericEntityList<ExtraAddress>
    {
        public ExtraAddressList()
        {
            SetCrud(ExtraAddressCrud.Instance);
        }

        public ICollection<ExtraAddress> SortedByIsMailingAddress
        {
            get
            {
                // The sort works on a separate list built from this list's entries, so the list's
                // own order stays unchanged.
                List<ExtraAddress> sortedList = new List<ExtraAddress>(this);
                sortedList.Sort(delegate (ExtraAddress a, ExtraAddress b)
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

                    // Boolean CompareTo puts false before true, so negating the result puts
                    // mailing addresses first. Null entries still come before every other entry
                    // because those checks run earlier. The order among addresses with equal flags
                    // is not guaranteed.
                    return -1 * a.IsMailingAddress.CompareTo(b.IsMailingAddress);
                });

                return sortedList;
            }
        }
    }
}
