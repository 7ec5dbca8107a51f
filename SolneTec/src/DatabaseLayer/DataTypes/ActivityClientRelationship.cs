/*
 * Describes one row linking a client to an activity, with a decimal percentage and an IsBilled
 * flag. It implements IActivityOrDisbursementClientRelationship, through which callers reach the
 * activity key as ItemId. InitializeFields creates the four column fields, InitializeFieldList
 * gathers them into _dataFields, and CloneFields replaces each one with a clone taken from another
 * record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="ActivityClientRelationshipCrud"/>.
    /// </summary>
    class ActivityClientRelationship
        : RecordAbstract, IActivityOrDisbursementClientRelationship
    {
        private DataField<Guid> _clientId;
        private DataField<Guid> _activityId;
        private DataField<decimal> _percentage;
        private DataField<bool> _isBilled;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public ActivityClientRelationship()
            : base()
        {
            // The table name comes from the ActivityClientRelationshipCrud singleton, so this
            // record and that crud name the same table.
            RecordInformation.TableName = ActivityClientRelationshipCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _clientId = new DataField<Guid>("ClientGUID");
            _activityId = new DataField<Guid>("ActivityGUID");
            _percentage = new DataField<decimal>("Percentage");
            _isBilled = new DataField<bool>("IsBilled");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(3)
            {
                _clientId, _activityId, _percentage, _isBilled
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException unless the other record is also an
            // ActivityClientRelationship.
            CloneFields((ActivityClientRelationship)that);
        }

        protected void CloneFields(ActivityClientRelationship that)
        {
            _clientId = that._clientId.Clone();
            _activityId = that._activityId.Clone();
            _percentage = that._percentage.Clone();
            _isBilled = that._isBilled.Clone();
        }

        public DataField<Guid> ClientId
        {
            get { return _clientId; }
        }
        public DataField<Guid> ActivityId
        {
            get { return _activityId; }
        }
        /// <summary>
        /// ItemId returns the very same field object as ActivityId, not a copy, so a value written
        /// through one property is read back through the other.
        /// </summary>
        public DataField<Guid> ItemId
        {
            get { return _activityId; }
        }
        public DataField<decimal> Percentage
        {
            get { return _percentage; }
        }
        public DataField<bool> IsBilled
        {
            get { return _isBilled; }
        }
    }
}
