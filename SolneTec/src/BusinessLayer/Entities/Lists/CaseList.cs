/*
 * Loads cases through the case CRUD and turns them into id-to-text pairs for selection lists.
 * After one entry per loaded case, it appends numbered entries for the current user's recent
 * cases, so these can be picked quickly.
 */
using System;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using Norlania.BusinessLogic;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataTypes;


namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class CaseList : GenericEntityList<Case>, ICoupleDataList
    {
        public CaseList()
        {
            SetCrud(CaseCrud.Instance);
        }

        #region ICoupleDataList

        public CoupleDataList GetCoupleDataList()
        {
            var result = new CoupleDataList();

            foreach (CaseData data in _dataList.Cast<CaseData>())
            {
                result.Add(data.RecordInformation.Id, CoupleDataString(data));
            }

            // A recent id that is not among the loaded cases is skipped and does not use up a
            // number.
            var recentCaseIds = RecentActivityCrud.Instance.ReadRecentCaseIdsForCurrentUser();
            int recentCaseIndex = 0;
            foreach (Guid caseId in recentCaseIds)
            {
                CaseData data = (CaseData)_dataList.FirstOrDefault(item => item.RecordInformation.Id == caseId);
                if (data != null)
                {
                    // The index is raised before the check, so at most nine recent entries are
                    // added, numbered 1 to 9; the tenth match ends the loop.
                    recentCaseIndex++;
                    if (recentCaseIndex >= 10)
                    {
                        break;
                    }

                    string s = CoupleDataString(data);
                    // The recent case is added a second time under the same id, prefixed with its
                    // number, for example "(2) Name (Number)".
                    result.Add(caseId, $"({recentCaseIndex}) {s}");
                }
            }

            return result;
        }

        /// <summary>
        /// Builds "Name (Number)", leaving out the bracketed part when the number is null or empty;
        /// name X with number 12 gives "X (12)".
        /// </summary>
        private string CoupleDataString(CaseData data)
        {
            var result = data.Name.Value;
            if (!string.IsNullOrEmpty(data.Number.Value))
            {
                result += " (" + data.Number.Value + ")";
            }
            return result;
        }

        #endregion ICoupleDataList
    }
}
