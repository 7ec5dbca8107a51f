/*
 * Narrows a query on the activity-tag table by tag id, activity id or both. Guid.Empty means no
 * condition. The constructor calls Reset, so a new filter adds no clauses and matches every row,
 * and setting both ids adds both conditions.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ActivityTagFilter : DataFilter, IDataFilter
    {
        private Guid _tagId;
        private Guid _activityId;

        public ActivityTagFilter()
        {
            Reset();
        }     

        public override void Reset()
        {
            _tagId = Guid.Empty;
            _activityId = Guid.Empty;
        }

        /// <summary>
        /// Each column name is the CRUD table name followed by the field's DatabaseField. The
        /// ActivityTagData instance is created only to read those field names.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            ActivityTagData activityTag = new ActivityTagData();
            string tableName = ActivityTagCrud.Instance.TableName;

            if (_tagId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + activityTag.TagId.DatabaseField, _tagId);
            }

            if (_activityId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + activityTag.ActivityId.DatabaseField, _activityId);
            }
        }

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        public Guid ActivityId
        {
            get { return _activityId; }
            set { _activityId = value; }
        }

    }
}
