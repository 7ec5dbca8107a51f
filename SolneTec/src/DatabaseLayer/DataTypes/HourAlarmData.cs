/*
 * Maps one row of the hour alarm table to seven typed field objects, each tied to a column name.
 * The constructor takes the table name from the shared HourAlarmCrud instance. InitializeFields
 * creates the field objects, and InitializeFieldList gathers those same objects into the record's
 * field list. CloneFields replaces each field with a copy taken from another HourAlarmData.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes {
    internal class HourAlarmData : RecordAbstract {
        public HourAlarmData() {
            // Taking the name from the crud instance keeps this record and its crud on one table
            // name.
            RecordInformation.TableName = HourAlarmCrud.Instance.TableName;
        }

        protected override void InitializeFields() {
            // Two column names differ from their property names: Hours reads "BeepHours" and
            // Salary reads "BeepSalary", so match by column name when comparing with the schema.
            _hours = new DataField<decimal>( "BeepHours" );
            _message = new DataStringField( "Message" );
            _caseId = new DataField<Guid>( "CaseGUID" );
            _feePolicyId = new DataField<Guid>( "FeePolicyGUID" );
            _isShown = new DataField<bool>( "IsShown" );
            _salary = new DataField<decimal>( "BeepSalary" );
            _startDate = new DataField<DateTime>( "StartDate" );
        }

        protected override void InitializeFieldList() {
            // The list captures the references that InitializeFields assigned, so it must be built
            // after them or it holds nulls. The 5 is only an initial capacity, and the list grows
            // to hold all seven entries.
            _dataFields = new List<IDataField>( 5 ) {
                _hours,
                _message,
                _caseId,
                _feePolicyId,
                _isShown,
                _salary,
                _startDate
            };
        }

        protected override void CloneFields( IData that ) {
            // The cast throws InvalidCastException for any other record type; the typed overload
            // below then copies each of the seven fields.
            CloneFields( ( HourAlarmData )that );
        }

        protected void CloneFields( HourAlarmData that ) {
            _hours = that._hours.Clone();
            _message = that._message.Clone();
            _caseId = that._caseId.Clone();
            _feePolicyId = that._feePolicyId.Clone();
            _isShown = that._isShown.Clone();
            _salary = that._salary.Clone();
            _startDate = that._startDate.Clone();
        }

        /// <summary>
        /// Each property returns the field object held by this record, not a plain value, so
        /// callers read and set the column through that object.
        /// </summary>
        public DataField<decimal> Hours {
            get {
                return _hours;
            }
        }

        public DataStringField Message {
            get {
                return _message;
            }
        }

        public DataField<Guid> CaseId {
            get {
                return _caseId;
            }
        }

        public DataField<Guid> FeePolicyId {
            get {
                return _feePolicyId;
            }
        }

        public DataField<bool> IsShown {
            get {
                return _isShown;
            }
        }

        public DataField<decimal> Salary {
            get {
                return _salary;
            }
        }

        public DataField<DateTime> StartDate {
            get {
                return _startDate;
            }
        }

        private DataField<decimal> _hours;
        private DataStringField _message;
        private DataField<Guid> _caseId;
        private DataField<Guid> _feePolicyId;
        private DataField<bool> _isShown;
        private DataField<decimal> _salary;
        private DataField<DateTime> _startDate;
    }
}
