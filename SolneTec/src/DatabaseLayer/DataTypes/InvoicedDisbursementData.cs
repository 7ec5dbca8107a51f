/*
 * Maps one invoiced disbursement line to its database columns, in the same way as the activity
 * record. Fields are built with their column names, gathered into _dataFields and exposed as the
 * field objects themselves. The table name comes from InvoicedDisbursementCrud's singleton. Unlike
 * activity lines, it holds no rate, duration or travel data, and it carries an amount invoiced so
 * far.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class InvoicedDisbursementData : RecordAbstract, IInvoicedActivityOrDisbursementData
    {
        private DataField<Guid> _invoiceId;    //Invoice Guid being charged
        private DataField<DateTime> _date;     //Date of disbursement or activity
        private DataStringField _description;  //Description of activity or disbursement

        private DataField<Decimal> _amount;    //Amount charged
        private DataField<Decimal> _vatPercentage; //VAT percentage at the time of invoice
        private DataField<decimal> _clientFactor;  // client factor at the time of the invoice   
        private DataField<Guid> _disbursementId;   //DisbursementGUID
        private DataField<Guid> _caseId;           //CaseGUID   
        private DataField<Decimal> _invoicedAmount; //total amount invoiced thus far
        /// <summary>
        /// Created in its declaration rather than in InitializeFields. C# runs field initializers
        /// before the base constructor, so this field exists before any initialization method runs.
        /// </summary>
        private DataField<bool> _isCredited = new DataField<bool>("IsCredited");
        private DataField<Guid> _debetInvoiceId;

        public InvoicedDisbursementData()
        {
            RecordInformation.TableName = InvoicedDisbursementCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _invoiceId = new DataField<Guid>("InvoiceGUID");
            _date = new DataField<DateTime>("Date");
            _description = new DataStringField("Description");
            _amount = new DataField<Decimal>("Amount");
            // Bound to VatPercentage, whereas the activity record binds VAT to a column named Vat.
            _vatPercentage = new DataField<Decimal>("VatPercentage");
            _clientFactor = new DataField<Decimal>("ClientFactor");
            _disbursementId = new DataField<Guid>("DisbursementGUID");
            _caseId = new DataField<Guid>("CaseGUID");
            _invoicedAmount = new DataField<decimal>("InvoicedAmount");
            _debetInvoiceId = new DataField<Guid>("DebetInvoiceGUID");
        }

        protected override void InitializeFieldList()
        {
            // Includes _isCredited, which is the instance created at its declaration because
            // InitializeFields does not build it.
            _dataFields = new List<IDataField>(9)
            {
                _invoiceId,
                _date,
                _description,
                _amount,
                _vatPercentage,
                _clientFactor,
                _disbursementId,
                _caseId,
                _invoicedAmount,
                _isCredited,
                _debetInvoiceId
            };
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException when that is not an InvoicedDisbursementData.
            CloneFields((InvoicedDisbursementData)that);
        }

        protected void CloneFields(InvoicedDisbursementData that)
        {
            _invoiceId = that._invoiceId.Clone();
            _date = that._date.Clone();
            _description = that._description.Clone();
            _amount = that._amount.Clone();
            _vatPercentage = that._vatPercentage.Clone();
            _clientFactor = that._clientFactor.Clone();
            _disbursementId = that._disbursementId.Clone();
            _caseId = that._caseId.Clone();
            _invoicedAmount = that._invoicedAmount.Clone();
            // After this line, the instance created at the declaration is no longer referenced by
            // this field; it holds the clone from that.
            _isCredited = that._isCredited.Clone();
            _debetInvoiceId = that._debetInvoiceId.Clone();
        }


        #region Properties
        public DataField<Guid> InvoiceId => _invoiceId;
        public DataField<DateTime> Date => _date;
        public DataStringField Description => _description;
        public DataField<decimal> Amount => _amount;
        public DataField<decimal> VatPercentage => _vatPercentage;
        public DataField<decimal> ClientFactor => _clientFactor;
        /// <summary>
        /// The property is AmountInvoiced, but the field and column are named InvoicedAmount.
        /// </summary>
        public DataField<decimal> AmountInvoiced => _invoicedAmount;
        public DataField<Guid> DisbursementId => _disbursementId;
        /// <summary>
        /// ItemId returns the same field as DisbursementId, so both names map to the
        /// DisbursementGUID column.
        /// </summary>
        public DataField<Guid> ItemId => _disbursementId;
        public DataField<Guid> CaseId => _caseId;
        public DataField<bool> IsCredited => _isCredited;
        public DataField<Guid> DebetInvoiceId => _debetInvoiceId;
        #endregion Properties
    }
}
