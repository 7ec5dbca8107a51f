/*
 * Gives a typed list of companies backed by CompanyCrud. It also supplies id/label pairs taken
 * from the raw data records.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class CompanyList : GenericEntityList<Company>, ICoupleDataList
    {
        public CompanyList()
        {
            SetCrud(CompanyCrud.Instance);
        }

        public CoupleDataList GetCoupleDataList()
        {
            CoupleDataList resultList = new CoupleDataList();
            foreach (CompanyData data in _dataList)
            {
                // Unlike the category lists, the label has a third part: code, name and VAT number
                // joined with " - " through JoinSkipEmpty. Each item must be CompanyData.
                resultList.Add(data.RecordInformation.Id, StringTools.JoinSkipEmpty(" - ", data.Code.Value, data.Name.Value, data.VatNumber.Value));
            }

            return resultList;
        }
    }
}
