using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Norlania.BusinessLogic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Internationalization;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.BusinessLayer.Entities.OneToMany;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.ValueTypes;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// A Reminder is a sent non-concept in which one gives instructions to a client for paying an invoice, one notifies a client of a late payment or a final confirmation for collection. 
    /// </summary>
    public class Reminder : IBusinessObject, ILetterObject, IHasEmail, IHasClient, IEditableLetter, IAddress, ITaggable
    {
        #region Constructor
        /// <summary>
        /// Creates a new reminder.
        /// </summary>
        public Reminder()
        {
            // A new reminder starts as a concept with a zero total, and it uses the default
            // closing sentence of its type.
            _data = DatabaseLayer.DataCrud.ReminderCrud.Instance.Create();
            _data.IsConcept.Value = true;
            _data.TotalAmount.Value = decimal.Zero;
            _data.IsDefaultClosingSentence.Value = true;
        }

        /// <summary>
        /// Loads the data of a reminder in memory.
        /// </summary>
        /// <param name="id">The id of the reminder that must be loaded.</param>
        public Reminder(Guid id)
        {
            SetData(DatabaseLayer.DataCrud.ReminderCrud.Instance.Read(id));
        }

        /// <summary>
        /// Constructor that loads the data of a reminder in memory.
        /// </summary>
        /// <param name="data">The reminder data to be used in the entity.</param>
        internal Reminder(ReminderData data)
        {
            SetData(data);
        }
        #endregion
        #region Public properties

        /// <summary>
        /// The introducing sentence on the concept.
        /// </summary>
        public String IntroducingSentence
        {
            get { return _data.IntroducingSentence.Value; }
            set { _data.IntroducingSentence.Value = value; }
        }

        /// <summary>
        /// Gets the closing sentence depending on the Type of the Reminder.
        /// </summary>
        public String GetClosingSentence()
        {
            // When the default is used, the sentence follows the type and the reminder's language,
            // the same language as the head and concerning texts.
            if (IsDefaultClosingSentence)
            {
                return Type.GetClosingSentence(Language);
            }
            return _data.ClosingSentence.Value;
        }

        /// <summary>
        /// The closing sentence on the concept.
        /// </summary>
        public String ClosingSentence
        {
            get { return _data.ClosingSentence.Value; }
            set { _data.ClosingSentence.Value = value; }
        }

        /// <summary>
        /// Indicates whether the default closing sentence should be used or not.
        /// </summary>
        public bool IsDefaultClosingSentence
        {
            get { return _data.IsDefaultClosingSentence.Value; }
            set { _data.IsDefaultClosingSentence.Value = value; }
        }

        /// <summary>
        /// Date of the reminder.
        /// </summary>
        public DateTime Date
        {
            get { return _data.Date.Value; }
            set { _data.Date.Value = value; }
        }

        /// <summary>
        /// The address of the client to which the reminder was sent after "To the attention of".
        /// </summary>
        public string Address
        {
            get
            {
                if (string.IsNullOrEmpty(_data.Address.Value))
                {
                    // The placeholder text is shown whenever no address is stored and there is no
                    // client id.
                    if (ClientId == Guid.Empty || Client == null)
                    {
                        return "GEEN RELATIE";
                    }
                    // A contact person shared by all linked invoices takes precedence over the
                    // client's own address.
                    if (ContactPerson != null)
                    {
                        return ContactPerson.FullAddress;
                    }
                    return Client.FullAddress;
                }
                return _data.Address.Value;
            }
            set
            {
                _data.Address.Value = value;
            }
        }

        /// <summary>
        /// The Head text.
        /// </summary>
        public String Head
        {
            // With no type set, the head text of a first reminder is used.
            get { return Type != null ? Type.GetHead(Language) : ReminderType.FirstReminder.GetHead(Language); }
        }

        /// <summary>
        /// The language in which the reminder is written.
        /// </summary>
        public Language Language
        {
            get
            {
                // Language.Unknown in the stored field means "follow the client". A client who also
                // has no language falls back to Dutch.
                if (UseClientLanguage)
                {
                    Language clientLanguage = Client.Language;
                    return clientLanguage == Language.Unknown ? Language.Dutch : clientLanguage;
                }
                return _data.Language.Value;
            }
            set
            {
                _data.Language.Value = value;
            }
        }

        /// <summary>
        /// Indicates whether the language of the client is used to extend the Reminder.
        /// </summary>
        public bool UseClientLanguage
        {
            get
            {
                return _data.Language.Value == Language.Unknown;
            }
            // Only true is acted on. Setting false leaves the field at None, and it stops
            // following the client only once Language is given a concrete value.
            set
            {
                if (value)
                {
                    _data.Language.Value = Language.Unknown;
                }
            }
        }

        /// <summary>
        /// Gets the Email belonging to this Reminder.
        /// </summary>
        public Email Email
        {
            get
            {
                // Gives the first email linked to this reminder, or null if there is none.
                var emailList = new EmailList();
                emailList.ReadList(new EmailFilter { ReminderId = Id });
                return emailList.FirstOrDefault();
            }
        }

        #endregion Public properties

        #region Client

        /// <summary>
        /// Gets or sets the ClientId of the Client attached to this Reminder.
        /// </summary>
        public Guid ClientId
        {
            get
            {
                return _data.ClientId.Value;
            }
            set
            {
                _data.ClientId.Value = value;
                // A different client id drops the cached Client, so the next read loads the client
                // that matches the new id. Setting the same id keeps the loaded client.
                if (_client != null && _client.Id != value)
                {
                    _client = null;
                }
            }
        }

        /// <summary>
        /// Sets the Client entity and a contact person for this reminder.
        /// </summary>
        protected void SetClient(Client client, ContactPerson person)
        {
            _client = client;
            _contactPerson = person;
            // Passing null for the person records that there is no contact person, which stops
            // ContactPerson from querying the invoices.
            _noContactPerson = TrivalentLogic.ToTrivalent(person == null);
        }

        /// <summary>
        /// Gets the Client attached to this Reminder.
        /// </summary>
        public Client Client
        {
            get
            {
                if (_client == null)
                {
                    // An empty client id gives an EmptyClient rather than null, so callers such as
                    // Language and GetClosingSentence can read client fields without a null check.
                    _client = _data.ClientId.Value == Guid.Empty ? new EmptyClient() : new Client(_data.ClientId.Value);
                }

                return _client;
            }
        }

        /// <summary>
        /// The contact person if a contact person is linked to all the invoices of the reminder.
        /// </summary>
        public ContactPerson ContactPerson
        {
            get
            {
                if (_contactPerson != null)
                {
                    return _contactPerson;
                }
                // A negative answer is cached as Trivalent.True, so the database is not queried
                // again until SetClient sets it once more.
                if (_noContactPerson == Trivalent.True)
                {
                    return null;
                }
                InitializeInvoiceIds();
                if (_invoiceIds.Count == 0)
                {
                    // Without linked invoices there is no contact person to look up, so the
                    // negative answer is cached.
                    _noContactPerson = Trivalent.True;
                    return null;
                }

                var contactPersonId = Guid.Empty;

                using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    var tableName = InvoiceCrud.Instance.TableName;
                    var invoiceData = new InvoiceData();
                    dataCommand.TableName = tableName; 
                    // Distinct makes one row per different contact person, so one row means all
                    // linked invoices share the same one.
                    dataCommand.Distinct = true;
                    dataCommand.AddField(tableName + invoiceData.ContactPersonId.DatabaseField);
                    dataCommand.Where.AddWhere(tableName + "GUID", InvoiceIds);
                    dataCommand.Execute();
                    if (dataCommand.Read())
                    {
                        contactPersonId = dataCommand.GetGuid(0);
                    }
                    // A second row means the invoices have different contact persons, and an empty
                    // first value means none is linked. In both cases the letter has no single
                    // contact person, and that result is remembered in _noContactPerson.
                    if (contactPersonId == Guid.Empty || dataCommand.Read())
                    {
                        _noContactPerson = Trivalent.True;
                        return null;
                    }
                }

                _contactPerson = new ContactPerson(contactPersonId);
                return _contactPerson;
            }
        }
        #endregion

        #region Type
        /// <summary>
        /// Gets or sets the type of the reminder.
        /// </summary>
        public ReminderType Type
        {
            get { return _data.Type.Value; }
            set
            {
                _data.Type.Value = value;
            }
        }
        #endregion 

        #region IsConcept
        /// <summary>
        /// Gets or sets the IsConcept value of the Reminder.
        /// </summary>
        public bool IsConcept
        {
            get { return _data.IsConcept.Value; }
            set { _data.IsConcept.Value = value; }
        }
        #endregion IsConcept 

        #region TotalAmount
        /// <summary>
        /// Gets or sets the TotalAmount value of the Reminder.
        /// </summary>
        public decimal TotalAmount
        {
            get { return _data.TotalAmount.Value; }
            set
            {
                _data.TotalAmount.Value = value;
            }
        }
        #endregion TotalAmount

        #region InterestCosts
        /// <summary>
        /// Gets or sets the InterestCosts value of the Reminder.
        /// </summary>
        public decimal InterestCosts
        {
            get { return _data.InterestCosts.Value; }
            set { _data.InterestCosts.Value = value; }
        }
        #endregion InterestCosts

        #region AdministrationCosts
        /// <summary>
        /// Gets or sets the AdministrationCosts value of the Reminder.
        /// </summary>
        public decimal AdministrationCosts
        {
            get { return _data.AdministrationCosts.Value; }
            set { _data.AdministrationCosts.Value = value; }
        }
        #endregion AdministrationCosts

        #region CollectionCosts
        /// <summary>
        /// Gets or sets the CollectionCosts value of the Reminder.
        /// </summary>
        public decimal CollectionCosts
        {
            get { return _data.CollectionCosts.Value; }
            set { _data.CollectionCosts.Value = value; }
        }
        #endregion CollectionCosts

        #region LastName
        /// <summary>
        /// Gets or sets the LastName value of the Reminder.
        /// </summary>
        public String LastName
        {
            get { return _data.LastName.Value; }
            set { _data.LastName.Value = value; }
        }
        #endregion LastName

        #region FirstName
        /// <summary>
        /// Gets or sets the FirstName value of the Reminder.
        /// </summary>
        public String FirstName
        {
            get { return _data.FirstName.Value; }
            set { _data.FirstName.Value = value; }
        }
        #endregion FirstName

        #region Initials
        /// <summary>
        /// Gets or sets the Initials value of the Reminder.
        /// </summary>
        public String Initials
        {
            get { return _data.Initials.Value; }
            set { _data.Initials.Value = value; }
        }
        #endregion Initials

        #region LastNamePrefix
        /// <summary>
        /// Gets or sets the LastNamePrefix value of the Reminder.
        /// </summary>
        public String LastNamePrefix
        {
            get { return _data.LastNamePrefix.Value; }
            set { _data.LastNamePrefix.Value = value; }
        }
        #endregion LastNamePrefix

        #region CompanyName
        /// <summary>
        /// Gets or sets the CompanyName value of the Reminder.
        /// </summary>
        public String CompanyName
        {
            get { return _data.CompanyName.Value; }
            set { _data.CompanyName.Value = value; }
        }
        #endregion CompanyName

        #region StreetName
        /// <summary>
        /// Gets or sets the StreetName value of the Reminder.
        /// </summary>
        public String StreetName
        {
            get { return _data.StreetName.Value; }
            set { _data.StreetName.Value = value; }
        }
        #endregion StreetName

        #region HouseNumber
        /// <summary>
        /// Gets or sets the HouseNumber value of the Reminder.
        /// </summary>
        public String HouseNumber
        {
            get { return _data.StreetNumber.Value; }
            set { _data.StreetNumber.Value = value; }
        }
        #endregion HouseNumber

        #region PostalCode
        /// <summary>
        /// Gets or sets the PostalCode value of the Reminder.
        /// </summary>
        public String PostalCode
        {
            get { return _data.PostalCode.Value; }
            set { _data.PostalCode.Value = value; }
        }
        #endregion PostalCode

        #region City
        /// <summary>
        /// Gets or sets the City value of the Reminder.
        /// </summary>
        public String City
        {
            get { return _data.City.Value; }
            set { _data.City.Value = value; }
        }
        #endregion City

        #region State
        /// <summary>
        /// Gets or sets the State value of the Reminder.
        /// </summary>
        public String State
        {
            get { return _data.State.Value; }
            set { _data.State.Value = value; }
        }
        #endregion State

        #region Country
        /// <summary>
        /// Gets or sets the Country value of the Reminder.
        /// </summary>
        public String Country
        {
            get { return _data.Country.Value; }
            set { _data.Country.Value = value; }
        }
        #endregion Country

        #region InvoiceIds

        /// <summary>
        /// The list of invoices linked in the reminder.
        /// </summary>
        public ICollection<Guid> CachedInvoiceIds
        {
            get
            {
                UpdateCacheInvoiceIdsByReminderId();

                List<Guid> invoiceIds;
                // Reminders with no linked invoices are not in the shared cache, so an empty list
                // is returned for them.
                if (!_cacheInvoiceIdsByReminderId.TryGetValue(Id, out invoiceIds))
                {
                    invoiceIds = new List<Guid>();
                }
                return invoiceIds;
            }
        }

        /// <summary>
        /// The list of invoices linked in the reminder.
        /// </summary>
        public ICollection<Guid> InvoiceIds
        {
            get
            {
                InitializeInvoiceIds();
                var list = new List<Guid>(_invoiceIds.Count);
                foreach (ReminderInvoiceRelationship data in _invoiceIds)
                {
                    list.Add(data.InvoiceId.Value);
                }
                return list;
            }
        }

        /// <summary>
        /// Initializes the Business entity that manages the InvoiceRelationships.
        /// </summary>
        private void InitializeInvoiceIds()
        {
            if (_invoiceIds != null)
            {
                return;
            }
            // Created once per instance. Later changes only go through the Add and Remove methods,
            // and derived totals and texts are cleared so they follow the new set.
            _invoiceIds = new ReminderInvoices(Id);
            CleanCachedVariables();
        }

        /// <summary>
        /// Adds an Invoice and saves the linking between the reminder and the invoice. 
        /// Also looks up the payments of the invoice and automatically adds them to the linking to the reminder.
        /// </summary>
        /// <param name="invoiceId">The id of the invoice that is (to be) linked in the reminder.</param>
        public void AddInvoice(Guid invoiceId)
        {
            InitializeInvoiceIds();
            var relationship = ReminderInvoiceRelationshipCrud.Instance.Create();
            relationship.InvoiceId.Value = invoiceId;
            relationship.ReminderId.Value = Id;
            _invoiceIds.Add(relationship);
            // Every payment of the invoice that is not deleted is also linked, so PaymentsSum
            // covers what has already been paid on it.
            AddPaymentsForInvoice(invoiceId);
            // Invoice totals, numbers and dates cached earlier are dropped, because they were
            // based on the old invoice set.
            CleanCachedVariables();
        }

        /// <summary>
        /// Gets all the invoices in the reminder.
        /// </summary>
        /// <returns>All the invoices related to the reminder.</returns>
        public virtual IEnumerable<FinalInvoice> GetInvoices()
        {
            var invoiceFilter = new InvoiceFilter();
            invoiceFilter.InvoiceIds = InvoiceIds;
            invoiceFilter.SortByDate = true;
            var list = new FinalInvoiceList();
            list.ReadList(invoiceFilter);
            return list;
        }

        /// <summary>
        /// Adds the payments of an invoice to the reminder.
        /// </summary>
        /// <param name="invoiceId">The invoice for which the reminder needs to be looked up.</param>
        private void AddPaymentsForInvoice(Guid invoiceId)
        {
            using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.TableName = "Payments"; 
                dataCommand.AddField("PaymentsGUID");
                dataCommand.Where.AddWhere("PaymentsInvoiceGUID", invoiceId);
                dataCommand.Where.AddWhere("PaymentsIsDeleted", false);
                dataCommand.Execute();
                while (dataCommand.Read())
                {
                    AddPayment(dataCommand.GetGuid("PaymentsGUID"));
                }
            }
        }

        /// <summary>
        /// Removes an invoice by identifier from the invoice-reminder relationships if it exists in it.
        /// </summary>
        /// <param name="invoiceId">The identifier of the invoice to remove.</param>
        public void RemoveInvoice(Guid invoiceId)
        {
            InitializeInvoiceIds();
            _invoiceIds.RemoveByInvoiceId(invoiceId);
            CleanCachedVariables();
        }

        /// <summary>
        /// Adds a list of Ids of invoices to the invoice identifier-reminder identifier relationships.
        /// </summary>
        /// <param name="invoiceIds">The list of invoices to add to the relationships.</param>
        public void AddInvoices(IEnumerable<Guid> invoiceIds)
        {
            foreach (Guid invoiceId in invoiceIds)
            {
                AddInvoice(invoiceId);
            }
            // A client reference is made from the invoices only when none is set yet, so a
            // reference typed by a user is kept.
            if (string.IsNullOrEmpty(YourReference))
            {                
                var invoiceNumbers = new Set<string>();
                var invoiceFilter = new InvoiceFilter();
                invoiceFilter.InvoiceIds = InvoiceIds;
                invoiceFilter.HasYourReference = Trivalent.True;
                var invoices = new FinalInvoiceList();
                invoices.ReadList(invoiceFilter);
                foreach (FinalInvoice invoice in invoices)
                {
                    // References are split on commas and spaces and gathered in a set, so the same
                    // reference on several invoices appears once. Example: "A1, B2" and "B2" give
                    // A1 and B2.
                    invoiceNumbers.AddRange(invoice.YourReference.Split(new[] { ',', ' ' }));
                }
                // Splitting "A1, B2" leaves an empty piece between the comma and the space, and
                // that piece is removed here.
                invoiceNumbers.Remove(string.Empty);
                YourReference = invoiceNumbers.ToString();
            }
        }

        /// <summary>
        /// Resets all sent reminders and payments for a reminder by setting the hasBeenReminded flag to false and removing the reminders.
        /// </summary>
        /// <param name="reminderId">The identifier of the reminder for which to reset reminders and payments.</param>
        public static void ResetPaymentsAndReminders(Guid reminderId)
        {
            var reminder = new Reminder(reminderId);
            // Each linked invoice is reset, so this loads the reminder and its invoice links
            // first.
            foreach (Guid invoiceId in reminder.InvoiceIds)
            {
                InvoiceCrud.Instance.ResetPaymentsAndReminders(invoiceId);
            }
        }

        #endregion InvoiceIds

        #region PaymentIds

        /// <summary>
        /// Indicates whether the reminder has any payments linked.
        /// </summary>
        public bool ContainsPayments
        {
            get
            {
                InitializePaymentIds();
                return _paymentIds.Count > 0;
            }
        }

        /// <summary>
        /// Gets the list of payments included in this letter, the accepted or denied payments that directly or indirectly have been applied to invoice by this letter 
        /// to repay the date in which the letter was sent.
        /// </summary>
        public ICollection<Guid> PaymentIds
        {
            get
            {
                InitializePaymentIds();
                var list = new List<Guid>(_paymentIds.Count);
                foreach (ReminderPaymentRelationship data in _paymentIds)
                {
                    list.Add(data.PaymentId.Value);
                }
                return list;
            }
        }

        /// <summary>
        /// Initializes the business entity that manages the Payments - Reminder relationships.
        /// </summary>
        private void InitializePaymentIds()
        {
            if (_paymentIds != null)
            {
                return;
            }
            _paymentIds = new ReminderPayments(Id);
            // Clearing only the payments sum leaves _rawTotalAmount as it was, so
            // CurrentTotalAmount can still hold a value computed before the payments changed.
            _paymentsSum = null;
        }

        /// <summary>
        /// Adds a payment identifier to the list of payment/-reminder relationships.
        /// </summary>
        /// <param name="paymentId">The identifier of the payment.</param>
        public void AddPayment(Guid paymentId)
        {
            InitializePaymentIds();
            var relationship = ReminderPaymentRelationshipCrud.Instance.Create();
            relationship.PaymentId.Value = paymentId;
            relationship.ReminderId.Value = Id;
            _paymentIds.Add(relationship);
            _paymentsSum = null;
        }

        /// <summary>
        /// Removes a payment by identifier from the payment-reminder relationships if it exists in it.
        /// </summary>
        /// <param name="paymentId">The identifier of the payment to remove.</param>
        public void RemovePayment(Guid paymentId)
        {
            InitializePaymentIds();
            _paymentIds.RemoveByPaymentId(paymentId);
            _paymentsSum = null;
        }

        /// <summary>
        /// Adds a list of identifiers of payments to the paymentremimder relationships.
        /// </summary>
        /// <param name="paymentIds">The list of payments to add to the relationships.</param>
        public void AddPayments(IEnumerable<Guid> paymentIds)
        {
            foreach (var paymentId in paymentIds)
            {
                AddPayment(paymentId);
            }
        }

        #endregion PaymentIds

        #region Delete
        /// <summary>
        /// Deletes the currently loaded letter.
        /// </summary>
        public void Delete()
        {
            ReminderCrud.Instance.Delete(_data.RecordInformation.Id);
        }
        #endregion

        #region Id
        /// <summary>
        /// Gets the unique id of the businessobject.
        /// </summary>
        public Guid Id
        {
            get
            {
                return _data.RecordInformation.Id;
            }
        }
        #endregion Id

        #region Open

        /// <summary>
        /// Opens a reminders by id.
        /// </summary>
        /// <param name="id">The id of the reminder to open.</param>
        public void Open(Guid id)
        {
            SetData(ReminderCrud.Instance.Read(id));
        }

        #endregion Open

        #region Save

        /// <summary>
        /// Saves the current values to the database.
        /// </summary>
        public void Save()
        {
            // For a reminder that is no longer a concept and has a client, the address and client
            // name and address fields are copied onto the record, so the saved letter keeps the
            // values it was sent with even if the client changes later.
            if (!_data.IsConcept.Value && _data.ClientId.Value != Guid.Empty)
            {
                // Reads the Address getter, so an empty stored address is filled in from the
                // contact person or client before it is saved.
                _data.Address.Value = Address;
                _data.LastName.Value = Client.LastName;
                _data.FirstName.Value = Client.FirstName;
                _data.Initials.Value = Client.Initials;
                _data.LastNamePrefix.Value = Client.LastNamePrefix;
                _data.CompanyName.Value = Client.CompanyName;
                _data.StreetName.Value = Client.StreetName;
                _data.StreetNumber.Value = Client.HouseNumber;
                _data.PostalCode.Value = Client.PostalCode;
                _data.City.Value = Client.City;
                _data.Country.Value = Client.CountryClass.Postal;
            }
            // Recomputed on every save, so any value put in TotalAmount before saving is
            // overwritten. Example: invoices 500, payments 120, collection 40, administration 15,
            // interest 5 give 440.
            TotalAmount = InvoicesSum - PaymentsSum + CollectionCosts + AdministrationCosts + InterestCosts;

            ReminderCrud.Instance.Write(_data);
            // Save dereferences _invoiceIds and _paymentIds directly, so both relationship sets
            // must have been initialized by reading InvoiceIds, PaymentIds, AddInvoice, AddPayment
            // or a similar member before this point.
            _invoiceIds.Save();
            _paymentIds.Save();
            // The reset of invoice payments and reminders runs only for a reminder that is no
            // longer a concept, after the reminder and its links have been written.
            if (!_data.IsConcept.Value)
            {
                foreach (var invoiceId in InvoiceIds)
                {
                    InvoiceCrud.Instance.ResetPaymentsAndReminders(invoiceId);
                }
            }
        }

        #endregion Save

        #region SetData
        /// <summary>
        /// Sets the data
        /// </summary>
        /// <param name="data">The data to set</param>
        public void SetData(IData data)
        {
            _data = (ReminderData)data;
            CleanCachedVariables();
        }
        #endregion SetData 

        #region Validate
        /// <summary>
        /// Validates all fields to contain valid values.
        /// </summary>
        /// <returns>Returns -true- if all field values are valid and -false- otherwise.</returns>
        public DataValidation Validate()
        {
            var validation = new DataValidation();
            validation.ValidateMaxLength(ReminderCrud.Instance, _data);
            return validation;
        }

        /// <summary>
        /// Verifies if the letter can be deleted, and if it can't it warns the user for the consequences.
        /// </summary>
        /// <returns>The datavalidation for deleting a letter.</returns>
        public DataValidation DeleteValidation()
        {
            var validation = new DataValidation();
            // A new validation object is unchecked, so this confirmation message is always added.
            if (validation.Validation == DataValidationEnumeration.DataOK)
            {
                validation.AddMessage(I.T("Weet u zeker dat u herinnering {0} wilt verwijderen?", Client.FullName), DataValidationEnumeration.DataWarning);
            }
            return validation;
        }
        #endregion

        #region Static methods

        #region Delete
        /// <summary>
        /// Static method for deleting a reminder without creating a new instance.
        /// </summary>
        /// <param name="id">The identifier of the reminder to delete.</param>
        public static void Delete(Guid id)
        {
            ReminderCrud.Instance.Delete(id);
        }
        #endregion Delete
        #endregion Static methods

        #region ITaggable

        public void AddTag(Tag tag)
        {
            var reminderTagFilter = new ReminderTagFilter { TagId = tag.Id, ReminderId = Id };
            // The tag link is written only when none exists yet, so adding the same tag twice
            // keeps one link.
            if (ReminderTagCrud.Instance.ReadList(reminderTagFilter).Count == 0)
            {
                ReminderTagData reminderTagData = ReminderTagCrud.Instance.Create();
                reminderTagData.TagId.Value = tag.Id;
                reminderTagData.ReminderId.Value = Id;
                ReminderTagCrud.Instance.Write(reminderTagData);
            }
        }

        public void RemoveTag(Tag tag)
        {
            ReminderTagCrud reminderTagCrud = ReminderTagCrud.Instance;
            var reminderTagFilter = new ReminderTagFilter { TagId = tag.Id, ReminderId = Id };
            foreach (ReminderTagData reminderTagData in reminderTagCrud.ReadList(reminderTagFilter))
            {
                ReminderTagCrud.Instance.Delete(reminderTagData.RecordInformation.Id);
            }
        }

        public ICollection<Tag> GetAllTags()
        {
            // Tags are read once per instance. AddTag and RemoveTag do not clear this list, so it
            // can differ from the database afterwards.
            if (_tagsList == null)
            {
                _tagsList = new List<Tag>();
                var reminderTagCrud = ReminderTagCrud.Instance;
                var reminderTagFilter = new ReminderTagFilter { ReminderId = Id };
                foreach (ReminderTagData reminderTagData in reminderTagCrud.ReadList(reminderTagFilter))
                {
                    _tagsList.Add(new Tag(reminderTagData.TagId.Value));
                }
            }
            return _tagsList;
        }

        public bool ContainsTag(Tag tag)
        {
            foreach (Tag containedTag in GetAllTags())
            {
                if (containedTag.Id == tag.Id)
                {
                    return true;
                }
            }
            return false;
        }

        public string Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        #endregion ITaggable

        #region Concerning
        /// <summary>
        /// The about text.
        /// </summary>
        public String Concerning
        {
            get
            {
                if (!string.IsNullOrEmpty(_data.Concerning.Value))
                {
                    return _data.Concerning.Value;
                }
                // The generated text is written back into the data, so after the first read the
                // text is fixed for this type and language and is saved with the record.
                _data.Concerning.Value = Type != null ?
                    Type.GetConcerning(Language) :
                    ReminderType.FirstReminder.GetConcerning(Language);

                return _data.Concerning.Value;
            }
            set
            {
                _data.Concerning.Value = value;
            }
        }
        #endregion Concerning 

        #region OurReference
        /// <summary>
        /// The reference of the company sending the reminder.
        /// </summary>
        public string OurReference
        {
            get { return _data.OurReference.Value; }
            set { _data.OurReference.Value = value; }
        }
        #endregion OurReference

        #region YourReference
        /// <summary>
        /// The reference of the client.
        /// </summary>
        public string YourReference
        {
            get { return _data.YourReference.Value; }
            set { _data.YourReference.Value = value; }
        }
        #endregion YourReference

        #region IReminderYouCanSendYourPaymentsTo

        /// <summary>
        /// Keeps the caching of the variables in synchronization with the new identifiers that are set.
        /// </summary>
        private void CleanCachedVariables()
        {
            _caseNumbers = null;
            _invoiceNumbers = null;
            _invoiceDates = null;
            _invoiceSum = null;
            _rawTotalAmount = null;
            _paymentsSum = null;
        }

        protected void SetCachedVariables(string caseNumber, string invoiceNumbers, string invoiceDates, decimal invoiceSum, decimal totalAmount, decimal paymentsSum)
        {
            _caseNumbers = caseNumber;
            _invoiceNumbers = invoiceNumbers;
            _invoiceDates = invoiceDates;
            _invoiceSum = invoiceSum;
            _rawTotalAmount = totalAmount;
            _paymentsSum = paymentsSum;
        }

        /// <summary>
        /// Sets the invoice and case numbers in one database retrieval round.
        /// </summary>
        private void SetInvoiceAndCaseNumbers()
        {
            // All three texts come from one query, so they are rebuilt together as soon as any one
            // of them is missing.
            if (_caseNumbers != null && _invoiceNumbers != null && _invoiceDates != null)
            {
                return;
            }
            var invoiceDates = new Set<string>();
            var invoiceNumbers = new Set<string>();
            var caseNumbers = new Set<string>();
            using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.TableName = "Invoices"; 
                dataCommand.AddField("InvoicesDate");
                dataCommand.AddField("InvoicesNumber");
                dataCommand.AddField("InvoicesCaseNumbers");
                dataCommand.Where.AddWhere("InvoicesGUID", InvoiceIds);
                dataCommand.AddOrderByField("InvoicesDate");
                dataCommand.Execute();
                while (dataCommand.Read())
                {
                    // Dates are formatted in the reminder's language and sorted by invoice date
                    // through the ORDER BY.
                    invoiceDates.Add(dataCommand.GetDateTime("InvoicesDate").ToLongDate(Language, false));
                    invoiceNumbers.Add(dataCommand.GetString("InvoicesNumber"));
                    var newCaseNumbers = dataCommand.GetString("InvoicesCaseNumbers");
                    if (!string.IsNullOrWhiteSpace(newCaseNumbers))
                    {
                        caseNumbers.AddRange(newCaseNumbers.Split(new[] { ',', ' ' }));
                    }
                }
            }
            _invoiceDates = invoiceDates.CreateEnumerationText("[%t.and%]");
            _invoiceNumbers = invoiceNumbers.CreateEnumerationText("[%t.and%]");
            caseNumbers.Remove(string.Empty);
            // Case numbers are deduplicated and sorted as text, whatever the invoice order.
            caseNumbers.Sort();
            _caseNumbers = caseNumbers.ToString();
        }
        
        /// <summary>
        /// The concatenated string of the case numbers of all linked invoices.
        /// </summary>
        public string CaseNumbers
        {
            get
            {
                SetInvoiceAndCaseNumbers();
                return _caseNumbers;
            }
        }

        /// <summary>
        /// The concatenated string of the invoice numbers of all linked invoices.
        /// </summary>
        public string InvoiceNumbers
        {
            get
            {
                SetInvoiceAndCaseNumbers();
                return _invoiceNumbers;
            }
        }

        /// <summary>
        /// The concatenated string of the invoice dates of all linked invoices.
        /// </summary>
        public string InvoiceDates
        {
            get
            {
                SetInvoiceAndCaseNumbers();
                return _invoiceDates;
            }
        }
        #endregion IReminderYouCanSendYourPaymentsTo

        #region ICaseCommunication

        /// <summary>
        /// The id of the case that this reminder is written for.
        /// </summary>
        public Guid CaseId
        {
            // A reminder can cover invoices from several cases, so it has no single case and
            // always returns an empty id.
            get { return Guid.Empty; }
        }
        #endregion

        #region AvailableSenders

        /// <summary>
        /// Gets the sender of the reminder based on the invoices linked to this reminder.
        /// </summary>
        public virtual ILetterSender Sender
        {
            get
            {
                var companyStructure = Configuration.Instance.GetCompanyStructure();
                // A single office, or a reminder without invoices, always sends as the office. A
                // structure that is not recognised also falls back to the office.
                if (companyStructure == Configuration.CompanyStructure.OneCompany || InvoiceIds.Count == 0)
                {
                    return Office.Instance;
                }
                if (companyStructure == Configuration.CompanyStructure.CompanyPerLawyer)
                {
                    return GetSender<Employee>();
                }
                if (companyStructure == Configuration.CompanyStructure.CompanyList)
                {
                    return GetSender<Company>();
                }
                return Office.Instance;
            }
        }

        private ILetterSender GetSender<TSender>() where TSender : ILetterSender, IBusinessObject, new()
        {
            var senderIds = new Set<Guid>();
            FinalInvoice invoice;
            foreach (Guid senderId in InvoiceIds)
            {
                invoice = new FinalInvoice(senderId);
                if (typeof(TSender).Equals(typeof(Employee)))
                {
                    senderIds.Add(invoice.EmployeeId);
                }
                else if (typeof(TSender).Equals(typeof(Company)))
                {
                    senderIds.Add(invoice.CompanyId);
                }
                else
                {
                    throw new NotSupportedException("Expects TSender to be Employee or Company");
                }
            }
            // Invoices without an employee or company are ignored. If none are left, the sender is
            // the office.
            senderIds.Remove(Guid.Empty);
            if (senderIds.Count == 0)
            {
                return Office.Instance;
            }
            // Exactly one sender is opened directly. If its record no longer exists, the office is
            // used instead.
            if (senderIds.Count == 1)
            {
                var senderEnumerator = senderIds.GetEnumerator();
                senderEnumerator.MoveNext();
                var sender = new TSender();
                try
                {
                    sender.Open(senderEnumerator.Current);
                }
                catch (DataNotFoundException)
                {
                    return Office.Instance;
                }
                return sender;
            }
            // Several senders are merged into one combined sender, and records that are not found
            // are skipped.
            var letterSender = new LetterSender();
            foreach (var senderId in senderIds)
            {
                var sender = new TSender();
                try
                {
                    sender.Open(senderId);
                }
                catch (DataNotFoundException)
                {
                    continue;
                }
                letterSender.Combine(sender);
            }
            return letterSender;
        }
        #endregion

        #region Generation

        /// <summary>
        /// Gets the id's of the cases distinctively related to the invoices in a reminder.
        /// </summary>
        /// <returns>All the related case.</returns>
        public IEnumerable<Guid> GetCaseIds()
        {
            var finalInvoices = new FinalInvoiceList();
            finalInvoices.ReadList(new InvoiceFilter { InvoiceIds = InvoiceIds });
            // Invoices may share cases, so the case ids are deduplicated.
            return finalInvoices.SelectMany(i => i.GetAllCaseIds()).Distinct();
        }

        /// <summary>
        ///  Sets the clientdata that is used within this business entity.
        /// </summary>
        /// <param name="clientData">The datatype containing the clientdata.</param>
        /// <exception cref="IxmemexException">Thrown when the identifiers don't match. An attempt was made to set the client in another reminder.</exception>
        internal void SetClientData(ClientData clientData)
        {
            // Client data for another client id is refused, so a reminder never caches a client it
            // is not linked to.
            if (_data.ClientId.Value != clientData.RecordInformation.Id)
            {
                throw new IxmemexException(
                    "Wrong client data." + Environment.NewLine +
                    "Expected identifier: " + _data.ClientId.Value + Environment.NewLine +
                    "Given identifier: " + clientData.RecordInformation.Id,
                    I.T("Er is geprobeerd een relatie te laden in een herinnering die niet gekoppeld is aan de relatie."));
            }
            _client = new Client(clientData);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Updates the cached list of invoice identifiers by reminder identifier.
        /// </summary>
        private static void UpdateCacheInvoiceIdsByReminderId()
        {
            // The cache is static and shared by all reminders. It is rebuilt from every
            // invoice-reminder relationship when it is first used or when the last build is more
            // than one minute old, so recent links may be missing for up to a minute.
            if (_cacheInvoiceIdsByReminderId == null || _cacheLastUpdate < DateTime.Now.AddMinutes(-1))
            {
                _cacheLastUpdate = DateTime.Now;
                if (_cacheInvoiceIdsByReminderId == null)
                {
                    _cacheInvoiceIdsByReminderId = new Dictionary<Guid, List<Guid>>();
                }
                else
                {
                    // Clear reuses the same dictionary, so lists handed out by CachedInvoiceIds
                    // before a refresh no longer match the dictionary after it.
                    _cacheInvoiceIdsByReminderId.Clear();
                }
                foreach (var invoiceReminder in ReminderInvoiceRelationshipCrud.Instance.ReadList())
                {
                    List<Guid> invoiceIds;
                    if (_cacheInvoiceIdsByReminderId.TryGetValue(invoiceReminder.ReminderId.Value, out invoiceIds))
                    {
                        invoiceIds.Add(invoiceReminder.InvoiceId.Value);
                    }
                    else
                    {
                        invoiceIds = new List<Guid>();
                        invoiceIds.Add(invoiceReminder.InvoiceId.Value);
                        _cacheInvoiceIdsByReminderId.Add(invoiceReminder.ReminderId.Value, invoiceIds);
                    }
                }
            }
        }
        #endregion Protected methods

        #region Public properties
        public decimal InvoicesSum
        {
            get
            {
                // The sum is cached until the invoice set changes or new data is set, and one
                // query over all linked invoices fills it.
                if (!_invoiceSum.HasValue)
                {
                    using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                    {
                        dataCommand.TableName = "Invoices"; 
                        dataCommand.AddSum("InvoicesTotal");
                        dataCommand.Where.AddWhere("InvoicesGUID", InvoiceIds);
                        dataCommand.Execute();
                        _invoiceSum = dataCommand.ReadScalarAsDecimal();
                    }
                }
                return _invoiceSum.Value;
            }
        }

        public decimal PaymentsSum
        {
            get
            {
                if (!_paymentsSum.HasValue)
                {
                    using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                    {
                        dataCommand.TableName = "Payments"; 
                        dataCommand.AddSum("PaymentsAmount");
                        dataCommand.Where.AddWhere("PaymentsGUID", PaymentIds);
                        dataCommand.Execute();
                        _paymentsSum = dataCommand.ReadScalarAsDecimal();
                    }
                }
                return _paymentsSum.Value;
            }
        }

        /// <summary>
        /// The raw total amount that is internally stored or calculated from the components.
        /// </summary>
        public decimal CurrentTotalAmount
        {
            get
            {
                // Cached on first use and computed with the same formula that Save stores in
                // TotalAmount. It is only cleared when the invoices or data change, not when the
                // cost fields change.
                if (!_rawTotalAmount.HasValue)
                {
                    _rawTotalAmount = InvoicesSum - PaymentsSum + CollectionCosts + AdministrationCosts + InterestCosts;
                }
                return _rawTotalAmount.Value;
            }
        }
        #endregion

        #region IInvoiceSenderEntity

        /// <summary>
        /// Gets the identifiers of the case owners related to the letter based on time.
        /// </summary>
        /// <returns>A list of employee identifiers of all the case owners related to the letter.</returns>
        private IEnumerable<Guid> GetCaseOwnerIds()
        {
            var caseIds = new Set<Guid>();
            var ownerIds = new Set<Guid>();
            // Get the cases related to the letter.
            using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                using (var invoiceActivityData = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    using (var invoiceDisbursementData = DataCommandFactory.Instance.GetSelectDataCommand())
                    {
                        using (var invoiceDetailData = DataCommandFactory.Instance.GetSelectDataCommand())
                        {
                            invoiceActivityData.AddField("InvoicedActivitiesCaseGUID");
                            invoiceActivityData.TableName = "InvoicedActivities"; 
                            invoiceActivityData.Where.AddWhere("InvoicedActivitiesInvoiceGUID", InvoiceIds);
                            invoiceDisbursementData.AddField("InvoicedDisbursementsCaseGUID");
                            invoiceDisbursementData.TableName = "InvoicedDisbursements"; 
                            invoiceDisbursementData.Where.AddWhere("InvoicedDisbursementsInvoiceGUID", InvoiceIds);
                            invoiceDetailData.AddField("FixedTurnoverCaseGUID");
                            invoiceDetailData.TableName = "FixedTurnover"; 
                            invoiceDetailData.Where.AddWhere("FixedTurnoverInvoiceGUID", InvoiceIds);
                            // The three selects are joined with UNION, which also removes
                            // duplicate case ids before they reach the set.
                            dataCommand.Execute(invoiceActivityData.CommandText + " UNION " + invoiceDisbursementData.CommandText + " UNION " + invoiceDetailData.CommandText);
                            while (dataCommand.Read())
                            {
                                caseIds.Add(dataCommand.GetGuid(0));
                            }
                            caseIds.Remove(Guid.Empty);
                        }
                    }
                }
            }
            // Get owners of the related cases.
            using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.AddField("CasesDefaultLawyerGUID");
                dataCommand.TableName = "Cases"; 
                dataCommand.Where.AddWhere("CasesGUID", caseIds);
                dataCommand.Execute();
                while (dataCommand.Read())
                {
                    ownerIds.Add(dataCommand.GetGuid("CasesDefaultLawyerGUID"));
                }
            }
            // Add invoice employees to the owners of the related cases.
            using (var dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                dataCommand.AddField("InvoicesEmployeeGUID");
                dataCommand.TableName = "Invoices"; 
                dataCommand.Where.AddWhere("InvoicesGUID", InvoiceIds);
                dataCommand.Execute();
                while (dataCommand.Read())
                {
                    // The employees of the invoices are added to the default lawyers of the cases.
                    // The set holds each person once, although an empty id can stay in it.
                    ownerIds.Add(dataCommand.GetGuid("InvoicesEmployeeGUID"));
                }
            }
            return ownerIds;
        }
        #endregion

        /// <summary>
        /// Gets the case owners of the invoices of a reminder.
        /// </summary>
        /// <returns>A list of employees which are the caseowners of the invoices, combined with the reminder.</returns>
        public virtual IEnumerable<Employee> GetCaseOwners()
        {
            var employees = new EmployeeList();
            employees.ReadList(new EmployeeFilter { EmployeeIds = GetCaseOwnerIds() });
            return employees;
        }

        #region Private variables
        private static Dictionary<Guid, List<Guid>> _cacheInvoiceIdsByReminderId;
        private static DateTime _cacheLastUpdate = DateTime.MinValue;
        private ReminderData _data;

        private ReminderInvoices _invoiceIds;
        private ReminderPayments _paymentIds;

        private Client _client;
        private ContactPerson _contactPerson;
        private Trivalent _noContactPerson;

        private List<Tag> _tagsList;
        private string _tags;

        private string _caseNumbers;
        private string _invoiceNumbers;
        private string _invoiceDates;

        private decimal? _invoiceSum;
        private decimal? _paymentsSum;
        private decimal? _rawTotalAmount;
        #endregion  Private variables
    }
}
