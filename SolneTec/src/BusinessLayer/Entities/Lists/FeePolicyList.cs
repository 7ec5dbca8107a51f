/*
 * Loads fee policies through the fee policy CRUD and exposes them as id-to-name pairs for
 * selection lists. A static query counts open cases per fee policy straight from the database.
 * ReadListContainingAtLeast reads all policies and rereads including deleted records when a given
 * id is not among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
    public class FeePolicyList : GenericEntityList<FeePolicy>, ICoupleDataList
    {
        public FeePolicyList()
        {
            SetCrud(FeePolicyCrud.Instance);
        }

        #region ICoupleDataList

        public CoupleDataList GetCoupleDataList()
        {
            var result = new CoupleDataList();

            foreach (FeePolicyData feePolicyData in _dataList.Cast<FeePolicyData>())
            {
                result.Add(feePolicyData.RecordInformation.Id, feePolicyData.Name.Value);
            }

            return result;
        }

        #endregion ICoupleDataList

        /// <summary>
        /// Policies with no open, non-deleted case are absent from the result rather than mapped to
        /// zero, because the where clause joins FeePolicies to Cases and keeps only matching rows.
        /// </summary>
        public static Dictionary<Guid, int> GetNumberOfOpenCasesPerFeePolicy()
        {
            var result = new Dictionary<Guid, int>();

            using (IDbSelectCommand selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCommand.AddField("FeePoliciesGUID");
                selectCommand.AddCount("CasesGUID");

                // Listing both tables and tying them in the where clause acts as an inner join on
                // the case's fee policy id.
                selectCommand.TableName = "FeePolicies, Cases";
                selectCommand.Where.AddWhere("CasesFeePolicyGUID=FeePoliciesGUID");
                selectCommand.Where.AddWhere("CasesPhase", CasePhase.PhaseOpen);
                selectCommand.Where.AddWhere("CasesIsDeleted", false);

                selectCommand.AddGroupByField("FeePoliciesGUID");

                selectCommand.Execute();

                while (selectCommand.Read())
                {
                    Guid feePolicyId = selectCommand.GetGuid("FeePoliciesGUID");
                    int numberOfOpenCases = selectCommand.GetInteger("CountOfCasesGUID");
                    // Grouping by FeePoliciesGUID gives one row per policy, so Add never meets a
                    // duplicate key.
                    result.Add(feePolicyId, numberOfOpenCases);
                }
            }

            return result;
        }

        /// <summary>
        /// A null or empty id, or one already loaded, ends with the plain ReadAll result; otherwise
        /// the list is reread including deleted records.
        /// </summary>
        public void ReadListContainingAtLeast(object feePolicyId)
        {
            ReadAll();
            if (GuidTools.IsNullOrEmpty(feePolicyId))
            {
                return;
            }

            // Unboxing throws InvalidCastException for any value that passed the check but is not
            // a boxed Guid.
            Guid id = (Guid)feePolicyId;
            if (this.Any(policy => policy.Id == id))
            {
                return;
            }

            ReadAllIncludingDeletedRecords();
        }
    }
}
