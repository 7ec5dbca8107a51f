/*
 * Gives a typed list of Recofa retainer requests backed by RecofaRetainerRequestCrud. ReadByCaseId
 * loads one case's requests sorted by date through a filter. GetCoupleDataList turns the loaded
 * records into id/label pairs that show the request date and its period.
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
    public class RecofaRetainerRequestList : GenericEntityList<RecofaRetainerRequest>, ICoupleDataList
    {
        public RecofaRetainerRequestList()
        {
            SetCrud(RecofaRetainerRequestCrud.Instance);
        }

        public void ReadByCaseId(System.Guid caseId)
        {
            // Sets only the case id and date sorting, so other filter criteria keep their
            // defaults.
            RecofaRetainerRequestFilter filter = new RecofaRetainerRequestFilter();
            filter.CaseId = caseId;
            filter.SortByDate = true;
            ReadList(filter);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            foreach (RecofaRetainerRequest recofaRetainerRequest in from RecofaRetainerRequestData data in _dataList
                                                                    select new RecofaRetainerRequest(data))
            {
                // The label is the request date in ISO 8601 form, then ", periode " and the begin
                // and end dates in short Dutch format joined by " t/m ". Each raw record is
                // wrapped in a new entity to read these properties.
                resultList.Add(recofaRetainerRequest.Id, recofaRetainerRequest.Date.ToIso8601String() + ", periode " + recofaRetainerRequest.BeginDate.ToShortDutchDate() + " t/m " + recofaRetainerRequest.EndDate.ToShortDutchDate());
            }

            return resultList;
        }
    }
}
