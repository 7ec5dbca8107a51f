namespace SolneTec.DatabaseLayer.Enumerations
{
	/// <summary>
	/// Contains values that let of different payment types
	/// </summary>
	public enum PaymentType
	{
		/// <summary>
		/// Undefined
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Payment with indicative date
		/// </summary>
		PaymentIndicativeDate = 0,
		/// <summary>
		/// Payment where date is known
		/// </summary>
		PaymentExactDate = 1,
		/// <summary>
		/// Credited object
		/// </summary>
		Credited = 2,
		/// <summary>
		/// Invoice is uncollectable
		/// </summary>
		Uncollectable = 3,
		/// <summary>
		/// Not our payment, but goes to third party account
		/// </summary>
		ThirdPartyAccount = 4,
		/// <summary>
		/// 'Enkele' betaling gesynchroniseerd met banktransactie
		/// </summary>
		SynchronizedPayment = 5
	}
}
