/*
 * Wraps one ContactPersonData record and turns its name fields into the display forms used in
 * lists, letters and addresses. Reads go straight to the record, mostly trimmed. The owning Client
 * and the contact information are loaded on first use and cached in fields. SetData clears both
 * caches and the ClientId setter clears the cached client, so neither refers to an earlier record
 * or client. Saving, deleting and validation are passed to the ContactPersonCrud singleton.
 */
using System;
using System.Collections.Generic;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities.OneToMany;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// A contact person of a company client (table ContactPersons); the address, salutation and
    /// language come from the client the person belongs to.
    /// </summary>
    public class ContactPerson : WithGenderData, IBusinessObject, IPerson
    {
        /// <summary>
        /// Hands the record to the WithGenderData base; the setter casts, so any object other than
        /// a ContactPersonData throws InvalidCastException.
        /// </summary>
        protected override IGenderUserData GenderData { get => this._data; set => this._data = (ContactPersonData)value; }

        private ContactPersonData _data;
        private ContactPersonContactInformation _contactInformation;
        private Client _client;

        /// <summary>
        /// Starts from a new, unsaved record from Create and sets the gender to Unknown; the
        /// loading constructors leave the record's stored gender as it is.
        /// </summary>
        public ContactPerson()
        {
            this._data = ContactPersonCrud.Instance.Create();
            this.Gender = Gender.Unknown;
        }

        /// <summary>
        /// Throws DataNotFoundException when no contact person has this id.
        /// </summary>
        public ContactPerson(Guid id)
        {
            this._data = ContactPersonCrud.Instance.Read(id);
        }

        internal ContactPerson(ContactPersonData data)
        {
            this._data = data;
        }

        #region CRUD
        public Guid Id
        {
            get { return this._data.RecordInformation.Id; }
        }

        public void Delete()
        {
            ContactPersonCrud.Instance.Delete(this._data.RecordInformation.Id);
        }

        public void Save()
        {
            ContactPersonCrud.Instance.Write(this._data);
        }

        public void Open(Guid id)
        {
            SetData(ContactPersonCrud.Instance.Read(id));
        }

        /// <summary>
        /// Replaces the record and drops the cached client and contact information, which were
        /// loaded for the previous record; Open goes through here for the same reason.
        /// </summary>
        public void SetData(IData data)
        {
            this._data = (ContactPersonData)data;
            this._contactInformation = null;
            this._client = null;
        }

        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(ContactPersonCrud.Instance, this._data);
            return validation;
        }
        #endregion CRUD

        #region Properties
        public Guid ClientId
        {
            get { return this._data.ClientId.Value; }
            // A new client id drops the cached Client, so the next address or salutation loads the
            // new client; the contact information cache stays, because it depends only on Id.
            set
            {
                this._data.ClientId.Value = value;
                this._client = null;
            }
        }

        public string FirstName
        {
            get { return this._data.FirstName.Value.Trim(); }
            set { this._data.FirstName.Value = value; }
        }

        public string CallName
        {
            // The stored call name is returned untrimmed when it has non-blank text; otherwise the
            // first name is passed through TillFirstSpace.
            get
            {
                if (!string.IsNullOrWhiteSpace(this._data.CallName.Value))
                    return this._data.CallName.Value;
                return this._data.FirstName.Value.TillFirstSpace();
            }
            set { this._data.CallName.Value = value; }
        }

        public string Initials
        {
            get { return this._data.Initials.Value.Trim(); }
            set { this._data.Initials.Value = value; }
        }

        public string LastNamePrefix
        {
            get { return this._data.SurnamePrefix.Value.Trim(); }
            set { this._data.SurnamePrefix.Value = value; }
        }

        public string Surname
        {
            get { return this._data.Surname.Value.Trim(); }
            set { this._data.Surname.Value = value; }
        }

        public string BusinessUnit
        {
            get { return this._data.BusinessUnit.Value; }
            set { this._data.BusinessUnit.Value = value; }
        }

        public string FullName
        {
            // Worked case: FirstName "Piet", prefix "van" and Surname "Dijk" give "Piet van Dijk";
            // with no first name but Initials "P." the result is "P. van Dijk". A prefix ending in
            // an apostrophe, such as "d'", gets no space, giving "Piet d'Hondt". With neither
            // first name nor initials, LastName is used, and there the prefix is capitalized.
            get
            {
                if (this.FirstName.Length == 0 && this.Initials.Length == 0)
                    return this.LastName;

                string name = this.FirstName.Length > 0 ? this.FirstName + " " : this.Initials + " ";
                if (this.LastNamePrefix.Length > 0)
                {
                    name += this.LastNamePrefix;
                    if (!this.LastNamePrefix.EndsWith("'"))
                        name += " ";
                }
                return name + this.Surname;
            }
        }

        public string FormalName
        {
            // The first name is never used here, so "P. van Dijk" results even when a first name
            // is stored.
            get { return StringTools.JoinSkipEmpty(" ", this.Initials, this.LastNamePrefix, this.Surname); }
        }

        public string LastName
        {
            // Capitalizes the prefix as at the start of a name, giving "Van Dijk"; the apostrophe
            // rule matches FullName, and the final Trim removes the trailing space when the
            // surname is empty.
            get
            {
                string name = string.Empty;
                if (!string.IsNullOrWhiteSpace(this.LastNamePrefix))
                {
                    name = StringTools.CapitalizeFirstLetter(this.LastNamePrefix);
                    if (!this.LastNamePrefix.EndsWith("'"))
                        name += " ";
                }
                name += this.Surname;
                return name.Trim();
            }
        }

        public string LastNameCommaPrefix
        {
            get { return StringTools.JoinSkipEmpty(", ", this.Surname, this.LastNamePrefix); }
        }

        /// <summary>
        /// List form, e.g. "Jansen, Piet van (Verkoop)"; the business unit alone when there is no
        /// surname.
        /// </summary>
        public string LastNameCallNameBusinessUnit
        {
            get
            {
                // Initials stand in only when CallName is empty, which needs both a blank call
                // name and an empty result from the first name. The prefix follows the given name
                // and keeps its stored case.
                if (this.Surname.Length == 0)
                    return this.BusinessUnit;
                string name = this.Surname;
                if (this.CallName.Length > 0)
                    name += ", " + this.CallName;
                else if (this.Initials.Length > 0)
                    name += ", " + this.Initials;
                if (this.LastNamePrefix.Length > 0)
                    name += " " + this.LastNamePrefix;
                if (!string.IsNullOrWhiteSpace(this.BusinessUnit))
                    name += " (" + this.BusinessUnit + ")";
                return name;
            }
        }

        private Client Client
        {
            // Loaded from ClientId on first use and kept until the ClientId setter or SetData
            // clears it.
            get { return this._client ?? (this._client = new Client(this.ClientId)); }
        }

        /// <summary>
        /// Address head for this person at the client's address.
        /// </summary>
        public string FullAddress
        {
            // Two lines: the client's address head for this person, then the client's formatted
            // address.
            get { return this.Client.GenerateAddressHead(this) + Environment.NewLine + this.Client.FormattedAddress; }
        }

        public string SalutationFemaleMale
        {
            // The two salutation properties differ only in the flag passed to GenerateSalutation
            // (true here, false below); both use the client's language.
            get { return Client.GenerateSalutation(this, this.Client.Language, true); }
        }

        public string SalutationMaleFemale
        {
            get { return Client.GenerateSalutation(this, this.Client.Language, false); }
        }
        #endregion Properties

        #region Contact information
        private ContactPersonContactInformation ContactInformation
        {
            // Built from this person's Id on first use; the three methods below only forward to
            // it.
            get { return this._contactInformation ?? (this._contactInformation = new ContactPersonContactInformation(this.Id)); }
        }

        public ICollection<string> GetAllEmailAddresses()
        {
            return this.ContactInformation.GetAllEmailAddresses();
        }

        public string GetFirstTelephoneNumber()
        {
            return this.ContactInformation.GetFirstTelephoneNumber();
        }

        public string GetFirstMobileNumber()
        {
            return this.ContactInformation.GetFirstMobileNumber();
        }
        #endregion Contact information
    }
}
