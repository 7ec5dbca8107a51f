/*
 * Unlike the other records, this one creates its three fields (employee GUID, start date and
 * decimal factor) in InitializeFields rather than in field initializers. InitializeFieldList then
 * lists them for the base class, and CloneFields copies them from another instance. The table name
 * comes from RecofaEmployeeFactorsCrud.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// Holds an office-cost factor for one employee, starting from a given date; its table name
    /// comes from RecofaEmployeeFactorsCrud.
    /// </summary>
    internal class RecofaEmployeeFactorsData : RecordAbstract
    {
        /// <summary>
        /// These three fields stay null until InitializeFields runs, so the properties return null
        /// before that point.
        /// </summary>
        private DataField<Guid> _employeeId;
        private DataField<DateTime> _start;
        private DataField<decimal> _factor;

        public RecofaEmployeeFactorsData()
        {
            base.RecordInformation.TableName = RecofaEmployeeFactorsCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            // The column names used here are "EmployeeGUID", "StartDate" and "Factor". _start is
            // exposed as StartDate.
            _employeeId = new DataField<Guid>("EmployeeGUID");
            _start = new DataField<DateTime>("StartDate");
            _factor = new DataField<decimal>("Factor");
        }

        protected override void InitializeFieldList()
        {
            // This must run after InitializeFields; otherwise the list would hold three nulls. The
            // capacity of 4 is only the list's starting size.
            _dataFields = new List<IDataField>(4);
            _dataFields.Add(_employeeId);
            _dataFields.Add(_start);
            _dataFields.Add(_factor);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws when that is not a RecofaEmployeeFactorsData.
            CloneFields((RecofaEmployeeFactorsData) that);
        }

        protected void CloneFields(RecofaEmployeeFactorsData that)
        {
            // The clones replace the fields created in InitializeFields.
            _employeeId = that._employeeId.Clone();
            _start = that._start.Clone();
            _factor = that._factor.Clone();
        }

        public DataField<Guid> EmployeeId
        {
            get { return _employeeId; }
        }
        public DataField<DateTime> StartDate
        {
            get { return _start; }
        }
        public DataField<decimal> Factor
        {
            get { return _factor; }
        }
    }
}
