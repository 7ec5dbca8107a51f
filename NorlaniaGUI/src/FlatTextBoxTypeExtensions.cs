namespace Norlania.GUI
{
	/// <summary>
	/// Rules on FlatTextBoxType values, e.g. for extra fields that store the type as its int.
	/// </summary>
	public static class FlatTextBoxTypeExtensions
	{
		/// <summary>
		/// True for the types whose text holds a number: Integer, Money, Percentage, OneDecimal, Decimal
		/// and CurrencyNoSymbol (an amount in cents, used by extra fields).
		/// </summary>
		public static bool IsNumeric(this FlatTextBoxType type)
		{
			switch (type)
			{
				case FlatTextBoxType.Integer:
				case FlatTextBoxType.Money:
				case FlatTextBoxType.Percentage:
				case FlatTextBoxType.OneDecimal:
				case FlatTextBoxType.Decimal:
				case FlatTextBoxType.CurrencyNoSymbol:
					return true;
				default:
					return false;
			}
		}
	}
}
