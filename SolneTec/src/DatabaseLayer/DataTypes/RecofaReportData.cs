/*
 * Describes one report row with a CaseGUID, an int Number, BeginDate and EndDate columns, and a
 * string Print column, in the table named by RecofaReportCrud.Instance. InitializeFieldList
 * registers the five fields, and CloneFields takes over the field objects of another
 * RecofaReportData.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class RecofaReportData : RecordAbstract
    {
        private DataField<Guid> _caseId = new DataField<Guid>("CaseGUID");
        /// <summary>
        /// The Number column is exposed as ReportNumber.
        /// </summary>
        private DataField<int> _reportNumber = new DataField<int>("Number");
        private DataField<DateTime> _beginDate = new DataField<DateTime>("BeginDate");
        private DataField<DateTime> _endDate = new DataField<DateTime>("EndDate");
        /// <summary>
        /// The member is named _xmlPrint, but both the column and the property are named Print.
        /// </summary>
        private DataStringField _xmlPrint = new DataStringField("Print");

        public RecofaReportData()
        {
            this.RecordInformation.TableName = RecofaReportCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((RecofaReportData)that);
        }

        /// <summary>
        /// Unlike the records above, this method assigns the field objects of that as they are,
        /// without calling Clone().
        /// </summary>
        protected void CloneFields(RecofaReportData that)
        {
            _caseId = that._caseId;
            _reportNumber = that._reportNumber;
            _beginDate = that._beginDate;
            _endDate = that._endDate;
            _xmlPrint = that._xmlPrint;
        }

        protected override void InitializeFieldList()
        {
            // Registers the columns in the order CaseGUID, Number, BeginDate, EndDate, Print.
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>(6);
            _dataFields.Add(_caseId);
            _dataFields.Add(_reportNumber);
            _dataFields.Add(_beginDate);
            _dataFields.Add(_endDate);
            _dataFields.Add(_xmlPrint);
        }

        public DataField<Guid> CaseId => _caseId;
        public DataField<int> ReportNumber => _reportNumber;
        public DataField<DateTime> BeginDate => _beginDate;
        public DataField<DateTime> EndDate => _endDate;
        public DataStringField Print => _xmlPrint;
    }
}
