/*
 * Gives a typed list of client categories backed by ClientCategoryCrud. It also supplies id/label
 * pairs taken from the raw data records.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class ClientCategoryList : GenericEntityList<ClientCategory>, ICoupleDataList
    {
        public ClientCategoryList()
        {
            SetCrud(ClientCategoryCrud.Instance);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            foreach (ClientCategoryData data in _dataList)
            {
                // Each _dataList item is cast to ClientCategoryData, and any other type throws.
                // The label joins code and name with " - ".
                resultList.Add(data.RecordInformation.Id, StringTools.JoinSkipEmpty(" - ", data.Code.Value, data.Name.Value));
            }

            return resultList;
        }
    }
}
