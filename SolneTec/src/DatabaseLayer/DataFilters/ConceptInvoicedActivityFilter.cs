/*
 * Restricts a query on the concept-invoiced-activity relationship table by invoice id, invoiced
 * activity id or both. Each non-empty id becomes one equality condition on a column named from the
 * ConceptInvoicedActivityCrud table name plus the relationship field's DatabaseField. Empty ids
 * add nothing.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ConceptInvoicedActivityFilter : DataFilter, IDataFilter
    {
        /// <summary>
        /// The initializers and the constructor's call to Reset both leave the ids at Guid.Empty,
        /// so a new filter matches every row.
        /// </summary>
        private Guid _invoiceId = Guid.Empty;
        private Guid _invoicedActivityId = Guid.Empty;

        public ConceptInvoicedActivityFilter()
        {
            Reset();
        }     

        public override void Reset()
        {
            _invoiceId = Guid.Empty;
            _invoicedActivityId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // Instantiated only to read field names; no data is loaded.
            ConceptInvoicedActivityRelationship conceptInvoicedActivityData = new ConceptInvoicedActivityRelationship();
            string tableName = ConceptInvoicedActivityCrud.Instance.TableName;

            if (_invoiceId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + conceptInvoicedActivityData.InvoiceId.DatabaseField, _invoiceId);
            }
            if (_invoicedActivityId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + conceptInvoicedActivityData.InvoicedActivityId.DatabaseField, _invoicedActivityId);
            }
        }

        public Guid InvoiceId
        {
            get { return _invoiceId; }
            set { _invoiceId = value; }
        }

        public Guid InvoicedActivityId
        {
            get { return _invoicedActivityId; }
            set { _invoicedActivityId = value; }
        }

    }
}
