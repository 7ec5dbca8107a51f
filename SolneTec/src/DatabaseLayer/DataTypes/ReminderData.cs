/*
 * Maps one reminder row to 28 typed field objects: date, number, client, opening and closing
 * sentences, references, amounts, language, and a split name-and-address block. The table name
 * comes from the shared ReminderCrud instance. InitializeFields creates the field objects,
 * InitializeFieldList gathers them into the field list, and CloneFields replaces each one with a
 * copy from another record. Clone adds a typed copy through the protected copy constructor, which
 * passes the source on to the base constructor. Language is the one field created by an
 * initializer at its declaration instead of in InitializeFields.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.ValueTypes;

namespace SolneTec.DatabaseLayer.DataTypes {
    internal class ReminderData : RecordAbstract {
        public ReminderData() {
            // The crud is reached through the DataCrud namespace by name, since this file does not
            // import it. Reading the name from it keeps the record and its crud on one table.
            RecordInformation.TableName = DataCrud.ReminderCrud.Instance.TableName;
        }

        /// <summary>
        /// Clone calls this. The body is empty, so whatever copying takes place is left to the base
        /// constructor that receives the source record.
        /// </summary>
        protected ReminderData( ReminderData that )
        : base( that ) {

        }

        protected override void InitializeFieldList() {
            // 27 is only an initial capacity; the list grows to take all 28 entries. Every entry
            // except _language is an object that InitializeFields assigned, so this must run after
            // it. _language comes from its declaration's initializer and is set before any
            // constructor runs.
            _dataFields = new List<IDataField>( 27 ) {
                _date,
                _number,
                _clientId,
                _introducingSentence,
                _closingSentence,
                _isDefaultClosingSentence,
                _address,
                _type,
                _concerning,
                _ourReference,
                _yourReference,
                _isConcept,
                _totalAmount,
                _language,
                _interestCosts,
                _administrationCosts,
                _collectionCosts,
                _lastName,
                _firstName,
                _initials,
                _lastNamePrefix,
                _companyName,
                _streetName,
                _streetNumber,
                _postalCode,
                _city,
                _state,
                _country
            };
        }

        /// <summary>
        /// Creates 27 of the 28 fields; Language already exists from its declaration. The creation
        /// order here differs from the list order, and the list order is set only by
        /// InitializeFieldList.
        /// </summary>
        protected override void InitializeFields() {
            _date = new DataField<DateTime>( "Date" );
            _number = new DataStringField( "Number" );
            _clientId = new DataField<Guid>( "ClientGUID" );
            _introducingSentence = new DataStringField( "IntroducingSentence" );
            _closingSentence = new DataStringField( "ClosingSentence" );
            _isDefaultClosingSentence = new DataField<bool>( "IsDefaultClosingSentence" );
            _address = new DataStringField( "Address" );
            // Type is the only field held by a DataObjectField, whose type arguments are
            // ReminderType and int; the other fields use DataField or DataStringField.
            _type = new DataObjectField<ReminderType, int>( "Type" );
            _concerning = new DataStringField( "Concerning" );
            _ourReference = new DataStringField( "OurReference" );
            _yourReference = new DataStringField( "YourReference" );
            _isConcept = new DataField<bool>( "IsConcept" );
            // InterestCosts reads the column "LegalInterest". Every other column here shares its
            // property's name, except that ClientId maps to "ClientGUID".
            _interestCosts = new DataField<decimal>( "LegalInterest" );
            _administrationCosts = new DataField<decimal>( "AdministrationCosts" );
            _lastName = new DataStringField( "LastName" );
            _firstName = new DataStringField( "FirstName" );
            _initials = new DataStringField( "Initials" );
            _lastNamePrefix = new DataStringField( "LastNamePrefix" );
            _companyName = new DataStringField( "CompanyName" );
            _streetName = new DataStringField( "StreetName" );
            _streetNumber = new DataStringField( "StreetNumber" );
            _postalCode = new DataStringField( "PostalCode" );
            _city = new DataStringField( "City" );
            _state = new DataStringField( "State" );
            _country = new DataStringField( "Country" );
            _totalAmount = new DataField<decimal>( "TotalAmount" );
            _collectionCosts = new DataField<decimal>( "CollectionCosts" );
        }

        /// <summary>
        /// Returns a new ReminderData built from this one by the protected copy constructor, typed
        /// as ReminderData so callers need no cast.
        /// </summary>
        public ReminderData Clone() {
            return new ReminderData( this );
        }

        protected override void CloneFields( IData that ) {
            // The cast throws InvalidCastException for any other record type; the typed overload
            // then copies all 28 fields.
            CloneFields( ( ReminderData )that );
        }

        protected void CloneFields( ReminderData that ) {
            // Each line replaces one field with the Clone of the matching source field. The lines
            // are independent, so their order does not matter, but a field added to the class
            // needs a line here as well as in the two initialize methods.
            _address = that._address.Clone();
            _clientId = that._clientId.Clone();
            _closingSentence = that._closingSentence.Clone();
            _isDefaultClosingSentence = that._isDefaultClosingSentence.Clone();
            _date = that._date.Clone();
            _introducingSentence = that._introducingSentence.Clone();
            _number = that._number.Clone();
            _type = that._type.Clone();
            _concerning = that._concerning.Clone();
            _ourReference = that._ourReference.Clone();
            _yourReference = that._yourReference.Clone();
            _isConcept = that._isConcept.Clone();
            _totalAmount = that._totalAmount.Clone();
            // _language is cloned like the rest, even though it is created by its declaration and
            // not by InitializeFields.
            _language = that._language.Clone();
            _interestCosts = that._interestCosts.Clone();
            _administrationCosts = that._administrationCosts.Clone();
            _collectionCosts = that._collectionCosts.Clone();
            _lastName = that._lastName.Clone();
            _firstName = that._firstName.Clone();
            _initials = that._initials.Clone();
            _lastNamePrefix = that._lastNamePrefix.Clone();
            _companyName = that._companyName.Clone();
            _streetName = that._streetName.Clone();
            _streetNumber = that._streetNumber.Clone();
            _postalCode = that._postalCode.Clone();
            _city = that._city.Clone();
            _state = that._state.Clone();
            _country = that._country.Clone();
        }

        /// <summary>
        /// Each property returns the field object held by this record, not its value, so reads and
        /// writes go through that shared object.
        /// </summary>
        public DataField<DateTime> Date {
            get {
                return _date;
            }
        }

        public DataStringField Number {
            get {
                return _number;
            }
        }

        public DataField<Guid> ClientId {
            get {
                return _clientId;
            }
        }

        public DataStringField IntroducingSentence {
            get {
                return _introducingSentence;
            }
        }

        public DataStringField ClosingSentence {
            get {
                return _closingSentence;
            }
        }

        public DataField<bool> IsDefaultClosingSentence {
            get {
                return _isDefaultClosingSentence;
            }
        }

        public DataStringField Address {
            get {
                return _address;
            }
        }

        /// <summary>
        /// Exposes the DataObjectField for the "Type" column as it stands, with ReminderType and
        /// int as its type arguments.
        /// </summary>
        public DataObjectField<ReminderType, int> Type {
            get {
                return _type;
            }
        }

        public DataStringField Concerning {
            get {
                return _concerning;
            }
        }

        public DataStringField OurReference {
            get {
                return _ourReference;
            }
        }

        public DataStringField YourReference {
            get {
                return _yourReference;
            }
        }

        public DataField<bool> IsConcept {
            get {
                return _isConcept;
            }
        }

        public DataField<decimal> TotalAmount {
            get {
                return _totalAmount;
            }
        }
        
        public DataField<Language> Language {
            get {
                return _language;
            }
        }

        /// <summary>
        /// The property name differs from its column: this field is bound to "LegalInterest".
        /// </summary>
        public DataField<decimal> InterestCosts {
            get {
                return _interestCosts;
            }
        }

        public DataField<decimal> AdministrationCosts {
            get {
                return _administrationCosts;
            }
        }

        public DataField<decimal> CollectionCosts {
            get {
                return _collectionCosts;
            }
        }

        public DataStringField LastName {
            get {
                return _lastName;
            }
        }

        public DataStringField FirstName {
            get {
                return _firstName;
            }
        }

        public DataStringField Initials {
            get {
                return _initials;
            }
        }

        public DataStringField LastNamePrefix {
            get {
                return _lastNamePrefix;
            }
        }

        public DataStringField CompanyName {
            get {
                return _companyName;
            }
        }

        public DataStringField StreetName {
            get {
                return _streetName;
            }
        }

        public DataStringField StreetNumber {
            get {
                return _streetNumber;
            }
        }

        public DataStringField PostalCode {
            get {
                return _postalCode;
            }
        }

        public DataStringField City {
            get {
                return _city;
            }
        }

        public DataStringField State {
            get {
                return _state;
            }
        }

        public DataStringField Country {
            get {
                return _country;
            }
        }

        private DataField<DateTime> _date;
        private DataStringField _number;
        private DataField<Guid> _clientId;
        private DataStringField _introducingSentence;
        private DataStringField _closingSentence;
        private DataField<bool> _isDefaultClosingSentence;
        private DataStringField _address;
        private DataObjectField<ReminderType, int> _type;
        private DataStringField _concerning;
        private DataStringField _ourReference;
        private DataStringField _yourReference;
        private DataField<bool> _isConcept;
        private DataField<decimal> _totalAmount;
        /// <summary>
        /// C# runs instance field initializers before any constructor, including the base one, so
        /// this field exists before InitializeFields or InitializeFieldList is called.
        /// </summary>
        private DataField<Language> _language = new DataField<Language>( "Language" );
        private DataField<decimal> _interestCosts;
        private DataField<decimal> _administrationCosts;
        private DataField<decimal> _collectionCosts;
        private DataStringField _lastName;
        private DataStringField _firstName;
        private DataStringField _initials;
        private DataStringField _lastNamePrefix;
        private DataStringField _companyName;
        private DataStringField _streetName;
        private DataStringField _streetNumber;
        private DataStringField _postalCode;
        private DataStringField _city;
        private DataStringField _state;
        private DataStringField _country;
    }
}
