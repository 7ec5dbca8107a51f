/*
 * Maps a row linking an invoice to an invoiced disbursement through the InvoiceGUID and
 * InvoicedDisbursementGUID Guid columns, taking its table name from the concept invoiced
 * disbursement CRUD singleton.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	using SolneTec.DatabaseLayer.DataCrud;

	internal class ConceptInvoicedDisbursementRelationship : RecordAbstract
	{
		// Field declarations
		private DataField<Guid>
			_invoiceId = new DataField<Guid>("InvoiceGUID"),
			_invoicedDisbursementId = new DataField<Guid>("InvoicedDisbursementGUID");

		public ConceptInvoicedDisbursementRelationship()
		{
			RecordInformation.TableName = ConceptInvoicedDisbursementCrud.Instance.TableName;
		}

		/// <summary>
		/// Nothing to build: both fields are set by initializers, which run before the
		/// constructors.
		/// </summary>
		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField>(3);
			_dataFields.Add(_invoiceId);
			_dataFields.Add(_invoicedDisbursementId);
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			// The cast throws InvalidCastException for any other record type.
			CloneFields((ConceptInvoicedDisbursementRelationship)that);
		}

		protected void CloneFields(ConceptInvoicedDisbursementRelationship that)
		{
			_invoiceId = that._invoiceId.Clone();
			_invoicedDisbursementId = that._invoicedDisbursementId.Clone();
		}

		// Property getters
		public DataField<Guid> InvoiceId => _invoiceId;
		/// <summary>
		/// Exposes the field object itself, so callers read and write the stored value through it.
		/// </summary>
		public DataField<Guid> InvoicedDisbursementId => _invoicedDisbursementId;
	}
}
