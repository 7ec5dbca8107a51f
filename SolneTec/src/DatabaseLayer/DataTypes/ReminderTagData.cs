/*
 * Ties a tag to a reminder through the TagGUID and ReminderGUID columns in the table named by
 * ReminderTagCrud.Instance. It implements ITagRelationshipData. ObjectId returns the same member
 * as ReminderId, so both names reach the field registered for ReminderGUID.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class ReminderTagData : RecordAbstract, ITagRelationshipData 
    {
        private DataField<Guid> _tagId = new DataField<Guid>("TagGUID");
        private DataField<Guid> _reminderId = new DataField<Guid>("ReminderGUID");

        public ReminderTagData()
        {
            this.RecordInformation.TableName = ReminderTagCrud.Instance.TableName;
        }
        protected override void InitializeFields()
        {
        }
        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>();
            _dataFields.Add(_tagId);
            _dataFields.Add(_reminderId);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((ReminderTagData)that);
        }

        protected void CloneFields(ReminderTagData that)
        {
            // Both Guid fields are replaced with clones of the fields of that.
            _tagId = that._tagId.Clone();
            _reminderId = that._reminderId.Clone();
        }

        public DataField<Guid> TagId => _tagId;

        public DataField<Guid> ReminderId => _reminderId;

        /// <summary>
        /// This returns _reminderId, the same member as ReminderId, and not a separate column.
        /// </summary>
        public DataField<Guid> ObjectId => _reminderId;
    }
}
