/*
 * Holds one payment row for a case with a Date, a decimal Amount, a CaseGUID, a string Description
 * and a PaymentGUID, in the table named by ThirdPartyPaymentCrud.Instance. The fields are created
 * in InitializeFields, so that method has to run before InitializeFieldList registers them or
 * before another record clones from this one. The PaymentGUID field is exposed as
 * InvoicePaymentId.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;

namespace SolneTec.DatabaseLayer.DataTypes
{
    public class ThirdPartyPaymentData : RecordAbstract
    {
        private DataField<DateTime> _date;
        private DataField<decimal> _amount;
        private DataField<Guid> _caseId;
        private DataStringField _description;
        private DataField<Guid> _paymentId;

        public ThirdPartyPaymentData()
        {
            this.RecordInformation.TableName = ThirdPartyPaymentCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            // All five fields are null until this runs, so InitializeFieldList called earlier
            // would register nulls.
            _date = new DataField<DateTime>("Date");
            _amount = new DataField<decimal>("Amount");
            _caseId = new DataField<Guid>("CaseGUID");
            _description = new DataStringField("Description");
            _paymentId = new DataField<Guid>("PaymentGUID"); 
        }

        protected override void CloneFields(IData that)
        {
            CloneFields((ThirdPartyPaymentData)that);
        }

        /// <summary>
        /// Four fields of that are read through its public properties and the last through
        /// _paymentId. Each property returns its member, so all five are cloned from the same field
        /// objects either way.
        /// </summary>
        protected void CloneFields(ThirdPartyPaymentData that)
        {
            _date = that.Date.Clone();
            _amount = that.Amount.Clone();
            _caseId = that.CaseId.Clone();
            _description = that.Description.Clone();
            _paymentId = that._paymentId.Clone();
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<Norlania.DataAccess.AbstractClasses.IDataField>();
            _dataFields.Add(_date);
            _dataFields.Add(_amount);
            _dataFields.Add(_caseId);
            _dataFields.Add(_description);
            _dataFields.Add(_paymentId);
        }

        public DataField<DateTime> Date => _date;
        public DataField<decimal> Amount => _amount;
        public DataField<Guid> CaseId => _caseId;
        public DataStringField Description => _description;
        /// <summary>
        /// InvoicePaymentId exposes the field bound to the PaymentGUID column.
        /// </summary>
        public DataField<Guid> InvoicePaymentId => _paymentId;
    }
}
