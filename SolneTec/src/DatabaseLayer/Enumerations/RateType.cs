namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Type of contract with client
	/// </summary>
	public enum RateType
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Contract for hourly rate
		/// </summary>
		HourlyRate = 0,
		/// <summary>
		/// Contract for fixed price
		/// </summary>
		FixedPrice = 1,
		/// <summary>
		/// Contract for subscription
		/// </summary>
		Subscription = 2
	}
}
