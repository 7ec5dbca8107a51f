/*
 * Exposes each employee field through a read-only property that returns the matching private
 * member, so callers reach the record's values through these fields. Some property names differ
 * from their members and columns.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    public partial class EmployeeData
    {
        public DataField< bool > IsActive { get { return _isActive; } }

        public DataStringField Name { get { return _name; } }

        /// <summary>
        /// Code returns _abbreviation, the field for the Code column.
        /// </summary>
        public DataStringField Code { get { return _abbreviation; } }

        public DataStringField BankAccount1 { get { return _bankAccount1; } }

        public DataStringField BankAccount2 { get { return _bankAccount2; } }

        public DataStringField Bic1 { get { return _bic1; } }

        public DataStringField Bic2 { get { return _bic2; } }

        public DataStringField Iban1 { get { return _iban1; } }

        public DataStringField Iban2 { get { return _iban2; } }

        public DataStringField VatNumber { get { return _vatNumber; } }

        /// <summary>
        /// DateFirstOath returns _datumEersteBeediging, the DateTime field for the
        /// DatumEersteBeediging column.
        /// </summary>
        public DataField<DateTime> DateFirstOath { get { return _datumEersteBeediging; } }

        public DataField< bool > IsFaillissementsmedewerker {
            get {
                return _isFaillissementsmedewerker;
            }
        }

        public DataStringField PhoneNumber { get { return _phoneNumber; } }

        public DataStringField Email { get { return _email; } }

        public DataStringField TradeRegisterNumber { get { return _tradeRegisterNumber; } }

        /// <summary>
        /// UserRights is typed by LawyerPermission and is tied to the UserRights column.
        /// </summary>
        public DataField< LawyerPermission > UserRights { get { return _userRights; } }

        public DataStringField Password { get { return _password; } }

        public DataStringField ACode { get { return _aCode; } }

        public DataStringField KCode { get { return _kCode; } }

        public DataStringField CompanyName { get { return _companyName; } }

        public DataStringField WebAppUser { get { return _webAppUser; } }

        /// <summary>
        /// Gender starts as Unknown, as set in InitializeFields.
        /// </summary>
        public DataObjectField< Gender, int > Gender { get { return _gender; } }
    }
}
