using System;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Interface for all activities and disbursements
	/// see information on activities and disbursements at
	/// <see cref="SolneTec.BusinessLayer.Entities.ActivityOrDisbursement"/>
	/// </summary>
	public interface IActivityOrDisbursementData : IData
	{
		#region record information

		/// <summary>
		/// Id of the case the activity or disbursement belongs to
		/// </summary>
		DataField<Guid> CaseId { get; }

		/// <summary>
		/// True if the activity or disbursement is canceled
		/// </summary>
		DataField<bool> IsCanceled { get; }

		#endregion

		/// <summary>
		/// Flag that shows if this activity or disbursement is billed
		/// </summary>
		DataField<decimal> IsBilled { get; }

		/// <summary>
		/// Description of the activity or disbursement
		/// </summary>
		DataStringField Description { get; }

		/// <summary>
		/// Date of the activity or disbursement
		/// </summary>
		DataField<DateTime> Date { get; }
	}
}
