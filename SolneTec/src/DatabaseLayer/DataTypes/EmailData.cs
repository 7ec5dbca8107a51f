/*
 * Holds one outgoing e-mail record: recipients, subject, body with an HTML flag, up to three
 * attachment strings, and links to an invoice and a reminder by Guid. Every field is created by
 * its initializer, so InitializeFields is left empty and InitializeFieldList only registers
 * objects that already exist. CloneFields copies each of the eleven fields from another EmailData.
 * The properties expose the field objects, so callers read and write values through them.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class EmailData : RecordAbstract
    {
        /// <summary>
        /// C# runs field initializers before any base constructor, so these objects exist even if
        /// RecordAbstract calls the virtual initializers while it is being constructed.
        /// </summary>
        DataStringField         _to         = new DataStringField  ( "To" );
        DataStringField         _cc         = new DataStringField  ( "CC" );
        DataStringField         _bcc        = new DataStringField ( "BCC" );
        /// <summary>
        /// The property InvoiceId maps to the column InvoiceGUID, and ReminderId below maps to
        /// ReminderGUID in the same way.
        /// </summary>
        DataField < Guid >      _invoiceId  = new DataField<Guid>  ( "InvoiceGUID" );
        DataStringField         _body       = new DataStringField  ( "Body" );
        DataStringField         _subject    = new DataStringField  ( "Subject" );
        DataField< bool >       _isBodyHtml = new DataField<bool > ( "IsBodyHtml" );
        DataStringField         _attachmentOne   = new DataStringField  ( "Attachment1" );
        DataStringField         _attachmentTwo   = new DataStringField  ( "Attachment2" );
        DataStringField         _attachmentThree = new DataStringField  ( "Attachment3" );
        DataField <Guid>        _reminderId      = new DataField<Guid>  ( "ReminderGUID" );

        /// <summary>
        /// The table name is taken from the EmailCrud singleton once the base constructor has
        /// finished.
        /// </summary>
        public EmailData()
        {
            RecordInformation.TableName = EmailCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
        }

        protected override void InitializeFieldList()
        {
            // The order of the Add calls sets the order of the fields in the base list, and all
            // eleven declared fields are added.
            _dataFields = new List<IDataField>();

            _dataFields.Add( _to );
            _dataFields.Add( _cc );
            _dataFields.Add( _bcc );
            _dataFields.Add( _invoiceId );
            _dataFields.Add( _body );
            _dataFields.Add( _subject );
            _dataFields.Add( _isBodyHtml );
            _dataFields.Add ( _attachmentOne );
            _dataFields.Add ( _attachmentTwo ); 
            _dataFields.Add ( _attachmentThree );
            _dataFields.Add (_reminderId );
        }

        /// <summary>
        /// An argument that is not an EmailData makes the cast throw, while a null one passes the
        /// cast and then fails at the first field access.
        /// </summary>
        protected override void CloneFields (IData that)
        {
            CloneFields( (EmailData) that );
        }

        protected void CloneFields ( EmailData that )
        {
            _to = that._to.Clone();
            _cc = that._cc.Clone();
            _bcc = that._bcc.Clone();
            _invoiceId = that._invoiceId.Clone();
            _body = that._body.Clone();
            _subject = that._subject.Clone();
            _isBodyHtml = that._isBodyHtml.Clone();
            _attachmentOne = that._attachmentOne.Clone();
            _attachmentTwo = that._attachmentTwo.Clone();
            _attachmentThree = that._attachmentThree.Clone();
            _reminderId = that._reminderId.Clone();
        }
        
        public DataStringField To
        {
            get { return _to; }
        }
        
        public DataStringField CC
        {
            get { return _cc; }
        }
        
        public DataStringField BCC
        {
            get { return _bcc; }
        }

        public DataField<Guid> InvoiceId
        {
            get { return _invoiceId; }
        }
        
        public DataStringField Body
        {
            get { return _body; }
        }
        
        public DataStringField Subject
        {
            get { return _subject; }
        }
        
        /// <summary>
        /// Callers receive the field object itself, so setting its value changes this record.
        /// </summary>
        public DataField<bool> IsBodyHtml
        {
            get { return _isBodyHtml; }
        }
        
        public DataStringField AttachmentOne
        {
            get { return _attachmentOne; }
        }
        
        public DataStringField AttachmentTwo
        {
            get { return _attachmentTwo; }
        }
        
        public DataStringField AttachmentThree
        {
            get { return _attachmentThree; }
        }
            
        public DataField<Guid> ReminderId
        {
            get { return _reminderId; }
        }
    }
}
