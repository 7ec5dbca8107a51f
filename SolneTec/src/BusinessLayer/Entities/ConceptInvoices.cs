/*
 * Models a draft (concept) invoice in two forms, credit and debet, each keeping its own
 * relationship collections: credit invoices link to activities and disbursements, and debet
 * invoices link to activities, disbursements and retainers. ConceptInvoice provides the
 * constructors that copy the client's VAT flags, the language fallback, the activity-date lookup
 * and the turnover check. Its add and remove methods throw unless a subclass overrides them. Each
 * subclass creates a relationship collection for the invoice Id the first time that collection is
 * used, edits it in memory, and writes it in Save after the invoice itself. The Id-list properties
 * return new lists built from those collections, so changing a returned list does not change the
 * invoice.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities.OneToMany;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// Instances of this class on its own have empty activity and disbursement lists and reject
    /// every add and remove call.
    /// </summary>
    public class ConceptInvoice : Invoice, IEditableLetter, IHasEmail, IHasClient
    {
        #region Constructor

        public ConceptInvoice() : base() { }
        /// <summary>
        /// When the loaded invoice has a client, that client's NoVat and OutsideEU flags replace
        /// the stored ones, so a loaded invoice takes the client's current settings.
        /// </summary>
        public ConceptInvoice(Guid id) : base(id)
        {
            if (ClientId != Guid.Empty && Client != null)
            {
                NoVat = Client.NoVat;
                OutsideEU = Client.OutsideEU;
            }
        }

        /// <summary>
        /// Same client flag copy as the Guid constructor, applied to data already held in memory.
        /// </summary>
        internal ConceptInvoice(InvoiceData data) : base(data)
        {
            if (ClientId != Guid.Empty && Client != null)
            {
                NoVat = Client.NoVat;
                OutsideEU = Client.OutsideEU;
            }
        }

        internal ConceptInvoice(IData data) : base(data)
        {
            if (ClientId != Guid.Empty && Client != null)
            {
                NoVat = Client.NoVat;
                OutsideEU = Client.OutsideEU;
            }
        }

        #endregion

        /// <summary>
        /// Builds a credit view from this invoice's Data and rejects a debet invoice with
        /// InvalidCastException. The credit constructor used here does not set IsConcept or
        /// IsDebet, so those flags come from the existing data.
        /// </summary>
        public CreditConceptInvoice CastToCreditConceptInvoice()
        {
            if (IsDebet) throw new InvalidCastException("This is a debet invoice");
            return new CreditConceptInvoice(Data);
        }

        /// <summary>
        /// Mirrors the credit cast: an invoice with IsDebet false is rejected, and otherwise a
        /// DebetConceptInvoice is constructed from the same Data.
        /// </summary>
        public DebetConceptInvoice CastToDebetConceptInvoice()
        {
            if (!IsDebet) throw new InvalidCastException("This is a credit invoice");
            return new DebetConceptInvoice(Data);
        }


        #region Invoice Overrides

        /// <summary>
        /// Really a ConceptInvoice should not overwrite this functions from Invoice,
        /// or remove the relationship stuff at all from the Invoice.
        /// This should be respecified: The proper way to define these relationships
        /// would be in CreditConceptInvoice and DebetConceptInvoice respectively,
        /// so that they would not have to be virtual and possibly implemented just to throw an error.
        /// </summary>
        public override ICollection<Guid> DisbursementIds
        {
            // Returns a new empty collection on every read, so anything added to it is lost; both
            // subclasses override this with their own relationship lists.
            get { return new System.Collections.ObjectModel.Collection<Guid>(); }
        }

        public override ICollection<Guid> ActivityIds
        {
            get { return new System.Collections.ObjectModel.Collection<Guid>(); }
        }

        #endregion

        /// <summary>
        /// Both subclasses override this, so the exception is reached only when the object was
        /// created as a plain ConceptInvoice.
        /// </summary>
        public virtual void RemoveDisbursement(Guid id)
        {
            throw new InvalidOperationException("Should be run as DebetConceptInvoice or CreditConceptInvoice");
        }

        public virtual void RemoveActivity(Guid id)
        {
            throw new InvalidOperationException("Should be run as DebetConceptInvoice or CreditConceptInvoice");
        }

        public virtual void AddDisbursement(Guid id)
        {
            throw new InvalidOperationException("Should be run as DebetConceptInvoice or CreditConceptInvoice");
        }

        public virtual void AddActivity(Guid id)
        {
            throw new InvalidOperationException("Should be run as DebetConceptInvoice or CreditConceptInvoice");
        }

        /// <summary>
        /// Neither CreditConceptInvoice nor DebetConceptInvoice overrides this; debet invoices link
        /// retainers through AddSettleableRetainer instead.
        /// </summary>
        public virtual void AddRetainer(Guid id)
        {
            throw new InvalidOperationException("Should be run as DebetConceptInvoice or CreditConceptInvoice");
        }

        /// <summary>
        /// Declared without override, so it hides the base property: a read through a
        /// ConceptInvoice reference applies the client fallback, while a read through an
        /// Invoice-typed reference returns base.Language.
        /// </summary>
        public Language Language
        {
            get
            {
                // Unknown stored language means the client's language is used; reading the
                // client here requires a client to be set.
                if (UseClientLanguage)
                {
                    return Client.Language;
                }
                return base.Language;
            }
            set
            {
                // Assigning Language.Unknown here has the same effect as setting UseClientLanguage
                // to true.
                base.Language = value;
            }
        }

        public bool UseClientLanguage
        {
            get
            {
                // Reads the stored value directly rather than Language, because the Language
                // getter would substitute the client's language.
                return (Data.Language.Value == Language.Unknown);
            }
            set
            {
                // Assigning false changes nothing; to stop using the client language, assign a
                // concrete Language instead.
                if (value) base.Language = Language.Unknown;
            }
        }

        /// <summary>
        /// Returns the invoice Date when there are no linked activities or the query yields no
        /// DateTime; otherwise it returns one date read from the activity table.
        /// </summary>
        public DateTime GetLastActivityDateOrElseInvoiceDate()
        {
            // ActivityIds is virtual: the plain base class returns an empty collection, so for it
            // this method returns Date without querying.
            var activityIds = ActivityIds;
            if (activityIds == null || activityIds.Count == 0) return Date;
            using (var selectCommand = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                var tableName = ActivityCrud.Instance.TableName;
                var activityData = new ActivityData();
                selectCommand.TableName = tableName;
                // Column names are formed by putting the table name in front of the field name,
                // the same pattern used for the GUID column in the filter.
                selectCommand.AddField(tableName + activityData.Date.DatabaseField);
                // The whole id collection is passed as a single value, so the filter matches any
                // activity whose GUID is in the list.
                selectCommand.Where.AddWhere(tableName + "GUID", (object)activityIds);
                // Together with Top = 1 below, only the first date in this ordering comes back as
                // the scalar.
                selectCommand.AddOrderByField(tableName + activityData.Date.DatabaseField, false);
                selectCommand.Top = 1;
                // A null or database-null result, as when no rows match, is not a DateTime and
                // falls through to Date.
                var result = selectCommand.ExecuteScalar();
                if (result is DateTime) return (DateTime)result;
            }
            return Date;
        }

        /// <summary>
        /// Write-only: assigning stores the amount in AmountSettled, and there is no getter here to
        /// read it back.
        /// </summary>
        public decimal AmountPaid
        {
            set
            {
                Data.AmountSettled.Value = value;
            }
        }

        /// <summary>
        /// The Rekenkamer demands that we need to be able to check if
        /// a file is an UBE case, and if an invoice is a Toevoeging.
        /// For this reason, a particular turnover on the invoice can
        /// indicate that this is an UBE case, or an Toevoeging case.
        /// As a departure from the normal separation of GUI and
        /// business logic, we have opted to do the check for the turnover
        /// directly in this property of ConceptInvoice because
        /// there will be other places in the environment of UBE
        /// and Toevoegingen that needs to know this information
        /// and it will prevent multiple checks to the same turnover.
        /// henceforth then a call to this Property.
        /// </summary>
        public bool IsCouncilOfLegalAid
        {
            get
            {
                // Returns true at the first turnover whose description starts with the marker text
                // below; an invoice with no turnovers yields false.
                foreach (FixedTurnoverData turnover in Turnovers)
                {
                    if (turnover.Description.Value.StartsWith("[%t.+contributioncouncil%]"))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Credit concept invoice whose activities and disbursements are links to invoiced-activity and
    /// invoiced-disbursement records.
    /// </summary>
    public class CreditConceptInvoice : ConceptInvoice
    {
        /// <summary>
        /// Both collections stay null until first use and are then created for the current Id; Save
        /// writes only the ones that were created.
        /// </summary>
        private ConceptInvoicedActivities _invoicedActivityIds;
        private ConceptInvoicedDisbursements _invoicedDisbursementIds;

        #region Constructor

        /// <summary>
        /// A new credit concept sets the concept and credit flags explicitly, whereas the other
        /// constructors keep whatever flags the data holds.
        /// </summary>
        public CreditConceptInvoice() : base()
        {
            Data.IsConcept.Value = true;
            Data.IsDebet.Value = false;
        }
        public CreditConceptInvoice(Guid id) : base(id) { }

        internal CreditConceptInvoice(InvoiceData data) : base(data) { }
        internal CreditConceptInvoice(IData data) : base(data) { }

        #endregion

        /// <summary>
        /// The invoice is saved first, then the relationship collections; collections never touched
        /// in this instance are skipped.
        /// </summary>
        public override void Save()
        {
            base.Save();
            if (_invoicedActivityIds != null) _invoicedActivityIds.Save();
            if (_invoicedDisbursementIds != null) _invoicedDisbursementIds.Save();
        }

        #region Invoiced Activity Functions

        /// <summary>
        /// Creates the collection once, using the Id at that moment; later calls reuse it, so every
        /// add and remove goes to the same in-memory set until Save.
        /// </summary>
        protected void InitializeInvoicedActivityIds()
        {
            if (_invoicedActivityIds == null)
                _invoicedActivityIds = new ConceptInvoicedActivities(Id);
        }

        /// <summary>
        /// Loads the collection on first call, then scans it linearly, comparing each
        /// relationship's InvoicedActivityId.
        /// </summary>
        public bool InvoicedActivityOnInvoice(System.Guid invoicedActivityId)
        {
            InitializeInvoicedActivityIds();
            foreach (ConceptInvoicedActivityRelationship invoicedActivity in _invoicedActivityIds)
            {
                if (invoicedActivity.InvoicedActivityId.Value == invoicedActivityId) return true;
            }
            return false;
        }

        /// <summary>
        /// This functions adds an invoiced activity result to the ConceptInvoice
        /// </summary>
        public void AddInvoicedActivity(System.Guid invoicedActivityId)
        {
            InitializeInvoicedActivityIds();
            // Each call creates a new relationship record with no duplicate check, so adding the
            // same id twice gives two relationships; InvoicedActivityOnInvoice can test for an
            // existing link first.
            ConceptInvoicedActivityRelationship activityRelationship = ConceptInvoicedActivityCrud.Instance.Create();
            activityRelationship.InvoicedActivityId.Value = invoicedActivityId;
            activityRelationship.InvoiceId.Value = Id;
            _invoicedActivityIds.Add(activityRelationship);
        }

        /// <summary>
        /// This functions removes an invoiced activity result that will not be including on the ConceptInvoice
        /// </summary>
        public void RemoveInvoicedActivity(System.Guid invoicedActivityId)
        {
            InitializeInvoicedActivityIds();
            // Removal is handed to the collection, which matches by invoiced activity id.
            _invoicedActivityIds.RemoveByInvoicedActivityId(invoicedActivityId);
        }

        /// <summary>
        /// Routes the Invoice-level activity list to the invoiced-activity ids, so callers using
        /// the base property get these ids.
        /// </summary>
        public override ICollection<Guid> ActivityIds
        {
            get { return InvoicedActivityIds; }
        }

        public ICollection<Guid> InvoicedActivityIds
        {
            get
            {
                InitializeInvoicedActivityIds();
                // Builds a new list sized to the collection count on every read; it is a snapshot,
                // so edits to it do not reach the relationships.
                List<Guid> result = new List<Guid>(_invoicedActivityIds.Count);
                foreach (ConceptInvoicedActivityRelationship invoicedActivity in _invoicedActivityIds)
                {
                    result.Add(invoicedActivity.InvoicedActivityId.Value);
                }
                return result;
            }
        }

        #endregion

        #region Invoiced Disbursement Functions

        protected void InitializeInvoicedDisbursementIds()
        {
            if (_invoicedDisbursementIds == null)
                _invoicedDisbursementIds = new ConceptInvoicedDisbursements(Id);
        }

        public bool InvoicedDisbursementOnInvoice(System.Guid invoicedDisbursementId)
        {
            InitializeInvoicedDisbursementIds();
            foreach (ConceptInvoicedDisbursementRelationship invoicedDisbursement in _invoicedDisbursementIds)
            {
                if (invoicedDisbursement.InvoicedDisbursementId.Value == invoicedDisbursementId) return true;
            }
            return false;
        }

        /// <summary>
        /// Lets the generic AddActivity and RemoveActivity, called through the base type, work on a
        /// credit invoice by forwarding to the invoiced-activity methods.
        /// </summary>
        public override void AddActivity(Guid id)
        {
            AddInvoicedActivity(id);
        }

        public override void RemoveActivity(Guid id)
        {
            RemoveInvoicedActivity(id);
        }

        /// <summary>
        /// This functions adds an invoiced disbursement result to the ConceptInvoice
        /// </summary>
        public void AddInvoicedDisbursement(System.Guid invoicedDisbursementId)
        {
            // Same pattern as AddInvoicedActivity: one new relationship per call, tied to this Id,
            // with no duplicate check.
            InitializeInvoicedDisbursementIds();
            ConceptInvoicedDisbursementRelationship disbursementRelationship =
                ConceptInvoicedDisbursementCrud.Instance.Create();
            disbursementRelationship.InvoicedDisbursementId.Value = invoicedDisbursementId;
            disbursementRelationship.InvoiceId.Value = Id;
            _invoicedDisbursementIds.Add(disbursementRelationship);
        }

        /// <summary>
        /// These forwarding overrides mirror the activity ones, so callers using the base type can
        /// edit disbursements.
        /// </summary>
        public override void AddDisbursement(Guid id)
        {
            AddInvoicedDisbursement(id);
        }

        public override void RemoveDisbursement(Guid id)
        {
            RemoveInvoicedDisbursement(id);
        }

        /// <summary>
        /// This functions removes an invoiced disbursement result that will not be including on the ConceptInvoice
        /// </summary>
        public void RemoveInvoicedDisbursement(System.Guid invoicedDisbursementId)
        {
            InitializeInvoicedDisbursementIds();
            _invoicedDisbursementIds.RemoveByInvoicedDisbursementId(invoicedDisbursementId);
        }

        public override ICollection<Guid> DisbursementIds
        {
            get { return InvoicedDisbursementIds; }
        }

        public ICollection<Guid> InvoicedDisbursementIds
        {
            get
            {
                InitializeInvoicedDisbursementIds();
                // Snapshot list of invoiced disbursement ids, rebuilt on every read.
                List<Guid> result = new List<Guid>(_invoicedDisbursementIds.Count);
                foreach (ConceptInvoicedDisbursementRelationship invoicedDisbursement in _invoicedDisbursementIds)
                {
                    result.Add(invoicedDisbursement.InvoicedDisbursementId.Value);
                }
                return result;
            }
        }

        #endregion
    }

    /// <summary>
    /// Debet concept invoice that links directly to activities and disbursements and also holds the
    /// set of retainers that may be settled against it.
    /// </summary>
    public class DebetConceptInvoice : ConceptInvoice
    {
        #region Constructor

        public DebetConceptInvoice() : base()
        {
            Data.IsConcept.Value = true;
            Data.IsDebet.Value = true;
        }
        public DebetConceptInvoice(Guid id) : base(id) { }

        internal DebetConceptInvoice(InvoiceData data) : base(data) { }
        internal DebetConceptInvoice(IData data) : base(data) { }

        #endregion

        #region Activities and Disbursements

        /// <summary>
        /// Created lazily like the credit collections; the retainer collection holds relationship
        /// records between retainers and this invoice.
        /// </summary>
        private ConceptActivities _activityIds;
        private ConceptDisbursements _disbursementIds;
        private ConceptRetainers _settleableRetainerIds;

        /// <summary>
        /// Saves the invoice, then each relationship collection that has been created.
        /// </summary>
        public override void Save()
        {
            base.Save();
            if (_activityIds != null) _activityIds.Save();
            if (_disbursementIds != null) _disbursementIds.Save();
            if (_settleableRetainerIds != null) _settleableRetainerIds.Save();
        }

        protected void InitializeActivityIds()
        {
            if (_activityIds == null)
                _activityIds = new ConceptActivities(Id);
        }

        /// <summary>
        /// Adds one relationship per call with no duplicate check.
        /// </summary>
        public override void AddActivity(Guid activitiyId)
        {
            InitializeActivityIds();
            ConceptActivityRelationship activityRelationship = ConceptActivityCrud.Instance.Create();
            activityRelationship.ActivityId.Value = activitiyId;
            activityRelationship.InvoiceId.Value = Id;
            _activityIds.Add(activityRelationship);
        }

        /// <summary>
        /// Has the same effect as calling AddActivity for each id; an empty sequence only forces
        /// the collection to load.
        /// </summary>
        public void AddActivities(IEnumerable<System.Guid> activityIds)
        {
            InitializeActivityIds();
            foreach (System.Guid activityId in activityIds)
            {
                ConceptActivityRelationship activityRelationship = ConceptActivityCrud.Instance.Create();
                activityRelationship.ActivityId.Value = activityId;
                activityRelationship.InvoiceId.Value = Id;
                _activityIds.Add(activityRelationship);
            }
        }

        public override void RemoveActivity(Guid activityId)
        {
            InitializeActivityIds();
            _activityIds.RemoveByActivityId(activityId);
        }

        /// <summary>
        /// Snapshot of linked activity ids, rebuilt on every read;
        /// GetLastActivityDateOrElseInvoiceDate uses it to query activity dates.
        /// </summary>
        public override ICollection<Guid> ActivityIds
        {
            get
            {
                InitializeActivityIds();
                List<Guid> result = new List<Guid>(_activityIds.Count);
                foreach (ConceptActivityRelationship activity in _activityIds) result.Add(activity.ActivityId.Value);
                return result;
            }
        }

        protected void InitializeDisbursementIds()
        {
            if (_disbursementIds == null)
                _disbursementIds = new ConceptDisbursements(Id);
        }

        public override void AddDisbursement(Guid disbursementId)
        {
            InitializeDisbursementIds();
            ConceptDisbursementRelationship disbursementRelationship = ConceptDisbursementCrud.Instance.Create();
            disbursementRelationship.DisbursementId.Value = disbursementId;
            disbursementRelationship.InvoiceId.Value = Id;
            _disbursementIds.Add(disbursementRelationship);
        }

        /// <summary>
        /// Bulk form of AddDisbursement; each id gets its own relationship record, duplicates
        /// included.
        /// </summary>
        public void AddDisbursements(IEnumerable<System.Guid> disbursementIds)
        {
            InitializeDisbursementIds();
            foreach (Guid disbursementId in disbursementIds)
            {
                ConceptDisbursementRelationship disbursementRelationship = ConceptDisbursementCrud.Instance.Create();
                disbursementRelationship.DisbursementId.Value = disbursementId;
                disbursementRelationship.InvoiceId.Value = Id;
                _disbursementIds.Add(disbursementRelationship);
            }
        }

        public override void RemoveDisbursement(Guid disbursementId)
        {
            InitializeDisbursementIds();
            _disbursementIds.RemoveByDisbursementId(disbursementId);
        }

        public override ICollection<Guid> DisbursementIds
        {
            get
            {
                InitializeDisbursementIds();
                List<Guid> result = new List<Guid>(_disbursementIds.Count);
                foreach (ConceptDisbursementRelationship disbursement in _disbursementIds) result.Add(disbursement.DisbursementId.Value);
                return result;
            }
        }

        #endregion

        #region Retainers

        /// <summary>
        /// Reads the client's unsettled retainers, narrowed by case, and by company or employee
        /// depending on the configured company structure, ordered by invoice date and number.
        /// </summary>
        public RetainerList GetAvailableRetainers()
        {
            RetainerList retainerList = new RetainerList();
            RetainerFilter filter = new RetainerFilter();
            filter.ClientId = ClientId;
            // With no case, or with a case not billed separately, only retainers not tied to an
            // isolated case qualify; a separately billed case limits the list to that case's
            // retainers.
            if (CaseId == Guid.Empty)
            {
                filter.NoIsolatedCase = true;
            }
            else
            {
                Case _case = new Case(CaseId);
                if (_case.BillSeparately)
                {
                    filter.CaseId = CaseId;
                }
                else
                {
                    filter.NoIsolatedCase = true;
                }
            }
            // Under CompanyList the invoice needs a CompanyId, and under CompanyPerLawyer an
            // EmployeeId, or InvalidOperationException is thrown; any other structure adds neither
            // filter.
            if (_companyStructure == Configuration.CompanyStructure.CompanyList)
            {
                if (CompanyId == Guid.Empty) throw new InvalidOperationException("CompanyId should have been set " +
                    "before setting retainer settlement.");
                filter.CompanyId = CompanyId;
            }
            else if (_companyStructure == Configuration.CompanyStructure.CompanyPerLawyer)
            {
                if (EmployeeId == Guid.Empty) throw new InvalidOperationException("EmployeeId should have been set " +
                    "before setting retainer settlement.");
                filter.EmployeeId = EmployeeId;
            }
            filter.IsSettled = false;
            filter.OrderByInvoiceDateAndNumber = true;
            retainerList.ReadList(filter);
            return retainerList;
        }

        /// <summary>
        /// Set the unsettled retainers on the invoice as the default
        /// retainers can be settled with the invoice.
        /// </summary>
        public void SetDefaultSettleableRetainers()
        {
            // Replaces the current settleable set with every retainer that GetAvailableRetainers
            // returns; the cast selects the Retainer overload of SetSettleableRetainers.
            RetainerList retainerList = GetAvailableRetainers();
            SetSettleableRetainers((IEnumerable<Retainer>)retainerList);
        }

        protected void InitializeSettleableRetainerIds()
        {
            if (_settleableRetainerIds == null)
                _settleableRetainerIds = new ConceptRetainers(Id);
        }

        public void SetSettleableRetainers(IEnumerable<Guid> retainerIds)
        {
            InitializeSettleableRetainerIds();
            // Clears the existing relationships before adding, so the result is exactly the given
            // ids; an empty sequence leaves no settleable retainers.
            _settleableRetainerIds.RemoveAll();
            foreach (Guid retainerId in retainerIds)
            {
                AddSettleableRetainer(retainerId);
            }
        }

        public void SetSettleableRetainers(IEnumerable<Retainer> retainers)
        {
            InitializeSettleableRetainerIds();
            // Same replace behaviour as the Guid overload, using each retainer's Id.
            _settleableRetainerIds.RemoveAll();
            foreach (Retainer retainer in retainers)
            {
                AddSettleableRetainer(retainer.Id);
            }
        }

        public void AddSettleableRetainer(Guid retainerId)
        {
            InitializeSettleableRetainerIds();
            // One relationship record per call, tied to this invoice's Id; duplicates are not
            // checked.
            RetainerInvoiceRelationship _settleableRetainerRelationship =
                RetainerInvoiceRelationshipCrud.Instance.Create();
            _settleableRetainerRelationship.RetainerId.Value = retainerId;
            _settleableRetainerRelationship.InvoiceId.Value = Id;
            _settleableRetainerIds.Add(_settleableRetainerRelationship);
        }

        public ICollection<Retainer> SettleableRetainers
        {
            get
            {
                InitializeSettleableRetainerIds();
                List<Retainer> result = new List<Retainer>(_settleableRetainerIds.Count);
                foreach (RetainerInvoiceRelationship retainerRelationship in _settleableRetainerIds)
                {
                    // Constructs a new Retainer from each stored id on every read.
                    result.Add(new Retainer(retainerRelationship.RetainerId.Value));
                }
                return result;
            }
        }

        public ICollection<Guid> SettleableRetainerIds
        {
            get
            {
                InitializeSettleableRetainerIds();
                // Snapshot of retainer ids, rebuilt on every read.
                List<Guid> result = new List<Guid>(_settleableRetainerIds.Count);
                foreach (RetainerInvoiceRelationship retainerRelationship in _settleableRetainerIds)
                {
                    result.Add(retainerRelationship.RetainerId.Value);
                }
                return result;
            }
        }

        public RetainerSettlement RetainerSettlement
        {
            get
            {
                // Stored directly on the invoice data.
                return Data.RetainerSettlement.Value;
            }
            set
            {
                Data.RetainerSettlement.Value = value;
            }
        }

        #endregion
    }
}
