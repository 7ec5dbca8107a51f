/*
 * Gives one shared, lazily created access object for the links between reminders and payments in
 * the PaymentOnReminder table.
 */
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer.DataCrud
{
	class ReminderPaymentRelationshipCrud : Crud<ReminderPaymentRelationship>
	{
		private static ReminderPaymentRelationshipCrud _instance;

		private ReminderPaymentRelationshipCrud ()
		{
		}

		public static ReminderPaymentRelationshipCrud Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ReminderPaymentRelationshipCrud();
				return _instance;
			}
		}

		public override string TableName
		{
			get
			{
				return "PaymentOnReminder";
			}
		}
	}
}
