/*
 * Represents one claim row of a collection case: the case and client it belongs to, invoice date
 * and due date, invoice number, description, memo, amount and a three-state paid flag.
 * InitializeFields builds the fields and presets IsPaid to Trivalent.Unknown. InitializeFieldList
 * then registers them with CaseGUID and ClientGUID first. CloneFields copies all nine fields from
 * another instance, and the properties expose the field objects.
 */
using SolneTec.DatabaseLayer.DataCrud;
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class IncassoClaimData : RecordAbstract
    {
        /// <summary>
        /// Every field is null until InitializeFields runs, and both the field list and the
        /// properties depend on that call having happened.
        /// </summary>
        DataField<Guid> _incassoClaimsCaseId;
        DataField<DateTime> _incassoClaimsInvoiceDate;
        DataField<DateTime> _incassoClaimsDueDate;
        DataStringField _incassoClaimsInvoiceNumber;
        DataStringField _incassoClaimsDescription;
        DataStringField _incassoClaimsMemo;
        DataField<decimal> _incassoClaimsAmount;
        /// <summary>
        /// The type is Trivalent rather than bool, so the flag can hold Trivalent.Unknown.
        /// </summary>
        DataField<Trivalent> _incassoClaimsIsPaid;
        DataField<Guid> _incassoClaimsClientId;


        public IncassoClaimData ()
        {
            RecordInformation.TableName = IncassoClaimCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            _incassoClaimsCaseId = new DataField<Guid>( "CaseGUID");
            _incassoClaimsClientId = new DataField<Guid>( "ClientGUID");
            // The invoice date is stored under the name Date, not InvoiceDate.
            _incassoClaimsInvoiceDate = new DataField<DateTime>( "Date" );
            _incassoClaimsDueDate = new DataField<DateTime>( "DueDate" );
            _incassoClaimsInvoiceNumber = new DataStringField( "InvoiceNumber" );
            _incassoClaimsDescription = new DataStringField( "Description" );
            _incassoClaimsMemo = new DataStringField( "Memo" );
            _incassoClaimsAmount = new DataField<decimal>( "Amount" );
            _incassoClaimsIsPaid = new DataField<Trivalent>( "IsPaid" );
            // A new claim starts at Unknown instead of the enum's default, so its paid status
            // reads as Unknown until something sets it.
            _incassoClaimsIsPaid.Value = Trivalent.Unknown;
            
        }

        protected override void InitializeFieldList()
        {
            // Both Guid fields go in first, and the rest follow the order in which they are
            // declared.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_incassoClaimsCaseId );
            _dataFields.Add( _incassoClaimsClientId );
            _dataFields.Add( _incassoClaimsInvoiceDate );
            _dataFields.Add( _incassoClaimsDueDate );
            _dataFields.Add( _incassoClaimsInvoiceNumber );
            _dataFields.Add( _incassoClaimsDescription );
            _dataFields.Add( _incassoClaimsMemo );
            _dataFields.Add( _incassoClaimsAmount );
            _dataFields.Add( _incassoClaimsIsPaid );
        }

        protected override void CloneFields(IData that)
        {
            CloneFields( (IncassoClaimData) that );
        }

        /// <summary>
        /// The copy order differs from the list order, which does not matter here because each
        /// assignment stands alone.
        /// </summary>
        protected void CloneFields ( IncassoClaimData that )
        {
            _incassoClaimsCaseId = that._incassoClaimsCaseId.Clone();
            _incassoClaimsInvoiceDate = that._incassoClaimsInvoiceDate.Clone();
            _incassoClaimsDueDate = that._incassoClaimsDueDate.Clone();
            _incassoClaimsInvoiceNumber = that._incassoClaimsInvoiceNumber.Clone();
            _incassoClaimsDescription = that._incassoClaimsDescription.Clone();
            _incassoClaimsMemo = that._incassoClaimsMemo.Clone();
            _incassoClaimsAmount = that._incassoClaimsAmount.Clone();
            _incassoClaimsIsPaid = that._incassoClaimsIsPaid.Clone();
            _incassoClaimsClientId = that._incassoClaimsClientId.Clone ();
        }

        public DataField<Guid> IncassoClaimsCaseId
        {
            get { return _incassoClaimsCaseId; }
        }

        public DataField<DateTime> IncassoClaimsInvoiceDate
        {
            get { return _incassoClaimsInvoiceDate; }
        }

        public DataField<DateTime> IncassoClaimsDueDate
        {
            get { return _incassoClaimsDueDate; }
        }       

        public DataStringField IncassoClaimsInvoiceNumber
        {
            get { return _incassoClaimsInvoiceNumber; }
        }

        public DataStringField IncassoClaimsDescription
        {
            get { return _incassoClaimsDescription; }
        }

        public DataStringField IncassoClaimsMemo
        { 
            get {return _incassoClaimsMemo;}
        }

        /// <summary>
        /// The amount is a decimal, so values keep exact decimal fractions without binary rounding.
        /// </summary>
        public DataField<decimal> IncassoClaimsAmount
        {
            get { return _incassoClaimsAmount; }
        }

        public DataField<Trivalent> IncassoClaimsIsPaid
        {
            get { return _incassoClaimsIsPaid; }
        }


        /// <summary>
        /// Returns the client Guid field, which is stored under ClientGUID.
        /// </summary>
        public DataField<Guid> IncassoClaimsClientId
        {
            get { return _incassoClaimsClientId; }        
        }

    }
}
