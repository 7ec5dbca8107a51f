#pragma warning disable 1591

namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Kind of settlement computation used for the retainer related to a case
	/// </summary>
	public enum RetainerSettlement
	{
		/// <summary>
		/// None of the settlements has been computed
		/// </summary>
		NoSettlement = 0,

		/// <summary>
		/// The settlement to zero has beend computed
		/// </summary>
		SettleToZero = 1,

		/// <summary>
		/// Complete settlement has been computed
		/// </summary>
		CompleteSettlement = 2,
	}
}
