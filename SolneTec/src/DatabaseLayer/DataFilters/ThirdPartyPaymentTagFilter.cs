/*
 * Narrows a query on the escrow account tag table by tag id and payment id. The table and column
 * names come from EscrowAccountTagCrud and EscrowAccountTagData, and PaymentId is matched against
 * that data's PaymentId field. An id of Guid.Empty, as set by the constructor's Reset, adds no
 * condition.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ThirdPartyPaymentTagFilter : DataFilter, IDataFilter
    {
        private Guid _tagId;
        private Guid _paymentId;

        public ThirdPartyPaymentTagFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _tagId = Guid.Empty;
            _paymentId = Guid.Empty;
        }

        /// <summary>
        /// Each column name is the table name followed by the field's DatabaseField. The data
        /// object is created only to read those names.
        /// </summary>
        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            EscrowAccountTagData accountTag = new EscrowAccountTagData();
            string tableName = EscrowAccountTagCrud.Instance.TableName;

            if (_tagId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + accountTag.TagId.DatabaseField, _tagId);
            }

            if (_paymentId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + accountTag.PaymentId.DatabaseField, _paymentId);
            }
        }

        public Guid TagId
        {
            get { return _tagId; }
            set { _tagId = value; }
        }

        public Guid PaymentId
        {
            get { return _paymentId; }
            set { _paymentId = value; }
        }

    }
}
