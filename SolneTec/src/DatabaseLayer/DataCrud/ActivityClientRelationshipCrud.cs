/*
 * Maps ActivityClientRelationship records to the ActivityForClient table and adds a bulk update
 * that sets the billed flag for one client on a set of activities. Column names are built by
 * putting the table name in front of each field's DatabaseField, and a new relationship object is
 * created only to read those field names.
 */
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataCrud
{
    class ActivityClientRelationshipCrud : Crud<ActivityClientRelationship>
    {
        private static ActivityClientRelationshipCrud _instance;
        private ActivityClientRelationshipCrud() { }
        public static ActivityClientRelationshipCrud Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivityClientRelationshipCrud();
                }
                return _instance;
            }
        }

        public override string TableName
        {
            get { return "ActivityForClient"; }
        }

        public void MarkAsBilled(Guid clientId, ICollection<Guid> activityIds, bool value)
        {
            // A null or empty id list returns at once, so no update command is built or run.
            if (activityIds == null || activityIds.Count == 0)
            {
                return;
            }

            ActivityClientRelationship relationshipData = new ActivityClientRelationship();

            IDbUpdateCommand updateCommand = DataCommandFactory.Instance.GetUpdateDataCommand();

            updateCommand.TableName = TableName;

            updateCommand.Where.AddWhere(TableName + "IsDeleted", false);
            // Every activity id in the collection matches, but only on rows that also carry the
            // given client id and are not deleted, so links of other clients keep their billed
            // flag.
            updateCommand.Where.AddWhere(
                TableName + relationshipData.ActivityId.DatabaseField, activityIds);
            updateCommand.Where.AddWhere(
                TableName + relationshipData.ClientId.DatabaseField, clientId);

            updateCommand.AddValue(TableName + relationshipData.IsBilled.DatabaseField, value);

            updateCommand.Execute();
        }
    }
}
