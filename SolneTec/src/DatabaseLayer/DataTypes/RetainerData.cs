/*
 * Maps one retainer row to ten typed fields: four decimal amounts, five GUID links to invoice,
 * client, case, company and employee, and a settled flag. The constructor takes the table name
 * from the shared RetainerCrud instance. InitializeFields creates the field objects, and
 * InitializeFieldList collects those same objects in declaration order. CloneFields swaps each
 * field for a copy taken from another retainer.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes {
    internal class RetainerData : RecordAbstract {
        public RetainerData() {
            // Reading the name from the crud instance keeps this record and its crud on one table.
            RecordInformation.TableName = RetainerCrud.Instance.TableName;
        }

        protected override void InitializeFields() {
            // Amount and AmountLeft are separate columns. Nothing in this class derives one from
            // the other, so the code that writes the record decides both values.
            _amount = new DataField<decimal>( "Amount" );
            _amountLeft = new DataField<decimal>( "AmountLeft" );
            _officeCosts = new DataField<decimal>( "OfficeCosts" );
            _vat = new DataField<decimal>( "Vat" );
            _invoiceId = new DataField<Guid>( "InvoiceGUID" );
            _clientId = new DataField<Guid>( "ClientGUID" );
            _caseId = new DataField<Guid>( "CaseGUID" );
            _companyId = new DataField<Guid>( "CompanyGUID" );
            _employeeId = new DataField<Guid>( "EmployeeGUID" );
            _isSettled = new DataField<bool>( "IsSettled" );
        }

        protected override void InitializeFieldList() {
            // The 8 is only an initial capacity; the list grows to take all ten entries. It holds
            // the references that InitializeFields assigned, so it must be built after them or it
            // contains nulls.
            _dataFields = new List<IDataField>( 8 ) {
                _amount,
                _amountLeft,
                _officeCosts,
                _vat,
                _invoiceId,
                _clientId,
                _caseId,
                _companyId,
                _employeeId,
                _isSettled
            };
        }

        protected override void CloneFields( IData that ) {
            // The cast throws InvalidCastException for any other record type; the typed overload
            // then copies the ten fields.
            CloneFields( ( RetainerData )that );
        }

        protected void CloneFields( RetainerData that ) {
            // Each line replaces one field with the Clone of the source field. A column added to
            // this class needs a line here, in InitializeFields and in InitializeFieldList.
            _amount = that._amount.Clone();
            _amountLeft = that._amountLeft.Clone();
            _officeCosts = that._officeCosts.Clone();
            _vat = that._vat.Clone();
            _invoiceId = that._invoiceId.Clone();
            _clientId = that._clientId.Clone();
            _caseId = that._caseId.Clone();
            _companyId = that._companyId.Clone();
            _employeeId = that._employeeId.Clone();
            _isSettled = that._isSettled.Clone();
        }

        /// <summary>
        /// Each property returns the field object held by this record, not a plain value, so
        /// callers read and set the column through it.
        /// </summary>
        public DataField<decimal> Amount {
            get {
                return _amount;
            }
        }

        public DataField<decimal> AmountLeft {
            get {
                return _amountLeft;
            }
        }

        public DataField<decimal> OfficeCosts {
            get {
                return _officeCosts;
            }
        }

        public DataField<decimal> Vat {
            get {
                return _vat;
            }
        }

        public DataField<Guid> InvoiceId {
            get {
                return _invoiceId;
            }
        }

        public DataField<Guid> ClientId {
            get {
                return _clientId;
            }
        }

        public DataField<Guid> CaseId {
            get {
                return _caseId;
            }
        }

        public DataField<Guid> CompanyId {
            get {
                return _companyId;
            }
        }

        public DataField<Guid> EmployeeId {
            get {
                return _employeeId;
            }
        }

        public DataField<bool> IsSettled {
            get {
                return _isSettled;
            }
        }

        private DataField<decimal> _amount;
        private DataField<decimal> _amountLeft;
        private DataField<decimal> _officeCosts;
        private DataField<decimal> _vat;
        private DataField<Guid> _invoiceId;
        private DataField<Guid> _clientId;
        private DataField<Guid> _caseId;
        private DataField<Guid> _companyId;
        private DataField<Guid> _employeeId;
        private DataField<bool> _isSettled;
    }
}
