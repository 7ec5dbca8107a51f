using System;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Interface for all invoiced activities and disbursements
	/// see <see cref="SolneTec.BusinessLayer.Entities.InvoicedActivityOrDisbursement"/>
	/// </summary>
	public interface IInvoicedActivityOrDisbursementData : IInvoicedItemData
	{
		/// <summary>
		/// Original id of the activity or disbursement
		/// </summary>
		DataField<Guid> ItemId { get; }

		/// <summary>
		/// Copied from percentage in client relationship
		/// </summary>
		DataField<decimal> ClientFactor { get; }

		/// <summary>
		/// Description from invoice line from activity or disbursement
		/// Either copied from original activity or disbursement, or changed by user
		/// </summary>
		DataStringField Description { get; }

		/// <summary>
		/// Date of activity or disbursement
		/// </summary>
		DataField<DateTime> Date { get; }
	}
}
