/*
 * Filters invoiced disbursement rows. Reset and SetWhereClauses first run the shared base logic,
 * with the invoiced disbursement table name passed in, then handle DisbursementId, which adds a
 * DisbursementGUID equality only when it is not Guid.Empty.
 */
using Norlania.DataAccess.DataCommands;
using System;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class InvoicedDisbursementFilter : InvoicedActivityOrDisbursementFilter
    {
        public Guid DisbursementId { get; set; } = Guid.Empty;

        public InvoicedDisbursementFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            base.Reset();
            DisbursementId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            var tableName = InvoicedDisbursementCrud.Instance.TableName;

            SetWhereClauses(tableName, selectCmd);

            if(DisbursementId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + "DisbursementGUID", DisbursementId);
            }
        }
    }
}
