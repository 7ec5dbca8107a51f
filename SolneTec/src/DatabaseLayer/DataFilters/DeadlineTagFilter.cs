/*
 * Narrows a query on the deadline-tag table by tag id and deadline id. An id of Guid.Empty is
 * skipped, and the constructor's Reset sets both ids that way, so a new filter selects everything
 * until an id is assigned.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class DeadlineTagFilter : DataFilter, IDataFilter
    {
        private Guid _tagId;
        private Guid _deadlineId;

        public DeadlineTagFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _tagId = Guid.Empty;
            _deadlineId = Guid.Empty;
        }

        /// <summary>
        /// Each column is the DeadlineTagCrud table name plus the DeadlineTagData field's
        /// DatabaseField. The data object is built only to read those names.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            DeadlineTagData deadlineTag = new DeadlineTagData();
            string tableName = DeadlineTagCrud.Instance.TableName;

            if (_tagId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + deadlineTag.TagId.DatabaseField, _tagId);
            }

            if (_deadlineId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + deadlineTag.DeadlineId.DatabaseField, _deadlineId);
            }
        }

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        public Guid DeadlineId
        {
            get { return _deadlineId; }
            set { _deadlineId = value; }
        }

    }
}
