/*
 * Gives a typed list of Tijdschrijfgroep entities backed by TijdschrijfgroepCrud. It adds a read
 * with a default filter and id/label pairs built from the loaded entities.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class TijdschrijfgroepList : GenericEntityList<Tijdschrijfgroep> , ICoupleDataList
    {
        public TijdschrijfgroepList()
        {
            SetCrud(TijdschrijfgroepCrud.Instance);
        }

        public void ReadAndSortByNumber()
        {
            // No criteria are set on the filter here, so whatever order results comes from the
            // filter's defaults and the CRUD.
            TijdschrijfgroepFilter filter = new TijdschrijfgroepFilter();
            ReadList(filter);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            // Goes through this list's typed enumerator instead of _dataList, so no cast of raw
            // records is needed.
            using (var enumer = this.GetEnumerator())
            {
                while (enumer.MoveNext())
                {
                    Tijdschrijfgroep tijdschrijffgroep = enumer.Current;
                    // The label is the abbreviation, " - ", then the name. The separator appears
                    // even when either part is empty.
                    resultList.Add(tijdschrijffgroep.Id, tijdschrijffgroep.Abbreviation + " - " + tijdschrijffgroep.Name);
                }
            }

            return resultList;
        }
    }
}
