/*
 * Holds one payment record as named data fields, tied to the table name from PaymentCrud. These
 * members are not created at declaration, so they start null until InitializeFields creates them.
 * InitializeFieldList then puts them into _dataFields, and CloneFields replaces them with clones
 * of another payment's fields. The list stores whatever objects the members hold at the moment it
 * runs. It therefore holds real field objects only if InitializeFields has already run.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal partial class PaymentData : RecordAbstract
    {
        #region Fields

        private DataField<DateTime> _date;

        private DataField<decimal> _amount;

        private DataField<Guid> _invoiceId;

        private DataField<Guid> _creditId;

        private DataField<PaymentType> _type;

        private DataField<bool> _isVisibleOnInvoice;

        private DataStringField _memo;

        private DataField<Guid> _caseId;
        #endregion

        #region Constructor

        /// <summary>
        ///   Standard constructor, sets the table name
        /// </summary>
        public PaymentData()
        {
            // Reads the payment table name from the PaymentCrud singleton.
            RecordInformation.TableName = PaymentCrud.Instance.TableName;
        }

        #endregion

        #region Implementation of AbstractClass
        /// <summary>
        ///   Initialize the field list
        /// </summary>
        protected override void InitializeFieldList()
        {
            // The 4 is only the starting capacity; the list grows to take all eight fields added
            // below.
            _dataFields = new List< IDataField >( 4 );

            _dataFields.Add( _date );
            _dataFields.Add( _amount );
            _dataFields.Add( _invoiceId );
            _dataFields.Add( _creditId );
            _dataFields.Add( _type );
            _dataFields.Add( _isVisibleOnInvoice );
            _dataFields.Add( _memo );
            _dataFields.Add( _caseId );
        }

        /// <summary>
        ///   Initialize the fields
        /// </summary>
        protected override void InitializeFields()
        {
            // Creates every field with its column name. Several member names differ from their
            // columns: _invoiceId maps to InvoiceGUID, _creditId to CreditInvoiceGUID,
            // _isVisibleOnInvoice to VisibleOnInvoice and _caseId to CaseGUID.
            _date = new DataField<DateTime>(
                "Date"
            );
            _amount = new DataField<decimal>(
                "Amount"
            );
            _invoiceId = new DataField<Guid>(
                "InvoiceGUID"
            );
            _creditId = new DataField<Guid>(
                "CreditInvoiceGUID"
            );
            _type = new DataField<PaymentType>(
                "Type"
            );
            _isVisibleOnInvoice = new DataField<bool>(
                "VisibleOnInvoice"
            );
            _memo = new DataStringField(
                "Memo"
            );
            _caseId = new DataField<Guid>(
                "CaseGUID"
            );
        }
        #endregion

        #region Implementation of IData
        /// <summary>
        ///   Clones the fields from the given instance to this instance
        /// </summary>
        /// <param name="that">The instance to clone the fields from</param>
        protected override void CloneFields( IData that )
        {
            // Casts to PaymentData and forwards to the typed overload. Any other IData class
            // throws InvalidCastException.
            CloneFields( ( PaymentData ) that );
        }

        /// <summary>
        ///   Copies every field of the given payment into this payment
        /// </summary>
        /// <param name="that">The payment to copy from</param>
        protected void CloneFields( PaymentData that )
        {
            // Replaces each member with the result of the other payment's Clone. A null argument
            // throws NullReferenceException at the first read.
            _date = that._date.Clone();
            _amount = that._amount.Clone();
            _invoiceId = that._invoiceId.Clone();
            _creditId = that._creditId.Clone();
            _type = that._type.Clone();
            _isVisibleOnInvoice = that._isVisibleOnInvoice.Clone();
            _memo = that._memo.Clone();
            _caseId = that._caseId.Clone();
        }
        #endregion
    }
}
