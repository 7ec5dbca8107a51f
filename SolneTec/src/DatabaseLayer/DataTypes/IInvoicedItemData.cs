using System;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Interface for all invoiced items
	/// see <see cref="SolneTec.BusinessLayer.Entities.InvoicedActivityOrDisbursement"/>
	/// </summary>
	public interface IInvoicedItemData : IData
	{
		/// <summary>
		/// Id of the invoice the activity or disbursement belongs to
		/// </summary>
		DataField<Guid> InvoiceId { get; }

		/// <summary>
		/// Id of the case the activity or disbursement belongs to
		/// </summary>
		DataField<Guid> CaseId { get; }

		/// <summary>
		/// Flag that shows if this activity or disbursement is credited
		/// </summary>
		DataField<bool> IsCredited { get; }

		/// <summary>
		/// Total amount
		/// </summary>
		DataField<decimal> Amount { get; }
	}
}
