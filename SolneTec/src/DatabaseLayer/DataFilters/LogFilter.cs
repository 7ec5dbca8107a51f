/*
 * Narrows a log query by entry type, component text and timestamp range. Type is skipped at
 * LogType.Undefined, and the component is skipped when null or empty. The date part is delegated
 * to SetDateWhereClause. Reset sets the dates to the unknown marker that method tests for; no
 * constructor here calls Reset.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class LogFilter : DataFilter, IDataFilter
    {
        private LogType _type;
        private string _component;
        private DateTime _fromDate;
        private DateTime _toDate;

        public override void Reset()
        {
            _type = LogType.Undefined;
            _component = null;
            _fromDate = NorlaniaTypeConverter.DateUnknown;
            _toDate = NorlaniaTypeConverter.DateUnknown;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            string tableName = LogCrud.Instance.TableName;
            LogData logData = new LogData();

            if (_type != LogType.Undefined)
                selectCmd.Where.AddWhere(tableName + logData.Type.DatabaseField, _type);

            // Component matches when it contains the value; pattern characters in it are escaped.
            if (!string.IsNullOrEmpty(_component))
                selectCmd.Where.AddWhereContains(tableName + logData.Component.DatabaseField, _component);

            SetDateWhereClause(selectCmd, tableName + logData.Timestamp.DatabaseField);
        }

        /// <summary>
        /// Known from and to dates that are equal give one exact-match condition; otherwise each
        /// known bound is strict. For example, from and to both set to one timestamp match only
        /// that instant. From at day 1 and to at day 2 keep rows after day 1 and before day 2,
        /// excluding both ends. Only Reset assigns these two fields here.
        /// </summary>
        protected void SetDateWhereClause(IDbWhereClause selectCmd, String dateColumn)
        {
            if (_fromDate.Equals(_toDate) && !NorlaniaTypeConverter.IsDateUnknown(_fromDate))
            {
                selectCmd.Where.AddWhere(dateColumn, _fromDate);
            }
            else
            {
                if (!NorlaniaTypeConverter.IsDateUnknown(_fromDate))
                    selectCmd.Where.AddWhere(dateColumn, _fromDate, DbFieldComparer.GreaterThan);
                if (!NorlaniaTypeConverter.IsDateUnknown(_toDate))
                    selectCmd.Where.AddWhere(dateColumn, _toDate, DbFieldComparer.SmallerThan);
            }
        }

        public LogType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Component
        {
            get { return _component; }
            set { _component = value; }
        }
    }
}
