/*
 * Lists the ten value kinds an IFlatTextBox can be set to through its Type property.
 */
namespace Norlania.GUI
{
	public enum FlatTextBoxType { String, Integer, Money, Percentage, Date, OneDecimal, Decimal, Time, Memo, CurrencyNoSymbol }
}
