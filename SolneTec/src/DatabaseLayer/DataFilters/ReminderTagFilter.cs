/*
 * Narrows reminder-tag link queries by tag, by reminder, or by both. SetWhereClauses adds one
 * condition for each non-empty id. After construction or Reset both ids are Guid.Empty and the
 * filter adds nothing.
 */
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataFilters
{
    /// <summary>
    /// Summary description for ReminderTagFilter.
    /// </summary>
    public class ReminderTagFilter : DataFilter, IDataFilter
    {
        #region Private fields

        Guid _tagId;
        Guid _reminderId;

        #endregion

        #region Public properties

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        public Guid ReminderId
        {
            get { return _reminderId; }
            set { _reminderId = value; }
        }

        #endregion

        #region Constructor

        public ReminderTagFilter() : base()
        {
            this.Reset();
        }

        #endregion

        #region Public methods

        public override void Reset()
        {
            _tagId = Guid.Empty;
            _reminderId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // Instantiated only to read column names, each appended to the table name taken from
            // the crud singleton.
            ReminderTagData dummyData = new ReminderTagData();

            string tableName = ReminderTagCrud.Instance.TableName;

            // Tag.
            if (_tagId != Guid.Empty)
            {
                // When both ids are set, both conditions are added, which narrows the result to
                // the single tag-reminder pair.
                selectCmd.Where.AddWhere(tableName + dummyData.TagId.DatabaseField, _tagId);
            }

            // Reminder.
            if (_reminderId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + dummyData.ReminderId.DatabaseField, _reminderId);
            }
        }

        #endregion
    }
}
