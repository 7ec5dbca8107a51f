/*
 * Restricts a query on the concept-invoiced-disbursement relationship table by invoice id,
 * invoiced disbursement id or both. Every id other than Guid.Empty adds one equality condition.
 * Column names come from the ConceptInvoicedDisbursementCrud table name joined with the
 * relationship's field DatabaseField values.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    public class ConceptInvoicedDisbursementFilter : DataFilter, IDataFilter
    {
        /// <summary>
        /// Both ids start at Guid.Empty through these initializers and again through the
        /// constructor's Reset, so a new filter adds no clauses.
        /// </summary>
        private Guid _invoiceId = Guid.Empty;
        private Guid _invoicedDisbursementId = Guid.Empty;

        public ConceptInvoicedDisbursementFilter()
        {
            Reset();
        }     

        public override void Reset()
        {
            _invoiceId = Guid.Empty;
            _invoicedDisbursementId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            // The relationship object exists here only to supply the DatabaseField of each column.
            ConceptInvoicedDisbursementRelationship conceptInvoicedDisbursementData = new ConceptInvoicedDisbursementRelationship();
            string tableName = ConceptInvoicedDisbursementCrud.Instance.TableName;

            if (_invoiceId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + conceptInvoicedDisbursementData.InvoiceId.DatabaseField, _invoiceId);
            }

            if (_invoicedDisbursementId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName + conceptInvoicedDisbursementData.InvoicedDisbursementId.DatabaseField, _invoicedDisbursementId);
            }
        }

        public Guid InvoiceId
        {
            get { return _invoiceId; }
            set { _invoiceId = value; }
        }

        public Guid InvoicedDisbursementId
        {
            get { return _invoicedDisbursementId; }
            set { _invoicedDisbursementId = value; }
        }

    }
}
