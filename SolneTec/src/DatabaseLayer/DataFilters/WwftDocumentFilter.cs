/*
 * Restricts document queries to one client. When ClientId is Guid.Empty, which is the value after
 * construction or Reset, no clause is added. Any other ClientId adds one equality clause on the
 * table's ClientId column, named from the WwftDocumentCrud table name.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    internal class WwftDocumentFilter : DataFilter, IDataFilter
    {
        public WwftDocumentFilter()
        {
            Reset();
        }
        public override void Reset()
        {
            _clientId = Guid.Empty;
        }
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            var table = new WwftDocumentData();
            string tableName = WwftDocumentCrud.Instance.TableName;
            if (_clientId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + table.ClientId.DatabaseField, _clientId);
            }
        }
        public Guid ClientId { get => _clientId; set => _clientId = value; }

        private Guid _clientId;
    }
}
