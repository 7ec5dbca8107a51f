using System;
using Norlania.DataAccess.AbstractClasses;

namespace SolneTec.DatabaseLayer.DataTypes
{
	/// <summary>
	/// Interface for all Recofa requests.
	/// </summary>
	public interface IRecofaRequestData : IData
	{
		/// <summary>
		/// Each request row belongs to one case. All amounts in this interface are plain decimal
		/// fields.
		/// </summary>
		DataField<Guid> CaseId { get; }

		/// <summary>
		/// BeginDate and EndDate give the period of the request and are kept apart from Date.
		/// </summary>
		DataField<DateTime> BeginDate { get; }

		DataField<DateTime> EndDate { get; }

		DataField<DateTime> Date { get; }

		/// <summary>
		/// Calculated by <seealso cref="SolneTec.BusinessLayer.Entities.RecofaDataRowBuilder.GetRecofaRowWhenNotExist(SolneTec.BusinessLayer.Entities.RecofaRequest,Norlania.Library.DataTypes.Money)"/>
		/// TOTAL_VALUE_SALARY
		/// invorder.acc_aanschaf_jaar = (YEARTOTAL)
		/// </summary>
		DataField<decimal> TotalSalary { get; }

		/// <summary>
		/// Calculated by <seealso cref="SolneTec.BusinessLayer.Entities.RecofaDataRowBuilder.GetRecofaRowWhenNotExist(SolneTec.BusinessLayer.Entities.RecofaRequest,Norlania.Library.DataTypes.Money)"/>
		/// TOTAL_VALUE_WORK
		/// invorder.acc_aanschaf_jaar = (YEARTOTAL)
		/// </summary>
		DataField<decimal> TotalAmount { get; }

		/// <summary>
		/// Boedelfactor
		/// BOEDELFACTOR
		/// </summary>
		DataField<decimal> Boedelfactor { get; }

		/// <summary>
		/// Gerealiseerd actief
		/// </summary>
		DataField<decimal> GerealiseerdActief { get; }
	}
}
