namespace SolneTec.CustomerSettings
{
	/// <summary>
	/// Enumeration for types of extra fields
	/// </summary>
	public enum ExtraFieldTypeEnumeration
	{
		/// <summary>
		/// Gewoon tekst invoeren
		/// </summary>
		StringValue,
		/// <summary>
		/// Alleen getallen invoeren
		/// </summary>
		NumericValue,
		/// <summary>
		/// Geld bedrag invoeren. Getal met 2 decimalen
		/// </summary>
		MoneyValue,
		/// <summary>
		/// Datum invoeren
		/// </summary>
		DateValue,
		/// <summary>
		/// Tekstuele waarde in combi met een geformatteerde waarde
		/// </summary>
		FormattedStringValue,
		/// <summary>
		/// Ja/Nee
		/// </summary>
		YesNoValue,
		/// <summary>
		/// Ja/Nee/Onbekend
		/// </summary>
		YesNoUnknownValue,
		/// <summary>
		/// Input a number and format this
		/// </summary>
		/// <example>
		/// Input "59", defaultvalue is "EUR"
		/// And format is "NumericInputEUR%".
		/// The value becomes "EUR 59.00"
		/// </example>
		AutoNumericValue
	}
}
