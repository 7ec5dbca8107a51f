/*
 * Narrows a query on the incasso claim table to one case when CaseId is set. Guid.Empty, which the
 * constructor's Reset assigns, adds no condition.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class IncassoClaimFilter : DataFilter, IDataFilter
    {
        private Guid _caseId;

        public IncassoClaimFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _caseId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            IncassoClaimData incassoClaim = new IncassoClaimData();
            string incassoClaimTableName = IncassoClaimCrud.Instance.TableName;

            if (_caseId != Guid.Empty)
            {
                // The column is the IncassoClaimCrud table name plus the DatabaseField of
                // IncassoClaimsCaseId.
                selectCmd.Where.AddWhere(
                    incassoClaimTableName + incassoClaim.IncassoClaimsCaseId.DatabaseField,
                    _caseId);
            }
        }

        public Guid CaseId
        {
            get { return _caseId; }
            set { _caseId = value; }
        }

    }
}
