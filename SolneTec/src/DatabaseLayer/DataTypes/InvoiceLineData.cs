/*
 * Describes one line of an invoice: the invoice key, a description, an amount, a VAT percentage, a
 * line type, a byte sort position and a retainer key. The constructor takes the table name from
 * InvoiceLineCrud. InitializeFields creates the seven column fields, InitializeFieldList gathers
 * them into _dataFields, and CloneFields copies each one from another line.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="InvoiceLineCrud"/>.
    /// </summary>
    class InvoiceLineData
        : RecordAbstract
    {
        private DataField<Guid> _invoiceId;
        private DataStringField _description;
        private DataField<decimal> _amount;
        private DataField<decimal> _vatPercentage;
        private DataField<LineType> _type;
        /// <summary>
        /// A byte holds values 0 to 255, so this field can hold at most 256 distinct positions.
        /// </summary>
        private DataField<byte> _order;
        private DataField<Guid> _retainerId;

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public InvoiceLineData()
            : base()
        {
            RecordInformation.TableName = InvoiceLineCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _invoiceId = new DataField<Guid>("InvoiceGUID");
            _description = new DataStringField("Description");
            _amount = new DataField<decimal>("Amount");
            _vatPercentage = new DataField<decimal>("VatPercentage");
            _type = new DataField<LineType>("Type");
            _order = new DataField<byte>("Order");
            _retainerId = new DataField<Guid>("RetainerGUID");
        }

        protected override void InitializeFieldList()
        {
            // The capacity of 13 is only the list's starting size; the list holds the seven fields
            // in the order written here.
            _dataFields = new List<IDataField>(13)
            {
                _invoiceId, _description, _amount, _vatPercentage,
                _type, _order, _retainerId
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when the other record is not an
            // InvoiceLineData.
            CloneFields((InvoiceLineData)that);
        }

        protected void CloneFields(InvoiceLineData that)
        {
            _invoiceId = that._invoiceId.Clone();
            _description = that._description.Clone();
            _amount = that._amount.Clone();
            _vatPercentage = that._vatPercentage.Clone();
            _type = that._type.Clone();
            _order = that._order.Clone();
            _retainerId = that._retainerId.Clone();
        }

        public DataField<Guid> InvoiceId
        {
            get { return _invoiceId; }
        }
        public DataStringField Description
        {
            get { return _description; }
        }
        public DataField<decimal> Amount
        {
            get { return _amount; }
        }
        public DataField<decimal> VatPercentage
        {
            get { return _vatPercentage; }
        }
        public DataField<LineType> Type
        {
            get { return _type; }
        }
        /// <summary>
        /// Order exposes the byte field directly, so callers read and write positions as byte
        /// values.
        /// </summary>
        public DataField<byte> Order
        {
            get { return _order; }
        }
        public DataField<Guid> RetainerId
        {
            get { return _retainerId; }
        }
    }
}
