/*
 * Gives a typed list of case categories backed by CaseCategoryCrud. It also supplies id/label
 * pairs built straight from the raw data records.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class CaseCategoryList : GenericEntityList<CaseCategory>, ICoupleDataList
    {
        public CaseCategoryList()
        {
            SetCrud(CaseCategoryCrud.Instance);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            foreach (CaseCategoryData data in _dataList)
            {
                // The typed foreach casts each _dataList item to CaseCategoryData, so any other
                // record type throws InvalidCastException. The label joins code and name with " -
                // " through JoinSkipEmpty.
                resultList.Add(data.RecordInformation.Id, StringTools.JoinSkipEmpty(" - ", data.Code.Value, data.Name.Value));
            }

            return resultList;
        }
    }
}
