/*
 * Builds where-clause conditions for report queries: by case, by exact report number, by a
 * report-number range, and by an activity date that must lie between a report's begin and end
 * dates. It can also add ordering by report number. The table name and a column-name instance are
 * fetched once in the constructor and reused by every SetWhereClauses call. ToString runs the same
 * SetWhereClauses against a temporary SelectDataCommand and returns its where text, so it shows
 * what a query would receive.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    /// <summary>
    /// Summary description for RecofaReportFilter.
    /// </summary>
    public class RecofaReportFilter : DataFilter, IDataFilter
    {
        // Fields:
        private Guid _caseId = Guid.Empty;
        private string _tableName;
        /// <summary>
        /// Held only to supply column names through its DatabaseField properties.
        /// </summary>
        private RecofaReportData _dummyData;
        private int _number;
        private int _firstNumber;
        private int _lastNumber;
        private bool _orderByReportNumber;
		private DateTime _activityDate;

        // Public properties:
        public Guid CaseId
        {
            get { return this._caseId; }
            set { this._caseId = value; }
        }

        public int Number
        {
            get { return this._number; }
            set { this._number = value; }
        }

        public int FirstNumber
        {
            get { return this._firstNumber; }
            set { this._firstNumber = value; }
        }

        public int LastNumber
        {
            get { return this._lastNumber; }
            set { this._lastNumber = value; }
        }

        public bool OrderByReportNumber
        {
            get { return this._orderByReportNumber; }
            set { this._orderByReportNumber = value; }
        }

        public DateTime ActivityDate
		{
			get { return this._activityDate; }
			set { this._activityDate = value; }
		}

		// Constructor:
		public RecofaReportFilter()
            : base()
        {
            this._tableName = RecofaReportCrud.Instance.TableName;
            this._dummyData = new RecofaReportData();
        }

        // Public methods:
        public override void Reset()
        {
			// Zero for the number fields and DateUnknown for the date are the values
			// SetWhereClauses treats as unset.
			this._activityDate = NorlaniaTypeConverter.DateUnknown;
			this._caseId = Guid.Empty;
            this._number = 0;
            this._firstNumber = 0;
            this._lastNumber = 0;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            if (this._caseId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(this._tableName + this._dummyData.CaseId.DatabaseField, this._caseId);
            }

            // Number, FirstNumber and LastNumber are each ignored at zero or below. FirstNumber 3
            // with LastNumber 7 adds ReportNumber GreaterThan 3 and ReportNumber SmallerThan 7.
            // Setting Number as well adds an exact match on top of those.
            if (this._number > 0)
            {
                selectCmd.Where.AddWhere(this._tableName + this._dummyData.ReportNumber.DatabaseField, this._number);
            }

            if (this._firstNumber > 0)
            {
                selectCmd.Where.AddWhere(this._tableName + this._dummyData.ReportNumber.DatabaseField, this._firstNumber, DbFieldComparer.GreaterThan);
            }

            if (this._lastNumber > 0)
            {
                selectCmd.Where.AddWhere(this._tableName + this._dummyData.ReportNumber.DatabaseField, this._lastNumber, DbFieldComparer.SmallerThan);
            }

            // Ordering is added only when the command is a select command and is not Distinct. On
            // any other where-clause holder, or on a distinct select, the flag has no effect.
            if (this._orderByReportNumber && selectCmd is IDbSelectCommand)
            {
                if (!((IDbSelectCommand)selectCmd).Distinct)
                {
                    ((IDbSelectCommand)selectCmd).AddOrderByField(this._tableName + this._dummyData.ReportNumber.DatabaseField);
                }
            }

			if (!NorlaniaTypeConverter.IsDateUnknown(_activityDate))
			{
				// Both ends are inclusive: a report that begins or ends exactly on the activity
				// date is matched.
				selectCmd.Where.AddWhere(_tableName + this._dummyData.BeginDate.DatabaseField, _activityDate, DbFieldComparer.NotGreaterThan);
				selectCmd.Where.AddWhere(_tableName + this._dummyData.EndDate.DatabaseField,_activityDate, DbFieldComparer.NotSmallerThan);
			}
		}

		public override string ToString()
		{
			// The temporary command is disposed on return, after its where text has been read.
			using (SelectDataCommand cmd = new SelectDataCommand())
			{
				SetWhereClauses(cmd);
				return cmd.Where.ToString();
			}
		}
	}
}
