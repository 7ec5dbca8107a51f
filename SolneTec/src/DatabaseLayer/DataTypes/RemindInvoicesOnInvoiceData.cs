/*
 * Links a reminder invoice to an invoice it refers to, together with an amount, as a row of its
 * own table. The three fields are created by their initializers, registered in InitializeFieldList
 * and copied from another instance in CloneFields.
 */
using SolneTec.DatabaseLayer.DataCrud;
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class RemindInvoicesOnInvoiceData : RecordAbstract
    {
        DataField < Guid > _reminderInvoiceId = new DataField< Guid > ( "ReminderInvoiceGUID" );
        DataField < Guid > _onInvoiceId = new DataField< Guid > ( "OnInvoiceGUID" );
        DataField < decimal > _amount = new DataField< decimal > ( "Amount"  );

        public RemindInvoicesOnInvoiceData()
        {
            // The table name comes from the CRUD class named after this record.
            RecordInformation.TableName = RemindInvoicesOnInvoiceCrud.Instance.TableName;;
        }
        
        protected override void InitializeFields()
        {
        }
        
        protected override void InitializeFieldList()
        {
            // No capacity is given here, so the list grows as the three fields are added.
            _dataFields = new List<IDataField>();
            
            _dataFields.Add( _reminderInvoiceId );
            _dataFields.Add( _onInvoiceId);
            _dataFields.Add( _amount );
        }
        
        /// <summary>
        /// Throws InvalidCastException if the argument is a different record type.
        /// </summary>
        protected override void CloneFields (IData that)
        {
            CloneFields( (RemindInvoicesOnInvoiceData) that );
        }
        
        protected void CloneFields ( RemindInvoicesOnInvoiceData that )
        {
            _reminderInvoiceId = that._reminderInvoiceId.Clone();
            _onInvoiceId = that._onInvoiceId.Clone();
            _amount = that._amount.Clone();
        }
        
        public DataField<Guid> ReminderInvoiceId
        {
            get { return _reminderInvoiceId; }
        }
        
        public DataField<Guid> OnInvoiceId
        {
            get { return _onInvoiceId; }
        }
        
        /// <summary>
        /// Callers change the stored amount by setting the value on the returned field.
        /// </summary>
        public DataField<decimal> Amount
        {
            get { return _amount; }
        }
    }
}
