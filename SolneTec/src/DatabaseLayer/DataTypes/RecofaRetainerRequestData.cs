/*
 * Holds one request row for a case. Its columns are CaseGUID, the int columns FirstReport and
 * LastReport, a Date, the decimal columns GerealiseerdActief and Boedelfactor, a string Print
 * column, BeginDate and EndDate, and the decimal totals TotalSalary and TotalAmount. It implements
 * IRecofaRequestData, and the constructor binds it to the table named by
 * RecofaRetainerRequestCrud.Instance. InitializeFieldList registers all eleven fields, and
 * CloneFields takes over the field objects of another request without cloning them.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class RecofaRetainerRequestData : RecordAbstract, IRecofaRequestData
    {
        private DataField<Guid> _caseId = new DataField<Guid>("CaseGUID");
        /// <summary>
        /// FirstReport and LastReport are two separate int columns; this class ties no value of one
        /// to the other.
        /// </summary>
        private DataField<int> _firstReport = new DataField<int>("FirstReport");
        private DataField<int> _lastReport = new DataField<int>("LastReport");
        private DataField<DateTime> _date = new DataField<DateTime>("Date");
        /// <summary>
        /// GerealiseerdActief, Boedelfactor and the two totals use decimal, so amounts keep an
        /// exact decimal scale instead of binary floating point.
        /// </summary>
        private DataField<decimal> _gerealiseerdActief = new DataField<decimal>("GerealiseerdActief");
        private DataField<decimal> _boedelfactor = new DataField<decimal>("Boedelfactor");
        private DataStringField _xmlPrint = new DataStringField("Print");
        private DataField<DateTime> _beginDate = new DataField<DateTime>("BeginDate");
        private DataField<DateTime> _endDate = new DataField<DateTime>("EndDate");
        private DataField<decimal> _totalSalary = new DataField<decimal>("TotalSalary");
        private DataField<decimal> _totalAmount = new DataField<decimal>("TotalAmount");

        public RecofaRetainerRequestData()
        {
            this.RecordInformation.TableName = RecofaRetainerRequestCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((RecofaRetainerRequestData)that);
        }

        /// <summary>
        /// Assigns each of the eleven field objects of that directly, without Clone(), as
        /// RecofaReportData does.
        /// </summary>
        protected void CloneFields(RecofaRetainerRequestData that)
        {
            _caseId = that._caseId;
            _firstReport = that._firstReport;
            _lastReport = that._lastReport;
            _date = that._date;
            _gerealiseerdActief = that._gerealiseerdActief;
            _boedelfactor = that._boedelfactor;
            _xmlPrint = that._xmlPrint;
            _beginDate = that._beginDate;
            _endDate = that._endDate;
            _totalSalary = that._totalSalary;
            _totalAmount = that._totalAmount;
        }

        protected override void InitializeFieldList()
        {
            // The eleven fields are registered in declaration order, so Print sits between
            // Boedelfactor and BeginDate.
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>(7);
            _dataFields.Add(_caseId);
            _dataFields.Add(_firstReport);
            _dataFields.Add(_lastReport);
            _dataFields.Add(_date);
            _dataFields.Add(_gerealiseerdActief);
            _dataFields.Add(_boedelfactor);
            _dataFields.Add(_xmlPrint);
            _dataFields.Add(_beginDate);
            _dataFields.Add(_endDate);
            _dataFields.Add(_totalSalary);
            _dataFields.Add(_totalAmount);
        }

        /// <summary>
        /// The properties are listed in a different order from the registration; only
        /// InitializeFieldList sets the order in _dataFields.
        /// </summary>
        public DataField<DateTime> Date => _date;
        public DataField<Guid> CaseId => _caseId;
        public DataField<int> FirstReport => _firstReport;
        public DataField<int> LastReport => _lastReport;
        public DataField<decimal> GerealiseerdActief => _gerealiseerdActief;
        public DataField<decimal> Boedelfactor => _boedelfactor;
        public DataStringField Print => _xmlPrint;
        public DataField<DateTime> BeginDate => _beginDate;
        public DataField<DateTime> EndDate => _endDate;
        public DataField<decimal> TotalSalary => _totalSalary;
        public DataField<decimal> TotalAmount => _totalAmount;
    }
}
