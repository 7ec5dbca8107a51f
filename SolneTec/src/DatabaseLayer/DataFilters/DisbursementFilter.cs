/*
 * Builds WHERE conditions for disbursement rows. It uses the same base helpers as the activity
 * filter, plus conditions for VAT, companies and tags. Employee and company criteria are not
 * disbursement columns. Each becomes an IN subquery that keeps disbursements whose CaseId matches
 * a Cases row with the wanted employee or company. Reset clears the base criteria first and then
 * this class's own ones.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class DisbursementFilter : ActivityOrDisbursementFilter, IDataFilter
    {
        /// <summary>
        /// True requires VatPercentage &gt; 0, False requires VatPercentage = 0, and Unknown adds
        /// no VAT condition.
        /// </summary>
        public Trivalent IsTaxed { get; set; }

        /// <summary>
        /// A null or empty collection adds no company condition.
        /// </summary>
        public IEnumerable<Guid> CompanyIds { get; set; }

        public DisbursementFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            base.Reset();
            IsTaxed = Trivalent.Unknown;
            CompanyIds = null;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            var disbData = new DisbursementData();
            string disbTableName = DisbursementCrud.Instance.TableName;

            SetIdWhereClause(selectCmd, disbTableName);
            SetDateWhereClause(selectCmd, disbTableName + disbData.Date.DatabaseField);
            SetCaseWhereClause(selectCmd, disbTableName + disbData.CaseId. DatabaseField);
            SetCaseTypeWhereClause(selectCmd, disbTableName + disbData.CaseId.DatabaseField);

            // Only null is tested here, so an empty EmployeeIds collection still adds the
            // subquery. The disbursement's CaseId must be the GUID of a case whose EmployeeId is
            // in EmployeeIds.
            if (EmployeeIds != null)
            {
                var caseData = new CaseData();
                string caseTableName = CaseCrud.Instance.TableName;
                selectCmd.Where.AddWhereIn(disbTableName + disbData.CaseId.DatabaseField,
                                           caseTableName, caseTableName + "GUID",
                                           new Condition
                                           {
                                               FieldName = caseTableName + caseData.EmployeeId.DatabaseField,
                                               Value = EmployeeIds
                                           });
            }
            // Unlike the employee check, Any() is also tested, so an empty company list is
            // ignored.
            if (CompanyIds != null && CompanyIds.Any())
            {
                var caseData = new CaseData();
                string caseTableName = CaseCrud.Instance.TableName;
                selectCmd.Where.AddWhereIn(disbTableName + disbData.CaseId.DatabaseField,
                                           caseTableName, caseTableName + "GUID",
                                           new Condition
                                           {
                                               FieldName = caseTableName + caseData.CompanyId.DatabaseField,
                                               Value = CompanyIds
                                           });
            }
            // The else-if means Unknown falls through both branches and adds no VAT condition.
            if (IsTaxed == Trivalent.True)
            {
                selectCmd.Where.AddWhere(disbTableName + disbData.VatPercentage.DatabaseField, decimal.Zero, DbFieldComparer.GreaterThan);
            }
            else if (IsTaxed == Trivalent.False)
            {
                selectCmd.Where.AddWhere(disbTableName + disbData.VatPercentage.DatabaseField, decimal.Zero, DbFieldComparer.EqualTo);
            }

            var cData = new DisbursementClientRelationship();
            // Client relationships are matched by comparing the disbursement GUID with the
            // disbursement id column of the disbursement-client table.
            SetClientRelationshipWhereClause(selectCmd, disbTableName + "GUID", DisbursementClientRelationshipCrud.Instance.TableName, cData.DisbursementId.DatabaseField);
            SetIsBilledWhereClauses(selectCmd, disbTableName + disbData.IsBilled.DatabaseField);
            SetIsCanceledWhereClause(selectCmd, disbTableName + disbData.IsCanceled.DatabaseField);
            // The tag becomes a subquery over the disbursement tag table, keyed on disbursement
            // GUID and TagId.
            if (!_tagId.Equals(Guid.Empty))
            {
                string xTableName = DisbursementTagCrud.Instance.TableName;
                var data = new DisbursementTagData();
                selectCmd.Where.AddWhereIn(disbTableName + "GUID", xTableName, xTableName + data.DisbursementId.DatabaseField,
                                           new Condition
                                           {
                                               FieldName = xTableName + data.TagId.DatabaseField,
                                               Value = _tagId
                                           });
            }
        }
    }
}
