/*
 * Links one reminder to one invoice through a row holding their two GUIDs. It follows the same
 * steps as the other records: table name from its crud's shared instance, field creation, field
 * list and field-by-field cloning.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes {
    internal class ReminderInvoiceRelationship : RecordAbstract {
        public ReminderInvoiceRelationship() {
            // The table name comes from the shared crud instance, so record and crud agree on it.
            RecordInformation.TableName = ReminderInvoiceRelationshipCrud.Instance.TableName;
        }

        protected override void InitializeFields() {
            _invoiceId = new DataField<Guid>( "InvoiceGUID" );
            _reminderId = new DataField<Guid>( "ReminderGUID" );
        }

        protected override void InitializeFieldList() {
            // The list is built from the two objects that InitializeFields assigned, so it must
            // run after InitializeFields.
            _dataFields = new List<IDataField>( 2 ) {
                _invoiceId,
                _reminderId
            };
        }

        protected override void CloneFields( IData that ) {
            // The cast throws InvalidCastException for any other record type; the typed overload
            // then clones both ids.
            CloneFields( ( ReminderInvoiceRelationship )that );
        }

        protected void CloneFields( ReminderInvoiceRelationship that ) {
            _invoiceId = that._invoiceId.Clone();
            _reminderId = that._reminderId.Clone();
        }

        public DataField<Guid> InvoiceId {
            get {
                return _invoiceId;
            }
        }

        public DataField<Guid> ReminderId {
            get {
                return _reminderId;
            }
        }   

        private DataField<Guid> _invoiceId;
        private DataField<Guid> _reminderId;
    }
}
