/*
 * Describes one row of recently entered activities: an input time stored as a long, the key of the
 * activity and a user name. The constructor takes the table name from RecentActivityCrud. The two
 * initialisation hooks create the three column fields and list them, and CloneFields copies them
 * from another record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="RecentActivityCrud"/>.
    /// </summary>
    class RecentActivityData
        : RecordAbstract
    {
        /// <summary>
        /// The input time is a plain long; nothing in this class fixes its unit or its starting
        /// point.
        /// </summary>
        private DataField<long> _inputTime;
        private DataField<Guid> _activityId;
        private DataStringField _userName;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public RecentActivityData()
            : base()
        {
            RecordInformation.TableName = RecentActivityCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _inputTime = new DataField<long>("InputTime");
            _activityId = new DataField<Guid>("ActivityGUID");
            _userName = new DataStringField("UserName");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(3)
            {
                _inputTime, _activityId, _userName
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException for any record that is not a
            // RecentActivityData.
            CloneFields((RecentActivityData)that);
        }

        protected void CloneFields(RecentActivityData that)
        {
            _inputTime = that._inputTime.Clone();
            _activityId = that._activityId.Clone();
            _userName = that._userName.Clone();
        }

        public DataField<long> InputTime
        {
            get { return _inputTime; }
        }
        public DataField<Guid> ActivityId
        {
            get { return _activityId; }
        }
        public DataStringField UserName
        {
            get { return _userName; }
        }
    }
}
