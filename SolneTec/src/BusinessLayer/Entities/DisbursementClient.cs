/*
 * Wraps one stored relationship record between a client and a disbursement so it can be used as a
 * business object and as an object client. Each constructor and Open get the record from
 * DisbursementClientRelationshipCrud or take it as given. The properties read and write its
 * fields, and Save, Delete and Validate hand it back to the same CRUD singleton. Client-interface
 * members with no matching column return fixed empty values and ignore assignments.
 */
using System;
using Norlania.BusinessLogic;

using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataTypes;
using Internationalization;
using Norlania.Library.DataTypes;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.BusinessLayer.Entities
{
	public class DisbursementClient : IBusinessObject, IObjectClient
	{
        #region Private fields
		/// <summary>
		/// The only state; every property goes through it, so it must be set before any member is
		/// used.
		/// </summary>
		private DisbursementClientRelationship _relationship;
		#endregion // Private fields

		#region Constructors
		public DisbursementClient()
		{
			// Create yields a new record in memory; nothing is stored until Save.
			_relationship = DisbursementClientRelationshipCrud.Instance.Create();
		}


		public DisbursementClient(Guid id)
		{
			_relationship = DisbursementClientRelationshipCrud.Instance.Read(id);
		}



		internal DisbursementClient(DisbursementClientRelationship relationship)
		{
			_relationship = relationship;
		}

		internal DisbursementClient(IData relationship)
		{
			// A direct cast, so any other IData type throws InvalidCastException.
			_relationship = (DisbursementClientRelationship)relationship;
		}
		#endregion // Constructors

		#region Public properties
        Guid IObjectClient.RelationshipId
        {
            // The interface's relationship id is the record's own id, not ClientId.
            get { return this.Id; }
        }

        /// <summary>
        /// Clientnummer
        /// </summary>
		public Guid ClientId
		{
			get { return _relationship.ClientId.Value; }
			set { _relationship.ClientId.Value = value; }
		}

		public Guid DisbursementId
		{
			get { return _relationship.DisbursementId.Value; }
			set { _relationship.DisbursementId.Value = value; }
		}

        /// <summary>
        /// Uses the same DisbursementId field as DisbursementId, so setting either one changes
        /// both.
        /// </summary>
        public Guid ItemId
        {
            get { return _relationship.DisbursementId.Value; }
            set { _relationship.DisbursementId.Value = value; }
        }

        public Boolean IsBilled
		{
			get { return _relationship.IsBilled.Value; }
			set { _relationship.IsBilled.Value = value; }
		}

		/// <summary>
		/// Stored as given; this class puts no range on the value.
		/// </summary>
		public Decimal Percentage
		{
			get { return _relationship.Percentage.Value; }
			set { _relationship.Percentage.Value = value; }
		}

		/// <summary>
		/// This property and the next two have no backing field: the getters return fixed values
		/// and assignments are dropped.
		/// </summary>
		public String YourReference
		{
			get { return String.Empty; }
			set { /* do nothing */ }
		}

		public String ContactPerson
		{
			get { return String.Empty; }
			set { /* do nothing */ }
		}

		public Trivalent IsProDeo
		{
			get { return Trivalent.Unknown; }
			set { /* do nothing */ }
		}
		
		public Role Role
		{
			get { throw new Exception("The method or operation is not implemented."); }
			set { throw new Exception("The method or operation is not implemented."); }
		}
        #endregion // Public properties

        #region Implementation of IBusinessObject
        public void Delete()
		{
			// Removes the stored record by Id; this object still holds its in-memory data.
			DisbursementClientRelationshipCrud.Instance.Delete(this.Id);
		}

		public Guid Id
		{
			get { return _relationship.RecordInformation.Id; }
		}

		public void Open(Guid id)
		{
			_relationship = DisbursementClientRelationshipCrud.Instance.Read(id);
		}

		public void Save()
		{
			DisbursementClientRelationshipCrud.Instance.Write(_relationship);
		}

		public void SetData(IData data)
		{
			_relationship = (DisbursementClientRelationship)data;
		}

		public DataValidation Validate()
		{
			// Only column lengths are checked; no field rules are applied.
			DataValidation validation = new DataValidation();

			validation.ValidateMaxLength(DisbursementClientRelationshipCrud.Instance, _relationship);

			return validation;
		}
		#endregion // Implementation of IBusinessObject

        #region Unused properties of IObjectClient
        /// <summary>
        /// Constant values that satisfy IObjectClient; the setters discard what they are given.
        /// </summary>
        public Guid ContactPersonId
        {
            get { return Guid.Empty; }
            set { }
        }

        ContactPerson IObjectClient.ContactPerson
        {
            get { return null; }
            set { }
        }
        public string SendInvoiceTo
        {
            get { return string.Empty; }
            set { }
        }
        public string SendInvoiceCc
        {
            get { return string.Empty; }
            set { }
        }
        #endregion // Unused properties of IObjectClient
    }
}
