/*
 * Represents one row of contact information: a client key, a contact person key, a type byte and a
 * string of data. The table name comes from ContactInformationCrud. The fields are created in
 * InitializeFields, registered in InitializeFieldList and copied field by field in CloneFields.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class ContactInformationData : RecordAbstract
    {
        private DataField<Guid> _clientId;
        /// <summary>
        /// Stored as a single byte, so the type code can only range from 0 to 255.
        /// </summary>
        private DataField<byte> _type;
        private DataStringField _data;
        private DataField<Guid> _contactPersonId;

        public ContactInformationData()
        {
            RecordInformation.TableName = ContactInformationCrud.Instance.TableName;
        }

        /// <summary>
        /// The fields are built here and not in their declarations, so InitializeFieldList relies
        /// on this method having run first.
        /// </summary>
        protected override void InitializeFields()
        {
            _clientId = new DataField<Guid>("ClientGUID");
            _type = new DataField<byte>("Type");
            _data = new DataStringField("Data");
            _contactPersonId = new DataField<Guid>("ContactPersonGUID");
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add(_clientId);
            _dataFields.Add(_type);
            _dataFields.Add(_data);
            _dataFields.Add(_contactPersonId);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws InvalidCastException for any other record type.
            CloneFields((ContactInformationData)that);
        }

        protected void CloneFields(ContactInformationData that)
        {
            _clientId = that._clientId.Clone();
            _type = that._type.Clone();
            _data = that._data.Clone();
            _contactPersonId = that._contactPersonId.Clone();
        }

        public DataField<Guid> ClientId => _clientId;

        public DataField<byte> Type => _type;

        public DataStringField Data => _data;

        public DataField<Guid> ContactPersonId => _contactPersonId;
    }
}
