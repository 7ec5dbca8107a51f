/*
 * Describes one WwftDocument record, with a client GUID, a date, a file name and a byte document
 * type, as typed data fields. The fields are stored under the table name of WwftDocumentCrud and
 * passed to the RecordAbstract base through _dataFields.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
    class WwftDocumentData : RecordAbstract
    {
        #region Variables

        /// <summary>
        /// These fields have no initializers and stay null until InitializeFields runs.
        /// </summary>
        private DataField<Guid> _clientId;
        private DataField<DateTime> _date;
        private DataStringField _fileName;
        /// <summary>
        /// The document type is held as a byte, so its values range from 0 to 255.
        /// </summary>
        private DataField<byte> _documentType;

        #endregion

        public WwftDocumentData()
        {
            RecordInformation.TableName = SolneTec.DatabaseLayer.DataCrud.WwftDocumentCrud.Instance.TableName;
        }

        /// <summary>
        /// This must run before InitializeFieldList, or that list would be filled with null
        /// references.
        /// </summary>
        protected override void InitializeFields()
        {
            _clientId = new DataField<Guid>("ClientGUID");
            _date = new DataField<DateTime>("Date");
            _fileName = new DataStringField("FileName");
            _documentType = new DataField<byte>("DocumentType");
        }

        protected override void InitializeFieldList()
        {
            // A new list is built on each call, so repeated calls do not duplicate the four
            // entries.
            _dataFields = new List<IDataField>();
            _dataFields.Add(_clientId);
            _dataFields.Add(_date);
            _dataFields.Add(_fileName);
            _dataFields.Add(_documentType);
        }

        protected override void CloneFields(IData that)
        {
            // Casts to this type, so any other IData record throws InvalidCastException here.
            CloneFields((WwftDocumentData)that);
        }

        protected void CloneFields(WwftDocumentData that)
        {
            _clientId = that._clientId.Clone();
            _date = that._date.Clone();
            _fileName = that._fileName.Clone();
            _documentType = that._documentType.Clone();
        }

        /// <summary>
        /// Each property returns the field object itself rather than its value.
        /// </summary>
        public DataField<Guid> ClientId
        {
            get
            {
                return _clientId;
            }
        }

        public DataField<DateTime> Date
        {
            get
            {
                return _date;
            }
        }

        public DataStringField FileName
        {
            get
            {
                return _fileName;
            }
        }

        public DataField<byte> DocumentType
        {
            get
            {
                return _documentType;
            }
        }
    }
}
