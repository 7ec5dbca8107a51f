/*
 * Narrows a non-billable user query by active state and by a set of user ids. The active state has
 * three values: Unknown adds no condition and is what the constructor's Reset leaves, while True
 * or False becomes an equality on the IsActive column.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class NonBillableUserFilter : DataFilter, IDataFilter
    {
        private Trivalent _isActive;

        public NonBillableUserFilter()
        {
            Reset();
        }
        
        public override void Reset()
        {
            _isActive = Trivalent.Unknown;
            NonBillableUserIds = null;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            NonBillableUserData nonBillableUser = new NonBillableUserData();
            if (!_isActive.Equals(Trivalent.Unknown))
                selectCmd.Where.AddWhere(NonBillableUserCrud.Instance.TableName + nonBillableUser.IsActive.DatabaseField, _isActive.Equals(Trivalent.True));

            // An empty but non-null id collection still adds a condition.
            if(NonBillableUserIds != null)
                selectCmd.Where.AddWhere(NonBillableUserCrud.Instance.TableName + "GUID", NonBillableUserIds);
        }

        /// <summary>
        /// Reads Unknown as false. Assigning always picks True or False, so only Reset brings back
        /// Unknown.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive.Equals(Trivalent.True); }
            set
            {
                _isActive = (value) ? Trivalent.True : Trivalent.False;
            }
        }

        public IEnumerable<Guid> NonBillableUserIds { get; set; }

    }
}
