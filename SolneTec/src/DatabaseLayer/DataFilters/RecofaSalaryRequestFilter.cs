/*
 * Builds Where conditions, and optionally an ordering, for salary request rows. Conditions can
 * cover the case, whether totals are filled in, and several relations to date periods. Criteria
 * are auto-properties. The constructor does not call Reset, so a new instance starts with the type
 * defaults of those properties. Each set criterion adds its own condition to the same Where
 * clause.
 */
using System;
using System.Collections.Generic;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {

	public class RecofaSalaryRequestFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private String _tableName;
		private RecofaSalaryRequestData _dummyData;
		#endregion // Private Attributes

		#region Constructors

		public RecofaSalaryRequestFilter() : base() {
			// Caches the table name and a data instance, used only to read column names.
			_tableName = RecofaSalaryRequestCrud.Instance.TableName;
			_dummyData = new RecofaSalaryRequestData();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			CaseId = Guid.Empty;
			CaseIds = null;
			SortByDate = false;
			TotalsSet = Trivalent.Unknown;
			BeginWithinPeriod = null;
			EndWithinPeriod = null;
			BeginOrEndWithinPeriod = null;
			OverlapsWithPeriod = null;
		}

		// Overridden Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			// CaseId takes priority over CaseIds.
			if(CaseId != Guid.Empty) {
				selectCmd.Where.AddWhere(_tableName + _dummyData.CaseId.DatabaseField, CaseId);
			}
			else if(CaseIds != null) {
				selectCmd.Where.AddWhere(_tableName + _dummyData.CaseId.DatabaseField, CaseIds);
			}
			// Ordering is added only when the command is also an IDbSelectCommand. For other
			// commands, SortByDate has no effect.
			if(SortByDate && selectCmd is IDbSelectCommand selectCmdWithOrder) {
				selectCmdWithOrder.AddOrderByField(_tableName + _dummyData.Date.DatabaseField, false);
			}
			if(TotalsSet != Trivalent.Unknown) {
				String salaryField = _tableName + _dummyData.TotalSalary.DatabaseField;
				String amountField = _tableName + _dummyData.TotalAmount.DatabaseField;
				// Totals count as set only when both columns are non-NULL and non-zero. The False
				// branch wraps this in NOT. A NULL column makes the inner AND false, so rows with
				// missing totals match False.
				String condition = $"({salaryField} IS NOT NULL AND {salaryField}<>0 AND {amountField} IS NOT NULL AND {amountField}<>0)";
				if(TotalsSet == Trivalent.False) {
					condition = $"NOT {condition}";
				}
				selectCmd.Where.AddWhere(condition);
			}
			if(BeginWithinPeriod != null) {
				// Period conditions use fixed column names, not _dummyData fields.
				selectCmd.Where.AddWhere(PeriodToWhereClause("RecofaSalaryRequestsBeginDate", BeginWithinPeriod));
			}

			if(EndWithinPeriod != null) {
				selectCmd.Where.AddWhere(PeriodToWhereClause("RecofaSalaryRequestsEndDate", EndWithinPeriod));
			}

			// Matches a row when either its begin date or its end date falls inside the period.
			if(BeginOrEndWithinPeriod != null) {
				selectCmd.Where.AddWhereOr(
					PeriodToWhereClause("RecofaSalaryRequestsBeginDate", BeginOrEndWithinPeriod),
					PeriodToWhereClause("RecofaSalaryRequestsEndDate", BeginOrEndWithinPeriod));
			}

			// The overlap test is strict on both sides. For a period from day 1 to day 10, a
			// request from day 10 to day 15 is excluded, because its begin is not smaller than day
			// 10.
			if(OverlapsWithPeriod != null) {
				selectCmd.Where.AddWhere("RecofaSalaryRequestsBeginDate", OverlapsWithPeriod.EndDate, DbFieldComparer.SmallerThan);
				selectCmd.Where.AddWhere("RecofaSalaryRequestsEndDate", OverlapsWithPeriod.StartDate, DbFieldComparer.GreaterThan);
			}
		}

		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// Builds an inclusive range test. Both bounds are formatted with ConvertToSqlValue and the
		/// result is wrapped in parentheses, so it can be ORed safely.
		/// </summary>
		private string PeriodToWhereClause(string fieldName, Period period) {
			string startDate = DataCommandFactory.Instance.ConvertToSqlValue(period.StartDate);
			string endDate = DataCommandFactory.Instance.ConvertToSqlValue(period.EndDate);
			return $"({fieldName} >= {startDate} AND {fieldName} <= {endDate})";
		}

		#endregion // Private Methods

		#region Public Properties

		public Guid CaseId { get; set; }
		public IEnumerable<Guid> CaseIds { get; set; }

		public Boolean SortByDate { get; set; }

		public Trivalent TotalsSet { get; set; }

		public Period BeginWithinPeriod { get; set; }
		public Period EndWithinPeriod { get; set; }
		public Period BeginOrEndWithinPeriod { get; set; }
		public Period OverlapsWithPeriod { get; set; }

		#endregion // Public Properties

	} // RecofaSalaryRequestFilter

} // SolneTec.DatabaseLayer.DataFilters
