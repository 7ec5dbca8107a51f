/*
 * Turns add, change and remove notifications from the data layer's Crud singletons into one set of
 * typed events that other code can subscribe to in one place. The private constructor pairs each
 * Crud instance with a private handler in _eventHandlers. EnableEventListener and
 * DisableEventListener attach or detach those handlers on every Crud's DataAdded, DataChanged and
 * DataRemoved events. Most handlers just re-raise the matching public event, while the contact
 * information, case-client relationship and extra address handlers read the changed record and
 * raise events for the records it points to. The Raise methods let callers push events by hand,
 * either to every handler or to the one whose Crud has a given table name, without going through a
 * Crud.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Reached only through Instance because the constructor is private, so every subscriber in the
    /// program shares one set of events.
    /// </summary>
    public class DataChangedEventListener
    {
        /// <summary>
        /// True while the handlers in _eventHandlers are attached to their Crud events; Enable and
        /// Disable check it so they can be called any number of times.
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Each handler field holds a delegate built once in the constructor, and the same object
        /// goes into _eventHandlers, so the delegate detached in DisableEventListener is the one
        /// attached in EnableEventListener.
        /// </summary>
        private readonly DataChangedEventHandler _clientChanged;
        private readonly DataChangedEventHandler _contactPersonChanged;
        /// <summary>
        /// Has no public event of its own: OnContactInformationChanged reports contact information
        /// changes as client and contact person changes.
        /// </summary>
        private readonly DataChangedEventHandler _contactInformationChanged;
        private readonly DataChangedEventHandler _caseChanged;
        private readonly DataChangedEventHandler _caseClientRelationshipChanged;
        private readonly DataChangedEventHandler _activityChanged;
        private readonly DataChangedEventHandler _recentActivityChanged;
        private readonly DataChangedEventHandler _disbursementChanged;
        private readonly DataChangedEventHandler _invoiceChanged;
        private readonly DataChangedEventHandler _reminderChanged;
        private readonly DataChangedEventHandler _activityAbbreviationChanged;
        private readonly DataChangedEventHandler _disbursementAbbreviationChanged;
        private readonly DataChangedEventHandler _employeeChanged;
        private readonly DataChangedEventHandler _nonBillableUserChanged;
        private readonly DataChangedEventHandler _companyChanged;
        private readonly DataChangedEventHandler _feePolicyChanged;
        private readonly DataChangedEventHandler _hourRateChanged;
        private readonly DataChangedEventHandler _hourAlarmChanged;
        private readonly DataChangedEventHandler _thirdPartyPaymentChanged;
        private readonly DataChangedEventHandler _officeConfigurationChanged;
        private readonly DataChangedEventHandler _tijdschrijfgroepChanged;
        private readonly DataChangedEventHandler _paymentChanged;
        private readonly DataChangedEventHandler _retainerChanged;
        private readonly DataChangedEventHandler _officeCostsChanged;
        private readonly DataChangedEventHandler _recofaFactorsChanged;
        private readonly DataChangedEventHandler _deadlineChanged;
        private readonly DataChangedEventHandler _deadlineAbbreviationChanged;
        private readonly DataChangedEventHandler _caseCategoryChanged;
        private readonly DataChangedEventHandler _roleChanged;
        private readonly DataChangedEventHandler _clientCategoryChanged;
        private readonly DataChangedEventHandler _extraAddressChanged;
        private readonly DataChangedEventHandler _phaseChanged;
        private readonly DataChangedEventHandler _extraFieldChanged;
        private readonly DataChangedEventHandler _tagChanged;
        private readonly DataChangedEventHandler _tagClientChanged;
        private readonly DataChangedEventHandler _tagCaseChanged;
        private readonly DataChangedEventHandler _tagActivityChanged;
        private readonly DataChangedEventHandler _tagDisbursementChanged;
        private readonly DataChangedEventHandler _tagInvoiceChanged;
        private readonly DataChangedEventHandler _tagReminderChanged;
        private readonly DataChangedEventHandler _tagDeadlineChanged;
        private readonly DataChangedEventHandler _tagEscrowAccountChanged;
        private readonly DataChangedEventHandler _extraFieldValueChanged;
        private readonly DataChangedEventHandler _logChanged;
        private readonly DataChangedEventHandler _incassoClaimChanged;
        /// <summary>
        /// Maps each Crud singleton to its handler; the Enable and Disable loops,
        /// RaiseAllDataChangedEvent and the table-name lookup all walk this dictionary, so a Crud
        /// not registered here takes part in none of them.
        /// </summary>
        private IDictionary<ICrud, DataChangedEventHandler> _eventHandlers;
        /// <summary>
        /// Created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static DataChangedEventListener _instance;

        /// <summary>
        /// The first access creates the listener and attaches it; later accesses return the same
        /// object in whatever state it is in, so a listener turned off with DisableEventListener
        /// stays off until EnableEventListener is called again.
        /// </summary>
        public static DataChangedEventListener Instance
        {
            get
            {
                // ReSharper disable once InvertIf
                if (_instance == null)
                {
                    _instance = new DataChangedEventListener();
                    // Attaching here means subscribers receive Crud notifications without any
                    // separate setup call.
                    _instance.EnableEventListener();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Raised for client records, and also by the contact information, case-client relationship
        /// and extra address handlers, which pass the owning client's id instead of their own
        /// record's id.
        /// </summary>
        public event DataChangedEventHandler ClientChanged;

        /// <summary>
        /// Besides contact person records, also raised from contact information changes (with the
        /// contact person's id) and from case-client relationship changes (always as
        /// AllDataChanged).
        /// </summary>
        public event DataChangedEventHandler ContactPersonChanged;

        /// <summary>
        /// Also raised by the case-client relationship handler with the relationship's case id.
        /// </summary>
        public event DataChangedEventHandler CaseChanged;

        public event DataChangedEventHandler CaseClientRelationshipChanged;

        /// <summary>
        /// Also raised by RaiseActivityChangeEvent, which sets no record id.
        /// </summary>
        public event DataChangedEventHandler ActivityChanged;

        public event DataChangedEventHandler RecentActivityChanged;

        public event DataChangedEventHandler DisbursementChanged;

        /// <summary>
        /// Also raised by RaiseInvoiceChangeEvent for an invoice id the caller supplies.
        /// </summary>
        public event DataChangedEventHandler InvoiceChanged;

        public event DataChangedEventHandler ReminderChanged;

        public event DataChangedEventHandler ActivityAbbreviationChanged;

        public event DataChangedEventHandler DisbursementAbbreviationChanged;

        public event DataChangedEventHandler EmployeeChanged;

        public event DataChangedEventHandler NonBillableUserChanged;

        public event DataChangedEventHandler CompanyChanged;

        public event DataChangedEventHandler FeePolicyChanged;

        public event DataChangedEventHandler HourRateChanged;

        public event DataChangedEventHandler HourAlarmChanged;

        public event DataChangedEventHandler ThirdPartyPaymentChanged;

        public event DataChangedEventHandler OfficeConfigurationChanged;

        public event DataChangedEventHandler TijdschrijfgroepChanged;

        public event DataChangedEventHandler PaymentChanged;

        public event DataChangedEventHandler RetainerChanged;

        public event DataChangedEventHandler OfficeCostsChanged;

        public event DataChangedEventHandler RecofaFactorsChanged;

        public event DataChangedEventHandler DeadlineChanged;

        public event DataChangedEventHandler DeadlineAbbreviationChanged;

        public event DataChangedEventHandler CaseCategoryChanged;

        public event DataChangedEventHandler RoleChanged;

        public event DataChangedEventHandler ClientCategoryChanged;

        public event DataChangedEventHandler ExtraAddressChanged;

        public event DataChangedEventHandler PhaseChanged;

        public event DataChangedEventHandler ExtraFieldChanged;

        public event DataChangedEventHandler TagChanged;

        public event DataChangedEventHandler TagClientChanged;

        public event DataChangedEventHandler TagCaseChanged;

        public event DataChangedEventHandler TagActivityChanged;

        public event DataChangedEventHandler TagDisbursementChanged;

        public event DataChangedEventHandler TagInvoiceChanged;

        public event DataChangedEventHandler TagReminderChanged;

        public event DataChangedEventHandler TagDeadlineChanged;

        public event DataChangedEventHandler TagEscrowAccountChanged;

        public event DataChangedEventHandler ExtraFieldValueChanged;

        public event DataChangedEventHandler LogChanged;
        
        public event DataChangedEventHandler IncassoClaimChanged;

        /// <summary>
        /// Builds every handler delegate and registers it against its Crud singleton; nothing is
        /// subscribed yet, that happens in EnableEventListener.
        /// </summary>
        private DataChangedEventListener()
        {
            // Dictionary.Add throws ArgumentException when a key equal to one already present is
            // added, so each Crud can be registered only once; the number passed is only a
            // starting size.
            _eventHandlers = new Dictionary<ICrud, DataChangedEventHandler>(20);

            _clientChanged = OnClientChanged;
            _eventHandlers.Add(ClientCrud.Instance, _clientChanged);

            _contactPersonChanged = OnContactPersonChanged;
            _eventHandlers.Add(ContactPersonCrud.Instance, _contactPersonChanged);
            
            _contactInformationChanged = OnContactInformationChanged;
            _eventHandlers.Add(ContactInformationCrud.Instance, _contactInformationChanged);

            _caseChanged = OnCaseChanged;
            _eventHandlers.Add(CaseCrud.Instance, _caseChanged);

            _caseClientRelationshipChanged = OnCaseClientRelationshipChanged;
            _eventHandlers.Add(CaseClientRelationshipCrud.Instance, _caseClientRelationshipChanged);

            _activityChanged = OnActivityChanged;
            _eventHandlers.Add(ActivityCrud.Instance, _activityChanged);

            _recentActivityChanged = OnRecentActivityChanged;
            _eventHandlers.Add(RecentActivityCrud.Instance, _recentActivityChanged);

            _disbursementChanged = OnDisbursementChanged;
            _eventHandlers.Add(DisbursementCrud.Instance, _disbursementChanged);

            _invoiceChanged = OnInvoiceChanged;
            _eventHandlers.Add(InvoiceCrud.Instance, _invoiceChanged);

            _reminderChanged = OnReminderChanged;
            _eventHandlers.Add(ReminderCrud.Instance, _reminderChanged);

            _activityAbbreviationChanged = OnActivityAbbreviationChanged;
            _eventHandlers.Add(ActivityAbbreviationCrud.Instance, _activityAbbreviationChanged);

            _disbursementAbbreviationChanged = OnDisbursementAbbreviationChanged;
            _eventHandlers.Add(DisbursementAbbreviationCrud.Instance, _disbursementAbbreviationChanged);

            _employeeChanged = OnEmployeeChanged;
            _eventHandlers.Add(EmployeeCrud.Instance, _employeeChanged);

            _companyChanged = OnCompanyChanged;
            _eventHandlers.Add(CompanyCrud.Instance, _companyChanged);
            
            _nonBillableUserChanged = OnNonBillableUserChange;
            _eventHandlers.Add(NonBillableUserCrud.Instance, _nonBillableUserChanged);

            _feePolicyChanged = OnFeePolicyChanged;
            _eventHandlers.Add(FeePolicyCrud.Instance, _feePolicyChanged);

            _hourRateChanged = OnHourRateChanged;
            _eventHandlers.Add(HourRateCrud.Instance, _hourRateChanged);

            _hourAlarmChanged = OnHourAlarmChanged;
            _eventHandlers.Add(HourAlarmCrud.Instance, _hourAlarmChanged);

            _thirdPartyPaymentChanged = OnThirdPartyPaymentChanged;
            _eventHandlers.Add(ThirdPartyPaymentCrud.Instance, _thirdPartyPaymentChanged);

            _officeConfigurationChanged = OnOfficeConfigurationChanged;
            _eventHandlers.Add(OfficeConfigurationCrud.Instance, _officeConfigurationChanged);

            _tijdschrijfgroepChanged = OnTijdschrijfgroepChanged;
            _eventHandlers.Add(TijdschrijfgroepCrud.Instance, _tijdschrijfgroepChanged);

            _paymentChanged = OnPaymentChanged;
            _eventHandlers.Add(PaymentCrud.Instance, _paymentChanged);

            _retainerChanged = OnRetainerChanged;
            _eventHandlers.Add(RetainerCrud.Instance, _retainerChanged);

            _officeCostsChanged = OnOfficeCostsChanged;
            _eventHandlers.Add(OfficeCostsCrud.Instance, _officeCostsChanged);

            _recofaFactorsChanged = OnRecofaFactorsChanged;
            // RecofaFactorsChanged is fed by RecofaEmployeeFactorsCrud.
            _eventHandlers.Add(RecofaEmployeeFactorsCrud.Instance, _recofaFactorsChanged);

            _deadlineChanged = OnDeadlineChanged;
            _eventHandlers.Add(DeadlineCrud.Instance, _deadlineChanged);

            _deadlineAbbreviationChanged = OnDeadlineAbbreviationChanged;
            _eventHandlers.Add(DeadlineAbbreviationCrud.Instance, _deadlineAbbreviationChanged);

            _caseCategoryChanged = OnCaseCategoryChanged;
            _eventHandlers.Add(CaseCategoryCrud.Instance, _caseCategoryChanged);

            _roleChanged = OnRoleChanged;
            _eventHandlers.Add(RoleCrud.Instance, _roleChanged);

            _clientCategoryChanged = OnClientCategoryChanged;
            _eventHandlers.Add(ClientCategoryCrud.Instance, _clientCategoryChanged);

            _extraAddressChanged = OnExtraAddressChanged;
            _eventHandlers.Add(ExtraAddressCrud.Instance, _extraAddressChanged);

            _phaseChanged = OnPhaseChanged;
            _eventHandlers.Add(PhaseCrud.Instance, _phaseChanged);

            _extraFieldChanged = OnExtraFieldChanged;
            _eventHandlers.Add(ExtraFieldCrud.Instance, _extraFieldChanged);

            _tagChanged = OnTagChanged;
            _eventHandlers.Add(TagCrud.Instance, _tagChanged);

            _tagClientChanged = OnTagClientChanged;
            _eventHandlers.Add(ClientTagCrud.Instance, _tagClientChanged);

            _tagCaseChanged = OnTagCaseChanged;
            _eventHandlers.Add(CaseTagCrud.Instance, _tagCaseChanged);

            _tagActivityChanged = OnTagActivityChanged;
            _eventHandlers.Add(ActivityTagCrud.Instance, _tagActivityChanged);

            _tagDisbursementChanged = OnTagDisbursementChanged;
            _eventHandlers.Add(DisbursementTagCrud.Instance, _tagDisbursementChanged);

            _tagInvoiceChanged = OnTagInvoiceChanged;
            _eventHandlers.Add(InvoiceTagCrud.Instance, _tagInvoiceChanged);

            _tagReminderChanged = OnTagReminderChanged;
            _eventHandlers.Add(ReminderTagCrud.Instance, _tagReminderChanged);

            _tagDeadlineChanged = OnTagDeadlineChanged;
            _eventHandlers.Add(DeadlineTagCrud.Instance, _tagDeadlineChanged);

            _tagEscrowAccountChanged = OnTagEscrowAccountChanged;
            _eventHandlers.Add(EscrowAccountTagCrud.Instance, _tagEscrowAccountChanged);

            _extraFieldValueChanged = OnExtraFieldValueChanged;
            _eventHandlers.Add(ExtraFieldValueCrud.Instance, _extraFieldValueChanged);

            _logChanged = OnLogChanged;
            _eventHandlers.Add(LogCrud.Instance, _logChanged);

            _incassoClaimChanged = OnIncassoClaimChanged;
            _eventHandlers.Add(IncassoClaimCrud.Instance, _incassoClaimChanged);
        }

        /// <summary>
        /// Attaches each handler to all three of its Crud's events, so one handler sees adds,
        /// changes and removals, and only e.Action tells them apart.
        /// </summary>
        public void EnableEventListener()
        {
            // Without this check a second call would attach every handler again and each Crud
            // event would reach subscribers twice.
            if (_enabled) return;

            foreach (var item in _eventHandlers)
            {
                item.Key.DataAdded += item.Value;
                item.Key.DataChanged += item.Value;
                item.Key.DataRemoved += item.Value;
            }

            _enabled = true;
        }

        /// <summary>
        /// Detaches the same delegates from the same three events; subscribers to the public events
        /// stay registered and simply stop hearing from the Cruds, while the Raise methods still
        /// reach them because they call the handlers directly.
        /// </summary>
        public void DisableEventListener()
        {
            if (!_enabled) return;

            foreach (var item in _eventHandlers)
            {
                item.Key.DataAdded -= item.Value;
                item.Key.DataChanged -= item.Value;
                item.Key.DataRemoved -= item.Value;
            }

            _enabled = false;
        }

        /// <summary>
        /// Like the other single-table handlers, this re-raises the Crud's sender and args
        /// unchanged; the ?.Invoke makes it do nothing when no one subscribes.
        /// </summary>
        private void OnActivityAbbreviationChanged(object sender, DataChangedEventArgs e)
        {
            ActivityAbbreviationChanged?.Invoke(sender, e);
        }

        private void OnDisbursementAbbreviationChanged(object sender, DataChangedEventArgs e)
        {
            DisbursementAbbreviationChanged?.Invoke(sender, e);
        }

        private void OnClientChanged(object sender, DataChangedEventArgs e)
        {
            ClientChanged?.Invoke(sender, e);
        }

        private void OnContactPersonChanged(object sender, DataChangedEventArgs e)
        {
            ContactPersonChanged?.Invoke(sender, e);
        }
        
        /// <summary>
        /// For a single record the change is re-addressed to its owners: the action becomes
        /// DataChanged whether the contact information was added, changed or removed, and the id
        /// becomes the owner's id. Example: removing contact information X that holds ClientId C
        /// and ContactPersonId P raises ClientChanged with (DataChanged, C) and
        /// ContactPersonChanged with (DataChanged, P).
        /// </summary>
        private void OnContactInformationChanged(object sender, DataChangedEventArgs e)
        {
            // Fact of the matter is that a contact information entry can be for either a client or a contact person
            // Invoke an update event for both of them and let them sort it out
            if (ClientChanged != null)
            {
                // AllDataChanged names no single record to read, so it is passed on unchanged.
                if (e.Action == DataChangedEventArgs.DataAction.AllDataChanged)
                    ClientChanged(sender, e);
                else
                {
                    // Reads the record again to find its owner. This needs the record to still be
                    // readable for the given id; an owner id never set reads as Guid.Empty. The
                    // record is read a second time below for the contact person.
                    var args = new DataChangedEventArgs
                                   {
                                       Action = DataChangedEventArgs.DataAction.DataChanged,
                                       Id = ContactInformationCrud.Instance.Read(e.Id).ClientId.Value
                                   };
                    ClientChanged(sender, args);
                }
            }
            // Checked separately from the client branch, so the record is read only for each group
            // that has subscribers.
            if (ContactPersonChanged != null)
            {
                if (e.Action == DataChangedEventArgs.DataAction.AllDataChanged)
                    ContactPersonChanged(sender, e);
                else
                {
                    var args = new DataChangedEventArgs
                                   {
                                       Action = DataChangedEventArgs.DataAction.DataChanged,
                                       Id = ContactInformationCrud.Instance.Read(e.Id).ContactPersonId.Value,
                                   };
                    // Skipped when ContactPersonId is Guid.Empty, so an entry not tied to a
                    // contact person raises no contact person event.
                    if (args.Id != Guid.Empty) ContactPersonChanged(sender, args);
                }
            }
        }

        /// <summary>
        /// A relationship change touches both sides, so it is reported to case, client and contact
        /// person subscribers as well as to relationship subscribers.
        /// </summary>
        private void OnCaseClientRelationshipChanged(object sender, DataChangedEventArgs e)
        {
            // For AllDataChanged the original args go to all four events in the order case,
            // contact person, client, relationship; the single-record path below uses case,
            // client, contact person, relationship.
            if (e.Action == DataChangedEventArgs.DataAction.AllDataChanged)
            {
                CaseChanged?.Invoke(sender, e);
                ContactPersonChanged?.Invoke(sender, e);
                ClientChanged?.Invoke(sender, e);
                CaseClientRelationshipChanged?.Invoke(sender, e);
                return;
            }

            // Read once up front and shared by the case and client branches; the read happens even
            // when neither event has subscribers.
            var caseClientRelationship = CaseClientRelationshipCrud.Instance.Read(e.Id);
            if (CaseChanged != null)
            {
                var args = new DataChangedEventArgs
                {
                    Action = DataChangedEventArgs.DataAction.DataChanged,
                    Id = caseClientRelationship.CaseId.Value
                };
                CaseChanged(sender, args); 
            }
            if (ClientChanged != null)
            {
                var args = new DataChangedEventArgs
                               {
                                   Action = DataChangedEventArgs.DataAction.DataChanged,
                                   Id = caseClientRelationship.ClientId.Value
                               };
                ClientChanged(sender, args);
            }
            // Contact person subscribers get AllDataChanged with no Id, so they must reload
            // everything rather than one record.
            if (ContactPersonChanged != null)
            {
                var args = new DataChangedEventArgs
                               {
                                   Action = DataChangedEventArgs.DataAction.AllDataChanged
                               };
                ContactPersonChanged(sender, args);
            }
            // The relationship's own subscribers get the original args last, after the related
            // records have been reported.
            CaseClientRelationshipChanged?.Invoke(sender, e);
        }

        private void OnCaseChanged(object sender, DataChangedEventArgs e)
        {
            CaseChanged?.Invoke(sender, e);
        }

        private void OnActivityChanged(object sender, DataChangedEventArgs e)
        {
            ActivityChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises ActivityChanged directly, bypassing both the Crud and OnActivityChanged, with
        /// Action DataChanged and no Id set, so subscribers cannot tell which activity changed.
        /// </summary>
        public void RaiseActivityChangeEvent(object sender)
        {
            if (ActivityChanged == null) return;

            var e = new DataChangedEventArgs {Action = DataChangedEventArgs.DataAction.DataChanged};

            ActivityChanged(sender, e);
        }

        private void OnRecentActivityChanged(object sender, DataChangedEventArgs e)
        {
            RecentActivityChanged?.Invoke(sender, e);
        }

        private void OnDisbursementChanged(object sender, DataChangedEventArgs e)
        {
            DisbursementChanged?.Invoke(sender, e);
        }

        private void OnInvoiceChanged(object sender, DataChangedEventArgs e)
        {
            InvoiceChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Like RaiseActivityChangeEvent but names the invoice, so subscribers get (DataChanged,
        /// invoiceId) with no Crud involved; nothing happens when no one subscribes.
        /// </summary>
        public void RaiseInvoiceChangeEvent(object sender, Guid invoiceId)
        {
            if (InvoiceChanged == null) return;

            DataChangedEventArgs args = new DataChangedEventArgs { Action = DataChangedEventArgs.DataAction.DataChanged, Id = invoiceId };
            InvoiceChanged(sender, args);
        }

        private void OnReminderChanged(object sender, DataChangedEventArgs e)
        {
            ReminderChanged?.Invoke(sender, e);
        }

        private void OnEmployeeChanged(object sender, DataChangedEventArgs e)
        {
            EmployeeChanged?.Invoke(sender, e);
        }
        
        private void OnNonBillableUserChange(object sender, DataChangedEventArgs e)
        {
            NonBillableUserChanged?.Invoke(sender, e);
        }


        private void OnCompanyChanged(object sender, DataChangedEventArgs e)
        {
            CompanyChanged?.Invoke(sender, e);
        }

        private void OnFeePolicyChanged(object sender, DataChangedEventArgs e)
        {
            FeePolicyChanged?.Invoke(sender, e);
        }

        private void OnHourRateChanged(object sender, DataChangedEventArgs e)
        {
            HourRateChanged?.Invoke(sender, e);
        }

        private void OnHourAlarmChanged(object sender, DataChangedEventArgs e)
        {
            HourAlarmChanged?.Invoke(sender, e);
        }

        private void OnThirdPartyPaymentChanged(object sender, DataChangedEventArgs e)
        {
            ThirdPartyPaymentChanged?.Invoke(sender, e);
        }

        private void OnOfficeConfigurationChanged(object sender, DataChangedEventArgs e)
        {
            OfficeConfigurationChanged?.Invoke(sender, e);
        }

        private void OnTijdschrijfgroepChanged(object sender, DataChangedEventArgs e)
        {
            TijdschrijfgroepChanged?.Invoke(sender, e);
        }

        private void OnPaymentChanged(object sender, DataChangedEventArgs e)
        {
            PaymentChanged?.Invoke(sender, e);
        }

        private void OnRetainerChanged(object sender, DataChangedEventArgs e)
        {
            RetainerChanged?.Invoke(sender, e);
        }

        private void OnOfficeCostsChanged(object sender, DataChangedEventArgs e)
        {
            OfficeCostsChanged?.Invoke(sender, e);
        }

        private void OnRecofaFactorsChanged(object sender, DataChangedEventArgs e)
        {
            RecofaFactorsChanged?.Invoke(sender, e);
        }

        private void OnDeadlineChanged(object sender, DataChangedEventArgs e)
        {
            DeadlineChanged?.Invoke(sender, e);
        }

        private void OnDeadlineAbbreviationChanged(object sender, DataChangedEventArgs e)
        {
            DeadlineAbbreviationChanged?.Invoke(sender, e);
        }

        private void OnCaseCategoryChanged(object sender, DataChangedEventArgs e)
        {
            CaseCategoryChanged?.Invoke(sender, e);
        }

        private void OnRoleChanged(object sender, DataChangedEventArgs e)
        {
            RoleChanged?.Invoke(sender, e);
        }

        private void OnClientCategoryChanged(object sender, DataChangedEventArgs e)
        {
            ClientCategoryChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Forwards extra address changes to client subscribers only, re-addressed to the owning
        /// client. Example: a DataAdded for extra address A with ClientId C becomes ClientChanged
        /// with (DataChanged, C).
        /// </summary>
        private void OnExtraAddressChanged(object sender, DataChangedEventArgs e)
        {
            // Returning before the Read keeps the record lookup from running when no one listens
            // for clients.
            if (ClientChanged == null) return;

            if (e.Action == DataChangedEventArgs.DataAction.AllDataChanged)
            {
                ClientChanged(sender, e);
                return;
            }

            // As with contact information, this needs the extra address to still be readable by
            // e.Id when the handler runs.
            var args = new DataChangedEventArgs
            {
                Action = DataChangedEventArgs.DataAction.DataChanged,
                Id = ExtraAddressCrud.Instance.Read(e.Id).ClientId.Value
            };
            ClientChanged(sender, args);
        }

        private void OnPhaseChanged(object sender, DataChangedEventArgs e)
        {
            PhaseChanged?.Invoke(sender, e);
        }

        private void OnExtraFieldChanged(object sender, DataChangedEventArgs e)
        {
            ExtraFieldChanged?.Invoke(sender, e);
        }

        private void OnExtraFieldValueChanged(object sender, DataChangedEventArgs e)
        {
            ExtraFieldValueChanged?.Invoke(sender, e);
        }

        private void OnTagChanged(object sender, DataChangedEventArgs e)
        {
            TagChanged?.Invoke(sender, e);
        }

        private void OnTagClientChanged(object sender, DataChangedEventArgs e)
        {
            TagClientChanged?.Invoke(sender, e);
        }

        private void OnTagCaseChanged(object sender, DataChangedEventArgs e)
        {
            TagCaseChanged?.Invoke(sender, e);
        }

        private void OnTagActivityChanged(object sender, DataChangedEventArgs e)
        {
            TagActivityChanged?.Invoke(sender, e);
        }

        private void OnTagDisbursementChanged(object sender, DataChangedEventArgs e)
        {
            TagDisbursementChanged?.Invoke(sender, e);
        }

        private void OnTagInvoiceChanged(object sender, DataChangedEventArgs e)
        {
            TagInvoiceChanged?.Invoke(sender, e);
        }

        private void OnTagReminderChanged(object sender, DataChangedEventArgs e)
        {
            TagReminderChanged?.Invoke(sender, e);
        }

        private void OnTagDeadlineChanged(object sender, DataChangedEventArgs e)
        {
            TagDeadlineChanged?.Invoke(sender, e);
        }

        private void OnTagEscrowAccountChanged(object sender, DataChangedEventArgs e)
        {
            TagEscrowAccountChanged?.Invoke(sender, e);
        }

        private void OnLogChanged(object sender, DataChangedEventArgs e)
        {
            LogChanged?.Invoke(sender, e);
        }

        private void OnIncassoClaimChanged(object sender, DataChangedEventArgs e)
        {
            IncassoClaimChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Sends one AllDataChanged to every registered handler whether or not the listener is
        /// enabled, since the handlers are called directly rather than through the Crud events.
        /// Composite handlers fan out too, so ClientChanged fires four times (client, contact
        /// information, case-client relationship, extra address), ContactPersonChanged three times
        /// and CaseChanged twice. No record is read, because every handler passes AllDataChanged on
        /// without a lookup.
        /// </summary>
        public void RaiseAllDataChangedEvent(object sender)
        {
            // One args object is shared by all handlers and their subscribers, so a subscriber
            // that changes it changes what later ones see.
            DataChangedEventArgs e = new DataChangedEventArgs { Action = DataChangedEventArgs.DataAction.AllDataChanged };
            foreach (var item in _eventHandlers)
            {
                // An exception thrown by any subscriber leaves this loop, and the handlers after
                // it are not called.
                item.Value(sender, e);
            }
        }

        /// <summary>
        /// Same as the overload above, but only the handler whose Crud's TableName matches
        /// tableName is called; an unknown name raises nothing.
        /// </summary>
        public void RaiseAllDataChangedEvent(object sender, string tableName)
        {
            DataChangedEventArgs e = new DataChangedEventArgs { Action = DataChangedEventArgs.DataAction.AllDataChanged };
            RaiseDataChangedEvent(sender, tableName, e);
        }

        /// <summary>
        /// Builds args from the record's RecordInformation: a record flagged Deleted is reported as
        /// DataRemoved, anything else as DataChanged, and the handler is chosen by the record's
        /// table name.
        /// </summary>
        public void RaiseDataChangedEvent(object sender, IData data)
        {
            // A null record, or one without RecordInformation, is ignored without any event.
            if (data == null || data.RecordInformation == null) return;

            DataChangedEventArgs e = new DataChangedEventArgs {Id = data.RecordInformation.Id};
            if (data.RecordInformation.Deleted)
                e.Action = DataChangedEventArgs.DataAction.DataRemoved;
            else
                e.Action = DataChangedEventArgs.DataAction.DataChanged;

            RaiseDataChangedEvent(sender, data.RecordInformation.TableName, e);
        }

        /// <summary>
        /// Reports data as newly added; unlike the overload above there is no null guard, so data
        /// and data.RecordInformation must both be non-null or a NullReferenceException is thrown.
        /// </summary>
        public void RaiseDataAddedEvent(object sender, IData data)
        {
            DataChangedEventArgs e = new DataChangedEventArgs { Id = data.RecordInformation.Id, Action = DataChangedEventArgs.DataAction.DataAdded };
            RaiseDataChangedEvent(sender, data.RecordInformation.TableName, e);
        }

        /// <summary>
        /// Walks the registered Cruds and compares each TableName with tableName using
        /// string.Equals, which is ordinal and case-sensitive, so a name that differs only in
        /// letter case matches nothing.
        /// </summary>
        private void RaiseDataChangedEvent(object sender, string tableName, DataChangedEventArgs e)
        {
            foreach (var item in _eventHandlers)
            {
                if (!item.Key.TableName.Equals(tableName)) continue;

                item.Value(sender, e);
                // Stops at the first match, so if two Crud objects share a table name only the one
                // enumerated first is called.
                break;
            }
        }
    }
}
