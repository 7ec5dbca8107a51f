/*
 * Wraps one case record (CaseData) as a business object: most properties read and write fields of
 * that record, while linked objects such as the employee, company, category, fee policy, tags,
 * activities, legal-aid texts and extra field values are loaded on first access and cached in
 * private fields. Client relationships are held in memory as ClientRelationship entries whose
 * Status (Added, Updated, Deleted, None) records pending work. AddParty, the
 * UpdateClientRelationship overloads and RemoveClientRelationship change those entries and set
 * that status, and Save applies it after writing the case. Save also creates or renames the
 * document folder, syncs with the TiqTime module when credentials are configured, resets the
 * pro-deo state and raises an added or changed event. Tag links, escrow sums, counts and Recofa
 * lookups go straight to the database without waiting for Save.
 */
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library;
using Norlania.Library.Converters;
using Norlania.Library.DataStructure;
using Norlania.Library.DataTypes;
using Internationalization;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataQueryReaders;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer.Entities
{
    public class Case : Norlania.BusinessLogic.IBusinessObject, Norlania.BusinessLogic.IDeletableBusinessObject, IClientOrCase, ITaggable, IHasExtraFields, IHasMemo
    {
        /// <summary>
        /// Shared CaseFolders instance used by Save to create a new case folder or rename an
        /// existing one; it receives this whole case, so it sees the current, unsaved field values.
        /// </summary>
        private Modules.Documents.CaseFolders _dms = Modules.Documents.CaseFolders.Instance;


        /// <summary>
        /// The record every property reads and writes; the constructors, Open and SetData replace
        /// it, and Save, Delete and SetPhase (through Save) write it.
        /// </summary>
        private CaseData _data;
        /// <summary>
        /// Caches for linked objects; each is filled on the first read of its property and cleared
        /// when the matching id setter assigns a different id, so the object and its id stay in
        /// step.
        /// </summary>
        private Employee _employee;
        private Company _company;
        private FeePolicy _policy;
        private CaseCategory _category;
        /// <summary>
        /// Cached legal-aid texts; null means not yet queried, so assigning null through a setter
        /// makes the next read query again.
        /// </summary>
        private string _legalAidNumber;
        private string _legalAidDecision;
        private IDictionary<ExtraField, string> _extraFieldValues;

        /// <summary>
        /// GetAllTags fills this once from the tag link table; AddTag and RemoveTag write to the
        /// database without touching it.
        /// </summary>
        private List<Tag> _tagsList;
        /// <summary>
        /// Free text held only in memory; nothing in this class reads it from or writes it to the
        /// database.
        /// </summary>
        private string _tags;

        /// <summary>
        /// Activities and the values InitializeActivityProperties derives from them; _firstActivity
        /// doubles as the marker that this derivation has run.
        /// </summary>
        private ActivityList _activities;
        private Activity _firstActivity;
        private Activity _lastActivity;
        private Set<Guid> _employeeIds;

        /// <summary>
        /// Null until InitRelationships or AddClientRelationshipFromQuery creates it;
        /// SetClientPercentagesEqual, Validate, CheckForConflictOfInterest and the relationship
        /// step in Save test for null and skip their work, so they act only on relationships that
        /// were already loaded.
        /// </summary>
        private ICollection<IClientRelationship> _relationships;
        /// <summary>
        /// Every parameterless Save replaces this with the list that Save fills, so it holds only
        /// the messages of the most recent save.
        /// </summary>
        public List<string> LastErrors = new List<string>();

        public Case()
            : base()
        {
            // Starts from a fresh record from CaseCrud; Save chooses its new-case handling from
            // that record's RecordInformation.NewData flag.
            _data = CaseCrud.Instance.Create();
        }

        public Case(Guid id)
        {
            // Loads the stored record for the id; all caches stay empty and fill on demand.
            _data = CaseCrud.Instance.Read(id);
        }

        internal Case(CaseData data)
        {
            // Wraps a record that a query has already read, so no extra read happens here.
            _data = data;
        }

        public void Save()
        {
            // Keeps the messages in LastErrors instead of returning them; callers check that list
            // after the call.
            Save(out LastErrors);
        }


        public void Save(out List<string> errors)
        {
            errors = new List<string>();
            // isNew is taken before the copy check below can clear NewData, so a copied case still
            // gets the new-case folder step and the added event even though its record is then
            // written over the existing id.
            var isNew = _data.RecordInformation.NewData;
            // A type change on an existing case counts only when the Type field is dirty and the
            // new type is not Undefined; e.g. changing an existing case from Undefined to Incasso
            // sets this, while a new case never does. It is captured before any write and used
            // after the relationships are saved.
            var isCaseTypeJustChanged = !isNew && _data.Type.Dirty && _data.Type.Value != CaseType.Undefined;

            // Bij het genereren van een kopie melden we het als nieuw dossier. 
            // Dat komt omdat we dit zo doen in de formuliertool.
            if (_data.RecordInformation.NewData && CaseCrud.Instance.Exists(_data.RecordInformation.Id))
            {
                // Alle velden uitvlaggen van de nieuwheid, en dirty zetten.
                _data.RecordInformation.NewData = false;
                // With NewData cleared and every field dirty, the following Write treats the whole
                // record as a change to the existing id.
                _data.MakeAllFieldsDirty();
            }

            // Als het een nieuw dossier betreft en men wil inderdaad bij elk nieuw dossier folders maken
            if (isNew && Configuration.Instance.GetSettingAsBoolean("LetterCreateNewCaseFolderOnEnteringNewCase", false))
            {
                // A folder creation failure does not stop the save; the message plus a pointer to
                // the log goes into errors and the case is still written.
                if (!_dms.CreateNewCaseFolder(this, out var folderCreationError))
                    errors.Add( folderCreationError+ Environment.NewLine + I.T("In het logboek in het instellingenscherm Geavanceerd > Log vindt u meer details."));
            }            

            // Als de notatie in de DB verschilt van wat we hebben staan (!isNew && _dms.ShouldCaseFolderBeRenamed(this))
            // maar de map nog niet bestaat (_dms.RenameCaseFolder(this)) willen we ook een map creëren met de nieuwe waarden.
            if (!isNew && !string.IsNullOrEmpty(DocumentsFolder) && _dms.ShouldCaseFolderBeRenamed(this))
            {
                // Only existing cases with a non-empty DocumentsFolder are checked for renaming; a
                // failed rename is reported in errors and the save continues.
                if (!_dms.RenameCaseFolder(this))
                    errors.Add(I.T("Kan de mapnaam niet wijzigen. Mogelijk staat er nog een bestand open. In het logboek in het instellingenscherm Geavanceerd > Log vindt u meer details."));
            }


            // Runs before Write so the Name, Number and Phase dirty flags it checks still reflect
            // this edit, and any change it makes on this case goes into the same Write.
            UpdateTiqTimeIfNeeded();

            // The case itself is written before its relationships, so the relationship saves below
            // run against a case record that is already stored.
            CaseCrud.Instance.Write(_data);

            if (_relationships != null)
            {
                // Deleted entries are collected and removed after the loop, because removing from
                // a List<T> while enumerating it throws InvalidOperationException.
                var toRemove = new List<ClientRelationship>();
                foreach (ClientRelationship clientRelation in _relationships)
                {
                    // Added and Updated are saved the same way here; the difference matters only
                    // to RemoveClientRelationship, which drops an Added entry without any database
                    // call.
                    if (clientRelation.Status == Norlania.BusinessLogic.DataStatus.Added || clientRelation.Status == Norlania.BusinessLogic.DataStatus.Updated)
                    {
                        clientRelation.Relationship.Save();
                    }
                    else if (clientRelation.Status == Norlania.BusinessLogic.DataStatus.Deleted)
                    {
                        clientRelation.Relationship.Delete();
                        toRemove.Add(clientRelation);
                    }
                    // Every processed entry is reset to None, so a second Save does not repeat the
                    // work.
                    clientRelation.Status = Norlania.BusinessLogic.DataStatus.None;
                }

                foreach (ClientRelationship clientRelation in toRemove)
                {
                    _relationships.Remove(clientRelation);
                }

                if (isCaseTypeJustChanged)
                {
                    // After a type change on an existing case, each remaining relationship whose
                    // IsProDeo is anything other than Trivalent.False is set to False and saved
                    // again, even one that was just saved above.
                    var nonProDeoClients = _relationships.Where(r => r.Relationship.IsProDeo != Trivalent.False);
                    foreach (ClientRelationship clientRelation in nonProDeoClients)
                    {
                        clientRelation.Relationship.IsProDeo = Trivalent.False;
                        clientRelation.Relationship.Save();
                    }
                }
            }
            // Aangezien bij het opslaan van de gekoppelde relaties geen data terug komt dat de 
            // juiste stuur-naar-debiteurtjes aangeeft, lezen we in zodat dat in het dossier voor recofa-berichten
            // ook goed in staat.
            CaseCrud.Instance.ResetIsProDeo(_data.RecordInformation.Id);

            // The event kind follows isNew as captured at the start, so a copied case raises an
            // added event.
            if (isNew)
            {
                DataChangedEventListener.Instance.RaiseDataAddedEvent(this, _data);
            }
            else
            {
                DataChangedEventListener.Instance.RaiseDataChangedEvent(this, _data);
            }
        }

        private void UpdateTiqTimeIfNeeded()
        {
            // Both settings must be non-blank for any TiqTime call; otherwise the method returns
            // without touching the case.
            var tiqUser = Configuration.Instance.GetSetting("TiqTimeUser");
            var tiqPassword = Configuration.Instance.GetSetting("TiqTimePassword");

            if (string.IsNullOrWhiteSpace(tiqUser) || string.IsNullOrWhiteSpace(tiqPassword))
            {
                // No need to warn. This feature is not in use.
                return;
            }

            var TiqConnector = new Modules.TiqTime()
            {
                UserName = tiqUser,
                Password = tiqPassword
            };

            // A TiqTimeId of 0 means the case has no TiqTime counterpart yet, so it is uploaded; a
            // positive id is updated only when Name, Number or Phase changed. A negative id
            // matches neither branch and nothing is sent.
            if (TiqTimeId > 0 && IsNameOrNumberOrPhaseChanged())
            {
                TiqConnector.UpdateExistingCase(this);
            }
            else if (TiqTimeId == 0)
            {
                TiqConnector.UploadNewCase(this, false);
            }
        }

        // Voor een dossier dat geld, dus altijd met entiteit.
        public Trivalent IsProDeo
        {
            // Reads the stored flag from the record; the property has no setter, so this class
            // never changes the value directly.
            get { return _data.IsProDeo.Value; }
        }

        private void InitRelationships()
        {
            // Loads only once; after that the in-memory list, with its pending statuses, is the
            // source for every lookup on this object.
            if (_relationships != null) return;

            _relationships = new List<IClientRelationship>();

            foreach (var data in CaseClientAndRelationshipReader.Instance.GetClientsByCaseId(Id))
            {
                var item = new ClientRelationship();
                item.Relationship = new CaseClient(data.Relationship);
                // data.Data is cast through object to ClientData, so the reader's row must hold a
                // ClientData at runtime or the cast throws InvalidCastException.
                item.Client = new Client((ClientData)(object)data.Data);
                // Loaded entries start as None, so Save leaves them alone unless a later call
                // marks them.
                item.Status = Norlania.BusinessLogic.DataStatus.None;
                _relationships.Add(item);
            }
        }

        /// <summary>
        /// This lookup and the three below return the first match in list order and do not skip
        /// entries marked Deleted, so a relationship pending removal can still be found until Save
        /// runs.
        /// </summary>
        public ClientRelationship GetClientRelationshipByClientId(Guid clientId)
        {
            InitRelationships();
            var result = _relationships.FirstOrDefault(relationship => relationship.Client.Id == clientId);
            return result != null ? (ClientRelationship)result : null;
        }

        public ClientRelationship GetClientRelationshipByRelationshipId(Guid relationshipId)
        {
            InitRelationships();
            var result = _relationships.FirstOrDefault(relationship => relationship.Relationship.Id == relationshipId);
            return result != null ? (ClientRelationship)result : null;
        }

        public ClientRelationship GetClientRelationshipByRoleNameOrCode(String roleNameOrCode)
        {
            InitRelationships();
            // Matches on role Name or role Code, ignoring case under the invariant culture, so
            // "Client" and "client" find the same entry.
            var result = _relationships.FirstOrDefault(relationship => relationship.Relationship.Role.Name.Equals(roleNameOrCode, StringComparison.InvariantCultureIgnoreCase) || relationship.Relationship.Role.Code.Equals(roleNameOrCode, StringComparison.InvariantCultureIgnoreCase));
            return result != null ? (ClientRelationship)result : null;
        }

        public ClientRelationship GetClientRelationshipByRoleNumber(int roleNumber)
        {
            InitRelationships();
            var result = _relationships.FirstOrDefault(relationship => relationship.Relationship.Role.Number == roleNumber);
            return result != null ? (ClientRelationship)result : null;
        }

        public ICollection<IClientRelationship> GetAllPartyRelationships()
        {
            InitRelationships();
            // Returns the live list, so callers see pending Added and Deleted entries, and
            // anything they change in it is what Save later processes.
            return _relationships;
        }

        public ICollection<IClientRelationship> GetPayableRelationships()
        {
            InitRelationships();
            var payables = new List<IClientRelationship>();
            foreach (IClientRelationship clientRelation in _relationships)
            {
                //We nemen de 'Protocolkosten' eruit. 
                //Die transactie heeft een percentage van 0 dus pakken we er op die manier uit.
                if (clientRelation.Relationship.Percentage > 0)
                    payables.Add(clientRelation);
            }
            // Entries with a Percentage of 0 or below are left out; Deleted entries are not
            // filtered here.
            return payables;
        }

        public Guid AddParty(Guid clientId, Client party, decimal percentage, Trivalent proDeo, int roleNumber)
        {
            // Shorthand with an empty reference and no contact person.
            return AddParty(clientId, party, percentage, proDeo, roleNumber, string.Empty, Guid.Empty);
        }

        public Guid AddParty(Guid clientId, Client party, decimal percentage, Trivalent proDeo, int roleNumber
            , string yourReference, Guid contactPersonId)
        {
            InitRelationships();

            // Builds the relationship only in memory with status Added; nothing reaches the
            // database until Save calls Relationship.Save on it.
            var relationship = new CaseClient();
            relationship.CaseId = this.Id;
            relationship.ClientId = clientId;
            relationship.Client = party;
            relationship.Percentage = percentage;
            relationship.IsProDeo = proDeo;
            relationship.RoleNumber = roleNumber;
            relationship.YourReference = yourReference;
            relationship.ContactPersonId = contactPersonId;

            var inter = new ClientRelationship();
            inter.Relationship = relationship;
            inter.Status = Norlania.BusinessLogic.DataStatus.Added;

            _relationships.Add(inter);

            // The returned id is what the UpdateClientRelationship and RemoveClientRelationship
            // overloads use to find this entry again.
            return relationship.Id;
        }

        public void UpdateClientRelationship(Guid relationshipId, Guid clientId, Client party)
        {
            // An empty id, an unknown id or an unchanged value returns without marking anything,
            // so Save does no extra write for it.
            if (relationshipId == Guid.Empty) return;

            var relationship = GetClientRelationshipByRelationshipId(relationshipId);

            if (relationship == null || relationship.Relationship.ClientId == clientId) return;

            relationship.Relationship.ClientId = clientId;
            // An Added entry stays Added so it is still created on Save; any other status becomes
            // Updated, including an entry already marked Deleted.
            if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added) relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
        }

        public void UpdateClientRelationship(Guid relationshipId, Trivalent proDeo)
        {
            if (relationshipId == Guid.Empty) return;

            var relationship = GetClientRelationshipByRelationshipId(relationshipId);

            // IsProDeo values are compared with ==, so only a real change marks the entry.
            if (relationship == null || relationship.Relationship.IsProDeo == proDeo) return;

            relationship.Relationship.IsProDeo = proDeo;
            if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added) relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
        }

        public void UpdateClientRelationship(Guid relationshipId, decimal percentage)
        {
            if (relationshipId == Guid.Empty) return;

            var relationship = GetClientRelationshipByRelationshipId(relationshipId);

            // Decimal equality ignores scale, so 0.5 and 0.50 count as unchanged and leave the
            // status alone.
            if (relationship == null || relationship.Relationship.Percentage == percentage) return;

            relationship.Relationship.Percentage = percentage;
            if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added) relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
        }

        public void UpdateClientRelationship(Guid relationshipId, Guid clientId, Client party, decimal percentage, Trivalent proDeo, int roleNumber, string yourReference, Guid contactPersonId, string sendInvoiceTo, string sendInvoiceCc)
        {
            if (relationshipId == Guid.Empty)
                return;

            var relationship = GetClientRelationshipByRelationshipId(relationshipId);
            if (relationship == null)
                return;

            // The early return compares these eight values; a call that changes none of them
            // is ignored.
            if (relationship.Relationship.IsProDeo == proDeo
                && relationship.Relationship.ClientId == clientId
                && relationship.Relationship.Percentage == percentage
                && relationship.Relationship.RoleNumber == roleNumber
                && relationship.Relationship.YourReference == yourReference
                && relationship.Relationship.ContactPersonId == contactPersonId
                && relationship.Relationship.SendInvoiceTo == sendInvoiceTo
                && relationship.Relationship.SendInvoiceCc == sendInvoiceCc)
                return;

            relationship.Relationship.IsProDeo = proDeo;
            relationship.Relationship.Percentage = percentage;
            relationship.Relationship.RoleNumber = roleNumber;
            relationship.Relationship.YourReference = yourReference;
            relationship.Relationship.ContactPersonId = contactPersonId;
            relationship.Relationship.SendInvoiceTo = sendInvoiceTo;
            relationship.Relationship.SendInvoiceCc = sendInvoiceCc;
            // The Client object is swapped only when the id changes, so passing a different party
            // object for the same ClientId keeps the old object.
            if (relationship.Relationship.ClientId != clientId)
            {
                relationship.Relationship.ClientId = clientId;
                relationship.Relationship.Client = party;
            }

            if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added)
                relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
        }

        public void UpdateClientRelationship(Guid clientId, Guid contactPersonId, decimal percentage, Trivalent proDeo, string yourReference, string sendInvoiceTo, string sendInvoiceCc)
        {
            // Finds the entry by client id instead of relationship id and, unlike the overloads
            // above, assigns the six values without comparing them, so an existing entry becomes
            // Updated even when nothing differs; RoleNumber and ClientId stay as they are.
            var relationship = GetClientRelationshipByClientId(clientId);
            if (relationship == null)
                return;

            relationship.Relationship.IsProDeo = proDeo;
            relationship.Relationship.Percentage = percentage;
            relationship.Relationship.YourReference = yourReference;
            relationship.Relationship.ContactPersonId = contactPersonId;
            relationship.Relationship.SendInvoiceTo = sendInvoiceTo;
            relationship.Relationship.SendInvoiceCc = sendInvoiceCc;

            if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added)
                relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
        }

        public void SetRoleForClient(Guid clientId, Role newRole)
        {
            if (clientId == Guid.Empty) return;

            ClientRelationship relationship = GetClientRelationshipByClientId(clientId);

            // An unchanged role (by ==) returns early; otherwise the new role is stored on the
            // relationship object itself.
            if (relationship == null || relationship.Relationship.Role == newRole) return;

            relationship.Relationship.Role = newRole;
            if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added) relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
        }

        public void SetClientPercentagesEqual()
        {
            // Works only on relationships already loaded; it does not call InitRelationships, so
            // on a freshly read case it does nothing.
            if (_relationships == null) return;

            int clientCount = 0;
            foreach (ClientRelationship relationship in _relationships)
            {
                // Only entries whose RoleNumber equals Role.RoleNumberClient share the split;
                // other roles keep their percentages. Entries marked Deleted are counted and
                // updated too.
                if (relationship.Relationship.RoleNumber == Role.RoleNumberClient)
                {
                    clientCount++;
                }
            }

            if (clientCount == 0) return;

            // Example: three client entries give 1 / 3 = 0.3333333333333333333333333333 each;
            // their sum falls just short of 1 but stays inside the 0.999 to 1.001 band that
            // Validate accepts without warning.
            decimal percentage = decimal.Divide(decimal.One, (decimal)clientCount);
            foreach (ClientRelationship relationship in _relationships)
            {
                if (relationship.Relationship.RoleNumber == Role.RoleNumberClient)
                {
                    relationship.Relationship.Percentage = percentage;
                    if (relationship.Status != Norlania.BusinessLogic.DataStatus.Added) relationship.Status = Norlania.BusinessLogic.DataStatus.Updated;
                }
            }
        }

        public void RemoveClientRelationship(Guid relationshipId)
        {
            if (relationshipId == Guid.Empty) return;

            var relationship = GetClientRelationshipByRelationshipId(relationshipId);
            if (relationship == null) return;

            // An entry that was never saved is simply dropped from the list; a stored one is
            // marked Deleted, so Save deletes it and then removes it.
            if (relationship.Status == Norlania.BusinessLogic.DataStatus.Added)
            {
                _relationships.Remove(relationship);
                return;
            }

            relationship.Status = Norlania.BusinessLogic.DataStatus.Deleted;
        }

        internal void AddClientRelationshipFromQuery(CaseClientRelationship relationshipData, ClientData clientData)
        {
            // Query loaders call this once per row; a null relationship row is skipped.
            if (relationshipData == null) return;

            if (_relationships == null)
            {
                // Once this creates the list, InitRelationships sees it as loaded and no longer
                // reads from the database, so the case holds exactly the relationships added
                // through this method.
                _relationships = new List<IClientRelationship>();
            }

            var relationship = new ClientRelationship();
            relationship.Relationship = new CaseClient(relationshipData);
            relationship.Client = new Client(clientData);
            relationship.Status = Norlania.BusinessLogic.DataStatus.None;

            _relationships.Add(relationship);
        }

        public decimal CaseForClientPercentageSum
        {
            get
            {
                // Loads the relationships if needed and sums the percentages of entries not marked
                // Deleted; e.g. 0.6 and 0.4 plus a Deleted 0.25 give 1.0.
                InitRelationships();
                return _relationships
                    .Where(item => item.Status != Norlania.BusinessLogic.DataStatus.Deleted)
                    .Sum(item => item.Relationship.Percentage);
            }
        }

        public void AddTag(Tag tag)
        {
            // Existing link rows for this case and tag are read first, so adding a tag that is
            // already linked writes nothing; a new link is written at once, independent of Save.
            var tagsWithEqualId = CaseTagCrud.Instance.ReadList(new CaseTagFilter
            {
                TagId = tag.Id,
                CaseId = this.Id
            });
            if (tagsWithEqualId.Count == 0)
            {
                var caseTagData = CaseTagCrud.Instance.Create();
                caseTagData.TagId.Value = tag.Id;
                caseTagData.CaseId.Value = this.Id;

                CaseTagCrud.Instance.Write(caseTagData);
            }
        }
        public void RemoveTag(Tag tag)
        {
            var tagsWithEqualId = CaseTagCrud.Instance.ReadList(new CaseTagFilter
            {
                TagId = tag.Id,
                CaseId = this.Id
            });
            // Deletes every matching link row, which also covers duplicates; with no rows nothing
            // happens.
            foreach (var caseTag in tagsWithEqualId)
            {
                CaseTagCrud.Instance.Delete(caseTag.RecordInformation.Id);
            }
        }

        public ICollection<Tag> GetAllTags()
        {
            // Built once from the link table; each entry is a Tag loaded by its own id.
            if (_tagsList == null)
            {
                _tagsList = new List<Tag>();
                var tagsByCaseId = CaseTagCrud.Instance.ReadList(new CaseTagFilter()
                {
                    CaseId = this.Id
                });

                foreach (var tagData in tagsByCaseId)
                {
                    _tagsList.Add(new Tag(tagData.TagId.Value));
                }

            }

            return _tagsList;
        }

        public bool ContainsTag(Tag tag)
        {

            // Compares by Id against the cached list from GetAllTags, so a different Tag instance
            // with the same id counts as present.
            foreach (var caseTag in GetAllTags())
            {
                if (caseTag.Id == tag.Id)
                {
                    return true;
                }
            }

            return false;
        }
        public string Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }
        public int CalculateTotalTime(DateTime? from = null, DateTime? till = null)
        {
            // Delegates to SumQueries with the case id and the optional range bounds as given.
            return SumQueries.CalculateTotalTimeOfCase(Id, from, till);
        }

        // Methodes voor Aantal tabblad

        public int CalculateCountOfDisbursements()
        {
            // Counts every disbursement linked to the case, billed or not, by reading the full
            // list and taking its Count.
            var disbursementFilter = new DisbursementFilter();
            disbursementFilter.CaseId = Id;

            var disbursementList = new DisbursementList();
            disbursementList.ReadList(disbursementFilter);

            return disbursementList.Count;
        }

        public int CalculateCountOfNonBilledDisbursements()
        {
            var disbursementFilter = new DisbursementFilter();
            disbursementFilter.CaseId = Id;
            // IsBilled is set to No, not Partial, and canceled ones are excluded, so only fully
            // unbilled, active disbursements are counted.
            disbursementFilter.IsBilled = NoPartialYes.No;
            disbursementFilter.IsCanceled = Trivalent.False;

            var disbursementList = new DisbursementList();
            disbursementList.ReadList(disbursementFilter);

            return disbursementList.Count;
        }

        public decimal? CalculateTotalEscrowAmount()
        {
            using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = "EscrowAccount";
                // The count is read alongside the sum so an empty result can be told apart: with
                // no matching rows the method returns null instead of a sum.
                // CountOfEscrowAccountGUID and SumOfEscrowAccountAmount are the names read back
                // for these two aggregates.
                selectCmd.AddCount("EscrowAccountGUID");
                selectCmd.AddSum("EscrowAccountAmount");
                selectCmd.Where.AddWhere("EscrowAccountCaseGUID", Id);
                selectCmd.Where.AddWhere("EscrowAccountIsDeleted", false);
                selectCmd.Execute();
                if (selectCmd.Read() && selectCmd.GetInteger("CountOfEscrowAccountGUID") > 0)
                {
                    return selectCmd.GetDecimal("SumOfEscrowAccountAmount");
                }
                return null;
            }
        }

        public decimal? CalculatePartOfEscrowAmount(DbFieldComparer comparerOfAmount )
        {
            using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                selectCmd.TableName = "EscrowAccount";
                selectCmd.AddCount("EscrowAccountGUID");
                selectCmd.AddSum("EscrowAccountAmount");
                selectCmd.Where.AddWhere("EscrowAccountCaseGUID", Id);
                selectCmd.Where.AddWhere("EscrowAccountIsDeleted", false);
                // Same query as CalculateTotalEscrowAmount plus one condition comparing
                // EscrowAccountAmount with 0 through the given comparer, so the caller picks which
                // side of zero is summed; null again means that no row matched.
                selectCmd.Where.AddWhere("EscrowAccountAmount", 0, comparerOfAmount);
                selectCmd.Execute();
                if (selectCmd.Read() && selectCmd.GetInteger("CountOfEscrowAccountGUID") > 0)
                {
                    return selectCmd.GetDecimal("SumOfEscrowAccountAmount");
                }
                return null;
            }
        }

        // Id

        public virtual Guid Id
        {
            get { return _data.RecordInformation.Id; }
        }

        // Employee

        public Employee Employee
        {
            get
            {
                // An empty id means no employee and returns null without any lookup.
                if (_data.EmployeeId.Value.Equals(Guid.Empty)) return null;

                if (_employee == null)
                {
                    // Looks the employee up in the dictionary from ReadEmployeeQuery; an id
                    // missing from it leaves _employee null, so the lookup is repeated on every
                    // later read.
                    CaseWithClientReader.ReadEmployeeQuery().TryGetValue(EmployeeId, out _employee);
                }

                return _employee;
            }
            set
            {
                // Null clears both the cache and the id; otherwise the given object is cached and
                // its Id stored, keeping the two consistent.
                if (value == null)
                {
                    _employee = null;
                    _data.EmployeeId.Value = Guid.Empty;
                }
                else
                {
                    _employee = value;
                    _data.EmployeeId.Value = value.Id;
                }
            }
        }

        public Guid EmployeeId
        {
            get { return _data.EmployeeId.Value; }
            set
            {
                // Assigning the current id is a no-op that keeps the cached Employee; a different
                // id drops the cache so the next Employee read looks it up again.
                if (_data.EmployeeId.Value.Equals(value)) return;

                _data.EmployeeId.Value = value;
                _employee = null;
            }
        }

        public Guid CompanyId
        {
            get { return _data.CompanyId.Value; }
            set
            {
                // Same rule as EmployeeId: only a different id clears the cached Company.
                if (_data.CompanyId.Value.Equals(value)) return;

                _data.CompanyId.Value = value;
                _company = null;
            }
        }

        public Company Company
        {
            get
            {
                if (_data.CompanyId.Value.Equals(Guid.Empty)) return null;

                if (_company == null)
                {
                    // Built from the id on the first read and reused until CompanyId changes.
                    _company = new Company(_data.CompanyId.Value);
                }

                return _company;
            }
        }

        //m.b.t. de procedure categorie.
        public Guid CategoryId
        {
            get { return _data.CategoryId.Value; }
            set
            {
                if (_data.CategoryId.Value.Equals(value)) return;

                _data.CategoryId.Value = value;
                _category = null;
            }
        }

        // m.b.t. de procedure categorie.
        public CaseCategory Category
        {
            get
            {
                if (_data.CategoryId.Value.Equals(Guid.Empty)) return null;

                if (_category == null)
                {
                    // Same lazy pattern as Company, reset by the CategoryId setter.
                    _category = new CaseCategory(_data.CategoryId.Value);
                }

                return _category;
            }
        }

        // m.b.t. de procedure categorie.
        internal void SetCategoryData(CaseCategoryData data)
        {
            // Lets a loader hand over category data it has already read; the ids must match,
            // otherwise IxmemexException is thrown and the cache is left unchanged.
            if (_data.CategoryId.Value != data.RecordInformation.Id)
            {
                throw new IxmemexException("Wrong case data." + Environment.NewLine
                + "Expected identifier: " + _data.CategoryId.Value + Environment.NewLine
                + "Given identifier: " + data.RecordInformation.Id, "ID mismatch reading the category data into a case.");
            }
            _category = new CaseCategory(data);
        }

        internal void SetEmployeeData(EmployeeData data)
        {
            // Same id check for employee data, so a bulk reader cannot attach another record's
            // employee to this case.
            if (_data.EmployeeId.Value != data.RecordInformation.Id)
            {
                throw new IxmemexException("Wrong case data." + Environment.NewLine
                + "Expected identifier: " + _data.EmployeeId.Value + Environment.NewLine
                + "Given identifier: " + data.RecordInformation.Id, "ID mismatch reading the employee into a case.");
            }
            _employee = new Employee(data);
        }

        // FeePolicy

        public Guid FeePolicyId
        {
            get { return _data.FeePolicyId.Value; }
            set
            {
                if (_data.FeePolicyId.Value.Equals(value)) return;

                _data.FeePolicyId.Value = value;
                _policy = null;
            }
        }

        public FeePolicy FeePolicy
        {
            get
            {
                if (_data.FeePolicyId.Value == Guid.Empty) return null;

                if (_policy == null)
                {
                    try
                    {
                        // When the stored id no longer has a record, DataNotFoundException is
                        // caught, FeePolicyId is cleared in _data and null is returned; later
                        // reads stop at the empty-id check, and the cleared id is part of the
                        // record the next Save writes.
                        _policy = new FeePolicy(_data.FeePolicyId.Value);
                    }
                    catch (DataNotFoundException)
                    {
                        _data.FeePolicyId.Value = Guid.Empty;
                        return null;
                    }
                }

                return _policy;
            }
            set
            {
                // Null stores an empty FeePolicy object with an empty id; the getter still returns
                // null because it checks the id first.
                if (value == null)
                {
                    _policy = new FeePolicy();
                    _data.FeePolicyId.Value = Guid.Empty;
                }
                else
                {
                    _policy = value;
                    _data.FeePolicyId.Value = value.Id;
                }
            }
        }

        internal void SetFeePolicyData(FeePolicyData data)
        {
            // Like SetCategoryData, but the message shown on a mismatch is translated through I.T.
            if (_data.FeePolicyId.Value != data.RecordInformation.Id)
            {
                throw new IxmemexException("Wrong fee policy data." + Environment.NewLine
                + "Expected identifier: " + _data.FeePolicyId.Value + Environment.NewLine
                + "Given identifier: " + data.RecordInformation.Id, I.T("Er is geprobeerd een tariefbeleid te laden in een dossier dat niet gekoppeld is aan het betreffende dossier."));
            }
            _policy = new FeePolicy(data);
        }

        // Number

        public String Number
        {
            get { return _data.Number.Value; }
            set { _data.Number.Value = value; }
        }

        public String ArchiveNumber
        {
            get { return _data.ArchiveNumber.Value; }
            set { _data.ArchiveNumber.Value = value; }
        }

        // Name

        public String Name
        {
            get { return _data.Name.Value; }
            set { _data.Name.Value = value; }
        }

        public bool IsNameOrNumberOrEmployeeOrCategoryOrCompanyChanged()
        {
            // True when any of these five fields has its dirty flag set on the current record.
            return _data.Name.Dirty
                || _data.Number.Dirty
                || _data.EmployeeId.Dirty
                || _data.CategoryId.Dirty
                || _data.CompanyId.Dirty;
        }

        public bool IsNameOrNumberOrPhaseChanged()
        {
            // UpdateTiqTimeIfNeeded uses this to decide whether an existing TiqTime case needs an
            // update; changes to other fields do not trigger one.
            return _data.Name.Dirty
                || _data.Number.Dirty
                || _data.Phase.Dirty;
        }

        public long TiqTimeId
        {
            get
            {
                // 0 means not yet linked to TiqTime; UpdateTiqTimeIfNeeded uploads such a case on
                // Save.
                return _data.TiqTimeId.Value;
            }
            set
            {
                _data.TiqTimeId.Value = value;
            }
        }

        // Type

        public CaseType CaseType
        {
            get { return _data.Type.Value; }
            set { _data.Type.Value = value; }
        }

        // Your reference

        public String YourReference
        {
            get { return _data.YourReference.Value; }
            set { _data.YourReference.Value = value; }
        }

        // Case Phase

        public int CasePhase
        {
            get { return _data.Phase.Value; }
            set { _data.Phase.Value = value; }
        }

        public bool IsArchived
        {
            // Phase 2 reads as archived here and phase 1 as closed below; any other value makes
            // both properties false.
            get { return _data.Phase.Value == 2; }
        }

        public bool IsClosed
        {
            get { return _data.Phase.Value == 1; }
        }

        public bool IsClosedOrArchived
        {
            get { return IsClosed || IsArchived; }
        }

        // Court

        public String Court
        {
            get { return _data.Court.Value; }
            set { _data.Court.Value = value; }
        }

        // Date of verdict

        public DateTime DateOfVerdict
        {
            get { return _data.DateOfVerdict.Value; }
            set { _data.DateOfVerdict.Value = value; }
        }

        // RechterCommissaris

        public String RechterCommissaris
        {
            get { return _data.RechterCommissaris.Value; }
            set { _data.RechterCommissaris.Value = value; }
        }

        // InsolvencyNumber

        public String InsolvencyNumber
        {
            get { return _data.InsolvencyNumber.Value; }
            set { _data.InsolvencyNumber.Value = value; }
        }

        // BoedelFactor

        public decimal BoedelFactor
        {
            get { return _data.BoedelFactor.Value; }
            set { _data.BoedelFactor.Value = value; }
        }

        // Phase (Dossierstand)

        public void SetPhase(int phase)
        {
            // Saves immediately through Save(), so every other pending edit on this case is saved
            // along with the phase and LastErrors is replaced.
            _data.Phase.Value = phase;
            Save();
        }

        // Tariefpolicies bepalen hoe een verschot wordt toegekend.
        public bool BillSeparately
        {
            get { return _data.BillSeparately.Value; }
            set { _data.BillSeparately.Value = value; }
        }

        // Bij periodefacturen een betreffend dossier uitsluiten van de betreffende facturatie
        public bool ShowForPeriodBilling
        {
            get { return _data.ShowForPeriodBilling.Value; }
            set { _data.ShowForPeriodBilling.Value = value; }
        }

        // Documenten folder
        public String DocumentsFolder
        {
            // Read with environment variables expanded, e.g. a stored %USERPROFILE%\Cases becomes
            // the full profile path; the setter stores the value after
            // PathTools.FillEnvironmentVariablesIn, and RawDocumentsFolder reads and writes that
            // stored form unchanged.
            get { return Environment.ExpandEnvironmentVariables(_data.DocumentsFolder.Value); }
            set { _data.DocumentsFolder.Value = PathTools.FillEnvironmentVariablesIn(value); }
        }

        public String RawDocumentsFolder
        {
            get { return _data.DocumentsFolder.Value; }
            set { _data.DocumentsFolder.Value = value; }
        }

        // Boedel2012
        public decimal BoedelActief
        {
            get { return _data.BoedelActief.Value; }
            set { _data.BoedelActief.Value = value; }
        }

        public decimal BeschikbaarBoedelactief
        {
            get { return _data.BeschikbaarBoedelactief.Value; }
            set { _data.BeschikbaarBoedelactief.Value = value; }
        }

        // Vaste fee
        // Tarieven worden stelselmatig overgenomen van de fee policy, behalve de vaste vergoeding.
        // Met deze eigenschap kan die dus aangegeven worden.
        public decimal FixedFee
        {
            get { return _data.FixedFee.Value; }
            set { _data.FixedFee.Value = value; }
        }

        public DateTime StartDateSubscription
        {
            get { return _data.StartDateSubscription.Value; }
            set { _data.StartDateSubscription.Value = value; }
        }

        public decimal GetBillableFixedFee()
        {
            if (FixedFee > Decimal.Zero) return FixedFee;
            // A positive FixedFee on the case wins; otherwise the policy's FixedPrice is used when
            // a policy resolves and the price has a value, else zero. Example: FixedFee 0 and a
            // policy price of 500 give 500.
            if (FeePolicy?.FixedPrice is decimal value) return FeePolicy.FixedPrice;
            return Decimal.Zero;
        }

        public decimal GetBillableFixedFeeForClient(Guid clientId)
        {
            var relationship = GetClientRelationshipByClientId(clientId);
            var fixedFee = GetBillableFixedFee();
            // A client without a relationship on this case gets zero; otherwise the fee is scaled
            // by that relationship's Percentage, e.g. 500 × 0.25 = 125.
            if (relationship is null) return decimal.Zero;
            return fixedFee * relationship.Relationship.Percentage;
        }

        // Wwft
        public bool Wwft
        {
            get { return _data.Wwft.Value; }
            set { _data.Wwft.Value = value; }
        }

        // Memo

        public String Memo
        {
            get { return _data.Memo.Value; }
            set { _data.Memo.Value = value; }
        }

        // ProsecutionNumber

        public String ProsecutionNumber
        {
            get { return _data.ProsecutionNumber.Value; }
            set { _data.ProsecutionNumber.Value = value; }
        }

        // ProcedureNumber

        public String ProcedureNumber
        {
            get { return _data.ProcedureNumber.Value; }
            set { _data.ProcedureNumber.Value = value; }
        }

        public Norlania.BusinessLogic.DataValidation DeleteValidation()
        {
            Norlania.BusinessLogic.DataValidation validation = new Norlania.BusinessLogic.DataValidation();
            // Loads all activities and all disbursements of the case only to count them; each
            // non-zero count adds a warning whose singular or plural text is chosen through I.P.
            var activityFilter = new ActivityFilter();
            activityFilter.CaseId = Id;
            var activities = new ActivityList();
            activities.ReadList(activityFilter);
            if (activities.Count > 0)
                validation.AddMessage(I.P("Er is reeds {0} tijdregel voor dit dossier ingevoerd.", "Er zijn reeds {0} tijdregels voor dit dossier ingevoerd.", activities.Count), Norlania.BusinessLogic.DataValidationEnumeration.DataWarning);

            var disbursementFilter = new DisbursementFilter();
            disbursementFilter.CaseId = Id;
            var disbursements = new DisbursementList();
            disbursements.ReadList(disbursementFilter);
            if (disbursements.Count > 0)
                validation.AddMessage(I.P("Er is reeds {0} verschot voor dit dossier ingevoerd.", "Er zijn reeds {0} verschotten voor dit dossier ingevoerd.", disbursements.Count), Norlania.BusinessLogic.DataValidationEnumeration.DataWarning);

            // The confirmation question is added only when nothing above moved the result away
            // from DataOK, so it appears for a case with no activities and no disbursements.
            if (validation.Validation == Norlania.BusinessLogic.DataValidationEnumeration.DataOK)
                validation.AddMessage(I.T("Weet u zeker dat u dit dossier '{0}' wilt verwijderen?", Name), Norlania.BusinessLogic.DataValidationEnumeration.DataWarning);

            return validation;
        }

        public void Delete()
        {
            // We zetten de nummering leeg zodat het nummer weer opgepakt kan worden.
            _data.Number.Value = string.Empty;
            // The blank number is written first and the record deleted afterwards, so the stored
            // row carries an empty number when the delete runs.
            CaseCrud.Instance.Write(_data);
            CaseCrud.Instance.Delete(_data.RecordInformation.Id);
        }

        public static void Delete(Guid id)
        {
            // Loads the case and runs the full Save, so its folder, TiqTime and changed-event
            // steps all happen before the delete.
            var obj = new Case(id);
            // We zetten de nummering leeg zodat het nummer weer opgepakt kan worden.
            obj.Number = string.Empty;
            obj.Save();
            CaseCrud.Instance.Delete(id);
        }

        public static String TableName
        {
            get { return CaseCrud.Instance.TableName; }
        }

        /// <summary>
        /// Sets the path to the casefolder to an empty string.
        /// </summary>
        /// <param name="caseIds">Set to null to refer to all cases.</param>
        public static void SetDocumentFoldersEmpty(List<Guid> caseIds)
        {
            using (var updateCmd = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                // One update command covers many rows; column names are built from the table name,
                // so a table named T uses TDocumentsFolder, TIsDeleted and TGUID. Deleted cases
                // are never touched.
                updateCmd.TableName = CaseCrud.Instance.TableName;
                updateCmd.AddValue(CaseCrud.Instance.TableName + "DocumentsFolder", "");
                updateCmd.Where.AddWhere(CaseCrud.Instance.TableName + "IsDeleted", false);
                if (caseIds != null)
                {
                    // With a list the update is limited to those GUIDs; without one every
                    // non-deleted case is cleared.
                    updateCmd.Where.AddWhere(CaseCrud.Instance.TableName + "GUID", caseIds);
                }
                updateCmd.Execute();
            }
        }

        public void Open(Guid id)
        {
            // Replaces only _data; the cached employee, company, category, policy, relationships,
            // tags and activities keep whatever they held.
            _data = (CaseData)CaseCrud.Instance.Read(id);
        }

        public Norlania.BusinessLogic.DataValidation Validate()
        {
            Norlania.BusinessLogic.DataValidation validation = new Norlania.BusinessLogic.DataValidation();

            // A missing name or employee makes the result invalid; a fee policy is required only
            // for Undefined and Incasso cases.
            if (String.IsNullOrWhiteSpace(_data.Name.Value)) validation.AddMessage(I.T("U heeft geen dossiernaam ingevuld."), Norlania.BusinessLogic.DataValidationEnumeration.DataInvalid);
            if (_data.EmployeeId.Value == Guid.Empty) validation.AddMessage(I.T("U heeft geen advocaat aan het dossier toegewezen."), Norlania.BusinessLogic.DataValidationEnumeration.DataInvalid);
            if ((_data.Type.Value == CaseType.Undefined || _data.Type.Value == CaseType.Incasso) && _data.FeePolicyId.Value == Guid.Empty) validation.AddMessage(I.T("U heeft geen tariefbeleid aan het dossier gekoppeld."), Norlania.BusinessLogic.DataValidationEnumeration.DataInvalid);

            // Alleen bij 'normale' dossiers en incasso-dossiers percentages controleren.
            if ((_data.Type.Value == CaseType.Undefined || _data.Type.Value == CaseType.Incasso) && _relationships != null && _relationships.Count > 0)
            {
                // Percentages are checked only for Undefined and Incasso cases whose relationships
                // are loaded and non-empty; the sum may differ from 1 by up to 0.001 without a
                // warning, so 0.5 + 0.4 = 0.9 warns as below 100% and 0.6 + 0.5 = 1.1 as above.
                decimal percentageSum = CaseForClientPercentageSum;
                string stringPercentage = NorlaniaToStringConverter.PercentageToPrintableString(percentageSum);
                if (percentageSum < 0.999m) validation.AddMessage(I.T("De verschillende percentages die the cliënten in dit dossier dienen te betalen tellen niet op tot 100%. Met de huidige verhouding wordt {0} gedeclareerd.", stringPercentage), Norlania.BusinessLogic.DataValidationEnumeration.DataWarning);
                if (percentageSum > 1.001m) validation.AddMessage(I.T("De verschillende percentages die the cliënten in dit dossier dienen te betalen komt boven de 100%. Met de huidige verhouding wordt {0} gedeclareerd.", stringPercentage), Norlania.BusinessLogic.DataValidationEnumeration.DataWarning);
            }

            // Field lengths are checked against the limits CaseCrud holds for this record.
            validation.ValidateMaxLength(CaseCrud.Instance, _data);

            // Conflict-of-interest findings are merged into the same result.
            validation.AddDataValidation(CheckForConflictOfInterest());

            return validation;
        }

        public Norlania.BusinessLogic.DataValidation CheckForConflictOfInterest()
        {
            var validation = new Norlania.BusinessLogic.DataValidation();

            // With relationships not loaded there is nothing to check, and an empty validation is
            // returned.
            if (_relationships == null)
                return validation;

            foreach (var party in this.GetCounterParties())
            {
                CaseLogic.CheckForConflictOfInterest(validation, party);
            }
            return validation;
        }

        public IEnumerable<Client> GetCounterParties()
        {
            // Yields the clients of relationships not marked Deleted whose role number equals
            // Role.RoleNumberCounterParty; the query runs lazily, when the caller enumerates it.
            return _relationships
                .Where(relation => relation.Status != Norlania.BusinessLogic.DataStatus.Deleted)
                .Where(relation => relation.Relationship.Role.Number == Role.RoleNumberCounterParty)
                .Select(relation => relation.Client);
        }

        public void SetData(Norlania.DataAccess.AbstractClasses.IData data)
        {
            // Throws InvalidCastException when data is not CaseData; the caches are kept.
            _data = (CaseData)data;
        }

        public override String ToString()
        {
            // Example: name "Rent dispute" and number 123 give "Rent dispute [123]"; an empty
            // number gives just the name.
            if (_data.Number.Value.Length > 0)
            {
                return _data.Name.Value + " [" + _data.Number.Value + "]";
            }
            return _data.Name.Value;
        }

        // Claimer is nodig omdat tijdens ladingen van gekoppelde objecten geen rekening gehouden wordt met dirty-states van eigenschappen.
        public static void ClaimCaseNumber(string number, Guid caseId)
        {
            // Writes a fresh record from Create with only this id and Number set, instead of
            // reading the stored case first as ClaimArchiveNumber does.
            var data = CaseCrud.Instance.Create();

            data.RecordInformation.Id = caseId;
            data.Number.Value = number;

            CaseCrud.Instance.Write(data);
        }

        public static void ClaimArchiveNumber(string number, Guid caseId)
        {
            // Reads the stored case, changes only ArchiveNumber and writes it back at once,
            // outside any Save of a Case object.
            var data = CaseCrud.Instance.Read(caseId);

            data.ArchiveNumber.Value = number;

            CaseCrud.Instance.Write(data);
        }

        public RecofaReport GetLastRecofaReport()
        {
            // A null result from the reader gives null; otherwise the data is wrapped, and the two
            // lookups below follow the same rule.
            var reportData = RecofaReportCrud.Instance.ReadLastReportOfCase(Id);
            if (reportData == null) 
                return null;

            return new RecofaReport(reportData);
        }

        public RecofaReport GetRecofaReport(int reportNumber)
        {
            var reportData = RecofaReportCrud.Instance.ReadReportOfCase(Id, reportNumber);
            if (reportData == null)
                return null;
            
            return new RecofaReport(reportData);
        }

        public RecofaRetainerRequest GetLastRecofaRetainerRequest()
        {
            var reportData = RecofaRetainerRequestCrud.Instance.ReadLastRetainerRequestOfCase(Id);
            if (reportData == null)
                return null;

            return new RecofaRetainerRequest(reportData);
        }

        public bool ReportExists(int reportNumber)
        {
            return RecofaReportCrud.Instance.ReportExists(Id, reportNumber);
        }
        public bool IsBilledActivitiesOrDisbursements
        {
            get
            {
                // Activities are checked first and the property returns at the first one with
                // PercentageIsBilled above zero, so partly billed items count; disbursements are
                // read only when no activity is billed.
                var activityfilter = new ActivityFilter();
                activityfilter.CaseId = this.Id;

                ActivityList activityList = new ActivityList();
                activityList.ReadList(activityfilter);

                foreach (Activity activiy in activityList)
                {
                    if (activiy.PercentageIsBilled > Decimal.Zero)
                        return true;
                }

                var disbursementFilter = new DisbursementFilter();
                disbursementFilter.CaseId = Id;

                DisbursementList disbursementList = new DisbursementList();
                disbursementList.ReadList(disbursementFilter);

                foreach (Disbursement disbursement in disbursementList)
                {
                    if (disbursement.PercentageIsBilled > Decimal.Zero)
                        return true;
                }

                return false;
            }
        }

        // #############   De Methodes en eigenschappen hieronder zijn voor de voorraadlijst.  
        //////////////////////////////////////////////////////////////////           

        #region Specifiek voor de voorraadlijst
        // Ontvankelijkheid gedeelte
        public String LegalAidNumber
        {
            get
            {
                if (_legalAidNumber == null)
                {
                    // Cached after the first read; numbers come back ordered by application date,
                    // are collected into a Set and joined with ", ".
                    using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
                    {
                        selectCmd.TableName = "LegalAid";
                        selectCmd.AddField("LegalAidNumber");
                        selectCmd.Where.AddWhere("LegalAidCaseGUID", Id);
                        selectCmd.Where.AddWhere("LegalAidIsDeleted", 0);
                        selectCmd.AddOrderByField("LegalAidApplicationDate");
                        selectCmd.Execute();
                        Set<string> legalAidNumberSet = new Set<string>();
                        while (selectCmd.Read())
                        {
                            legalAidNumberSet.Add(selectCmd.GetString("LegalAidNumber"));
                        }
                        _legalAidNumber = legalAidNumberSet.ToString(", ");
                    }
                }
                return _legalAidNumber;
            }
            set { _legalAidNumber = value; }
        }

        public String LegalAidDecisionText
        {
            get
            {
                if (_legalAidDecision == null)
                {
                    using (var selectCmd = DataCommandFactory.Instance.GetSelectDataCommand())
                    {
                        selectCmd.TableName = "LegalAid";
                        selectCmd.AddField("LegalAidDecision");
                        selectCmd.Where.AddWhere("LegalAidCaseGUID", Id);
                        // Only applications dated after the year 2000 are considered, and Top 1
                        // with the ordering on application date limits the result to a single
                        // decision.
                        selectCmd.Where.AddWhere("year(LegalAidApplicationDate)>2000");
                        selectCmd.Where.AddWhere("LegalAidIsDeleted", 0);
                        selectCmd.AddOrderByField("LegalAidApplicationDate", false);

                        const int topSelection = 1;
                        selectCmd.Top = topSelection;

                        var legalAidDecisionValue = selectCmd.ExecuteScalar();
                        if (legalAidDecisionValue == null || Convert.IsDBNull(legalAidDecisionValue))
                        {
                            // An empty string, not null, is cached, so a case without a decision
                            // is queried only once.
                            _legalAidDecision = String.Empty;
                        }
                        else
                        {
                            // The scalar is unboxed as int, so the column must come back as a
                            // 32-bit integer; it is mapped to its LegalAidDecision, whose Name is
                            // cached.
                            int dbValue = (int)legalAidDecisionValue;
                            var legalAidDecision = DatabaseLayer.Enumerations.LegalAidDecision.GetByDbValue(dbValue);
                            _legalAidDecision = legalAidDecision.Name;
                        }
                    }
                }
                return _legalAidDecision;
            }
            set
            {
                _legalAidDecision = value;
            }
        }
        ///////////

        //De eigenschappen hieronder zijn voor de voorraadlijst. 

        #region Activity Eigenschappen Properties    
        public ActivityList Activities
        {
            get
            {
                // Read once per case object; later changes to activities in the database are not
                // seen through this list.
                if (_activities == null)
                {
                    _activities = new ActivityList();
                    _activities.ReadList(new ActivityFilter()
                    {
                        CaseId = this.Id

                    });
                }

                return _activities;
            }
        }

        public Activity FirstActivity
        {
            get
            {
                // FirstActivity, LastActivity and AllEmployees share one pass over Activities,
                // done on first access.
                InitializeActivityProperties();

                return _firstActivity;
            }
        }

        public Activity LastActivity
        {
            get
            {
                InitializeActivityProperties();

                return _lastActivity;
            }
        }

        public Set<Guid> AllEmployees
        {
            get
            {
                InitializeActivityProperties();
                return _employeeIds;
            }
        }
        #endregion
        ///////////

        #region Name And Number (Nummer (Naam)) helper function

        public string NameAndNumber
        {
            get
            {
                // Example: name "Rent dispute" and number 123 give "Rent dispute (123)"; an empty
                // or null number gives just the name.
                if (String.IsNullOrEmpty(this.Number))
                {
                    return this.Name;
                }
                return String.Format("{0} ({1})", this.Name, this.Number);
            }
        }

        #endregion
        ///////////

        private void InitializeActivityProperties()
        {
            // _firstActivity is set to Activity.Undefined before anything else, so a case without
            // activities also counts as done and is not scanned again.
            if (_firstActivity != null)
                return;

            _firstActivity = _lastActivity = Activity.Undefined;
            _employeeIds = new Set<Guid>();
            // The case's own employee is always in the set, even when there are no activities or
            // the id is Guid.Empty.
            _employeeIds.Add(_data.EmployeeId.Value);
            if (Activities.Count == 0) return;

            var enumerator = Activities.GetEnumerator();
            enumerator.MoveNext();

            // The first item seeds both extremes; its employee is added here, because the loop only
            // adds for later items.
            _firstActivity = enumerator.Current;
            _employeeIds.Add(enumerator.Current.EmployeeId);
            _lastActivity = enumerator.Current;

            while (enumerator.MoveNext())
            {
                _employeeIds.Add(enumerator.Current.EmployeeId);

                // Eerste datum wordt gevraagd, dus alleen als hij eerder ligt.
                if (enumerator.Current.Date < _firstActivity.Date)
                {
                    // The strict comparisons keep the earlier item on equal dates. Example:
                    // activities on days 3, 1 and 5 give day 1 as first and day 5 as last.
                    _firstActivity = enumerator.Current;
                }
                if (enumerator.Current.Date > _lastActivity.Date)
                {
                    _lastActivity = enumerator.Current;
                }
            }
        }

        public bool HasMemos
        {
            get
            {
                // The case memo is checked first; only when it is empty are Activities loaded and
                // each activity memo checked.
                if (!String.IsNullOrEmpty(this.Memo))
                {
                    return true;
                }

                foreach (var activity in this.Activities)
                {
                    if (!String.IsNullOrEmpty(activity.Memo))
                        return true;
                }

                return false;
            }
        }

        #endregion

        #region ExtraFields implementatie

        public IDictionary<ExtraField, string> ExtraFieldValues
        {
            get
            {
                if (_extraFieldValues == null)
                {
                    _extraFieldValues = new Dictionary<ExtraField, string>();
                    // With no extra fields defined, the empty dictionary is cached and returned
                    // without reading any values.
                    if (!CaseLogic.ExtraFieldsExist) return _extraFieldValues;
                    var extraFieldValues = new ExtraFieldValueList();
                    extraFieldValues.ReadList(new ExtraFieldValueFilter { EntityGUID = Id });
                    foreach (var field in CaseLogic.ExtraFields)
                    {
                        // Every defined field gets exactly one entry: its first stored value, or
                        // an empty string when none is stored.
                        var record = extraFieldValues.FirstOrDefault(fieldValue => fieldValue.FieldGUID == field.Id);
                        _extraFieldValues.Add(field, record?.Value ?? String.Empty);
                    }
                }
                return _extraFieldValues;
            }
            set
            {
                // Assigning a dictionary replaces the lazily read one, and later reads return it
                // as given.
                _extraFieldValues = value;
            }
        }

        public String GetExtraFieldValueAsString(String fieldCodeOrName)
        {
            // No matching field leaves the default KeyValuePair, whose Key is null, so an empty
            // string is returned; a blank stored value falls back to the field's
            // DefaultStringValue, and a null default to an empty string.
            var fieldEntry = ExtraFieldValues.FirstOrDefault(kvp => kvp.Key.NameOrCodeEquals(fieldCodeOrName));
            if (fieldEntry.Key == null) return String.Empty;
            var value = fieldEntry.Value;
            if (String.IsNullOrWhiteSpace(value)) value = fieldEntry.Key.DefaultStringValue;
            return value ?? String.Empty;
        }

        public DateTime GetExtraFieldValueAsDateTime(String fieldCodeOrName)
        {
            var fieldEntry = ExtraFieldValues.FirstOrDefault(kvp => kvp.Key.NameOrCodeEquals(fieldCodeOrName));
            if (fieldEntry.Key == null) return default(DateTime);
            // A blank value uses the field's DefaultValue only when that is a DateTime, else
            // DateTime's default; a filled value is converted by ExtraFieldLogic and cast, which
            // throws if the conversion yields another type.
            if (String.IsNullOrWhiteSpace(fieldEntry.Value))
            {
                if (fieldEntry.Key.DefaultValue is DateTime)
                    return (DateTime)fieldEntry.Key.DefaultValue;
                return default(DateTime);
            }

            return (DateTime)ExtraFieldLogic.ConvertValueStringToObject(4, fieldEntry.Value);
        }

        #endregion

        public static List<Guid> GetActiveAlarmIds(Guid caseId)
        {
            var list = new List<Guid>();

            using (var executeCmd = DataCommandFactory.Instance.GetExecuteCommand())
            {
                // Runs the stored procedure for the case and collects the first column of each row
                // as a Guid.
                executeCmd.ProcedureName = "sp_GetActiveReminders";
                executeCmd.AddParameter("CaseId", caseId);
                executeCmd.ExecuteReader();

                using (var dataReader = executeCmd.DataReader)
                {
                    while (dataReader.Read())
                    {
                        list.Add(dataReader.GetGuid(0));
                    }
                    dataReader.Close();
                }
            }

            return list;
        }

        public DeadlineList OpenAgendaItems
        {
            get
            {
                // Read again on every access, limited to this case's deadlines that are not
                // finished.
                var deadlineFilter = new DeadlineFilter();
                deadlineFilter.CaseId = this.Id;
                deadlineFilter.IsFinished = Trivalent.False;
                var deadlines = new DeadlineList();
                deadlines.ReadList(deadlineFilter);
                return deadlines;
            }
        }        

        /// <summary>
        /// Pairs a CaseClient with a Status; the status is the pending-change marker that Save
        /// consumes and resets to None.
        /// </summary>
        public class ClientRelationship : IClientRelationship
        {
            private CaseClient _relationship;
            private Norlania.BusinessLogic.DataStatus _status;

            public Client Client
            {
                get
                {
                    // A missing client yields a new EmptyClient on every read, so callers never
                    // get null.
                    if (Relationship.Client == null)
                    {
                        return new EmptyClient();
                    }
                    else
                    {
                        return Relationship.Client;
                    }
                }
                // The value is stored in the CaseClient, so Relationship must be set first or this
                // throws NullReferenceException.
                set { Relationship.Client = value; }
            }

            public CaseClient Relationship
            {
                get { return _relationship; }
                set { _relationship = value; }
            }

            IObjectClient IClientRelationship.Relationship
            {
                // Exposes the same CaseClient as IObjectClient for code that works through
                // IClientRelationship.
                get { return _relationship; }
            }

            public Norlania.BusinessLogic.DataStatus Status
            {
                get { return _status; }
                set { _status = value; }
            }
        }
    }
}
