/*
 * Narrows a query on the client-tag table by tag id and client id. Each id that is not Guid.Empty
 * adds one equality condition. The constructor's Reset clears both, so a fresh filter matches all
 * rows.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ClientTagFilter : DataFilter, IDataFilter
    {
        private Guid _tagId;
        private Guid _clientId;

        public ClientTagFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _tagId = Guid.Empty;
            _clientId = Guid.Empty;
        }

        /// <summary>
        /// Each column name is the ClientTagCrud table name followed by the ClientTagData field's
        /// DatabaseField. The data object only provides those names.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            ClientTagData clientTag = new ClientTagData();
            string tableName = ClientTagCrud.Instance.TableName;

            if (_tagId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + clientTag.TagId.DatabaseField, _tagId);
            }

            if (_clientId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + clientTag.ClientId.DatabaseField, _clientId);
            }
        }

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        public Guid ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

    }
}
