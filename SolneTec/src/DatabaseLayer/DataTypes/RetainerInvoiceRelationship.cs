/*
 * Links an invoice to a retainer through the InvoiceGUID and RetainerGUID columns in the table
 * named by RetainerInvoiceRelationshipCrud.Instance. Both fields are created in InitializeFields
 * rather than in initializers. That method therefore has to run before InitializeFieldList
 * registers them, and before another record clones from this one.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class RetainerInvoiceRelationship : RecordAbstract
    {
        private DataField<Guid> _invoiceId;
        private DataField<Guid> _retainerId;

        public RetainerInvoiceRelationship()
        {
            this.RecordInformation.TableName = RetainerInvoiceRelationshipCrud.Instance.TableName;
        }
        protected override void InitializeFields()
        {
            // Both fields are null until this call, so InitializeFieldList only registers real
            // fields when it runs afterwards.
            _invoiceId = new DataField<Guid>("InvoiceGUID");
            _retainerId = new DataField<Guid>("RetainerGUID");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>(2);
            _dataFields.Add(_invoiceId);
            _dataFields.Add(_retainerId);
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((RetainerInvoiceRelationship)that);
        }

        /// <summary>
        /// Calls Clone() on the fields of that, so that must already have run InitializeFields.
        /// </summary>
        protected void CloneFields(RetainerInvoiceRelationship that)
        {
            _invoiceId = that._invoiceId.Clone();
            _retainerId = that._retainerId.Clone();
        }

        public DataField<Guid> InvoiceId => _invoiceId;

        public DataField<Guid> RetainerId => _retainerId;
    }
}
