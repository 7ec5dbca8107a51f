/*
 * Represents one row of a deadline table as ten named field objects: a date, an AgendaType,
 * employee and case GUIDs, a description, a finished flag, a start time, an expected duration, a
 * memo and a meeting URL. The constructor takes the table name from the DeadlineCrud singleton.
 * InitializeFieldList gathers all ten fields into the base class's _dataFields list, and
 * CloneFields copies each field from another DeadlineData. The public properties return the field
 * objects themselves, so callers read and set values through those objects.
 */
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class DeadlineData : RecordAbstract
    {
        /// <summary>
        /// The string passed to each field constructor is the column name, and it can differ from
        /// the C# name: _deadlineType is bound to "Type" and _employeeId to "EmployeeGUID".
        /// </summary>
        private DataField<DateTime> _date = new DataField<DateTime>("Date");
        private DataField<AgendaType> _deadlineType = new DataField<AgendaType>("Type");
        private DataField<Guid> _employeeId = new DataField<Guid>("EmployeeGUID");
        private DataField<Guid> _caseId = new DataField<Guid>("CaseGUID");
        private DataStringField _description = new DataStringField("Description");
        private DataField<bool> _isFinished = new DataField<bool>("IsFinished");
        private DataField<DateTime> _startTime = new DataField<DateTime>("StartTime");
        private DataField<Int32> _expectedDuration = new DataField<Int32>("ExpectedDuration");
        private DataStringField _memo = new DataStringField("Memo");
        private DataStringField _meetingUrl = new DataStringField("MeetingUrl");

        public DeadlineData()
        {
            // Reading the name from DeadlineCrud.Instance means the record and its crud class use
            // the same table name.
            base.RecordInformation.TableName = DeadlineCrud.Instance.TableName; 
        }

        /// <summary>
        /// Nothing is created here because every field is already built by its initializer at
        /// declaration.
        /// </summary>
        protected override void InitializeFields()
        {
        }

        protected override void InitializeFieldList()
        {
            // A fresh list is built on each call, and all ten fields are added to it.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_date);
            _dataFields.Add(_deadlineType);
            _dataFields.Add(_employeeId);
            _dataFields.Add(_caseId);
            _dataFields.Add(_description);
            _dataFields.Add(_isFinished);
            _dataFields.Add(_startTime);
            _dataFields.Add(_expectedDuration);
            _dataFields.Add(_memo);
            _dataFields.Add(_meetingUrl);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when that is another record type. A null passes
            // the cast and then fails with NullReferenceException in the typed overload.
            CloneFields((DeadlineData) that);
        }

        protected void CloneFields(DeadlineData that)
        {
            // Each field reference is replaced with the result of the source field's Clone, not
            // with the source field object itself.
            _date = that._date.Clone();
            _deadlineType = that._deadlineType.Clone();
            _employeeId = that._employeeId.Clone();
            _caseId = that._caseId.Clone();
            _description = that._description.Clone();
            _isFinished = that._isFinished.Clone();
            _startTime = that._startTime.Clone();
            _expectedDuration = that._expectedDuration.Clone();
            _memo = that._memo.Clone();
            _meetingUrl = that._meetingUrl.Clone();
        }

        public DataField<DateTime> Date
        {
            get { return _date; }
        }
        /// <summary>
        /// The property is named Type although its backing field is _deadlineType.
        /// </summary>
        public DataField<AgendaType> Type
        {
            get { return _deadlineType; }
        }
        public DataField<Guid> EmployeeId
        {
            get { return _employeeId; }
        }
        public DataField<Guid> CaseId
        {
            get { return _caseId; }
        }
        public DataStringField Description
        {
            get { return _description; }
        }
        public DataField<bool> IsFinished
        {
            get { return _isFinished; }
        }
        public DataField<DateTime> StartTime
        {
            get { return _startTime; }
        }
        public DataField<Int32> ExpectedDuration
        {
            get { return _expectedDuration; }
        }
        public DataStringField Memo
        {
            get { return _memo; }
        }
        public DataStringField MeetingUrl
        {
            get { return _meetingUrl; }
        }
    }
}
