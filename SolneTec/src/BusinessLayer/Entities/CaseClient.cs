/*
 * Wraps one stored link between a case and a client (a CaseClientRelationship record) as a
 * business object. It carries the client's role, pro deo state, percentage, reference, invoice
 * addresses, alimony role and contact person. Client and ContactPerson are loaded lazily from
 * their ids and cached, and changing an id drops its cache. Save writes through
 * CaseClientRelationshipCrud and then calls ConsistencyTools.UpdateRelatedRecords with the record.
 * Two static lookups find the link for a given case and client.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using Norlania.DataAccess;
using SolneTec.DatabaseLayer;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.BusinessLayer.Entities;
using Internationalization;

namespace SolneTec.BusinessLayer.Entities
{
    public class CaseClient : IBusinessObject, IObjectClient, IDeletableBusinessObject
    {
        private CaseClientRelationship _relationship;

        /// <summary>
        /// Cache for Client, loaded from ClientId on the first read and cleared whenever ClientId
        /// changes.
        /// </summary>
        private Client _client;

        /// <summary>
        /// Cache for ContactPerson, cleared whenever ContactPersonId changes.
        /// </summary>
        private ContactPerson _contactPerson;

        #region init
        public CaseClient()
        {
            _relationship = CaseClientRelationshipCrud.Instance.Create();
        }

        public CaseClient(Guid id)
        {
            _relationship = CaseClientRelationshipCrud.Instance.Read(id);
        }

        internal CaseClient(CaseClientRelationship relationship)
        {
            _relationship = relationship;
        }

        internal CaseClient(IData relationship)
        {
            _relationship = (CaseClientRelationship)relationship;
        }

        public static CaseClient GetByClientAndCaseId(Guid clientId, Guid caseId)
        {
            // Matches on both client and case, then returns the first link the list yields, or
            // null if none match.
            CaseClientRelationshipFilter relationshipFilter = new CaseClientRelationshipFilter();
            relationshipFilter.ClientId = clientId;
            relationshipFilter.CaseId = caseId;


            SolneTec.BusinessLayer.Entities.Lists.CaseClientList caseClients = new Lists.CaseClientList();
            caseClients.ReadList(relationshipFilter);
            foreach (CaseClient caseClient in caseClients)
            {
                return caseClient;
            }
            return null;
        }
        #endregion
        #region Client

        /// <summary>
        /// Changing the client identifier removes client object.
        /// </summary>
        public Guid ClientId
        {
            get { return _relationship.ClientId.Value; }
            set
            {
                // Only a real change of id drops the cached client.
                if (_relationship.ClientId.Value != value)
                {
                    _client = null;
                }
                _relationship.ClientId.Value = value;
            }
        }

        public Client Client
        {
            get
            {
                // Returns null while ClientId is empty. Setting null clears only the cache and
                // leaves ClientId as it was, so the next read reloads the client by id.
                if (_client == null && this.ClientId != Guid.Empty)
                {
                    _client = new Client(this.ClientId);
                }
                return _client;
            }
            set
            {
                _client = value;
                if (_client != null)
                {
                    // When the id differs, the ClientId setter clears _client again. The next read
                    // of Client then loads a fresh instance by id instead of returning the one
                    // just assigned.
                    this.ClientId = _client.Id;
                }
            }
        }


        public Guid CaseId
        {
            get { return _relationship.CaseId.Value; }
            set { _relationship.CaseId.Value = value; }
        }

        #endregion
        public Guid ItemId
        {
            // For IObjectClient the item is the case, so ItemId and CaseId share one field.
            get { return _relationship.CaseId.Value; }
            set { _relationship.CaseId.Value = value; }
        }

        public Trivalent IsProDeo
        {
            get { return _relationship.ProDeo.Value; }
            set { _relationship.ProDeo.Value = value; }
        }

        public decimal Percentage
        {
            get { return _relationship.Percentage.Value; }
            set { _relationship.Percentage.Value = value; }
        }

        public Role Role
        {
            get
            {
                return Role.GetByNumber(_relationship.Role.Value);
            }
            set
            {
                // Stored as the role's number. Assigning null throws, because value.Number is
                // read.
                _relationship.Role.Value = value.Number;
            }
        }

        public int RoleNumber
        {
            get { return _relationship.Role.Value; }
            set { _relationship.Role.Value = value; }
        }

        public string YourReference
        {
            get { return _relationship.YourReference.Value; }
            set { _relationship.YourReference.Value = value; }
        }

        public string SendInvoiceTo
        {
            get { return _relationship.SendInvoiceTo.Value; }
            set { _relationship.SendInvoiceTo.Value = value; }
        }

        public string SendInvoiceCc
        {
            get { return _relationship.SendInvoiceCc.Value; }
            set { _relationship.SendInvoiceCc.Value = value; }
        }

        public Guid ContactPersonId
        {
            get { return _relationship.ContactPersonId.Value; }
            set
            {
                // An unchanged id keeps the cached contact person.
                if (_relationship.ContactPersonId.Value == value)
                {
                    return;
                }
                _relationship.ContactPersonId.Value = value;
                _contactPerson = null;
            }
        }

        public ContactPerson ContactPerson
        {
            get
            {
                if (_relationship.ContactPersonId.Value == Guid.Empty)
                {
                    return null;
                }
                if (_contactPerson == null)
                {
                    try
                    {
                        _contactPerson = new ContactPerson(_relationship.ContactPersonId.Value);
                    }
                    catch (DataNotFoundException)
                    {
                        // A stored id whose contact person no longer exists is reset to Guid.Empty
                        // in the record, and null is returned. The cleared id is stored only by
                        // the next Save.
                        _relationship.ContactPersonId.Value = Guid.Empty;
                        return null;
                    }
                }
                return _contactPerson;
            }
            set
            {
                // Reads value.Id, so assigning null throws. When the id is the same, the given
                // object is ignored and the existing cache is kept.
                if (_relationship.ContactPersonId.Value == value.Id)
                {
                    return;
                }
                _relationship.ContactPersonId.Value = value.Id;
                _contactPerson = value;
            }
        }

        public SolneTec.DatabaseLayer.Enumerations.AlimonyRole AlimonyRole
        {
            // Stored as an int. The cast does not check that the number is a defined member of the
            // enum.
            get { return (SolneTec.DatabaseLayer.Enumerations.AlimonyRole)_relationship.AlimonyRole.Value; }
            set { _relationship.AlimonyRole.Value = (int)value; }
        }
        #region IDeletable

        public void Delete()
        {
            // Removes the stored link by Id right away.
            CaseClientRelationshipCrud.Instance.Delete(Id);
        }

        #endregion

        #region IBusinessObject Members

        public Guid Id
        {
            get { return _relationship.RecordInformation.Id; }
        }

        public void Open(Guid id)
        {
            _relationship = CaseClientRelationshipCrud.Instance.Read(id);
        }

        public void Save()
        {
            CaseClientRelationshipCrud.Instance.Write(_relationship);
            // Runs after the write and outside any transaction opened here.
            ConsistencyTools.UpdateRelatedRecords(_relationship);
        }

        public void SetData(IData data)
        {
            _relationship = (CaseClientRelationship)data;
        }

        public DataValidation Validate()
        {
            DataValidation valSum = new DataValidation();

            valSum.ValidateMaxLength(CaseClientRelationshipCrud.Instance, _relationship);
            return valSum;
        }

        #endregion

        #region IObjectClient Members


        public Guid RelationshipId
        {
            get { return Id; }
        }

        public bool IsBilled
        {
            // Always false. Setting it throws, so code that writes IsBilled through IObjectClient,
            // such as AddClientRelationship, fails for this type.
            get { return false; }
            set { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion

        /// <summary>
        /// Same lookup as GetByClientAndCaseId, but it reads the records straight from the crud.
        /// The parameter order is case first, then client.
        /// </summary>
        public static CaseClient GetCaseClient(Guid caseId, Guid clientId)
        {
            CaseClientRelationshipFilter filter = new CaseClientRelationshipFilter();
            filter.CaseId = caseId;
            filter.ClientId = clientId;

            foreach (CaseClientRelationship relation in CaseClientRelationshipCrud.Instance.ReadList(filter))
            {
                return new CaseClient(relation);
            }
            return null;
        }

        public DataValidation DeleteValidation()
        {
            // Nothing ever blocks deleting a case-client link.
            return new DataValidation();
        }
    }
}
