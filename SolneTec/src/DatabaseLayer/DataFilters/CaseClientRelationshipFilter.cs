/*
 * Adds WHERE conditions on the case-client relationship table from four optional criteria: client,
 * case, contact person and role. Each criterion is set through a property, and it is added only
 * when it differs from the value Reset gives it. The constructor calls Reset, so a new filter adds
 * no conditions.
 */
using System;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class CaseClientRelationshipFilter : DataFilter, IDataFilter
    {
        private Guid _caseId;

        private Guid _clientId;

        private Guid _contactPersonId;

        /// <summary>
        /// -1 means no role filter. Any value of 0 or more filters by role, so ClientRole = 0 adds
        /// Role = 0.
        /// </summary>
        private int _roleNumber;

        public CaseClientRelationshipFilter()
        {
            Reset();
        }

        /// <summary>
        /// Guid.Empty and -1 are the exact values SetWhereClauses treats as unset.
        /// </summary>
        public override void Reset()
        {
            _caseId = Guid.Empty;
            _clientId = Guid.Empty;
            _contactPersonId = Guid.Empty;
            _roleNumber = -1;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            CaseClientRelationship caseClientRelationship = new CaseClientRelationship();
            string tableName = CaseClientRelationshipCrud.Instance.TableName;

            if (_clientId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + caseClientRelationship.ClientId.DatabaseField, _clientId);
            }
            if (_caseId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + caseClientRelationship.CaseId.DatabaseField, _caseId);
            }
            if (_contactPersonId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + caseClientRelationship.ContactPersonId.DatabaseField, _contactPersonId);
            }
            // The test is >= 0, not != -1, so any negative role also disables the role condition.
            if (_roleNumber >= 0)
            {
                selectCmd.Where.AddWhere(tableName + caseClientRelationship.Role.DatabaseField, _roleNumber);
            }
        }

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }
        public Guid ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }
        public Guid ContactPersonId
        {
            get { return _contactPersonId; }
            set { _contactPersonId = value; }
        }

        /// <summary>
        /// Reads and writes _roleNumber, the field the role condition is built from.
        /// </summary>
        public int ClientRole
        {
            get { return _roleNumber; }
            set { _roleNumber = value; }
        }
    }
}
