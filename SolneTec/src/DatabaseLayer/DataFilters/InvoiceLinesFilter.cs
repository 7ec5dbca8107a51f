/*
 * Restricts invoice lines to those of one invoice. When InvoiceId is Guid.Empty, its value after
 * Reset and construction, no condition is added.
 */
using System;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
    class InvoiceLinesFilter : DataFilter, IDataFilter
    {
        private Guid _invoiceId;

        public InvoiceLinesFilter()
        {
            Reset();
        }

        public override void Reset()
        {
            _invoiceId = Guid.Empty;
        }

        public override void SetWhereClauses(IDbWhereClause selectCmd)
        {
            InvoiceLineData invoiceLineData= new InvoiceLineData();
            string tableName=InvoiceLineCrud.Instance.TableName;
            // Guid.Empty skips the condition instead of matching lines whose invoice id is empty.
            if(_invoiceId != Guid.Empty)
            {
                selectCmd.Where.AddWhere(tableName+invoiceLineData.InvoiceId.DatabaseField, _invoiceId);
            }
        }

        public Guid InvoiceId
        {
            get { return _invoiceId; }
            set { _invoiceId = value; }
        }
    }
}
