/*
 * Maps a row linking an invoice to an invoiced activity through the InvoiceGUID and
 * InvoicedActivityGUID Guid columns, with the table name taken from the concept invoiced activity
 * CRUD singleton.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;

namespace SolneTec.DatabaseLayer.DataTypes
{
	internal class ConceptInvoicedActivityRelationship : RecordAbstract
	{
		// Field declarations
		private DataField<Guid>
			_invoiceId = new DataField<Guid>("InvoiceGUID"),
			_invoicedActivityId = new DataField<Guid>("InvoicedActivityGUID");

		public ConceptInvoicedActivityRelationship()
		{
			RecordInformation.TableName = ConceptInvoicedActivityCrud.Instance.TableName;
		}

		protected override void InitializeFields()
		{
		}

		protected override void InitializeFieldList()
		{
			_dataFields = new List<IDataField>(3);
			_dataFields.Add(_invoiceId);
			_dataFields.Add(_invoicedActivityId);
		}

		// Copying
		protected override void CloneFields(IData that)
		{
			CloneFields((ConceptInvoicedActivityRelationship)that);
		}

		/// <summary>
		/// Assigns to both fields the objects returned by Clone on the other record's fields;
		/// called by the IData overload after its cast.
		/// </summary>
		protected void CloneFields(ConceptInvoicedActivityRelationship that)
		{
			_invoiceId = that._invoiceId.Clone();
			_invoicedActivityId = that._invoicedActivityId.Clone();
		}

		// Property getters
		public DataField<Guid> InvoiceId => _invoiceId;
		public DataField<Guid> InvoicedActivityId => _invoicedActivityId;
	}
}
