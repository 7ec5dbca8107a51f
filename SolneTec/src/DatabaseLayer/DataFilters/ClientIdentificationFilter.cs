/*
 * Filters client identification rows by client id and type. Its nullable properties use null for
 * no condition, so unlike the Guid-based filters a ClientId of Guid.Empty is still applied as a
 * value.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ClientIdentificationFilter : DataFilter, IDataFilter
    {
        public ClientIdentificationFilter()
        {
            Reset();
        }

        public Guid? ClientId { get; set; }
        public int? Type { get; set; }

        public override void Reset()
        {
            ClientId = null;
            Type = null;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // Column names are fixed strings here and are not built from a CRUD table name.
            if (ClientId != null)
                selectCmd.Where.AddWhere("ClientIdentificationClientGUID", ClientId.Value);
            if (Type != null)
                selectCmd.Where.AddWhere("ClientIdentificationType", Type.Value);
        }
    }
}
