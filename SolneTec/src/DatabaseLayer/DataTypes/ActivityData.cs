/*
 * Represents one activity row as a set of typed column fields that the RecordAbstract base class
 * works through. The table name comes from the ActivityCrud singleton. The fourteen fields are
 * created in their initializers, which is why InitializeFields is empty. InitializeFieldList
 * registers every field in a fixed order. CloneFields copies them from another ActivityData, and
 * the read-only properties hand out the field objects themselves, so callers read and write values
 * through them.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// Implements IActivityOrDisbursementData, as DisbursementData does, so callers can handle an
    /// activity record and a disbursement record through one interface.
    /// </summary>
    internal class ActivityData : RecordAbstract, IActivityOrDisbursementData
    {
        /// <summary>
        /// Field initializers run before the base constructor, so these fields already exist by the
        /// time the base class can call the overrides below; each string is the column name the
        /// field is bound to.
        /// </summary>
        private DataField<DateTime> _date = new DataField<DateTime>("Date");
        private DataStringField _description = new DataStringField("Description");
        private DataField<decimal> _factor = new DataField<decimal>("RateFactor");
        private DataField<int> _duration = new DataField<int>("Duration");
        private DataField<Guid> _caseId = new DataField<Guid>("CaseGUID");
        /// <summary>
        /// The field is bound to the LawyerGUID column, but the property exposes it as EmployeeId.
        /// </summary>
        private DataField<Guid> _employeeId = new DataField<Guid>("LawyerGUID");
        private DataField<Guid> _tijdschrijfgroepId = new DataField<Guid>("TijdschrijfgroepGUID");
        private DataField<bool> _isCanceled = new DataField<bool>("IsCanceled");
        private DataField<decimal> _isBilled = new DataField<decimal>("IsBilled");
        private DataStringField _destination = new DataStringField("Destination");
        private DataField<int> _distance = new DataField<int>("Distance");
        private DataField<ActivityInsolvencyStatus> _insolvencyStatus = new DataField<ActivityInsolvencyStatus>("InsolvencyStatus");
        private DataStringField _memo = new DataStringField("Memo");
        private DataField<int> _dayOrder = new DataField<int>("DayOrder");


        public ActivityData()
        {
            // Reading the name from the CRUD singleton keeps this record and ActivityCrud pointed
            // at the same table.
            RecordInformation.TableName = ActivityCrud.Instance.TableName;
        }

        protected override void InitializeFields() { }

        /// <summary>
        /// The order of these calls sets the order in which the base class sees the fields; a new
        /// column needs a field declared above and a call added here, or the base class will not
        /// know about it.
        /// </summary>
        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(10);
            _dataFields.Add(_date);
            _dataFields.Add(_description);
            _dataFields.Add(_factor);
            _dataFields.Add(_duration);
            _dataFields.Add(_caseId);
            _dataFields.Add(_employeeId);
            _dataFields.Add(_tijdschrijfgroepId);
            _dataFields.Add(_isCanceled);
            _dataFields.Add(_isBilled);
            _dataFields.Add(_destination);
            _dataFields.Add(_distance);
            _dataFields.Add(_insolvencyStatus);
            _dataFields.Add(_memo);
            _dataFields.Add(_dayOrder);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException if the record passed in is not an ActivityData.
            CloneFields((ActivityData)that);
        }

        /// <summary>
        /// Each field reference is replaced by its counterpart's Clone result; a field left out
        /// here keeps this record's own value instead of the source's.
        /// </summary>
        protected void CloneFields(ActivityData that)
        {
            _date = that._date.Clone();
            _description = that._description.Clone();
            _factor = that._factor.Clone();
            _duration = that._duration.Clone();
            _caseId = that._caseId.Clone();
            _employeeId = that._employeeId.Clone();
            _tijdschrijfgroepId = that._tijdschrijfgroepId.Clone();
            _isCanceled = that._isCanceled.Clone();
            _isBilled = that._isBilled.Clone();
            _destination = that._destination.Clone();
            _distance = that._distance.Clone();
            _insolvencyStatus = that._insolvencyStatus.Clone();
            _memo = that._memo.Clone();
            _dayOrder = that._dayOrder.Clone();
        }
        /// <summary>
        /// Each property returns the current field object, so after CloneFields it returns the
        /// cloned object, not the one built at construction.
        /// </summary>
        public DataField<DateTime> Date => _date;

        public DataStringField Description => _description;

        public DataField<decimal> Factor => _factor;

        public DataField<int> Duration => _duration;

        public DataField<Guid> CaseId => _caseId;

        public DataField<Guid> EmployeeId => _employeeId;

        public DataField<Guid> TijdschrijfgroepId => _tijdschrijfgroepId;

        public DataField<bool> IsCanceled => _isCanceled;

        public DataField<decimal> IsBilled => _isBilled;
        public DataStringField Destination => _destination;
        public DataField<int> Distance => _distance;
        public DataField<ActivityInsolvencyStatus> InsolvencyStatus => _insolvencyStatus;

        public DataStringField Memo => _memo;
        public DataField<int> DayOrder => _dayOrder;
    }
}
