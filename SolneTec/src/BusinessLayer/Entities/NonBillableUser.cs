/*
 * A User that is never billable, stored as NonBillableUserData through NonBillableUserCrud. The
 * record reaches the base User class through the overridden Data property. Deleting is a soft
 * delete: the record is marked inactive and written back. Validate requires a name, treats a
 * malformed e-mail address only as a warning, and checks field lengths.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Internationalization;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public class NonBillableUser : User, IBusinessObject, IDeletableBusinessObject
    {
        private NonBillableUserData _data;

        public NonBillableUser()
        {
            _data = new NonBillableUserData();
            // New users start active. Delete later switches this flag off.
            _data.IsActive.Value = true;
        }

        public NonBillableUser(Guid id)
        {
            _data = NonBillableUserCrud.Instance.Read(id);
        }

        public NonBillableUser(NonBillableUserData data)
        {
            _data = data;
        }

        /// <summary>
        /// Exposes the record to the base User class. The setter casts, so assigning any other
        /// IUserData throws InvalidCastException.
        /// </summary>
        protected override IUserData Data
        {
            get { return _data; }
            set { _data = (NonBillableUserData)value; }
        }

        public override bool IsBillableUser
        {
            get {return false;}
        }

        public void Delete()
        {
            // The record is kept and only marked inactive, then written through Save.
            _data.IsActive.Value = false;
            Save();
        }

        public DataValidation DeleteValidation()
        {
            DataValidation result = new DataValidation();

            if (result.Validation == DataValidationEnumeration.DataOK)
            {
                // The question names the user through FullName from the base class.
                result.AddMessage(I.T("Weet u zeker dat u gebruiker '{0}' wilt verwijderen?", FullName), DataValidationEnumeration.DataWarning);
            }

            return result;
        }

        public void Save()
        {
            NonBillableUserCrud.Instance.Write(_data);
        }

        public void Open(Guid id)
        {
            _data = NonBillableUserCrud.Instance.Read(id);
        }

        public DataValidation Validate()
        {
            DataValidation result = new DataValidation();
            // A missing name makes the data invalid and blocks saving.
            if(string.IsNullOrEmpty(_data.Name.Value))
            {
                result.AddMessage(I.T("U heeft geen naam ingevuld."), DataValidationEnumeration.DataInvalid);
            }

            if(! string.IsNullOrEmpty(_data.Email.Value))
            {
                // An address that fails the check gives a warning only. An empty address is not
                // checked at all.
                if(!MailTools.IsValidEmailAddress(_data.Email.Value))
                {
                    result.AddMessage(I.T("Het door u ingevoerde e-mailadres {0} is geen geldig e-mailadres." , _data.Email.Value), DataValidationEnumeration.DataWarning);                    
                }
            }

            result.ValidateMaxLength(NonBillableUserCrud.Instance, _data);

            return result;
        }

        public void SetData(IData data)
        {
            _data = (NonBillableUserData)data;
        }
    }
}
