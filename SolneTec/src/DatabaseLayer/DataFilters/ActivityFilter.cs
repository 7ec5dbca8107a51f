/*
 * Builds the WHERE conditions for selecting activity rows. It combines the shared helpers of
 * ActivityOrDisbursementFilter (id, date, case, case type, tijdschrijfgroep, client relationship,
 * billed, canceled) with its own conditions for employees, tag and memo. Every condition added
 * here is guarded by a check on its filter value, so an unset criterion adds nothing. All
 * conditions go into the same selectCmd.Where.
 */
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Condition = Norlania.DataAccess.DataCommands.WhereClause.Condition;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ActivityFilter : ActivityOrDisbursementFilter, IDataFilter
    {
        public ActivityFilter()
        {
            // Reset is not overridden here, so the memo criterion, which belongs to this class, is
            // set after it.
            Reset();
            HasMemo = Trivalent.Unknown;
        }

        /// <summary>
        /// True keeps only rows whose memo is neither null nor empty, False keeps only rows whose
        /// memo is null or empty, and Unknown adds no memo condition.
        /// </summary>
        public Trivalent HasMemo;

        override public void SetWhereClauses(IDbWhereClause selectCmd)
        {
            var actData = new ActivityData();
            string activityTableName = ActivityCrud.Instance.TableName;

            SetIdWhereClause(selectCmd, activityTableName);
            // Column names are formed by joining the table name and the field's DatabaseField with
            // no separator.
            SetDateWhereClause(selectCmd, activityTableName + actData.Date.DatabaseField);
            SetCaseWhereClause(selectCmd, activityTableName + actData.CaseId.DatabaseField);
            // The case type condition is applied through the activity's CaseId column, the same
            // column as the case condition.
            SetCaseTypeWhereClause(selectCmd, activityTableName + actData.CaseId.DatabaseField);
            SetTijdschrijfgroepWhereClause(selectCmd, activityTableName + actData.TijdschrijfgroepId.DatabaseField);
            if (EmployeeIds != null)
            {
                selectCmd.Where.AddWhere(activityTableName + actData.EmployeeId.DatabaseField, EmployeeIds);
            }
            var cData = new ActivityClientRelationship();
            // Client relationships are matched by comparing the activity's GUID column with the
            // activity id column of the activity-client table.
            SetClientRelationshipWhereClause(selectCmd, activityTableName + "GUID", ActivityClientRelationshipCrud.Instance.TableName, cData.ActivityId.DatabaseField);
            SetIsBilledWhereClauses(selectCmd, activityTableName + actData.IsBilled.DatabaseField);
            SetIsCanceledWhereClause(selectCmd, activityTableName + actData.IsCanceled.DatabaseField);
            // The tag becomes a subquery: the activity GUID must appear among the ActivityId
            // values of tag rows whose TagId equals _tagId.
            if (!_tagId.Equals(Guid.Empty))
            {
                string xTableName = ActivityTagCrud.Instance.TableName;
                var data = new ActivityTagData();
                selectCmd.Where.AddWhereIn(activityTableName + "GUID", xTableName, xTableName + data.ActivityId.DatabaseField,
                                           new Condition
                                           {
                                               FieldName = xTableName + data.TagId.DatabaseField,
                                               Value = _tagId
                                           });
            }
            if(HasMemo == Trivalent.True)
            {
                // The memo column name is written as a literal rather than built from actData;
                // True and False exclude each other, and Unknown matches neither branch.
                selectCmd.Where.AddWhereIsNotNullOrStringEmpty("ActivitiesMemo");
            }
            if(HasMemo == Trivalent.False)
            {
                selectCmd.Where.AddWhereIsNullOrStringEmpty("ActivitiesMemo");
            }
        }
    }
}
