/*
 * Adds a WHERE condition on user-permission rows for the chosen UserId, or adds no condition when
 * UserId is Guid.Empty.
 */
using System;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class UserPermissionFilter : DataFilter, IDataFilter
    {
        public UserPermissionFilter()
        {
            // Reset leaves a new filter unrestricted until UserId is set.
            Reset();
        }

        public override void Reset()
        {
            UserId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            UserPermissionData data = new UserPermissionData();
            string preferredIdentifier = UserPermissionCrud.Instance.TableName;

            if (this.UserId != Guid.Empty)
            {
                // The column name is the table name joined directly to DatabaseField; this code
                // adds no separator between them.
                selectCmd.Where.AddWhere(preferredIdentifier + data.UserId.DatabaseField, UserId);
            }
        }

        public Guid UserId { get; set; }
    }
}
