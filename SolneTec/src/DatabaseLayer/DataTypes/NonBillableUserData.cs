/*
 * Maps a row of the non-billable user table and implements IUserData and IGenderUserData. It
 * carries an active flag, name, code, password string, LawyerPermission rights, a gender field,
 * phone number and e-mail. The fields are created by their initializers, and InitializeFields only
 * presets the gender to Unknown. InitializeFieldList registers all eight fields, and CloneFields
 * copies them from another instance.
 */
using SolneTec.DatabaseLayer.DataCrud;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.Enumerations;


namespace SolneTec.DatabaseLayer.DataTypes
{
    public class NonBillableUserData : RecordAbstract , IUserData, IGenderUserData
    {
        DataField < bool > 				_isActive = new DataField< bool > ( "IsActive" );
        DataStringField                 _name = new DataStringField( "Name" );
        /// <summary>
        /// The field is named _abbreviation but is stored under Code and exposed as the Code
        /// property.
        /// </summary>
        DataStringField                 _abbreviation = new DataStringField( "Code" );
        DataStringField                 _password = new DataStringField( "Password" );
        DataField<LawyerPermission>     _userRights = new DataField<LawyerPermission>( "UserRights");
        DataObjectField<Gender, int>    _gender = new DataObjectField<Gender, int>( "Gender" );
        DataStringField                 _phoneNumber = new DataStringField ( "PhoneNumber" );
        DataStringField                 _email = new DataStringField ( "Email" );

        public NonBillableUserData()
        {
            RecordInformation.TableName = NonBillableUserCrud.Instance.TableName;
        }

        protected override void InitializeFields()
        {
            // This runs after the initializers above, so the gender field already exists, and a
            // new user starts at Gender.Unknown.
            _gender.Value = Enumerations.Gender.Unknown;
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>();
            _dataFields.Add( _isActive );
            _dataFields.Add( _name );
            _dataFields.Add( _abbreviation );
            _dataFields.Add( _password );
            _dataFields.Add( _userRights );
            _dataFields.Add( _gender );
            _dataFields.Add ( _phoneNumber);
            _dataFields.Add ( _email );
        }

        /// <summary>
        /// A null argument passes the cast and then fails when its first field is read.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields( (NonBillableUserData) that );
        }

        protected void CloneFields ( NonBillableUserData that )
        {
            _isActive = that._isActive.Clone();
            _name = that._name.Clone();
            _abbreviation = that._abbreviation.Clone();
            _password = that._password.Clone();
            _userRights = that._userRights.Clone();
            _gender = that._gender.Clone ();
            _phoneNumber = that._phoneNumber.Clone();
            _email = that._email.Clone();
        }

        public DataField<bool> IsActive
        {
            get { return _isActive; }
        }

        public DataStringField Name
        {
            get { return _name; }
        }

        public DataStringField Code
        {
            get { return _abbreviation; }
        }

        public DataStringField Password
        {
            get {return _password;}
        }

        public DataField<LawyerPermission> UserRights
        {
            get { return _userRights; }
        }

        /// <summary>
        /// This property shares its name with the Gender enum, which is why InitializeFields has to
        /// write the enum as Enumerations.Gender.
        /// </summary>
        public DataObjectField<Gender, int> Gender
        {
            get { return _gender; }
        }
        
        public DataStringField PhoneNumber
        {
            get { return _phoneNumber; }
        }
        
        public DataStringField Email
        {
            get { return _email; }
        }
    }
}
