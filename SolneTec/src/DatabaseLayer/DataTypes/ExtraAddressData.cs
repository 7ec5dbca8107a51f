/*
 * Holds one extra address for a client as nine field objects: a head line, street, house number,
 * postal code, city, state, country, the owning client's GUID and a mailing-address flag. The
 * constructor takes the table name from ExtraAddressCrud. InitializeFieldList lists the fields in
 * column order for the base class, and CloneFields replaces each field with a clone of the
 * matching field from another ExtraAddressData. The properties return the field objects
 * themselves.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class ExtraAddressData : RecordAbstract
    {
        private DataStringField _addressHead = new DataStringField("AddressHead");
        /// <summary>
        /// The street is stored in the column named "Address", not "Street", and the Street
        /// property returns this field.
        /// </summary>
        private DataStringField _street = new DataStringField("Address");
        private DataStringField _houseNumber = new DataStringField("HouseNumber");
        private DataStringField _postalCode = new DataStringField("PostalCode");
        private DataStringField _city = new DataStringField("City");
        private DataStringField _state = new DataStringField("State");
        private DataStringField _country = new DataStringField("Country");
        /// <summary>
        /// ClientGUID holds the client this address belongs to. IsMailingAddress is a plain bool
        /// column for that address.
        /// </summary>
        private DataField<Guid> _clientId = new DataField<Guid>("ClientGUID");
        private DataField<bool> _isMailingAddress = new DataField<bool>("IsMailingAddress");

        public ExtraAddressData()
        {
            base.RecordInformation.TableName = ExtraAddressCrud.Instance.TableName; 
        }

        protected override void InitializeFields() { }

        protected override void InitializeFieldList()
        {
            // The capacity of 20 is only the list's starting size; nine fields are added.
            _dataFields = new List<IDataField>(20);
            _dataFields.Add(_addressHead);
            _dataFields.Add(_street);
            _dataFields.Add(_houseNumber);
            _dataFields.Add(_postalCode);
            _dataFields.Add(_city);
            _dataFields.Add(_state);
            _dataFields.Add(_country);
            _dataFields.Add(_clientId);
            _dataFields.Add(_isMailingAddress);
        }

        protected override void CloneFields(IData that)
        {
            // The cast throws when that is another record type, so only ExtraAddressData instances
            // can be cloned into this one.
            CloneFields((ExtraAddressData)that);
        }

        protected void CloneFields(ExtraAddressData that)
        {
            // Every one of the nine fields is reassigned here. A field missing from this method
            // would keep its own value after cloning.
            _addressHead = that._addressHead.Clone();
            _street = that._street.Clone();
            _houseNumber = that._houseNumber.Clone();
            _postalCode = that._postalCode.Clone();
            _city = that._city.Clone();
            _state = that._state.Clone();
            _country = that._country.Clone();
            _clientId = that._clientId.Clone();
            _isMailingAddress = that._isMailingAddress.Clone();
        }

        public DataStringField AddressHead
        {
            get { return _addressHead; }
        }
        public DataStringField Street
        {
            get { return _street; }
        }
        public DataStringField HouseNumber
        {
            get { return _houseNumber; }
        }
        public DataStringField PostalCode
        {
            get { return _postalCode; }
        }
        public DataStringField City
        {
            get { return _city; }
        }
        public DataStringField State
        {
            get { return _state; }
        }
        public DataStringField Country
        {
            get { return _country; }
        }
        public DataField<Guid> ClientId
        {
            get { return _clientId; }
        }
        public DataField<bool> IsMailingAddress
        {
            get { return _isMailingAddress; }
        }
    }
}
