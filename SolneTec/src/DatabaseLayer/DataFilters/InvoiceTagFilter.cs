/*
 * Filters invoice-tag link rows by tag id, by invoice id, or by both. Reset sets both to
 * Guid.Empty, and an empty id adds no condition.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {

	public class InvoiceTagFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private Guid _tagId;
		private Guid _invoiceId;

		#endregion // Private Attributes

		#region Constructors

		public InvoiceTagFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_tagId = Guid.Empty;
			_invoiceId = Guid.Empty;
		}

		// Overridden Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			InvoiceTagData tempData = new InvoiceTagData();
			String tableName = InvoiceTagCrud.Instance.TableName;

			// The two checks are independent, so setting both ids narrows the result to links that
			// match both.
			if(_tagId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.TagId.DatabaseField, _tagId);
			}

			if(_invoiceId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.InvoiceId.DatabaseField, _invoiceId);
			}
		}

		#endregion // Public Methods

		#region Public Properties

		public Guid TagId {
			get { return _tagId; }
			set { _tagId = value; }
		}

		public Guid InvoiceId {
			get { return _invoiceId; }
			set { _invoiceId = value; }
		}

		#endregion // Public Properties
	} // InvoiceTagFilter

} // SolneTec.DatabaseLayer.DataFilters
