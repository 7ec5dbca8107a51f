/*
 * Holds one client record as a set of named data fields, each tied to a column name given as a
 * string, and takes its table name from ClientCrud. The base RecordAbstract works through three
 * overrides: InitializeFields sets starting values, InitializeFieldList registers the fields in
 * _dataFields, and CloneFields copies another client's fields into this one. Properties hand out
 * the field members themselves rather than bare values, so callers read and set values through
 * what they get back. Adding a column takes a private field, an entry in InitializeFieldList, a
 * line in CloneFields and usually a property.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes {
  internal class ClientData : RecordAbstract, IGenderUserData {
    #region fields

    /// <summary>
    /// Each field's constructor argument is its column name, which need not match the member name:
    /// _surnamePrefix maps to LastnamePrefix, _surname to Lastname and _street to Address.
    /// </summary>
    private DataStringField _number = new DataStringField("Number");
    private DataStringField _companyName = new DataStringField("CompanyName");
    private DataStringField _companyNamePrefix = new DataStringField("CompanyNamePrefix");
    private DataStringField _firstName = new DataStringField("FirstName");
    private DataStringField _callName = new DataStringField("CallName");
    private DataStringField _initials = new DataStringField("Initials");
    private DataStringField _surnamePrefix = new DataStringField("LastnamePrefix");
    private DataStringField _surname = new DataStringField("Lastname");
    private DataStringField _vatNumber = new DataStringField("VatNumber");
    private DataStringField _addressHead = new DataStringField("AddressHead");
    private DataStringField _street = new DataStringField("Address");
    private DataStringField _houseNumber = new DataStringField("HouseNumber");
    private DataStringField _postalCode = new DataStringField("PostalCode");
    private DataStringField _city = new DataStringField("City");
    private DataStringField _state = new DataStringField("State");
    private DataStringField _country = new DataStringField("Country");
    private DataField< DateTime > _birthDate = new DataField< DateTime >( "BirthDate" );

    /// <summary>
    /// Gender is held in a field typed by both the Gender enumeration and int, and its column name
    /// is Sex.
    /// </summary>
    private DataObjectField< Gender, int > _gender = new DataObjectField< Gender, int >( "Sex" );

    private DataStringField _ssn = new DataStringField( "SocialSecurityNumber" );

    private DataField< Language > _language = new DataField< Language >( "Language" );
    private DataStringField     _memo       = new DataStringField( "Memo" );

    private DataField< bool >   _noVat         = new DataField< bool >( "NoVat" );
    private DataField< bool >   _sendPdfInvoice = new DataField< bool >( "SendPdfInvoice" );
    private DataField< bool >   _outsideEU     = new DataField< bool >( "NoVatOutsideEU" );

    private DataStringField _tradeRegisterNumber = new DataStringField( "TradeRegisterNumber" );

    /// <summary>
    /// The column name CategaryGUID is used exactly as written, so changing its spelling here
    /// changes which column the field is tied to.
    /// </summary>
    private DataField< Guid > _categoryId  = new DataField< Guid >( "CategaryGUID" );
    private DataStringField   _alienNumber = new DataStringField( "AlienNumber" );

    private DataStringField _billingEmailAddress   = new DataStringField( "BillingEmailAddress" );
    private DataField<bool> _useEconnect           = new DataField<bool>( "UseEconnect" );
    private DataStringField _econnectRecipient     = new DataStringField( "EconnectRecipient" );
    private DataStringField _billingCCEmailAddress  = new DataStringField( "BillingCCEmailAddress" );
    private DataStringField _billingBCCEmailAddress = new DataStringField( "BillingBCCEmailAddress" );

    private DataField< ClientType > _clientType = new( "Type" );

    private DataStringField _oinNumber = new( "OinGovernmentNumber" );
    #endregion

    #region Constructors

    /// <summary>
    /// Points the record at the client table by reading the table name from the ClientCrud
    /// singleton.
    /// </summary>
    public ClientData() {
      RecordInformation.TableName = ClientCrud.Instance.TableName;
    }

    /// <summary>
    /// Builds a copy of another client by cloning each of its fields. A null argument fails with
    /// NullReferenceException inside CloneFields as soon as the first field is read.
    /// </summary>
    public ClientData(ClientData data) {
      CloneFields(data);
    }

    #endregion

    #region Implementation of AbstractClass

    /// <summary>
    /// Sets starting values for a new client: Dutch as language, both VAT flags false and gender
    /// Unknown. Every other field keeps whatever default its field type gives it.
    /// </summary>
    protected override void InitializeFields() {
      _language.Value = Norlania.Library.DataTypes.Language.Dutch;
      _outsideEU.Value = false;
      _noVat.Value = false;
      _gender.Value = Enumerations.Gender.Unknown;
    }

    protected override void InitializeFieldList() {
      // The 20 is only the list's starting capacity; the list grows to hold every field added
      // below.
      _dataFields = new List< IDataField >( 20 );

      // Only fields added to this list are in _dataFields, so a field declared above but left out
      // here cannot be reached through the list.
      _dataFields.Add( _number );
      _dataFields.Add( _companyName );
      _dataFields.Add( _companyNamePrefix );
      _dataFields.Add( _firstName );
      _dataFields.Add( _callName );
      _dataFields.Add( _initials );
      _dataFields.Add( _surnamePrefix );
      _dataFields.Add( _surname );
      _dataFields.Add( _addressHead );
      _dataFields.Add( _street );
      _dataFields.Add( _houseNumber );
      _dataFields.Add( _postalCode );
      _dataFields.Add( _city );
      _dataFields.Add( _state );
      _dataFields.Add( _country );
      _dataFields.Add( _vatNumber );
      _dataFields.Add( _birthDate );
      _dataFields.Add( _ssn );
      _dataFields.Add( _gender );
      _dataFields.Add( _language );
      _dataFields.Add( _memo );
      _dataFields.Add( _noVat );
      _dataFields.Add( _sendPdfInvoice );
      _dataFields.Add( _outsideEU );

      _dataFields.Add( _tradeRegisterNumber );

      _dataFields.Add( _categoryId );
      _dataFields.Add( _alienNumber );

      _dataFields.Add( _billingEmailAddress );
      _dataFields.Add( _useEconnect );
      _dataFields.Add( _econnectRecipient );
      _dataFields.Add( _billingCCEmailAddress );
      _dataFields.Add( _billingBCCEmailAddress );

      _dataFields.Add( _clientType );

      _dataFields.Add( _oinNumber );
    }

    #endregion

    #region Implementation of IData

    /// <summary>
    ///   Clones the fields from the given instance to this instance
    /// </summary>
    /// <param name="that">The instance to clone the fields from</param>
    protected override void CloneFields( IData that ) {
      // Casts to ClientData and hands off to the typed overload. An IData of any other class
      // throws InvalidCastException here.
      CloneFields( ( (ClientData)that ) );
    }

    /// <summary>
    ///   Copies every field of the given client into this client
    /// </summary>
    /// <param name="that">The client to copy from</param>
    protected void CloneFields( ClientData that ) {
      // Each member is replaced by the object returned from the other record's Clone. After this,
      // the properties of this record return those new objects and no longer the ones it held
      // before.
      _number = that._number.Clone();
      _companyName = that._companyName.Clone();
      _companyNamePrefix = that._companyNamePrefix.Clone();
      _firstName = that._firstName.Clone();
      _callName = that._callName.Clone();
      _initials = that._initials.Clone();
      _surname = that._surname.Clone();
      _surnamePrefix = that._surnamePrefix.Clone();
      _addressHead = that._addressHead.Clone();
      _street = that._street.Clone();
      _houseNumber = that._houseNumber.Clone();
      _postalCode = that._postalCode.Clone();
      _city = that._city.Clone();
      _state = that._state.Clone();
      _country = that._country.Clone();
      _vatNumber = that._vatNumber.Clone();
      _birthDate = that._birthDate.Clone();
      _ssn = that._ssn.Clone();
      _gender = that._gender.Clone();
      _language = that._language.Clone();
      _memo = that._memo.Clone();
      _noVat = that._noVat.Clone();
      _sendPdfInvoice = that._sendPdfInvoice.Clone();
      _outsideEU = that._outsideEU.Clone();

      _tradeRegisterNumber = that._tradeRegisterNumber.Clone();

      _categoryId = that._categoryId.Clone();
      _alienNumber = that._alienNumber.Clone();

      _billingEmailAddress = that._billingEmailAddress.Clone();
      _useEconnect = that._useEconnect.Clone();
      _econnectRecipient = that._econnectRecipient.Clone();
      _billingCCEmailAddress = that._billingCCEmailAddress.Clone();
      _billingBCCEmailAddress = that._billingBCCEmailAddress.Clone();

      _clientType = that._clientType.Clone();

      _oinNumber = that._oinNumber.Clone();
    }

    #endregion

    #region public fields

    /// <summary>
    /// Returns the field for the Number column, and its value is read or set through that field.
    /// </summary>
    public DataStringField Number { get { return _number; } }
    #endregion

    #region properties

    public DataStringField Surname { get { return _surname; } }

    public DataStringField FirstName { get { return _firstName; } }

    public DataStringField CallName { get { return _callName; } }

    public DataStringField Initials { get { return _initials; } }

    public DataStringField CompanyName { get { return _companyName; } }

    public DataStringField CompanyNamePrefix { get { return _companyNamePrefix; } }

    public DataStringField VatNumber { get { return _vatNumber; } }

    /// <summary>
    /// NoVat starts as false through InitializeFields, while SendPdfInvoice gets no value there.
    /// </summary>
    public DataField<bool> NoVat { get { return _noVat; } }
    public DataField<bool> SendPdfInvoice { get { return _sendPdfInvoice; } }

    public DataField< DateTime > BirthDate { get { return _birthDate; } }
    #endregion

    #region Updated Interface implementations

    #region IGenderUserData Members

    /// <summary>
    /// These members sit in the IGenderUserData region. SurnamePrefix returns the field for the
    /// LastnamePrefix column.
    /// </summary>
    public DataStringField SurnamePrefix { get { return _surnamePrefix; } }

    public DataStringField AddressHead { get { return _addressHead; } }

    public DataStringField Street { get { return _street; } }

    public DataStringField HouseNumber { get { return _houseNumber; } }

    public DataStringField PostalCode { get { return _postalCode; } }

    public DataStringField City { get { return _city; } }

    public DataStringField State { get { return _state; } }

    public DataStringField Country { get { return _country; } }

    /// <summary>
    /// Gender and Language both get starting values in InitializeFields: Unknown and Dutch.
    /// </summary>
    public DataObjectField< Gender, int > Gender { get { return _gender; } }
    public DataField< Language >          Language { get { return _language; } }
    #endregion

    #region IClientData Members
    /// <summary>
    /// SocialSecurityNumber returns the member _ssn, whose column is also SocialSecurityNumber.
    /// </summary>
    public DataStringField SocialSecurityNumber { get { return _ssn; } }
    public DataStringField Memo { get { return _memo; } }
    #endregion

    #endregion

    /// <summary>
    /// OutsideEU returns the field for the NoVatOutsideEU column, which InitializeFields sets to
    /// false.
    /// </summary>
    public DataField< bool >   OutsideEU { get { return _outsideEU; } }

    public DataStringField TradeRegisterNumber { get { return _tradeRegisterNumber; } }

    /// <summary>
    /// CategoryId returns the Guid field tied to the CategaryGUID column.
    /// </summary>
    public DataField< Guid > CategoryId { get { return _categoryId; } }
    public DataStringField AlienNumber { get { return _alienNumber; } }

    public DataStringField BillingEmailAddress { get { return _billingEmailAddress; } }
    public DataStringField BillingCCEmailAddress { get { return _billingCCEmailAddress; } }
    public DataStringField BillingBCCEmailAddress { get { return _billingBCCEmailAddress; } }
    public DataField< bool > UseEconnect { get { return _useEconnect; } }
    public DataStringField EconnectRecipient { get { return _econnectRecipient; } }

    /// <summary>
    /// Type returns the ClientType field stored in the Type column.
    /// </summary>
    public DataField< ClientType > Type { get { return _clientType; } }

    public DataStringField OinNumber { get { return _oinNumber; } }
  }
}
