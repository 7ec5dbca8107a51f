/*
 * Builds the WHERE conditions for rows linking reminders to payments, filtering on payment ID,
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
	public class ReminderPaymentFilter: DataFilter
	{
		#region Declarations

		private Guid _paymentId = Guid.Empty;
		private Guid _reminderId = Guid.Empty;

		#endregion //Declarations

		#region Constructor

		public ReminderPaymentFilter()
		{
			Reset();
		}

		#endregion //Constructor

		public override void Reset()
		{
			_paymentId = Guid.Empty;
			_reminderId = Guid.Empty;
		}

		/// <summary>
		/// Each set ID adds an equality on its column, named as the table name followed by the
		/// field's column.
		/// </summary>
		public override void SetWhereClauses(IDbWhereClause selectCmd)
		{
			ReminderPaymentRelationship data = new ReminderPaymentRelationship();
			string tableName = ReminderPaymentRelationshipCrud.Instance.TableName;
			if(_paymentId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName+data.PaymentId.DatabaseField, _paymentId);
			}
			if(_reminderId != Guid.Empty)
			{
				selectCmd.Where.AddWhere(tableName+data.ReminderId.DatabaseField, _reminderId);
			}
		}

		public Guid PaymentId
		{
			get { return _paymentId; }
			set { _paymentId = value; }
		}

		public Guid ReminderId
		{
			get { return _reminderId; }
			set { _reminderId = value; }
		}
	}
}
