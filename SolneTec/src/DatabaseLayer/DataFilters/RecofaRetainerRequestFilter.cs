/*
 * Builds conditions for retainer-request queries from optional criteria: case (one id or a set),
 * case owner (one id or a set), whether both totals are filled in, four kinds of date-period
 * tests, and ordering by date. Each criterion is skipped while it is empty, null or Unknown, which
 * is what Reset sets. Case conditions use column names made from the table name and a column-name
 * instance. The totals and period-range tests are written as raw SQL strings. The owner filter is
 * resolved through a subquery joined to the case table.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class RecofaRetainerRequestFilter: DataFilter, IDataFilter
    {
        // Fields:
        private string _tableName;
		private RecofaRetainerRequestData _dummyData;

		// Public properties:
		public Guid CaseId { get; set; }
        public IEnumerable<Guid> CaseIds { get; set; }

		public Guid CaseOwnerId { get; set; }
        public IEnumerable<Guid> CaseOwnerIds { get; set; }

		public bool SortByDate { get; set; }

		public Trivalent TotalsSet { get; set; }

        /// <summary>
        /// Start date of period should be after begin of period and end of period before end of period
		/// </summary>
		public Period BeginWithinPeriod { get; set; }

		/// <summary>
		/// End date of period should be after begin of period and end of period before end of period
		/// </summary>
		public Period EndWithinPeriod { get; set; }

		/// <summary>
		/// Start or end date of period should be after begin of period and before end of period
		/// </summary>
		public Period BeginOrEndWithinPeriod { get; set; }

		/// <summary>
		/// Request period should overlap with this period (there is at least one day within the specified periods).
		/// </summary>
		public Period OverlapsWithPeriod { get; set; }

		// Constructor:
		public RecofaRetainerRequestFilter()
        {
            _tableName = RecofaRetainerRequestCrud.Instance.TableName;
			_dummyData = new RecofaRetainerRequestData();
        }

		// Public methods:
		public override void Reset()
        {
            this.CaseId = Guid.Empty;
            this.CaseIds = null;
			this.CaseOwnerId = Guid.Empty;
			this.CaseOwnerIds = null;
			this.SortByDate = false;
			this.TotalsSet = Trivalent.Unknown;
			this.BeginWithinPeriod = null;
			this.EndWithinPeriod = null;
			this.BeginOrEndWithinPeriod = null;
			this.OverlapsWithPeriod = null;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // A non-empty CaseId takes precedence, and CaseIds is then ignored even if it is set.
            if (this.CaseId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(this._tableName + this._dummyData.CaseId.DatabaseField, this.CaseId);
            }
            else if (CaseIds != null)
            {
                selectCmd.Where.AddWhere(this._tableName + this._dummyData.CaseId.DatabaseField, this.CaseIds);
            }


            if (SortByDate && selectCmd is IDbSelectCommand)
            {
                ((IDbSelectCommand)selectCmd).AddOrderByField(this._tableName + this._dummyData.Date.DatabaseField, false);
            }

			// Based on retainers with or without entered totals:
			if (TotalsSet != Trivalent.Unknown)
            {
                var totalSalaryField = this._tableName + this._dummyData.TotalSalary.DatabaseField;
                var totalAmountField = this._tableName + this._dummyData.TotalAmount.DatabaseField;

                // True selects rows whose total salary and total amount are both non-null and
                // non-zero; False wraps the same test in NOT. A row with total salary 1200 and
                // total amount 0 fails the inner test, so only False matches it. A NULL total
                // makes its IS NOT NULL test false and the whole AND false, so rows with a missing
                // total also fall on the False side.
                var clause = "(" + totalSalaryField + " IS NOT NULL AND " + totalSalaryField + "<>0 AND "
                                 + totalAmountField + " IS NOT NULL AND " + totalAmountField + "<>0)";

                if (TotalsSet == Trivalent.False)
                {
                    clause = "NOT " + clause;
                }

                selectCmd.Where.AddWhere(clause);
            }

            // Optionele filters op tijdperiode:
			if (BeginWithinPeriod != null)
			{
                // The period columns are written out as literal names here and in the overlap
                // test, not built from the column-name instance.
                string periodWhere = PeriodToWhereClause("RecofaRetainerRequestsBeginDate", this.BeginWithinPeriod);
				selectCmd.Where.AddWhere(periodWhere);
			}

			if (EndWithinPeriod != null)
            {
				string periodWhere = PeriodToWhereClause("RecofaRetainerRequestsEndDate", this.EndWithinPeriod);
                selectCmd.Where.AddWhere(periodWhere);
            }

			if (BeginOrEndWithinPeriod != null)
            {
				// Either date falling inside the period is enough, because the two range clauses
				// are passed to AddWhereOr together.
				string periodWhere1 = PeriodToWhereClause("RecofaRetainerRequestsBeginDate", this.BeginOrEndWithinPeriod);
				string periodWhere2 = PeriodToWhereClause("RecofaRetainerRequestsEndDate", this.BeginOrEndWithinPeriod);

				selectCmd.Where.AddWhereOr(periodWhere1, periodWhere2);
			}

			// Periods that overlaps (heeft overlap)
			if (OverlapsWithPeriod != null)
			{
				// (StartDate <= PeriodEnd && EndDate >= PeriodStart)
				selectCmd.Where.AddWhere("RecofaRetainerRequestsBeginDate", this.OverlapsWithPeriod.EndDate, DbFieldComparer.NotGreaterThan);
				// Example: a request covering days 1 to 10 and a period of days 10 to 20 match,
				// since 1 is not greater than 20 and 10 is not smaller than 10. A request ending
				// on day 9 would not match.
				selectCmd.Where.AddWhere("RecofaRetainerRequestsEndDate", this.OverlapsWithPeriod.StartDate, DbFieldComparer.NotSmallerThan);
			}

			if (this.CaseOwnerId != Guid.Empty || this.CaseOwnerIds != null)
            {
                using (IDbSelectCommand caseIdsCmd = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    string caseTableName = CaseCrud.Instance.TableName;
                    CaseData caseDummyData = new CaseData();

                    caseIdsCmd.TableName = this._tableName;

                    // The subquery starts from the request table and inner-joins the case table
                    // where the request's CaseId equals the case GUID column, then selects that
                    // case GUID.
                    caseIdsCmd.AddInnerJoin(caseTableName, this._tableName + this._dummyData.CaseId.DatabaseField,
                                            caseTableName + "GUID", false);

                    caseIdsCmd.AddField(caseTableName + "GUID");

                    if (CaseOwnerId != Guid.Empty)
                    {
                        caseIdsCmd.Where.AddWhere(caseTableName + caseDummyData.EmployeeId.DatabaseField, this.CaseOwnerId);
                    }

					// When both CaseOwnerId and CaseOwnerIds are set, both conditions go into the
					// subquery.
					if (CaseOwnerIds != null)
					{
                        caseIdsCmd.Where.AddWhere(caseTableName + caseDummyData.EmployeeId.DatabaseField, this.CaseOwnerIds);
                    }

                    // Request rows are kept when their CaseId appears in the subquery result. This
                    // call runs inside the using block, before the subquery command is disposed.
                    selectCmd.Where.AddWhereIn(this._tableName + this._dummyData.CaseId.DatabaseField, caseIdsCmd);
                }
            }
        }

        private string PeriodToWhereClause(string fieldName, Period period)
        {
            // Both bounds are converted to SQL literals and compared with >= and <=, so dates
            // equal to the period start or end are included.
            string periodStartValue = DataCommandFactory.Instance.ConvertToSqlValue(period.StartDate, true);
            string periodEndValue = DataCommandFactory.Instance.ConvertToSqlValue(period.EndDate, true);

            return "(" + fieldName + " >= " + periodStartValue + " AND " + fieldName + " <= " + periodEndValue + ")";
        }
    }
}
