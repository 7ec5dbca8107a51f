/*
 * Base for activities and disbursements: it wraps one item record, which a subclass supplies
 * through Data, and keeps the item's split over clients as a dictionary of links keyed by client
 * id. Link changes are only staged in memory with a DataStatus of Added, Updated or Deleted. Save
 * writes the item record and then applies the staged links, all inside one transaction. A subclass
 * provides the record, the crud and InitRelationships, which fills the dictionary once through the
 * protected overload. Moving the item to another case replaces its split with that case's clients.
 * Any client link already billed blocks changes to its share.
 */
using Norlania.BusinessLogic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.Library.Converters;
using Internationalization;
using static Internationalization.I;

namespace SolneTec.BusinessLayer.Entities
{
    /// <summary>
    /// TClientRelationship is the link record type. The new() constraint lets this class build
    /// empty links when it loads or adds clients.
    /// </summary>
    public abstract class ActivityOrDisbursement<TClientRelationship> : IActivityOrDisbursement, IBusinessObject
        where TClientRelationship : IObjectClient, IBusinessObject, new()
    {
        /// <summary>
        /// Cached Case for CaseId. The Case getter builds it lazily, and the CaseId setter and
        /// SetCaseData replace it.
        /// </summary>
        protected Case _case = null;
        /// <summary>
        /// Set by the subclass. Used for Read, Write, Delete and the length checks in Validate.
        /// </summary>
        protected ICrud _crud = null;
        protected bool _isDeleteClientRelationships = false;
        /// <summary>
        /// Must leave _relationships non-null, because each public relationship method calls it and
        /// then uses the dictionary directly.
        /// </summary>
        protected abstract void InitRelationships();

        /// <summary>
        /// Keyed by client id, so each client has at most one link. It stays null until the first
        /// InitRelationships. Links marked Deleted stay in it until Save removes them.
        /// </summary>
        protected Dictionary<Guid, ClientRelationship> _relationships = null;

        public void Delete()
        {
            // Marks every link Deleted, or throws if one is billed. The Save that follows writes
            // the record and deletes the links in one transaction. The item record itself is
            // deleted after that commit.
            DeleteAllClientRelationships();
            Save();
            _crud.Delete(this.Data.RecordInformation.Id);
        }

        public void Open(Guid id)
        {
            // Replaces only the record. The cached _case and the loaded _relationships are kept.
            this.Data = (IActivityOrDisbursementData)_crud.Read(id);
        }


        protected abstract IActivityOrDisbursementData Data { get; set; }

        public void SetData(IData data)
        {
            Data = (IActivityOrDisbursementData)data;
        }

        public virtual void Save()
        {
            // A null result means no transaction was opened, so nothing is written.
            if (DataCommandFactory.Instance.BeginTransaction() == null)
            {
                throw new BeginTransactionFailedException();
            }

            try
            {
                // The item record is written first, inside the transaction that was just begun.
                _crud.Write(Data);

                // all relationships

                List<Guid> deleteClients = new List<Guid>();
                List<ClientRelationship> savedRelationships = new List<ClientRelationship>();

                if (_relationships != null)
                {
                    // New and edited links are written and reset to None once the commit has
                    // kept them, so a second Save does not write them again, while a Save that
                    // rolls back leaves them marked as not saved.
                    // Deleted links are removed from the dictionary only after the loop, because
                    // changing a Dictionary while enumerating it throws.
                    foreach (ClientRelationship relationship in _relationships.Values)
                    {
                        // Links with status None are skipped, so unchanged links cause no write.
                        if (relationship.Status == DataStatus.Added || relationship.Status == DataStatus.Updated)
                        {
                            relationship.Relationship.Save();
                            savedRelationships.Add(relationship);
                        }
                        else if (relationship.Status == DataStatus.Deleted)
                        {
                            relationship.Relationship.Delete();
                            deleteClients.Add(relationship.Relationship.ClientId);
                        }
                    }

                    foreach (Guid clientId in deleteClients)
                    {
                        _relationships.Remove(clientId);
                    }
                }

                DataCommandFactory.Instance.CommitTransaction();

                foreach (ClientRelationship saved in savedRelationships)
                {
                    saved.Status = DataStatus.None;
                }
            }
            catch
            {
                DataCommandFactory.Instance.RollbackTransaction();

                // A bare throw rethrows the original exception with its stack trace after the
                // rollback.
                throw;
            }
        }

        #region Customer

        public Guid Id { get { return Data.RecordInformation.Id; } }

        public DateTime Date
        {
            get { return Data.Date.Value; }
            set
            {
                Data.Date.Value = value;
            }
        }

        public string Description
        {
            get { return Data.Description.Value; }
            set
            {
                Data.Description.Value = value;
            }
        }


        public bool IsCanceled
        {
            get { return Data.IsCanceled.Value; }
            set { Data.IsCanceled.Value = value; }
        }

        public decimal PercentageIsBilled
        {
            get
            {
                // The record's IsBilled holds a number, not a flag. Negative values are reported
                // as 0: for example, -0.5 gives 0 and 0.75 gives 0.75.
                if (Data.IsBilled.Value < 0)
                {
                    return 0;
                }
                return Data.IsBilled.Value;
            }
        }

        public Case Case
        {
            get
            {
                // With no case id this returns null, even if _case still holds an older case.
                if (Data.CaseId.Value == Guid.Empty)
                {
                    return null;
                }
                if (_case == null)
                {
                    _case = new Case(Data.CaseId.Value);
                }
                return _case;
            }
        }

        public Guid CaseId
        {
            get
            {
                return Data.CaseId.Value;
            }
            set
            {
                // The same id changes nothing, so the existing split is kept.
                if (Data.CaseId.Value == value)
                {
                    return;
                }

                // DeleteAllClientRelationships throws if a client share is already billed; it runs
                // before the case id is set, so a refused change leaves the item as it was.
                if (value != Guid.Empty)
                {
                    // Setting the case to Guid.Empty leaves the links untouched. Only a move to a
                    // real case drops them.
                    DeleteAllClientRelationships();
                }

                Data.CaseId.Value = value;

                if (Data.CaseId.Value == Guid.Empty)
                {
                    return;
                }

                // Replaces any cached case with one loaded for the new id.
                _case = new Case(Data.CaseId.Value);

                // Changing case replaces the client split with the new case's clients and their
                // percentages.
                var clients = _case.GetAllPartyRelationships();

                foreach (IClientRelationship relation in clients)
                {
                    // All old links were just marked Deleted. A client who was already linked goes
                    // through UpdateClientRelationship, which revives the link as Updated with the
                    // new percentage. A new client gets an Added link.
                    SetClientRelationship(relation.Relationship.ClientId, relation.Relationship.Percentage);
                }
            }
        }
        internal void SetCaseData(CaseData data)
        {
            // This lets a caller that already holds the case data attach it without another read.
            // The data's id must equal CaseId. If it does not, the exception carries a technical
            // message and a translated one.
            if (Data.CaseId.Value != data.RecordInformation.Id)
            {
                throw new IxmemexException("Wrong case data." + Environment.NewLine + "Expected identifier: " + Data.CaseId.Value.ToString() + Environment.NewLine + "Given identifier: " + data.RecordInformation.Id,
                    T("Er is geprobeerd een zaak te laden in de tijdregel die niet gekoppeld is aan de tijdregel."));
            }
            _case = new Case(data);
        }


        #endregion
        #region Relationships

        protected void InitRelationships(ICollection<ManyToManyRelationshipReader.DataWithRelationship> collectionOnDataLevel)
        {
            // This runs only once. Once the dictionary exists, any later collection is ignored.
            if (_relationships != null)
            {
                return;
            }
            _relationships = new Dictionary<Guid, ClientRelationship>();
            foreach (ManyToManyRelationshipReader.DataWithRelationship value in collectionOnDataLevel)
            {
                ClientRelationship clientRelationship = new ClientRelationship()
                {
                    Relationship = new TClientRelationship(),
                    Status = DataStatus.None
                };
                clientRelationship.Relationship.SetData(value.Relationship);
                // If two stored rows carry the same client id, the first is kept. Each later one
                // is deleted from the store at once, not staged, and is never added.
                if (_relationships.ContainsKey(clientRelationship.Relationship.ClientId))
                {
                    clientRelationship.Relationship.Delete();
                }
                else
                {
                    this._relationships.Add(clientRelationship.Relationship.ClientId, clientRelationship);
                }
            }
        }

        public ICollection<IClientRelationship> GetAllPartyRelationships()
        {
            InitRelationships();
            // Returns a new list of the links not marked Deleted. Adding to or removing from the
            // list does not touch the dictionary, but the link objects are shared.
            List<IClientRelationship> relationships = new List<IClientRelationship>(_relationships.Count);
            foreach (var relationValue in _relationships.Values)
            {
                if (relationValue.Status != DataStatus.Deleted)
                {
                    relationships.Add(relationValue);
                }
            }
            return relationships;
        }

        /// <summary>
        /// Some checks (is this property set) are performed within this method.
        /// </summary>
        public void SetClientRelationship(Guid clientId, decimal percentage)
        {
            InitRelationships();
            if (_relationships.ContainsKey(clientId))
            {
                UpdateClientRelationship(clientId, percentage);
            }
            else
            {
                TClientRelationship relationship = new TClientRelationship();
                // The new link points at this item's Id. AddClientRelationship then fills in the
                // client, the percentage and IsBilled = false.
                relationship.ItemId = Id;
                AddClientRelationship(relationship, clientId, percentage);
            }
        }

        protected void UpdateClientRelationship(Guid clientId, decimal percentage)
        {
            ClientRelationship relationship = _relationships[clientId];
            // Returns early only when the percentage is equal and the link is still live. A
            // Deleted link is revived even when its percentage is unchanged.
            if (relationship.Relationship.Percentage == percentage && relationship.Status != DataStatus.Deleted)
            {
                return;
            }
            // A billed link throws before anything changes. Here any billed link counts, whatever
            // its percentage.
            if (relationship.Relationship.IsBilled)
            {
                throw new IxmemexException("Activity/Disbursement is already billed for this client.",
                    T("De tijdregel/het verschot is reeds gedeclareerd, crediteer deze eerst alvorens u wijzigingen aanbrengt."));
            }

            relationship.Relationship.Percentage = percentage;
            // A link that is still Added stays Added. Any other status becomes Updated.
            if (relationship.Status != DataStatus.Added)
            {
                relationship.Status = DataStatus.Updated;
            }
        }
        /// <summary>
        /// The caller must make sure clientId is not already a key, because Dictionary.Add throws
        /// on duplicates.
        /// </summary>
        protected void AddClientRelationship(TClientRelationship newRelationship, Guid clientId, decimal percentage)
        {
            newRelationship.ClientId = clientId;
            newRelationship.Percentage = percentage;
            newRelationship.IsBilled = false;
            ClientRelationship clientRelationship = new ClientRelationship()
            {
                Relationship = newRelationship,
                Status = DataStatus.Added
            };
            _relationships.Add(clientId, clientRelationship);
        }
        public void DeleteAllClientRelationships()
        {
            InitRelationships();
            foreach (ClientRelationship clientRelationship in _relationships.Values)
            {
                // A link blocks the delete only when it is billed and its share is over 0.0005. A
                // billed link at 0% or 0.0005 can still be removed.
                if (clientRelationship.Relationship.IsBilled && clientRelationship.Relationship.Percentage > 0.0005m)
                {
                    throw new IxmemexException("Activity/Disbursement is already billed for this client.",
                        T("De tijdregel/het verschot is reeds gedeclareerd, crediteer deze eerst alvorens u wijzigingen aanbrengt."));
                }
            }
            // Marked only once no link is billed, so a refusal leaves every link as it was.
            foreach (ClientRelationship clientRelationship in _relationships.Values)
            {
                clientRelationship.Status = DataStatus.Deleted;
            }
        }

        public virtual DataValidation Validate()
        {
            DataValidation valSum = new DataValidation();
            // Missing description, case or date are errors (DataInvalid). Date problems are only
            // warnings.
            if (string.IsNullOrWhiteSpace(Data.Description.Value))
            {
                valSum.AddMessage(T("U heeft geen omschrijving ingevoerd."), DataValidationEnumeration.DataInvalid);
            }
            if (Data.CaseId.Value == Guid.Empty)
            {
                valSum.AddMessage(T("U heeft geen dossier ingevoerd."), DataValidationEnumeration.DataInvalid);
            }
            // The unknown-date test runs first, so the comparisons below only ever see real dates.
            if (NorlaniaTypeConverter.IsDateUnknown(Data.Date.Value))
            {
                valSum.AddMessage(T("U heeft geen datum ingevoerd."), DataValidationEnumeration.DataInvalid);
            }
            else if (Data.Date.Value > DateTime.Today)
            {
                valSum.AddMessage(T("De door u ingevulde datum ligt in de toekomst."), DataValidationEnumeration.DataWarning);
            }
            else if (Data.Date.Value < DateTime.Today.AddMonths(-11))
            {
                valSum.AddMessage(T("De door u ingevulde datum is langer dan 11 maanden geleden."), DataValidationEnumeration.DataWarning);
            }

            valSum.ValidateMaxLength(_crud, Data);

            return valSum;
        }

        #endregion
        /// <summary>
        /// Pairs one link with its staging status and a Client that is loaded lazily.
        /// </summary>
        public class ClientRelationship : IClientRelationship
        {
            #region private variables

            private Client _client;
            private IObjectClient _relationship;
            private DataStatus _status;

            #endregion
            public Client Client
            {
                get
                {
                    // An empty client id gives a new EmptyClient on every read, and nothing is
                    // cached.
                    if (this._relationship.ClientId == Guid.Empty)
                    {
                        return new EmptyClient();
                    }
                    
                    if (this._client == null)
                    {
                        this._client = new Client(this._relationship.ClientId);
                    }
                    return this._client;
                }
            }

            public IObjectClient Relationship
            {
                get { return _relationship; }
                set
                {
                    // Swapping in a link for another client drops the cached Client, so the next
                    // read loads the right one. If either side is null, the cache is kept.
                    if (_relationship != null && value != null && _relationship.ClientId != value.ClientId)
                    {
                        _client = null;
                    }
                    _relationship = value;
                }
            }

            public DataStatus Status
            {
                get { return _status; }
                set { _status = value; }
            }
        }

    }
}
