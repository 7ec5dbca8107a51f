namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Insolvency status of an activity
	/// </summary>
	public enum ActivityInsolvencyStatus
	{
		/// <summary>
		/// Deleted activity
		/// </summary>
		Cancelled = -1,
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// Opened activity, not reported to the judge commissioner
		/// </summary>
		InsolvencyStatusOpen = 1,
		/// <summary>
		/// Activity has been reported on the salary form
		/// </summary>
		InsolvencyStatusReported = 2,
		/// <summary>
		/// Default, fee has been requested, but there are no more activities
		/// </summary>
		InsolvencyStatusRequested = 3,
		/// <summary>
		/// Activity has been billed, fee is final
		/// </summary>
		/// <remarks>
		/// Status may or may not to be updated if the fee
		/// is modified.
		/// This status is only informative.
		/// Actual status of these activities is
		/// <see cref="InsolvencyStatusReported"/>
		/// A setting on the general tab can modify the
		/// update logic.
		/// </remarks>
		InsolvencyStatusBilled = 4
	}
}
