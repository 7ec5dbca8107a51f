/*
 * Gives a typed list of Recofa salary requests backed by RecofaSalaryRequestCrud. ReadByCaseId
 * loads one case's requests sorted by date through a filter. GetCoupleDataList produces id/label
 * pairs with the request date and period.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class RecofaSalaryRequestList : GenericEntityList<RecofaSalaryRequest>, ICoupleDataList
    {
        public RecofaSalaryRequestList()
        {
            SetCrud(RecofaSalaryRequestCrud.Instance);
        }

        public void ReadByCaseId(System.Guid caseId)
        {
            // Sets only the case id and date sorting, so other filter criteria keep their
            // defaults.
            RecofaSalaryRequestFilter filter = new RecofaSalaryRequestFilter();
            filter.CaseId = caseId;
            filter.SortByDate = true;
            ReadList(filter);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            foreach (RecofaSalaryRequest recofaSalaryRequest in from RecofaSalaryRequestData data in _dataList
                                                                select new RecofaSalaryRequest(data))
            {
                // Unlike the retainer request list, the request date is also written in short
                // Dutch format, followed by ", periode " and the begin and end dates joined by "
                // t/m ".
                resultList.Add(recofaSalaryRequest.Id, recofaSalaryRequest.Date.ToShortDutchDate() + ", periode " + recofaSalaryRequest.BeginDate.ToShortDutchDate() + " t/m " + recofaSalaryRequest.EndDate.ToShortDutchDate());
            }

            return resultList;
        }
    }
}
