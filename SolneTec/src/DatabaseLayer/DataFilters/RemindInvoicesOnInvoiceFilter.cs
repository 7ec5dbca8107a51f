/*
 * Filters reminder-to-invoice link rows by the reminder invoice, by the invoice it refers to, or
 * by both. The constructor calls Reset, so both ids start as Guid.Empty and add no condition.
 */
using System;

using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters {

	public class RemindInvoicesOnInvoiceFilter : DataFilter, IDataFilter {

		#region Private Attributes

		private Guid _reminderInvoiceId;
		private Guid _onInvoiceId;

		#endregion // Private Attributes

		#region Constructors

		public RemindInvoicesOnInvoiceFilter() : base() {
			Reset();
		}

		#endregion // Constructors

		#region Public Methods

		public override void Reset() {
			_reminderInvoiceId = Guid.Empty;
			_onInvoiceId = Guid.Empty;
		}

		// Override Method

		public override void SetWhereClauses(IDbWhereClause selectCmd) {
			RemindInvoicesOnInvoiceData tempData = new RemindInvoicesOnInvoiceData();
			String tableName = RemindInvoicesOnInvoiceCrud.Instance.TableName;

			// Each id that is not empty adds an equality condition on its own column. Setting both
			// ids narrows the result to a single pairing.
			if(_reminderInvoiceId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.ReminderInvoiceId.DatabaseField, _reminderInvoiceId);
			}

			if(_onInvoiceId != Guid.Empty) {
				selectCmd.Where.AddWhere(tableName + tempData.OnInvoiceId.DatabaseField, _onInvoiceId);
			}
		}

		#endregion // Public Methods

		#region Public Properties

		public Guid ReminderInvoiceId {
			get { return _reminderInvoiceId; }
			set { _reminderInvoiceId = value; }
		}

		public Guid OnInvoiceId {
			get { return _onInvoiceId; }
			set { _onInvoiceId = value; }
		}

		#endregion // Public Properties

	} // RemindInvoicesOnInvoiceFilter

} // SolneTec.DatabaseLayer.DataFilters
