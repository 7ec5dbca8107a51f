/*
 * Holds one client record for letters and billing. A ClientData object carries the fields, and
 * most properties read and write it directly. Contact entries, extra addresses and retainers are
 * child collections that are created on first use and written by Save only when present. Names,
 * address heads and salutations are built from the fields, with the layout chosen by company name,
 * client type, country code and language, and the salutation texts come from a static table. Case,
 * activity and disbursement links are read through query readers, cached per instance, and feed
 * CalculateAmountToBill and DeleteValidation, while Validate claims the client number and Save
 * handles a change of type through PreviousType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Entities.ManyToMany;
using SolneTec.BusinessLayer.Entities.OneToMany;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Most members read or write fields of the single ClientData record held in _data, so edits
    /// stay in memory on this object until Save writes them; the nested types at the end wrap child
    /// rows and relationship rows for callers.
    /// </summary>
    public class Client : GenderUser, IBusinessObject, IDeletableBusinessObject, IAddress, IPerson, IClientOrCase, ITaggable, IHasExtraFields, IHasMemo
    {
        /// <summary>
        /// Exposes the record to the GenderUser base as IGenderUserData; the setter casts, so
        /// assigning any object that is not a ClientData throws InvalidCastException.
        /// </summary>
        protected override IGenderUserData GenderData { get => this._data; set => this._data = (ClientData)value; }

        /// <summary>
        /// The one record behind every simple property; each constructor sets it, and afterwards
        /// only SetData replaces it, which Open also goes through.
        /// </summary>
        private ClientData _data;

        #region Contact information
        /// <summary>
        /// Null means the contact entries have not been loaded or created yet; Save relies on that
        /// to skip them, and SetData puts it back to null.
        /// </summary>
        private OneToMany.ClientContactInformation _contactInformation;

        /// <summary>
        /// Created on first access with the Id current at that moment; SetData clears the field so
        /// the next access builds a collection for the new record id.
        /// </summary>
        private ClientContactInformation ContactInformation
        {
            get
            {
                if (this._contactInformation == null)
                    this._contactInformation = new ClientContactInformation(this.Id);
                return this._contactInformation;
            }
        }
        /// <summary>
        /// The Contact wraps the same ContactInformationData object that the collection holds, so
        /// setting its Value or Type changes that entry in memory without a call to UpdateContact.
        /// </summary>
        public Contact GetContact(Guid id)
        {
            return new Contact(ContactInformation.Get(id));
        }

        /// <summary>
        /// Each Contact wraps the collection's own data object; the capacity is preset to the entry
        /// count, and AsReadOnly stops callers from adding or removing items but not from editing
        /// the contacts.
        /// </summary>
        public ICollection<Contact> GetAllContactInfo()
        {
            List<Contact> infoList = new List<Contact>(this.ContactInformation.Count);
            foreach (ContactInformationData info in this.ContactInformation)
            {
                infoList.Add(new Contact(info));
            }
            return infoList.AsReadOnly();
        }

        public ICollection<Contact> GetMainContactInfo()
        {
            // Only entries with no contact person, that is the client's own details, are returned.
            List<Contact> infoList = new List<Contact>(this.ContactInformation.Count);
            infoList.AddRange(
                this.ContactInformation
                    .Where(data => data.ContactPersonId.Value == Guid.Empty)
                    .Select(data => new Contact(data))
            );
            // The preset capacity is the full entry count, which is only an upper bound once the
            // filter drops the entries of contact persons.
            return infoList.AsReadOnly();
        }

        /// <summary>
        /// Builds a new record through ContactInformationCrud, ties it to this client, stores the
        /// enum as its byte value and adds it to the collection, which is created here if needed;
        /// the returned id is what UpdateContact and RemoveContact expect.
        /// </summary>
        public Guid AddContact(ContactInformationTypeEnumeration type, string value)
        {
            ContactInformationData data = ContactInformationCrud.Instance.Create();
            data.ClientId.Value = this.Id;
            data.Data.Value = value;
            data.Type.Value = (byte)type;
            this.ContactInformation.Add(data);
            return data.RecordInformation.Id;
        }

        /// <summary>
        /// Looks the entry up by id in the loaded collection, overwrites both value and type, then
        /// hands it back through Update; both arguments are always written, so a caller changing
        /// only the value must still pass the current type.
        /// </summary>
        public void UpdateContact(Guid id, ContactInformationTypeEnumeration type, string value)
        {
            ContactInformationData data = ContactInformation.Get(id);
            data.Data.Value = value;
            data.Type.Value = (byte)type;
            ContactInformation.Update(data);
        }

        /// <summary>
        /// Removal goes through the same collection that Save writes when it has been loaded.
        /// </summary>
        public void RemoveContact(Guid id)
        {
            ContactInformation.Remove(id);
        }

        /// <summary>
        /// Both halves are deferred LINQ queries over the same collection, so nothing is filtered
        /// until the result is enumerated; every phone number comes before any mobile, and entries
        /// of contact persons are included.
        /// </summary>
        public IEnumerable<string> GetAllPhoneAndMobileNumbers()
        {
            return GetAllContactDetailsOfType(ContactInformationTypeEnumeration.Phone).Concat(GetAllContactDetailsOfType(ContactInformationTypeEnumeration.Mobile));
        }

        /// <summary>
        /// Same order as GetAllPhoneAndMobileNumbers, but each half keeps only the client's own
        /// entries, those whose contact person id is Guid.Empty.
        /// </summary>
        public IEnumerable<string> GetPhoneAndMobileNumbers()
        {
            return GetRelationContactDetailsOfType(ContactInformationTypeEnumeration.Phone).Concat(GetRelationContactDetailsOfType(ContactInformationTypeEnumeration.Mobile));
        }

        /// <summary>
        /// Returns the collection's own GetAllTelephoneNumbersWithContactPerson result unchanged;
        /// any filtering or pairing happens in ClientContactInformation.
        /// </summary>
        public ICollection<ContactInformationWithContactPerson> GetAllTelephoneNumbersWithContactPerson()
        {
            return ContactInformation.GetAllTelephoneNumbersWithContactPerson();
        }

        /// <summary>
        /// Like GetAllContactDetailsOfType, but limited to the client's own entries without a
        /// contact person.
        /// </summary>
        private IEnumerable<string> GetRelationContactDetailsOfType(ContactInformationTypeEnumeration type)
        {
            // The type is compared as a byte, the same form AddContact and UpdateContact store;
            // values that are empty or only whitespace are dropped, so callers never get blank
            // entries.
            return this.ContactInformation.Where(
                info => info.ContactPersonId.Value == Guid.Empty 
                    && info.Type.Value == (byte)type 
                    && !string.IsNullOrWhiteSpace(info.Data.Value))
                .Select(info => info.Data.Value);
        }

        /// <summary>
        /// Unlike GetRelationContactDetailsOfType this also keeps entries of contact persons; the
        /// query is deferred, so changes to the collection show up whenever the result is
        /// enumerated again.
        /// </summary>
        public IEnumerable<string> GetAllContactDetailsOfType(ContactInformationTypeEnumeration type)
        {
            return this.ContactInformation.Where(
                info => info.Type.Value == (byte)type 
                    && !string.IsNullOrWhiteSpace(info.Data.Value))
                .Select(info => info.Data.Value);
        }

        /// <summary>
        /// The ?? turns an empty sequence into an empty string, so callers can print the result
        /// without a null check; the other GetFirst methods use the same pattern.
        /// </summary>
        public string GetFirstPhoneNumber()
        {
            return GetPhoneNumbers().FirstOrDefault() ?? string.Empty;
        }

        public IEnumerable<string> GetPhoneNumbers()
        {
            return GetRelationContactDetailsOfType(ContactInformationTypeEnumeration.Phone);
        }

        /// <summary>
        /// Covers every phone entry including those of contact persons, while GetPhoneNumbers
        /// returns only the client's own.
        /// </summary>
        public IEnumerable<string> GetAllPhoneNumbers()
        {
            return GetAllContactDetailsOfType(ContactInformationTypeEnumeration.Phone);
        }

        public string GetFirstPhoneOrMobileNumber()
        {
            // The phone list is preferred; mobiles are used only when there is no phone number at
            // all.
            return GetPhoneNumbers().FirstOrDefault() ?? GetMobileNumbers().FirstOrDefault() ?? string.Empty;
        }

        public IEnumerable<string> GetMobileNumbers()
        {
            return GetRelationContactDetailsOfType(ContactInformationTypeEnumeration.Mobile);
        }

        public string GetFirstMobileNumber()
        {
            return GetMobileNumbers().FirstOrDefault() ?? string.Empty;
        }

        public IEnumerable<string> GetFaxNumbers()
        {
            return GetRelationContactDetailsOfType(ContactInformationTypeEnumeration.Fax);
        }

        public string GetFirstFaxNumber()
        {
            return GetFaxNumbers().FirstOrDefault() ?? string.Empty;
        }

        public IEnumerable<string> GetEmailAddresses()
        {
            return GetRelationContactDetailsOfType(ContactInformationTypeEnumeration.Email);
        }

        public IEnumerable<string> GetAllEmailAddresses()
        {
            // Example: contact e-mails p@x and q@x with billing address q@x give p@x, q@x; a
            // billing address written Q@X would be kept as a third item.
            var list = new List<string>();
            list.AddRange(GetAllContactDetailsOfType(ContactInformationTypeEnumeration.Email));
            if (!string.IsNullOrWhiteSpace(this.BillingEmailAddress))
                list.Add(this.BillingEmailAddress);
            if (!string.IsNullOrWhiteSpace(this.BillingCCEmailAddress))
                list.Add(this.BillingCCEmailAddress);
            // Billing addresses are added after contact emails, and exact duplicates are removed
            // with ordinal comparison, so case variants both remain.
            return list.Distinct();
        }

        /// <summary>
        /// Returns the collection's own result unchanged, like the telephone variant above.
        /// </summary>
        public ICollection<ContactInformationWithContactPerson> GetAllEmailAddressesWithContactPerson()
        {
            return ContactInformation.GetAllEmailAddressesWithContactPerson();
        }

        /// <summary>
        /// Takes the first of the client's own e-mail entries only; billing addresses are not
        /// considered, unlike GetAllEmailAddresses.
        /// </summary>
        public string GetFirstEmailAddress()
        {
            return GetEmailAddresses().FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Used by bulk readers to fill the collection without a per-client query; it creates the
        /// collection if needed.
        /// </summary>
        internal void AddContactInformationFromQuery(ContactInformationData data)
        {
            // Uses the same lazy creation as the ContactInformation property, so a later normal
            // access finds the entries filled here instead of building a new collection.
            if (this._contactInformation == null)
                this._contactInformation = new OneToMany.ClientContactInformation(this.Id);
            this._contactInformation.AddFromQuery(data);
        }
        #endregion

        #region Extra address
        internal void AddExtraAddressFromQuery(ExtraAddressData data)
        {
            // Mirrors AddContactInformationFromQuery: the collection is created with the current
            // Id if absent, so ClientExtraAddress later returns the rows added here.
            if (this._extraAddress == null)
                this._extraAddress = new OneToMany.ClientExtraAddress(this.Id);
            this._extraAddress.AddFromQuery(data);
        }

        /// <summary>
        /// Duplicates are detected on type plus value text; the first occurrence is kept and the
        /// client is saved at the end, writing the client record too.
        /// </summary>
        public void RemoveContactDuplicates()
        {
            // Holds one key per contact that was kept; each Contains call is a linear scan of this
            // list.
            List<string> duplicateCheckerList = new List<string>();

            // GetAllContactInfo returns a new list, so removing entries from the collection inside
            // this loop does not change the sequence being enumerated.
            foreach(Contact contact in GetAllContactInfo())
            {
                // Type and value are joined without a separator, so different type names and
                // values can in principle produce the same key.
                if(duplicateCheckerList.Contains(contact.Type.ToString() + contact.Value))
                {
                    // Example: Phone 123, Phone 123 and Mobile 123 give the keys Phone123,
                    // Phone123 and Mobile123, so only the second phone entry is removed and the
                    // mobile entry stays.
                    RemoveContact(contact.Id);
                }
                else
                {
                    duplicateCheckerList.Add(contact.Type.ToString() + contact.Value);
                }
            }
            // Save runs even when nothing was removed, so it also writes the client record and
            // every other loaded collection.
            Save();
        }

        /// <summary>
        /// Lazily created like ContactInformation; the backing field _extraAddress is declared
        /// among the retainer fields below.
        /// </summary>
        private OneToMany.ClientExtraAddress ClientExtraAddress
        {
            get
            {
                if (this._extraAddress == null)
                    this._extraAddress = new OneToMany.ClientExtraAddress(this.Id);
                return this._extraAddress;
            }
        }

        public ExtraAddress GetExtraAddress(Guid id)
        {
            // Wraps the collection's own data object, so edits through the returned ExtraAddress
            // change that entry in memory; the ExtraAddress cannot store itself, because its Save
            // throws.
            return new ExtraAddress(this.ClientExtraAddress.Get(id));
        }

        public ICollection<ExtraAddress> GetAllExtraAddress()
        {
            // Each wrapper shares its data object with the collection; the read-only list only
            // blocks adding and removing.
            List<ExtraAddress> addressList = new List<ExtraAddress>(this.ClientExtraAddress.Count);
            foreach (ExtraAddressData data in this.ClientExtraAddress)
            {
                addressList.Add(new ExtraAddress(data));
            }
            return addressList.AsReadOnly();
        }

        public ExtraAddress GetMailingAddress()
        {
            // The first extra address flagged as mailing address wins; without one, the main
            // address is copied into an unsaved ExtraAddress.
            if (this.ClientExtraAddress.Any(address => address.IsMailingAddress.Value))
                return new ExtraAddress(this.ClientExtraAddress.First(address => address.IsMailingAddress.Value));

            // The fallback is built with the public ExtraAddress constructor, which creates a
            // fresh record through ExtraAddressCrud; it is not added to the collection and gets no
            // AddressHead.
            return new ExtraAddress
            {
                StreetName = this.StreetName,
                HouseNumber = this.HouseNumber,
                PostalCode = this.PostalCode,
                City = this.City,
                State = this.State,
                Country = this.Country
            };
        }

        /// <summary>
        /// Copies every address part from any IAddress, including another client or an
        /// ExtraAddress; setting isMailingAddress does not clear the flag on other entries, so
        /// several can carry it and GetMailingAddress then takes the first.
        /// </summary>
        public Guid AddExtraAddress(string addressHead, IAddress address, bool isMailingAddress)
        {
            ExtraAddressData data = ExtraAddressCrud.Instance.Create();
            data.ClientId.Value = this.Id;
            data.AddressHead.Value = addressHead;
            data.Street.Value = address.StreetName;
            data.HouseNumber.Value = address.HouseNumber;
            data.PostalCode.Value = address.PostalCode;
            data.City.Value = address.City;
            data.State.Value = address.State;
            data.Country.Value = address.Country;
            data.IsMailingAddress.Value = isMailingAddress;
            this.ClientExtraAddress.Add(data);
            return data.RecordInformation.Id;
        }

        /// <summary>
        /// Overwrites every field of the entry, including ClientId, which is set to this client
        /// again, then passes the entry back through Update.
        /// </summary>
        public void UpdateExtraAddress(Guid id, string addressHead, IAddress address, bool isMailingAddress)
        {
            ExtraAddressData data = this.ClientExtraAddress.Get(id);
            data.ClientId.Value = this.Id;
            data.AddressHead.Value = addressHead;
            data.Street.Value = address.StreetName;
            data.HouseNumber.Value = address.HouseNumber;
            data.PostalCode.Value = address.PostalCode;
            data.City.Value = address.City;
            data.State.Value = address.State;
            data.Country.Value = address.Country;
            data.IsMailingAddress.Value = isMailingAddress;
            this.ClientExtraAddress.Update(data);
        }

        public void RemoveExtraAddress(Guid id)
        {
            this.ClientExtraAddress.Remove(id);
        }

        #endregion

        #region Retainers

        /// <summary>
        /// Retainer rows of this client; null until Retainers is first read, and Save writes them
        /// only when not null.
        /// </summary>
        private OneToMany.ClientRetainer _retainers;
        /// <summary>
        /// Extra addresses; created by ClientExtraAddress or AddExtraAddressFromQuery, written by
        /// Save only when present, and not reset by SetData.
        /// </summary>
        private OneToMany.ClientExtraAddress _extraAddress;
        /// <summary>
        /// Static, so every Client instance and every GenerateSalutation caller shares the one
        /// table built by PrepareDictionarySalutation.
        /// </summary>
        private static Dictionary<SalutationDictionaryKeys, Dictionary<Language, string>> _dictionarySalutation;
        /// <summary>
        /// Cache behind ExtraFieldValues; stays null until the first read or until the setter
        /// assigns it.
        /// </summary>
        private IDictionary<ExtraField, string> _extraFieldValues;
        /// <summary>
        /// Cached category object; CategoryId clears it when the id changes, so Category builds a
        /// new one for the new id.
        /// </summary>
        private ClientCategory _category;
        private List<Tag> _tagsList;
        /// <summary>
        /// Backing field for Tags; it lives only on this object and is not part of the stored
        /// record.
        /// </summary>
        private string _tags;
        /// <summary>
        /// Both parts of the house number split are cached here; SplitHouseNumberAndSuffix fills
        /// them together and treats two non-null values as already done.
        /// </summary>
        private string _houseSuffix;
        private string _houseNumberWithoutSuffix;
        /// <summary>
        /// Cached result of CountryLogic.GetCountry; the Country setter clears it so CountryClass
        /// looks the country up again.
        /// </summary>
        private CountryLogic.Country _countryClass;
        /// <summary>
        /// Relationship caches, each filled by its Init method on first use and kept for the life
        /// of this object; SetData does not reset them.
        /// </summary>
        private List<CaseRelationship> _caseRelationships;
        private List<ActivityRelationship> _activityRelationships;
        private List<DisbursementRelationship> _disbursementRelationships;

        /// <summary>
        /// Created with the client's Id on first access; the same ClientRetainer then serves
        /// GetAllRetainers, GetNonSettledRetainers and Save.
        /// </summary>
        private ClientRetainer Retainers
        {
            get
            {
                if (this._retainers == null)
                    this._retainers = new ClientRetainer(this.Id);
                return this._retainers;
            }
        }

        /// <summary>
        /// Returns a new mutable list on every call, holding one read-only Retainer wrapper per
        /// row; adding to it does not change the collection.
        /// </summary>
        public ICollection<Retainer> GetAllRetainers()
        {
            ICollection<Retainer> list = new List<Retainer>();
            foreach (RetainerData data in Retainers)
            {
                list.Add(new Retainer(data));
            }
            return list;
        }

        /// <summary>
        /// Keeps only rows whose IsSettled value is false, so a retainer that is partly used but
        /// not settled is still listed.
        /// </summary>
        public ICollection<Retainer> GetNonSettledRetainers()
        {
            ICollection<Retainer> list = new List<Retainer>();
            foreach (RetainerData data in Retainers)
            {
                if (data.IsSettled.Value == false)
                    list.Add(new Retainer(data));
            }
            return list;
        }
        #endregion

        /// <summary>
        /// A new client takes a fresh record from ClientCrud.Create, and its gender is set to
        /// Unknown through the base class.
        /// </summary>
        public Client()
        {
            this._data = ClientCrud.Instance.Create();
            this.Gender = Gender.Unknown;
        }

        /// <summary>
        /// Reads the client record by id; child collections and relationships are read later, on
        /// first access.
        /// </summary>
        public Client(Guid id)
        {
            this._data = ClientCrud.Instance.Read(id);
        }

        /// <summary>
        /// Wraps an already loaded record without reading, as Anonimize does with its copy.
        /// </summary>
        internal Client(ClientData data)
        {
            this._data = data;
        }

        /// <summary>
        /// The id comes from the record's RecordInformation, so it follows SetData and Open, while
        /// extra addresses and retainers already created keep the id they were built with.
        /// </summary>
        public virtual Guid Id
        {
            get { return this._data.RecordInformation.Id; }
        }

        /// <summary>
        /// Returns an unsaved copy with a new id; names become their first letter followed by the
        /// client number, and other personal fields are cleared.
        /// </summary>
        public Client Anonimize()
        {
            ClientData data = new ClientData(this._data);
            // A new id is assigned to the copy, so the returned client does not carry the source's
            // id.
            data.RecordInformation.Id = Guid.NewGuid();
            // Substring throws on an empty value; this relies on HasValue meaning a non-empty
            // string.
            if (data.FirstName.HasValue)
                data.FirstName.Value = data.FirstName.Value.Substring(0, 1) + data.Number.Value;
            // Example: a company name starting with K and client number 1042 becomes K1042; the
            // number itself is left as it was.
            if (data.CompanyName.HasValue)
                data.CompanyName.Value = data.CompanyName.Value.Substring(0, 1) + data.Number.Value;
            if (data.Surname.HasValue)
                data.Surname.Value = data.Surname.Value.Substring(0, 1) + data.Number.Value;
            data.Initials.Value = string.Empty;
            data.SurnamePrefix.Value = string.Empty;
            data.CompanyNamePrefix.Value = string.Empty;
            data.Street.Value = string.Empty;
            data.TradeRegisterNumber.Value = string.Empty;
            data.HouseNumber.Value = string.Empty;
            data.PostalCode.Value = string.Empty;
            data.City.Value = string.Empty;
            data.State.Value = string.Empty;
            data.BillingEmailAddress.Value = string.Empty;
            data.BillingCCEmailAddress.Value = string.Empty;
            data.BillingBCCEmailAddress.Value = string.Empty;
            data.AlienNumber.Value = string.Empty;
            // new DateTime() has zero ticks, which Validate treats as no birth date entered, so
            // the year warnings stay away for the copy.
            data.BirthDate.Value = new DateTime();
            return new Client(data);
        }

        /// <summary>
        /// Uses the surname-first form without line breaks, so a company with a person shows as
        /// company name, a slash and the person.
        /// </summary>
        public override string ToString()
        {
            return GetLastNameFirstName(false);
        }

        #region Properties

        public string FullName
        {
            get
            {
                // With no first name and no initials, the last name form is used, which
                // capitalises the prefix.
                if (this._data.FirstName.Value.Length == 0 && this._data.Initials.Value.Length == 0)
                    return this.LastName;

                // Example: first name F, prefix van and surname S give F van S; with no first name
                // but initials A.B. the result is A.B. van S. The raw stored values are used here,
                // not the trimmed properties.
                string name = string.Empty;
                if (this._data.FirstName.Value.Length > 0)
                    name += this._data.FirstName.Value + " ";
                else if (this._data.Initials.Value.Length > 0)
                    name += this._data.Initials.Value + " ";
                if (this._data.SurnamePrefix.Value.Length > 0)
                {
                    name += this._data.SurnamePrefix.Value;
                    // A prefix ending in an apostrophe joins the surname without a space, so "d'"
                    // and "Artagnan" give "d'Artagnan".
                    if (!this._data.SurnamePrefix.Value.EndsWith("'"))
                        name += " ";
                }
                name += this._data.Surname.Value;
                return name;
            }
        }

        /// <summary>
        /// Joins the trimmed initials, prefix and surname in that order with a space through
        /// StringTools.JoinSkipEmpty; first names never appear in this form.
        /// </summary>
        public string FormalName
        {
            get
            {
                return StringTools.JoinSkipEmpty(" ", this.Initials, this.LastNamePrefix, this.Surname);
            }
        }

        public string LastName
        {
            get
            {
                // The prefix passes through CapitalizeFirstLetter before the surname is added, a
                // prefix that is only whitespace is skipped, and the final Trim removes a trailing
                // space when the surname is empty.
                string name = string.Empty;
                if (!string.IsNullOrWhiteSpace(LastNamePrefix))
                {
                    name = StringTools.CapitalizeFirstLetter(this.LastNamePrefix);
                    if (!this._data.SurnamePrefix.Value.EndsWith("'"))
                        name += " ";
                }
                name += this.Surname;
                return name.Trim();
            }
        }

        /// <summary>
        /// Puts the surname first and the prefix after a comma and space, as in S, van, both joined
        /// through JoinSkipEmpty.
        /// </summary>
        public string LastNameCommaPrefix
        {
            get
            {
                return StringTools.JoinSkipEmpty(", ", this.Surname, this.LastNamePrefix);
            }
        }

        public string LastNameFirstName
        {
            get
            {
                return GetLastNameFirstName(false);
            }
        }

        public string LastNameFirstNameWithNewLine
        {
            get
            {
                return GetLastNameFirstName(true);
            }
        }

        private string GetLastNameFirstName(bool useNewLine)
        {
            // Example for a person: surname S, first name F and prefix van give S, F van. A
            // company C with prefix P and that person gives C, P / S, F van, or a line break in
            // place of the slash when useNewLine is true.
            string name = string.Empty;
            if (IsCompany)
            {
                name += this._data.CompanyName.Value;
                if (this._data.CompanyNamePrefix.Value.Length > 0)
                    name += ", " + this._data.CompanyNamePrefix.Value;
                // For a company, person details are appended after a separator only if any name
                // part exists; otherwise only the company name is returned.
                if (this._data.Surname.Value.Length > 0 ||
                    this._data.FirstName.Value.Length > 0 ||
                    this._data.Initials.Value.Length > 0 ||
                    this._data.SurnamePrefix.Value.Length > 0)
                {
                    name += useNewLine ? Environment.NewLine : " / ";
                }
                else
                {
                    return name;
                }
            }
            // fillString is set only when a surname exists, so a person with just a first name
            // gets that name without a leading comma.
            string fillString = string.Empty;
            if (this._data.Surname.Value.Length > 0)
            {
                name += this._data.Surname.Value;
                fillString = ", ";
            }
            if (this._data.FirstName.Value.Length > 0)
                name += fillString + this._data.FirstName;
            else if (this._data.Initials.Value.Length > 0)
                name += fillString + this._data.Initials;
            // The prefix goes last, after the first name or initials, and is separated by a single
            // space.
            if (this._data.SurnamePrefix.Value.Length > 0)
                name += " " + this._data.SurnamePrefix;
            return name;
        }

        /// <summary>
        /// Only CompanyManyContacts clients list their contact persons; the foreach reads the
        /// ContactPersons property once, so the query runs once per call.
        /// </summary>
        public string GetCompanyNameWithManyContacts()
        {
            string companyName = string.Empty;
            if (this._data.Type.Value == ClientType.CompanyManyContacts)
            {
                companyName += this._data.CompanyName.Value;
                if (this._data.CompanyNamePrefix.Value.Length > 0)
                    companyName += ", " + this._data.CompanyNamePrefix.Value;
                foreach (ContactPerson person in ContactPersons)
                {
                    // Persons whose LastNameCallNameBusinessUnit is null or empty add nothing, so
                    // no empty dash lines appear; each other person adds a line break, a space, a
                    // dash, a space and that text.
                    string personString = person.LastNameCallNameBusinessUnit;
                    companyName += string.IsNullOrEmpty(personString) ? "" : Environment.NewLine + " - " + personString;
                }
            }
            else
            {
                // Other types use the two-line surname-first form, so a company with one person
                // still shows the person below the company name.
                companyName += this.GetLastNameFirstName(true);
            }

            return companyName;
        }

        /// <summary>
        /// Each legal form check requires IsCompany and then tests CompanyFullName, the prefix
        /// followed by the name, against the listed spellings through
        /// StringTools.StartOrEndsWithWord; a private person always gives false.
        /// </summary>
        public bool IsBV()
        {
            return IsCompany && StringTools.StartOrEndsWithWord(this.CompanyFullName, new string[] { "B.V.", "BV" });
        }

        public bool IsNV()
        {
            return IsCompany && StringTools.StartOrEndsWithWord(this.CompanyFullName, new string[] { "N.V.", "NV" });
        }

        public bool IsVof()
        {
            return IsCompany && StringTools.StartOrEndsWithWord(this.CompanyFullName, new string[] { "vof", "v.o.f." });
        }

        public bool IsStichting()
        {
            return IsCompany && StringTools.StartOrEndsWithWord(this.CompanyFullName, new string[] { "Stichting" });
        }

        public bool IsGemeente()
        {
            return IsCompany && StringTools.StartOrEndsWithWord(this.CompanyFullName, new string[] { "Gemeente" });
        }

        /// <summary>
        /// A client has no business unit of its own; the empty value makes GenerateAddressHead skip
        /// the business unit line when the client itself is the person.
        /// </summary>
        public string BusinessUnit
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks the country up with CountryLogic.GetCountry on every read instead of using the
        /// cached CountryClass, and passes the client itself as the IAddress to format.
        /// </summary>
        public string FormattedAddress
        {
            get { return CountryLogic.GetCountry(Country).FormatAddress(this); }
        }

        public string AllAddressesEnumeration(int limit = -1)
        {
            string addresses = string.Empty;
            // A limit of 1 or no extra addresses gives the main address in its normal multi-line
            // form; otherwise each address is numbered on one line.
            if (this.ClientExtraAddress.Count == 0 || limit == 1)
            {
                addresses += this.FormattedAddress;
            }
            else
            {
                // Example: with two extra addresses and the default limit the result is 1. main,
                // 2. first extra and 3. second extra, each on its own line with its inner line
                // breaks turned into comma and space.
                int addressCounter = 2;
                addresses = "1. " + StringTools.ReplaceNewLines(FormattedAddress, ", ");
                foreach(ExtraAddress extraAddress in this.GetAllExtraAddress())
                {
                    addresses += Environment.NewLine + addressCounter + ". " + StringTools.ReplaceNewLines(extraAddress.FormattedAddress, ", ");
                    addressCounter++;
                    // The main address is number 1, so a limit of 3 shows the main address and two
                    // extra addresses; zero or negative means no limit.
                    if (limit > 1 && addressCounter > limit) break;
                }
            }

            return addresses;
        }

        /// <summary>
        /// AddressHead goes through GenerateAddressHead, so this holds the stored head when one is
        /// set, otherwise a head generated with the client as its own person.
        /// </summary>
        public string FullAddress
        {
            get { return this.AddressHead + Environment.NewLine + this.FormattedAddress; }
        }

        public string CodedAddress
        {
            get
            {
                // With an automatic head, a ManyContactPersons object is passed as the person, so
                // name parts come out as code strings that SubstituteCodesFromString can fill in;
                // a stored head is used as it is.
                var head = this.AutoAddressHead ? GenerateAddressHead(new ManyContactPersons(this), false) : this._data.AddressHead.Value;
                return head + Environment.NewLine + this.FormattedAddress;
            }
        }

        public string GetValidBsn()
        {
            if (string.IsNullOrWhiteSpace(this.SocialSecurityNumber))
                return "";

            // Seven to nine digits are accepted and left padded to nine: "1234567" becomes
            // "001234567" before the checksum test.
            string fullClean = this.SocialSecurityNumber.StripAllNonDigits();
            if (fullClean.Length < 7 || fullClean.Length > 9)
                return "";

            // Ensure nine digits
            fullClean = fullClean.PadLeft(9, '0');

            // Only a number accepted by ClientLogic.CheckBsnNumber is returned, in its padded nine
            // digit form; every failure path gives an empty string, never null.
            if (ClientLogic.CheckBsnNumber(fullClean))
                return fullClean;

            return "";
        }

        public string GetValidAlienNumber()
        {
            if (string.IsNullOrWhiteSpace(this.AlienNumber))
                return "";

            // Example: 1234-5678 keeps eight digits and becomes 0012345678, while an entry with
            // seven digits is rejected.
            string fullClean = this.AlienNumber.StripAllNonDigits();
            // Eight to ten digits are accepted and padded to ten; no checksum is applied, unlike
            // the BSN.
            if (fullClean.Length < 8 || fullClean.Length > 10)
                return "";

            // Ensure 10 digits
            fullClean = fullClean.PadLeft(10, '0');
            return fullClean;
        }

        public string SocialSecurityNumber
        {
            get { return this._data.SocialSecurityNumber.Value; }
            set { this._data.SocialSecurityNumber.Value = value; }
        }

        /// <summary>
        /// Language picks the salutation text and, when French, also selects the French address
        /// head layout outside NL and DE.
        /// </summary>
        public virtual Language Language
        {
            get { return this._data.Language.Value; }
            set { this._data.Language.Value = value; }
        }

        public string Memo
        {
            get { return this._data.Memo.Value; }
            set { this._data.Memo.Value = value; }
        }

        public virtual string BillingEmailAddress
        {
            get { return this._data.BillingEmailAddress.Value; }
            set { this._data.BillingEmailAddress.Value = value; }
        }

        public virtual string BillingCCEmailAddress
        {
            get { return this._data.BillingCCEmailAddress.Value; }
            set { this._data.BillingCCEmailAddress.Value = value; }
        }

        public virtual string BillingBCCEmailAddress
        {
            get { return this._data.BillingBCCEmailAddress.Value; }
            set { this._data.BillingBCCEmailAddress.Value = value; }
        }

        public string SalutationFemaleMale
        {
            get
            {
                // Any address containing Rechtbank or Gerechtshof, including in the address head,
                // gets the fixed court salutation regardless of gender or language.
                if(this.FullAddress.Contains(RECHTBANK) || this.FullAddress.Contains(GERECHTSHOF))
                {
                    return Internationalization.I.T("Edelachtbare vrouwe/heer,");
                }

                // true asks for the female-first wording when the gender is unknown or the last
                // name is missing; the client's own Language selects the text.
                return GenerateSalutation(this, this.Language, true);
            }
        }

        public string SalutationMaleFemale
        {
            get 
            {
                // FullAddress is built twice here, each time generating the address head, and
                // String.Contains compares ordinally, so case matters.
                if (this.FullAddress.Contains(RECHTBANK) || this.FullAddress.Contains(GERECHTSHOF))
                {
                    return Internationalization.I.T("Edelachtbare vrouwe/heer,");
                }

                // false selects the male-first wording for the same unknown cases as
                // SalutationFemaleMale.
                return GenerateSalutation(this, this.Language, false);
            }
        }

        internal static string GenerateSalutation(IPerson person, Language language, bool isSalutationFemaleMale)
        {
            #region Preparation
            // Builds the static table on the first call from any caller, so GenerateSalutation
            // needs no separate setup.
            PrepareDictionarySalutation();
            #endregion Preparation

            // IsMale and IsFemale are tested before Gender, so a person with either flag never
            // reaches the non-binary text. Example: a last name, Gender Unknown and
            // isSalutationFemaleMale true select WithLastNameUnknownGenderFemaleMale, which in
            // Dutch is Geachte mevrouw/heer [LASTNAME],.
            SalutationDictionaryKeys salutationDictionaryKey;
            // The null-conditional makes a null person count as having no last name, so none of
            // its other members are touched before the lookup.
            if(string.IsNullOrWhiteSpace(person?.LastName))
            {
                if (isSalutationFemaleMale)
                    salutationDictionaryKey = SalutationDictionaryKeys.NoLastNameFemaleMale;
                else
                    salutationDictionaryKey = SalutationDictionaryKeys.NoLastNameMaleFemale;
            }
            else
            {
                // Gender is checked only after a last name is present; without a last name the
                // generic greeting is used whatever the gender.
                if(person.IsMale)
                    salutationDictionaryKey = SalutationDictionaryKeys.MaleWithLastName;
                else if (person.IsFemale)
                    salutationDictionaryKey = SalutationDictionaryKeys.FemaleWithLastName;
                else if (person.Gender == Gender.NonBinary)
                    salutationDictionaryKey = SalutationDictionaryKeys.NonBinaryWithLastName;
                else if (isSalutationFemaleMale)
                    salutationDictionaryKey = SalutationDictionaryKeys.WithLastNameUnknownGenderFemaleMale;
                else
                    salutationDictionaryKey = SalutationDictionaryKeys.WithLastNameUnknownGenderMaleFemale;
            }

            // Returns an empty string when a key or language has no entry, so a language missing
            // from the tables gives no salutation rather than an exception.
            if(_dictionarySalutation.TryGetValue(salutationDictionaryKey, out var dictionary) && dictionary.TryGetValue(language, out var salutation))
            {
                // A null person can only reach here through the no last name keys, whose texts
                // contain no placeholders to replace.
                if (person == null) return salutation;
                else
                {
                    // All three placeholders are replaced whatever the key, so any table text may
                    // use any of them; for a Client, LastName brings in the prefix as the LastName
                    // property builds it.
                    return salutation
                            .Replace(LASTNAME_PATTERN, person.LastName)
                            .Replace(FULLNAME_PATTERN, person.FullName)
                            .Replace(FORMALNAME_PATTERN, person.FormalName);
                }
            }

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Generates the address head for the given person, based on the country of the client.
        /// </summary>
        /// <param name="person"></param>
        /// <param name="showPlaceholders"></param>
        /// <returns></returns>
        #region Methods
        public string GenerateAddressHead(IPerson person, bool showPlaceholders = false)
        {
            // A stored address head always wins; the generated head is used only while
            // AutoAddressHead is true, which is when the stored value is empty.
            if (this._data.AddressHead.Value.Length > 0)
                return this._data.AddressHead.Value;

            // With placeholders requested, a many-contacts company uses code strings in place of a
            // real person so the template can be filled in later.
            if (showPlaceholders && this.Type == ClientType.CompanyManyContacts)
                person = new ManyContactPersons(this);

            string head = string.Empty;

            // The setting decides whether Dutch company heads show a person line and whether it
            // starts with T.a.v.; ShowPersonNameWithTAV is passed to GetSettingAsByte as the
            // fallback, and the byte is cast back to the enum.
            Configuration.InvoiceShowPersonName showPersonSetting = (Configuration.InvoiceShowPersonName)Configuration.Instance.GetSettingAsByte(Configuration.INVOICE_SHOW_PERSONS_NAME, (byte)Configuration.InvoiceShowPersonName.ShowPersonNameWithTAV);

            // Branches are tried in the order NL, DE, FR or French language, BE, then the default;
            // the code comparison is exact and case sensitive, and CountryClass stays cached until
            // Country is set.
            if ("NL".Equals(this.CountryClass.Code))
            {
                string personFormalName = person.FormalName;
                // For a person whose IsLawyer is true the prefix is the Weledelgestrenge text and
                // a line break, otherwise DeHeerMevrouw; both texts come from the person's Gender.
                string prefix = person.IsLawyer() ? person.Gender.Weledelgestrenge + Environment.NewLine : person.Gender.DeHeerMevrouw;
                if (IsCompany)
                {
                    head = this.CompanyFullName;
                    if (!string.IsNullOrEmpty(person.BusinessUnit))
                    {
                        head += Environment.NewLine;
                        head += person.BusinessUnit;
                    }
                    // A setting equal to the enum default hides the person line entirely for Dutch
                    // companies.
                    if (showPersonSetting != default(Configuration.InvoiceShowPersonName) && !string.IsNullOrEmpty(person.FormalName))
                    {
                        head += Environment.NewLine;
                        string beforeName = showPersonSetting == Configuration.InvoiceShowPersonName.ShowPersonNameWithTAV ? "T.a.v." : "";

                        // Without "T.a.v." the honorific starts the line, so it is capitalised;
                        // with it the honorific stays lower case after the prefix.
                        if(beforeName == "")
                        {
                            prefix = prefix.CapitalizeFirstLetter();
                        }
                        // Example with the default setting: company C, honorific h and formal name
                        // N give C, a line break, then T.a.v. h N.
                        head += beforeName + " " + prefix + " " + personFormalName;
                    }
                }
                else
                {
                    // Private persons get a single line, the prefix capitalised and then the
                    // formal name; the company setting plays no part here.
                    head += prefix.CapitalizeFirstLetter() + " " + personFormalName;
                }
            }
            else if ("DE".Equals(this.CountryClass.Code))
            {
                // German heads put the gender word on its own line above the formal name and the
                // company below it; persons with neither IsMale nor IsFemale get no gender line.
                if (person.IsMale)
                {
                    head += "Herrn" + Environment.NewLine;
                }
                if (person.IsFemale)
                {
                    head += "Frau" + Environment.NewLine;
                }
                head += person.FormalName;
                if (IsCompany)
                {
                    head += Environment.NewLine + this.CompanyFullName;
                    if (!string.IsNullOrEmpty(person.BusinessUnit))
                    {
                        head += Environment.NewLine;
                        head += person.BusinessUnit;
                    }
                }
            }
            else if ("FR".Equals(this.CountryClass.Code) || this.Language == Language.French)
            {
                // French-language clients reach this branch in any country but NL and DE,
                // including BE, because it is tested before the BE branch. The company name comes
                // first here, and the person line uses first name and last name instead of
                // FormalName.
                if (IsCompany)
                {
                    head += this.CompanyFullName + Environment.NewLine;
                    if (!string.IsNullOrEmpty(person.BusinessUnit))
                    {
                        head += Environment.NewLine;
                        head += person.BusinessUnit;
                    }
                }
                if (person.IsMale)
                {
                    head += "Monsieur ";
                }
                if (person.IsFemale)
                {
                    head += "Madame ";
                }
                if (person.FirstName.Length > 0)
                    head += person.FirstName + " ";
                head += person.LastName;
            }
            else if ("BE".Equals(this.CountryClass.Code))
            {
                // Belgian heads follow the German order but keep the gender word on the same line
                // as the formal name, with company and business unit below.
                if (person.IsMale)
                {
                    head += "De heer ";
                }
                if (person.IsFemale)
                {
                    head += "Mevrouw ";
                }
                head += person.FormalName;
                if (IsCompany)
                {
                    head += Environment.NewLine + this.CompanyFullName;
                    if (!string.IsNullOrEmpty(person.BusinessUnit))
                    {
                        head += Environment.NewLine;
                        head += person.BusinessUnit;
                    }
                }
            }
            else
            {
                // Attn: appears only for companies with the TAV setting; unlike the NL branch, the
                // enum default setting does not hide the person line here.
                if (IsCompany && showPersonSetting == Configuration.InvoiceShowPersonName.ShowPersonNameWithTAV)
                    head += "Attn: ";
                if (person.IsMale)
                {
                    head += "Mr. ";
                }
                if (person.IsFemale)
                {
                    head += "Ms. ";
                }
                head += person.FormalName;
                if (IsCompany)
                {
                    head += Environment.NewLine + this.CompanyFullName;
                    if (!string.IsNullOrEmpty(person.BusinessUnit))
                    {
                        head += Environment.NewLine;
                        head += person.BusinessUnit;
                    }
                }
            }

            // The branches can leave double spaces, for example "T.a.v." followed by an empty
            // prefix, which this collapses.
            head = StringTools.CleanWhiteSpace(head);
            return head;
        }
        #endregion

        #region Properties
        #region AddressItems

        public virtual string StreetName
        {
            get { return this._data.Street.Value; }
            set { this._data.Street.Value = value; }
        }

        public virtual string HouseNumber
        {
            get
            {
                return this._data.HouseNumber.Value;
            }
            set
            {
                this._data.HouseNumber.Value = value;
            }
        }

        /// <summary>
        /// Both split properties share one cached pass over HouseNumber, so reading either fills
        /// the other.
        /// </summary>
        public string HouseNumberWithoutSuffix
        {
            get
            {
                this.SplitHouseNumberAndSuffix();
                return this._houseNumberWithoutSuffix;
            }
        }

        public string HouseNumberSuffix
        {
            get
            {
                this.SplitHouseNumberAndSuffix();
                return this._houseSuffix;
            }
        }

        /// <summary>
        /// Splits a house number like "12-A" into "12" and "A". The first non-digit starts the
        /// suffix, so "12B3" gives "12" and "B3".
        /// </summary>
        private void SplitHouseNumberAndSuffix()
        {
            // Results are cached for the object's lifetime; setting HouseNumber does not clear
            // them, so later reads still return the old split.
            if (this._houseNumberWithoutSuffix != null && this._houseSuffix != null)
                return;

            // Loop through the string, separating the characters
            var houseNumber = new System.Text.StringBuilder();
            var suffix = new System.Text.StringBuilder();
            bool isSuffix = false; // Indicates if we have reached the suffix
            string s = this.HouseNumber;
            for (int i = 0; i < s.Length; i++)
            {
                // Get the next character
                char c = s[i];
                // Example: 7 bis puts 7 in the number and the space and bis in the suffix. A value
                // starting with a letter, such as A12, leaves the number empty and puts A12 in the
                // suffix, since once the suffix starts later digits stay in it.
                if (char.IsDigit(c) && !isSuffix)
                {
                    // Is a digit, not yet a sufix
                    houseNumber.Append(c);
                }
                else
                {
                    // Is a letter, so the suffix starts here
                    isSuffix = true;
                    suffix.Append(c);
                }
            }
            // An empty house number yields two empty strings; they are non-null, so later reads
            // return them from the cache.
            this._houseNumberWithoutSuffix = houseNumber.ToString();
            // Separators between number and suffix are trimmed so "12 / a" gives suffix "a".
            this._houseSuffix = suffix.ToString().Trim(' ', '-', '\\', '/');
        }

        public virtual string PostalCode
        {
            get { return this._data.PostalCode.Value; }
            set { this._data.PostalCode.Value = value; }
        }

        public virtual string City
        {
            get { return this._data.City.Value; }
            set { this._data.City.Value = value; }
        }

        public virtual string State
        {
            get { return this._data.State.Value; }
            set { this._data.State.Value = value; }
        }

        public string Country
        {
            get { return this._data.Country.Value; }
            set 
            { 
                this._data.Country.Value = value;
                // Clearing the cached country makes CountryClass, and with it the address head and
                // ExtraAddress-style formatting, pick up the new country on next use.
                this._countryClass = null;
            }
        }

        public CountryLogic.Country CountryClass
        {
            get 
            {
                // GetCountry receives the raw stored value; the result is kept until the Country
                // setter clears it.
                if(this._countryClass == null)
                    this._countryClass = CountryLogic.GetCountry(this._data.Country.Value);
                return this._countryClass;
            }
        }
        #endregion AddressItems

        /// <summary>
        /// Only the first display form is returned; the second one from the out parameter is
        /// discarded.
        /// </summary>
        public string CompanyNamePersonNameAndAddress
        {
            get
            {
                string nameTwo;
                return GetCompanyNamePersonNameAndAddress(out nameTwo);
            }
        }

        public bool OutsideEU
        {
            get { return this._data.OutsideEU.Value; }
            set { this._data.OutsideEU.Value = value; }
        }

        public string TradeRegisterNumber
        {
            get { return this._data.TradeRegisterNumber.Value; }
            set { this._data.TradeRegisterNumber.Value = value; }
        }

        public string OinNumber
        {
            get { return this._data.OinNumber.Value; }
            set { this._data.OinNumber.Value = value; }
        }

        public string AlienNumber
        {
            get { return this._data.AlienNumber.Value; }
            set { this._data.AlienNumber.Value = value; }
        }

        #region Categories
        /// <summary>
        /// Used to get and set the refered Category.
        /// </summary>
        public Guid CategoryId
        {
            get { return this._data.CategoryId.Value; }
            set
            {
                // Setting the same id again keeps the cached Category object; a new id clears it
                // so the next read builds a ClientCategory for that id.
                if (this._data.CategoryId.Value.Equals(value)) return;
                this._data.CategoryId.Value = value;
                this._category = null;
            }
        }

        /// <summary>
        /// For directly retrieving the Category of the client.
        /// </summary>
        public ClientCategory Category
        {
            get
            {
                // An empty category id means no category, and null is returned without creating an
                // object.
                if (this._data.CategoryId.Value.Equals(Guid.Empty)) return null;
                if (this._category == null)
                    this._category = new ClientCategory(this._data.CategoryId.Value);
                return this._category;
            }
        }
        #endregion

        public ClientType Type
        {
            get { return this._data.Type.Value; }
            set { this._data.Type.Value = value; }
        }

        /// <summary>
        /// Not stored in the record; Save compares it with Type, and nothing in this class resets
        /// it after Save.
        /// </summary>
        public ClientType PreviousType { get; set; }

        public SendingMethodType SendingMethod
        {
            get
            {
                // E-mail is chosen only with both the PDF flag and a billing address; otherwise
                // falls through to eConnect or paper.
                if (this.SendPdfInvoice && string.IsNullOrEmpty(this.BillingEmailAddress) == false)
                {
                    return SendingMethodType.SendByEmail;
                }

                // Example: SendPdfInvoice true but no billing address, UseEconnect true and an
                // EconnectRecipient set give SendToEconnect; with UseEconnect false the same
                // client gets PrintOnPaper.
                if (this.UseEconnect)
                {
                    if (string.IsNullOrEmpty(this.EconnectRecipient) == false || string.IsNullOrEmpty(this.BillingEmailAddress) == false)
                    {
                        return SendingMethodType.SendToEconnect;
                    }
                }

                return SendingMethodType.PrintOnPaper;
            }
        }

        public bool AutoAddressHead
        {
            // There is no separate flag: an empty stored head means automatic, so assigning an
            // empty AddressHead also turns automatic mode back on.
            get { return this._data.AddressHead.Value.Length == 0; }
            set
            {
                if (value)
                {
                    this._data.AddressHead.Value = string.Empty;
                }
                else
                {
                    // Switching auto off freezes the currently generated head into the stored
                    // value, so later name changes no longer alter it.
                    if (this._data.AddressHead.Value.Length == 0)
                        this._data.AddressHead.Value = GenerateAddressHead(this);
                }
            }
        }

        public string AddressHead
        {
            // The getter always goes through generation, which returns the stored head when one
            // exists.
            get { return GenerateAddressHead(this); }
            set { this._data.AddressHead.Value = value; }
        }

        #region CompanyData
        /// <summary>
        /// Switches on IsCompany, so a company name of only whitespace counts as no company and the
        /// personal FullName is used.
        /// </summary>
        public string CompanyOrPersonFullName
        {
            get
            {
                if (IsCompany)
                    return CompanyFullName;

                return FullName;
            }
        }

        public string CompanyNamePersonNameAndAddressInOneLine
        {
            get
            {
                // Each line break in the formatted address becomes comma and space, and
                // JoinSkipEmpty drops empty parts, so a private person gives name and address
                // only.
                return StringTools.JoinSkipEmpty(", ", CompanyFullName, FullName, FormattedAddress.Replace(Environment.NewLine, ", "));
            }
        }

        /// <summary>
        /// Here the prefix comes before the name with a space, while GetLastNameFirstName and
        /// GetCompanyNamePersonNameAndAddress put it after a comma: prefix P and name C give P C
        /// here and C, P there.
        /// </summary>
        public string CompanyFullName
        {
            get
            {
                string name = this.CompanyName;
                if (this.CompanyPrefix.Length > 0)
                    name = this.CompanyPrefix + " " + name;
                return name;
            }
        }

        public virtual string CompanyName
        {
            get
            {
                return this._data.CompanyName.Value;
            }
            set { this._data.CompanyName.Value = value; }
        }

        /// <summary>
        /// True for any company name with a non-whitespace character, whatever the Type; many name,
        /// head and legal form checks depend on it.
        /// </summary>
        public bool IsCompany
        {
            get { return !string.IsNullOrWhiteSpace(this.CompanyName); }
        }

        public virtual string CompanyPrefix
        {
            // The prefix is trimmed on read, so stored spaces never reach the length checks or
            // joins that use this property.
            get { return this._data.CompanyNamePrefix.Value.Trim(); }
            set { this._data.CompanyNamePrefix.Value = value; }
        }
        #endregion

        #region PersonalData

        public virtual string FirstName
        {
            get { return this._data.FirstName.Value.Trim(); }
            set { this._data.FirstName.Value = value; }
        }

        public string CallName
        {
            get
            {
                // A stored call name that is not blank wins; otherwise the raw first name is cut
                // with TillFirstSpace, and the stored CallName stays empty.
                if(!string.IsNullOrWhiteSpace(this._data.CallName.Value))
                {
                    return this._data.CallName.Value;
                }
                else
                {
                    return this._data.FirstName.Value.TillFirstSpace();
                }
            }
            set
            {
                this._data.CallName.Value = value;
            }
        }

        public virtual string Initials
        {
            get { return this._data.Initials.Value.Trim(); }
            set { this._data.Initials.Value = value; }
        }

        public virtual string LastNamePrefix
        {
            get { return this._data.SurnamePrefix.Value.Trim(); }
            set { this._data.SurnamePrefix.Value = value; }
        }

        public virtual string Number
        {
            // Trimmed on read; Validate, the number claim and the display forms all use this
            // trimmed value.
            get { return this._data.Number.Value.Trim(); }
            set { this._data.Number.Value = value; }
        }

        public virtual string Surname
        {
            get { return this._data.Surname.Value.Trim(); }
            set { this._data.Surname.Value = value; }
        }

        public DateTime BirthDate
        {
            get { return this._data.BirthDate.Value; }
            set { this._data.BirthDate.Value = value; }
        }

        #region Vat

        public virtual string VatNumber
        {
            get { return this._data.VatNumber.Value; }
            set { this._data.VatNumber.Value = value; }
        }
        #endregion

        #endregion PersonalDate

        #region OtherSettings
        public virtual bool SendPdfInvoice
        {
            get { return this._data.SendPdfInvoice.Value; }
            set { this._data.SendPdfInvoice.Value = value; }
        }

        public virtual bool UseEconnect
        {
            get { return this._data.UseEconnect.Value; }
            set { this._data.UseEconnect.Value = value; }
        }

        public virtual string EconnectRecipient
        {
            get { return this._data.EconnectRecipient.Value; }
            set { this._data.EconnectRecipient.Value = value; }
        }

        public bool NoVat
        {
            get { return this._data.NoVat.Value; }
            set { this._data.NoVat.Value = value; }
        }
        #endregion

        public BillingMethod BillingMethod
        {
            get
            {
                // Unlike SendingMethod, this ignores whether any address is present.
                if (this.SendPdfInvoice == true)
                {
                    return BillingMethod.Email;
                }
                else
                {
                    // So a client with SendPdfInvoice set and no billing address has BillingMethod
                    // Email, while SendingMethod falls through to Econnect or paper.
                    if (this.UseEconnect == true)
                    {
                        return BillingMethod.Econnect;
                    }

                    return BillingMethod.Post;
                }
            }
        }

        #region Relationships
        public ContactPersonList ContactPersons
        {
            get
            {
                ContactPersonList list = new ContactPersonList();
                // Runs a fresh database query on every access; callers that loop should keep the
                // result.
                list.ReadList(new SolneTec.DatabaseLayer.DataFilters.ContactPersonFilter { ClientId = this.Id });
                return list;
            }
        }

        /// <summary>
        /// Scans the cached case list in order and returns the first match, or null when this
        /// client has no link to that case.
        /// </summary>
        public CaseRelationship GetCaseRelationshipByCaseId(Guid caseId)
        {
            this.InitCaseRelationships();
            foreach (CaseRelationship r in _caseRelationships)
            {
                if (r.Case.Id == caseId)
                    return r;
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetCaseRelationshipByCaseId, matched on the link record id instead of the
        /// case id.
        /// </summary>
        public CaseRelationship GetCaseRelationshipByRelationshipId(Guid relationshipId)
        {
            this.InitCaseRelationships();
            foreach (CaseRelationship r in _caseRelationships)
            {
                if (r.Relationship.Id == relationshipId)
                    return r;
            }
            return null;
        }

        /// <summary>
        /// Returns the cached list itself, so changes a caller makes to it are seen by later calls
        /// and by CalculateAmountToBill.
        /// </summary>
        public ICollection<CaseRelationship> GetAllCaseRelationships()
        {
            this.InitCaseRelationships();
            return this._caseRelationships;
        }

        private void InitCaseRelationships()
        {
            // Case relationships are read once and cached; links added elsewhere later do not show
            // until a new Client is created.
            if (this._caseRelationships != null) return;
            this._caseRelationships = new List<CaseRelationship>();

            // One query returns each case with its link row; the case data is cast to CaseData and
            // wrapped, and the link becomes a CaseClient.
            var caseClients = SolneTec.DatabaseLayer.DataQueryReaders.CaseClientAndRelationshipReader.Instance.GetCasesByClientId(this.Id);

            foreach (var caseClient in caseClients)
            {
                CaseRelationship r = new CaseRelationship();
                r.Case = new Case((CaseData)caseClient.Data);
                r.Relationship = new CaseClient(caseClient.Relationship);
                r.Status = DataStatus.None;
                this._caseRelationships.Add(r);
            }
        }

        /// <summary>
        /// Activity lookups follow the case pattern: a cached list, a linear scan and null when
        /// nothing matches.
        /// </summary>
        public ActivityRelationship GetActivityRelationshipByActivityId(Guid activityId)
        {
            this.InitActivityRelationships();
            foreach (ActivityRelationship r in this._activityRelationships)
            {
                if (r.Activity.Id == activityId)
                    return r;
            }
            return null;
        }

        public ActivityRelationship GetActivityRelationshipByRelationshipId(Guid relationshipId)
        {
            this.InitActivityRelationships();
            foreach (ActivityRelationship r in this._activityRelationships)
            {
                if (r.Relationship.Id == relationshipId)
                    return r;
            }
            return null;
        }

        private void InitActivityRelationships()
        {
            if (this._activityRelationships != null) return;
            this._activityRelationships = new List<ActivityRelationship>();

            var activityClients = SolneTec.DatabaseLayer.DataQueryReaders.ActivityClientAndRelationshipReader.Instance.GetActivitiesByClientId(this.Id);

            this.ConvertActivityDataCollectionToEntityCollection(activityClients, this._activityRelationships);
        }

        /// <summary>
        /// Shared by InitActivityRelationships and GetNonBilledActivities, so both build identical
        /// entries: the row data cast to ActivityData and the link wrapped as ActivityClient.
        /// </summary>
        private void ConvertActivityDataCollectionToEntityCollection(ICollection<ManyToManyRelationshipReader.DataWithRelationship> collectionOnDataLevel, ICollection<ActivityRelationship> collectionOnEntityLevel)
        {
            foreach (var activityClient in collectionOnDataLevel)
            {
                ActivityRelationship r = new ActivityRelationship();
                r.Activity = new Activity((ActivityData)activityClient.Data);
                r.Relationship = new ActivityClient(activityClient.Relationship);
                r.Status = DataStatus.None;
                collectionOnEntityLevel.Add(r);
            }
        }

        /// <summary>
        /// Reads fresh rows on every call instead of using the activity cache, limited to one case
        /// and a cut-off date, and returns a new collection.
        /// </summary>
        private ICollection<Client.ActivityRelationship> GetNonBilledActivities(bool filterOnDate, DateTime tillDate, Guid caseId)
        {
            Collection<ActivityRelationship> list = new Collection<ActivityRelationship>();
            ICollection<ManyToManyRelationshipReader.DataWithRelationship> data;
            if(filterOnDate)
            {
                data = SolneTec.DatabaseLayer.DataQueryReaders.ActivityClientAndRelationshipReader.Instance.GetNonBilledActivitiesByClientAndCaseId(this.Id, caseId, tillDate);
            }
            else
            {
                // Without a date filter the cut-off is today, so activities dated in the future
                // are not counted.
                data = SolneTec.DatabaseLayer.DataQueryReaders.ActivityClientAndRelationshipReader.Instance.GetNonBilledActivitiesByClientAndCaseId(this.Id, caseId, DateTime.Today);
            }
            this.ConvertActivityDataCollectionToEntityCollection(data, list);
            return list;
        }

        public DisbursementRelationship GetDisbursementRelationshipByDisbursementId(Guid disbursementId)
        {
            this.InitDisbursementRelationships();
            foreach (DisbursementRelationship r in this._disbursementRelationships)
            {
                if (r.Disbursement.Id == disbursementId)
                    return r;
            }
            return null;
        }

        public DisbursementRelationship GetDisbursementRelationshipByRelationshipId(Guid relationshipId)
        {
            this.InitDisbursementRelationships();
            foreach (DisbursementRelationship r in this._disbursementRelationships)
            {
                if (r.Relationship.Id == relationshipId)
                    return r;
            }
            return null;
        }

        public ICollection<DisbursementRelationship> GetAllDisbursementRelationships()
        {
            this.InitDisbursementRelationships();
            return this._disbursementRelationships;
        }

        /// <summary>
        /// Reads fresh rows on every call rather than the cached list of
        /// GetAllDisbursementRelationships, so disbursements billed since loading do not appear
        /// here.
        /// </summary>
        public ICollection<DisbursementRelationship> GetAllNonBilledDisbursementRelationships()
        {
            Collection<DisbursementRelationship> list = new Collection<DisbursementRelationship>();
            var data = SolneTec.DatabaseLayer.DataQueryReaders.DisbursementClientAndRelationshipReader.Instance.GetNonBilledDisbursementRelationships(this.Id);
            this.ConvertDisbursementDataCollectionToEntityCollection(data, list);
            return list;
        }

        private void InitDisbursementRelationships()
        {
            if (this._disbursementRelationships != null) return;
            this._disbursementRelationships = new List<DisbursementRelationship>();

            var disbursementClients = SolneTec.DatabaseLayer.DataQueryReaders.DisbursementClientAndRelationshipReader.Instance.GetDisbursementRelationship(this.Id);

            this.ConvertDisbursementDataCollectionToEntityCollection(disbursementClients, this._disbursementRelationships);
        }

        /// <summary>
        /// Mirror of the activity converter for disbursements: the data is cast to DisbursementData
        /// and the link wrapped as DisbursementClient.
        /// </summary>
        private void ConvertDisbursementDataCollectionToEntityCollection(ICollection<ManyToManyRelationshipReader.DataWithRelationship> collectionOnDataLevel, ICollection<DisbursementRelationship> collectionOnEntityLevel)
        {
            foreach (var disbursementClient in collectionOnDataLevel)
            {
                DisbursementRelationship r = new DisbursementRelationship();
                r.Disbursement = new Disbursement((DisbursementData)disbursementClient.Data);
                r.Relationship = new DisbursementClient(disbursementClient.Relationship);
                r.Status = DataStatus.None;
                collectionOnEntityLevel.Add(r);
            }
        }
        #endregion Relationships

        public void AddTag(Tag tag)
        {
            // The tag link is written only when none exists, so adding the same tag twice is
            // harmless; the cached tag list is not refreshed.
            if (ClientTagCrud.Instance.ReadList(new SolneTec.DatabaseLayer.DataFilters.ClientTagFilter { TagId = tag.Id, ClientId = this.Id }).Count == 0)
            {
                ClientTagData data = ClientTagCrud.Instance.Create();
                data.TagId.Value = tag.Id;
                data.ClientId.Value = this.Id;
                ClientTagCrud.Instance.Write(data);
            }
        }

        /// <summary>
        /// Deletes every link row for this tag and client, so duplicate links go too; without a
        /// link the loop does nothing.
        /// </summary>
        public void RemoveTag(Tag tag)
        {
            foreach (ClientTagData data in ClientTagCrud.Instance.ReadList(new SolneTec.DatabaseLayer.DataFilters.ClientTagFilter
                {
                    TagId = tag.Id,
                    ClientId = this.Id 
                }))
            {
                ClientTagCrud.Instance.Delete(data.RecordInformation.Id);
            }
        }

        /// <summary>
        /// Builds one Tag per link row on the first call and afterwards returns the cached list
        /// itself, so a caller's changes to it persist on this instance.
        /// </summary>
        public ICollection<Tag> GetAllTags()
        {
            if (this._tagsList == null)
            {
                this._tagsList = new List<Tag>();

                foreach (ClientTagData data in ClientTagCrud.Instance.ReadList(new SolneTec.DatabaseLayer.DataFilters.ClientTagFilter
                {
                    ClientId = this.Id 
                }))
                {
                    // The tag list is cached on first use; AddTag and RemoveTag do not update it.
                    this._tagsList.Add(new Tag(data.TagId.Value));
                }
            }
            return this._tagsList;
        }

        /// <summary>
        /// Works on the cached list, so a tag linked with AddTag after the first GetAllTags call is
        /// not found on this instance.
        /// </summary>
        public bool ContainsTag(Tag tag)
        {
            foreach (Tag t in this.GetAllTags())
            {
                if (t.Id == tag.Id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A free string with no link to GetAllTags or the tag rows; Save does not write it.
        /// </summary>
        public string Tags
        {
            get
            {
                return this._tags;
            }
            set
            {
                this._tags = value;
            }
        }

        #endregion Properties

        #region Functions
        /// <summary>
        /// Without a date the activity cut-off is today inside GetNonBilledActivities; the
        /// DateTime.Today passed here is not used on that path.
        /// </summary>
        public decimal CalculateAmountToBill()
        {
            return CalculateAmountToBill(false, DateTime.Today);
        }

        /// <summary>
        /// Applies the given cut-off to activities only; disbursements are not filtered by date in
        /// either overload.
        /// </summary>
        public decimal CalculateAmountToBill(DateTime tillDate)
        {
            return CalculateAmountToBill(true, tillDate);
        }

        public string GetCompanyNamePersonNameAndAddress(out string resultTwo)
        {
            resultTwo = string.Empty;
            string resultOne = string.Empty;
            string personName = string.Empty;
            string address = string.Empty;
            string clientNumber = string.Empty;

            // Clients of type CompanyManyContacts leave personName empty, so they take the
            // company-only branch below.
            if (this.Type != ClientType.CompanyManyContacts)
            {
                if (this.FirstName.Length > 0)
                    personName = this.Surname + ", " + this.FirstName;
                else if (this.Initials.Length > 0)
                    personName = this.Surname + ", " + this.Initials;
                else
                    personName = this.Surname;
                if (this.LastNamePrefix.Length > 0)
                    personName += " " + this.LastNamePrefix;
            }

            address = this.FormattedAddress.ReplaceNewLines(", ");

            // The client number is shown as a bracketed suffix with a leading space, for example
            // [1042], only when the trimmed Number is not empty.
            if (!string.IsNullOrEmpty(this.Number)) clientNumber = $" [{this.Number}]";

            // With a company and a different person name, a second display form is returned
            // through resultTwo with person and company swapped.
            if (this.CompanyName.Length > 0)
            {
                string companyName = this.CompanyName;
                if (this.CompanyPrefix.Length > 0)
                    companyName += ", " + this.CompanyPrefix;

                // The address is appended with no separator in these two branches, unlike the
                // branch below that adds the client number.
                if (string.IsNullOrEmpty(personName))
                    resultOne = companyName + address;
                else if (personName.Equals(companyName))
                    resultOne = personName + address;
                else
                {
                    // Example: company C, prefix P, person S, F and number 7 give C, P (S, F) [7]
                    // followed by the address, and resultTwo S, F (C, P) [7] followed by the
                    // address.
                    resultOne = companyName + " (" + personName + ")" + clientNumber + address;
                    resultTwo = personName + " (" + companyName + ")" + clientNumber + address;
                }
            }
            else
            {
                resultOne = personName + clientNumber + address;
            }
            return resultOne;
        }

        /// <summary>
        /// Estimates the unbilled total: activity fees for non pro deo cases, plus this client's
        /// share of unbilled disbursements, plus VAT on both unless NoVat is set.
        /// </summary>
        private decimal CalculateAmountToBill(bool filterOnDate, DateTime tillDate)
        {
            decimal sum = 0;
            var amountDisbursements = 0.0M;
            decimal vatSum = 0;

            // The case list comes from the instance cache, so cases linked after the first load
            // are not counted on this object.
            this.InitCaseRelationships();
            foreach (CaseRelationship cr in this._caseRelationships)
            {
                // Only relationships explicitly marked as not pro deo add fees; Trivalent.True and
                // any unset value are both skipped.
                if (cr.Relationship.IsProDeo == Trivalent.False)
                {
                    FeePolicy feePolicy = cr.Case.FeePolicy;
                    // Only hourly and complete fee policies bill per activity; other policy types
                    // add no fees here, though disbursements still count.
                    if (feePolicy.Type == FeePolicyType.OneHourFee || feePolicy.Type == FeePolicyType.CompletePolicy)
                    {
                        // One reader query per qualifying case, each limited to that case and the
                        // cut-off date.
                        foreach (ActivityRelationship ar in GetNonBilledActivities(filterOnDate, tillDate, cr.Case.Id))
                        {
                            // The hourly rate depends on the activity's employee and date under
                            // this case's fee policy.
                            HourRate hourFee = feePolicy.GetHourRate(ar.Activity.EmployeeId, ar.Activity.Date);
                            // The cost is multiplied by this client's factor for the activity,
                            // looked up per client and activity id.
                            decimal employeePercentage = ClientRelatedPropertiesLookup.Instance.GetActivityClientFactor(this.Id, ar.Activity.Id);
                            // Office costs are applied as a multiplier: a percentage of 0.06 gives
                            // 1.06, and a policy without office costs gives exactly 1.
                            decimal officeCosts = 1M + (feePolicy.CalculateOfficeCosts ? OfficeCosts.Instance.GetPercentage(ar.Activity.Date, feePolicy.Id) : 0M);

                            // Duration is in minutes. Worked example: 90 minutes at a rate of 200,
                            // factors 1, office costs of 0.06 gives 1.5 × 200 × 1.06 = 318.
                            decimal cost = (decimal)ar.Activity.Duration / 60M;
                            cost *= hourFee.HourFee;
                            cost *= employeePercentage;
                            cost *= ar.Activity.Factor;
                            cost *= officeCosts;

                            sum += cost;

                            if (this._data.NoVat.Value == false)
                            {
                                // Example: a cost of 318 with a rate of 0.21 adds 66.78 to vatSum.
                                decimal vatRate = Vat.GetDefaultRate(ar.Activity.Date);
                                // VAT on fees uses the default rate on each activity's date, not
                                // one rate for the whole period.
                                vatSum += cost * vatRate;
                            }
                        }
                    }
                }
            }

            // Example: an amount of 100, a share of 0.5 and VAT of 0.21 add 50 to the disbursement
            // total and 10.5 to vatSum.
            foreach (DisbursementRelationship dr in GetAllNonBilledDisbursementRelationships())
            {
                // The client's share of a disbursement is the amount times the relationship
                // percentage.
                amountDisbursements += dr.Disbursement.Amount * dr.Relationship.Percentage;

                if (this._data.NoVat.Value == false)
                {
                    // VAT on disbursements is taken on the client's share computed above.
                    vatSum += (dr.Disbursement.Amount * dr.Relationship.Percentage * dr.Disbursement.VatPercentage);
                }
            }

            // Fees, disbursement shares and all VAT are summed without rounding, so the result
            // keeps full decimal precision.
            return sum + amountDisbursements + vatSum;
        }
        #endregion Functions

        #region CRUD
        public Norlania.BusinessLogic.DataValidation DeleteValidation()
        {
            DataValidation validation = new DataValidation();
            // One DataInvalid message is added per case that is not archived, naming both the
            // client and that case.
            foreach (CaseRelationship cls in this.GetAllCaseRelationships())
            {
                if (cls.Case.IsArchived == false)
                    validation.AddMessage(Internationalization.I.T("Nog niet alle dossiers voor relatie {0} zijn gearchiveerd.", FullName) + Environment.NewLine + Internationalization.I.T("Dossier {0} is nog niet gearchiveerd.", cls.Case.Name), DataValidationEnumeration.DataInvalid);
            }

            // The confirmation question is added only when no case blocks deletion, so the user is
            // never asked to confirm an invalid delete.
            if (validation.Validation == DataValidationEnumeration.DataOK)
                validation.AddMessage(Internationalization.I.T("Weet u zeker dat u relatie {0} wilt verwijderen?", FullName), DataValidationEnumeration.DataWarning);
            return validation;
        }

        public void Delete()
        {
            // Only the client record is deleted through ClientCrud; contact entries, extra
            // addresses and relationships are not touched in this method.
            ClientCrud.Instance.Delete(this._data.RecordInformation.Id);
        }

        /// <summary>
        /// Static, so callers can name the table without creating a client.
        /// </summary>
        public static string TableName
        {
            get
            {
                return ClientCrud.Instance.TableName;
            }
        }

        public void Merge(Guid clientId)
        {
            // The given id and this client's id are passed in that order to
            // ClientCrud.ReplaceClientIdInRelationships; neither client record is changed or saved
            // in this method.
            ClientCrud.ReplaceClientIdInRelationships(clientId, this.Id);
        }

        public void Save()
        {
            // Type conversion only runs when PreviousType was set by the caller and differs;
            // default(ClientType) means "no change known".
            if (this.PreviousType != default(ClientType) && this.PreviousType != this.Type)
            {
                if (this.Type == ClientType.CompanyManyContacts)
                {
                    // Create a new ContactPerson to add the current contact person set to the company, so a Client with many contact persons keeps at least one contact person.
                    ContactPerson person = new ContactPerson();
                    person.Surname = this.Surname;
                    person.FirstName = this.FirstName;
                    person.CallName = this.CallName;
                    person.LastNamePrefix = this.LastNamePrefix;
                    person.Initials = this.Initials;
                    person.Gender = this.Gender;
                    // The new contact person copies the client's name parts, call name and gender
                    // and is saved at once, before the client record; the client's own name fields
                    // keep their values.
                    person.ClientId = this.Id;
                    person.Save();
                }
                // Going back to a single person copies the first contact person into the client
                // fields and deletes that contact person; any other contact persons stay.
                if (this.Type == ClientType.CompanyOneContact || this.Type == ClientType.PrivatePerson)
                {
                    // ContactPersons runs a query here, and which person counts as first depends
                    // on the order that list returns.
                    ContactPerson p = this.ContactPersons.FirstOrDefault();
                    if (p != null)
                    {
                        this.Surname = p.Surname;
                        this.FirstName = p.FirstName;
                        this.LastNamePrefix = p.LastNamePrefix;
                        this.Initials = p.Initials;
                        this.Gender = p.Gender;
                        // The client takes over surname, first name, prefix, initials and gender
                        // but not the call name, and the person is deleted before the client
                        // record is written.
                        p.Delete();
                    }
                }
            }

            // The client record is written first, then each child collection, but only those that
            // were loaded, because unloaded collections have no pending changes.
            ClientCrud.Instance.Write(this._data);
            if (this._contactInformation != null) this._contactInformation.Save();
            if (this._retainers != null) this._retainers.Save();
            if (this._extraAddress != null) this._extraAddress.Save();
        }

        public void Open(Guid id)
        {
            // Open reads the record and goes through SetData, so the same cache resets apply.
            SetData(ClientCrud.Instance.Read(id));
        }

        public DataValidation Validate()
        {
            DataValidation validation = new DataValidation();

            // A missing name is the only DataInvalid message added directly here; the checks that
            // follow add DataWarning questions.
            if (this.Surname.Length == 0 && this.CompanyName.Length == 0)
            {
                validation.AddMessage(Internationalization.I.T("U heeft geen achternaam of bedrijfsnaam opgegeven. Voer minimaal één van de namen in."), DataValidationEnumeration.DataInvalid);
            }
            // Zero ticks means no birth date was entered; the year checks and the gender question
            // apply only when a date is present.
            if (this.BirthDate.Ticks > 0)
            {
                // The range is relative to the current year: in 2024 anything before 1924 or after
                // 2019 raises a question, not an error.
                if (this.BirthDate.Year < DateTime.Today.Year - 100)
                    validation.AddMessage(Internationalization.I.T("Weet u zeker dat uw relatie voor {0} is geboren?", (DateTime.Today.Year - 100)), DataValidationEnumeration.DataWarning);
                if (this.BirthDate.Year > DateTime.Today.Year - 5)
                    validation.AddMessage(Internationalization.I.T("Weet u zeker dat uw relatie na {0} is geboren?", (DateTime.Today.Year - 5)), DataValidationEnumeration.DataWarning);
                if (this.UnknownGender)
                    validation.AddMessage(Internationalization.I.T("U heeft geen geslacht ingevuld voor uw relatie."), DataValidationEnumeration.DataWarning);
            }
            // Street and house number are compared on their raw stored values, so a street with a
            // house number of only spaces passes.
            if (this.StreetName.Length > 0 && this.HouseNumber.Length == 0)
            {
                validation.AddMessage(Internationalization.I.T("U heeft wel een straat maar geen huisnummer ingevuld."), DataValidationEnumeration.DataWarning);
            }
            // Either invoice option requires a billing address accepted by
            // MailTools.IsValidEmailAddress, and both share one message.
            if (this.SendPdfInvoice || this.UseEconnect)
            {
                if (!MailTools.IsValidEmailAddress(this.BillingEmailAddress))
                {
                    validation.AddMessage(Internationalization.I.T("Geen geldig e-mailadres. Om pdf-facturen te kunnen sturen dient u een geldig e-mail adres op te geven."), DataValidationEnumeration.DataWarning);
                }
            }

            // Claiming the number has a side effect during validation; a failed claim only raises
            // a question, so a duplicate number can still be saved if the user agrees.
            if (!string.IsNullOrWhiteSpace(this.Number) && !NumberGenerator.Instance.ClaimClientNumber(this.Number, this.Id))
            {
                string clientNames = ClientLogic.GetClientNamesWithFollowingNumber(this.Number, this.Id);
                validation.AddMessage(Internationalization.I.T("Het debiteurnummer '{0}' is reeds in gebruik. Weet u zeker dat u deze nieuwe relatie hetzelfde nummer wilt geven als {1}?", this.Number, clientNames), DataValidationEnumeration.DataWarning);
            }

            // Length validation
            validation.ValidateMaxLength(ClientCrud.Instance, this._data);

            // Return
            return validation;
        }

        public void SetData(IData data)
        {
            this._data = (ClientData)data;
            // Contact information is lazily rebuilt for the new record id; extra addresses,
            // retainers and cached relationships are not reset here.
            this._contactInformation = null;
        }

        public IData GetData()
        {
            // Returns the live record, so changes made through it show up in every property of
            // this client.
            return this._data;
        }
        #endregion CRUD

        #region Contact information
        /// <summary>
        /// Thin wrapper over one contact row; the public constructor creates a new record through
        /// ContactInformationCrud that belongs to no client or collection.
        /// </summary>
        public class Contact
        {
            private ContactInformationData _data;

            public Contact()
            {
                this._data = ContactInformationCrud.Instance.Create();
            }

            internal Contact(ContactInformationData data)
            {
                this._data = data;
            }

            public Guid Id { get { return this._data.RecordInformation.Id; } }
            public Guid ClientId { get { return this._data.ClientId.Value; } }
            public Guid ContactPersonId { get { return this._data.ContactPersonId.Value; } }
            public string Value { 
                get{ return this._data.Data.Value; }
                set { this._data.Data.Value = value; }
            }
            public ContactInformationTypeEnumeration Type { 
                // The stored byte is cast back to the enum, the reverse of the cast in AddContact.
                get { return (ContactInformationTypeEnumeration)this._data.Type.Value; }
                set { this._data.Type.Value = (byte)value; }
            }
        }
        #endregion

        #region ExtraAddresses
        /// <summary>
        /// Wraps one extra address row; its own Save, Delete, Open and Validate throw
        /// NotSupportedException, so changes are made through the Client methods and written by
        /// Client.Save.
        /// </summary>
        public class ExtraAddress : IBusinessObject, IAddress
        {
            private ExtraAddressData _data;
            private CountryLogic.Country _countryClass;

            public ExtraAddress() { this._data = ExtraAddressCrud.Instance.Create(); }
            internal ExtraAddress(ExtraAddressData data) { this._data = data; }

            public Guid Id
            {
                get { return this._data.RecordInformation.Id; }
            }

            public string AddressHead
            {
                get { return this._data.AddressHead.Value; }
                set { this._data.AddressHead.Value = value; }
            }

            public string StreetName
            {
                get { return this._data.Street.Value; }
                set { this._data.Street.Value = value; }
            }

            public string HouseNumber
            {
                get { return this._data.HouseNumber.Value; }
                set { this._data.HouseNumber.Value = value; }
            }

            public string PostalCode
            {
                get { return this._data.PostalCode.Value; }
                set { this._data.PostalCode.Value = value; }
            }

            public string City
            {
                get { return this._data.City.Value; }
                set { this._data.City.Value = value; }
            }

            public string State
            {
                get { return this._data.State.Value; }
                set { this._data.State.Value = value; }
            }

            public string Country
            {
                get { return this._data.Country.Value; }
                set
                {
                    this._data.Country.Value = value;
                    this._countryClass = null;
                }
            }

            public CountryLogic.Country CountryClass
            {
                get
                {
                    if (this._countryClass == null)
                        this._countryClass = CountryLogic.GetCountry(this._data.Country.Value);
                    return this._countryClass;
                }
            }

            public Guid ClientId
            {
                get { return this._data.ClientId.Value; }
                set { this._data.ClientId.Value = value; }
            }

            public bool IsMailingAddress
            {
                get { return this._data.IsMailingAddress.Value; }
                set { this._data.IsMailingAddress.Value = value; }
            }

            public string FormattedAddress
            {
                // Formats through the cached CountryClass, unlike Client.FormattedAddress, which
                // looks the country up on every read.
                get { return this.CountryClass.FormatAddress(this); }
            }

            public string FullAddress
            {
                get { return this.AddressHead + Environment.NewLine + this.FormattedAddress; }
            }

            public void Delete()
            {
                throw new NotSupportedException();
            }

            public void Save()
            {
                throw new NotSupportedException();
            }

            public void Open(Guid id)
            {
                throw new NotSupportedException();
            }

            public void SetData(IData data)
            {
                this._data = (ExtraAddressData)data;
            }

            public DataValidation Validate()
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region Retainers
        /// <summary>
        /// Read-only view of one retainer row; the private parameterless constructor leaves only
        /// the internal one for creating instances.
        /// </summary>
        public class Retainer
        {
            private RetainerData _data;

            private Retainer()
            {
            }

            internal Retainer(RetainerData data)
            {
                this._data = data;
            }

            public Guid Id { get { return this._data.RecordInformation.Id; } }

            public Guid InvoiceId { get { return this._data.InvoiceId.Value; } }

            public Guid CaseId { get { return this._data.CaseId.Value; } }

            public decimal Amount { get { return this._data.Amount.Value; } }

            public decimal AmountLeft { get { return this._data.AmountLeft.Value; } }

            public bool IsSettled { get { return this._data.IsSettled.Value; } }

            public decimal OfficeCosts { get { return this._data.OfficeCosts.Value; } }

            public decimal Vat { get { return this._data.Vat.Value; } }

            /// <summary>
            /// Total left applies office costs and then VAT multiplicatively: 100 left, 0.06 costs,
            /// 0.21 VAT gives 100 × 1.06 × 1.21 = 128.26.
            /// </summary>
            public decimal TotalLeft { get { return this._data.AmountLeft.Value * (1M + this._data.OfficeCosts.Value) * (1M + this._data.Vat.Value); } }

            public decimal GetNettoOf(decimal amount)
            {
                // Inverse of TotalLeft: 128.26 with the same rates gives back 100.
                return amount / (1M + this._data.Vat.Value) / (1M + this._data.OfficeCosts.Value);
            }
        }
        #endregion Retainers

        #region Hourly billing
        /// <summary>
        /// Pairs a case with the client's link row; InitCaseRelationships sets Status to
        /// DataStatus.None for each entry it builds.
        /// </summary>
        public class CaseRelationship
        {
            public Case Case;
            public CaseClient Relationship;
            public DataStatus Status;

            public override string ToString()
            {
                string s = this.Case.ToString();
                // Example: a pro deo link shows the case and the toevoeging marker; otherwise a
                // share of 0.5 adds the formatted percentage in brackets, and a share of 1 shows
                // the case alone.
                if (this.Relationship.IsProDeo == Trivalent.True)
                {
                    s += " " + Internationalization.I.T("(toevoeging)");
                }
                else if (this.Relationship.Percentage < 1M)
                {
                    s += " (" + Norlania.Library.Converters.NorlaniaToStringConverter.PercentageToPrintableString(this.Relationship.Percentage) + ")";
                }
                return s;
            }
        }

        /// <summary>
        /// Plain holder of an activity and its client link, filled by
        /// ConvertActivityDataCollectionToEntityCollection.
        /// </summary>
        public class ActivityRelationship
        {
            public Activity Activity;
            public ActivityClient Relationship;
            public DataStatus Status;
        }
        #endregion

        #region Disbursement billing
        /// <summary>
        /// Plain holder of a disbursement and its client link, filled by
        /// ConvertDisbursementDataCollectionToEntityCollection.
        /// </summary>
        public class DisbursementRelationship
        {
            public Disbursement Disbursement;
            public DisbursementClient Relationship;
            public DataStatus Status;
        }
        #endregion

        #region ManyContactPersons
        /// <summary>
        /// Stands in for a contact person in address head templates; name parts return code strings
        /// that SubstituteCodesFromString later replaces.
        /// </summary>
        public class ManyContactPersons : IPerson
        {
            private const string _codeCompanyName = "<bedrijfsnaam>";
            private const string _codeContactPerson = "<contactpersoon>";
            private const string _codeDepartment = "<afdeling>";
            /// <summary>
            /// The company the codes belong to; only FullAddress reads it.
            /// </summary>
            private Client _company;

            public ManyContactPersons(Client company)
            {
                _company = company;
            }

            /// <summary>
            /// Every name-like property returns the contact person code, while initials, first name
            /// and prefix are empty, so FormalName-based heads reduce to the code alone.
            /// </summary>
            public string FormalName { get { return _codeContactPerson; } }

            public string FullName { get { return _codeContactPerson; } }
            public string FullAddress { get { return _company.FullAddress; } }
            public string LastName { get { return _codeContactPerson; } }
            public string LastNameCommaPrefix { get { return _codeContactPerson; } }
            public string Surname { get { return _codeContactPerson; } }
            public string Initials { get { return string.Empty; } }
            public string FirstName { get { return string.Empty; } }
            public string CallName { get { return string.Empty; } }
            public string LastNamePrefix { get { return string.Empty; } }
            public string SalutationFemaleMale { get { return string.Empty; } }
            public string SalutationMaleFemale { get { return string.Empty; } }
            public string BusinessUnit
            {
                get
                {
                    return _codeDepartment;
                }
            }

            public Gender Gender
            {
                get
                {
                    return Gender.Unknown;
                }
            }

            /// <summary>
            /// IsMale and IsFemale are both false and Gender is Unknown, so address heads and
            /// salutations take their gender-neutral paths.
            /// </summary>
            public bool IsMale
            {
                get
                {
                    return false;
                }
            }

            public bool IsFemale
            {
                get
                {
                    return false;
                }
            }

            public static string SubstituteCodesFromString(string addressHeadWithCodes, string companyName, ContactPerson contactPerson)
            {
                // A null contact person gives an empty business unit and name, so their lines drop
                // out in the blank line cleanup.
                return SubstituteCodesFromString(addressHeadWithCodes, companyName, contactPerson?.BusinessUnit ?? string.Empty, contactPerson?.FormalName ?? string.Empty);
            }

            /// <summary>
            /// Example: a head with company, department and person codes on three lines, given
            /// company C, an empty department and person N, becomes C, a blank line and N after
            /// replacement, and C and N on adjacent lines after cleanup.
            /// </summary>
            public static string SubstituteCodesFromString(string addressHeadWithCodes, string companyName, string businessUnit, string personName)
            {
                // Codes are replaced, then blank lines left by empty values are collapsed once;
                // three empty lines in a row still leave one blank line.
                return addressHeadWithCodes.Replace(_codeCompanyName, companyName).Replace(_codeDepartment, businessUnit).Replace(_codeContactPerson, personName).Trim().Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine).Trim();
            }
        }
        #endregion

        /// <summary>
        /// Court names searched for in FullAddress by both salutation properties; the search is
        /// case sensitive.
        /// </summary>
        public const string RECHTBANK = "Rechtbank";
        public const string GERECHTSHOF = "Gerechtshof";

        #region Salutation

        /// <summary>
        /// Placeholders in the salutation texts; GenerateSalutation replaces each with the matching
        /// IPerson name property.
        /// </summary>
        private const string LASTNAME_PATTERN = "[LASTNAME]";
        private const string FULLNAME_PATTERN = "[FULLNAME]";
        private const string FORMALNAME_PATTERN = "[FORMALNAME]";

        /// <summary>
        /// The FemaleMale and MaleFemale variants differ only in word order; the other keys apply
        /// whatever order the caller asks for.
        /// </summary>
        private enum SalutationDictionaryKeys
        {
            NoLastNameFemaleMale,
            NoLastNameMaleFemale,

            WithLastNameUnknownGenderFemaleMale,
            WithLastNameUnknownGenderMaleFemale,

            MaleWithLastName,
            FemaleWithLastName,
            
            NonBinaryWithLastName,
        }

        /// <summary>
        /// Builds the static salutation table once on first use. The null check is not
        /// synchronised, so two threads may both build it; the later one wins.
        /// </summary>
        private static void PrepareDictionarySalutation()
        {
            if(_dictionarySalutation == null)
            {
                _dictionarySalutation = new Dictionary<SalutationDictionaryKeys, Dictionary<Language, string>>();
                // Every key lists the same nine Language values, and each ForeignerDutchContract
                // text is the English wording ending in a colon.
                _dictionarySalutation.Add(SalutationDictionaryKeys.NoLastNameFemaleMale,                  new Dictionary<Language, string> { { Language.Dutch, "Geachte mevrouw, heer," },       { Language.ForeignerDutchCommunication, "Geachte mevrouw, heer," },         { Language.English, "Dear Madam/Sir," },     { Language.ForeignerEnglishCommunication, "Dear Madam/Sir," },            { Language.ForeignerDutchContract, "Dear Madam/Sir:" },   { Language.German, "Sehr geehrte Damen und Herren," },   { Language.French, "Chère Madame, Monsieur," },     { Language.Spanish, "Estimada señora, señor:" },    { Language.Italian, "Gentili Signori e Signore," } });
                _dictionarySalutation.Add(SalutationDictionaryKeys.NoLastNameMaleFemale,                  new Dictionary<Language, string> { { Language.Dutch, "Geachte heer, mevrouw," },       { Language.ForeignerDutchCommunication, "Geachte heer, mevrouw," },         { Language.English, "Dear Sir/Madam," },     { Language.ForeignerEnglishCommunication, "Dear Sir/Madam," },            { Language.ForeignerDutchContract, "Dear Sir/Madam:" },   { Language.German, "Sehr geehrte Damen und Herren," },   { Language.French, "Chère Monsieur, Madame," },     { Language.Spanish, "Estimada señor, señora:" },    { Language.Italian, "Gentili Signore e Signori," } });

                _dictionarySalutation.Add(SalutationDictionaryKeys.WithLastNameUnknownGenderFemaleMale,   new Dictionary<Language, string> { { Language.Dutch, "Geachte mevrouw/heer " + LASTNAME_PATTERN + "," },  { Language.ForeignerDutchCommunication, "Geachte mevrouw/heer " + LASTNAME_PATTERN + "," },    { Language.English, "Dear Ms/Mr " + LASTNAME_PATTERN + "," },      { Language.ForeignerEnglishCommunication, "Dear Ms/Mr " + LASTNAME_PATTERN + "," },   { Language.ForeignerDutchContract, "Dear Ms/Mr " + LASTNAME_PATTERN + ":" },   { Language.German, "Sehr geehrte Frau / geehrter Herr " + LASTNAME_PATTERN + "," },    { Language.French, "Chère Madame / Cher Monsieur " + LASTNAME_PATTERN + "," },   { Language.Spanish, "Estimada Señora / Estimado Señor " + LASTNAME_PATTERN + ":" },   { Language.Italian, "Gentile Signora / Signore " + LASTNAME_PATTERN + "," } });
                _dictionarySalutation.Add(SalutationDictionaryKeys.WithLastNameUnknownGenderMaleFemale,   new Dictionary<Language, string> { { Language.Dutch, "Geachte heer/mevrouw " + LASTNAME_PATTERN + "," },  { Language.ForeignerDutchCommunication, "Geachte heer/mevrouw " + LASTNAME_PATTERN + "," },    { Language.English, "Dear Mr/Ms " + LASTNAME_PATTERN + "," },      { Language.ForeignerEnglishCommunication, "Dear Mr/Ms " + LASTNAME_PATTERN + "," },   { Language.ForeignerDutchContract, "Dear Mr/Ms " + LASTNAME_PATTERN + ":" },   { Language.German, "Sehr geehrter Herr / geehrte Frau " + LASTNAME_PATTERN + "," },    { Language.French, "Cher Monsieur / Chère Madame " + LASTNAME_PATTERN + "," },    { Language.Spanish, "Estimado Señor / Estimada Señora " + LASTNAME_PATTERN + ":" },  { Language.Italian, "Gentile Signore / Signora " + LASTNAME_PATTERN + "," } });

                _dictionarySalutation.Add(SalutationDictionaryKeys.MaleWithLastName,      new Dictionary<Language, string> { { Language.Dutch, "Geachte heer " + LASTNAME_PATTERN + "," },       { Language.ForeignerDutchCommunication, "Geachte heer " + LASTNAME_PATTERN + "," },        { Language.English, "Dear Mr " + LASTNAME_PATTERN + "," },             { Language.ForeignerEnglishCommunication, "Dear Mr " + LASTNAME_PATTERN + "," },          { Language.ForeignerDutchContract, "Dear Mr " + LASTNAME_PATTERN + ":" },        { Language.German, "Sehr geehrter Herr " + LASTNAME_PATTERN + "," },         { Language.French, "Cher Monsieur " + LASTNAME_PATTERN + "," },           { Language.Spanish, "Estimado Señor " + LASTNAME_PATTERN + ":" },          { Language.Italian, "Gentile Signore " + LASTNAME_PATTERN + "," } });
                _dictionarySalutation.Add(SalutationDictionaryKeys.FemaleWithLastName,    new Dictionary<Language, string> { { Language.Dutch, "Geachte mevrouw " + LASTNAME_PATTERN + "," },    { Language.ForeignerDutchCommunication, "Geachte mevrouw " + LASTNAME_PATTERN + "," },      { Language.English, "Dear Ms " + LASTNAME_PATTERN + "," },           { Language.ForeignerEnglishCommunication, "Dear Ms " + LASTNAME_PATTERN + "," },        { Language.ForeignerDutchContract, "Dear Ms " + LASTNAME_PATTERN + ":" },        { Language.German, "Sehr geehrte Frau " + LASTNAME_PATTERN + "," },          { Language.French, "Chère Madame " + LASTNAME_PATTERN + "," },           { Language.Spanish, "Estimada Señora " + LASTNAME_PATTERN + ":" },         { Language.Italian, "Gentile Signora " + LASTNAME_PATTERN + "," }, });
                // The non-binary texts use different placeholders per language; any placeholder
                // name used must be one of the three replaced in GenerateSalutation.
                _dictionarySalutation.Add(SalutationDictionaryKeys.NonBinaryWithLastName, new Dictionary<Language, string> { { Language.Dutch, "Geachte " + FORMALNAME_PATTERN + "," }, { Language.ForeignerDutchCommunication, "Geachte " + FORMALNAME_PATTERN + "," }, { Language.English, "Dear Mx " + LASTNAME_PATTERN + "," },     { Language.ForeignerEnglishCommunication, "Dear Mx " + LASTNAME_PATTERN + "," },   { Language.ForeignerDutchContract, "Dear Mx " + LASTNAME_PATTERN + ":" }, { Language.German, "Sehr geehrte/r " + FULLNAME_PATTERN + "," }, { Language.French, "Chère " + FULLNAME_PATTERN + "," } , { Language.Spanish, "Estimade " + FULLNAME_PATTERN + ":" } , { Language.Italian, "Gentile " + FULLNAME_PATTERN + "," } });
                
            }
        }
        #endregion

        /// <summary>
        /// Passes the live record itself to the invoice, not a copy made here.
        /// </summary>
        public void SetClientDataToInvoice(FinalInvoice invoice)
        {
            invoice.SetClientData(this._data);
        }

        /// <summary>
        /// Gives every client without a number a freshly generated one, all inside one database
        /// transaction.
        /// </summary>
        public static void ResetAllClientNumbers(NumberGenerator.NumberSettings clientNumberSettings)
        {
            DataCommandFactory.Instance.BeginTransaction();
            try
            {
                // Zero the previous used number
                NumberGenerator.Instance.ResetHighestClientNumber();

                // Get all client GUIDs without client number
                List<Guid> clientsToGiveNumbers = new List<Guid>();
                // Ids are collected first and the select command is disposed before any number is
                // claimed, so claims never run while the reader is open.
                using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    command.TableName = ClientCrud.Instance.TableName;
                    command.AddField("ClientsGUID");
                    // Only clients with a null or empty number are renumbered; clients that
                    // already have a number keep it.
                    command.Where.AddWhereIsNullOrStringEmpty("ClientsNumber");
                    command.Execute();
                    while (command.Read())
                    {
                        clientsToGiveNumbers.Add(command.GetGuid(0));
                    }
                }

                // Claim client numbers
                foreach (Guid clientId in clientsToGiveNumbers)
                {
                    // A result containing UNKNOWN VARIABLE ends the retry loop for that client
                    // only; it keeps no number and the loop moves on to the next id.
                    bool claimSuccesful = false;
                    // Generation is retried until a claim succeeds, so a generated number that is
                    // already taken is skipped rather than given out twice.
                    while (!claimSuccesful)
                    {
                        string clientNumber = NumberGenerator.Instance.GenerateNewClientNumber(DateTime.Today);
                        // If a variable could not be translated, then return the result so the person requesting this function can give a warning.
                        if (clientNumber.Contains("UNKNOWN VARIABLE"))
                            break;
                        claimSuccesful = NumberGenerator.Instance.ClaimClientNumber(clientNumber, clientId);
                    }
                }
                // The commit comes only after every client has been handled; the finally block
                // then finds no open transaction.
                DataCommandFactory.Instance.CommitTransaction();
            }
            catch
            {

            }
            finally
            {
                // Runs after the commit as well; the check means only an uncommitted transaction
                // is rolled back, so any exception leaves every claimed number undone.
                if (DataCommandFactory.Instance.InTransaction)
                    DataCommandFactory.Instance.RollbackTransaction();
            }
        }

        /// <summary>
        /// Only rows that are not deleted, of type Email and whose client id exists in the Clients
        /// table are read; the match against the given addresses happens in memory with
        /// ContainsOneOf.
        /// </summary>
        public static List<Client> GetAllClientsForEmails(List<string> emails)
        {
            List<Client> list = new List<Client>();

            using (IDbSelectCommand command = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                command.TableName = "ContactInformation";
                command.AddField("ContactInformationClientGUID");
                command.AddField("ContactInformationData");
                command.Where.AddWhere("ContactInformationIsDeleted", false);
                command.Where.AddWhere("ContactInformationType", ContactInformationTypeEnumeration.Email);
                command.Where.AddWhereIn("ContactInformationClientGUID", "Clients", "ClientsGUID");

                command.Execute();

                while (command.Read())
                {
                    // Matches if the stored contact value contains any given address, so a partial
                    // string can also match; a client appears once per matching row.
                    if (command.GetString("ContactInformationData").ContainsOneOf(emails))
                    {
                        // Each match constructs a Client by id, which reads that client's record,
                        // so a client with several matching rows is read and listed several times.
                        list.Add(new Client(command.GetGuid("ContactInformationClientGUID")));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The first read with extra fields defined queries all stored values for this client once
        /// and maps each defined field to its value.
        /// </summary>
        public IDictionary<ExtraField, string> ExtraFieldValues
        {
            get
            {
                if(_extraFieldValues == null)
                {
                    _extraFieldValues = new Dictionary<ExtraField, string>();

                    // When no extra fields are defined the empty dictionary is cached, so fields
                    // added later are not seen by this instance.
                    if (!ClientLogic.ExtraFieldsExists)
                        return _extraFieldValues;

                    var values = new ExtraFieldValueList();
                    values.ReadList(new ExtraFieldValueFilter()
                    {
                        EntityGUID = this.Id,
                    });

                    foreach (ExtraField field in ClientLogic.ExtraFields)
                    {
                        // Values are matched by field id with a linear search per field; a stored
                        // value whose field is no longer defined is ignored.
                        var value = values.FirstOrDefault(fieldValue => fieldValue.FieldGUID == field.Id);
                        // Every defined field gets an entry, with an empty string when the client
                        // has no stored value.
                        _extraFieldValues.Add(field, value?.Value ?? string.Empty);
                    }
                }
                return _extraFieldValues;
            }
            // The setter replaces the cache; Save does not write these values.
            set
            {
                _extraFieldValues = value;
            }
        }

    }
}
