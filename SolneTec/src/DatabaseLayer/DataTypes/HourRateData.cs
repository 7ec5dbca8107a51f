/*
 * Holds an hourly rate that starts on a given date and belongs to a fee policy and an employee.
 * The record is stored in the table named by HourRateCrud. The four fields are created in
 * InitializeFields, registered in InitializeFieldList and copied field by field by CloneFields.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class HourRateData : RecordAbstract
    {
        private DataField<Guid> _policyId;
        private DataField<DateTime> _start;
        private DataField<decimal> _hourfee;
        private DataField<Guid> _employeeId;

        public HourRateData()
        {
            RecordInformation.TableName = HourRateCrud.Instance.TableName;
        }

        /// <summary>
        /// Column names here differ from the property names: FeePolicyGUID backs PolicyId,
        /// StartDate backs StartDate, and LawyerGUID backs EmployeeId.
        /// </summary>
        protected override void InitializeFields()
        {
            _policyId = new DataField<Guid>("FeePolicyGUID");
            _start = new DataField<DateTime>("StartDate");
            _hourfee = new DataField<decimal>("HourFee");
            _employeeId = new DataField<Guid>("LawyerGUID");
        }

        /// <summary>
        /// The fields must be created by InitializeFields before this runs, or the list would hold
        /// null entries.
        /// </summary>
        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(4);
            _dataFields.Add(_policyId);
            _dataFields.Add(_start);
            _dataFields.Add(_hourfee);
            _dataFields.Add(_employeeId);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when the record passed in is not an
            // HourRateData.
            CloneFields((HourRateData)that);
        }

        protected void CloneFields(HourRateData that)
        {
            _policyId = that._policyId.Clone();
            _start = that._start.Clone();
            _hourfee = that._hourfee.Clone();
            _employeeId = that._employeeId.Clone();
        }

        public DataField<Guid> PolicyId => _policyId;

        public DataField<DateTime> StartDate => _start;

        public DataField<decimal> HourFee => _hourfee;

        public DataField<Guid> EmployeeId => _employeeId;
    }
}
