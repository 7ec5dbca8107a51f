/*
 * Gives a typed list of contact persons backed by ContactPersonCrud. It supplies id/label pairs
 * whose labels come from the full entity.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ContactPersonList : GenericEntityList<ContactPerson>, ICoupleDataList
    {
        public ContactPersonList()
        {
            SetCrud(ContactPersonCrud.Instance);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            // Each raw ContactPersonData is wrapped in a new ContactPerson so the label can use
            // its LastNameCallNameBusinessUnit property. The query runs lazily as the loop
            // advances.
            foreach (ContactPerson contactPerson in from ContactPersonData data in _dataList
                                                    select new ContactPerson(data))
            {
                resultList.Add(contactPerson.Id, contactPerson.LastNameCallNameBusinessUnit);
            }

            return resultList;
        }
    }
}
