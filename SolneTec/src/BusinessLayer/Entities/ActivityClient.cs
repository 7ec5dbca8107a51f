/*
 * Wraps one stored link between an activity and a client (an ActivityClientRelationship record) as
 * a business object, so it can serve as the per-client link type of an activity. Every real
 * property reads or writes a field of the wrapped record. Open, Save and Delete go through the
 * ActivityClientRelationshipCrud singleton. The members of IObjectClient that this record does not
 * back return fixed empty or default values and ignore writes.
 */
using System;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using Norlania.Library.DataTypes;
using Norlania.BusinessLogic;

namespace SolneTec.BusinessLayer.Entities
{
    public class ActivityClient : IBusinessObject, IObjectClient
    {
        /// <summary>
        /// The wrapped record. Each constructor, Open and SetData replace it, and every property
        /// reads through it.
        /// </summary>
        private ActivityClientRelationship _relationship;

        #region init
        public ActivityClient()
        {
            // Starts from a record made by the crud. Nothing is written until Save.
            _relationship = ActivityClientRelationshipCrud.Instance.Create();
        }

        public ActivityClient(Guid id)
        {
            _relationship = ActivityClientRelationshipCrud.Instance.Read(id);
        }

        internal ActivityClient(ActivityClientRelationship relationship)
        {
            _relationship = relationship;
        }

        internal ActivityClient(IData relationship)
        {
            // The cast throws InvalidCastException if the data is not an
            // ActivityClientRelationship.
            _relationship = (ActivityClientRelationship)relationship;
        }
        #endregion
        #region Client
        public Guid ClientId
        {
            get { return _relationship.ClientId.Value; }
            set { _relationship.ClientId.Value = value; }
        }

        #endregion

        /// <summary>
        /// Explicit interface member: the link's relationship id is simply the record's own Id.
        /// </summary>
        Guid IObjectClient.RelationshipId
        {
            get { return this.Id; }
        }

        public Guid ActivityId
        {
            get { return _relationship.ActivityId.Value; }
            set { _relationship.ActivityId.Value = value; }
        }

        /// <summary>
        /// ItemId maps to the same ActivityId field as ActivityId, so setting either one changes
        /// both.
        /// </summary>
        public Guid ItemId
        {
            get { return _relationship.ActivityId.Value; }
            set { _relationship.ActivityId.Value = value; }
        }

        public bool IsBilled
        {
            get { return _relationship.IsBilled.Value; }
            set { _relationship.IsBilled.Value = value; }
        }

        public decimal Percentage
        {
            get { return _relationship.Percentage.Value; }
            set { _relationship.Percentage.Value = value; }
        }

        public string YourReference
        {
            // Fixed empty value; the setter below discards what it is given. ContactPerson and
            // IsProDeo work the same way.
            get { return string.Empty; }
            set { }
        }

        public string ContactPerson
        {
            get { return string.Empty; }
            set { }
        }

        public Trivalent IsProDeo
        {
            get { return default(Trivalent); }
            set { }
        }

        #region IDeletable

        public void Delete()
        {
            // Removes the stored record by Id right away. The in-memory record stays as it was.
            ActivityClientRelationshipCrud.Instance.Delete(Id);
        }

        #endregion

        #region IBusinessObject Members

        public Guid Id
        {
            get { return _relationship.RecordInformation.Id; }
        }

        public void Open(Guid id)
        {
            _relationship = ActivityClientRelationshipCrud.Instance.Read(id);
        }

        public void Save()
        {
            // Writes the record whether or not Validate was called.
            ActivityClientRelationshipCrud.Instance.Write(_relationship);
        }

        public void SetData(IData data)
        {
            _relationship = (ActivityClientRelationship)data;
        }

        public DataValidation Validate()
        {
            DataValidation valSum = new DataValidation();


            // Only field lengths are checked against the crud's limits. No field is required.
            valSum.ValidateMaxLength(ActivityClientRelationshipCrud.Instance, _relationship);
            return valSum;
        }

        #endregion

        public Role Role
        {
            get
            {
                // Always null, so callers reading Role through IObjectClient must handle a missing
                // role.
                return null;
            }
            set
            {
            }
        }

        public Guid ContactPersonId
        {
            get
            {
                return Guid.Empty;
            }
            set
            {
            }
        }

        ContactPerson IObjectClient.ContactPerson
        {
            get
            {
                // The explicit IObjectClient ContactPerson returns null, while the public string
                // ContactPerson returns an empty string.
                return null;
            }
            set
            {
            }
        }

        public string SendInvoiceTo
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public string SendInvoiceCc
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }
    }
}
