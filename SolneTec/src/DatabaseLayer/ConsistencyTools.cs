/*
 * Keeps derived fields consistent after data changes. UpdateRelatedRecords looks at the runtime
 * type of one changed record and asks the matching Crud singleton to reset the dependent fields of
 * the linked invoice, activity, disbursement or case. UpdateAllRecords and UpdateInsolvencyStatus
 * run the resets without a single record's id.
 */
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;

using System;

using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.DatabaseLayer
{
	public static class ConsistencyTools
	{
		/// <summary>
		/// Payments and reminder-invoice links both reset the same invoice; any other record type,
		/// and null, match no case and change nothing.
		/// </summary>
		public static void UpdateRelatedRecords(IData data)
		{
			switch (data)
			{
				case PaymentData paymentData:
					InvoiceCrud.Instance.ResetPaymentsAndReminders(paymentData.InvoiceId.Value);
					break;
				case ReminderInvoiceRelationship relationshipData:
					InvoiceCrud.Instance.ResetPaymentsAndReminders(relationshipData.InvoiceId.Value);
					break;
				case ActivityClientRelationship relationshipData:
					ActivityCrud.Instance.ResetIsBilled(relationshipData.ActivityId.Value);
					break;
				case DisbursementClientRelationship relationshipData:
					DisbursementCrud.Instance.ResetIsBilled(relationshipData.DisbursementId.Value);
					break;
				case CaseClientRelationship relationshipData:
					CaseCrud.Instance.ResetIsProDeo(relationshipData.CaseId.Value);
					break;
			}
		}

		public static void UpdateAllRecords()
		{
			InvoiceCrud.Instance.ResetPaymentsAndReminders();
			ActivityCrud.Instance.ResetIsBilled(Guid.Empty);
			ActivityCrud.Instance.ResetInsolvencyStatus();
			DisbursementCrud.Instance.ResetIsBilled(Guid.Empty);
			CaseCrud.Instance.ResetIsProDeo(Guid.Empty);
		}

		public static void UpdateInsolvencyStatus()
		{
			ActivityCrud.Instance.ResetInsolvencyStatus();
		}
	}
}
