/*
 * Builds the WHERE conditions for rows linking reminders to invoices, filtering on invoice ID,
 * reminder ID or both. Guid.Empty means unset for either; Reset restores that and the constructor
 * calls it, so a new filter adds no conditions.
 */
using System;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataFilters
{
	public class ReminderInvoiceFilter: DataFilter
	{
		#region Declarations

		private Guid _invoiceId = Guid.Empty;
		private Guid _reminderId = Guid.Empty;

		#endregion //Declarations

		#region Constructor

		public ReminderInvoiceFilter()
		{
			Reset();
		}

		#endregion //Constructor

		public override void Reset()
		{
			_invoiceId = Guid.Empty;
			_reminderId = Guid.Empty;
		}

		/// <summary>
		/// Each set ID adds an equality on its column, named as the table name followed by the
		/// field's column.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			ReminderInvoiceRelationship data = new ReminderInvoiceRelationship();
			string tableName = ReminderInvoiceRelationshipCrud.Instance.TableName;
			if(_invoiceId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName+data.InvoiceId.DatabaseField, _invoiceId);
			}
			if(_reminderId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName+data.ReminderId.DatabaseField, _reminderId);
			}
		}

		public Guid InvoiceId
		{
			get { return _invoiceId; }
			set { _invoiceId = value; }
		}

		public Guid ReminderId
		{
			get { return _reminderId; }
			set { _reminderId = value; }
		}
	}
}
