/*
 * Holds one employee record as named data fields tied to column names, and takes its table name
 * from EmployeeCrud. InitializeFields sets defaults, InitializeFieldList registers the fields in
 * _dataFields, and CloneFields copies another employee's fields into this one. The class is
 * partial, and the properties that expose these fields are declared in a second part. A new column
 * needs a field here, an entry in the list, a line in CloneFields and a property in the other
 * part.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    public partial class EmployeeData : RecordAbstract, IUserData, IGenderUserData
    {
        #region Fields

        /// <summary>
        /// Each constructor argument is the column name, and target-typed new takes the field type
        /// from the declaration.
        /// </summary>
        private DataField< bool > _isActive = new(
            "IsActive"
        );

        private DataStringField _name = new(
            "Name"
        );

        /// <summary>
        /// _abbreviation is tied to the Code column and is exposed under the property name Code.
        /// </summary>
        private DataStringField _abbreviation = new(
            "Code"
        );

        private DataStringField _bankAccount1 = new(
            "BankAccount1"
        );

        private DataStringField _bankAccount2 = new(
            "BankAccount2"
        );

        private DataStringField _bic1 = new(
            "Bic1"
        );

        private DataStringField _bic2 = new(
            "Bic2"
        );

        private DataStringField _iban1 = new(
            "Iban1"
        );

        private DataStringField _iban2 = new(
            "Iban2"
        );

        private DataStringField _vatNumber = new(
            "VatNumber"
        );

        private DataStringField _companyName = new(
            "CompanyName"
        );

        private DataStringField _webAppUser = new(
            "WebAppUser"
        );

        private DataObjectField< Gender, int > _gender = new(
            "Gender"
        );

        /// <summary>
        /// This field is exposed under the property name DateFirstOath.
        /// </summary>
        private DataField< DateTime > _datumEersteBeediging = new(
            "DatumEersteBeediging"
        );

        private DataField< bool > _isFaillissementsmedewerker = new(
            "IsFaillissementsmedewerker"
        );

        private DataStringField _phoneNumber = new(
            "PhoneNumber"
        );

        private DataStringField _email = new(
            "Email"
        );

        private DataStringField _tradeRegisterNumber = new(
            "TradeRegisterNumber"
        );

        private DataField< LawyerPermission > _userRights = new(
            "UserRights"
        );

        private DataStringField _password = new(
            "Password"
        );

        private DataStringField _aCode = new(
            "ACode"
        );

        private DataStringField _kCode = new(
            "KCode"
        );
        #endregion

        #region Constructor

        /// <summary>
        ///   Standard constructor, sets the table name
        /// </summary>
        public EmployeeData()
        {
            // Reads the employee table name from the EmployeeCrud singleton so the record is tied
            // to that table.
            RecordInformation.TableName = EmployeeCrud.Instance.TableName;
        }

        #endregion

        #region Implementation of AbstractClass

        /// <summary>
        ///   Initialize the fields
        /// </summary>
        protected override void InitializeFields() {
            // Only gender gets a starting value here (Unknown). All other fields keep the defaults
            // of their field types.
            _gender.Value = Enumerations.Gender.Unknown;
        }

        /// <summary>
        ///   Initialize the field list
        /// </summary>
        protected override void InitializeFieldList()
        {
            // No starting capacity is given, so the list grows as fields are added. The order
            // below differs from the declaration order, and only fields listed here are in
            // _dataFields.
            _dataFields = new List< IDataField >();

            _dataFields.Add( _isActive );
            _dataFields.Add( _name );
            _dataFields.Add( _abbreviation );
            _dataFields.Add( _bankAccount1 );
            _dataFields.Add( _bankAccount2 );
            _dataFields.Add( _bic1 );
            _dataFields.Add( _bic2 );
            _dataFields.Add( _iban1 );
            _dataFields.Add( _iban2 );
            _dataFields.Add( _vatNumber );
            _dataFields.Add( _datumEersteBeediging );
            _dataFields.Add( _isFaillissementsmedewerker );
            _dataFields.Add( _phoneNumber );
            _dataFields.Add( _email );
            _dataFields.Add( _tradeRegisterNumber );
            _dataFields.Add( _userRights );
            _dataFields.Add( _password );
            _dataFields.Add( _aCode );
            _dataFields.Add( _kCode );
            _dataFields.Add( _companyName );
            _dataFields.Add( _webAppUser );
            _dataFields.Add( _gender );
        }

        #endregion

        #region Implementation of IData

        /// <summary>
        ///   Clones the fields from the given instance to this instance
        /// </summary>
        /// <param name="that">The instance to clone the fields from</param>
        protected override void CloneFields( IData that )
        {
            // Casts to EmployeeData and forwards to the typed overload. Any other IData class
            // throws InvalidCastException.
            CloneFields( ( EmployeeData ) that );
        }

        /// <summary>
        ///   Copies every field of the given employee into this employee
        /// </summary>
        /// <param name="that">The employee to copy from</param>
        protected void CloneFields( EmployeeData that )
        {
            // Replaces each member with the object returned by the other employee's Clone, so the
            // properties afterwards return those objects rather than the ones held before. A null
            // argument throws NullReferenceException on the first read.
            _isActive = that._isActive.Clone();
            _name = that._name.Clone();
            _abbreviation = that._abbreviation.Clone();
            _bankAccount1 = that._bankAccount1.Clone();
            _bankAccount2 = that._bankAccount2.Clone();
            _bic1 = that._bic1.Clone();
            _bic2 = that._bic2.Clone();
            _iban1 = that._iban1.Clone();
            _iban2 = that._iban2.Clone();
            _vatNumber = that._vatNumber.Clone();
            _datumEersteBeediging = that._datumEersteBeediging.Clone();
            _isFaillissementsmedewerker = that._isFaillissementsmedewerker.Clone();
            _phoneNumber = that._phoneNumber.Clone();
            _email = that._email.Clone();
            _tradeRegisterNumber = that._tradeRegisterNumber.Clone();
            _userRights = that._userRights.Clone();
            _password = that._password.Clone();
            _aCode = that._aCode.Clone();
            _kCode = that._kCode.Clone();
            _companyName = that._companyName.Clone();
            _webAppUser = that._webAppUser.Clone();
            _gender = that._gender.Clone();
        }

        #endregion
    }
}
