/*
 * Links a tag to an invoice as one row with two GUID columns, TagGUID and InvoiceGUID, and takes
 * its table name from InvoiceTagCrud. It implements ITagRelationshipData by exposing the invoice
 * GUID again as ObjectId.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class InvoiceTagData : RecordAbstract, ITagRelationshipData
    {
        private DataField<Guid> _tagId = new DataField<Guid>("TagGUID");
        private DataField<Guid> _invoiceId = new DataField<Guid>("InvoiceGUID");

        public InvoiceTagData()
        {
            base.RecordInformation.TableName = InvoiceTagCrud.Instance.TableName;
        }

        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            // Only the two GUID fields are listed; ObjectId has no column of its own.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_tagId);
            _dataFields.Add(_invoiceId);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws when that is not an InvoiceTagData.
            CloneFields((InvoiceTagData) that);
        }

        protected void CloneFields(InvoiceTagData that)
        {
            _tagId = that._tagId.Clone();
            _invoiceId = that._invoiceId.Clone();
        }

        public DataField<Guid> TagId
        {
            get { return _tagId; }
        }

        public DataField<Guid> InvoiceId
        {
            get { return _invoiceId; }
        }

        /// <summary>
        /// This returns the same instance as InvoiceId, so changing either one changes both.
        /// </summary>
        public DataField<Guid> ObjectId
        {
            get { return _invoiceId; }
        }
    }
}
