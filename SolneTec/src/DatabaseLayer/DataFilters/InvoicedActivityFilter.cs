/*
 * Filters invoiced activity rows. Reset and SetWhereClauses first run the shared base logic, with
 * the invoiced activity table name passed in, then handle ActivityId, which adds an ActivityGUID
 * equality only when it is not Guid.Empty.
 */
using Norlania.DataAccess.DataCommands;
using System;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class InvoicedActivityFilter : InvoicedActivityOrDisbursementFilter 
    {
        public Guid ActivityId { get; set; } = Guid.Empty;

        public InvoicedActivityFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            base.Reset();
            ActivityId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            var tableName = InvoicedActivityCrud.Instance.TableName;

            SetWhereClauses(tableName, selectCmd);

            if (ActivityId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + "ActivityGUID", ActivityId);
            }
        }
    }
}
