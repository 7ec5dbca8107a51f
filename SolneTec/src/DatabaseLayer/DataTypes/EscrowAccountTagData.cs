/*
 * Maps a row linking a tag to a payment through the TagGUID and PaymentGUID Guid columns, with the
 * table name from the escrow account tag CRUD singleton.
 */
using Norlania.DataAccess.AbstractClasses;
using System;
using System.Collections.Generic;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	// Generated with dnt 3.2.38

	internal class EscrowAccountTagData : RecordAbstract, ITagRelationshipData
	{
		// Field declarations
		private DataField<Guid>
			_tagId = new DataField<Guid>("TagGUID"),
			_paymentId = new DataField<Guid>("PaymentGUID");

		public EscrowAccountTagData()
		{
			RecordInformation.TableName = EscrowAccountTagCrud.Instance.TableName;
		}

		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField> { _tagId, _paymentId };
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			CloneFields((EscrowAccountTagData)that);
		}

		/// <summary>
		/// Called after the IData overload's cast; assigns the clones of the other record's two
		/// fields.
		/// </summary>
		protected void CloneFields(EscrowAccountTagData that)
		{
			_tagId = that._tagId.Clone();
			_paymentId = that._paymentId.Clone();
		}

		// Property getters
		public DataField<Guid> TagId => _tagId;
		public DataField<Guid> PaymentId => _paymentId;
		/// <summary>
		/// Same field object as PaymentId, so both show one value.
		/// </summary>
		public DataField<Guid> ObjectId => _paymentId;
	}
}
