/*
 * Describes one fixed turnover row that belongs to an invoice and a case. It holds a description,
 * an amount, VAT and office cost percentages, a turnover type, a retainer key, a credited flag,
 * the keys of a debet row and its invoice, and a distribution string. Unlike the other record
 * types here, it creates its twelve field objects in field initializers, so InitializeFields is
 * empty and InitializeFieldList only gathers them. It implements IInvoicedItemData, and
 * CloneFields replaces every field with a clone from another record of this type.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    /// <summary>
    /// The data type of a record in the table of <see cref="FixedTurnoverCrud"/>.
    /// </summary>
    class FixedTurnoverData
        : RecordAbstract, IInvoicedItemData
    {
        /// <summary>
        /// Field initializers run before the base constructor, so all twelve field objects already
        /// exist before any base-class constructor code runs, whichever hooks that code calls.
        /// </summary>
        private DataField<Guid> _invoiceId = new DataField<Guid>("InvoiceGUID");
        private DataField<Guid> _caseId = new DataField<Guid>("CaseGUID");
        private DataStringField _description = new DataStringField("Description");
        private DataField<decimal> _amount = new DataField<decimal>("Amount");
        /// <summary>
        /// The VAT column here is named Vat, while the invoice line table names its VAT column
        /// VatPercentage.
        /// </summary>
        private DataField<decimal> _vatPercentage = new DataField<decimal>("Vat");
        private DataField<decimal> _officeCostsPercentage = new DataField<decimal>("OfficeCosts");
        private DataField<TurnoverType> _type = new DataField<TurnoverType>("Type");
        private DataField<Guid> _retainerId = new DataField<Guid>("RetainerGUID");
        private DataField<bool> _isCredited = new DataField<bool>("IsCredited");
        private DataField<Guid> _debetId = new DataField<Guid>("DebetGUID");
        private DataField<Guid> _debetInvoiceId = new DataField<Guid>("DebetInvoiceGUID");
        private DataStringField _distribution = new DataStringField("Distribution");

        /// <remarks>
        /// Default constructor for a data record.
        /// </remarks>
        public FixedTurnoverData()
            : base()
        {
            RecordInformation.TableName = FixedTurnoverCrud.Instance.TableName;
        }

        /// <summary>
        /// Left empty because every field is already created where it is declared.
        /// </summary>
        protected override void InitializeFields()
        {
        }

        protected override void InitializeFieldList()
        {
            // No initial capacity is given; the list holds all twelve fields in the order written
            // here.
            _dataFields = new List<IDataField>()
            {
                _invoiceId, _caseId, _description, _amount,
                _vatPercentage, _officeCostsPercentage,
                _type, _retainerId, _isCredited, _debetId,
                _debetInvoiceId, _distribution
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException unless the other record is a FixedTurnoverData.
            CloneFields((FixedTurnoverData)that);
        }

        protected void CloneFields(FixedTurnoverData that)
        {
            _invoiceId = that._invoiceId.Clone();
            _caseId = that._caseId.Clone();
            _description = that._description.Clone();
            _amount = that._amount.Clone();
            _vatPercentage = that._vatPercentage.Clone();
            _officeCostsPercentage = that._officeCostsPercentage.Clone();
            _type = that._type.Clone();
            _retainerId = that._retainerId.Clone();
            _isCredited = that._isCredited.Clone();
            _debetId = that._debetId.Clone();
            _debetInvoiceId = that._debetInvoiceId.Clone();
            _distribution = that._distribution.Clone();
        }

        public DataField<Guid> InvoiceId
        {
            get { return _invoiceId; }
        }
        public DataField<Guid> CaseId
        {
            get { return _caseId; }
        }
        public DataStringField Description
        {
            get { return _description; }
        }
        public DataField<decimal> Amount
        {
            get { return _amount; }
        }
        /// <summary>
        /// The property name OfficeCostPercentage is singular, but it returns the
        /// _officeCostsPercentage field, whose column is OfficeCosts.
        /// </summary>
        public DataField<decimal> OfficeCostPercentage
        {
            get { return _officeCostsPercentage; }
        }
        public DataField<decimal> VatPercentage
        {
            get { return _vatPercentage; }
        }
        public DataField<TurnoverType> Type
        {
            get { return _type; }
        }
        public DataField<Guid> RetainerId
        {
            get { return _retainerId; }
        }
        public DataField<bool> IsCredited
        {
            get { return _isCredited; }
        }
        public DataField<Guid> DebetId
        {
            get { return _debetId; }
        }
        public DataField<Guid> DebetInvoiceId
        {
            get { return _debetInvoiceId; }
        }
        public DataStringField Distribution
        {
            get { return _distribution; }
        }
    }
}
